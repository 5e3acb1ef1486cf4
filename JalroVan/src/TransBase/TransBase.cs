/*
 * Holds the requests and replies exchanged with the service, which Json.NET serializes by field
 * name, so a rename changes the wire format. Derived classes extend a base message with one field:
 * a success code, a run status or an append flag. AESHelper turns text into Base64 AES ciphertext
 * with a fixed key.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

// Requests and replies of the service, sent as JSON: the field names are the keys, the same as the
// service's classes.
namespace JalroVan.TransBase
{
    /// <summary>Sent as a number; the service's RunStatus has the same order.</summary>
    public enum RunStatus { Disabled, Enabled, Enabling, Disabling }

    public delegate void RefreshDelegate();

    public class ListCondition { public int m_iIndex; public int m_iNum; }
    public class SetRunStatus { public string m_szID; public int m_iPort; public bool m_bStatus; }
    public class MetadataInfo
    {
        /// <summary>
        /// The JSON keys are these names exactly as written, whatever their prefixes suggest about
        /// type, and the service matches them by name.
        /// </summary>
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
    public class FaceInfo
    {
        public string m_iID; public string m_szIP; public int m_iSDKPort; public bool m_bFaceStatus; public string m_szDeviceStatus;
        public bool m_bFaceAbility; public RunStatus m_emRunStatus;
    }
    public class BodyCameraInfo { public string m_szDeviceStatus; public string m_szPoliceID; public string m_szGateWayIP; public string m_szCameraName; }
    public class FaceLibInfo { public string ip; public int iPort; public string userName; public string password; }
    /// <summary>
    /// Returns the connection details that were sent, together with the result code iSucc.
    /// </summary>
    public class FaceLibResult : FaceLibInfo { public int iSucc; }
    public class RunStatusCon { public string m_iID; public int m_iTypeIndex; }
    /// <summary>
    /// Extends the request key (ID and type index) with the status, which travels as its enum
    /// number.
    /// </summary>
    public class RunStatusInfo : RunStatusCon { public RunStatus m_RunStatus; }
    public class BlackList { public string m_szBlackListNameIndex; public List<License> m_lstBlackList; }
    public class UpLoadBlackList : BlackList { public bool m_bAppenList; }
    public class LicenseStatus { public string m_szLicense; public bool m_bStatus; }
    public class BlackListName { public string m_szBlackListNameIndex; public string m_szBlackListName; }

    public static class AESHelper
    {
        /// <summary>
        /// The key is the ASCII bytes of a 16-character text, which selects AES-128.
        /// </summary>
        private static readonly byte[] m_arrKey = Encoding.ASCII.GetBytes("milestoneService");

        /// <summary>AES-128 (CBC, zero IV) of the UTF-8 text, as Base64.</summary>
        public static string EncryptAes(string szText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = m_arrKey;
                aes.IV = new byte[16];
                // Null text is encrypted as "". Padding is PKCS7 by default, so empty input gives
                // one 16-byte block and 24 Base64 characters.
                byte[] arrText = Encoding.UTF8.GetBytes(szText ?? "");
                // The output is 16·(n/16+1) bytes for n input bytes; 20 UTF-8 bytes give 32 bytes,
                // or 44 Base64 characters.
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(arrText, 0, arrText.Length));
            }
        }
    }
}

namespace milestoneService.TransBase
{
    public class UploadPoliceInfo { public string m_sPoliceID; public string m_szPoliceName; public string m_szPoliceGroup; }
    public class PoliceGroup { public string m_szOldName; public string m_szNewName; }
}

namespace JalroVan
{
    /// <summary>
    /// Called with the edited text and the item it belongs to.
    /// </summary>
    public delegate void CbTextLeaveCallBack(string szText, ListViewItem item);
    /// <summary>
    /// Called for a list item and returns a yes or no answer about it.
    /// </summary>
    public delegate bool CbItemCallBack(ListViewItem item);
}

/// <summary>One plate of a list (Base64 of UTF-8). Global, so System.ComponentModel.License does not hide it.</summary>
public class License { public string m_szLicense; public string m_szRemark; }
