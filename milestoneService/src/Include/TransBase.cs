/*
 * Declares the data shapes the service shares: status enums, the request and reply classes the
 * client library exchanges as JSON, the JSON bodies of device HTTP calls, the login of one SDK
 * device, a counter for several threads and the binary heads of the audio relay. Apart from
 * CounterLock, the classes hold public fields only and no logic, so what a field means is set by
 * the code that reads and writes it. Because the field names and types are what goes over the
 * wire, changing one here changes the messages.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace milestoneService.Include
{
    /// <summary>Sent as a number in the JSON replies; the client's RunStatus has the same order.</summary>
    public enum RunStatus { Disabled, Enabled, Enabling, Disabling }

    /// <summary>
    /// Success is 0 and Fail is 1, by declaration order.
    /// </summary>
    public enum ResponseStatus { Success, Fail }

    /// <summary>Each value is the device SDK command code of the alarm it stands for.</summary>
    public enum GeneralAlarmType
    {
        /// <summary>
        /// Since each member's value is the SDK command code, a received command code can be cast
        /// to this enum and compared directly.
        /// </summary>
        SDKLPRAlarm = CHCNetSDK.COMM_ITS_PLATE_RESULT,
        FaceSnap = CHCNetSDK.COMM_UPLOAD_FACESNAP_RESULT,
        FaceAlarm = CHCNetSDK.COMM_SNAP_MATCH_ALARM
    }

    // Requests and replies of the client library, sent as JSON: the field names are the keys.
    public class ListCondition { public int m_iIndex; public int m_iNum; }
    public class SetRunStatus { public string m_szID; public int m_iPort; public bool m_bStatus; }
    public class MetadataInfo
    {
        public string m_iID; public string m_szIP; public int m_szPort; public string m_szName; public int m_iChannelNum;
        public bool m_bMetadataStatus; public int m_iMetadataPort; public bool m_bAbilty; public string m_szStatus; public RunStatus m_emRunStatus;
    }
    public class AlarmInfo
    {
        public string m_iID; public string m_szIP; public int m_szPort; public bool m_bAlarmStatus; public string m_szDeviceStatus; public RunStatus m_emRunStatus;
    }
    public class ANPRInfo
    {
        public string m_iID; public string m_szIP; public int m_iSDKPort; public bool m_bLPRStatus; public string m_szDeviceStatus;
        public bool m_bANPRAbility; public RunStatus m_emRunStatus;
    }
    public class FaceClass
    {
        public string m_iID; public string m_szIP; public int m_iSDKPort; public bool m_bFaceStatus; public string m_szDeviceStatus;
        public bool m_bFaceAbility; public RunStatus m_emRunStatus;
    }
    public class BodyCameraInfo { public string m_szDeviceStatus; public string m_szPoliceID; public string m_szGateWayIP; public string m_szCameraName; }
    public class FaceLibInfo { public string ip; public int iPort; public string userName; public string password; }
    /// <summary>
    /// Carries every FaceLibInfo field plus iSucc.
    /// </summary>
    public class FaceLibResult : FaceLibInfo { public int iSucc; }
    public class RunStatusCon { public string m_iID; public int m_iTypeIndex; }
    /// <summary>
    /// Adds the status to the ID and type index of RunStatusCon, so one object names an entry and
    /// its state.
    /// </summary>
    public class RunStatusInfo : RunStatusCon { public RunStatus m_RunStatus; }
    public class License { public string m_szLicense; public string m_szRemark; }
    /// <summary>
    /// One plate list: its index, kept as a string, and its entries.
    /// </summary>
    public class BlackList { public string m_szBlackListNameIndex; public List<License> m_lstBlackList; }
    public class UpLoadBlackList : BlackList { public bool m_bAppenList; }
    public class LicenseStatus { public string m_szLicense; public bool m_bStatus; }
    public class BlackListName { public string m_szBlackListNameIndex; public string m_szBlackListName; }
    public class UploadPoliceInfo { public string m_sPoliceID; public string m_szPoliceName; public string m_szPoliceGroup; }
    public class PoliceGroup { public string m_szOldName; public string m_szNewName; }

    // JSON bodies of the device HTTP calls (ExchangeWithDevice, ExchangeByChat).
    public class UploadStorageInfo { public string FDID; public string storageType; }
    public class UploadStorageRet { public string URL; }
    public class PictureAnalysisCon { public string imagesType; public string imagesData; public string algorithmType; public string mode; }
    public class PictureAnalysisRet { public string errorMsg; public List<PictureTarget> targets; }
    public class PictureTarget { public string targetModelData; }
    public class DorderixGateWayInfo { public GateWayDeviceInfo DeviceInfo; }
    public class GateWayDeviceInfo { public string deviceType; }
    public class DorderixAudioParam { public TwoWayAudioChannelInfo TwoWayAudioChannel; }
    public class TwoWayAudioChannelInfo { public string audioSamplingRate; public string audioCompressionType; }
    /// <summary>
    /// SearchDescription is created with the object, so a new DeviceListCon serializes with
    /// position and maxResult both 0 until they are set.
    /// </summary>
    public class DeviceListCon { public SearchDescriptionInfo SearchDescription = new SearchDescriptionInfo(); }
    public class SearchDescriptionInfo { public int position; public int maxResult; }
    public class DeviceListRet { public SearchResultInfo SearchResult; }
    public class SearchResultInfo { public int numOfMatches; public List<MatchItem> MatchList; }
    public class MatchItem { public MatchDevice Device; }
    public class MatchDevice { public string devType; public string devIndex; public string devStatus; public EhomeParamsInfo EhomeParams; }
    public class EhomeParamsInfo { public int chanNo; public string EhomeID; }

    /// <summary>Login of one device through the device SDK (port = SDK port).</summary>
    public class AlarmDeviceParam
    {
        public string m_szIP; public int m_iPort; public string m_szUserName; public string m_szPWD;
        /// <summary>
        /// The channels reached through this login.
        /// </summary>
        public List<Module.DorderixChannel> m_lstChannel;
    }

    /// <summary>
    /// A shared counter that several threads can change without a lock: Increment and Decrement are
    /// atomic and return the new value, so two threads that increment from 0 get 1 and 2, never
    /// both 1.
    /// </summary>
    public class CounterLock
    {
        private int m_iCount;
        /// <summary>
        /// Volatile.Read returns the latest value written by any thread rather than a stale cached
        /// one.
        /// </summary>
        public int Count { get { return Volatile.Read(ref m_iCount); } }
        public int Increment() { return Interlocked.Increment(ref m_iCount); }
        public int Decrement() { return Interlocked.Decrement(ref m_iCount); }
    }

    // Heads of the audio relay protocol (port 45678).
    [StructLayout(LayoutKind.Sequential)]
    public struct INTER_COMM_HEAD { public int dwNetCmd; public int dwLength; }
    /// <summary>
    /// Sequential layout keeps the two 4-byte ints in declaration order, so each head is 8 bytes:
    /// the first int followed by dwLength.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct INTER_RET_HEAD { public int dwStatic; public int dwLength; }
}
