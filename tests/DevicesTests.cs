// Tests of the service's device jobs, through its handlers, against the device stand-in started in this process on addresses of its own.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Chat.Client;
using Chat.Entity;
using Devices;
using milestoneService.Manage;
using milestoneService.Module;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The devices of the site file (cameras 127.0.0.21-22, gateway .23) and a face server played on
    /// four free 127.0.0.x addresses; the started service's device list loaded from the site, pointed
    /// at them and probed.
    /// </summary>
    public class DeviceSiteFixture : IDisposable
    {
        public Site Site;
        public string Prefix;
        /// <summary>
        /// A drawn face picture, kept in Base64 because that is the form chat requests carry.
        /// </summary>
        public readonly string Picture = Convert.ToBase64String(Face.Draw(4711));

        public DeviceSiteFixture()
        {
            TestService.Start();
            Site = StandIns.StartSite(Settings);
            Prefix = Site.Devices[0].Settings.ip;
            MipDriverExchange.fnLoadDeviceInfo("admin", "admin");
            foreach (DorderixDeviceSDKInfo device in MipDriverExchange.fnGetDeviceInfo())
            {
                device.m_szIP = Ip(device.m_szIP);
                MipDriverExchange.fnProbeDevice(device);
            }
        }

        /// <summary>The test address standing for a site address 127.0.0.21..24.</summary>
        public string Ip(string siteIp) { return "127.0.0." + (int.Parse(Prefix.Substring(8)) + int.Parse(siteIp.Substring(8)) - 21); }

        /// <summary>
        /// Devices take first..first+3 in the site file's order (.21 to .24), which Ip relies on.
        /// Tests depend on these values: the car park's SDK port 8002, the gateway password
        /// Gateway123, officer 1003 offline, the face password FaceLib123, and the library names
        /// Staff and Watch list.
        /// </summary>
        static SiteSettings Settings(int first)
        {
            Func<int, string> ip = n => "127.0.0." + (first + n);
            return new SiteSettings { devices = {
                new DeviceSettings { name = "Entrance camera", ip = ip(0), password = "Entrance123", metadata = true, anpr = true, face = true,
                    faceLibs = { new FaceLibSettings { FDID = "1", name = "Staff" } } },
                new DeviceSettings { name = "Car park camera", ip = ip(1), password = "CarPark123", sdkPort = 8002, channels = 2, anpr = true },
                new DeviceSettings { name = "Body-camera gateway", type = "gateway", ip = ip(2), password = "Gateway123", channels = 0, audioSamplingRate = "16",
                    bodyCameras = {
                        new BodyCameraSettings { policeID = "1001", devIndex = "BC-1", chanNo = 1 },
                        new BodyCameraSettings { policeID = "1002", devIndex = "BC-2", chanNo = 2 },
                        new BodyCameraSettings { policeID = "1003", devIndex = "BC-3", chanNo = 3, online = false } } },
                new DeviceSettings { name = "Face server", type = "face-server", ip = ip(3), port = 443, tls = true, password = "FaceLib123",
                    faceLibs = { new FaceLibSettings { FDID = "1", name = "Watch list" } } } } };
        }

        /// <summary>Leaves the service as it was started: the site's devices, no face server.</summary>
        public void Dispose()
        {
            // The site is stopped first, then the face server setting is cleared. Last, the device
            // list is reloaded from the site file, which puts the site addresses back.
            Site.Stop();
            ConvertPackage.fnDispatch("<Request><command>FaceLibClear</command><content></content></Request>");
            MipDriverExchange.fnLoadDeviceInfo("admin", "admin");
        }
    }

    public class DevicesTests : IClassFixture<DeviceSiteFixture>
    {
        readonly DeviceSiteFixture m_site;

        public DevicesTests(DeviceSiteFixture site)
        {
            m_site = site;
            // xUnit makes a new instance per test, so every test starts with no face server logged
            // in. The status and library-name tests expect that at their start.
            Content("FaceLibClear", "");
        }

        static JToken Content(string command, string content)
        {
            XmlDocument reply = new XmlDocument();
            // The content goes into the XML as it is. The reply must say success, and its content
            // is parsed as JSON; the result is null when the content is absent or empty, as after
            // FaceLibClear.
            reply.LoadXml(ConvertPackage.fnDispatch("<Request><command>" + command + "</command><content>" + content + "</content></Request>"));
            Assert.Equal("success", reply.SelectSingleNode("/Response/status").InnerText);
            XmlNode node = reply.SelectSingleNode("/Response/content");
            return node == null || node.InnerText == "" ? null : JToken.Parse(node.InnerText);
        }

        /// <summary>Sends the service a chat request and returns the replies of the given type that come back within the time.</summary>
        static List<ChatData> Ask(string type, string ip, string data, string replyType, int count = 1, int wait = 5000, string uuid = null)
        {
            // The receiver is hooked before sending so that a quick reply is not missed, and it
            // keeps only replies of replyType.
            BlockingCollection<ChatData> replies = new BlockingCollection<ChatData>();
            MessageReceiver receiver = (message, dest, source) =>
            {
                ChatData reply = message.Data as ChatData;
                if (reply != null && reply.szType == replyType) replies.Add(reply);
                return null;
            };
            ChatClient.GetInstance().ChatEvent += receiver;
            try
            {
                ChatClient.GetInstance().OnClickSend(new ChatData { szType = type, szIp = ip, szData = data, szUuid = uuid });
                List<ChatData> result = new List<ChatData>();
                ChatData one;
                while (result.Count < count && replies.TryTake(out one, wait)) result.Add(one);
                return result;
            }
            finally { ChatClient.GetInstance().ChatEvent -= receiver; }
        }

        static JObject Json(string text)
        {
            // DateParseHandling.None keeps date-like strings as strings instead of turning them
            // into DateTime.
            return JsonConvert.DeserializeObject<JObject>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        string FaceLibSet(string password, string ip = null)
        {
            // The address defaults to the test address of the site's face server (.24), on port
            // 443. iSucc is "1" after a login the tests treat as success and "2" after a failed
            // one.
            string info = "{\"ip\":\"" + (ip ?? m_site.Ip("127.0.0.24")) + "\",\"iPort\":443,\"userName\":\"admin\",\"password\":\"" + password + "\"}";
            return Content("FaceLibSet", info).Value<string>("iSucc");
        }

        [Fact]
        public void Probes_ListAbilitiesStatusSdkPortAndBodyCameras()
        {
            // The page starts at index 0 and holds up to 10 entries, which is enough for every
            // device.
            const string page = "{\"m_iIndex\":0,\"m_iNum\":10}";
            JToken face = Content("FaceConfig", page);
            // Only the entrance camera has face set.
            Assert.Equal(new[] { m_site.Ip("127.0.0.21") }, face.Select(f => (string)f["m_szIP"]));
            Assert.Equal("online", (string)face[0]["m_szDeviceStatus"]);
            JToken anpr = Content("ANPRConfig", page);
            // The entrance camera's 8000 is what is used when sdkPort is not set; the car park's
            // 8002 comes from its settings.
            Assert.Equal(new[] { 8000, 8002 }, anpr.Select(a => (int)a["m_iSDKPort"]));
            JToken metadata = Content("metadataConfig", page);
            // Three devices are listed, and only the first has metadata.
            Assert.Equal(new[] { true, false, false }, metadata.Select(m => (bool)m["m_bAbilty"]));
            JToken cameras = Content("BodyCameraConfig", page);
            // Camera names are "Body camera " plus the police ID, and 1003's status follows online
            // = false in the settings.
            Assert.Equal(new[] { "1001 online Body camera 1001", "1002 online Body camera 1002", "1003 offline Body camera 1003" },
                cameras.Select(c => c["m_szPoliceID"] + " " + c["m_szDeviceStatus"] + " " + c["m_szCameraName"]));

            // A device refusing the account is offline, and neither a gateway nor able.
            DorderixDeviceSDKInfo refused = new DorderixDeviceSDKInfo { m_szIP = m_site.Ip("127.0.0.23"), m_iPort = 80, m_szUserName = "admin", m_szPWD = "wrong" };
            // This device is built by hand outside the service's list, on the gateway's test
            // address, with a wrong password and one channel.
            refused.m_lstChannel.Add(new DorderixChannel { m_iChannel = 1 });
            MipDriverExchange.fnProbeDevice(refused);
            Assert.Equal("offline", refused.m_lstChannel[0].m_szStatus);
            Assert.False(refused.m_bDorderixGateWay || refused.m_bFaceAbity || refused.m_lstChannel[0].m_bBodyCamera);
        }

        [Fact]
        public void GatewayPoll_CameraTakenOfflineIsPushedAndListed()
        {
            // A 200 ms poll interval lets the change show within the 5 s wait. The receiver is
            // hooked before the poll starts.
            MipDriverExchange.m_iPollInterval = 200;
            BlockingCollection<ChatData> pushed = new BlockingCollection<ChatData>();
            MessageReceiver receiver = (message, dest, source) =>
            {
                ChatData data = message.Data as ChatData;
                if (data != null && data.szType == "UpdatePoliceInfoList_Response") pushed.Add(data);
                return null;
            };
            ChatClient.GetInstance().ChatEvent += receiver;
            MipDriverExchange.fnStartGatewayPoll();
            try
            {
                m_site.Site[m_site.Ip("127.0.0.23")].Raise(new JObject { ["type"] = "camera", ["policeID"] = "1002", ["online"] = false });
                ChatData update;
                Assert.True(pushed.TryTake(out update, 5000));
                JToken cameras = Content("BodyCameraConfig", "{\"m_iIndex\":0,\"m_iNum\":10}");
                Assert.Equal("offline", (string)cameras.First(c => (string)c["m_szPoliceID"] == "1002")["m_szDeviceStatus"]);
            }
            finally
            {
                // Cleanup stops the poll, unhooks the receiver, brings 1002 back online on the
                // gateway and rereads its channel list. This makes the service list 1002 online
                // again for the intercom and relay tests.
                MipDriverExchange.fnStopGatewayPoll();
                ChatClient.GetInstance().ChatEvent -= receiver;
                m_site.Site[m_site.Ip("127.0.0.23")].Raise(new JObject { ["type"] = "camera", ["policeID"] = "1002", ["online"] = true });
                ExchangeWithDevice.fnGetDorderixChannelList(MipDriverExchange.fnGetDeviceInfo().First(d => d.m_bDorderixGateWay));
            }
        }

        [Fact]
        public void FaceLib_SetWithWrongAndRightAccount_ReadAndClear()
        {
            // A wrong password gives "2", and FaceLibConfig then reports 2 too. The right one
            // gives 1 with the server's address, and clearing gives 2 with an empty address.
            Assert.Equal("2", FaceLibSet("wrong"));
            Assert.Equal(2, (int)Content("FaceLibConfig", "")["iSucc"]);
            Assert.Equal("1", FaceLibSet("FaceLib123"));
            JToken config = Content("FaceLibConfig", "");
            Assert.Equal(1, (int)config["iSucc"]);
            Assert.Equal(m_site.Ip("127.0.0.24"), (string)config["ip"]);
            Content("FaceLibClear", "");
            config = Content("FaceLibConfig", "");
            Assert.Equal(2, (int)config["iSucc"]);
            Assert.Equal("", (string)config["ip"]);

            // A face server whose certificate does not name its address (127.0.1.x) is not logged in to.
            Site other = StandIns.StartSite(first => new SiteSettings { devices = {
                new DeviceSettings { name = "Face server", type = "face-server", ip = "127.0.1." + first, port = 443, tls = true, password = "FaceLib123" } } });
            // Even the right password gives "2" for this server, and the server is stopped
            // whatever the outcome.
            try { Assert.Equal("2", FaceLibSet("FaceLib123", other.Devices[0].Settings.ip)); }
            finally { other.Stop(); }
        }

        [Fact]
        public void PicTargetModelData_OfAPictureAndNoneOfOtherData()
        {
            // A logged-in face server is needed first. The reply must equal Face.Model of the
            // picture's bytes, and three bytes that are no picture get no reply within 1 s.
            FaceLibSet("FaceLib123");
            List<ChatData> reply = Ask(ChatCsType.PicTargetModelData_RequestType, "", m_site.Picture, ChatCsType.PicTargetModelData_ResponseType);
            Assert.Equal(Face.Model(Convert.FromBase64String(m_site.Picture)), reply[0].szData);
            Assert.Empty(Ask(ChatCsType.PicTargetModelData_RequestType, "", Convert.ToBase64String(new byte[] { 1, 2, 3 }), ChatCsType.PicTargetModelData_ResponseType, 1, 1000));
        }

        [Fact]
        public void FaceRecognitionStatus_OnlineOnlyAfterASuccessfulLogin()
        {
            // The status is Offline at the start because the constructor cleared the face server,
            // and it turns Online only after the set.
            Assert.Equal("Offline", Ask(ChatCsType.FaceRecognitionStatus_RequestType, "", "", ChatCsType.FaceRecognitionStatus_ResponseType)[0].szData);
            FaceLibSet("FaceLib123");
            Assert.Equal("Online", Ask(ChatCsType.FaceRecognitionStatus_RequestType, "", "", ChatCsType.FaceRecognitionStatus_ResponseType)[0].szData);
        }

        [Fact]
        public void FaceLibNames_OfTheServerAndOfTheFaceCapableDevices()
        {
            // Before a login, the request for the server's library names gets no reply within 1 s.
            // After the login, the first library is Watch list.
            Assert.Empty(Ask(ChatCsType.FaceRecognitionLibName_RequestType, "", "", ChatCsType.FaceRecognitionLibName_ResponseType, 1, 1000));
            FaceLibSet("FaceLib123");
            List<ChatData> server = Ask(ChatCsType.FaceRecognitionLibName_RequestType, "", "", ChatCsType.FaceRecognitionLibName_ResponseType);
            Assert.Equal("Watch list", (string)Json(server[0].szData)["FDLib"][0]["name"]);
            // Up to two device replies are collected within 1 s, but Single demands exactly one,
            // from the entrance camera, the only face camera. Its data is XML naming the Staff
            // library.
            List<ChatData> devices = Ask(ChatCsType.FaceDeviceLibName_RequestType, "", "", ChatCsType.FaceDeviceLibName_ResponseType, 2, 1000);
            Assert.Equal(m_site.Ip("127.0.0.21"), devices.Single().szIp);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(devices[0].szData);
            Assert.Equal("Staff", doc.SelectSingleNode("//FDLibBaseCfg/name").InnerText);
        }

        [Fact]
        public void StartPreview_OfficerToOnlineCameraName()
        {
            // Officer 1003 is offline, so its reply is an empty string rather than a camera name.
            Assert.Equal("Body camera 1001", Ask(ChatCsType.StartPreview_RequestType, "", "1001", ChatCsType.StartPreview_ResponseType)[0].szData);
            Assert.Equal("", Ask(ChatCsType.StartPreview_RequestType, "", "1003", ChatCsType.StartPreview_ResponseType)[0].szData);
            // The reply carries the request's id.
            Assert.Equal("preview-1", Ask(ChatCsType.StartPreview_RequestType, "", "1001", ChatCsType.StartPreview_ResponseType, uuid: "preview-1")[0].szUuid);
        }

    }
}
