/*
 * A one-request-per-connection TCP server. fnStart opens a listener through fnListen, whose accept
 * thread queues each connection to the thread pool. HandleClient reads one frame with ReadFrame,
 * Base64-decodes it and passes the XML to fnDispatch. fnDispatch parses it and, holding the static
 * m_locker, calls fnCallHandler. fnCallHandler fetches the device list from MipDriverExchange and
 * routes by command name to a CommandProcess method. The reply string travels back up, is
 * Base64-encoded and framed, and fnListen is reused by AudioListener for its own accept loop.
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
using milestoneService.Module.Encrypt;

namespace milestoneService.Manage
{
    /// <summary>
    /// The service's side of the client library's ConvertPackage. Listens on the TCP port, reads one
    /// request per connection ("&lt;Head&gt;N&lt;/Head&gt;" + N Base64 characters of the request XML),
    /// calls the CommandProcess handler of its &lt;command&gt; with the shared device list and the
    /// &lt;content&gt; text, and answers in the same framing. Every request is answered: status fail
    /// when the command is unknown or its handler throws. Requests are handled one at a time.
    /// </summary>
    public class ConvertPackage
    {
        /// <summary>
        /// Only the listener from the latest fnStart is held here, so fnStop stops that one.
        /// </summary>
        private static TcpListener m_listener;
        /// <summary>
        /// Pool threads serve connections concurrently, so this lock is what serialises the handler
        /// calls.
        /// </summary>
        private static readonly object m_locker = new object();

        /// <summary>Starts listening (port 0: any free port) and returns the port.</summary>
        public static int fnStart(int iPort)
        {
            // The accept thread only queues the connection, so a slow client cannot hold up
            // accepting the next one.
            m_listener = fnListen(iPort, "RequestListener", client => ThreadPool.QueueUserWorkItem(state => HandleClient(client)));
            // LocalEndpoint holds the real bound port after Start, so a request for port 0 returns
            // the port the OS assigned.
            return ((IPEndPoint)m_listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// Listens on the port (0: any free port) and hands each connection to the handler, on a background
        /// thread of the given name, until the listener is stopped.
        /// </summary>
        public static TcpListener fnListen(int iPort, string szName, Action<TcpClient> handleClient)
        {
            // IPAddress.Any binds every local interface.
            TcpListener listener = new TcpListener(IPAddress.Any, iPort);
            listener.Start();
            // The accept thread is a background thread, so it does not keep the process alive.
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    // Once the listener is stopped, AcceptTcpClient throws; that and any other
                    // accept error end the loop and the thread.
                    try { client = listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    // The handler runs on the accept thread itself, so it must return quickly;
                    // both callers hand the work to another thread.
                    handleClient(client);
                }
            }) { IsBackground = true, Name = szName }.Start();
            return listener;
        }

        /// <summary>
        /// Stop closes the socket, which ends the accept loop, but connections already handed off
        /// keep running; the null makes a second fnStop do nothing.
        /// </summary>
        public static void fnStop()
        {
            if (m_listener != null)
                m_listener.Stop();
            m_listener = null;
        }

        /// <summary>
        /// The using block closes the connection after the single reply, so each connection carries
        /// exactly one request.
        /// </summary>
        private static void HandleClient(TcpClient client)
        {
            using (client)
            {
                try
                {
                    // A peer that stalls for 10 seconds mid-frame makes Read throw, and the inner
                    // catch still sends a fail reply.
                    client.ReceiveTimeout = 10000;
                    NetworkStream stream = client.GetStream();
                    string szReply;
                    try
                    {
                        string szBody = ReadFrame(stream);
                        // A connection check closes without sending anything.
                        if (szBody == null)
                            return;
                        // Failures in reading, framing or decoding all land in the catch below, so
                        // the peer gets a framed fail reply rather than a bare close.
                        szReply = fnDispatch(Base64Helper.Base64Decode(Encoding.ASCII, szBody));
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog(typeof(ConvertPackage), ex);
                        szReply = CommandProcess.fnPackResponseHead(null, ResponseStatus.Fail);
                    }
                    // The client decodes the reply with its default encoding.
                    string szBase64 = Base64Helper.Base64Encode(Encoding.Default, szReply);
                    // Base64 text is ASCII, so its character count equals its byte count; for
                    // example "YWJj" is sent as "<Head>4</Head>YWJj".
                    byte[] arrReply = Encoding.ASCII.GetBytes("<Head>" + szBase64.Length + "</Head>" + szBase64);
                    stream.Write(arrReply, 0, arrReply.Length);
                }
                catch (Exception ex)
                {
                    // This catch covers failures while writing the reply, such as a peer that
                    // already closed, when nothing more can be sent.
                    LogHelper.WriteLog(typeof(ConvertPackage), ex);
                }
            }
        }

        /// <summary>The N body characters after "&lt;Head&gt;N&lt;/Head&gt;"; null when the peer sent nothing.</summary>
        private static string ReadFrame(NetworkStream stream)
        {
            // A frame may arrive in several chunks, with the header itself possibly split, so text
            // is collected until both the header and the body are complete.
            StringBuilder received = new StringBuilder();
            byte[] arrBuffer = new byte[4096];
            // iLength stays -1 until "</Head>" has been seen and parsed.
            int iHeadEnd = -1, iLength = -1;
            while (true)
            {
                // The length starts at index 6, just past "<Head>"; for "<Head>12</Head>..."
                // iHeadEnd is 8, so ToString(6, 2) gives "12". Non-digits make Convert throw, and
                // the request is answered fail.
                if (iLength < 0 && (iHeadEnd = received.ToString().IndexOf("</Head>", StringComparison.Ordinal)) >= 0)
                    iLength = Convert.ToInt32(received.ToString(6, iHeadEnd - 6));
                // The body starts 7 characters after iHeadEnd, the length of "</Head>"; only
                // iLength characters are returned and anything beyond is ignored. The check runs
                // before each read, so a complete frame never waits for more data.
                if (iLength >= 0 && received.Length - iHeadEnd - 7 >= iLength)
                    return received.ToString(iHeadEnd + 7, iLength);
                int iRead = stream.Read(arrBuffer, 0, arrBuffer.Length);
                // Read returns 0 once the peer has closed its side.
                if (iRead <= 0)
                {
                    if (received.Length == 0)
                        return null;
                    // A frame cut short throws, and HandleClient answers it with fail.
                    throw new FormatException("Request ended before its announced length: " + received);
                }
                // ASCII is one byte per character, so decoding each chunk separately cannot split
                // a character.
                received.Append(Encoding.ASCII.GetString(arrBuffer, 0, iRead));
            }
        }

        /// <summary>Answers one request XML with the reply XML.</summary>
        public static string fnDispatch(string szRequestXml)
        {
            // Malformed XML, or a missing <command> (InnerText of null throws), ends in the catch
            // with a fail reply.
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(szRequestXml);
                string szCommand = document.SelectSingleNode("/Request/command").InnerText;
                // An absent <content> is null and an empty one "", which some handlers tell apart.
                XmlNode content = document.SelectSingleNode("/Request/content");
                // The lock covers both the device-list fetch and the handler, so no two handlers
                // run at once.
                lock (m_locker)
                    return fnCallHandler(szCommand, content == null ? null : content.InnerText);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(typeof(ConvertPackage), ex);
                return CommandProcess.fnPackResponseHead(null, ResponseStatus.Fail);
            }
        }

        private static string fnCallHandler(string szCommand, string szContent)
        {
            // The device list is fetched again for every request and passed to the handlers that
            // take it.
            List<DorderixDeviceSDKInfo> lstDevice = MipDriverExchange.fnGetDeviceInfo();
            switch (szCommand)
            {
                // Command names match case-sensitively; for getListCount the content text picks
                // which count is returned.
                case "getListCount":
                    switch (szContent)
                    {
                        case "GetMetaDataDevNum": return CommandProcess.fnGetMetadataNum(lstDevice);
                        case "GetANPRDevNum": return CommandProcess.fnGetANPRNum(lstDevice);
                        case "GetAlarmDevNum": return CommandProcess.fnGetAlarmNum(lstDevice);
                        case "GetFaceDevNum": return CommandProcess.fnGetFaceNum(lstDevice);
                        case "GetBodyCameraDevNum": return CommandProcess.fnGetBodyCameraNum(lstDevice);
                    }
                    // Unknown getListCount content falls through to the unknown-request log and a
                    // fail reply.
                    break;
                case "metadataConfig": return CommandProcess.fnMetadataConfig(lstDevice, szContent);
                case "metadataSet": return CommandProcess.fnMetadataSet(lstDevice, szContent);
                case "alarmConfig": return CommandProcess.fnAlarmConfig(lstDevice, szContent);
                case "alarmSet": return CommandProcess.fnAlarmSet(lstDevice, szContent);
                case "ANPRConfig": return CommandProcess.fnANPRConfig(lstDevice, szContent);
                case "ANPRSet": return CommandProcess.fnANPRSet(lstDevice, szContent);
                case "FaceConfig": return CommandProcess.fnFaceConfig(lstDevice, szContent);
                case "FaceSet": return CommandProcess.fnFaceSet(lstDevice, szContent);
                case "FaceLibSet": return CommandProcess.fnFaceLibSet(lstDevice, szContent);
                case "FaceLibClear": return CommandProcess.fnFaceLibClear();
                case "FaceLibConfig": return CommandProcess.fnFaceLibConfig(lstDevice, szContent);
                case "BodyCameraConfig": return CommandProcess.fnBodyCameraConfig(lstDevice, szContent);
                case "getRunStatus": return CommandProcess.fnGetRunStatus(lstDevice, szContent);
                case "addBlackList": return CommandProcess.fnAddBlackList(lstDevice, szContent);
                case "deleteBlackList": return CommandProcess.fnDeleteBlackList(lstDevice, szContent);
                case "searchBlackList": return CommandProcess.fnSearchBlackList(szContent);
                case "searchBlackListName": return CommandProcess.fnSearchBlackListName();
                case "changeBlackListName": return CommandProcess.fnChangeBlackListName(lstDevice, szContent);
                case "addPoliceInfo": return CommandProcess.fnAddPoliceInfo(szContent);
                case "editPoliceInfo": return CommandProcess.fnEditPoliceInfo(szContent);
                case "deletePoliceInfo": return CommandProcess.fnDeletePoliceInfo(szContent);
                case "searchPoliceInfo": return CommandProcess.fnSearchPoliceInfo();
                case "searchPoliceGroup": return CommandProcess.fnSearchPoliceGroup(szContent);
                case "addPoliceGroup": return CommandProcess.fnAddPoliceGroup(szContent);
                case "changePoliceGroup": return CommandProcess.fnChangePoliceGroup(szContent);
                case "deletePoliceGroup": return CommandProcess.fnDeletePoliceGroup(szContent);
            }
            // The content is logged together with the command so the rejected request can be seen
            // in full.
            LogHelper.WriteLog(typeof(ConvertPackage), "Unknown request: " + szCommand + " " + szContent);
            return CommandProcess.fnPackResponseHead(null, ResponseStatus.Fail);
        }
    }
}
