/*
 * Shows face alarms and face-search results in one workspace view. The constructor builds two
 * full-size panels and shows the alarm panel. Init resets the library list and asks the service
 * for status, and later chat replies fill the library list and mark the face server online. The
 * side-panel handler refuses to search until that reply arrives, and a picture search also needs
 * the model data from an earlier reply. The alarm and chat callbacks re-enter themselves through
 * Invoke, so every control and field change happens on the UI thread. m_lstFaceLib and the list
 * box items must stay index-aligned, because the ItemCheck handler relies on it.
 */
using Chat.Client;
using FenvoRo.Conditions;
using FenvoRo.Data;
using FenvoRo.Tab;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;

namespace FenvoRo.Client
{
    /// <summary>
    /// The display of the Face Application workspace: face alarms as FaceMatchPanel tiles with the
    /// face library list on the Face Alarm tab, the captures of a face search on the Search tab.
    /// A face alarm carries "key:value;" pairs in its Description (Similarity, FaceLibName, Name,
    /// Gender, BirthDate), the captured face as its first snapshot and the library face as its
    /// second. A search reply is the face server's JSON with its targets, each with captureTime,
    /// cameraName, similarity (by picture), ageGroup, gender and faceImage (Base64 JPEG). A search
    /// names the chosen cameras (none: every camera).
    /// </summary>
    public class FenvoRoWorkSpaceViewItemUserControl : ViewItemUserControl
    {
        /// <summary>
        /// Width handed to every FaceMatchPanel, for alarm tiles and search tiles alike.
        /// </summary>
        private const int m_iTileWidth = 320;
        /// <summary>
        /// Libraries of the face server (ip "") or of the face cameras, in the order of the list
        /// box; bFilter set: the alarms of that library are shown.
        /// </summary>
        private List<FaceLibNameStatus> m_lstFaceLib = new List<FaceLibNameStatus>();
        /// <summary>
        /// Set by the face server's library reply: the service answers it only while the face
        /// server is online, and searches go to the face server.
        /// </summary>
        private bool m_bFaceServerOnline;
        /// <summary>
        /// Face model of the last picture chosen for a search by picture.
        /// </summary>
        private string m_szTargetModelData = "";

        private Panel FaceAlarmPanel;
        private Panel SearchPanel;
        private CheckedListBox FaceLibListBox;
        private Label FaceLibLabel;
        private FlowLayoutPanel AlarmFlowPanel;
        private FlowLayoutPanel ResultFlowPanel;
        private Label SearchStatusLabel;

        public FenvoRoWorkSpaceViewItemUserControl()
        {
            InitializeComponent();
            // Both panels dock Fill, so only their visibility decides which one is seen; the alarm
            // panel is seen first.
            DisplayFaceAlarm();
        }

        /// <summary>
        /// Asks the service for the face server's status; MilestoneDataInteraction answers it by
        /// asking for the library names of the face server (online) or of the face cameras.
        /// </summary>
        public override void Init()
        {
            // The list and the box are cleared together so their indexes stay aligned for
            // FaceLibListBox_ItemCheck.
            m_lstFaceLib.Clear();
            FaceLibListBox.Items.Clear();
            // Searches are refused from here until a FaceRecognitionLibName_Response arrives
            // again.
            m_bFaceServerOnline = false;
            MilestoneDataInteraction.GetInstance().SendChat("FaceRecognitionStatus_Request", "");
        }

        public override void Close()
        {
        }

        public void fnHandleTabChangedEvent(FenvoRoWorkSpaceToolbarPluginInstance.CurrentTab enumCurTab)
        {
            // Every tab other than Realtime shows the search panel.
            if (enumCurTab == FenvoRoWorkSpaceToolbarPluginInstance.CurrentTab.Realtime)
            {
                DisplayFaceAlarm();
            }
            else
            {
                DisplaySearch();
            }
        }

        public void fnHandleShowSearchPanelEvent()
        {
            DisplaySearch();
        }

        /// <summary>
        /// Turns the side panel's conditions into a capture search, or into a search by picture
        /// when a picture is loaded, and sends it to the service for the face server.
        /// </summary>
        public void fnHandleConditionsParamChangedAlarm(FenvoRoSidePanelUserControl.SearchParam struParam)
        {
            // m_bFaceServerOnline only becomes true in the chat callback, so before the library
            // reply every search stops here.
            if (!m_bFaceServerOnline)
            {
                MessageBox.Show("No face recognition server is configured!");
                return;
            }
            // A null selection becomes an empty list, which asks for every camera; cameras A and B
            // selected give ["A","B"].
            List<string> lstCamera = struParam.lstSelectedCamera == null ? new List<string>() : struParam.lstSelectedCamera.Select(s => s.Name).ToList();
            if (struParam.bImage)
            {
                // The model stays "" until a PicTargetModelData_Response arrives, and it is never
                // cleared, so a later picture search reuses the last model received.
                if (m_szTargetModelData == "")
                {
                    MessageBox.Show("Invalid Picture!");
                    return;
                }
                FaceSearchByPicForm objForm = new FaceSearchByPicForm();
                objForm.startTime = struParam.struStartTime;
                objForm.endTime = struParam.struEndTime;
                objForm.similarity = struParam.similarity;
                objForm.targetModelData = m_szTargetModelData;
                objForm.cameras = lstCamera;
                MilestoneDataInteraction.GetInstance().SendChat("FaceCaptureSearchByPic_Request", JsonConvert.SerializeObject(objForm));
            }
            else
            {
                MilestoneDataInteraction.GetInstance().SendChat("FaceCaptureSearch_Request", JsonConvert.SerializeObject(new
                {
                    startTime = struParam.struStartTime,
                    endTime = struParam.struEndTime,
                    ageGroup = struParam.ageGroup,
                    gender = struParam.gender,
                    glass = struParam.glass,
                    smile = struParam.smile,
                    cameras = lstCamera
                }));
            }
            // Old tiles are cleared and the status is set before the reply arrives;
            // fnShowSearchResult replaces both when the reply is handled.
            ResultFlowPanel.Controls.Clear();
            SearchStatusLabel.Text = "Searching...";
            DisplaySearch();
        }

        public object fnHandleMilestoneAlarmCallBack(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            if (InvokeRequired)
            {
                // Invoke blocks until the re-entered call has run on the UI thread; its return
                // value is dropped and null is returned here.
                Invoke(new MessageReceiver(fnHandleMilestoneAlarmCallBack), new object[] { message, dest, source });
                return null;
            }
            try
            {
                Alarm objAlarm = message.Data as Alarm;
                Dictionary<string, string> dicInfo = new Dictionary<string, string>();
                // "Similarity:87;Name:A:B;" gives Similarity→"87" and Name→"A:B", because the
                // split stops at the first colon; a section without a colon maps to "", and a
                // repeated key keeps its last value.
                foreach (string szSection in (objAlarm.Description ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] szPair = szSection.Split(new char[] { ':' }, 2);
                    dicInfo[szPair[0].Trim()] = szPair.Length > 1 ? szPair[1].Trim() : "";
                }
                // A library name that is not in m_lstFaceLib (including "") passes the filter.
                // Libraries with the same name but different IPs hide the alarm if any one of them
                // is unchecked.
                string szLibName = fnGetValue(dicInfo, "FaceLibName");
                // The alarms of a library unchecked in the list are not shown.
                if (m_lstFaceLib.Exists(s => s.libName == szLibName && !s.bFilter))
                {
                    return null;
                }
                // With no snapshot, the tile gets no capture picture and no stream to search by.
                byte[] bySnap = objAlarm.SnapshotList.Count > 0 ? objAlarm.SnapshotList[0].Image : null;
                FaceMatchPanel objTile = fnCreateTile(bySnap, fnGetValue(dicInfo, "Similarity"), szLibName,
                    fnGetValue(dicInfo, "Name"), fnGetValue(dicInfo, "Gender"), fnGetValue(dicInfo, "BirthDate"));
                if (objAlarm.SnapshotList.Count > 1)
                {
                    objTile.FaceLibPicture = Image.FromStream(new MemoryStream(objAlarm.SnapshotList[1].Image));
                }
                // The newest alarm comes first.
                AlarmFlowPanel.Controls.Add(objTile);
                AlarmFlowPanel.Controls.SetChildIndex(objTile, 0);
            }
            catch (Exception ex)
            {
                // Any failure, such as a bad snapshot image, drops the whole alarm after logging
                // it.
                EnvironmentManager.Instance.Log(true, "fnHandleMilestoneAlarmCallBack()", ex.Message, null);
            }
            return null;
        }

        public object fnHandleMilestoneChatCallBack(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            if (InvokeRequired)
            {
                Invoke(new MessageReceiver(fnHandleMilestoneChatCallBack), new object[] { message, dest, source });
                return null;
            }
            try
            {
                ChatData objChatData = message.Data as ChatData;
                // Chat types not listed here are ignored.
                if (objChatData.szType == "PicTargetModelData_Response")
                {
                    m_szTargetModelData = objChatData.szData;
                }
                else if (objChatData.szType == "FaceCaptureSearch_Response" || objChatData.szType == "FaceCaptureSearchByPic_Response")
                {
                    fnShowSearchResult(objChatData.szData);
                }
                else if (objChatData.szType == "FaceRecognitionLibName_Response")
                {
                    // The flag is set before parsing, so the server counts as online even if the
                    // library JSON then fails to parse.
                    m_bFaceServerOnline = true;
                    jsonAllFDLibtInfo objLibInfo = JsonConvert.DeserializeObject<jsonAllFDLibtInfo>(objChatData.szData);
                    // Libraries are appended, not replaced, so a second reply without Init lists
                    // them twice; a null FDLib adds none.
                    foreach (jsonFDLib objLib in objLibInfo.FDLib ?? new List<jsonFDLib>())
                    {
                        fnAddFaceLib("", objLib.name);
                    }
                }
                else if (objChatData.szType == "FaceDeviceLibName_Response")
                {
                    // Every element named "name" anywhere in the XML becomes a library, tagged
                    // with the IP of the replying camera.
                    XmlDocument objXml = new XmlDocument();
                    objXml.LoadXml(objChatData.szData);
                    foreach (XmlNode objNode in objXml.GetElementsByTagName("name"))
                    {
                        fnAddFaceLib(objChatData.szIp, objNode.InnerText);
                    }
                }
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, "fnHandleMilestoneChatCallBack()", ex.Message, null);
            }
            return null;
        }

        private void fnShowSearchResult(string szResult)
        {
            ResultFlowPanel.Controls.Clear();
            // A missing or non-array "targets" gives "0 matching captures". Unparsable JSON throws
            // out to the chat callback, which leaves the label at "Searching...".
            JArray lstTarget = JObject.Parse(szResult)["targets"] as JArray ?? new JArray();
            foreach (JToken objTarget in lstTarget)
            {
                string szImage = (string)objTarget["faceImage"];
                JToken objTime = objTarget["captureTime"];
                // Json.NET can read ISO time text as a Date token, which is shown in local time;
                // any other token passes through as text, and a missing one becomes null and then
                // "-".
                string szTime = objTime != null && objTime.Type == JTokenType.Date ? ((DateTime)objTime).ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss") : (string)objTime;
                // The tile's fields are reused here: camera name goes into FaceLibName, capture
                // time into Name and age group into Age.
                FaceMatchPanel objTile = fnCreateTile(string.IsNullOrEmpty(szImage) ? null : Convert.FromBase64String(szImage),
                    (string)objTarget["similarity"], (string)objTarget["cameraName"], szTime,
                    (string)objTarget["gender"], (string)objTarget["ageGroup"]);
                ResultFlowPanel.Controls.Add(objTile);
            }
            SearchStatusLabel.Text = lstTarget.Count + " matching captures";
        }

        private FaceMatchPanel fnCreateTile(byte[] bySnap, string szSimilarity, string szLibName, string szName, string szGender, string szAge)
        {
            FaceMatchPanel objTile = new FaceMatchPanel(m_iTileWidth);
            // A null or empty byte array leaves the tile with neither a picture nor a stream.
            if (bySnap != null && bySnap.Length > 0)
            {
                // The tile keeps the bytes for a search by this face.
                objTile.memoryStream = new MemoryStream(bySnap);
                objTile.SnapPicture = Image.FromStream(new MemoryStream(bySnap));
            }
            // A missing value shows as "-".
            objTile.Similarity = string.IsNullOrWhiteSpace(szSimilarity) ? "-" : szSimilarity + "%";
            objTile.FaceLibName = fnText(szLibName);
            objTile.Name = fnText(szName);
            objTile.Gender = fnText(szGender);
            objTile.Age = fnText(szAge);
            return objTile;
        }

        private void fnAddFaceLib(string szIp, string szLibName)
        {
            // New libraries start checked, so their alarms show. Camera libraries are listed as
            // "lib (ip)", and server libraries as the bare name.
            m_lstFaceLib.Add(new FaceLibNameStatus() { ip = szIp, libName = szLibName, bFilter = true });
            FaceLibListBox.SetItemChecked(FaceLibListBox.Items.Add(szIp == "" ? szLibName : szLibName + " (" + szIp + ")"), true);
        }

        private void FaceLibListBox_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the box changes, so NewValue is the coming state. e.Index
            // matches m_lstFaceLib only because both are appended in fnAddFaceLib and cleared
            // together in Init.
            m_lstFaceLib[e.Index].bFilter = e.NewValue == CheckState.Checked;
        }

        private static string fnGetValue(Dictionary<string, string> dicInfo, string szKey)
        {
            // A missing key yields "", which fnText and the similarity check then show as "-".
            return dicInfo.ContainsKey(szKey) ? dicInfo[szKey] : "";
        }

        private static string fnText(string szValue)
        {
            return string.IsNullOrWhiteSpace(szValue) ? "-" : szValue;
        }

        private void DisplayFaceAlarm()
        {
            SearchPanel.Hide();
            FaceAlarmPanel.Show();
        }

        private void DisplaySearch()
        {
            FaceAlarmPanel.Hide();
            SearchPanel.Show();
        }

        /// <summary>
        /// The Fill panels are added before the Top and Left controls, so those controls are docked
        /// first and claim their edges, and Fill takes the rest.
        /// </summary>
        private void InitializeComponent()
        {
            FaceAlarmPanel = new Panel();
            SearchPanel = new Panel();
            FaceLibListBox = new CheckedListBox();
            FaceLibLabel = new Label();
            AlarmFlowPanel = new FlowLayoutPanel();
            ResultFlowPanel = new FlowLayoutPanel();
            SearchStatusLabel = new Label();
            SuspendLayout();

            FaceLibLabel.Dock = DockStyle.Top;
            FaceLibLabel.ForeColor = Color.White;
            FaceLibLabel.Name = "FaceLibLabel";
            FaceLibLabel.Size = new Size(180, 20);
            FaceLibLabel.Text = "Face Libraries";

            FaceLibListBox.CheckOnClick = true;
            FaceLibListBox.BackColor = Color.FromArgb(40, 40, 40);
            FaceLibListBox.ForeColor = Color.White;
            FaceLibListBox.Dock = DockStyle.Left;
            FaceLibListBox.Name = "FaceLibListBox";
            FaceLibListBox.Size = new Size(180, 400);
            FaceLibListBox.ItemCheck += new ItemCheckEventHandler(FaceLibListBox_ItemCheck);

            AlarmFlowPanel.AutoScroll = true;
            AlarmFlowPanel.Dock = DockStyle.Fill;
            AlarmFlowPanel.Name = "AlarmFlowPanel";

            FaceAlarmPanel.BackColor = Color.FromArgb(40, 40, 40);
            FaceAlarmPanel.Controls.Add(AlarmFlowPanel);
            FaceAlarmPanel.Controls.Add(FaceLibListBox);
            FaceAlarmPanel.Controls.Add(FaceLibLabel);
            FaceAlarmPanel.Dock = DockStyle.Fill;
            FaceAlarmPanel.Name = "FaceAlarmPanel";

            SearchStatusLabel.Dock = DockStyle.Top;
            SearchStatusLabel.ForeColor = Color.White;
            SearchStatusLabel.Name = "SearchStatusLabel";
            SearchStatusLabel.Size = new Size(400, 20);
            SearchStatusLabel.Text = "Search Result";

            ResultFlowPanel.AutoScroll = true;
            ResultFlowPanel.Dock = DockStyle.Fill;
            ResultFlowPanel.Name = "ResultFlowPanel";

            SearchPanel.BackColor = Color.FromArgb(40, 40, 40);
            SearchPanel.Controls.Add(ResultFlowPanel);
            SearchPanel.Controls.Add(SearchStatusLabel);
            SearchPanel.Dock = DockStyle.Fill;
            SearchPanel.Name = "SearchPanel";

            Controls.Add(SearchPanel);
            Controls.Add(FaceAlarmPanel);
            Name = "FenvoRoWorkSpaceViewItemUserControl";
            Size = new Size(800, 600);
            ResumeLayout(false);
        }
    }
}
