/*
 * Runs a platform view item that shows officers in a two-level group tree, hosts embedded preview
 * and playback forms, keeps an event grid and an SOS counter, and places officers on the preview
 * form's map. Data arrives as chat messages from MilestoneDataInteraction.
 * fnHandleMilestoneChatCallBack dispatches on the message type, and the handlers parse JSON or XML
 * into PoliceInfo and AlarmInfo structs held in member lists. Each change then ends in
 * UpdatePoliceTreeView, UpdateMapMarker or AddAlarmListView. User actions (tree clicks, the filter
 * menu, the search box, tab changes) set the selection, filter or tab fields first, because the
 * same rebuild reads those fields. m_lstPoliceInfo is the shared officer state, and several
 * writers hold m_csPoliceLock around it; the chat subscription lasts from the constructor to
 * Dispose, while the theme receiver is tied to Init and Close.
 */
namespace ValdeNix.Client
{
    using ValdeNix.Module.MainForm.MyMessageForm;
    using ValdeNix.Module.MainForm.Playback;
    using ValdeNix.Module.MainForm.Preview;
    using ValdeNix.Module.MainForm.SOS;
    using ValdeNix.Resources;
    using ValdeNix.Tab;
    using NorteTia.Data;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using VideoOS.Platform;
    using VideoOS.Platform.Client;
    using VideoOS.Platform.Login;
    using VideoOS.Platform.Messaging;
    using VideoOS.Platform.Util;

    /// <summary>
    /// All data lives in member lists of structs, and the tree, grid and map are redrawn from them
    /// after each change. Handlers reached through the Invoke in fnHandleMilestoneChatCallBack run
    /// on the UI thread, like the mouse, menu and text handlers. The audio-parameter and
    /// start-preview replies run on whichever thread raised ChatNotify.
    /// </summary>
    public class ValdeNixViewItemUserControl : ViewItemUserControl
    {
        /// <summary>
        /// Raised only through FireRightClickEvent when panelMain receives a right click. The
        /// MouseEventArgs of that click are passed on as the event arguments, so a listener can
        /// read the button and the position.
        /// </summary>
        public event EventHandler RightClickEvent;

        private ValdeNixViewItemManager _viewItemManager;

        /// <summary>
        /// Starts at Close, which matches the HideAlarmWindow call in the constructor.
        /// ShowAlarmWindow and HideAlarmWindow are its only writers, and OpenAlarmBtn_Click reads
        /// it to decide which of the two to call next.
        /// </summary>
        private ValdeNixViewItemUserControl.CurrentAlarmWindowsStatus m_enumAlarmWindowsStatus = ValdeNixViewItemUserControl.CurrentAlarmWindowsStatus.Close;

        /// <summary>
        /// Written by fnHandleTabChangedEvent and HandlePreviewRequest. Every rebuild passes it to
        /// UpdatePoliceTreeView, where Playback lists every officer, ignores search and filter, and
        /// paints all nodes grey.
        /// </summary>
        private ValdeNix.Tab.DorderixBodyCameraToolbarPluginInstance.CurrentTab m_enumCurTab;

        /// <summary>
        /// Starts at Online, which is why the constructor labels the tree Police Officer On Duty.
        /// UpdatePoliceTreeView filters on this field rather than on its type argument, so the
        /// field must change before any rebuild that is meant to use a new filter.
        /// </summary>
        private ValdeNixViewItemUserControl.DisplayPoliceType m_enumCurDisplayPoliceType = ValdeNixViewItemUserControl.DisplayPoliceType.Online;
        /// <summary>
        /// Created with the control and kept for its whole lifetime. Show_Form parents it inside
        /// PreviewPanel. From then on it receives map markers, the selected officer, SOS preview
        /// requests, start-preview results, audio parameters and intercom success from the handlers
        /// here.
        /// </summary>
        private PreviewForm m_previewForm = new PreviewForm();

        /// <summary>
        /// Parented inside PlaybackPanel by Show_Form. It receives the selected officer from tree
        /// clicks and from UpdateSelectedPoliceNode, and an isSelectedPolice call after a switch to
        /// Playback and after each group click.
        /// </summary>
        private PlaybackForm m_playbackForm = new PlaybackForm();

        /// <summary>
        /// Newest first, because entries are inserted at index 0.
        /// </summary>
        private List<ValdeNixViewItemUserControl.AlarmInfo> m_lstAlarmInfo = new List<ValdeNixViewItemUserControl.AlarmInfo>();

        /// <summary>
        /// Oldest first, because entries are appended; iIndex is the position in this list.
        /// </summary>
        private List<ValdeNixViewItemUserControl.AlarmInfo> m_lstSOSInfo = new List<ValdeNixViewItemUserControl.AlarmInfo>();

        /// <summary>
        /// Order is not stable, since status changes move entries to the end.
        /// </summary>
        private List<ValdeNixViewItemUserControl.PoliceInfo> m_lstPoliceInfo = new List<ValdeNixViewItemUserControl.PoliceInfo>();

        /// <summary>
        /// Filled only by ParsePoliceGroup. The root nodes of the tree are kept equal to this list,
        /// and an officer appears only under a group node whose name equals its szGroupName. An
        /// officer whose group is missing here is therefore not shown.
        /// </summary>
        private List<string> m_lstGroupName = new List<string>();

        /// <summary>
        /// Guards m_lstPoliceInfo in the writers that take it and in the search-driven rebuilds.
        /// Each user enters it with Monitor.Enter(lock, ref lockTaken) and exits in a finally block
        /// only when lockTaken is true. An exception inside the guarded block therefore never
        /// leaves the lock held.
        /// </summary>
        private object m_csPoliceLock = new object();

        private object m_csAlarmLock = new object();

        private object m_csAudioIntercomRecvLock = new object();

        /// <summary>
        /// Holds a copy of the selected officer, not a reference. Later changes to that officer in
        /// m_lstPoliceInfo, such as a new SOS flag, are not seen here until it is reassigned. A
        /// group click resets it to the default value, whose null szPoliceID means no selection.
        /// </summary>
        private ValdeNixViewItemUserControl.PoliceInfo m_struCurPoliceInfo = default(ValdeNixViewItemUserControl.PoliceInfo);

        /// <summary>
        /// Cleared by the first GPS event, so the map zoom is set only once per control instance.
        /// </summary>
        private bool m_bIsFirstGPSUpload = true;

        private object _themeChangedReceiver;

        /// <summary>
        /// Owns AlarmImageList and FilterContextMenuStrip, which InitializeComponent creates with
        /// it. Dispose releases both through this container.
        /// </summary>
        private IContainer components = null;

        private Panel panelMain;

        private Button OpenAlarmBtn;

        private SplitContainer splitContainer1;

        private SplitContainer splitContainer2;

        private TableLayoutPanel tableLayoutPanel1;

        private Panel panel1;

        private Panel panel2;

        private TextBox SearchTextBox;

        private Panel panel3;

        /// <summary>
        /// Holds the five tree images keyed in InitializeComponent. Every tree icon is set by index
        /// through IconIndexes, so the position of an image here is what matters, not its key.
        /// </summary>
        private ImageList AlarmImageList;

        private Label PoliceTypeLabel;

        /// <summary>
        /// Has two levels only. Root nodes are groups whose Name is the group name, and their
        /// children are officers whose Name is the officer ID. The handlers tell the two kinds
        /// apart by whether Parent is null.
        /// </summary>
        private TreeView PoliceTreeView;

        /// <summary>
        /// Only one of PlaybackPanel and PreviewPanel is visible at a time. ShowPreviewWindow and
        /// ShowPlaybackWindow swap them, and the embedded forms stay alive in both.
        /// </summary>
        private Panel PlaybackPanel;

        private Panel PreviewPanel;

        private Button SearchBtn;

        /// <summary>
        /// The event grid. AddAlarmListView inserts each new row at the top, and the Resize handler
        /// gives the column at index 3 the leftover width.
        /// </summary>
        private DataGridView dataGridView1;

        private TableLayoutPanel tableLayoutPanel2;

        private PictureBox SOSPictureBox;

        /// <summary>
        /// Cleared in the constructor and afterwards written only by UpdateSOSImageAndLabel. It
        /// shows the number of officers currently flagged SOS, or nothing when there are none.
        /// </summary>
        private Label SOSCountLabel;

        private Button FilterBtn;

        /// <summary>
        /// Opened at the cursor by FilterBtn. Each of its four items chooses one DisplayPoliceType
        /// through UpdateSelectedPoliceType.
        /// </summary>
        private ContextMenuStrip FilterContextMenuStrip;

        private ToolStripMenuItem AllToolStripMenuItem;

        private ToolStripMenuItem OnlineToolStripMenuItem;

        private ToolStripMenuItem OfflineToolStripMenuItem;

        private ToolStripMenuItem policeSOSToolStripMenuItem;

        /// <summary>
        /// Column1 to Column4 are the grid's designer columns, in that order. AddAlarmListView
        /// fills them with the time, the officer ID and name, the event type text and the
        /// description.
        /// </summary>
        private DataGridViewTextBoxColumn Column1;

        private DataGridViewTextBoxColumn Column2;

        private DataGridViewTextBoxColumn Column3;

        private DataGridViewTextBoxColumn Column4;

        /// <summary>
        /// Protected and virtual, so a subclass can extend the right-click notification. The sender
        /// is always this control, and nothing is raised when there is no subscriber.
        /// </summary>
        protected virtual void FireRightClickEvent(EventArgs e)
        {
            if (this.RightClickEvent != null)
            {
                this.RightClickEvent(this, e);
            }
        }

        /// <summary>
        /// Subscribes to chat messages, styles the controls, embeds the two forms, starts on the
        /// preview panel with the event grid collapsed, and asks the service for the group and
        /// officer lists. Dispose removes the subscription made here.
        /// </summary>
        public ValdeNixViewItemUserControl()
        {
            try
            {
                this.InitializeComponent();
                // Must stay ahead of UpdatePoliceListFromService, so the replies to its requests
                // have a listener.
                MilestoneDataInteraction.GetInstance().ChatNotify +=
                    new MilestoneDataInteraction.MilestoneAlarmEvent(
                        fnHandleMilestoneChatCallBack);
                this.splitContainer1.Panel1.BackColor = Color.Black;
                this.splitContainer1.Panel2.BackColor = Color.Black;
                this.splitContainer2.Panel1.BackColor = Color.Black;
                this.splitContainer2.Panel2.BackColor = Color.Black;
                // The counter starts at zero. AddAlarmListView later rewrites this text from the
                // grid's row count.
                this.OpenAlarmBtn.Text = "Event Info (0)";
                this.SOSCountLabel.Text = "";
                this.PoliceTypeLabel.Text = "Police Officer On Duty";
                this.SearchBtn.Image = Resource.icon_search_nor;
                this.FilterBtn.Image = Resource.icon_filter_nor;
                ClientControl.Instance.RegisterUIControlForAutoTheming(this.panelMain);
                // Keeps the selected officer highlighted after the tree loses focus, for example
                // when the user clicks into the preview form.
                this.PoliceTreeView.HideSelection = false;
                // OwnerDrawText routes node painting through PoliceTreeView_DrawNode, hooked on
                // the next line. That handler fills the node background and then sets DrawDefault.
                this.PoliceTreeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
                this.PoliceTreeView.DrawNode += new DrawTreeNodeEventHandler(this.PoliceTreeView_DrawNode);
                // Uses whatever height the control has at construction. OpenAlarmBtn_Click
                // recomputes the splitter from the height at the time of each click, so a later
                // resize is taken into account then.
                this.HideAlarmWindow();
                // Show_Form runs before ShowPreviewWindow, so the preview form is already inside
                // PreviewPanel when that panel is shown and focused.
                this.Show_Form();
                this.ShowPreviewWindow();
                // This only sends the requests. Groups and officers arrive later as chat replies,
                // so the tree built on the next line reflects whatever the lists hold right now.
                this.UpdatePoliceListFromService();
                this.UpdatePoliceTreeView(this.m_lstPoliceInfo, this.m_enumCurDisplayPoliceType, this.m_enumCurTab);
                // Grey marks the placeholder text set next. SearchTextBox_Enter switches the
                // colour to white once the user clicks into the box.
                this.SearchTextBox.ForeColor = System.Drawing.Color.DarkGray;
                // Assigning Text raises TextChanged, which rebuilds the tree once more under
                // m_csPoliceLock.
                this.SearchTextBox.Text = "Police Officer Name/ID";
            }
            catch (System.Exception ex)
            {
                // Any failure leaves the control only partly set up. The exception is logged and
                // not rethrown.
                EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl()", ex.Message, null);
                return;
            }
        }

        private void SetUpApplicationEventListeners()
        {
            // The receiver handle is kept so Close can unregister it. Init and Close must stay
            // paired.
            this._themeChangedReceiver = VideoOS.Platform.EnvironmentManager.Instance.RegisterReceiver(new VideoOS.Platform.MessageReceiver(this.ThemeChangedIndicationHandler), new VideoOS.Platform.Messaging.MessageIdFilter(VideoOS.Platform.Messaging.MessageId.SmartClient.ThemeChangedIndication));
        }

        /// <summary>
        /// Called from Close. The field is set to null after unregistering, so it never keeps the
        /// handle of a receiver that has already been removed.
        /// </summary>
        private void RemoveApplicationEventListeners()
        {
            VideoOS.Platform.EnvironmentManager.Instance.UnRegisterReceiver(this._themeChangedReceiver);
            this._themeChangedReceiver = null;
        }

        /// <summary>
        /// Init and Close come from the ViewItemUserControl base class. Only the theme receiver is
        /// tied to them; the chat subscription runs from the constructor to Dispose instead.
        /// </summary>
        public override void Init()
        {
            this.SetUpApplicationEventListeners();
        }

        public override void Close()
        {
            this.RemoveApplicationEventListeners();
        }

        /// <summary>
        /// Closes the two embedded forms; Close above only unregisters the theme receiver.
        /// </summary>
        public void MyClose()
        {
            m_playbackForm.MyClose();
            m_previewForm.MyClose();
        }

        /// <summary>
        /// Passes two fixed strings to the base class's Print, so no officer or event data is
        /// included in the output.
        /// </summary>
        public override void Print()
        {
            this.Print("Name of this item", "Some extra information");
        }

        /// <summary>
        /// Hooked to panelMain's MouseClick in InitializeComponent. In Windows Forms child controls
        /// receive their own mouse events, so only clicks on an uncovered part of panelMain reach
        /// this handler.
        /// </summary>
        private void ViewItemUserControlMouseClick(object sender, MouseEventArgs e)
        {
            // A left click raises the base class's click event. A right click raises this class's
            // RightClickEvent instead.
            if (e.Button == MouseButtons.Left)
            {
                this.FireClickEvent();
                return;
            }
            if (e.Button == MouseButtons.Right)
            {
                this.FireRightClickEvent(e);
            }
        }

        /// <summary>
        /// Only a left double click is forwarded. Right and middle double clicks are ignored.
        /// </summary>
        private void ViewItemUserControlMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.FireDoubleClickEvent();
            }
        }

        private object ThemeChangedIndicationHandler(VideoOS.Platform.Messaging.Message message, FQID destination, FQID source)
        {
            // Assigns the base class's current selection state again, so its setter runs after a
            // theme change.
            this.Selected = this._selected;
            // The receiver returns no result object to the sender of the indication.
            return null;
        }

        /// <summary>
        /// Both this property and Selectable return true unconditionally, so the platform may
        /// maximise and select this view item.
        /// </summary>
        public override bool Maximizable
        {
            get
            {
                return true;
            }
        }

        public override bool Selectable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Rebuilds the grid with an image column in front of seven text columns. Any existing rows
        /// and the four designer columns are dropped first.
        /// </summary>
        private void InitDataGrid()
        {
            this.dataGridView1.Rows.Clear();
            this.dataGridView1.Columns.Clear();
            // With this image column first, the text columns take indexes 1 to 7. After this
            // layout the Resize handler's index 3 is the Plate Number column.
            this.dataGridView1.Columns.Add(new DataGridViewImageColumn
            {
                Width = 60,
                HeaderText = "Image",
                SortMode = DataGridViewColumnSortMode.Automatic,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.None
            });
            // The array length of 7 must match the initializers below. Only the Remark column
            // keeps the default AutoSizeMode.
            this.dataGridView1.Columns.AddRange(new DataGridViewTextBoxColumn[7]
            {
                new DataGridViewTextBoxColumn
                {
                    HeaderText = "Time",
                    Width = 150,
                    SortMode = DataGridViewColumnSortMode.Automatic,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.None
                },
                new DataGridViewTextBoxColumn
                {
                    HeaderText = "Matched List",
                    Width = 120,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.None
                },
                new DataGridViewTextBoxColumn
                {
                    HeaderText = "Plate Number",
                    Width = 120,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.None
                },
                new DataGridViewTextBoxColumn
                {
                    HeaderText = "Source",
                    Width = 350,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.None
                },
                new DataGridViewTextBoxColumn
                {
                    HeaderText = "Vehicle Color",
                    Width = 120,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.None
                },
                new DataGridViewTextBoxColumn
                {
                    HeaderText = "Country",
                    Width = 120,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    AutoSizeMode = DataGridViewAutoSizeColumnMode.None
                },
                new DataGridViewTextBoxColumn
                {
                    HeaderText = "Remark",
                    Width = 230,
                    SortMode = DataGridViewColumnSortMode.NotSortable
                }
            });
        }

        /// <summary>
        /// Public entry for switching between the Preview and Playback tabs. A repeat of the
        /// current tab returns at once, so there is no search reset and no rebuild.
        /// </summary>
        public void fnHandleTabChangedEvent(ValdeNix.Tab.DorderixBodyCameraToolbarPluginInstance.CurrentTab enumCurTab)
        {
            if (enumCurTab == m_enumCurTab)
            {
                return;
            }
            // The tab is stored first, because ShowPlaybackWindow rebuilds the tree using
            // m_enumCurTab.
            m_enumCurTab = enumCurTab;
            // Clearing the search and restoring the placeholder each raise TextChanged and rebuild
            // the tree.
            SearchTextBox.Text = "";
            SearchTextBox_Leave(new object(), new EventArgs());
            if (enumCurTab == ValdeNix.Tab.DorderixBodyCameraToolbarPluginInstance.CurrentTab.Preview)
            {
                ShowPreviewWindow();
                UpdatePoliceTreeView(m_lstPoliceInfo, m_enumCurDisplayPoliceType, ValdeNix.Tab.DorderixBodyCameraToolbarPluginInstance.CurrentTab.Preview);
            }
            else
            {
                // ShowPlaybackWindow switches the filter to All and hides the filter button.
                // Returning to Preview keeps All rather than the earlier filter.
                ShowPlaybackWindow();
                // Playback always rebuilds with type All, which matches the All filter that
                // ShowPlaybackWindow has just set.
                UpdatePoliceTreeView(m_lstPoliceInfo, ValdeNixViewItemUserControl.DisplayPoliceType.All, ValdeNix.Tab.DorderixBodyCameraToolbarPluginInstance.CurrentTab.Playback);
                m_playbackForm.isSelectedPolice();
            }
        }

        /// <summary>
        /// Subscribed to ChatNotify in the constructor. Its signature matches MessageReceiver, so
        /// it can pass itself to Invoke. The szType string selects the handler. An unknown type, or
        /// a message whose Data is null, falls through and returns null.
        /// </summary>
        public object fnHandleMilestoneChatCallBack(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            // The two replies handled here return before the thread switch below. They run on
            // whichever thread raised ChatNotify, which is not necessarily the UI thread.
            if (null != message.Data)
            {
                Chat.Client.ChatData chatData = message.Data as Chat.Client.ChatData;
                if (chatData.szType.Equals("AudioParam_Response"))
                {
                    EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "Audio Param Response", null);
                    HandleAudioParam(chatData);
                    return null;
                }

                if (chatData.szType.Equals("StartPreview_Response"))
                {
                    EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "Start Preview Response", null);
                    HandleStartPreview(chatData);
                    return null;
                }
            }

            // Every other message type is marshalled to the UI thread. Invoke is synchronous, so
            // the delivering thread waits until the handler has finished. InvokeRequired is false
            // while no window handle exists up the parent chain, so messages that arrive that
            // early run on the delivering thread.
            if (InvokeRequired)
            {
                MessageReceiver arg = new MessageReceiver(fnHandleMilestoneChatCallBack);
                object[] args = { message, dest, source };
                Invoke(arg, args);
                // The Invoke above has already run the whole dispatch on the UI thread, so this
                // call returns without handling the message a second time.
                return null;
            }

            try
            {
                if (null != message.Data)
                {
                    Chat.Client.ChatData chatData = message.Data as Chat.Client.ChatData;
                    if (chatData.szType.Equals("PoliceGroup_Response"))
                    {

                        EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "Police Group Response", null);
                        // The group reply and the full-list reply both hold m_csPoliceLock while
                        // they clear, parse and rebuild.
                        HandlePoliceGroupChange(chatData);
                    }
                    else if (chatData.szType.Equals("PoliceInfoList_Response"))
                    {
                        EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "Police List Response", null);
                        HandlePoliceInfoListChange(chatData);
                    }
                    else if (chatData.szType.Equals("UpdatePoliceInfoList_Response"))
                    {
                        EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "Update Police List Response", null);
                        HandleUpdatePoliceInfoListChange(chatData);
                    }
                    else if (chatData.szType.Equals("UpdateGroupOfPolice_Response"))
                    {
                        EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "Update Group Of Police Response", null);
                        // Moves one officer to another group, named in an XML body with ID and
                        // GroupName children.
                        HandleUpdateGroupOfPolice(chatData);
                    }
                    else if (chatData.szType.Equals("SOS_Preview"))
                    {
                        EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "SOS Preview", null);
                        // Switches this control to the preview tab, selects the officer and asks
                        // the preview form to start that officer's preview.
                        HandlePreviewRequest(chatData);
                    }
                    else if (chatData.szType.Equals("Event_policeInfoChange"))
                    {
                        EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "Event Police Info Change", null);
                        // Marks the sending officer online and adds an Online row to the event
                        // grid.
                        HandlePoliceInfoChange(chatData);
                    }
                    else if (chatData.szType.Equals("Event_GPSUpload"))
                    {
                        EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "Event GPS Upload", null);
                        // Stores the officer's position, redraws the map and adds a GPS row.
                        HandleGPSUpload(chatData);
                    }
                    else if (chatData.szType.Equals("Event_IO"))
                    {
                        EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "Event IO", null);
                        // The only event type that turns an officer's SOS flag on and opens the
                        // SOS popup. The officer lists can also carry an SOSStatus value.
                        HandleIO(chatData);
                    }
                    else if(chatData.szType.Equals("StartAudioIntercom_Success"))
                    {
                        EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "Start Audio Intercom Success", null);
                        // The message carries no payload that is read; only its type matters.
                        HandleAudioIntercomSuccess();
                    }
                }
            }
            catch (System.Exception)
            {
                // Rethrows to the sender of the message. Several handlers catch and log their own
                // errors; those without a catch propagate through here.
                throw;
            }
            return null;
        }

        /// <summary>
        /// Passes the success on only when GetAudioIntercomStatus returns true. Otherwise the
        /// message is dropped without logging.
        /// </summary>
        private void HandleAudioIntercomSuccess()
        {
            if (m_previewForm.GetAudioIntercomStatus())
            {
                m_previewForm.AudioIntercomSuccess();
            }
        }

        /// <summary>
        /// Turns an Event_IO body into an SOS. It flags the officer, refreshes the tree, grid, map
        /// and SOS label, appends the alarm to the SOS history and shows the SOS popup. A missing
        /// EventNotificationAlert, dateTime or eventDescription key makes the indexer chain throw
        /// before anything changes, and the catch logs the body and the message.
        /// </summary>
        private void HandleIO(Chat.Client.ChatData struChatData)
        {
            try
            {
                // An empty body is ignored without logging. A null szData throws on Length, and
                // the catch logs it like any other error.
                if (struChatData.szData.Length > 0)
                {
                    // The cast expects a top-level JSON object. A JSON array, or text that is not
                    // JSON, throws into the catch.
                    JObject jObject = (JObject) JsonConvert.DeserializeObject(struChatData.szData);
                    ValdeNixViewItemUserControl.AlarmInfo struAlarmInfo = default(ValdeNixViewItemUserControl.AlarmInfo);
                    // The officer is identified by the sender's szIp, not by a field in the JSON
                    // body. If no officer has that ID, szPoliceName stays null and the event row
                    // shows only the ID.
                    struAlarmInfo.szPoliceID = struChatData.szIp;
                    // ToString on a JSON string value gives the text without quotes, so the grid
                    // shows dateTime exactly as it was sent.
                    struAlarmInfo.szTime = jObject["EventNotificationAlert"]["dateTime"].ToString();
                    struAlarmInfo.szDescription = jObject["EventNotificationAlert"]["eventDescription"].ToString();
                    struAlarmInfo.enumAlarmType = ValdeNixViewItemUserControl.AlarmType.SOS;
                    struAlarmInfo.szAlarmTypeDescription = "SOS";
                    for (int i = 0; i < this.m_lstPoliceInfo.Count; i++)
                    {
                        if (struAlarmInfo.szPoliceID.Equals(m_lstPoliceInfo[i].szPoliceID))
                        {
                            bool lockTaken = false;
                            try
                            {
                                Monitor.Enter(this.m_csPoliceLock, ref lockTaken);
                                // Remove then Add writes the modified copy back and moves the
                                // officer to the end of the list. The break keeps the loop from
                                // meeting the moved entry again.
                                ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo = m_lstPoliceInfo[i];
                                m_lstPoliceInfo.Remove(struPoliceInfo);
                                struPoliceInfo.bSOSStatus = true;
                                m_lstPoliceInfo.Add(struPoliceInfo);
                                struAlarmInfo.szPoliceName = struPoliceInfo.szPoliceName;
                                break;
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    Monitor.Exit(this.m_csPoliceLock);
                                }
                            }
                        }
                    }
                    // The tree is rebuilt before the grid row is added. The rebuild itself
                    // refreshes the SOS label, which is refreshed again below.
                    UpdatePoliceTreeView(m_lstPoliceInfo, m_enumCurDisplayPoliceType, m_enumCurTab);
                    // AddAlarmListView stores its own copy in m_lstAlarmInfo before iIndex is
                    // assigned. That copy keeps the default iIndex 0 and bIsIgnore false.
                    AddAlarmListView(struAlarmInfo);
                    UpdateMapMarker();
                    UpdateSOSImageAndLabel();
                    // iIndex is this alarm's position in m_lstSOSInfo, taken before the Add.
                    struAlarmInfo.iIndex = m_lstSOSInfo.Count;
                    struAlarmInfo.bIsIgnore = false;
                    m_lstSOSInfo.Add(struAlarmInfo);
                    // The popup receives the whole SOS history and the full officer list on every
                    // SOS.
                    SOSMessage.GetInstance().update(m_lstSOSInfo, m_lstPoliceInfo);
                    SOSMessage.GetInstance().FormBorderStyle = FormBorderStyle.None;
                    // Show, unlike ShowDialog, does not block the UI thread. Repeated SOS events
                    // call Show again on whatever GetInstance returns.
                    SOSMessage.GetInstance().Show();
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "HandleIO", struChatData.szData, null);
                EnvironmentManager.Instance.Log("ValdeNix", true, "HandleIO", ex.Message, null);
                return;
            }
        }

        /// <summary>
        /// Turns an Event_GPSUpload body into a stored position. The raw coordinates and division
        /// letters are copied into the officer's struGPSInfo, the map is redrawn and a GPS row is
        /// added. Conversion to degrees happens only later, in ConvertGPS, each time markers are
        /// drawn.
        /// </summary>
        private void HandleGPSUpload(Chat.Client.ChatData struChatData)
        {
            try
            {
                if (struChatData.szData.Length > 0)
                {
                    JObject body = (JObject) JsonConvert.DeserializeObject(struChatData.szData);
                    ValdeNixViewItemUserControl.AlarmInfo struAlarmInfo = default(ValdeNixViewItemUserControl.AlarmInfo);
                    struAlarmInfo.szPoliceID = struChatData.szIp;
                    struAlarmInfo.szTime = body["EventNotificationAlert"]["dateTime"].ToString();
                    struAlarmInfo.szDescription = body["EventNotificationAlert"]["eventDescription"].ToString();
                    struAlarmInfo.struGPSInfo.szLongitudeType = body["EventNotificationAlert"]["GPS"]["divisionEW"].ToString();
                    // Coordinates must be whole numbers in the text. A fractional or out-of-range
                    // value makes Convert.ToInt32 throw, and the catch then drops the whole event
                    // after logging it.
                    struAlarmInfo.struGPSInfo.dwLongitude = System.Convert.ToInt32(body["EventNotificationAlert"]["GPS"]["longitude"].ToString());
                    struAlarmInfo.struGPSInfo.szLatitudeType = body["EventNotificationAlert"]["GPS"]["divisionNS"].ToString();
                    struAlarmInfo.struGPSInfo.dwLatitude = System.Convert.ToInt32(body["EventNotificationAlert"]["GPS"]["latitude"].ToString());
                    struAlarmInfo.enumAlarmType = ValdeNixViewItemUserControl.AlarmType.GPS;
                    struAlarmInfo.szAlarmTypeDescription = "GPS";
                    // If no officer has the sending ID, this stays default. The position then
                    // lives only in the grid's alarm, no marker appears, and the row shows the ID
                    // followed by an empty name.
                    ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo = default(ValdeNixViewItemUserControl.PoliceInfo);
                    for (int i = 0; i < m_lstPoliceInfo.Count; i++)
                    {
                        if (m_lstPoliceInfo[i].szPoliceID.Equals(struAlarmInfo.szPoliceID))
                        {
                            struPoliceInfo = m_lstPoliceInfo[i];
                            // Writes the struct copy back with the new position; the entry moves
                            // to the end of the list. The break stops the scan before it reaches
                            // the moved entry.
                            m_lstPoliceInfo.Remove(struPoliceInfo);
                            struPoliceInfo.struGPSInfo = struAlarmInfo.struGPSInfo;
                            m_lstPoliceInfo.Add(struPoliceInfo);
                            struAlarmInfo.szPoliceName = struPoliceInfo.szPoliceName;
                            break;
                        }
                    }
                    // Zoom is applied only for the first GPS event this control instance sees.
                    if (this.m_bIsFirstGPSUpload)
                    {
                        m_previewForm.setZoom();
                        this.m_bIsFirstGPSUpload = false;
                    }
                    // Markers are redrawn from m_lstPoliceInfo, so the position written back above
                    // is already included.
                    UpdateMapMarker();
                    AddAlarmListView(struAlarmInfo);
                    m_lstAlarmInfo.Insert(0, struAlarmInfo);
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "HandleGPSUpload", struChatData.szData, null);
                EnvironmentManager.Instance.Log("ValdeNix", true, "HandleGPSUpload", ex.Message, null);
                return;
            }
        }

        /// <summary>
        /// Handles Event_policeInfoChange. It marks the sending officer online, rebuilds the tree
        /// and adds an Online row. As with the other JSON handlers, a missing key throws, and the
        /// catch logs the body and the message.
        /// </summary>
        private void HandlePoliceInfoChange(Chat.Client.ChatData struChatData)
        {
            try
            {
                if (struChatData.szData.Length > 0)
                {
                    JObject jObject = (JObject) JsonConvert.DeserializeObject(struChatData.szData);
                    // The nested object is serialised back to text and parsed again, so the fields
                    // below are read directly from EventNotificationAlert.
                    jObject = (JObject) JsonConvert.DeserializeObject(jObject["EventNotificationAlert"].ToString());
                    ValdeNixViewItemUserControl.AlarmInfo struAlarmInfo = default(ValdeNixViewItemUserControl.AlarmInfo);
                    struAlarmInfo.szPoliceID = struChatData.szIp;
                    struAlarmInfo.szTime = jObject["dateTime"].ToString();
                    struAlarmInfo.szDescription = jObject["eventDescription"].ToString();
                    struAlarmInfo.enumAlarmType = ValdeNixViewItemUserControl.AlarmType.Online;
                    struAlarmInfo.szAlarmTypeDescription = "Online";
                    for (int i = 0; i < m_lstPoliceInfo.Count; i++)
                    {
                        if (struAlarmInfo.szPoliceID.Equals(m_lstPoliceInfo[i].szPoliceID))
                        {
                            bool lockTaken = false;
                            try
                            {
                                Monitor.Enter(this.m_csPoliceLock, ref lockTaken);
                                ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo = m_lstPoliceInfo[i];
                                m_lstPoliceInfo.Remove(struPoliceInfo);
                                // This event only ever sets bOnline to true; it never marks an
                                // officer offline.
                                struPoliceInfo.bOnline = true;
                                m_lstPoliceInfo.Add(struPoliceInfo);
                                struAlarmInfo.szPoliceName = struPoliceInfo.szPoliceName;
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    Monitor.Exit(this.m_csPoliceLock);
                                }
                            }
                        }
                    }
                    // The tree is rebuilt here, but this handler does not redraw the map. A newly
                    // online officer's marker therefore appears at the next marker redraw.
                    UpdatePoliceTreeView(m_lstPoliceInfo, m_enumCurDisplayPoliceType, m_enumCurTab);
                    AddAlarmListView(struAlarmInfo);
                    m_lstAlarmInfo.Insert(0, struAlarmInfo);
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "HandlePoliceInfoChange", struChatData.szData, null);
                EnvironmentManager.Instance.Log("ValdeNix", true, "HandlePoliceInfoChange", ex.Message, null);
                return;
            }
        }

        /// <summary>
        /// Selects the requested officer on the preview tab and asks the preview form to start its
        /// preview. The loop does not stop at the first match, so duplicate IDs each get a request.
        /// Setting the search text below raises TextChanged, which rebuilds the tree before the
        /// explicit rebuild that follows.
        /// </summary>
        private void HandlePreviewRequest(Chat.Client.ChatData struChatData)
        {
            bool bFound = false;
            // foreach works here because nothing inside changes m_lstPoliceInfo. Setting
            // SearchTextBox.Text only rebuilds the tree from the list.
            foreach (ValdeNixViewItemUserControl.PoliceInfo current in this.m_lstPoliceInfo)
            {
                // For SOS_Preview, szData holds the officer ID itself.
                if (struChatData.szData.Equals(current.szPoliceID))
                {
                    bFound = true;
                    // The tab is set directly rather than through fnHandleTabChangedEvent, so
                    // isSelectedPolice is not called on the playback form.
                    this.m_enumCurTab = ValdeNix.Tab.DorderixBodyCameraToolbarPluginInstance.CurrentTab.Preview;
                    // The search is cleared so an old term cannot hide the officer. The status
                    // filter still applies: if it hides the officer, no node is selected below,
                    // but the preview request is still sent.
                    this.SearchTextBox.Text = "";
                    this.SearchTextBox_Leave(new object(), new System.EventArgs());
                    this.ShowPreviewWindow();
                    this.UpdatePoliceTreeView(this.m_lstPoliceInfo, this.m_enumCurDisplayPoliceType, ValdeNix.Tab.DorderixBodyCameraToolbarPluginInstance.CurrentTab.Preview);
                    // Scans groups and then officers. If the same ID sits under several groups,
                    // the last node found ends up selected.
                    foreach (TreeNode treeNode in this.PoliceTreeView.Nodes)
                    {
                        foreach (TreeNode policeNode in treeNode.Nodes)
                        {
                            if (current.szPoliceID.Equals(policeNode.Name))
                            {
                                this.PoliceTreeView.SelectedNode = policeNode;
                            }
                        }
                    }
                    // The preview form gets a copy of the officer as it stands in the list at this
                    // moment.
                    this.m_previewForm.SOSPreviewRequest(current);
                }
            }
            if (!bFound)
            {
                // For an unknown ID, a modal message blocks the UI thread until the user dismisses
                // it.
                ValdeNix.Module.MainForm.MyMessageForm.MessageForm messageForm = new ValdeNix.Module.MainForm.MyMessageForm.MessageForm("The police officer does not exist.");
                messageForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                messageForm.ShowDialog();
            }
        }

        /// <summary>
        /// Runs on the thread that raised ChatNotify. A null szData is not equal to string.Empty,
        /// so null is passed on as well; only the empty string is dropped.
        /// </summary>
        private void HandleStartPreview(Chat.Client.ChatData struChatData)
        {
            // Forwards the raw reply text; an empty reply is dropped.
            if (struChatData.szData != string.Empty)
            {
                string startPreviewResult = struChatData.szData;
                this.m_previewForm.HandlePreviewResult(startPreviewResult);
            }
        }

        /// <summary>
        /// Runs on the thread that raised ChatNotify, before any switch to the UI thread. Reads an
        /// XML reply with one element per parameter and passes eight strings to the preview form,
        /// each empty where the reply had no matching element.
        /// </summary>
        private void HandleAudioParam(Chat.Client.ChatData struChatData)
        {
            try
            {
                string result = string.Empty;
                string channel = string.Empty;
                string bitRate = string.Empty;
                string compressionType = string.Empty;
                string ip = string.Empty;
                string port = string.Empty;
                string userName = string.Empty;
                string password = string.Empty;
                // The service answers an empty text when it has no audio for the officer (camera
                // offline, or its gateway refused the account); the form is told so.
                if (string.IsNullOrEmpty(struChatData.szData))
                {
                    this.m_previewForm.HandleAudioParam(result, ip, port, channel, bitRate, compressionType, userName, password);
                    return;
                }
                // Any element absent from the reply keeps its empty string.
                if (null != struChatData.szData)
                {
                    // For example, a root with a Result child of 0 and a Port child of 8000 gives
                    // result "0" and port "8000". The other six values stay empty, and ip is then
                    // replaced as below.
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(struChatData.szData);
                    XmlElement root = xmlDoc.DocumentElement;
                    if (null != root)
                    {
                        XmlNodeList nodeList = root.ChildNodes;
                        // Only direct children of the root are read. If an element name appears
                        // twice, the later element wins.
                        foreach (XmlNode xn in nodeList)
                        {
                            if (xn.Name.Equals("Result"))
                            {
                                result = xn.InnerText;
                            }
                            if (xn.Name.Equals("Channel"))
                            {
                                channel = xn.InnerText;
                            }
                            if (xn.Name.Equals("BitRate"))
                            {
                                bitRate = xn.InnerText;
                            }
                            if (xn.Name.Equals("CompressionType"))
                            {
                                compressionType = xn.InnerText;
                            }
                            if (xn.Name.Equals("Ip"))
                            {
                                ip = xn.InnerText;
                            }
                            if (xn.Name.Equals("Port"))
                            {
                                port = xn.InnerText;
                            }
                            if (xn.Name.Equals("UserName"))
                            {
                                userName = xn.InnerText;
                            }
                            if (xn.Name.Equals("Password"))
                            {
                                password = xn.InnerText;
                            }
                        }
                        // The Ip element from the reply is read, but it is replaced by the service
                        // address from MilestoneDataInteraction before being passed on.
                        ip = MilestoneDataInteraction.GetInstance().GetServiceIP();
                        // The arguments go in the order result, ip, port, channel, bit rate,
                        // compression type, user name and password, which differs from the order
                        // the elements are checked in.
                        this.m_previewForm.HandleAudioParam(result, ip, port, channel, bitRate, compressionType, userName, password);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Malformed XML lands here, and the preview form is then not told about the reply.
                EnvironmentManager.Instance.Log("ValdeNix", true, "HandleAudioParam", "Invalid audio parameter data", null);
                EnvironmentManager.Instance.Log("ValdeNix", true, "HandleAudioParam", ex.Message, null);
                return;
            }
        }

        /// <summary>
        /// Replaces the group list from a PoliceGroup_Response and rebuilds. If the officer list
        /// arrived first, its officers had no group nodes to sit under, and this rebuild is the one
        /// that places them.
        /// </summary>
        private void HandlePoliceGroupChange(Chat.Client.ChatData struChatData)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.m_csPoliceLock, ref lockTaken);
                // A null reply, or one that fails to parse, leaves m_lstGroupName empty. The
                // rebuild then removes every group node together with its officers.
                this.m_lstGroupName.Clear();
                this.ParsePoliceGroup(struChatData.szData);
                this.UpdatePoliceTreeView(this.m_lstPoliceInfo, this.m_enumCurDisplayPoliceType, this.m_enumCurTab);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this.m_csPoliceLock);
                }
            }
        }

        /// <summary>
        /// Handles PoliceInfoList_Response by replacing every officer with the parsed reply and
        /// rebuilding the tree, all while m_csPoliceLock is held.
        /// </summary>
        private void HandlePoliceInfoListChange(Chat.Client.ChatData struChatData)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.m_csPoliceLock, ref lockTaken);
                // Full replacement. SOS flags and GPS positions are discarded along with the old
                // entries, and an empty reply leaves no officers.
                this.m_lstPoliceInfo.Clear();
                // The field itself is passed by ref, so the parser fills m_lstPoliceInfo in place.
                // The overload that also reads chan is the one used.
                this.ParsePoliceInfoList(struChatData.szData, ref this.m_lstPoliceInfo);
                this.UpdatePoliceTreeView(this.m_lstPoliceInfo, this.m_enumCurDisplayPoliceType, this.m_enumCurTab);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this.m_csPoliceLock);
                }
            }
        }

        /// <summary>
        /// Moves one officer to another group. The XML body has ID and GroupName children under its
        /// root. The officer is written back at the end of the list and its old tree node is
        /// removed. The rebuild then adds a new node under the group named in the reply, if that
        /// group node exists.
        /// </summary>
        private void HandleUpdateGroupOfPolice(Chat.Client.ChatData struChatData)
        {
            try
            {
                string id = string.Empty;
                string groupName = string.Empty;
                // An empty body skips parsing, so id stays empty, no officer matches and the
                // removal below throws into the catch. A null body fails in LoadXml and is logged
                // the same way.
                if (struChatData.szData != string.Empty)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(struChatData.szData);
                    XmlElement root = xmlDoc.DocumentElement;
                    if (root != null)
                    {
                        XmlNodeList nodeList = root.ChildNodes;
                        foreach (XmlNode xn in nodeList)
                        {
                            // An ID or GroupName element that is missing leaves the empty string
                            // in place.
                            if (xn.Name.Equals("ID"))
                            {
                                id = xn.InnerText;
                            }
                            if (xn.Name.Equals("GroupName"))
                            {
                                groupName = xn.InnerText;
                            }
                        }
                    }
                }
                ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo = default(ValdeNixViewItemUserControl.PoliceInfo);
                int index = -1;
                // There is no break, so with duplicate IDs the last match is used. If the ID is
                // absent, index stays -1 and RemoveAt throws. The catch then logs the payload and
                // leaves both the list and the tree unchanged.
                for (int i = 0; i < this.m_lstPoliceInfo.Count; i++)
                {
                    if (this.m_lstPoliceInfo[i].szPoliceID.Equals(id))
                    {
                        index = i;
                        struPoliceInfo = this.m_lstPoliceInfo[i];
                    }
                }
                this.m_lstPoliceInfo.RemoveAt(index);
                // A missing or empty GroupName element gives the officer an empty group name. That
                // matches no group node unless a group with an empty name exists.
                struPoliceInfo.szGroupName = groupName;
                this.m_lstPoliceInfo.Add(struPoliceInfo);
                // The old node has to go, because UpdateAddPoliceToTreeView only adds officers
                // with no node yet. Without this removal the officer would stay under the previous
                // group.
                foreach (TreeNode treeNode in this.PoliceTreeView.Nodes)
                {
                    foreach (TreeNode policeNode in treeNode.Nodes)
                    {
                        if (policeNode.Name.Equals(struPoliceInfo.szPoliceID))
                        {
                            policeNode.Remove();
                            break;
                        }
                    }
                }
                // The rebuild adds the officer under its new group only if the officer passes the
                // current search and filter.
                this.UpdatePoliceTreeView(this.m_lstPoliceInfo, this.m_enumCurDisplayPoliceType, this.m_enumCurTab);
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "HandleUpdateGroupOfPolice", struChatData.szData, null);
                EnvironmentManager.Instance.Log("ValdeNix", true, "HandleUpdateGroupOfPolice", ex.Message, null);
                return;
            }
        }

        /// <summary>
        /// Merges an UpdatePoliceInfoList_Response. For example, with list A, B and reply B, C:
        /// pass 1 drops A and copies B's channel, pass 2 appends C, and pass 3 sets B and C online
        /// from the reply, moving B and then C to the end, which leaves B, C. B keeps its SOS flag
        /// and position. An empty reply parses to an empty list, so pass 1 removes every officer.
        /// </summary>
        private void HandleUpdatePoliceInfoListChange(Chat.Client.ChatData struChatData)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.m_csPoliceLock, ref lockTaken);
                // Incremental refresh. The reply is parsed into its own list and merged in three
                // passes, so existing entries keep their SOS flag and GPS position.
                List<ValdeNixViewItemUserControl.PoliceInfo> lstPoliceInfo = new List<ValdeNixViewItemUserControl.PoliceInfo>();
                // A parse error leaves lstPoliceInfo with only the entries read before it.
                // Officers after the error then count as missing and are dropped in pass 1.
                this.ParsePoliceInfoList(struChatData.szData, ref lstPoliceInfo);
                // Pass 1 drops officers missing from the reply, and the rest take the reply's
                // szChannelInfo. The name and group of existing officers are not updated.
                for (int i = 0; i < this.m_lstPoliceInfo.Count; i++)
                {
                    ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo = this.m_lstPoliceInfo[i];
                    bool bIsInReply = false;
                    foreach (ValdeNixViewItemUserControl.PoliceInfo current in lstPoliceInfo)
                    {
                        if (current.szPoliceID.Equals(struPoliceInfo.szPoliceID))
                        {
                            struPoliceInfo.szChannelInfo = current.szChannelInfo;
                            bIsInReply = true;
                        }
                    }
                    if (!bIsInReply)
                    {
                        EnvironmentManager.Instance.Log("ValdeNix", false, "Remove", struPoliceInfo.szPoliceID, null);
                        this.m_lstPoliceInfo.Remove(struPoliceInfo);
                        // Remove shifted the following entries down by one, so i steps back to
                        // visit the entry now at this index.
                        i--;
                    }
                    else
                    {
                        // Assigning by index writes the struct copy back without moving it.
                        this.m_lstPoliceInfo[i] = struPoliceInfo;
                    }
                }
                // Pass 2 appends officers that are new in the reply, with every field that was
                // parsed.
                foreach (ValdeNixViewItemUserControl.PoliceInfo struReplyPoliceInfo in lstPoliceInfo)
                {
                    bool bIsKnown = false;
                    foreach (ValdeNixViewItemUserControl.PoliceInfo current in this.m_lstPoliceInfo)
                    {
                        if (current.szPoliceID.Equals(struReplyPoliceInfo.szPoliceID))
                        {
                            bIsKnown = true;
                        }
                    }
                    if (!bIsKnown)
                    {
                        EnvironmentManager.Instance.Log("ValdeNix", false, "Add", struReplyPoliceInfo.szPoliceID, null);
                        this.m_lstPoliceInfo.Add(struReplyPoliceInfo);
                    }
                }
                // Pass 3 gives every officer in the reply the reply's online state. The break
                // matters because the updated entry is moved to the end of the list.
                foreach (ValdeNixViewItemUserControl.PoliceInfo struReplyPoliceInfo in lstPoliceInfo)
                {
                    for (int j = 0; j < this.m_lstPoliceInfo.Count; j++)
                    {
                        if (this.m_lstPoliceInfo[j].szPoliceID.Equals(struReplyPoliceInfo.szPoliceID))
                        {
                            ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo = this.m_lstPoliceInfo[j];
                            this.m_lstPoliceInfo.Remove(struPoliceInfo);
                            struPoliceInfo.bOnline = struReplyPoliceInfo.bOnline;
                            this.m_lstPoliceInfo.Add(struPoliceInfo);
                            break;
                        }
                    }
                }
                // The tree rebuild and the marker redraw both run while the lock is still held.
                this.UpdatePoliceTreeView(this.m_lstPoliceInfo, this.m_enumCurDisplayPoliceType, this.m_enumCurTab);
                this.UpdateMapMarker();
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this.m_csPoliceLock);
                }
            }
        }

        /// <summary>
        /// Fills m_lstPoliceInfo directly from an officer-list XML body. Each child of the root is
        /// one officer, and its children give ID, Name, GroupName, Online, SOSStatus and ip. An
        /// empty string returns before the Clear and leaves the list untouched. A null string
        /// passes the check, clears the list and then fails in LoadXml.
        /// </summary>
        private void ParsePoliceInfoList(string data)
        {
            try
            {
                if (data != string.Empty)
                {
                    this.m_lstPoliceInfo.Clear();
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(data);
                    XmlElement root = xmlDoc.DocumentElement;
                    if (root != null)
                    {
                        XmlNodeList nodeList = root.ChildNodes;
                        // Every child of the root counts, whatever its name. Inside it, unknown
                        // element names are ignored, and a missing field keeps its default: a null
                        // string or a false flag.
                        foreach (XmlNode xn in nodeList)
                        {
                            ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo = default(ValdeNixViewItemUserControl.PoliceInfo);
                            foreach (XmlNode xn2 in xn.ChildNodes)
                            {
                                if (xn2.Name.Equals("ID"))
                                {
                                    struPoliceInfo.szPoliceID = xn2.InnerText;
                                }
                                else if (xn2.Name.Equals("Name"))
                                {
                                    struPoliceInfo.szPoliceName = xn2.InnerText;
                                }
                                else if (xn2.Name.Equals("GroupName"))
                                {
                                    struPoliceInfo.szGroupName = xn2.InnerText;
                                }
                                else if (xn2.Name.Equals("Online"))
                                {
                                    // Only the exact lowercase text "true" sets the flag; "True"
                                    // or "1" read as false.
                                    if (xn2.InnerText.Equals("true"))
                                    {
                                        struPoliceInfo.bOnline = true;
                                    }
                                    else
                                    {
                                        struPoliceInfo.bOnline = false;
                                    }
                                }
                                else if (xn2.Name.Equals("SOSStatus"))
                                {
                                    if (xn2.InnerText.Equals("true"))
                                    {
                                        struPoliceInfo.bSOSStatus = true;
                                    }
                                    else
                                    {
                                        struPoliceInfo.bSOSStatus = false;
                                    }
                                }
                                else if (xn2.Name.Equals("ip"))
                                {
                                    // The ip text fills both szChannelIp and szChannelInfo. Unlike
                                    // the ref overload, this method ignores a chan element.
                                    struPoliceInfo.szChannelIp = xn2.InnerText;
                                    struPoliceInfo.szChannelInfo = xn2.InnerText;
                                }
                            }
                            // Every child element of the root becomes an entry. A child with no ID
                            // element gives an entry whose szPoliceID is null.
                            this.m_lstPoliceInfo.Add(struPoliceInfo);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "ParsePoliceInfoList", data, null);
                EnvironmentManager.Instance.Log("ValdeNix", true, "ParsePoliceInfoList", ex.Message, null);
                // A parse error keeps the entries added before it.
                return;
            }
        }

        /// <summary>
        /// Parses like the overload above, into the list passed in, and also reads chan. For
        /// example, an entry with ip x followed by chan 2 gives szChannelIp x and szChannelInfo 2.
        /// With chan first, szChannelInfo ends as x.
        /// </summary>
        private void ParsePoliceInfoList(string data, ref List<ValdeNixViewItemUserControl.PoliceInfo> lstPoliceInfo)
        {
            try
            {
                if (data != string.Empty)
                {
                    // The Clear sits inside the empty-string check, so an empty body leaves the
                    // passed list as it was. HandleUpdatePoliceInfoListChange passes a new list,
                    // which then stays empty.
                    lstPoliceInfo.Clear();
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(data);
                    XmlElement root = xmlDoc.DocumentElement;
                    if (root != null)
                    {
                        XmlNodeList nodeList = root.ChildNodes;
                        foreach (XmlNode xn in nodeList)
                        {
                            ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo = default(ValdeNixViewItemUserControl.PoliceInfo);
                            foreach (XmlNode xn2 in xn.ChildNodes)
                            {
                                if (xn2.Name.Equals("ID"))
                                {
                                    struPoliceInfo.szPoliceID = xn2.InnerText;
                                }
                                else if (xn2.Name.Equals("Name"))
                                {
                                    struPoliceInfo.szPoliceName = xn2.InnerText;
                                }
                                else if (xn2.Name.Equals("GroupName"))
                                {
                                    struPoliceInfo.szGroupName = xn2.InnerText;
                                }
                                else if (xn2.Name.Equals("Online"))
                                {
                                    if (xn2.InnerText.Equals("true"))
                                    {
                                        struPoliceInfo.bOnline = true;
                                    }
                                    else
                                    {
                                        struPoliceInfo.bOnline = false;
                                    }
                                }
                                else if (xn2.Name.Equals("SOSStatus"))
                                {
                                    if (xn2.InnerText.Equals("true"))
                                    {
                                        struPoliceInfo.bSOSStatus = true;
                                    }
                                    else
                                    {
                                        struPoliceInfo.bSOSStatus = false;
                                    }
                                }
                                else if (xn2.Name.Equals("ip"))
                                {
                                    struPoliceInfo.szChannelIp = xn2.InnerText;
                                    struPoliceInfo.szChannelInfo = xn2.InnerText;
                                }
                                else if (xn2.Name.Equals("chan"))
                                {
                                    // Between chan and ip, whichever child element comes later
                                    // sets szChannelInfo.
                                    struPoliceInfo.szChannelInfo = xn2.InnerText;
                                }
                            }
                            lstPoliceInfo.Add(struPoliceInfo);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "ParsePoliceInfoList", data, null);
                EnvironmentManager.Instance.Log("ValdeNix", true, "ParsePoliceInfoList", ex.Message, null);
                return;
            }
        }

        /// <summary>
        /// Reads a group-list XML body into m_lstGroupName in document order, taking one name from
        /// each child of the root.
        /// </summary>
        private void ParsePoliceGroup(string data)
        {
            try
            {
                // Only null is skipped. An empty string reaches LoadXml, which throws; the error
                // is logged and the list is left empty.
                if (data != null)
                {
                    this.m_lstGroupName.Clear();
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(data);
                    XmlElement root = xmlDoc.DocumentElement;
                    if (root != null)
                    {
                        XmlNodeList nodeList = root.ChildNodes;
                        foreach (XmlNode xn in nodeList)
                        {
                            // Each child element's inner text is taken as one group name.
                            this.m_lstGroupName.Add(xn.InnerText);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "ParsePoliceGroup", data, null);
                EnvironmentManager.Instance.Log("ValdeNix", true, "ParsePoliceGroup", ex.Message, null);
            }
        }

        /// <summary>
        /// Focus moves to the panel being shown. The filter button comes back with the preview
        /// panel, but the filter stays as ShowPlaybackWindow left it.
        /// </summary>
        private void ShowPreviewWindow()
        {
            this.PreviewPanel.Show();
            this.PlaybackPanel.Hide();
            this.PreviewPanel.Focus();
            this.FilterBtn.Show();
        }

        /// <summary>
        /// With the filter button hidden, the All filter set here cannot be changed while the
        /// playback panel is shown.
        /// </summary>
        private void ShowPlaybackWindow()
        {
            this.PreviewPanel.Hide();
            this.PlaybackPanel.Show();
            this.PlaybackPanel.Focus();
            this.FilterBtn.Hide();
            this.UpdateSelectedPoliceType(ValdeNixViewItemUserControl.DisplayPoliceType.All);
        }

        /// <summary>
        /// Toggles between the two splitter positions. Each call recomputes from the current
        /// height, so a resize between clicks changes the result.
        /// </summary>
        private void OpenAlarmBtn_Click(object sender, System.EventArgs e)
        {
            if (this.m_enumAlarmWindowsStatus == ValdeNixViewItemUserControl.CurrentAlarmWindowsStatus.Close)
            {
                this.ShowAlarmWindow();
                return;
            }
            this.HideAlarmWindow();
        }

        private void ShowAlarmWindow()
        {
            // The division happens first, in integers. A height of 600 gives 600 / 3 * 2 = 400,
            // and a height of 100 gives 66.
            this.splitContainer1.SplitterDistance = base.Size.Height / 3 * 2;
            this.m_enumAlarmWindowsStatus = ValdeNixViewItemUserControl.CurrentAlarmWindowsStatus.Open;
        }

        private void HideAlarmWindow()
        {
            // Leaves 35 pixels for the lower panel with the event button. A height of 600 puts the
            // splitter at 565.
            this.splitContainer1.SplitterDistance = base.Size.Height - 35;
            this.m_enumAlarmWindowsStatus = ValdeNixViewItemUserControl.CurrentAlarmWindowsStatus.Close;
        }

        /// <summary>
        /// Appends a node for each group name that has no node yet, in m_lstGroupName order and
        /// after the existing nodes. Names are compared exactly, so a group whose name changes only
        /// in case gets a new node.
        /// </summary>
        private void UpdateAddGroupToTreeView()
        {
            try
            {
                List<string> list = new List<string>();
                for (int i = 0; i < this.m_lstGroupName.Count; i++)
                {
                    bool bIsNew = true;
                    TreeNodeCollection nodes = this.PoliceTreeView.Nodes;
                    for (int j = 0; j < nodes.Count; j++)
                    {
                        TreeNode treeNode = nodes[j];
                        if (treeNode.Name.Equals(this.m_lstGroupName[i]))
                        {
                            bIsNew = false;
                            break;
                        }
                    }
                    if (bIsNew)
                    {
                        list.Add(this.m_lstGroupName[i]);
                    }
                }
                // Additions wait until the scan is done. New group nodes start collapsed with the
                // closed-folder icon.
                foreach (string current in list)
                {
                    TreeNode groupNode = new TreeNode();
                    groupNode.Text = current;
                    // Name doubles as the key matched against PoliceInfo.szGroupName, so the text
                    // and the key are always the group name.
                    groupNode.Name = current;
                    groupNode.ImageIndex = (groupNode.SelectedImageIndex = IconIndexes.Close);
                    this.PoliceTreeView.Nodes.Add(groupNode);
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "UpdateAddGroupToTreeView", ex.Message, null);
            }
        }

        /// <summary>
        /// Removes every root node whose Name is not in m_lstGroupName, along with the officer
        /// nodes under it.
        /// </summary>
        private void UpdateDelGroupToTreeView()
        {
            try
            {
                List<TreeNode> list = new List<TreeNode>();
                // Nodes are removed only after the scan, so the indexes used by this loop do not
                // shift.
                for (int i = 0; i < this.PoliceTreeView.Nodes.Count; i++)
                {
                    bool bIsStale = true;
                    TreeNode treeNode = this.PoliceTreeView.Nodes[i];
                    foreach (string current in this.m_lstGroupName)
                    {
                        if (treeNode.Name.Equals(current))
                        {
                            bIsStale = false;
                            break;
                        }
                    }
                    if (bIsStale)
                    {
                        list.Add(treeNode);
                    }
                }
                foreach (TreeNode staleNode in list)
                {
                    this.PoliceTreeView.Nodes.Remove(staleNode);
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "UpdateDelGroupToTreeView", ex.Message, null);
            }
        }

        /// <summary>
        /// Checking whether an officer already has a node scans every group for the ID, so the cost
        /// grows with the number of officers times the number of nodes.
        /// </summary>
        private void UpdateAddPoliceToTreeView(List<ValdeNixViewItemUserControl.PoliceInfo> lstPoliceInfo, ValdeNixViewItemUserControl.DisplayPoliceType type)
        {
            try
            {
                // Only officers that have no node anywhere in the tree are added. Existing nodes
                // are never moved or renamed here, so a group change must first remove the old
                // node, as HandleUpdateGroupOfPolice does.
                List<ValdeNixViewItemUserControl.PoliceInfo> list = new List<ValdeNixViewItemUserControl.PoliceInfo>();
                foreach (ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo in lstPoliceInfo)
                {
                    bool bIsNew = true;
                    foreach (TreeNode treeNode in this.PoliceTreeView.Nodes)
                    {
                        foreach (TreeNode policeNode in treeNode.Nodes)
                        {
                            if (policeNode.Name.Equals(struPoliceInfo.szPoliceID))
                            {
                                bIsNew = false;
                                break;
                            }
                        }
                        if (!bIsNew)
                        {
                            break;
                        }
                    }
                    if (bIsNew)
                    {
                        list.Add(struPoliceInfo);
                    }
                }
                foreach (ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo in list)
                {
                    // Filters again on the type passed in, on top of the filtering
                    // UpdatePoliceTreeView did on the field. An officer is placed only under
                    // a group node whose Name equals its szGroupName. If no such group node
                    // exists, the officer is not shown at all.
                    if (type == ValdeNixViewItemUserControl.DisplayPoliceType.All || (struPoliceInfo.bOnline && type == ValdeNixViewItemUserControl.DisplayPoliceType.Online) || (!struPoliceInfo.bOnline && type == ValdeNixViewItemUserControl.DisplayPoliceType.Offline) || (struPoliceInfo.bSOSStatus && type == ValdeNixViewItemUserControl.DisplayPoliceType.SOS))
                    {
                        for (int i = 0; i < this.PoliceTreeView.Nodes.Count; i++)
                        {
                            if (this.PoliceTreeView.Nodes[i].Name == struPoliceInfo.szGroupName)
                            {
                                TreeNode policeNode = new TreeNode();
                                // The node text is the ID, a space and the name; for example, ID
                                // 1001 with name A gives 1001 A. Name holds the ID alone, which
                                // every lookup matches against.
                                policeNode.Text = struPoliceInfo.szPoliceID + " " + struPoliceInfo.szPoliceName;
                                policeNode.Name = struPoliceInfo.szPoliceID;
                                if (struPoliceInfo.bOnline)
                                {
                                    policeNode.ImageIndex = (policeNode.SelectedImageIndex = IconIndexes.Online);
                                }
                                else
                                {
                                    policeNode.ImageIndex = (policeNode.SelectedImageIndex = IconIndexes.Offline);
                                }
                                // The SOS icon wins over the online or offline icon. The
                                // indexes follow AlarmImageList: 0 alarm, 3 offline, 4 online.
                                if (struPoliceInfo.bSOSStatus)
                                {
                                    policeNode.ImageIndex = (policeNode.SelectedImageIndex = IconIndexes.SOS);
                                }
                                this.PoliceTreeView.Nodes[i].Nodes.Add(policeNode);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "UpdateAddPoliceToTreeView", ex.Message, null);
            }
        }

        /// <summary>
        /// Removes officer nodes whose ID is not in the list passed in. Callers pass the searched
        /// and filtered list, so narrowing the search or filter removes nodes from the tree without
        /// touching m_lstPoliceInfo.
        /// </summary>
        private void UpdateDelPoliceToTreeView(List<ValdeNixViewItemUserControl.PoliceInfo> lstPoliceInfo)
        {
            try
            {
                List<TreeNode> list = new List<TreeNode>();
                // Only the second level is checked; group nodes are handled by
                // UpdateDelGroupToTreeView.
                foreach (TreeNode treeNode in this.PoliceTreeView.Nodes)
                {
                    foreach (TreeNode policeNode in treeNode.Nodes)
                    {
                        bool bIsStale = true;
                        foreach (ValdeNixViewItemUserControl.PoliceInfo current in lstPoliceInfo)
                        {
                            if (current.szPoliceID.Equals(policeNode.Name))
                            {
                                bIsStale = false;
                                break;
                            }
                        }
                        if (bIsStale)
                        {
                            list.Add(policeNode);
                        }
                    }
                }
                // Removal waits until the scan is done, because changing Nodes during the foreach
                // above would throw.
                foreach (TreeNode staleNode in list)
                {
                    foreach (TreeNode treeNode in this.PoliceTreeView.Nodes)
                    {
                        treeNode.Nodes.Remove(staleNode);
                    }
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "UpdateDelPoliceToTreeView", ex.Message, null);
            }
        }

        /// <summary>
        /// Recolours existing officer nodes, since UpdateAddPoliceToTreeView sets icons only on
        /// nodes it creates. SOS red overrides the online or offline colour.
        /// </summary>
        private void UpdateStatusToTreeView(List<ValdeNixViewItemUserControl.PoliceInfo> lstPoliceInfo)
        {
            try
            {
                foreach (ValdeNixViewItemUserControl.PoliceInfo current in lstPoliceInfo)
                {
                    foreach (TreeNode treeNode in this.PoliceTreeView.Nodes)
                    {
                        foreach (TreeNode policeNode in treeNode.Nodes)
                        {
                            if (current.szPoliceID.Equals(policeNode.Name))
                            {
                                if (current.bOnline)
                                {
                                    policeNode.ForeColor = System.Drawing.Color.White;
                                    policeNode.ImageIndex = (policeNode.SelectedImageIndex = IconIndexes.Online);
                                }
                                else
                                {
                                    policeNode.ForeColor = System.Drawing.Color.DimGray;
                                    policeNode.ImageIndex = (policeNode.SelectedImageIndex = IconIndexes.Offline);
                                }
                                if (current.bSOSStatus)
                                {
                                    policeNode.ForeColor = System.Drawing.Color.Red;
                                    policeNode.ImageIndex = (policeNode.SelectedImageIndex = IconIndexes.SOS);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "UpdateStatusToTreeView", ex.Message, null);
            }
        }

        /// <summary>
        /// Only recolours nodes. The officers' bOnline and bSOSStatus stay as they are, so
        /// returning to Preview restores the real colours through UpdateStatusToTreeView.
        /// </summary>
        private void UpdatePlaybackStatusToTreeView(List<ValdeNixViewItemUserControl.PoliceInfo> lstPoliceInfo)
        {
            try
            {
                foreach (ValdeNixViewItemUserControl.PoliceInfo current in lstPoliceInfo)
                {
                    foreach (TreeNode treeNode in this.PoliceTreeView.Nodes)
                    {
                        foreach (TreeNode policeNode in treeNode.Nodes)
                        {
                            if (current.szPoliceID.Equals(policeNode.Name))
                            {
                                policeNode.ForeColor = System.Drawing.Color.DimGray;
                                policeNode.ImageIndex = (policeNode.SelectedImageIndex = IconIndexes.Offline);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "UpdatePlaybackStatusToTreeView", ex.Message, null);
            }
        }

        /// <summary>
        /// Expanding a node that is already expanded leaves it as it is. The effect is to collapse
        /// any group whose last officer node was removed and to refresh every group's folder icon.
        /// </summary>
        private void UpdateGroupStatus()
        {
            try
            {
                foreach (TreeNode treeNode in this.PoliceTreeView.Nodes)
                {
                    // Only a group that is expanded and has children stays open with the
                    // open-folder icon. Empty or collapsed groups get the closed-folder icon.
                    if (treeNode.IsExpanded && treeNode.Nodes.Count != 0)
                    {
                        treeNode.Expand();
                        treeNode.ImageIndex = (treeNode.SelectedImageIndex = IconIndexes.Open);
                    }
                    else
                    {
                        treeNode.Collapse();
                        treeNode.ImageIndex = (treeNode.SelectedImageIndex = IconIndexes.Close);
                    }
                }
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "UpdateGroupStatus", ex.Message, null);
            }
        }

        /// <summary>
        /// Reselects the remembered officer after a rebuild. If several nodes carry that ID, the
        /// last one found stays selected.
        /// </summary>
        private void UpdateSelectedPoliceNode()
        {
            bool bFound = false;
            // A null ID in m_struCurPoliceInfo means no officer is selected.
            if (m_struCurPoliceInfo.szPoliceID != null)
            {
                foreach (TreeNode treeNode in this.PoliceTreeView.Nodes)
                {
                    foreach (TreeNode policeNode in treeNode.Nodes)
                    {
                        if (m_struCurPoliceInfo.szPoliceID.Equals(policeNode.Name))
                        {
                            this.PoliceTreeView.SelectedNode = policeNode;
                            bFound = true;
                        }
                    }
                }
            }
            // The remembered officer has no node now, but an officer node is still selected. That
            // officer becomes the current one and is pushed to both forms and the map, and the
            // tree selection is then cleared.
            if (!bFound && this.PoliceTreeView.SelectedNode != null && this.PoliceTreeView.SelectedNode.Parent != null)
            {
                string name = this.PoliceTreeView.SelectedNode.Name;
                foreach (ValdeNixViewItemUserControl.PoliceInfo current in this.m_lstPoliceInfo)
                {
                    if (current.szPoliceID.Equals(name))
                    {
                        this.m_struCurPoliceInfo = current;
                        // After this, the next rebuild finds the officer through
                        // m_struCurPoliceInfo in the first loop instead of through the tree
                        // selection.
                        this.PoliceTreeView.SelectedNode = null ;
                        this.m_previewForm.SetCurSelectedPoliceInfo(this.m_struCurPoliceInfo);
                        this.m_playbackForm.SetCurSelectedPoliceInfo(this.m_struCurPoliceInfo);
                        this.UpdateMapMarker();
                    }
                }
            }
        }

        /// <summary>
        /// Syncs the tree to a filtered view of lstPoliceInfo. It applies the search and then the
        /// status filter, updates group and officer nodes, recolours them, and refreshes the folder
        /// icons, the SOS label and the selection. For example, searching 10 with filter Offline
        /// over 1001 online, 1002 offline and 2003 offline keeps 1001 and 1002 after the search and
        /// only 1002 after the filter. Any exception is logged and ends the rebuild at that step.
        /// </summary>
        private void UpdatePoliceTreeView(List<ValdeNixViewItemUserControl.PoliceInfo> lstPoliceInfo, ValdeNixViewItemUserControl.DisplayPoliceType type, ValdeNix.Tab.DorderixBodyCameraToolbarPluginInstance.CurrentTab enumCurTab)
        {
            try
            {
                // The text is read from the box on every call, so the search applies to every
                // rebuild, not only to the search button.
                string szSearchText = this.SearchTextBox.Text;
                szSearchText = szSearchText.Trim();
                List<ValdeNixViewItemUserControl.PoliceInfo> lstSearched = new List<ValdeNixViewItemUserControl.PoliceInfo>();
                // The placeholder counts as an empty search. It must stay identical to the text
                // used by SearchTextBox_Enter and SearchTextBox_Leave.
                if (szSearchText == "Police Officer Name/ID" || szSearchText == "")
                {
                    lstSearched = lstPoliceInfo;
                }
                else
                {
                    foreach (ValdeNixViewItemUserControl.PoliceInfo current in lstPoliceInfo)
                    {
                        // A case-sensitive, culture-aware substring match on name or ID. For
                        // example, "Li" matches "Lina" but not "lina".
                        if (0 <= current.szPoliceName.IndexOf(szSearchText) || 0 <= current.szPoliceID.IndexOf(szSearchText))
                        {
                            lstSearched.Add(current);
                        }
                    }
                }
                List<ValdeNixViewItemUserControl.PoliceInfo> lstShown = new List<ValdeNixViewItemUserControl.PoliceInfo>();
                // Filters on the field, not on the type argument. Callers must set
                // m_enumCurDisplayPoliceType before calling, otherwise the old filter is applied.
                switch (m_enumCurDisplayPoliceType)
                {
                    case ValdeNixViewItemUserControl.DisplayPoliceType.All:
                        lstShown = lstSearched;
                        break;
                    case ValdeNixViewItemUserControl.DisplayPoliceType.Online:
                        {
                            foreach (ValdeNixViewItemUserControl.PoliceInfo current in lstSearched)
                            {
                                if (current.bOnline)
                                {
                                    lstShown.Add(current);
                                }
                            }
                            break;
                        }
                    case ValdeNixViewItemUserControl.DisplayPoliceType.Offline:
                        {
                            foreach (ValdeNixViewItemUserControl.PoliceInfo current in lstSearched)
                            {
                                if (!current.bOnline)
                                {
                                    lstShown.Add(current);
                                }
                            }
                            break;
                        }
                    case ValdeNixViewItemUserControl.DisplayPoliceType.SOS:
                        {
                            foreach (ValdeNixViewItemUserControl.PoliceInfo current in lstSearched)
                            {
                                if (current.bSOSStatus)
                                {
                                    lstShown.Add(current);
                                }
                            }
                            break;
                        }
                }
                // Playback lists every officer in lstPoliceInfo, ignoring both the search text and
                // the status filter computed above.
                if (enumCurTab == ValdeNix.Tab.DorderixBodyCameraToolbarPluginInstance.CurrentTab.Playback)
                {
                    lstShown = lstPoliceInfo;
                }
                // Groups are synced before officers, because officers attach only to group nodes
                // that already exist. Dropping a stale group also drops its officer nodes.
                this.UpdateAddGroupToTreeView();
                this.UpdateDelGroupToTreeView();
                // Group nodes must exist before this call. Officers that already have a node are
                // left in place here; if they no longer match, the removal step next takes them
                // out.
                this.UpdateAddPoliceToTreeView(lstShown, type);
                // Runs after the add step, so together the two leave nodes only for shown officers
                // whose group node exists.
                this.UpdateDelPoliceToTreeView(lstShown);
                if (enumCurTab == ValdeNix.Tab.DorderixBodyCameraToolbarPluginInstance.CurrentTab.Playback)
                {
                    // Playback draws every officer grey with the offline icon, whatever the
                    // officer's real state.
                    this.UpdatePlaybackStatusToTreeView(lstShown);
                }
                else
                {
                    this.UpdateStatusToTreeView(lstShown);
                }
                // Restores the group folder icons after nodes were added or removed.
                this.UpdateGroupStatus();
                // The SOS label counts every officer in m_lstPoliceInfo, not only those shown in
                // the tree.
                this.UpdateSOSImageAndLabel();
                // Runs last so the remembered officer is selected again in the rebuilt tree.
                this.UpdateSelectedPoliceNode();
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "UpdatePoliceTreeView", ex.Message, null);
            }
        }

        /// <summary>
        /// Records one event by storing it at the front of m_lstAlarmInfo and inserting a grid row
        /// at the top, so both read newest first.
        /// </summary>
        private void AddAlarmListView(ValdeNixViewItemUserControl.AlarmInfo struAlarmInfo)
        {
            // Every alarm passed in is also kept in m_lstAlarmInfo, newest first.
            this.m_lstAlarmInfo.Insert(0, struAlarmInfo);
            if (!struAlarmInfo.Equals(null))
            {
                DataGridViewRow dataGridViewRow = new DataGridViewRow();
                // The four values fill Column1 to Column4 from the designer, in that order.
                dataGridViewRow.CreateCells(this.dataGridView1, new object[]
				{
					struAlarmInfo.szTime,
					struAlarmInfo.szPoliceID + " " + struAlarmInfo.szPoliceName,
					struAlarmInfo.szAlarmTypeDescription,
					struAlarmInfo.szDescription
				});
                // Row zero is the top of the grid, so the newest event is always the first row.
                this.dataGridView1.Rows.Insert(0, dataGridViewRow);
                // The counter shows the grid row count, so it includes every event type, not just
                // SOS.
                this.OpenAlarmBtn.Text = "Event Info (" + this.dataGridView1.RowCount + ")";
            }
        }

        /// <summary>
        /// Embeds both forms once, from the constructor. Dock Fill makes each form fill its panel
        /// once it is parented.
        /// </summary>
        private void Show_Form()
        {
            this.m_previewForm.Dock = DockStyle.Fill;
            // A Form must have TopLevel false before it can be parented inside a panel. Both forms
            // stay alive, and switching between them only hides or shows their panels.
            this.m_previewForm.TopLevel = false;
            this.m_previewForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.m_previewForm.Show();
            this.m_previewForm.Parent = this.PreviewPanel;
            this.m_playbackForm.Dock = DockStyle.Fill;
            this.m_playbackForm.TopLevel = false;
            this.m_playbackForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.m_playbackForm.Show();
            this.m_playbackForm.Parent = this.PlaybackPanel;
        }

        private void UpdatePoliceListFromService()
        {
            // Officers can only be placed once their group nodes exist, and each reply rebuilds
            // the tree when it arrives.
            NorteTia.Data.MilestoneDataInteraction.GetInstance().SendChat("", "", "PoliceGroup_Request");
            EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "Request group list", null);
            NorteTia.Data.MilestoneDataInteraction.GetInstance().SendChat("", "", "PoliceInfoList_Request");
            EnvironmentManager.Instance.Log("ValdeNix", true, "ValdeNixViewItemUserControl", "Request police list", null);
        }

        /// <summary>
        /// On a miss struPoliceInfo is left as passed in; on a hit it receives a copy.
        /// </summary>
        private bool GetPoliceInfoByID(string szPoliceID, ref ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo)
        {
            foreach (ValdeNixViewItemUserControl.PoliceInfo current in this.m_lstPoliceInfo)
            {
                if (current.szPoliceID.Equals(szPoliceID))
                {
                    struPoliceInfo = current;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves one officer's marker through updateMarker. Offline officers and officers with no
        /// stored position are skipped.
        /// </summary>
        private void UpdateSingleMapMarker(ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo)
        {
            if (struPoliceInfo.bOnline)
            {
                double dLongitude = 0.0;
                double dLatitude = 0.0;
                if (!this.ConvertGPS(struPoliceInfo.struGPSInfo, ref dLongitude, ref dLatitude))
                {
                    return;
                }
                this.m_previewForm.updateMarker(dLatitude, dLongitude, struPoliceInfo.szPoliceID);
            }
        }

        private void UpdateMapMarker()
        {
            try
            {
                // All markers are cleared and redrawn from the officer list. Only online officers
                // with a usable GPS position get one, and the selected officer's marker takes
                // priority over the SOS marker.
                this.m_previewForm.clearMarker();
                // Offline officers get no marker even when a position is stored, so marking an
                // officer online is what makes its marker appear on the next redraw.
                foreach (ValdeNixViewItemUserControl.PoliceInfo current in this.m_lstPoliceInfo)
                {
                    if (current.bOnline)
                    {
                        double dLongitude = 0.0;
                        double dLatitude = 0.0;
                        if (this.ConvertGPS(current.struGPSInfo, ref dLongitude, ref dLatitude))
                        {
                            if (this.m_struCurPoliceInfo.szPoliceID != null && this.m_struCurPoliceInfo.szPoliceID.Equals(current.szPoliceID))
                            {
                                this.m_previewForm.AddSelectedMarker(dLatitude, dLongitude, current.szPoliceID);
                            }
                            else if (current.bSOSStatus)
                            {
                                this.m_previewForm.AddSOSMarker(dLatitude, dLongitude, current.szPoliceID);
                            }
                            else
                            {
                                this.m_previewForm.AddMarker(dLatitude, dLongitude, current.szPoliceID);
                            }
                        }
                    }
                }
                // showMarker runs once after all markers are added, even when none were added.
                this.m_previewForm.showMarker();
            }
            catch (System.Exception ex)
            {
                EnvironmentManager.Instance.Log("ValdeNix", true, "UpdateMapMarker", ex.Message, null);
            }
        }

        private void ParseGPS(double z, ref double d, ref double f, ref double m)
        {
            // Treats z as hundredths of an arc-second, so one degree is 3600 * 100 = 360000 units.
            // d keeps its fraction instead of being truncated, so f and m come out as zero up to
            // rounding and d alone carries the value. For example, z = 14580000 gives d = 40.5, f
            // ≈ 0 and m ≈ 0.
            d = z / 3600.0 / 100.0;
            f = (z - d * 3600.0 * 100.0) / 60.0 / 100.0;
            m = (z - d * 3600.0 * 100.0 - f * 60.0 * 100.0) / 100.0;
        }

        /// <summary>
        /// Outputs decimal degrees, longitude in the first ref and latitude in the second. The
        /// marker calls in UpdateMapMarker pass the second output, latitude, as their first
        /// argument.
        /// </summary>
        private bool ConvertGPS(ValdeNixViewItemUserControl.GPSInfo struGPSInfo, ref double dwLongitude, ref double dwLatitude)
        {
            bool result;
            try
            {
                // A default GPSInfo has a null longitude type. An officer whose struGPSInfo was
                // never filled by a GPS event therefore gets false here and no map marker.
                if (struGPSInfo.szLongitudeType == null)
                {
                    result = false;
                }
                else
                {
                    double dLongitudeDegree = 0.0;
                    double dLongitudeMinute = 0.0;
                    double dLongitudeSecond = 0.0;
                    this.ParseGPS(struGPSInfo.dwLongitude, ref dLongitudeDegree, ref dLongitudeMinute, ref dLongitudeSecond);
                    double dLatitudeDegree = 0.0;
                    double dLatitudeMinute = 0.0;
                    double dLatitudeSecond = 0.0;
                    // For example, a latitude of 8100000 gives 22.5 degrees. That stays 22.5 for N
                    // and becomes -22.5 for any other type.
                    this.ParseGPS(struGPSInfo.dwLatitude, ref dLatitudeDegree, ref dLatitudeMinute, ref dLatitudeSecond);
                    // Any longitude type other than "E" is taken as west and made negative. In the
                    // same way, any latitude type other than "N" is taken as south. With 40.5 degrees
                    // and zero minutes and seconds, "E" yields 40.5 and "W" yields -40.5.
                    if (struGPSInfo.szLongitudeType.Equals("E"))
                    {
                        dwLongitude = dLongitudeDegree + (dLongitudeMinute / 60.0) + (dLongitudeSecond / 60.0 / 60.0);
                    }
                    else
                    {
                        dwLongitude = -(dLongitudeDegree + (dLongitudeMinute / 60.0) + (dLongitudeSecond / 60.0 / 60.0));
                    }
                    if (struGPSInfo.szLatitudeType.Equals("N"))
                    {
                        dwLatitude = dLatitudeDegree + (dLatitudeMinute / 60.0) + (dLatitudeSecond / 60.0 / 60.0);
                    }
                    else
                    {
                        dwLatitude = -(dLatitudeDegree + (dLatitudeMinute / 60.0) + (dLatitudeSecond / 60.0 / 60.0));
                    }
                    result = true;
                }
                return result;
            }
            catch (System.Exception ex)
            {
                // Any exception lands here, for example a null latitude type next to a non-null
                // longitude type. Both raw values are logged and false is returned, so one bad
                // position does not stop the rest of the marker rebuild.
                EnvironmentManager.Instance.Log("ValdeNix", true, "ConvertGPS", string.Concat(new object[]
				{
					struGPSInfo.dwLatitude,
					" : ",
					struGPSInfo.dwLongitude
				}), null);
                EnvironmentManager.Instance.Log("ValdeNix", true, "ConvertGPS", ex.Message, null);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Wired to this control's Resize. With the designer columns, index 3 is Column4, the
        /// description column. The control's full width is used, not the grid's.
        /// </summary>
        private void ValdeNixViewItemUserControl_Resize(object sender, EventArgs e)
        {
            // The column at index 3 takes whatever width is left after the first three, but never
            // less than 100. For example, a width of 800 with 500 used by the others gives 300.
            int iLastColumnWidth = base.Width - this.dataGridView1.Columns[0].Width - this.dataGridView1.Columns[1].Width - this.dataGridView1.Columns[2].Width;
            if (iLastColumnWidth < 100)
            {
                this.dataGridView1.Columns[3].Width = 100;
                return;
            }
            this.dataGridView1.Columns[3].Width = iLastColumnWidth;
        }

        /// <summary>
        /// For example, with two officers flagged, the alarm icon is shown and the label reads 2.
        /// With none, both are cleared.
        /// </summary>
        private void UpdateSOSImageAndLabel()
        {
            // Counts officers currently flagged SOS, not the number of SOS events received.
            int iSOSCount = 0;
            foreach (ValdeNixViewItemUserControl.PoliceInfo current in this.m_lstPoliceInfo)
            {
                if (current.bSOSStatus)
                {
                    iSOSCount++;
                }
            }
            if (iSOSCount == 0)
            {
                this.SOSPictureBox.Image = null;
                this.SOSCountLabel.Text = null;
                return;
            }
            this.SOSPictureBox.Image = Resource.icon_alarm_24;
            this.SOSCountLabel.Text = iSOSCount.ToString();
        }

        /// <summary>
        /// Opens the menu at the mouse position in screen coordinates, which is what
        /// Cursor.Position returns.
        /// </summary>
        private void FilterBtn_Click(object sender, EventArgs e)
        {
            this.FilterContextMenuStrip.Show(System.Windows.Forms.Cursor.Position);
        }

        /// <summary>
        /// Each of the four menu handlers passes one DisplayPoliceType to UpdateSelectedPoliceType.
        /// </summary>
        private void AllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.UpdateSelectedPoliceType(ValdeNixViewItemUserControl.DisplayPoliceType.All);
        }

        private void OnlineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UpdateSelectedPoliceType(ValdeNixViewItemUserControl.DisplayPoliceType.Online);
        }

        private void OfflineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.UpdateSelectedPoliceType(ValdeNixViewItemUserControl.DisplayPoliceType.Offline);
        }

        private void policeSOSToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.UpdateSelectedPoliceType(ValdeNixViewItemUserControl.DisplayPoliceType.SOS);
        }

        /// <summary>
        /// Sets the filter field and the tree heading, then rebuilds. For Online, Offline and SOS,
        /// the list passed in is already narrowed to that status. UpdatePoliceTreeView and the add
        /// step filter it again on the same status, so all three agree.
        /// </summary>
        private void UpdateSelectedPoliceType(ValdeNixViewItemUserControl.DisplayPoliceType enumCurSelectedType)
        {
            // Choosing the filter that is already active does nothing, not even a rebuild.
            if (m_enumCurDisplayPoliceType == enumCurSelectedType)
            {
                return;
            }
            switch (enumCurSelectedType)
            {
                case ValdeNixViewItemUserControl.DisplayPoliceType.All:
                    // The field is set before the rebuild, because UpdatePoliceTreeView filters
                    // on the field.
                    this.m_enumCurDisplayPoliceType = ValdeNixViewItemUserControl.DisplayPoliceType.All;
                    this.PoliceTypeLabel.Text = "All Police Officers";
                    // All passes the full list, so only the search text narrows what is shown.
                    this.UpdatePoliceTreeView(this.m_lstPoliceInfo, ValdeNixViewItemUserControl.DisplayPoliceType.All, this.m_enumCurTab);
                    return;
                case ValdeNixViewItemUserControl.DisplayPoliceType.Online:
                    {
                        List<ValdeNixViewItemUserControl.PoliceInfo> list = new List<ValdeNixViewItemUserControl.PoliceInfo>();
                        foreach (ValdeNixViewItemUserControl.PoliceInfo current in this.m_lstPoliceInfo)
                        {
                            if (current.bOnline)
                            {
                                list.Add(current);
                            }
                        }
                        this.m_enumCurDisplayPoliceType = ValdeNixViewItemUserControl.DisplayPoliceType.Online;
                        this.PoliceTypeLabel.Text = "Police Officer On Duty";
                        this.UpdatePoliceTreeView(list, ValdeNixViewItemUserControl.DisplayPoliceType.Online, this.m_enumCurTab);
                        return;
                    }
                case ValdeNixViewItemUserControl.DisplayPoliceType.Offline:
                    {
                        List<ValdeNixViewItemUserControl.PoliceInfo> list = new List<ValdeNixViewItemUserControl.PoliceInfo>();
                        foreach (ValdeNixViewItemUserControl.PoliceInfo current in this.m_lstPoliceInfo)
                        {
                            if (!current.bOnline)
                            {
                                list.Add(current);
                            }
                        }
                        this.m_enumCurDisplayPoliceType = ValdeNixViewItemUserControl.DisplayPoliceType.Offline;
                        this.PoliceTypeLabel.Text = "Police Officer Off Duty";
                        this.UpdatePoliceTreeView(list, ValdeNixViewItemUserControl.DisplayPoliceType.Offline, this.m_enumCurTab);
                        return;
                    }
                case ValdeNixViewItemUserControl.DisplayPoliceType.SOS:
                    {
                        List<ValdeNixViewItemUserControl.PoliceInfo> list = new List<ValdeNixViewItemUserControl.PoliceInfo>();
                        foreach (ValdeNixViewItemUserControl.PoliceInfo current in this.m_lstPoliceInfo)
                        {
                            if (current.bSOSStatus)
                            {
                                list.Add(current);
                            }
                        }
                        this.m_enumCurDisplayPoliceType = ValdeNixViewItemUserControl.DisplayPoliceType.SOS;
                        this.PoliceTypeLabel.Text = "Police SOS";
                        this.UpdatePoliceTreeView(list, ValdeNixViewItemUserControl.DisplayPoliceType.SOS, this.m_enumCurTab);
                        return;
                    }
                // A value outside the four named members changes nothing.
                default:
                    return;
            }
        }

        /// <summary>
        /// Clears the SOS flag in the local officer list only, then refreshes the label, the tree
        /// and the map.
        /// </summary>
        private void SOSRelease(string szPoliceID)
        {
            for (int i = 0; i < this.m_lstPoliceInfo.Count; i++)
            {
                if (szPoliceID.Equals(m_lstPoliceInfo[i].szPoliceID))
                {
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.m_csPoliceLock, ref lockTaken);
                        ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo = m_lstPoliceInfo[i];
                        m_lstPoliceInfo.Remove(struPoliceInfo);
                        struPoliceInfo.bSOSStatus = false;
                        m_lstPoliceInfo.Add(struPoliceInfo);
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            System.Threading.Monitor.Exit(this.m_csPoliceLock);
                        }
                    }
                }
            }
            this.UpdateSOSImageAndLabel();
            this.UpdatePoliceTreeView(this.m_lstPoliceInfo, this.m_enumCurDisplayPoliceType, this.m_enumCurTab);
            this.UpdateMapMarker();
        }

        /// <summary>
        /// Toggles a group node on double click and leaves officer nodes alone. An empty group only
        /// has its icon reset to closed.
        /// </summary>
        private void PoliceTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Parent == null)
            {
                if (e.Node.Nodes.Count == 0)
                {
                    e.Node.ImageIndex = (e.Node.SelectedImageIndex = IconIndexes.Close);
                    return;
                }
                if (e.Node.IsExpanded)
                {
                    e.Node.Collapse();
                    return;
                }
                e.Node.Expand();
            }
        }

        /// <summary>
        /// Handles every mouse button. It selects the node under the pointer, then makes an officer
        /// current or, for a group, clears the current officer. A left click in an officer's icon
        /// strip also releases that officer's SOS. A press on empty space does nothing.
        /// </summary>
        private void PoliceTreeView_MouseDown(object sender, MouseEventArgs e)
        {
            TreeNode nodeAt = this.PoliceTreeView.GetNodeAt(e.X, e.Y);
            if (nodeAt == null)
            {
                return;
            }
            this.PoliceTreeView.SelectedNode = nodeAt;
            if (nodeAt.Parent != null)
            {
                // Selecting an officer stores a copy, sends it to both forms and redraws the map,
                // so the selected marker follows the click.
                ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo = default(ValdeNixViewItemUserControl.PoliceInfo);
                if (this.GetPoliceInfoByID(nodeAt.Name, ref struPoliceInfo))
                {
                    this.m_struCurPoliceInfo = struPoliceInfo;
                    this.m_previewForm.SetCurSelectedPoliceInfo(struPoliceInfo);
                    this.m_playbackForm.SetCurSelectedPoliceInfo(struPoliceInfo);
                    this.UpdateMapMarker();
                }
            }
            // A left click between the parent's left edge and the start of the node's text
            // releases that officer's SOS. That strip is where the officer icon sits, since Bounds
            // covers only the label.
            if (e.Button == MouseButtons.Left && nodeAt.Parent != null && e.X < nodeAt.Bounds.X && e.X > nodeAt.Parent.Bounds.X)
            {
                this.PoliceTreeView.SelectedNode = nodeAt;
                ValdeNixViewItemUserControl.PoliceInfo struPoliceInfo = default(ValdeNixViewItemUserControl.PoliceInfo);
                if (this.GetPoliceInfoByID(nodeAt.Name, ref struPoliceInfo) && struPoliceInfo.bSOSStatus)
                {
                    this.SOSRelease(struPoliceInfo.szPoliceID);
                }
            }
            // A click on a group clears the current officer in both forms and on the map, then
            // toggles the group. An empty group always collapses and shows the closed icon.
            if (nodeAt.Parent == null)
            {
                this.m_struCurPoliceInfo = default(ValdeNixViewItemUserControl.PoliceInfo);
                this.m_previewForm.SetCurSelectedPoliceInfo(default(ValdeNixViewItemUserControl.PoliceInfo));
                this.m_playbackForm.SetCurSelectedPoliceInfo(default(ValdeNixViewItemUserControl.PoliceInfo));
                this.UpdateMapMarker();
                this.m_playbackForm.isSelectedPolice();
                if (nodeAt.Nodes.Count == 0 || nodeAt.IsExpanded)
                {
                    nodeAt.Collapse();
                    nodeAt.ImageIndex = (nodeAt.SelectedImageIndex = IconIndexes.Close);
                    return;
                }
                nodeAt.Expand();
                nodeAt.ImageIndex = (nodeAt.SelectedImageIndex = IconIndexes.Open);
            }
        }

        private void PoliceTreeView_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // Mono fills the node white before this handler and then draws only its text, so the
            // tree's background (or the selection) is painted first; .NET's default drawing
            // paints over it.
            using (Brush brush = new SolidBrush((e.State & TreeNodeStates.Selected) != 0 ? SystemColors.Highlight : this.PoliceTreeView.BackColor))
            {
                e.Graphics.FillRectangle(brush, e.Node.Bounds);
            }
            // With DrawDefault set, the system draws every node as usual despite the owner-draw
            // mode.
            e.DrawDefault = true;
        }

        private void SearchTextBox_TextChanged(object sender, EventArgs e)
        {
            bool lockTaken = false;
            try
            {
                // The lock guards m_lstPoliceInfo while the tree is rebuilt from it. TextChanged
                // also fires when code sets the text, such as during the placeholder swap.
                Monitor.Enter(this.m_csPoliceLock, ref lockTaken);
                this.UpdatePoliceTreeView(this.m_lstPoliceInfo, this.m_enumCurDisplayPoliceType, this.m_enumCurTab);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this.m_csPoliceLock);
                }
            }
        }

        /// <summary>
        /// Runs the same rebuild as typing does. The content of the text box is read inside
        /// UpdatePoliceTreeView.
        /// </summary>
        private void SearchBtn_Click(object sender, EventArgs e)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.m_csPoliceLock, ref lockTaken);
                this.UpdatePoliceTreeView(this.m_lstPoliceInfo, this.m_enumCurDisplayPoliceType, this.m_enumCurTab);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this.m_csPoliceLock);
                }
            }
        }

        private void SearchTextBox_Enter(object sender, EventArgs e)
        {
            // The placeholder is shown in grey and typed text in white. UpdatePoliceTreeView
            // treats this same string as an empty search.
            if (this.SearchTextBox.Text == "Police Officer Name/ID")
            {
                this.SearchTextBox.Text = "";
                this.SearchTextBox.ForeColor = Color.White;
            }
        }

        /// <summary>
        /// Only an exactly empty box gets the placeholder back. Spaces stay in the box, and the
        /// Trim in UpdatePoliceTreeView then treats them as an empty search.
        /// </summary>
        private void SearchTextBox_Leave(object sender, EventArgs e)
        {
            if (this.SearchTextBox.Text == "")
            {
                this.SearchTextBox.Text = "Police Officer Name/ID";
                this.SearchTextBox.ForeColor = Color.DarkGray;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The chat interaction outlives this control, so the constructor's subscription ends here.
            if (disposing)
            {
                MilestoneDataInteraction.GetInstance().ChatNotify -= new MilestoneDataInteraction.MilestoneAlarmEvent(fnHandleMilestoneChatCallBack);
            }
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout from the resources. splitContainer1 separates the tree-and-video area
        /// from the event grid and its button, and the grid side keeps its size when the control is
        /// resized. splitContainer2 places the tree column, which keeps its width, beside the
        /// stacked preview and playback panels.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValdeNixViewItemUserControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panelMain = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.FilterBtn = new System.Windows.Forms.Button();
            this.SOSCountLabel = new System.Windows.Forms.Label();
            this.SOSPictureBox = new System.Windows.Forms.PictureBox();
            this.PoliceTypeLabel = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.SearchBtn = new System.Windows.Forms.Button();
            this.SearchTextBox = new System.Windows.Forms.TextBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.PoliceTreeView = new System.Windows.Forms.TreeView();
            this.AlarmImageList = new System.Windows.Forms.ImageList(this.components);
            this.PreviewPanel = new System.Windows.Forms.Panel();
            this.PlaybackPanel = new System.Windows.Forms.Panel();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.OpenAlarmBtn = new System.Windows.Forms.Button();
            this.FilterContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.AllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OnlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OfflineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.policeSOSToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SOSPictureBox)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.FilterContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelMain
            // 
            this.panelMain.BackColor = System.Drawing.Color.White;
            this.panelMain.Controls.Add(this.splitContainer1);
            resources.ApplyResources(this.panelMain, "panelMain");
            this.panelMain.Name = "panelMain";
            this.panelMain.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ViewItemUserControlMouseClick);
            this.panelMain.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ViewItemUserControlMouseDoubleClick);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.dataGridView1);
            this.splitContainer1.Panel2.Controls.Add(this.OpenAlarmBtn);
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.tableLayoutPanel1);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.PreviewPanel);
            this.splitContainer2.Panel2.Controls.Add(this.PlaybackPanel);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel3, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.FilterBtn, 4, 0);
            this.tableLayoutPanel2.Controls.Add(this.SOSCountLabel, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.SOSPictureBox, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.PoliceTypeLabel, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // FilterBtn
            // 
            resources.ApplyResources(this.FilterBtn, "FilterBtn");
            this.FilterBtn.Name = "FilterBtn";
            this.FilterBtn.UseVisualStyleBackColor = true;
            this.FilterBtn.Click += new System.EventHandler(this.FilterBtn_Click);
            // 
            // SOSCountLabel
            // 
            resources.ApplyResources(this.SOSCountLabel, "SOSCountLabel");
            this.SOSCountLabel.ForeColor = System.Drawing.Color.Red;
            this.SOSCountLabel.Name = "SOSCountLabel";
            // 
            // SOSPictureBox
            // 
            resources.ApplyResources(this.SOSPictureBox, "SOSPictureBox");
            this.SOSPictureBox.Name = "SOSPictureBox";
            this.SOSPictureBox.TabStop = false;
            // 
            // PoliceTypeLabel
            // 
            resources.ApplyResources(this.PoliceTypeLabel, "PoliceTypeLabel");
            this.PoliceTypeLabel.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.PoliceTypeLabel.Name = "PoliceTypeLabel";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.SearchBtn);
            this.panel2.Controls.Add(this.SearchTextBox);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // SearchBtn
            // 
            resources.ApplyResources(this.SearchBtn, "SearchBtn");
            this.SearchBtn.BackColor = System.Drawing.Color.Transparent;
            this.SearchBtn.Name = "SearchBtn";
            this.SearchBtn.UseVisualStyleBackColor = false;
            this.SearchBtn.Click += new System.EventHandler(this.SearchBtn_Click);
            // 
            // SearchTextBox
            // 
            resources.ApplyResources(this.SearchTextBox, "SearchTextBox");
            this.SearchTextBox.BackColor = System.Drawing.Color.Black;
            this.SearchTextBox.ForeColor = System.Drawing.Color.DarkGray;
            this.SearchTextBox.Name = "SearchTextBox";
            this.SearchTextBox.TextChanged += new System.EventHandler(this.SearchTextBox_TextChanged);
            this.SearchTextBox.Enter += new System.EventHandler(this.SearchTextBox_Enter);
            this.SearchTextBox.Leave += new System.EventHandler(this.SearchTextBox_Leave);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.PoliceTreeView);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            // 
            // PoliceTreeView
            // 
            resources.ApplyResources(this.PoliceTreeView, "PoliceTreeView");
            this.PoliceTreeView.ForeColor = System.Drawing.Color.White;
            this.PoliceTreeView.ImageList = this.AlarmImageList;
            this.PoliceTreeView.ItemHeight = 18;
            this.PoliceTreeView.Name = "PoliceTreeView";
            this.PoliceTreeView.ShowLines = false;
            this.PoliceTreeView.ShowPlusMinus = false;
            this.PoliceTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.PoliceTreeView_NodeMouseDoubleClick);
            this.PoliceTreeView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PoliceTreeView_MouseDown);
            // 
            // AlarmImageList
            // 
            this.AlarmImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("AlarmImageList.ImageStream")));
            this.AlarmImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.AlarmImageList.Images.SetKeyName(0, "icon_alarm_24.png");
            this.AlarmImageList.Images.SetKeyName(1, "icon_close_file.png");
            this.AlarmImageList.Images.SetKeyName(2, "icon_open_file.png");
            this.AlarmImageList.Images.SetKeyName(3, "icon_police_offline.png");
            this.AlarmImageList.Images.SetKeyName(4, "icon_police_online.png");
            // 
            // PreviewPanel
            // 
            resources.ApplyResources(this.PreviewPanel, "PreviewPanel");
            this.PreviewPanel.Name = "PreviewPanel";
            // 
            // PlaybackPanel
            // 
            resources.ApplyResources(this.PlaybackPanel, "PlaybackPanel");
            this.PlaybackPanel.Name = "PlaybackPanel";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.ControlDark;
            dataGridViewCellStyle.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle;
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Control;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4});
            this.dataGridView1.GridColor = System.Drawing.SystemColors.Control;
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.dataGridView1.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            // 
            // OpenAlarmBtn
            // 
            resources.ApplyResources(this.OpenAlarmBtn, "OpenAlarmBtn");
            this.OpenAlarmBtn.Name = "OpenAlarmBtn";
            this.OpenAlarmBtn.UseVisualStyleBackColor = true;
            this.OpenAlarmBtn.Click += new System.EventHandler(this.OpenAlarmBtn_Click);
            // 
            // FilterContextMenuStrip
            // 
            this.FilterContextMenuStrip.BackColor = System.Drawing.SystemColors.Control;
            this.FilterContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AllToolStripMenuItem,
            this.OnlineToolStripMenuItem,
            this.OfflineToolStripMenuItem,
            this.policeSOSToolStripMenuItem});
            this.FilterContextMenuStrip.Name = "FilterContextMenuStrip";
            resources.ApplyResources(this.FilterContextMenuStrip, "FilterContextMenuStrip");
            // 
            // AllToolStripMenuItem
            // 
            this.AllToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.AllToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.AllToolStripMenuItem.Name = "AllToolStripMenuItem";
            resources.ApplyResources(this.AllToolStripMenuItem, "AllToolStripMenuItem");
            this.AllToolStripMenuItem.Click += new System.EventHandler(this.AllToolStripMenuItem_Click);
            // 
            // OnlineToolStripMenuItem
            // 
            this.OnlineToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.OnlineToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.OnlineToolStripMenuItem.Name = "OnlineToolStripMenuItem";
            resources.ApplyResources(this.OnlineToolStripMenuItem, "OnlineToolStripMenuItem");
            this.OnlineToolStripMenuItem.Click += new System.EventHandler(this.OnlineToolStripMenuItem_Click);
            // 
            // OfflineToolStripMenuItem
            // 
            this.OfflineToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.OfflineToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.OfflineToolStripMenuItem.Name = "OfflineToolStripMenuItem";
            resources.ApplyResources(this.OfflineToolStripMenuItem, "OfflineToolStripMenuItem");
            this.OfflineToolStripMenuItem.Click += new System.EventHandler(this.OfflineToolStripMenuItem_Click);
            // 
            // policeSOSToolStripMenuItem
            // 
            this.policeSOSToolStripMenuItem.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.policeSOSToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.policeSOSToolStripMenuItem.Name = "policeSOSToolStripMenuItem";
            resources.ApplyResources(this.policeSOSToolStripMenuItem, "policeSOSToolStripMenuItem");
            this.policeSOSToolStripMenuItem.Click += new System.EventHandler(this.policeSOSToolStripMenuItem_Click);
            // 
            // Column1
            // 
            resources.ApplyResources(this.Column1, "Column1");
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            resources.ApplyResources(this.Column2, "Column2");
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column3
            // 
            resources.ApplyResources(this.Column3, "Column3");
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column4
            // 
            this.Column4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            resources.ApplyResources(this.Column4, "Column4");
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            this.Column4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ValdeNixViewItemUserControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.DarkKhaki;
            this.Controls.Add(this.panelMain);
            resources.ApplyResources(this, "$this");
            this.Name = "ValdeNixViewItemUserControl";
            this.Resize += new System.EventHandler(this.ValdeNixViewItemUserControl_Resize);
            this.panelMain.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.SOSPictureBox)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.FilterContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// These values match the order of AlarmImageList. The tree code sets every icon through
        /// them, so reordering the image list changes every icon.
        /// </summary>
        private class IconIndexes
        {
            public const int SOS = 0;
            public const int Close = 1;
            public const int Open = 2;
            /// <summary>
            /// Online is 4 and Offline is 3, following the image list keys rather than the order
            /// declared here.
            /// </summary>
            public const int Online = 4;
            public const int Offline = 3;
        }

        /// <summary>
        /// Event_IO rows use SOS, Event_policeInfoChange rows use Online, and Event_GPSUpload rows
        /// use GPS.
        /// </summary>
        public enum AlarmType : byte
        {
            SOS,
            Online,
            Offline,
            GPS
        }

        /// <summary>
        /// One event row. iIndex and bIsIgnore are set only for entries added to m_lstSOSInfo.
        /// </summary>
        public struct AlarmInfo
        {
            public ValdeNixViewItemUserControl.AlarmType enumAlarmType;
            /// <summary>
            /// The text shown in the grid's event type column: SOS, Online or GPS.
            /// </summary>
            public string szAlarmTypeDescription;
            public string szTime;
            public string szPoliceName;
            public string szPoliceID;
            public string szDescription;
            /// <summary>
            /// Filled only for GPS events; other alarms keep a default GPSInfo.
            /// </summary>
            public ValdeNixViewItemUserControl.GPSInfo struGPSInfo;
            public bool bIsIgnore;
            public int iIndex;
        }

        /// <summary>
        /// Coordinates are in hundredths of an arc-second as read from the GPS event. The type
        /// strings are the division letters, where only "E" and "N" count as positive.
        /// </summary>
        public struct GPSInfo
        {
            public string szLongitudeType;
            public string szLatitudeType;
            /// <summary>
            /// Stored as double but filled through Convert.ToInt32, so each value is a whole number
            /// in the raw unit.
            /// </summary>
            public double dwLongitude;
            public double dwLatitude;
        }

        /// <summary>
        /// Tracks whether the event grid is expanded, and OpenAlarmBtn_Click reads it to toggle.
        /// </summary>
        public enum CurrentAlarmWindowsStatus : byte
        {
            Open,
            Close
        }

        /// <summary>
        /// One value for each filter menu item. The tree heading text changes with it.
        /// </summary>
        public enum DisplayPoliceType : byte
        {
            All,
            Online,
            Offline,
            SOS
        }

        /// <summary>
        /// PoliceInfo is a struct, so m_lstPoliceInfo[i] and foreach hand out copies. A changed
        /// field only sticks if the copy is written back. That is why the handlers either assign
        /// list[i] or do Remove then Add, which moves the entry to the end of the list. List.Remove
        /// matches by value over all fields.
        /// </summary>
        public struct PoliceInfo
        {
            /// <summary>
            /// The key used everywhere: it is matched against tree node names, against the sender's
            /// szIp in event messages and against IDs in later replies.
            /// </summary>
            public string szPoliceID;
            public string szPoliceName;
            public bool bOnline;
            public bool bSOSStatus;
            public ValdeNixViewItemUserControl.GPSInfo struGPSInfo;
            public string szGroupName;
            /// <summary>
            /// szChannelIp and szChannelInfo both come from the ip element. Only the ref parser
            /// lets chan override szChannelInfo, and the update merge copies szChannelInfo alone.
            /// </summary>
            public string szChannelIp;
            public string szChannelInfo;
        }

        /// <summary>
        /// Its dateTime and eventDescription fields share names with the EventNotificationAlert
        /// keys that the event handlers read. Those handlers take the keys from the JObject
        /// directly.
        /// </summary>
        public struct PoliceInfoChange
        {
            public string channelID;
            public string dateTime;
            public string activePostCount;
            public string eventType;
            public string eventState;
            public string eventDescription;
            public string devIndex;
            public string deviceID;
            public string channelName;
            public struct PoliceInfoChange2
            {
                public string policeID;
            }
        }
    }
}
