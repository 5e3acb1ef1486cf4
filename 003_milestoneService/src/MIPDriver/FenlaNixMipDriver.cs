using milestoneService.Include;
using milestoneService.Module;

namespace milestoneService.MIPDriver
{
    /// <summary>
    /// Metadata driver of one channel. Not written yet (its own issue): a start does not connect to
    /// the camera and ends Disabled.
    /// </summary>
    public class FenlaNixMipDriver
    {
        private RunStatus m_RunStatus = RunStatus.Disabled;

        public void fnSetRunStatus(RunStatus status) { m_RunStatus = status; }

        public RunStatus fnGetRunStatus() { return m_RunStatus; }

        public void fnStartMetadata(string szIP, int iPort, string szUserName, string szPWD, DorderixChannel channel, Device.MetadataService service)
        {
            m_RunStatus = RunStatus.Disabled;
        }

        public void fnStopMetaData() { m_RunStatus = RunStatus.Disabled; }
    }

    /// <summary>Log tag of the metadata proxy thread.</summary>
    public class AddMipDriver { }
}
