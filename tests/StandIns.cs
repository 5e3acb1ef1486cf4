// Test helper: one VMS server stand-in inside the test process, on a free port, with the host SDK stand-in pointed at it.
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
    }
}
