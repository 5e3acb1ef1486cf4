using System;
using System.Collections.Generic;
using System.Data;

namespace milestoneService.Module.Alarm
{
    /// <summary>
    /// Handles the device SDK alarms of one logged-in device. Only the plate lists are kept here so
    /// far; decoding the alarms and raising them in the VMS is its own issue.
    /// </summary>
    public class SDKAlarmProcess
    {
        private int m_iUserID;
        private List<DorderixChannel> m_lstChannel;
        private Dictionary<int, DataTable> m_dicBlackList = new Dictionary<int, DataTable>();

        public SDKAlarmProcess(int iUserID, List<DorderixChannel> lstChannel)
        {
            m_iUserID = iUserID;
            m_lstChannel = lstChannel;
        }

        public void fnUpdateBlackList(int iIndex, DataTable dtBlackList, string szName, bool bBlackList)
        {
            lock (m_dicBlackList) m_dicBlackList[iIndex] = dtBlackList;
        }

        public void ProcessCommAlarm_ITSPlate(ref CHCNetSDK.NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser) { }

        public void ProcessCommAlarm_FaceSnap(ref CHCNetSDK.NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser) { }

        public void ProcessCommAlarm_SnapMatch(ref CHCNetSDK.NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser) { }
    }
}
