// Stand-in for the intercom library (two-way audio with a body camera behind a gateway): only the members the
// service calls. Starting a talk asks the gateway (the device stand-in, stubs/Devices) for the body camera's
// two-way audio channel with the account given (digest authentication), so a wrong account, an unknown or an
// offline camera is refused; the audio sent to a started talk comes back through the data callback, as from a
// loop-back device.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace milestoneService
{
    public static class DllInterface
    {
        public delegate void VoiceDataCallBack(int iCode, IntPtr pData, int iLen);

        private class Talk
        {
            public string m_szUrl, m_szUser, m_szPwd;
            public VoiceDataCallBack m_fnCallback;
        }

        private static readonly ConcurrentDictionary<long, Talk> m_dicTalk = new ConcurrentDictionary<long, Talk>();
        private static long m_lLastHandle;

        public static IntPtr CreateIntercomInstance(string szDevIndex, string szUser, string szPwd, string szIP, int iPort, int iChannel, int iType)
        {
            long lHandle = Interlocked.Increment(ref m_lLastHandle);
            m_dicTalk[lHandle] = new Talk
            {
                m_szUrl = "http://" + szIP + ":" + iPort + "/ISAPI/System/TwoWayAudio/channels/1?format=json&devIndex=" + Uri.EscapeDataString(szDevIndex),
                m_szUser = szUser,
                m_szPwd = szPwd
            };
            return new IntPtr(lHandle);
        }

        /// <summary>1 when the talk started.</summary>
        public static int StartRtspVoiceTalk(IntPtr pInstance, VoiceDataCallBack fnCallback)
        {
            Talk talk;
            if (!m_dicTalk.TryGetValue(pInstance.ToInt64(), out talk))
                return 0;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(talk.m_szUrl);
                request.Credentials = new NetworkCredential(talk.m_szUser, talk.m_szPwd);
                request.Timeout = 5000;
                using (request.GetResponse()) { }
            }
            catch (WebException)
            {
                return 0;
            }
            talk.m_fnCallback = fnCallback;
            return 1;
        }

        /// <summary>The device plays the audio and sends it back (code 0: audio data).</summary>
        public static int SendRtspAudioDataVoiceTalk(IntPtr pInstance, byte[] arrData, int iLen, IntPtr pUser)
        {
            Talk talk;
            if (!m_dicTalk.TryGetValue(pInstance.ToInt64(), out talk) || talk.m_fnCallback == null)
                return 0;
            IntPtr pData = Marshal.AllocHGlobal(iLen);
            try
            {
                Marshal.Copy(arrData, 0, pData, iLen);
                talk.m_fnCallback(0, pData, iLen);
            }
            finally
            {
                Marshal.FreeHGlobal(pData);
            }
            return 1;
        }

        public static int StopRtspVoiceTalk(IntPtr pInstance)
        {
            Talk talk;
            return m_dicTalk.TryRemove(pInstance.ToInt64(), out talk) ? 1 : 0;
        }
    }
}
