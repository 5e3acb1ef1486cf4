// Tests of the two-way audio relay (service side): the handshake and frames of the audio listener, against the device stand-in's gateway.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using milestoneService.Model;
using milestoneService.Module;
using Xunit;

namespace Tests
{
    public class AudioTests : IClassFixture<DeviceSiteFixture>
    {
        /// <summary>A client of the relay: 8-byte heads {command or status, length} before each payload.</summary>
        class RelayClient : IDisposable
        {
            readonly TcpClient m_client = new TcpClient();
            readonly NetworkStream m_stream;

            public RelayClient()
            {
                m_client.Connect("127.0.0.1", AudioListener.m_iPort);
                m_client.ReceiveTimeout = 5000;
                m_stream = m_client.GetStream();
            }

            public void Send(int head, byte[] payload)
            {
                byte[] frame = BitConverter.GetBytes(head).Concat(BitConverter.GetBytes(8 + payload.Length)).Concat(payload).ToArray();
                m_stream.Write(frame, 0, frame.Length);
            }

            public byte[] Read(int count)
            {
                byte[] data = new byte[count];
                for (int read = 0, n; read < count; read += n)
                    if ((n = m_stream.Read(data, read, count - read)) <= 0) throw new EndOfStreamException();
                return data;
            }

            /// <summary>The handshake; true when the service accepted the account and started the talk.</summary>
            public bool Open(string user, string password, string policeID)
            {
                Send(10001, new byte[0]);
                Assert.Equal(1, BitConverter.ToInt32(Read(8), 0));
                string key = "";
                while (!key.EndsWith("</RSAKeyValue>")) key += Encoding.UTF8.GetString(Read(1));
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(key);
                    Send(10002, Encoding.ASCII.GetBytes(Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(user + ";" + password + ";" + policeID), false))));
                }
                return BitConverter.ToInt32(Read(8), 0) == 1;
            }

            public void Dispose() { m_client.Close(); }
        }

        [Fact]
        public void TalkWithAnOnlineOfficer_AudioComesBackAndStopEndsTheSession()
        {
            using (RelayClient client = new RelayClient())
            {
                Assert.True(client.Open("admin", "Gateway123", "1001"));
                for (int i = 0; i < 3; i++)
                {
                    byte[] audio = Enumerable.Range(0, 800).Select(n => (byte)(n * 7 + i)).ToArray();
                    client.Send(1, audio);
                    byte[] head = client.Read(8);
                    Assert.Equal(new[] { 1, 808 }, new[] { BitConverter.ToInt32(head, 0), BitConverter.ToInt32(head, 4) });
                    Assert.Equal(audio, client.Read(800));
                }
                client.Send(0, new byte[0]);
                Assert.Throws<EndOfStreamException>(() => client.Read(1));
            }
        }

        [Fact]
        public void WrongAccountOfflineOfficerOrAGatewayRefusingTheServiceAreRefused()
        {
            using (RelayClient client = new RelayClient())
                Assert.False(client.Open("admin", "wrong", "1001"));
            using (RelayClient client = new RelayClient())
                Assert.False(client.Open("admin", "Gateway123", "1003"));
            DorderixDeviceSDKInfo gateway = MipDriverExchange.fnGetDeviceInfo().First(d => d.m_bDorderixGateWay);
            gateway.m_szPWD = "changed";
            try
            {
                using (RelayClient client = new RelayClient())
                    Assert.False(client.Open("admin", "changed", "1002"));
            }
            finally { gateway.m_szPWD = "Gateway123"; }
        }
    }
}
