/*
 * Drives the ANPR alarm list through the same path the host uses and checks what it shows against
 * the alarms held by the shared server. Each test adds its own alarms through the alarm client, so
 * plates come from Unique and never clash with alarms left by other tests. A Screen builds a fresh
 * definition, shows its view item control in a form and exposes the control's private fields and
 * handlers by reflection. Tests then press buttons, set filter controls or call click handlers
 * directly, and read the grid, labels and server state back. Until pumps window messages while
 * polling, so alarms pushed to the view after it opened can reach the grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EvroVel;
using EvroVel.Module;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The ANPR alarm list as the host joins it: the definition's Init builds the workspace, whose
    /// view item's control is shown in a window; alarms come from the VMS server stand-in in this
    /// process. Other tests share that server, so counts are taken from it.
    /// </summary>
    public class EvroVelTests
    {
        /// <summary>
        /// The one alarm client for the master site, used by every test to add, update and read
        /// alarms directly, bypassing the view under test.
        /// </summary>
        private static readonly IAlarmClient Client;

        /// <summary>
        /// Runs once before the first test; StandIns.Start is called before the client is requested
        /// because the client is looked up by the master site's server id.
        /// </summary>
        static EvroVelTests()
        {
            StandIns.Start();
            Client = new AlarmClientManager().GetAlarmClient(EnvironmentManager.Instance.MasterSite.ServerId);
        }

        /// <summary>The plug-in in a window of the host, loaded (history read, live alarms on).</summary>
        private sealed class Screen : IDisposable
        {
            /// <summary>
            /// Each Screen owns its own definition, so every test starts from a fresh Init and
            /// Dispose closes only that one.
            /// </summary>
            public readonly EvroVelDefinition Definition = new EvroVelDefinition();
            public readonly AlarmListDisplayViewItemControl Ui;
            private readonly Form _form = new Form { Size = new Size(1300, 800) };

            /// <summary>
            /// Builds the view as the host would, then puts it in a 1300×800 form so the grid and
            /// labels get real handles and layout before the test reads them.
            /// </summary>
            public Screen()
            {
                // Init runs with the environment set to SmartClient, and the previous type is put
                // back right after so tests that run later see the environment unchanged.
                EnvironmentType previous = EnvironmentManager.Instance.EnvironmentType;
                EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
                Definition.Init();
                EnvironmentManager.Instance.EnvironmentType = previous;
                // The control is reached through the definition's own fields, so the test inspects
                // the very instance the plug-in fills, not a new one.
                Ui = Definition.m_evroVel.m_alarmListDisplay.alarmManger.ui;
                Ui.Dock = DockStyle.Fill;
                _form.Controls.Add(Ui);
                _form.Show();
                // Lets the messages queued by showing the form run before the constructor returns,
                // so the grid is drawn before the first assertion.
                Application.DoEvents();
            }

            /// <summary>
            /// Reads a private instance field of the control by name; a wrong name makes GetField
            /// return null and the call throw, and a wrong T throws on the cast.
            /// </summary>
            public T Get<T>(string name)
            {
                return (T)typeof(AlarmListDisplayViewItemControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Ui);
            }

            /// <summary>
            /// Invokes a private instance handler by name; an exception inside it reaches the test
            /// wrapped in a TargetInvocationException.
            /// </summary>
            public object Call(string name, params object[] args)
            {
                return typeof(AlarmListDisplayViewItemControl).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Ui, args);
            }

            public string Text(string label) { return Get<Control>(label).Text; }

            /// <summary>
            /// Column 3 holds the plate, and rows come in grid order, so index 0 is the top row.
            /// </summary>
            public List<string> Plates()
            {
                return Get<DataGridView>("m_DataGridAlarm").Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[3].Value).ToList();
            }

            /// <summary>
            /// Single throws when the plate is absent or shown twice, which also makes every lookup
            /// an assertion that the plate is listed exactly once.
            /// </summary>
            public DataGridViewRow Row(string plate)
            {
                return Get<DataGridView>("m_DataGridAlarm").Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[3].Value == plate);
            }

            /// <summary>
            /// Calls the grid's cell click handler directly for column 1 of the plate's row, with a
            /// left single click at 5,5 inside the cell and a null sender, so no real mouse input
            /// is needed.
            /// </summary>
            public void Click(string plate)
            {
                Call("OnCellClick", null, new DataGridViewCellMouseEventArgs(1, Row(plate).Index, 5, 5, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
            }

            /// <summary>
            /// PerformClick raises the button's Click event; DoEvents then runs whatever that
            /// handler queued before the test reads the result.
            /// </summary>
            public void Press(string button) { Get<Button>(button).PerformClick(); Application.DoEvents(); }

            /// <summary>
            /// The definition is closed before the form is disposed, so the view is shut down while
            /// its control still exists.
            /// </summary>
            public void Dispose()
            {
                Definition.Close();
                _form.Dispose();
            }
        }

        /// <summary>
        /// A seven-character plate such as "T3F9A0C": "T" plus the first six hex digits of a new
        /// Guid in upper case, short enough to use as a search prefix.
        /// </summary>
        private static string Unique() { return "T" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper(); }

        /// <summary>
        /// Only the width changes, so a test can tell the two snapshots of an alarm apart by
        /// Image.Width alone.
        /// </summary>
        private static byte[] Jpeg(int width)
        {
            var bitmap = new Bitmap(width, 40);
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(Color.Yellow);
            var ms = new MemoryStream();
            bitmap.Save(ms, ImageFormat.Jpeg);
            return ms.ToArray();
        }

        /// <summary>Adds an alarm as the plate producer raises it; returns its id.</summary>
        private static Guid Add(string plate, string camera = "Entrance camera", int color = 5, int speed = 80, DateTime? time = null, string message = "ANPR_List1")
        {
            // Looks up the camera by name among the children of the first camera group; Single
            // throws if no camera with that name exists there.
            Item source = Configuration.Instance.GetItemsByKind(Kind.Camera)[0].GetChildren().Single(c => c.Name == camera);
            // The description uses the same semicolon-separated Key:Value layout the view parses;
            // with the defaults, the detail test expects Color 5, VehicleType 3 and PlateColor 2
            // to be shown as red, truck and yellow, and State 1 counts as unread.
            var alarm = new Alarm
            {
                EventHeader = new EventHeader
                {
                    Message = message, Source = new EventSource { Name = source.Name, FQID = source.FQID }, Priority = 2,
                    Timestamp = time ?? DateTime.UtcNow
                },
                State = 1,
                Description = "Name:" + Convert.ToBase64String(Encoding.UTF8.GetBytes("Blacklist")) + ";Color:" + color +
                              ";VehicleType:3;SnapshotNum:2;PlateNumber:" + plate + ";Country:1;PlateColor:2;Speed:" + speed + ";"
            };
            // The first snapshot is 30 pixels wide and the second 60, which the detail test reads
            // back as the small and the big picture.
            alarm.SnapshotList.Add(new Snapshot { Image = Jpeg(30), SizeInBytes = Jpeg(30).Length });
            alarm.SnapshotList.Add(new Snapshot { Image = Jpeg(60), SizeInBytes = Jpeg(60).Length });
            return Client.Add(alarm);
        }

        /// <summary>
        /// Takes every alarm line from the server with an empty filter, then keeps only messages
        /// starting with ANPR_List, the set the view counts; "Motion" alarms drop out.
        /// </summary>
        private static List<AlarmLine> WatchListAlarms()
        {
            return Client.GetAlarmLines(0, int.MaxValue, new AlarmFilter { Conditions = new Condition[0], Orders = new OrderBy[0] }).Where(a => a.Message.StartsWith("ANPR_List")).ToList();
        }

        /// <summary>
        /// Polls up to 100 times at 50 ms, about five seconds, pumping messages each round so live
        /// updates can reach the grid; the final Assert reports a timeout as a test failure.
        /// </summary>
        private static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++) { Application.DoEvents(); Thread.Sleep(50); }
            Assert.True(condition());
        }

        [Fact]
        public void HistoryLoadsTheWatchListAlarmsWithTheirCounters()
        {
            string unread = Unique(), read = Unique(), other = Unique();
            Add(unread);
            // UpdateAlarm moves the alarm to state 4, which the view and the counters below treat
            // as read.
            Client.UpdateAlarm(Add(read), "", 4, 2, DateTime.UtcNow, "");
            Add(other, message: "Motion");
            List<AlarmLine> lines = WatchListAlarms();
            // The server is shared with other tests, so the expected counters come from the
            // server, with states 4 and 100 counted as read; for example, 10 lines of which 3 are
            // read give All(10), Readed(3) and Unread(7).
            int readCount = lines.Count(a => a.State == 4 || a.State == 100);
            using (var screen = new Screen())
            {
                Assert.Contains(unread, screen.Plates());
                Assert.Contains(read, screen.Plates());
                Assert.DoesNotContain(other, screen.Plates());
                // Column 4 holds the source camera's name.
                Assert.Equal("Entrance camera", screen.Row(unread).Cells[4].Value);
                Assert.Equal("All(" + lines.Count + ")", screen.Text("m_labelAll"));
                Assert.Equal("Readed(" + readCount + ")", screen.Text("m_labelReaded"));
                Assert.Equal("Unread(" + (lines.Count - readCount) + ")", screen.Text("m_labelUnread"));
            }
        }

        /// <summary>
        /// Empties the server's private alarm list, reached through the server instance that
        /// StandIns.Start returns, so the view opens with nothing and the new alarm must arrive
        /// live.
        /// </summary>
        [Fact]
        public void ANewAlarmAppearsLiveOnTop()
        {
            // The view opens on a site with no alarm yet, the first page empty.
            ((List<Alarm>)typeof(VmsServer.Server).GetField("_alarms", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(StandIns.Start())).Clear();
            using (var screen = new Screen())
            {
                string plate = Unique();
                Add(plate, "Car park camera");
                Until(() => screen.Plates().FirstOrDefault() == plate);
                // The list was emptied before the view opened, so the live alarm is the only one
                // and the counter reads 1.
                Assert.Equal("All(1)", screen.Text("m_labelAll"));
                Assert.Equal(plate, screen.Text("m_szPlate"));
            }
        }

        /// <summary>
        /// Checks that each control the view item manager generates is a separate instance with its
        /// own grid: both loop rounds must get a control parented to their own form, not the
        /// Screen's control, and each must list the plate.
        /// </summary>
        [Fact]
        public void EveryViewItemShownAndOneReopenedAfterDisposalGetsItsOwnAlarmList()
        {
            string plate = Unique();
            Add(plate);
            // Reads the private grid of any control, since the generated controls are not the
            // Screen's own Ui.
            Func<Control, List<string>> plates = c => ((DataGridView)typeof(AlarmListDisplayViewItemControl).GetField("m_DataGridAlarm", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(c)).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[3].Value).ToList();
            using (var screen = new Screen())
            {
                // The host asks the manager for a control for each view item it shows.
                ViewItemManager manager = screen.Definition.ViewItemPlugins[0].GenerateViewItemManager();
                // The second round runs after the first form, and with it the first control, has
                // been disposed.
                for (int i = 0; i < 2; i++)
                {
                    using (var form = new Form { Size = new Size(1300, 800) })
                    {
                        ViewItemUserControl control = manager.GenerateViewItemUserControl();
                        form.Controls.Add(control);
                        form.Show();
                        Application.DoEvents();
                        Assert.Same(form, control.Parent);
                        Assert.NotSame(form, screen.Ui.Parent);
                        Assert.Contains(plate, plates(control));
                    }
                }
            }
        }

        [Fact]
        public void ClickingARowShowsItsDetailMovesPlaybackAndMarksItRead()
        {
            string plate = Unique();
            DateTime time = DateTime.UtcNow.AddMinutes(-5);
            // Drops the sub-second ticks, for example 12:00:07.345 becomes 12:00:07.000, so the
            // exact Equal against the playback time cannot fail on fractions of a second.
            time = time.AddTicks(-(time.Ticks % TimeSpan.TicksPerSecond));
            Guid id = Add(plate, "Car park camera 2", time: time);
            var played = new List<DateTime>();
            // Records the time of every playback time indication sent while the view handles the
            // click; it is unregistered in finally so later tests do not keep feeding the list.
            object receiver = EnvironmentManager.Instance.RegisterReceiver((m, d, s) => { played.Add((DateTime)m.Data); return null; },
                new MessageIdFilter(MessageId.SmartClient.PlaybackCurrentTimeIndication));
            try
            {
                using (var screen = new Screen())
                {
                    screen.Click(plate);
                    Assert.Equal(plate, screen.Text("m_szPlate"));
                    Assert.Equal("Car park camera 2", screen.Text("m_szSource"));
                    Assert.Equal("red", screen.Text("m_szColor"));
                    Assert.Equal("truck", screen.Text("m_szVehicleType"));
                    Assert.Equal("yellow", screen.Text("m_szPlateColor"));
                    // The big picture gets the 60-wide second snapshot and the small one the
                    // 30-wide first snapshot.
                    Assert.Equal(60, screen.Get<PictureBox>("m_BigPicture").Image.Width);
                    Assert.Equal(30, screen.Get<PictureBox>("m_SmallPicture").Image.Width);
                    Assert.Equal(time, played.Last());
                    // Clicking an unread alarm sets it to state 4 on the server.
                    Assert.Equal(4, Client.Get(id).State);
                }
            }
            finally
            {
                EnvironmentManager.Instance.UnRegisterReceiver(receiver);
            }
        }

        [Fact]
        public void ClickingAnUnreadAlarmKeepsItsPriority()
        {
            string plate = Unique(), live = Unique();
            Guid id = Add(plate);
            using (var screen = new Screen())
            {
                screen.Click(plate);
                Assert.Equal(4, Client.Get(id).State);
                // Marking the alarm read leaves the priority of 2 that Add gave it; the second
                // half checks the same for an alarm that arrived live after the view opened.
                Assert.Equal(2, Client.Get(id).EventHeader.Priority);

                Guid liveId = Add(live);
                Until(() => screen.Plates().Contains(live));
                screen.Click(live);
                Assert.Equal(4, Client.Get(liveId).State);
                Assert.Equal(2, Client.Get(liveId).EventHeader.Priority);
            }
        }

        [Fact]
        public void SearchFindsByPlateColourSpeedTimeAndSourceCamera()
        {
            string prefix = Unique();
            DateTime now = DateTime.UtcNow;
            // The three alarms differ in camera, colour (5, 1, 5), speed (90, 30, 40) and age (1,
            // 2 and 3 hours), so each filter below removes a known subset; the plate prefix stays
            // in the text box throughout, so the filters add up.
            Add(prefix + "A", "Entrance camera", 5, 90, now.AddHours(-1));
            Add(prefix + "B", "Car park camera", 1, 30, now.AddHours(-2));
            Add(prefix + "C", "Entrance camera", 5, 40, now.AddHours(-3));
            using (var screen = new Screen())
            {
                screen.Get<TextBox>("m_szPlateNumberFilter").Text = prefix;
                screen.Press("m_buttonSearch");
                // Results come newest first, so A (1 hour old) leads and C (3 hours) is last.
                Assert.Equal(new[] { prefix + "A", prefix + "B", prefix + "C" }, screen.Plates());
                Assert.Equal("Custom Search", screen.Text("m_labelFilterStatus1"));

                // Index 4 keeps the two alarms with colour 5.
                screen.Get<ComboBox>("m_comboColor").SelectedIndex = 4;
                screen.Press("m_buttonSearch");
                Assert.Equal(new[] { prefix + "A", prefix + "C" }, screen.Plates());

                // With the limit of 50, the alarm at speed 90 stays and the one at 40 drops out.
                screen.Get<TextBox>("m_uiUpperLimit").Text = "50";
                screen.Press("m_buttonSearch");
                Assert.Equal(new[] { prefix + "A" }, screen.Plates());

                // Colour and speed filters are reset first so only the time window decides; from
                // 2.5 to 1.5 hours ago only B, 2 hours old, fits.
                screen.Get<ComboBox>("m_comboColor").SelectedIndex = -1;
                screen.Get<TextBox>("m_uiUpperLimit").Text = "";
                DateTimePicker from = screen.Get<DateTimePicker>("m_dataTimeFrom"), end = screen.Get<DateTimePicker>("m_dataTimeEnd");
                // The pickers work in local time, so the UTC times are converted, and Checked must
                // be set or the bound is ignored.
                from.Value = now.AddHours(-2.5).ToLocalTime();
                from.Checked = true;
                end.Value = now.AddHours(-1.5).ToLocalTime();
                end.Checked = true;
                screen.Press("m_buttonSearch");
                Assert.Equal(new[] { prefix + "B" }, screen.Plates());

                from.Checked = end.Checked = false;
                // Pressing the source filter opens the camera chooser; ticking a node and pressing
                // SourceSelectBtn writes the chosen camera into the filter's text.
                screen.Press("m_szSourceFilter");
                TreeView tree = screen.Get<TreeView>("SelectCameraTreeView");
                tree.Nodes["Entrance camera"].Checked = true;
                screen.Press("SourceSelectBtn");
                Assert.Equal("Entrance camera", screen.Text("m_szSourceFilter"));
                screen.Press("m_buttonSearch");
                Assert.Equal(new[] { prefix + "A", prefix + "C" }, screen.Plates());
            }
        }

        [Fact]
        public void ClearSearchShowsTheWholeListAndForgetsTheCameras()
        {
            string prefix = Unique();
            // B is added one minute after A, so B is the newer and is listed first.
            Add(prefix + "A", "Entrance camera", time: DateTime.UtcNow.AddMinutes(-2));
            Add(prefix + "B", "Car park camera", time: DateTime.UtcNow.AddMinutes(-1));
            using (var screen = new Screen())
            {
                screen.Press("m_szSourceFilter");
                screen.Get<TreeView>("SelectCameraTreeView").Nodes["Car park camera"].Checked = true;
                screen.Press("SourceSelectBtn");
                screen.Press("m_buttonSearch");
                Assert.DoesNotContain(prefix + "A", screen.Plates());

                // Clearing must reset the status label, show the whole list and empty the camera
                // filter text.
                screen.Press("m_buttonClearSearch");
                Assert.Equal("No filter", screen.Text("m_labelFilterStatus1"));
                Assert.Contains(prefix + "A", screen.Plates());
                Assert.Equal("", screen.Text("m_szSourceFilter"));

                screen.Get<TextBox>("m_szPlateNumberFilter").Text = prefix;
                screen.Press("m_buttonSearch");
                // With only the prefix set, both cameras' alarms come back, proving the earlier
                // Car park camera choice was dropped.
                Assert.Equal(new[] { prefix + "B", prefix + "A" }, screen.Plates());
            }
        }

        [Fact]
        public void QuickFiltersShowTheReadAndTheUnreadAlarms()
        {
            string read = Unique(), unread = Unique();
            Client.UpdateAlarm(Add(read), "", 4, 2, DateTime.UtcNow, "");
            Add(unread);
            using (var screen = new Screen())
            {
                // The quick filter handlers are called directly with a null sender, as the labels'
                // click events would call them.
                screen.Call("alarmRead_Click", null, EventArgs.Empty);
                Assert.Equal("Readed", screen.Text("m_labelFilterStatus1"));
                Assert.Contains(read, screen.Plates());
                Assert.DoesNotContain(unread, screen.Plates());

                screen.Call("alarmUnread_Click", null, EventArgs.Empty);
                Assert.Equal("Unread", screen.Text("m_labelFilterStatus1"));
                // The unread panel turns gray while the unread filter is on.
                Assert.Equal(Color.Gray, screen.Get<Panel>("m_panelUnread").BackColor);
                Assert.Contains(unread, screen.Plates());
                Assert.DoesNotContain(read, screen.Plates());

                screen.Call("alarmAll_Click", null, EventArgs.Empty);
                Assert.Equal("No filter", screen.Text("m_labelFilterStatus1"));
                Assert.Contains(read, screen.Plates());
                Assert.Contains(unread, screen.Plates());
            }
        }

        [Fact]
        public void PagingGoesPastTheFirstHundredRowsAndBack()
        {
            DateTime old = DateTime.UtcNow.AddDays(-3);
            // Adds 101 alarms three days old so that more than 100 watch-list alarms exist and a
            // second page is certain, even on an otherwise empty server.
            for (int i = 0; i < 101; i++) Add(Unique(), time: old.AddSeconds(i));
            // The expected total is capped at 2000, so the second page label is "101-" followed by
            // the smaller of that total and 200: 150 alarms give "101-150", 3000 give "101-200".
            int all = Math.Min(WatchListAlarms().Count, 2000);
            using (var screen = new Screen())
            {
                string first = screen.Plates()[0];
                Assert.Equal("1-100", screen.Text("m_filterLabel"));
                screen.Press("m_filterpicright");
                Assert.Equal("101-" + Math.Min(all, 200), screen.Text("m_filterLabel"));
                Assert.True(screen.Get<Button>("m_filterpicleft").Visible);
                // The top row of page one must not reappear on page two, and going back must
                // restore it and hide the left arrow again.
                Assert.DoesNotContain(first, screen.Plates());

                screen.Press("m_filterpicleft");
                Assert.Equal("1-100", screen.Text("m_filterLabel"));
                Assert.Equal(first, screen.Plates()[0]);
                Assert.False(screen.Get<Button>("m_filterpicleft").Visible);
            }
        }

        [Fact]
        public void ASavedRemarkShowsInTheRemarkColumnAndComesBackFromTheServer()
        {
            string plate = Unique();
            Guid id = Add(plate);
            using (var screen = new Screen())
            {
                screen.Click(plate);
                screen.Get<TextBox>("m_szRemark").Text = "stolen car";
                screen.Press("m_buttonSave");
                // Column 10 holds the remark and column 8 keeps the plate colour text after the
                // save.
                Assert.Equal("stolen car", screen.Row(plate).Cells[10].Value);
                Assert.Equal("yellow", screen.Row(plate).Cells[8].Value);
            }
            // Checked after the first view is disposed: saving a remark leaves the alarm in state
            // 100, and a new view must read the remark back from the server.
            Assert.Equal(100, Client.Get(id).State);
            using (var screen = new Screen())
            {
                Assert.Equal("stolen car", screen.Row(plate).Cells[10].Value);
            }
        }

        [Fact]
        public void SavingARemarkWhileTheGridHoldsEventRowsSavesItForTheShownAlarm()
        {
            string plate = Unique();
            Guid id = Add(plate);
            Item camera = Configuration.Instance.GetItemsByKind(Kind.Camera)[0].GetChildren().Single(c => c.Name == "Entrance camera");
            // Adds an ANPR event whose plate is the alarm's plate plus "E", so the event search
            // below finds exactly that one row.
            Client.AddEvent(new AnalyticsEvent
            {
                EventHeader = new EventHeader
                {
                    Message = "ANPR", Source = new EventSource { Name = camera.Name, FQID = camera.FQID }, Timestamp = DateTime.UtcNow,
                    CustomTag = "Color:5;VehicleType:1;SnapshotNum:0;PlateNumber:" + plate + "E;Country:1;PlateColor:2;Speed:50;"
                }
            });
            using (var screen = new Screen())
            {
                screen.Click(plate);
                ComboBox type = screen.Get<ComboBox>("m_comboSearchType");
                // Search type index 2 switches the search to events, replacing the alarm rows with
                // event rows.
                type.SelectedIndex = 2;
                screen.Get<TextBox>("m_szPlateNumberFilter").Text = plate;
                screen.Press("m_buttonSearch");
                Assert.Equal(new[] { plate + "E" }, screen.Plates());

                // Back to alarms, the Save button shows again while the event rows stay.
                type.SelectedIndex = 0;
                screen.Get<TextBox>("m_szRemark").Text = "stolen car";
                screen.Press("m_buttonSave");
            }
            // The remark is saved for the alarm clicked before the switch, which leaves that alarm
            // in state 100.
            Assert.Equal(100, Client.Get(id).State);
        }

        [Fact]
        public void AFullLastPageHidesTheRightArrow()
        {
            string prefix = Unique();
            DateTime old = DateTime.UtcNow.AddDays(-4);
            // Adds exactly 200 alarms with plates prefix000 to prefix199, one second apart, so the
            // prefix search yields two full pages.
            for (int i = 0; i < 200; i++) Add(prefix + i.ToString("D3"), time: old.AddSeconds(i));
            using (var screen = new Screen())
            {
                screen.Get<TextBox>("m_szPlateNumberFilter").Text = prefix;
                screen.Press("m_buttonSearch");
                screen.Press("m_filterpicright");
                Assert.Equal("101-200", screen.Text("m_filterLabel"));
                // The second page ends at the last result, so the right arrow is hidden.
                Assert.False(screen.Get<Button>("m_filterpicright").Visible);
                // Rows run newest first: page one holds 199 down to 100, so page two starts at
                // 099.
                Assert.Equal(prefix + "099", screen.Plates()[0]);
            }
        }
    }
}
