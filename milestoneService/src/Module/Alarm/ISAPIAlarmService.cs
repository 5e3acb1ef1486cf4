/*
 * Receives a device's event stream. fnStartAlarmWithStatus blocks the calling thread in a
 * connect-read-reconnect loop. Each response goes to fnReadStream, which cuts the multipart body
 * into parts using the boundary and each part's Content-Length. Each part goes to fnHandleAlert,
 * which parses the JSON and sends it on to the VMS or the chat client. fnStopAlarmService is
 * called from another thread: it sets the volatile stop flag and aborts the current request, which
 * makes the blocked call throw and the loop end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Chat.Client;
using milestoneService.Common;
using milestoneService.Include;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Proxy.AlarmClient;

namespace milestoneService.Module.Alarm
{
    /// <summary>
    /// Event reception of one device over ISAPI: while armed it keeps the device's event stream open
    /// (GET /ISAPI/Event/notification/alertStream, multipart/mixed of EventNotificationAlert JSON
    /// documents) and passes each event on. People counting becomes a VMS event and alarm
    /// "PeopleCounting" of the channel's camera with the counts in the tag; a gateway's body-camera
    /// events (IO = SOS, GPSUpload, policeInfoChange) become chat messages "Event_" + type with the
    /// police ID in szIp and the alert in szData.
    /// </summary>
    public class ISAPIAlarmService
    {
        /// <summary>
        /// Becomes Enabled once a response arrives and Disabled when the loop exits or a stop is
        /// requested; fnSetRunStatus can overwrite it at any time.
        /// </summary>
        private RunStatus m_RunStatus = RunStatus.Disabled;
        /// <summary>
        /// Volatile, so the reading thread sees a stop set from another thread.
        /// </summary>
        private volatile bool m_bStop;
        /// <summary>
        /// Holds the request currently in use, so fnStopAlarmService can abort it from outside.
        /// </summary>
        private volatile HttpWebRequest m_request;
        /// <summary>
        /// This is the caller's list object, and the policeInfoChange handling writes into its
        /// entries.
        /// </summary>
        private List<DorderixChannel> m_lstChannel;

        public ISAPIAlarmService(int iIndex) { }

        public void fnSetRunStatus(RunStatus status) { m_RunStatus = status; }

        public RunStatus fnGetAlarmStatus() { return m_RunStatus; }

        /// <summary>
        /// Reads the event stream on the calling thread until fnStopAlarmService. A refused login or
        /// an unreachable device ends it Disabled; a stream that was open is opened again when it drops.
        /// </summary>
        public void fnStartAlarmWithStatus(string szIP, int iPort, string szUserName, string szPWD, List<DorderixChannel> lstChannel)
        {
            // The reading thread does not keep the service process alive.
            Thread.CurrentThread.IsBackground = true;
            m_lstChannel = lstChannel;
            string szUrl = "http://" + szIP + ":" + iPort + "/ISAPI/Event/notification/alertStream";
            // Until a response has succeeded once, any failure ends the loop; for example, a wrong
            // password makes GetResponse throw, and the service ends Disabled without retrying.
            bool bConnected = false;
            while (!m_bStop)
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(szUrl);
                    request.Credentials = new NetworkCredential(szUserName, szPWD);
                    // Timeout limits connecting and GetResponse to 5 seconds; reads never time
                    // out, because the stream can be quiet for a long time between events.
                    request.Timeout = 5000;
                    request.ReadWriteTimeout = Timeout.Infinite;
                    // The request is stored before the stop check, so a stop arriving from here on
                    // can find it and abort it.
                    m_request = request;
                    if (m_bStop)
                        break;
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        bConnected = true;
                        m_RunStatus = RunStatus.Enabled;
                        // fnReadStream returns when the stream ends; the loop then waits one
                        // second and reconnects.
                        fnReadStream(response);
                    }
                }
                catch (Exception ex)
                {
                    // During a stop, the abort's exception is expected and is not logged.
                    if (!m_bStop)
                        LogHelper.WriteLog(typeof(ISAPIAlarmService), szUrl + ": " + ex.Message);
                    if (!bConnected)
                        break;
                }
                if (!m_bStop)
                    Thread.Sleep(1000);
            }
            m_RunStatus = RunStatus.Disabled;
        }

        public void fnStopAlarmService()
        {
            // The flag is set before the abort, so the reading loop does not reconnect after the
            // aborted request throws.
            m_bStop = true;
            HttpWebRequest request = m_request;
            if (request != null)
                request.Abort();
            m_RunStatus = RunStatus.Disabled;
        }

        private void fnReadStream(HttpWebResponse response)
        {
            // For example, "multipart/mixed; boundary=MIME_boundary" gives "--MIME_boundary". The
            // +9 skips "boundary=", and the quotes and any following parameters are removed.
            string szBoundary = "--" + response.ContentType.Substring(response.ContentType.IndexOf("boundary=") + 9).Split(';')[0].Trim('"');
            Stream stream = response.GetResponseStream();
            string szLine;
            while ((szLine = ReadLine(stream)) != null)
            {
                // Lines outside a part, including the closing "--boundary--" line, do not equal
                // the boundary and are skipped.
                if (szLine != szBoundary)
                    continue;
                // Headers run up to the blank line; 15 is the length of "Content-Length:". A part
                // without that header gets an empty body, which then fails to parse and is only
                // logged.
                int iLength = 0;
                while (!string.IsNullOrEmpty(szLine = ReadLine(stream)))
                    if (szLine.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        iLength = int.Parse(szLine.Substring(15).Trim());
                byte[] arrBody = new byte[iLength];
                // Reads repeat until the whole body is in; if the stream ends mid-body, the method
                // returns and the caller reconnects.
                for (int iRead = 0, n; iRead < iLength; iRead += n)
                    if ((n = stream.Read(arrBody, iRead, iLength - iRead)) <= 0)
                        return;
                fnHandleAlert(Encoding.UTF8.GetString(arrBody));
            }
        }

        private static string ReadLine(Stream stream)
        {
            // Lines are read byte by byte so the body that follows the headers stays in the stream
            // for the exact-length read. CR is dropped, and each byte becomes one char.
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                if (b != '\r') line.Append((char)b);
            // Null only when the stream ended with nothing read; a last line without LF is still
            // returned.
            return b < 0 && line.Length == 0 ? null : line.ToString();
        }

        private void fnHandleAlert(string szJson)
        {
            try
            {
                // Bad JSON or a missing field throws here or below, and the event is logged and
                // skipped.
                JObject alert = (JObject)JObject.Parse(szJson)["EventNotificationAlert"];
                string szType = (string)alert["eventType"];
                if (szType == "PeopleCounting")
                {
                    // An event without channelID counts for channel 1.
                    int iChannel = (int?)alert["channelID"] ?? 1;
                    // Find gives null for a channel not in the list, so the header below throws
                    // and the event is only logged.
                    DorderixChannel channel = m_lstChannel.Find(c => c.m_iChannel == iChannel);
                    JToken counts = alert["peopleCounting"];
                    // For enter 3, exit 1 and pass 0, the tag is "Enter:3\r\nExit:1\r\nPass:0".
                    EventHeader header = new EventHeader
                    {
                        Name = szType, Message = szType, Timestamp = (DateTime)alert["dateTime"],
                        Source = new EventSource { Name = channel.m_szName, FQID = channel.m_FQID },
                        CustomTag = "Enter:" + counts["enter"] + "\r\nExit:" + counts["exit"] + "\r\nPass:" + counts["pass"]
                    };
                    string szDescription = (string)alert["eventDescription"];
                    // The same header goes out as an analytics event and as an alarm, through the
                    // master site server's alarm client.
                    IAlarmClient client = new AlarmClientManager().GetAlarmClient(EnvironmentManager.Instance.MasterSite.FQID.ServerId);
                    client.AddEvent(new AnalyticsEvent { EventHeader = header, Description = szDescription });
                    client.Add(new VideoOS.Platform.Data.Alarm { EventHeader = header, Description = szDescription });
                }
                else if (szType == "IO" || szType == "GPSUpload" || szType == "policeInfoChange")
                {
                    string szPoliceID = (string)alert["policeID"];
                    // An officer took the body camera: the newest wins where two cameras carry one police ID.
                    if (szType == "policeInfoChange")
                        foreach (DorderixChannel channel in m_lstChannel.ToArray())
                            if (channel.m_szDeviceIndex == (string)alert["devIndex"])
                            {
                                // Iterating ToArray works on a snapshot, so changes to the list
                                // from another thread do not break the loop; the entries
                                // themselves are still shared.
                                channel.m_szPoliceID = szPoliceID;
                                channel.m_dataTime = (DateTime)alert["dateTime"];
                            }
                    // All three event types are forwarded with the full alert JSON, including
                    // events whose policeID is absent (null).
                    ChatClient.GetInstance().OnClickSend(new ChatData { szType = "Event_" + szType, szIp = szPoliceID, szData = szJson });
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(typeof(ISAPIAlarmService), "event " + szJson + ": " + ex.Message);
            }
        }
    }
}
