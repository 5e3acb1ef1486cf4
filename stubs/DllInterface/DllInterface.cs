// Stand-in for the intercom library (RTSP two-way audio with a body camera): only the members the
// service calls. No intercom library is in this build yet, so a voice talk never starts (its own
// issue writes the working stand-in).
using System;

namespace milestoneService
{
    public static class DllInterface
    {
        public delegate void VoiceDataCallBack(int iCode, IntPtr pData, int iLen);

        public static IntPtr CreateIntercomInstance(string szDevIndex, string szUser, string szPwd, string szIP, int iPort, int iChannel, int iType)
        {
            return IntPtr.Zero;
        }

        /// <summary>1 when the talk started.</summary>
        public static int StartRtspVoiceTalk(IntPtr pInstance, VoiceDataCallBack fnCallback) { return 0; }

        public static int SendRtspAudioDataVoiceTalk(IntPtr pInstance, byte[] arrData, int iLen, IntPtr pUser) { return 0; }

        public static int StopRtspVoiceTalk(IntPtr pInstance) { return 0; }
    }
}
