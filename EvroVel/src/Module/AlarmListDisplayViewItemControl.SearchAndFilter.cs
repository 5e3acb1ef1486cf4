/*
 * Runs a custom search over licence-plate alarms and events, then fills the alarm grid with the
 * first page of at most 100 rows. The search button runs one search per selected camera and can
 * keep only lines above a speed limit. It caps each result at 2000 lines in alarmsListFilterAll
 * and eventsListFilterAll, then calls one of two renderers. Both renderers split each line's
 * "Key:Value;" text into grid cells, and the alarm renderer also rebuilds the read and unread
 * lists and counters. Clicking an alarm row marks it read on the server and in every cached list,
 * and saving a remark rewrites the alarm's description text, its grid cell and its server state.
 */
using System;
using System.IO;
using System.Text; 
using System.Windows.Forms;
using System.Collections.Generic;

using System.Drawing;
using VideoOS.Platform;
using System.Linq;
using VideoOS.Platform.Proxy;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;
using VideoOS.Platform.Data;
using VideoOS.Platform.Client;
using VideoOS.Platform.Config;
using System.ComponentModel;
using System.Security.Policy;
using VideoOS.Platform.UI;

namespace EvroVel.Module
{
    public partial class AlarmListDisplayViewItemControl : ViewItemUserControl
    {
        /// <summary>
        /// Click the query button
        /// </summary>
        private void m_buttonSearch_Click(object sender, EventArgs e)
        { 
            // alarmsTemp and eventsTemp gather the raw results from all cameras, and alarmTemp and
            // eventTemp hold what survives the speed filter. b_NotNull turns true as soon as any
            // filter control holds a value; if it stays false, no search runs and only the cached
            // alarms are drawn again.
            List<AlarmLine> alarmTemp = new List<AlarmLine>();
            List<EventLine> eventTemp = new List<EventLine>();

            List<AlarmLine> alarmsTemp = new List<AlarmLine>();
            List<EventLine> eventsTemp = new List<EventLine>();
            Boolean b_NotNull = false;
//车辆颜色
            int iVehicleColor = m_comboColor.SelectedIndex;

            // SelectedIndex is -1 when no colour is chosen. Otherwise it is shifted up by one, so
            // the first entry becomes 1, and entry 14 becomes 15 and is then replaced by 255. In
            // this method the value only marks the search as custom.
            if (iVehicleColor != -1)
            {
                iVehicleColor = iVehicleColor + 1;
                b_NotNull = true;
                if (iVehicleColor == 15)
                {
                    iVehicleColor = 255;
                }
            }

            // Either date picker being checked counts as a filter, even when every other control
            // is empty.
            if (m_dataTimeFrom.Checked || m_dataTimeEnd.Checked)
            {
                b_NotNull = true;
            }
//车牌
            String plateNumber = m_szPlateNumberFilter.Text;
            if (plateNumber != "")
            {
                b_NotNull = true;
            }
//来源
            String source = m_szSourceFilter.Text;
            if (source != "")
            {
                b_NotNull = true;
            }
//查询类型
            int iSearchType = m_comboSearchType.SelectedIndex;
            // Cleared before either branch runs, so drawing the cached alarms again also drops any
            // earlier event result held here.
            eventsListAll.Clear();
            if (iSearchType != -1)
            {
                b_NotNull = true;
            }

            // Search type -1 (nothing chosen) and 0 both select alarm mode (0), and every other
            // index selects event mode (1). The same test picks the renderer at the end, and
            // OnCellClick repeats it on the combo box itself.
            if (iSearchType == 0 || iSearchType == -1)
            {
                m_iSearchAlarmOrEvent = 0;
            }
            else
            {
                m_iSearchAlarmOrEvent = 1;
            }

            Boolean b_NoPlate = m_checkPlate.Checked;
            if (b_NoPlate)
            {
                b_NotNull = true;
            }

            //check速度框是否为空
            //速度上限
            if (m_uiUpperLimit.Text != "")
            {
                b_NotNull = true;
            }

            // With no filter at all, the cached alarms (filter type 0) are drawn again for
            // whichever tab panel is painted gray: 0 for all, 1 for read, 2 for unread. If no
            // panel is gray, nothing is drawn.
            if (!b_NotNull)
            {
                if (m_panelAll.BackColor == Color.Gray)
                {
                    fnParseFilterAlarms(0, 0);
                }
                else if (m_panelReaded.BackColor == Color.Gray)
                {
                    fnParseFilterAlarms(0, 1);
                }
                else if (m_panelUnread.BackColor == Color.Gray)
                {
                    fnParseFilterAlarms(0, 2);
                }
            }
            else
            {
                // One search runs per selected camera, keyed by the item's name. Results are
                // appended in camera order and are not merged, and a null result adds nothing.
                foreach (Item item in m_lstSelectedCamera)
                {
                    Alarms_Events_List alarms_Events_List = Search_Click(item.Name);
                    if (alarms_Events_List != null)
                    {
                        alarmsTemp.AddRange(alarms_Events_List.alarmsListBeforeFilter);
                        eventsTemp.AddRange(alarms_Events_List.eventsListBeforeFilter);
                    }
                }

                // With no camera selected, a single search with an empty name runs instead.
                if (m_lstSelectedCamera.Count == 0)
                {
                    Alarms_Events_List alarms_Events_List = Search_Click("");
                    if (alarms_Events_List != null)
                    {
                        alarmsTemp.AddRange(alarms_Events_List.alarmsListBeforeFilter);
                        eventsTemp.AddRange(alarms_Events_List.eventsListBeforeFilter);
                    }
                }

                if (m_uiUpperLimit.Text != "")
                {
                    if (m_uiUpperLimit.Text != "")
                    {
                        // A limit that does not parse as an integer, such as "8O", shows a message
                        // and returns. This happens before alarmsListFilterAll,
                        // eventsListFilterAll or the grid are touched, so the previous results
                        // stay on screen.
                        int speedUpperLimit = 0;
                        if (!int.TryParse(m_uiUpperLimit.Text, out speedUpperLimit))
                        {
                            System.Windows.Forms.MessageBox.Show("Illegal Speed Upper Limi.");

                            return;
                        }

                        // Only lines whose parsed speed is strictly above the limit are kept: with
                        // a limit of 80, a speed of 80 is dropped and 81 is kept. A line without a
                        // readable Speed parses as 0, so it drops out for any limit of 0 or more.
                        // Alarms read the speed from Description, and events read it from
                        // CustomTag.
                        foreach (AlarmLine item in alarmsTemp)
                        {
                            if (ParseSpeed(item.Description) > speedUpperLimit)
                            {
                                alarmTemp.Add(item);
                            }
                        }

                        foreach (EventLine item in eventsTemp)
                        {
                            if (ParseSpeed(item.CustomTag) > speedUpperLimit)
                            {
                                eventTemp.Add(item);
                            }
                        }

                    }
                }
                else
                {
                    // Without a limit, the raw lists are used as they stand, by reference.
                    alarmTemp = alarmsTemp;
                    eventTemp = eventsTemp;
                }

                // These two fields are the sources that fnParseFilterAlarms(1, …) and
                // fnParseFilterEvents(1, …) read from. OnCellClick and m_buttonSave_Click later
                // change alarm states and descriptions in alarmsListFilterAll.
                alarmsListFilterAll.Clear();
                eventsListFilterAll.Clear();
                
                // Both status labels and the clear button switch to the custom-search state before
                // any result is counted.
                m_labelFilterStatus2.Text = "Custom Search";
                m_labelFilterStatus1.Text = "Custom Search";
                m_buttonClearSearch.Visible = true;
                int iEventCount = eventTemp.Count;
                // At most the first 2000 events are kept, so 3500 found events become the first
                // 2000 in search order. GetRange returns a new list, so the field does not share
                // its list with eventTemp.
                if (iEventCount <= 2000)
                {
                    eventsListFilterAll = eventTemp.GetRange(0, iEventCount);
                }
                else
                {
                    try
                    {
                        eventsListFilterAll = eventTemp.GetRange(0, 2000);
                    }
                    catch
                    {
                        // If taking the range throws, the alarm result is set to null and all
                        // three tab labels show zero before returning, so no renderer runs.
                        alarmsListFilterAll = null;
                        m_labelAll.Text = "All(0)";
                        m_labelReaded.Text = "Readed(0)";
                        m_labelUnread.Text = "Unread(0)";
                        return;
                    }
                }

                // The same 2000 cap applies to alarms. With 150 alarms, all 150 are copied into
                // alarmsListFilterAll.
                int iAlarmCount = alarmTemp.Count;
                if (iAlarmCount <= 2000)
                {
                    alarmsListFilterAll = alarmTemp.GetRange(0, iAlarmCount);
                }
                else
                {
                    try
                    {
                        alarmsListFilterAll = alarmTemp.GetRange(0, 2000);
                    }
                    catch
                    {
                        alarmsListFilterAll = null;
                        m_labelAll.Text = "All(0)";
                        m_labelReaded.Text = "Readed(0)";
                        m_labelUnread.Text = "Unread(0)";
                        return;
                    }
                }

                // Alarm mode draws the search result for the gray tab. Event mode always draws the
                // full event list with index 0, because events are not split into read and unread.
                if (iSearchType == 0 || iSearchType == -1)
                {
                    if (m_panelAll.BackColor == Color.Gray)
                    {
                        fnParseFilterAlarms(1, 0);
                    }
                    else if (m_panelReaded.BackColor == Color.Gray)
                    {
                        fnParseFilterAlarms(1, 1);
                    }
                    else if (m_panelUnread.BackColor == Color.Gray)
                    {
                        fnParseFilterAlarms(1, 2);
                    }
                }
                else
                {
                    fnParseFilterEvents(1, 0);
                }
            }
        }

        /// <summary>
        /// Reads the Speed value from text such as "PlateNumber:AB12;Speed:72;", which gives 72. It
        /// returns 0 when the key is missing, when its value is not an integer (for example
        /// "Speed:fast;"), or when the text cannot be split into pairs at all.
        /// </summary>
        private int ParseSpeed(string Description)
        {
            Dictionary<string, object> keyValuePairs;
            try
            {
                // The trailing ';' is trimmed so the last split part is not empty. Three cases
                // throw and land in the catch, which returns 0: a part without ':' (Split(':')[1]
                // is out of range), a repeated key (ToDictionary rejects it) and a null
                // description. An empty string fails the same way as a part without a colon. A
                // value is only the text between the first and second colon.
                string str = Description.ToString().TrimEnd(';');
                string[] strArray = str.Split(';');
                keyValuePairs = strArray.ToDictionary(s => s.Split(':')[0], s => (object)s.Split(':')[1]);
            }
            catch
            {
                return 0;
            }

            string Speed;
            // The key lookup uses the dictionary's default comparer and is case sensitive, so
            // "speed:72;" gives 0.
            if (keyValuePairs.ContainsKey("Speed"))
            {
                Speed = keyValuePairs["Speed"].ToString();
            }
            else
            {
                Speed = "0";
            }

            int number = 0;
            // Signed text such as "-5" parses to -5. "72.5" fails TryParse and gives 0.
            if (int.TryParse(Speed, out number))
            {
                return number;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Draws eventsListFilterAll into the grid. Only iFilterType 1 with iIndex 0 selects any
        /// rows; any other pair leaves events empty, so the grid keeps only its header. Only the
        /// first page is built, up to 100 rows, with the right arrow shown when more events exist.
        /// </summary>
        private void fnParseFilterEvents(int iFilterType, int iIndex)
        {
            // The read and unread lists and counters are reset because events have no read state.
            // After this, m_iAllAlarm holds the event count while the read and unread counters
            // stay 0 for fnUpdataAlarmNum.
            listReaded.Clear();
            listUnread.Clear();

            m_iAllAlarm = 0;
            m_iAlarmReaded = 0;
            m_iAlarmUnread = 0;

            List<EventLine> events = new List<EventLine>();
            int iCount;

            if (iFilterType == 1)
            {
                iCount = 0;

                m_iAllAlarm = eventsListFilterAll.Count();

                if (iIndex == 0)
                {
                    iCount = m_iAllAlarm;
                }

                // With zero rows, the page number is 0, both labels read "0-0", and every paging
                // label and arrow is hidden.
                if (iCount == 0)
                {
                    m_iCurrentNum = 0;
                    m_unFilterLabel.Visible = false;
                    m_filterLabel.Visible = false;
                    m_unFilterPicLeft.Visible = false;
                    m_filterpicleft.Visible = false;
                    m_unFilterPicRight.Visible = false;
                    m_filterpicright.Visible = false;

                    m_unFilterLabel.Text = "0-0";
                    m_filterLabel.Text = "0-0";
                }
                else if (iCount > 0 && iCount <= 100)
                {
                    // With one page, the label reads "1-n", so 37 events give "1-37", and both
                    // arrows stay hidden.
                    m_iCurrentNum = 1;

                    if (iIndex == 0)
                    {
                        events = eventsListFilterAll.GetRange(0, iCount);
                    }

                    m_unFilterLabel.Text = m_iCurrentNum.ToString() + "-" + iCount.ToString();
                    m_filterLabel.Text = m_iCurrentNum.ToString() + "-" + iCount.ToString();

                    m_unFilterLabel.Visible = true;
                    m_filterLabel.Visible = true;

                    m_unFilterPicLeft.Visible = false;
                    m_filterpicleft.Visible = false;

                    m_unFilterPicRight.Visible = false;
                    m_filterpicright.Visible = false;
                }
                else
                {
                    // With more than 100 events, the first 100 are shown and labelled "1-100".
                    // Only the right arrows appear, because page 1 has no previous page.
                    m_iCurrentNum = 1;
                    if (iIndex == 0)
                    {
                        events = eventsListFilterAll.GetRange(0, 100);
                    }

                    m_unFilterLabel.Text = "1-100";
                    m_filterLabel.Text = "1-100";

                    m_unFilterLabel.Visible = true;
                    m_filterLabel.Visible = true;

                    m_unFilterPicLeft.Visible = false;
                    m_filterpicleft.Visible = false;

                    m_unFilterPicRight.Visible = true;
                    m_filterpicright.Visible = true;
                }
            }

            // The tab counters are refreshed before the rows are built, so they reflect every
            // event, not only the 100 shown.
            fnUpdataAlarmNum();
            
            string time; //时间
            string source;//来源
            String plateColor;//车牌颜色
            string remark;
            string vehicleColor;
            string vehicleType;
            string country;
            string matchedList;
            string speed;
            string plateNumber = "";
            string snapshotNum;
            // The grid header is rebuilt after the counters and before any row is appended.
            InitDataGrid();//初始化表头
            foreach (EventLine item in events)
            {
                DataGridViewRow dgrow = new DataGridViewRow();
                time = item.Timestamp.ToLocalTime().ToString();//发生时间
                source = item.SourceName;//来源;

                Dictionary<string, object> keyValuePairs;

                // A custom tag that fails to split into pairs skips that event. The page label was
                // set earlier, so it still counts such events.
                try
                {
                    string str = item.CustomTag.ToString().TrimEnd(';');
                    string[] strArray = str.Split(';');
                    keyValuePairs = strArray.ToDictionary(s => s.Split(':')[0], s => (object)s.Split(':')[1]);
                }
                catch
                {
                    continue;
                }

                // Name holds comma-separated Base64 segments. Each segment is decoded as UTF-8,
                // the texts are joined with commas, and the final comma is cut off, so two
                // segments give "first,second". A segment that is not valid Base64 skips the whole
                // row.
                if (keyValuePairs.ContainsKey("Name"))
                {
                    try
                    {
                        string[] str = keyValuePairs["Name"].ToString().Split(',');
                        matchedList = "";
                        foreach (string s in str)
                        {
                            matchedList += Encoding.UTF8.GetString(Convert.FromBase64String(s));
                            matchedList += ",";

                        }

                        matchedList = matchedList.Substring(0, matchedList.Length - 1);

                    }
                    catch
                    {
                        continue;
                    }
                }
                else
                {
                    // Without Name, the matched-list column shows "None", and in this renderer the
                    // event is still listed.
                    matchedList = "None"; //报警类型
                }

                if (keyValuePairs.ContainsKey("Color"))
                {
                    String s_Color = keyValuePairs["Color"].ToString();
                    // Colour, vehicle type and plate colour codes are turned into text by
                    // fnParseVehicleColor, fnParseVehicleType and fnParsePlateColor. A missing key
                    // leaves that cell empty.
                    vehicleColor = fnParseVehicleColor(s_Color);//车辆颜色
                }
                else
                {
                    vehicleColor = ""; //车辆颜色
                }

                if (keyValuePairs.ContainsKey("VehicleType"))
                {
                    String s_VehicleType = keyValuePairs["VehicleType"].ToString();
                    vehicleType = fnParseVehicleType(s_VehicleType);//车辆类型
                }
                else
                {
                    vehicleType = ""; //车辆类型
                }

                // SnapshotNum defaults to "0"; here it only decides which icon goes in the first
                // cell.
                if (keyValuePairs.ContainsKey("SnapshotNum"))
                {
                    snapshotNum = keyValuePairs["SnapshotNum"].ToString();
                }
                else
                {
                    snapshotNum = "0";
                }

                if (keyValuePairs.ContainsKey("PlateNumber"))
                {
                    plateNumber = keyValuePairs["PlateNumber"].ToString();//车牌
                }
                else
                {
                    plateNumber = "";//车牌
                }

                //国家
                if (keyValuePairs.ContainsKey("Country"))
                {
                    String s_Country = keyValuePairs["Country"].ToString();
                    // The Country value is used as the key into countryIndex, and the text of the
                    // entry it returns fills the country cell.
                    country = countryIndex[s_Country].ToString();
                }
                else
                {
                    country = "";//国家
                }

                if (keyValuePairs.ContainsKey("PlateColor"))
                {
                    String s_plateColor = keyValuePairs["PlateColor"].ToString();
                    plateColor = fnParsePlateColor(s_plateColor);//车牌颜色
                }
                else
                {
                    plateColor = "";//车牌颜色
                }

                if (keyValuePairs.ContainsKey("Speed"))
                {
                    speed = keyValuePairs["Speed"].ToString();
                }
                else
                {
                    speed = "";
                }

                // This renderer gives events an empty remark column.
                remark = "";

                // The Tag holds the EventLine, which OnCellClick reads back with "as EventLine"
                // before loading the event details.
                dgrow.Tag = item;
                // A snapshot count above zero shows the image from m_pictureBoxImageIcon, and 0 or
                // less shows the image from m_pictureBoxNull. The image is saved into a byte array
                // in its own raw format for the first cell. The CreateCells arguments follow the
                // column order, which puts the remark at cell index 10, where m_buttonSave_Click
                // writes it.
                int iNum = System.Convert.ToInt32(snapshotNum);
                if (iNum > 0)
                {
                    System.IO.MemoryStream MStream = new System.IO.MemoryStream();
                    this.m_pictureBoxImageIcon.Image.Save(MStream, this.m_pictureBoxImageIcon.Image.RawFormat);
                    byte[] arrImage = MStream.ToArray();
                    dgrow.CreateCells(m_DataGridAlarm, arrImage, time, matchedList, plateNumber, source, vehicleColor, vehicleType, country, plateColor, speed, remark);
                }
                else
                {
                    System.IO.MemoryStream MStream = new System.IO.MemoryStream();
                    this.m_pictureBoxNull.Image.Save(MStream, this.m_pictureBoxNull.Image.RawFormat);
                    byte[] arrImage = MStream.ToArray();
                    dgrow.CreateCells(m_DataGridAlarm, arrImage, time, matchedList, plateNumber, source, vehicleColor, vehicleType, country, plateColor, speed, remark);
                }

                // Inserting at RowCount appends at the bottom, so rows keep the order of the
                // events list.
                int index = this.m_DataGridAlarm.RowCount;
                this.m_DataGridAlarm.Rows.Insert(index, dgrow);
            }
        }

        /// <summary>
        /// Draws one tab of alarms. iFilterType 0 reads the cached alarmsListForAnprType and 1
        /// reads the search result alarmsListFilterAll; iIndex 0, 1 and 2 pick all, read and
        /// unread. Either source rebuilds listReaded, listUnread and the counters, which
        /// OnCellClick later adjusts one alarm at a time. Any other filter type leaves the alarm
        /// list empty, so the grid keeps only its header.
        /// </summary>
        private void fnParseFilterAlarms(int iFilterType, int iIndex)
        {
            listReaded.Clear();
            listUnread.Clear();

            m_iAllAlarm = 0;
            m_iAlarmReaded = 0;
            m_iAlarmUnread = 0;

            List<AlarmLine> alarms = new List<AlarmLine>();
            int iCount;
            if (iFilterType == 0)
            {
                iCount = 0;
                // State 4 or 100 counts as read, and every other state counts as unread. For
                // example, states 4, 100 and 1 give two read, one unread and three in all.
                foreach (AlarmLine item in alarmsListForAnprType)
                {
                    if (item.State == 4 || item.State == 100)
                    {
                        listReaded.Add(item);
                        m_iAlarmReaded = m_iAlarmReaded + 1;
                    }
                    else
                    {
                        listUnread.Add(item);
                        m_iAlarmUnread = m_iAlarmUnread + 1;
                    }
                }

                m_iAllAlarm = m_iAlarmReaded + m_iAlarmUnread;

                // iCount is the size of the chosen tab's list. An iIndex outside 0 to 2 leaves it
                // at 0, so nothing is shown.
                if (iIndex == 0)
                {
                    iCount = m_iAllAlarm;

                }
                else if (iIndex == 1)
                {
                    iCount = m_iAlarmReaded;
                }
                else if (iIndex == 2)
                {
                    iCount = m_iAlarmUnread;
                }

                if (iCount == 0)
                {
                    m_iCurrentNum = 0;
                    m_unFilterLabel.Visible = false;
                    m_filterLabel.Visible = false;
                    m_unFilterPicLeft.Visible = false;
                    m_filterpicleft.Visible = false;
                    m_unFilterPicRight.Visible = false;
                    m_filterpicright.Visible = false;

                    m_unFilterLabel.Text = "0-0";
                    m_filterLabel.Text = "0-0";

                }
                else if (iCount > 0 && iCount <= 100)
                {
                    m_iCurrentNum = 1;

                    m_unFilterLabel.Text = m_iCurrentNum.ToString() + "-" + iCount.ToString();
                    m_filterLabel.Text = m_iCurrentNum.ToString() + "-" + iCount.ToString();

                    // On a single page, the chosen list itself is displayed, not a copy made by
                    // GetRange.
                    if (iIndex == 0)
                    {
                        alarms = alarmsListForAnprType;
                    }
                    else if (iIndex == 1)
                    {
                        alarms = listReaded;
                    }
                    else
                    {
                        alarms = listUnread;
                    }

                    m_unFilterLabel.Visible = true;
                    m_filterLabel.Visible = true;

                    m_unFilterPicLeft.Visible = false;
                    m_filterpicleft.Visible = false;

                    m_unFilterPicRight.Visible = false;
                    m_filterpicright.Visible = false;
                }
                else
                {
                    // With more than 100 alarms, only the first 100 of the chosen list are built,
                    // and the right arrows allow the next page.
                    m_iCurrentNum = 1;
                    if (iIndex == 0)
                    {
                        alarms = alarmsListForAnprType.GetRange(0, 100);
                    }
                    else if (iIndex == 1)
                    {
                        alarms = listReaded.GetRange(0, 100);
                    }
                    else
                    {
                        alarms = listUnread.GetRange(0, 100);
                    }

                    m_unFilterLabel.Text = "1-100";
                    m_filterLabel.Text = "1-100";

                    m_unFilterLabel.Visible = true;
                    m_filterLabel.Visible = true;
                    m_filterpicleft.Visible = false;
                    m_unFilterPicLeft.Visible = false;

                    m_unFilterPicRight.Visible = true;
                    m_filterpicright.Visible = true;
                }
            }

            if (iFilterType == 1)
            {
                // These are the same steps as above, applied to alarmsListFilterAll, the capped
                // search result. Filter types 0 and 1 exclude each other, so only one of the two
                // blocks runs.
                iCount = 0;

                foreach (AlarmLine item in alarmsListFilterAll)
                {
                    if (item.State == 4 || item.State == 100)
                    {
                        listReaded.Add(item);
                        m_iAlarmReaded = m_iAlarmReaded + 1;
                    }
                    else
                    {
                        listUnread.Add(item);
                        m_iAlarmUnread = m_iAlarmUnread + 1;
                    }
                }

                m_iAllAlarm = m_iAlarmReaded + m_iAlarmUnread;

                if (iIndex == 0)
                {
                    iCount = m_iAllAlarm;

                }
                else if (iIndex == 1)
                {
                    iCount = m_iAlarmReaded;
                }
                else if (iIndex == 2)
                {
                    iCount = m_iAlarmUnread;
                }

                if (iCount == 0)
                {
                    m_iCurrentNum = 0;
                    m_unFilterLabel.Visible = false;
                    m_filterLabel.Visible = false;
                    m_unFilterPicLeft.Visible = false;
                    m_filterpicleft.Visible = false;
                    m_unFilterPicRight.Visible = false;
                    m_filterpicright.Visible = false;

                    m_unFilterLabel.Text = "0-0";
                    m_filterLabel.Text = "0-0";

                }
                else if (iCount > 0 && iCount <= 100)
                {
                    m_iCurrentNum = 1;

                    if (iIndex == 0)
                    {
                        alarms = alarmsListFilterAll;
                    }
                    else if (iIndex == 1)
                    {
                        alarms = listReaded;
                    }
                    else
                    {
                        alarms = listUnread;
                    }
                    m_unFilterLabel.Text = m_iCurrentNum.ToString() + "-" + iCount.ToString();
                    m_filterLabel.Text = m_iCurrentNum.ToString() + "-" + iCount.ToString();

                    m_unFilterLabel.Visible = true;
                    m_filterLabel.Visible = true;

                    m_unFilterPicLeft.Visible = false;
                    m_filterpicleft.Visible = false;

                    m_unFilterPicRight.Visible = false;
                    m_filterpicright.Visible = false;
                }
                else
                {
                    m_iCurrentNum = 1;
                    if (iIndex == 0)
                    {
                        alarms = alarmsListFilterAll.GetRange(0, 100);
                    }
                    else if (iIndex == 1)
                    {
                        alarms = listReaded.GetRange(0, 100);
                    }
                    else
                    {
                        alarms = listUnread.GetRange(0, 100);
                    }
                    m_unFilterLabel.Text = "1-100";
                    m_filterLabel.Text = "1-100";

                    m_unFilterLabel.Visible = true;
                    m_filterLabel.Visible = true;

                    m_unFilterPicLeft.Visible = false;
                    m_filterpicleft.Visible = false;

                    m_unFilterPicRight.Visible = true;
                    m_filterpicright.Visible = true;
                }
            }

            // The counters reach the tab labels before the rows are built.
            fnUpdataAlarmNum();
            string time; //时间
            string source;//来源
            String plateColor;//车牌颜色
            string remark;
            string vehicleColor;
            string vehicleType;
            string country;
            string matchedList;
            string speed;
            string plateNumber = "";
            string snapshotNum;
            InitDataGrid();//初始化表头

            // A row is added for each non-null alarm, except when its description cannot be split
            // into pairs, when a Name segment fails to decode, or when it lacks Name while search
            // type 0 is selected.
            for (int i = 0; i < alarms.Count; i++)
            {
                DataGridViewRow dgrow = new DataGridViewRow();

                if (alarms[i] != null)
                {
                    time = alarms[i].Timestamp.ToLocalTime().ToString();//发生时间
                    source = alarms[i].SourceName;//来源;

                    Dictionary<string, object> keyValuePairs;

                    try
                    {
                        string str = alarms[i].Description.ToString().TrimEnd(';');
                        string[] strArray = str.Split(';');
                        keyValuePairs = strArray.ToDictionary(s => s.Split(':')[0], s => (object)s.Split(':')[1]);
                    }
                    catch
                    {
                        continue;
                    }

                    if (keyValuePairs.ContainsKey("Name"))
                    {
                        try
                        {
                            string[] str = keyValuePairs["Name"].ToString().Split(',');
                            matchedList = "";
                            foreach (string s in str)
                            {
                                matchedList += Encoding.UTF8.GetString(Convert.FromBase64String(s));
                                matchedList += ",";

                            }

                            matchedList = matchedList.Substring(0, matchedList.Length - 1);

                        }
                        catch
                        {
                            continue;
                        }
                    }
                    else
                    {
                        matchedList = "None"; //报警类型
                        // With search type index 0, only alarms carrying a Name key are listed.
                        // With no type chosen (-1), they are listed with "None". The page label
                        // was computed before this test, so it also counts skipped alarms.
                        if (m_comboSearchType.SelectedIndex == 0)
                        {
                            continue;
                        }
                    }

                    if (keyValuePairs.ContainsKey("Color"))
                    {
                        String s_Color = keyValuePairs["Color"].ToString();
                        vehicleColor = fnParseVehicleColor(s_Color);//车辆颜色
                    }
                    else
                    {
                        vehicleColor = ""; //车辆颜色
                    }

                    if (keyValuePairs.ContainsKey("VehicleType"))
                    {
                        String s_VehicleType = keyValuePairs["VehicleType"].ToString();
                        vehicleType = fnParseVehicleType(s_VehicleType);//车辆类型
                    }
                    else
                    {
                        vehicleType = ""; //车辆类型
                    }

                    if (keyValuePairs.ContainsKey("SnapshotNum"))
                    {
                        snapshotNum = keyValuePairs["SnapshotNum"].ToString();
                    }
                    else
                    {
                        snapshotNum = "0";
                    }

                    if (keyValuePairs.ContainsKey("PlateNumber"))
                    {
                        plateNumber = keyValuePairs["PlateNumber"].ToString();//车牌
                    }
                    else
                    {
                        plateNumber = "";//车牌
                    }

                    //国家
                    if (keyValuePairs.ContainsKey("Country"))
                    {
                        String s_Country = keyValuePairs["Country"].ToString();
                        country = countryIndex[s_Country].ToString();
                    }
                    else
                    {
                        country = "";//国家
                    }

                    if (keyValuePairs.ContainsKey("PlateColor"))
                    {
                        String s_plateColor = keyValuePairs["PlateColor"].ToString();
                        plateColor = fnParsePlateColor(s_plateColor);//车牌颜色
                    }
                    else
                    {
                        plateColor = "";//车牌颜色
                    }

                    if (keyValuePairs.ContainsKey("Speed"))
                    {
                        speed = keyValuePairs["Speed"].ToString();
                    }
                    else
                    {
                        speed = "";
                    }

                    remark = "";

                    if (alarms[i].State == 100)
                    {
                        // For state 100, which m_buttonSave_Click sets on the server when a
                        // non-empty remark is saved, the remark comes from the first entry of the
                        // server's alarm history. Each such alarm costs one server call on every
                        // draw.
                        AlarmHistory[] alarmHistory = alarmClient.GetAlarmHistory(alarms[i].Id);
                        if (alarmHistory.Count() > 0)
                        {
                            if (alarmHistory[0].Text != "")
                            {
                                remark = alarmHistory[0].Text;

                                // The cached Description is rewritten so the text also holds the
                                // remark. Everything from the first "Remark" onward is dropped,
                                // and "Remark:" plus the new Base64 and ";" is appended. For
                                // example, "Speed:50;Remark:xyz;" becomes "Speed:50;Remark:<new
                                // Base64>;". Split always returns at least one element, so index 0
                                // exists.
                                string s = alarms[i].Description;
                                if (s.Contains("Remark"))
                                {
                                    var stringSplit = s.Split(new string[] { "Remark" }, StringSplitOptions.None);
                                    if (stringSplit.Length > 0)
                                    {
                                        s = stringSplit[0];

                                    }
                                }

                                // The remark bytes come from Encoding.Default, the same encoding
                                // m_buttonSave_Click uses.
                                string _Remark64 = Convert.ToBase64String(Encoding.Default.GetBytes(remark));
                                alarms[i].Description = s + "Remark:" + _Remark64 + ";";
                            }
                        }
                    }

                    dgrow.Tag = alarms[i];
                    int iNum = System.Convert.ToInt32(snapshotNum);
                    if (iNum > 0)
                    {
                        System.IO.MemoryStream MStream = new System.IO.MemoryStream();
                        this.m_pictureBoxImageIcon.Image.Save(MStream, this.m_pictureBoxImageIcon.Image.RawFormat);
                        byte[] arrImage = MStream.ToArray();
                        dgrow.CreateCells(m_DataGridAlarm, arrImage, time, matchedList, plateNumber, source, vehicleColor, vehicleType, country, plateColor, speed, remark);
                    }
                    else
                    {
                        System.IO.MemoryStream MStream = new System.IO.MemoryStream();
                        this.m_pictureBoxNull.Image.Save(MStream, this.m_pictureBoxNull.Image.RawFormat);
                        byte[] arrImage = MStream.ToArray();
                        dgrow.CreateCells(m_DataGridAlarm, arrImage, time, matchedList, plateNumber, source, vehicleColor, vehicleType, country, plateColor, speed, remark);
                    }

                    int index = this.m_DataGridAlarm.RowCount;
                    this.m_DataGridAlarm.Rows.Insert(index, dgrow);
                    // Read alarms (state 4 or 100) use the regular 12-pixel font and unread ones
                    // use bold. OnCellClick and m_buttonSave_Click switch a row to regular.
                    if (alarms[i].State == 4 || alarms[i].State == 100)
                    {
                        this.m_DataGridAlarm.Rows[index].DefaultCellStyle.Font = new System.Drawing.Font("宋体", 12, FontStyle.Regular, GraphicsUnit.Pixel);
                    }
                    else
                    {
                        this.m_DataGridAlarm.Rows[index].DefaultCellStyle.Font = new System.Drawing.Font("宋体", 12, FontStyle.Bold, GraphicsUnit.Pixel);
                    }
                }
            }
        }

        /// <summary>
        /// Handles a mouse click on a grid cell. It records the clicked row in _selectedRow and
        /// switches that row to the regular font. In alarm mode it loads the alarm's details and,
        /// if the alarm was unread, marks it read on the server and in every cached list. In event
        /// mode it only loads the event's details.
        /// </summary>
        private void OnCellClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // A click on the header gives RowIndex -1 and clears _selectedRow. Any in-range click
            // switches the row to regular, whatever the row holds.
            if (e.RowIndex >= 0 && e.RowIndex < this.m_DataGridAlarm.Rows.Count)
            {
                _selectedRow = this.m_DataGridAlarm.Rows[e.RowIndex];
                this.m_DataGridAlarm.Rows[e.RowIndex].DefaultCellStyle.Font = new System.Drawing.Font("宋体", 12, FontStyle.Regular, GraphicsUnit.Pixel);
            }
            else
            {
                _selectedRow = null;
            }

            // The mode comes from the combo box as it stands now, so changing the search type
            // without searching again changes how the click is handled.
            if (m_comboSearchType.SelectedIndex == 0 || m_comboSearchType.SelectedIndex == -1)
            {
                if (_selectedRow != null)
                {
                    // A row whose Tag is not an AlarmLine, such as a row left by an event search,
                    // ends the handler here.
                    AlarmLine alarmLine = _selectedRow.Tag as AlarmLine;
                    if (alarmLine == null)
                    {
                        return;
                    }

                    // The alarm is removed from listUnread only while the unread tab is shown, and
                    // only the first item with a matching Id. The break straight after Remove
                    // stops the foreach, so the enumerator never moves over the changed list,
                    // which would throw.
                    if (m_panelUnread.BackColor == Color.Gray)
                    {
                        foreach (AlarmLine item in listUnread)
                        {
                            if (item.Id == alarmLine.Id)
                            {
                                listUnread.Remove(item);
                                break;
                            }
                        }
                    }           

                    //获取图片
                    fnGetDetailData();

                    //更改状态至已读
                    if (alarmLine.State != 4 && alarmLine.State != 100)
                    {
                        // Only alarms not yet read reach this block, so an alarm with a remark
                        // keeps state 100. The local state changes first, then the server state.
                        alarmLine.State = 4;
                        _selectedRow.Tag = alarmLine;

                        // Writes state 4 back to the server; the alarm keeps its priority.
                        alarmClient.UpdateAlarm(alarmLine.Id, "", 4, alarmLine.Priority, DateTime.UtcNow, "");
                        // The counters move by one instead of being recounted: 3 read and 5 unread
                        // become 4 and 4, and fnUpdataAlarmNum shows the new numbers.
                        m_iAlarmReaded++;
                        m_iAlarmUnread--;
                        fnUpdataAlarmNum();

                        // The alarm Id can appear in three cached lists. Each list gets state 4 on
                        // its first match, so a later draw from any of them shows the alarm as
                        // read.
                        foreach (AlarmLine item in alarmsListFilterAll)
                        {
                            if (item.Id == alarmLine.Id)
                            {
                                item.State = 4;
                                break;
                            }
                        }

                       foreach (AlarmLine item in alarmsListForAnprTypeAll)
                       {
                           if (item.Id == alarmLine.Id)
                           {
                               item.State = 4;
                               break;
                            }
                        }

                       foreach (AlarmLine item in alarmsListForAnprType)
                       {
                           if (item.Id == alarmLine.Id)
                           {
                               item.State = 4;
                               break;
                            }
                        }
                    }
                }
            }
            else
            {
                if (_selectedRow != null)
                {
                    // In event mode a click changes no state; the EventLine only needs to be
                    // present before fnGetDetailEventData runs.
                    EventLine eventLine = _selectedRow.Tag as EventLine;
                    if (eventLine == null)
                    {
                        return;
                    }

                    //获取图片
                    fnGetDetailEventData();
                }
            }
        }

        /// <summary>
        /// 保存备注
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_buttonSave_Click(object sender, EventArgs e)
        {
            // Saves the text in m_szRemark for the alarm held in m_displayAlarm, matched by
            // m_displayAlarm.EventHeader.ID, and returns at once when no alarm is displayed.
            if (m_displayAlarm == null)
            {
                return;
            }

            // In each cached list, only the first alarm with the matching Id changes. Its
            // description keeps everything before the first "Remark" and gets "Remark:<Base64>;"
            // appended, so the remark must be the last pair, or later pairs are lost. An empty
            // remark encodes to an empty Base64 string and gives "Remark:;". A non-empty remark
            // sets state 100; an empty one leaves the local state unchanged.
            foreach (AlarmLine alarm in alarmsListFilterAll)
            {
                if (alarm.Id == m_displayAlarm.EventHeader.ID)
                {
                    string s = alarm.Description;
                    if (s.Contains("Remark"))
                    {
                        var stringSplit = s.Split(new string[] { "Remark" }, StringSplitOptions.None);
                        if (stringSplit.Length > 0)
                        {
                            s = stringSplit[0];

                        }
                    }

                    string _Remark64 = Convert.ToBase64String(Encoding.Default.GetBytes(m_szRemark.Text));
                    alarm.Description = s + "Remark:" + _Remark64 + ";";
                    if (m_szRemark.Text != "")
                    {
                        alarm.State = 100;
                    }
                    break;
                }
            }

            // The same rewrite is applied to the cached list used when no filter is set, so both
            // sources agree until the next search replaces them.
            foreach (AlarmLine alarm in alarmsListForAnprType)
            {
                if (alarm.Id == m_displayAlarm.EventHeader.ID)
                {

                    string s = alarm.Description;
                    if (s.Contains("Remark"))
                    {
                        var stringSplit = s.Split(new string[] { "Remark" }, StringSplitOptions.None);
                        if (stringSplit.Length > 0)
                        {
                            s = stringSplit[0];

                        }
                    }

                    string _Remark64 = Convert.ToBase64String(Encoding.Default.GetBytes(m_szRemark.Text));
                    alarm.Description = s + "Remark:" + _Remark64 + ";";
                    if (m_szRemark.Text != "")
                    {
                        alarm.State = 100;
                    }
                    break;
                }
            }

            for (int i = 0; i < m_DataGridAlarm.Rows.Count; i++)
            {
                // An event row (left by an event search) holds no AlarmLine and is skipped.
                AlarmLine displayAlarmLine = m_DataGridAlarm.Rows[i].Tag as AlarmLine;
                if (displayAlarmLine != null && displayAlarmLine.Id == m_displayAlarm.EventHeader.ID)
                {
                    // Each grid row holding this alarm gets the same description rewrite and the
                    // remark text in cell 10. The row is also switched to the regular font.
                    string s = displayAlarmLine.Description;
                    if (s.Contains("Remark"))
                    {
                        var stringSplit = s.Split(new string[] { "Remark" }, StringSplitOptions.None);
                        if (stringSplit.Length > 0)
                        {
                            s = stringSplit[0];
                        }
                    }

                    string _Remark64 = Convert.ToBase64String(Encoding.Default.GetBytes(m_szRemark.Text));
                    displayAlarmLine.Description = s + "Remark:" + _Remark64 + ";";
                    m_DataGridAlarm.Rows[i].Tag = displayAlarmLine;
                    // Column 10 is the remark column: it follows the image, time, matched list, plate,
                    // source, vehicle colour, vehicle type, country, plate colour and speed columns.
                    m_DataGridAlarm.Rows[i].Cells[10].Value = m_szRemark.Text;
                    m_DataGridAlarm.Rows[i].DefaultCellStyle.Font = new System.Drawing.Font("宋体", 12, FontStyle.Regular, GraphicsUnit.Pixel);
                }
            }

            // The server receives the remark text with state 4 for an empty remark and 100
            // otherwise, so clearing a remark returns the alarm to plain read. The priority is
            // taken from the displayed alarm. On the next draw, state 100 alarms read their remark
            // back from the server's history.
            if (m_szRemark.Text == "")
            {
                alarmClient.UpdateAlarm(m_displayAlarm.EventHeader.ID, m_szRemark.Text, 4, m_displayAlarm.EventHeader.Priority, DateTime.UtcNow, "");

            }
            else
            {
                alarmClient.UpdateAlarm(m_displayAlarm.EventHeader.ID, m_szRemark.Text, 100, m_displayAlarm.EventHeader.Priority, DateTime.UtcNow, "");
            }
        }
    }
}
