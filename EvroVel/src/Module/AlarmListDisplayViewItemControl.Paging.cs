/*
 * Pages an alarm or event grid forward in blocks of 100 and handles the filter, layout and input
 * controls around it. fnGetRightRangeAlarm picks the alarm or event path from the search type
 * combo. Each path chooses a source list and advances the shared 1-based page start m_iCurrentNum.
 * It then sets the arrow pictures and range labels, rebuilds the grid through InitDataGrid, and
 * adds one row per line by parsing its semicolon-separated key:value text. Clearing the search
 * resets the filter controls and reloads the list through fnParseFilterAlarms, using the quick
 * filter whose panel is gray.
 */
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using VideoOS.Platform.Proxy.Alarm;
using VideoOS.Platform.Proxy.AlarmClient;
using System;
using System.Text;
using System.Drawing;
using System.IO;
using System.ComponentModel;

namespace EvroVel.Module
{
    public partial class AlarmListDisplayViewItemControl : VideoOS.Platform.Client.ViewItemUserControl
    {
        /// <summary>
        /// Moves the alarm grid forward one page of 100. iIndex picks the list: 0 for all, 1 for
        /// listReaded, 2 for listUnread. With iIndex 0, alarmsListForAnprType is used when
        /// iFilterType is 0, or when it is 1 and the clear button is hidden; otherwise
        /// alarmsListFilterAll is used. Despite its name, iStartNum holds the list's total count,
        /// not a start position.
        /// </summary>
        private void fnGetRightRangeALarmForAnpr(int iFilterType,int iIndex)
        {
            string strTime;
            string strLicence;
            string strColor;
            string strType;
            string strSourceName;
            string strRemark = "";
            string strMatchedList;
            string strAlarmCountry;
            string strPlateColor;
            string strSpeed;
            string strSnapshotNum = "";
            int iStartNum = 0;
            int iEndNum = 0;
            List<AlarmLine> alarmListNow = new List<AlarmLine>();

            if (iIndex == 0)
            {
                if (iFilterType == 0)
                {
                    alarmListNow = alarmsListForAnprType;
                    iStartNum = alarmListNow.Count;
                } 
                else if (iFilterType == 1 && !m_buttonClearSearch.Visible)
                {
                    alarmListNow = alarmsListForAnprType;
                    iStartNum = alarmListNow.Count;
                }
                else
                {
                    alarmListNow = alarmsListFilterAll;
                    iStartNum = alarmListNow.Count;
                }
            }
            else if (iIndex == 1)
            {
                alarmListNow = listReaded;
                iStartNum = alarmListNow.Count;
            }
            else
            {
                alarmListNow = listUnread;
                iStartNum = alarmListNow.Count;
            }

            // m_iCurrentNum is the 1-based first row of the page on screen. With 250 alarms and
            // m_iCurrentNum at 1, 249 >= 100, so it moves to 101; 149 rows remain, so the page is
            // 101-200. The next call moves it to 201, leaves 49 rows, and shows 201-250 as the
            // last page.
            if (iStartNum - m_iCurrentNum >= 100)
            {
                m_iCurrentNum = m_iCurrentNum + 100;
                // At most 100 rows from the new start on means this is the last page. It ends
                // at the list end and the right arrow pictures hide.
                if (iStartNum - m_iCurrentNum < 100)
                {
                    m_unFilterPicLeft.Visible = true;
                    m_filterpicleft.Visible = true;
                    m_unFilterPicRight.Visible = false;
                    m_filterpicright.Visible = false;
                    iEndNum = iStartNum;
                    m_bRightTab = true;
                }
                else
                {
                    // Full page case: the range ends at start + 99, both arrow pairs stay visible
                    // and m_bRightTab is cleared.
                    m_unFilterPicLeft.Visible = true;
                    m_filterpicleft.Visible = true;
                    m_unFilterPicRight.Visible = true;
                    m_filterpicright.Visible = true;
                    iEndNum = m_iCurrentNum + 99;
                    m_bRightTab = false;
                }
            }
            else if (m_bRightTab)
            {
                m_unFilterPicLeft.Visible = true;
                m_filterpicleft.Visible = true;
                m_unFilterPicRight.Visible = false;
                m_filterpicright.Visible = false;
                iEndNum = iStartNum;
            }
            else
            {
                return;
            }

            // An empty list hides both range labels and sets their text to 0-0; otherwise both
            // show the same first-last range.
            if (iStartNum == 0)
            {
                m_unFilterLabel.Visible = false;
                m_filterLabel.Visible = false;
                m_unFilterLabel.Text = "0-0";
                m_filterLabel.Text = "0-0";
            }
            else
            {
                m_unFilterLabel.Text = m_iCurrentNum.ToString() + "-" + iEndNum.ToString();
                m_filterLabel.Text = m_iCurrentNum.ToString() + "-" + iEndNum.ToString();
                m_unFilterLabel.Visible = true;
                m_filterLabel.Visible = true;
            }
            InitDataGrid();
            // h is the 0-based list index, so the page 101-200 reads alarmListNow[100] through
            // alarmListNow[199]. Each row is inserted at the grid's current end, so grid order
            // follows list order.
            for (int h = m_iCurrentNum - 1; h < iEndNum; h++)
            {
                AlarmLine line = alarmListNow[h];
                DataGridViewRow row = new DataGridViewRow();

                if (line != null)
                {
                    strTime = line.Timestamp.ToLocalTime().ToString();
                    strSourceName = line.SourceName;
                    string strTemp = line.Description.ToString().TrimEnd(';');
                    Dictionary<string, string> dict;
                    try
                    {
                        // Description is read as key:value items separated by semicolons, e.g.
                        // PlateNumber:AB123;Speed:60; gives two entries. An item without a colon,
                        // an empty Description or a repeated key throws, and the catch skips the
                        // whole row. Any text after a second colon in an item is dropped.
                        string s = line.Description.ToString().TrimEnd(';');
                        var items = s.Split(';');
                        dict = items.ToDictionary(m => m.Split(':')[0], m => m.Split(':')[1]);
                    }
                    catch
                    {
                        continue;
                    }
       
                    if (dict.ContainsKey("Name"))
                    {
                        try
                        {
                            // Name holds comma-separated Base64 pieces. Each piece is decoded as
                            // UTF-8 and the pieces are rejoined with commas into strMatchedList.
                            // One undecodable piece skips the row. Without the key the cell shows
                            // "None".
                            var strListNames = dict["Name"].ToString().Split(',');
                            strMatchedList = "";
                            foreach (var strtemp in strListNames)
                            {
                                strMatchedList += Encoding.UTF8.GetString(Convert.FromBase64String(strtemp));
                                strMatchedList += ",";
                            }
                            // Removes the comma appended after the last decoded name.
                            strMatchedList = strMatchedList.Substring(0, strMatchedList.Length - 1);
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    else
                        strMatchedList = "None";
                    // Color, VehicleType and PlateColor hold raw values that the fnParse helpers
                    // turn into display text; a missing key leaves that cell empty.
                    if (dict.ContainsKey("Color"))
                    {
                        strTemp = dict["Color"].ToString();
                        strColor = fnParseVehicleColor(strTemp);
                    }
                    else strColor = "";
                    if (dict.ContainsKey("VehicleType"))
                    {
                        strTemp = dict["VehicleType"].ToString();
                        strType = fnParseVehicleType(strTemp);
                    }
                    else strType = "";
                    // A missing SnapshotNum counts as 0, which later selects the empty picture
                    // instead of the image icon.
                    if (dict.ContainsKey("SnapshotNum")) 
                        strSnapshotNum = dict["SnapshotNum"].ToString();
                    else
                        strSnapshotNum = "0";
                    if (dict.ContainsKey("PlateNumber")) strLicence = dict["PlateNumber"].ToString();
                    else strLicence = "";
                    // The Country value is mapped to its display text through countryIndex.
                    if (dict.ContainsKey("Country"))
                    {
                        strTemp = dict["Country"].ToString();
                        strAlarmCountry = countryIndex[strTemp].ToString();
                    }
                    else strAlarmCountry = "";
                    if (dict.ContainsKey("PlateColor"))
                    {
                        strTemp = dict["PlateColor"].ToString();
                        strPlateColor = fnParsePlateColor(strTemp);
                    }
                    else strPlateColor = "";
                    if (dict.ContainsKey("Speed")) strSpeed = dict["Speed"].ToString();
                    else strSpeed = "";

                    strRemark = "";

                    // Only state 100 alarms get a remark, taken from the first alarm history entry
                    // that alarmClient returns for this line's Id. Non-empty text is shown and
                    // also written into the line's Description. Everything from the first Remark
                    // onward is cut off, then Remark: plus the Base64 of the text in
                    // Encoding.Default and a semicolon is appended, so repeated loads keep one
                    // Remark item. Any failure is swallowed and the remark stays empty.
                    if (line.State == 100)
                    {
                        //修改除TAG以外的其他信息
                        try
                        {
                            AlarmHistory[] alarmHistory = alarmClient.GetAlarmHistory(line.Id);
                            if (alarmHistory.Count() > 0 && alarmHistory[0].Text != "")
                            {
                                strRemark = alarmHistory[0].Text;
                                string strTempContent = line.Description;
                                if (strTempContent.Contains("Remark"))
                                {
                                    string[] strSeparator = { "Remark" };
                                    string[] strParts = strTempContent.Split(strSeparator, System.StringSplitOptions.None);
                                    if (strParts.Length > 0) strTempContent = strParts[0];
                                }
                                string strRemark64 = Convert.ToBase64String(Encoding.Default.GetBytes(strRemark));
                                line.Description = strTempContent + "Remark:" + strRemark64 + ";";
                            }
                        }
                        catch
                        {
                        }
                    }
                    row.Tag = line;
                    // A snapshot count above 0 puts m_pictureBoxImageIcon's picture in the first
                    // cell; otherwise m_pictureBoxNull's picture is used. The picture is saved
                    // into bytes in its own raw format for every row. The cells follow CreateCells
                    // order: picture, time, names, plate, source, color, type, country, plate
                    // color, speed, remark.
                    int iSnapshotNum = Convert.ToInt32(strSnapshotNum);
                    if (iSnapshotNum>0)
                    {
                        MemoryStream tempImage = new MemoryStream();
                        m_pictureBoxImageIcon.Image.Save(tempImage, m_pictureBoxImageIcon.Image.RawFormat);
                        Byte[] pic = tempImage.ToArray();
                        row.CreateCells(m_DataGridAlarm, pic, strTime, strMatchedList, strLicence, strSourceName, strColor, strType, strAlarmCountry, strPlateColor, strSpeed, strRemark);

                        int iRow = m_DataGridAlarm.RowCount;
                        m_DataGridAlarm.Rows.Insert(iRow, row);
                        // Alarms in state 4 or 100 are drawn in regular weight; every other state
                        // is drawn bold.
                        if (line.State == 4 || line.State == 100)
                        {
                            m_DataGridAlarm.Rows[iRow].DefaultCellStyle.Font = new Font("宋体", 12, System.Drawing.GraphicsUnit.Pixel);
                        }
                        else
                        {
                            m_DataGridAlarm.Rows[iRow].DefaultCellStyle.Font = new Font("宋体", 12, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
                        }
                    }
                    else
                    {
                        MemoryStream tempImage = new MemoryStream();
                        m_pictureBoxNull.Image.Save(tempImage, m_pictureBoxNull.Image.RawFormat);
                        Byte[] pic = tempImage.ToArray();
                        row.CreateCells(m_DataGridAlarm, pic, strTime, strMatchedList, strLicence, strSourceName, strColor, strType, strAlarmCountry, strPlateColor, strSpeed, strRemark);

                        int iRow = m_DataGridAlarm.RowCount;
                        m_DataGridAlarm.Rows.Insert(iRow, row);
                        if (line.State == 4 || line.State == 100)
                        {
                            m_DataGridAlarm.Rows[iRow].DefaultCellStyle.Font = new Font("宋体", 12, System.Drawing.GraphicsUnit.Pixel);
                        }
                        else
                        {
                            m_DataGridAlarm.Rows[iRow].DefaultCellStyle.Font = new Font("宋体", 12, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Event version of the alarm pager. Only iIndex 0 fills its list, with a copy of
        /// eventsListFilterAll made by GetRange. Any other iIndex leaves the count at 0, so the
        /// call returns before touching the grid. Rows are built from CustomTag using the same
        /// key:value rules, with an empty remark and no per-state font.
        /// </summary>
        private void fnGetRightRangeEventForAnpr(int iFilterType, int iIndex)
        {
            string strTime;
            string strLicence;
            string strColor;
            string strType;
            string strSourceName;
            string strRemark = "";
            string strMatchedList;
            string strAlarmCountry;
            string strPlateColor;
            string strSpeed;
            string strSnapshotNum = "";
            int iStartNum = 0;
            int iEndNum = 0;
            List<EventLine> eventListNow = new List<EventLine>();

            if (iIndex == 0)
            {
                iStartNum = eventsListFilterAll.Count;
                eventListNow = eventsListFilterAll.GetRange(0,iStartNum);
            }

            // Uses the same 100-row step, but has no m_bRightTab branch. With 150 events the first
            // step shows 101-150; a further call sees 49 rows left and returns, leaving that page
            // as it is.
            if (iStartNum - m_iCurrentNum >= 100)
            {
                m_iCurrentNum = m_iCurrentNum + 100;
                if (iStartNum - m_iCurrentNum < 100)
                {
                    m_unFilterPicLeft.Visible = true;
                    m_filterpicleft.Visible = true;
                    m_unFilterPicRight.Visible = false;
                    m_filterpicright.Visible = false;
                    iEndNum = iStartNum;
                    m_bRightTab = true;
                }
                else
                {
                    m_unFilterPicLeft.Visible = true;
                    m_filterpicleft.Visible = true;
                    m_unFilterPicRight.Visible = true;
                    m_filterpicright.Visible = true;
                    iEndNum = m_iCurrentNum + 99;
                    m_bRightTab = false;
                }
            }
            else
            {
                return;
            }

            if (iStartNum == 0)
            {
                m_unFilterLabel.Visible = false;
                m_filterLabel.Visible = false;
                m_unFilterLabel.Text = "0-0";
                m_filterLabel.Text = "0-0";
            }
            else
            {
                m_unFilterLabel.Text = m_iCurrentNum.ToString() + "-" + iEndNum.ToString();
                m_filterLabel.Text = m_iCurrentNum.ToString() + "-" + iEndNum.ToString();
                m_unFilterLabel.Visible = true;
                m_filterLabel.Visible = true;
            }

            InitDataGrid();
            for (int h = m_iCurrentNum - 1; h < iEndNum; h++)
            {
                EventLine line = eventListNow[h];
                DataGridViewRow row = new DataGridViewRow();

                if (line != null)
                {
                    strTime = line.Timestamp.ToLocalTime().ToString();
                    strSourceName = line.SourceName;
                    string strTemp = line.CustomTag.ToString().TrimEnd(';');
                    Dictionary<string, string> dict;
                    // A malformed CustomTag, or an undecodable Base64 piece in Name, skips the
                    // event just as it does for alarms.
                    try
                    {
                        string s = line.CustomTag.TrimEnd(';');
                        var items = s.Split(';');
                        dict = items.ToDictionary(m => m.Split(':')[0], m => m.Split(':')[1]);
                    }
                    catch
                    {
                        continue;
                    }

                    if (dict.ContainsKey("Name"))
                    {
                        try
                        {
                            var strListNames = dict["Name"].ToString().Split(',');
                            strMatchedList = "";
                            foreach (var strtemp in strListNames)
                            {
                                strMatchedList += Encoding.UTF8.GetString(Convert.FromBase64String(strtemp));
                                strMatchedList += ",";
                            }
                            strMatchedList = strMatchedList.Substring(0, strMatchedList.Length - 1);
                        }
                        catch
                        {
                            continue;
                        }
                    }
                    else
                        strMatchedList = "None";
                    if (dict.ContainsKey("Color"))
                    {
                        strTemp = dict["Color"].ToString();
                        strColor = fnParseVehicleColor(strTemp);
                    }
                    else strColor = "";
                    if (dict.ContainsKey("VehicleType"))
                    {
                        strTemp = dict["VehicleType"].ToString();
                        strType = fnParseVehicleType(strTemp);
                    }
                    else strType = "";
                    if (dict.ContainsKey("SnapshotNum"))
                        strSnapshotNum = dict["SnapshotNum"].ToString();
                    else
                        strSnapshotNum = "0";
                    if (dict.ContainsKey("PlateNumber")) strLicence = dict["PlateNumber"].ToString();
                    else strLicence = "";
                    if (dict.ContainsKey("Country"))
                    {
                        strTemp = dict["Country"].ToString();
                        strAlarmCountry = countryIndex[strTemp].ToString();
                    }
                    else strAlarmCountry = "";
                    if (dict.ContainsKey("PlateColor"))
                    {
                        strTemp = dict["PlateColor"].ToString();
                        strPlateColor = fnParsePlateColor(strTemp);
                    }
                    else strPlateColor = "";
                    if (dict.ContainsKey("Speed")) strSpeed = dict["Speed"].ToString();
                    else strSpeed = "";

                    strRemark = "";

                    row.Tag = line;
                    int iSnapshotNum = Convert.ToInt32(strSnapshotNum);
                    if (iSnapshotNum > 0)
                    {
                        MemoryStream tempImage = new MemoryStream();
                        m_pictureBoxImageIcon.Image.Save(tempImage, m_pictureBoxImageIcon.Image.RawFormat);
                        Byte[] pic = tempImage.ToArray();
                        row.CreateCells(m_DataGridAlarm, pic, strTime, strMatchedList, strLicence, strSourceName, strColor, strType, strAlarmCountry, strPlateColor, strSpeed, strRemark);

                        // Event rows get no font change, so they keep the grid's default style.
                        int iRow = m_DataGridAlarm.RowCount;
                        m_DataGridAlarm.Rows.Insert(iRow, row);
                    }
                    else
                    {
                        MemoryStream tempImage = new MemoryStream();
                        m_pictureBoxNull.Image.Save(tempImage, m_pictureBoxNull.Image.RawFormat);
                        Byte[] pic = tempImage.ToArray();
                        row.CreateCells(m_DataGridAlarm, pic, strTime, strMatchedList, strLicence, strSourceName, strColor, strType, strAlarmCountry, strPlateColor, strSpeed, strRemark);

                        int iRow = m_DataGridAlarm.RowCount;
                        m_DataGridAlarm.Rows.Insert(iRow, row);
                    }
                }
            }
        }

        /// <summary>
        /// Search types 1 and 2 go to the event pager; any other index, including -1 after a clear,
        /// pages alarms. Both arguments are passed through unchanged.
        /// </summary>
        private void fnGetRightRangeAlarm(int iFilterType,int iIndex)
        {
            if (m_comboSearchType.SelectedIndex == 1 || m_comboSearchType.SelectedIndex == 2)
            {
                fnGetRightRangeEventForAnpr(iFilterType, iIndex);
            }
            else
                fnGetRightRangeALarmForAnpr(iFilterType, iIndex);
        }

        /// <summary>
        /// Resets the color, plate, source, camera, date and upper speed limit filters, then hides
        /// the clear button. It also shows again the read/unread tabs and remark editing that event
        /// searches hide, and sets m_iSearchAlarmOrEvent back to 0.
        /// </summary>
        private void m_buttonClearSearch_Click(object sender, EventArgs e)
        {
            m_comboColor.SelectedIndex = -1;
            m_szPlateNumberFilter.Text = "";
            m_szSourceFilter.Text = "";
            m_lstSelectedCamera.Clear();
            m_checkPlate.Checked = false;
            m_labelFilterStatus2.Text = "No filter";
            m_labelFilterStatus1.Text = "No filter";
            m_buttonClearSearch.Visible = false;

            m_dataTimeFrom.Checked = false;
            m_dataTimeEnd.Checked = false;
            m_labelReaded.Visible = true;
            m_labelUnread.Visible = true;
            pictureBox6.Visible = true;
            pictureBox7.Visible = true;
            m_szRemark.Visible = true;
            m_labelRemark.Visible = true;
            m_buttonSave.Visible = true;

            m_szPlateNumberFilter.ReadOnly = false;
            m_uiUpperLimit.Text = "";
            m_comboSearchType.SelectedIndex = -1;
            m_iSearchAlarmOrEvent = 0;

            // The gray quick filter panel is the selected one. The list reloads through
            // fnParseFilterAlarms with filter type 0 and that panel's index: 0 for all, 1 for
            // read, 2 for unread. If no panel is gray, nothing reloads and both labels keep No
            // filter.
            if(m_panelAll.BackColor == Color.Gray)
            {
                m_labelFilterStatus1.Text = "No filter";
                m_labelFilterStatus2.Text = "No filter";
                fnParseFilterAlarms(0, 0);
                return;
            }

            if(m_panelReaded.BackColor == Color.Gray)
            {
                m_labelFilterStatus1.Text = "Readed";
                m_labelFilterStatus2.Text = "Readed";
                fnParseFilterAlarms(0, 1);
                return;
            }

            if(m_panelUnread.BackColor == Color.Gray)
            {
                m_labelFilterStatus1.Text = "Unread";
                m_labelFilterStatus2.Text = "Unread";
                fnParseFilterAlarms(0, 2);
                return;
            }       
        }

        private void dataGridView_CellMouseEnter(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void dataGridView_CellMouseLeave(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Picking any color shows the clear button; setting the selection back to -1 does not hide
        /// it.
        /// </summary>
        private void comboBox_ValueChanged(object sender, EventArgs e)
        {
            int iIndex = -1;
            iIndex = m_comboColor.SelectedIndex;
            if(iIndex != -1)
            {
                m_buttonClearSearch.Visible = true;
            }
        }

        /// <summary>
        /// Toggles the detail panel. When it is hidden the alarm panel is docked to fill the
        /// control; when it is shown the alarm panel is undocked. autosize.DetailVisble receives
        /// the same state.
        /// </summary>
        private void alarmGridMaxMim(object sender, EventArgs e)
        {

            if (m_panelDetail.Visible == true)
            {
                m_panelAlarmAll.Dock = DockStyle.Fill;
                m_panelDetail.Visible = false;
                autosize.DetailVisble(false);
            }
            else
            {
                m_panelDetail.Visible = true;
                m_panelAlarmAll.Dock = DockStyle.None;
                autosize.DetailVisble(true);
            }
        }

        /// <summary>
        /// Search types 1 and 2 hide the read/unread tabs and remark editing, and select the All
        /// panel by painting it gray. This matches the event pager, which only reads the full event
        /// list. Other types show those controls again but leave the panel colors alone.
        /// </summary>
        private void m_comboSearchType_SelectedIndexChanged(object sender, EventArgs e)
        {
            int iIndex = m_comboSearchType.SelectedIndex;
            if (iIndex != -1)
            {
                m_buttonClearSearch.Visible = true;
            }

            if (iIndex == 1 || iIndex == 2)
            {
                m_labelReaded.Visible = false;
                m_labelUnread.Visible = false;
                pictureBox6.Visible = false;
                pictureBox7.Visible = false;
                m_szRemark.Visible = false;
                m_labelRemark.Visible = false;
                m_buttonSave.Visible = false;

                m_panelReaded.BackColor = m_panelQuickFilter.BackColor;
                m_panelUnread.BackColor = m_panelQuickFilter.BackColor;
                m_panelAll.BackColor = Color.Gray;
                
            }
            else
            {
                m_labelReaded.Visible = true;
                m_labelUnread.Visible = true;
                pictureBox6.Visible = true;
                pictureBox7.Visible = true;
                m_szRemark.Visible = true;
                m_labelRemark.Visible = true;
                m_buttonSave.Visible = true;
            }
        }

        /// <summary>
        /// Checking the box empties the plate filter and makes it read-only; unchecking only
        /// unlocks it and does not restore the old text.
        /// </summary>
        private void m_checkPlate_Click(object sender, EventArgs e)
        {
            bool bCheckPlate = m_checkPlate.Checked;
            if(bCheckPlate)
            {
                m_szPlateNumberFilter.ReadOnly = true;
                m_szPlateNumberFilter.Text = "";
            }
            else
            {
                m_szPlateNumberFilter.ReadOnly = false;
            }
        }

        /// <summary>
        /// Column 10 receives the remark, the last value CreateCells fills. When the grid is wider
        /// than 1230 pixels, e.g. 1400, i is 170 and the column goes back to NotSet, following the
        /// grid's auto-size mode. At 1230 pixels or less it is fixed at 230 pixels wide.
        /// </summary>
        private void m_DataGridAlarm_Paint(object sender, PaintEventArgs e)
        {
            int i = m_DataGridAlarm.Size.Width-1230;
            if (i > 0)
            {
                m_DataGridAlarm.Columns[10].AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet;
            }
            else
            {
                m_DataGridAlarm.Columns[10].Width = 230;
                m_DataGridAlarm.Columns[10].AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
            }
        }

        /// <summary>
        /// The key filter admits only digits and backspace, so this check mainly catches pasted
        /// text or numbers too large for int, e.g. 99999999999, which fails TryParse and shows the
        /// message. Empty text passes silently.
        /// </summary>
        private void m_uiUpperLimit_TextChanged(object sender, EventArgs e)
        {
            string strTempText = m_uiUpperLimit.Text;
            if (strTempText == "") return;
            int iSpeedLimit = 0;
            bool bSpeedLimit = int.TryParse(strTempText, out iSpeedLimit);
            if (!bSpeedLimit) MessageBox.Show("Illegal Speed Upper Limi.");
        }

        private void m_uiLowerLimit_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace (character 8) and digits get through; every other key, including minus and
            // the decimal point, is dropped by marking it handled.
            if (e.KeyChar != 8)
            {
                if (!char.IsDigit(e.KeyChar))
                {
                    e.Handled = true;
                }
            }
        }

        private void m_uiUpperLimit_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Applies the same digit-and-backspace filter as the lower limit box.
            if (e.KeyChar != 8)
            {
                if (!char.IsDigit(e.KeyChar))
                {
                    e.Handled = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // A control the host disposes gets no more live alarms.
            if (disposing)
                ClosePlun();
            // Designer-created components are released after ClosePlun, and the base class
            // disposes last.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
