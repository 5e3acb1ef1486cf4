// Tests of the plate and face alarms from the device SDK: client library -> service -> SDK stand-in -> device stand-in -> VMS alarms.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Devices;
using JalroVan.Control;
using JalroVan.TransBase;
using milestoneService.Module;
using milestoneService.TransBase;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The site's two cameras played by the device stand-in on two free 127.0.0.x addresses (HTTP 80,
    /// SDK port 8000), the service's device list loaded from the site and pointed at them; the car
    /// park camera's stored password is wrong.
    /// </summary>
    public class SdkAlarmFixture : IDisposable
    {
        public Site Site;
        public DorderixDeviceSDKInfo Entrance, CarPark;

        public SdkAlarmFixture()
        {
            TestService.Start();
            // first is the last part of the first free address; the car park camera takes the next
            // one.
            Site = StandIns.StartSite(first => new SiteSettings { devices = {
                new DeviceSettings { name = "Entrance camera", ip = "127.0.0." + first, password = "Entrance123", anpr = true, face = true },
                new DeviceSettings { name = "Car park camera", ip = "127.0.0." + (first + 1), password = "CarPark123", anpr = true } } });
            // The device list is loaded from the service, and the two cameras are picked by the
            // addresses the site file gives them.
            MipDriverExchange.fnLoadDeviceInfo("admin", "admin");
            Entrance = MipDriverExchange.fnGetDeviceInfo().Single(d => d.m_szIP == "127.0.0.21");
            CarPark = MipDriverExchange.fnGetDeviceInfo().Single(d => d.m_szIP == "127.0.0.22");
            Entrance.m_szIP = Site.Devices[0].Settings.ip;
            CarPark.m_szIP = Site.Devices[1].Settings.ip;
            CarPark.m_szPWD = "wrong";
        }

        /// <summary>Leaves the service with the site's devices.</summary>
        public void Dispose()
        {
            Site.Stop();
            // Loading the list again replaces the records changed in the constructor.
            MipDriverExchange.fnLoadDeviceInfo("admin", "admin");
        }
    }

    public class SdkAlarmTests : IClassFixture<SdkAlarmFixture>
    {
        private readonly SdkAlarmFixture _site;
        private readonly ConvertPackage _client = new ConvertPackage();
        private readonly IAlarmClient _alarms;
        /// <summary>
        /// A random five-character tag built into every plate and name, so that alarm searches by
        /// description text find only this run's alarms.
        /// </summary>
        private readonly string _run = Guid.NewGuid().ToString("N").Substring(0, 5).ToUpperInvariant();

        public SdkAlarmTests(SdkAlarmFixture site)
        {
            _site = site;
            // The alarm client of the master site's server, which the tests query for raised
            // alarms.
            _alarms = new AlarmClientManager().GetAlarmClient(EnvironmentManager.Instance.MasterSite.FQID.ServerId);
        }

        private void SetANPR(DorderixDeviceSDKInfo device, bool on)
        {
            _client.fnSetANPR(new List<SetRunStatus> { new SetRunStatus { m_szID = device.m_iID, m_iPort = 8000, m_bStatus = on } });
        }

        private void SetFace(bool on)
        {
            _client.fnSetFace(new List<SetRunStatus> { new SetRunStatus { m_szID = _site.Entrance.m_iID, m_iPort = 8000, m_bStatus = on } });
        }

        /// <summary>Waits (at most the time given) until the run status of type 2 (ANPR) or 3 (face) is the one wanted.</summary>
        private bool WaitStatus(DorderixDeviceSDKInfo device, int type, RunStatus wanted, int ms = 5000)
        {
            // Polls every 50 ms. A timeout returns false instead of failing, so a caller can also
            // assert that a status is never reached.
            for (DateTime end = DateTime.Now.AddMilliseconds(ms); DateTime.Now < end; Thread.Sleep(50))
                if (_client.fnGetRunStatus(new RunStatusCon { m_iID = device.m_iID, m_iTypeIndex = type }).m_RunStatus == wanted)
                    return true;
            return false;
        }

        private void Plate(string plate, int speed = 50)
        {
            _site.Site.Devices[0].Raise(new JObject { ["type"] = "plate", ["plate"] = plate, ["plateColor"] = 2, ["vehicleColor"] = 3, ["vehicleType"] = 1, ["country"] = 5, ["speed"] = speed });
        }

        private List<LicenseStatus> ListPlates(string index, params string[] plates)
        {
            // Plate and remark are sent Base64-encoded and appended to the list given by index.
            return _client.fnAddBlackList(new UpLoadBlackList
            {
                m_szBlackListNameIndex = index, m_bAppenList = true,
                m_lstBlackList = plates.Select(p => new License { m_szLicense = TestService.B64(p), m_szRemark = TestService.B64("note " + p) }).ToList()
            });
        }

        /// <summary>The alarms with this message (null: any) whose description holds the text.</summary>
        private List<AlarmLine> Alarms(string message, string text)
        {
            // With no conditions and no ordering, every alarm is returned; a message keeps only
            // the alarms whose Message equals it exactly.
            AlarmFilter filter = new AlarmFilter { Conditions = message == null ? new Condition[0] : new[] { new Condition { Target = Target.Message, Operator = Operator.Equals, Value = message } }, Orders = new OrderBy[0] };
            // All lines are fetched from the first one, then filtered to descriptions holding the
            // text; an empty text matches every alarm.
            return _alarms.GetAlarmLines(0, int.MaxValue, filter).Where(a => a.Description.Contains(text)).ToList();
        }

        private Alarm WaitAlarm(string message, string text)
        {
            for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end; Thread.Sleep(50))
            {
                AlarmLine line = Alarms(message, text).FirstOrDefault();
                if (line != null)
                    return _alarms.Get(line.Id);
            }
            return null;
        }

        private static Dictionary<string, string> Fields(Alarm alarm)
        {
            // The description is Key:Value pairs, each ended by ';', so trimming the last ';'
            // avoids an empty entry. "PlateNumber:LAB12;Speed:72;" gives PlateNumber LAB12 and
            // Speed 72. A value holding a colon keeps only the part before it, and a repeated key
            // throws.
            return alarm.Description.TrimEnd(';').Split(';').ToDictionary(s => s.Split(':')[0], s => s.Split(':')[1]);
        }

        [Fact]
        public void AListedPlateRaisesItsListsAlarmWhileANPRIsEnabled()
        {
            string listed = "L" + _run, unlisted = "U" + _run;
            ListPlates("1", listed);
            SetANPR(_site.Entrance, true);
            Assert.True(WaitStatus(_site.Entrance, 2, RunStatus.Enabled));

            Plate(unlisted);
            Plate(listed, 72);
            // The message names list 1. The search text ends with ';' so that a plate cannot match
            // a longer one.
            Alarm alarm = WaitAlarm("ANPR_List1", "PlateNumber:" + listed + ";");
            Assert.NotNull(alarm);
            Dictionary<string, string> fields = Fields(alarm);
            Assert.Equal(_client.fnSearchBlackListName().Select("BlackListNameIndex = 1")[0]["BlackListName"], TestService.Text(fields["Name"]));
            // The codes given in Plate come back under the alarm's field names, e.g. plateColor 2
            // as PlateColor and vehicleColor 3 as Color; the remark is decoded from Base64.
            Assert.Equal(new[] { "3", "1", "2", "5", "72", "note " + listed }, new[] { fields["Color"], fields["VehicleType"], fields["PlateColor"], fields["Country"], fields["Speed"], TestService.Text(fields["Remark"]) });
            // The snapshot count in the description must agree with the snapshots attached to the
            // alarm.
            Assert.Equal("2", fields["SnapshotNum"]);
            Assert.Equal(2, alarm.SnapshotList.Count);
            Assert.Equal("Entrance camera", alarm.EventHeader.Source.Name);
            // Alarms are handled in their order, so the unlisted plate before it has been passed over.
            Assert.Empty(Alarms(null, "PlateNumber:" + unlisted + ";"));

            SetANPR(_site.Entrance, false);
            Assert.True(WaitStatus(_site.Entrance, 2, RunStatus.Disabled));
            Plate(listed);
            // One second after ANPR is disabled, raising the listed plate again must not have
            // added an alarm.
            Thread.Sleep(1000);
            Assert.Single(Alarms("ANPR_List1", "PlateNumber:" + listed + ";"));
        }

        [Fact]
        public void ImportedAndDeletedPlatesChangeWhatTheRunningDeviceMatches()
        {
            string marker = "M" + _run, plate = "P" + _run;
            // The marker plate on list 1 acts as a fence: its alarm arriving after the deleted
            // plate was raised shows that the plate's event has already been handled.
            ListPlates("1", marker);
            SetANPR(_site.Entrance, true);
            Assert.True(WaitStatus(_site.Entrance, 2, RunStatus.Enabled));
            try
            {
                // Added while ANPR is already running, the plate must be matched without ANPR
                // being enabled again.
                ListPlates("2", plate);
                Plate(plate);
                Assert.NotNull(WaitAlarm("ANPR_List2", "PlateNumber:" + plate + ";"));

                // Plates are deleted by plate number alone, without a remark.
                _client.fnDeleteBlackList(new BlackList { m_szBlackListNameIndex = "2", m_lstBlackList = new List<License> { new License { m_szLicense = TestService.B64(plate) } } });
                Plate(plate);
                Plate(marker);
                Assert.NotNull(WaitAlarm("ANPR_List1", "PlateNumber:" + marker + ";"));
                Assert.Single(Alarms("ANPR_List2", "PlateNumber:" + plate + ";"));
            }
            finally { SetANPR(_site.Entrance, false); WaitStatus(_site.Entrance, 2, RunStatus.Disabled); }
        }

        [Fact]
        public void FaceSnapshotsAndMatchesRaiseFaceAlarmsWhileFaceIsEnabled()
        {
            SetFace(true);
            Assert.True(WaitStatus(_site.Entrance, 3, RunStatus.Enabled));
            try
            {
                // A face without a library is a plain snapshot and gives a capture alarm. The
                // second face names a library and a similarity, and gives a comparison alarm.
                _site.Site.Devices[0].Raise(new JObject { ["type"] = "face", ["gender"] = "female", ["name"] = "Snap " + _run });
                _site.Site.Devices[0].Raise(new JObject { ["type"] = "face", ["gender"] = "male", ["faceLib"] = "Staff", ["similarity"] = "0.91", ["name"] = "Bob " + _run, ["birthDate"] = "1980-02-03" });
                Alarm comparison = WaitAlarm("Face Comparison", "Name:Bob " + _run + ";");
                Assert.NotNull(comparison);
                // A similarity of 0.91 is reported as 91, and the fields follow in a fixed order.
                Assert.Equal("Similarity:91;FaceLibName:Staff;Name:Bob " + _run + ";Gender:male;BirthDate:1980-02-03;", comparison.Description);
                Assert.Equal(2, comparison.SnapshotList.Count);
                Assert.Equal("Entrance camera", comparison.EventHeader.Source.Name);
                List<AlarmLine> captures = Alarms("Face Capture", "");
                // The matched face also gives a capture alarm, with gender only.
                Assert.Contains(captures, a => a.Description == "Gender:male;");
                // The plain snapshot's capture alarm carries one snapshot, while the comparison
                // carries two.
                Assert.Single(_alarms.Get(captures.Single(a => a.Description == "Gender:female;").Id).SnapshotList);
            }
            finally { SetFace(false); WaitStatus(_site.Entrance, 3, RunStatus.Disabled); }
        }

        [Fact]
        public void AWrongDevicePasswordLeavesTheStatusDisabled()
        {
            DeviceSettings device = _site.Site.Devices[1].Settings;
            string password = device.password;
            SetANPR(_site.CarPark, true);
            // With the wrong password ANPR never reaches Enabled within 1.5 s, and the status
            // reads Disabled right after.
            Assert.False(WaitStatus(_site.CarPark, 2, RunStatus.Enabled, 1500));
            Assert.True(WaitStatus(_site.CarPark, 2, RunStatus.Disabled, 100));
            // A plate list changed meanwhile is stored and answered, the device without a login skipped.
            Assert.Single(ListPlates("3", "NL404"));
            // Once the device takes the stored password, the same request logs in and enables.
            device.password = _site.CarPark.m_szPWD;
            try
            {
                SetANPR(_site.CarPark, true);
                Assert.True(WaitStatus(_site.CarPark, 2, RunStatus.Enabled));
            }
            finally
            {
                SetANPR(_site.CarPark, false);
                device.password = password;
            }
        }
    }
}
