/*
 * Drives the people counting plug-in on a UI thread of its own and checks what it shows.
 * NorteTiaUi runs Definition.Init on a message-pumping STA thread whose timer answers modal
 * dialogs. NorteTiaTests reaches the plug-in's private controls and handlers by reflection and
 * runs each action on that thread through Display.Invoke. Counts come in as events and alarms
 * added through the alarm client, and as report replies sent over the chat or handed straight to
 * the display's chat callback; the requests the plug-in sends are collected from ChatEvent into
 * Sent. The static constructor starts the UI thread before it takes the display and side panel
 * instances, and the class fixture stops that thread after the last test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Chat.Client;
using NorteTia;
using NorteTia.Conditions;
using NorteTia.Display;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Proxy.AlarmClient;
using Xunit;
using Message = VideoOS.Platform.Messaging.Message;

namespace Tests
{
    /// <summary>
    /// The people counting plug-in as the host joins it: one definition Init, alarms, events and the chat through a
    /// VMS server stand-in in this process; replies are sent as the service sends them.
    /// </summary>
    /// <summary>
    /// The plug-in on a UI thread of its own that pumps messages, as in the host: chat and alarm messages are handed
    /// over to it. There a timer answers the modal dialogs: those of the people counting tests, and the plug-in's own
    /// at any time (a service in this process answers each report request, with an error when no device answers).
    /// </summary>
    public static class NorteTiaUi
    {
        /// <summary>
        /// There is one plug-in definition for the whole process; Start initialises it, and the
        /// tests read its parts.
        /// </summary>
        public static readonly NorteTiaDefinition Definition = new NorteTiaDefinition();
        /// <summary>Texts of the message boxes answered; the file name the next save dialog is given.</summary>
        public static readonly List<string> Boxes = new List<string>();
        /// <summary>
        /// The timer reads this when it answers a dialog that has a Save button, so a test sets it
        /// before clicking export.
        /// </summary>
        public static string SaveAs;
        /// <summary>
        /// While this is false, the timer answers only dialogs created on its own thread; while
        /// true, it also answers those of other threads, such as a dialog opened by a test's direct
        /// call.
        /// </summary>
        public static volatile bool Answering;
        /// <summary>
        /// Holds the dialog answered last, so a dialog still open on the next tick is not answered
        /// twice.
        /// </summary>
        private static Form s_answered;
        private static Thread s_ui;
        /// <summary>
        /// Stop writes this from a test thread and the UI loop reads it, hence volatile.
        /// </summary>
        private static volatile bool s_stopped;

        public static void Start()
        {
            // Start blocks on this event until Init has run and the timer is running, so callers
            // can use the plug-in's instances as soon as it returns.
            var ready = new ManualResetEvent(false);
            s_ui = new Thread(() =>
            {
                EnvironmentType previous = EnvironmentManager.Instance.EnvironmentType;
                // Init runs with the environment type set to SmartClient; the previous type is
                // restored right after, so the rest of the process keeps its own type.
                EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
                Definition.Init();
                EnvironmentManager.Instance.EnvironmentType = previous;
                // A WinForms timer ticks on the thread that created it, so Answer runs between the
                // messages this loop pumps.
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) => Answer();
                timer.Start();
                ready.Set();
                // Mono's X11 queue can fail on a window another thread dropped; the loop goes on until Stop, then this
                // thread itself closes its windows. Not through ExitThread: without Application.Run here, Mono posts its
                // quit message to the first UI thread, the tests' own, whose next modal dialog would then end at once.
                while (!s_stopped)
                {
                    try { Application.DoEvents(); }
                    catch (NullReferenceException) { }
                    Thread.Sleep(10);
                }
                // Only forms created on this thread are closed here; forms of other threads are
                // left to their own threads.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList())
                    form.Close();
            }) { IsBackground = true };
            // WinForms dialogs need a single-threaded apartment, and the apartment must be set
            // before the thread starts.
            s_ui.SetApartmentState(ApartmentState.STA);
            s_ui.Start();
            ready.WaitOne();
        }

        /// <summary>
        /// When the people counting tests are done, the plug-in leaves the alarms and the chat and its UI thread ends:
        /// Mono's X11 driver fails at times while windows of two UI threads paint, and later classes host their own.
        /// </summary>
        public static void Stop()
        {
            // Removes the two handlers the display control registered, so alarms and chat replies
            // no longer reach it once the UI thread has ended.
            DisplayUserControl display = NorteTiaDefinition.m_objNorteTia.GetDisplayPluginInstance().GetDisplayManagerInstance().GetDisplayUserControlInstance();
            NorteTia.Data.MilestoneDataInteraction.GetInstance().MilestoneAlarmNotify -= display.fnHandleMilestoneAlarmCallBack;
            NorteTia.Data.MilestoneDataInteraction.GetInstance().ChatNotify -= display.fnHandleMilestoneChatCallBack;
            s_stopped = true;
            // Waits at most ten seconds. The thread is a background thread, so it cannot keep the
            // process alive if it has not ended by then.
            s_ui.Join(10000);
        }

        /// <summary>
        /// xUnit disposes a class fixture after the last test of its class, and that is when the UI
        /// thread is stopped.
        /// </summary>
        public class Fixture : IDisposable
        {
            public void Dispose() { Stop(); }
        }

        /// <summary>The newest modal dialog: the file name into a save dialog, OK elsewhere (its texts kept).</summary>
        private static void Answer()
        {
            Form form;
            // Another thread's form can open or close meanwhile; the next tick looks again.
            try { form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible); }
            catch (InvalidOperationException) { return; }
            // Skips when there is no dialog, when the dialog is the one already answered, or when
            // Answering is off and the dialog is owned by another thread.
            if (form == null || form == s_answered || (!Answering && form.InvokeRequired)) return;
            s_answered = form;
            // Reads the dialog's private string fields through reflection, which is how a message
            // box's text reaches Boxes. Boxes is locked because the tests read and clear it from
            // their own thread.
            lock (Boxes)
                foreach (FieldInfo f in form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(string)))
                    Boxes.Add((string)f.GetValue(form));
            // The answer runs on the dialog's own thread through BeginInvoke, so the timer does
            // not wait for the click to finish.
            form.BeginInvoke((Action)(() =>
            {
                List<Control> controls = All(form).ToList();
                Button save = controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Save");
                // In a save dialog, the combo box whose text holds Statistics_ receives the file
                // name before Save is clicked.
                if (save != null) controls.OfType<ComboBox>().First(c => c.Text.Contains("Statistics_")).Text = SaveAs;
                Button ok = save ?? controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "OK");
                // Save takes precedence over OK, and a dialog with neither is closed.
                if (ok != null) ok.PerformClick(); else form.Close();
            }));
        }

        /// <summary>
        /// Walks the control tree depth first, yielding each parent before its children.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c)) yield return child;
            }
        }
    }

    public class NorteTiaTests : IClassFixture<NorteTiaUi.Fixture>, IDisposable
    {
        private static readonly NorteTiaDefinition Definition = NorteTiaUi.Definition;
        private static readonly DisplayUserControl Display;
        private static readonly SCWorkSpaceSidePanelUserControl Side;
        private static readonly IAlarmClient Alarms;
        /// <summary>
        /// Holds every ChatData the plug-in sends, as collected by the ChatEvent handler below. It
        /// is locked because the handler and the tests run on different threads.
        /// </summary>
        private static readonly List<ChatData> Sent = new List<ChatData>();
        private static readonly List<string> Boxes = NorteTiaUi.Boxes;

        static NorteTiaTests()
        {
            StandIns.Start();
            NorteTiaUi.Start();
            // These are taken only after NorteTiaUi.Start has returned, by which time Init has run
            // on the UI thread.
            Display = NorteTiaDefinition.m_objNorteTia.GetDisplayPluginInstance().GetDisplayManagerInstance().GetDisplayUserControlInstance();
            Side = NorteTiaDefinition.m_objConditionSidePanel.GetSCWorkSpaceSidePanelUserControlInstance();
            // The master site's alarm client, through which the tests add events and alarms.
            Alarms = new AlarmClientManager().GetAlarmClient(EnvironmentManager.Instance.MasterSite.ServerId);
            ChatClient.GetInstance().ChatEvent += (m, d, s) => { lock (Sent) Sent.Add((ChatData)m.Data); return null; };
        }

        /// <summary>
        /// xUnit builds one instance per test and disposes it afterwards, so Answering is on just
        /// for the length of each test.
        /// </summary>
        public NorteTiaTests() { NorteTiaUi.Answering = true; }

        public void Dispose() { NorteTiaUi.Answering = false; }

        /// <summary>Runs the action on the plug-in's UI thread, as a person's click does.</summary>
        private static void OnUi(Action action)
        {
            // Invoke waits for the action to finish on the UI thread, so the test reads results
            // only after it.
            Display.Invoke(action);
        }

        private static T Field<T>(object o, string name)
        {
            // Reads a private instance field by name. GetField returns null for an unknown name,
            // so a wrong name fails with a NullReferenceException.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private static void Call(object o, string name)
        {
            // Calls a private click handler as the control itself would, with a null sender and
            // empty arguments.
            OnUi(() => o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, new object[] { null, EventArgs.Empty }));
        }

        private static void Until(Func<bool> condition)
        {
            // Polls up to 100 times, 50 ms apart (about five seconds), then asserts once more so
            // that a condition never met fails the test.
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
            Assert.True(condition());
        }

        private static Item Camera(string name)
        {
            return NorteTia.Data.MilestoneDataInteraction.GetInstance().GetCameras().First(c => c.Name == name);
        }

        /// <summary>Chooses exactly these cameras through the side panel's picker, as a person does.</summary>
        private static void Choose(params string[] names)
        {
            // Clearing first makes the choice exactly these names. The picker is then opened, its
            // nodes are checked by Name, and SelectedBtn_Click takes them.
            Call(Side, "ClearListBtn_Click");
            Call(Side, "SelectCameraBtn_Click");
            OnUi(() =>
            {
                foreach (TreeNode node in Field<TreeView>(Side, "SelectCameraTreeView").Nodes)
                    node.Checked = names.Contains(node.Name);
            });
            Call(Side, "SelectedBtn_Click");
        }

        /// <summary>Waits for the report request sent for the camera, of the report type.</summary>
        private static ChatData Request(Item camera, string reportType)
        {
            ChatData found = null;
            Until(() =>
            {
                // A request matches on its type, on the camera's object id as address, and on the
                // report type inside its XML; the first match sent is returned.
                lock (Sent) found = Sent.FirstOrDefault(c => c.szType == "PeopleCounting_Request" && c.szIp == camera.FQID.ObjectId.ToString()
                    && c.szData.Contains("<reportType>" + reportType + "</reportType>"));
                return found != null;
            });
            return found;
        }

        private static string Report(params int[] enterExit)
        {
            string matches = "";
            // Values are taken in enter, exit pairs, one matchElement per pair: Report(10, 6, 20,
            // 8) gives 10/6 and 20/8. The count of values must therefore be even.
            for (int i = 0; i < enterExit.Length; i += 2)
                matches += "<matchElement><enterCount>" + enterExit[i] + "</enterCount><exitCount>" + enterExit[i + 1] + "</exitCount></matchElement>";
            return "<CountingStatisticsResult><responseStatusStrg>OK</responseStatusStrg><matchList>" + matches + "</matchList></CountingStatisticsResult>";
        }

        private static void Reply(Item camera, string data)
        {
            // The reply goes through the chat with the camera's object id as its address, as a
            // service answer does.
            ChatClient.GetInstance().OnClickSend(new ChatData { szType = "PeopleCounting_Response", szIp = camera.FQID.ObjectId.ToString(), szData = data });
        }

        [Fact]
        public void PluginInit_RegistersItsParts_AndTheTabsSwitchDisplayAndSidePanel()
        {
            // Each of these lists holds one plug-in, and the two toolbar plug-ins are the history
            // and realtime tabs.
            Assert.Single(Definition.WorkSpacePlugins);
            Assert.Single(Definition.ViewItemPlugins);
            Assert.Single(Definition.SidePanelPlugins);
            Assert.Equal(2, Definition.WorkSpaceToolbarPlugins.Count);
            // The view item's control must be the very display instance that the definition holds.
            Assert.Same(Display, Definition.ViewItemPlugins[0].GenerateViewItemManager().GenerateViewItemUserControl());

            // Activating the history tab shows the history panel and the side panel's report type
            // choice; activating the realtime tab below hides that choice again.
            OnUi(() => Definition.m_objHistoryToolbar.GenerateWorkSpaceToolbarPluginInstance().Activate());
            Assert.True(Field<Panel>(Display, "HistoryPanel").Visible);
            Assert.False(Field<Panel>(Display, "RealtimePanel").Visible);
            Assert.True(Field<Panel>(Side, "ReportTypePanel").Visible);

            OnUi(() => Definition.m_objRealtimeToolbar.GenerateWorkSpaceToolbarPluginInstance().Activate());
            Assert.True(Field<Panel>(Display, "RealtimePanel").Visible);
            Assert.False(Field<Panel>(Side, "ReportTypePanel").Visible);
        }

        [Fact]
        public void ChosenCameras_ShowTodaysCountsSummedOverTheCameras()
        {
            DateTime now = DateTime.Now, today = DateTime.Today;
            // Builds an analytics event for one camera, with the given message, a local time
            // stored as UTC, and a counts tag.
            Func<string, string, DateTime, string, AnalyticsEvent> ev = (camera, message, time, tag) => new AnalyticsEvent
            {
                EventHeader = new EventHeader { Message = message, Name = message, Timestamp = time.ToUniversalTime(), CustomTag = tag, Source = new EventSource { Name = camera, FQID = Camera(camera).FQID } }
            };
            // Today's three events fall at a third, a half and two thirds of the time since
            // midnight, so they lie between midnight and now whatever the hour.
            Alarms.AddEvent(ev("Car park camera", "PeopleCounting", today + TimeSpan.FromTicks((now - today).Ticks / 3), "Enter:4\r\nExit:1\r\nPass:0"));
            Alarms.AddEvent(ev("Car park camera", "PeopleCounting", today + TimeSpan.FromTicks((now - today).Ticks * 2 / 3), "Enter:9\r\nExit:5\r\nPass:1"));
            Alarms.AddEvent(ev("Car park camera 2", "PeopleCounting", today + TimeSpan.FromTicks((now - today).Ticks / 2), "Enter:3\r\nExit:2\r\nPass:0"));
            // An event from an hour before midnight and one with another message are added so that
            // the test shows neither counts.
            Alarms.AddEvent(ev("Car park camera 2", "PeopleCounting", today.AddHours(-1), "Enter:100\r\nExit:0\r\nPass:0"));
            Alarms.AddEvent(ev("Car park camera 2", "ANPR_List1", now.AddSeconds(-1), "Enter:50\r\nExit:0\r\nPass:0"));

            Choose("Body camera 1002", "Car park camera", "Car park camera 2");

            // Entries are 9 from the later Car park camera event plus 3 from Car park camera 2,
            // giving 12. Exits are 5 plus 2, giving 7, and 12 minus 7 leaves 5 staying. The
            // earlier 4, yesterday's 100 and the 50 of ANPR_List1 do not add in.
            Assert.Equal("12", Field<Label>(Display, "EnterLabel").Text);
            Assert.Equal("7", Field<Label>(Display, "ExitLabel").Text);
            Assert.Equal("5", Field<Label>(Display, "StayLabel").Text);
            Series curve = Field<Chart>(Display, "RealtimeChart").Series[0];
            // The curve starts from zero and ends at today's total of entries.
            Assert.Equal(12, curve.Points.Last().YValues[0]);
            Assert.Equal(0, curve.Points.First().YValues[0]);
        }

        [Fact]
        public void PeopleCountingAlarm_OfAChosenCamera_AddsItsCountLive()
        {
            Choose("Body camera 1003");
            Series curve = Field<Chart>(Display, "RealtimeChart").Series[0];
            // The point count is taken before the alarm, because earlier tests may have added
            // points.
            int before = curve.Points.Count;

            Alarms.Add(new Alarm { Description = "", EventHeader = new EventHeader { Message = "PeopleCounting", Name = "PeopleCounting", Timestamp = DateTime.UtcNow, CustomTag = "Enter:7\r\nExit:2\r\nPass:0", Source = new EventSource { Name = "Body camera 1003" } } });

            // The point is added last, after the labels.
            Until(() => Field<Label>(Display, "EnterLabel").Text == "7" && curve.Points.Count == before + 1);
            // 7 entries minus 2 exits leave 5 staying.
            Assert.Equal("5", Field<Label>(Display, "StayLabel").Text);
            Assert.Equal(before + 1, curve.Points.Count);
            Assert.Equal(7, curve.Points.Last().YValues[0]);
        }

        [Fact]
        public void PeopleCountingAlarm_OnAControlOpenSinceYesterday_IsWithinTheChartsDay()
        {
            Choose("Body camera 1001");
            Chart chart = Field<Chart>(Display, "RealtimeChart");
            // The X axis as the control set it when it was built the day before.
            OnUi(() => { chart.ChartAreas[0].AxisX.Minimum = DateTime.Today.AddDays(-1).ToOADate(); chart.ChartAreas[0].AxisX.Maximum = DateTime.Today.AddMinutes(-1).ToOADate(); });
            int before = chart.Series[0].Points.Count;

            Alarms.Add(new Alarm { Description = "", EventHeader = new EventHeader { Message = "PeopleCounting", Name = "PeopleCounting", Timestamp = DateTime.UtcNow, CustomTag = "Enter:6\r\nExit:1\r\nPass:0", Source = new EventSource { Name = "Body camera 1001" } } });

            // Waits for both the label and the new point.
            Until(() => Field<Label>(Display, "EnterLabel").Text == "6" && chart.Series[0].Points.Count == before + 1);
            double x = chart.Series[0].Points.Last().XValue;
            // The axis bounds are read after the alarm. As set above, they end before today, so a
            // point at the present time lies within them only if the control has moved the axis to
            // the current day.
            Assert.InRange(x, chart.ChartAreas[0].AxisX.Minimum, chart.ChartAreas[0].AxisX.Maximum);
        }

        [Fact]
        public void CameraPicker_OpenedAgainAfterASearch_ListsEveryCamera()
        {
            Call(Side, "ClearListBtn_Click");
            Call(Side, "SelectCameraBtn_Click");
            TreeView picker = Field<TreeView>(Side, "SelectCameraTreeView");
            try
            {
                // All six cameras are listed before any search.
                string[] all = picker.Nodes.Cast<TreeNode>().Select(n => n.Name).ToArray();
                Assert.Equal(6, all.Length);
                // Setting the search text narrows the list to the two names that contain it.
                OnUi(() => Field<TextBox>(Side, "SearchTextBox").Text = "Car park");
                Assert.Equal(new[] { "Car park camera", "Car park camera 2" }, picker.Nodes.Cast<TreeNode>().Select(n => n.Name).ToArray());

                // The picker button is pressed twice, so the picker is opened again after the
                // search.
                Call(Side, "SelectCameraBtn_Click");
                Call(Side, "SelectCameraBtn_Click");

                Assert.Equal(all, picker.Nodes.Cast<TreeNode>().Select(n => n.Name).ToArray());
            }
            finally
            {
                Call(Side, "SelectCameraBtn_Click");
            }
        }

        [Fact]
        public void SidePanel_ClosedWithTheHostWindow_IsDisposedWithItsImages()
        {
            SCWorkSpaceSidePanelUserControl panel = null;
            bool imagesDisposed = false;
            OnUi(() =>
            {
                // A second side panel plug-in, its panel and a host window are all created on the
                // UI thread.
                var plugin = new NorteTia.Client.NorteTiaSidePanelPlugin();
                plugin.Init();
                panel = (SCWorkSpaceSidePanelUserControl)plugin.GenerateUserControl();
                panel.Init();
                // Flags the disposal of the panel's image list, which the test expects to follow
                // the disposal of the panel.
                Field<ImageList>(panel, "CameraImageList").Disposed += (s, e) => imagesDisposed = true;
                var window = new Form();
                window.Controls.Add(panel);
                window.Show();
                panel.Close();
                window.Close();
            });

            // Disposal may come later on the UI thread, so the test waits for it.
            Until(() => panel.IsDisposed);
            Assert.True(imagesDisposed);
        }

        [Fact]
        public void ReportType_IsRequestedPerCameraOverChat_AndTheRepliesAreChartedAndTabled()
        {
            OnUi(() => { Field<ComboBox>(Side, "StatisticsTypeComboBox").SelectedIndex = 1; Field<ComboBox>(Side, "ReportTypeComboBox").SelectedIndex = 2; });
            Choose("Entrance camera", "Car park camera");
            Item entrance = Camera("Entrance camera"), carPark = Camera("Car park camera");
            // Each chosen camera gets its own request, and the entrance camera's request must
            // carry a start time.
            Assert.Contains("<startTime>", Request(entrance, "monthly").szData);
            Request(carPark, "monthly");

            Reply(entrance, Report(10, 6, 20, 8));
            Reply(carPark, Report(1, 4, 2, 3, 5, 7));

            DataTable table = Field<DataTable>(Display, "m_objDataTable");
            // Waits for the whole table and for the car park camera's last exit, 7, in row 2
            // column 2, which comes only with the second reply.
            Until(() => table.Rows.Count == 31 && table.Rows[2][2].ToString() == "7");
            Assert.Equal(new object[] { "Time", "Entrance camera", "Car park camera" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
            // Row 0 holds each camera's first exit count, 6 and 4. Row 2 of the entrance column
            // stays empty because its reply has only two elements.
            Assert.Equal(new object[] { "6", "4" }, new[] { table.Rows[0][1], table.Rows[0][2] });
            Assert.Equal("", table.Rows[2][1]);
            Series exits = Field<Chart>(Display, "HistoryChart").Series[0];
            Assert.Equal("People Exited", exits.Name);
            // The exit series sums over the cameras per row: 6+4=10, 8+3=11, 7 from the car park
            // camera alone, then 0 where no reply has an element.
            Assert.Equal(new double[] { 10, 11, 7, 0 }, exits.Points.Take(4).Select(p => p.YValues[0]).ToArray());
        }

        [Fact]
        public void Export_WritesTheReportTableThroughTheSpreadsheet()
        {
            OnUi(() => { Field<ComboBox>(Side, "StatisticsTypeComboBox").SelectedIndex = 0; Field<ComboBox>(Side, "ReportTypeComboBox").SelectedIndex = 1; });
            Choose("Car park camera 2");
            Item camera = Camera("Car park camera 2");
            Request(camera, "weekly");
            // The seven pairs' first values, 3, 4, 5, 2, 5, 5 and 9, are the ones expected from
            // Monday to Sunday below.
            Reply(camera, Report(3, 1, 4, 1, 5, 9, 2, 6, 5, 3, 5, 8, 9, 7));
            Until(() => Field<DataTable>(Display, "m_objDataTable").Rows.Count == 7);
            string file = Path.Combine(Path.GetTempPath(), "nortetia-export-" + Guid.NewGuid().ToString("N"));

            // The save dialog is given an .xls name, and the export is read back from the .xlsx
            // name as comma-separated lines.
            NorteTiaUi.SaveAs = file + ".xls";
            Call(Display, "ExportButton_Click");

            Assert.Equal(new[] { "Time,Car park camera 2", "Monday,3", "Tuesday,4", "Wednesday,5", "Thursday,2", "Friday,5", "Saturday,5", "Sunday,9" },
                File.ReadAllLines(file + ".xlsx"));
            File.Delete(file + ".xlsx");
        }

        [Fact]
        public void Export_OfTwentyFiveCameras_WritesEveryColumnAndRow()
        {
            // Twenty-five cameras with fresh ids are handed straight to the display's conditions
            // handler, without the picker.
            List<Item> cameras = Enumerable.Range(1, 25).Select(i => new Item(new FQID(null, Guid.Empty, Guid.NewGuid(), FolderType.No, Kind.Camera), "Hall camera " + i)).ToList();
            OnUi(() => Display.fnHandleConditionsParamChangedAlarm(new SCWorkSpaceSidePanelUserControl.ConditionsParam { lstSelectedCamera = cameras }));
            // Only the first and the last camera get replies.
            Answer(cameras[0], "PeopleCounting_Response", Report(5, 1, 7, 2));
            Answer(cameras[24], "PeopleCounting_Response", Report(3, 0));
            // The table has one row per hour.
            Assert.Equal(24, Field<DataTable>(Display, "m_objDataTable").Rows.Count);
            string file = Path.Combine(Path.GetTempPath(), "nortetia-export-" + Guid.NewGuid().ToString("N"));

            NorteTiaUi.SaveAs = file + ".xls";
            Call(Display, "ExportButton_Click");

            string[] lines = File.ReadAllLines(file + ".xlsx");
            File.Delete(file + ".xlsx");
            Assert.Equal(25, lines.Length);
            Assert.Equal("Time," + string.Join(",", cameras.Select(c => c.Name)), lines[0]);
            // Row 1 holds the time, camera 1's 5, 23 empty columns and camera 25's 3: 26 fields,
            // so 25 commas.
            Assert.Equal("00:00-01:00,5" + new string(',', 24) + "3", lines[1]);
            // Row 2 holds camera 1's second value, 7, followed by 24 empty columns.
            Assert.Equal("01:00-02:00,7" + new string(',', 24), lines[2]);
            // The last hour is empty for all 25 cameras.
            Assert.Equal("23:00-23:59" + new string(',', 25), lines[24]);
        }

        /// <summary>
        /// Shows a camera the service does not know (so only this test answers its report request), with one report.
        /// </summary>
        private static Item LoneCamera(int enter, int exit)
        {
            var camera = new Item(new FQID(null, Guid.Empty, Guid.NewGuid(), FolderType.No, Kind.Camera), "Lobby camera");
            OnUi(() => Display.fnHandleConditionsParamChangedAlarm(new SCWorkSpaceSidePanelUserControl.ConditionsParam { lstSelectedCamera = new List<Item> { camera } }));
            Answer(camera, "PeopleCounting_Response", Report(enter, exit));
            return camera;
        }

        /// <summary>The messages about that camera that the reply brings (the service's late answers to others aside).</summary>
        private static List<string> Answer(Item camera, string type, string data)
        {
            lock (Boxes) Boxes.Clear();
            // The callback runs on the test's thread, so a message box it shows is owned by
            // another thread than the timer's. With Answering on, the timer still answers it, and
            // the call returns once the box is closed.
            Display.fnHandleMilestoneChatCallBack(new Message("Chat.ChatData", new ChatData { szType = type, szIp = camera.FQID.ObjectId.ToString(), szData = data }), null, null);
            // Only texts that start with the camera's name count, which leaves out late service
            // answers about other cameras.
            lock (Boxes) return Boxes.Where(t => t != null && t.StartsWith(camera.Name)).ToList();
        }

        [Fact]
        public void DeviceErrors_AreToldWithTheCameraName_AndLeaveTheReport()
        {
            Item camera = LoneCamera(1, 1);

            // A Timeout reply, a status document without counts, and text that is not XML each
            // bring one message naming the camera; row 0 still shows the report's 1.
            Assert.Equal(new[] { "Lobby camera: Request data timeout" }, Answer(camera, "PeopleCounting_Response", "Timeout"));
            Assert.Equal(new[] { "Lobby camera: Request data failure" }, Answer(camera, "PeopleCounting_Response", "<ResponseStatus><statusString>Invalid Operation</statusString></ResponseStatus>"));
            Assert.Equal(new[] { "Lobby camera: Request data failure" }, Answer(camera, "PeopleCounting_Response", "not xml"));
            Assert.Equal("1", Field<DataTable>(Display, "m_objDataTable").Rows[0][1]);
        }

        [Fact]
        public void OtherPartsChatMessages_AreNotTakenForReports()
        {
            Item camera = LoneCamera(2, 2);

            // Replies of other types bring no message and leave the report's 2 in place.
            Assert.Empty(Answer(camera, "PoliceGroup_Response", "[{\"GroupName\":\"A\"}]"));
            Assert.Empty(Answer(camera, "PeopleCounting_Request", "<CountingStatisticsDescription/>"));
            Assert.Equal("2", Field<DataTable>(Display, "m_objDataTable").Rows[0][1]);
        }
    }
}
