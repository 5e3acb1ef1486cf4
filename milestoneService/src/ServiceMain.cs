using System;
using System.Configuration;
using System.IO;
using System.ServiceProcess;
using Chat.Client;
using Common;
using log4net.Config;
using milestoneService.Manage;
using milestoneService.Model;
using milestoneService.Module;
using VideoOS.Platform;

namespace milestoneService
{
    /// <summary>
    /// The Windows service "milestoneService" (Program starts the same in console mode). Settings,
    /// appSettings of milestoneService.exe.config: ListenPort (45612), AudioPort (45678, the two-way
    /// audio relay), DatabasePath (milestoneService.db, beside the program), VmsUser and VmsPassword (the VMS account).
    /// </summary>
    public class ServiceMain : ServiceBase
    {
        /// <summary>Device SDK alarm callback; each SDKAlarmService adds its handler.</summary>
        public static CHCNetSDK.MSGCallBack m_falarmData;
        /// <summary>The one message callback registered with the device SDK (kept here so it stays alive).</summary>
        private static readonly CHCNetSDK.MSGCallBack m_fnSDKMessage = fnSDKMessage;

        public ServiceMain()
        {
            ServiceName = "milestoneService";
        }

        protected override void OnStart(string[] args) { fnStart(); }

        protected override void OnStop() { fnStop(); }

        /// <summary>Starts with the settings and returns the listening port.</summary>
        public static int fnStart()
        {
            XmlConfigurator.Configure();
            string szDbPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Setting("DatabasePath", "milestoneService.db"));
            return fnStart(szDbPath, Convert.ToInt32(Setting("ListenPort", "45612")), Setting("VmsUser", "admin"), Setting("VmsPassword", "admin"),
                Convert.ToInt32(Setting("AudioPort", "45678")));
        }

        /// <summary>
        /// Logs in to the VMS, builds the device list, restores and applies the stored statuses,
        /// subscribes to the chat and starts the request listener (port 0: any free port, returned) and
        /// the audio relay listener (port 0: any free port, AudioListener.m_iPort).
        /// </summary>
        public static int fnStart(string szDbPath, int iPort, string szVmsUser, string szVmsPassword, int iAudioPort = 0)
        {
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.Service;
            SQLite.m_szDbPath = szDbPath;
            CHCNetSDK.NET_DVR_Init();
            CHCNetSDK.NET_DVR_SetDVRMessageCallBack_V30(m_fnSDKMessage, IntPtr.Zero);
            MipDriverExchange.fnLoadDeviceInfo(szVmsUser, szVmsPassword);
            new ExchangeSqlite().fnRestoreStatus(MipDriverExchange.fnGetDeviceInfo());
            foreach (DorderixDeviceSDKInfo device in MipDriverExchange.fnGetDeviceInfo())
            {
                CommandProcess.fnSyncAlarm(device);
                CommandProcess.fnSyncANPR(device);
                CommandProcess.fnSyncFace(device);
                foreach (DorderixChannel channel in device.m_lstChannel)
                    CommandProcess.fnSyncMetadata(channel, device.m_szIP, device.m_iPort, device.m_szUserName, device.m_szPWD);
            }
            ChatClient.GetInstance().ChatEvent += ExchangeByChat.HandleMilestoneChatCallBack;
            MipDriverExchange.fnStartGatewayPoll();
            int iListenPort = ConvertPackage.fnStart(iPort);
            AudioListener.fnStart(iAudioPort);
            LogHelper.WriteLog(typeof(ServiceMain), "milestoneService started: " + MipDriverExchange.fnGetDeviceInfo().Count + " devices, port " + iListenPort + ", database " + szDbPath);
            return iListenPort;
        }

        public static void fnStop()
        {
            ConvertPackage.fnStop();
            AudioListener.fnStop();
            MipDriverExchange.fnStopGatewayPoll();
            ChatClient.GetInstance().ChatEvent -= ExchangeByChat.HandleMilestoneChatCallBack;
            foreach (DorderixDeviceSDKInfo device in MipDriverExchange.fnGetDeviceInfo())
                foreach (DorderixChannel channel in device.m_lstChannel)
                    if (channel.m_fenlaNixMipDriver != null)
                        channel.m_fenlaNixMipDriver.fnStopMetaData();
            LogHelper.WriteLog(typeof(ServiceMain), "milestoneService stopped");
        }

        private static void fnSDKMessage(int lCommand, ref CHCNetSDK.NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser)
        {
            CHCNetSDK.MSGCallBack fnAlarmData = m_falarmData;
            if (fnAlarmData != null)
                fnAlarmData(lCommand, ref pAlarmer, pAlarmInfo, dwBufLen, pUser);
        }

        private static string Setting(string szName, string szDefault)
        {
            return ConfigurationManager.AppSettings[szName] ?? szDefault;
        }
    }
}
