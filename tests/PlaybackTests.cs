/*
 * Drives the playback tab of one shared host through its private controls. The constructor feeds
 * the officer group and officer list through the chat client, activates the playback toolbar
 * plugin on the UI thread and waits for the officer tree. Each test then selects an officer node
 * and presses buttons, speed items or points on the timeline. Results are read back from the
 * form's fields, the timeline time and the play mode, polling with Until where the frame thread
 * answers later. Because xUnit keeps one host for the whole class, Dispose stops the form's
 * controller after every test so the next test starts from a stopped playback. The two closing
 * tests build hosts of their own.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Chat.Client;
using ValdeNix;
using ValdeNix.Module.MainForm.Playback;
using ValdeNix.Tab;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Body-camera playback in the example host: officer 1001's camera records without a break
    /// (2024 to 2030), officer 1002's in three pieces on 6 January 2025 (site file).
    /// </summary>
    public class PlaybackTests : ValdeNixHostTests, IClassFixture<ValdeNixTests.Host>, IDisposable
    {
        /// <summary>
        /// The form under test, read from the host's control by field name; the timeline is then
        /// read from this form.
        /// </summary>
        private readonly PlaybackForm form;
        private readonly TimeLineUserControl timeline;

        public PlaybackTests(ValdeNixTests.Host host) : base(host)
        {
            form = Field<PlaybackForm>(host.Control, "m_playbackForm");
            timeline = Field<TimeLineUserControl>(form, "m_objTimeLineUserControl");
            // Both answers are fed as if they had come from the server. Each officer's entry
            // carries a camera name, which the tests later compare with the playing channel's
            // Name.
            ChatClient.GetInstance().OnClickSend(new ChatData { szType = "PoliceGroup_Response", szData = "<PoliceGroupList><GroupName>Patrol</GroupName></PoliceGroupList>" });
            ChatClient.GetInstance().OnClickSend(new ChatData { szType = "PoliceInfoList_Response", szData = "<PoliceInfoList>" + Officer("1001") + Officer("1002") + "</PoliceInfoList>" });
            // The playback plugin is found by the title of a freshly generated instance and
            // activated through Ui, on the window's thread.
            Ui(() => ((DorderixBodyCameraToolbarPlugin)host.Definition.WorkSpaceToolbarPlugins
                .First(t => t.GenerateWorkSpaceToolbarPluginInstance().Title == ValdeNixDefinition.g_szPlaybackTabName))
                .GetDorderixBodyCameraToolbarPluginInstance().Activate());
            // Officer 1002 is the last entry of the list, so the tests wait for its node before
            // any of them selects an officer.
            Until(() => Node("1002") != null);
        }

        /// <summary>The form's controller stops, so its time indications end with the test.</summary>
        public void Dispose()
        {
            EnvironmentManager.Instance.SendMessage(new Message("SmartClient.PlaybackCommand",
                new PlaybackCommandData { Command = "PlayStop" }), Field<FQID>(form, "m_objPlaybackController"));
        }

        /// <summary>
        /// Builds one officer entry. The chan value is the camera name that NextFrame and the
        /// assertions use, so Officer("1001") plays as "Body camera 1001".
        /// </summary>
        private static string Officer(string id)
        {
            return "<PoliceInfo><ID>" + id + "</ID><Name>Officer " + id + "</Name><GroupName>Patrol</GroupName><Online>true</Online>"
                + "<SOSStatus>false</SOSStatus><ip>127.0.0.23</ip><chan>Body camera " + id + "</chan></PoliceInfo>";
        }

        private void Select(string id) { MouseDown(() => Node(id), 4); }

        private void Click(string control) { Ui(() => Field<Button>(form, control).PerformClick()); }

        private void Speed(string item) { Ui(() => Field<ToolStripMenuItem>(form, item).PerformClick()); }

        /// <summary>A left click on the timeline dx pixels right of the shown time.</summary>
        private void ClickTimeline(int dx)
        {
            // OnMouseDown is protected, so it is invoked by reflection instead of sending real
            // input. The x is 125 + (Width - 130) / 2 + dx: on a 730 px wide timeline a dx of 100
            // clicks at x 525, y 30.
            Ui(() => typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(timeline,
                new object[] { new MouseEventArgs(MouseButtons.Left, 1, 125 + (timeline.Width - 130) / 2 + dx, 30, 0) }));
        }

        /// <summary>
        /// This value is in UTC: the click test compares it with the timeline time only after
        /// ToUniversalTime.
        /// </summary>
        private DateTime Shown { get { return Ui(() => Field<DateTime>(form, "m_curShowImageTime")); } }

        private DateTime TimelineTime { get { return Ui(() => timeline.GetTimeLineTime()); } }

        /// <summary>
        /// The play mode as text; the tests expect Forward, Reverse or Stop.
        /// </summary>
        private string Mode { get { return Ui(() => form.m_enumPlayMode); } }

        /// <summary>The shown frame's time, once a frame of the camera newer than the one given is shown.</summary>
        private DateTime NextFrame(string camera, DateTime after)
        {
            // The field is read twice so that the Name check runs only once a channel is set. With
            // DateTime.MinValue as after, the first frame of the camera is accepted.
            Until(() => Field<Item>(form, "m_curPlayingChannel") != null && Field<Item>(form, "m_curPlayingChannel").Name == camera && Shown != after);
            return Shown;
        }

        [Fact]
        public void PlayForwardShowsTheOfficersFramesAtTheChosenSpeed()
        {
            Select("1001");
            // xToolStripMenuItem6 is the 16 x item, as the button text checked next shows.
            Speed("xToolStripMenuItem6");
            Assert.Equal("16 x", Ui(() => Field<Button>(form, "SpeedBtn").Text));
            Click("ForwardBtn");
            DateTime first = NextFrame("Body camera 1001", DateTime.MinValue);
            // At 16 x, one second of waiting moves about 16 s of recording; the range of 8 to 24
            // allows half of that either way for frame and thread timing.
            Thread.Sleep(1000);
            Assert.InRange((Shown - first).TotalSeconds, 8, 24);
            Assert.Equal("Forward", Mode);
            // The frame takes the form but for the 90 px of buttons and timeline.
            Assert.InRange(Ui(() => Field<PictureBox>(form, "pictureBox").Height), Ui(() => form.ClientSize.Height) - 100, Ui(() => form.ClientSize.Height) - 80);
        }

        [Fact]
        public void EachNewFrameReleasesTheFrameShownBefore()
        {
            Select("1001");
            Speed("xToolStripMenuItem6");
            Click("ForwardBtn");
            NextFrame("Body camera 1001", DateTime.MinValue);
            // The image and its time are read together on the UI thread so the pair belongs to one
            // frame.
            Tuple<Image, DateTime> before = Ui(() => Tuple.Create(Field<PictureBox>(form, "pictureBox").Image, Shown));
            // A newer shown time means the form has put another image in place of the one held
            // here.
            NextFrame("Body camera 1001", before.Item2);
            // A released picture has no size any more.
            Assert.Throws<ArgumentException>(() => before.Item1.Width);
        }

        [Fact]
        public void PlayReverseGoesBackAtAQuarterSpeed()
        {
            Select("1001");
            // xToolStripMenuItem is the quarter speed item: two seconds in reverse should move the
            // timeline back about 0.5 s, checked within 0.2 to 1.5 s.
            Speed("xToolStripMenuItem");
            Click("ReverseBtn");
            NextFrame("Body camera 1001", DateTime.MinValue);
            // The start is taken after the first frame, so the delay before playback begins is not
            // counted.
            DateTime start = TimelineTime;
            Thread.Sleep(2000);
            Assert.InRange((start - TimelineTime).TotalSeconds, 0.2, 1.5);
            Assert.Equal("Reverse", Mode);
        }

        [Fact]
        public void StopHoldsTheTimeline()
        {
            Select("1001");
            Click("ForwardBtn");
            NextFrame("Body camera 1001", DateTime.MinValue);
            Click("startAndStopBtn");
            Assert.Equal("Stop", Mode);
            DateTime stopped = TimelineTime;
            // After the stop, the timeline time must stay exactly equal for 600 ms.
            Thread.Sleep(600);
            Assert.Equal(stopped, TimelineTime);
        }

        [Fact]
        public void ZoomInAndOutChangesTheTimeAClickPicks()
        {
            Select("1001");
            // Each call clicks 100 px right of the current time and returns how far the timeline
            // moved in seconds, which is the span that 100 px covers at the present zoom.
            Func<double> clickSpan = () => { DateTime before = TimelineTime; ClickTimeline(100); return (TimelineTime - before).TotalSeconds; };
            double normal = clickSpan();
            Click("bigBtn");
            double zoomedIn = clickSpan();
            // Two presses of smallBtn start from the zoomed-in scale; the assertion needs the span
            // after them to exceed the unzoomed one.
            Click("smallBtn");
            Click("smallBtn");
            double zoomedOut = clickSpan();
            Assert.True(zoomedIn > 0 && zoomedIn < normal && normal < zoomedOut, zoomedIn + " " + normal + " " + zoomedOut);
        }

        [Fact]
        public void ClickOnTheTimelineShowsTheFrameOfThatTime()
        {
            Select("1001");
            Click("ForwardBtn");
            DateTime played = NextFrame("Body camera 1001", DateTime.MinValue);
            // Playback is stopped before the click so the timeline is not moving when its time is
            // read; -200 px lands before the frame just played.
            Click("startAndStopBtn");
            ClickTimeline(-200);
            // The timeline time is local; converted to UTC it can be compared with the form's
            // shown time.
            DateTime clicked = TimelineTime.ToUniversalTime();
            Assert.True(clicked < played);
            // A frame the stopped playback had under way may come first.
            Until(() => Shown == clicked.AddTicks(-(clicked.Ticks % TimeSpan.TicksPerSecond)));
            // The controller is moved to the frame shown, and the timeline with it.
            Until(() => TimelineTime.ToUniversalTime() == Shown);
        }

        [Fact]
        public void DateChangeShowsThatDaysRecordingsOfTheOfficersCamera()
        {
            Select("1002");
            // The picker is set to midday of the officer's recording day; the timeline must move
            // to that date and cache its recordings.
            Ui(() => Field<DateTimePicker>(timeline, "dateTimePicker1").Value = new DateTime(2025, 1, 6, 12, 0, 0));
            Assert.Equal(new DateTime(2025, 1, 6), TimelineTime.Date);
            // The cached recordings are the day's pieces of the selected officer's camera in start
            // order, each printed as camera name and HH:mm range.
            Collection<SequenceData> recordings = Ui(() => timeline.GetCacheRecordings());
            Assert.Equal(new[] { "Body camera 1002 08:00-08:20", "Body camera 1002 09:30-10:15", "Body camera 1002 13:00-13:05" },
                recordings.Select(s => s.EventHeader.Name + " " + s.EventSequence.StartDateTime.ToString("HH:mm") + "-" + s.EventSequence.EndDateTime.ToString("HH:mm")));
        }

        [Fact]
        public void DateChangeWhilePlayingIsRefused()
        {
            Select("1001");
            Click("ForwardBtn");
            NextFrame("Body camera 1001", DateTime.MinValue);
            DateTimePicker picker = Field<DateTimePicker>(timeline, "dateTimePicker1");
            // BeginInvoke rather than Ui: the change opens a modal message box, and a blocking
            // call would not return while that box is open and waiting for CloseMessage.
            host.Window.BeginInvoke((Action)(() => picker.Value = new DateTime(2025, 1, 6)));
            Assert.Equal("Stop playback first.", CloseMessage());
            // After the refusal the picker goes back to the timeline's date, and playback keeps
            // going forward.
            Until(() => picker.Value.Date == TimelineTime.Date);
            Assert.Equal("Forward", Mode);
        }

        [Fact]
        public void PlayWithNoOfficerSelectedShowsItsMessage()
        {
            Select("1001");
            // A MouseDown on the officer's parent group node leaves no officer selected.
            MouseDown(() => Node("1001").Parent, 4);
            // A 64 by 48 image is put in first, so a wider picture shows that the form has drawn
            // its message in its place.
            Ui(() => Field<PictureBox>(form, "pictureBox").Image = new Bitmap(64, 48));
            Click("ForwardBtn");
            Assert.Equal("Stop", Mode);
            // The message is written in white on a black picture.
            Until(() =>
            {
                // Pixels are read from a copy, and the using disposes only that copy. Any red
                // channel above 40 counts as the white text.
                using (var b = new Bitmap(Field<PictureBox>(form, "pictureBox").Image))
                    return b.Width > 64 && Enumerable.Range(0, b.Height).Any(y => Enumerable.Range(0, b.Width).Any(x => b.GetPixel(x, y).R > 40));
            });
        }

        [Fact]
        public void ForwardPastTheEndOfARecordingGoesOnWithTheNextOne()
        {
            Select("1002");
            // The handler takes local time, so the UTC moment three seconds before the first
            // recording piece ends is converted first.
            Ui(() => form.dateTimePicker1_ValueChanged(new DateTime(2025, 1, 6, 8, 19, 57, DateTimeKind.Utc).ToLocalTime()));
            Speed("xToolStripMenuItem4");
            Click("ForwardBtn");
            // m_newVideoStartTime reaching the start of the next piece, in UTC, shows that
            // playback went on over the gap to it.
            Until(() => Field<DateTime>(form, "m_newVideoStartTime") == new DateTime(2025, 1, 6, 9, 30, 0, DateTimeKind.Utc));
        }

        [Fact]
        public void ClosingThePluginEndsTheFrameThread()
        {
            // A host of its own, so disposing it leaves the class fixture's host running.
            var other = new ValdeNixTests.Host();
            PlaybackForm playback = Field<PlaybackForm>(other.Control, "m_playbackForm");
            Thread thread = Field<Thread>(playback, "m_objRecvThread");
            Assert.True(thread.IsAlive);
            // Closed while its controller plays: the controller's time indications keep coming.
            FQID controller = Field<FQID>(playback, "m_objPlaybackController");
            EnvironmentManager.Instance.SendMessage(new Message("SmartClient.PlaybackCommand",
                new PlaybackCommandData { Command = "PlayForward", Speed = 1 }), controller);
            // Disposing the host must end the frame thread within 4 s, even though the controller
            // is still playing.
            other.Dispose();
            Assert.True(thread.Join(4000));
            // Half a second lets time indications reach the closed plugin. The controller is then
            // stopped so it does not keep playing into later tests.
            Thread.Sleep(500);
            EnvironmentManager.Instance.SendMessage(new Message("SmartClient.PlaybackCommand",
                new PlaybackCommandData { Command = "PlayStop" }), controller);
        }

        [Fact]
        public void ClosingThePluginReleasesThePlaybackFormAndItsController()
        {
            var other = new ValdeNixTests.Host();
            PlaybackForm playback = Field<PlaybackForm>(other.Control, "m_playbackForm");
            TimeLineUserControl otherTimeline = Field<TimeLineUserControl>(playback, "m_objTimeLineUserControl");
            other.Dispose();
            // Disposing the host disposes the playback form as well.
            Assert.True(playback.IsDisposed);
            // The closed form's controller moving no longer reaches the form.
            DateTime shown = otherTimeline.GetTimeLineTime();
            EnvironmentManager.Instance.SendMessage(new Message("SmartClient.PlaybackCommand", new PlaybackCommandData
                { Command = "Goto", DateTime = new DateTime(2025, 1, 6, 9, 0, 0, DateTimeKind.Utc) }), Field<FQID>(playback, "m_objPlaybackController"));
            Assert.Equal(shown, otherTimeline.GetTimeLineTime());
        }
    }
}
