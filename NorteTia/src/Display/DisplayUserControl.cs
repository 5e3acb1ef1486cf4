/*
 * Shows people counting for the cameras selected in the side panel, in two panels that
 * fnHandleTabChangedEvent switches between. A conditions change fetches today's events from the
 * service, rebuilds the per-minute realtime curve from per-camera slots, resets the report state
 * and sends one report request per camera. Alarm messages then replace one camera's slot, re-sum
 * all slots and append a realtime point. Report replies are parsed into a list per camera, keyed
 * by camera position, and the history chart, the table and its export copy are rebuilt from them.
 * The two message callbacks move onto the UI thread, and all three handlers hold m_csLock.
 */
using Chat.Client;
using NorteTia.Conditions;
using NorteTia.Data;
using NorteTia.Excel;
using NorteTia.Tab;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Proxy.Alarm;

namespace NorteTia.Display
{
    //need to subclass this control type in order to get a user controllable control in the view
    // Inherit from ViewItemUserControl rather than UserControl
    public class DisplayUserControl : ViewItemUserControl
    {
        #region  fields
        /// <summary>
        /// Bucket width in minutes for the intraday curve.
        /// </summary>
        private const int m_iInterval = 1;
        /// <summary>
        /// Both InitRealtimeChart and RealtimeUpdateHistoryData name the realtime series with this,
        /// so the legend text stays the same when the series is rebuilt.
        /// </summary>
        private const string m_szSeriesName = "Number of Entered People";
        /// <summary>
        /// One event list per entry returned by the service, paired by index with the slots in
        /// m_lststruCurPeopleCountingDateTemp.
        /// </summary>
        private List<List<EventLine>> m_lstIntradayEvent = new List<List<EventLine>>();
        /// <summary>
        /// Rebuilt by CountPerMinuteData on each conditions change, with one entry per bucket
        /// holding the summed totals of all slots at that bucket's start time.
        /// RealtimeUpdateHistoryData turns every entry into a chart point.
        /// </summary>
        private List<PeopleCountingData> m_lstIntradayPerMinuteDate = new List<PeopleCountingData>();
        /// <summary>
        /// The totals shown on the realtime labels and plotted as the newest point.
        /// CountPerMinuteData leaves the last bucket here, and each alarm then overwrites the
        /// counts with the sum of all slots.
        /// </summary>
        private PeopleCountingData m_struCurPeopleCountingDate = new PeopleCountingData();
        /// <summary>
        /// Holds the latest counts per camera slot; the realtime totals are always the sum over
        /// every slot.
        /// </summary>
        private List<PeopleCountingData> m_lststruCurPeopleCountingDateTemp = new List<PeopleCountingData>();  
        // Lock object guarding the counting data
        private object m_csLock = new object();
        /// <summary>
        /// Last conditions received from the side panel. It supplies the camera list, the report
        /// type, the action type and the reference time. The alarm callback checks
        /// lstSelectedCamera for null. SendIsapiRequest, ParseXML and the table builder iterate it
        /// directly, so they expect conditions to have been set first.
        /// </summary>
        private SCWorkSpaceSidePanelUserControl.ConditionsParam m_struCurConditions = new SCWorkSpaceSidePanelUserControl.ConditionsParam();
        /// <summary>
        /// Holds one DataMap per camera that has answered, and iIndex is that camera's position in
        /// m_struCurConditions.lstSelectedCamera. Cleared whenever the conditions change.
        /// </summary>
        private List<DataMap> m_lstAllCameraPeopleCountingData = new List<DataMap>();

        /// <summary>
        /// Dispose releases this container when disposing.
        /// </summary>
        private IContainer historyComponents;
        private IContainer components;
        /// <summary>
        /// RealtimePanel and HistoryPanel both fill the control. DisplayRealtime and DisplayHistory
        /// show one and hide the other.
        /// </summary>
        private System.Windows.Forms.Panel RealtimePanel;
        private System.Windows.Forms.Panel HistoryPanel;
        private System.Windows.Forms.DataVisualization.Charting.Chart RealtimeChart;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Caption only. ChangePeopleEnteredLabelFontSize refits its font, and EnterLabel next to
        /// it carries the number.
        /// </summary>
        private System.Windows.Forms.Label PeopleEnteredLabel;
        /// <summary>
        /// EnterLabel, StayLabel and ExitLabel hold the numbers written by RealtimeUpdateAlarmDate
        /// and RealtimeUpdateHistoryData.
        /// </summary>
        private System.Windows.Forms.Label EnterLabel;
        private System.Windows.Forms.Label StayLabel;
        private System.Windows.Forms.Label PeopleInRegionLabel;
        private System.Windows.Forms.Label ExitLabel;
        private System.Windows.Forms.Label PeopleExitedLabel;
        private System.Windows.Forms.DataVisualization.Charting.Chart HistoryChart;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Its click handler exports m_objDataTable, which historyUpdateExeclList fills with the
        /// same cells as ReportlistView.
        /// </summary>
        private System.Windows.Forms.Button ExportButton;
        /// <summary>
        /// Rebuilt column by column together with m_objDataTable, and cleared by
        /// CleanHistoryChartAndExecl.
        /// </summary>
        private System.Windows.Forms.ListView ReportlistView;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel RealtimeTitleTableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;

        /// <summary>
        /// The history series, and the history tooltip text, take their name from this constant or
        /// the next one, depending on the action type.
        /// </summary>
        private const string m_szEnterName = "People Entered";
        private const string m_szExitName = "People Exited";
        /// <summary>
        /// Starts at the enum's default value, while the constructor already shows the realtime
        /// panel. A first tab event carrying that default value is therefore ignored by
        /// fnHandleTabChangedEvent.
        /// </summary>
        private NorteTiaWorkSpaceToolbarPluginInstance.CurrentTab m_enumCurTab; //decide if this view item is displaying report data or realtime data

        /// <summary>
        /// Number of rows and chart points for the current report type (24, 7, 31 or 12). Set only
        /// by ChangeChartX.
        /// </summary>
        private int m_iTimeSpanNum;   //time span number for data
        /// <summary>
        /// A value type. An element of a list of these can't be changed in place through the
        /// indexer, so the code builds a new value and assigns the whole slot.
        /// </summary>
        public struct PeopleCountingData
        {
            /// <summary>
            /// For a realtime alarm this is the camera's running entered total. For a report entry
            /// it is that span's enterCount.
            /// </summary>
            public int iEnter;
            public int iExit;
            /// <summary>
            /// Filled only from realtime tag text. ParseXML reads enterCount and exitCount only, so
            /// report entries keep 0 here.
            /// </summary>
            public int iPass;
            /// <summary>
            /// Bucket start for intraday entries or local alarm time for realtime points. Report
            /// entries leave it at the default DateTime.
            /// </summary>
            public DateTime struStartTime;
            public DateTime struEndTime;
        }
        /// <summary>
        /// Pairs a camera's position in lstSelectedCamera with its parsed reply. List.Remove on
        /// these compares field values, so the element taken from the list in the callback's loop
        /// matches itself.
        /// </summary>
        public struct DataMap
        {
            /// <summary>
            /// Position of the camera in lstSelectedCamera at the time the reply was accepted. The
            /// table uses it as the column offset, column iIndex + 1.
            /// </summary>
            public int iIndex;
            public List<PeopleCountingData> lstPeopleCountingData;
        }
        //DataTable for execl data
        private DataTable m_objDataTable = new DataTable();
        #endregion
        #region realtime view date and Charts
        /// <summary>
        /// Order matters here. Slots are resized before CountPerMinuteData indexes them, and
        /// ChangeChartX sets m_iTimeSpanNum before SendIsapiRequest, because replies are accepted
        /// or dropped against that count.
        /// </summary>
        public void fnHandleConditionsParamChangedAlarm(SCWorkSpaceSidePanelUserControl.ConditionsParam param)
        {
            // Unlike the two callbacks, this method does not switch to the UI thread, so it must
            // already run on that thread because everything below updates controls.
            lock (m_csLock)
            {
                // Every method below reads the new conditions from this field, so it has to be
                // assigned first.
                m_struCurConditions = param;

                //Obtain intraday alarm data
                m_lstIntradayEvent.Clear();
                // The returned list replaces the field, so the Clear above only empties the
                // previous list object. Its Count decides how many slots are created below.
                m_lstIntradayEvent = MilestoneDataInteraction.GetInstance().GetIntradayHistoryAlarmFromService(param.lstSelectedCamera);
                // Slots from the previous camera selection are discarded so their counts don't
                // leak into the new totals.
                m_lststruCurPeopleCountingDateTemp.Clear();
                //Not sure if the size of the list is the number of camera.So add some data to avoid exception.
                for (int i = 0; i < m_lstIntradayEvent.Count; i++)
                {
                    // New slots start at zero, so a camera adds nothing to the curve until its
                    // first tagged event today.
                    m_lststruCurPeopleCountingDateTemp.Add(new PeopleCountingData());
                }
                //Count each minute data

                CountPerMinuteData();
                // Uses the last bucket that CountPerMinuteData left in m_struCurPeopleCountingDate
                // for the label values.
                RealtimeUpdateHistoryData();

                //refresh history diaplay data
                m_lstAllCameraPeopleCountingData.Clear();
                // An unknown report type leaves m_iTimeSpanNum and the axis as they were for the
                // previous type.
                ChangeChartX(m_struCurConditions.enumReportType);
                // Removes the old report's points and table before new replies come in, so figures
                // from the previous conditions are not left on screen.
                CleanHistoryChartAndExecl();
                // Replies come back later through fnHandleMilestoneChatCallBack, one per camera,
                // and each one rebuilds the chart and the table.
                SendIsapiRequest();
            }
        }
        //Real time
        public object fnHandleMilestoneAlarmCallBack(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {   
            // Invoke blocks until the UI thread has run the handler, so this thread just returns
            // null.
            if (InvokeRequired)
            {
                // Handle the message on the UI thread
                Invoke(new MessageReceiver(fnHandleMilestoneAlarmCallBack), new object[] { message, dest, source });
                return null;
            }

            // Taken after the switch to the UI thread, so it guards the slot list against a
            // conditions change running at the same time.
            lock (m_csLock)
            {
                // The alarm's EventHeader supplies the source name used for matching, the
                // CustomTag text with the counts, and the timestamp.
                var alarm = message.Data as VideoOS.Platform.Data.Alarm;
                // Before any conditions have arrived there is no camera list, and the alarm
                // changes neither labels nor chart.
                if (m_struCurConditions.lstSelectedCamera != null)
                {
                    // i tracks the position in lstSelectedCamera and indexes
                    // m_lststruCurPeopleCountingDateTemp, so that list needs a slot for every
                    // position up to the last matching camera or the assignment throws.
                    int i = 0;
                    foreach (Item item in m_struCurConditions.lstSelectedCamera)
                    {
                        // Matching is by name, and the loop does not stop at the first hit, so
                        // every selected camera with this name takes the same alarm's values.
                        if (item.Name == alarm.EventHeader.Source.Name)
                        {
                            // Starts from zero, so a null CustomTag leaves the camera's slot at 0,
                            // 0 and 0 once it is assigned below.
                            PeopleCountingData struPeopleCountingData = new PeopleCountingData();
                            //Parsing the values of Enter, Exit, Pass from xml
                            ParsePeopleCountingData(alarm.EventHeader.CustomTag, ref struPeopleCountingData);
                            //Parsing the values of date time from xml
                            struPeopleCountingData.struStartTime = alarm.EventHeader.Timestamp.ToLocalTime();
                            // Each alarm replaces this camera's slot instead of adding to it, so
                            // alarm values are treated as the camera's running totals, and the
                            // displayed total is the sum of the latest value per camera. For
                            // example, with A=12 and B=5 the total is 17; a new alarm A=14 makes
                            // it 19, not 31.
                            m_lststruCurPeopleCountingDateTemp[i] = struPeopleCountingData;
                            // The chart point gets the time of the last matching alarm. If no
                            // camera matches, the previous time is kept and another point is added
                            // at that time.
                            m_struCurPeopleCountingDate.struStartTime = struPeopleCountingData.struStartTime;
                        }
                        // Incremented for every camera, matched or not, so i stays equal to the
                        // camera's position in the list.
                        i++;
                    }
                    //Add each camera data
                    m_struCurPeopleCountingDate.iEnter = 0;
                    m_struCurPeopleCountingDate.iPass = 0;
                    m_struCurPeopleCountingDate.iExit = 0;
                    // The sum covers every slot, including those last set by CountPerMinuteData,
                    // so cameras that have not alarmed since the conditions changed still add
                    // their intraday totals.
                    foreach (var element in m_lststruCurPeopleCountingDateTemp)
                    {
                        m_struCurPeopleCountingDate.iEnter += element.iEnter;
                        m_struCurPeopleCountingDate.iPass += element.iPass;
                        m_struCurPeopleCountingDate.iExit += element.iExit;
                    }
                    // Writes the labels from the new sum and appends one point at the alarm time,
                    // without rebuilding the series.
                    RealtimeUpdateAlarmDate();
                }
            }
            return null;
        }
        #endregion
        #region History
        /// <summary>
        /// Handles a report reply. chatData.szIp is matched against the same ObjectId string that
        /// SendIsapiRequest sent to, so replies from cameras no longer selected are dropped.
        /// </summary>
        public object fnHandleMilestoneChatCallBack(VideoOS.Platform.Messaging.Message message, FQID dest, FQID source)
        {
            // The same pattern as the alarm callback: the calling thread waits on Invoke and then
            // returns null itself.
            if (InvokeRequired)
            {
                // Handle the message on the UI thread
                Invoke(new MessageReceiver(fnHandleMilestoneChatCallBack), new object[] { message, dest, source });
                return null;
            }

            // Catches, among others, a non-numeric count from ParseXML and any failure while the
            // chart is rebuilt.
            try
            {
                lock (m_csLock)
                {
                    // A message carrying other data gives null and is ignored by the check below.
                    var chatData = message.Data as ChatData; 
                    // The chat carries every part's messages; only people counting replies are read here.
                    if (chatData == null || chatData.szType != "PeopleCounting_Response")
                    {
                        return null;
                    }
                    // ParseXML has already told the user about a failure when it returns null.
                    List<PeopleCountingData> struPeopleCountingData = ParseXML(chatData.szIp, chatData.szData);
                    // A null result means timeout, invalid XML or a non-OK status, and the report
                    // is left unchanged.
                    if (struPeopleCountingData != null)
                    {
                        // index ends at the first matching camera's position, and it is only used
                        // if a match was found.
                        int index = -1;
                        // Starts at -1 so that the first increment gives position 0 for the first
                        // camera.
                        int iCorrectIndex = -1;
                        bool containIp = false;

                        //Distinguish from which device chat data
                        foreach (Item item in m_struCurConditions.lstSelectedCamera)
                        {
                            index++;
                            // Compares the same ObjectId string that SendIsapiRequest used as the
                            // chat address for that camera.
                            if (item.FQID.ObjectId.ToString().Equals(chatData.szIp))
                            {
                                containIp = true;
                                break;
                            }
                        }
                        // Without a match iCorrectIndex stays -1, and the reply is dropped by the
                        // check below.
                        if (containIp)
                        {
                            iCorrectIndex = index;
                        }

                        // Replies with more entries than the current report type has spans are
                        // dropped. Before any conditions arrive m_iTimeSpanNum is 0, so only empty
                        // replies pass. A 31-entry monthly reply that arrives after switching to a
                        // weekly report is also dropped.
                        if (iCorrectIndex >= 0 && struPeopleCountingData.Count <= m_iTimeSpanNum)
                        {
                            // Remove-then-add keeps at most one DataMap per camera index, and a
                            // newer reply replaces the older one. The break is required because
                            // removing inside the foreach invalidates the enumerator.
                            foreach (DataMap element in m_lstAllCameraPeopleCountingData)
                            {
                                if (element.iIndex == iCorrectIndex)
                                {
                                    m_lstAllCameraPeopleCountingData.Remove(element);
                                    break;
                                }
                            }
                            // The new entry goes to the end of the list, so list order follows
                            // reply arrival. Chart and table look entries up by iIndex or sum over
                            // all of them, so that order does not matter.
                            DataMap record = new DataMap();
                            record.iIndex = iCorrectIndex;
                            record.lstPeopleCountingData = struPeopleCountingData;
                            m_lstAllCameraPeopleCountingData.Add(record);
                            // The chart is rebuilt from all stored replies, not just this one,
                            // because the chart shows sums across cameras.
                            HistoryUpdateReportData();
                            // The table is rebuilt after the chart, and from the same data.
                            historyUpdateExeclList();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures are only logged, and the current chart and table stay as they were.
                EnvironmentManager.Instance.Log("NorteTia", true, "fnHandleMilestoneChatCallBack()", exc.Message, null);
            }
            return null;
        }
        #endregion
        #region Constructor
        /// <summary>
        /// The charts must be initialised after InitializeComponent because they clear the
        /// designer's Series1.
        /// </summary>
        public DisplayUserControl()
        {
            // Creates the designer controls, including the placeholder Series1 that the two chart
            // initialisers then remove.
            InitializeComponent();
            // Registers the control for the platform's automatic theming.
            ClientControl.Instance.RegisterUIControlForAutoTheming(this);
            InitRealtimeChart();
            InitHistoryChart();
            // The realtime panel is shown first, and HistoryPanel is already hidden by the
            // designer.
            DisplayRealtime();
        }
        #endregion
        #region override method
        /// <summary>
        /// Nothing is set up here. The charts are prepared in the constructor, and data arrives
        /// through the public handlers.
        /// </summary>
        public override void Init()
        {
        }
        /// <summary>
        /// Nothing is released here. Dispose handles the component container.
        /// </summary>
        public override void Close()
        {
        }
        #endregion
        #region MyAction Methods
        /// <summary>
        /// A repeat of the current tab does nothing.
        /// </summary>
        public void fnHandleTabChangedEvent(NorteTiaWorkSpaceToolbarPluginInstance.CurrentTab enumCurTab)
        {
            // The stored tab is updated only after a switch, so a repeated value does nothing.
            if (enumCurTab == m_enumCurTab)
            {
                return;
            }
            // Any tab value other than Realtime shows the history panel.
            if (enumCurTab == NorteTiaWorkSpaceToolbarPluginInstance.CurrentTab.Realtime)
            {
                DisplayRealtime();
            }
            else
            {
                DisplayHistory();
            }
            m_enumCurTab = enumCurTab;
        }

        /// <summary>
        /// Only visibility changes here. Chart and table contents stay as they are while hidden.
        /// </summary>
        public void DisplayHistory()
        {
            RealtimePanel.Hide();
            HistoryPanel.Show();
        }
        /// <summary>
        /// Also called by the constructor, so the realtime panel is the one visible at start.
        /// </summary>
        public void DisplayRealtime()
        {
            RealtimePanel.Show();
            HistoryPanel.Hide();
        }
        #endregion
        #region RealtimeChart Methods
        private void InitRealtimeChart()
        {
            // Removes the designer's Series1, so Series[0] afterwards is the series added at the
            // end of this method.
            RealtimeChart.Series.Clear();
            // The chart area and chart use the same dark grey as the history chart and its
            // surrounding panels.
            RealtimeChart.ChartAreas[0].BackColor = Color.FromArgb(40, 40, 40);
            RealtimeChart.BackColor = Color.FromArgb(40, 40, 40);
            // Axis values are OLE Automation dates, and this format shows them as hours and
            // minutes.
            RealtimeChart.ChartAreas[0].AxisX.LabelStyle.Format = "HH:mm";
            // A time-only string parses to today's date, so the X axis spans 00:00 to 23:59 of the
            // day the control was built; each realtime update sets it again to the current day.
            RealtimeChart.ChartAreas[0].AxisX.Minimum = DateTime.Parse("00:00").ToOADate();
            RealtimeChart.ChartAreas[0].AxisX.Maximum = DateTime.Parse("23:59").ToOADate();
            RealtimeChart.ChartAreas[0].AxisX.IntervalType = DateTimeIntervalType.Hours;
            // Minute of "00:01" is 1, and with IntervalType Hours this puts an axis label every
            // hour.
            RealtimeChart.ChartAreas[0].AxisX.Interval = DateTime.Parse("00:01").Minute;

            // Y starts at 0 to 50 in steps of 5. The update methods double both values when the
            // entered total reaches the maximum.
            RealtimeChart.ChartAreas[0].AxisY.Minimum = 0;
            RealtimeChart.ChartAreas[0].AxisY.Maximum = 50;
            RealtimeChart.ChartAreas[0].AxisY.Interval = 5;

            // The series keeps the dashed line style of the designer series it replaces.
            Series series = new Series(m_szSeriesName);
            series.ChartType = SeriesChartType.Line;
            series.BorderDashStyle = ChartDashStyle.Dash;
            
            
            // A single point at midnight gives the series something to draw before any data
            // arrives.
            double[] YValues = { 0 };
            // A time-only string parses to midnight today, the left edge of the X range set above.
            DateTime[] timeValues = { DateTime.Parse("00:00:00") };
            series.Points.AddXY(timeValues[0], YValues[0]);
            // Added after its point, so the chart is drawn with one point at midnight.
            RealtimeChart.Series.Add(series);
        }
        #endregion
        #region HistoryChart Methods
        /// <summary>
        /// Sets the X range and m_iTimeSpanNum together. An unknown type leaves both at their
        /// previous values.
        /// </summary>
        private void ChangeChartX(SCWorkSpaceSidePanelUserControl.ReportType reportType)
        {
            // The report type sets both the number of spans and the X axis range in each case.
            switch (reportType)
            {
                case SCWorkSpaceSidePanelUserControl.ReportType.Day:
                    // Day axis runs from 0 to 24, so points at i + 0.5 fall in the middle of each
                    // hour.
                    HistoryChart.ChartAreas[0].AxisX.Minimum = 0;
                    HistoryChart.ChartAreas[0].AxisX.Maximum = 24;
                    HistoryChart.ChartAreas[0].AxisX.Interval = 1;
                    m_iTimeSpanNum = 24;
                    break;
                case SCWorkSpaceSidePanelUserControl.ReportType.Week:
                    // Week axis runs 0 to 7, with points at 1 to 7 for Monday to Sunday as
                    // GetItemName labels them.
                    HistoryChart.ChartAreas[0].AxisX.Minimum = 0;
                    HistoryChart.ChartAreas[0].AxisX.Maximum = 7;
                    HistoryChart.ChartAreas[0].AxisX.Interval = 1;
                    m_iTimeSpanNum = 7;
                    break;
                case SCWorkSpaceSidePanelUserControl.ReportType.Month:
                    // Month always gets 31 spans and 31 rows, whatever the month's real length.
                    HistoryChart.ChartAreas[0].AxisX.Minimum = 0;
                    HistoryChart.ChartAreas[0].AxisX.Maximum = 31;
                    HistoryChart.ChartAreas[0].AxisX.Interval = 1;
                    m_iTimeSpanNum = 31;
                    break;
                case SCWorkSpaceSidePanelUserControl.ReportType.Year:
                    // Year axis runs 0 to 12, with points at 1 to 12 for January to December.
                    HistoryChart.ChartAreas[0].AxisX.Minimum = 0;
                    HistoryChart.ChartAreas[0].AxisX.Maximum = 12;
                    HistoryChart.ChartAreas[0].AxisX.Interval = 1;
                    m_iTimeSpanNum = 12;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts in the day layout with a placeholder point. HistoryUpdateReportData replaces this
        /// series once data arrives.
        /// </summary>
        private void InitHistoryChart()
        {
            // These history controls get the same dark grey as the charts.
            label5.BackColor = Color.FromArgb(40, 40, 40);
            panel1.BackColor = Color.FromArgb(40, 40, 40);
            tableLayoutPanel2.BackColor = Color.FromArgb(40, 40, 40);
            
            // Removes the designer's Series1 so the history chart starts with only the series
            // added below.
            HistoryChart.Series.Clear();
            HistoryChart.BackColor = Color.FromArgb(40, 40, 40);
            HistoryChart.ChartAreas[0].BackColor = Color.FromArgb(40, 40, 40);

                System.Windows.Forms.DataVisualization.Charting.Series series = new Series(m_szEnterName);
                series.ChartType = SeriesChartType.Line;
                series.BorderDashStyle = ChartDashStyle.Dash;

                // Matches the Day layout of ChangeChartX, but m_iTimeSpanNum stays 0 until
                // ChangeChartX runs for the first conditions.
                HistoryChart.ChartAreas[0].AxisX.Minimum = 0;
                HistoryChart.ChartAreas[0].AxisX.Maximum = 24;
                HistoryChart.ChartAreas[0].AxisX.Interval = 1;


                // Y starts at 0 to 50 in steps of 5. HistoryUpdateReportData resets to these
                // values and doubles from there.
                HistoryChart.ChartAreas[0].AxisY.Minimum = 0;
                HistoryChart.ChartAreas[0].AxisY.Maximum = 50;
                HistoryChart.ChartAreas[0].AxisY.Interval = 5;
                // Placeholder point at the origin, so the empty chart still draws a series.
                series.Points.AddXY(0, 0);
                HistoryChart.Series.Add(series);
        }
        #endregion
        #region Help Methods
        /// <summary>
        /// Appends one point instead of rebuilding the series. The Y axis doubles until it exceeds
        /// the entered total; for example, 120 takes the maximum 50→100→200 and the interval
        /// 5→10→20.
        /// </summary>
        private void RealtimeUpdateAlarmDate()
        {
            // Labels show the sum of all camera slots, not per-camera values.
            EnterLabel.Text = m_struCurPeopleCountingDate.iEnter.ToString();
            ExitLabel.Text = m_struCurPeopleCountingDate.iExit.ToString();
            // People in region is entered minus exited, so it goes negative when exits outnumber
            // entries.
            StayLabel.Text = (m_struCurPeopleCountingDate.iEnter - m_struCurPeopleCountingDate.iExit).ToString();
            // Only the entered total drives the scale, because only entered counts are plotted.
            while (m_struCurPeopleCountingDate.iEnter >= RealtimeChart.ChartAreas[0].AxisY.Maximum)
            {
                RealtimeChart.ChartAreas[0].AxisY.Maximum *= 2;
                RealtimeChart.ChartAreas[0].AxisY.Interval *= 2;
            }
            // X bounds are set again to today's date on every alarm. After midnight the axis moves
            // to the new day, and points with yesterday's times fall left of the visible range.
            RealtimeChart.ChartAreas[0].AxisX.Minimum = DateTime.Parse("00:00").ToOADate();
            RealtimeChart.ChartAreas[0].AxisX.Maximum = DateTime.Parse("23:59").ToOADate();
            // A DateTime X value is stored as its OLE Automation date, the same scale as the axis
            // bounds above.
            RealtimeChart.Series[0].Points.AddXY(m_struCurPeopleCountingDate.struStartTime, m_struCurPeopleCountingDate.iEnter);
        }

        /// <summary>
        /// The Y axis is reset to 50/5 before doubling, so a smaller total after a conditions
        /// change shrinks the scale again.
        /// </summary>
        private void RealtimeUpdateHistoryData()
        {
            // The labels come from the last bucket that CountPerMinuteData computed, which is the
            // sum of all slots at that minute.
            EnterLabel.Text = m_struCurPeopleCountingDate.iEnter.ToString();
            ExitLabel.Text = m_struCurPeopleCountingDate.iExit.ToString();
            StayLabel.Text = (m_struCurPeopleCountingDate.iEnter - m_struCurPeopleCountingDate.iExit).ToString();
            // The designer series is replaced by a new one, and RealtimeUpdateAlarmDate appends to
            // Series[0], which is the series added below.
            RealtimeChart.Series.Clear();
            // The X range is set again here as well, so a conditions change on a new day moves the
            // axis to that day.
            RealtimeChart.ChartAreas[0].AxisX.Minimum = DateTime.Parse("00:00").ToOADate();
            RealtimeChart.ChartAreas[0].AxisX.Maximum = DateTime.Parse("23:59").ToOADate();
            RealtimeChart.ChartAreas[0].AxisY.Maximum = 50;
            RealtimeChart.ChartAreas[0].AxisY.Interval = 5;
            // The scale only reflects the latest total, which is also the curve's last point.
            // Earlier buckets carry forward running totals, so they are not larger unless a
            // camera's count went down.
            while (m_struCurPeopleCountingDate.iEnter >= RealtimeChart.ChartAreas[0].AxisY.Maximum)
            {
                RealtimeChart.ChartAreas[0].AxisY.Maximum *= 2;
                RealtimeChart.ChartAreas[0].AxisY.Interval *= 2;
            }
            // A new series replaces the cleared one, and it keeps the same name and style as in
            // InitRealtimeChart.
            Series series = new Series(m_szSeriesName);
            series.ChartType = SeriesChartType.Line;
            series.BorderDashStyle = ChartDashStyle.Dash;
            // One point per bucket, so a full day gives up to 1440 points plotted at their bucket
            // start.
            foreach(var element in m_lstIntradayPerMinuteDate)
            {
                series.Points.AddXY(element.struStartTime, element.iEnter);
            }
            // This becomes Series[0], which RealtimeUpdateAlarmDate appends to afterwards.
            RealtimeChart.Series.Add(series);
        }

        /// <summary>
        /// The list view and m_objDataTable are rebuilt together so that Export writes what is on
        /// screen. Column 0 is Time, and column i+1 is camera i in lstSelectedCamera order.
        /// </summary>
        private void historyUpdateExeclList()
        {
            // A failure leaves the table partly built and is only logged.
            try
            {
                //clear ExeclList and DataTable
                ReportlistView.Columns.Clear();
                ReportlistView.Items.Clear();
                m_objDataTable.Clear();
                // DataTable.Clear removes rows only. This line is what removes the previous camera
                // columns.
                m_objDataTable.Columns.Clear();
                m_objDataTable.Rows.Clear();
                // Column 0 is the time label in both the list view and the DataTable.
                ColumnHeader header = new ColumnHeader();
                header.Text = "Time";
                header.Width = 100;
                ReportlistView.Columns.Add(header);
                DataColumn column = new DataColumn();
                column.ColumnName = "Time";
                m_objDataTable.Columns.Add(column);

                //Add time head and data table time colum
                foreach (Item item in m_struCurConditions.lstSelectedCamera)
                {
                    // One column per selected camera in list order, whether or not it has answered
                    // yet.
                    header = new ColumnHeader();
                    header.Text = item.Name;
                    header.Width = 200;
                    ReportlistView.Columns.Add(header);
                    column = new DataColumn();
                    // DataTable rejects a duplicate column name, so two selected cameras with the
                    // same name end in the catch below with the table only partly built.
                    column.ColumnName = item.Name;
                    m_objDataTable.Columns.Add(column);
                }

                // No rows appear until at least one camera has answered.
                if (m_lstAllCameraPeopleCountingData.Count > 0)
                {
                    // The row count comes from the report type, not from reply lengths. A weekly
                    // report gets 7 rows even if a reply has fewer entries.
                    for (int i_span = 0; i_span < m_iTimeSpanNum; i_span++)
                    {
                        // GetItemName is 1-based, so span 0 is labelled with row 1, for example
                        // "00:00-01:00" for a daily report.
                        ListViewItem item = new ListViewItem(GetItemName(i_span+1));
                        DataRow dr = m_objDataTable.NewRow();
                        dr[0] = GetItemName(i_span + 1);
                        // The loop position is the camera's index and matches DataMap.iIndex. For
                        // example, if camera 0 answered [3,5] and camera 1 has not answered, row 1
                        // holds "3" and "" and row 2 holds "5" and "".
                        for (int i_ins = 0; i_ins < m_struCurConditions.lstSelectedCamera.Count; i_ins ++)
                        {
                            // A cell stays empty when its camera hasn't answered or its reply is
                            // shorter than this span. At most one value is appended, because each
                            // index has only one DataMap.
                            string szData = "";
                            foreach (DataMap element in m_lstAllCameraPeopleCountingData)
                            {
                                if((element.iIndex == i_ins) && (element.lstPeopleCountingData.Count > i_span))
                                {
                                    // The action type picks enterCount or exitCount values, the
                                    // same choice the chart makes.
                                    if (m_struCurConditions.enumActionType == SCWorkSpaceSidePanelUserControl.ActionType.Enter)
                                    {
                                        szData += element.lstPeopleCountingData[i_span].iEnter;
                                    }
                                    else
                                    {
                                        szData += element.lstPeopleCountingData[i_span].iExit;
                                    }
                                }
                            }
                            // The same string goes into the list view and the DataTable, so the
                            // export matches the screen.
                            item.SubItems.Add(szData);
                            dr[i_ins + 1] = szData;
                        }

                        ReportlistView.Items.Add(item);
                        m_objDataTable.Rows.Add(dr);
                    }
                }
            }
            catch (Exception exl)
            {
                // The message is logged under the method name, and the list view keeps whatever
                // columns and rows were added before the failure.
                EnvironmentManager.Instance.Log("NorteTia", true, "historyUpdateExeclList()", exl.Message, null);
            }
        }

        /// <summary>
        /// iRowNum is 1-based. A number outside the report type's range gives a single space. The
        /// last day row ends at 23:59.
        /// </summary>
        private string GetItemName(int iRowNum)
        {
            // The labels depend on the current report type, so after a type change the rows are
            // labelled for the new type.
            switch (m_struCurConditions.enumReportType)
            {
                case SCWorkSpaceSidePanelUserControl.ReportType.Day:
                    switch (iRowNum)
                    {
                        case 1:
                            return "00:00-01:00";
                        case 2:
                            return "01:00-02:00";
                        case 3:
                            return "02:00-03:00";
                        case 4:
                            return "03:00-04:00";
                        case 5:
                            return "04:00-05:00";
                        case 6:
                            return "05:00-06:00";
                        case 7:
                            return "06:00-07:00";
                        case 8:
                            return "07:00-08:00";
                        case 9:
                            return "08:00-09:00";
                        case 10:
                            return "09:00-10:00";
                        case 11:
                            return "10:00-11:00";
                        case 12:
                            return "11:00-12:00";
                        case 13:
                            return "12:00-13:00";
                        case 14:
                            return "13:00-14:00";
                        case 15:
                            return "14:00-15:00";
                        case 16:
                            return "15:00-16:00";
                        case 17:
                            return "16:00-17:00";
                        case 18:
                            return "17:00-18:00";
                        case 19:
                            return "18:00-19:00";
                        case 20:
                            return "19:00-20:00";
                        case 21:
                            return "20:00-21:00";
                        case 22:
                            return "21:00-22:00";
                        case 23:
                            return "22:00-23:00";
                        case 24:
                            return "23:00-23:59";
                        default:
                            return " ";
                    }
                case SCWorkSpaceSidePanelUserControl.ReportType.Week:
                    switch (iRowNum)
                    {
                        // Week rows start on Monday: row 1 is Monday and row 7 is Sunday.
                        case 1:
                            return "Monday";
                        case 2:
                            return "Tuesday";
                        case 3:
                            return "Wednesday";
                        case 4:
                            return "Thursday";
                        case 5:
                            return "Friday";
                        case 6:
                            return "Saturday";
                        case 7:
                            return "Sunday";
                        default:
                            return " ";
                    }
                case SCWorkSpaceSidePanelUserControl.ReportType.Month:
                    switch (iRowNum)
                    {
                        case 1:
                            return "1 st";
                        case 2:
                            return "2 st";
                        case 3:
                            return "3 st";
                        case 4:
                            return "4 st";
                        case 5:
                            return "5 st";
                        case 6:
                            return "6 st";
                        case 7:
                            return "7 st";
                        case 8:
                            return "8 st";
                        case 9:
                            return "9 st";
                        case 10:
                            return "10 st";
                        case 11:
                            return "11 st";
                        case 12:
                            return "12 st";
                        case 13:
                            return "13 st";
                        case 14:
                            return "14 st";
                        case 15:
                            return "15 st";
                        case 16:
                            return "16 st";
                        case 17:
                            return "17 st";
                        case 18:
                            return "18 st";
                        case 19:
                            return "19 st";
                        case 20:
                            return "20 st";
                        case 21:
                            return "21 st";
                        case 22:
                            return "22 st";
                        case 23:
                            return "23 st";
                        case 24:
                            return "24 st";
                        case 25:
                            return "25 st";
                        case 26:
                            return "26 st";
                        case 27:
                            return "27 st";
                        case 28:
                            return "28 st";
                        case 29:
                            return "29 st";
                        case 30:
                            return "30 st";
                        case 31:
                            return "31 st";
                        default:
                            return " ";
                    }
                case SCWorkSpaceSidePanelUserControl.ReportType.Year:
                    switch(iRowNum)
                    {
                        // Row 1 is January and row 12 is December.
                        case 1:
                            return "January";
                        case 2:
                            return "February";
                        case 3:
                            return "March";
                        case 4:
                            return "April";
                        case 5:
                            return "May";
                        case 6:
                            return "June";
                        case 7:
                            return "July";
                        case 8:
                            return "August";
                        case 9:
                            return "September";
                        case 10:
                            return "October";
                        case 11:
                            return "November";
                        case 12:
                            return "December";
                        default:
                            return " ";
                    }
                // A report type outside the four cases gives a blank label for every row.
                default:
                    return " ";
            }
        }

        /// <summary>
        /// Series[0] is the series left by InitHistoryChart or by the last HistoryUpdateReportData.
        /// The placeholder point keeps the cleared chart drawable.
        /// </summary>
        private void CleanHistoryChartAndExecl()
        {
            // Clears only the points of the current Series[0] and keeps the series with its name.
            HistoryChart.Series[0].Points.Clear();
            // Resets the scale that earlier doubling may have enlarged.
            HistoryChart.ChartAreas[0].AxisY.Maximum = 50;
            HistoryChart.ChartAreas[0].AxisY.Interval = 5;
            HistoryChart.Series[0].Points.AddXY(0, 0);

            // Columns are removed too, so the table stays empty, with no headers, until the first
            // reply is tabulated.
            ReportlistView.Columns.Clear();
            ReportlistView.Items.Clear();
            m_objDataTable.Clear();
            m_objDataTable.Columns.Clear();
            m_objDataTable.Rows.Clear();

        }

        /// <summary>
        /// Sums the selected action across all cameras per span. For example, A=[3,5] and B=[2]
        /// give 5 for the first span and 5 for the second, because shorter lists add nothing to
        /// later spans.
        /// </summary>
        private void HistoryUpdateReportData()
        {
            // The whole series is rebuilt on each reply, because a reply from one camera changes
            // the sums shown for every span.
            HistoryChart.Series.Clear();
            HistoryChart.ChartAreas[0].AxisY.Maximum = 50;
            HistoryChart.ChartAreas[0].AxisY.Interval = 5;

            // The series name follows the action type, and the history tooltip uses the same
            // constant.
            string szSeriesName = "";

            if (m_struCurConditions.enumActionType == SCWorkSpaceSidePanelUserControl.ActionType.Enter)
            {
                szSeriesName = m_szEnterName;
            }
            else
            {
                szSeriesName = m_szExitName;
            }

            Series series = new Series(szSeriesName);
            series.ChartType = SeriesChartType.Line;
            series.BorderDashStyle = ChartDashStyle.Dash;

            // One point per span of the report type. Replies shorter than that simply add nothing
            // to the later spans.
            for (int i_span = 0; i_span < m_iTimeSpanNum; i_span ++)
            {
                // Checked inside the loop. With no stored replies the method returns before adding
                // its series, which leaves the chart with none.
                if (m_lstAllCameraPeopleCountingData.Count == 0)
                {
                    return;
                }
                // Starts at zero for each span, so a span that no camera reported gets a point at
                // 0.
                int iSumData = 0;
                foreach (DataMap element_outside in m_lstAllCameraPeopleCountingData)
                {
                    if (element_outside.lstPeopleCountingData.Count > i_span)
                    {
                        if (m_struCurConditions.enumActionType == SCWorkSpaceSidePanelUserControl.ActionType.Enter)
                        {
                            iSumData += element_outside.lstPeopleCountingData[i_span].iEnter;
                        }
                        else
                        {
                            iSumData += element_outside.lstPeopleCountingData[i_span].iExit;
                        }
                    }
                }

                // The scale only grows within one pass. For example, sums 30, 60 and 45 reach 60 ≥
                // 50, giving a maximum of 100 and an interval of 10.
                while (iSumData >= HistoryChart.ChartAreas[0].AxisY.Maximum)
                {
                    HistoryChart.ChartAreas[0].AxisY.Maximum *= 2;
                    HistoryChart.ChartAreas[0].AxisY.Interval *= 2;
                }

                // A report type outside the four cases adds no points, but the empty series is
                // still added after the loop.
                switch (m_struCurConditions.enumReportType)
                {
                    case SCWorkSpaceSidePanelUserControl.ReportType.Day:
                        // Day points sit at the middle of each hour between ticks 0..24. Week,
                        // month and year points sit on ticks 1..N of an axis running from 0 to N.
                        series.Points.AddXY(i_span + 0.5, iSumData);
                        break;
                    case SCWorkSpaceSidePanelUserControl.ReportType.Week:
                        // Week, month and year use whole tick positions, so span 0 sits at x = 1.
                        series.Points.AddXY(i_span + 1, iSumData);
                        break;
                    case SCWorkSpaceSidePanelUserControl.ReportType.Month:
                        series.Points.AddXY(i_span + 1, iSumData);
                        break;
                    case SCWorkSpaceSidePanelUserControl.ReportType.Year:
                        series.Points.AddXY(i_span + 1, iSumData);
                        break;
                    default:
                        break;
                }
            }
            // Added once all spans are summed, so the chart shows the complete series in one step.
            HistoryChart.Series.Add(series);
        }
        #endregion

        #region Count each minute real time data
        /// <summary>
        /// Rebuilds today's per-minute curve, one bucket per m_iInterval minutes from local
        /// midnight up to, but not including, the first bucket starting at or after now. For
        /// example, at 00:03:30 it makes buckets 00:00, 00:01, 00:02 and 00:03. A full day gives up
        /// to 1440 buckets, and each one scans every event of every camera.
        /// </summary>
        private void CountPerMinuteData()
        {
            // Rebuilt from scratch on each call, using the event lists already fetched for the
            // current cameras.
            m_lstIntradayPerMinuteDate.Clear();
            // If no bucket is made, for example when now equals midnight, these zeros are what the
            // labels show.
            m_struCurPeopleCountingDate.iEnter = 0;
            m_struCurPeopleCountingDate.iExit = 0;
            m_struCurPeopleCountingDate.iPass = 0;
            // Today is local midnight, and every bucket boundary is derived from it.
            DateTime todayTime = DateTime.Today;
            DateTime nowTime = DateTime.Now;
            DateTime startTime = todayTime;
            // The first bucket is midnight up to, but not including, midnight plus m_iInterval
            // minutes.
            DateTime endTime = startTime.AddMinutes(m_iInterval);
            // The loop condition uses the bucket start, so the current minute's bucket is made
            // even though it is still in progress.
            while (DateTime.Compare(startTime, nowTime) < 0)
            {
                // Totals are recomputed from all slots for every bucket, not accumulated across
                // buckets.
                m_struCurPeopleCountingDate.iEnter = 0;
                m_struCurPeopleCountingDate.iExit = 0;
                m_struCurPeopleCountingDate.iPass = 0;

                // A camera with no tagged event in a bucket keeps its slot value from the previous
                // bucket, so the curve carries running totals forward instead of dropping to zero.
                // Requires m_lststruCurPeopleCountingDateTemp to have at least as many slots as
                // m_lstIntradayEvent has lists.
                for (int index = 0; index < m_lstIntradayEvent.Count; index++)
                {
                    // For example, with camera events at 00:00:20 tagged Enter:2 and at 00:02:10
                    // tagged Enter:5, the buckets at 00:03:30 give 2, 2, 5 and 5.
                    List<EventLine> eventLine = m_lstIntradayEvent[index];
                    foreach (var obj in eventLine)
                    {
                        // Timestamps are converted to local time because the bucket bounds come
                        // from DateTime.Today and DateTime.Now, which are local.
                        if (DateTime.Compare(startTime, obj.Timestamp.ToLocalTime()) <= 0)
                        {
                            // The bucket is half-open, so an event exactly at endTime counts in
                            // the next bucket. An event without tag text is skipped, and the
                            // search goes on.
                            if (DateTime.Compare(obj.Timestamp.ToLocalTime(), endTime) < 0 && obj.CustomTag != null)
                            {
                                PeopleCountingData struPeopleCountingData = new PeopleCountingData();
                                //Parsing the values of Enter, Exit, Pass from xml
                                ParsePeopleCountingData(obj.CustomTag, ref struPeopleCountingData);
                                // The slot is replaced, not added to, so tag values are taken as
                                // the camera's running totals.
                                m_lststruCurPeopleCountingDateTemp[index] = struPeopleCountingData;
                                // Only the first matching event in list order is used for a
                                // bucket; later events in the same minute are ignored.
                                break;
                            }
                        }
                    }
                    //Count the values of Enter, Exit, Pass
                    m_struCurPeopleCountingDate.iEnter += m_lststruCurPeopleCountingDateTemp[index].iEnter;
                    m_struCurPeopleCountingDate.iExit += m_lststruCurPeopleCountingDateTemp[index].iExit;
                    m_struCurPeopleCountingDate.iPass += m_lststruCurPeopleCountingDateTemp[index].iPass;
                }

                //Package each minute data and add to the queue
                PeopleCountingData struIntradayPeopleCountingDate = new PeopleCountingData();
                // A copy of the totals goes into the list, so the resets at the top of the next
                // bucket don't change stored entries.
                struIntradayPeopleCountingDate.iEnter = m_struCurPeopleCountingDate.iEnter;
                struIntradayPeopleCountingDate.iExit = m_struCurPeopleCountingDate.iExit;
                struIntradayPeopleCountingDate.iPass = m_struCurPeopleCountingDate.iPass;
                // After the last bucket this holds its start time, which the realtime labels and
                // chart then use.
                m_struCurPeopleCountingDate.struStartTime = startTime;
                struIntradayPeopleCountingDate.struStartTime = startTime;
                m_lstIntradayPerMinuteDate.Add(struIntradayPeopleCountingDate);
                // Both bounds move together, so each bucket stays m_iInterval minutes wide.
                startTime = startTime.AddMinutes(m_iInterval);
                endTime = endTime.AddMinutes(m_iInterval);
            }
        }

        /// <summary>
        /// Expects text shaped like "Enter:12\r\nExit:7\r\nPass:3", which gives 12, 7 and 3. Enter
        /// must come before the first CRLF in the whole string, and Pass runs to the end of the
        /// string. A missing label or a non-numeric value makes Substring or Convert.ToInt32 throw,
        /// and neither caller in this class catches it. A null message leaves the struct unchanged.
        /// </summary>
        private void ParsePeopleCountingData(string szMessage, ref PeopleCountingData struPeopleCountingData)
        {
            // A null message returns straight away, leaving the caller's zeroed struct as it was.
            if (szMessage != null)
            {
                // Traced with "Enter:12\r\nExit:7\r\nPass:3": the label is at 0, so iStart is 6,
                // the first CRLF is at 8, and Substring(6, 2) gives "12".
                int iStart = szMessage.IndexOf("Enter:") + "Enter:".Length;
                int iEnd = szMessage.IndexOf("\r\n");
                struPeopleCountingData.iEnter = Convert.ToInt32(szMessage.Substring(iStart, iEnd - iStart));
                // In the same text "Exit:" is at 10, so iStart is 15. The CRLF search starts there
                // and finds 16, and Substring(15, 1) gives "7".
                iStart = szMessage.IndexOf("Exit:") + "Exit:".Length;
                iEnd = szMessage.IndexOf("\r\n", iStart);
                struPeopleCountingData.iExit = Convert.ToInt32(szMessage.Substring(iStart, iEnd - iStart));
                // "Pass:" is at 18, so iStart is 23 and the rest of the string, "3", is read.
                iStart = szMessage.IndexOf("Pass:") + "Pass:".Length;
                struPeopleCountingData.iPass = Convert.ToInt32(szMessage.Substring(iStart));
            }
        }
        #endregion
        #region handle chat data from alert panel
        /// <summary>
        /// Sends one request per selected camera, addressed by its ObjectId string. Answers arrive
        /// in fnHandleMilestoneChatCallBack.
        /// </summary>
        private void SendIsapiRequest()
        {
            // Requests go out in camera order, but replies may come back in any order and are
            // matched by ObjectId.
            foreach (Item item in m_struCurConditions.lstSelectedCamera)
            {
                // The body is rebuilt for each camera from the same conditions, so every camera
                // gets identical content.
                MilestoneDataInteraction.GetInstance().SendChat(item.FQID.ObjectId.ToString(), GetContentXML());
            }
        }

        /// <summary>
        /// Builds the report request body. Start and end times are both taken from struTime, so
        /// they are identical.
        /// </summary>
        private string GetContentXML()
        {
            // A report type outside the four cases leaves reportType empty in the request.
            string szReportType = "";
            string szStartTime = "";
            string szEndTime = "";

            //set report type
            switch (m_struCurConditions.enumReportType)
            {
                case SCWorkSpaceSidePanelUserControl.ReportType.Day:
                    szReportType = "daily";
                    break;
                case SCWorkSpaceSidePanelUserControl.ReportType.Week:
                    szReportType = "weekly";
                    break;
                case SCWorkSpaceSidePanelUserControl.ReportType.Month:
                    szReportType = "monthly";
                    break;
                case SCWorkSpaceSidePanelUserControl.ReportType.Year:
                    szReportType = "yearly";
                    break;
                default:
                    break;
            }

            // Fields are not zero-padded; month 3, day 5 and 9:07:00 give "-3-5T9:7:0".
            szStartTime = m_struCurConditions.struTime.Year + "-" + m_struCurConditions.struTime.Month + "-" + m_struCurConditions.struTime.Day + "T" + m_struCurConditions.struTime.Hour +
                ":" + m_struCurConditions.struTime.Minute + ":" + m_struCurConditions.struTime.Second;
            // This concatenation is identical to the one for szStartTime above.
            szEndTime = m_struCurConditions.struTime.Year + "-" + m_struCurConditions.struTime.Month + "-" + m_struCurConditions.struTime.Day + "T" + m_struCurConditions.struTime.Hour +
                        ":" + m_struCurConditions.struTime.Minute + ":" + m_struCurConditions.struTime.Second;

            //write to xml
            XmlDocument xmlDocument;
            XmlElement xmlRoot, xmlItem, xmlTimeSpanItem;
            xmlDocument = new XmlDocument();
            xmlRoot = null;
            xmlItem = null;

            // The declaration node is created but not appended, so the returned markup starts at
            // the root element.
            xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            // Resulting structure: CountingStatisticsDescription containing reportType and a
            // timeSpanList with one timeSpan that holds startTime and endTime.
            xmlRoot = xmlDocument.CreateElement("CountingStatisticsDescription");
            xmlItem = xmlDocument.CreateElement("reportType");
            xmlItem.InnerText = szReportType;
            xmlRoot.AppendChild(xmlItem);

            XmlElement xmlTimeSpanList;
            // A single timeSpan is sent. The report type and the reference time define the period.
            xmlTimeSpanList = xmlDocument.CreateElement("timeSpanList");
            xmlTimeSpanItem = xmlDocument.CreateElement("timeSpan");
            xmlTimeSpanList.AppendChild(xmlTimeSpanItem);

            xmlItem = xmlDocument.CreateElement("startTime");
            xmlItem.InnerText = szStartTime;
            xmlTimeSpanItem.AppendChild(xmlItem);
            xmlItem = xmlDocument.CreateElement("endTime");
            xmlItem.InnerText = szEndTime;
            xmlTimeSpanItem.AppendChild(xmlItem);

            xmlRoot.AppendChild(xmlTimeSpanList);
            xmlDocument.AppendChild(xmlRoot);
            // InnerXml returns the markup on one line with no declaration.
            return xmlDocument.InnerXml;
        }

        /// <summary>
        /// External resources are not resolved while test-parsing the reply.
        /// </summary>
        public static bool isXML(String value)
        {
            try
            {
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                document.XmlResolver = null;
                // Malformed text, including an empty string, throws here, and any exception is
                // turned into false.
                document.LoadXml(value);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null after showing a message box when the reply is the literal "Timeout", is not
        /// XML, or has a statusString or responseStatusStrg other than OK. The caller then leaves
        /// the report unchanged.
        /// </summary>
        private List<PeopleCountingData> ParseXML(string ip, string szResponse)
        {
            // Stays empty when no selected camera matches, and the messages then start with ": ".
            string szCameraName = "";
            // There is no break, so with several matches the last camera's name is used in
            // messages.
            foreach (Item item in m_struCurConditions.lstSelectedCamera)
            {
                if (item.FQID.ObjectId.ToString().Equals(ip))
                {
                    szCameraName = item.Name;
                }
            }
            // Exact, case-sensitive comparison with the literal text.
            if (szResponse.Equals("Timeout"))
            {
                // MessageBox.Show is modal, so the callback, and the lock it holds, wait until the
                // user closes the box.
                MessageBox.Show(szCameraName + ": Request data timeout");
                EnvironmentManager.Instance.Log("NorteTia", true, "DisplayUserControl ParseXML()", "Search Timeout", null);
                return null;
            }

            if (!isXML(szResponse))
            {
                MessageBox.Show(szCameraName + ": Request data failure");
                return null;
            }

            List<PeopleCountingData> lstPeopleCountingData = new List<PeopleCountingData>();

            // The reply is parsed a second time, now to read it, with the same resolver setting as
            // isXML.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(szResponse);
            if (doc.DocumentElement != null)
            {
                // Only direct children of the root are examined, so status or list nodes nested
                // deeper are not seen.
                foreach (XmlNode xmlNode in doc.DocumentElement.ChildNodes)
                {
                    // The check runs for each child in turn, so a failing status after matchList
                    // still discards the entries already read.
                    if (xmlNode.Name.Equals("statusString") && !xmlNode.InnerText.Equals("OK"))
                    {
                        MessageBox.Show(szCameraName + ": Request data failure");
                        EnvironmentManager.Instance.Log("NorteTia", true, "DisplayUserControl ParseXML()", "Search error", null);
                        return null;
                    }
                    if (xmlNode.Name.Equals("responseStatusStrg") && !xmlNode.InnerText.Equals("OK"))
                    {
                        MessageBox.Show(szCameraName + ": Request data failure");
                        EnvironmentManager.Instance.Log("NorteTia", true, "DisplayUserControl ParseXML()", "Search error", null);
                        return null;
                    }
                    if (xmlNode.Name.Equals("matchList"))
                    {
                        // Each matchList child becomes one entry in document order, and that order
                        // is the span index used by the chart and table. A missing enterCount or
                        // exitCount stays 0, and a non-numeric one throws to the caller's catch.
                        foreach (XmlNode subNode in xmlNode.ChildNodes)
                        {
                            PeopleCountingData struPeopleCountingData = new PeopleCountingData();
                            foreach (XmlNode subNodeInfo in subNode)
                            {
                                if (subNodeInfo.Name.Equals("enterCount"))
                                {
                                    struPeopleCountingData.iEnter = Convert.ToInt32(subNodeInfo.InnerText);
                                }
                                if (subNodeInfo.Name.Equals("exitCount"))
                                {
                                    struPeopleCountingData.iExit = Convert.ToInt32(subNodeInfo.InnerText);
                                }
                            }
                            // Every matchList child adds an entry, even one with neither count,
                            // which then counts as 0 and 0.
                            lstPeopleCountingData.Add(struPeopleCountingData);
                        }
                    }
                }
            }
            // A well-formed OK reply without a matchList gives an empty list. It passes the
            // caller's length check and leaves that camera's cells empty.
            return lstPeopleCountingData;
        }
        #endregion
        #region ViewItemUserControlClick & ViewItemUserControlDoubleClick
        /// <summary>
        /// The view item does not ask the host to show its toolbar.
        /// </summary>
        public override bool ShowToolbar
        {
            get { return false; }
        }

        /// <summary>
        /// Wired to the control's own Click in InitializeComponent. Clicks that land on the docked
        /// child panels raise those panels' events instead.
        /// </summary>
        private void ViewItemUserControlClick(object sender, EventArgs e)
        {
            FireClickEvent();
        }

        /// <summary>
        /// Wired to the control's own DoubleClick, with the same limit for the child panels.
        /// </summary>
        private void ViewItemUserControlDoubleClick(object sender, EventArgs e)
        {
            FireDoubleClickEvent();
        }
        #endregion
        #region ExecelOutput
        /// <summary>
        /// The file name combines action, report type and struTime as yyyyMMdd, for example
        /// "PeopleEnteredStatistics_DailyReport_" followed by the date. It exports m_objDataTable
        /// as last built, which is empty until a reply has been tabulated for the current
        /// conditions.
        /// </summary>
        private void ExportButton_Click(object sender, EventArgs e)
        {
            string fileName = string.Empty;
            string szType = string.Empty;
            string szMessage = string.Empty;

            // For example, Exit with a weekly report gives the file name
            // "PeopleExitedStatistics_WeeklyReport_" followed by the date, and the type text
            // "Exited_Weekly".
            if (m_struCurConditions.enumActionType == SCWorkSpaceSidePanelUserControl.ActionType.Enter)
            {
                fileName += "PeopleEnteredStatistics_";
                szType += "Entered_";
            }
            else
            {
                fileName += "PeopleExitedStatistics_";
                szType += "Exited_";
            }

            // A report type outside the four cases adds no report part to either string.
            switch (m_struCurConditions.enumReportType)
            {
                case SCWorkSpaceSidePanelUserControl.ReportType.Day:
                    fileName += "DailyReport_";
                    szType += "Daily";
                    break;
                case SCWorkSpaceSidePanelUserControl.ReportType.Week:
                    fileName += "WeeklyReport_";
                    szType += "Weekly";
                    break;
                case SCWorkSpaceSidePanelUserControl.ReportType.Month:
                    fileName += "MonthlyReport_";
                    szType += "Monthly";
                    break;
                case SCWorkSpaceSidePanelUserControl.ReportType.Year:
                    fileName += "AnnualReport_";
                    szType += "Annual";
                    break;
                default:
                    break;
            }
            // The date comes from the conditions' reference time, not from the current time.
            fileName += String.Format("{0:yyyyMMdd}", m_struCurConditions.struTime);

            ExcelHelper objExcelHelper = new ExcelHelper();
            // The table is passed as it currently stands, with time labels in column 0 and one
            // column per camera name.
            objExcelHelper.DataTableToExcel(fileName, szType, ref szMessage, m_objDataTable);
        }
        #endregion
        #region ToolTipText
        /// <summary>
        /// The realtime chart only plots entered counts, so the tooltip label is fixed.
        /// </summary>
        private void RealtimeChart_GetToolTipText(object sender, ToolTipEventArgs e)
        {
            // Check selected chart element and set tooltip text for it
            if (e.HitTestResult.ChartElementType == ChartElementType.DataPoint && RealtimeChart.Series.Count > 0)
            {
                // The hit-test result gives the series and the index of the point under the mouse.
                int i = e.HitTestResult.PointIndex;
                DataPoint dp = e.HitTestResult.Series.Points[i];
                e.Text = "People Entered: " + dp.YValues[0];
            }
        }

        /// <summary>
        /// The label follows the current action type, the same rule HistoryUpdateReportData uses to
        /// name the series.
        /// </summary>
        private void HistoryChart_GetToolTipText(object sender, ToolTipEventArgs e)
        {
            // Check selected chart element and set tooltip text for it
            if (e.HitTestResult.ChartElementType == ChartElementType.DataPoint && HistoryChart.Series.Count > 0)
            {
                int i = e.HitTestResult.PointIndex;
                DataPoint dp = e.HitTestResult.Series.Points[i];
                string szEenterOrExit;
                if (m_struCurConditions.enumActionType == SCWorkSpaceSidePanelUserControl.ActionType.Enter)
                {
                    szEenterOrExit = m_szEnterName;
                }
                else
                {
                    szEenterOrExit = m_szExitName;
                }
                // The value shown is the summed count for that span across all cameras that have
                // answered.
                e.Text = szEenterOrExit + ": " + dp.YValues[0];
                
            }
        }
        #endregion
        #region Form resize event
        /// <summary>
        /// Both captions are refitted on each resize. The number labels keep their designer fonts.
        /// </summary>
        private void DisplayUserControl_Resize(object sender, EventArgs e)
        {
            ChangePeopleEnteredLabelFontSize();
            ChangePeopleExitedLabelFontSize();
        }

        /// <summary>
        /// Shrinks the font in 0.25 steps until the text fits the label, then grows it until it is
        /// within 10 px of the label width. Width is measured in Calibri whatever the label's
        /// family. A zero-width label drives the size below zero, the Font constructor throws, and
        /// the catch ends the resize.
        /// </summary>
        private void ChangePeopleEnteredLabelFontSize()
        {
            try
            {
                // Both caption texts are read before any font change, and they are written back
                // trimmed at the end.
                string reDrawText_PeopleEnterd = PeopleEnteredLabel.Text.Trim();
                string reDrawText_PeopleInRegion = PeopleInRegionLabel.Text.Trim();
                // The family is taken from the label's current font, so later calls keep the same
                // family.
                System.Drawing.FontFamily family = new System.Drawing.FontFamily(PeopleEnteredLabel.Font.Name);
                // The numeric size is kept but its unit becomes World, so the designer's 18 points
                // turn into 18 world units on the first resize.
                PeopleEnteredLabel.Font = new System.Drawing.Font(family, PeopleEnteredLabel.Font.Size, PeopleEnteredLabel.Font.Style, System.Drawing.GraphicsUnit.World);
                float fontSize = PeopleEnteredLabel.Font.Size;
                // The upper test only catches positive infinity. Zero, negative or infinite sizes
                // stop the resize here.
                if (fontSize <= 0 || fontSize > float.MaxValue)
                {
                    return;
                }

                // Width is always measured in Calibri at the current size, in the units of this
                // Graphics object.
                System.Drawing.Font font = new System.Drawing.Font("Calibri", fontSize);
                // A Graphics for the whole control, released after both loops.
                System.Drawing.Graphics graphics = this.CreateGraphics();
                double stringWidth = graphics.MeasureString(reDrawText_PeopleEnterd, font).Width;
                // For example, a 200 px label with text measuring 230 px steps the size down by
                // 0.25 until the text is no wider than 200 px.
                while (PeopleEnteredLabel.Width < stringWidth)
                {
                    fontSize -= 0.25f;
                    font.Dispose();
                    font = new System.Drawing.Font("Calibri", fontSize);
                    stringWidth = graphics.MeasureString(reDrawText_PeopleEnterd, font).Width;
                }
                // The growing loop stops once the text is within 10 px of the label width. A 200
                // px label with 150 px text grows until the text measures at least 190 px.
                while (PeopleEnteredLabel.Width > (stringWidth + 10))
                {
                    fontSize += 0.25f;
                    font.Dispose();
                    font = new System.Drawing.Font("Calibri", fontSize);
                    stringWidth = graphics.MeasureString(reDrawText_PeopleEnterd, font).Width;
                }
                font.Dispose();
                graphics.Dispose();
                // The fitted size is applied in World units with the label's own style.
                PeopleEnteredLabel.Font = new System.Drawing.Font(family, fontSize , PeopleEnteredLabel.Font.Style, System.Drawing.GraphicsUnit.World);
                PeopleEnteredLabel.Text = reDrawText_PeopleEnterd;
               
                // PeopleInRegionLabel is given the same size so both captions match.
                PeopleInRegionLabel.Font = new System.Drawing.Font(family, fontSize, PeopleInRegionLabel.Font.Style, System.Drawing.GraphicsUnit.World);
                // Writing the same text back keeps the caption while its new font takes effect.
                PeopleInRegionLabel.Text = reDrawText_PeopleInRegion;
                
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The same fitting steps as the entered caption, applied only to the exited caption and
        /// its own width.
        /// </summary>
        private void ChangePeopleExitedLabelFontSize()
        {
            try
            {
                // Only this caption is refitted, and ExitLabel next to it keeps its font.
                string reDrawText_PeopleExited = PeopleExitedLabel.Text.Trim();
                System.Drawing.FontFamily family = new System.Drawing.FontFamily(PeopleExitedLabel.Font.Name);
                PeopleExitedLabel.Font = new System.Drawing.Font(family, PeopleExitedLabel.Font.Size, PeopleExitedLabel.Font.Style, System.Drawing.GraphicsUnit.World);
                float fontSize = PeopleExitedLabel.Font.Size;
                if (fontSize <= 0 || fontSize > float.MaxValue)
                {
                    return;
                }
                // Measurement again uses Calibri whatever the label's family is.
                System.Drawing.Font font = new System.Drawing.Font("Calibri", fontSize);
                System.Drawing.Graphics graphics = this.CreateGraphics();
                double stringWidth = graphics.MeasureString(reDrawText_PeopleExited, font).Width;
                while (PeopleExitedLabel.Width < stringWidth)
                {
                    fontSize -= 0.25f;
                    font.Dispose();
                    font = new System.Drawing.Font("Calibri", fontSize);
                    stringWidth = graphics.MeasureString(reDrawText_PeopleExited, font).Width;
                }
                // Stops within 10 px of the label width, like the entered caption.
                while (PeopleExitedLabel.Width > (stringWidth + 10))
                {
                    fontSize += 0.25f;
                    font.Dispose();
                    font = new System.Drawing.Font("Calibri", fontSize);
                    stringWidth = graphics.MeasureString(reDrawText_PeopleExited, font).Width;
                }
                font.Dispose();
                graphics.Dispose();
                // The new font replaces the caption's font in World units with the fitted size.
                PeopleExitedLabel.Font = new System.Drawing.Font(family, fontSize, PeopleExitedLabel.Font.Style, System.Drawing.GraphicsUnit.World);
                PeopleExitedLabel.Text = reDrawText_PeopleExited;
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #region function for each controls
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only historyComponents is disposed here. The child controls are released through the
            // base class.
            if (disposing && (historyComponents != null))
            {
                historyComponents.Dispose();
            }
            // The base class disposes the controls added in InitializeComponent, including both
            // charts.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. Both panels fill the control, and the history panel starts hidden.
        /// The realtime panel holds the title row with captions and numbers above the chart. The
        /// history panel stacks the title, the chart, the export bar and the list view. This method
        /// also wires the tooltip, export, click, double-click and resize handlers. The Series1
        /// entries it adds are removed by InitRealtimeChart and InitHistoryChart.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend1 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea2 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Legend legend2 = new System.Windows.Forms.DataVisualization.Charting.Legend();
            System.Windows.Forms.DataVisualization.Charting.Series series2 = new System.Windows.Forms.DataVisualization.Charting.Series();
            this.RealtimePanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.RealtimeChart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.RealtimeTitleTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.ExitLabel = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.PeopleExitedLabel = new System.Windows.Forms.Label();
            this.StayLabel = new System.Windows.Forms.Label();
            this.PeopleInRegionLabel = new System.Windows.Forms.Label();
            this.EnterLabel = new System.Windows.Forms.Label();
            this.PeopleEnteredLabel = new System.Windows.Forms.Label();
            this.HistoryPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.label3 = new System.Windows.Forms.Label();
            this.ReportlistView = new System.Windows.Forms.ListView();
            this.HistoryChart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.label5 = new System.Windows.Forms.Label();
            this.ExportButton = new System.Windows.Forms.Button();
            this.RealtimePanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.RealtimeChart)).BeginInit();
            this.RealtimeTitleTableLayoutPanel.SuspendLayout();
            this.HistoryPanel.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.HistoryChart)).BeginInit();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // RealtimePanel
            // 
            this.RealtimePanel.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.RealtimePanel.Controls.Add(this.tableLayoutPanel1);
            this.RealtimePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RealtimePanel.Location = new System.Drawing.Point(0, 0);
            this.RealtimePanel.Name = "RealtimePanel";
            this.RealtimePanel.Size = new System.Drawing.Size(1006, 722);
            this.RealtimePanel.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.RealtimeChart, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.RealtimeTitleTableLayoutPanel, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 15.09695F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 84.90305F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1006, 722);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // RealtimeChart
            // 
            this.RealtimeChart.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.RealtimeChart.BorderlineColor = System.Drawing.Color.Transparent;
            chartArea1.AxisX.LabelStyle.ForeColor = System.Drawing.SystemColors.Control;
            chartArea1.AxisX.LineColor = System.Drawing.SystemColors.Control;
            chartArea1.AxisX.MajorGrid.Enabled = false;
            chartArea1.AxisX.MajorTickMark.LineColor = System.Drawing.SystemColors.Control;
            chartArea1.AxisY.LabelStyle.ForeColor = System.Drawing.SystemColors.Control;
            chartArea1.AxisY.LineColor = System.Drawing.SystemColors.Control;
            chartArea1.AxisY.MajorGrid.Enabled = false;
            chartArea1.AxisY.MajorGrid.LineColor = System.Drawing.Color.Transparent;
            chartArea1.AxisY.MajorTickMark.LineColor = System.Drawing.SystemColors.Control;
            chartArea1.BackColor = System.Drawing.SystemColors.WindowFrame;
            chartArea1.Name = "ChartArea1";
            this.RealtimeChart.ChartAreas.Add(chartArea1);
            this.RealtimeChart.Dock = System.Windows.Forms.DockStyle.Fill;
            legend1.BackColor = System.Drawing.Color.Transparent;
            legend1.Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Top;
            legend1.ForeColor = System.Drawing.SystemColors.Control;
            legend1.HeaderSeparatorColor = System.Drawing.Color.Transparent;
            legend1.InterlacedRowsColor = System.Drawing.Color.Transparent;
            legend1.Name = "Legend1";
            legend1.TitleForeColor = System.Drawing.Color.Transparent;
            this.RealtimeChart.Legends.Add(legend1);
            this.RealtimeChart.Location = new System.Drawing.Point(3, 111);
            this.RealtimeChart.Name = "RealtimeChart";
            series1.BorderDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dash;
            series1.ChartArea = "ChartArea1";
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series1.Legend = "Legend1";
            series1.Name = "Series1";
            series1.ToolTip = "111111111111111111";
            this.RealtimeChart.Series.Add(series1);
            this.RealtimeChart.Size = new System.Drawing.Size(1000, 608);
            this.RealtimeChart.TabIndex = 0;
            this.RealtimeChart.Text = "chart1";
            this.RealtimeChart.GetToolTipText += new System.EventHandler<System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs>(this.RealtimeChart_GetToolTipText);
            // 
            // RealtimeTitleTableLayoutPanel
            // 
            this.RealtimeTitleTableLayoutPanel.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.RealtimeTitleTableLayoutPanel.ColumnCount = 6;
            this.RealtimeTitleTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.RealtimeTitleTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 15F));
            this.RealtimeTitleTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.RealtimeTitleTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 15F));
            this.RealtimeTitleTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 13F));
            this.RealtimeTitleTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 7F));
            this.RealtimeTitleTableLayoutPanel.Controls.Add(this.ExitLabel, 5, 1);
            this.RealtimeTitleTableLayoutPanel.Controls.Add(this.label1, 0, 0);
            this.RealtimeTitleTableLayoutPanel.Controls.Add(this.PeopleExitedLabel, 4, 1);
            this.RealtimeTitleTableLayoutPanel.Controls.Add(this.StayLabel, 3, 1);
            this.RealtimeTitleTableLayoutPanel.Controls.Add(this.PeopleInRegionLabel, 2, 1);
            this.RealtimeTitleTableLayoutPanel.Controls.Add(this.EnterLabel, 1, 1);
            this.RealtimeTitleTableLayoutPanel.Controls.Add(this.PeopleEnteredLabel, 0, 1);
            this.RealtimeTitleTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.RealtimeTitleTableLayoutPanel.Location = new System.Drawing.Point(3, 3);
            this.RealtimeTitleTableLayoutPanel.Name = "RealtimeTitleTableLayoutPanel";
            this.RealtimeTitleTableLayoutPanel.RowCount = 2;
            this.RealtimeTitleTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 37.27273F));
            this.RealtimeTitleTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 62.72727F));
            this.RealtimeTitleTableLayoutPanel.Size = new System.Drawing.Size(1000, 102);
            this.RealtimeTitleTableLayoutPanel.TabIndex = 1;
            // 
            // ExitLabel
            // 
            this.ExitLabel.AutoSize = true;
            this.ExitLabel.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.ExitLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ExitLabel.Font = new System.Drawing.Font("Calibri", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExitLabel.ForeColor = System.Drawing.SystemColors.Control;
            this.ExitLabel.Location = new System.Drawing.Point(933, 38);
            this.ExitLabel.Name = "ExitLabel";
            this.ExitLabel.Size = new System.Drawing.Size(64, 64);
            this.ExitLabel.TabIndex = 5;
            this.ExitLabel.Text = "0";
            this.ExitLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Calibri", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.SystemColors.Control;
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(93, 38);
            this.label1.TabIndex = 2;
            this.label1.Text = "Real-Time";
            // 
            // PeopleExitedLabel
            // 
            this.PeopleExitedLabel.AutoSize = true;
            this.PeopleExitedLabel.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.PeopleExitedLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PeopleExitedLabel.Font = new System.Drawing.Font("Calibri", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PeopleExitedLabel.ForeColor = System.Drawing.SystemColors.Control;
            this.PeopleExitedLabel.Location = new System.Drawing.Point(803, 38);
            this.PeopleExitedLabel.Name = "PeopleExitedLabel";
            this.PeopleExitedLabel.Size = new System.Drawing.Size(124, 64);
            this.PeopleExitedLabel.TabIndex = 4;
            this.PeopleExitedLabel.Text = "People Exited:";
            this.PeopleExitedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // StayLabel
            // 
            this.StayLabel.AutoSize = true;
            this.StayLabel.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.StayLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StayLabel.Font = new System.Drawing.Font("Calibri", 26.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StayLabel.ForeColor = System.Drawing.SystemColors.Control;
            this.StayLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.StayLabel.Location = new System.Drawing.Point(653, 38);
            this.StayLabel.Name = "StayLabel";
            this.StayLabel.Size = new System.Drawing.Size(144, 64);
            this.StayLabel.TabIndex = 3;
            this.StayLabel.Text = "0";
            this.StayLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // PeopleInRegionLabel
            // 
            this.PeopleInRegionLabel.AutoSize = true;
            this.PeopleInRegionLabel.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.PeopleInRegionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PeopleInRegionLabel.Font = new System.Drawing.Font("Calibri", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PeopleInRegionLabel.ForeColor = System.Drawing.SystemColors.Control;
            this.PeopleInRegionLabel.Location = new System.Drawing.Point(403, 38);
            this.PeopleInRegionLabel.Name = "PeopleInRegionLabel";
            this.PeopleInRegionLabel.Size = new System.Drawing.Size(244, 64);
            this.PeopleInRegionLabel.TabIndex = 2;
            this.PeopleInRegionLabel.Text = "People in Region:";
            this.PeopleInRegionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // EnterLabel
            // 
            this.EnterLabel.AutoSize = true;
            this.EnterLabel.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.EnterLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EnterLabel.Font = new System.Drawing.Font("Calibri", 26.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.EnterLabel.ForeColor = System.Drawing.SystemColors.Control;
            this.EnterLabel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.EnterLabel.Location = new System.Drawing.Point(253, 38);
            this.EnterLabel.Name = "EnterLabel";
            this.EnterLabel.Size = new System.Drawing.Size(144, 64);
            this.EnterLabel.TabIndex = 1;
            this.EnterLabel.Text = "0";
            this.EnterLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // PeopleEnteredLabel
            // 
            this.PeopleEnteredLabel.AutoSize = true;
            this.PeopleEnteredLabel.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.PeopleEnteredLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PeopleEnteredLabel.Font = new System.Drawing.Font("Calibri", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PeopleEnteredLabel.ForeColor = System.Drawing.SystemColors.Control;
            this.PeopleEnteredLabel.Location = new System.Drawing.Point(3, 38);
            this.PeopleEnteredLabel.Name = "PeopleEnteredLabel";
            this.PeopleEnteredLabel.Size = new System.Drawing.Size(244, 64);
            this.PeopleEnteredLabel.TabIndex = 0;
            this.PeopleEnteredLabel.Text = "People Entered:";
            this.PeopleEnteredLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // HistoryPanel
            // 
            this.HistoryPanel.Controls.Add(this.tableLayoutPanel3);
            this.HistoryPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.HistoryPanel.Location = new System.Drawing.Point(0, 0);
            this.HistoryPanel.Name = "HistoryPanel";
            this.HistoryPanel.Size = new System.Drawing.Size(1006, 722);
            this.HistoryPanel.TabIndex = 0;
            this.HistoryPanel.Visible = false;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.ReportlistView, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.HistoryChart, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.panel1, 0, 2);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 4;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 4F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 62F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 4F));
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(1006, 722);
            this.tableLayoutPanel3.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label3.Font = new System.Drawing.Font("Calibri", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.SystemColors.Control;
            this.label3.Location = new System.Drawing.Point(3, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(1000, 28);
            this.label3.TabIndex = 1;
            this.label3.Text = "Statistics Result";
            // 
            // ReportlistView
            // 
            this.ReportlistView.BackColor = System.Drawing.Color.White;
            this.ReportlistView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ReportlistView.GridLines = true;
            this.ReportlistView.Location = new System.Drawing.Point(3, 503);
            this.ReportlistView.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.ReportlistView.Name = "ReportlistView";
            this.ReportlistView.Size = new System.Drawing.Size(1000, 219);
            this.ReportlistView.TabIndex = 3;
            this.ReportlistView.UseCompatibleStateImageBehavior = false;
            this.ReportlistView.View = System.Windows.Forms.View.Details;
            // 
            // HistoryChart
            // 
            this.HistoryChart.BackColor = System.Drawing.SystemColors.WindowFrame;
            chartArea2.AxisX.LabelStyle.ForeColor = System.Drawing.SystemColors.Control;
            chartArea2.AxisX.LineColor = System.Drawing.SystemColors.Control;
            chartArea2.AxisX.MajorGrid.Enabled = false;
            chartArea2.AxisX.MajorTickMark.LineColor = System.Drawing.SystemColors.Control;
            chartArea2.AxisY.LabelStyle.ForeColor = System.Drawing.SystemColors.Control;
            chartArea2.AxisY.LineColor = System.Drawing.SystemColors.Control;
            chartArea2.AxisY.MajorGrid.Enabled = false;
            chartArea2.AxisY.MajorTickMark.LineColor = System.Drawing.SystemColors.Control;
            chartArea2.BackColor = System.Drawing.SystemColors.WindowFrame;
            chartArea2.Name = "ChartArea1";
            this.HistoryChart.ChartAreas.Add(chartArea2);
            this.HistoryChart.Dock = System.Windows.Forms.DockStyle.Fill;
            legend2.BackColor = System.Drawing.Color.Transparent;
            legend2.Docking = System.Windows.Forms.DataVisualization.Charting.Docking.Top;
            legend2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
            legend2.ForeColor = System.Drawing.SystemColors.Control;
            legend2.IsTextAutoFit = false;
            legend2.Name = "Legend1";
            this.HistoryChart.Legends.Add(legend2);
            this.HistoryChart.Location = new System.Drawing.Point(3, 28);
            this.HistoryChart.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.HistoryChart.Name = "HistoryChart";
            series2.ChartArea = "ChartArea1";
            series2.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line;
            series2.Legend = "Legend1";
            series2.Name = "Series1";
            this.HistoryChart.Series.Add(series2);
            this.HistoryChart.Size = new System.Drawing.Size(1000, 447);
            this.HistoryChart.TabIndex = 0;
            this.HistoryChart.Text = "HistoryChart";
            this.HistoryChart.GetToolTipText += new System.EventHandler<System.Windows.Forms.DataVisualization.Charting.ToolTipEventArgs>(this.HistoryChart_GetToolTipText);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.WindowFrame;
            this.panel1.Controls.Add(this.tableLayoutPanel2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 475);
            this.panel1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1000, 28);
            this.panel1.TabIndex = 4;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 82F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 8F));
            this.tableLayoutPanel2.Controls.Add(this.label5, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.ExportButton, 2, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(1000, 28);
            this.tableLayoutPanel2.TabIndex = 5;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = System.Drawing.Color.Transparent;
            this.label5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label5.Font = new System.Drawing.Font("Calibri", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.ForeColor = System.Drawing.SystemColors.Control;
            this.label5.Location = new System.Drawing.Point(3, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(94, 28);
            this.label5.TabIndex = 4;
            this.label5.Text = "Details";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ExportButton
            // 
            this.ExportButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ExportButton.Font = new System.Drawing.Font("Calibri", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ExportButton.Location = new System.Drawing.Point(923, 3);
            this.ExportButton.Name = "ExportButton";
            this.ExportButton.Size = new System.Drawing.Size(74, 22);
            this.ExportButton.TabIndex = 2;
            this.ExportButton.Text = "Export";
            this.ExportButton.UseVisualStyleBackColor = true;
            this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
            // 
            // DisplayUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.HistoryPanel);
            this.Controls.Add(this.RealtimePanel);
            this.Name = "DisplayUserControl";
            this.Size = new System.Drawing.Size(1006, 722);
            this.Click += new System.EventHandler(this.ViewItemUserControlClick);
            this.DoubleClick += new System.EventHandler(this.ViewItemUserControlDoubleClick);
            this.Resize += new System.EventHandler(this.DisplayUserControl_Resize);
            this.RealtimePanel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.RealtimeChart)).EndInit();
            this.RealtimeTitleTableLayoutPanel.ResumeLayout(false);
            this.RealtimeTitleTableLayoutPanel.PerformLayout();
            this.HistoryPanel.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.HistoryChart)).EndInit();
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
