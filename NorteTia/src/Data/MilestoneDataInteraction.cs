/*
 * A single, lazily created object that, on first use, starts messaging with the master site, gets
 * an alarm client there and subscribes to both new-alarm indications and the chat client's events.
 * Incoming alarms and chat messages are filtered and passed on to the two public events. Callers
 * read cameras with GetCameras and then pass that list to GetIntradayHistoryAlarmFromService,
 * which asks the alarm client once per camera. SendChat wraps a request into ChatData for the chat
 * client. Failures are logged and swallowed, so callers get empty lists or nothing instead of
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;

namespace NorteTia.Data
{
    /// <summary>
    /// Process-wide link to the host: cameras, today's people counting events, live PeopleCounting alarms and the
    /// chat with the background service. Shared by the people counting and the body camera plug-ins.
    /// </summary>
    public class MilestoneDataInteraction
    {
        #region MilestoneAlarmEvent
        /// <summary>
        /// Has the same shape as the host's message receiver callback, so both callbacks forward
        /// their three arguments unchanged.
        /// </summary>
        public delegate object MilestoneAlarmEvent(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source);
        /// <summary>
        /// PeopleCounting alarms as they are raised; Data is the Alarm.
        /// </summary>
        public event MilestoneAlarmEvent MilestoneAlarmNotify;
        /// <summary>
        /// Chat messages from the service; Data is the ChatData, and each receiver picks the types it handles.
        /// </summary>
        public event MilestoneAlarmEvent ChatNotify;
        #endregion

        #region Instance
        /// <summary>
        /// Taken only while the single instance is first created.
        /// </summary>
        private static object m_csLock = new object();
        private static MilestoneDataInteraction m_objInstance;
        /// <summary>
        /// The handle returned when the new-alarm filter is registered.
        /// </summary>
        private object m_objAlarm;
        private VideoOS.Platform.Messaging.MessageCommunication m_objMessageCommunication;
        /// <summary>
        /// Stays null if Init fails before this step; GetIntradayHistoryAlarmFromService checks for
        /// that.
        /// </summary>
        private IAlarmClient m_objAlarmClient;

        private MilestoneDataInteraction()
        {
        }

        public static MilestoneDataInteraction GetInstance()
        {
            // The outer check skips the lock once the instance exists; the inner check stops two
            // threads that both saw null from creating two instances.
            if (m_objInstance == null)
            {
                lock (m_csLock)
                {
                    if (m_objInstance == null)
                    {
                        m_objInstance = new MilestoneDataInteraction();
                        // Init logs its failures instead of throwing, so the instance is returned
                        // even when some of its fields are still null.
                        m_objInstance.Init();
                    }
                }
            }
            return m_objInstance;
        }

        /// <summary>
        /// Listens for new alarms on the master site and for chat messages.
        /// </summary>
        private void Init()
        {
            try
            {
                // Start has to come before Get for the same server id.
                VideoOS.Platform.Messaging.MessageCommunicationManager.Start(EnvironmentManager.Instance.MasterSite.ServerId);
                m_objMessageCommunication = VideoOS.Platform.Messaging.MessageCommunicationManager.Get(EnvironmentManager.Instance.MasterSite.ServerId);
                m_objAlarmClient = new AlarmClientManager().GetAlarmClient(EnvironmentManager.Instance.MasterSite.ServerId);
                // The filter lets only NewAlarmIndication messages through, so fnAlarmCallBack
                // sees nothing else.
                m_objAlarm = m_objMessageCommunication.RegisterCommunicationFilter(
                    new MessageReceiver(fnAlarmCallBack),
                    new VideoOS.Platform.Messaging.CommunicationIdFilter(VideoOS.Platform.Messaging.MessageId.Server.NewAlarmIndication));
                Chat.Client.ChatClient.GetInstance().ChatEvent += fnChatCallBack;
            }
            catch (System.Exception ex)
            {
                // A failure at any step leaves the later steps undone; for example, if the alarm
                // client cannot be created, neither the alarm filter nor the chat handler is
                // registered.
                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction Init()", "Init exception: " + ex.Message, null);
            }
        }

        private object fnAlarmCallBack(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            try
            {
                Alarm objAlarm = message.Data as Alarm;
                // Data that is not an Alarm, any message text other than "PeopleCounting", or no
                // subscriber at all means the alarm is dropped.
                if (objAlarm != null && objAlarm.EventHeader.Message == "PeopleCounting" && MilestoneAlarmNotify != null)
                {
                    MilestoneAlarmNotify(message, dest, source);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions thrown by subscribers are caught here as well, so they never reach
                // the messaging layer.
                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction AlarmCallBack()", ex.Message, null);
            }
            return null;
        }

        private object fnChatCallBack(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            try
            {
                // Only ChatData is passed on; each receiver then picks the types it handles.
                if (message.Data is Chat.Client.ChatData && ChatNotify != null)
                {
                    ChatNotify(message, dest, source);
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction ChatCallBack()", ex.Message, null);
            }
            return null;
        }
        #endregion

        #region toMilestoneFunction
        /// <summary>
        /// All cameras of the system; an empty list when none can be read.
        /// </summary>
        public List<Item> GetCameras()
        {
            try
            {
                return FindAllCameras(Configuration.Instance.GetItems(ItemHierarchy.SystemDefined));
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction GetCameras()", ex.Message, null);
                // Callers can iterate the result without a null check.
                return new List<Item>();
            }
        }

        /// <summary>
        /// Walks the tree depth-first: a non-folder item is kept only if it is a camera, and a
        /// folder is never kept itself but its children are searched. A null list counts as empty.
        /// </summary>
        private List<Item> FindAllCameras(List<Item> lstItem)
        {
            List<Item> ret = new List<Item>();
            foreach (Item item in lstItem ?? new List<Item>())
            {
                if (item.FQID.FolderType == FolderType.No && item.FQID.Kind == Kind.Camera)
                {
                    ret.Add(item);
                }
                if (item.FQID.FolderType != FolderType.No)
                {
                    ret.AddRange(FindAllCameras(item.GetChildren()));
                }
            }
            return ret;
        }

        /// <summary>
        /// Today's PeopleCounting events (local midnight to now), one list per camera in the cameras' order, newest
        /// first; a camera whose events cannot be read gets an empty list.
        /// </summary>
        public List<List<EventLine>> GetIntradayHistoryAlarmFromService(List<Item> lstCamera)
        {
            // One entry per input camera, even when empty, so ret[i] always belongs to
            // lstCamera[i].
            List<List<EventLine>> ret = new List<List<EventLine>>();
            foreach (Item objCamera in lstCamera ?? new List<Item>())
            {
                List<EventLine> lstEvent = new List<EventLine>();
                try
                {
                    if (m_objAlarmClient != null)
                    {
                        // Local midnight and now are both converted to UTC. For example, at 14:30
                        // local time in UTC+2, the window runs from 22:00 UTC the day before to
                        // 12:30 UTC. Both bounds are strict. Events are matched by camera name, so
                        // cameras that share a name get the same events.
                        lstEvent = m_objAlarmClient.GetEventLines(0, int.MaxValue, new EventFilter
                        {
                            Conditions = new Condition[] {
                                new Condition { Operator = Operator.Equals, Target = Target.Message, Value = "PeopleCounting" },
                                new Condition { Operator = Operator.Equals, Target = Target.ObjectName, Value = objCamera.Name },
                                new Condition { Operator = Operator.GreaterThan, Target = Target.Timestamp, Value = DateTime.Today.ToUniversalTime() },
                                new Condition { Operator = Operator.LessThan, Target = Target.Timestamp, Value = DateTime.Now.ToUniversalTime() }
                            },
                            Orders = new[] { new OrderBy { Order = Order.Descending, Target = Target.Timestamp } }
                        }).ToList();
                    }
                }
                catch (System.Exception ex)
                {
                    EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction GetIntradayHistoryAlarmFromService()", ex.Message, null);
                }
                // Added even after a failure or with no alarm client, keeping the lists aligned
                // with the cameras.
                ret.Add(lstEvent);
            }
            return ret;
        }

        /// <summary>
        /// Host of the background service, as the client library works it out from the cameras' server.
        /// </summary>
        public string GetServiceIP()
        {
            // fnGetServiceIP has to run first, because the result is read from the static m_szIP
            // right afterwards.
            JalroVan.Control.DorderixTcpClient.fnGetServiceIP();
            return JalroVan.Control.DorderixTcpClient.m_szIP;
        }

        /// <summary>
        /// People counting report request for the camera whose ObjectId is szIp.
        /// </summary>
        public void SendChat(string szIp, string szData)
        {
            // Uses the type the service expects for people counting reports.
            SendChat(szIp, szData, "PeopleCounting_Request");
        }

        public void SendChat(string szIp, string szData, string szType)
        {
            try
            {
                Chat.Client.ChatData objChatData = new Chat.Client.ChatData();
                objChatData.szIp = szIp;
                objChatData.szData = szData;
                objChatData.szType = szType;
                // Send failures are only logged, so the caller cannot tell whether the request
                // left.
                Chat.Client.ChatClient.GetInstance().OnClickSend(objChatData);
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction SendChat()", "unable to send: " + ex.Message, null);
            }
        }
        #endregion
    }
}
