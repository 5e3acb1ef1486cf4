using System;
using System.Collections.Generic;
using System.Data;
using milestoneService.Include;
using Newtonsoft.Json;

namespace milestoneService.Module
{
    /// <summary>
    /// The plate lists: ten lists (BlackListName: index 1..10 and name), their entries in BlackList
    /// (LicensePlate, remark). Names, plates and remarks are Base64 of UTF-8, as the clients send them.
    /// </summary>
    class ANPRSqlite
    {
        /// <summary>Adds the entries to the list, replacing an entry with the same plate.</summary>
        public List<LicenseStatus> AddBlackList(BlackList blackList)
        {
            List<object[]> lstValues = new List<object[]>();
            foreach (License license in blackList.m_lstBlackList)
                lstValues.Add(new object[] { blackList.m_szBlackListNameIndex, license.m_szLicense, license.m_szRemark });
            List<int> lstResult = new SQLite().ExecuteNonQueryAll("INSERT OR REPLACE INTO BlackList VALUES (@p0, @p1, @p2)", lstValues);
            List<LicenseStatus> lstStatus = new List<LicenseStatus>();
            for (int i = 0; i < lstResult.Count; i++)
                lstStatus.Add(new LicenseStatus { m_szLicense = blackList.m_lstBlackList[i].m_szLicense, m_bStatus = lstResult[i] > 0 });
            return lstStatus;
        }

        public void DeleteBalckListAll(string szBlackListNameIndex)
        {
            new SQLite().ExecuteNonQuery("DELETE FROM BlackList WHERE BlackListNameIndex = @p0", szBlackListNameIndex);
        }

        public void DeleteBalckList(BlackList blackList)
        {
            List<object[]> lstValues = new List<object[]>();
            foreach (License license in blackList.m_lstBlackList)
                lstValues.Add(new object[] { blackList.m_szBlackListNameIndex, license.m_szLicense });
            new SQLite().ExecuteNonQueryAll("DELETE FROM BlackList WHERE BlackListNameIndex = @p0 AND LicensePlate = @p1", lstValues);
        }

        /// <summary>Entries of the list with this (plain text) name, columns LicensePlate and remark.</summary>
        public string SearchBlackList(string szBlackListName)
        {
            string szName = Encrypt.Base64Helper.Base64Encode(szBlackListName ?? "");
            return JsonConvert.SerializeObject(new SQLite().ExecuteQuery("SELECT LicensePlate, remark FROM BlackList WHERE BlackListNameIndex = "
                + "(SELECT BlackListNameIndex FROM BlackListName WHERE BlackListName = @p0)", szName));
        }

        /// <summary>Hands each stored list to the action: its index, its entries (LicensePlate, remark) and its name.</summary>
        public void ReadBlackLists(Action<int, DataTable, string> handle)
        {
            SQLite sqlite = new SQLite();
            foreach (DataRow list in sqlite.ExecuteQuery("SELECT BlackListNameIndex, BlackListName FROM BlackListName").Rows)
                handle(Convert.ToInt32(list[0]), sqlite.ExecuteQuery("SELECT LicensePlate, remark FROM BlackList WHERE BlackListNameIndex = @p0", list[0]), list[1].ToString());
        }

        public string SearchBlackListName()
        {
            return JsonConvert.SerializeObject(new SQLite().ExecuteQuery("SELECT BlackListNameIndex, BlackListName FROM BlackListName ORDER BY BlackListNameIndex"));
        }

        public void ChangeBlackListName(BlackListName blackListName)
        {
            new SQLite().ExecuteNonQuery("UPDATE BlackListName SET BlackListName = @p1 WHERE BlackListNameIndex = @p0",
                blackListName.m_szBlackListNameIndex, blackListName.m_szBlackListName);
        }
    }
}
