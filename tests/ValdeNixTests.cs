/*
 * UI tests that host the body-camera plug-in in a WinForms window on its own STA thread. They
 * drive it by sending chat messages the way the service and devices do, and by calling its private
 * handlers through reflection. ValdeNixHostTests provides the shared helpers: run code on the UI
 * thread, read private fields, poll until a condition holds, find tree nodes, press on a node and
 * close modal messages. Each test's constructor resets the tab, filter and search, then resends a
 * known officer list and waits with Sync until it has been handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Chat.Client;
using ValdeNix;
using ValdeNix.Client;
using ValdeNix.Module.MainForm.SOS;
using ValdeNix.Tab;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using Xunit;

namespace Tests
{
    /// <summary>What the tests in the body-camera plug-in's host share: its UI thread, fields and officer tree.</summary>
    public abstract class ValdeNixHostTests
    {
        protected readonly ValdeNixTests.Host host;

        protected ValdeNixHostTests(ValdeNixTests.Host host) { this.host = host; }

        /// <summary>
        /// Invoke runs f on the window's UI thread and blocks until it finishes, so controls are
        /// only touched from the thread that created them; the object result is cast back to T.
        /// </summary>
        protected T Ui<T>(Func<T> f)
        {
            return (T)host.Window.Invoke(f);
        }

        protected void Ui(Action a)
        {
            host.Window.Invoke(a);
        }

        /// <summary>
        /// Looks up an instance field by name on the runtime type, public or private. Private
        /// fields declared on a base class are not found this way, and an unknown name makes
        /// GetValue throw on null.
        /// </summary>
        protected static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        protected void Until(Func<bool> condition)
        {
            // Tries up to 100 times, 50 ms apart (about 5 s), evaluating on the UI thread each
            // time, then asserts once more so a timeout fails as a plain assertion.
            for (int i = 0; i < 100 && !Ui(condition); i++) Thread.Sleep(50);
            Assert.True(Ui(condition));
        }

        protected TreeNode Node(string id)
        {
            // Searches only the second level, the officers under each group, for the node whose
            // Name is the officer ID; returns null if there is none.
            return Ui(() => Field<TreeView>(host.Control, "PoliceTreeView").Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()).FirstOrDefault(n => n.Name == id));
        }

        /// <summary>
        /// A left mouse press on the node (an officer's, or a group's), dx pixels right of where its text starts. The host
        /// fixture keeps the tree unpainted (Mono can wait forever to scroll a painted tree), so it is painted only to place
        /// the press.
        /// </summary>
        protected void MouseDown(Func<TreeNode> find, int dx)
        {
            Ui(() =>
            {
                TreeView tree = Field<TreeView>(host.Control, "PoliceTreeView");
                TreeNode node = find();
                // Expanding the parent gives the node real bounds to aim the press at.
                if (node.Parent != null) node.Parent.Expand();
                // EndUpdate lets the tree lay out so Bounds are real; the BeginUpdate after the
                // call puts back the unpainted state the fixture relies on.
                tree.EndUpdate();
                // Calls the private handler directly. Y is two pixels into the node, and a
                // negative dx lands left of the text, where the icon is drawn.
                host.Control.GetType().GetMethod("PoliceTreeView_MouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(host.Control, new object[] { tree, new MouseEventArgs(MouseButtons.Left, 1, node.Bounds.X + dx, node.Bounds.Y + 2, 0) });
                tree.BeginUpdate();
            });
        }

        /// <summary>The modal message the plug-in shows (within 5 s), after the test has closed it.</summary>
        protected string CloseMessage()
        {
            Form message = null;
            // Checks Application.OpenForms from the test thread every 50 ms, up to 100 times, for
            // the first modal form.
            for (int i = 0; i < 100 && message == null; i++)
            {
                Thread.Sleep(50);
                message = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
            }
            Assert.NotNull(message);
            string text = Ui(() => message.Text);
            // Closing the form ends its modal loop, so the UI thread that opened it can carry on.
            Ui(() => message.Close());
            return text;
        }
    }

    /// <summary>
    /// The body-camera plug-in in the example host, on its own UI thread, with the chat through a
    /// VMS server stand-in in this process; the tests send what the service and the devices send.
    /// </summary>
    public partial class ValdeNixTests : ValdeNixHostTests, IClassFixture<ValdeNixTests.Host>
    {
        public class Host : IDisposable
        {
            public readonly ValdeNixDefinition Definition = new ValdeNixDefinition();
            /// <summary>
            /// Every ChatData the chat client raises. It is guarded by locking the list itself,
            /// because the chat handler and the test thread both use it.
            /// </summary>
            public readonly List<ChatData> Sent = new List<ChatData>();
            public Form Window;
            public ValdeNixViewItemUserControl Control;
            private Thread ui;
            /// <summary>
            /// Distinct request types the plug-in sent on its own during start-up, in the order
            /// first seen.
            /// </summary>
            public readonly List<string> StartRequests = new List<string>();

            public Host()
            {
                StandIns.Start();
                // Subscribed before the window exists, so the requests the plug-in sends while
                // starting are recorded.
                ChatClient.GetInstance().ChatEvent += (m, d, s) => { lock (Sent) Sent.Add((ChatData)m.Data); return null; };
                var shown = new ManualResetEvent(false);
                ui = new Thread(() =>
                {
                    EnvironmentType previous = EnvironmentManager.Instance.EnvironmentType;
                    // The environment type is set to SmartClient only while the host form is
                    // built, then restored to its earlier value.
                    EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
                    Window = new SmartClient.HostForm(new List<PluginDefinition> { Definition });
                    EnvironmentManager.Instance.EnvironmentType = previous;
                    Control = Definition.m_objValdeNix.GetValdeNixViewItemPluginInstance().GetValdeNixViewItemManagerInstance().GetValdeNixViewItemUserControlInstance();
                    // Mono scrolls an expanding tree by waiting for an X event that another test
                    // class's UI thread can take first; the tree expands only while not painted.
                    Field<TreeView>(Control, "PoliceTreeView").BeginUpdate();
                    // Hooked before Application.Run, so the constructor learns when the window is
                    // actually on screen.
                    Window.Shown += (s, e) => shown.Set();
                    Application.Run(Window);
                });
                // WinForms controls need an STA thread.
                ui.SetApartmentState(ApartmentState.STA);
                // As a background thread, a host that is never disposed does not keep the test
                // process alive.
                ui.IsBackground = true;
                ui.Start();
                // Waits up to 20 s for the window to be shown.
                Assert.True(shown.WaitOne(20000));
                // Then waits up to 5 s for two request types. Sent is scanned from the start each
                // round, and Except stops a type from being added twice.
                for (int i = 0; i < 100 && StartRequests.Count < 2; i++)
                {
                    Thread.Sleep(50);
                    lock (Sent) StartRequests.AddRange(Sent.Select(c => c.szType).Where(t => t.EndsWith("_Request")).Except(StartRequests));
                }
            }

            /// <summary>Closes the host and the SOS popup.</summary>
            public void Dispose()
            {
                // Runs on the UI thread. Closing the window ends Application.Run so the thread can
                // exit, and Join waits up to 10 s for that.
                Window.Invoke((Action)(() => { SOSMessage.GetInstance().Dispose(); Window.Close(); }));
                ui.Join(10000);
            }
        }

        /// <summary>
        /// Runs before every test on the shared host, so no test depends on the tab, filter or
        /// search another test left behind.
        /// </summary>
        public ValdeNixTests(Host host) : base(host)
        {
            Ui(() => Activate(ValdeNixDefinition.g_szPreviewTabName));
            Ui(() => Call("AllToolStripMenuItem_Click", null, EventArgs.Empty));
            Ui(() => Field<TextBox>("SearchTextBox").Text = "");
            // Clearing Sent lets WaitSent see only messages from this test.
            lock (host.Sent) host.Sent.Clear();
            // Groups are sent before officers; the tree lists groups in the order given here.
            Send("PoliceGroup_Response", "<PoliceGroupList><GroupName>Patrol</GroupName><GroupName>Traffic</GroupName></PoliceGroupList>");
            Send("PoliceInfoList_Response", "<PoliceInfoList>" + Officer("1001", "Lina Park", "Patrol", true) + Officer("1002", "Omar Diaz", "Patrol", false)
                + Officer("1003", "Ken Ito", "Traffic", true) + "</PoliceInfoList>");
            // Waits until both responses have been handled before the test body looks at the tree.
            Sync();
        }

        private static string Officer(string id, string name, string group, bool online)
        {
            // SOS is always false, and chan is "Body camera " plus the ID, the camera name the
            // live-view test looks up.
            return "<PoliceInfo><ID>" + id + "</ID><Name>" + name + "</Name><GroupName>" + group + "</GroupName><Online>" + (online ? "true" : "false")
                + "</Online><SOSStatus>false</SOSStatus><ip>127.0.0.23</ip><chan>Body camera " + id + "</chan></PoliceInfo>";
        }

        private static string Event(string description, string gps = "")
        {
            // Builds an EventNotificationAlert JSON event; gps text is spliced in right after
            // eventDescription, so the default "" adds no GPS.
            return "{\"EventNotificationAlert\":{\"dateTime\":\"2024-05-01T10:00:00\",\"eventDescription\":\"" + description + "\"" + gps + "}}";
        }

        private static string Gps(string ew, int longitude, string ns, int latitude)
        {
            // Starts with a comma because it is appended after eventDescription inside the same
            // object.
            return ",\"GPS\":{\"divisionEW\":\"" + ew + "\",\"longitude\":" + longitude + ",\"divisionNS\":\"" + ns + "\",\"latitude\":" + latitude + "}";
        }

        private T Field<T>(string name)
        {
            return Field<T>(host.Control, name);
        }

        private void Call(string name, params object[] args)
        {
            // Invokes a private instance method of the control with the arguments as given.
            host.Control.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(host.Control, args);
        }

        private void Activate(string title)
        {
            ((DorderixBodyCameraToolbarPlugin)host.Definition.WorkSpaceToolbarPlugins.First(t => t.GenerateWorkSpaceToolbarPluginInstance().Title == title))
                .GetDorderixBodyCameraToolbarPluginInstance().Activate();
        }

        private static void Send(string type, string data, string ip = "")
        {
            // Sent through the same ChatClient, so the host's handler also records it in Sent.
            // Device events pass the officer ID as ip.
            ChatClient.GetInstance().OnClickSend(new ChatData { szType = type, szData = data, szIp = ip });
        }

        /// <summary>
        /// Polls up to 5 s; data null matches any payload. The match is removed, so a second wait
        /// for the same type finds the next message.
        /// </summary>
        private ChatData WaitSent(string type, string data = null)
        {
            ChatData found = null;
            for (int i = 0; i < 100 && found == null; i++)
            {
                lock (host.Sent) found = host.Sent.FirstOrDefault(c => c.szType == type && (data == null || c.szData == data));
                if (found == null) Thread.Sleep(50);
            }
            Assert.NotNull(found);
            lock (host.Sent) host.Sent.Remove(found);
            return found;
        }

        /// <summary>Returns once every chat message sent before has been handled: they are delivered in order on one thread.</summary>
        private void Sync()
        {
            // A fresh GUID cannot match a token left in Sent by an earlier Sync.
            string token = Guid.NewGuid().ToString();
            Send("Tests_Sync", token);
            WaitSent("Tests_Sync", token);
        }

        /// <summary>"Group" and "Group/officer text" for every node of the officer tree.</summary>
        private List<string> Tree()
        {
            return Ui(() => Field<TreeView>("PoliceTreeView").Nodes.Cast<TreeNode>()
                .SelectMany(g => new[] { g.Text }.Concat(g.Nodes.Cast<TreeNode>().Select(n => g.Text + "/" + n.Text))).ToList());
        }

        private ValdeNixViewItemUserControl.PoliceInfo Police(string id)
        {
            // Single throws if the ID is missing or appears twice in the control's officer list.
            return Ui(() => Field<List<ValdeNixViewItemUserControl.PoliceInfo>>("m_lstPoliceInfo").Single(p => p.szPoliceID == id));
        }

        /// <summary>The markers drawn on the map: officer ID and latitude, longitude.</summary>
        private Dictionary<string, Tuple<double, double>> Markers()
        {
            // Each entry is (latitude, longitude); ToDictionary throws if two markers share an
            // officer ID.
            return Ui(() => ((System.Collections.IEnumerable)Field<object>(Field<Form>("m_previewForm"), "m_lstShownMarker")).Cast<object>()
                .ToDictionary(m => Field<string>(m, "szPoliceID"), m => Tuple.Create(Field<double>(m, "dLatitude"), Field<double>(m, "dLongitude"))));
        }

        [Fact]
        public void OfficerTreeFillsFromTheServiceWithGroupsAndOfficersOnlineOrOffline()
        {
            // Compared in order: the group request is sent before the officer-list request.
            Assert.Equal(new[] { "PoliceGroup_Request", "PoliceInfoList_Request" }, host.StartRequests);
            Assert.Same(host.Window, Ui(() => host.Control.FindForm()));
            // Officer node text is the ID, a space and the name.
            Assert.Equal(new[] { "Patrol", "Patrol/1001 Lina Park", "Patrol/1002 Omar Diaz", "Traffic", "Traffic/1003 Ken Ito" }, Tree());
            // Online officer 1001 gets image 4, offline 1002 gets image 3.
            Assert.Equal(4, Node("1001").ImageIndex);
            Assert.Equal(3, Node("1002").ImageIndex);
        }

        [Fact]
        public void SearchByNameOrIdKeepsTheMatchingOfficers()
        {
            Ui(() => Field<TextBox>("SearchTextBox").Text = "Omar");
            // Search hides officers that do not match but keeps every group node, even an empty
            // one.
            Assert.Equal(new[] { "Patrol", "Patrol/1002 Omar Diaz", "Traffic" }, Tree());
            Ui(() => Field<TextBox>("SearchTextBox").Text = "1003");
            Assert.Equal(new[] { "Patrol", "Traffic", "Traffic/1003 Ken Ito" }, Tree());
        }

        [Fact]
        public void StatusFilterShowsOnlineOfflineOrSOSOfficers()
        {
            Ui(() => Call("OnlineToolStripMenuItem_Click", null, EventArgs.Empty));
            Assert.Equal(new[] { "Patrol", "Patrol/1001 Lina Park", "Traffic", "Traffic/1003 Ken Ito" }, Tree());
            Ui(() => Call("OfflineToolStripMenuItem_Click", null, EventArgs.Empty));
            Assert.Equal(new[] { "Patrol", "Patrol/1002 Omar Diaz", "Traffic" }, Tree());
            // Under the offline filter the label reads "Police Officer Off Duty".
            Assert.Equal("Police Officer Off Duty", Ui(() => Field<Label>("PoliceTypeLabel").Text));
            // Officer 1002 is offline but goes into SOS, so the SOS filter below shows him alone.
            Send("Event_IO", Event("SOS"), "1002");
            Until(() => Police("1002").bSOSStatus);
            Ui(() => Call("policeSOSToolStripMenuItem_Click", null, EventArgs.Empty));
            Assert.Equal(new[] { "Patrol", "Patrol/1002 Omar Diaz", "Traffic" }, Tree());
        }

        [Fact]
        public void OfficerAddedOrMovedToAnotherGroupShowsWithoutRestart()
        {
            Send("Event_IO", Event("SOS"), "1003");
            Until(() => Police("1003").bSOSStatus);
            // 1003 is already in SOS when the updated list arrives; the check after it shows the
            // refresh keeps that flag.
            Send("UpdatePoliceInfoList_Response", "<PoliceInfoList>" + Officer("1001", "Lina Park", "Patrol", true) + Officer("1002", "Omar Diaz", "Patrol", false)
                + Officer("1003", "Ken Ito", "Traffic", true) + Officer("1004", "Ada Roe", "Traffic", false) + "</PoliceInfoList>");
            Until(() => Tree().Contains("Traffic/1004 Ada Roe"));
            Assert.True(Police("1003").bSOSStatus);
            // Only ID and group are sent; the officer node must move from Patrol to Traffic.
            Send("UpdateGroupOfPolice_Response", "<PoliceInfo><ID>1001</ID><GroupName>Traffic</GroupName></PoliceInfo>");
            Until(() => Tree().Contains("Traffic/1001 Lina Park") && !Tree().Contains("Patrol/1001 Lina Park"));
        }

        [Fact]
        public void SOSEventMarksCountsListsTheOfficerAndOpensThePopup()
        {
            Send("Event_IO", Event("SOS button"), "1003");
            Until(() => Police("1003").bSOSStatus);
            // In SOS the node shows image 0, against 4 once the SOS is cleared.
            Assert.Equal(0, Node("1003").ImageIndex);
            Assert.Equal("1", Ui(() => Field<Label>("SOSCountLabel").Text));
            DataGridViewRow row = Ui(() => Field<DataGridView>("dataGridView1").Rows[0]);
            // Skip(1) passes over the first column; the rest are officer, event type and event
            // description.
            Assert.Equal(new object[] { "1003 Ken Ito", "SOS", "SOS button" }, Ui(() => row.Cells.Cast<DataGridViewCell>().Skip(1).Select(c => c.Value).ToArray()));
            Form popup = SOSMessage.GetInstance();
            Assert.True(Ui(() => popup.Visible));
            DataGridView grid = Field<DataGridView>(popup, "m_grid");
            Assert.Equal("1003 Ken Ito", Ui(() => grid.Rows[0].Cells[1].Value));
            // Hides the popup so the next test does not start with it on screen.
            Ui(() => popup.Hide());
        }

        [Fact]
        public void SOSPopupPreviewShowsTheOfficerInLiveView()
        {
            Send("Event_IO", Event("SOS button"), "1001");
            Until(() => Police("1001").bSOSStatus);
            Form popup = SOSMessage.GetInstance();
            DataGridView grid = Field<DataGridView>(popup, "m_grid");
            // Simulates a click on the Preview cell of the first popup row.
            Ui(() => popup.GetType().GetMethod("Grid_CellContentClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(popup, new object[] { grid, new DataGridViewCellEventArgs(grid.Columns["Preview"].Index, 0) }));
            // The popup sends SOS_Preview and the plug-in then asks for the live view, both
            // carrying the officer ID; WaitSent does not check their order.
            Assert.Equal("1001", WaitSent("SOS_Preview").szData);
            Assert.Equal("1001", WaitSent("StartPreview_Request").szData);
            Assert.Equal("1001", Ui(() => Field<TreeView>("PoliceTreeView").SelectedNode.Name));
            Ui(() => popup.Hide());
        }

        [Fact]
        public void ClickOnTheOfficerIconClearsItsSOS()
        {
            Send("Event_IO", Event("SOS button"), "1003");
            Until(() => Police("1003").bSOSStatus);
            // dx -4 presses left of the text start, on the icon, which clears the SOS.
            MouseDown(() => Node("1003"), -4);
            Assert.False(Police("1003").bSOSStatus);
            Assert.Equal(4, Node("1003").ImageIndex);
            // A null label text counts as empty.
            Assert.Equal("", Ui(() => Field<Label>("SOSCountLabel").Text ?? ""));
        }

        [Fact]
        public void GPSEventMovesTheOfficerMarker()
        {
            // 1/100 arc-seconds: 41400000 = 115 degrees, 8100000 = 22.5 degrees.
            Send("Event_GPSUpload", Event("GPS", Gps("E", 41400000, "N", 8100000)), "1001");
            Until(() => Markers().ContainsKey("1001"));
            Assert.Equal(Tuple.Create(22.5, 115.0), Markers()["1001"]);
            // 41436000 / 360000 = 115.1 degrees and 8136000 / 360000 = 22.6 degrees.
            Send("Event_GPSUpload", Event("GPS", Gps("E", 41436000, "N", 8136000)), "1001");
            // Compared with a tolerance because the division yields floating-point values.
            Until(() => Math.Abs(Markers()["1001"].Item1 - 22.6) < 1e-9);
            Assert.Equal(115.1, Markers()["1001"].Item2, 9);
        }

        [Fact]
        public void GPSWestAndSouthArePlacedAtNegativeDegrees()
        {
            // W and S give the same magnitudes as E and N, but negated.
            Send("Event_GPSUpload", Event("GPS", Gps("W", 41400000, "S", 8100000)), "1003");
            Until(() => Markers().ContainsKey("1003"));
            Assert.Equal(Tuple.Create(-22.5, -115.0), Markers()["1003"]);
        }

        [Fact]
        public void SelectingAnOfficerStartsTheLiveViewOfItsCamera()
        {
            // dx 4 presses on the text, which selects the officer and requests its live view.
            MouseDown(() => Node("1001"), 4);
            Assert.Equal("1001", WaitSent("StartPreview_Request").szData);
            // The reply names the camera, and the viewer must end up showing the camera with that
            // name.
            Send("StartPreview_Response", "Body camera 1001");
            ImageViewerControl viewer = Field<ImageViewerControl>(Field<Form>("m_previewForm"), "m_imageViewer");
            Item camera = NorteTia.Data.MilestoneDataInteraction.GetInstance().GetCameras().Single(c => c.Name == "Body camera 1001");
            Until(() => viewer.CameraFQID != null && viewer.CameraFQID.ObjectId == camera.FQID.ObjectId);
        }

        [Fact]
        public void LiveViewAndPlaybackTabsSwitchThePanels()
        {
            Ui(() => Activate(ValdeNixDefinition.g_szPlaybackTabName));
            // The playback tab shows only the playback panel.
            Assert.True(Ui(() => Field<Panel>("PlaybackPanel").Visible && !Field<Panel>("PreviewPanel").Visible));
            // Switching to playback resets the label to all officers.
            Assert.Equal("All Police Officers", Ui(() => Field<Label>("PoliceTypeLabel").Text));
            Ui(() => Activate(ValdeNixDefinition.g_szPreviewTabName));
            Assert.True(Ui(() => Field<Panel>("PreviewPanel").Visible && !Field<Panel>("PlaybackPanel").Visible));
        }

        [Fact]
        public void PluginOpenedAfterAClosedOneGetsTheChatMessages()
        {
            // A second host is opened and disposed, then a third is opened, besides the class
            // fixture's host; the event must reach the newly opened plug-in.
            var closed = new Host();
            closed.Dispose();
            var opened = new Host();
            try
            {
                Send("Event_policeInfoChange", Event("police officer on duty"), "1001");
                Sync();
                // The counter in the button text shows the one event received.
                Assert.Equal("Event Info (1)", (string)opened.Window.Invoke((Func<string>)(() => Field<Button>(opened.Control, "OpenAlarmBtn").Text)));
            }
            finally
            {
                opened.Dispose();
            }
        }

        [Fact]
        public void UnknownOfficerInSOSPreviewShowsItsMessage()
        {
            // 9999 is not in the officer list, so the plug-in shows a modal message instead of a
            // preview.
            Send("SOS_Preview", "9999");
            Assert.Equal("The police officer does not exist.", CloseMessage());
        }
    }
}
