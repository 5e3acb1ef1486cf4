using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NAudio.Codecs;
using NorteTia.Data;
using Sound;
using ValdeNix.Client;
using ValdeNix.Resources;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace ValdeNix.Module.MainForm.Preview
{
    /// <summary>
    /// Live view of the selected officer's body camera through the host's image viewer, beside a
    /// map panel that draws the officers' markers at their GPS positions. There are no map tiles:
    /// the markers are placed on a Web Mercator grid, centred on them.
    /// </summary>
    public class PreviewForm : Form
    {
        private class Marker
        {
            public double dLatitude;
            public double dLongitude;
            public string szPoliceID;
            public Color color;
            public Image image;
        }

        private ImageViewerControl m_imageViewer;

        private Panel m_mapPanel = new Panel();

        private bool m_bIsViewerConnected = false;

        /// <summary>
        /// Set when this form sends StartPreview_Request. The replies reach every client, so a
        /// reply is only taken while this form waits for one.
        /// </summary>
        private bool m_bIsPreviewRequested = false;

        private ValdeNixViewItemUserControl.PoliceInfo m_struCurPoliceInfo = default(ValdeNixViewItemUserControl.PoliceInfo);

        /// <summary>
        /// Markers added since the last clearMarker; showMarker makes them the drawn ones.
        /// </summary>
        private List<Marker> m_lstMarker = new List<Marker>();

        private List<Marker> m_lstShownMarker = new List<Marker>();

        /// <summary>
        /// The largest map zoom; the drawing zooms out until every marker fits.
        /// </summary>
        private int m_iZoom = 3;

        /// <summary>Set while a talk with an officer is on.</summary>
        private bool m_bAudioIntercom = false;

        /// <summary>
        /// Set when this form sends StartAudioIntercom_Request; as with the preview, a reply is
        /// only taken while this form waits for one.
        /// </summary>
        private bool m_bIsAudioParamRequested = false;

        private string m_szIntercomPoliceID;

        private NetworkStream m_audioStream;

        private Microphone m_microphone;

        private Button m_intercomButton = new Button();

        private Label m_intercomLabel = new Label();

        public PreviewForm()
        {
            this.BackColor = Color.Black;
            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            // The video and the map share the width equally.
            split.SizeChanged += (sender, e) => { if (split.Width > 100) split.SplitterDistance = split.Width / 2; };
            m_imageViewer = new ImageViewerControl();
            m_imageViewer.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(m_imageViewer);
            Panel intercomPanel = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            m_intercomButton.Image = Resource.icon_audiointercom_40;
            m_intercomButton.Text = "Intercom";
            m_intercomButton.TextImageRelation = TextImageRelation.ImageBeforeText;
            m_intercomButton.Dock = DockStyle.Left;
            m_intercomButton.Width = 120;
            m_intercomButton.FlatStyle = FlatStyle.Flat;
            m_intercomButton.ForeColor = Color.White;
            m_intercomButton.Click += IntercomButton_Click;
            m_intercomLabel.Dock = DockStyle.Fill;
            m_intercomLabel.ForeColor = Color.White;
            m_intercomLabel.TextAlign = ContentAlignment.MiddleLeft;
            intercomPanel.Controls.Add(m_intercomLabel);
            intercomPanel.Controls.Add(m_intercomButton);
            split.Panel1.Controls.Add(intercomPanel);
            m_mapPanel.Dock = DockStyle.Fill;
            m_mapPanel.BackColor = Color.FromArgb(30, 40, 30);
            m_mapPanel.Paint += MapPanel_Paint;
            split.Panel2.Controls.Add(m_mapPanel);
            this.Controls.Add(split);
        }

        public void MyClose()
        {
            StopAudioIntercom();
            if (m_bIsViewerConnected)
            {
                m_imageViewer.Disconnect();
                m_bIsViewerConnected = false;
            }
        }

        /// <summary>
        /// Stops the current live view and asks the service for the camera of the officer; an
        /// empty officer (a group was clicked) only stops it.
        /// </summary>
        public void SetCurSelectedPoliceInfo(ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo)
        {
            m_struCurPoliceInfo = struPoliceInfo;
            if (m_bIsViewerConnected)
            {
                m_imageViewer.Disconnect();
                m_bIsViewerConnected = false;
            }
            if (struPoliceInfo.szPoliceID != null)
            {
                m_bIsPreviewRequested = true;
                MilestoneDataInteraction.GetInstance().SendChat("", struPoliceInfo.szPoliceID, "StartPreview_Request");
            }
        }

        public void SOSPreviewRequest(ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo)
        {
            SetCurSelectedPoliceInfo(struPoliceInfo);
        }

        /// <summary>
        /// The service's reply names the officer's camera; its live view starts. Called on the
        /// chat thread.
        /// </summary>
        public void HandlePreviewResult(string szChannelName)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(HandlePreviewResult), szChannelName);
                return;
            }
            if (!m_bIsPreviewRequested)
            {
                return;
            }
            m_bIsPreviewRequested = false;
            foreach (Item camera in MilestoneDataInteraction.GetInstance().GetCameras())
            {
                if (camera.Name == szChannelName)
                {
                    m_imageViewer.CameraFQID = camera.FQID;
                    m_imageViewer.Initialize();
                    m_imageViewer.Connect();
                    m_bIsViewerConnected = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Asks the service for the audio parameters of the selected officer, or ends the talk that
        /// is on.
        /// </summary>
        private void IntercomButton_Click(object sender, EventArgs e)
        {
            if (m_bAudioIntercom)
            {
                StopAudioIntercom();
                return;
            }
            if (m_struCurPoliceInfo.szPoliceID == null)
            {
                ShowIntercomStatus("No police officer selected.");
                return;
            }
            m_bIsAudioParamRequested = true;
            ShowIntercomStatus("Calling police officer " + m_struCurPoliceInfo.szPoliceID + "...");
            MilestoneDataInteraction.GetInstance().SendChat(m_struCurPoliceInfo.szPoliceID, "", "StartAudioIntercom_Request");
        }

        public bool GetAudioIntercomStatus()
        {
            return m_bAudioIntercom;
        }

        /// <summary>The talk started: the button shows it is on.</summary>
        public void AudioIntercomSuccess()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(AudioIntercomSuccess));
                return;
            }
            m_intercomButton.BackColor = Color.SeaGreen;
            ShowIntercomStatus("Talking with police officer " + m_szIntercomPoliceID + ".");
        }

        /// <summary>
        /// The service's audio parameters (user name and password Base64): connects to its audio
        /// relay at ip:port, passes the handshake with the account, sends the microphone's audio and
        /// plays what comes back. Called on the chat thread; an empty result means the service has
        /// no talk for the officer.
        /// </summary>
        public void HandleAudioParam(string result, string ip, string port, string channel, string bitRate, string compressionType, string userName, string password)
        {
            if (!m_bIsAudioParamRequested)
            {
                return;
            }
            m_bIsAudioParamRequested = false;
            if (result != "true")
            {
                ShowIntercomStatus("Intercom refused: the officer's camera is offline or its gateway refused the account.");
                return;
            }
            m_szIntercomPoliceID = m_struCurPoliceInfo.szPoliceID;
            string szAccount = Encoding.UTF8.GetString(Convert.FromBase64String(userName)) + ";" + Encoding.UTF8.GetString(Convert.FromBase64String(password)) + ";" + m_szIntercomPoliceID;
            // The sampling rate is given in kHz.
            int iSampleRate = Convert.ToInt32(bitRate) * 1000;
            new Thread(() => RunAudioIntercom(ip, Convert.ToInt32(port), szAccount, iSampleRate, compressionType)) { IsBackground = true, Name = "AudioIntercom" }.Start();
        }

        /// <summary>
        /// Frames both ways: an 8-byte head {command or status, length of head and data} and the
        /// data. Ends when the service closes the session.
        /// </summary>
        private void RunAudioIntercom(string szIp, int iPort, string szAccount, int iSampleRate, string szCompression)
        {
            using (TcpClient client = new TcpClient())
            {
                try
                {
                    client.Connect(szIp, iPort);
                    client.ReceiveTimeout = 5000;
                    NetworkStream stream = client.GetStream();
                    WriteAudioFrame(stream, 10001, new byte[0]);
                    ReadAudio(stream, 8);
                    string szKey = "";
                    while (!szKey.EndsWith("</RSAKeyValue>"))
                    {
                        szKey += Encoding.UTF8.GetString(ReadAudio(stream, 1));
                    }
                    using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                    {
                        rsa.FromXmlString(szKey);
                        WriteAudioFrame(stream, 10002, Encoding.ASCII.GetBytes(Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(szAccount), false))));
                    }
                    if (BitConverter.ToInt32(ReadAudio(stream, 8), 0) != 1)
                    {
                        ShowIntercomStatus("Intercom refused by the service: wrong gateway account or the officer is offline.");
                        return;
                    }
                    client.ReceiveTimeout = 0;
                    m_microphone = new Microphone(iSampleRate);
                    m_microphone.DataAvailable += arrPcm => SendAudio(stream, EncodeAudio(arrPcm, szCompression));
                    m_audioStream = stream;
                    m_bAudioIntercom = true;
                    AudioIntercomSuccess();
                    using (Speaker speaker = new Speaker(iSampleRate))
                    {
                        // 20 ms frames stay within the relay's 800 bytes.
                        m_microphone.Start(20);
                        PlayAudio(stream, speaker, szCompression);
                    }
                }
                catch (Exception ex)
                {
                    if (!m_bAudioIntercom)
                    {
                        ShowIntercomStatus("Intercom failed: " + ex.Message);
                        return;
                    }
                }
            }
            m_microphone.Stop();
            m_audioStream = null;
            m_bAudioIntercom = false;
            BeginInvoke(new Action(() => m_intercomButton.BackColor = Color.Empty));
            ShowIntercomStatus("Intercom with police officer " + m_szIntercomPoliceID + " ended.");
        }

        /// <summary>Plays the audio that comes back until the service closes the session.</summary>
        private static void PlayAudio(NetworkStream stream, Speaker speaker, string szCompression)
        {
            while (true)
            {
                byte[] arrHead = ReadAudio(stream, 8);
                byte[] arrPcm = DecodeAudio(ReadAudio(stream, BitConverter.ToInt32(arrHead, 4) - 8), szCompression);
                speaker.Play(arrPcm, 0, arrPcm.Length);
            }
        }

        /// <summary>Asks the service to end the talk; the session ends when it closes (at the latest after 5 s).</summary>
        private void StopAudioIntercom()
        {
            NetworkStream stream = m_audioStream;
            if (stream == null)
            {
                return;
            }
            m_microphone.Stop();
            try
            {
                lock (stream)
                {
                    WriteAudioFrame(stream, 0, new byte[0]);
                }
            }
            catch (Exception)
            {
                // The session has ended already.
            }
            Task.Delay(5000).ContinueWith(t => stream.Close());
        }

        private void SendAudio(NetworkStream stream, byte[] arrData)
        {
            try
            {
                lock (stream)
                {
                    if (m_bAudioIntercom)
                    {
                        WriteAudioFrame(stream, 1, arrData);
                    }
                }
            }
            catch (Exception)
            {
                // The receiving side sees the session end.
            }
        }

        private static void WriteAudioFrame(NetworkStream stream, int iHead, byte[] arrData)
        {
            byte[] arrFrame = new byte[8 + arrData.Length];
            BitConverter.GetBytes(iHead).CopyTo(arrFrame, 0);
            BitConverter.GetBytes(arrFrame.Length).CopyTo(arrFrame, 4);
            arrData.CopyTo(arrFrame, 8);
            stream.Write(arrFrame, 0, arrFrame.Length);
        }

        private static byte[] ReadAudio(NetworkStream stream, int iCount)
        {
            byte[] arrData = new byte[iCount];
            for (int iRead = 0, n; iRead < iCount; iRead += n)
            {
                if ((n = stream.Read(arrData, iRead, iCount - iRead)) <= 0)
                {
                    throw new EndOfStreamException("The service closed the audio session.");
                }
            }
            return arrData;
        }

        /// <summary>16-bit PCM to the talk's compression (G.711 mu-law or A-law; PCM as it is).</summary>
        private static byte[] EncodeAudio(byte[] arrPcm, string szCompression)
        {
            if (szCompression != "G.711ulaw" && szCompression != "G.711alaw")
            {
                return arrPcm;
            }
            byte[] arrData = new byte[arrPcm.Length / 2];
            for (int i = 0; i < arrData.Length; i++)
            {
                short sample = BitConverter.ToInt16(arrPcm, 2 * i);
                arrData[i] = szCompression == "G.711ulaw" ? MuLawEncoder.LinearToMuLawSample(sample) : ALawEncoder.LinearToALawSample(sample);
            }
            return arrData;
        }

        private static byte[] DecodeAudio(byte[] arrData, string szCompression)
        {
            if (szCompression != "G.711ulaw" && szCompression != "G.711alaw")
            {
                return arrData;
            }
            byte[] arrPcm = new byte[arrData.Length * 2];
            for (int i = 0; i < arrData.Length; i++)
            {
                short sample = szCompression == "G.711ulaw" ? MuLawDecoder.MuLawToLinearSample(arrData[i]) : ALawDecoder.ALawToLinearSample(arrData[i]);
                BitConverter.GetBytes(sample).CopyTo(arrPcm, 2 * i);
            }
            return arrPcm;
        }

        private void ShowIntercomStatus(string szText)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(ShowIntercomStatus), szText);
                return;
            }
            m_intercomLabel.Text = szText;
        }

        public void setZoom()
        {
            m_iZoom = 15;
        }

        public void clearMarker()
        {
            m_lstMarker = new List<Marker>();
        }

        public void showMarker()
        {
            m_lstShownMarker = m_lstMarker;
            m_mapPanel.Invalidate();
        }

        public void AddMarker(double dLatitude, double dLongitude, string szPoliceID)
        {
            m_lstMarker.Add(new Marker { dLatitude = dLatitude, dLongitude = dLongitude, szPoliceID = szPoliceID, color = Color.DodgerBlue, image = Resource.local_police_nor });
        }

        public void AddSOSMarker(double dLatitude, double dLongitude, string szPoliceID)
        {
            m_lstMarker.Add(new Marker { dLatitude = dLatitude, dLongitude = dLongitude, szPoliceID = szPoliceID, color = Color.Red, image = Resource.icon_alarm_24 });
        }

        public void AddSelectedMarker(double dLatitude, double dLongitude, string szPoliceID)
        {
            m_lstMarker.Add(new Marker { dLatitude = dLatitude, dLongitude = dLongitude, szPoliceID = szPoliceID, color = Color.Yellow, image = Resource.local_police_pre });
        }

        public void updateMarker(double dLatitude, double dLongitude, string szPoliceID)
        {
            foreach (Marker marker in m_lstShownMarker)
            {
                if (marker.szPoliceID == szPoliceID)
                {
                    marker.dLatitude = dLatitude;
                    marker.dLongitude = dLongitude;
                }
            }
            m_mapPanel.Invalidate();
        }

        /// <summary>
        /// Web Mercator pixel position at the zoom, 256 pixels for the world at zoom 0.
        /// </summary>
        private static PointF Project(double dLatitude, double dLongitude, int iZoom)
        {
            double size = 256.0 * Math.Pow(2, iZoom);
            double sin = Math.Sin(dLatitude * Math.PI / 180.0);
            double x = (dLongitude + 180.0) / 360.0 * size;
            double y = (0.5 - Math.Log((1 + sin) / (1 - sin)) / (4 * Math.PI)) * size;
            return new PointF((float)x, (float)y);
        }

        private void MapPanel_Paint(object sender, PaintEventArgs e)
        {
            List<Marker> markers = m_lstShownMarker;
            if (markers.Count == 0)
            {
                return;
            }
            int iZoom = m_iZoom;
            RectangleF bounds = RectangleF.Empty;
            for (; iZoom >= 0; iZoom--)
            {
                PointF first = Project(markers[0].dLatitude, markers[0].dLongitude, iZoom);
                bounds = new RectangleF(first, SizeF.Empty);
                foreach (Marker marker in markers)
                {
                    PointF p = Project(marker.dLatitude, marker.dLongitude, iZoom);
                    bounds = RectangleF.Union(bounds, new RectangleF(p, SizeF.Empty));
                }
                if (bounds.Width <= m_mapPanel.Width - 80 && bounds.Height <= m_mapPanel.Height - 60)
                {
                    break;
                }
            }
            float dx = m_mapPanel.Width / 2f - (bounds.X + bounds.Width / 2f);
            float dy = m_mapPanel.Height / 2f - (bounds.Y + bounds.Height / 2f);
            e.Graphics.DrawString("zoom " + iZoom, this.Font, Brushes.Gray, 4, 4);
            foreach (Marker marker in markers)
            {
                PointF p = Project(marker.dLatitude, marker.dLongitude, iZoom);
                float x = p.X + dx;
                float y = p.Y + dy;
                using (Brush brush = new SolidBrush(marker.color))
                {
                    e.Graphics.FillEllipse(brush, x - 6, y - 6, 12, 12);
                    e.Graphics.DrawString(marker.szPoliceID, this.Font, brush, x + 8, y - 7);
                }
                if (marker.image != null)
                {
                    e.Graphics.DrawImage(marker.image, x - marker.image.Width / 2f, y - marker.image.Height);
                }
            }
        }
    }
}
