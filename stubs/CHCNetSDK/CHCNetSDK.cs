// Stand-in for the device SDK's wrapper (CHCNetSDK): only the members the service calls. A login opens a
// connection to the device's SDK port, where the device stand-in (stubs/Devices) checks the user and password;
// once armed, the device sends the plate and face events a person hands it, and each one reaches the message
// callback as a result structure in unmanaged memory, the way the native SDK hands its alarms on.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace milestoneService
{
    public class CHCNetSDK
    {
        /// <summary>
        /// These command codes are the stub's own small numbers, not the values the native SDK
        /// defines, so they match only code compiled against this stub.
        /// </summary>
        public const int COMM_ITS_PLATE_RESULT = 1;
        public const int COMM_UPLOAD_FACESNAP_RESULT = 2;
        public const int COMM_SNAP_MATCH_ALARM = 3;
        /// <summary>Last errors: no device answers at the address and port; the device refused the user or password; no such login.</summary>
        public const uint NET_DVR_NO_DEVICE = 1, NET_DVR_WRONG_LOGIN = 2, NET_DVR_INVALID_HANDLE = 3;
        public const int MAX_PICTURES = 2;

        [ThreadStatic]
        private static uint m_iLastError;
        private static MSGCallBack m_fnMessage;
        private static IntPtr m_pUser;
        private static int m_iLastUserID = -1;
        private static readonly ConcurrentDictionary<int, Session> m_dicSession = new ConcurrentDictionary<int, Session>();

        public delegate void MSGCallBack(int lCommand, ref NET_DVR_ALARMER pAlarmer, IntPtr pAlarmInfo, uint dwBufLen, IntPtr pUser);

        /// <summary>
        /// These structures keep only the fields the service reads. The native structures carry
        /// many more, so their sizes and field offsets differ from the native SDK.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_ALARMER { public int lUserID; }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_DEVICEINFO_V30 { public byte byChanNum; }

        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_SETUPALARM_PARAM { public uint dwSize; public byte byLevel; public byte byAlarmInfoType; }

        /// <summary>One JPEG picture of a result; no picture when dwDataLen is 0.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_PICTURE { public uint dwDataLen; public IntPtr pBuffer; }

        /// <summary>A plate read (COMM_ITS_PLATE_RESULT): texts UTF-8 padded with NUL, codes as the device gives them; pictures: the plate, the scene.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_PLATE_RESULT
        {
            public uint dwSize;
            public int lChannel;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] public byte[] sLicense;
            public byte byPlateColor, byVehicleColor, byVehicleType;
            public ushort wCountry, wSpeed;
            public uint dwPicNum;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_PICTURES)] public NET_DVR_PICTURE[] struPicInfo;
        }

        /// <summary>A face seen by the camera (COMM_UPLOAD_FACESNAP_RESULT).</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_FACESNAP_RESULT
        {
            public uint dwSize;
            public int lChannel;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] sGender;
            public NET_DVR_PICTURE struFace;
        }

        /// <summary>A face found in a face library (COMM_SNAP_MATCH_ALARM); similarity 0..1.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct NET_DVR_FACE_MATCH_RESULT
        {
            public uint dwSize;
            public int lChannel;
            public float fSimilarity;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] sFaceLibName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)] public byte[] sName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] sGender;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public byte[] sBirthDate;
            public NET_DVR_PICTURE struSnapFace, struLibFace;
        }

        /// <summary>
        /// Does nothing and always succeeds, and logins here work even if it was never called. The
        /// native SDK rejects calls made before it has been initialized.
        /// </summary>
        public static bool NET_DVR_Init() { return true; }

        /// <summary>The one callback that gets every alarm of every armed device.</summary>
        public static bool NET_DVR_SetDVRMessageCallBack_V30(MSGCallBack fMessageCallBack, IntPtr pUser)
        {
            m_fnMessage = fMessageCallBack;
            m_pUser = pUser;
            return true;
        }

        public static int NET_DVR_Login_V30(string sDVRIP, int wDVRPort, string sUserName, string sPassword, ref NET_DVR_DEVICEINFO_V30 lpDeviceInfo)
        {
            Session session = new Session();
            JObject reply = session.Connect(sDVRIP, wDVRPort) ? session.Call(new JObject { ["op"] = "login", ["user"] = sUserName, ["password"] = sPassword }) : null;
            if (reply == null || !(bool)reply["ok"])
            {
                session.Close();
                m_iLastError = reply == null ? NET_DVR_NO_DEVICE : NET_DVR_WRONG_LOGIN;
                return -1;
            }
            session.m_iUserID = Interlocked.Increment(ref m_iLastUserID);
            lpDeviceInfo.byChanNum = (byte)(int)reply["channels"];
            m_dicSession[session.m_iUserID] = session;
            return session.m_iUserID;
        }

        /// <summary>Arms the device of a login; the login's id is the alarm handle.</summary>
        public static int NET_DVR_SetupAlarmChan_V41(int lUserID, ref NET_DVR_SETUPALARM_PARAM lpSetupParam)
        {
            // The stub reuses the login id as the alarm handle, and disarming looks the session up
            // by that same id. The native SDK returns an alarm handle of its own.
            return Command(lUserID, "arm") ? lUserID : -1;
        }

        public static bool NET_DVR_CloseAlarmChan_V30(int lAlarmHandle) { return Command(lAlarmHandle, "disarm"); }

        public static bool NET_DVR_Logout(int lUserID)
        {
            Session session;
            if (!m_dicSession.TryRemove(lUserID, out session))
            {
                m_iLastError = NET_DVR_INVALID_HANDLE;
                return false;
            }
            session.Close();
            return true;
        }

        public static uint NET_DVR_GetLastError() { return m_iLastError; }

        private static bool Command(int lUserID, string szOp)
        {
            Session session;
            if (!m_dicSession.TryGetValue(lUserID, out session))
            {
                m_iLastError = NET_DVR_INVALID_HANDLE;
                return false;
            }
            JObject reply = session.Call(new JObject { ["op"] = szOp });
            if (reply == null || !(bool)reply["ok"])
            {
                m_iLastError = NET_DVR_NO_DEVICE;
                return false;
            }
            return true;
        }

        /// <summary>An event of an armed device as the result structure(s) of its type, handed to the callback.</summary>
        private static void Raise(int lUserID, JObject e)
        {
            MSGCallBack fnMessage = m_fnMessage;
            if (fnMessage == null)
                return;
            NET_DVR_ALARMER struAlarmer = new NET_DVR_ALARMER { lUserID = lUserID };
            List<IntPtr> lstMemory = new List<IntPtr>();
            try
            {
                int iChannel = Number(e, "channel", 1);
                if ((string)e["type"] == "plate")
                {
                    NET_DVR_PLATE_RESULT struPlate = new NET_DVR_PLATE_RESULT
                    {
                        lChannel = iChannel, sLicense = Text(e, "plate", 32), byPlateColor = (byte)Number(e, "plateColor", 0),
                        byVehicleColor = (byte)Number(e, "vehicleColor", 0), byVehicleType = (byte)Number(e, "vehicleType", 0),
                        wCountry = (ushort)Number(e, "country", 0), wSpeed = (ushort)Number(e, "speed", 0), dwPicNum = MAX_PICTURES,
                        struPicInfo = new[] { Picture(e, "plateImage", lstMemory), Picture(e, "picture", lstMemory) }
                    };
                    Hand(fnMessage, COMM_ITS_PLATE_RESULT, ref struAlarmer, struPlate, lstMemory);
                }
                else
                {
                    NET_DVR_FACESNAP_RESULT struSnap = new NET_DVR_FACESNAP_RESULT { lChannel = iChannel, sGender = Text(e, "gender", 16), struFace = Picture(e, "picture", lstMemory) };
                    Hand(fnMessage, COMM_UPLOAD_FACESNAP_RESULT, ref struAlarmer, struSnap, lstMemory);
                    if (e["faceLib"] == null)
                        return;
                    float fSimilarity = float.Parse((string)e["similarity"] ?? "0", CultureInfo.InvariantCulture);
                    NET_DVR_FACE_MATCH_RESULT struMatch = new NET_DVR_FACE_MATCH_RESULT
                    {
                        lChannel = iChannel, fSimilarity = fSimilarity > 1 ? fSimilarity / 100 : fSimilarity, sFaceLibName = Text(e, "faceLib", 64),
                        sName = Text(e, "name", 64), sGender = Text(e, "gender", 16), sBirthDate = Text(e, "birthDate", 16),
                        struSnapFace = struSnap.struFace, struLibFace = Picture(e, "libPicture", lstMemory)
                    };
                    Hand(fnMessage, COMM_SNAP_MATCH_ALARM, ref struAlarmer, struMatch, lstMemory);
                }
            }
            finally
            {
                foreach (IntPtr p in lstMemory)
                    Marshal.FreeHGlobal(p);
            }
        }

        private static void Hand<T>(MSGCallBack fnMessage, int lCommand, ref NET_DVR_ALARMER struAlarmer, T struResult, List<IntPtr> lstMemory)
        {
            int iSize = Marshal.SizeOf(typeof(T));
            IntPtr pResult = Marshal.AllocHGlobal(iSize);
            lstMemory.Add(pResult);
            Marshal.StructureToPtr(struResult, pResult, false);
            Marshal.WriteInt32(pResult, iSize);   // dwSize comes first in every result
            fnMessage(lCommand, ref struAlarmer, pResult, (uint)iSize, m_pUser);
        }

        private static NET_DVR_PICTURE Picture(JObject e, string szKey, List<IntPtr> lstMemory)
        {
            if (e[szKey] == null)
                return new NET_DVR_PICTURE();
            byte[] byPicture = Convert.FromBase64String((string)e[szKey]);
            IntPtr pBuffer = Marshal.AllocHGlobal(byPicture.Length);
            lstMemory.Add(pBuffer);
            Marshal.Copy(byPicture, 0, pBuffer, byPicture.Length);
            return new NET_DVR_PICTURE { dwDataLen = (uint)byPicture.Length, pBuffer = pBuffer };
        }

        private static int Number(JObject e, string szKey, int iDefault)
        {
            int iValue;
            return int.TryParse((string)e[szKey], out iValue) ? iValue : iDefault;
        }

        private static byte[] Text(JObject e, string szKey, int iSize)
        {
            byte[] byText = new byte[iSize];
            byte[] byValue = Encoding.UTF8.GetBytes((string)e[szKey] ?? "");
            Array.Copy(byValue, byText, Math.Min(byValue.Length, iSize - 1));
            return byText;
        }

        /// <summary>One login: a JSON-lines connection to the device's SDK port. Replies wait in order; alarm lines go to the callback.</summary>
        private class Session
        {
            public int m_iUserID = -1;
            private readonly TcpClient m_client = new TcpClient();
            private readonly BlockingCollection<JObject> m_replies = new BlockingCollection<JObject>();
            private StreamWriter m_writer;

            public bool Connect(string szIP, int iPort)
            {
                try
                {
                    if (!m_client.ConnectAsync(szIP, iPort).Wait(3000))
                        return false;
                }
                catch (Exception)
                {
                    return false;
                }
                NetworkStream stream = m_client.GetStream();
                m_writer = new StreamWriter(stream, new UTF8Encoding(false));
                StreamReader reader = new StreamReader(stream, Encoding.UTF8);
                new Thread(() => Read(reader)) { IsBackground = true, Name = "SDK " + szIP }.Start();
                return true;
            }

            public JObject Call(JObject request)
            {
                lock (this)
                {
                    try
                    {
                        m_writer.WriteLine(request.ToString(Formatting.None));
                        m_writer.Flush();
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                    JObject reply;
                    return m_replies.TryTake(out reply, 5000) ? reply : null;
                }
            }

            private void Read(StreamReader reader)
            {
                try
                {
                    string szLine;
                    while ((szLine = reader.ReadLine()) != null)
                    {
                        JObject message = JObject.Parse(szLine);
                        if ((string)message["op"] == "alarm")
                            Raise(m_iUserID, (JObject)message["event"]);
                        else
                            m_replies.Add(message);
                    }
                }
                catch (IOException) { }   // logged out
                catch (ObjectDisposedException) { }
            }

            public void Close() { m_client.Close(); }
        }
    }
}
