/*
 * Runs SQL against one SQLite file. Every call opens a new connection and holds one static lock
 * for its whole duration, so within this process no two calls use the database at once. The first
 * connection to a path runs the embedded schema script. Changing m_szDbPath makes the next call
 * run the script again, for the new file. Arguments bind by position as @p0, @p1 and so on.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace milestoneService.Module
{
    /// <summary>
    /// The service's database: the file m_szDbPath (setting DatabasePath), whose tables are created
    /// from schema.sql when missing. Values go in as parameters @p0, @p1, ... in argument order.
    /// </summary>
    public class SQLite
    {
        public static string m_szDbPath = "milestoneService.db";
        private static readonly object m_locker = new object();
        /// <summary>
        /// Holds the path whose schema script has already run. It is compared with m_szDbPath on
        /// every open and only touched under m_locker.
        /// </summary>
        private static string m_szReadyPath;

        public int ExecuteNonQuery(string szSql, params object[] arrValues)
        {
            lock (m_locker)
                using (SqliteConnection connection = Open())
                using (SqliteCommand command = Command(connection, szSql, arrValues))
                    return command.ExecuteNonQuery();
        }

        /// <summary>Runs the statement once per value set, in one transaction.</summary>
        public List<int> ExecuteNonQueryAll(string szSql, IEnumerable<object[]> lstValues)
        {
            List<int> lstResult = new List<int>();
            lock (m_locker)
                using (SqliteConnection connection = Open())
                using (SqliteTransaction transaction = connection.BeginTransaction())
                {
                    foreach (object[] arrValues in lstValues)
                        using (SqliteCommand command = Command(connection, szSql, arrValues))
                            lstResult.Add(command.ExecuteNonQuery());
                    // Commit is reached only if every statement succeeded. Any exception skips it,
                    // and disposing the uncommitted transaction rolls back all the statements.
                    transaction.Commit();
                }
            return lstResult;
        }

        public DataTable ExecuteQuery(string szSql, params object[] arrValues)
        {
            DataTable table = new DataTable();
            lock (m_locker)
                using (SqliteConnection connection = Open())
                using (SqliteCommand command = Command(connection, szSql, arrValues))
                using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
                    adapter.Fill(table);
            return table;
        }

        private static SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + m_szDbPath + ";Version=3;");
            connection.Open();
            // The script runs on the first open of a path in this process, even when the file
            // already exists, so it has to accept tables that are already there.
            if (m_szReadyPath != m_szDbPath)
            {
                using (Stream stream = typeof(SQLite).Assembly.GetManifestResourceStream("milestoneService.schema.sql"))
                using (SqliteCommand command = new SqliteCommand(new StreamReader(stream).ReadToEnd(), connection))
                    command.ExecuteNonQuery();
                // The path is recorded only after the script succeeds, so a failed script is tried
                // again on the next call.
                m_szReadyPath = m_szDbPath;
            }
            return connection;
        }

        private static SqliteCommand Command(SqliteConnection connection, string szSql, object[] arrValues)
        {
            SqliteCommand command = new SqliteCommand(szSql, connection);
            // Example: ExecuteNonQuery(sql, id, 1, 8000) binds @p0 to id, @p1 to 1 and @p2 to
            // 8000.
            for (int i = 0; i < arrValues.Length; i++)
                command.Parameters.AddWithValue("@p" + i, arrValues[i]);
            return command;
        }
    }
}
