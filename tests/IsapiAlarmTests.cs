// Tests of the service's device event reception (alarmSet), against a camera and a gateway of the device stand-in in this process.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using Chat.Client;
using Devices;
using milestoneService.Include;
using milestoneService.Manage;
using milestoneService.Module;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;
using Xunit;

namespace Tests
{
    /// <summary>The site's entrance camera and body-camera gateway played on two free 127.0.0.x addresses, the service's device list pointed at them.</summary>
    public class IsapiAlarmFixture : IDisposable
    {
        /// <summary>
        /// Site is what StandIns.StartSite returned, and its Devices[0] and Devices[1] are the
        /// camera and gateway the tests raise events on. Camera and Gateway are the service's
        /// matching records, which the tests arm and query.
        /// </summary>
        public Site Site;
        public DorderixDeviceSDKInfo Camera, Gateway;
        /// <summary>
        /// Captured at construction so Dispose can put the shared static database path back after
        /// the fixture has swapped in a temporary file.
        /// </summary>
        readonly string m_szOldDb = SQLite.m_szDbPath;

        public IsapiAlarmFixture()
        {
            StandIns.Start();
            // A new file per fixture is set before the site starts and the device list loads, so
            // the alarm statuses the tests store go to this file and not to the one in m_szOldDb.
            SQLite.m_szDbPath = Path.Combine(Path.GetTempPath(), "isapialarm-" + Guid.NewGuid().ToString("N") + ".db");
            Site = StandIns.StartSite(first => new SiteSettings { devices = {
                new DeviceSettings { name = "Entrance camera", ip = "127.0.0." + first, password = "Entrance123" },
                new DeviceSettings { name = "Body-camera gateway", type = "gateway", ip = "127.0.0." + (first + 1), password = "Gateway123", channels = 0,
                    bodyCameras = { new BodyCameraSettings { policeID = "1001", devIndex = "BC-1", chanNo = 1 } } } } });
            MipDriverExchange.fnLoadDeviceInfo("admin", "admin");
            Camera = MipDriverExchange.fnGetDeviceInfo().Single(d => d.m_szIP == "127.0.0.21");
            Gateway = MipDriverExchange.fnGetDeviceInfo().Single(d => d.m_szIP == "127.0.0.23");
            Camera.m_szIP = Site.Devices[0].Settings.ip;
            Gateway.m_szIP = Site.Devices[1].Settings.ip;
        }

        public void Dispose()
        {
            // The site is stopped first, then the device list is loaded again over the records
            // whose addresses the constructor changed, and only then is the temporary database
            // deleted and the old path restored.
            Site.Stop();
            MipDriverExchange.fnLoadDeviceInfo("admin", "admin");
            File.Delete(SQLite.m_szDbPath);
            SQLite.m_szDbPath = m_szOldDb;
        }
    }

    /// <summary>
    /// One fixture instance is shared by every test of the class, so all tests work on the same
    /// camera and gateway, and each one disarms in a finally block to leave them off for the next.
    /// </summary>
    public class IsapiAlarmTests : IClassFixture<IsapiAlarmFixture>
    {
        readonly IsapiAlarmFixture m_site;

        public IsapiAlarmTests(IsapiAlarmFixture site) { m_site = site; }

        /// <summary>
        /// Wraps command and content in a Request element by plain concatenation, hands it to
        /// ConvertPackage.fnDispatch and fails the test unless the reply status is success. It
        /// returns the reply's content text, or null when the reply has no content element.
        /// </summary>
        static string Dispatch(string command, string content)
        {
            XmlDocument reply = new XmlDocument();
            reply.LoadXml(ConvertPackage.fnDispatch("<Request><command>" + command + "</command><content>" + content + "</content></Request>"));
            Assert.Equal("success", reply.SelectSingleNode("/Response/status").InnerText);
            XmlNode node = reply.SelectSingleNode("/Response/content");
            return node == null ? null : node.InnerText;
        }

        /// <summary>Arms or disarms the device; a disarm waits until the device has let its alarm service go.</summary>
        static void AlarmSet(DorderixDeviceSDKInfo device, bool bStatus)
        {
            // The content is a one-element JSON array keyed by the device's m_iID, with port 0.
            // Arming returns without waiting; disarming polls every 100 ms, up to 50 times (about
            // five seconds), for m_AlarmService to become null, and does not fail if it never
            // does.
            Dispatch("alarmSet", "[{\"m_szID\":\"" + device.m_iID + "\",\"m_iPort\":0,\"m_bStatus\":" + (bStatus ? "true" : "false") + "}]");
            for (int i = 0; i < 50 && !bStatus && device.m_AlarmService != null; i++) Thread.Sleep(100);
        }

        /// <summary>The device's alarm run status once it is no longer Enabling or Disabling (at most five seconds).</summary>
        static RunStatus Status(DorderixDeviceSDKInfo device)
        {
            // Starting at Enabling makes the loop query at least once. The first query runs at
            // once and each later one after a 100 ms sleep, up to 50 queries, and the last status
            // read is returned even if it is still Enabling or Disabling.
            RunStatus status = RunStatus.Enabling;
            for (int i = 0; i < 50 && (status == RunStatus.Enabling || status == RunStatus.Disabling); i++, Thread.Sleep(100))
                status = (RunStatus)(int)JObject.Parse(Dispatch("getRunStatus", "{\"m_iID\":\"" + device.m_iID + "\",\"m_iTypeIndex\":1}"))["m_RunStatus"];
            return status;
        }

        static EventLine[] PeopleCounting(string camera)
        {
            // Reads up to 1000 event lines from the master site, ordered by timestamp, whose
            // message is PeopleCounting and whose object name is the given camera; the tests
            // compare the lengths before and after an action.
            IAlarmClient client = new AlarmClientManager().GetAlarmClient(EnvironmentManager.Instance.MasterSite.FQID.ServerId);
            return client.GetEventLines(0, 1000, new EventFilter { Orders = new[] { new OrderBy { Target = Target.Timestamp } }, Conditions = new[] {
                new Condition { Operator = Operator.Equals, Target = Target.Message, Value = "PeopleCounting" },
                new Condition { Operator = Operator.Equals, Target = Target.ObjectName, Value = camera } } });
        }

        static long StoredAlarmStatus(DorderixDeviceSDKInfo device)
        {
            // Reads the device's AlarmStatus from DeviceStatus, which is 1 when armed and 0 when
            // disarmed in these tests; Rows[0] throws if the device has no row.
            return (long)new SQLite().ExecuteQuery("SELECT AlarmStatus FROM DeviceStatus WHERE DeviceID = @p0", device.m_iID).Rows[0][0];
        }

        [Fact]
        public void AlarmSetArmsAndStoresTheDeviceARestartArmsItAgainAndDisarmingStopsTheEvents()
        {
            DorderixDeviceSDKInfo camera = m_site.Camera;
            try
            {
                AlarmSet(camera, true);
                Assert.Equal(RunStatus.Enabled, Status(camera));
                Assert.Equal(1, StoredAlarmStatus(camera));

                // A restart: a new service object, the stored status put back and synced as at start.
                camera.m_AlarmService.fnStopAlarmService();
                // Clearing the service and the in-memory flag leaves the stored status as the only
                // record that the camera was armed, so Enabled afterwards can come only from
                // fnRestoreStatus reading the database.
                camera.m_AlarmService = null;
                camera.m_bAlarmStatus = false;
                new ExchangeSqlite().fnRestoreStatus(MipDriverExchange.fnGetDeviceInfo());
                // fnSyncAlarm is found by reflection through its type name in the service assembly
                // and invoked as a static method with the camera. GetMethod without binding flags
                // finds it only if it is public, and the test expects it to bring the camera back
                // to Enabled from the restored flag.
                typeof(ConvertPackage).Assembly.GetType("milestoneService.Manage.CommandProcess").GetMethod("fnSyncAlarm").Invoke(null, new object[] { camera });
                Assert.Equal(RunStatus.Enabled, Status(camera));
            }
            finally { AlarmSet(camera, false); }
            // The disarm runs in finally so a failed assertion above still leaves the camera off;
            // after it, both the run status and the stored status must read off.
            Assert.Equal(RunStatus.Disabled, Status(camera));
            Assert.Equal(0, StoredAlarmStatus(camera));
            // A count raised on the disarmed camera must add no event line within one second.
            int before = PeopleCounting("Entrance camera").Length;
            m_site.Site.Devices[0].Raise(new JObject { ["type"] = "count", ["enter"] = 1 });
            Thread.Sleep(1000);
            Assert.Equal(before, PeopleCounting("Entrance camera").Length);
        }

        [Fact]
        public void AlarmOnAndOffAtOnceEndsWithoutAService()
        {
            DorderixDeviceSDKInfo camera = m_site.Camera;
            // Uses the same reflected fnSyncAlarm as the restart in the first test, called
            // directly so that arming and disarming follow each other with no wait between them.
            MethodInfo sync = typeof(ConvertPackage).Assembly.GetType("milestoneService.Manage.CommandProcess").GetMethod("fnSyncAlarm");
            // Each of 100 rounds sets the flag on and then off, syncing after each. It then waits
            // up to 500 × 10 ms for the service to be gone, and fails if an arm that raced the
            // disarm left a service behind.
            for (int i = 0; i < 100; i++)
            {
                foreach (bool status in new[] { true, false })
                {
                    camera.m_bAlarmStatus = status;
                    sync.Invoke(null, new object[] { camera });
                }
                for (int j = 0; j < 500 && camera.m_AlarmService != null; j++) Thread.Sleep(10);
                Assert.Null(camera.m_AlarmService);
            }
        }

        [Fact]
        public void CountsHandedToAnArmedCameraBecomePeopleCountingEventsAndAlarmsWithTheDayTotals()
        {
            DorderixDeviceSDKInfo camera = m_site.Camera;
            Device device = m_site.Site.Devices[0];
            IAlarmClient client = new AlarmClientManager().GetAlarmClient(EnvironmentManager.Instance.MasterSite.FQID.ServerId);
            try
            {
                AlarmSet(camera, true);
                Assert.Equal(RunStatus.Enabled, Status(camera));
                int before = PeopleCounting("Entrance camera").Length;
                DateTime time = new DateTime(2025, 1, 6, 8, 5, 0);
                // Two counts are raised a minute apart: enter 5 with exit 2, then enter 3 with
                // pass 4. The second event's tag must hold day totals rather than that count's own
                // figures: Enter 5 + 3 = 8, Exit 2 carried from the first count, and Pass 4.
                device.Raise(new JObject { ["type"] = "count", ["time"] = time, ["enter"] = 5, ["exit"] = 2 });
                device.Raise(new JObject { ["type"] = "count", ["time"] = time.AddMinutes(1), ["enter"] = 3, ["pass"] = 4 });
                EventLine[] lines = PeopleCounting("Entrance camera");
                // Polls every 100 ms, up to 50 times, until both new lines are there; on a
                // timeout, the Single below throws because the line is missing.
                for (int i = 0; i < 50 && lines.Length < before + 2; i++, Thread.Sleep(100))
                    lines = PeopleCounting("Entrance camera");
                // Matching on the raised time converted to UTC means the event must carry the
                // device's local time turned into UTC.
                EventLine last = lines.Single(l => l.Timestamp == time.AddMinutes(1).ToUniversalTime());
                Assert.Equal("Enter:8\r\nExit:2\r\nPass:4", last.CustomTag);
                // The event's source is the object ID of the camera's first channel, while the
                // alarm found next names the device itself as its source.
                Assert.Equal(camera.m_lstChannel[0].m_FQID.ObjectId, last.SourceId);
                AlarmLine alarm = client.GetAlarmLines(0, 1000, new AlarmFilter { Orders = new[] { new OrderBy { Target = Target.Timestamp } }, Conditions = new[] {
                    new Condition { Operator = Operator.Equals, Target = Target.Message, Value = "PeopleCounting" } } }).Last(a => a.Timestamp == last.Timestamp);
                Assert.Equal("Entrance camera", alarm.SourceName);
                Assert.Equal(last.CustomTag, alarm.CustomTag);
            }
            finally { AlarmSet(camera, false); }
        }

        [Fact]
        public void BodyCameraEventsOfAnArmedGatewayReachTheChatWithThePoliceIdAndTheAlert()
        {
            DorderixDeviceSDKInfo gateway = m_site.Gateway;
            Device device = m_site.Site.Devices[1];
            BlockingCollection<ChatData> events = new BlockingCollection<ChatData>();
            // Keeps only chat data whose type starts with Event_, in arrival order. The handler is
            // removed in finally because the chat client instance outlives the test.
            MessageReceiver receiver = (message, dest, source) =>
            {
                ChatData data = (ChatData)message.Data;
                if (data.szType.StartsWith("Event_")) events.Add(data);
                return null;
            };
            ChatClient.GetInstance().ChatEvent += receiver;
            try
            {
                AlarmSet(gateway, true);
                Assert.Equal(RunStatus.Enabled, Status(gateway));
                // An io alarm and a camera-online change are sent by police ID, but the GPS fix is
                // sent only by body-camera index BC-1. The fix still arrives with 1001 in szIp, so
                // the gateway's body-camera settings map BC-1 to that officer.
                device.Raise(new JObject { ["type"] = "io", ["policeID"] = "1001" });
                device.Raise(new JObject { ["type"] = "gps", ["devIndex"] = "BC-1", ["longitude"] = 11.5, ["latitude"] = -48.25 });
                device.Raise(new JObject { ["type"] = "camera", ["policeID"] = "1001", ["online"] = true });
                ChatData[] received = new ChatData[3];
                for (int i = 0; i < 3; i++)
                    Assert.True(events.TryTake(out received[i], 5000));
                Assert.Equal(new[] { "Event_IO", "Event_GPSUpload", "Event_policeInfoChange" }, received.Select(c => c.szType));
                Assert.All(received, c => Assert.Equal("1001", c.szIp));
                Assert.Equal("SOS", (string)JObject.Parse(received[0].szData)["EventNotificationAlert"]["eventDescription"]);
                JToken gps = JObject.Parse(received[1].szData)["EventNotificationAlert"]["GPS"];
                // The position is expected as degrees times 360000, with the sign moved into a
                // division letter: 11.5 becomes E and 4140000, and -48.25 becomes S and 17370000.
                Assert.Equal(new object[] { "E", 4140000L, "S", 17370000L }, new object[] { (string)gps["divisionEW"], (long)gps["longitude"], (string)gps["divisionNS"], (long)gps["latitude"] });
            }
            finally
            {
                // Unsubscribed before disarming, so nothing the disarm produces lands in this
                // test's collection.
                ChatClient.GetInstance().ChatEvent -= receiver;
                AlarmSet(gateway, false);
            }
        }

        [Fact]
        public void AnArmedDeviceIsReadAgainAfterItRestarts()
        {
            DorderixDeviceSDKInfo camera = m_site.Camera;
            Device device = m_site.Site.Devices[0];
            try
            {
                AlarmSet(camera, true);
                Assert.Equal(RunStatus.Enabled, Status(camera));
                int before = PeopleCounting("Entrance camera").Length;
                device.Stop();
                device.Start(null);
                EventLine[] lines = PeopleCounting("Entrance camera");
                // A new count is raised each round instead of once, so a count raised before the
                // service reads the restarted device again cannot decide the result. There are up
                // to 50 rounds 100 ms apart, and any new line passes.
                for (int i = 0; i < 50 && lines.Length == before; i++, Thread.Sleep(100))
                {
                    device.Raise(new JObject { ["type"] = "count", ["enter"] = 1 });
                    lines = PeopleCounting("Entrance camera");
                }
                Assert.NotEqual(before, lines.Length);
            }
            finally { AlarmSet(camera, false); }
        }

        [Fact]
        public void ADeviceThatRefusesTheLoginStaysDisabled()
        {
            DorderixDeviceSDKInfo camera = m_site.Camera;
            DeviceSettings device = m_site.Site.Devices[0].Settings;
            // The device now refuses the stored m_szPWD, so arming must end Disabled rather than
            // hang in Enabling.
            device.password = "changed";
            try
            {
                AlarmSet(camera, true);
                Assert.Equal(RunStatus.Disabled, Status(camera));
                // Once the device takes the account again, arming anew enables it.
                AlarmSet(camera, false);
                // The password is restored only after the disarm, and the test expects the fresh
                // arm that follows to reach Enabled.
                device.password = camera.m_szPWD;
                AlarmSet(camera, true);
                Assert.Equal(RunStatus.Enabled, Status(camera));
            }
            finally
            {
                // Restored in finally as well, since the device settings are shared with the other
                // tests through the fixture.
                device.password = camera.m_szPWD;
                AlarmSet(camera, false);
            }
        }
    }
}
