/*
 * Turns device SDK alarm callbacks into VMS alarms for one login. Each handler first drops alarms
 * whose user ID is not this instance's, reads the SDK structure at the given pointer, formats its
 * fields into the description and copies the pictures into snapshots. fnRaiseAlarm then finds the
 * source camera and adds the alarm on the master site. The plate lists are loaded from the
 * database when the object is built and replaced one by one through fnUpdateBlackList; both paths
 * lock m_dicBlackList, so a list update and a plate check never overlap. Errors while raising an
 * alarm are logged and not passed back to the SDK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using milestoneService.Module.Encrypt;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Proxy.AlarmClient;

namespace milestoneService.Module.Alarm
{
    /// <summary>
    /// Handles the device SDK alarms of one logged-in device (alarms of other logins are left to
    /// theirs). A plate on a plate list raises the VMS alarm "ANPR_List&lt;n&gt;" of the first list
    /// it is on, with "Key:Value;" fields (Name: the lists' names, Base64, comma-separated; Remark:
    /// Base64) and the plate and scene pictures; face snapshots and face matches raise "Face
    /// Capture" and "Face Comparison" with the captured (and library) face. The camera of the
    /// alarm's channel is the source.
    /// </summary>
    public class SDKAlarmProcess
    {
        /// <summary>
        /// The login handle the SDK reports as lUserID; alarms with any other value are ignored.
        /// </summary>
        private int m_iUserID;
        private List<DorderixChannel> m_lstChannel;
        /// <summary>Plate lists by index: the name and the entries (LicensePlate, remark), Base64 as stored.</summary>
        private SortedDictionary<int, KeyValuePair<string, DataTable>> m_dicBlackList = new SortedDictionary<int, KeyValuePair<string, DataTable>>();

        public SDKAlarmProcess(int iUserID, List<DorderixChannel> lstChannel)
        {
            m_iUserID = iUserID;
            m_lstChannel = lstChannel;
            // The lists stored before this login; each later change comes through fnUpdateBlackList.
            new ANPRSqlite().ReadBlackLists((iIndex, dtBlackList, szName) => fnUpdateBlackList(iIndex, dtBlackList, szName, true));
        }

        public void fnUpdateBlackList(int iIndex, DataTable dtBlackList, string szName, bool bBlackList)
        {
            // The whole list at this index is replaced; a list not yet known is added.
            lock (m_dicBlackList) m_dicBlackList[iIndex] = new KeyValuePair<string, DataTable>(szName, dtBlackList);
        }

        public void ProcessCommAlarm_ITSPlate(ref CHCNetSDK.NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser)
        {
            if (pAlarmer.lUserID != m_iUserID)
                return;
            CHCNetSDK.NET_DVR_PLATE_RESULT struPlate = (CHCNetSDK.NET_DVR_PLATE_RESULT)Marshal.PtrToStructure(pAlarmInfo, typeof(CHCNetSDK.NET_DVR_PLATE_RESULT));
            // The plate text ends at the first zero byte of the fixed buffer.
            string szPlate = fnText(struPlate.sLicense);
            int iList = 0;
            string szNames = "", szRemark = "";
            lock (m_dicBlackList)
            {
                // SortedDictionary runs in ascending index, so the first list is the one with the
                // lowest index. With a plate on lists 2 and 5, iList is 2, the remark comes from
                // list 2's entry, and Name is list 2's name, a comma and list 5's name.
                foreach (KeyValuePair<int, KeyValuePair<string, DataTable>> list in m_dicBlackList)
                {
                    foreach (DataRow entry in list.Value.Value.Rows)
                    {
                        // Stored plates are Base64; each is decoded and compared ordinally
                        // ignoring case, so "ab123" matches "AB123".
                        if (string.Equals(Base64Helper.Base64Decode(entry["LicensePlate"].ToString()), szPlate, StringComparison.OrdinalIgnoreCase))
                        {
                            if (iList == 0)
                            {
                                iList = list.Key;
                                // The remark stays Base64, as stored.
                                szRemark = entry["remark"].ToString();
                            }
                            szNames += (szNames == "" ? "" : ",") + list.Value.Key;
                            // One match per list is enough, so a list appears in Name only once.
                            break;
                        }
                    }
                }
            }
            // A plate on no list raises no alarm.
            if (iList == 0)
                return;
            List<Snapshot> lstSnapshot = fnSnapshots(struPlate.struPicInfo);
            // The message carries the list index, for example "ANPR_List2"; SnapshotNum counts
            // only the pictures that had data.
            fnRaiseAlarm("ANPR_List" + iList, struPlate.lChannel, "Name:" + szNames + ";Color:" + struPlate.byVehicleColor
                + ";VehicleType:" + struPlate.byVehicleType + ";SnapshotNum:" + lstSnapshot.Count + ";PlateNumber:" + szPlate
                + ";Country:" + struPlate.wCountry + ";PlateColor:" + struPlate.byPlateColor + ";Speed:" + struPlate.wSpeed + ";"
                + (szRemark == "" ? "" : "Remark:" + szRemark + ";"), lstSnapshot);
        }

        public void ProcessCommAlarm_FaceSnap(ref CHCNetSDK.NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser)
        {
            if (pAlarmer.lUserID != m_iUserID)
                return;
            CHCNetSDK.NET_DVR_FACESNAP_RESULT struSnap = (CHCNetSDK.NET_DVR_FACESNAP_RESULT)Marshal.PtrToStructure(pAlarmInfo, typeof(CHCNetSDK.NET_DVR_FACESNAP_RESULT));
            // Gender is the struct's text up to its first zero byte.
            fnRaiseAlarm("Face Capture", struSnap.lChannel, "Gender:" + fnText(struSnap.sGender) + ";", fnSnapshots(struSnap.struFace));
        }

        public void ProcessCommAlarm_SnapMatch(ref CHCNetSDK.NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser)
        {
            if (pAlarmer.lUserID != m_iUserID)
                return;
            CHCNetSDK.NET_DVR_FACE_MATCH_RESULT struMatch = (CHCNetSDK.NET_DVR_FACE_MATCH_RESULT)Marshal.PtrToStructure(pAlarmInfo, typeof(CHCNetSDK.NET_DVR_FACE_MATCH_RESULT));
            // The similarity is shown as a whole percentage: 0.876 gives 88.
            fnRaiseAlarm("Face Comparison", struMatch.lChannel, "Similarity:" + Math.Round(struMatch.fSimilarity * 100) + ";FaceLibName:" + fnText(struMatch.sFaceLibName)
                + ";Name:" + fnText(struMatch.sName) + ";Gender:" + fnText(struMatch.sGender) + ";BirthDate:" + fnText(struMatch.sBirthDate) + ";",
                fnSnapshots(struMatch.struSnapFace, struMatch.struLibFace));
        }

        private void fnRaiseAlarm(string szMessage, int iChannel, string szDescription, List<Snapshot> lstSnapshot)
        {
            try
            {
                // A channel number not in the list falls back to the first channel; an empty list
                // throws, which the catch below logs.
                DorderixChannel channel = m_lstChannel.Find(c => c.m_iChannel == iChannel) ?? m_lstChannel[0];
                VideoOS.Platform.Data.Alarm alarm = new VideoOS.Platform.Data.Alarm
                {
                    EventHeader = new EventHeader
                    {
                        Name = szMessage, Message = szMessage, Priority = 1, Timestamp = DateTime.UtcNow,
                        Source = new EventSource { Name = channel.m_szName, FQID = channel.m_FQID }
                    },
                    Description = szDescription, State = 1, SnapshotList = lstSnapshot
                };
                // A new AlarmClientManager is made for each alarm, and the alarm goes to the
                // master site's server.
                new AlarmClientManager().GetAlarmClient(EnvironmentManager.Instance.MasterSite.FQID.ServerId).Add(alarm);
            }
            catch (Exception ex)
            {
                // Logged only, so a failure never reaches the SDK callback.
                Common.LogHelper.WriteLog(typeof(SDKAlarmProcess), ex);
            }
        }

        private static List<Snapshot> fnSnapshots(params CHCNetSDK.NET_DVR_PICTURE[] struPictures)
        {
            List<Snapshot> lstSnapshot = new List<Snapshot>();
            foreach (CHCNetSDK.NET_DVR_PICTURE struPicture in struPictures)
            {
                // Pictures with no data are skipped, so the list may hold fewer snapshots than
                // pictures given, or none at all.
                if (struPicture.dwDataLen == 0)
                    continue;
                byte[] byImage = new byte[struPicture.dwDataLen];
                // dwDataLen bytes are read from pBuffer into an array the Snapshot owns.
                Marshal.Copy(struPicture.pBuffer, byImage, 0, byImage.Length);
                // TimeOffset is the time of copying, not a time taken from the device.
                lstSnapshot.Add(new Snapshot { Image = byImage, SizeInBytes = byImage.Length, TimeOffset = DateTime.UtcNow });
            }
            return lstSnapshot;
        }

        private static string fnText(byte[] byText)
        {
            // With the bytes 'A', 'B', 0, 'C' the text is "AB"; with no zero byte the whole array
            // is decoded.
            int iLength = Array.IndexOf(byText, (byte)0);
            return Encoding.UTF8.GetString(byText, 0, iLength < 0 ? byText.Length : iLength);
        }
    }
}
