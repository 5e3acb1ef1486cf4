// Stand-in for the VMS server's program: serves, or adds an alarm or event from the command line through the alarm client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Proxy.AlarmClient;

namespace VmsServer
{
    public static class Program
    {
        private const string Usage =
            "usage: VmsServer.exe [serve] [--port N]\n" +
            "       VmsServer.exe add-alarm|add-event --message M --camera NAME [--description D] [--tag T] [--priority N] [--time ISO] [--snapshot FILE]...\n" +
            "The port is the management server's in the site file (VMS_SITE_FILE), or VMS_SERVER_PORT.";

        public static int Main(string[] args)
        {
            string command = args.Length > 0 && !args[0].StartsWith("--") ? args[0] : "serve";
            var options = new Dictionary<string, List<string>>();
            for (int i = args.Length > 0 && !args[0].StartsWith("--") ? 1 : 0; i + 1 < args.Length; i += 2)
            {
                if (!options.ContainsKey(args[i])) options[args[i]] = new List<string>();
                options[args[i]].Add(args[i + 1]);
            }
            try
            {
                ServerId serverId = Configuration.Instance.GetItems()[0].FQID.ServerId;
                switch (command)
                {
                    case "serve":
                        int port = new Server().Start(options.ContainsKey("--port") ? int.Parse(options["--port"][0]) : serverId.Serverport);
                        Console.WriteLine("VMS server stand-in listening on 127.0.0.1:" + port);
                        Thread.Sleep(Timeout.Infinite);
                        return 0;
                    case "add-alarm":
                    case "add-event":
                        IAlarmClient client = new AlarmClientManager().GetAlarmClient(serverId);
                        EventHeader header = Header(options);
                        Guid id = command == "add-alarm"
                            ? client.Add(new Alarm { EventHeader = header, Description = One(options, "--description", ""), State = 1, SnapshotList = Snapshots(options) })
                            : client.AddEvent(new AnalyticsEvent { EventHeader = header, Description = One(options, "--description", ""), SnapshotList = Snapshots(options) });
                        Console.WriteLine(id);
                        return 0;
                }
                Console.Error.WriteLine(Usage);
                return 2;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
        }

        private static string One(Dictionary<string, List<string>> options, string name, string fallback)
        {
            return options.ContainsKey(name) ? options[name][0] : fallback;
        }

        private static EventHeader Header(Dictionary<string, List<string>> options)
        {
            string cameraName = One(options, "--camera", null);
            Item camera = null;
            foreach (Item c in Configuration.Instance.GetItemsByKind(Kind.Camera)[0].GetChildren())
                if (c.Name == cameraName) camera = c;
            if (camera == null) throw new ArgumentException("no camera named '" + cameraName + "' in the site file");
            string message = One(options, "--message", null);
            if (message == null) throw new ArgumentException(Usage);
            return new EventHeader
            {
                Message = message, Name = message,
                Source = new EventSource { Name = camera.Name, FQID = camera.FQID },
                Priority = int.Parse(One(options, "--priority", "1")),
                Timestamp = options.ContainsKey("--time") ? DateTime.Parse(options["--time"][0]).ToUniversalTime() : DateTime.UtcNow,
                CustomTag = One(options, "--tag", "")
            };
        }

        private static List<Snapshot> Snapshots(Dictionary<string, List<string>> options)
        {
            var list = new List<Snapshot>();
            if (options.ContainsKey("--snapshot"))
                foreach (string file in options["--snapshot"])
                {
                    byte[] bytes = File.ReadAllBytes(file);
                    list.Add(new Snapshot { Image = bytes, SizeInBytes = bytes.Length, TimeOffset = DateTime.UtcNow });
                }
            return list;
        }
    }
}
