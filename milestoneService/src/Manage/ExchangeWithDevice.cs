/*
 * Probes devices over HTTP with their stored credentials to read capabilities, check logins, find
 * the management port, fetch two-way audio parameters, re-save a behavior rule and poll a
 * gateway's device list. Each method builds a URL from the device's IP and port, sends one request
 * through the module's HttpClient, and treats a status of 0 as success. On failure most methods
 * fall back to a neutral default: false, an empty string or port 8000. Results go back into the
 * passed DorderixDeviceSDKInfo and its m_lstChannel entries, so callers read the outcome from
 * those objects. The channel-list poll keeps body-camera online state in step with the gateway and
 * sends refreshed police info through ChatClient when any status changes.
 */
using Chat.Client;
using Common;
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using log4net;
using milestoneService.Include;
using milestoneService.Module;
using milestoneService.Module.Encrypt;
using milestoneService.Module.Http;
using Newtonsoft.Json;
using VideoOS.Platform;

namespace milestoneService.Manage
{
    /// <summary>
    /// Stateless static helpers. The only shared state they touch is the process-wide
    /// ServicePointManager.SecurityProtocol, the shared MipDriverExchange.m_webClient, and the
    /// device objects passed in by the caller.
    /// </summary>
    public class ExchangeWithDevice
    {
        /// <summary>
        /// Sets m_bMetadataAbility on every channel, but only when state is one of the three listed
        /// strings; for any other state the existing flags stay unchanged. The device-wide
        /// capability is read first. If it is false, every channel is set to false without
        /// per-channel requests, so a device with N channels that lacks support costs one round
        /// trip instead of N+1.
        /// </summary>
        public static void fnGetMetaAbilityOne(DorderixDeviceSDKInfo deviceInfo, string state)
        {
            // The state strings are compared exactly and case-sensitively, so "enabled" or
            // "Responding " skip the whole probe.
            if (state == "Enabled" || state == "Responding" || state == "Server Responding")
            {
                bool success = false;
                try
                {
                    // May throw on a malformed capabilities body. The catch below then resets all
                    // channels.
                    success = GetMetaDataCapByDevice(deviceInfo);

                    for (int j = 0; j < deviceInfo.m_lstChannel.Count; j++)
                    {
                        if (success == false)
                        {
                            deviceInfo.m_lstChannel[j].m_bMetadataAbility = false;
                        }
                        else
                        {
                            // j is the list index. GetMetadataCap turns it into the channel's
                            // m_iChannel for the URL.
                            deviceInfo.m_lstChannel[j].m_bMetadataAbility = GetMetadataCap(deviceInfo, j);
                        }
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteLog(typeof(ExchangeWithDevice), e.ToString());
                    // Any exception, including one thrown partway through the per-channel loop,
                    // sets every channel back to false. Channels already marked true earlier in
                    // the loop are reset too.
                    for (int j = 0; j < deviceInfo.m_lstChannel.Count; j++)
                    {
                        deviceInfo.m_lstChannel[j].m_bMetadataAbility = false;       
                    }
                }
            } 
        }

        /// <summary>
        /// The per-channel capability is judged only by whether the channel's metadata capabilities
        /// URL answers with status 0; the response body is not read. iChannelIndex indexes
        /// m_lstChannel. For example, index 0 holding m_iChannel 101 requests
        /// .../channels/101/metadata/capabilities.
        /// </summary>
        static bool GetMetadataCap(DorderixDeviceSDKInfo deviceInfo, int iChannelIndex)
        {
            string responseString = string.Empty;

            string reqURL = "http://" + deviceInfo.m_szIP + ":" + deviceInfo.m_iPort + "/ISAPI/Streaming/channels/" + deviceInfo.m_lstChannel[iChannelIndex].m_iChannel + "/metadata/capabilities";
            HttpClient httpClient = new HttpClient();
            // A new client per call, so no connection or parser state is shared between requests.
            int statusInfo = httpClient.HttpRequest(deviceInfo.m_szUserName, deviceInfo.m_szPWD, reqURL, "GET", ref responseString);

            if (statusInfo == 0)
            {
                return true;
            }
            string strStatusCode = string.Empty;
            string strDescribe = string.Empty;
            // The parsed code and description stay in these locals, and the result is false
            // whatever the parser reports.
            httpClient.ParserResponseStatus(responseString, ref strStatusCode, ref strDescribe);
            return false;
        }

        /// <summary>
        /// Reads the device's system capabilities XML and looks only two levels deep: direct
        /// children of the root named SysCap, then their direct children named isSupportMetadata.
        /// The first such element decides the result.
        /// </summary>
        static bool GetMetaDataCapByDevice(DorderixDeviceSDKInfo deviceInfo)
        {
            string responseString = string.Empty;
            string reqURL = "http://" + deviceInfo.m_szIP + ":" + deviceInfo.m_iPort + "/ISAPI/System/capabilities";
            HttpClient httpClient = new HttpClient();
            int statusInfo = httpClient.HttpRequest(deviceInfo.m_szUserName, deviceInfo.m_szPWD, reqURL, "GET", ref responseString);

            if (statusInfo == 0)
            {
                XmlDocument document = new XmlDocument();
                // Throws XmlException on a body that is not well-formed XML. Nothing here catches
                // it, so it reaches fnGetMetaAbilityOne's catch.
                document.LoadXml(responseString);

                XmlNode rootNode = document.DocumentElement;

                XmlNodeList nodeList = rootNode.ChildNodes;
                foreach (XmlNode node in nodeList)
                {
                    // XmlNode.Name includes any namespace prefix, so a prefixed element such as
                    // x:SysCap would not match.
                    if (node.Name.Equals("SysCap"))
                    {
                        XmlNodeList cameraNodeList = node.ChildNodes;

                        foreach (XmlNode chNode in cameraNodeList)
                        {
                            if (chNode.Name.Equals("isSupportMetadata"))
                            {
                                // Only the exact text "true" counts. "True" or text with
                                // surrounding whitespace yields false, and later SysCap blocks are
                                // never looked at.
                                return chNode.InnerText.Equals("true");
                            }
                        }
                    }
                }

                // A successful response without the element is read as no support.
                return false;
            }

            string strStatusCode = string.Empty;
            string strDescribe = string.Empty;
            httpClient.ParserResponseStatus(responseString, ref strStatusCode, ref strDescribe);
            return false;
        }

        /// <summary>
        /// Marks ANPR support without contacting the device, so the flag is true for every device
        /// passed in.
        /// </summary>
        public static void fnGetANPRAbilityOne(DorderixDeviceSDKInfo deviceInfo)
        {
            deviceInfo.m_bANPRAbity = true;
        }

        /// <summary>
        /// Same two-level lookup as GetMetaDataCapByDevice, against the traffic capabilities
        /// document, reading plateCap/isSupportPlateList. XML parse errors are not caught here and
        /// reach the caller.
        /// </summary>
        static bool GetANPRCapByDevice(DorderixDeviceSDKInfo deviceInfo)
        {
            string responseString = string.Empty;
            string reqURL = "http://" + deviceInfo.m_szIP + ":" + deviceInfo.m_iPort + "/ISAPI/Traffic/capabilities";
            HttpClient httpClient = new HttpClient();
            int statusInfo = httpClient.HttpRequest(deviceInfo.m_szUserName, deviceInfo.m_szPWD, reqURL, "GET", ref responseString);

            if (statusInfo == 0)
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(responseString);

                XmlNode rootNode = document.DocumentElement;

                XmlNodeList nodeList = rootNode.ChildNodes;
                foreach (XmlNode node in nodeList)
                {
                    if (node.Name.Equals("plateCap"))
                    {
                        XmlNodeList cameraNodeList = node.ChildNodes;

                        foreach (XmlNode chNode in cameraNodeList)
                        {
                            if (chNode.Name.Equals("isSupportPlateList"))
                            {
                                return chNode.InnerText.Equals("true");
                            }
                        }
                    }
                }

                return false;
            }

            string strStatusCode = string.Empty;
            string strDescribe = string.Empty;
            httpClient.ParserResponseStatus(responseString, ref strStatusCode, ref strDescribe);
            return false;
        }

        /// <summary>
        /// Wraps GetFaceCapByDevice so that any exception, such as a network error or malformed
        /// XML, is logged and leaves m_bFaceAbity false rather than propagating.
        /// </summary>
        public static void fnGetFaceAbilityOne(DorderixDeviceSDKInfo deviceInfo)
        {
            try
            {
                deviceInfo.m_bFaceAbity = GetFaceCapByDevice(deviceInfo);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(typeof(MipDriverExchange), e.ToString());
                deviceInfo.m_bFaceAbity = false;
            }
        }

        /// <summary>
        /// Fetches the same system capabilities document as GetMetaDataCapByDevice but reads
        /// EventCap/isSupportFaceContrast. Each probe issues its own request, so checking both
        /// metadata and face support downloads the document twice.
        /// </summary>
        static bool GetFaceCapByDevice(DorderixDeviceSDKInfo deviceInfo)
        {
            string responseString = string.Empty;
            string reqURL = "http://" + deviceInfo.m_szIP + ":" + deviceInfo.m_iPort + "/ISAPI/System/capabilities";
            HttpClient httpClient = new HttpClient();
            int statusInfo = httpClient.HttpRequest(deviceInfo.m_szUserName, deviceInfo.m_szPWD, reqURL, "GET", ref responseString);

            if (statusInfo == 0)
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(responseString);

                XmlNode rootNode = document.DocumentElement;

                XmlNodeList nodeList = rootNode.ChildNodes;
                foreach (XmlNode node in nodeList)
                {
                    if (node.Name.Equals("EventCap"))
                    {
                        XmlNodeList cameraNodeList = node.ChildNodes;

                        foreach (XmlNode chNode in cameraNodeList)
                        {
                            if (chNode.Name.Equals("isSupportFaceContrast"))
                            {
                                // Exact, case-sensitive comparison with "true", as in the other
                                // capability probes.
                                return chNode.InnerText.Equals("true");
                            }
                        }
                    }
                }

                return false;
            }

            string strStatusCode = string.Empty;
            string strDescribe = string.Empty;
            httpClient.ParserResponseStatus(responseString, ref strStatusCode, ref strDescribe);
            return false;
        }

        /// <summary>
        /// Login check over HTTPS against the user-check endpoint. It returns true only when the
        /// request status is 0 and the body is non-empty; the body's content is not inspected. Any
        /// exception returns false.
        /// </summary>
        public static bool LoginHttpsCheck(DorderixDeviceInfo deviceInfo)
        {
            try
            {
                string reqType = "GET";
                string reqURL = "https://" + deviceInfo.m_szIP + ":" + deviceInfo.m_iPort + "/ISAPI/Security/userCheck";
                string responseString = string.Empty;

                // SecurityProtocol is a process-wide static, so this assignment also applies to
                // every later connection made through ServicePointManager in the process, not just
                // this request.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpClient httpClient = new HttpClient();
                int statusInfo = httpClient.HttpRequest(deviceInfo.m_szUserName, deviceInfo.m_szPWD, reqURL, reqType, ref responseString);

                if (statusInfo == 0)
                {
                    if (responseString != string.Empty)
                    {
                        return true;
                    }
                }
                else if (statusInfo == 1)
                {
                    string strStatusCode = string.Empty;
                    string strDescribe = string.Empty;
                    // The parsed user-check values stay in these locals and do not change the
                    // false result.
                    httpClient.ParserUserCheck(responseString, ref strStatusCode, ref strDescribe);
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Logs in through the shared MipDriverExchange.m_webClient and overwrites its Credentials
        /// and BaseAddress. Later users of that client therefore target this device until another
        /// caller changes them. It returns false only on an exception or a statusValue other than
        /// "200".
        /// </summary>
        public static bool ISAPI_Login(FaceLibInfo devInfo)
        {
            try
            {
                string ip = ""; string username = ""; string password = ""; int port = 0;
                ip = devInfo.ip; username = devInfo.userName; password = devInfo.password; port = devInfo.iPort;
                MipDriverExchange.m_webClient.Credentials = new NetworkCredential(username, password);
                MipDriverExchange.m_webClient.BaseAddress = "https://" + ip + ":" + port;

                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                string url = "/ISAPI/Security/userCheck";
                string result = "";

                // WebClient.DownloadString throws WebException for HTTP error statuses such as
                // 401. That is caught below and reported as a failed login.
                result = MipDriverExchange.m_webClient.DownloadString(url);
                if (result != "")
                {
                    XmlDocument XmlReturnString = new XmlDocument();
                    XmlReturnString.LoadXml(result);
                    if (XmlReturnString.DocumentElement != null)
                    {
                        if (XmlReturnString.DocumentElement.Name == "userCheck")
                        {     
                            //用于获取节点的属性如ver10版本的check中的statusValue字段
                            XmlNodeList nodeList = XmlReturnString.DocumentElement.ChildNodes;
                            foreach (XmlNode node in nodeList)
                            {
                                if (node.Name == "statusValue")
                                {
                                    string retStatus = node.InnerText;
                                    // statusValue is compared as text, so only the exact string
                                    // "200" is accepted.
                                    if (retStatus != "200")
                                    {
                                        LogHelper.WriteLog(typeof(ConvertPackage), "Login failed");
                                        return false;
                                    }
                                    else
                                    {
                                        LogHelper.WriteLog(typeof(ConvertPackage), "Login success");
                                        // Stops at the first statusValue child, and control falls
                                        // through to return true.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The message is discarded, so network, HTTP and XML failures all end as false
                // with nothing logged.
                e.Message.ToString();
                return false;
            }
            // Also reached when the body is empty, the root is not userCheck or there is no
            // statusValue child. All of those count as a successful login.
            return true;
        }


        /// <summary>
        /// Classifies the device by its JSON device info. It returns 0 when deviceType is exactly
        /// "Gateway", 1 for any other type, 2 when the request status is not 0, and 3 on any
        /// exception. For example, a body whose DeviceInfo property is absent deserializes with
        /// DeviceInfo null, and the property access throws and yields 3.
        /// </summary>
        public static int LoginCheckDorderixGateWay(DorderixDeviceSDKInfo deviceInfo)
        {
            try
            {
                string reqType = "GET";
                string reqURL = "http://" + deviceInfo.m_szIP + ":" + deviceInfo.m_iPort + "/ISAPI/System/deviceInfo?format=json";
                string responseString = string.Empty;
                HttpClient httpClient = new HttpClient();
                int statusInfo = httpClient.HttpRequest(deviceInfo.m_szUserName, deviceInfo.m_szPWD, reqURL, reqType, ref responseString);

                if (statusInfo == 0)
                {
                    DorderixGateWayInfo dorderixGateWayInfo = JsonConvert.DeserializeObject<DorderixGateWayInfo>(responseString);
                    if (dorderixGateWayInfo.DeviceInfo.deviceType == "Gateway")
                    {
                        LogHelper.WriteLog(typeof(MipDriverExchange), "LoginCheckDorderixGateWay--gateway--" + deviceInfo.m_szIP);
                        return 0;
                    }
                    else
                    {
                        LogHelper.WriteLog(typeof(MipDriverExchange), "LoginCheckDorderixGateWay--not gateway--" + deviceInfo.m_szIP);
                        return 1;
                    }
                }
                else
                {
                    LogHelper.WriteLog(typeof(MipDriverExchange), "LoginCheckDorderixGateWay--failed!--" + deviceInfo.m_szIP);
                    return 2;
                }
            }
            catch (Exception)
            {
                return 3;
            }
        }

        /// <summary>
        /// Plain-HTTP counterpart of LoginHttpsCheck with the same success rule (status 0 and a
        /// non-empty body). It has no try/catch and leaves the TLS setting alone, so exceptions
        /// from the request reach the caller.
        /// </summary>
        public static bool LoginCheck(DorderixDeviceSDKInfo deviceInfo)
        {
            string reqType = "GET";
            string reqURL = "http://" + deviceInfo.m_szIP + ":" + deviceInfo.m_iPort + "/ISAPI/Security/userCheck";
            string responseString = string.Empty;
            HttpClient httpClient = new HttpClient();
            int statusInfo = httpClient.HttpRequest(deviceInfo.m_szUserName, deviceInfo.m_szPWD, reqURL, reqType, ref responseString);

            if (statusInfo == 0)
            {
                if (responseString != string.Empty)
                {
                    return true;
                }
            }
            else if (statusInfo == 1)
            {
                string strStatusCode = string.Empty;
                string strDescribe = string.Empty;
                httpClient.ParserUserCheck(responseString, ref strStatusCode, ref strDescribe);
            }

            return false;
        }

        /// <summary>
        /// Reads behavior rule 1 of one channel and PUTs the same body back unmodified to the same
        /// URL. Outcomes are only logged; nothing is returned, and exceptions never leave the
        /// method. iChannelIndex is a list index, and the URL uses that entry's m_iChannel.
        /// </summary>
        public static void DeviceSaveMetadataRule(DorderixDeviceSDKInfo deviceInfo, int iChannelIndex)
        {
            try
            {
                string responseString = string.Empty;
                string reqURL = "http://" + deviceInfo.m_szIP + ":" + deviceInfo.m_iPort + "/ISAPI/Intelligent/channels/" + deviceInfo.m_lstChannel[iChannelIndex].m_iChannel + "/behaviorRule/1";

                HttpClient httpClient = new HttpClient();
                int statusInfo = httpClient.HttpRequest(deviceInfo.m_szUserName, deviceInfo.m_szPWD, reqURL, "GET", ref responseString);

                if (statusInfo == 0)
                {
                    // A status-0 response with an empty body skips the PUT and writes no log
                    // entry.
                    if (responseString != string.Empty)
                    {
                        string strRet = string.Empty;
                        string strURL = "http://" + deviceInfo.m_szIP + ":" + deviceInfo.m_iPort + "/ISAPI/Intelligent/channels/" + deviceInfo.m_lstChannel[iChannelIndex].m_iChannel + "/behaviorRule/1";
                        // Reuses the client from the GET. The response text in strRet is not
                        // examined; only the status decides which log line is written.
                        int statusSave = httpClient.HttpPut(deviceInfo.m_szUserName, deviceInfo.m_szPWD, strURL, "PUT", responseString, ref strRet);

                        if (statusSave == 0)
                        {
                            LogHelper.WriteLog(typeof(ExchangeWithDevice), "DeviceSaveMetadataRule PUT /ISAPI/Intelligent/channels/behaviorRule success!--" + deviceInfo.m_szIP);
                        }
                        else
                        {
                            LogHelper.WriteLog(typeof(ExchangeWithDevice), "DeviceSaveMetadataRule PUT /ISAPI/Intelligent/channels/behaviorRule failed!--" + deviceInfo.m_szIP);
                        }
                    }

                }
                else
                {
                    LogHelper.WriteLog(typeof(ExchangeWithDevice), "DeviceSaveMetadataRule Get /ISAPI/Intelligent/channels/behaviorRule failed!--" + deviceInfo.m_szIP);
                }

            }
            catch (Exception e)
            {
                LogHelper.WriteLog(typeof(ExchangeWithDevice), "DeviceSaveMetadataRule Exception!--" + e.ToString());
            }
        }

        /// <summary>
        /// Builds an AudioParam XML string for one sub-device's voice talk. The request uses the
        /// device's stored credentials and selects the sub-device with channel.m_szDeviceIndex as
        /// devIndex. The userName and pwd arguments appear only Base64-encoded in the output. It
        /// returns an empty string when the request status is not 0.
        /// </summary>
        public static string fnGetVoiceTalkParm(DorderixDeviceSDKInfo deviceInfo, DorderixChannel channel, string userName, string pwd)
        {
            string responseString = string.Empty;
            // The audio channel in the path is fixed at 1. Only the devIndex query value changes
            // between sub-devices.
            string reqURL = "http://" + deviceInfo.m_szIP + ":" + deviceInfo.m_iPort + "/ISAPI/System/TwoWayAudio/channels/1?format=json&devIndex=" + channel.m_szDeviceIndex;
            HttpClient httpClient = new HttpClient();
            int statusInfo = httpClient.HttpRequest(deviceInfo.m_szUserName, deviceInfo.m_szPWD, reqURL, "GET", ref responseString);

            if (statusInfo == 0)
            {
                // There is no try/catch here. A body that fails to deserialize, or one without
                // TwoWayAudioChannel, throws to the caller instead of returning an empty string.
                DorderixAudioParam dorderixAudioParam = JsonConvert.DeserializeObject<DorderixAudioParam>(responseString);
                XmlDocument document = new XmlDocument();
                XmlElement root = document.CreateElement("AudioParam");
                document.AppendChild(root);

                XmlElement resultElement = document.CreateElement("Result");
                // Result is "true" on every string this branch returns. Failure is signalled only
                // by the empty string below.
                resultElement.InnerText = "true";
                root.AppendChild(resultElement);

                XmlElement channelNo = document.CreateElement("Channel");
                channelNo.InnerText = "1";
                root.AppendChild(channelNo);

                XmlElement bitrate = document.CreateElement("BitRate");
                // The BitRate element is filled from the device's audioSamplingRate field.
                bitrate.InnerText = dorderixAudioParam.TwoWayAudioChannel.audioSamplingRate;
                root.AppendChild(bitrate);

                XmlElement audioEncode = document.CreateElement("CompressionType");
                audioEncode.InnerText = dorderixAudioParam.TwoWayAudioChannel.audioCompressionType;
                root.AppendChild(audioEncode);

                XmlElement port = document.CreateElement("Port");
                // The port is the local AudioListener's static m_iPort, not a value read from the
                // device.
                port.InnerText = Model.AudioListener.m_iPort.ToString();
                root.AppendChild(port);

                XmlElement username = document.CreateElement("UserName");
                // These are the caller-supplied userName and pwd, not m_szUserName and m_szPWD.
                username.InnerText = Base64Helper.Base64Encode(userName);
                root.AppendChild(username);

                XmlElement password = document.CreateElement("Password");
                password.InnerText = Base64Helper.Base64Encode(pwd);
                root.AppendChild(password);

                LogHelper.WriteLog(typeof(MipDriverExchange), "audioParm--succ--" + channel.m_szDeviceIndex);
                return Util.ConvertXmlToString(document);
            }
            else
            {
                LogHelper.WriteLog(typeof(MipDriverExchange), "audioParm--failed--" + channel.m_szDeviceIndex);
                return "";
            }

        }

        /// <summary>
        /// Finds the device's management port from its admin-access protocol list. Every failure
        /// path, including an empty body, a wrong root, no matching entry, a non-numeric port or a
        /// request error, returns 8000.
        /// </summary>
        public static int fnGetSDKPort(DorderixDeviceSDKInfo deviceInfo)
        {
            HttpClient httpClient = new HttpClient();
            XmlDocument doc = new XmlDocument();

            string reqURL = "http://" + deviceInfo.m_szIP + ":" + deviceInfo.m_iPort + "/ISAPI/Security/adminAccesses";
            string reqType = "GET";
            string responseString = string.Empty;

            int statusInfo = httpClient.HttpRequest(deviceInfo.m_szUserName, deviceInfo.m_szPWD, reqURL, reqType, ref responseString);

            if (statusInfo == 0)
            {
                if (responseString != string.Empty)
                {
                    try
                    {
                        doc.LoadXml(responseString);

                        if (doc.DocumentElement.Name == "AdminAccessProtocolList")
                        {
                            // Each child of the root is one protocol entry. Its own children are
                            // scanned in document order.
                            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                            {
                                foreach (XmlNode child in node.ChildNodes)
                                {
                                    // An entry is dropped as soon as a protocol child with text
                                    // other than DEV_MANAGE or SDK is reached. This break only
                                    // leaves the inner loop. Because the check follows document
                                    // order, a portNo that comes before its protocol element is
                                    // returned before the protocol is seen. Example: an entry
                                    // HTTP/80 is skipped and a following DEV_MANAGE/8000 entry
                                    // yields 8000.
                                    if (child.Name == "protocol" && (child.InnerText != "DEV_MANAGE" && child.InnerText != "SDK"))
                                        break;
                                    if (child.Name == "portNo")
                                    {
                                        // Convert.ToInt32 throws FormatException on non-numeric
                                        // text. The catch below turns that into 8000.
                                        return Convert.ToInt32(child.InnerText);
                                    }
                                }
                            }
                        }
                        // Reached when the root is not AdminAccessProtocolList or no entry
                        // produced a port.
                        return 8000;
                    }
                    catch (Exception e)
                    {
                        LogHelper.WriteLog(typeof(DorderixDeviceSDKInfo), "Get ISAPI/Security/adminAccesses failed!  Exception:" + e.ToString());
                        return 8000;
                    }
                }
                else
                {
                    LogHelper.WriteLog(typeof(DorderixDeviceSDKInfo), "Get ISAPI/Security/adminAccesses failed!  No data returned:");
                }
            }
            else if (statusInfo == 1)
            {
                string strStatusCode = string.Empty;
                string strDescribe = string.Empty;
                // Status 1 means the device sent an error response. Its code and description are
                // parsed only so they can be logged.
                httpClient.ParserResponseStatus(responseString, ref strStatusCode, ref strDescribe);

                LogHelper.WriteLog(typeof(DorderixDeviceSDKInfo), "Get ISAPI/Security/adminAccesses failed!  Error Code:" + strStatusCode + "  Describe:" + strDescribe);
            }
            else if (statusInfo == 2)
            {
                // For status 2, responseString holds the failure description rather than device
                // XML.
                LogHelper.WriteLog(typeof(DorderixDeviceSDKInfo), "Get ISAPI/Security/adminAccesses failed!  Describe:" + responseString);
            }

            // Fallback for an empty body and for status 1, 2 or any other non-zero status.
            return 8000;
        }

        //不停获取是否有设备上线或下线
        public static void fnGetDorderixChannelList(DorderixDeviceSDKInfo deviceInfo)
        {
            // Polls a gateway's device list and merges it into m_lstChannel. DockStation entries
            // are added as new channels, and other devices update the existing channel whose
            // m_iChannel equals their chanNo. Non-gateway devices are rejected here before any
            // request is made.
            if (!deviceInfo.m_bDorderixGateWay)
            {
                LogHelper.WriteLog(typeof(MipDriverExchange), "fnGetDorderixChannelList failed!--not gateway" + deviceInfo.m_szIP);
                return;
            }

            string strURL = "http://" + deviceInfo.m_szIP + ":" + deviceInfo.m_iPort + "/ISAPI/ContentMgmt/DeviceMgmt/deviceList?format=json";
            // A new WebClient per poll with the device's credentials, the IP given as the
            // credential domain. Unlike ISAPI_Login, this does not use the shared m_webClient.
            WebClient client = new WebClient();
            client.Credentials = new NetworkCredential(deviceInfo.m_szUserName, deviceInfo.m_szPWD, deviceInfo.m_szIP);
            client.Headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=UTF-8");
            DeviceListCon deviceConParam = new DeviceListCon();
            // Asks for at most 100 matches starting at position 0, so devices beyond the first 100
            // are not seen in a poll.
            deviceConParam.SearchDescription.position = 0;
            deviceConParam.SearchDescription.maxResult = 100;
            string requestStr = JsonConvert.SerializeObject(deviceConParam);
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(requestStr);
            try
            {
                bool change = false;
                // UploadData throws WebException on HTTP error statuses. The catch at the end then
                // logs, and no notification is sent.
                byte[] byteResult = client.UploadData(strURL, "POST", buffer);
                if (byteResult != null)
                {
                    string strResult = Encoding.UTF8.GetString(byteResult);
                    DeviceListRet deviceListRet = JsonConvert.DeserializeObject<DeviceListRet>(strResult);

                    // The loop bound is the device-reported numOfMatches, and MatchList is indexed
                    // directly by it. The list must therefore hold at least that many entries.
                    for (int i=0;i < deviceListRet.SearchResult.numOfMatches; i++)
                    {
                        // A DockStation is added once, keyed by devIndex. Adding one does not set
                        // change, so new stations alone never trigger a notification.
                        if (deviceListRet.SearchResult.MatchList[i].Device.devType == "DockStation")
                        {
                            bool isIdExist = false;
                            foreach (DorderixChannel ch in deviceInfo.m_lstChannel)
                            {
                                if (ch.m_szDeviceIndex == deviceListRet.SearchResult.MatchList[i].Device.devIndex)
                                {
                                    isIdExist = true;
                                    break;
                                }
                            }
                            if (!isIdExist)
                            {
                                DorderixChannel channelInfo = new DorderixChannel();
                                channelInfo.m_szDeviceIndex = deviceListRet.SearchResult.MatchList[i].Device.devIndex;
                                channelInfo.m_bBodyCamera = false;
                                channelInfo.m_szStatus = deviceListRet.SearchResult.MatchList[i].Device.devStatus;
                                deviceInfo.m_lstChannel.Add(channelInfo);
                            }
                        }
                        else
                        {
                            // Non-dock devices are matched only by chanNo against existing
                            // channels. A device with no matching channel is ignored and no
                            // channel is created for it.
                            int channelNo = deviceListRet.SearchResult.MatchList[i].Device.EhomeParams.chanNo;
                            for (int j=0;j < deviceInfo.m_lstChannel.Count;j++)
                            {
                                if (deviceInfo.m_lstChannel[j].m_iChannel == channelNo)
                                {
                                    // The status before this update is kept so the change check
                                    // below can compare against it.
                                    string strOldStatus = deviceInfo.m_lstChannel[j].m_szStatus;
                                    deviceInfo.m_lstChannel[j].m_szEhomeID = deviceListRet.SearchResult.MatchList[i].Device.EhomeParams.EhomeID;
                                    // A body camera registers with its officer's police ID.
                                    deviceInfo.m_lstChannel[j].m_szPoliceID = deviceListRet.SearchResult.MatchList[i].Device.EhomeParams.EhomeID;
                                    deviceInfo.m_lstChannel[j].m_bBodyCamera = true;
                                    // The channel takes the reported devIndex. Later polls and
                                    // voice-talk requests for this channel then use it.
                                    deviceInfo.m_lstChannel[j].m_szDeviceIndex = deviceListRet.SearchResult.MatchList[i].Device.devIndex;

                                    // For an online device with a police ID, the channel stays
                                    // online only if no other online channel with the same ID and
                                    // a different devIndex has a later m_dataTime. Example:
                                    // channels A (time t1) and B (time t2 > t1), both online with
                                    // ID "P1", leave A offline. m_dataTime is read here but not
                                    // written by this method, and other channels' statuses are
                                    // whatever they hold at this point in the pass.
                                    if (deviceListRet.SearchResult.MatchList[i].Device.devStatus == "online")
                                    {
                                        // The police ID was just copied from EhomeID, so an empty
                                        // EhomeID skips the duplicate check and goes straight to
                                        // online.
                                        if (deviceInfo.m_lstChannel[j].m_szPoliceID != "")
                                        {
                                            string strPoliceID = deviceInfo.m_lstChannel[j].m_szPoliceID;
                                            DateTime dataTime = deviceInfo.m_lstChannel[j].m_dataTime;
                                            string strDeviceIndex = deviceInfo.m_lstChannel[j].m_szDeviceIndex;
                                            bool bOld = false;
                                            for (int b=0;b < deviceInfo.m_lstChannel.Count;b++)
                                            {
                                                if (deviceInfo.m_lstChannel[b].m_szPoliceID == strPoliceID && deviceInfo.m_lstChannel[b].m_szDeviceIndex != strDeviceIndex &&
                                                    deviceInfo.m_lstChannel[b].m_szStatus == "online" && dataTime < deviceInfo.m_lstChannel[b].m_dataTime)
                                                {
                                                    bOld = true;
                                                }
                                            }
                                            if (bOld)
                                            {
                                                deviceInfo.m_lstChannel[j].m_szStatus = "offline";
                                            }
                                            else
                                            {
                                                deviceInfo.m_lstChannel[j].m_szStatus = "online";
                                            }
                                        }
                                        else
                                        {
                                            deviceInfo.m_lstChannel[j].m_szStatus = "online";
                                        }
                                    }
                                    else
                                    {
                                        // Any devStatus other than exactly "online" is treated as
                                        // offline.
                                        deviceInfo.m_lstChannel[j].m_szStatus = "offline";
                                    }

                                    // Only a real transition between the previous and new status
                                    // counts as a change.
                                    if (deviceInfo.m_lstChannel[j].m_szStatus != strOldStatus)
                                    {
                                        change = true;
                                    }


                                    // Only the first channel with a matching m_iChannel is updated
                                    // for each device.
                                    break;
                                }
                            }
                        }
                    }
                }
                // At most one notification per poll, however many channels changed. The payload
                // comes from ExchangeWithSqlite.fnUpdatePoliceInfo.
                if (change)
                {
                    ChatData chatData = new ChatData();
                    chatData.szType = "UpdatePoliceInfoList_Response";
                    chatData.szData = ExchangeWithSqlite.fnUpdatePoliceInfo();
                    ChatClient.GetInstance().OnClickSend(chatData);
                }
            }
            catch (Exception e)
            {
                // Channel updates made before the exception are kept, but the change notification
                // for them is not sent in this poll.
                LogHelper.WriteLog(typeof(MipDriverExchange), "fnGetDorderixChannelList exception--" + deviceInfo.m_szIP + "--reason-- " + e.ToString());
            }

        }
    }
}
