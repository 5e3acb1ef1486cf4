using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using ValdeNix.Client;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace ValdeNix.Module.MainForm.Playback
{
    /// <summary>
    /// The playback timeline: the date picker on the left, and to its right a ruler centred on the
    /// shown time with one bar row per camera of the selected officer, drawn where the host has
    /// recordings. A click on the ruler makes that time the shown one and raises MouseSetTimeEvent.
    /// Times are kept local; UTC times handed in are converted.
    /// </summary>
    public class TimeLineUserControl : UserControl
    {
        /// <summary>
        /// Raised with a TimeEventArgs when the user picks a time.
        /// </summary>
        public event EventHandler MouseSetTimeEvent;

        private PlaybackForm m_playbackForm = null;

        private DateTime m_showTime = DateTime.Now;

        private Collection<SequenceData> m_cacheRecordings = new Collection<SequenceData>();

        /// <summary>
        /// The local day whose recordings (with the day before and after) are in the cache;
        /// DateTime.MinValue once the cache is cleared.
        /// </summary>
        private DateTime m_cacheDay = DateTime.MinValue;

        private ValdeNixViewItemUserControl.PoliceInfo m_struCurPoliceInfo;

        private List<Item> m_lstCameras = new List<Item>();

        /// <summary>
        /// The widths of the ruler, from the closest zoom to the widest, and the one shown.
        /// </summary>
        private static readonly TimeSpan[] m_timeSpans = { TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(15),
            TimeSpan.FromHours(1), TimeSpan.FromHours(4), TimeSpan.FromHours(12), TimeSpan.FromDays(1) };
        private int m_iTimeSpanIndex = 3;

        private static readonly TimeSpan[] m_tickSteps = { TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(30), TimeSpan.FromMinutes(1),
            TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(15), TimeSpan.FromMinutes(30), TimeSpan.FromHours(1), TimeSpan.FromHours(2), TimeSpan.FromHours(4) };

        private DateTimePicker dateTimePicker1 = new DateTimePicker();
        private Label m_timeLabel = new Label();
        private bool m_bIsPickerSetByCode = false;

        private const int m_iRulerLeft = 125;

        public TimeLineUserControl()
        {
            DoubleBuffered = true;
            ForeColor = Color.White;
            dateTimePicker1.Format = DateTimePickerFormat.Short;
            dateTimePicker1.SetBounds(5, 2, 110, 20);
            dateTimePicker1.ValueChanged += dateTimePicker1_ValueChanged;
            m_timeLabel.SetBounds(5, 26, 115, 16);
            m_timeLabel.ForeColor = Color.White;
            Controls.Add(dateTimePicker1);
            Controls.Add(m_timeLabel);
            SetShowTime(m_showTime);
        }

        public void SetPlaybackForm(PlaybackForm playbackForm)
        {
            m_playbackForm = playbackForm;
        }

        public void SetCurSelectedPoliceInfo(ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo)
        {
            m_struCurPoliceInfo = struPoliceInfo;
        }

        /// <summary>
        /// Keeps the officer's cameras among those given: the camera the service names for the
        /// officer's body camera (chan, kept in szChannelInfo).
        /// </summary>
        public void SetListItem(List<Item> cameras)
        {
            m_lstCameras = cameras.FindAll(camera => m_struCurPoliceInfo.szPoliceID != null && camera.Name == m_struCurPoliceInfo.szChannelInfo);
            m_cacheDay = DateTime.MinValue;
            Invalidate();
        }

        public void ClearCacheRecordings()
        {
            m_cacheRecordings.Clear();
            m_cacheDay = DateTime.MinValue;
        }

        /// <summary>
        /// The recorded sequences of the officer's cameras from the day before the shown day to the
        /// day after, asked of the host again when the shown day changes.
        /// </summary>
        public Collection<SequenceData> GetCacheRecordings()
        {
            if (m_cacheDay != m_showTime.Date)
            {
                m_cacheDay = m_showTime.Date;
                m_cacheRecordings.Clear();
                foreach (Item camera in m_lstCameras)
                {
                    foreach (SequenceData sequence in new SequenceDataSource(camera).GetData(m_cacheDay.AddDays(-1).ToUniversalTime(), m_cacheDay.AddDays(2).ToUniversalTime()))
                    {
                        m_cacheRecordings.Add(sequence);
                    }
                }
            }
            return m_cacheRecordings;
        }

        /// <summary>
        /// Moves the timeline; called from the playback controller's thread too, also after the
        /// window is gone.
        /// </summary>
        public void SetShowTime(DateTime time)
        {
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(new Action<DateTime>(SetShowTime), time);
                }
                return;
            }
            m_showTime = time.Kind == DateTimeKind.Utc ? time.ToLocalTime() : DateTime.SpecifyKind(time, DateTimeKind.Local);
            m_timeLabel.Text = m_showTime.ToString("HH:mm:ss");
            if (dateTimePicker1.Value.Date != m_showTime.Date)
            {
                m_bIsPickerSetByCode = true;
                dateTimePicker1.Value = m_showTime;
                m_bIsPickerSetByCode = false;
            }
            Invalidate();
        }

        public DateTime GetTimeLineTime()
        {
            return m_showTime;
        }

        public void SetBigTimeSpan()
        {
            m_iTimeSpanIndex = Math.Max(0, m_iTimeSpanIndex - 1);
            Invalidate();
        }

        public void SetSmallTimeSpan()
        {
            m_iTimeSpanIndex = Math.Min(m_timeSpans.Length - 1, m_iTimeSpanIndex + 1);
            Invalidate();
        }

        /// <summary>
        /// The playback form decides whether the date may change; the picker then shows the
        /// timeline's date again if it refused.
        /// </summary>
        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
            if (m_bIsPickerSetByCode || m_playbackForm == null)
            {
                return;
            }
            m_playbackForm.dateTimePicker1_ValueChanged(DateTime.SpecifyKind(dateTimePicker1.Value.Date + m_showTime.TimeOfDay, DateTimeKind.Local));
            m_bIsPickerSetByCode = true;
            dateTimePicker1.Value = m_showTime;
            m_bIsPickerSetByCode = false;
        }

        private DateTime TimeAt(int x)
        {
            int width = Math.Max(1, Width - m_iRulerLeft - 5);
            int center = m_iRulerLeft + width / 2;
            return m_showTime.AddTicks((long)((double)(x - center) * m_timeSpans[m_iTimeSpanIndex].Ticks / width));
        }

        private float XOf(DateTime time)
        {
            int width = Math.Max(1, Width - m_iRulerLeft - 5);
            return m_iRulerLeft + width / 2f + (float)((time - m_showTime).Ticks * (double)width / m_timeSpans[m_iTimeSpanIndex].Ticks);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || e.X < m_iRulerLeft)
            {
                return;
            }
            SetShowTime(TimeAt(e.X));
            EventHandler handler = MouseSetTimeEvent;
            if (handler != null)
            {
                handler(this, new TimeEventArgs { Time = m_showTime });
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            int right = Width - 5;
            TimeSpan span = m_timeSpans[m_iTimeSpanIndex];
            DateTime first = TimeAt(m_iRulerLeft), last = TimeAt(right);

            // Ticks and their labels.
            TimeSpan step = Array.Find(m_tickSteps, s => span.Ticks / s.Ticks <= 8);
            string format = step.TotalMinutes < 1 ? "HH:mm:ss" : "HH:mm";
            using (var font = new Font(FontFamily.GenericSansSerif, 7))
            using (var pen = new Pen(Color.Gray))
            {
                for (DateTime t = new DateTime(first.Ticks - first.Ticks % step.Ticks + step.Ticks, DateTimeKind.Local); t < last; t = t.Add(step))
                {
                    float x = XOf(t);
                    g.DrawLine(pen, x, 14, x, 20);
                    g.DrawString(t.ToString(format), font, Brushes.Gray, x - 14, 1);
                }
                g.DrawLine(pen, m_iRulerLeft, 20, right, 20);
            }

            // One row per camera, filled where it recorded.
            Collection<SequenceData> recordings = GetCacheRecordings();
            int rowHeight = m_lstCameras.Count == 0 ? 0 : Math.Min(12, Math.Max(3, (Height - 24) / m_lstCameras.Count));
            using (var brush = new SolidBrush(Color.FromArgb(70, 160, 90)))
            {
                for (int i = 0; i < m_lstCameras.Count; i++)
                {
                    foreach (SequenceData sequence in recordings)
                    {
                        if (sequence.EventHeader.Name != m_lstCameras[i].Name || sequence.EventSequence.EndDateTime.ToLocalTime() < first
                            || sequence.EventSequence.StartDateTime.ToLocalTime() > last)
                        {
                            continue;
                        }
                        float x1 = Math.Max(m_iRulerLeft, XOf(sequence.EventSequence.StartDateTime.ToLocalTime()));
                        float x2 = Math.Min(right, XOf(sequence.EventSequence.EndDateTime.ToLocalTime()));
                        g.FillRectangle(brush, x1, 23 + i * rowHeight, Math.Max(1, x2 - x1), rowHeight - 1);
                    }
                }
            }

            // The shown time.
            float center = XOf(m_showTime);
            g.DrawLine(Pens.Red, center, 12, center, Height);
        }
    }
}
