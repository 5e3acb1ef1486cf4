using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorteTia.Data;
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

        private bool m_bAudioIntercom = false;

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
            m_mapPanel.Dock = DockStyle.Fill;
            m_mapPanel.BackColor = Color.FromArgb(30, 40, 30);
            m_mapPanel.Paint += MapPanel_Paint;
            split.Panel2.Controls.Add(m_mapPanel);
            this.Controls.Add(split);
        }

        public void MyClose()
        {
            m_bAudioIntercom = false;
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

        // Two-way audio is finished by its own issue; these members only keep their callers
        // compiling.
        public bool GetAudioIntercomStatus()
        {
            return m_bAudioIntercom;
        }

        public void AudioIntercomSuccess()
        {
        }

        public void HandleAudioParam(string result, string ip, string port, string channel, string bitRate, string compressionType, string userName, string password)
        {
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
