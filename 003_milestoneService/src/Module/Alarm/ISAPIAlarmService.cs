using System.Collections.Generic;
using milestoneService.Include;

namespace milestoneService.Module.Alarm
{
    /// <summary>
    /// Event reception of one device over ISAPI. Not written yet (its own issue): a start does not
    /// connect to the device and ends Disabled.
    /// </summary>
    public class ISAPIAlarmService
    {
        private RunStatus m_RunStatus = RunStatus.Disabled;

        public ISAPIAlarmService(int iIndex) { }

        public void fnSetRunStatus(RunStatus status) { m_RunStatus = status; }

        public RunStatus fnGetAlarmStatus() { return m_RunStatus; }

        public void fnStartAlarmWithStatus(string szIP, int iPort, string szUserName, string szPWD, List<DorderixChannel> lstChannel)
        {
            m_RunStatus = RunStatus.Disabled;
        }

        public void fnStopAlarmService() { m_RunStatus = RunStatus.Disabled; }
    }
}
