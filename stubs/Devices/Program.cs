// Plain stand-in program for the devices of a site: starts every device of its settings, or hands one an event.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Devices
{
    /// <summary>The running devices of one settings file.</summary>
    public class Site
    {
        public readonly List<Device> Devices;

        public Site(SiteSettings settings)
        {
            Devices = settings.devices.Select(d => new Device(d)).ToList();
        }

        public Device this[string ip] { get { return Devices.First(d => d.Settings.ip == ip); } }

        public static Site Start(SiteSettings settings)
        {
            Site site = new Site(settings);
            X509Certificate2 cert = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "standin.pfx"), "");
            try
            {
                foreach (Device device in site.Devices)
                    device.Start(cert);
            }
            catch (Exception)
            {
                site.Stop();
                throw;
            }
            return site;
        }

        public void Stop()
        {
            foreach (Device device in Devices) device.Stop();
        }
    }

    public static class Program
    {
        static readonly string DefaultSettings = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.json");

        /// <summary>
        /// Devices.exe [settings.json]: starts the devices until Enter or kill.
        /// Devices.exe event &lt;device ip&gt; type=&lt;plate|face|io|gps|count|camera|behavior&gt; key=value...: hands the device an event.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length >= 2 && args[0] == "event")
                return SendEvent(args[1], args.Skip(2));
            SiteSettings settings = SiteSettings.Load(args.Length > 0 ? args[0] : DefaultSettings);
            Site site = Site.Start(settings);
            foreach (Device d in site.Devices)
                Console.WriteLine(d.Type + " \"" + d.Settings.name + "\" on " + (d.Settings.tls ? "https://" : "http://") + d.Settings.ip + ":" + d.Settings.port);
            if (Console.IsInputRedirected) Thread.Sleep(Timeout.Infinite);
            Console.ReadLine();
            site.Stop();
            return 0;
        }

        static int SendEvent(string ip, IEnumerable<string> pairs)
        {
            JObject e = new JObject();
            foreach (string pair in pairs)
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) e[pair.Substring(0, eq)] = pair.Substring(eq + 1);
            }
            DeviceSettings device = File.Exists(DefaultSettings) ? SiteSettings.Load(DefaultSettings).devices.FirstOrDefault(d => d.ip == ip) : null;
            string url = (device != null && device.tls ? "https://" : "http://") + ip + ":" + (device != null ? device.port : 80) + "/standin/event";
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, p) => true;
            try
            {
                WebClient client = new WebClient();
                client.Headers.Add("Content-Type", "application/json");
                Console.WriteLine(client.UploadString(url, e.ToString()));
                return 0;
            }
            catch (WebException ex)
            {
                Console.Error.WriteLine(url + ": " + ex.Message);
                return 1;
            }
        }
    }
}
