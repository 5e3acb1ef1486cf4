/*
 * Adds device-level operations on top of ConvertPackage: pushing metadata and alarm settings, and
 * pulling server status back into the caller's own DorderixDeviceInfo objects. Devices are matched
 * by IP and port, then channels by channel number.
 */
using JalroVan.TransBase;
using System;
using System.Collections.Generic;

namespace JalroVan.Control
{
    public class Exchange : ConvertPackage
    {
        public void fnConfigMetadata(List<DorderixDeviceInfo> lstDeviceInfo)
        {

            // The reply is discarded, so a failed send leaves no trace here beyond
            // DorderixTcpClient.m_bConnected.
            fnSendContentWithRecv(lstDeviceInfo, "metadataConfig");

        }

        public void CompareChannel(List<DorderixChannel> lstSrcChannel,
            List<DorderixChannel> lstDstChannel)
        {
            foreach(DorderixChannel srcChannel in lstSrcChannel)
            {
                foreach(DorderixChannel dstChannel in lstDstChannel)
                {
                    // Every pair is compared; if lstDstChannel holds the same channel number
                    // twice, the later entry's values win.
                    if(srcChannel.m_iChannel==dstChannel.m_iChannel)
                    {
                        srcChannel.m_bStatus = dstChannel.m_bStatus;
                        srcChannel.m_iServerPort = dstChannel.m_iServerPort;
                    }
                }
            }
        }

        public void fnConfigAlarm(List<DorderixDeviceInfo> lstDeviceInfo)
        {
            fnSendContentWithRecv(lstDeviceInfo, "alarmConfig");
        }

        public void fnGetServerStatus(List<DorderixDeviceInfo> lstDeviceInfo)
        {
            string szResponse = fnSendContentWithRecv(
                 lstDeviceInfo, "getServerStatus");

            // A fail reply parses to an empty list, because its first child holds "fail", so no
            // device is changed. An empty reply makes LoadXml throw out of this method.
            List<DorderixDeviceInfo> lstResult = fnGetResponse(szResponse);

            foreach (DorderixDeviceInfo deviceInfo in lstDeviceInfo)
            {
                foreach(DorderixDeviceInfo resultDevice in lstResult)
                {
                    if(deviceInfo.m_szIP.Equals(resultDevice.m_szIP)
                        && deviceInfo.m_iPort.Equals(resultDevice.m_iPort))
                    {
                        // Devices missing from the reply keep their current values.
                        deviceInfo.m_bAlarmStatus = resultDevice.m_bAlarmStatus;
                        CompareChannel(deviceInfo.m_lstChannels, 
                            resultDevice.m_lstChannels);
                    }
                }
            }
        }




        #region Status
        public RunStatus fnGetServerStatus(
            DorderixDeviceInfo dorderixDeviceInfo, string szCommand)
        {
            try
            {
                string szResponse = fnSendContentWithRecv(dorderixDeviceInfo, szCommand);

                return fnGetResponseStatus(szResponse, szCommand);
            }
            catch (System.Exception exc)
            {
                // Any exception, including the Enum.Parse failure when the status node is absent,
                // is reported as RunStatus.Disabled.
                return RunStatus.Disabled;
            }
        }

        #endregion
    }
}
