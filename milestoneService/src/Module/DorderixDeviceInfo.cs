/*
 * Holds one device's address, credentials, channels and alarm state. The SDK subclass creates, on
 * first use, a single SDKAlarmService from the device's details and drives each alarm kind through
 * it by iCommand. Queries and updates made before that return Disabled or do nothing. The ANPR and
 * face flags are stored separately and do not start or stop anything.
 */
using milestoneService.Module.Alarm;
using System.Collections.Generic;
using System.Data;
using milestoneService.Manage;
using milestoneService.Include;

namespace milestoneService.Module
{
    public class DorderixDeviceInfo
    {
        /// <summary>State of the face-library server, kept in m_RunStatus: online once its login succeeded.</summary>
        public static class EM_FACE_STATUS
        {
            public const RunStatus ONLINE = RunStatus.Enabled;
        }

        public string m_iID;
        public string m_szIP;
        public int m_iPort;
        public string m_szUserName;
        public string m_szPWD;

        public ISAPIAlarmService m_AlarmService;
        public List<DorderixChannel> m_lstChannel;
        public object lockerAlarm = new object();
        public bool m_bAlarmStatus;
        public RunStatus m_RunStatus;
        public bool m_bDorderixGateWay;
        /// <summary>
        /// Defaults are empty strings rather than null, port -1, an empty channel list and status
        /// Disabled.
        /// </summary>
        public DorderixDeviceInfo()
        {
            m_szIP = "";
            m_iPort = -1;
            m_szUserName = "";
            m_szPWD = "";
            m_lstChannel = new List<DorderixChannel>();
            m_bAlarmStatus = false;
            m_RunStatus = RunStatus.Disabled;
        }

        /// <summary>
        /// When an alarm service is attached, its own status takes precedence over the stored
        /// m_RunStatus.
        /// </summary>
        public RunStatus fnGetRunAlarmRunStatus()
        {
            if (m_AlarmService != null)
                return m_AlarmService.fnGetAlarmStatus();
            else
                return m_RunStatus;
        }
        public RunStatus fnStartRecvAlarm(string szIP, int iPort, string szUserName, string szPWD, List<DorderixChannel> lstChannel)
        {
            if (m_AlarmService != null)
                return m_AlarmService.fnGetAlarmStatus();
            else
                return m_RunStatus;
        }
    }


    //SDK
    public class DorderixDeviceSDKInfo : DorderixDeviceInfo
    {
        SDKAlarmService m_clSDKAlarmService;
        /// <summary>
        /// This is the port given to the SDK alarm service, not m_iPort.
        /// </summary>
        public int m_iSDKPort = 8000;
        public bool m_bANPRAbity;
        public bool m_bFaceAbity;
        public bool m_bFaceStatus;
        public bool m_bANPRStatus;

        public void fnStartRecvSDKAlarm(int iCommand)
        {
            // The ANPR and face start threads of one device may get here at the same time; they
            // must share one service.
            lock (locker)
            {
                // Details are copied when the service is created, so later changes to the IP or
                // credentials do not reach it; the channel list is shared by reference.
                if (m_clSDKAlarmService == null)
                {
                    AlarmDeviceParam alarmDeviceInfo = new AlarmDeviceParam();
                    alarmDeviceInfo.m_szIP = m_szIP;
                    alarmDeviceInfo.m_szUserName = m_szUserName;
                    alarmDeviceInfo.m_szPWD = m_szPWD;
                    alarmDeviceInfo.m_iPort = m_iSDKPort;
                    alarmDeviceInfo.m_lstChannel = m_lstChannel;
                    m_clSDKAlarmService = new SDKAlarmService(alarmDeviceInfo);
                }
            }
            // Runs outside the lock, so two commands may start on the shared service at the same
            // time.
            m_clSDKAlarmService.StartAlarmService(iCommand);
        }

        /// <summary>
        /// A stop before any start does nothing.
        /// </summary>
        public void fnStopRecvSDKAlarm(int iCommand)
        {
            if (m_clSDKAlarmService != null)
                m_clSDKAlarmService.StopAlarmService(iCommand);
        }

        public RunStatus fnGetAlarmTypeRunStatus(int iCommand)
        {
            if (m_clSDKAlarmService != null)
            {
                return m_clSDKAlarmService.fnGetRunStatus(iCommand);
            }
            return RunStatus.Disabled;
        }

        public void fnSetBlackList(int iIndex, DataTable dtBlackList, string szName, bool bBlackList)
        {
            if (m_clSDKAlarmService != null)
            {
                m_clSDKAlarmService.fnUpdateBlackList(iIndex, dtBlackList, szName, bBlackList);
            }
        }

        /// <summary>
        /// A per-device lock, so starts on different devices do not wait on each other.
        /// </summary>
        public object locker = new object();
        /// <summary>
        /// Only records the flag; nothing here starts or stops alarms from it.
        /// </summary>
        public void fnSetRecvANPRAlarmFlag(bool bStatus)
        {
            m_bANPRStatus = bStatus;
        }

        public void fnSetRecvFaceAlarmFlag(bool bStatus)
        {
            m_bFaceStatus = bStatus;
        }

        public bool fnGetRecvFaceAlarmFlag()
        {
            return m_bFaceStatus;
        }

        public bool fnGetRecvANPRAlarmFlag()
        {
            return m_bANPRStatus;
        }
    }
}
