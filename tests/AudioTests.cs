// Tests of two-way audio: the service's relay (handshake and frames of the audio listener) and the body-camera
// plug-in's intercom in the example host, against the device stand-in's gateway.
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using milestoneService.Model;
using milestoneService.Module;
using NAudio.Codecs;
using NAudio.Wave;
using ValdeNix.Client;
using ValdeNix.Module.MainForm.Preview;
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
                // A ReceiveTimeout of 5000 ms makes a read that gets nothing for 5 s throw
                // IOException, so the test fails instead of hanging.
                m_client.Connect("127.0.0.1", AudioListener.m_iPort);
                m_client.ReceiveTimeout = 5000;
                m_stream = m_client.GetStream();
            }

            /// <summary>Sends the frame in pieces of the given size, a pause between them.</summary>
            public void Send(int head, byte[] payload, int piece = int.MaxValue)
            {
                // A frame is the head, then the total length counting the 8-byte head, both Int32
                // in BitConverter's machine byte order, then the payload. An empty payload gives
                // length 8, and 160 bytes give 168.
                byte[] frame = BitConverter.GetBytes(head).Concat(BitConverter.GetBytes(8 + payload.Length)).Concat(payload).ToArray();
                // The increment step also sleeps 20 ms after every piece. With the default size
                // the whole frame goes in one write; with piece 4, a 168-byte frame goes in 42
                // writes, about 0.84 s.
                for (int i = 0; i < frame.Length; i += piece, Thread.Sleep(20))
                    m_stream.Write(frame, i, Math.Min(piece, frame.Length - i));
            }

            public byte[] Read(int count)
            {
                byte[] data = new byte[count];
                // NetworkStream.Read may return fewer bytes than asked, so this loops until count
                // bytes are in. A return of 0 means the far end closed, and that is reported as
                // EndOfStreamException.
                for (int read = 0, n; read < count; read += n)
                    if ((n = m_stream.Read(data, read, count - read)) <= 0) throw new EndOfStreamException();
                return data;
            }

            /// <summary>The handshake; true when the service accepted the account and started the talk.</summary>
            public bool Open(string user, string password, string policeID)
            {
                // First step: head 10001 with no payload. The reply head must carry status 1; its
                // length field is not used.
                Send(10001, new byte[0]);
                Assert.Equal(1, BitConverter.ToInt32(Read(8), 0));
                // The key's size is not taken from the head, so bytes are read one at a time until
                // the text ends with </RSAKeyValue>. This never reads past the key.
                string key = "";
                while (!key.EndsWith("</RSAKeyValue>")) key += Encoding.UTF8.GetString(Read(1));
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(key);
                    // Second step: user;password;policeID is encrypted with that public key, where
                    // false selects PKCS#1 v1.5 padding rather than OAEP. The result is sent as
                    // Base64 in ASCII under head 10002.
                    Send(10002, Encoding.ASCII.GetBytes(Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(user + ";" + password + ";" + policeID), false))));
                }
                // Only the first Int32 of the reply head is checked, and 1 means the talk was
                // accepted.
                return BitConverter.ToInt32(Read(8), 0) == 1;
            }

            public void Dispose() { m_client.Close(); }
        }

        [Fact]
        public void WrongAccountOfflineOfficerOrAGatewayRefusingTheServiceAreRefused()
        {
            // The gateway does not take this password.
            using (RelayClient client = new RelayClient())
                Assert.False(client.Open("admin", "wrong", "1001"));
            // Officer 1003 is set offline in the fixture's site settings.
            using (RelayClient client = new RelayClient())
                Assert.False(client.Open("admin", "Gateway123", "1003"));
            // Here the service's own stored gateway password is changed, and the client sends that
            // same "changed" password, while the gateway still expects Gateway123. The finally
            // block restores the password because the fixture's device list is shared by every
            // other test.
            DorderixDeviceSDKInfo gateway = MipDriverExchange.fnGetDeviceInfo().First(d => d.m_bDorderixGateWay);
            gateway.m_szPWD = "changed";
            try
            {
                using (RelayClient client = new RelayClient())
                    Assert.False(client.Open("admin", "changed", "1002"));
            }
            finally { gateway.m_szPWD = "Gateway123"; }
        }

        [Fact]
        public void AudioThatArrivesInPiecesComesBackWhole()
        {
            using (RelayClient client = new RelayClient())
            {
                Assert.True(client.Open("admin", "Gateway123", "1001"));
                // Bytes 0..159 go under head 1, four at a time. The reply's length field must be
                // 168 and the payload must come back byte for byte, so the pieces have to be
                // joined into one frame. The reply's head value is not checked.
                byte[] audio = Enumerable.Range(0, 160).Select(i => (byte)i).ToArray();
                client.Send(1, audio, 4);
                Assert.Equal(8 + audio.Length, BitConverter.ToInt32(client.Read(8), 4));
                Assert.Equal(audio, client.Read(audio.Length));
            }
        }
    }

    /// <summary>
    /// The preview form's intercom in the body-camera plug-in's host (this class's other part has it), with the
    /// service and the gateway in this process; sound through WAV files.
    /// </summary>
    public partial class ValdeNixTests : IClassFixture<DeviceSiteFixture>
    {
        /// <summary>
        /// The status is the text of m_intercomLabel inside the m_previewForm field. Both are
        /// reached by name through Field, and the text is read inside Ui.
        /// </summary>
        string IntercomStatus() { return Ui(() => Field<Label>(Field<PreviewForm>("m_previewForm"), "m_intercomLabel").Text); }

        void UntilIntercom(string status)
        {
            // This polls at most 80 times, 50 ms apart (about 4 s), and then asserts, so a timeout
            // fails showing the label's last text.
            for (int i = 0; i < 80 && !IntercomStatus().StartsWith(status); i++) Thread.Sleep(50);
            Assert.StartsWith(status, IntercomStatus());
        }

        /// <summary>Selects the officer (null: keeps the selection) and clicks the intercom button.</summary>
        void ClickIntercom(string policeID)
        {
            // Selection and click run in one Ui call, selection first, so the click acts on the
            // officer just set. The PoliceInfo carries only szPoliceID.
            Ui(() =>
            {
                PreviewForm form = Field<PreviewForm>("m_previewForm");
                if (policeID != null)
                    form.SetCurSelectedPoliceInfo(new ValdeNixViewItemUserControl.PoliceInfo { szPoliceID = policeID });
                Field<Button>(form, "m_intercomButton").PerformClick();
            });
        }

        [Fact]
        public void IntercomWithAnOnlineOfficer_TheMicrophoneComesBackToTheSpeakerUntilStopped()
        {
            string input = Path.GetTempFileName(), output = Path.GetTempFileName();
            // These are set before the click, so the intercom takes its microphone from the input
            // file and writes its speaker to the output file. Both files are deleted in the
            // finally block, but the variables stay set.
            Environment.SetEnvironmentVariable("SOUND_INPUT_FILE", input);
            Environment.SetEnvironmentVariable("SOUND_OUTPUT_FILE", output);
            try
            {
                // The input is 8000 samples of a 440 Hz sine at 16 kHz with amplitude 8000: half a
                // second of sound, written as 16-bit mono.
                short[] sound = Enumerable.Range(0, 8000).Select(i => (short)(8000 * Math.Sin(i * 2 * Math.PI * 440 / 16000))).ToArray();
                using (WaveFileWriter writer = new WaveFileWriter(input, new WaveFormat(16000, 16, 1)))
                    writer.WriteSamples(sound, 0, sound.Length);
                ClickIntercom("1001");
                UntilIntercom("Talking with police officer 1001");
                // Two seconds of talk, four times the sound's length, pass before the second
                // click. That click, with 1001 still selected, ends the talk.
                Thread.Sleep(2000);
                ClickIntercom(null);
                UntilIntercom("Intercom with police officer 1001 ended");
                using (WaveFileReader reader = new WaveFileReader(output))
                {
                    byte[] heard = new byte[reader.Length];
                    reader.Read(heard, 0, heard.Length);
                    // The expected samples are the input samples passed through μ-law encoding and
                    // decoding, because that round trip loses precision. The sequences must also
                    // match in length, so every sample must come back exactly once. heard.Length /
                    // 2 counts the 16-bit samples.
                    Assert.Equal(sound.Select(v => MuLawDecoder.MuLawToLinearSample(MuLawEncoder.LinearToMuLawSample(v))),
                        Enumerable.Range(0, heard.Length / 2).Select(i => BitConverter.ToInt16(heard, 2 * i)));
                }
            }
            finally
            {
                File.Delete(input);
                File.Delete(output);
            }
        }

        [Fact]
        public void IntercomWithAnOfflineOfficerOrAGatewayRefusingTheServicesAccount_TheFormSaysRefused()
        {
            // Officer 1003 is offline in the site settings. Officer 1002 is online, but the
            // service's gateway password is changed, so both attempts must end in "Intercom
            // refused". The finally block restores the password for the other tests.
            ClickIntercom("1003");
            UntilIntercom("Intercom refused");
            DorderixDeviceSDKInfo gateway = MipDriverExchange.fnGetDeviceInfo().First(d => d.m_bDorderixGateWay);
            gateway.m_szPWD = "changed";
            try
            {
                ClickIntercom("1002");
                UntilIntercom("Intercom refused");
            }
            finally { gateway.m_szPWD = "Gateway123"; }
        }
    }
}
