// Plain stand-in for a camera's SDK port: the device SDK stand-in (stubs/CHCNetSDK) logs in with the camera's user
// and password, arms, and is sent each plate and face event handed to the camera, one JSON line each.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Devices
{
    /// <summary>
    /// Lines in: {"op":"login","user","password"}, {"op":"arm"}, {"op":"disarm"}; each answered with
    /// {"ok":...} (a login also with "channels"; a refused login ends the connection). Lines out while
    /// armed: {"op":"alarm","event":{...}} with the event's pictures, drawn where none was given.
    /// </summary>
    public class SdkPort
    {
        readonly Device m_device;
        readonly TcpListener m_listener;
        readonly List<StreamWriter> m_armed = new List<StreamWriter>();

        public SdkPort(Device device)
        {
            m_device = device;
            m_listener = new TcpListener(IPAddress.Parse(device.Settings.ip), device.Settings.sdkPort);
        }

        public void Start()
        {
            m_listener.Start();
            m_device.EventRaised += Send;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = m_listener.AcceptTcpClient();
                        new Thread(() => Serve(client)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }   // stopped
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_device.EventRaised -= Send;
            m_listener.Stop();
            lock (m_armed)
                foreach (StreamWriter writer in m_armed) writer.BaseStream.Close();
        }

        void Serve(TcpClient client)
        {
            DeviceSettings settings = m_device.Settings;
            StreamWriter writer = null;
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                    writer = new StreamWriter(stream, new UTF8Encoding(false));
                    bool loggedIn = false;
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        JObject request = JObject.Parse(line);
                        JObject reply = new JObject { ["ok"] = loggedIn };
                        switch ((string)request["op"])
                        {
                            case "login":
                                reply["ok"] = loggedIn = (string)request["user"] == settings.user && (string)request["password"] == settings.password;
                                reply["channels"] = settings.channels;
                                break;
                            case "arm":
                                if (loggedIn) lock (m_armed) m_armed.Add(writer);
                                break;
                            case "disarm":
                                lock (m_armed) m_armed.Remove(writer);
                                break;
                        }
                        Console.WriteLine(settings.ip + ":" + settings.sdkPort + " " + request["op"] + " -> " + reply["ok"]);
                        Write(writer, reply);
                        if (!loggedIn) break;
                    }
                }
            }
            catch (Exception) { }   // the peer went away
            lock (m_armed) m_armed.Remove(writer);
        }

        void Send(Device device, JObject e)
        {
            string type = (string)e["type"];
            if (type != "plate" && type != "face") return;
            JObject alarm = (JObject)e.DeepClone();
            int seed = (int)e["seq"] + device.Settings.ip.GetHashCode();
            if (type == "plate")
            {
                alarm["plateImage"] = Convert.ToBase64String(Draw((string)e["plate"] ?? "", 240, 60, Color.White, Color.Black));
                if (alarm["picture"] == null)
                    alarm["picture"] = Convert.ToBase64String(Draw(device.Settings.name + "\n" + e["plate"] + "\n" + e["time"], 640, 360, Color.FromArgb(60, 70, 80), Color.White));
            }
            else
            {
                if (alarm["picture"] == null) alarm["picture"] = Convert.ToBase64String(Face.Draw(seed));
                if (alarm["faceLib"] != null && alarm["libPicture"] == null) alarm["libPicture"] = Convert.ToBase64String(Face.Draw(seed + 1));
            }
            JObject message = new JObject { ["op"] = "alarm", ["event"] = alarm };
            List<StreamWriter> armed;
            lock (m_armed) armed = new List<StreamWriter>(m_armed);
            foreach (StreamWriter writer in armed) Write(writer, message);
        }

        static void Write(StreamWriter writer, JObject message)
        {
            lock (writer)
            {
                try { writer.WriteLine(message.ToString(Formatting.None)); writer.Flush(); }
                catch (Exception) { }   // the peer went away
            }
        }

        /// <summary>A JPEG with the text on a plain ground.</summary>
        static byte[] Draw(string text, int width, int height, Color ground, Color ink)
        {
            using (Bitmap picture = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(picture))
            using (Font font = new Font(FontFamily.GenericSansSerif, Math.Min(height / 3f, 28)))
            using (Brush brush = new SolidBrush(ink))
            using (MemoryStream jpeg = new MemoryStream())
            {
                g.Clear(ground);
                g.DrawString(text, font, brush, new RectangleF(0, 0, width, height), new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                picture.Save(jpeg, ImageFormat.Jpeg);
                return jpeg.ToArray();
            }
        }
    }
}
