using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using milestoneService.Common;
using milestoneService.Manage;

namespace milestoneService.Model
{
    /// <summary>
    /// The two-way audio relay's listener: each client connection gets its own AudioInstance, which
    /// does the handshake and relays the audio. The port is the one told to clients in the audio parameters.
    /// </summary>
    public static class AudioListener
    {
        public static int m_iPort = 45678;
        private static TcpListener m_listener;

        /// <summary>Starts listening (port 0: any free port) and returns the port.</summary>
        public static int fnStart(int iPort)
        {
            m_listener = ConvertPackage.fnListen(iPort, "AudioListener", client => new Thread(() =>
            {
                try
                {
                    AudioInstance instance = new AudioInstance();
                    instance.fnSetTcpClient(client);
                    instance.fnConnectClient();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(typeof(AudioListener), ex);
                    client.Close();
                }
            }) { IsBackground = true }.Start());
            m_iPort = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            return m_iPort;
        }

        public static void fnStop()
        {
            if (m_listener != null)
                m_listener.Stop();
            m_listener = null;
        }
    }
}
