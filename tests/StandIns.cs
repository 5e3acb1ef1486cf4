// Test helpers: one VMS server stand-in inside the test process, on a free port, with the host SDK stand-in pointed at
// it; device stand-ins on free addresses.
using System;
using System.Net.Sockets;
using Devices;
using VideoOS.Platform;

namespace Tests
{
    /// <summary>
    /// Call Start() at the top of every test that uses host messaging, alarms or chat, before any
    /// of them is first used in the process: the connections keep the port they were made with.
    /// </summary>
    public static class StandIns
    {
        private static VmsServer.Server _server;

        public static VmsServer.Server Start()
        {
            lock (typeof(StandIns))
            {
                if (_server == null)
                {
                    _server = new VmsServer.Server();
                    EnvironmentManager.Instance.MasterSite.ServerId.Serverport = _server.Start(0);
                }
                return _server;
            }
        }

        /// <summary>
        /// Plays the devices of settings(x) on free addresses from 127.0.0.x on, x a random 100..239, tried again
        /// elsewhere (ten times at most) while an address is taken.
        /// </summary>
        public static Site StartSite(Func<int, SiteSettings> settings)
        {
            Random random = new Random();
            for (int attempt = 0; ; attempt++)
            {
                try { return Site.Start(settings(random.Next(100, 240))); }
                catch (SocketException) when (attempt < 10) { }
            }
        }
    }
}
