/*
 * Receives chat requests from the video platform's message bus, sends each to a handler chosen by
 * its type string, and answers through the ChatClient singleton with a ChatData whose szType names
 * the matching response. Handlers take their data from the SQLite layer, from the device list
 * returned by MipDriverExchange, or from HTTP calls to cameras, gateways and the face library
 * device. When the request's szUuid is non-empty, it is copied into the reply. Dispatch runs under
 * one static lock, so handlers run one at a time, except people counting, which gets its own
 * thread. m_pRtsp holds the native voice-talk handle that the audio send and stop handlers share.
 */
using Chat.Client;
using Chat.Communication;
using Chat.Entity;
using Common;
using milestoneService;
using milestoneService.Include;
using milestoneService.Module;
using milestoneService.Module.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace milestoneService.Manage
{
    public class ExchangeByChat
    {

        /// <summary>
        /// Every call of HandleMilestoneChatCallBack takes this lock, and handlers run inside it. A
        /// slow HTTP request in one handler therefore holds back every other incoming chat message
        /// until it returns or times out.
        /// </summary>
        private static object m_csChatLock = new object();

        /// <summary>
        /// Native RTSP voice-talk session handle. IntPtr.Zero means no session is open. The send
        /// and stop handlers both check for zero before they use it, and stop resets it to zero
        /// after StopRtspVoiceTalk so that a second stop only logs.
        /// </summary>
        private static IntPtr m_pRtsp = IntPtr.Zero;        

        /// <summary>
        /// Pushes the full police list to the client without a request, so no szUuid is set. The
        /// type is a literal string rather than a ChatCsType constant, so changing
        /// PoliceInfoList_ResponseType does not change what this sends.
        /// </summary>
        public static void fnSendClientPoliceInfo()
        {
            ChatData ret = new ChatData();
            ret.szType = "UpdatePoliceInfoList_Response";
            ret.szData = ExchangeWithSqlite.fnUpdatePoliceInfo();
            ChatClient.GetInstance().OnClickSend(ret);
        }
        /// <summary>
        /// Sends the record of one police ID using the group response type. Any exception from the
        /// SQLite query or from the send is logged and swallowed, so callers never see a failure.
        /// </summary>
        public static void fnSendClientUpdateOnePoliceInfo(String szPoliceID)
        {
            try
            {
                ChatData ret = new ChatData();
                ret.szType = ChatCsType.UpdateGroupOfPolice_ResponseType;
                ret.szData = ExchangeWithSqlite.fnUpdateOnePoliceInfo(szPoliceID);
                ChatClient.GetInstance().OnClickSend(ret);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(typeof(ConvertPackage), "fnUpdateClientOnePoliceInfo exception: " + ex.ToString());
            }
        }
        /// <summary>
        /// Same reply type and data as HandlePoliceGroupRequest, but without a szUuid. There is no
        /// try/catch, so exceptions reach the caller.
        /// </summary>
        public static void fnSendClientGroupListInfo()
        {
            ChatData ret = new ChatData();
            ret.szType = ChatCsType.PoliceGroup_ResponseType;
            ret.szData = ExchangeWithSqlite.fnUpdateGroupInfo();
            ChatClient.GetInstance().OnClickSend(ret);

        }


        /// <summary>
        /// Handler for platform chat messages. It always returns null, whether or not a handler
        /// matched. szType is compared with case-sensitive Equals, and an unknown type is only
        /// logged. If message.Data is not a ChatData, content is null, and reading szType throws a
        /// NullReferenceException that the catch below logs.
        /// </summary>
        public static object HandleMilestoneChatCallBack(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {

            // Holding the lock across the whole dispatch keeps handlers from overlapping. It also
            // means the thread that delivers messages waits for each handler to finish.
            lock (m_csChatLock)
            {
                try
                {

                    if (message.Data != null)
                    {
                        ChatData content = message.Data as ChatData;                        
                            LogHelper.WriteLog(typeof(ExchangeByChat), "[HandleMilestoneChatCallBack] receive--" + content.szType + "--ip--" + content.szIp + "--data--" + content.szData);
                        // A null szType throws here, and the outer catch logs it, so no handler
                        // runs and no reply is sent.
                        if (content.szType.Equals(ChatCsType.PeopleCounting_RequestType))
                        {
                            // The only handler that leaves the lock at once: it starts a thread
                            // and returns, so the counting HTTP call runs outside m_csChatLock.
                            HandlePeopleCountingRequest(content);
                        }
                        else if (content.szType.Equals(ChatCsType.PicTargetModelData_RequestType))
                        {
                            HandlePicTargetModelDataRequest(content);
                        }
                        else if (content.szType.Equals(ChatCsType.FaceCaptureSearch_RequestType))
                        {
                            HandleFaceCaptureSearchRequest(content);
                        }
                        else if (content.szType.Equals(ChatCsType.FaceCaptureSearchByPic_RequestType))
                        {
                            HandleFaceCaptureSearchByPicRequest(content);
                        }
                        else if (content.szType.Equals(ChatCsType.FaceRecognitionStatus_RequestType))
                        {
                            HandleFaceRecognitionStatusRequest(content);
                        }
                        else if (content.szType.Equals(ChatCsType.FaceRecognitionLibName_RequestType))
                        {
                            HandleFaceRecognitionLibNameRequest(content);
                        }
                        else if (content.szType.Equals(ChatCsType.FaceDeviceLibName_RequestType))
                        {
                            HandleFaceDeviceLibNameRequest(content);
                        }
                        else if (content.szType.Equals(ChatCsType.PoliceGroup_RequestType))
                        {
                            HandlePoliceGroupRequest(content);
                        }
                        else if (content.szType.Equals(ChatCsType.PoliceInfoList_RequestType))
                        {
                            HandlePoliceInfoListRequest(content);
                        }
                        else if (content.szType.Equals(ChatCsType.StartAudioIntercom_RequestType))
                        {
                            // An audio intercom start request only fetches voice-talk parameters
                            // for the client. It does not open a native session or set m_pRtsp.
                            HandleStartVoiceTalkRequest(content);
                        }
                        else if (content.szType.Equals(ChatCsType.StartPreview_RequestType))
                        {
                            HandleStartPreviewRequest(content);
                        }
                        else if (content.szType.Equals(ChatCsType.MetadataChannelFQID_RequestType))
                        {
                            // The metadata-channel request saves a rule on the device and sends no
                            // reply.
                            HandleDeviceSaveMetadataRule(content);
                        }
                    }
                    return null;

                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(typeof(MipDriverExchange), ex.ToString());
                    return null;
                }

            }

        }
        /// <summary>
        /// Starts one new thread for each request, with no limit, and passes the ChatData as the
        /// thread argument. Run recovers it with an 'as' cast.
        /// </summary>
        private static void HandlePeopleCountingRequest(ChatData data)
        {
            Thread thread = new Thread(Run)
            {
                Name = "ValdeNix Background Thread"
            };
            thread.Start(data);

        }
        /// <summary>
        /// Finds the channel whose FQID ObjectId, as a string, equals the request's szIp, so szIp
        /// here carries a channel GUID. The inner loop has no break, so if several channels match,
        /// the last one wins. If none match, the freshly built default device and channel stay in
        /// place. szData is forwarded unchanged as the counting search body.
        /// </summary>
        private static void Run(object _data)
        {
            try
            {
                ChatData data = _data as ChatData;
                LogHelper.WriteLog(typeof(ExchangeByChat), "HandlePeopleCountingRequest()");
                DorderixDeviceSDKInfo countingDevice = new DorderixDeviceSDKInfo();
                DorderixChannel countingChannel = new DorderixChannel();
                List<DorderixDeviceSDKInfo> deviceInfoList = MipDriverExchange.fnGetDeviceInfo();
                foreach (var tmpDevice in deviceInfoList)
                {
                    foreach (var channel in tmpDevice.m_lstChannel)
                    {
                        if (channel.m_FQID != null && channel.m_FQID.ObjectId.ToString().Equals(data.szIp))
                        {
                            countingChannel = channel;
                            countingDevice = tmpDevice;
                        }
                    }
                }
                if (countingDevice == null) return;
                var userName = countingDevice.m_szUserName;
                var pwd = countingDevice.m_szPWD;
                // The channel number in the path is always 1, whichever channel matched. Only the
                // device's m_szIP picks the target, with no port, so plain HTTP on the default
                // port is used.
                var serverUrl = "http://" + countingDevice.m_szIP + "/ISAPI/System/Video/inputs/channels/" + 1 + "/counting/search";
                var result = string.Empty;
                milestoneService.Module.Http.HttpClient httpClient = new milestoneService.Module.Http.HttpClient();
                // The project's HttpClient is asked to send with method "POST". The response body
                // comes back through the ref result, which stays empty if nothing is returned.
                httpClient.HttpPut(userName, pwd, serverUrl, "POST", data.szData, ref result);
                // An empty response sends nothing, so the client gets no counting reply at all,
                // not an empty one.
                if (result != string.Empty)
                {
                    ChatData itemChat = new ChatData();
                    // The reply's szIp carries the matched channel's ObjectId in the same form as
                    // the request, not the device IP.
                    itemChat.szIp = countingChannel.m_FQID.ObjectId.ToString();
                    itemChat.szData = result;
                    itemChat.szType = ChatCsType.PeopleCounting_ResponseType;
                    if (data.szUuid != null && !data.szUuid.Equals(""))
                    {
                        itemChat.szUuid = data.szUuid;
                    }
                    LogHelper.WriteLog(typeof(ExchangeByChat), ChatCsType.PeopleCounting_ResponseType + "   " + result);
                    ChatClient.GetInstance().OnClickSend(itemChat);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(typeof(MipDriverExchange), ex.ToString());
            }
        }
        /// <summary>
        /// Looks through gateway devices for an online body-camera channel whose m_szPoliceID
        /// equals szData, and replies with that channel's m_szName. A reply is always sent. If
        /// nothing matches, szData is an empty string.
        /// </summary>
        private static void HandleStartPreviewRequest(ChatData data)
        {
            List<DorderixDeviceSDKInfo> DeviceList = MipDriverExchange.fnGetDeviceInfo();
            ChatData ret = new ChatData();
            ret.szIp = "";
            String PreviewUnitID = "";
            foreach (DorderixDeviceSDKInfo DeviceInfo in DeviceList)
            {
                if (DeviceInfo.m_bDorderixGateWay)
                {
                    foreach (DorderixChannel channel in DeviceInfo.m_lstChannel)
                    {
                        if (channel.m_bBodyCamera && channel.m_szPoliceID == data.szData)
                        {

                            // The status must equal exactly "online". A matching but offline
                            // camera is skipped, and the search goes on to later channels.
                            if (channel.m_szStatus == "online")
                            {
                                PreviewUnitID = channel.m_szName;
                                LogHelper.WriteLog(typeof(MipDriverExchange), "preview--" + data.szData);
                                // This break leaves only the channel loop. A later gateway with
                                // another online match for the same police ID overwrites
                                // PreviewUnitID.
                                break;
                            }
                        }
                    }
                }
            }

            ret.szData = PreviewUnitID;
            ret.szType = ChatCsType.StartPreview_ResponseType;
            if (data.szUuid != null && !data.szUuid.Equals(""))
            {
                ret.szUuid = data.szUuid;
            }
            ChatClient.GetInstance().OnClickSend(ret);

        }
        /// <summary>
        /// Decodes base64 audio from szData and passes it, with its byte count, into the open
        /// native session. m_pRtsp is passed both as the session and as the last argument. Input
        /// that is not valid base64 makes FromBase64String throw FormatException.
        /// </summary>
        private static void HandleSendVoiceDataRequest(ChatData data)
        {
            if (m_pRtsp == IntPtr.Zero)
            {
                LogHelper.WriteLog(typeof(MipDriverExchange), "[HandleSendVoiceDataRequest] m_pRtsp is null");
                return;
            }

            Byte[] arrVoiceData = Convert.FromBase64String(data.szData);
            DllInterface.SendRtspAudioDataVoiceTalk(m_pRtsp, arrVoiceData, arrVoiceData.Length, m_pRtsp);
        }
        /// <summary>
        /// Native audio callback. Only code 0 carries data. Other codes are ignored.
        /// </summary>
        private static void RtspVoiceDataCallBack(Int32 iCode, IntPtr pData, Int32 iLen)
        {
            if (iCode == 0)
            {
                try
                {
                    ChatData pRet = new ChatData();
                    pRet.szIp = Convert.ToString(iLen);
                    // Marshal.Copy copies iLen bytes out of the native buffer into a managed array
                    // before base64 encoding. szIp carries the length as text: 320 bytes gives
                    // "320".
                    byte[] arrVoiceData = new byte[iLen];
                    Marshal.Copy(pData, arrVoiceData, 0, iLen);
                    pRet.szData = Convert.ToBase64String(arrVoiceData);
                    pRet.szType = ChatCsType.AudioIntercomData_ResponseType;
                    ChatClient.GetInstance().OnClickSend(pRet);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(typeof(MipDriverExchange), ex);
                }
            }
        }
        /// <summary>
        /// Only forwards to the parameter lookup. No voice-talk session is started here.
        /// </summary>
        private static void HandleStartVoiceTalkRequest(ChatData data)
        {
            HandleAudioIntercomParmRequest(data);
        }
        /// <summary>
        /// Closes the native session and clears the handle. A call with no open session only logs,
        /// so repeated stops are harmless.
        /// </summary>
        private static void HandleStopVoiceTalkRequest(ChatData data)
        {
            if (m_pRtsp == IntPtr.Zero)
            {
                LogHelper.WriteLog(typeof(MipDriverExchange), "[HandleStopVoiceTalkRequest] m_pRtsp is null");
                return;
            }
            DllInterface.StopRtspVoiceTalk(m_pRtsp);
            m_pRtsp = IntPtr.Zero;
            LogHelper.WriteLog(typeof(MipDriverExchange), "[HandleStopVoiceTalkRequest] finish");
        }
        /// <summary>
        /// Unlike preview, the police ID is matched against szIp, not szData. The first online
        /// body-camera channel on each gateway supplies its parameters through fnGetVoiceTalkParm,
        /// using the gateway's credentials. With no match, an empty parameter string is still sent.
        /// </summary>
        private static void HandleAudioIntercomParmRequest(ChatData data)
        {
            List<DorderixDeviceSDKInfo> DeviceList = MipDriverExchange.fnGetDeviceInfo();
            ChatData ret = new ChatData();
            ret.szIp = "";
            String strIntercomParam = "";
            foreach (DorderixDeviceSDKInfo DeviceInfo in DeviceList)
            {
                if (DeviceInfo.m_bDorderixGateWay)
                {
                    foreach (DorderixChannel channel in DeviceInfo.m_lstChannel)
                    {
                        if (channel.m_szStatus == "online" && channel.m_bBodyCamera && channel.m_szPoliceID == data.szIp)
                        {
                            strIntercomParam = ExchangeWithDevice.fnGetVoiceTalkParm(DeviceInfo, channel, DeviceInfo.m_szUserName, DeviceInfo.m_szPWD);
                            break;
                        }
                    }
                }
            }

            ret.szData = strIntercomParam;
            ret.szType = ChatCsType.AudioParam_ResponseType;
            if (data.szUuid != null && !data.szUuid.Equals(""))
            {
                ret.szUuid = data.szUuid;
            }
            ChatClient.GetInstance().OnClickSend(ret);
        }
        /// <summary>
        /// Answers a group list request with the group data from SQLite and echoes szUuid.
        /// </summary>
        private static void HandlePoliceGroupRequest(ChatData data)
        {
            ChatData ret = new ChatData();
            ret.szIp = "";
            ret.szData = ExchangeWithSqlite.fnUpdateGroupInfo();
            ret.szType = ChatCsType.PoliceGroup_ResponseType;
            if (data.szUuid != null && !data.szUuid.Equals(""))
            {
                ret.szUuid = data.szUuid;
            }
            ChatClient.GetInstance().OnClickSend(ret);
        }
        /// <summary>
        /// Uses PoliceInfoList_ResponseType, while the unsolicited push above uses a literal type
        /// string.
        /// </summary>
        private static void HandlePoliceInfoListRequest(ChatData data)
        {
            ChatData ret = new ChatData();
            ret.szIp = "";
            ret.szData = ExchangeWithSqlite.fnUpdatePoliceInfo();
            ret.szType = ChatCsType.PoliceInfoList_ResponseType;
            if (data.szUuid != null && !data.szUuid.Equals(""))
            {
                ret.szUuid = data.szUuid;
            }
            ChatClient.GetInstance().OnClickSend(ret);
        }
        /// <summary>
        /// Gets face model data in two steps on the face library device. It uploads the base64
        /// image in szData to storage to get a URL, then runs picture analysis on that URL. A
        /// failed upload or analysis, or a result with no targets, sends no reply. Exceptions, such
        /// as bad base64, reach the dispatcher's catch.
        /// </summary>
        private static void HandlePicTargetModelDataRequest(ChatData data)
        {
            string serverUrl = string.Empty;
            DorderixDeviceInfo tmpDevice = MipDriverExchange.fnGetFaceLibDeviceInfo();
            byte[] imgByte = null;
            imgByte = Convert.FromBase64String(data.szData);
            // ServicePointManager.SecurityProtocol is process-wide. Setting it to TLS 1.2 affects
            // every later HTTPS connection made in this process, not just this request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // This URL includes m_iPort, while PictureAnalysis builds its URL without a port and
            // so uses the HTTPS default.
            var postUrl = "https://" + tmpDevice.m_szIP + ":" + tmpDevice.m_iPort + "/ISAPI/Intelligent/uploadStorageCloud?format=json";
            UploadStorageInfo uploadStorageInfo = new UploadStorageInfo();
            uploadStorageInfo.FDID = "1";
            uploadStorageInfo.storageType = "dynamic";
            string uploadCnt = JsonConvert.SerializeObject(uploadStorageInfo);
            HttpRequestClient httpRequestClient = new HttpRequestClient();
            // Multipart form: one JSON part with FDID "1" and storageType "dynamic", then the
            // image part.
            httpRequestClient.SetFieldValue("uploadStorageCloud", uploadCnt, "text/json");
            // The file name and JPEG content type are fixed, whatever format the decoded bytes
            // actually have.
            httpRequestClient.SetFieldValue("imageData", "test.jpeg", "image/jpeg", imgByte);
            ICredentials credentials = new NetworkCredential(tmpDevice.m_szUserName, tmpDevice.m_szPWD, tmpDevice.m_szIP);
            string returnString = string.Empty;
            if (httpRequestClient.Upload(credentials, postUrl, out returnString))
            {
                // The storage response is JSON whose URL field is reused as the image source for
                // analysis.
                UploadStorageRet uploadStorageRet = JsonConvert.DeserializeObject<UploadStorageRet>(returnString);
                serverUrl = uploadStorageRet.URL;
            }
            else
            {
                return;
            }
            PictureAnalysisCon pictureAnalysisCon = new PictureAnalysisCon();
            pictureAnalysisCon.imagesType = "URL";
            pictureAnalysisCon.imagesData = serverUrl;
            pictureAnalysisCon.algorithmType = "faceDetect,faceModel";
            pictureAnalysisCon.mode = "singleface";
            PictureAnalysisRet pictureAnalysisRet = null;
            if (PictureAnalysis(pictureAnalysisCon, out pictureAnalysisRet))
            {
                // Only the first target's targetModelData is sent, and only when it is non-empty.
                // With several faces, the rest are dropped.
                if (pictureAnalysisRet != null && pictureAnalysisRet.targets != null
                        && pictureAnalysisRet.targets.Count > 0 && !string.IsNullOrEmpty(pictureAnalysisRet.targets[0].targetModelData))
                {
                    ChatData ret = new ChatData();
                    ret.szIp = "no ip";
                    ret.szData = pictureAnalysisRet.targets[0].targetModelData;
                    ret.szType = ChatCsType.PicTargetModelData_ResponseType;
                    if (data.szUuid != null && !data.szUuid.Equals(""))
                    {
                        ret.szUuid = data.szUuid;
                    }
                    ChatClient.GetInstance().OnClickSend(ret);
                }
            }
        }
        /// <summary>
        /// Posts the serialized request as JSON to the face library device, over HTTPS with no
        /// explicit port. It returns true only when the response's errorMsg, upper-cased, contains
        /// "OK". ret starts as a new object, so a null con returns false with a non-null ret.
        /// Network errors are caught, and their message goes into ret.errorMsg.
        /// </summary>
        public static bool PictureAnalysis(PictureAnalysisCon con, out PictureAnalysisRet ret)
        {

            ret = new PictureAnalysisRet();
            if (con == null)
                return false;
            DorderixDeviceInfo tmpDevice = MipDriverExchange.fnGetFaceLibDeviceInfo();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var serverUrl = "https://" + tmpDevice.m_szIP + "/ISAPI/SDT/Face/pictureAnalysis";//根据入队算法库ip地址做修改
            WebClient webClient = new WebClient();
            webClient.Credentials = new NetworkCredential(tmpDevice.m_szUserName, tmpDevice.m_szPWD, tmpDevice.m_szIP);//密码为入队算法 账号 密码 ip
            // The body is JSON even though the header declares form encoding. The device receives
            // the bytes as given.
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=UTF-8");
            string conStr = JsonConvert.SerializeObject(con);
            byte[] reqByte = System.Text.Encoding.UTF8.GetBytes(conStr);
            try
            {
                var responseData = webClient.UploadData(serverUrl, "POST", reqByte);
                if (responseData != null)
                {
                    string result = System.Text.Encoding.UTF8.GetString(responseData);
                    ret = JsonConvert.DeserializeObject<PictureAnalysisRet>(result);
                    // A deserialized reply with a null errorMsg throws here. That exception is
                    // caught below, and the method returns false.
                    if (ret.errorMsg.ToUpper().Contains("OK"))
                        return true;
                }

            }
            catch (Exception ex)
            {
                ret.errorMsg = ex.Message;
            }

            return false;
        }
        /// <summary>
        /// Replies "Online" only when m_RunStatus is exactly ONLINE. Every other status value gives
        /// "Offline". The two branches differ only in szData.
        /// </summary>
        private static void HandleFaceRecognitionStatusRequest(ChatData data)
        {
            DorderixDeviceInfo tmpDevice = MipDriverExchange.fnGetFaceLibDeviceInfo();
            if (tmpDevice.m_RunStatus == DorderixDeviceInfo.EM_FACE_STATUS.ONLINE)
            {
                ChatData itemChat = new ChatData();
                itemChat.szIp = "";
                itemChat.szData = "Online";
                itemChat.szType = ChatCsType.FaceRecognitionStatus_ResponseType;
                if (data.szUuid != null && !data.szUuid.Equals(""))
                {
                    itemChat.szUuid = data.szUuid;
                }
                ChatClient.GetInstance().OnClickSend(itemChat);
                return;
            }

            ChatData ret = new ChatData();
            ret.szIp = "";
            ret.szData = "Offline";
            ret.szType = ChatCsType.FaceRecognitionStatus_ResponseType;
            if (data.szUuid != null && !data.szUuid.Equals(""))
            {
                ret.szUuid = data.szUuid;
            }
            ChatClient.GetInstance().OnClickSend(ret);
        }
        /// <summary>
        /// Fetches the face library list from the face library device with a GET (DownloadData)
        /// over HTTPS, using m_iPort. If the device is not ONLINE, nothing is sent. There is no
        /// try/catch, so a WebException reaches the dispatcher's catch, and the client gets no
        /// reply.
        /// </summary>
        private static void HandleFaceRecognitionLibNameRequest(ChatData data)
        {
            DorderixDeviceInfo tmpDevice = MipDriverExchange.fnGetFaceLibDeviceInfo();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var serverUrl = string.Empty;
            UTF8Encoding encoding = new UTF8Encoding();
            var postDataStr = encoding.GetBytes("");
            if (tmpDevice.m_RunStatus != DorderixDeviceInfo.EM_FACE_STATUS.ONLINE)
            {
                LogHelper.WriteLog(typeof(ExchangeByChat), "HandleFaceRecognitionLibNameRequest return");
                return;
            }
            serverUrl = "https://" + tmpDevice.m_szIP + ":" + tmpDevice.m_iPort + "/ISAPI/Intelligent/FDLib?format=json";
            WebClient webClient = new WebClient();
            webClient.Credentials = new NetworkCredential(tmpDevice.m_szUserName, tmpDevice.m_szPWD, tmpDevice.m_szIP);
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=UTF-8");//采取POST方式必须加的header,如果改为GET方式的话就去掉这句话即可
            // postDataStr is empty, so this header carries an empty string value.
            webClient.Headers.Add("ContentLength", Encoding.Default.GetString(postDataStr));
            var responseData = webClient.DownloadData(serverUrl);//得到返回字符流
            if (responseData != null)
            {
                string result = Encoding.UTF8.GetString(responseData);//解码 


                ChatData itemChat = new ChatData();
                itemChat.szIp = "";
                itemChat.szData = result;
                itemChat.szType = ChatCsType.FaceRecognitionLibName_ResponseType;
                if (data.szUuid != null && !data.szUuid.Equals(""))
                {
                    itemChat.szUuid = data.szUuid;
                }
                ChatClient.GetInstance().OnClickSend(itemChat);
            }
        }
        /// <summary>
        /// Forwards szData unchanged as the POST body to the synchronous search-by-picture
        /// endpoint, and relays the raw response text. Failures are logged here, and no reply is
        /// sent for them.
        /// </summary>
        private static void HandleFaceCaptureSearchByPicRequest(ChatData data)
        {
            DorderixDeviceInfo tmpDevice = MipDriverExchange.fnGetFaceLibDeviceInfo();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            if (tmpDevice.m_RunStatus != DorderixDeviceInfo.EM_FACE_STATUS.ONLINE)
            {
                LogHelper.WriteLog(typeof(ExchangeByChat), "FaceCaptureSearchByPic_Request return");
                return;
            }
            var serverUrl = "https://" + tmpDevice.m_szIP + "/ISAPI/SDT/Face/searchByPic?supportSync=true";//根据入队算法库ip地址做修改
            WebClient webClient = new WebClient();
            webClient.Credentials = new NetworkCredential(tmpDevice.m_szUserName, tmpDevice.m_szPWD, tmpDevice.m_szIP);//密码为入队算法 账号 密码 ip
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=UTF-8");
            byte[] reqByte = System.Text.Encoding.UTF8.GetBytes(data.szData);
            try
            {
                var responseData = webClient.UploadData(serverUrl, "POST", reqByte);
                LogHelper.WriteLog(typeof(MipDriverExchange), "responseData");
                if (responseData != null)
                {
                    LogHelper.WriteLog(typeof(MipDriverExchange), "responseData in");
                    string result = System.Text.Encoding.UTF8.GetString(responseData);//解码 


                    ChatData itemChat = new ChatData();
                    itemChat.szIp = "";
                    itemChat.szData = result;
                    itemChat.szType = ChatCsType.FaceCaptureSearchByPic_ResponseType;
                    if (data.szUuid != null && !data.szUuid.Equals(""))
                    {
                        itemChat.szUuid = data.szUuid;
                    }
                    ChatClient.GetInstance().OnClickSend(itemChat);
                    LogHelper.WriteLog(typeof(MipDriverExchange), result);
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(typeof(MipDriverExchange), ex.ToString());
            }
        }
        /// <summary>
        /// Same flow as search by picture, but against the captureSearch endpoint and its own
        /// response type. The client's szData is passed through as the search condition.
        /// </summary>
        private static void HandleFaceCaptureSearchRequest(ChatData data)
        {
            LogHelper.WriteLog(typeof(MipDriverExchange), "HandleFaceCaptureSearchRequest");
            DorderixDeviceInfo tmpDevice = MipDriverExchange.fnGetFaceLibDeviceInfo();
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            if (tmpDevice.m_RunStatus != DorderixDeviceInfo.EM_FACE_STATUS.ONLINE)
            {
                LogHelper.WriteLog(typeof(ExchangeByChat), "HandleFaceCaptureSearchRequest return");
                return;
            }
            var serverUrl = "https://" + tmpDevice.m_szIP + "/ISAPI/SDT/Face/captureSearch";//根据入队算法库ip地址做修改
            WebClient webClient = new WebClient();
            webClient.Credentials = new NetworkCredential(tmpDevice.m_szUserName, tmpDevice.m_szPWD, tmpDevice.m_szIP);//密码为入队算法 账号 密码 ip
            webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=UTF-8");
            byte[] reqByte = System.Text.Encoding.UTF8.GetBytes(data.szData);
            try
            {
                var responseData = webClient.UploadData(serverUrl, "POST", reqByte);
                if (responseData != null)
                {
                    string result = System.Text.Encoding.UTF8.GetString(responseData);//解码


                    ChatData itemChat = new ChatData();
                    itemChat.szIp = "";
                    itemChat.szData = result;
                    itemChat.szType = ChatCsType.FaceCaptureSearch_ResponseType;
                    if (data.szUuid != null && !data.szUuid.Equals(""))
                    {
                        itemChat.szUuid = data.szUuid;
                    }
                    ChatClient.GetInstance().OnClickSend(itemChat);
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(typeof(ExchangeByChat), ex.ToString());
            }
        }
        /// <summary>
        /// Queries every device flagged m_bFaceAbity over plain HTTP on its own port, and sends one
        /// reply per device with szIp set to that device's IP. All replies share the request's
        /// szUuid. An exception from one device ends the loop, so later devices get no request, and
        /// the dispatcher logs the error.
        /// </summary>
        private static void HandleFaceDeviceLibNameRequest(ChatData data)
        {
            List<DorderixDeviceSDKInfo> DeviceList = MipDriverExchange.fnGetDeviceInfo();
            UTF8Encoding encoding = new UTF8Encoding();
            var postDataStr = encoding.GetBytes("");
            string strResult = "";
            foreach (DorderixDeviceSDKInfo iDorderixDevice in DeviceList)
            {
                if (iDorderixDevice.m_bFaceAbity)
                {
                    var serverStr = "http://" + iDorderixDevice.m_szIP + ":" + iDorderixDevice.m_iPort + "/ISAPI/Intelligent/FDLib";
                    WebClient webClient = new WebClient();
                    webClient.Credentials = new NetworkCredential(iDorderixDevice.m_szUserName, iDorderixDevice.m_szPWD, iDorderixDevice.m_szIP);
                    webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=UTF-8");//采取POST方式必须加的header,如果改为GET方式的话就去掉这句话即可
                    webClient.Headers.Add("ContentLength", Encoding.Default.GetString(postDataStr));

                    var responseData = webClient.DownloadData(serverStr);//得到返回字符流
                    if (responseData != null)
                    {
                        strResult = Encoding.UTF8.GetString(responseData);//解码 
                    }

                    if (strResult != "")
                    {
                        ChatData itemChat = new ChatData();
                        itemChat.szIp = iDorderixDevice.m_szIP;
                        itemChat.szData = strResult;
                        itemChat.szType = ChatCsType.FaceDeviceLibName_ResponseType;
                        if (data.szUuid != null && !data.szUuid.Equals(""))
                        {
                            itemChat.szUuid = data.szUuid;
                        }
                        ChatClient.GetInstance().OnClickSend(itemChat);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first non-gateway device with a channel whose full FQID string equals szData.
        /// This differs from people counting, which compares only ObjectId. The device and the
        /// channel's index in m_lstChannel are then passed to DeviceSaveMetadataRule. No reply is
        /// sent, and when nothing matches, nothing happens.
        /// </summary>
        private static void HandleDeviceSaveMetadataRule(ChatData data)
        {
            List<DorderixDeviceSDKInfo> DeviceList = MipDriverExchange.fnGetDeviceInfo();
            DorderixDeviceSDKInfo curDevice = new DorderixDeviceSDKInfo();
            bool bFoundChannel = false;
            int iChanIndex = 0;
            foreach (DorderixDeviceSDKInfo tmpDevice in DeviceList)
            {
                if (!tmpDevice.m_bDorderixGateWay)
                {
                    for (int i = 0; i < tmpDevice.m_lstChannel.Count; i++)
                    {
                        if (tmpDevice.m_lstChannel[i].m_FQID != null && tmpDevice.m_lstChannel[i].m_FQID.ToString() == data.szData)
                        {
                            curDevice = tmpDevice;
                            bFoundChannel = true;
                            iChanIndex = i;
                            break;
                        }
                    }
                    // Stops at the first device with a match, so the rule is saved for only one
                    // channel, even if another device lists the same FQID.
                    if (bFoundChannel)
                    {
                        ExchangeWithDevice.DeviceSaveMetadataRule(curDevice, iChanIndex);
                        break;
                    }
                }
            }
        }
    }
}
