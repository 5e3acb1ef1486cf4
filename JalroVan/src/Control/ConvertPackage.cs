/*
 * Builds XML requests for the service reached through DorderixTcpClient and parses its XML
 * replies. The JSON calls serialise an argument with Newtonsoft.Json and wrap it with a command
 * name in <Request><command/><content/></Request>. They send it through SendContentWithRecv and
 * return the text of <content> only when <status> reads success; otherwise they get "", which the
 * getters then deserialise. The XML calls instead write device lists directly as elements and read
 * replies by child position. The endpoint and connection state come from static members of the
 * base class.
 */
using JalroVan.TransBase;
using milestoneService.TransBase;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;

namespace JalroVan.Control
{
    /// <summary>
    /// Member names are matched case-sensitively against the &lt;status&gt; text, so the service
    /// must answer exactly "success" or "fail". The numeric strings "0" and "1" also parse.
    /// </summary>
    public enum ResponseStatus
    {
        success = 0,
        fail = 1,
    }
    
    /// <summary>
    /// fnGetListCount sends the member name itself, such as "GetFaceDevNum", as the request
    /// content.
    /// </summary>
    public enum FunctionType
    {
        GetMetaDataDevNum,
        GetANPRDevNum,
        GetAlarmDevNum,
        GetFaceDevNum,
        GetBodyCameraDevNum
    }

    /// <summary>
    /// Derives from DorderixTcpClient to use its instance SendContentWithRecv; every request here,
    /// JSON or XML, goes out through that one method.
    /// </summary>
    public class ConvertPackage:DorderixTcpClient
    {
        /// <summary>
        /// Static, so every instance shares one subscriber list.
        /// </summary>
        public static event RefreshDelegate m_evRefresh;

        public bool IsConnected() {
            return DorderixTcpClient.IsConnected();
        }

        /// <summary>
        /// Probes the shared endpoint and updates the static connected flag that IsConnected
        /// reports.
        /// </summary>
        public bool TryConnect()
        {
            return DorderixTcpClient.TryConnect();
        }

        /// <summary>
        /// 触发刷新事件
        /// </summary>
        public void EvRefresh()
        {
            // Raises the event directly; with no subscriber the event is null and this line throws
            // NullReferenceException.
            m_evRefresh();
        }

        #region Json package
        /// <summary>
        /// Example: szJson "{}" with szCommand "FaceLibSet" becomes an indented &lt;Request&gt;
        /// holding &lt;command&gt;FaceLibSet&lt;/command&gt; and &lt;content&gt;{}&lt;/content&gt;.
        /// </summary>
        private string fnSendContentWithRecvJson(string szJson, string szCommand)
        {
            string szRequest = fnCreateRequest(szJson, szCommand);

            string szResponse = SendContentWithRecv(szRequest);

            // A connection failure yields the fixed fail reply, so the status check returns fail
            // and this method returns "". A reply of 6 characters or fewer comes back as "", which
            // makes LoadXml in fnGetResponseStatus throw to the caller.
            if(fnGetResponseStatus(szResponse) == ResponseStatus.success)
            {
                return fnGetResponseJson(szResponse);
            }

            return "";
        }

        /// <summary>
        /// Builds the JSON-style request envelope; the device-list calls use fnGetRequest instead.
        /// </summary>
        private string fnCreateRequest(string szJson, string szCommand)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xmlRoot = xmlDoc.CreateElement("Request");
            xmlDoc.AppendChild(xmlRoot);
            
            XmlElement xmlCommand = xmlDoc.CreateElement("command");
            xmlCommand.InnerText = szCommand;
            xmlRoot.AppendChild(xmlCommand);

            // Null leaves out <content> entirely, as the blacklist-name and police searches use.
            // An empty string still writes a <content> element with no text, as fnClearFaceDevInfo
            // and fnGetFaceLibInfo do.
            if (szJson != null)
            {
                XmlElement xmlContent = xmlDoc.CreateElement("content");
                xmlContent.InnerText = szJson;
                xmlRoot.AppendChild(xmlContent);
            }
            
            return ConvertXmlToString(xmlDoc);
        }

        private ResponseStatus fnGetResponseStatus(string szResponseXml)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Parsing happens outside the try, so malformed or empty XML throws; only a missing
            // node or an unknown status word falls back to fail.
            xmlDoc.LoadXml(szResponseXml);

            try
            {
                XmlNode node = xmlDoc.SelectSingleNode("/Response/status");
                XmlNodeList itemNodes = node.ChildNodes;
                // Item(0) is the text node inside <status>.
                return (ResponseStatus)Enum.Parse(typeof(ResponseStatus), itemNodes.Item(0).InnerText);
            }
            catch (System.Exception exc)
            {
            }

            // Parsing the literal "fail" always gives ResponseStatus.fail.
            return (ResponseStatus)Enum.Parse(typeof(ResponseStatus), "fail");
        }

        private string fnGetResponseJson(string szResponseXml)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(szResponseXml);

            try
            {
                // The first child of <content> supplies the text. When <content> is missing or has
                // no child, the null dereference is caught and the method returns "".
                XmlNode node = xmlDoc.SelectSingleNode("/Response/content");
                XmlNodeList itemNodes = node.ChildNodes;
                return itemNodes.Item(0).InnerText;
            }
            catch (System.Exception exc)
            {
            }

            return "";
        }


        #endregion

        private string ConvertXmlToString(XmlDocument xmlDoc)
        {
            // Serialises the document as indented UTF-8 text through a memory buffer.
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xst = new XmlTextWriter(memoryStream, null);
            xst.Formatting = Formatting.Indented;        
            xmlDoc.Save(xst);
            StreamReader sr = new StreamReader(memoryStream, Encoding.UTF8);
            // Saving leaves the stream at its end, so it is rewound before reading back.
            memoryStream.Position = 0;
            string szResult = sr.ReadToEnd();
            sr.Close();
            memoryStream.Close();
            return szResult;
        }

        public int fnGetListCount(FunctionType enType)
        {
            try
            {
                string szResult = fnSendContentWithRecvJson(enType.ToString(), "getListCount");

                // A "" reply, from any non-success status, makes ToInt32 throw FormatException,
                // which leads to the 0 below.
                return Convert.ToInt32(szResult);
            }
            catch (System.Exception exc)
            {
            }

            return 0;
        }

        public List<MetadataInfo> fnGetMetadataList(ListCondition lstCon)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(lstCon);
            // ListCondition is serialised as it is into the <content> text. The same serialise,
            // send and deserialise pattern repeats in each getter below, each with its own command
            // name.
            string szResult = fnSendContentWithRecvJson(jsonCmd, "metadataConfig");

            // The <content> text must be a JSON array whose elements fit MetadataInfo.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<MetadataInfo>>(szResult);
        }

        public void fnSetMetadata(List<SetRunStatus> lstRunStatus)
        {
            var jsonCmd =  Newtonsoft.Json.JsonConvert.SerializeObject(lstRunStatus);
            // Set commands discard the reply, so the caller receives no result either way.
            fnSendContentWithRecvJson(jsonCmd, "metadataSet");
        }

        public List<AlarmInfo> fnGetAlarmInfo(ListCondition lstCon)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(lstCon);
            string szResult = fnSendContentWithRecvJson(jsonCmd, "alarmConfig");

            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<AlarmInfo>>(szResult);
        }

        public void fnSetAlarm(List<SetRunStatus> lstRunStatus)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(lstRunStatus);
            fnSendContentWithRecvJson(jsonCmd, "alarmSet");
        }

        public List<ANPRInfo> fnGetANPRInfo(ListCondition lstCon)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(lstCon);
            string szResult = fnSendContentWithRecvJson(jsonCmd, "ANPRConfig");

            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<ANPRInfo>>(szResult);
        }

        public List<BodyCameraInfo> fnGetBodyCameraInfo(ListCondition lstCon)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(lstCon);
            string szResult = fnSendContentWithRecvJson(jsonCmd, "BodyCameraConfig");

            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<BodyCameraInfo>>(szResult);
        }

        public void fnSetANPR(List<SetRunStatus> lstRunStatus)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(lstRunStatus);
            fnSendContentWithRecvJson(jsonCmd, "ANPRSet");
        }

        public List<FaceInfo> fnGetFaceInfo(ListCondition lstCon)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(lstCon);
            string szResult = fnSendContentWithRecvJson(jsonCmd, "FaceConfig");

            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<FaceInfo>>(szResult);
        }

        public void fnSetFace(List<SetRunStatus> lstRunStatus)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(lstRunStatus);
            fnSendContentWithRecvJson(jsonCmd, "FaceSet");
        }

        public FaceLibResult fnSetFaceLibInfo(FaceLibInfo clFaceLibInfo)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(clFaceLibInfo);
            // FaceLibSet returns a result object, unlike the other set commands, whose replies are
            // dropped.
            string szResponse = fnSendContentWithRecvJson(jsonCmd, "FaceLibSet");

            // Deserialises a single FaceLibResult object, not a list.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<FaceLibResult>(szResponse);
        }

        public void fnClearFaceDevInfo()
        {
            fnSendContentWithRecvJson("", "FaceLibClear");
        }

        public FaceLibResult fnGetFaceLibInfo()
        {
            string szJson = "";

            // An empty argument still writes an empty <content> element, since only null omits it.
            string szResponse = fnSendContentWithRecvJson(szJson, "FaceLibConfig");

            return Newtonsoft.Json.JsonConvert.DeserializeObject<FaceLibResult>(szResponse);
        }

        #region

        public RunStatusInfo fnGetRunStatus(RunStatusCon clRunStatusCon)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(clRunStatusCon);

            var szResult = fnSendContentWithRecvJson(jsonCmd, "getRunStatus");

            var runStatus = Newtonsoft.Json.JsonConvert.DeserializeObject<RunStatusInfo>(szResult);

            return runStatus;
        }
        #endregion

        #region Blacklist

        public List<LicenseStatus> fnAddBlackList(UpLoadBlackList clBlackList)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(clBlackList);

            var szResult = fnSendContentWithRecvJson(jsonCmd, "addBlackList");

            // The reply is expected to be a JSON array of LicenseStatus objects.
            var licenseStatus = Newtonsoft.Json.JsonConvert.DeserializeObject<List<LicenseStatus>>(szResult);

            return licenseStatus;
        }

        public void fnDeleteBlackList(BlackList clDeleteList)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(clDeleteList);

            fnSendContentWithRecvJson(jsonCmd, "deleteBlackList");
        }

        public DataTable fnSearchBlackList(string szBlackListName)
        {
           // The name is sent as raw <content> text, not as JSON. The reply becomes a DataTable
           // whose columns follow the property names of the JSON objects.
           string szJson = fnSendContentWithRecvJson(szBlackListName, "searchBlackList");

            if (szJson != null)
            {
                var result=Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(szJson);
                return result;
            }

            return null;
        }

        /// <summary>
        /// 获取黑名单列表
        /// </summary>
        /// <returns></returns>
        public DataTable fnSearchBlackListName()
        {
            string szJson = fnSendContentWithRecvJson(null, "searchBlackListName");

            DataTable table = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(szJson);

            // The decoding loop runs only when deserialisation produced a table.
            if (table != null)
            {
                foreach (DataRow clRow in table.Rows)
                {
                    // Names arrive as Base64 of UTF-8 bytes and are decoded in place; for example
                    // "QUI=" becomes "AB". Every row needs a BlackListName column holding valid
                    // Base64, or this line throws.
                    clRow["BlackListName"] = System.Text.Encoding.UTF8.GetString(
                        Convert.FromBase64String((clRow["BlackListName"].ToString())));
                }
            }

            return table;
        }
        /// <summary>
        /// 修改黑名单
        /// </summary>
        /// <param name="clBlName"></param>
        public void fnChangeBlackListName(BlackListName clBlName)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(clBlName);

            fnSendContentWithRecvJson(jsonCmd, "changeBlackListName");
        }
        #endregion


        #region Police info
        /// <summary>
        /// 向媒体库添加布控人员信息
        /// </summary>
        /// <param name="clPoliceInfo"></param>
        public void fnAddPoliceInfo(UploadPoliceInfo clPoliceInfo)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(clPoliceInfo);

            // Add, edit and delete all send the whole UploadPoliceInfo object and ignore the
            // reply; only the command name tells the service which action to take.
            fnSendContentWithRecvJson(jsonCmd, "addPoliceInfo");
        }

        /// <summary>
        /// 根据ID修改布控人员信息
        /// </summary>
        /// <param name="clPoliceInfo"></param>
        public void fnEditPoliceInfo(UploadPoliceInfo clPoliceInfo)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(clPoliceInfo);

            fnSendContentWithRecvJson(jsonCmd, "editPoliceInfo");
        }

        /// <summary>
        /// 根据ID删除布控人员信息
        /// </summary>
        /// <param name="clPoliceInfo"></param>
        public void fnDeletePoliceInfo(UploadPoliceInfo clPoliceInfo)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(clPoliceInfo);

            fnSendContentWithRecvJson(jsonCmd, "deletePoliceInfo");
        }

        /// <summary>
        /// 查询媒体库所有的布控人员和分组信息
        /// </summary>
        /// <returns></returns>
        public DataTable fnSearchPoliceInfo()
        {
            string szJson = fnSendContentWithRecvJson(null, "searchPoliceInfo");

            if (szJson != null)
            {
                // Columns of the returned table follow the property names of the JSON objects in
                // the reply.
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(szJson);
                return result;
            }

            return null;
        }

        #endregion

        #region Police group
        /// <summary>
        /// 查询媒体库的所有布控人员分组信息
        /// </summary>
        public DataTable fnSearchPoliceGroup()
        {
            string szJson = fnSendContentWithRecvJson(null, "searchPoliceGroup");

            DataTable table = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(szJson);

            if (table != null)
            {
                foreach (DataRow clRow in table.Rows)
                {
                    // Uses the same in-place Base64 and UTF-8 decoding as the blacklist names,
                    // here on the GroupName column.
                    clRow["GroupName"] = System.Text.Encoding.UTF8.GetString(
                        Convert.FromBase64String((clRow["GroupName"].ToString())));
                }
            }

            return table;
        }

        public void fnChangePoliceGroup(PoliceGroup clGroup)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(clGroup);

            fnSendContentWithRecvJson(jsonCmd, "changePoliceGroup");

        }

        public void fnAddPoliceGroup(PoliceGroup clGroup)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(clGroup);

            fnSendContentWithRecvJson(jsonCmd, "addPoliceGroup");
        }

        public void fndeletePoliceGroup(PoliceGroup clGroup)
        {
            var jsonCmd = Newtonsoft.Json.JsonConvert.SerializeObject(clGroup);

            fnSendContentWithRecvJson(jsonCmd, "deletePoliceGroup");
        }
        #endregion

        #region XML package

        public string fnSendContentWithRecv(
            DorderixDeviceInfo deviceInfo, string szCommand)
        {
            // Unlike the JSON calls, these return the raw reply XML, which the caller parses with
            // fnGetResponse or fnGetResponseStatus.
            string szRequest = fnGetRequest(deviceInfo, szCommand);
            return SendContentWithRecv(szRequest);
        }
        public string fnSendContentWithRecv(
            List<DorderixDeviceInfo> lstDeviceInfo, string szCommand)
        {
            // Device-list requests also carry, for each device, a user name and an encrypted
            // password.
            string szRequest = fnGetRequest(lstDeviceInfo, szCommand);
            return SendContentWithRecv(szRequest);
        }

        public RunStatus fnGetResponseStatus(string szXmlResponse,
            string szCommand)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(szXmlResponse);

            // Only two commands map to a node path; for any other command szNodePath stays empty.
            string szNodePath="";
            if(szCommand.Equals("getMetadataRun"))
            {
                szNodePath = "Response/MetadataRun/metadataRunStatus";
            }
            else if(szCommand.Equals("getAlarmRun"))
            {
                szNodePath = "Response/AlarmRun/alarmRunStatus";
            }

            string szStatus = "";
            XmlNode node = xmlDoc.SelectSingleNode(szNodePath);
            if(node!=null)
            {
                szStatus = node.InnerText;
            }
            // A missing node leaves szStatus empty, and Enum.Parse then throws ArgumentException.
            return (RunStatus)Enum.Parse(typeof(RunStatus), szStatus);
        }

        public List<DorderixDeviceInfo> fnGetResponse(string szXmlResponse)
        {
            List<DorderixDeviceInfo> lstDeviceInfo = new List<DorderixDeviceInfo>();
            
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(szXmlResponse);

            // LoadXml drops whitespace-only text by default, so the Item indexes count elements
            // even when the reply is indented.
            XmlNode rootNode = xmlDoc.SelectSingleNode("Response");
            var nodes = rootNode.ChildNodes;
            // The first child's text selects the layout; any unlisted value, such as "fail" from a
            // failed reply, returns an empty list.
            string typeString = nodes.Item(0).InnerText;

            if(typeString.Equals("metadataConfig"))
            {
                // Each device is read by position: IP, port, then a channel list whose entries
                // hold the channel number, the status word and the server port.
                XmlNodeList deviceNodes = nodes.Item(1).ChildNodes;
                foreach(XmlNode deviceNode in deviceNodes)
                {
                    XmlNodeList deviceItemNodes = deviceNode.ChildNodes;
                    DorderixDeviceInfo deviceInfo = new DorderixDeviceInfo();
                    deviceInfo.m_szIP = deviceItemNodes.Item(0).InnerText;
                    deviceInfo.m_iPort = Convert.ToInt32(deviceItemNodes.Item(1).InnerText);

                    XmlNodeList channelNodes = deviceItemNodes.Item(2).ChildNodes;
                    foreach(XmlNode channelNode in channelNodes)
                    {
                        XmlNodeList channelItemNodes = channelNode.ChildNodes;
                        DorderixChannel channel = new DorderixChannel();
                        channel.m_iChannel = Convert.ToInt32(channelItemNodes.Item(0).InnerText);
                        // Only the exact word "open" counts as true; any other text, such as
                        // "close", is false.
                        channel.m_bStatus = channelItemNodes.Item(1).InnerText.Equals("open");
                        channel.m_iServerPort = Convert.ToInt32(channelItemNodes.Item(2).InnerText);

                        deviceInfo.m_lstChannels.Add(channel);
                    }
                    // Each parsed device is a new object, so the caller's list is untouched;
                    // Exchange copies the values across by IP and port.
                    lstDeviceInfo.Add(deviceInfo);
                }
            }
            else if(typeString.Equals("alarmConfig"))
            {
                XmlNodeList deviceNodes = nodes.Item(1).ChildNodes;
                foreach (XmlNode deviceNode in deviceNodes)
                {
                    XmlNodeList deviceItemNodes = deviceNode.ChildNodes;
                    DorderixDeviceInfo deviceInfo = new DorderixDeviceInfo();
                    deviceInfo.m_szIP = deviceItemNodes.Item(0).InnerText;
                    deviceInfo.m_iPort = Convert.ToInt32(deviceItemNodes.Item(1).InnerText);
                    // Alarm replies carry the IP, port and alarm status, with no channel list.
                    deviceInfo.m_bAlarmStatus = deviceItemNodes.Item(2).InnerText.Equals("open");
                    

                    lstDeviceInfo.Add(deviceInfo);
                }

            }
            else if (typeString.Equals("getServerStatus"))
            {
                // The getServerStatus layout puts the alarm status third and the channel list
                // fourth, so its channel list sits one index later than in metadataConfig.
                XmlNodeList deviceNodes = nodes.Item(1).ChildNodes;
                foreach (XmlNode deviceNode in deviceNodes)
                {
                    XmlNodeList deviceItemNodes = deviceNode.ChildNodes;
                    DorderixDeviceInfo deviceInfo = new DorderixDeviceInfo();
                    deviceInfo.m_szIP = deviceItemNodes.Item(0).InnerText;
                    deviceInfo.m_iPort = Convert.ToInt32(deviceItemNodes.Item(1).InnerText);
                    deviceInfo.m_bAlarmStatus = deviceItemNodes.Item(2).InnerText.Equals("open");

                    XmlNodeList channelNodes = deviceItemNodes.Item(3).ChildNodes;
                    foreach (XmlNode channelNode in channelNodes)
                    {
                        XmlNodeList channelItemNodes = channelNode.ChildNodes;
                        DorderixChannel channel = new DorderixChannel();
                        channel.m_iChannel = Convert.ToInt32(channelItemNodes.Item(0).InnerText);
                        channel.m_bStatus = channelItemNodes.Item(1).InnerText.Equals("open");
                        channel.m_iServerPort = Convert.ToInt32(channelItemNodes.Item(2).InnerText);

                        deviceInfo.m_lstChannels.Add(channel);
                    }

                    lstDeviceInfo.Add(deviceInfo);
                }

                XmlNodeList uploadTypeNodes = nodes.Item(2).ChildNodes;
            }

            // Ports and channel numbers go through Convert.ToInt32, so a non-numeric value throws
            // out of this method.
            return lstDeviceInfo;
        }

        /// <summary>
        /// Writes
        /// &lt;Request&gt;&lt;command/&gt;&lt;Device&gt;&lt;IP/&gt;&lt;port/&gt;&lt;/Device&gt;&lt;/Request&gt;,
        /// adding &lt;channelNum&gt; only for getMetadataRun.
        /// </summary>
        public string fnGetRequest(DorderixDeviceInfo deviceInfo, string szCommand)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xmlRoot = xmlDoc.CreateElement("Request");
            xmlDoc.AppendChild(xmlRoot);

            XmlElement xmlCommand = xmlDoc.CreateElement("command");
            xmlCommand.InnerText = szCommand;
            xmlRoot.AppendChild(xmlCommand);

            XmlElement xmlDevice = xmlDoc.CreateElement("Device");
            xmlRoot.AppendChild(xmlDevice);

            XmlElement xmlDeviceIP = xmlDoc.CreateElement("IP");
            xmlDeviceIP.InnerText = deviceInfo.m_szIP;
            xmlDevice.AppendChild(xmlDeviceIP);
            
            XmlElement xmlPort = xmlDoc.CreateElement("port");
            xmlPort.InnerText = deviceInfo.m_iPort.ToString();
            xmlDevice.AppendChild(xmlPort);

            if (szCommand.Equals("getMetadataRun"))
            {
                XmlElement xmlChannel = xmlDoc.CreateElement("channelNum");
                // getMetadataRun needs at least one entry in m_lstChannels; only the first
                // channel's number is sent.
                xmlChannel.InnerText = deviceInfo.m_lstChannels[0].m_iChannel.ToString();
                xmlDevice.AppendChild(xmlChannel);
            }
            
            return ConvertXmlToString(xmlDoc);
        }

        private string fnGetRequest(
            List<DorderixDeviceInfo> lstDeviceInfo, string szCommand)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xmlRoot = xmlDoc.CreateElement("Request");
            xmlDoc.AppendChild(xmlRoot);

            XmlElement xmlCommand = xmlDoc.CreateElement("command");
            xmlCommand.InnerText = szCommand;
            xmlRoot.AppendChild(xmlCommand);

            XmlElement xmlDeviceList = xmlDoc.CreateElement("DeviceList");
            xmlRoot.AppendChild(xmlDeviceList);

            // An empty list still yields a request with an empty <DeviceList>.
            foreach (DorderixDeviceInfo clDevice in lstDeviceInfo)
            {
                XmlElement XmlDevice = xmlDoc.CreateElement("Device");
                xmlDeviceList.AppendChild(XmlDevice);

                XmlElement xmlDeviceIP = xmlDoc.CreateElement("IP");
                xmlDeviceIP.InnerText = clDevice.m_szIP;
                XmlDevice.AppendChild(xmlDeviceIP);

                XmlElement xmlDevicePort = xmlDoc.CreateElement("port");
                xmlDevicePort.InnerText = clDevice.m_iPort.ToString();
                XmlDevice.AppendChild(xmlDevicePort);

                XmlElement xmlDeviceUserName = xmlDoc.CreateElement("userName");
                xmlDeviceUserName.InnerText = clDevice.m_szUserName;
                XmlDevice.AppendChild(xmlDeviceUserName);

                XmlElement xmlDevicePassWord = xmlDoc.CreateElement("password");
                // The password is passed through AESHelper.EncryptAes before it is written.
                xmlDevicePassWord.InnerText =
                    AESHelper.EncryptAes(clDevice.m_szPWD);
                XmlDevice.AppendChild(xmlDevicePassWord);

                // Each of these three commands adds its own per-device block; any other command
                // sends only the address and credentials.
                switch (szCommand)
                {
                    case "metadataConfig":
                        XmlDevice.AppendChild(fnGetMetaDataChannel(xmlDoc, clDevice));
                        break;
                    case "alarmConfig":
                        XmlElement xmlDeviceAlarm = xmlDoc.CreateElement("alarmStatus");
                        // Writes "open" or "close", the same words fnGetResponse reads back.
                        xmlDeviceAlarm.InnerText = clDevice.m_bAlarmStatus ?
                            "open" : "close";
                        XmlDevice.AppendChild(xmlDeviceAlarm);
                        break;
                    case "getServerStatus":
                        XmlDevice.AppendChild(fnGetServerStatus(xmlDoc, clDevice));
                        break;
                    default:
                        break;
                }

                
            }
            return ConvertXmlToString(xmlDoc);
        }
        private XmlElement fnGetMetaDataChannel(
            XmlDocument xmlDoc, DorderixDeviceInfo deviceInfo)
        {
            // Each channel becomes a <channel> holding the number, the "open" or "close" status
            // and the server port, in the order fnGetResponse reads them.
            XmlElement xlmChannelList = xmlDoc.CreateElement("ChannelList");

            foreach (DorderixChannel clChannel in deviceInfo.m_lstChannels)
            {
                XmlElement XmlChannel = xmlDoc.CreateElement("channel");
                xlmChannelList.AppendChild(XmlChannel);

                XmlElement xmlChannelNum = xmlDoc.CreateElement("channelNum");
                // Concatenating with "" turns the int into its decimal text, as ToString would.
                xmlChannelNum.InnerText = ""+clChannel.m_iChannel;
                XmlChannel.AppendChild(xmlChannelNum);

                XmlElement xmlChannelStatus = xmlDoc.CreateElement("metadataStatus");
                xmlChannelStatus.InnerText = clChannel.m_bStatus ? "open" : "close";
                XmlChannel.AppendChild(xmlChannelStatus);

                XmlElement xmlChannelPort= xmlDoc.CreateElement("metadataPort");
                xmlChannelPort.InnerText = "" + clChannel.m_iServerPort;
                XmlChannel.AppendChild(xmlChannelPort);
            }

            return xlmChannelList;
        }

        private XmlElement fnGetServerStatus(
            XmlDocument xmlDoc, DorderixDeviceInfo deviceInfo)
        {
            // Unlike fnGetMetaDataChannel, this sends no status or port, only the channel number
            // and its FQID.
            XmlElement xlmChannelList = xmlDoc.CreateElement("ChannelList");

            foreach (DorderixChannel clChannel in deviceInfo.m_lstChannels)
            {
                XmlElement XmlChannel = xmlDoc.CreateElement("channel");
                xlmChannelList.AppendChild(XmlChannel);

                XmlElement xmlChannelNum = xmlDoc.CreateElement("channelNum");
                xmlChannelNum.InnerText = "" + clChannel.m_iChannel;
                XmlChannel.AppendChild(xmlChannelNum);

                XmlElement xmlChannelFQID = xmlDoc.CreateElement("ChannelFQID");
                // m_FQID must be set; the DorderixChannel constructor leaves it null.
                string szChannelFQID  = clChannel.m_FQID.ToXmlNode().OuterXml;
                // The FQID is serialised to its XML form and then encrypted, so the element holds
                // whatever string EncryptAes returns.
                szChannelFQID = AESHelper.EncryptAes(szChannelFQID);
                xmlChannelFQID.InnerText = szChannelFQID;
                XmlChannel.AppendChild(xmlChannelFQID);
            }

            return xlmChannelList;
        }

        #endregion
    }
}
