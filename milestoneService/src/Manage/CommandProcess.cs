/*
 * Handles the service's management commands for devices, channels, face library, blacklists and
 * police data. Each public method takes the shared in-memory device list and, for most commands, a
 * JSON request string, reads or changes device and channel state, and returns an XML reply built
 * by fnPackResponseHead. Count methods return a plain number as content, list methods page a
 * filtered collection by the request's start index and count, and set methods apply per-ID
 * changes, persist them through ExchangeSqlite and then call the matching Sync method. The Sync
 * methods compare the requested flag with what is running under a per-device or per-channel lock,
 * then start or stop the service on a new thread, so a set command replies before that work has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using milestoneService.Module;
using Newtonsoft.Json;
using VideoOS.Platform;
using milestoneService.Include;

namespace milestoneService.Manage
{
    /// <summary>
    /// Holds no state of its own: everything it reads or changes lives in the device and channel
    /// objects passed in and in the SQLite and chat helpers it calls.
    /// </summary>
    class CommandProcess
    {
        /// <summary>
        /// Counts the channels of every non-gateway device, including channels whose ID is empty,
        /// which fnMetadataConfig leaves out. Example: devices with 4 and 2 channels plus a gateway
        /// with 8 give "6", even if one of those six has an empty ID and so is not listed.
        /// </summary>
        public static string fnGetMetadataNum(List<DorderixDeviceSDKInfo> lstDeviceInfo)
        {
            int iCount = 0;
            foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
            {
                if (!miDorderixDeviceSDKInfo.m_bDorderixGateWay)
                    iCount += miDorderixDeviceSDKInfo.m_lstChannel.Count;
            }
            // Concatenating with "" turns the integer into its decimal text, which becomes the
            // content element of the reply.
            return fnPackResponseHead(iCount + "", ResponseStatus.Success);
        }

        /// <summary>
        /// Counts one per non-gateway device, however many channels it has, which matches the
        /// number of rows fnAlarmConfig can list.
        /// </summary>
        public static string fnGetAlarmNum(List<DorderixDeviceSDKInfo> lstDeviceInfo)
        {
            int iCount = 0;
            foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
            {
                if (!miDorderixDeviceSDKInfo.m_bDorderixGateWay)
                    iCount++;
            }
            return fnPackResponseHead(iCount + "", ResponseStatus.Success);
        }

        /// <summary>
        /// Uses the same rule as fnGetAlarmNum and does not check m_bANPRAbity; fnANPRConfig also
        /// lists every non-gateway device, so this count matches its full list length.
        /// </summary>
        public static string fnGetANPRNum(List<DorderixDeviceSDKInfo> lstDeviceInfo)
        {
            int iCount = 0;
            foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
            {
                if (!miDorderixDeviceSDKInfo.m_bDorderixGateWay)
                    iCount++;
            }
            return fnPackResponseHead(iCount + "", ResponseStatus.Success);
        }

        /// <summary>
        /// Counts every device whose m_bFaceAbity is set, gateways included, whereas fnFaceConfig
        /// lists only non-gateway devices with that flag.
        /// </summary>
        public static string fnGetFaceNum(List<DorderixDeviceSDKInfo> lstDeviceInfo)
        {
            int iCount = 0;
            foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
            {
                if (miDorderixDeviceSDKInfo.m_bFaceAbity)
                    iCount++;
            }
            return fnPackResponseHead(iCount + "", ResponseStatus.Success);
        }
        #region MetadataConfigure
        /// <summary>
        /// Flattens every channel of every non-gateway device into one MetadataInfo row that
        /// carries the device's IP and port next to the channel fields, then returns one page of
        /// those rows in device order.
        /// </summary>
        public static string fnMetadataConfig(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            ListCondition miListCondition = JsonConvert.DeserializeObject<ListCondition>(szJson);
            List<MetadataInfo> lstMetadataInfo = new List<MetadataInfo>();
            foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
            {
                if (!miDorderixDeviceSDKInfo.m_bDorderixGateWay)
                {
                    foreach (DorderixChannel miDorderixChannel in miDorderixDeviceSDKInfo.m_lstChannel)
                    {
                        // Channels without an ID are left out here and in the metadata branch of
                        // fnGetRunStatus, so they can be neither listed nor queried.
                        if (miDorderixChannel.m_iID == "")
                            continue;
                        MetadataInfo miMetadataInfo = new MetadataInfo();
                        miMetadataInfo.m_iID = miDorderixChannel.m_iID;
                        miMetadataInfo.m_szIP = miDorderixDeviceSDKInfo.m_szIP;
                        miMetadataInfo.m_szPort = miDorderixDeviceSDKInfo.m_iPort;
                        miMetadataInfo.m_szName = miDorderixChannel.m_szName;
                        miMetadataInfo.m_iChannelNum = miDorderixChannel.m_iChannel;
                        miMetadataInfo.m_bMetadataStatus = miDorderixChannel.m_bMetadataStatus;
                        miMetadataInfo.m_iMetadataPort = miDorderixChannel.m_iServerPort;
                        miMetadataInfo.m_bAbilty = miDorderixChannel.m_bMetadataAbility;
                        miMetadataInfo.m_szStatus = miDorderixChannel.m_szStatus;
                        // The run status is read at the moment of the call, so it shows Enabling
                        // or Disabling while a thread started by fnSyncMetadata is still working.
                        miMetadataInfo.m_emRunStatus = miDorderixChannel.fnGetMetadataRunStatus();
                        lstMetadataInfo.Add(miMetadataInfo);
                    }

                }
            }
            List<MetadataInfo> lstRetMetadataInfo = new List<MetadataInfo>();
            // Takes up to m_iNum rows starting at m_iIndex and skips positions past the end.
            // Example: 7 rows, index 5, num 4 gives i = 0..3, positions 5 and 6 added, 7 and 8
            // skipped, so two rows are returned.
            for (int i = 0; i < miListCondition.m_iNum; i++)
            {
                if ((i + miListCondition.m_iIndex) < lstMetadataInfo.Count)
                {
                    lstRetMetadataInfo.Add(lstMetadataInfo[i + miListCondition.m_iIndex]);
                }
            }
            // An empty page serializes as an empty JSON array, so the client receives "[]" rather
            // than no content.
            string szRetContent = JsonConvert.SerializeObject(lstRetMetadataInfo);
            return fnPackResponseHead(szRetContent, ResponseStatus.Success);
        }


        /// <summary>
        /// Each requested ID is compared with every channel of every device, gateways included, so
        /// a duplicated ID in the request or among channels applies the change to each match; IDs
        /// that match nothing are ignored.
        /// </summary>
        public static string fnMetadataSet(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            List<SetRunStatus> lstRunStatus = JsonConvert.DeserializeObject<List<SetRunStatus>>(szJson);
            ExchangeSqlite miExchangeSqlite = new ExchangeSqlite();
            foreach (SetRunStatus miSetRunStatus in lstRunStatus)
            {
                foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
                {
                    foreach (DorderixChannel miDorderixChannel in miDorderixDeviceSDKInfo.m_lstChannel)
                    {
                        if (miSetRunStatus.m_szID.Equals(miDorderixChannel.m_iID))
                        {
                            // The port is always overwritten, even on channels without metadata
                            // ability, before the status check below.
                            miDorderixChannel.m_iServerPort = miSetRunStatus.m_iPort;
                            // Without metadata ability the requested status is dropped and the
                            // stored flag stays as it was; fnSyncMetadata also refuses to start
                            // without the ability.
                            if (miDorderixChannel.m_bMetadataAbility)
                            {
                                miDorderixChannel.m_bMetadataStatus = miSetRunStatus.m_bStatus;
                            }
                            // Persisting comes before the sync call, so the stored state already
                            // reflects the request while the service start or stop is still
                            // running on its thread.
                            miExchangeSqlite.ChangeMetadataStatus(miDorderixChannel);
                            fnSyncMetadata(miDorderixChannel, miDorderixDeviceSDKInfo.m_szIP, miDorderixDeviceSDKInfo.m_iPort, miDorderixDeviceSDKInfo.m_szUserName, miDorderixDeviceSDKInfo.m_szPWD);
                        }
                    }
                }
            }
            // A null content leaves the reply with only the status element.
            return fnPackResponseHead(null, ResponseStatus.Success);
        }
        #endregion

        #region Alarm Configure
        /// <summary>
        /// Matches requested IDs against device IDs rather than channel IDs, sets the device-level
        /// alarm flag, persists it and lets fnSyncAlarm start or stop the alarm service; unmatched
        /// IDs are silently skipped.
        /// </summary>
        public static string fnAlarmSet(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            List<SetRunStatus> lstRunStatus = JsonConvert.DeserializeObject<List<SetRunStatus>>(szJson);
            ExchangeSqlite miExchangeSqlite = new ExchangeSqlite();
            foreach (SetRunStatus miSetRunStatus in lstRunStatus)
            {
                foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
                {
                    if (miSetRunStatus.m_szID.Equals(miDorderixDeviceSDKInfo.m_iID))
                    {
                        miDorderixDeviceSDKInfo.m_bAlarmStatus = miSetRunStatus.m_bStatus;
                        miExchangeSqlite.ChangeAlarmStatus(miDorderixDeviceSDKInfo);
                        fnSyncAlarm(miDorderixDeviceSDKInfo);
                    }
                }
            }
            return fnPackResponseHead(null, ResponseStatus.Success);
        }

        /// <summary>
        /// Sets the ANPR receive flag through the device's own setter and overwrites the SDK port
        /// before persisting, so fnSyncANPR starts the receiver with the port from this request.
        /// </summary>
        public static string fnANPRSet(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            List<SetRunStatus> lstRunStatus = JsonConvert.DeserializeObject<List<SetRunStatus>>(szJson);
            ExchangeSqlite miExchangeSqlite = new ExchangeSqlite();
            foreach (SetRunStatus miSetRunStatus in lstRunStatus)
            {
                foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
                {
                    if (miSetRunStatus.m_szID.Equals(miDorderixDeviceSDKInfo.m_iID))
                    {
                        miDorderixDeviceSDKInfo.fnSetRecvANPRAlarmFlag(miSetRunStatus.m_bStatus);
                        miDorderixDeviceSDKInfo.m_iSDKPort = miSetRunStatus.m_iPort;
                        miExchangeSqlite.ChangeANPRStatus(miDorderixDeviceSDKInfo);
                        fnSyncANPR(miDorderixDeviceSDKInfo);
                    }
                }
            }
            return fnPackResponseHead(null, ResponseStatus.Success);
        }

        /// <summary>
        /// Logs in to the face library host given in the request and records that host with
        /// MipDriverExchange, marked Enabled when login succeeds and Disabled when it returns
        /// false. iSucc is 1 on success and 2 on failure.
        /// </summary>
        public static string fnFaceLibSet(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            FaceLibInfo miFaceLibInfo = JsonConvert.DeserializeObject<FaceLibInfo>(szJson);
            FaceLibResult miFaceLibResult = new FaceLibResult();
            Common.LogHelper.WriteLog(typeof(CommandProcess),"FaceLibSet");
            // The host details are filled in before login so both outcomes store the same IP, port
            // and credentials, and fnFaceLibConfig later echoes back what was entered.
            DorderixDeviceInfo itemDorderixDeviceInfo = new DorderixDeviceInfo();
            itemDorderixDeviceInfo.m_szIP = miFaceLibInfo.ip;
            itemDorderixDeviceInfo.m_iPort = miFaceLibInfo.iPort;
            itemDorderixDeviceInfo.m_szUserName = miFaceLibInfo.userName;
            itemDorderixDeviceInfo.m_szPWD = miFaceLibInfo.password;
            try
            {
                bool bResult = ExchangeWithDevice.ISAPI_Login(miFaceLibInfo);
                if (!bResult)
                {
                    // A failed login still stores the host, marked Disabled, so the entered values
                    // survive and fnFaceLibConfig reports iSucc 2 for them.
                    miFaceLibResult.iSucc = 2;
                    string szRetContent = JsonConvert.SerializeObject(miFaceLibResult);
                    itemDorderixDeviceInfo.m_RunStatus = RunStatus.Disabled;
                    MipDriverExchange.fnSetFaceLibDeviceInfo(itemDorderixDeviceInfo);
                    return fnPackResponseHead(szRetContent, ResponseStatus.Success);
                }
                else
                {
                    itemDorderixDeviceInfo.m_RunStatus = RunStatus.Enabled;
                    MipDriverExchange.fnSetFaceLibDeviceInfo(itemDorderixDeviceInfo);
                    miFaceLibResult.iSucc = 1;
                    string szRetContent = JsonConvert.SerializeObject(miFaceLibResult);
                    return fnPackResponseHead(szRetContent, ResponseStatus.Success);
                }
            }
            catch (Exception e)
            {
                // An exception from login or from storing skips the remaining steps, and the reply
                // still carries Success status with iSucc 2, so clients must read iSucc rather
                // than the status element to tell the outcome.
                Common.LogHelper.WriteLog(typeof(CommandProcess),e.ToString());
                miFaceLibResult.iSucc = 2;
                string szRetContent = JsonConvert.SerializeObject(miFaceLibResult);
                return fnPackResponseHead(szRetContent, ResponseStatus.Success);
            }

        }

        /// <summary>
        /// Lists non-gateway devices that have face ability, then pages them like fnMetadataConfig.
        /// The empty catch drops a device whose fields throw while being read, so one faulty device
        /// shortens the list instead of failing the command.
        /// </summary>
        public static string fnFaceConfig(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            ListCondition miListCondition = JsonConvert.DeserializeObject<ListCondition>(szJson);
            List<FaceClass> lstFaceClass = new List<FaceClass>();
            foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
            {
                if (!miDorderixDeviceSDKInfo.m_bDorderixGateWay)
                {
                    try
                    {
                        FaceClass miFaceClass = new FaceClass();
                        miFaceClass.m_iID = miDorderixDeviceSDKInfo.m_iID;
                        miFaceClass.m_szIP = miDorderixDeviceSDKInfo.m_szIP;
                        miFaceClass.m_iSDKPort = miDorderixDeviceSDKInfo.m_iSDKPort;
                        miFaceClass.m_bFaceStatus = miDorderixDeviceSDKInfo.fnGetRecvFaceAlarmFlag();
                        // Devices without channels leave m_szDeviceStatus at its default;
                        // otherwise the first channel's status stands for the whole device.
                        if (miDorderixDeviceSDKInfo.m_lstChannel.Count > 0)
                            miFaceClass.m_szDeviceStatus = miDorderixDeviceSDKInfo.m_lstChannel[0].m_szStatus;
                        miFaceClass.m_bFaceAbility = miDorderixDeviceSDKInfo.m_bFaceAbity;
                        // The run status comes from the FaceAlarm type only, whereas
                        // fnGetRunStatus with type index 3 reports FaceSnap.
                        miFaceClass.m_emRunStatus = miDorderixDeviceSDKInfo.fnGetAlarmTypeRunStatus((int)GeneralAlarmType.FaceAlarm);
                        // Filtering happens after the row is built, so paging indexes count only
                        // face-capable devices.
                        if (miFaceClass.m_bFaceAbility)
                            lstFaceClass.Add(miFaceClass);
                    }
                    catch { }
                }
            }
            List<FaceClass> lstRetFaceClass = new List<FaceClass>();
            for (int i = 0; i < miListCondition.m_iNum; i++)
            {
                if ((i + miListCondition.m_iIndex) < lstFaceClass.Count)
                {
                    lstRetFaceClass.Add(lstFaceClass[i + miListCondition.m_iIndex]);
                }
            }
            string szRetContent = JsonConvert.SerializeObject(lstRetFaceClass);
            return fnPackResponseHead(szRetContent, ResponseStatus.Success);
        }

        /// <summary>
        /// Stores an empty host with port 0 and Disabled status, so a later fnFaceLibConfig returns
        /// blank fields with iSucc 2. The "" content yields an empty content element, unlike null,
        /// which omits it.
        /// </summary>
        public static string fnFaceLibClear()
        {
            DorderixDeviceInfo miDorderixDeviceInfo = new DorderixDeviceInfo();
            miDorderixDeviceInfo.m_iPort = 0;
            miDorderixDeviceInfo.m_RunStatus = RunStatus.Disabled;
            miDorderixDeviceInfo.m_szPWD = "";
            miDorderixDeviceInfo.m_szUserName = "";
            miDorderixDeviceInfo.m_szIP = "";
            MipDriverExchange.fnSetFaceLibDeviceInfo(miDorderixDeviceInfo);
            return fnPackResponseHead("", ResponseStatus.Success);
        }

        /// <summary>
        /// Same flow as fnANPRSet but for the face receive flag: set the flag, overwrite the SDK
        /// port, persist, then let fnSyncFace start or stop both face alarm types.
        /// </summary>
        public static string fnFaceSet(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            List<SetRunStatus> lstRunStatus = JsonConvert.DeserializeObject<List<SetRunStatus>>(szJson);
            ExchangeSqlite miExchangeSqlite = new ExchangeSqlite();
            foreach (SetRunStatus miSetRunStatus in lstRunStatus)
            {
                foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
                {
                    if (miSetRunStatus.m_szID.Equals(miDorderixDeviceSDKInfo.m_iID))
                    {
                        miDorderixDeviceSDKInfo.fnSetRecvFaceAlarmFlag(miSetRunStatus.m_bStatus);
                        miDorderixDeviceSDKInfo.m_iSDKPort = miSetRunStatus.m_iPort;
                        miExchangeSqlite.ChangeFaceStatus(miDorderixDeviceSDKInfo);
                        fnSyncFace(miDorderixDeviceSDKInfo);
                    }
                }
            }
            return fnPackResponseHead(null, ResponseStatus.Success);
        }

        /// <summary>
        /// Reports the stored face library host. iSucc is 1 only when its status is Enabled;
        /// Disabled and every other status, such as Enabling, map to 2.
        /// </summary>
        public static string fnFaceLibConfig(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            FaceLibResult miFaceLibResult = new FaceLibResult();
            DorderixDeviceInfo miDorderixDeviceInfo = MipDriverExchange.fnGetFaceLibDeviceInfo();
            miFaceLibResult.ip = miDorderixDeviceInfo.m_szIP;
            miFaceLibResult.iPort = miDorderixDeviceInfo.m_iPort;
            miFaceLibResult.userName = miDorderixDeviceInfo.m_szUserName;
            miFaceLibResult.password = miDorderixDeviceInfo.m_szPWD;
            if (miDorderixDeviceInfo.m_RunStatus == RunStatus.Disabled)
            {
                miFaceLibResult.iSucc = 2;
            }
            else if (miDorderixDeviceInfo.m_RunStatus == RunStatus.Enabled)
            {
                miFaceLibResult.iSucc = 1;
            }
            else
            {
                miFaceLibResult.iSucc = 2;
            }
            string szRetContent = JsonConvert.SerializeObject(miFaceLibResult);
            return fnPackResponseHead(szRetContent, ResponseStatus.Success);
        }

        /// <summary>
        /// Lists every non-gateway device, with or without ANPR ability; m_bANPRAbility lets the
        /// client tell them apart. Paging and the empty catch follow fnFaceConfig.
        /// </summary>
        public static string fnANPRConfig(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            ListCondition miListCondition = JsonConvert.DeserializeObject<ListCondition>(szJson);
            List<ANPRInfo> lstANPRInfo = new List<ANPRInfo>();
            foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
            {
                if (!miDorderixDeviceSDKInfo.m_bDorderixGateWay)
                {
                    try
                    {
                        ANPRInfo miANPRInfo = new ANPRInfo();
                        miANPRInfo.m_iID = miDorderixDeviceSDKInfo.m_iID;
                        miANPRInfo.m_szIP = miDorderixDeviceSDKInfo.m_szIP;
                        miANPRInfo.m_iSDKPort = miDorderixDeviceSDKInfo.m_iSDKPort;
                        miANPRInfo.m_bLPRStatus = miDorderixDeviceSDKInfo.fnGetRecvANPRAlarmFlag();
                        if (miDorderixDeviceSDKInfo.m_lstChannel.Count > 0)
                            miANPRInfo.m_szDeviceStatus = miDorderixDeviceSDKInfo.m_lstChannel[0].m_szStatus;
                        miANPRInfo.m_bANPRAbility = miDorderixDeviceSDKInfo.m_bANPRAbity;
                        // The run status is that of the SDK LPR alarm type, the same one
                        // fnSyncANPR starts and stops.
                        miANPRInfo.m_emRunStatus = miDorderixDeviceSDKInfo.fnGetAlarmTypeRunStatus((int)GeneralAlarmType.SDKLPRAlarm);
                        lstANPRInfo.Add(miANPRInfo);
                    }
                    catch { }
                }
            }
            List<ANPRInfo> lstRetANPRInfo = new List<ANPRInfo>();
            for (int i = 0; i < miListCondition.m_iNum; i++)
            {
                if ((i + miListCondition.m_iIndex) < lstANPRInfo.Count)
                {
                    lstRetANPRInfo.Add(lstANPRInfo[i + miListCondition.m_iIndex]);
                }
            }
            string szRetContent = JsonConvert.SerializeObject(lstRetANPRInfo);
            return fnPackResponseHead(szRetContent, ResponseStatus.Success);
        }

        /// <summary>
        /// Lists every non-gateway device with its device-level alarm flag and paging as in
        /// fnMetadataConfig; the port here is the device port, not the SDK port.
        /// </summary>
        public static string fnAlarmConfig(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            ListCondition miListCondition = JsonConvert.DeserializeObject<ListCondition>(szJson);
            List<AlarmInfo> lstAlarmInfo = new List<AlarmInfo>();
            foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
            {
                if (!miDorderixDeviceSDKInfo.m_bDorderixGateWay)
                {
                    try
                    {
                        AlarmInfo miAlarmInfo = new AlarmInfo();
                        miAlarmInfo.m_iID = miDorderixDeviceSDKInfo.m_iID;
                        miAlarmInfo.m_szIP = miDorderixDeviceSDKInfo.m_szIP;
                        miAlarmInfo.m_szPort = miDorderixDeviceSDKInfo.m_iPort;
                        miAlarmInfo.m_bAlarmStatus = miDorderixDeviceSDKInfo.m_bAlarmStatus;
                        if (miDorderixDeviceSDKInfo.m_lstChannel.Count > 0)
                            miAlarmInfo.m_szDeviceStatus = miDorderixDeviceSDKInfo.m_lstChannel[0].m_szStatus;
                        // Uses the same status source as type index 1 of fnGetRunStatus, so list
                        // and single query agree.
                        miAlarmInfo.m_emRunStatus = miDorderixDeviceSDKInfo.fnGetRunAlarmRunStatus();
                        lstAlarmInfo.Add(miAlarmInfo);
                    }
                    catch { }
                }
            }
            List<AlarmInfo> lstRetAlarmInfo = new List<AlarmInfo>();
            for (int i = 0; i < miListCondition.m_iNum; i++)
            {
                if ((i + miListCondition.m_iIndex) < lstAlarmInfo.Count)
                {
                    lstRetAlarmInfo.Add(lstAlarmInfo[i + miListCondition.m_iIndex]);
                }
            }
            string szRetContent = JsonConvert.SerializeObject(lstRetAlarmInfo);
            return fnPackResponseHead(szRetContent, ResponseStatus.Success);
        }

        /// <summary>
        /// Looks up one run status by ID: type index 0 searches channel IDs, 1 to 3 search device
        /// IDs for alarm, ANPR and face snap. The loops do not stop at a match, so the last match
        /// wins; with no match or another index the status keeps its default.
        /// </summary>
        public static string fnGetRunStatus(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            RunStatusCon miRunStatusCon = JsonConvert.DeserializeObject<RunStatusCon>(szJson);
            RunStatusInfo miRunStatusInfo = new RunStatusInfo();
            miRunStatusInfo.m_iID = miRunStatusCon.m_iID;
            miRunStatusInfo.m_iTypeIndex = miRunStatusCon.m_iTypeIndex;
            if (miRunStatusCon.m_iTypeIndex == 0)    //Metadata
            {
                foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
                {
                    if (!miDorderixDeviceSDKInfo.m_bDorderixGateWay)
                    {
                        foreach (DorderixChannel miDorderixChannel in miDorderixDeviceSDKInfo.m_lstChannel)
                        {
                            // Skipping empty channel IDs means a request with an empty ID can
                            // never match a channel.
                            if (miDorderixChannel.m_iID == "")
                                continue;
                            if (miDorderixChannel.m_iID.Equals(miRunStatusCon.m_iID))
                                miRunStatusInfo.m_RunStatus = miDorderixChannel.fnGetMetadataRunStatus();
                        }
                    }
                }
            }
            else if (miRunStatusCon.m_iTypeIndex == 1)   //Alarm
            {
                foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
                {
                    // Unlike the metadata branch, this and the following branches also check
                    // gateway devices.
                    if (miDorderixDeviceSDKInfo.m_iID.Equals(miRunStatusCon.m_iID))
                        miRunStatusInfo.m_RunStatus = miDorderixDeviceSDKInfo.fnGetRunAlarmRunStatus();
                }
            }
            else if (miRunStatusCon.m_iTypeIndex == 2)  //ANPR
            {
                foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
                {
                    if (miDorderixDeviceSDKInfo.m_iID.Equals(miRunStatusCon.m_iID))
                        miRunStatusInfo.m_RunStatus = miDorderixDeviceSDKInfo.fnGetAlarmTypeRunStatus((int)GeneralAlarmType.SDKLPRAlarm);
                }
            }
            else if (miRunStatusCon.m_iTypeIndex == 3)  //Face
            {
                foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
                {
                    if (miDorderixDeviceSDKInfo.m_iID.Equals(miRunStatusCon.m_iID))
                        miRunStatusInfo.m_RunStatus = miDorderixDeviceSDKInfo.fnGetAlarmTypeRunStatus((int)GeneralAlarmType.FaceSnap);
                }
            }

            string szRetContent = JsonConvert.SerializeObject(miRunStatusInfo);
            return fnPackResponseHead(szRetContent, ResponseStatus.Success);
        }
        #endregion

        #region Blacklist
        /// <summary>
        /// When m_bAppenList is true the uploaded entries are added to the named list; otherwise
        /// every entry under that list name index is deleted first, so the list ends up holding
        /// exactly the upload. The reply carries the per-entry status list that AddBlackList
        /// returns.
        /// </summary>
        public static string fnAddBlackList(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            UpLoadBlackList miAddBlackList = JsonConvert.DeserializeObject<UpLoadBlackList>(szJson);
            BlackList miBlackList = new BlackList();
            miBlackList.m_szBlackListNameIndex = miAddBlackList.m_szBlackListNameIndex;
            miBlackList.m_lstBlackList = miAddBlackList.m_lstBlackList;
            ANPRSqlite miANPRSqlite = new ANPRSqlite();
            List<LicenseStatus> lstLicenseStatus = null;
            if (miAddBlackList.m_bAppenList)
            {
                lstLicenseStatus = miANPRSqlite.AddBlackList(miBlackList);
            }
            else
            {
                // Deleting before adding is what makes the replace mode work; reversing the calls
                // would wipe the entries just added.
                miANPRSqlite.DeleteBalckListAll(miAddBlackList.m_szBlackListNameIndex);
                lstLicenseStatus = miANPRSqlite.AddBlackList(miBlackList);
            }
            // The device refresh runs after the store changes, so running devices are given the
            // updated list.
            ExchangeWithSqlite.fnUpdateBlackListRun(lstDeviceInfo);
            string szRetContent = JsonConvert.SerializeObject(lstLicenseStatus);
            return fnPackResponseHead(szRetContent, ResponseStatus.Success);
        }

        /// <summary>
        /// Removes the given entries from the store and then refreshes the devices, in the same
        /// order as fnAddBlackList.
        /// </summary>
        public static string fnDeleteBlackList(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            BlackList miBlackList = JsonConvert.DeserializeObject<BlackList>(szJson);
            ANPRSqlite miANPRSqlite = new ANPRSqlite();
            miANPRSqlite.DeleteBalckList(miBlackList);
            ExchangeWithSqlite.fnUpdateBlackListRun(lstDeviceInfo);
            return fnPackResponseHead(null, ResponseStatus.Success);
        }

        /// <summary>
        /// The request JSON is handed to the store unchanged, and its JSON answer becomes the reply
        /// content as it is.
        /// </summary>
        public static string fnSearchBlackList(string szJson)
        {
            ANPRSqlite miANPRSqlite = new ANPRSqlite();
            string szRetJson = miANPRSqlite.SearchBlackList(szJson);
            return fnPackResponseHead(szRetJson, ResponseStatus.Success);
        }

        /// <summary>
        /// Returns the stored blacklist names as JSON content.
        /// </summary>
        public static string fnSearchBlackListName()
        {
            ANPRSqlite miANPRSqlite = new ANPRSqlite();
            string szRetJson = miANPRSqlite.SearchBlackListName();
            return fnPackResponseHead(szRetJson, ResponseStatus.Success);
        }

        /// <summary>
        /// Renames a blacklist in the store and then refreshes the devices so they use the new
        /// name.
        /// </summary>
        public static string fnChangeBlackListName(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            BlackListName miBlackListName = JsonConvert.DeserializeObject<BlackListName>(szJson);
            ANPRSqlite miANPRSqlite = new ANPRSqlite();
            miANPRSqlite.ChangeBlackListName(miBlackListName);
            ExchangeWithSqlite.fnUpdateBlackListRun(lstDeviceInfo);
            return fnPackResponseHead(null, ResponseStatus.Success);
        }
        #endregion
        #region BodyCamera
        /// <summary>
        /// Stores the new police record, then resends the full police list to the chat clients.
        /// </summary>
        public static string fnAddPoliceInfo(string szJson)
        {
            UploadPoliceInfo miUploadPoliceInfo = JsonConvert.DeserializeObject<UploadPoliceInfo>(szJson);
            BodyCameraSqlite miBodyCameraSqlite = new BodyCameraSqlite();
            miBodyCameraSqlite.AddPoliceInfo(miUploadPoliceInfo);
            ExchangeByChat.fnSendClientPoliceInfo();
            return fnPackResponseHead(null, ResponseStatus.Success);
        }
        /// <summary>
        /// After editing, only the edited officer's record is pushed to chat clients, keyed by
        /// m_sPoliceID, instead of the full list.
        /// </summary>
        public static string fnEditPoliceInfo(string szJson)
        {
            UploadPoliceInfo miUploadPoliceInfo = JsonConvert.DeserializeObject<UploadPoliceInfo>(szJson);
            BodyCameraSqlite miBodyCameraSqlite = new BodyCameraSqlite();
            miBodyCameraSqlite.EditPoliceInfo(miUploadPoliceInfo);
            ExchangeByChat.fnSendClientUpdateOnePoliceInfo(miUploadPoliceInfo.m_sPoliceID);
            return fnPackResponseHead(null, ResponseStatus.Success);
        }
        /// <summary>
        /// Deletion resends the full police list, since there is no single record left to push.
        /// </summary>
        public static string fnDeletePoliceInfo(string szJson)
        {
            UploadPoliceInfo miUploadPoliceInfo = JsonConvert.DeserializeObject<UploadPoliceInfo>(szJson);
            BodyCameraSqlite miBodyCameraSqlite = new BodyCameraSqlite();
            miBodyCameraSqlite.DeletePoliceInfo(miUploadPoliceInfo);
            ExchangeByChat.fnSendClientPoliceInfo();
            return fnPackResponseHead(null, ResponseStatus.Success);
        }
        public static string fnSearchPoliceInfo()
        {
            BodyCameraSqlite miBodyCameraSqlite = new BodyCameraSqlite();
            string szRetJson = miBodyCameraSqlite.SearchPoliceInfo();
            return fnPackResponseHead(szRetJson, ResponseStatus.Success);
        }
        //下面为警员组管理
        public static string fnSearchPoliceGroup(string szJson)
        {
            // Returns all stored police group names as JSON content.
            BodyCameraSqlite miBodyCameraSqlite = new BodyCameraSqlite();
            string szRetJson = miBodyCameraSqlite.SearchGroupName();
            return fnPackResponseHead(szRetJson, ResponseStatus.Success);
        }
        /// <summary>
        /// The only method here that can reply with Fail: a deserialization or store error is
        /// logged and returned as Fail, and the chat clients are then not notified.
        /// </summary>
        public static string fnAddPoliceGroup(string szJson)
        {
            try
            {
                PoliceGroup miPoliceGroup = JsonConvert.DeserializeObject<PoliceGroup>(szJson);
                BodyCameraSqlite miBodyCameraSqlite = new BodyCameraSqlite();
                miBodyCameraSqlite.AddGroupName(miPoliceGroup);
            }
            catch (Exception e)
            {
                Common.LogHelper.WriteLog(typeof(CommandProcess),"fnAddPoliceGroup exception:" + e.ToString());
                return fnPackResponseHead(null, ResponseStatus.Fail);
            }
            ExchangeByChat.fnSendClientGroupListInfo();//添加警员组时，同步群聊客户端警员分组列表
            ExchangeByChat.fnSendClientPoliceInfo();//添加警员组时，同步警员信息通群聊客户端
            return fnPackResponseHead(null, ResponseStatus.Success);
        }
        public static string fnChangePoliceGroup(string szJson)
        {
            // Has no exception handling, so a malformed request or store error escapes to the
            // caller and no notification is sent.
            PoliceGroup miPoliceGroup = JsonConvert.DeserializeObject<PoliceGroup>(szJson);
            BodyCameraSqlite miBodyCameraSqlite = new BodyCameraSqlite();
            miBodyCameraSqlite.ChangePoliceGroupName(miPoliceGroup);
            ExchangeByChat.fnSendClientGroupListInfo();//修改警员组名称时，同步群聊客户端警员分组列表
            ExchangeByChat.fnSendClientPoliceInfo();//修改警员组名称时，同步警员信息通群聊客户端
            return fnPackResponseHead(null, ResponseStatus.Success);
        }
        public static string fnDeletePoliceGroup(string szJson)
        {
            PoliceGroup miPoliceGroup = JsonConvert.DeserializeObject<PoliceGroup>(szJson);
            BodyCameraSqlite miBodyCameraSqlite = new BodyCameraSqlite();
            // The group is found by m_szOldName, the name it currently has.
            miBodyCameraSqlite.DeletePoliceGroupName(miPoliceGroup.m_szOldName);
            ExchangeByChat.fnSendClientGroupListInfo();//删除警员组时，同步群聊客户端警员分组列表
            ExchangeByChat.fnSendClientPoliceInfo();//删除警员组时，同步警员信息通群聊客户端
            return fnPackResponseHead(null, ResponseStatus.Success);
        }
        /// <summary>
        /// Lists body cameras, taken only from gateway devices and only from channels flagged as
        /// body cameras, with the gateway's IP for each. It returns every match at once without
        /// paging.
        /// </summary>
        public static string fnBodyCameraConfig(List<DorderixDeviceSDKInfo> lstDeviceInfo, string szJson)
        {
            ListCondition miListCondition = JsonConvert.DeserializeObject<ListCondition>(szJson);
            List<BodyCameraInfo> lstBodyCameraInfo = new List<BodyCameraInfo>();
            foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
            {
                if (miDorderixDeviceSDKInfo.m_bDorderixGateWay)
                {
                    foreach (DorderixChannel miDorderixChannel in miDorderixDeviceSDKInfo.m_lstChannel)
                    {
                        if (miDorderixChannel.m_bBodyCamera)
                        {
                            BodyCameraInfo miBodyCameraInfo = new BodyCameraInfo();
                            miBodyCameraInfo.m_szDeviceStatus = miDorderixChannel.m_szStatus;
                            miBodyCameraInfo.m_szPoliceID = miDorderixChannel.m_szPoliceID;
                            miBodyCameraInfo.m_szGateWayIP = miDorderixDeviceSDKInfo.m_szIP;
                            miBodyCameraInfo.m_szCameraName = miDorderixChannel.m_szName;
                            lstBodyCameraInfo.Add(miBodyCameraInfo);
                        }
                    }
                }
            }
            string szRetContent = JsonConvert.SerializeObject(lstBodyCameraInfo);
            return fnPackResponseHead(szRetContent, ResponseStatus.Success);
        }

        /// <summary>
        /// Counts the same gateway channels that fnBodyCameraConfig lists, so the number equals
        /// that list's length.
        /// </summary>
        public static string fnGetBodyCameraNum(List<DorderixDeviceSDKInfo> lstDeviceInfo)
        {
            int iCount = 0;
            foreach (DorderixDeviceSDKInfo miDorderixDeviceSDKInfo in lstDeviceInfo)
            {
                if (miDorderixDeviceSDKInfo.m_bDorderixGateWay)
                {
                    foreach (DorderixChannel miDorderixChannel in miDorderixDeviceSDKInfo.m_lstChannel)
                    {
                        if (miDorderixChannel.m_bBodyCamera)
                            iCount++;
                    }
                }
            }
            return fnPackResponseHead(iCount + "", ResponseStatus.Success);
        }
        #endregion
        #region Sync Function
        /// <summary>
        /// Starts the alarm service when the flag is on and none exists, and stops it when the flag
        /// is off and one exists; every other combination does nothing. The lock covers only this
        /// decision and the field update, while the start or stop itself runs on a new thread after
        /// the lock is released.
        /// </summary>
        public static void fnSyncAlarm(DorderixDeviceSDKInfo deviceInfo)
        {
            try
            {
                Monitor.Enter(deviceInfo.lockerAlarm);
                if (deviceInfo.m_bAlarmStatus && (deviceInfo.m_AlarmService == null))
                {
                    // The new service is assigned and marked Enabling before its thread starts, so
                    // a second call made during startup sees a non-null service and does not start
                    // another.
                    Module.Alarm.ISAPIAlarmService alarmService = deviceInfo.m_AlarmService = new Module.Alarm.ISAPIAlarmService(0);
                    deviceInfo.m_AlarmService.fnSetRunStatus(RunStatus.Enabling);
                    ThreadStart threadStart = (() =>
                    {
                        // The closure uses the local copy, so the thread works on this instance
                        // even if the device field is changed later.
                        alarmService.fnStartAlarmWithStatus(deviceInfo.m_szIP, deviceInfo.m_iPort, deviceInfo.m_szUserName, deviceInfo.m_szPWD, deviceInfo.m_lstChannel);
                    });
                    new Thread(threadStart).Start();
                }
                else if (!deviceInfo.m_bAlarmStatus && (deviceInfo.m_AlarmService != null))
                {
                    // The local copy keeps the stop on the instance that was running. The field is
                    // cleared only after fnStopAlarmService returns on the thread, so a call made
                    // while the stop is still running sees the old service and does nothing.
                    Module.Alarm.ISAPIAlarmService alarmService = deviceInfo.m_AlarmService;
                    deviceInfo.m_AlarmService.fnSetRunStatus(RunStatus.Disabling);
                    ThreadStart threadStart = (() =>
                    {
                        alarmService.fnStopAlarmService();
                        deviceInfo.m_AlarmService = null;
                    });
                    new Thread(threadStart).Start();
                }
            }
            finally { Monitor.Exit(deviceInfo.lockerAlarm); }
        }

        /// <summary>
        /// Same start and stop pattern as fnSyncAlarm, but per channel under m_lockerMetaData.
        /// Starting also needs metadata ability, while stopping does not check it, so a running
        /// driver can always be stopped.
        /// </summary>
        public static void fnSyncMetadata(DorderixChannel channel, string szIP, int iPort, string szUserName, string szPWD)
        {
            try
            {
                Monitor.Enter(channel.m_lockerMetaData);
                if (channel.m_bMetadataStatus && channel.m_bMetadataAbility && (channel.m_fenlaNixMipDriver == null))
                {
                    MIPDriver.FenlaNixMipDriver driver = channel.m_fenlaNixMipDriver = new MIPDriver.FenlaNixMipDriver();
                    channel.m_fenlaNixMipDriver.fnSetRunStatus(RunStatus.Enabling);
                    ThreadStart threadStart = (() =>
                    {
                        // A fresh MetadataService is created on the worker thread for each start
                        // and handed to the driver with the device login details.
                        Device.MetadataService miMetadataService = new Device.MetadataService();
                        driver.fnStartMetadata(szIP, iPort, szUserName, szPWD, channel, miMetadataService);
                    });

                    new Thread(threadStart).Start();
                }
                else if (!channel.m_bMetadataStatus && (channel.m_fenlaNixMipDriver != null))
                {
                    MIPDriver.FenlaNixMipDriver driver = channel.m_fenlaNixMipDriver;
                    channel.m_fenlaNixMipDriver.fnSetRunStatus(RunStatus.Disabling);
                    ThreadStart threadStart = (() =>
                    {
                        driver.fnStopMetaData();
                        channel.m_fenlaNixMipDriver = null;
                    });
                    new Thread(threadStart).Start();
                }
            }
            finally { Monitor.Exit(channel.m_lockerMetaData); }
        }

        /// <summary>
        /// Tracks no service object: the decision comes from the receive flag and the SDK LPR run
        /// status. Any status other than Enabled, Enabling included, starts the receiver again, and
        /// a cleared flag always issues a stop even if nothing is running. deviceInfo.locker is
        /// shared with fnSyncFace, so ANPR and face decisions for one device do not interleave.
        /// </summary>
        public static void fnSyncANPR(DorderixDeviceSDKInfo deviceInfo)
        {
            try
            {
                Monitor.Enter(deviceInfo.locker);
                if (deviceInfo.fnGetRecvANPRAlarmFlag() && deviceInfo.fnGetAlarmTypeRunStatus((int)GeneralAlarmType.SDKLPRAlarm) != RunStatus.Enabled)
                {
                    ThreadStart threadStart = (() =>
                    {
                        deviceInfo.fnStartRecvSDKAlarm((int)GeneralAlarmType.SDKLPRAlarm);
                    });
                    new Thread(threadStart).Start();
                }
                else if (!deviceInfo.fnGetRecvANPRAlarmFlag())
                {
                    ThreadStart threadStart = (() =>
                    {
                        deviceInfo.fnStopRecvSDKAlarm((int)GeneralAlarmType.SDKLPRAlarm);
                    });
                    new Thread(threadStart).Start();
                }
            }
            finally { Monitor.Exit(deviceInfo.locker); }
        }

        /// <summary>
        /// When the face flag is on and either FaceAlarm or FaceSnap is not Enabled, both types are
        /// started, including one that is already running; when both are Enabled nothing happens.
        /// When the flag is off, both are stopped.
        /// </summary>
        public static void fnSyncFace(DorderixDeviceSDKInfo deviceInfo)
        {
            lock (deviceInfo.locker)
            {
                if (deviceInfo.fnGetRecvFaceAlarmFlag())
                {
                    if (deviceInfo.fnGetAlarmTypeRunStatus((int)GeneralAlarmType.FaceAlarm) != RunStatus.Enabled ||
                        deviceInfo.fnGetAlarmTypeRunStatus((int)GeneralAlarmType.FaceSnap) != RunStatus.Enabled)
                    {
                        ThreadStart threadStart = (() =>
                        {
                            deviceInfo.fnStartRecvSDKAlarm((int)GeneralAlarmType.FaceAlarm);
                            deviceInfo.fnStartRecvSDKAlarm((int)GeneralAlarmType.FaceSnap);
                        });
                        new Thread(threadStart).Start();
                        // Returning here keeps the stop check below from running after a start has
                        // been queued.
                        return;
                    }
                }
                if (!deviceInfo.fnGetRecvFaceAlarmFlag())
                {
                    ThreadStart threadStart = (() =>
                    {
                        deviceInfo.fnStopRecvSDKAlarm((int)GeneralAlarmType.FaceAlarm);
                        deviceInfo.fnStopRecvSDKAlarm((int)GeneralAlarmType.FaceSnap);
                    });
                    new Thread(threadStart).Start();
                }
            }
        }
        #endregion

        /// <summary>
        /// Builds the reply as a Response root holding a status element and, when szJson is not
        /// null, a content element. The JSON is set as element text, so characters such as &lt; and
        /// &amp; are escaped in the XML and restored by any XML parser that reads it.
        /// </summary>
        public static string fnPackResponseHead(string szJson, ResponseStatus emStatus)
        {
            XmlDocument miXmlDocument = new XmlDocument();
            XmlElement miRoot = miXmlDocument.CreateElement("Response");
            miXmlDocument.AppendChild(miRoot);

            XmlElement miStatus = miXmlDocument.CreateElement("status");
            // The status is written as the enum member name in lower case ("success", "fail"), the
            // names the client parses.
            miStatus.InnerText = emStatus.ToString().ToLowerInvariant();
            miRoot.AppendChild(miStatus);

            // Only null leaves the content element out; an empty string still adds an empty
            // content element, as fnFaceLibClear produces.
            if (szJson != null)
            {
                XmlElement miContent = miXmlDocument.CreateElement("content");
                miContent.InnerText = szJson;
                miRoot.AppendChild(miContent);
            }
            return Util.ConvertXmlToString(miXmlDocument);
        }

    }
}
