/*
 * Holds one channel's identity, its platform FQID, metadata switch and server port, and the fields
 * of a gateway body camera. The metadata run status comes from whichever driver is attached, or
 * Disabled when none is.
 */
using System;
using milestoneService.Include;
using VideoOS.Platform;

namespace milestoneService.Module
{
    /// <summary>One camera of a device (from the host configuration), or one body camera of a gateway.</summary>
    public class DorderixChannel
    {
        public string m_iID = "";
        public string m_szName = "";
        public int m_iChannel;
        public FQID m_FQID;
        public string m_szStatus = "";
        public bool m_bMetadataAbility;
        public bool m_bMetadataStatus;
        public int m_iServerPort;
        public object m_lockerMetaData = new object();
        public MIPDriver.FenlaNixMipDriver m_fenlaNixMipDriver;
        public bool m_bBodyCamera;
        public string m_szPoliceID = "";
        public string m_szDeviceIndex = "";
        public string m_szEhomeID = "";
        public DateTime m_dataTime;

        public RunStatus fnGetMetadataRunStatus()
        {
            // Reading the field once into a local means the null check and the call use the same
            // driver, even if another thread clears the field in between.
            MIPDriver.FenlaNixMipDriver driver = m_fenlaNixMipDriver;
            return driver != null ? driver.fnGetRunStatus() : RunStatus.Disabled;
        }
    }
}
