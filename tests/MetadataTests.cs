// Tests of the metadata jobs (metadataSet, the metadata driver), through the client library and the service, against cameras of the device stand-in on addresses of their own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Xml;
using Chat.Client;
using Chat.Entity;
using Devices;
using JalroVan.Control;
using JalroVan.TransBase;
using milestoneService.Module;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The site's entrance camera (metadata) and car park camera (none) played on two free 127.0.0.x addresses.</summary>
    public class MetadataFixture : IDisposable
    {
        /// <summary>
        /// The running site. Devices[0] is the entrance camera and Devices[1] the car park camera,
        /// in the order they are listed below, and the tests reach them by those indexes.
        /// </summary>
        public Site Site;

        public MetadataFixture()
        {
            // The service starts before the site, so that Point, at the end, can rewrite the
            // addresses of the devices the service has loaded.
            TestService.Start();
            Site = StandIns.StartSite(first => new SiteSettings { devices = {
                new DeviceSettings { name = "Entrance camera", ip = "127.0.0." + first, password = "Entrance123", metadata = true },
                new DeviceSettings { name = "Car park camera", ip = "127.0.0." + (first + 1), password = "CarPark123", channels = 2 } } });
            Point();
        }

        /// <summary>Points the service's two cameras at the test's devices and probes them (again after a restart).</summary>
        public void Point()
        {
            foreach (DorderixDeviceSDKInfo device in MipDriverExchange.fnGetDeviceInfo())
            {
                // A service device is matched to a played one by the name of its first channel. A
                // device whose first channel names no played device, or that has no channel, is
                // skipped and keeps its address.
                Device played = Site.Devices.FirstOrDefault(d => d.Settings.name == device.m_lstChannel.Select(c => c.m_szName).FirstOrDefault());
                if (played == null) continue;
                // The address is rewritten before the probe so that the service probes the played
                // camera. The restart test calls Point again after its restart.
                device.m_szIP = played.Settings.ip;
                MipDriverExchange.fnProbeDevice(device);
            }
        }

        /// <summary>
        /// Reads the service's current device list on every call, so it sees any probe made since.
        /// First throws InvalidOperationException when no device has a channel of that name.
        /// </summary>
        public DorderixDeviceSDKInfo DeviceOf(string channel)
        {
            return MipDriverExchange.fnGetDeviceInfo().First(d => d.m_lstChannel.Any(c => c.m_szName == channel));
        }

        /// <summary>
        /// Gives the channel's m_iID, the key that Set, WaitFor and Listed pass to the client
        /// calls.
        /// </summary>
        public string Id(string channel) { return DeviceOf(channel).m_lstChannel.First(c => c.m_szName == channel).m_iID; }

        public void Dispose()
        {
            Site.Stop();
            MipDriverExchange.fnLoadDeviceInfo("admin", "admin");
        }
    }

    public class MetadataTests : IClassFixture<MetadataFixture>
    {
        readonly MetadataFixture m_site;
        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test gets a client of its
        /// own.
        /// </summary>
        readonly ConvertPackage m_client = new ConvertPackage();

        public MetadataTests(MetadataFixture site) { m_site = site; }

        /// <summary>
        /// Port 0 lets the system pick a free loopback port. The listener stops at once so that the
        /// service can bind that port when metadata is set on.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Sends one SetRunStatus for one channel. The tests turn metadata off with the same port
        /// they turned it on with.
        /// </summary>
        void Set(string id, bool status, int port)
        {
            m_client.fnSetMetadata(new List<SetRunStatus> { new SetRunStatus { m_szID = id, m_iPort = port, m_bStatus = status } });
        }

        /// <summary>The channel's metadata run status once it is the wanted one, or after five seconds.</summary>
        RunStatus WaitFor(string id, RunStatus wanted)
        {
            // Starting at Enabling makes the loop poll at least once, unless Enabling is the
            // wanted status. It polls at most 50 times, 100 ms apart (about five seconds), and
            // returns the last status seen, so a failed assertion shows that status.
            RunStatus status = RunStatus.Enabling;
            for (int i = 0; i < 50 && status != wanted; i++, Thread.Sleep(100))
                status = m_client.fnGetRunStatus(new RunStatusCon { m_iID = id, m_iTypeIndex = 0 }).m_RunStatus;
            return status;
        }

        MetadataInfo Listed(string id)
        {
            // Asks for the first 100 entries. Single throws if the channel is not among them or
            // appears twice.
            return m_client.fnGetMetadataList(new ListCondition { m_iIndex = 0, m_iNum = 100 }).Single(m => m.m_iID == id);
        }

        /// <summary>The rules of a metadata line: event type, alerted, crossing direction.</summary>
        static string Rules(StreamReader reader)
        {
            // Reads exactly one line holding one XML document. ReadLine blocks until the line
            // comes or the receive timeout set in Connect ends it with an IOException.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(reader.ReadLine());
            // Each BehaviorAnalysis becomes "eventType alerted crossDirection", and several are
            // joined with commas. A raised event with eventType linedetection, alerted true and
            // direction left-right reads "linedetection true left-right".
            return string.Join(",", doc.SelectNodes("/Metadata/BehaviorAnalysisList/BehaviorAnalysis").Cast<XmlNode>()
                .Select(n => n["eventType"].InnerText + " " + n["alerted"].InnerText + " " + n["crossDirection"].InnerText));
        }

        static StreamReader Connect(int port)
        {
            // The five-second receive timeout keeps a read for a line that never comes from
            // hanging the test.
            TcpClient client = new TcpClient("127.0.0.1", port) { ReceiveTimeout = 5000 };
            return new StreamReader(client.GetStream());
        }

        [Fact]
        public void MetadataSetOnOffersTheCamerasMetadataOnThePortAndOffStopsIt()
        {
            string id = m_site.Id("Entrance camera");
            int port = FreePort();
            try
            {
                Set(id, true, port);
                Assert.Equal(RunStatus.Enabled, WaitFor(id, RunStatus.Enabled));
                using (StreamReader reader = Connect(port))
                {
                    // The first line after connecting already carries a linedetection rule, before
                    // any event is raised.
                    Assert.StartsWith("linedetection ", Rules(reader));
                    // The event is raised on the played entrance camera, and the next line offered
                    // on the port must carry it.
                    m_site.Site.Devices[0].Raise(new JObject { ["type"] = "behavior", ["eventType"] = "linedetection", ["alerted"] = true, ["direction"] = "left-right" });
                    Assert.Equal("linedetection true left-right", Rules(reader));
                }
            }
            finally { Set(id, false, port); }
            // After off, the channel must reach Disabled and be listed as off, and nothing may
            // accept connections on the port any longer.
            Assert.Equal(RunStatus.Disabled, WaitFor(id, RunStatus.Disabled));
            Assert.False(Listed(id).m_bMetadataStatus);
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
        }

        [Fact]
        public void MetadataStatusAndPortSurviveARestart()
        {
            string id = m_site.Id("Entrance camera");
            int port = FreePort();
            try
            {
                Set(id, true, port);
                Assert.Equal(RunStatus.Enabled, WaitFor(id, RunStatus.Enabled));
                // After the restart, the listing must still show metadata on, with the port that
                // was set before it.
                TestService.Restart();
                MetadataInfo listed = Listed(id);
                Assert.True(listed.m_bMetadataStatus);
                Assert.Equal(port, listed.m_iMetadataPort);

                // The start-up sync again, with the site's camera pointed at the test's.
                m_site.Point();
                DorderixDeviceSDKInfo device = m_site.DeviceOf("Entrance camera");
                // fnSyncMetadata is reached by reflection on the service's assembly. It is invoked
                // as a static method with the channel, the device's address, port, user name and
                // password.
                typeof(MipDriverExchange).Assembly.GetType("milestoneService.Manage.CommandProcess").GetMethod("fnSyncMetadata")
                    .Invoke(null, new object[] { device.m_lstChannel[0], device.m_szIP, device.m_iPort, device.m_szUserName, device.m_szPWD });
                Assert.Equal(RunStatus.Enabled, WaitFor(id, RunStatus.Enabled));
                using (StreamReader reader = Connect(port))
                    Assert.StartsWith("linedetection ", Rules(reader));
            }
            finally { Set(id, false, port); }
            Assert.Equal(RunStatus.Disabled, WaitFor(id, RunStatus.Disabled));
        }

        [Fact]
        public void MetadataOnAndOffAtOnceEndsWithoutADriver()
        {
            DorderixDeviceSDKInfo device = m_site.DeviceOf("Entrance camera");
            milestoneService.Module.DorderixChannel channel = device.m_lstChannel[0];
            MethodInfo sync = typeof(MipDriverExchange).Assembly.GetType("milestoneService.Manage.CommandProcess").GetMethod("fnSyncMetadata");
            // Runs a hundred rounds, each an on sync followed at once by an off sync on the same
            // channel object. The call takes no status argument, so the status is written to
            // m_bMetadataStatus just before each call.
            for (int i = 0; i < 100; i++)
            {
                foreach (bool status in new[] { true, false })
                {
                    channel.m_bMetadataStatus = status;
                    sync.Invoke(null, new object[] { channel, device.m_szIP, device.m_iPort, device.m_szUserName, device.m_szPWD });
                }
                // Waits up to 500 times 10 ms (about five seconds) for the off to leave no driver;
                // the assertion then fails the round if one is still there.
                for (int j = 0; j < 500 && channel.m_fenlaNixMipDriver != null; j++) Thread.Sleep(10);
                Assert.Null(channel.m_fenlaNixMipDriver);
            }
        }

        [Fact]
        public void MetadataSetKeepsTheStatusOffOnAChannelWithoutTheAbility()
        {
            string id = m_site.Id("Car park camera");
            int port = FreePort();
            Set(id, true, port);
            // The channel is listed without the ability and with status off, yet the port asked
            // for is kept.
            MetadataInfo listed = Listed(id);
            Assert.False(listed.m_bAbilty);
            Assert.False(listed.m_bMetadataStatus);
            Assert.Equal(port, listed.m_iMetadataPort);
            // WaitFor gives up after five seconds without reaching Enabled and returns Disabled,
            // and no listener is on the port.
            Assert.Equal(RunStatus.Disabled, WaitFor(id, RunStatus.Enabled));
            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
        }

        [Fact]
        public void MetadataChannelFQIDRequestSavesTheRuleOnTheCameraEachTime()
        {
            Device camera = m_site.Site.Devices[0];
            DorderixDeviceSDKInfo device = m_site.DeviceOf("Entrance camera");
            // Counts the camera's rule saves before the requests. Each request must raise the
            // count by exactly one, so after round i it is saves plus i.
            int saves = camera.RuleSaves;
            for (int i = 1; i <= 2; i++)
            {
                // Sends a MetadataChannelFQID request through the chat, with the channel's FQID as
                // data and an empty address.
                ChatClient.GetInstance().OnClickSend(new ChatData { szType = ChatCsType.MetadataChannelFQID_RequestType, szIp = "", szData = device.m_lstChannel[0].m_FQID.ToString() });
                for (int j = 0; j < 50 && camera.RuleSaves < saves + i; j++) Thread.Sleep(100);
                Assert.Equal(saves + i, camera.RuleSaves);
            }
        }

        [Fact]
        public void MetadataDriverIsDisabledWhenTheCameraRefuses()
        {
            string id = m_site.Id("Entrance camera");
            DeviceSettings camera = m_site.Site.Devices[0].Settings;
            int port = FreePort();
            try
            {
                Set(id, true, port);
                Assert.Equal(RunStatus.Enabled, WaitFor(id, RunStatus.Enabled));
                // With another password, the played camera refuses the service's logins. The
                // running driver must then fall to Disabled and stop listening on the port.
                camera.password = "changed";
                Assert.Equal(RunStatus.Disabled, WaitFor(id, RunStatus.Disabled));
                Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
            }
            finally
            {
                // The password is put back before metadata is turned off, so later tests find the
                // camera as the fixture set it.
                camera.password = "Entrance123";
                Set(id, false, port);
            }
        }
    }
}
