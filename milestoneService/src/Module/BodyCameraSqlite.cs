/*
 * Stores police officers in the PoliceInfo table and group names in PoliceGroupName, using a fresh
 * SQLite wrapper for each call. SQL is built by concatenation, with every value passed through
 * EscapeSql. Renaming or deleting a group also updates or deletes the PoliceInfo rows that carry
 * that group name. The two search methods return their tables as JSON.
 */
using milestoneService.Include;
using milestoneService.Model;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Linq;

namespace milestoneService.Module
{
    class BodyCameraSqlite
    {
        /// <summary>
        /// Doubling single quotes keeps a value inside its literal, so O'Neil becomes O''Neil. Null
        /// stays null and concatenates as empty text, which gives ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public void AddPoliceInfo(UploadPoliceInfo info)
        {
            SQLite mySqlite = new SQLite();
            string sqlString = "";

            // Positional insert, so the table's columns must be ID, name and group, in that order.
            sqlString = "INSERT INTO " + "PoliceInfo" + " VALUES" + "('" + EscapeSql(info.m_sPoliceID) + "','" + EscapeSql(info.m_szPoliceName) + "','" + EscapeSql(info.m_szPoliceGroup) + "');";
            mySqlite.ExecuteNonQuery(sqlString);
        }

        public void EditPoliceInfo(UploadPoliceInfo info)
        {
            SQLite mySqlite = new SQLite();
            string sqlString = "";

            // Changes only the group; an unknown ID updates no rows.
            sqlString = "UPDATE " + "PoliceInfo" + " SET " + "PoliceGroup='" + EscapeSql(info.m_szPoliceGroup) + "'" + " WHERE PoliceID='" + EscapeSql(info.m_sPoliceID) + "'" + ";";
            mySqlite.ExecuteNonQuery(sqlString);
        }

        public void DeletePoliceInfo(UploadPoliceInfo info)
        {
            SQLite mySqlite = new SQLite();
            string sqlString = "DELETE FROM " + "PoliceInfo" + " WHERE " + "PoliceID = '" + EscapeSql(info.m_sPoliceID) + "'" + ";";
            mySqlite.ExecuteNonQuery(sqlString);
        }

        public string SearchPoliceInfo()
        {
            DataTable dtPoliceInfo = SearchPoliceInfoDatatable();
            // Newtonsoft writes the DataTable as a JSON array with one object per row, keyed by
            // column name.
            return JsonConvert.SerializeObject(dtPoliceInfo);
        }


        public DataTable SearchPoliceInfoDatatable()
        {
            SQLite mySqlite = new SQLite();
            string sqlString = "select * from " + "PoliceInfo";
            return mySqlite.ExecuteQuery(sqlString);
        }


        public string SearchGroupName()
        {
            DataTable dtGroupName = SearchGroupNameDatatable();
            return JsonConvert.SerializeObject(dtGroupName);
        }


        public void AddGroupName(PoliceGroup groupName)
        {
            SQLite mySqlite = new SQLite();
            // The new group is named from m_szOldName.
            string sqlString = "INSERT INTO " + "PoliceGroupName(GroupName)" + " VALUES" + "('" + EscapeSql(groupName.m_szOldName) + "');";
            mySqlite.ExecuteQuery(sqlString);
        }


        public DataTable SearchGroupNameDatatable()
        {
            SQLite mySqlite = new SQLite();
            string sqlString = "select * from " + "PoliceGroupName";
            return mySqlite.ExecuteQuery(sqlString);
        }

        public void ChangePoliceGroupName(PoliceGroup groupName)
        {
            SQLite mySqlite = new SQLite();
            // Two separate statements, both keyed on the old name: the group row is renamed first,
            // then the officers in that group.
            string sqlString = "UPDATE " + "PoliceGroupName" + " SET " + "GroupName='" + EscapeSql(groupName.m_szNewName) + "'" + " WHERE GroupName='" + EscapeSql(groupName.m_szOldName) + "'" + ";";
            mySqlite.ExecuteNonQuery(sqlString);

            UpdatePoliceInfo(groupName);
        }


        public void UpdatePoliceInfo(PoliceGroup groupName)
        {
            SQLite mySqlite = new SQLite();
            string sqlString = "UPDATE " + "PoliceInfo" + " SET " + "PoliceGroup='" + EscapeSql(groupName.m_szNewName) + "'" + " WHERE PoliceGroup='" + EscapeSql(groupName.m_szOldName) + "'" + ";";
            mySqlite.ExecuteNonQuery(sqlString);
        }

        public void DeletePoliceGroupName(string szGroupName)
        {
            SQLite mySqlite = new SQLite();
            string sqlString = "DELETE FROM " + "PoliceGroupName" + " WHERE " + "GroupName = '" + EscapeSql(szGroupName) + "'" + ";";

            // The officers of the group are deleted before the group row itself.
            DeletePoliceInfo(szGroupName);
            mySqlite.ExecuteNonQuery(sqlString);
        }

        public void DeletePoliceInfo(string groupName)
        {
            SQLite mySqlite = new SQLite();
            string sqlString = "DELETE FROM " + "PoliceInfo" + " WHERE " + "PoliceGroup='" + EscapeSql(groupName) + "'" + ";";
            mySqlite.ExecuteNonQuery(sqlString);
        }
    }
}
