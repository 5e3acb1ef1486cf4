using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using milestoneService.Common;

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
            TcpListener listener = new TcpListener(IPAddress.Any, iPort);
            listener.Start();
            m_listener = listener;
            m_iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(() => AcceptLoop(listener)) { IsBackground = true, Name = "AudioListener" }.Start();
            return m_iPort;
        }

        public static void fnStop()
        {
            if (m_listener != null)
                m_listener.Stop();
            m_listener = null;
        }

        private static void AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() =>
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
                }) { IsBackground = true }.Start();
            }
        }
    }
}
