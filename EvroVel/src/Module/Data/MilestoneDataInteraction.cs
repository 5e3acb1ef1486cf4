/*
 * Exposes a single shared instance that reads people-counting data from the video management
 * platform. It lists cameras by walking the system-defined configuration tree. It fetches today's
 * "PeopleCounting" event lines for each camera through an alarm client. An alarm callback forwards
 * only people-counting alarms to subscribers of MilestoneAlarmNotify. Errors are logged, and the
 * affected query method returns null.
 */
namespace EvroVel.Module.Data {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VideoOS.Platform;
    using VideoOS.Platform.Data;
    using VideoOS.Platform.Messaging;
    using VideoOS.Platform.Proxy.Alarm;
    using VideoOS.Platform.Proxy.AlarmClient;

    internal class MilestoneDataInteraction {
        #region "Declare & Initialize"

        /// <summary>
        /// Created lazily by GetInstance. The lock object also serialises the alarm callback.
        /// </summary>
        private static MilestoneDataInteraction m_objInstance;
        private static object m_csLock = new object();
        private object m_objAlarm;
        private AlarmClientManager m_objAlarmClientManager;
        private MessageCommunication m_objMessageCommunication;
        private IAlarmClient m_objAlarmClient;
        #endregion

        #region "Events Define"

        /// <summary>
        /// Handler signature shared by both events; it mirrors the message-communication callback
        /// of (message, destination, source).
        /// </summary>
        public delegate object MilestoneAlarmEvent(VideoOS.Platform.Messaging.Message message, VideoOS.Platform.FQID dest, VideoOS.Platform.FQID source);
        public event MilestoneAlarmEvent MilestoneAlarmNotify;
        public event MilestoneAlarmEvent ChatNotify;
        #endregion

        #region "Public Function"




        /// <summary>
        /// Get intraday history alarm data from service
        /// </summary>
        /// <returns></returns>
        public List<EventLine> GetIntradayHistoryAlarmFromService(List<VideoOS.Platform.Item> lstCamera) {
            try {
                List<EventLine> lstSever = new List<EventLine>();
                // An unset alarm client or a null camera list yields an empty list, not null.
                if (m_objAlarmClient == null || lstCamera == null) {
                    return lstSever;
                }
                DateTime timeStart;
                EventLine[] eventLines;
                foreach (VideoOS.Platform.Item objCamera in lstCamera) {
                    // Local midnight today converted to UTC. In a UTC+2 zone, for example, it
                    // becomes 22:00 UTC on the previous day.
                    timeStart = DateTime.Today;
                    timeStart=timeStart.ToUniversalTime();
                    // Starts at index 0 with an int.MaxValue count. The conditions select events
                    // whose message is "PeopleCounting", whose object name matches this camera,
                    // and whose timestamp is after today's start. Results are sorted newest first.
                    eventLines = m_objAlarmClient.GetEventLines(0, int.MaxValue,
                    new EventFilter {
                        Conditions = new Condition[] {
                            new Condition {
                                Operator = Operator.Equals,
                                Target = Target.Message,
                                Value = "PeopleCounting"
                            },
                            new Condition {
                                Operator = Operator.Equals,
                                Target =Target.ObjectName,
                                Value = objCamera.Name
                            },
                            new Condition{
                                Operator=Operator.GreaterThan,
                                Target=Target.Timestamp,
                                Value=DateTime.Today.ToUniversalTime()
                            }
                        },
                        Orders = new[] {
                            new OrderBy {
                                Order = Order.Descending, Target = Target.Timestamp
                            }
                        }
                    });
                    
                    // Each camera's results are appended in turn. The combined list is therefore
                    // newest-first only within each camera's block, not across cameras.
                    lstSever.AddRange(eventLines.ToList());
                }
                return lstSever;
            }
            catch (System.Exception) {
                // Any failure discards the partial results and returns null, so callers must treat
                // null differently from an empty list.
                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction GetIntradayHistoryAlarmFromService()", "Get intraday history alarm exception", null);
                return null;
            }
        }

        /// <summary>
        /// Get list of Cameras
        /// </summary>
        /// <returns></returns>
        public List<VideoOS.Platform.Item> GetCameras() {
            try {
                // Takes the top-level system-defined items; FindAllCameras walks down from them.
                var allCameras = Configuration.Instance.GetItems(ItemHierarchy.SystemDefined);
                List<VideoOS.Platform.Item> cameraList = FindAllCameras(allCameras);
                return cameraList;
            }
            catch (System.Exception) {
                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction GetCameras()", "Get list of camera exception", null);
                // Errors are logged, and null is returned instead of the exception being rethrown.
                return null;
            }
        }

        #endregion

        #region "Destructor & Desposer"
        /// <summary>
        /// Private so that instances can only be obtained through GetInstance.
        /// </summary>
        private MilestoneDataInteraction() {
        }
        /// <summary>
        /// The finalizer removes the communication filter if a communication object exists.
        /// </summary>
        ~MilestoneDataInteraction() {
            if (m_objMessageCommunication != null) {
                m_objMessageCommunication.UnRegisterCommunicationFilter(m_objAlarm);
            }
            m_objAlarm = null;
        }



        #endregion

        #region "Function"
        /// <summary>
        /// Double-checked locking: the outer test avoids the lock once the instance exists, and the
        /// inner test stops two threads from each creating one. Init runs inside the lock before
        /// any caller receives the instance.
        /// </summary>
        public static MilestoneDataInteraction GetInstance() {
            if (m_objInstance == null) {
                lock (m_csLock) {
                    if (m_objInstance == null) {
                        m_objInstance = new MilestoneDataInteraction();
                        m_objInstance.Init();
                    }
                }
            }

            return m_objInstance;
        }

        /// <summary>
        /// Callback funciton to handle alarm
        /// </summary>
        /// <param name="message"></param>
        /// <param name="dest"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        private object fnAlarmCallBack(VideoOS.Platform.Messaging.Message message, VideoOS.Platform.FQID dest, VideoOS.Platform.FQID source) {
            try {
                // Uses the same lock as GetInstance, so alarm handling and instance creation never
                // overlap.
                lock (m_csLock) {

                    Alarm alarm = message.Data as Alarm;
                    if (alarm == null)
                        return null;
                    // Alarms with any other event message are dropped without notifying anyone.
                    if (alarm.EventHeader.Message == "PeopleCounting") {
                        OnAlarm(message, dest, source);
                    }
                }
            }
            catch (System.Exception) {

                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction AlarmCallBack()", "Analysis exception", null);
            }
            // Returns null in every case, whether the alarm was forwarded, dropped, or raised an
            // error.
            return null;

        }

        /// <summary>
        /// /Event notify to Business Logic
        /// </summary>
        /// <param name="message"></param>
        /// <param name="dest"></param>
        /// <param name="source"></param>
        private void OnAlarm(VideoOS.Platform.Messaging.Message message, VideoOS.Platform.FQID dest, VideoOS.Platform.FQID source) {
            // The null check keeps an alarm with no subscribers from throwing.
            if (this.MilestoneAlarmNotify != null) {
                this.MilestoneAlarmNotify(message, dest, source);
            }
        }

        private void OnChat(VideoOS.Platform.Messaging.Message message, VideoOS.Platform.FQID dest, VideoOS.Platform.FQID source) {
            if (this.ChatNotify != null) {
                this.ChatNotify(message, dest, source);
            }
        }
        /// <summary>
        /// Initialize processing
        /// </summary>
        private void Init() {
        }

        public void SendChat(string szIp, string szData) {
        }

        /// <summary>
        /// Find all Cameras
        /// </summary>
        /// <param name="lstItem"></param>
        /// <returns></returns>
        private List<VideoOS.Platform.Item> FindAllCameras(List<VideoOS.Platform.Item> lstItem) {
            List<VideoOS.Platform.Item> cameraList = new List<VideoOS.Platform.Item>();
            if (lstItem != null) {
                List<VideoOS.Platform.Item> childCameraList;
                foreach (var item in lstItem) {
                    // A non-folder item counts as a camera only when its kind is Camera.
                    if (item.FQID.FolderType == FolderType.No && item.FQID.Kind == Kind.Camera) {
                        cameraList.Add(item);
                    }

                    // Non-folder items are leaves. Only folders are searched further, depth first,
                    // so a folder holding cameras A and B and a subfolder with C yields A, B, C.
                    if (item.FQID.FolderType == FolderType.No) continue;
                    childCameraList = FindAllCameras(item.GetChildren());
                    if (childCameraList != null && childCameraList.Count > 0) {
                        cameraList.AddRange(childCameraList);
                    }
                }

                return cameraList;
            }
            // Null input gives null, which the recursive caller ignores through its null check.
            return null;
        }
        #endregion
    }
}
