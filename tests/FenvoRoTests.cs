/*
 * Drives the face plug-in through one definition that the static constructor initialises for all
 * tests, reaching the workspace display and the condition side panel by reflection. Every chat
 * message passing through the chat client is recorded in Sent. A test clears Sent, triggers a
 * request by calling a private handler or a display callback, waits for that message with WaitSent
 * and answers through Reply, in the form the service uses. It then polls with Until until the
 * display shows the result. Display, Side and Sent are shared, so tests reset the state they
 * change, such as the loaded picture or the chosen cameras.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Chat.Client;
using FenvoRo;
using FenvoRo.Client;
using FenvoRo.Conditions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Proxy.AlarmClient;
using Xunit;
using Message = VideoOS.Platform.Messaging.Message;

namespace Tests
{
    /// <summary>
    /// The face plug-in as the host joins it: one definition Init, the chat and alarms through a
    /// VMS server stand-in in this process; the replies are sent as the service sends them.
    /// </summary>
    public class FenvoRoTests
    {
        /// <summary>
        /// One definition for all tests; the close and re-init test reuses this same instance.
        /// </summary>
        private static readonly FenvoRoDefinition Definition = new FenvoRoDefinition();
        private static readonly FenvoRoWorkSpaceViewItemUserControl Display;
        private static readonly FenvoRoSidePanelUserControl Side;
        /// <summary>
        /// Every chat message seen by this process, including the requests it sends itself; the
        /// chat handler adds to it on whatever thread raises the event, so all access goes through
        /// lock.
        /// </summary>
        private static readonly List<ChatData> Sent = new List<ChatData>();

        /// <summary>
        /// Runs once before any test: Init runs with the environment set to SmartClient and the
        /// previous type put back, then the display and side panel are taken from the definition's
        /// static instances that Init set up.
        /// </summary>
        static FenvoRoTests()
        {
            StandIns.Start();
            EnvironmentType previous = EnvironmentManager.Instance.EnvironmentType;
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
            Definition.Init();
            EnvironmentManager.Instance.EnvironmentType = previous;
            Display = FenvoRoDefinition.m_objFenvoRo.GetDisplayPluginInstance().GetDisplayManagerInstance().GetDisplayUserControlInstance();
            Side = FenvoRoDefinition.m_objConditionSidePanel.GetFenvoRoSidePanelUserControlInstance();
            ChatClient.GetInstance().ChatEvent += (m, d, s) => { lock (Sent) Sent.Add((ChatData)m.Data); return null; };
        }

        /// <summary>
        /// Looks the field up on the object's runtime type; with these flags, private fields
        /// declared only on a base class are not found.
        /// </summary>
        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private static void Call(object o, string name, params object[] args)
        {
            o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>
        /// Polls up to 100 times at 50 ms without pumping window messages, so it only waits for
        /// work done on other threads.
        /// </summary>
        private static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>The next chat message of the type sent by any process (this one too).</summary>
        private static ChatData WaitSent(string type)
        {
            ChatData found = null;
            Until(() => { lock (Sent) found = Sent.FirstOrDefault(c => c.szType == type); return found != null; });
            lock (Sent) Sent.Remove(found);
            return found;
        }

        /// <summary>The request's JSON with its times as sent.</summary>
        private static JObject Json(string text)
        {
            return JsonConvert.DeserializeObject<JObject>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
        }

        /// <summary>
        /// Sends the reply through OnClickSend, as the service sends it, with an optional sender ip
        /// that defaults to empty.
        /// </summary>
        private static void Reply(string type, string data, string ip = "")
        {
            ChatClient.GetInstance().OnClickSend(new ChatData { szType = type, szData = data, szIp = ip });
        }

        /// <summary>
        /// Feeds an empty library-name response straight into the display's chat callback; the
        /// tests call it before a search because, without it, the search at the end shows the
        /// no-server message.
        /// </summary>
        private static void FaceServerOnline()
        {
            Display.fnHandleMilestoneChatCallBack(new Message("Chat.ChatData", new ChatData { szType = "FaceRecognitionLibName_Response", szData = "{\"FDLib\":[]}" }), null, null);
        }

        private static byte[] Jpeg(Color color)
        {
            var bitmap = new Bitmap(40, 50);
            using (Graphics g = Graphics.FromImage(bitmap)) g.Clear(color);
            var ms = new MemoryStream();
            bitmap.Save(ms, ImageFormat.Jpeg);
            return ms.ToArray();
        }

        /// <summary>
        /// Reads five tile labels in a fixed order; the assertions use index 0 as the similarity, 3
        /// as the gender and 4 as the age, and in search results index 1 shows the camera name.
        /// </summary>
        private static string[] TileTexts(Control tile)
        {
            return new[] { "libSim", "labelLibName", "libName", "libGender", "libAge" }.Select(n => Field<Label>(tile, n).Text).ToArray();
        }

        /// <summary>Runs the action and closes the message box it shows; returns the box's texts.</summary>
        private static List<string> MessageBoxTexts(Action action)
        {
            var texts = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    foreach (FieldInfo f in form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(string)))
                        texts.Add((string)f.GetValue(form));
                    form.Close();
                }
            };
            timer.Start();
            action();
            timer.Stop();
            return texts;
        }

        private static Control ResultTile(int index)
        {
            return Field<FlowLayoutPanel>(Display, "ResultFlowPanel").Controls[index];
        }

        [Fact]
        public void PluginInit_RegistersItsParts_AndTheTabsSwitchDisplayAndSidePanel()
        {
            // Init must register one workspace, one view item, one side panel and two toolbar
            // plug-ins.
            Assert.Single(Definition.WorkSpacePlugins);
            Assert.Single(Definition.ViewItemPlugins);
            Assert.Single(Definition.SidePanelPlugins);
            Assert.Equal(2, Definition.WorkSpaceToolbarPlugins.Count);

            // Activating the search toolbar shows the search panel and the conditions; activating
            // the alarm toolbar reverses both.
            Definition.m_objSearchToolbar.GenerateWorkSpaceToolbarPluginInstance().Activate();
            Assert.True(Field<Panel>(Display, "SearchPanel").Visible);
            Assert.False(Field<Panel>(Display, "FaceAlarmPanel").Visible);
            Assert.True(Field<Panel>(Side, "ConditionPanel").Visible);

            Definition.m_objFaceAlarmToolbar.GenerateWorkSpaceToolbarPluginInstance().Activate();
            Assert.True(Field<Panel>(Display, "FaceAlarmPanel").Visible);
            Assert.False(Field<Panel>(Side, "ConditionPanel").Visible);
        }

        [Fact]
        public void FaceAlarms_FromTheServer_BecomeTilesWithTheirPicturesAndData()
        {
            FlowLayoutPanel tiles = Field<FlowLayoutPanel>(Display, "AlarmFlowPanel");
            int before = tiles.Controls.Count;
            IAlarmClient client = new AlarmClientManager().GetAlarmClient(EnvironmentManager.Instance.MasterSite.FQID.ServerId);
            Func<string, string, Alarm> alarm = (message, description) => new Alarm
            {
                EventHeader = new EventHeader { Message = message, Name = message, Source = new EventSource { Name = "Entrance camera" } },
                Description = description
            };
            // The ANPR alarm must not produce a tile, which is why the count grows by one after
            // the comparison and not by two.
            client.Add(alarm("ANPR_List1", "PlateNumber:ABC123;"));
            Alarm comparison = alarm("Face Comparison", "Similarity:91;FaceLibName:Staff;Name:Alice Smith;Gender:female;BirthDate:1990-01-01;");
            comparison.SnapshotList.Add(new Snapshot { Image = Jpeg(Color.Blue) });
            comparison.SnapshotList.Add(new Snapshot { Image = Jpeg(Color.Green) });
            client.Add(comparison);
            // Waiting here makes the arrival order certain before the capture is added.
            Until(() => tiles.Controls.Count == before + 1);
            client.Add(alarm("Face Capture", ""));

            Until(() => tiles.Controls.Count == before + 2);
            // New tiles go first: index 0 is the capture, whose empty description shows "-" in
            // every label, and index 1 the comparison, showing its similarity with a percent sign.
            Assert.Equal(new[] { "-", "-", "-", "-", "-" }, TileTexts(tiles.Controls[0]));
            Control tile = tiles.Controls[1];
            Assert.Equal(new[] { "91%", "Staff", "Alice Smith", "female", "1990-01-01" }, TileTexts(tile));
            // The two snapshots fill the tile's snapshot picture and its library picture.
            Assert.NotNull(Field<PictureBox>(tile, "snapPic").Image);
            Assert.NotNull(Field<PictureBox>(tile, "libPic").Image);
        }

        [Fact]
        public void PluginClosedAndInitAgain_HandlesEachAlarmAndSearchOnce()
        {
            // Closes and re-initialises the shared definition with the same SmartClient swap as
            // the static constructor.
            Definition.Close();
            EnvironmentType previous = EnvironmentManager.Instance.EnvironmentType;
            EnvironmentManager.Instance.EnvironmentType = EnvironmentType.SmartClient;
            Definition.Init();
            EnvironmentManager.Instance.EnvironmentType = previous;
            FlowLayoutPanel tiles = Field<FlowLayoutPanel>(Display, "AlarmFlowPanel");
            int before = tiles.Controls.Count;
            IAlarmClient client = new AlarmClientManager().GetAlarmClient(EnvironmentManager.Instance.MasterSite.FQID.ServerId);
            client.Add(new Alarm { EventHeader = new EventHeader { Message = "Face Capture" }, Description = "Name:Bob;" });
            Until(() => tiles.Controls.Count >= before + 1);
            FaceServerOnline();
            Definition.m_objSearchToolbar.GenerateWorkSpaceToolbarPluginInstance().Activate();
            // Clears earlier messages so the first matching request found is the one this click
            // sends.
            lock (Sent) Sent.Clear();
            Call(Side, "search_btn_Click", null, EventArgs.Empty);
            WaitSent("FaceCaptureSearch_Request");

            // Gives a duplicate tile or request time to appear; WaitSent removed the first
            // request, so any one left in Sent would be a second copy.
            Thread.Sleep(500);
            Assert.Equal(before + 1, tiles.Controls.Count);
            lock (Sent) Assert.DoesNotContain(Sent, c => c.szType == "FaceCaptureSearch_Request");
        }

        [Fact]
        public void FaceTile_GivenAnEmptyValue_FitsItsLabels()
        {
            // A tile as the display makes it, on a thread of its own: a label fit that never ends leaves it running.
            var tile = new FaceMatchPanel[1];
            // Builds the tile on a background thread so a label fit that never returns cannot keep
            // the test process alive; a single-space gender is expected to show as empty, like the
            // empty similarity.
            var thread = new Thread(() => { tile[0] = new FaceMatchPanel(320); tile[0].Similarity = ""; tile[0].Gender = " "; }) { IsBackground = true };
            thread.Start();
            // Waits up to 200 joins of 50 ms, about ten seconds, pumping messages between them.
            for (int i = 0; i < 200 && !thread.Join(50); i++) Application.DoEvents();
            Assert.False(thread.IsAlive);
            Assert.Equal(new[] { "", "" }, new[] { TileTexts(tile[0])[0], TileTexts(tile[0])[3] });
        }

        [Fact]
        public void FaceAlarm_OfAnUncheckedLibrary_IsNotShown()
        {
            // Lists one library, Banned, last in the list, and unchecks it.
            Display.fnHandleMilestoneChatCallBack(new Message("Chat.ChatData", new ChatData { szType = "FaceRecognitionLibName_Response", szData = "{\"FDLib\":[{\"FDID\":\"9\",\"name\":\"Banned\"}]}" }), null, null);
            CheckedListBox libs = Field<CheckedListBox>(Display, "FaceLibListBox");
            libs.SetItemChecked(libs.Items.Count - 1, false);
            FlowLayoutPanel tiles = Field<FlowLayoutPanel>(Display, "AlarmFlowPanel");
            int before = tiles.Controls.Count;
            Func<string, Alarm> alarm = lib => new Alarm { EventHeader = new EventHeader { Message = "Face Comparison" }, Description = "FaceLibName:" + lib + ";Name:X;" };

            // The callback runs synchronously, so counts are checked without waiting: the
            // unchecked library's alarm adds no tile, while one from a library not in the list
            // still does.
            Display.fnHandleMilestoneAlarmCallBack(new Message("Server.NewAlarmIndication", alarm("Banned")), null, null);
            Assert.Equal(before, tiles.Controls.Count);
            Display.fnHandleMilestoneAlarmCallBack(new Message("Server.NewAlarmIndication", alarm("Other")), null, null);
            Assert.Equal(before + 1, tiles.Controls.Count);
        }

        [Fact]
        public void LibraryList_FillsFromTheFaceServer_OrElseFromTheFaceCameras()
        {
            CheckedListBox libs = Field<CheckedListBox>(Display, "FaceLibListBox");
            lock (Sent) Sent.Clear();
            // Init asks for the face server status; an Online reply leads to a library-name
            // request to the server, whose JSON libraries are all listed and checked.
            Display.Init();
            WaitSent("FaceRecognitionStatus_Request");
            Reply("FaceRecognitionStatus_Response", "Online");
            WaitSent("FaceRecognitionLibName_Request");
            Reply("FaceRecognitionLibName_Response", "{\"errorCode\":0,\"errorMsg\":\"ok\",\"FDLib\":[{\"FDID\":\"1\",\"name\":\"Staff\"},{\"FDID\":\"2\",\"name\":\"Visitors\"}]}");
            Until(() => libs.Items.Count == 2);
            Assert.Equal(new object[] { "Staff", "Visitors" }, libs.Items.Cast<object>().ToArray());
            Assert.Equal(2, libs.CheckedItems.Count);

            // After an Offline reply the display asks the face cameras instead; their XML list is
            // shown as the library name followed by the replying device's ip in parentheses.
            Display.Init();
            WaitSent("FaceRecognitionStatus_Request");
            Reply("FaceRecognitionStatus_Response", "Offline");
            WaitSent("FaceDeviceLibName_Request");
            Reply("FaceDeviceLibName_Response", "<FDLibList><FDLib><FDID>1</FDID><name>Lobby list</name></FDLib></FDLibList>", "127.0.0.12");
            Until(() => libs.Items.Count == 1);
            Assert.Equal("Lobby list (127.0.0.12)", libs.Items[0]);
        }

        [Fact]
        public void AttributeSearch_SendsTheConditions_AndShowsTheMatchingCaptures()
        {
            FaceServerOnline();
            // Index 1 of the age, gender and glasses combos is expected to be sent as young,
            // female and no, and an unchecked smile box as unknown.
            Field<CheckBox>(Side, "m_checkAge").Checked = true;
            Field<ComboBox>(Side, "comboBoxAgeGroup").SelectedIndex = 1;
            Field<CheckBox>(Side, "m_checkGender").Checked = true;
            Field<ComboBox>(Side, "m_comboxGender").SelectedIndex = 1;
            Field<CheckBox>(Side, "m_checkGlasses").Checked = true;
            Field<ComboBox>(Side, "m_comboBoxGlasses").SelectedIndex = 1;
            Field<CheckBox>(Side, "m_checkSmile").Checked = false;
            DateTime from = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Local);
            Field<DateTimePicker>(Side, "m_dataTimeFrom").Value = from;
            Field<DateTimePicker>(Side, "m_dataTimeEnd").Value = from.AddHours(2);
            lock (Sent) Sent.Clear();

            Call(Side, "search_btn_Click", null, EventArgs.Empty);

            JObject request = Json(WaitSent("FaceCaptureSearch_Request").szData);
            Assert.Equal("young", (string)request["ageGroup"]);
            Assert.Equal("female", (string)request["gender"]);
            Assert.Equal("no", (string)request["glass"]);
            Assert.Equal("unknown", (string)request["smile"]);
            // The start time goes out as UTC with a Z suffix, for example 08:00 local at UTC+2
            // becomes T06:00:00Z.
            Assert.Equal(from.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ"), (string)request["startTime"]);
            Assert.True(Field<Panel>(Display, "SearchPanel").Visible);

            string face = Convert.ToBase64String(Jpeg(Color.Red));
            // The second target has no glass field and still makes a tile, so the result count is
            // 2.
            Reply("FaceCaptureSearch_Response", "{\"errorCode\":0,\"targets\":[{\"captureTime\":\"2024-05-01T00:30:00Z\",\"cameraName\":\"Entrance camera\",\"ageGroup\":\"young\",\"gender\":\"female\",\"glass\":\"no\",\"faceImage\":\"" + face + "\"},"
                + "{\"captureTime\":\"2024-05-01T00:40:00Z\",\"cameraName\":\"Gate camera\",\"ageGroup\":\"young\",\"gender\":\"female\",\"faceImage\":\"" + face + "\"}]}");
            Until(() => Field<FlowLayoutPanel>(Display, "ResultFlowPanel").Controls.Count == 2);
            string[] texts = TileTexts(ResultTile(0));
            // An attribute search carries no similarity, so the first label shows "-".
            Assert.Equal(new[] { "-", "Entrance camera", "female", "young" }, new[] { texts[0], texts[1], texts[3], texts[4] });
            Assert.NotNull(Field<PictureBox>(ResultTile(0), "snapPic").Image);
            Assert.Equal("2 matching captures", Field<Label>(Display, "SearchStatusLabel").Text);
        }

        [Fact]
        public void SearchByPicture_SendsTheFaceModelAndSimilarity_AndShowsTheMatches()
        {
            FaceServerOnline();
            byte[] picture = Jpeg(Color.Gray);
            lock (Sent) Sent.Clear();
            Side.fnHandleImageSearchEvent(Image.FromStream(new MemoryStream(picture)), picture);
            // Loading a picture sends it base64-encoded to get its face model, and the reply is
            // stored in the display's target model field.
            Assert.Equal(Convert.ToBase64String(picture), WaitSent("PicTargetModelData_Request").szData);
            Reply("PicTargetModelData_Response", "MODEL-1", "no ip");
            Until(() => Field<string>(Display, "m_szTargetModelData") == "MODEL-1");

            // The similarity stays between 80 and 100 while a picture is loaded.
            TextBox similarity = Field<TextBox>(Side, "m_textBoxSimilarity");
            // Leaving the box clamps 70 up to 80, while 95 lies in range and is kept.
            similarity.Text = "70";
            Call(Side, "m_textBoxSimilarity_MouseLeave", null, EventArgs.Empty);
            Assert.Equal("80", similarity.Text);
            similarity.Text = "95";
            Call(Side, "m_textBoxSimilarity_MouseLeave", null, EventArgs.Empty);
            Call(Side, "search_btn_Click", null, EventArgs.Empty);

            JObject request = Json(WaitSent("FaceCaptureSearchByPic_Request").szData);
            Assert.Equal("MODEL-1", (string)request["targetModelData"]);
            Assert.Equal("95", (string)request["similarity"]);
            Reply("FaceCaptureSearchByPic_Response", "{\"errorCode\":0,\"targets\":[{\"captureTime\":\"2024-05-01T00:30:00Z\",\"cameraName\":\"Entrance camera\",\"similarity\":\"97\",\"faceImage\":\"" + Convert.ToBase64String(picture) + "\"}]}");
            Until(() => Field<FlowLayoutPanel>(Display, "ResultFlowPanel").Controls.Count == 1);
            Assert.Equal("97%", TileTexts(ResultTile(0))[0]);
            // Removes the picture so later tests do not search in picture mode.
            Call(Side, "m_pictureDelete_Click", null, EventArgs.Empty);
        }

        [Fact]
        public void SearchIconOfATile_ShowsTheSearch_AndAsksForTheModelOfThatFace()
        {
            byte[] snapshot = Jpeg(Color.Navy);
            Alarm alarm = new Alarm { EventHeader = new EventHeader { Message = "Face Capture" }, Description = "" };
            alarm.SnapshotList.Add(new Snapshot { Image = snapshot });
            Display.fnHandleMilestoneAlarmCallBack(new Message("Server.NewAlarmIndication", alarm), null, null);
            Definition.m_objFaceAlarmToolbar.GenerateWorkSpaceToolbarPluginInstance().Activate();
            lock (Sent) Sent.Clear();

            // Index 0 is the tile just added, since new tiles go first; its search icon switches
            // to the search view, loads the snapshot with the default similarity 80 and asks for
            // that snapshot's model.
            Call(Field<FlowLayoutPanel>(Display, "AlarmFlowPanel").Controls[0], "pictureFaceSearch_Click", null, EventArgs.Empty);

            Assert.True(Field<Panel>(Display, "SearchPanel").Visible);
            Assert.True(Field<Panel>(Side, "ConditionPanel").Visible);
            Assert.NotNull(Field<PictureBox>(Side, "m_pictureDisplay").Image);
            Assert.Equal("80", Field<TextBox>(Side, "m_textBoxSimilarity").Text);
            Assert.Equal(Convert.ToBase64String(snapshot), WaitSent("PicTargetModelData_Request").szData);
            Call(Side, "m_pictureDelete_Click", null, EventArgs.Empty);
        }

        [Fact]
        public void CameraChooser_RestrictsTheSearchToTheChosenCameras()
        {
            FaceServerOnline();
            Definition.m_objSearchToolbar.GenerateWorkSpaceToolbarPluginInstance().Activate();
            Call(Side, "SelectCameraBtn_Click", null, EventArgs.Empty);
            TreeView chooser = Field<TreeView>(Side, "SelectCameraTreeView");
            Assert.True(Field<Panel>(Side, "SelectCameraPanel").Visible);
            chooser.Nodes["Entrance camera"].Checked = true;
            // Confirming copies the ticked camera into the side panel's camera tree, and the next
            // request lists only that camera.
            Call(Side, "SelectedBtn_Click", null, EventArgs.Empty);
            Assert.Equal("Entrance camera", Field<TreeView>(Side, "CameraTreeView").Nodes[0].Text);
            lock (Sent) Sent.Clear();
            try
            {
                Call(Side, "search_btn_Click", null, EventArgs.Empty);
                JObject request = Json(WaitSent("FaceCaptureSearch_Request").szData);
                Assert.Equal(new[] { "Entrance camera" }, request["cameras"].ToObject<string[]>());
            }
            finally { Call(Side, "ClearListBtn_Click", null, EventArgs.Empty); }
        }

        [Fact]
        public void CameraChooser_OpenedAgainAfterASearchInIt_ListsTheCameras()
        {
            Definition.m_objSearchToolbar.GenerateWorkSpaceToolbarPluginInstance().Activate();
            // SelectCameraBtn toggles the chooser: the calls here open, close, open and close it
            // again.
            Call(Side, "SelectCameraBtn_Click", null, EventArgs.Empty);
            TreeView chooser = Field<TreeView>(Side, "SelectCameraTreeView");
            // Typing "Car" filters the tree, so Entrance camera drops out until the chooser is
            // reopened.
            Field<TextBox>(Side, "SearchTextBox").Text = "Car";
            Assert.Null(chooser.Nodes["Entrance camera"]);
            Call(Side, "SelectCameraBtn_Click", null, EventArgs.Empty);

            Call(Side, "SelectCameraBtn_Click", null, EventArgs.Empty);
            Assert.True(Field<Panel>(Side, "SelectCameraPanel").Visible);
            Assert.NotNull(chooser.Nodes["Entrance camera"]);
            Call(Side, "SelectCameraBtn_Click", null, EventArgs.Empty);
        }

        [Fact]
        public void Search_WithoutFaceServer_OrWithoutAFaceInThePicture_ShowsItsMessage_AndSendsNothing()
        {
            // Describes a picture search as the side panel would raise it, with similarity 80 and
            // a one-day window.
            var param = new FenvoRoSidePanelUserControl.SearchParam { bImage = true, similarity = "80", struStartTime = "2024-05-01T00:00:00Z", struEndTime = "2024-05-02T00:00:00Z" };
            // After Init and with no status reply given, no face server is known, so the search
            // must stop at the message box.
            Display.Init();
            lock (Sent) Sent.Clear();
            Assert.Contains("No face recognition server is configured!", MessageBoxTexts(() => Display.fnHandleConditionsParamChangedAlarm(param)));

            FaceServerOnline();
            // With the server known but the model empty, the picture counts as having no face, and
            // the search stops with its own message.
            typeof(FenvoRoWorkSpaceViewItemUserControl).GetField("m_szTargetModelData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Display, "");
            Assert.Contains("Invalid Picture!", MessageBoxTexts(() => Display.fnHandleConditionsParamChangedAlarm(param)));
            // Waits briefly so a search request sent late would still be caught.
            Thread.Sleep(300);
            lock (Sent) Assert.DoesNotContain(Sent, c => c.szType.StartsWith("FaceCaptureSearch"));
        }
    }
}
