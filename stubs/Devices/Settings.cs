// Plain stand-in settings: the devices the stand-in program plays, read from a JSON file (devices.json).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Devices
{
    public class SiteSettings
    {
        public List<DeviceSettings> devices = new List<DeviceSettings>();

        public static SiteSettings Load(string path)
        {
            SiteSettings site = JsonConvert.DeserializeObject<SiteSettings>(File.ReadAllText(path));
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            foreach (DeviceSettings device in site.devices)
                foreach (CaptureSettings capture in device.captures)
                    if (capture.picture != null && !Path.IsPathRooted(capture.picture))
                        capture.picture = Path.Combine(folder, capture.picture);
            return site;
        }
    }

    public class DeviceSettings
    {
        public string name = "";
        /// <summary>"camera", "gateway" (body-camera gateway) or "face-server".</summary>
        public string type = "camera";
        public string ip;
        public int port = 80;
        /// <summary>HTTPS with the stand-in certificate (standin.pfx).</summary>
        public bool tls;
        public string user = "admin";
        public string password = "";
        public int sdkPort = 8000;
        public int channels = 1;
        public bool metadata, anpr, face;
        public string audioCompression = "G.711ulaw";
        public string audioSamplingRate = "8";
        public List<FaceLibSettings> faceLibs = new List<FaceLibSettings>();
        public List<BodyCameraSettings> bodyCameras = new List<BodyCameraSettings>();
        public List<CountSettings> counts = new List<CountSettings>();
        public List<CaptureSettings> captures = new List<CaptureSettings>();
    }

    public class FaceLibSettings
    {
        public string FDID, name;
    }

    /// <summary>A body camera (or a dock station, devType "DockStation") behind a gateway.</summary>
    public class BodyCameraSettings
    {
        public string policeID, devIndex, devType = "BodyCamera";
        public int chanNo;
        public bool online = true;
    }

    /// <summary>People passing a counting camera at a (local) time.</summary>
    public class CountSettings
    {
        public int channel = 1;
        public System.DateTime time;
        public int enter, exit, pass;
    }

    /// <summary>A face capture kept by the face server; without a picture file one is drawn.</summary>
    public class CaptureSettings
    {
        public System.DateTime time;
        public string camera = "", ageGroup = "", gender = "", glass = "", smile = "";
        public string picture;
    }
}
