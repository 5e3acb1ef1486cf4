/*
 * Bridges one TCP client and one native RTSP voice intercom. fnSetTcpClient supplies the stream,
 * then fnConnectClient runs a handshake: command 10001 is answered with element 1 of the keys from
 * RSAHelper.GenerateKeys, and command 10002 carries text that element 0 decrypts into user,
 * password and police ID. Valid credentials for a matching body-camera channel start the talk. The
 * native callback then frames device audio out to the client, while ReceiveDataFromClient, on its
 * own thread, forwards client audio to the device. fnStopVoiceTalk ends both directions, and
 * m_pRtsp and m_bThreadExit are the state these threads share.
 */
using log4net;
using milestoneService.Common;
using milestoneService.Include;
using milestoneService.Module;
using milestoneService.Module.Encrypt;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace milestoneService.Model
{
    class AudioInstance
    {
        /// <summary>
        /// Starts as an unconnected client; fnSetTcpClient replaces it, and fnStopVoiceTalk closes
        /// it and sets it to null.
        /// </summary>
        TcpClient m_tcpClient = new TcpClient();
        /// <summary>
        /// Null until fnSetTcpClient runs; every read and write in this class goes through it, so
        /// fnConnectClient throws a NullReferenceException if called before it.
        /// </summary>
        NetworkStream m_tcpStream;
        /// <summary>
        /// Native intercom handle; a nonzero value means a talk is running, and fnStartVoiceTalk
        /// refuses to start a second one while it is set.
        /// </summary>
        IntPtr m_pRtsp = IntPtr.Zero;
        /// <summary>
        /// Held in a field so the delegate handed to native code stays reachable, and is not
        /// collected, for as long as the talk may call it.
        /// </summary>
        DllInterface.VoiceDataCallBack m_fnCallback;
        /// <summary>
        /// Set by fnStopVoiceTalk to end the receive loops; nothing here clears it, so once an
        /// instance is stopped its loops exit at once.
        /// </summary>
        bool m_bThreadExit;

        /// <summary>
        /// Returns false and changes nothing on null; otherwise adopts the client and its stream,
        /// which must happen before fnConnectClient.
        /// </summary>
        public bool fnSetTcpClient(TcpClient tcpClient)
        {
            if (tcpClient == null)
            {
                return false;
            }

            m_tcpClient = tcpClient;
            m_tcpStream = m_tcpClient.GetStream();

            return true;
        }

        /// <summary>
        /// A read of zero bytes or an unexpected command ends the handshake without a reply. Only
        /// after the second message is a status-only head sent: dwStatic 1 for a started talk, 0
        /// otherwise.
        /// </summary>
        public void fnConnectClient()
        {
            string[] sTempRsaKey = RSAHelper.GenerateKeys();
            byte[] arrCommBuff = new byte[1024];
            int ret = m_tcpStream.Read(arrCommBuff, 0, 1024);
            INTER_RET_HEAD structRetHead = new INTER_RET_HEAD();
            if (ret <= 0)
            {
                return;
            }

            INTER_COMM_HEAD structCommHead = new INTER_COMM_HEAD();
            // The command head is parsed from the first Marshal.SizeOf bytes of whatever the
            // single Read returned.
            structCommHead = (INTER_COMM_HEAD)BytesToStruct(arrCommBuff, structCommHead.GetType(), Marshal.SizeOf(structCommHead));
            if (structCommHead.dwNetCmd != 10001)
            {
                return;
            }

            structRetHead.dwStatic = 1;
            // The reply head has dwStatic 1 and dwLength left at 0, followed by the key text; a
            // 300-byte UTF-8 key makes the write the head size plus 300 bytes.
            byte[] sSendProtocolHead = StructToBytes(structRetHead, 0);
            byte[] sSendBuffr = Encoding.UTF8.GetBytes(sTempRsaKey[1]);
            byte[] sTcpBuf = new byte[sSendProtocolHead.Length + sSendBuffr.Length];
            System.Array.Copy(sSendProtocolHead, 0, sTcpBuf, 0, sSendProtocolHead.Length);
            System.Array.Copy(sSendBuffr, 0, sTcpBuf, sSendProtocolHead.Length, sSendBuffr.Length);
            m_tcpStream.Write(sTcpBuf, 0, sTcpBuf.Length);

            // Cleared so that bytes of the first message cannot show through after a shorter
            // second one.
            Array.Clear(arrCommBuff, 0, 1024);
            ret = m_tcpStream.Read(arrCommBuff, 0, 1024);
            if (ret <= 0)
            {
                return;
            }

            structCommHead = (INTER_COMM_HEAD)BytesToStruct(arrCommBuff, structCommHead.GetType(), Marshal.SizeOf(structCommHead));
            if (structCommHead.dwNetCmd != 10002)
            {
                return;
            }

            byte[] arrSendBuff = new byte[2048];
            // Only the payload after the head is copied, ret minus the head size in bytes, into a
            // zeroed 2048-byte buffer.
            System.Array.Copy(arrCommBuff, Marshal.SizeOf(structCommHead), arrSendBuff, 0, ret - Marshal.SizeOf(structCommHead));
            string sTempSendBuf = Encoding.UTF8.GetString(arrSendBuff);
            
            // The zero bytes left after the payload decode as NUL characters, so field 0 is the
            // payload text up to the first NUL.
            string[] arrFields = sTempSendBuf.Split('\0');
            bool bSucceed = false;

            if (arrFields.Count() < 1)
            {
                return;
            }

            // Decrypted with element 0 of the key array whose element 1 went to the client; the
            // plain text is expected as user;password;policeID.
            string info = RSAHelper.DecryptString(arrFields[0], sTempRsaKey[0]);
            
            string[] infos = info.Split(';');
            // Short-circuits, so the talk starts only after the credentials check passes; the text
            // "u;p;42;x" gives user "u", password "p" and police ID "42", and the fourth field is
            // ignored.
            if (infos.Count() >= 3 && AudioInstance.fnPoliceInfoValid(infos[0], infos[1], infos[2]) && this.fnStartVoiceTalk(infos[2]))
            {
                bSucceed = true;
            }


            if (bSucceed)
            {
                structRetHead.dwStatic = 1;
                byte[] sSendBytes = StructToBytes(structRetHead, 0);
                m_tcpStream.Write(sSendBytes, 0, sSendBytes.Length);
            }
            else
            {
                structRetHead.dwStatic = 0;
                byte[] arrSendbytes = this.StructToBytes(structRetHead, 0);
                m_tcpStream.Write(arrSendbytes, 0, arrSendbytes.Length);
            }
        }

        /// <summary>
        /// Finds an online body-camera channel with this police ID on a gateway device and opens a
        /// native intercom with that device's address and credentials. On success it starts the
        /// client receive thread.
        /// </summary>
        public bool fnStartVoiceTalk(string policeID)
        {
            if (m_pRtsp != IntPtr.Zero)
            {
                Common.LogHelper.WriteLog(typeof(AudioInstance), "[fnStartVoiceTalk] m_pRtsp is not null");
                return false;
            }

            if (m_fnCallback == null)
            {
                // Created on the first talk and reused afterwards.
                m_fnCallback = new DllInterface.VoiceDataCallBack(RtspVoiceDataCallBack);
            }

            string deviceIndex = "";
            bool isGatewayDevice = false;
            DorderixDeviceSDKInfo dorderixDeviceInfo = new DorderixDeviceSDKInfo();
            List<DorderixDeviceSDKInfo> lstDorderixDevice = MipDriverExchange.fnGetDeviceInfo();
            // The break leaves only the channel loop, so if several gateways hold a matching
            // channel, the last one scanned is used.
            foreach (DorderixDeviceSDKInfo info in lstDorderixDevice)
            {
                if (info.m_bDorderixGateWay)
                {
                    foreach (DorderixChannel channel in info.m_lstChannel)
                    {
                        if ("online" == channel.m_szStatus && channel.m_bBodyCamera && channel.m_szPoliceID == policeID)
                        {
                            deviceIndex = channel.m_szDeviceIndex;
                            dorderixDeviceInfo = info;
                            isGatewayDevice = true;
                            break;
                        }
                    }
                }
            }
            
            if (isGatewayDevice)
            {
                Common.LogHelper.WriteLog(typeof(AudioInstance), "[HandleStartVoiceTalkRequest] match deviceIndex with " + deviceIndex + ", PoliceID: " + policeID);
                m_pRtsp = DllInterface.CreateIntercomInstance(deviceIndex, dorderixDeviceInfo.m_szUserName, dorderixDeviceInfo.m_szPWD, dorderixDeviceInfo.m_szIP, dorderixDeviceInfo.m_iPort, 0, 1);
                int ret = DllInterface.StartRtspVoiceTalk(m_pRtsp, m_fnCallback);
                // Only 1 counts as started; any other result stops the instance and clears the
                // handle so that a later call can try again.
                if (ret == 1)
                {
                    // A foreground thread, so it keeps the process alive until its loop ends.
                    Thread threadReceiveDataFromClient = new Thread(ReceiveDataFromClient);
                    threadReceiveDataFromClient.Start();
                    return true;
                }

                DllInterface.StopRtspVoiceTalk(m_pRtsp);
                m_pRtsp = IntPtr.Zero;
                return false;
            }
            Common.LogHelper.WriteLog(typeof(AudioInstance), "[HandleStartVoiceTalkRequest] mismatch deviceIndex with PoliceID: " + policeID);
            return false;
        }
        
        /// <summary>
        /// Tear-down shared by both directions and by client requests; any exception is logged and
        /// swallowed.
        /// </summary>
        public void fnStopVoiceTalk()
        {
            try
            {
                // Taken once, so the send and receive threads failing together stop the talk once.
                IntPtr pRtsp = Interlocked.Exchange(ref m_pRtsp, IntPtr.Zero);
                if (pRtsp == IntPtr.Zero)
                {
                    Common.LogHelper.WriteLog(typeof(AudioInstance), "[fnStopVoiceTalk] m_pRtsp is null");
                    return;
                }

                // Set first so a loop that checks the flag between reads stops. A loop that
                // touches the closed or nulled stream instead throws and re-enters here, where the
                // zero handle returns at once.
                m_bThreadExit = true;

                DllInterface.StopRtspVoiceTalk(pRtsp);
                if (m_tcpStream != null)
                {
                    m_tcpStream.Close();
                    m_tcpStream = null;
                }

                if (m_tcpClient != null)
                {
                    m_tcpClient.Close();
                    m_tcpClient = null;
                }
            }
            catch (Exception e)
            {
                Common.LogHelper.WriteLog(typeof(AudioInstance), "fnStopVoiceTalk exception: " + e.ToString());
            }
        }

        /// <summary>
        /// Frames one block of device audio with dwStatic 1 and a dwLength that counts head plus
        /// payload: with head size H, a 160-byte block gives dwLength H+160. A failed write, or a
        /// null stream after a stop, ends the talk.
        /// </summary>
        private void SendDataToClient(byte[] dataBuffer)
        {
            try
            {
                
                INTER_RET_HEAD ret;
                ret = new INTER_RET_HEAD();
                ret.dwStatic = 1;
                ret.dwLength = Marshal.SizeOf(ret) + dataBuffer.Length;
                byte[] sSendBuf = StructToBytes(ret, 0);
                byte[] sTcpBuf = new byte[sSendBuf.Length + dataBuffer.Length];
                System.Array.Copy(sSendBuf, 0, sTcpBuf, 0, sSendBuf.Length);
                System.Array.Copy(dataBuffer, 0, sTcpBuf, sSendBuf.Length, dataBuffer.Length);
                m_tcpStream.Write(sTcpBuf, 0, sTcpBuf.Length);
            }
            catch (Exception e)
            {
                Common.LogHelper.WriteLog(typeof(AudioInstance), "[SendDataToClient] exception" + e.ToString());
                fnStopVoiceTalk();
            }
        }

        /// <summary>
        /// Native callback: only code 0 carries audio, and the iLen bytes at pData are copied into
        /// a managed array before they are sent.
        /// </summary>
        void RtspVoiceDataCallBack(int iCode, IntPtr pData, int iLen)
        {
            if (iCode == 0)
            {
                try
                {
                    byte[] bufArray = new byte[iLen];
                    System.Runtime.InteropServices.Marshal.Copy(pData, bufArray, 0, iLen);
                    SendDataToClient(bufArray);
                }
                catch (Exception e)
                {
                    Common.LogHelper.WriteLog(typeof(AudioInstance), e.ToString());
                }
            }
        }

        /// <summary>
        /// Reassembles frames from the stream into buf, where iRemin counts the valid bytes at its
        /// front. A frame is complete once dwLength bytes, head included, are buffered.
        /// </summary>
        void fnRecvDataFromClient()
        {
            byte[] buf = new byte[2048];
            int iRemin = 0;
            while (!m_bThreadExit)
            {
                try
                {
                   
                    byte[] arrTcpData = new byte[1024];
                    int ret = m_tcpStream.Read(arrTcpData, 0, 1024);
                    if (ret <= 0)
                    {
                        continue;
                    }
                    // A read that would overflow the 2048-byte buffer discards everything buffered
                    // and starts over.
                    if (iRemin + ret > buf.Length)
                    {
                        iRemin = 0;
                        System.Array.Clear(buf, 0, buf.Length);
                        continue;
                    }
                    System.Array.Copy(arrTcpData, 0, buf, iRemin, ret);

                    iRemin += ret;
                    while (true)
                    {
                        INTER_RET_HEAD structRetHead = new INTER_RET_HEAD();
                        int iHeadSize = Marshal.SizeOf(structRetHead);
                        if (iRemin < iHeadSize)
                        {
                            break;
                        }
                        structRetHead = (INTER_RET_HEAD)BytesToStruct(buf, structRetHead.GetType(), iHeadSize);
                        // A length shorter than the head or longer than the buffer cannot be a
                        // frame, so the buffer is reset.
                        if (structRetHead.dwLength < iHeadSize || structRetHead.dwLength > buf.Length)
                        {
                            iRemin = 0;
                            System.Array.Clear(buf, 0, buf.Length);
                            break;
                        }
                        if (structRetHead.dwLength > iRemin)
                        {
                            break;
                        }

                        int iLength = structRetHead.dwLength - System.Runtime.InteropServices.Marshal.SizeOf(structRetHead);
                        byte[] bufData = new byte[iLength];

                        System.Array.Copy(buf, System.Runtime.InteropServices.Marshal.SizeOf(structRetHead), bufData, 0, iLength);

                        if (structRetHead.dwLength == iRemin)
                        {
                            iRemin = 0;
                            System.Array.Clear(buf, 0, buf.Length);
                            break;
                        }
                        else
                        {
                            // Moves the leftover bytes to the front: with 300 bytes buffered and
                            // dwLength 200, bytes 200 to 299 become 0 to 99 and iRemin becomes
                            // 100.
                            iRemin -= structRetHead.dwLength;
                            byte[] bufTemp = new byte[iRemin];
                            System.Array.Copy(buf, structRetHead.dwLength, bufTemp, 0, iRemin);
                            System.Array.Clear(buf, 0, buf.Length);
                            System.Array.Copy(bufTemp, buf, iRemin);
                        }
                    }
                }
                catch (IOException e)
                {
                    milestoneService.Common.LogHelper.WriteLog(typeof(milestoneService.MIPDriver.AddMipDriver), "ProxyTCPDataRecvThead: Exception! " + e.Message);
                }
            }
        }

        /// <summary>
        /// Polls every 5 ms. Each message is a head read in full, followed by dwLength minus the
        /// head size in payload bytes, which are forwarded to the device. dwStatic 0 from the
        /// client stops the talk and ends the loop.
        /// </summary>
        public void ReceiveDataFromClient()
        {
            
            try
            {
                byte[] recByteBuf = new byte[800];
                INTER_RET_HEAD structRetHead;
                structRetHead = new INTER_RET_HEAD();

                while (!m_bThreadExit)
                {
                    
                    if (m_tcpStream.DataAvailable)
                    {
                        System.Array.Clear(recByteBuf, 0, 800);
                        int iRetHeadSize = Marshal.SizeOf(structRetHead);
                        fnReadFull(recByteBuf, iRetHeadSize);
                        structRetHead = (INTER_RET_HEAD)BytesToStruct(recByteBuf, structRetHead.GetType(), Marshal.SizeOf(structRetHead));
                        if (structRetHead.dwStatic == 0)
                        {
                            fnStopVoiceTalk();
                        }
                        else
                        {
                            int iLen = structRetHead.dwLength - iRetHeadSize;

                            System.Array.Clear(recByteBuf, 0, 800);
                            // A payload over 800 bytes, or a dwLength below the head size, makes
                            // Read throw, and the general catch turns that into a stop. A payload
                            // length of 0 reads nothing and is skipped.
                            int recvLen = fnReadFull(recByteBuf, iLen);
                            if (recvLen > 0 && recvLen <= 800)
                            {
                                // The handle may be cleared by a stop on another thread; returning
                                // here then ends this thread.
                                if (m_pRtsp == IntPtr.Zero)
                                {
                                    Common.LogHelper.WriteLog(typeof(AudioInstance), "[ReceiveDataFromClient] m_pRtsp is null");
                                    return;
                                }
                                DllInterface.SendRtspAudioDataVoiceTalk(m_pRtsp, recByteBuf, recvLen, m_pRtsp);
                            }
                        }
                    }

                    Thread.Sleep(5);
                }
            }
            catch (IOException e)
            {
                Common.LogHelper.WriteLog(typeof(AudioInstance), "[ReceiveDataFromClient] exception" + e.ToString());
                fnStopVoiceTalk();
            }
            catch (Exception ex)
            {
                Common.LogHelper.WriteLog(typeof(AudioInstance), "[ReceiveDataFromClient] exception1" + ex.ToString());
                fnStopVoiceTalk();
            }
        }
        
        // Reads iCount bytes; fewer only when the stream ends, as a head or payload may come in pieces.
        int fnReadFull(byte[] arrBuf, int iCount)
        {
            // For example, a 20-byte payload arriving as 8 then 12 bytes takes two reads and
            // returns 20; a count of 0 makes one empty read and returns 0.
            int iRead = 0, n;
            do
            {
                n = m_tcpStream.Read(arrBuf, iRead, iCount - iRead);
                iRead += n;
            } while (n > 0 && iRead < iCount);
            return iRead;
        }

        /// <summary>
        /// True only when a gateway device has an online body-camera channel with this police ID,
        /// and that device's user name and password equal the given ones exactly, case included.
        /// </summary>
        public static bool fnPoliceInfoValid(string userName, string password, string policeID)
        {
            List<DorderixDeviceSDKInfo> lstDorderixDevice = MipDriverExchange.fnGetDeviceInfo();
            bool bMatch = false;
            foreach (DorderixDeviceSDKInfo info in lstDorderixDevice)
            {
                if (info.m_bDorderixGateWay)
                {
                    foreach (DorderixChannel channel in info.m_lstChannel)
                    {
                        if ("online" == channel.m_szStatus && channel.m_bBodyCamera && channel.m_szPoliceID == policeID)
                        {
                            // A credential mismatch leaves only this device's channel loop, so a
                            // later gateway with the same police ID and matching credentials can
                            // still succeed.
                            if (userName != info.m_szUserName || password != info.m_szPWD)
                            {
                                break;
                            }
                            bMatch = true;
                            break;
                        }
                    }
                }

                if (bMatch)
                {
                    break;
                }
            }
            return bMatch;
        }

        /// <summary>
        /// A size of 0 means the marshalled size of the struct; the method returns null on failure,
        /// and the unmanaged block is freed either way.
        /// </summary>
        public byte[] StructToBytes(Object structObj, int size = 0)
        {
            if (size == 0)
            {
                size = Marshal.SizeOf(structObj);
            }
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(structObj, buffer, false);
                byte[] bytes = new byte[size];
                Marshal.Copy(buffer, bytes, 0, size);
                
                return bytes;
            }
            catch (Exception e)
            {
                Common.LogHelper.WriteLog(typeof(AudioInstance), "[StructToBytes] exception" + e.ToString());
                return null;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Copies the first nSize bytes into unmanaged memory and marshals them as strcutType. On
        /// failure, such as null bytes or fewer than nSize of them, it returns null, and callers
        /// that cast that null to a struct throw a NullReferenceException.
        /// </summary>
        public Object BytesToStruct(byte[] bytes, Type strcutType, int nSize)
        {
            if (bytes == null)
			{
                Common.LogHelper.WriteLog(typeof(AudioInstance), "[BytesToStruct] is null");
			}
            int size = Marshal.SizeOf(strcutType);
            IntPtr buffer = Marshal.AllocHGlobal(nSize);
            try
            {
                Marshal.Copy(bytes, 0, buffer, nSize);
                
                return Marshal.PtrToStructure(buffer, strcutType);
            }
            catch (Exception e)
            {
                Common.LogHelper.WriteLog(typeof(AudioInstance), "[BytesToStruct] is null" + e.ToString());
                return null;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        
    }
}
