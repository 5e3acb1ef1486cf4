// Stand-in for the host SDK's data types: alarms, events with snapshots, recorded sequences and JPEG frames of recordings.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace VideoOS.Platform.Data
{
    public class EventSource
    {
        public string Name { get; set; }
        public FQID FQID { get; set; }
    }

    public class EventHeader
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Message { get; set; }
        public DateTime Timestamp { get; set; }
        public EventSource Source { get; set; }
        public int Priority { get; set; }
        public string CustomTag { get; set; }
    }

    public class Snapshot
    {
        public byte[] Image { get; set; }
        public int SizeInBytes { get; set; }
        public DateTime TimeOffset { get; set; }
    }

    public class BaseEvent
    {
        public EventHeader EventHeader { get; set; }
    }

    public class AnalyticsEvent : BaseEvent
    {
        public string Description { get; set; }
        public List<Snapshot> SnapshotList { get; set; } = new List<Snapshot>();
    }

    public class Alarm
    {
        public EventHeader EventHeader { get; set; }
        public string Description { get; set; }
        public int State { get; set; }
        public string AssignedTo { get; set; }
        public List<Snapshot> SnapshotList { get; set; } = new List<Snapshot>();
    }

    public class EventSequence
    {
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
    }

    public class SequenceData
    {
        public EventHeader EventHeader { get; set; }
        public EventSequence EventSequence { get; set; }
    }

    /// <summary>The recorded sequences of a camera, as the site file lists them.</summary>
    public class SequenceDataSource
    {
        private readonly Item _item;
        public SequenceDataSource(Item item) { _item = item; }

        /// <summary>Sequences that overlap the span, oldest first; times in UTC.</summary>
        public List<SequenceData> GetData(DateTime startUtc, DateTime endUtc)
        {
            var result = new List<SequenceData>();
            // Sequences come from the recordings listed in the site file, not from a recording
            // server.
            foreach (SiteSequence s in Recordings.Of(_item))
                if (s.End >= startUtc && s.Start <= endUtc)
                    result.Add(new SequenceData
                    {
                        EventHeader = new EventHeader { Name = _item.Name, Timestamp = s.Start, Source = new EventSource { Name = _item.Name, FQID = _item.FQID } },
                        EventSequence = new EventSequence { StartDateTime = s.Start, EndDateTime = s.End }
                    });
            return result;
        }
    }

    public class JPEGData
    {
        public DateTime DateTime { get; set; }
        public DateTime NextDateTime { get; set; }
        public DateTime PreviousDateTime { get; set; }
        public byte[] Bytes { get; set; }
        public Rectangle CroppingDefined { get; set; }
    }

    /// <summary>Frames of a camera's recordings, one a second, each a plain picture stamped with the camera name and time.</summary>
    public class JPEGVideoSource
    {
        private readonly Item _item;
        private List<SiteSequence> _sequences;

        public JPEGVideoSource(Item item) { _item = item; }

        public void Init() { _sequences = Recordings.Of(_item); }

        public void Close() { _sequences = null; }

        /// <summary>
        /// The latest frame at or before the UTC time (in a gap, the last frame of the sequence before it), else null.
        /// A sequence has a frame each second from its start, and its last frame at its end.
        /// </summary>
        public object GetAtOrBefore(DateTime utc)
        {
            if (_sequences == null) throw new CommunicationMIPException("JPEGVideoSource is not initialised");
            SiteSequence s = null;
            foreach (SiteSequence candidate in _sequences)
                if (candidate.Start <= utc && (s == null || candidate.Start > s.Start)) s = candidate;
            if (s == null) return null;
            // Take a sequence from 10:00:00 to 10:00:05.5 UTC. A request for 10:00:02.7 gives t =
            // 10:00:02, with previous 10:00:01 and next 10:00:03. A request for 10:00:07 gives t =
            // End (10:00:05.5), with next equal to t and previous 10:00:00 + (Ceiling(5.5) - 1) =
            // 10:00:05.
            DateTime t = utc >= s.End ? s.End : s.Start.AddSeconds(Math.Floor((utc - s.Start).TotalSeconds));
            return new JPEGData
            {
                DateTime = t,
                PreviousDateTime = t == s.Start ? t : t == s.End ? s.Start.AddSeconds(Math.Ceiling((s.End - s.Start).TotalSeconds) - 1) : t.AddSeconds(-1),
                NextDateTime = t == s.End ? t : t.AddSeconds(1) < s.End ? t.AddSeconds(1) : s.End,
                Bytes = Render(_item.Name, t),
                CroppingDefined = new Rectangle(0, 0, 640, 360)
            };
        }

        internal static byte[] Render(string camera, DateTime utc)
        {
            using (var bmp = new Bitmap(640, 360))
            using (Graphics g = Graphics.FromImage(bmp))
            using (var font = new Font(FontFamily.GenericSansSerif, 20))
            using (var ms = new MemoryStream())
            {
                g.Clear(Color.FromArgb(30, 40, 60));
                g.DrawString(camera + "\n" + utc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"), font, Brushes.White, 20, 20);
                bmp.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }
    }

    internal static class Recordings
    {
        internal static List<SiteSequence> Of(Item item)
        {
            foreach (SiteHardware hw in Configuration.Instance.Site.Hardware)
                foreach (SiteCamera cam in hw.Cameras)
                    if (cam.Id == item.FQID.ObjectId)
                        return cam.Recordings.ConvertAll(s => new SiteSequence { Start = s.Start.ToUniversalTime(), End = s.End.ToUniversalTime() });
            return new List<SiteSequence>();
        }
    }
}
