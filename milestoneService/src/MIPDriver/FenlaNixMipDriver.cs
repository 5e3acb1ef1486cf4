/*
 * Relays one camera channel's metadata to local clients while polling the camera for changes.
 * fnStartMetadata reads once, opens a loopback listener on the channel's server port and starts a
 * background thread that accepts clients. It then polls every half second and hands each read to
 * fnSend, which passes on only documents whose one-line form differs from the last one. m_locker
 * guards the listener, the client list and the cached line, so a new client receives the current
 * line and then every later change, with none missed or doubled. fnStopMetaData may come from any
 * thread; it sets m_bStop, which is never cleared, so a stopped instance stays stopped.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using Common;
using milestoneService.Include;
using milestoneService.Module;

namespace milestoneService.MIPDriver
{
    /// <summary>
    /// Metadata driver of one channel: reads the channel's metadata from the camera and offers it to
    /// the VMS on the channel's server port on 127.0.0.1. A client gets the current metadata document
    /// when it connects and each changed one after it, one document a line. Enabled while it runs;
    /// Disabled when stopped or when the camera refuses.
    /// </summary>
    public class FenlaNixMipDriver
    {
        /// <summary>
        /// Milliseconds between two reads of the camera's metadata.
        /// </summary>
        private const int m_iPollInterval = 500;
        /// <summary>
        /// Volatile because the polling thread writes it and other threads read it through
        /// fnGetRunStatus.
        /// </summary>
        private volatile RunStatus m_RunStatus = RunStatus.Disabled;
        private readonly object m_locker = new object();
        private readonly List<NetworkStream> m_lstClient = new List<NetworkStream>();
        private TcpListener m_listener;
        private string m_szMetadata;
        private volatile bool m_bStop;

        /// <summary>
        /// Sets only the reported status; nothing is started or stopped.
        /// </summary>
        public void fnSetRunStatus(RunStatus status) { m_RunStatus = status; }

        public RunStatus fnGetRunStatus() { return m_RunStatus; }

        /// <summary>Runs until stopped or refused: call it on a thread of its own.</summary>
        public void fnStartMetadata(string szIP, int iPort, string szUserName, string szPWD, DorderixChannel channel, Device.MetadataService service)
        {
            string szMetadata = "";
            // Any nonzero result on the first read ends the run; on failure szMetadata holds the
            // error text that is logged.
            if (service.fnGetMetadata(szIP, iPort, szUserName, szPWD, channel.m_iChannel, ref szMetadata) != 0)
            {
                LogHelper.WriteLog(typeof(FenlaNixMipDriver), "camera " + szIP + " channel " + channel.m_iChannel + " gives no metadata: " + szMetadata);
                fnStopMetaData();
                return;
            }
            try
            {
                lock (m_locker)
                {
                    // Checking m_bStop under the same lock as fnStopMetaData means a stop that
                    // came first is not undone by starting a listener that nothing would stop.
                    if (m_bStop)
                        return;
                    // Line throws XmlException when the first read is not XML; the catch below
                    // then stops the driver.
                    m_szMetadata = Line(szMetadata);
                    // Starting fails with a SocketException when the port is taken, which also
                    // ends in fnStopMetaData.
                    m_listener = new TcpListener(IPAddress.Loopback, channel.m_iServerPort);
                    m_listener.Start();
                    m_RunStatus = RunStatus.Enabled;
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(typeof(FenlaNixMipDriver), "fnStartMetadata failed: " + e.Message);
                fnStopMetaData();
                return;
            }
            LogHelper.WriteLog(typeof(FenlaNixMipDriver), "metadata of " + szIP + " channel " + channel.m_iChannel + " offered on port " + channel.m_iServerPort);
            // A background thread, so a blocked accept does not keep the process alive.
            new Thread(fnAcceptClients) { IsBackground = true, Name = "Metadata clients " + channel.m_iServerPort }.Start();
            while (!m_bStop)
            {
                // Sleeping before reading means a change shows up no sooner than one interval
                // after the start, and a stop is noticed within one interval.
                Thread.Sleep(m_iPollInterval);
                int iRet = service.fnGetMetadata(szIP, iPort, szUserName, szPWD, channel.m_iChannel, ref szMetadata);
                // 1 means refused and stops the run; 0 sends; any other result is skipped and read
                // again at the next interval.
                if (iRet == 1)
                {
                    LogHelper.WriteLog(typeof(FenlaNixMipDriver), "camera " + szIP + " refuses the metadata: " + szMetadata);
                    // m_bStop is now set, so the loop ends at its next check.
                    fnStopMetaData();
                }
                else if (iRet == 0)
                    fnSend(szMetadata);
            }
        }

        public void fnStopMetaData()
        {
            lock (m_locker)
            {
                m_bStop = true;
                if (m_listener != null)
                    m_listener.Stop();
                // The streams are closed under the lock, so fnSend cannot write to one while it is
                // being closed.
                foreach (NetworkStream client in m_lstClient)
                    client.Close();
                m_lstClient.Clear();
                m_RunStatus = RunStatus.Disabled;
            }
        }

        private void fnAcceptClients()
        {
            try
            {
                while (true)
                {
                    // Waited for outside the lock, so fnSend and fnStopMetaData are not held up by
                    // a client that never comes.
                    NetworkStream client = m_listener.AcceptTcpClient().GetStream();
                    lock (m_locker)
                    {
                        // The current line is written under the lock, so no change can go out
                        // between this write and joining the list; a client that arrives after a
                        // stop, or whose first write fails, is closed.
                        if (m_bStop || !Write(client, m_szMetadata))
                            client.Close();
                        else
                            m_lstClient.Add(client);
                    }
                }
            }
            catch (Exception) { }   // the listener is stopped
        }

        /// <summary>Sends a changed metadata document to every client.</summary>
        private void fnSend(string szMetadata)
        {
            string szLine;
            // A read that is not XML is logged and skipped; clients keep the last good line.
            try { szLine = Line(szMetadata); }
            catch (XmlException e)
            {
                LogHelper.WriteLog(typeof(FenlaNixMipDriver), "metadata is no XML: " + e.Message);
                return;
            }
            lock (m_locker)
            {
                // Comparing the one-line form means a document that differs only in its XML
                // declaration or in whitespace between elements is not sent again.
                if (m_bStop || szLine == m_szMetadata)
                    return;
                m_szMetadata = szLine;
                // Clients whose write fails are dropped; Write has already closed them.
                m_lstClient.RemoveAll(client => !Write(client, szLine));
            }
        }

        private static bool Write(NetworkStream client, string szLine)
        {
            try
            {
                // UTF-8, ending in the CR LF that Line appends.
                byte[] arrLine = Encoding.UTF8.GetBytes(szLine);
                client.Write(arrLine, 0, arrLine.Length);
                return true;
            }
            catch (Exception)
            {
                // Any write error closes the stream, so the caller only has to remove it.
                client.Close();
                return false;
            }
        }

        /// <summary>The document on one line.</summary>
        private static string Line(string szXml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(szXml);
            // Only the root element is kept, which drops the XML declaration, and CR LF ends the
            // line the clients read.
            return document.DocumentElement.OuterXml + "\r\n";
        }
    }

    /// <summary>Log tag of the metadata proxy thread.</summary>
    public class AddMipDriver { }
}
