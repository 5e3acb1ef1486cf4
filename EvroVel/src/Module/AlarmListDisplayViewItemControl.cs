/*
 * Shows licence-plate watch-list alarms from the master site in a grid, shows the details and
 * snapshots of the selected alarm or event, and plays back the source camera at the alarm's time.
 * On load, InitDataGrid builds the columns. fnGetANPRHistroyAlarmFromService then fetches the
 * stored alarms, keeps the newest 2000 watch-list ones, counts them as read or unread and lists
 * the first 100. After that, fnSubscribeAlarms registers for new-alarm messages. Alarm
 * descriptions and event tags are "key:value;" strings that are parsed into dictionaries, and each
 * row's Tag holds its AlarmLine or EventLine for the detail methods. Which quick filter is
 * selected is kept only as a Gray panel background, and fnGetQuickFilterIndex reads it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;
using VideoOS.Platform.UI;
using EvroVel.Module.Data;

namespace EvroVel.Module
{
    public partial class AlarmListDisplayViewItemControl : ViewItemUserControl
    {
        /// <summary>
        /// Alarm service client of the master site; history, details, remarks, events and searches
        /// are all read through it.
        /// </summary>
        private IAlarmClient alarmClient;
        /// <summary>
        /// Messaging channel of the master site, used only to register and unregister the new-alarm
        /// filter.
        /// </summary>
        private MessageCommunication _messageCommunication;
        /// <summary>
        /// Registration handle of the new-alarm filter; null means not subscribed, so
        /// fnSubscribeAlarms and ClosePlun use it as an on/off flag.
        /// </summary>
        private object _newAlarmFilter;
        /// <summary>
        /// Layout scaler, created once in OnLoad and then reused by every Resize event.
        /// </summary>
        private CtrlAutoSize autosize;
        private List<AlarmLine> listReaded = new List<AlarmLine>();
        private List<AlarmLine> alarmsListFilterAll = new List<AlarmLine>();
        private List<EventLine> eventsListFilterAll = new List<EventLine>();
        private List<EventLine> eventsListAll = new List<EventLine>();
        private List<EventLine> eventsListAllNoMatch = new List<EventLine>();
        private List<EventLine> eventsListAllAnpr = new List<EventLine>();
        /// <summary>
        /// Search mode read by Search_Click and fnQuickFilter: 0 searches alarm lines, any other
        /// value searches event lines.
        /// </summary>
        private int m_iSearchAlarmOrEvent = 0;
        /// <summary>
        /// Cameras ticked in the source picker; they are matched to tree nodes and camera items by
        /// Name only.
        /// </summary>
        private List<Item> m_lstSelectedCamera = new List<Item>();

        /// <summary>
        /// Watch-list types of the alarm messages ANPR_List1..ANPR_List10.
        /// </summary>
        private enum em_ANPRAlarmType
        {
            /// <summary>
            /// The ten values follow the order ANPR_List1 to ANPR_List10, so list n has ordinal n -
            /// 1.
            /// </summary>
            em_byType_list1, em_byType_list2, em_byType_list3, em_byType_list4, em_byType_list5,
            em_byType_list6, em_byType_list7, em_byType_list8, em_byType_list9, em_byType_list10
        }

        /// <summary>
        /// Builds the form, connects to the master site's messaging and alarm services, and adds
        /// the playback viewer and its controls to their panels.
        /// </summary>
        public AlarmListDisplayViewItemControl()
        {
            InitializeComponent();
            // The layout helper scales from the size the control has now, its design size after
            // the font scaling of InitializeComponent; the Tag's 1095:579 is not that size.
            this.Tag = Width + ":" + Height;
            // These lists are created before OnLoad because the history fill and the searches add
            // to them without a null check.
            alarmsListFilterTimeAll = new List<AlarmLine>();
            alarmsListForAnprTypeAll = new List<AlarmLine>();
            alarmsListForAnprType = new List<AlarmLine>();
            listUnread = new List<AlarmLine>();

            // Messaging and alarm client both use the master site, so alarms from other sites
            // never reach this control.
            ServerId serverId = EnvironmentManager.Instance.MasterSite.ServerId;
            // Start has to come before Get, which then hands back the communication object of that
            // server.
            MessageCommunicationManager.Start(serverId);
            _messageCommunication = MessageCommunicationManager.Get(serverId);
            alarmClient = new AlarmClientManager().GetAlarmClient(serverId);

            // The alarm's camera is shown in the viewer at the time the playback controller is
            // moved to (FillCameraSelection).
            _playbackFQID = ClientControl.Instance.GeneratePlaybackController();
            // The viewer and the playback controls are docked to fill their panels, so the layout
            // scaler only has to resize the panels.
            imageViewerControl = new ImageViewerControl();
            imageViewerControl.Dock = DockStyle.Fill;
            m_panelPlayback.Controls.Add(imageViewerControl);
            _playbackUserControl = new PlaybackUserControl();
            _playbackUserControl.Dock = DockStyle.Fill;
            m_panelControl.Controls.Add(_playbackUserControl);
            // Without this handler the image column would hold raw bytes, because rows are built
            // from byte arrays and not from Image objects.
            m_DataGridAlarm.CellFormatting += m_DataGridAlarm_CellFormatting;
        }

        // The image column holds the icon's bytes; Mono's image cell does not make them a picture.
        private void m_DataGridAlarm_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // Only byte-array values are converted; the text cells pass through unchanged.
            byte[] bytes = e.Value as byte[];
            if (bytes != null)
            {
                // The MemoryStream stays open on purpose, because an Image made by
                // Image.FromStream needs its stream for as long as the image lives.
                e.Value = Image.FromStream(new MemoryStream(bytes));
                e.FormattingApplied = true;
            }
        }

        // 启动的时候，初始化DataGrid
        private void InitDataGrid()
        {
            //清空列
            m_DataGridAlarm.Rows.Clear();
            m_DataGridAlarm.Columns.Clear();

            //设置不自动换行
            this.m_DataGridAlarm.ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;

            // The image column has to come first: every CreateCells call passes values in column
            // order, which is icon bytes, time, matched list, plate, source, colour, type,
            // country, plate colour, speed, remark.
            DataGridViewImageColumn img1 = new DataGridViewImageColumn();
            img1.Width = 60;
            img1.HeaderText = "Image";
            //开启对用户点击事件的响应：  
            img1.SortMode = DataGridViewColumnSortMode.Automatic;
            img1.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            m_DataGridAlarm.Columns.Add(img1);
            // Only the last column, Remark, keeps the default auto-size mode; all the others have
            // fixed widths.
            DataGridViewTextBoxColumn[] column = new DataGridViewTextBoxColumn[] { 
            new DataGridViewTextBoxColumn(){ HeaderText = "Time",Width=150,SortMode = DataGridViewColumnSortMode.Automatic,AutoSizeMode = DataGridViewAutoSizeColumnMode.None},                                                                            
            new DataGridViewTextBoxColumn(){HeaderText = "Matched List",Width=120,SortMode = DataGridViewColumnSortMode.Automatic,AutoSizeMode = DataGridViewAutoSizeColumnMode.None},
            new DataGridViewTextBoxColumn(){HeaderText = "Plate Number",Width=120,SortMode = DataGridViewColumnSortMode.Automatic,AutoSizeMode = DataGridViewAutoSizeColumnMode.None},
            new DataGridViewTextBoxColumn(){HeaderText = "Source",Width=350,SortMode = DataGridViewColumnSortMode.Automatic,AutoSizeMode = DataGridViewAutoSizeColumnMode.None},
            new DataGridViewTextBoxColumn(){HeaderText = "Vehicle Color",Width=120,SortMode = DataGridViewColumnSortMode.Automatic,AutoSizeMode = DataGridViewAutoSizeColumnMode.None},
            new DataGridViewTextBoxColumn(){HeaderText = "Vehicle Type",Width=120,SortMode = DataGridViewColumnSortMode.Automatic,AutoSizeMode = DataGridViewAutoSizeColumnMode.None},
            new DataGridViewTextBoxColumn(){ HeaderText = "Country",Width=120,SortMode = DataGridViewColumnSortMode.Automatic,AutoSizeMode = DataGridViewAutoSizeColumnMode.None},
            new DataGridViewTextBoxColumn(){ HeaderText = "Plate Color",Width=120,SortMode = DataGridViewColumnSortMode.Automatic,AutoSizeMode = DataGridViewAutoSizeColumnMode.None},
            new DataGridViewTextBoxColumn(){ HeaderText = "Speed",Width=120,SortMode = DataGridViewColumnSortMode.Automatic,AutoSizeMode = DataGridViewAutoSizeColumnMode.None},
            new DataGridViewTextBoxColumn(){HeaderText = "Remark",Width=230,SortMode = DataGridViewColumnSortMode.Automatic}};
            m_DataGridAlarm.Columns.AddRange(column);

        }


        // Load事件回调函数
        private void OnLoad(object sender, EventArgs e)
        {
            // The columns must exist before the history fill inserts rows, because CreateCells
            // matches its values to the grid's columns.
            InitDataGrid();

            // 从服务器获取已有报警数据
            fnGetANPRHistroyAlarmFromService();

            // 添加报警订阅
            fnSubscribeAlarms();

            // 初始化自适应
            if (autosize == null)
            {
                // The scaler is created only once, so a second load does not create another one.
                // setTag records the sizes of the children, and the resize right after applies the
                // scale for the current size.
                autosize = new CtrlAutoSize(this);
            }
            autosize.setTag(this);
            Control_Resize_Event(sender, e);
            //添加控件大小变化响应
            this.Resize += Control_Resize_Event;

            // A Gray background marks the selected quick filter. Readed and Unread are reset to
            // the base colour so that fnGetQuickFilterIndex returns 0 (All) at start.
            m_panelReaded.BackColor = m_panelQuickFilter.BackColor;
            m_panelUnread.BackColor = m_panelQuickFilter.BackColor;
            m_panelAll.BackColor = Color.Gray;

            pictureBox1.BackColor = Color.Transparent;
            m_labelAll.BackColor = Color.Transparent;

            // The camera picker starts hidden and empty; m_szSourceFilter_Click fills it when it
            // is opened.
            HideSelectCameraArea();
        }

        // 从服务器获取已有报警数据
        private void fnGetANPRHistroyAlarmFromService()
        {
            // Any exception in the fill ends the method without a message, which can leave the
            // grid and the labels half updated.
            try
            {
                // Offset 0 and Int32.MaxValue ask for every alarm. They come newest first, so
                // GetRange(0, n) below always keeps the newest n.
                AlarmLine[] alarms = alarmClient.GetAlarmLines(0, Int32.MaxValue,
                new AlarmFilter()
                {
                    Conditions = new Condition[] { },
                    Orders = new OrderBy[]
                    {
                        new OrderBy()
                        {
                            Order = Order.Descending,
                            Target = Target.Timestamp
                        }
                    }
                });

                // Watch-list alarms are appended in server order, which is newest first, so the
                // list stays newest first.
                foreach (AlarmLine a in alarms)
                {
                    // Only the watch-list alarms (ANPR_List1..10) are kept, as for live alarms.
                    if (fnParseVehicleAlarmType(a.Message) != -1)
                        alarmsListForAnprTypeAll.Add(a);
                }

                // 先取得所有的报警
                m_iAllAlarm = 0;          // 所有的报警
                // The three counters are reset so that a repeated fill does not add to old totals.
                m_iAlarmUnread = 0;         // 未读报警
                m_iAlarmReaded = 0;    // 已读报警

                int iNoMatchedAlarm = eventsListAllNoMatch.Count;
                int iMatchedAlarm = eventsListAllAnpr.Count;

                // 最多取2000条报警，列表中显示最近的100条记录
                int iTempAlarmNums = alarmsListForAnprTypeAll.Count;

                // At most the 2000 newest are kept. With 2500 matching alarms,
                // alarmsListForAnprType holds entries 0 to 1999 and the 500 oldest are dropped;
                // with 30, all 30 are kept.
                if (iTempAlarmNums <= 2000)
                {
                    alarmsListForAnprType = alarmsListForAnprTypeAll.GetRange(0, iTempAlarmNums);
                }
                else
                {
                    try
                    {
                        alarmsListForAnprType = alarmsListForAnprTypeAll.GetRange(0, 2000);
                    }
                    catch
                    {
                        // If the range copy fails, the list is set to null and the labels show the
                        // counters, which are still zero at this point.
                        alarmsListForAnprType = null;
                        m_labelAll.Text = "All(" + m_iAllAlarm + ")";
                        m_labelReaded.Text = "Readed(" + m_iAlarmReaded + ")";
                        m_labelUnread.Text = "Unread(" + m_iAlarmUnread + ")";

                        return;
                    }
                }
                foreach (AlarmLine a in alarmsListForAnprType)
                {
                    // States 4 and 100 are counted as read and any other state as unread. For
                    // states 1, 4 and 100 this gives Readed 2, Unread 1, All 3.
                    if (a.State == 4 || a.State == 100)
                    {
                        m_iAlarmReaded++;
                    }
                    else
                    {
                        m_iAlarmUnread++;
                    }
                }
                // m_iAllAlarm therefore equals the number of kept alarms, never more than 2000.
                m_iAllAlarm = m_iAlarmReaded + m_iAlarmUnread;

                //先把要显示的先填充在DataGridView里面
                {
                    // szRemark is reset for each row further down; the other strings are assigned
                    // on every branch before use.
                    string szTime, szAlarmSouceName, szMatchedList, szVehicleColor, szVehicleType, szPlateNumbe, szTmp, szSnapshotNum, szCountry, szPlateColor, szSpeed, szRemark = "";
                    int iStart = 0;
                    int desplayNum = 0;
                    // Only the first page is filled: 250 kept alarms give 100 rows, and 40 give 40
                    // rows. The index i stays within the list because desplayNum is never more
                    // than its count.
                    if (m_iAllAlarm >= 100)
                        desplayNum = 100;
                    else
                        desplayNum = m_iAllAlarm;

                    for (int i = iStart; i < desplayNum; i++)
                    {
                        AlarmLine al = alarmsListForAnprType[i];
                        DataGridViewRow row = new DataGridViewRow();

                        if (al != null)
                        {
                            szTime = al.Timestamp.ToLocalTime().ToString();
                            szAlarmSouceName = al.SourceName;
                            
                            // The description is a list of "key:value" pairs split on ';'. The
                            // trailing ';' is trimmed first so the split has no empty last piece.
                            // "PlateNumber:AB12;Color:3;" becomes {PlateNumber: AB12, Color: 3},
                            // and "a:b:c" keeps only "b" as the value.
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            try
                            {
                                string customTag = al.Description.TrimEnd(';');
                                string[] str = customTag.Split(';');
                                dic = str.ToDictionary(s => s.Split(':')[0], s => (object)s.Split(':')[1]);
                            }
                            catch
                            {
                                // A description with a duplicate key or a piece without ':' skips
                                // the row. The alarm still counts in the labels, so the grid can
                                // show fewer rows than the counts suggest.
                                continue;
                            }

                            if (dic.ContainsKey("Name"))
                            {
                                // Name holds comma-separated Base64 strings of UTF-8 list names.
                                // Each is decoded and re-joined with commas, and the Substring
                                // drops the last comma.
                                string[] name = dic["Name"].ToString().Split(',');
                                szMatchedList = "";
                                foreach (string s in name)
                                {
                                    szMatchedList += Encoding.UTF8.GetString(Convert.FromBase64String(s));
                                    szMatchedList += ",";
                                }

                                szMatchedList = szMatchedList.Substring(0, szMatchedList.Length - 1);
                            }
                            else
                            {
                                // An alarm without a Name entry is skipped, so the "None" value
                                // never reaches the grid in this fill.
                                szMatchedList = "None";
                                continue;
                            }

                            if (dic.ContainsKey("Color"))
                            {
                                szTmp = dic["Color"].ToString();
                                // The colour code is turned into the text of the colour combo
                                // item; codes outside 1 to 14 and 255 show "unknown".
                                szVehicleColor = this.fnParseVehicleColor(szTmp);
                            }
                            else
                            {
                                szVehicleColor = "";
                            }

                            if (dic.ContainsKey("VehicleType"))
                            {
                                szTmp = dic["VehicleType"].ToString();
                                szVehicleType = this.fnParseVehicleType(szTmp);
                            }
                            else
                            {
                                szVehicleType = "";
                            }


                            if (dic.ContainsKey("SnapshotNum"))
                            {
                                szSnapshotNum = dic["SnapshotNum"].ToString();
                            }
                            else
                            {
                                // A missing SnapshotNum counts as zero snapshots, which selects
                                // the blank icon below.
                                szSnapshotNum = "0";
                            }

                            if (dic.ContainsKey("PlateNumber"))
                            {
                                szPlateNumbe = dic["PlateNumber"].ToString();
                            }
                            else
                            {
                                szPlateNumbe = "";
                            }


                            if (dic.ContainsKey("Country"))
                            {
                                szTmp = dic["Country"].ToString();
                                // The raw Country code is used as the key into countryIndex, and
                                // the cell shows what that lookup gives.
                                szCountry = this.countryIndex[szTmp].ToString();
                            }
                            else
                            {
                                szCountry = "";
                            }

                            if (dic.ContainsKey("PlateColor"))
                            {
                                szTmp = dic["PlateColor"].ToString();
                                szPlateColor = this.fnParsePlateColor(szTmp);
                            }
                            else
                            {
                                szPlateColor = "";
                            }

                            if (dic.ContainsKey("Speed"))
                            {
                                szSpeed = dic["Speed"].ToString();
                            }
                            else
                            {
                                szSpeed = "";
                            }
                            
                            szRemark = "";
                            // For state 100 the remark is taken from the first history entry, and
                            // the in-memory description is rewritten with it so that the detail
                            // view later shows the same remark.
                            if (al.State == 100)
                            {
                                // 获取备注
                                AlarmHistory[] alarmHistories = alarmClient.GetAlarmHistory(al.Id);
                                if (alarmHistories.Count() > 0 && alarmHistories[0].Text != "")
                                {
                                    // 已有的alarm对象中添加备注标签
                                    szRemark = alarmHistories[0].Text;

                                    // 改变内存中的标签

                                    String s = al.Description;
                                    if (s.Contains("Remark"))
                                    {
                                        // Everything from the first "Remark" onward is cut off,
                                        // and a fresh "Remark:<base64>;" pair is appended below.
                                        // This gives one Remark key and avoids a duplicate-key
                                        // failure in the later dictionary parse.
                                        String[] sSplit = s.Split(new string[] { "Remark" }, StringSplitOptions.None);
                                        if (sSplit.Length > 0)
                                        {
                                            s = sSplit[0];
                                        }
                                    }

                                    // The remark is Base64-encoded because a raw ':' or ';' in the
                                    // remark text would break the key:value parsing.
                                    string sAfterEncode = Convert.ToBase64String(Encoding.UTF8.GetBytes(szRemark));

                                    al.Description = s + "Remark:" + sAfterEncode + ";";
                                }
                            }

                            // 获得图片
                            row.Tag = al;
                            // A SnapshotNum that is not a number makes Convert.ToInt32 throw, and
                            // the outer catch then ends the whole fill.
                            int iSnapshotNums = Convert.ToInt32(szSnapshotNum);
                            if (iSnapshotNums > 0)
                            {
                                MemoryStream ms = new MemoryStream();
                                // The icon is re-encoded from the hidden picture box in its own
                                // format; the CellFormatting handler turns these bytes back into
                                // an image.
                                m_pictureBoxImageIcon.Image.Save(ms, m_pictureBoxImageIcon.Image.RawFormat); //图片保存到流ms中；
                                byte[] bytestream = ms.ToArray();
                                row.CreateCells(m_DataGridAlarm, bytestream, szTime, szMatchedList, szPlateNumbe, szAlarmSouceName, szVehicleColor, szVehicleType, szCountry, szPlateColor, szSpeed, szRemark);
                            }
                            else
                            {
                                MemoryStream ms = new MemoryStream();
                                m_pictureBoxNull.Image.Save(ms, m_pictureBoxNull.Image.RawFormat); //图片保存到流ms中；
                                byte[] bytestream = ms.ToArray();
                                row.CreateCells(m_DataGridAlarm, bytestream, szTime, szMatchedList, szPlateNumbe, szAlarmSouceName, szVehicleColor, szVehicleType, szCountry, szPlateColor, szSpeed, szRemark);
                            }
                            int count = m_DataGridAlarm.RowCount;
                            // Inserting at RowCount appends the row, so the grid keeps the
                            // newest-first order of the list.
                            m_DataGridAlarm.Rows.Insert(count, row);
                            if (al.State == 4 || al.State == 100)
                            {
                                // Read alarms get a regular 12-pixel font and unread ones a bold
                                // one. This is the only visual read/unread marker in the grid.
                                m_DataGridAlarm.Rows[count].DefaultCellStyle.Font = new Font("宋体", 12, GraphicsUnit.Pixel);
                            }
                            else
                            {
                                m_DataGridAlarm.Rows[count].DefaultCellStyle.Font = new Font("宋体", 12, FontStyle.Bold, GraphicsUnit.Pixel);
                            }
                        }
                    }
                    m_labelAll.Text = "All(" + m_iAllAlarm + ")";
                    m_labelReaded.Text = "Readed(" + m_iAlarmReaded + ")";
                    m_labelUnread.Text = "Unread(" + m_iAlarmUnread + ")";

                    // 改变报警筛选里面的Label
                    if (m_iAllAlarm == 0)
                    {
                        // With no alarms the position is 0 and the range labels are left as they
                        // are; the (empty) first page is current, so a live alarm goes on top.
                        m_iCurrentNum = 0;
                        m_filterpicleft.Visible = false;
                        m_unFilterPicLeft.Visible = false;
                    }
                    else if (m_iAllAlarm > 0 && m_iAllAlarm <= 100)
                    {
                        // With 1 to 100 alarms everything fits on one page: 40 alarms give the
                        // range text "1-40" and no paging arrows.
                        m_iCurrentNum = 1;

                        m_filterpicleft.Visible = false;
                        m_unFilterPicLeft.Visible = false;
                        m_unFilterLabel.Visible = true;
                        m_filterLabel.Visible = true;
                        m_filterpicright.Visible = false;
                        m_unFilterPicRight.Visible = false;
                        m_unFilterLabel.Text = m_iCurrentNum.ToString() + "-" + m_iAllAlarm.ToString();
                        m_filterLabel.Text = m_iCurrentNum.ToString() + "-" + m_iAllAlarm.ToString();

                    }
                    else if (m_iAllAlarm > 100)
                    {
                        // With more than 100 alarms the first page reads "1-100" and only the
                        // right arrows are shown, because there is no earlier page.
                        m_iCurrentNum = 1;
                        m_unFilterLabel.Visible = true;
                        m_filterLabel.Visible = true;
                        m_filterpicleft.Visible = false;
                        m_unFilterPicLeft.Visible = false;
                        m_filterpicright.Visible = true;
                        m_unFilterPicRight.Visible = true;
                        m_unFilterLabel.Text = "1-100";
                        m_filterLabel.Text = "1-100";
                    }
                }

            }
            catch (Exception)
            {
                // A failure in the fetch or in the row building is dropped here; whatever was
                // already inserted stays in the grid.
                return;
            }

        }

        // 更新报警个数
        private void fnUpdataAlarmNum()
        {
            // Only writes the labels; callers must update the three counters before calling it.
            m_labelAll.Text = "All(" + m_iAllAlarm + ")";
            m_labelReaded.Text = "Readed(" + m_iAlarmReaded + ")";
            m_labelUnread.Text = "Unread(" + m_iAlarmUnread + ")";
        }

        // 请求详细事件数据
        private void fnGetDetailEventData()
        {
            // 获取详细报警内容数据
            EventLine eL = _selectedRow.Tag as EventLine;
            // The full event is fetched by the Id of the selected row's EventLine. Only an
            // AnalyticsEvent carries the snapshots used here, so any other event type leaves the
            // detail panel unchanged.
            BaseEvent baseEvent = alarmClient.GetEvent(eL.Id);
            AnalyticsEvent anprEvent = baseEvent as AnalyticsEvent;
            if (anprEvent == null)
            {
                return;
            }


            m_szTime.Text = eL.Timestamp.ToLocalTime().ToString();
            m_szSource.Text = eL.SourceName;

            eL.CustomTag.TrimEnd(';');
            Dictionary<string, object> dic = new Dictionary<string, object>();
            try
            {
                // Events carry their pairs in CustomTag instead of Description; the parse and its
                // failure rule are the same as for alarms, and a bad tag leaves the panel as it
                // was.
                string customTag = eL.CustomTag.TrimEnd(';');
                string[] str = customTag.Split(';');
                dic = str.ToDictionary(s => s.Split(':')[0], s => (object)s.Split(':')[1]);
            }
            catch
            {
                return;
            }

            if (dic.ContainsKey("Name"))
            {
                // Same decoding as in the grid: comma-separated Base64 UTF-8 names, joined with
                // commas.
                string[] name = dic["Name"].ToString().Split(',');
                string listname = "";
                foreach (string s in name)
                {
                    listname += Encoding.UTF8.GetString(Convert.FromBase64String(s));
                    listname += ",";
                }
                listname = listname.Substring(0, listname.Length - 1);
                m_szBlackList.Text = listname;
            }
            else
            {
                // 如果里面没有Name这一项，显示为None
                m_szBlackList.Text = "None";
            }

            if (dic.ContainsKey("Color"))
            {
                string color = dic["Color"].ToString();
                m_szColor.Text = fnParseVehicleColor(color);
            }
            else
            {
                m_szColor.Text = "";
            }

            if (dic.ContainsKey("VehicleType"))
            {
                string type = dic["VehicleType"].ToString();
                m_szVehicleType.Text = fnParseVehicleType(type);
            }
            else
            {
                m_szVehicleType.Text = "";
            }

            if (dic.ContainsKey("SnapshotNum"))
            {
                string img = dic["SnapshotNum"].ToString();
            }

            if (dic.ContainsKey("PlateNumber"))
            {
                m_szPlate.Text = dic["PlateNumber"].ToString();
            }
            else
            {
                m_szPlate.Text = "";
            }

            if(dic.ContainsKey("Remark"))
            {
                // The remark is stored Base64-encoded, so it is decoded here; if the value is not
                // valid Base64, the exception is not caught in this method.
                m_szRemark.Text = Encoding.UTF8.GetString(Convert.FromBase64String(dic["Remark"].ToString()));
            }
            else{
                m_szRemark.Text = "";
            }

            if (dic.ContainsKey("Country"))
            {
                string country = dic["Country"].ToString();
                // The raw Country code is used as the key into countryIndex, the same lookup as in
                // the grid fill.
                m_szCountry.Text = countryIndex[country].ToString();
            }
            else
            {
                m_szCountry.Text = "";
            }

            if (dic.ContainsKey("PlateColor"))
            {
                string platecolor = dic["PlateColor"].ToString();
                m_szPlateColor.Text = fnParsePlateColor(platecolor);
            }
            else
            {
                m_szPlateColor.Text = "";
            }

            if (dic.ContainsKey("Speed"))
            {
                m_szSpeed.Text = dic["Speed"].ToString();
            }
            else
            {
                m_szSpeed.Text = "";
            }
            
            // Both pictures are cleared first, so an event without snapshots shows none instead of
            // the previous selection's images.
            m_BigPicture.Image = null;
            m_SmallPicture.Image = null;
            // With two snapshots the first goes to the small picture and the second to the big
            // one; with one snapshot only the big picture is set.
            if (anprEvent.SnapshotList.Count == 2)
            {
                MemoryStream msSmall = new MemoryStream();
                msSmall.Write(anprEvent.SnapshotList[0].Image, 0, (int)anprEvent.SnapshotList[0].SizeInBytes);
                m_SmallPicture.Image = Image.FromStream(msSmall);
                // 第二张
                MemoryStream msBig = new MemoryStream();
                msBig.Write(anprEvent.SnapshotList[1].Image, 0, (int)anprEvent.SnapshotList[1].SizeInBytes);
                m_BigPicture.Image = Image.FromStream(msBig);
            }
            else if (anprEvent.SnapshotList.Count == 1)
            {
                MemoryStream msBig = new MemoryStream();
                msBig.Write(anprEvent.SnapshotList[0].Image, 0, (int)anprEvent.SnapshotList[0].SizeInBytes);
                m_BigPicture.Image = Image.FromStream(msBig);
            }

            // The viewer is disconnected before the source camera is stored and
            // FillCameraSelection points playback at the event's timestamp.
            imageViewerControl.Disconnect();

            _SelectCameraFQID = anprEvent.EventHeader.Source.FQID;
            this.FillCameraSelection(anprEvent.EventHeader.Timestamp);
            
        }

        // 请求详细数据
        private void fnGetDetailData()
        {
            // Any failure or a null result from the alarm client returns early, leaving the
            // previous details on screen.
            VideoOS.Platform.Data.Alarm alarm = null;
            AlarmLine alarmLine = null;
            try
            {
                alarmLine = _selectedRow.Tag as AlarmLine;
                alarm = alarmClient.Get(alarmLine.Id);
                if(alarm == null)
                {
                    return;
                }
            }
            catch
            {
                return;
            }

            // 改变详细数据和图片
            m_displayAlarm = alarm;
            m_szTime.Text = alarm.EventHeader.Timestamp.ToLocalTime().ToString();
            m_szSource.Text = alarm.EventHeader.Source.Name;

            alarm.Description.ToString().TrimEnd(';');
            Dictionary<string, object> dic = new Dictionary<string, object>();
            try
            {
                // The list line's Description is parsed, not the fetched alarm's. For state-100
                // alarms the grid fill may already have rewritten it with the latest remark.
                string customTag = alarmLine.Description.ToString().TrimEnd(';');
                string[] str = customTag.Split(';');
                dic = str.ToDictionary(s => s.Split(':')[0], s => (object)s.Split(':')[1]);
            }
            catch
            {
                return;
            }

            if (dic.ContainsKey("Name"))
            {
                string[] name = dic["Name"].ToString().Split(',');
                string listname = "";
                foreach (string s in name)
                {
                   listname += Encoding.UTF8.GetString(Convert.FromBase64String(s));
                   listname += ",";
                }
                listname = listname.Substring(0, listname.Length - 1);
                m_szBlackList.Text = listname;
            }
            else
            {
                // 如果里面没有Name这一项，显示为None
                m_szBlackList.Text = "None";
            }

            if (dic.ContainsKey("Color"))
            {
                string color = dic["Color"].ToString();
                m_szColor.Text = fnParseVehicleColor(color);
            }
            else
            {
                m_szColor.Text = "";
            }

            if (dic.ContainsKey("VehicleType"))
            {
                string type = dic["VehicleType"].ToString();
                m_szVehicleType.Text = fnParseVehicleType(type);
            }
            else
            {
                m_szVehicleType.Text = "";
            }

            if (dic.ContainsKey("SnapshotNum"))
            {
                string img = dic["SnapshotNum"].ToString();
            }


            if (dic.ContainsKey("PlateNumber"))
            {
                m_szPlate.Text = dic["PlateNumber"].ToString();
            }
            else
            {
                m_szPlate.Text = "";
            }

            if (dic.ContainsKey("Remark"))
            {
                m_szRemark.Text = Encoding.UTF8.GetString(Convert.FromBase64String(dic["Remark"].ToString()));
            }
            else
            {
                m_szRemark.Text = "";
            }

            if (dic.ContainsKey("Country"))
            {
                string country = dic["Country"].ToString();
                m_szCountry.Text = countryIndex[country].ToString();
            }
            else
            {
                m_szCountry.Text = "";
            }

            if (dic.ContainsKey("PlateColor"))
            {
                string platecolor = dic["PlateColor"].ToString();
                m_szPlateColor.Text = fnParsePlateColor(platecolor);
            }
            else
            {
                m_szPlateColor.Text = "";
            }

            if (dic.ContainsKey("Speed"))
            {
                m_szSpeed.Text = dic["Speed"].ToString();
            }
            else
            {
                m_szSpeed.Text = "";
            }

            m_BigPicture.Image = null;
            m_SmallPicture.Image = null;

            // For state 100 the first history entry replaces the remark shown, and the list line's
            // description gets the same single-Remark rewrite as in the grid fill.
            if (alarm.State == 100)
            {
                // 获取备注
                AlarmHistory[] alarmHistories = alarmClient.GetAlarmHistory(alarmLine.Id);
                if (alarmHistories.Count() > 0  && alarmHistories[0].Text != "")
                {
                    // 已有的alarm对象中添加备注标签
                    m_szRemark.Text = alarmHistories[0].Text;
                    
                    // 改变内存中的标签
                    String s = alarmLine.Description;
                    if (s.Contains("Remark"))
                    {
                        String[] sSplit = s.Split(new string[] { "Remark" }, StringSplitOptions.None);
                        if (sSplit.Length > 0)
                        {
                            s = sSplit[0];
                        }
                    }

                    // The text just placed in the remark box is encoded, so the description stays
                    // in step with what is displayed.
                    string sAfterEncode = Convert.ToBase64String(Encoding.UTF8.GetBytes(m_szRemark.Text));

                    alarmLine.Description = s + "Remark:" + sAfterEncode + ";";
                }
            }

            // Same picture rule as for events: two snapshots fill small then big, one fills only
            // big, none leaves both cleared.
            if (alarm.SnapshotList.Count == 2)
            {
                MemoryStream ms = new MemoryStream();
                ms.Write(alarm.SnapshotList[0].Image, 0, (int)alarm.SnapshotList[0].SizeInBytes);
                m_SmallPicture.Image = Image.FromStream(ms);
                // 第二张
                MemoryStream msBig = new MemoryStream();
                msBig.Write(alarm.SnapshotList[1].Image, 0, (int)alarm.SnapshotList[1].SizeInBytes);
                m_BigPicture.Image = Image.FromStream(msBig);
            }
            else if (alarm.SnapshotList.Count == 1)
            {
                MemoryStream ms = new MemoryStream();
                ms.Write(alarm.SnapshotList[0].Image, 0, (int)alarm.SnapshotList[0].SizeInBytes);
                m_BigPicture.Image = Image.FromStream(ms);
            }

            // The viewer is reset first, then the alarm's source camera is stored, then playback
            // moves to the alarm time.
            imageViewerControl.Disconnect();
            _SelectCameraFQID = alarm.EventHeader.Source.FQID;
            this.FillCameraSelection(alarm.EventHeader.Timestamp);
        }

        // 订阅报警
        private void fnSubscribeAlarms()
        {
            // The _newAlarmFilter check makes sure the filter is registered only once, so a second load does
            // not deliver each new alarm twice.
            if (_newAlarmFilter == null)
                _newAlarmFilter = _messageCommunication.RegisterCommunicationFilter(
                NewAlarmMessageHandler,
                new CommunicationIdFilter("Server.NewAlarmIndication"),
                null,
                EndPointType.Server);
        }

        // 关闭插件
        public void ClosePlun()
        {
            // Unregistering stops the new-alarm handler, and clearing the handle lets a later
            // fnSubscribeAlarms register again.
            if (_newAlarmFilter != null)
            {
                _messageCommunication.UnRegisterCommunicationFilter(_newAlarmFilter);
                _newAlarmFilter = null;
            }
            // The viewer is disconnected as well, so no playback stays attached after closing.
            imageViewerControl.Disconnect();
        }

        private void Control_Resize_Event(object sender, EventArgs e)
        {
            // Rescales every child from the sizes recorded by setTag to the control's current
            // size.
            autosize.setControls(this, 0);
        }

        private void HideSelectCameraArea()
        {
            // Nodes are cleared on every hide, so each opening rebuilds the tree from the current
            // camera list.
            SelectCameraTreeView.Nodes.Clear();
            SourceSelectPanel.Hide();
        }

        // 快速筛选: 0 All, 1 Readed, 2 Unread
        private int fnGetQuickFilterIndex()
        {
            // Unread is checked before Readed. If neither panel is Gray, All (0) is assumed.
            if (m_panelUnread.BackColor == Color.Gray)
                return 2;
            if (m_panelReaded.BackColor == Color.Gray)
                return 1;
            return 0;
        }

        /// <summary>
        /// Marks the clicked quick filter and shows its list. While a custom search is active the
        /// search results are filtered; otherwise the status labels follow the filter, because the
        /// live alarm handler reads them.
        /// </summary>
        private void fnQuickFilter(Panel panel, string szStatus, int iIndex)
        {
            // All three panels are reset before the clicked one is highlighted, so exactly one is
            // Gray afterwards.
            m_panelAll.BackColor = m_panelQuickFilter.BackColor;
            m_panelReaded.BackColor = m_panelQuickFilter.BackColor;
            m_panelUnread.BackColor = m_panelQuickFilter.BackColor;
            panel.BackColor = Color.Gray;
            m_bRightTab = false;
            if (m_labelFilterStatus1.Text == "Custom Search")
            {
                // Inside a custom search, event results ignore the quick filter (index 0 is
                // passed) while alarm results use it. A first argument of 1 works on the search
                // results and 0 on the full list.
                if (m_iSearchAlarmOrEvent == 1)
                    fnParseFilterEvents(1, 0);
                else
                    fnParseFilterAlarms(1, iIndex);
                return;
            }
            // Outside a search both status labels take the filter's name, and the full alarm list
            // is filtered.
            m_labelFilterStatus1.Text = szStatus;
            m_labelFilterStatus2.Text = szStatus;
            fnParseFilterAlarms(0, iIndex);
        }

        private void alarmAll_Click(object sender, EventArgs e)
        {
            fnQuickFilter(m_panelAll, "No filter", 0);
        }

        private void alarmRead_Click(object sender, EventArgs e)
        {
            fnQuickFilter(m_panelReaded, "Readed", 1);
        }

        private void alarmUnread_Click(object sender, EventArgs e)
        {
            fnQuickFilter(m_panelUnread, "Unread", 2);
        }

        private void arrowRight_Click(object sender, EventArgs e)
        {
            // Paging forward uses the search results while a custom search is active, with the
            // quick filter read back from the panel colours.
            fnGetRightRangeAlarm(m_labelFilterStatus1.Text == "Custom Search" ? 1 : 0, fnGetQuickFilterIndex());
        }

        /// <summary>
        /// Pages back 100 rows: the start goes back two pages and the right-page helper moves it
        /// one page forward again, rebuilding the grid and the range labels.
        /// </summary>
        private void arrowLeft_Click(object sender, EventArgs e)
        {
            // From the first page, where the start is at most 100, there is nothing to go back to.
            if (m_iCurrentNum <= 100)
            {
                return;
            }
            m_iCurrentNum = m_iCurrentNum - 200;
            m_bRightTab = false;
            fnGetRightRangeAlarm(m_labelFilterStatus1.Text == "Custom Search" ? 1 : 0, fnGetQuickFilterIndex());
            // The left arrows are hidden only when paging back leaves the start at 1, the first
            // page.
            if (m_iCurrentNum == 1)
            {
                m_unFilterPicLeft.Visible = false;
                m_filterpicleft.Visible = false;
            }
        }

        // 来源摄像头选择
        private void m_szSourceFilter_Click(object sender, EventArgs e)
        {
            // A second click on the source field closes the picker without changing the selection.
            if (SourceSelectPanel.Visible)
            {
                HideSelectCameraArea();
                return;
            }
            // A null camera list is treated as empty. Nodes are named after cameras, and a node is
            // ticked if a camera with that name is already selected.
            List<Item> cameras = MilestoneDataInteraction.GetInstance().GetCameras() ?? new List<Item>();
            // BeginUpdate and EndUpdate hold back redrawing while the nodes are added.
            SelectCameraTreeView.BeginUpdate();
            foreach (Item camera in cameras)
            {
                TreeNode node = new TreeNode(camera.Name);
                node.Name = camera.Name;
                node.Tag = NodeType.Camera;
                node.Checked = m_lstSelectedCamera.Exists(s => s.Name == camera.Name);
                SelectCameraTreeView.Nodes.Add(node);
            }
            SelectCameraTreeView.EndUpdate();
            SourceSelectPanel.Show();
            SourceSelectPanel.BringToFront();
        }

        private void SourceSelectBtn_Click(object sender, EventArgs e)
        {
            List<Item> cameras = MilestoneDataInteraction.GetInstance().GetCameras() ?? new List<Item>();
            // The selection is rebuilt from the ticked Camera nodes by name, so several cameras
            // with the same name are all selected together.
            m_lstSelectedCamera = cameras.FindAll(camera => SelectCameraTreeView.Nodes.Cast<TreeNode>().Any(
                node => node.Checked && (NodeType)node.Tag == NodeType.Camera && node.Name == camera.Name));
            // The field shows the chosen names joined by commas; with nothing ticked it is empty.
            m_szSourceFilter.Text = string.Join(",", m_lstSelectedCamera.Select(camera => camera.Name));
            HideSelectCameraArea();
        }

        /// <summary>
        /// Asks the alarm client for the alarms (search type Match) or events (NoMatch, All) in
        /// the chosen time range from one source, then keeps those whose description matches the
        /// plate, vehicle colour and "No Plate Number" fields of the filter form.
        /// </summary>
        private Alarms_Events_List Search_Click(string sourceName)
        {
            // Bounds are strict and given in UTC: Timestamp must be greater than From and less
            // than End. A bound whose box is unchecked is left out.
            List<Condition> conditions = new List<Condition>();
            if (m_dataTimeFrom.Checked)
                conditions.Add(new Condition() { Operator = Operator.GreaterThan, Target = Target.Timestamp, Value = m_dataTimeFrom.Value.ToUniversalTime() });
            if (m_dataTimeEnd.Checked)
                conditions.Add(new Condition() { Operator = Operator.LessThan, Target = Target.Timestamp, Value = m_dataTimeEnd.Value.ToUniversalTime() });
            // An empty source name adds no source condition, so every source is searched.
            if (sourceName != "")
                conditions.Add(new Condition() { Operator = Operator.Equals, Target = Target.SourceName, Value = sourceName });
            OrderBy[] orders = new OrderBy[] { new OrderBy() { Order = Order.Descending, Target = Target.Timestamp } };

            Alarms_Events_List result = new Alarms_Events_List();
            try
            {
                if (m_iSearchAlarmOrEvent == 0)
                {
                    // The list is cleared before getFilterANPRAlarmFromService fills it, so
                    // results of an earlier search do not remain.
                    alarmsListFilterTimeAll.Clear();
                    getFilterANPRAlarmFromService(alarmClient.GetAlarmLines(0, Int32.MaxValue, new AlarmFilter() { Conditions = conditions.ToArray(), Orders = orders }));
                    result.alarmsListBeforeFilter = alarmsListFilterTimeAll.FindAll(a => fnMatchSearch(a.Description));
                }
                else
                {
                    // The ";" prefix lets a Name entry at the very start of the tag be found too.
                    // Search type 1 drops tags that have Name; every other type keeps them.
                    EventLine[] events = alarmClient.GetEventLines(0, Int32.MaxValue, new EventFilter() { Conditions = conditions.ToArray(), Orders = orders });
                    // NoMatch keeps the plate reads that matched no list (no Name entry).
                    result.eventsListBeforeFilter = events.Where(ev => fnMatchSearch(ev.CustomTag)
                        && (m_comboSearchType.SelectedIndex != 1 || !(";" + ev.CustomTag).Contains(";Name:"))).ToList();
                }
            }
            catch
            {
                // Any failure returns null instead of an empty result, so callers have to check
                // for null.
                return null;
            }
            return result;
        }

        private bool fnMatchSearch(string description)
        {
            Dictionary<string, string> dic;
            try
            {
                // Same pair parsing as elsewhere; a description that cannot be parsed is not a
                // match.
                dic = description.TrimEnd(';').Split(';').ToDictionary(s => s.Split(':')[0], s => s.Split(':')[1]);
            }
            catch
            {
                return false;
            }
            string szPlate = dic.ContainsKey("PlateNumber") ? dic["PlateNumber"] : "";
            // With "No Plate Number" checked, only records with a missing or empty plate pass.
            if (m_checkPlate.Checked && szPlate != "")
                return false;
            // The plate filter is a case-insensitive substring: "ab1" matches "XAB12".
            if (m_szPlateNumberFilter.Text != "" && szPlate.IndexOf(m_szPlateNumberFilter.Text, StringComparison.OrdinalIgnoreCase) < 0)
                return false;
            if (m_comboColor.SelectedIndex != -1)
            {
                // Same codes as the colour combo: index + 1, the last item (other color) is 255.
                int iColor = m_comboColor.SelectedIndex == 14 ? 255 : m_comboColor.SelectedIndex + 1;
                // A record without a Color entry fails any colour filter. Selecting item 2
                // requires Color "3", and item 14 requires "255".
                if (!dic.ContainsKey("Color") || dic["Color"] != iColor.ToString())
                    return false;
            }
            return true;
        }

        // 车辆颜色: the codes of the colour combo, 1..14 and 255 for other color
        private string fnParseVehicleColor(string code)
        {
            int iCode;
            // "3" gives item 2 and "255" gives item 14, while "0", "15" or "x" give "unknown". The
            // combo must have at least 15 items.
            if (!int.TryParse(code, out iCode) || iCode < 1 || (iCode > 14 && iCode != 255))
                return "unknown";
            return m_comboColor.Items[iCode == 255 ? 14 : iCode - 1].ToString();
        }

        // 车辆类型
        private string fnParseVehicleType(string code)
        {
            // Codes are compared as strings, so "01" or " 1" give "unknown".
            switch (code)
            {
                case "1": return "car";
                case "2": return "bus";
                case "3": return "truck";
                case "4": return "van";
                case "5": return "motorcycle";
                case "255": return "other type";
                default: return "unknown";
            }
        }

        // 车牌颜色
        private string fnParsePlateColor(string code)
        {
            // Plate colours use their own code list; as with vehicle type, 255 means other and
            // anything unlisted gives "unknown".
            switch (code)
            {
                case "1": return "blue";
                case "2": return "yellow";
                case "3": return "white";
                case "4": return "black";
                case "5": return "green";
                case "255": return "other color";
                default: return "unknown";
            }
        }
    }

}
