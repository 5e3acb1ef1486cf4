// Stand-in for the device SDK's wrapper (CHCNetSDK): only the members the service calls. No device
// SDK is in this build yet, so a login always fails (its own issue writes the working stand-in).
using System;
using System.Runtime.InteropServices;

namespace milestoneService
{
    public class CHCNetSDK
    {
        public const int COMM_ITS_PLATE_RESULT = 1;
        public const int COMM_UPLOAD_FACESNAP_RESULT = 2;
        public const int COMM_SNAP_MATCH_ALARM = 3;
        /// <summary>Last error: no device answers to this build.</summary>
        public const uint NET_DVR_NO_DEVICE = 1;
        private static uint m_iLastError;

        public delegate void MSGCallBack(int lCommand, ref NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser);

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_ALARMER { public int lUserID; }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_DEVICEINFO_V30 { public byte byChanNum; }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_SETUPALARM_PARAM { public uint dwSize; public byte byLevel; public byte byAlarmInfoType; }

        public static int NET_DVR_Login_V30(string sDVRIP, int wDVRPort, string sUserName, string sPassword, ref NET_DVR_DEVICEINFO_V30 lpDeviceInfo)
        {
            m_iLastError = NET_DVR_NO_DEVICE;
            return -1;
        }

        public static int NET_DVR_SetupAlarmChan_V41(int lUserID, ref NET_DVR_SETUPALARM_PARAM lpSetupParam) { m_iLastError = NET_DVR_NO_DEVICE; return -1; }

        public static bool NET_DVR_CloseAlarmChan_V30(int lAlarmHandle) { return lAlarmHandle >= 0; }

        public static bool NET_DVR_Logout(int lUserID) { return lUserID >= 0; }

        public static uint NET_DVR_GetLastError() { return m_iLastError; }
    }
}
