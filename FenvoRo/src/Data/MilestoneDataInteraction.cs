/*
 * Routes face alarms and chat responses from the platform to subscribers, and fetches cameras and
 * sends chat requests for callers. GetInstance creates the single instance and runs Init. Init
 * starts message communication for the master site, registers fnAlarmCallBack for new-alarm
 * indications and subscribes fnChatCallBack to the chat client. fnAlarmCallBack passes on only
 * "Face Comparison" and "Face Capture" alarms through MilestoneAlarmNotify. fnChatCallBack raises
 * ChatNotify for a fixed set of response types, and answers a face status response with a
 * library-name request of its own. Both callbacks and instance creation share the static lock
 * m_csLock.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Proxy.AlarmClient;

namespace FenvoRo.Data
{
    /// <summary>
    /// 与Milestone交互相关的函数
    /// 修改：
    /// 2017/7/14 加入Alarm()相关内容
    /// </summary>
    class MilestoneDataInteraction
    {
        #region MilestoneAlarmEvent
        /// <summary>
        /// Handlers return object, but OnAlarm and OnChat discard whatever they return.
        /// </summary>
        public delegate object MilestoneAlarmEvent(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source);
        /// <summary>
        /// Raised from fnAlarmCallBack only, for alarms whose header message is "Face Comparison"
        /// or "Face Capture".
        /// </summary>
        public event MilestoneAlarmEvent MilestoneAlarmNotify;
        /// <summary>
        /// Raised from fnChatCallBack for the response types it lists; the status response is
        /// answered here and not raised.
        /// </summary>
        public event MilestoneAlarmEvent ChatNotify;

        void OnAlarm(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            // Called inside fnAlarmCallBack's lock, so handlers run with m_csLock held and
            // GetInstance or the other callback waits until they return.
            if (MilestoneAlarmNotify != null) MilestoneAlarmNotify(message, dest, source);
        }

        void OnChat(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            if (ChatNotify != null) ChatNotify(message, dest, source);
        }
        #endregion

        #region Instance
        /// <summary>
        /// Static, so a single lock both guards creation of the instance and serialises the alarm
        /// and chat callbacks.
        /// </summary>
        private static object m_csLock = new object();
        private static MilestoneDataInteraction m_objInstance;
        #endregion

        #region private Args
        /// <summary>
        /// Filter object returned by RegisterCommunicationFilter; it is the handle needed to
        /// unregister fnAlarmCallBack.
        /// </summary>
        private object m_objAlarm;

        private AlarmClientManager m_objAlarmClientManager;
        private VideoOS.Platform.Messaging.MessageCommunication m_objMessageCommunication;
        private IAlarmClient m_objAlarmClient;
        /// <summary>
        /// Set once Init has run through; until then GetInstance runs Init again.
        /// </summary>
        private volatile bool m_bInit;
        #endregion

        #region VideoOS callback
        private MilestoneDataInteraction()
        {

        }

        /// <summary>
        /// Unregisters the alarm filter when the instance is collected; while m_objInstance holds
        /// it, this does not run.
        /// </summary>
        ~MilestoneDataInteraction()
        {
            if (m_objMessageCommunication != null)
            {
                m_objMessageCommunication.UnRegisterCommunicationFilter(m_objAlarm);
            }
            m_objAlarm = null;
        }

        /// <summary>
        ///  初始化实例
        /// </summary>
        public static MilestoneDataInteraction GetInstance()
        {
            // Double-checked creation: the outer test avoids locking on every call, the inner one
            // stops two threads both constructing or initialising. An instance whose Init failed
            // is kept, with its subscribers, and initialised again on the next call.
            if (m_objInstance == null || !m_objInstance.m_bInit)
            {
                lock (m_csLock)
                {
                    if (m_objInstance == null || !m_objInstance.m_bInit)
                    {
                        try
                        {
                            // An instance whose earlier Init failed is reused rather than
                            // replaced, so its subscribers stay attached.
                            if (m_objInstance == null)
                                m_objInstance = new MilestoneDataInteraction();
                            m_objInstance.Init();
                        }
                        catch (System.TypeLoadException)
                        {
                            // Init catches every other exception itself, so only a type-load
                            // failure drops the instance; this call then returns null and the next
                            // call starts from scratch.
                            m_objInstance = null;
                        }
                    }
                }
            }

            // Callers may receive null, or an instance whose Init failed and has no alarm or chat
            // subscription yet.
            return m_objInstance;
        }

        /// <summary>
        /// Handles every chat message; which responses reach ChatNotify depends only on szType.
        /// </summary>
        private object fnChatCallBack(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            try
            {
                lock (m_csLock)
                {
                    #region Chat
                    if (message.Data != null)
                    {
                        // When Data is not ChatData the cast gives null, the szType read throws,
                        // and the outer catch logs the message instead of routing it.
                        Chat.Client.ChatData objChatData = message.Data as Chat.Client.ChatData;

                        //插件启动：系统获取相关信息
                        if (objChatData.szType.Equals("FaceCaptureSearch_Response"))
                        {
                            // This test stands apart from the chain below, so a
                            // FaceCaptureSearch_Response is raised here and then matches no later
                            // branch.
                            OnChat(message, dest, source);
                        }

                        //插件启动：系统获取相关信息
                        if (objChatData.szType.Equals("PicTargetModelData_Response"))
                        {
                            OnChat(message, dest, source);
                        }
                        else if (objChatData.szType.Equals("FaceCaptureSearchByPic_Response"))
                        {
                            OnChat(message, dest, source);
                        }
                        else if (objChatData.szType.Equals("FaceRecognitionStatus_Response"))
                        {
                            // String equality: "Online" asks for recognition library names, while
                            // any other value, null included, asks for device library names.
                            if (objChatData.szData == "Online")
                            {
                                try
                                {
                                    // The requested name list comes back later through this same
                                    // callback as a LibName response and is raised to subscribers
                                    // then.
                                    Chat.Client.ChatData objChatRequest = new Chat.Client.ChatData();
                                    objChatRequest.szIp = "";
                                    objChatRequest.szData = "";
                                    objChatRequest.szType = "FaceRecognitionLibName_Request";
                                    Chat.Client.ChatClient.GetInstance().OnClickSend(objChatRequest);
                                }
                                catch (System.Exception ex)
                                {
                                    // A failed send is only logged, without the exception; nothing
                                    // retries the request.
                                    EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction ChatISAPI()", "unable to send", null);
                                };
                            }
                            else
                            {
                                try
                                {
                                    Chat.Client.ChatData objChatRequest = new Chat.Client.ChatData();
                                    objChatRequest.szIp = "";
                                    objChatRequest.szData = "";
                                    objChatRequest.szType = "FaceDeviceLibName_Request";
                                    Chat.Client.ChatClient.GetInstance().OnClickSend(objChatRequest);
                                }
                                catch (System.Exception ex)
                                {
                                    EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction ChatISAPI()", "unable to send", null);
                                };
                            }
                        }
                        else if (objChatData.szType.Equals("FaceRecognitionLibName_Response"))
                        {
                            OnChat(message, dest, source);
                        }//for face search by pic
                        else if (objChatData.szType.Equals("PicTargetModelData_Response"))
                        {
                            OnChat(message, dest, source);
                        }//for realtime face message
                        else if (objChatData.szType.Equals("FaceDeviceLibName_Response"))
                        {
                            OnChat(message, dest, source);
                        }
                    }
                    #endregion
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions from routing or from ChatNotify handlers are logged and swallowed
                // here, so they never reach the chat client.
                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction AlarmCallBack()", "Analysis exception", null);
            }

            return null;
        }

        private object fnAlarmCallBack(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            try
            {
                lock (m_csLock)
                {
                    // Messages whose Data is not an Alarm give null and are dropped.
                    Alarm objAlarm = message.Data as Alarm;

                    if (objAlarm == null)
                    {
                        return null;
                    }

                    // Exact, case-sensitive comparison; alarms with any other header message are
                    // ignored.
                    if (objAlarm.EventHeader.Message == "Face Comparison" 
                        || objAlarm.EventHeader.Message == "Face Capture")
                    {
                        OnAlarm(message, dest, source);
                    }
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction AlarmCallBack()", "Analysis exception", ex);
            }

            return null;
        }

        /// <summary>
        /// 初始化监听Alarm
        /// </summary>
        /// <remarks>
        /// 原型：/MIPSDK-2015R1-SP1/Samples/C#/Plugin-Classic/AlarmsAsync/AlarmsAsyncDefinition.cs
        /// </remarks>
        private void Init()
        {
            try
            {
                // Start comes before Get for the same master-site server id, and both must succeed
                // before a filter can be registered.
                VideoOS.Platform.Messaging.MessageCommunicationManager.Start(EnvironmentManager.Instance.MasterSite.ServerId);
                m_objMessageCommunication = VideoOS.Platform.Messaging.MessageCommunicationManager.Get(EnvironmentManager.Instance.MasterSite.ServerId);

                m_objAlarmClientManager = new AlarmClientManager();
                m_objAlarmClient = m_objAlarmClientManager.GetAlarmClient(EnvironmentManager.Instance.MasterSite.ServerId);

                // The returned filter object is kept so the finalizer can unregister it, and so an
                // Init run again after a failure does not register it twice.
                if (m_objAlarm == null)
                    m_objAlarm = m_objMessageCommunication.RegisterCommunicationFilter(
                        new VideoOS.Platform.MessageReceiver(fnAlarmCallBack),
                        new VideoOS.Platform.Messaging.CommunicationIdFilter(VideoOS.Platform.Messaging.MessageId.Server.NewAlarmIndication));

                // Chat subscription comes last, so a failure earlier skips it; the catch only
                // logs, leaving the instance to be initialised again by the next GetInstance.
                Chat.Client.ChatClient.GetInstance().ChatEvent += fnChatCallBack;
                m_bInit = true;
            }
            catch (System.Exception ex)
            {
                // After a logged failure m_bInit stays false, so the next GetInstance runs Init
                // again.
                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction InitAlarm()", "Init exception", null);
            }
        }
        #endregion

        #region toMilestoneFunction
        /// <summary>
        /// 获取摄像头列表
        /// </summary>
        /// <returns></returns>
        public List<Item> GetCameras()
        {
            try
            {
                // Starts from the top-level system-defined items; FindAllCameras flattens the
                // hierarchy below them.
                List<Item> objFolderItem = Configuration.Instance.GetItems(ItemHierarchy.SystemDefined);
                List<Item> objCameraItem = FindAllCameras(objFolderItem);

                return objCameraItem;
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction GetCameras()", "Get list of camera exception", null);
                // Null here means failure; a system without cameras gives an empty list instead.
                return null;
            }
        }

        /// <summary>
        /// Depth-first walk: non-folder camera items are collected, folder items are descended
        /// into, and all other items are skipped. Example: a folder holding camera A and a
        /// subfolder holding camera B yields [A, B], in the order GetChildren returns them.
        /// </summary>
        private List<Item> FindAllCameras(List<Item> lstItem)
        {
            List<Item> ret = new List<Item>();
            if (lstItem != null)
            {
                foreach (Item item in lstItem)
                {
                    if (item.FQID.FolderType == FolderType.No && item.FQID.Kind == Kind.Camera)
                    {
                        ret.Add(item);
                    }

                    if (item.FQID.FolderType != FolderType.No)
                    {
                        List<Item> ls = FindAllCameras(item.GetChildren());
                        // A child level with no cameras, or a null child list, adds nothing.
                        if (ls != null && ls.Count > 0)
                        {
                            ret.AddRange(ls);
                        }
                    }
                }

                return ret;
            }

            // Reached only for null input; recursive calls tolerate it through the null check
            // above.
            return null;
        }

        /// <summary>
        /// Sends with an empty szIp; a send failure is logged and swallowed, so callers get no sign
        /// that it failed.
        /// </summary>
        public void SendChat(string szType, string szData)
        {
            try
            {
                Chat.Client.ChatData objChatRequest = new Chat.Client.ChatData();
                objChatRequest.szIp = "";
                objChatRequest.szData = szData;
                objChatRequest.szType = szType;
                Chat.Client.ChatClient.GetInstance().OnClickSend(objChatRequest);
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log(true, "MilestoneDataInteraction ChatISAPI()", "unable to send", null);
            };
        }
        #endregion
    }
}
