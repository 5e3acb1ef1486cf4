/*
 * Integration tests that start the service in the test process against a new temporary database
 * file and drive it over TCP through the ConvertPackage client. TestService.Start runs once per
 * process under a lock and stores the listening port in the static DorderixTcpClient fields that
 * every client reads. Restart stops the service and starts it again on the same file, so tests can
 * check what persists. Tests compare answers with the host configuration items or with rows they
 * wrote under their own ID range (700x, 710x, 730x), so tests sharing the database do not see each
 * other's officers. Text fields travel as Base64 of UTF-8, which B64 and Text convert.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Chat.Client;
using JalroVan.Control;
using JalroVan.TransBase;
using milestoneService;
using milestoneService.TransBase;
using VideoOS.Platform;
using Xunit;

namespace Tests
{
    /// <summary>The service started in the test process on a free port, with its own database file.</summary>
    public static class TestService
    {
        /// <summary>
        /// Path of the database file. It is null until the first Start, and once it is set, later
        /// Start calls return at once.
        /// </summary>
        private static string _db;

        public static void Start()
        {
            // Locking on the type object serialises test-class constructors running in parallel,
            // so only one of them creates the database and starts the service.
            lock (typeof(TestService))
            {
                if (_db != null) return;
                StandIns.Start();
                // A new GUID per process gives every test run its own empty database file in the
                // temp directory.
                _db = Path.Combine(Path.GetTempPath(), "milestoneService-" + Guid.NewGuid().ToString("N") + ".db");
                // Deletes the file when the test app domain unloads, after the service has used it
                // for the whole run.
                AppDomain.CurrentDomain.DomainUnload += (s, e) => File.Delete(_db);
                DorderixTcpClient.m_szIP = "127.0.0.1";
                // fnStart is given port 0 and returns the port it actually listens on, and that
                // value is what every client connects to.
                DorderixTcpClient.m_iPort = ServiceMain.fnStart(_db, 0, "admin", "admin");
            }
        }

        public static void Restart()
        {
            // Start comes first so that a Restart called before any Start still has a database
            // file and a running service to stop.
            Start();
            ServiceMain.fnStop();
            // The port is stored again because the restarted listener may be given a different
            // one.
            DorderixTcpClient.m_iPort = ServiceMain.fnStart(_db, 0, "admin", "admin");
        }

        /// <summary>
        /// Inverse of Text, so Text(B64("Anna")) gives "Anna" back.
        /// </summary>
        public static string B64(string text) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(text)); }

        /// <summary>
        /// Takes object and calls ToString, so a DataRow cell can be passed straight in.
        /// </summary>
        public static string Text(object b64) { return Encoding.UTF8.GetString(Convert.FromBase64String(b64.ToString())); }
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor runs before every test, while
    /// all instances share the one service and database.
    /// </summary>
    public class ServiceTests
    {
        private readonly ConvertPackage _client;

        public ServiceTests()
        {
            TestService.Start();
            _client = new ConvertPackage();
        }

        /// <summary>
        /// m_iIndex is the zero-based position of the first item and m_iNum is the most items to
        /// return, as the paging asserts below show.
        /// </summary>
        private static ListCondition Page(int index, int num) { return new ListCondition { m_iIndex = index, m_iNum = num }; }

        [Fact]
        public void CountsAndPagedListsComeFromTheHostConfiguration()
        {
            // The children of the first Camera-kind item and the first Hardware-kind item are the
            // cameras and hardware the service is expected to report.
            List<Item> cameras = Configuration.Instance.GetItemsByKind(Kind.Camera)[0].GetChildren();
            List<Item> hardware = Configuration.Instance.GetItemsByKind(Kind.Hardware)[0].GetChildren();

            int channels = _client.fnGetListCount(FunctionType.GetMetaDataDevNum);
            Assert.Equal(cameras.Count, channels);
            List<MetadataInfo> all = _client.fnGetMetadataList(Page(0, 100));
            // Both sides are sorted, so only the set of IDs is compared, not the order the service
            // lists them in.
            Assert.Equal(cameras.Select(c => c.FQID.ObjectId.ToString()).OrderBy(s => s), all.Select(m => m.m_iID).OrderBy(s => s));
            Item gate = cameras[0];
            MetadataInfo listed = all.Single(m => m.m_iID == gate.FQID.ObjectId.ToString());
            Assert.Equal(gate.Name, listed.m_szName);
            // A channel's IP is the Address property of the hardware item whose ObjectId equals
            // the camera's ParentId.
            Assert.Equal(hardware.Single(h => h.FQID.ObjectId == gate.FQID.ParentId).Properties["Address"], listed.m_szIP);
            // With six channels, Page(4, 5) asks for five items from index 4. Only two remain, so
            // the service must return a short last page equal to the tail of the full list.
            List<MetadataInfo> lastPage = _client.fnGetMetadataList(Page(channels - 2, 5));
            Assert.Equal(all.Skip(channels - 2).Select(m => m.m_iID), lastPage.Select(m => m.m_iID));

            // The alarm and ANPR device counts both equal the hardware count, one entry per
            // hardware item.
            Assert.Equal(hardware.Count, _client.fnGetListCount(FunctionType.GetAlarmDevNum));
            Assert.Equal(hardware.Count, _client.fnGetListCount(FunctionType.GetANPRDevNum));
            List<AlarmInfo> alarms = _client.fnGetAlarmInfo(Page(0, 100));
            Assert.Equal(hardware.Select(h => h.FQID.ObjectId.ToString()).OrderBy(s => s), alarms.Select(a => a.m_iID).OrderBy(s => s));
            // Page(1, 1) must return the second entry of the full list, which requires the alarm
            // list to keep the same order between calls.
            Assert.Equal(alarms[1].m_iID, _client.fnGetAlarmInfo(Page(1, 1)).Single().m_iID);
            // Compared in order: the ANPR list carries the same IDs as the alarm list, in the same
            // sequence.
            Assert.Equal(alarms.Select(a => a.m_iID), _client.fnGetANPRInfo(Page(0, 100)).Select(a => a.m_iID));
            // For the face and body-camera lists only the count and the list length are checked
            // against each other, not against the configuration.
            Assert.Equal(_client.fnGetListCount(FunctionType.GetFaceDevNum), _client.fnGetFaceInfo(Page(0, 100)).Count);
            Assert.Equal(_client.fnGetListCount(FunctionType.GetBodyCameraDevNum), _client.fnGetBodyCameraInfo(Page(0, 100)).Count);
        }

        [Fact]
        public void PoliceOfficersAreAddedEditedDeletedAndKeptAcrossARestart()
        {
            // IDs 7001 and 7002 are used only here, so the LIKE '700*' filter after the restart
            // sees this test's rows alone.
            _client.fnAddPoliceInfo(new UploadPoliceInfo { m_sPoliceID = "7001", m_szPoliceName = TestService.B64("Anna"), m_szPoliceGroup = TestService.B64("Day") });
            _client.fnAddPoliceInfo(new UploadPoliceInfo { m_sPoliceID = "7002", m_szPoliceName = TestService.B64("Ben"), m_szPoliceGroup = TestService.B64("Day") });
            // Edit matches on m_sPoliceID and replaces the group with Night.
            _client.fnEditPoliceInfo(new UploadPoliceInfo { m_sPoliceID = "7001", m_szPoliceName = TestService.B64("Anna"), m_szPoliceGroup = TestService.B64("Night") });
            // Delete needs only the ID.
            _client.fnDeletePoliceInfo(new UploadPoliceInfo { m_sPoliceID = "7002" });

            // After the stop and start, the checks below can only be satisfied by what the service
            // wrote to the database file.
            TestService.Restart();
            // DataTable.Select treats * as the LIKE wildcard, so this keeps IDs starting with 700.
            DataRow[] officers = _client.fnSearchPoliceInfo().Select("PoliceID LIKE '700*'");
            Assert.Single(officers);
            Assert.Equal("7001", officers[0]["PoliceID"]);
            // PoliceName and PoliceGroup come back Base64-encoded, so they are decoded before
            // comparing.
            Assert.Equal("Anna", TestService.Text(officers[0]["PoliceName"]));
            Assert.Equal("Night", TestService.Text(officers[0]["PoliceGroup"]));
        }

        [Fact]
        public void TheOfficerListChatRequestIsAnsweredFromTheDatabase()
        {
            _client.fnAddPoliceInfo(new UploadPoliceInfo { m_sPoliceID = "7301", m_szPoliceName = TestService.B64("Fay"), m_szPoliceGroup = TestService.B64("Day") });
            var replies = new BlockingCollection<ChatData>();
            // The receiver sees every chat message, including the request itself, and keeps only
            // replies of the response type.
            MessageReceiver receiver = (message, dest, source) =>
            {
                ChatData data = (ChatData)message.Data;
                if (data.szType == "PoliceInfoList_Response") replies.Add(data);
                return null;
            };
            // Subscribing before sending means a fast reply cannot be missed; the finally block
            // unsubscribes even when an assert fails.
            ChatClient.GetInstance().ChatEvent += receiver;
            try
            {
                ChatClient.GetInstance().OnClickSend(new ChatData { szType = "PoliceInfoList_Request", szData = "", szIp = "" });
                ChatData reply;
                // Waits up to 5000 ms, so a missing reply fails the test instead of hanging it.
                Assert.True(replies.TryTake(out reply, 5000));
                XmlDocument officers = new XmlDocument();
                officers.LoadXml(reply.szData);
                // Unlike the DataTable search, the chat reply carries name and group as plain
                // text, which is why they are compared without decoding.
                XmlNode fay = officers.SelectSingleNode("/PoliceInfoList/PoliceInfo[ID='7301']");
                Assert.Equal("Fay", fay["Name"].InnerText);
                Assert.Equal("Day", fay["GroupName"].InnerText);
                // An officer added through the service is reported offline.
                Assert.Equal("false", fay["Online"].InnerText);
            }
            finally { ChatClient.GetInstance().ChatEvent -= receiver; }
        }

        [Fact]
        public void PoliceGroupsAreAddedRenamedDeletedAndKeptAcrossARestart()
        {
            // m_szOldName carries the name when adding; m_szNewName is only used for a rename.
            _client.fnAddPoliceGroup(new PoliceGroup { m_szOldName = TestService.B64("Alpha") });
            _client.fnAddPoliceGroup(new PoliceGroup { m_szOldName = TestService.B64("Beta") });
            _client.fnAddPoliceInfo(new UploadPoliceInfo { m_sPoliceID = "7101", m_szPoliceName = TestService.B64("Cleo"), m_szPoliceGroup = TestService.B64("Alpha") });
            _client.fnAddPoliceInfo(new UploadPoliceInfo { m_sPoliceID = "7102", m_szPoliceName = TestService.B64("Dan"), m_szPoliceGroup = TestService.B64("Beta") });
            // Renaming Alpha to Gamma must also move Cleo's group. Deleting Beta must remove Dan
            // (7102), since only one 710x row is expected after the restart.
            _client.fnChangePoliceGroup(new PoliceGroup { m_szOldName = TestService.B64("Alpha"), m_szNewName = TestService.B64("Gamma") });
            _client.fndeletePoliceGroup(new PoliceGroup { m_szOldName = TestService.B64("Beta") });

            TestService.Restart();
            // GroupName in the group table is read as plain text, while PoliceGroup on officer
            // rows is Base64 and is decoded.
            List<string> groups = _client.fnSearchPoliceGroup().Rows.Cast<DataRow>().Select(r => r["GroupName"].ToString()).ToList();
            Assert.Contains("Gamma", groups);
            Assert.DoesNotContain("Alpha", groups);
            Assert.DoesNotContain("Beta", groups);
            DataRow[] officers = _client.fnSearchPoliceInfo().Select("PoliceID LIKE '710*'");
            Assert.Single(officers);
            Assert.Equal("Gamma", TestService.Text(officers[0]["PoliceGroup"]));
        }

        [Fact]
        public void PlateListsAreRenamedFilledSearchedAndEmptied()
        {
            DataTable names = _client.fnSearchBlackListName();
            // The service offers exactly ten plate-list names, keyed by BlackListNameIndex.
            Assert.Equal(10, names.Rows.Count);
            // List 3 is renamed to Vans, and from then on its plates are searched by that name
            // rather than by index.
            _client.fnChangeBlackListName(new BlackListName { m_szBlackListNameIndex = "3", m_szBlackListName = TestService.B64("Vans") });
            // The list name comes back undecoded, unlike the plates.
            Assert.Equal("Vans", _client.fnSearchBlackListName().Select("BlackListNameIndex = 3")[0]["BlackListName"]);

            List<LicenseStatus> added = _client.fnAddBlackList(Upload("3", false, "AB123", "CD456"));
            // fnAddBlackList returns one LicenseStatus per plate, and every one must report
            // success.
            Assert.True(added.All(s => s.m_bStatus));
            // With append true, EF789 is added next to AB123 and CD456 instead of replacing them.
            _client.fnAddBlackList(Upload("3", true, "EF789"));
            // Deleting needs only the list index and the Base64 plate; no remark is given.
            _client.fnDeleteBlackList(new BlackList { m_szBlackListNameIndex = "3", m_lstBlackList = new List<License> { new License { m_szLicense = TestService.B64("CD456") } } });
            Assert.Equal(new[] { "AB123", "EF789" }, Plates("Vans"));

            // With append false, the upload replaces the whole list: AB123 and EF789 go, and only
            // GH000 is left.
            _client.fnAddBlackList(Upload("3", false, "GH000"));
            Assert.Equal(new[] { "GH000" }, Plates("Vans"));
        }

        /// <summary>
        /// Each plate and its "remark" text are Base64-encoded; append maps to m_bAppenList.
        /// </summary>
        private static UpLoadBlackList Upload(string index, bool append, params string[] plates)
        {
            return new UpLoadBlackList
            {
                m_szBlackListNameIndex = index, m_bAppenList = append,
                m_lstBlackList = plates.Select(p => new License { m_szLicense = TestService.B64(p), m_szRemark = TestService.B64("remark " + p) }).ToList()
            };
        }

        private string[] Plates(string listName)
        {
            // The LicensePlate values are decoded and sorted, so the expected arrays can be
            // written in alphabetical order whatever order the rows are stored in.
            return _client.fnSearchBlackList(listName).Rows.Cast<DataRow>().Select(r => TestService.Text(r["LicensePlate"])).OrderBy(p => p).ToArray();
        }

        [Fact]
        public void SetRequestsStoreTheRequestedStatusAcrossARestart()
        {
            // The first alarm device ID is reused for the alarm, ANPR and face requests, and the
            // first metadata channel for the metadata request.
            AlarmInfo device = _client.fnGetAlarmInfo(Page(0, 1)).Single();
            MetadataInfo channel = _client.fnGetMetadataList(Page(0, 1)).Single();
            _client.fnSetAlarm(new List<SetRunStatus> { new SetRunStatus { m_szID = device.m_iID, m_bStatus = true } });
            _client.fnSetANPR(new List<SetRunStatus> { new SetRunStatus { m_szID = device.m_iID, m_bStatus = true, m_iPort = 8100 } });
            _client.fnSetFace(new List<SetRunStatus> { new SetRunStatus { m_szID = device.m_iID, m_bStatus = true, m_iPort = 8100 } });
            _client.fnSetMetadata(new List<SetRunStatus> { new SetRunStatus { m_szID = channel.m_iID, m_bStatus = true, m_iPort = 9100 } });

            // The statuses and ports read below must have survived the restart, so they come from
            // the database.
            TestService.Restart();
            Assert.True(_client.fnGetAlarmInfo(Page(0, 1)).Single().m_bAlarmStatus);
            ANPRInfo anpr = _client.fnGetANPRInfo(Page(0, 1)).Single();
            Assert.True(anpr.m_bLPRStatus);
            // The port sent with fnSetANPR comes back as m_iSDKPort.
            Assert.Equal(8100, anpr.m_iSDKPort);
            MetadataInfo metadata = _client.fnGetMetadataList(Page(0, 1)).Single();
            Assert.Equal(9100, metadata.m_iMetadataPort);
            // The status only takes on a channel with metadata ability.
            Assert.Equal(metadata.m_bAbilty, metadata.m_bMetadataStatus);
            // Type index 0 is paired with a metadata channel ID here, and the result is compared
            // with that channel's m_emRunStatus.
            RunStatusInfo status = _client.fnGetRunStatus(new RunStatusCon { m_iID = channel.m_iID, m_iTypeIndex = 0 });
            Assert.Equal(channel.m_iID, status.m_iID);
            Assert.Equal(metadata.m_emRunStatus, status.m_RunStatus);

            // Switching off is checked without a restart: the alarm status reads back false at
            // once.
            _client.fnSetAlarm(new List<SetRunStatus> { new SetRunStatus { m_szID = device.m_iID, m_bStatus = false } });
            _client.fnSetANPR(new List<SetRunStatus> { new SetRunStatus { m_szID = device.m_iID, m_bStatus = false, m_iPort = 8000 } });
            _client.fnSetFace(new List<SetRunStatus> { new SetRunStatus { m_szID = device.m_iID, m_bStatus = false, m_iPort = 8000 } });
            Assert.False(_client.fnGetAlarmInfo(Page(0, 1)).Single().m_bAlarmStatus);
            // The device may be absent from the face list or listed as disabled; either passes,
            // but it must not appear as enabled.
            Assert.DoesNotContain(_client.fnGetFaceInfo(Page(0, 100)), f => f.m_iID == device.m_iID && f.m_bFaceStatus);
        }

        /// <summary>
        /// Reads /Response/status from a raw reply. If that node is missing, SelectSingleNode gives
        /// null and the test fails with an exception.
        /// </summary>
        private static string Status(string replyXml)
        {
            XmlDocument reply = new XmlDocument();
            reply.LoadXml(replyXml);
            return reply.SelectSingleNode("/Response/status").InnerText;
        }

        [Fact]
        public void UnknownCommandsAndFailingHandlersAnswerFail()
        {
            // A connection check sends nothing; the listener goes on answering.
            Assert.True(DorderixTcpClient.TryConnect());
            // The raw client sends request XML directly, bypassing ConvertPackage, so unknown
            // commands and bad content reach the service.
            DorderixTcpClient raw = new DorderixTcpClient();
            // A command name the service does not know is answered with status fail.
            Assert.Equal("fail", Status(raw.SendContentWithRecv("<Request><command>noSuchCommand</command></Request>")));
            // A known command whose content cannot be parsed as JSON is also answered with fail
            // rather than dropping the connection.
            Assert.Equal("fail", Status(raw.SendContentWithRecv("<Request><command>metadataConfig</command><content>not json</content></Request>")));
            // The same raw client still gets success afterwards, so the two failures left the
            // listener working; the content is the FunctionType name as text.
            Assert.Equal("success", Status(raw.SendContentWithRecv("<Request><command>getListCount</command><content>GetAlarmDevNum</content></Request>")));
        }
    }
}
