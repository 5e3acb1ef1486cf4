// Plain stand-in for one camera, body-camera gateway or face server: answers the ISAPI paths the service calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devices
{
    /// <summary>
    /// One device of the settings. Events a person hands in (POST /standin/event) are kept in
    /// <see cref="Events"/> and raised through <see cref="EventRaised"/>, so other parts of this
    /// program (alarm and event-stream stand-ins) read them.
    /// </summary>
    public class Device
    {
        const string Realm = "device";
        public readonly DeviceSettings Settings;
        public readonly List<JObject> Events = new List<JObject>();
        public event Action<Device, JObject> EventRaised;
        /// <summary>Behaviour rules by channel, as last saved with PUT.</summary>
        public readonly Dictionary<int, string> Rules = new Dictionary<int, string>();
        public int RuleSaves;
        readonly List<CountSettings> m_counts;
        readonly List<Capture> m_captures = new List<Capture>();
        readonly List<byte[]> m_pictures = new List<byte[]>();
        readonly object m_lock = new object();
        readonly List<BlockingCollection<JObject>> m_streams = new List<BlockingCollection<JObject>>();
        HttpServer m_server;
        SdkPort m_sdk;

        class Capture
        {
            public CaptureSettings Info;
            public byte[] Picture;
            public string Model;
        }

        public Device(DeviceSettings settings)
        {
            Settings = settings;
            m_counts = new List<CountSettings>(settings.counts);
            for (int i = 0; i < settings.captures.Count; i++)
            {
                CaptureSettings c = settings.captures[i];
                AddCapture(c, c.picture != null ? File.ReadAllBytes(c.picture) : Face.Draw((settings.ip + i + c.time.Ticks).GetHashCode()));
            }
        }

        public string Type { get { return Settings.type; } }

        public void Start(X509Certificate2 cert)
        {
            m_server = new HttpServer(IPAddress.Parse(Settings.ip), Settings.port, Settings.tls ? cert : null, Handle);
            m_server.Start();
            if (Type == "camera")
            {
                m_sdk = new SdkPort(this);
                m_sdk.Start();
            }
        }

        public void Stop()
        {
            if (m_server != null) m_server.Stop();
            lock (m_streams) m_streams.ForEach(s => s.CompleteAdding());
            if (m_sdk != null) m_sdk.Stop();
        }

        void AddCapture(CaptureSettings info, byte[] picture)
        {
            m_captures.Add(new Capture { Info = info, Picture = picture, Model = Face.Model(picture) });
        }

        #region events handed in by a person
        /// <summary>Records an event (type plate, face, io, gps, count or camera) and applies what the device keeps of it.</summary>
        public JObject Raise(JObject e)
        {
            lock (m_lock)
            {
                e["seq"] = Events.Count + 1;
                if (e["time"] == null) e["time"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                DateTime time = e.Value<DateTime>("time");
                switch ((string)e["type"])
                {
                    case "count":
                        m_counts.Add(new CountSettings { channel = e.Value<int?>("channel") ?? 1, time = time, enter = e.Value<int?>("enter") ?? 0, exit = e.Value<int?>("exit") ?? 0, pass = e.Value<int?>("pass") ?? 0 });
                        break;
                    case "camera":
                        BodyCameraSettings camera = BodyCamera(e);
                        if (camera == null) throw new ArgumentException("no such body camera");
                        camera.online = e.Value<bool>("online");
                        break;
                    case "face":
                        if (Type == "face-server")
                            AddCapture(new CaptureSettings { time = time.ToUniversalTime(), camera = (string)e["camera"] ?? "", ageGroup = (string)e["ageGroup"] ?? "", gender = (string)e["gender"] ?? "", glass = (string)e["glass"] ?? "", smile = (string)e["smile"] ?? "" },
                                e["picture"] != null ? Convert.FromBase64String((string)e["picture"]) : Face.Draw(Events.Count + time.GetHashCode()));
                        break;
                }
                Events.Add(e);
            }
            Console.WriteLine(Settings.ip + " event " + e.ToString(Newtonsoft.Json.Formatting.None));
            Action<Device, JObject> handler = EventRaised;
            if (handler != null) handler(this, e);
            return e;
        }

        HttpResponse Control(HttpRequest r)
        {
            // The /standin/ paths have no counterpart on a device. Route answers them before the
            // digest check, so events are handed in without credentials.
            if (r.Path == "/standin/event" && r.Method == "POST")
                return Json(200, Raise(JObject.Parse(r.Text)));
            return Status(r, 404, 4, "Invalid Operation", "notSupport");
        }
        #endregion

        public HttpResponse Handle(HttpRequest r)
        {
            HttpResponse response = Route(r);
            Console.WriteLine(Settings.ip + " " + r.Method + " " + r.Uri + " -> " + response.Status);
            return response;
        }

        HttpResponse Route(HttpRequest r)
        {
            if (r.Path.StartsWith("/standin/")) return Control(r);
            if (!Digest.Check(r, Realm, Settings.user, Settings.password))
            {
                HttpResponse denied = Xml(401, "<userCheck><statusValue>401</statusValue><statusString>Unauthorized</statusString></userCheck>");
                denied.Challenge = Digest.Challenge(Realm);
                return denied;
            }
            bool camera = Type == "camera", gateway = Type == "gateway", faceServer = Type == "face-server";
            Match m;
            lock (m_lock)
            {
                if (Is(r, "GET", "/ISAPI/Security/userCheck", out m))
                    return Xml(200, "<userCheck><statusValue>200</statusValue><statusString>OK</statusString></userCheck>");
                if (Is(r, "GET", "/ISAPI/Event/notification/alertStream", out m))
                    return AlertStream();
                if (Is(r, "GET", "/ISAPI/System/deviceInfo", out m))
                    return DeviceInfo();
                if (Is(r, "GET", "/ISAPI/System/capabilities", out m))
                    return Xml(200, "<DeviceCap><SysCap><isSupportMetadata>" + Flag(Settings.metadata) + "</isSupportMetadata></SysCap>"
                        + "<EventCap><isSupportFaceContrast>" + Flag(Settings.face) + "</isSupportFaceContrast></EventCap></DeviceCap>");
                if (Is(r, "GET", @"/ISAPI/Streaming/channels/(\d+)/metadata/capabilities", out m) && Settings.metadata && Channel(m) <= Settings.channels)
                    return Xml(200, "<MetadataCap><channelID>" + Channel(m) + "</channelID><isSupportMetadata>true</isSupportMetadata></MetadataCap>");
                if (Is(r, "GET", @"/ISAPI/Streaming/channels/(\d+)/metadata", out m) && Settings.metadata && Channel(m) <= Settings.channels)
                    return Xml(200, Metadata(Channel(m)));
                if (Is(r, "GET", "/ISAPI/Traffic/capabilities", out m) && Settings.anpr)
                    return Xml(200, "<TrafficCap><plateCap><isSupportPlateList>true</isSupportPlateList></plateCap></TrafficCap>");
                if (Is(r, "GET", "/ISAPI/Security/adminAccesses", out m))
                    return Xml(200, "<AdminAccessProtocolList>" + Access(1, Settings.tls ? "HTTPS" : "HTTP", Settings.port) + Access(2, "DEV_MANAGE", Settings.sdkPort) + "</AdminAccessProtocolList>");
                if (Is(r, "POST", "/ISAPI/ContentMgmt/DeviceMgmt/deviceList", out m) && gateway)
                    return DeviceList(r);
                if (Is(r, "GET", @"/ISAPI/System/TwoWayAudio/channels/(\d+)", out m) && gateway)
                    return TwoWayAudio(r);
                if (Is(r, "GET", @"/ISAPI/Intelligent/channels/(\d+)/behaviorRule/1", out m) && camera && Channel(m) <= Settings.channels)
                    return Xml(200, Rule(Channel(m)));
                if (Is(r, "PUT", @"/ISAPI/Intelligent/channels/(\d+)/behaviorRule/1", out m) && camera && Channel(m) <= Settings.channels)
                    return SaveRule(r, Channel(m));
                if (Is(r, "POST", @"/ISAPI/System/Video/inputs/channels/(\d+)/counting/search", out m) && camera && Channel(m) <= Settings.channels)
                    return CountingSearch(r, Channel(m));
                if (Is(r, "GET", "/ISAPI/Intelligent/FDLib", out m) && (Settings.face || faceServer))
                    return FaceLibs(r);
                if (Is(r, "POST", "/ISAPI/Intelligent/uploadStorageCloud", out m) && faceServer)
                    return Upload(r);
                if (Is(r, "GET", @"/picture/(\d+)", out m) && faceServer && Channel(m) <= m_pictures.Count)
                    return new HttpResponse { ContentType = "image/jpeg", Body = m_pictures[Channel(m) - 1] };
                if (Is(r, "POST", "/ISAPI/SDT/Face/pictureAnalysis", out m) && faceServer)
                    return PictureAnalysis(r);
                if (Is(r, "POST", "/ISAPI/SDT/Face/captureSearch", out m) && faceServer)
                    return Search(r, false);
                if (Is(r, "POST", "/ISAPI/SDT/Face/searchByPic", out m) && faceServer)
                    return Search(r, true);
            }
            return Status(r, 403, 4, "Invalid Operation", "notSupport");
        }

        #region event stream
        /// <summary>
        /// The event stream: multipart/mixed, one JSON EventNotificationAlert per event handed in from
        /// now on that the device reports, until the client or the device closes it.
        /// </summary>
        HttpResponse AlertStream()
        {
            BlockingCollection<JObject> alerts = new BlockingCollection<JObject>();
            Action<Device, JObject> raised = (d, e) => { JObject a = Alert(e); if (a != null && !alerts.IsAddingCompleted) alerts.Add(a); };
            EventRaised += raised;
            lock (m_streams) m_streams.Add(alerts);
            return new HttpResponse { ContentType = "multipart/mixed; boundary=boundary", Writer = stream =>
            {
                try
                {
                    JObject alert;
                    while (!alerts.IsCompleted)
                    {
                        // Without an event a line break every five seconds finds a client that has gone.
                        byte[] body = alerts.TryTake(out alert, 5000) ? Encoding.UTF8.GetBytes(alert.ToString()) : null;
                        byte[] part = Encoding.UTF8.GetBytes(body == null ? "\r\n"
                            : "--boundary\r\nContent-Type: application/json; charset=\"UTF-8\"\r\nContent-Length: " + body.Length + "\r\n\r\n" + alert + "\r\n");
                        stream.Write(part, 0, part.Length);
                        stream.Flush();
                    }
                }
                finally
                {
                    EventRaised -= raised;
                    lock (m_streams) m_streams.Remove(alerts);
                }
            } };
        }

        /// <summary>The event's body camera, by policeID or devIndex; null when the gateway has none.</summary>
        BodyCameraSettings BodyCamera(JObject e)
        {
            return Settings.bodyCameras.FirstOrDefault(b => b.policeID == (string)e["policeID"] || b.devIndex == (string)e["devIndex"]);
        }

        /// <summary>
        /// What the device reports of an event, else null: a camera's count with the day's totals of
        /// the channel up to it; on a gateway a body camera's io (SOS), gps (decimal degrees, sent in
        /// hundredths of an arc-second) and coming online (an officer took it).
        /// </summary>
        JObject Alert(JObject e)
        {
            string type = (string)e["type"];
            JObject a = new JObject { ["ipAddress"] = Settings.ip, ["portNo"] = Settings.port, ["dateTime"] = e["time"], ["eventState"] = "active" };
            if (Type == "camera" && type == "count")
            {
                int channel = e.Value<int?>("channel") ?? 1;
                DateTime time = e.Value<DateTime>("time");
                List<CountSettings> today;
                lock (m_lock) today = m_counts.Where(c => c.channel == channel && c.time.Date == time.Date && c.time <= time).ToList();
                a["channelID"] = channel;
                a["eventType"] = "PeopleCounting";
                a["eventDescription"] = "peopleCounting alarm";
                a["peopleCounting"] = new JObject { ["enter"] = today.Sum(c => c.enter), ["exit"] = today.Sum(c => c.exit), ["pass"] = today.Sum(c => c.pass) };
                return new JObject { ["EventNotificationAlert"] = a };
            }
            if (Type != "gateway" || !(type == "io" || type == "gps" || type == "camera" && e.Value<bool>("online"))) return null;
            BodyCameraSettings b = BodyCamera(e);
            if (b == null) return null;
            a["channelID"] = b.chanNo;
            a["devIndex"] = b.devIndex;
            a["policeID"] = b.policeID;
            a["eventType"] = type == "io" ? "IO" : type == "gps" ? "GPSUpload" : "policeInfoChange";
            a["eventDescription"] = type == "io" ? "SOS" : type == "gps" ? "GPS upload" : "police officer on duty";
            if (type == "gps")
            {
                double longitude = e.Value<double?>("longitude") ?? 0, latitude = e.Value<double?>("latitude") ?? 0;
                a["GPS"] = new JObject { ["divisionEW"] = longitude < 0 ? "W" : "E", ["longitude"] = (long)Math.Round(Math.Abs(longitude) * 360000),
                    ["divisionNS"] = latitude < 0 ? "S" : "N", ["latitude"] = (long)Math.Round(Math.Abs(latitude) * 360000) };
            }
            return new JObject { ["EventNotificationAlert"] = a };
        }
        #endregion

        #region system
        HttpResponse DeviceInfo()
        {
            string deviceType = Type == "gateway" ? "Gateway" : Type == "face-server" ? "FaceServer" : "IPCamera";
            return Json(200, new JObject { ["DeviceInfo"] = new JObject { ["deviceName"] = Settings.name, ["deviceID"] = Settings.ip, ["model"] = "stand-in", ["deviceType"] = deviceType } });
        }

        static string Access(int id, string protocol, int port)
        {
            return "<AdminAccessProtocol><id>" + id + "</id><enabled>true</enabled><protocol>" + protocol + "</protocol><portNo>" + port + "</portNo></AdminAccessProtocol>";
        }
        #endregion

        #region gateway
        HttpResponse DeviceList(HttpRequest r)
        {
            JObject search = (JObject)JObject.Parse(r.Text)["SearchDescription"];
            int position = search.Value<int?>("position") ?? 0, max = search.Value<int?>("maxResult") ?? 100;
            JArray matches = new JArray();
            foreach (BodyCameraSettings b in Settings.bodyCameras.Skip(position).Take(max))
                matches.Add(new JObject { ["Device"] = new JObject {
                    ["devIndex"] = b.devIndex, ["devName"] = b.devType + " " + b.policeID, ["devType"] = b.devType,
                    ["devStatus"] = b.online ? "online" : "offline",
                    ["EhomeParams"] = new JObject { ["EhomeID"] = b.policeID, ["chanNo"] = b.chanNo } } });
            return Json(200, new JObject { ["SearchResult"] = new JObject {
                ["numOfMatches"] = matches.Count, ["MatchList"] = matches } });
        }

        HttpResponse TwoWayAudio(HttpRequest r)
        {
            BodyCameraSettings b = Settings.bodyCameras.FirstOrDefault(c => c.devIndex == r.Arg("devIndex"));
            if (b == null || !b.online)
                return Status(r, 403, 4, "Invalid Operation", b == null ? "invalidDevIndex" : "deviceOffline");
            // The reply's id is always 1, whatever channel number the path names. Only devIndex
            // picks the body camera, and the channel captured by the route is never read.
            return Json(200, new JObject { ["TwoWayAudioChannel"] = new JObject {
                ["id"] = "1", ["enabled"] = true, ["audioCompressionType"] = Settings.audioCompression,
                ["audioSamplingRate"] = Settings.audioSamplingRate, ["devIndex"] = b.devIndex } });
        }
        #endregion

        #region camera
        string Rule(int channel)
        {
            string rule;
            return Rules.TryGetValue(channel, out rule) ? rule
                : "<BehaviorRule><id>1</id><RuleList><Rule><id>1</id><enabled>true</enabled><eventType>linedetection</eventType></Rule></RuleList></BehaviorRule>";
        }

        /// <summary>
        /// The channel's metadata: for each enabled rule of its behaviour rule the event type, and from the
        /// last "behavior" event handed in for the channel and event type whether it is alerted and the crossing direction.
        /// </summary>
        string Metadata(int channel)
        {
            XmlDocument rule = new XmlDocument();
            rule.LoadXml(Rule(channel));
            StringBuilder xml = new StringBuilder("<Metadata><channelID>" + channel + "</channelID><BehaviorAnalysisList>");
            foreach (XmlElement item in rule.GetElementsByTagName("Rule"))
            {
                if (item["enabled"] != null && item["enabled"].InnerText != "true") continue;
                string type = item["eventType"] == null ? "" : item["eventType"].InnerText;
                JObject e = Events.LastOrDefault(x => (string)x["type"] == "behavior" && (x.Value<int?>("channel") ?? 1) == channel && (string)x["eventType"] == type);
                xml.Append("<BehaviorAnalysis><ruleID>" + Esc(item["id"] == null ? "" : item["id"].InnerText) + "</ruleID><eventType>" + Esc(type) + "</eventType><alerted>"
                    + Flag(e != null && (e.Value<bool?>("alerted") ?? true)) + "</alerted><crossDirection>" + Esc(e == null ? "" : (string)e["direction"]) + "</crossDirection></BehaviorAnalysis>");
            }
            return xml.Append("</BehaviorAnalysisList></Metadata>").ToString();
        }

        HttpResponse SaveRule(HttpRequest r, int channel)
        {
            XmlDocument doc = new XmlDocument();
            try { doc.LoadXml(r.Text); }
            catch (XmlException) { return Status(r, 400, 5, "Invalid XML Format", "badXmlFormat"); }
            if (doc.DocumentElement.Name != "BehaviorRule") return Status(r, 400, 6, "Invalid XML Content", "badXmlContent");
            Rules[channel] = doc.DocumentElement.OuterXml;
            RuleSaves++;
            return Status(r, 200, 1, "OK", "ok");
        }

        HttpResponse CountingSearch(HttpRequest r, int channel)
        {
            XmlDocument doc = new XmlDocument();
            DateTime start;
            try
            {
                doc.LoadXml(r.Text);
                start = DateTime.ParseExact(doc.SelectSingleNode("//timeSpan/startTime").InnerText, new[] { "yyyy-M-d'T'H:m:s", "yyyy-M-d'T'H:m:sK" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
            }
            catch (Exception) { return Status(r, 400, 6, "Invalid XML Content", "badParameters"); }
            int spans;
            Func<DateTime, DateTime> next = t => t.AddDays(1);
            switch (doc.SelectSingleNode("//reportType") == null ? "" : doc.SelectSingleNode("//reportType").InnerText)
            {
                case "daily": start = start.Date; spans = 24; next = t => t.AddHours(1); break;
                case "weekly": start = start.Date.AddDays(-(((int)start.DayOfWeek + 6) % 7)); spans = 7; break;
                case "monthly": start = new DateTime(start.Year, start.Month, 1); spans = DateTime.DaysInMonth(start.Year, start.Month); break;
                case "yearly": start = new DateTime(start.Year, 1, 1); spans = 12; next = t => t.AddMonths(1); break;
                default: return Status(r, 400, 6, "Invalid XML Content", "badParameters");
            }
            StringBuilder xml = new StringBuilder("<CountingStatisticsResult><responseStatusStrg>OK</responseStatusStrg><numOfMatches>" + spans + "</numOfMatches><matchList>");
            for (int i = 0; i < spans; i++, start = next(start))
            {
                DateTime end = next(start);
                List<CountSettings> inSpan = m_counts.Where(c => c.channel == channel && c.time >= start && c.time < end).ToList();
                xml.Append("<matchElement><timeSpan><startTime>" + start.ToString("yyyy-MM-ddTHH:mm:ss") + "</startTime><endTime>" + end.ToString("yyyy-MM-ddTHH:mm:ss")
                    + "</endTime></timeSpan><enterCount>" + inSpan.Sum(c => c.enter) + "</enterCount><exitCount>" + inSpan.Sum(c => c.exit) + "</exitCount></matchElement>");
            }
            return Xml(200, xml.Append("</matchList></CountingStatisticsResult>").ToString());
        }
        #endregion

        #region face libraries and face server
        HttpResponse FaceLibs(HttpRequest r)
        {
            if (IsJson(r))
            {
                JObject ok = Ok(r);
                ok["FDLib"] = new JArray(Settings.faceLibs.Select(l => new JObject { ["FDID"] = l.FDID, ["name"] = l.name }));
                return Json(200, ok);
            }
            return Xml(200, "<FDLibBaseCfgList>" + string.Concat(Settings.faceLibs.Select(l =>
                "<FDLibBaseCfg><FDID>" + Esc(l.FDID) + "</FDID><name>" + Esc(l.name) + "</name></FDLibBaseCfg>")) + "</FDLibBaseCfgList>");
        }

        HttpResponse Upload(HttpRequest r)
        {
            byte[] picture = Multipart.Part(r, "imageData");
            if (picture == null) return Status(r, 400, 6, "Invalid Content", "badParameters");
            m_pictures.Add(picture);
            JObject ok = Ok(r);
            ok["URL"] = (Settings.tls ? "https://" : "http://") + Settings.ip + ":" + Settings.port + "/picture/" + m_pictures.Count;
            return Json(200, ok);
        }

        HttpResponse PictureAnalysis(HttpRequest r)
        {
            JObject con = JObject.Parse(r.Text);
            Match id = Regex.Match((string)con["imagesData"] ?? "", @"/picture/(\d+)$");
            int index = id.Success ? int.Parse(id.Groups[1].Value) : 0;
            // A model comes only from a URL ending in /picture/N that Upload on this same device
            // handed out, with N from 1 to the pictures held. Any other picture, or an imagesType
            // other than URL, gives noFace rather than an analysis of that picture.
            string model = (string)con["imagesType"] == "URL" && index >= 1 && index <= m_pictures.Count ? Face.Model(m_pictures[index - 1]) : null;
            if (model == null) return Status(r, 400, 6, "Invalid Content", "noFace");
            JObject ok = Ok(r);
            ok["targets"] = new JArray(new JObject { ["id"] = 1, ["targetModelData"] = model });
            return Json(200, ok);
        }

        /// <summary>
        /// Captures in the time span, of the cameras named (none: all), whose attributes match
        /// ("unknown" or absent: any); by picture also similar enough, best first.
        /// </summary>
        HttpResponse Search(HttpRequest r, bool byPicture)
        {
            JObject con;
            try { con = JObject.Parse(r.Text); }
            catch (JsonException) { return Status(r, 400, 6, "Invalid Content", "badJsonContent"); }
            DateTime from = Utc((string)con["startTime"], DateTime.MinValue), to = Utc((string)con["endTime"], DateTime.MaxValue);
            string model = (string)con["targetModelData"];
            if (byPicture && model == null) return Status(r, 400, 6, "Invalid Content", "badParameters");
            double threshold = con.Value<double?>("similarity") ?? 0;
            if (threshold > 1) threshold /= 100;
            JArray cameras = con["cameras"] as JArray;
            var found = m_captures
                .Where(c => (cameras == null || cameras.Count == 0 || cameras.Any(n => (string)n == c.Info.camera))
                    && c.Info.time.ToUniversalTime() >= from && c.Info.time.ToUniversalTime() <= to
                    && Like(con, "ageGroup", c.Info.ageGroup) && Like(con, "gender", c.Info.gender) && Like(con, "glass", c.Info.glass) && Like(con, "smile", c.Info.smile))
                .Select(c => new { c, similarity = byPicture ? Face.Similarity(model, c.Model) : 0 })
                .Where(x => !byPicture || x.similarity >= threshold)
                .OrderByDescending(x => x.similarity).ThenBy(x => x.c.Info.time).ToList();
            JArray targets = new JArray();
            foreach (var x in found)
            {
                JObject t = new JObject { ["captureTime"] = x.c.Info.time.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"), ["cameraName"] = x.c.Info.camera,
                    ["ageGroup"] = x.c.Info.ageGroup, ["gender"] = x.c.Info.gender, ["glass"] = x.c.Info.glass, ["smile"] = x.c.Info.smile,
                    ["faceImage"] = Convert.ToBase64String(x.c.Picture) };
                if (byPicture) t["similarity"] = Math.Round(x.similarity * 100, 1);
                targets.Add(t);
            }
            JObject ok = Ok(r);
            ok["numOfMatches"] = targets.Count;
            ok["targets"] = targets;
            return Json(200, ok);
        }

        static bool Like(JObject con, string key, string value)
        {
            string wanted = (string)con[key];
            return string.IsNullOrEmpty(wanted) || wanted == "unknown" || string.Equals(wanted, value, StringComparison.OrdinalIgnoreCase);
        }

        static DateTime Utc(string text, DateTime otherwise)
        {
            return text == null ? otherwise : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
        #endregion

        #region replies
        static bool Is(HttpRequest r, string method, string pattern, out Match m)
        {
            m = Regex.Match(r.Path, "^" + pattern + "$");
            return m.Success && r.Method == method;
        }

        static int Channel(Match m) { return int.Parse(m.Groups[1].Value); }
        static string Flag(bool b) { return b ? "true" : "false"; }
        static string Esc(string s) { return System.Security.SecurityElement.Escape(s ?? ""); }
        static bool IsJson(HttpRequest r) { return r.Arg("format") == "json" || r.Path.StartsWith("/ISAPI/SDT/"); }

        static HttpResponse Xml(int status, string xml)
        {
            return HttpResponse.Of(status, "application/xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + xml);
        }

        static HttpResponse Json(int status, JToken json)
        {
            return HttpResponse.Of(status, "application/json", json.ToString());
        }

        static JObject Ok(HttpRequest r)
        {
            return StatusJson(r, 1, "OK", "ok");
        }

        static JObject StatusJson(HttpRequest r, int code, string text, string sub)
        {
            return new JObject { ["requestURL"] = r.Uri, ["statusCode"] = code, ["statusString"] = text, ["subStatusCode"] = sub, ["errorCode"] = code == 1 ? 0 : 0x60000000 + code, ["errorMsg"] = sub };
        }

        /// <summary>The ISAPI status reply: ResponseStatus XML, or its JSON form for JSON requests.</summary>
        static HttpResponse Status(HttpRequest r, int http, int code, string text, string sub)
        {
            if (IsJson(r))
                return Json(http, StatusJson(r, code, text, sub));
            return Xml(http, "<ResponseStatus><requestURL>" + Esc(r.Uri) + "</requestURL><statusCode>" + code + "</statusCode><statusString>" + text
                + "</statusString><subStatusCode>" + sub + "</subStatusCode></ResponseStatus>");
        }
        #endregion
    }
}
