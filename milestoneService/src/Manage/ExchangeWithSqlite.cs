/*
 * Turns database rows into what other parts of the service consume. The plate lists go to each SDK
 * device through fnSetBlackList. The officer and group queries are run again on every call and
 * written as XML through Add and Decode, with each officer's online state taken from the live
 * device list that MipDriverExchange returns. Nothing is cached, so each string reflects the
 * database and the devices at the moment of the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using milestoneService.Include;
using milestoneService.Module;
using milestoneService.Module.Encrypt;

namespace milestoneService.Manage
{
    /// <summary>
    /// Database contents handed on: the plate lists to the devices logged in through the SDK, and the
    /// officers and groups as the XML the body-camera plug-in reads (names decoded from Base64).
    /// </summary>
    public static class ExchangeWithSqlite
    {
        /// <summary>
        /// For L lists and D devices this makes L × D calls, since each list goes to every device
        /// in lstDeviceInfo.
        /// </summary>
        public static void fnUpdateBlackListRun(List<DorderixDeviceSDKInfo> lstDeviceInfo)
        {
            // Also to devices whose plate alarms are off, so they match the current lists once on again.
            new ANPRSqlite().ReadBlackLists((iIndex, dtEntries, szName) =>
            {
                foreach (DorderixDeviceSDKInfo device in lstDeviceInfo)
                    device.fnSetBlackList(iIndex, dtEntries, szName, true);
            });
        }

        /// <summary>&lt;PoliceInfoList&gt; with one &lt;PoliceInfo&gt; (ID, Name, GroupName, Online, SOSStatus, ip, chan) per officer.</summary>
        public static string fnUpdatePoliceInfo()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("PoliceInfoList");
            document.AppendChild(root);
            foreach (DataRow row in new BodyCameraSqlite().SearchPoliceInfoDatatable().Rows)
            {
                // Officer IDs go out unchanged, while names and groups are decoded from Base64.
                string szID = row["PoliceID"].ToString();
                DorderixDeviceSDKInfo gateway = null;
                // gateway is set only when a camera is found, which is why it is read only under
                // camera != null.
                DorderixChannel camera = FindOnlineCamera(szID, ref gateway);
                XmlElement police = Add(root, "PoliceInfo", null);
                Add(police, "ID", szID);
                Add(police, "Name", Decode(row["PoliceName"]));
                Add(police, "GroupName", Decode(row["PoliceGroup"]));
                Add(police, "Online", camera != null ? "true" : "false");
                // Always false here: this XML reports no SOS state.
                Add(police, "SOSStatus", "false");
                // An offline officer gets empty ip and chan elements.
                Add(police, "ip", camera != null ? gateway.m_szIP : "");
                Add(police, "chan", camera != null ? camera.m_szName : "");
            }
            return Util.ConvertXmlToString(document);
        }

        /// <summary>&lt;PoliceInfo&gt; with the officer's ID and GroupName.</summary>
        public static string fnUpdateOnePoliceInfo(string szPoliceID)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("PoliceInfo");
            document.AppendChild(root);
            Add(root, "ID", szPoliceID);
            foreach (DataRow row in new BodyCameraSqlite().SearchPoliceInfoDatatable().Rows)
            {
                // Every row with this ID adds a GroupName, so duplicate rows give several; an
                // unknown ID gives a PoliceInfo with only its ID.
                if (row["PoliceID"].ToString() == szPoliceID)
                    Add(root, "GroupName", Decode(row["PoliceGroup"]));
            }
            return Util.ConvertXmlToString(document);
        }

        /// <summary>&lt;PoliceGroupList&gt; with one &lt;GroupName&gt; per group.</summary>
        public static string fnUpdateGroupInfo()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("PoliceGroupList");
            document.AppendChild(root);
            foreach (DataRow row in new BodyCameraSqlite().SearchGroupNameDatatable().Rows)
                Add(root, "GroupName", Decode(row["GroupName"]));
            return Util.ConvertXmlToString(document);
        }

        private static DorderixChannel FindOnlineCamera(string szPoliceID, ref DorderixDeviceSDKInfo gateway)
        {
            foreach (DorderixDeviceSDKInfo device in MipDriverExchange.fnGetDeviceInfo())
            {
                // Only gateway devices are searched for body cameras; other devices are skipped.
                if (!device.m_bDorderixGateWay)
                    continue;
                foreach (DorderixChannel channel in device.m_lstChannel)
                {
                    // The first online body camera with this officer's ID wins, in device and
                    // channel order; the status must be exactly "online".
                    if (channel.m_bBodyCamera && channel.m_szPoliceID == szPoliceID && channel.m_szStatus == "online")
                    {
                        gateway = device;
                        return channel;
                    }
                }
            }
            return null;
        }

        private static XmlElement Add(XmlElement parent, string szName, string szText)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(szName);
            // Null or empty text leaves the element empty, for example an empty ip element for an
            // offline officer.
            if (!string.IsNullOrEmpty(szText))
                element.InnerText = szText;
            parent.AppendChild(element);
            return element;
        }

        private static string Decode(object value)
        {
            // A NULL column gives an empty string instead of being passed to the decoder.
            return value == DBNull.Value ? "" : Base64Helper.Base64Decode(value.ToString());
        }
    }
}
