using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using ValdeNix.Client;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace ValdeNix.Module.MainForm.Playback
{
    /// <summary>
    /// The playback timeline. Playback is finished by its own issue; this holds only what
    /// PlaybackForm1 calls, so it compiles and starts: the shown time and the cached recordings.
    /// </summary>
    public class TimeLineUserControl : UserControl
    {
        /// <summary>
        /// Raised with a TimeEventArgs when the user picks a time.
        /// </summary>
        public event EventHandler MouseSetTimeEvent;

        private PlaybackForm1 m_playbackForm = null;

        private DateTime m_showTime = DateTime.Now;

        private Collection<SequenceData> m_cacheRecordings = new Collection<SequenceData>();

        public void SetPlaybackForm(PlaybackForm1 playbackForm)
        {
            m_playbackForm = playbackForm;
        }

        public void SetCurSelectedPoliceInfo(ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo)
        {
        }

        public void SetListItem(List<Item> cameras)
        {
        }

        public void ClearCacheRecordings()
        {
            m_cacheRecordings.Clear();
        }

        public Collection<SequenceData> GetCacheRecordings()
        {
            return m_cacheRecordings;
        }

        public void SetShowTime(DateTime time)
        {
            m_showTime = time;
        }

        public DateTime GetTimeLineTime()
        {
            return m_showTime;
        }

        public void SetBigTimeSpan()
        {
        }

        public void SetSmallTimeSpan()
        {
        }
    }
}
