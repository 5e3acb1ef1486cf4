using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using VideoOS.Platform;

namespace JalroVan.Control
{
    public class DorderixTcpClient
    {
        public static String m_szIP = "127.0.0.1";
        public static int m_iPort = 45612;
        /// <summary>
        /// Starts as true. TryConnect and failed sends both update it, but only TryConnect sets it
        /// back to true.
        /// </summary>
        public static bool m_bConnected = true;

        public static bool IsConnected()
        {
            return m_bConnected;
        }
        public static bool TryConnect()
        {
            try
            {
                // Opening and at once closing a connection is the whole probe; no data is
                // exchanged.
                TcpClient client = new TcpClient(m_szIP, m_iPort);
                client.Close();
                m_bConnected = true;
            }
            catch (System.Exception exc)
            {
                m_bConnected = false;
            }

            return m_bConnected;
        }

        public static void fnGetServiceIP()
        {
          
            List<VideoOS.Platform.Item> lstCameras = Configuration.Instance.GetItemsByKind(Kind.Camera);

            foreach (Item clCameraList in lstCameras)
            {
                List<Item> lstCameraDevic = clCameraList.GetChildren();
                foreach (Item clCameraDevic in lstCameraDevic)
                {
                    // The last match wins, so with several servers the IP ends up as the hostname
                    // of the final camera iterated; the port is left unchanged.
                    if (clCameraDevic.FQID.Kind == Kind.Camera)
                    {
                        m_szIP = clCameraList.FQID.ServerId.ServerHostname;

                        if (m_szIP.ToLower().Equals("localhost"))
                        {
                            m_szIP = "127.0.0.1";
                        }
                    }
                }
            }
        }

        public static void fnSetServiceIP(String szIp ,int iPort)
        {
            m_szIP = szIp;
            m_iPort = iPort;
        }

        public String SendContentWithRecv(String szXmlPackage)
        {
            TcpClient client = null;
            try
            {
                //创建客户端
                client = new TcpClient(m_szIP, m_iPort);
                //获取网络流对象
                NetworkStream stream = client.GetStream();

                // Encoding.ASCII replaces every non-ASCII character with '?' before Base64 is
                // applied. Framing example: the 4-character body "QUI=" goes out as
                // "<Head>4</Head>QUI=".
                szXmlPackage = Base64Helper.Base64Encode(Encoding.ASCII, szXmlPackage);
                String szPackageLenth = "<Head>" + szXmlPackage.Length + "</Head>";
                szXmlPackage = szPackageLenth + szXmlPackage;


                byte[] buffer = Encoding.ASCII.GetBytes(szXmlPackage);
                stream.Write(buffer, 0, buffer.Length);
                //刷新数据缓冲区
                stream.Flush();

                int iRecvLen = 0;
                byte[] buffertemp = new byte[1024];
                String szRecvLenth = "";
                String szRecvMsg = "";

                //接收返回数据
                iRecvLen = stream.Read(buffertemp, 0, buffertemp.Length);
                // The whole header must arrive within this first read of at most 1024 bytes. A
                // reply of 6 characters or fewer leaves szRecvMsg empty, and the method returns
                // "".
                szRecvLenth = Encoding.Default.GetString(buffertemp, 0, iRecvLen);
                //判断数据大小
                if (szRecvLenth.Length > 6)
                {
                    // Skips the 6 characters of "<Head>". For "<Head>8</Head>QUJD", iPos is 1 and
                    // iLenth is 8, and the 4 body characters already read leave 4 to fetch in the
                    // loop.
                    szRecvLenth = szRecvLenth.Substring(6);
                    int iPos = szRecvLenth.IndexOf("</Head>");
                    String tempLenth = szRecvLenth.Substring(0, iPos);

                    int iLenth = Convert.ToInt32(tempLenth);
                    szRecvMsg = szRecvLenth.Substring(iPos + 7);

                    while (iLenth - szRecvMsg.Length > 0)
                    {
                        byte[] bufferRest = new byte[iLenth - szRecvMsg.Length];
                        iRecvLen = stream.Read(bufferRest, 0, bufferRest.Length);
                        // The server closed its side before the whole body came.
                        if (iRecvLen == 0)
                        {
                            throw new System.IO.EndOfStreamException("Reply shorter than its announced length");
                        }
                        szRecvMsg += Encoding.Default.GetString(bufferRest, 0, iRecvLen);
                    }
                    // Base64 text is ASCII, so decoding the received bytes with Encoding.Default
                    // keeps it intact. An invalid Base64 body throws and ends in the catch below.
                    szRecvMsg = Base64Helper.Base64Decode(Encoding.Default, szRecvMsg);
                }
                stream.Close();
                client.Close();
                return szRecvMsg;
            }
            catch (System.Exception exc)
            {

                m_bConnected = false;
                if (client != null)
                {
                    client.Close();
                }
            }

            // Any failure yields this fixed reply, which ConvertPackage parses as
            // ResponseStatus.fail.
            return "<Response><status>fail</status></Response>";
        }
    }
}
