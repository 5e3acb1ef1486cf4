/*
 * Writes the status of one device or channel into one of two SQLite tables as soon as it changes,
 * and later copies the stored rows back onto a freshly loaded device list. Every call makes a new
 * SQLite object, so all its locking and connection handling live in that class. fnRestoreStatus
 * reads both tables whole and matches rows by id. Devices and channels that have no stored row
 * keep the values they already hold.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace milestoneService.Module
{
    /// <summary>
    /// Stores the statuses the set requests ask for (metadata status and port per channel; alarm,
    /// ANPR and face flags and SDK port per device) and puts them back at start.
    /// </summary>
    public class ExchangeSqlite
    {
        public void ChangeMetadataStatus(DorderixChannel channel)
        {
            // No column list is given, so the values fill the table's columns in declared order.
            // Booleans go in as 1 or 0, and the restore reads any non-zero value as true.
            new SQLite().ExecuteNonQuery("INSERT OR REPLACE INTO MetadataStatus VALUES (@p0, @p1, @p2)",
                channel.m_iID, channel.m_bMetadataStatus ? 1 : 0, channel.m_iServerPort);
        }

        /// <summary>
        /// All three changes rewrite the whole device row, so each of them also saves the other two
        /// flags and the SDK port as they currently stand.
        /// </summary>
        public void ChangeAlarmStatus(DorderixDeviceSDKInfo device) { SaveDevice(device); }

        public void ChangeANPRStatus(DorderixDeviceSDKInfo device) { SaveDevice(device); }

        public void ChangeFaceStatus(DorderixDeviceSDKInfo device) { SaveDevice(device); }

        private void SaveDevice(DorderixDeviceSDKInfo device)
        {
            new SQLite().ExecuteNonQuery("INSERT OR REPLACE INTO DeviceStatus VALUES (@p0, @p1, @p2, @p3, @p4)", device.m_iID,
                device.m_bAlarmStatus ? 1 : 0, device.fnGetRecvANPRAlarmFlag() ? 1 : 0, device.fnGetRecvFaceAlarmFlag() ? 1 : 0, device.m_iSDKPort);
        }

        public void fnRestoreStatus(List<DorderixDeviceSDKInfo> lstDevice)
        {
            SQLite sqlite = new SQLite();
            // Both tables are read once and indexed by their first column, taken here as the id,
            // rather than queried once per device.
            Dictionary<string, DataRow> dicDevice = Rows(sqlite.ExecuteQuery("SELECT * FROM DeviceStatus"));
            Dictionary<string, DataRow> dicChannel = Rows(sqlite.ExecuteQuery("SELECT * FROM MetadataStatus"));
            DataRow row;
            foreach (DorderixDeviceSDKInfo device in lstDevice)
            {
                if (dicDevice.TryGetValue(device.m_iID, out row))
                {
                    // Convert.ToInt32 throws on a NULL cell, and the exception ends the restore
                    // for every device not yet reached.
                    device.m_bAlarmStatus = Convert.ToInt32(row["AlarmStatus"]) != 0;
                    device.fnSetRecvANPRAlarmFlag(Convert.ToInt32(row["ANPRStatus"]) != 0);
                    device.fnSetRecvFaceAlarmFlag(Convert.ToInt32(row["FaceStatus"]) != 0);
                    device.m_iSDKPort = Convert.ToInt32(row["SDKPort"]);
                }
                foreach (DorderixChannel channel in device.m_lstChannel)
                {
                    if (dicChannel.TryGetValue(channel.m_iID, out row))
                    {
                        channel.m_bMetadataStatus = Convert.ToInt32(row["Status"]) != 0;
                        channel.m_iServerPort = Convert.ToInt32(row["Port"]);
                    }
                }
            }
        }

        private static Dictionary<string, DataRow> Rows(DataTable table)
        {
            Dictionary<string, DataRow> dicRows = new Dictionary<string, DataRow>();
            // If two rows have the same first-column text, the later one replaces the earlier one
            // in the dictionary.
            foreach (DataRow row in table.Rows) dicRows[row[0].ToString()] = row;
            return dicRows;
        }
    }
}
