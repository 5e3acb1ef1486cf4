/*
 * Turns incoming platform alarm messages into a live view of ANPR watch-list hits: a grid of at
 * most 100 rows per page plus a detail panel with snapshots and camera video.
 * NewAlarmMessageHandler moves onto the UI thread and keeps only messages that
 * fnParseVehicleAlarmType accepts. It stores each hit in a full history and a capped newest-first
 * list, recounts read and unread totals, and parses the description into display fields. It then
 * updates the grid according to the filter label text and the visible paging buttons. When no row
 * is selected, it sets _SelectCameraFQID before calling FillCameraSelection, which depends on it.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Drawing.Imaging;

using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Client;
using VideoOS.Platform.Data;
using VideoOS.Platform.Proxy.ConfigurationAPI;
using VideoOS.Platform.Proxy.Alarm;

namespace EvroVel.Module
{
    public partial class AlarmListDisplayViewItemControl : ViewItemUserControl
    {
        /// <summary>
        /// The grid row the user has picked. While it is non-null, new alarms update the counts and
        /// the grid but leave the detail panel, the pictures and the video on the alarm the user is
        /// looking at.
        /// </summary>
        private DataGridViewRow _selectedRow = null;
        /// <summary>
        /// The viewer that shows the selected alarm's camera. FillCameraSelection reconfigures it
        /// for each new camera, and the handler disconnects it before each such call.
        /// </summary>
        private ImageViewerControl imageViewerControl;
        /// <summary>
        /// The destination passed with the PlayStop and Goto playback commands sent by
        /// FillCameraSelection.
        /// </summary>
        private FQID _playbackFQID = null;
        /// <summary>
        /// The playback control. FillCameraSelection restricts it to the one camera of the alarm
        /// being shown.
        /// </summary>
        PlaybackUserControl _playbackUserControl;
        /// <summary>
        /// The camera of the alarm in the detail panel. FillCameraSelection does nothing while this
        /// is null, so it must be assigned before that call.
        /// </summary>
        private FQID _SelectCameraFQID = null;
        /// <summary>
        /// The total of the two counters below. It is recomputed on every accepted alarm and drives
        /// the page range labels in the "No filter" view.
        /// </summary>
        private int m_iAllAlarm = 0;
        /// <summary>
        /// The number of entries in the capped list whose State is 4 or 100.
        /// </summary>
        private int m_iAlarmReaded = 0;
        /// <summary>
        /// The number of entries in the capped list with any other State. The "Unread" view uses it
        /// for its range labels and for sizing listUnread.
        /// </summary>
        private int m_iAlarmUnread = 0;
        /// <summary>
        /// The Alarm whose details were last written to the panel. It is set only when no row was
        /// selected at the time the alarm arrived.
        /// </summary>
        private Alarm m_displayAlarm = null;
        /// <summary>
        /// Counts every Alarm message since the control started, watch-list or not. It is changed
        /// only under _objNum.
        /// </summary>
        private int iNewAlarm = 0;
        /// <summary>
        /// The first number of the page range label. The handler sets it to 1 whenever it refreshes
        /// the first page.
        /// </summary>
        private int m_iCurrentNum = 0;
        /// <summary>
        /// When set, and the first page is not on screen, a new alarm rebuilds the last page
        /// through fnGetRightRangeALarmForAnpr instead of only moving the range label.
        /// </summary>
        private bool m_bRightTab = false;

        /// <summary>
        /// Held for the whole body of the handler, so the lists, counters and grid are never
        /// changed by two handler runs at once.
        /// </summary>
        private object _objDataUpdate = new object();

        /// <summary>
        /// Maps the Country code in an alarm description to a display name. Keys are decimal
        /// strings from "0" to "262", matched as exact text, so a code written with a leading zero
        /// or spaces is not found. "0" is the only entry that does not name a place.
        /// </summary>
        private Dictionary<string, string> countryIndex = new Dictionary<string, string>
        {
            {"0","Unknown Country"},{"1","Beijing(China)"},{"2","Tianjin(China)"},{"3","Hebei(China)"},
            {"4","Shanxi(China)"},{"5","Inner Mongolia(China)"},{"6","Liaoning(China)"},{"7","Jilin(China)"},
            {"8","Heilongjiang(China)"},{"9","Shanghai(China)"},{"10","Jiangsu(China)"},{"11","Zhejiang(China)"},
            {"12","Anhui(China)"},{"13","Fujian(China)"},{"14","Jiangxi(China)"},{"15","Shandong(China)"},{"16","Henan(China)"},
            {"17","Hubei(China)"},{"18","Hunan(China)"},{"19","Guangdong(China)"},{"20","Guangxi(China)"},{"21","Hainan(China)"},
            {"22","Chongqin(China)"},{"23","Sichuan(China)"},{"24","Guizhou(China)"},{"25","Yunnan(China)"},{"26","Xizang(China)"},
            {"27","Shann3xi(China)"},{"28","Gansu(China)"},{"29","Qinghai(China)"},{"30","Ningxia(China)"},{"31","Xinjiang(China)"},
            {"32","Hong Kong(China)"},{"33","Macao(China)"},{"34","Taiwan(China)"},{"35","Czech Republic"},{"36","Sweden"},
            {"37","Finland"},{"38","United Kingdom"},{"39","France"},{"40","Netherlands"},{"41","Denmark"},{"42","Romania"},
            {"43","Norway"},{"44","Spain"},{"45","Bulgaria"},{"46","Turkey"},{"47","Germany"},{"48","Moldova"},{"49","Poland"},
            {"50","Belgium"},{"51","Switzerland"},{"52","Austria"},{"53","Hungary"},{"54","Greece"},{"55","Cyprus"},{"56","Ireland"},
            {"57","Portugal"},{"58","Luxembourg"},{"59","North Cyprus"},{"60","Sri Lanka"},{"61","Ukraine"},{"62","Cyprus Reps"},
            {"63","Afghanistan"},{"64","Albania"},{"65","Algeria"},{"66","Andorra"},{"67","Angola"},{"68","Anguilla"},{"69","Antigua and Barbuda"},
            {"70","Argentina"},{"71","Armenia"},{"72","Aruba"},{"73","Australia"},{"74","Azerbaijan"},{"75","Bahamas"},{"76","Bahrain"},
            {"77","Bangladesh"},{"78","Barbados"},{"79","Bauru"},{"80","Belarus"},{"81","Belize"},{"82","Benin"},{"83","Bermuda"},{"84","Bhutan"},
            {"85","Bolivia"},{"86","Bonaire"},{"87","Bosnia and Herzegovina"},{"88","Botswana"},{"89","Brazil"},{"90","Brunei"},
            {"91","Burkina-Faso"},{"92","Burma"},{"93","Burundi"},{"94","Cambodia"},{"95","Cameroon"},{"96","Canada"},
            {"97","Canary Islands"},{"98","Cape Verde"},{"99","Cayman Islands"},{"100","Central African Republic"},{"101","Chad"},
            {"102","Channel Islands"},{"103","Chile"},{"104","Colombia"},{"105","Comoros"},{"106","Congo (DROC)"},{"107","Congo (ROC)"},
            {"108","Cook Islands"},{"109","Costa Rica"},{"110","Cote d'Ivoire/Ivory Coast"},{"111","Croatia"},{"112","Cuba"},{"113","Curacao"},
            {"114","Cyprus"},{"115","Cyprus North"},{"116","Djibouti"},{"117","Dominica"},{"118","Dominican Republic"},{"119","East Timor/Timor-Leste"},
            {"120","Ecuador"},{"121","Egypt"},{"122","El Salvador"},{"123","Equatorial Guinea"},{"124","Eritrea"},{"125","Estonia"},{"126","Ethiopia"},
            {"127","Falkland Islands/Malvinas"},{"128","Faroe Islands"},{"129","Fiji"},{"130","French Polynesia/Tahiti"},{"131","Gabon"},
            {"132","Gambia"},{"133","Georgia"},{"134","Ghana"},{"135","Gibraltar"},{"136","Greenland"},{"137","Grenada"},{"138","Guam"},
            {"139","Guatemala"},{"140","Guinea"},{"141","Guinea-Bissau"},{"142","Guyana"},{"143","Haiti"},{"144","Honduras"},{"145","Iceland"},
            {"146","India"},{"147","Indonesia"},{"148","Iran"},{"149","Iraq"},{"150","Israel"},{"151","Jamaica"},{"152","Jordan"},{"153","Kazakhstan"},
            {"154","Kenya"},{"155","Kiribati"},{"156","Korea North(DPRK)"},{"157","Korea South(ROK)"},{"158","Kosovo"},{"159","Kuwait"},{"160","Kyrgyzstan"},
            {"161","Laos"},{"162","Latvia"},{"163","Lebanon"},{"164","Lesotho"},{"165","Liberia"},{"166","Libya"},{"167","Liechtenstein"},{"168","Lithuania"},
            {"169","Macedonia"},{"170","Madagascar"},{"171","Malawi"},{"172","Malaysia"},{"173","Maldives"},{"174","Mali"},{"175","Malta"},{"176","Marshall Islands"},
            {"177","Mauritania"},{"178","Mauritius"},{"179","Mexico"},{"180","Micronesia"},{"181","Moldova"},{"182","Monaco"},{"183","Mongolia"},{"184","Montenegro"},
            {"185","Morocco"},{"186","Mozambique"},{"187","Namibia"},{"188","Nauru"},{"189","Nepal"},{"190","Netherlands Antilles"},{"191","New Zealand"},
            {"192","Nicaragua"},{"193","Niger"},{"194","Nigeria"},{"195","Niue Island"},{"196","Northern Marianas Is."},{"197","Norway"},{"198","Oman"},{"199","Pakistan"},
            {"200","Palau"},{"201","Panama"},{"202","Papua New Guinea"},{"203","Paraguay"},{"204","Peru"},{"205","Philippines"},{"206","Puerto Rico"},{"207","Qatar"},{"208","Rwanda"},
            {"209","Saint Kitts and Nevis"},{"210","saint Lucia"},{"211","saint Vincent and the Grenadines"},{"212","Saipan"},{"213","Samoa"},{"214","San Marino"},{"215","Sao Tome and Principe"},
            {"216","Saudi Arabia"},{"217","Senegal"},{"218","Serbia"},{"219","Seychelles"},{"220","Sierra Leone"},{"221","Singapore"},{"222","Sint Maarten"},
            {"223","Slovakia"},{"224","Slovenia"},{"225","Solomon Islands"},{"226","Somalia"},{"227","South Africa"},{"228","South Korea"},{"229","South Sudan"},
            {"230","Spain"},{"231","Sri Lanka"},{"232","Sudan"},{"233","Suriname"},{"234","Swaziland"},{"235","Switzerland"},{"236","Syria"},{"237","Tajikistan"},{"238","Tanzania"},
              {"239","Thailand"},{"240","Togo"},{"241","Tonga"},{"242","Trinidad and Tobago"},{"243","Tunisia"},{"244","Turkey"},{"245","Turkmenistan"},{"246","Turks and Caicos Islands"},{"247","Tuvalu"},
            {"248","Uganda"},{"249","Ukraine"},{"250","United Arab Emirates"},{"251","United Kingdom"},{"252","Uruguay"},{"253","USA"},{"254","Uzbekistan"},{"255","Vanuatu"},
            {"256","Vatican City"},{"257","Venezuela"},{"258","Vietnam"},{"259","Virgin Islands"},{"260","Yemen"},{"261","Zambia"},{"262","Zimbabwe"},
        };

        /// <summary>
        /// Guards only the iNewAlarm increment.
        /// </summary>
        private object _objNum = new object();
        /// <summary>
        /// Filled only through getFilterANPRAlarmFromService, with watch-list alarms returned by a
        /// server query. The live handler never writes to it.
        /// </summary>
        private List<AlarmLine> alarmsListFilterTimeAll;
        /// <summary>
        /// Every live watch-list alarm in arrival order, oldest first. Nothing here removes
        /// entries, so it grows for as long as the control lives.
        /// </summary>
        private List<AlarmLine> alarmsListForAnprTypeAll;
        /// <summary>
        /// Live watch-list alarms, newest first and capped at 2000. It is the sole source for the
        /// read, unread and total counters.
        /// </summary>
        private List<AlarmLine> alarmsListForAnprType;
        /// <summary>
        /// Starts as null. The handler touches it only while the filter label reads "Unread", and
        /// then pushes each new alarm onto its front.
        /// </summary>
        private List<AlarmLine> listUnread = null;
        /// <summary>
        /// Shown by displayFilter. It holds m_filterLabel and the m_filterpic buttons.
        /// </summary>
        private Panel m_panelFilter;
        /// <summary>
        /// Shown by displayUnfilter. It holds m_unFilterLabel and the m_unFilterPic buttons.
        /// </summary>
        private Panel m_panelNoFilter;
        /// <summary>
        /// The text of this label selects the handler's mode. The values tested are "Custom
        /// Search", "Readed", "No filter" and "Unread", compared exactly.
        /// </summary>
        private Label m_labelFilterStatus1;
        /// <summary>
        /// Rows are built from eleven values in this order: icon bytes, time, decoded watch-list
        /// names, plate, source, vehicle colour, vehicle type, country, plate colour, speed, and an
        /// empty last cell. Rows added by the handler carry their AlarmLine in Tag.
        /// </summary>
        private DataGridView m_DataGridAlarm;
        /// <summary>
        /// Its image is re-encoded into the first cell of rows for alarms that have at least one
        /// snapshot.
        /// </summary>
        private PictureBox m_pictureBoxImageIcon;
        /// <summary>
        /// The range label on the filter panel. The handler always writes it together with
        /// m_unFilterLabel, so both read the same.
        /// </summary>
        private Label m_filterLabel;
        private Label m_unFilterLabel;
        /// <summary>
        /// A gray BackColor marks this tab as selected. The handler then asks
        /// fnGetRightRangeALarmForAnpr for the unread range (2).
        /// </summary>
        private Panel m_panelUnread;
        /// <summary>
        /// A gray BackColor marks this tab as selected, which maps to range type 1. It is checked
        /// only when the unread tab is not gray.
        /// </summary>
        private Panel m_panelReaded;
        /// <summary>
        /// When visible, a later page is on screen. The handler then inserts no rows into the grid.
        /// </summary>
        private Button m_filterpicleft;
        /// <summary>
        /// The "next page" button. It is hidden while the current total fits on a single page of
        /// 100.
        /// </summary>
        private Button m_filterpicright;
        private Button m_unFilterPicRight;
        private Button m_unFilterPicLeft;
        /// <summary>
        /// Its image is re-encoded into the first cell of rows for alarms without snapshots.
        /// </summary>
        private PictureBox m_pictureBoxNull;
        /// <summary>
        /// Receives the only snapshot, or the second of two.
        /// </summary>
        private PictureBox m_BigPicture;
        /// <summary>
        /// Receives the first snapshot when there are exactly two.
        /// </summary>
        private PictureBox m_SmallPicture;
        /// <summary>
        /// Cleared for every alarm that is written into the detail panel.
        /// </summary>
        private TextBox m_szRemark;
        private Label m_szPlate;
        private Label m_szTime;
        private Label m_szBlackList;
        private Label m_szColor;
        private Label m_szSource;
        private Label m_szCountry;
        private Label m_szVehicleType;
        private Label m_szSpeed;
        private Label m_szPlateColor;

        /// <summary>
        /// Runs once per platform message; the signature matches MessageReceiver. An exception
        /// thrown after the lock is taken ends the run with no message. Any list or counter changes
        /// made before that point stay in place, while the grid may be left without the new row.
        /// </summary>
        private object NewAlarmMessageHandler(VideoOS.Platform.Messaging.Message message, VideoOS.Platform.FQID dest, VideoOS.Platform.FQID source)
        {
            // SDK messages can arrive off the UI thread. The call is marshalled back so that all
            // grid and label updates happen on the control's thread. When this runs through the
            // Invoke path, the return value is null.
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has run the handler with
                // the same three arguments.
                this.Invoke(new VideoOS.Platform.MessageReceiver(NewAlarmMessageHandler), new object[] { message, dest, source });
            }
            else
            {
                // The same lock is taken again further down on the same thread. This is allowed
                // because Monitor locks are re-entrant.
                lock (_objDataUpdate)
                {
                    // Covers all parsing and UI work. Lists already updated above the failing line
                    // are not rolled back.
                    try
                    {
                        // A message whose Data is not an Alarm gives null here and is skipped
                        // without any counting.
                        Alarm alarm = message.Data as Alarm;
                        if (alarm != null)
                        {
                            lock (_objNum)
                            {
                                // This counts every alarm message received, including alarms that
                                // are not watch-list alarms.
                                iNewAlarm++;
                            }
                            // Built ahead of time, but only filled and inserted on the first-page
                            // paths further down.
                            DataGridViewRow newAlarmRow = new DataGridViewRow();
                            // The type comes from the header's Message text, for example
                            // "ANPR_List3", not from the description.
                            int iAlarmType = fnParseVehicleAlarmType(alarm.EventHeader.Message);
                            // Only messages that map to one of the ANPR_List1..10 types are
                            // processed. Every other alarm message is ignored.
                            if (iAlarmType != -1)
                            {
                                // One AlarmLine object is shared by both live lists, by listUnread
                                // and by the grid row's Tag, so a change to it is seen in all of
                                // them.
                                AlarmLine alarmLine = new AlarmLine();
                                alarmLine.Id = alarm.EventHeader.ID;
                                alarmLine.Message = alarm.EventHeader.Message;
                                alarmLine.Description = alarm.Description;
                                alarmLine.State = alarm.State;
                                alarmLine.Priority = alarm.EventHeader.Priority;
                                alarmLine.Timestamp = alarm.EventHeader.Timestamp;
                                alarmLine.SourceName = alarm.EventHeader.Source.Name;

                                // Appended at the end, so this history runs oldest first, the
                                // opposite of alarmsListForAnprType.
                                alarmsListForAnprTypeAll.Add(alarmLine);
                                // The newest-first list is capped at 2000 entries. When it is
                                // full, the oldest entry at the end is dropped before the new one
                                // goes in at the front. The complete history keeps growing in
                                // alarmsListForAnprTypeAll.
                                if (alarmsListForAnprType.Count == 2000)
                                {
                                    // For example, with 2000 entries, index 1999 goes and the new
                                    // alarm takes index 0, so the count stays at 2000.
                                    alarmsListForAnprType.RemoveAt(2000 - 1);
                                    alarmsListForAnprType.Insert(0, alarmLine);
                                }
                                else
                                {
                                    alarmsListForAnprType.Insert(0, alarmLine);
                                }

                                // While "Custom Search" is active, the alarm is stored but the
                                // counters, grid and detail panel are left untouched.
                                if (m_labelFilterStatus1.Text != "Custom Search")
                                {
                                    // Reset before the recount. Otherwise each alarm would add the
                                    // whole list again on top of the previous totals.
                                    m_iAlarmReaded = 0;
                                    m_iAlarmUnread = 0;
                                    m_iAllAlarm = 0;
                                    foreach (AlarmLine a in alarmsListForAnprType)
                                    {
                                        // The counters are rebuilt from scratch on each new alarm
                                        // by walking the capped list, so they never exceed 2000
                                        // and they ignore alarms that were dropped from it.
                                        if ((a.State == 4) || (a.State == 100))
                                        {
                                            // States 4 and 100 are the only values counted as
                                            // read. The same test picks the regular font for grid
                                            // rows.
                                            m_iAlarmReaded++;
                                        }
                                        else
                                        {
                                            m_iAlarmUnread++;
                                        }
                                    }
                                    // For example, a list holding 130 alarms with 30 in state 4
                                    // gives 30 read, 100 unread and a total of 130.
                                    m_iAllAlarm = m_iAlarmReaded + m_iAlarmUnread;

                                    // In the "Readed" view a new alarm only updates the counts,
                                    // because a new alarm is not added to that page.
                                    if (m_labelFilterStatus1.Text == "Readed")
                                    {
                                        fnUpdataAlarmNum();
                                        return null;
                                    }

                                    // for "No filter" and "Unread" status
                                    {
                                        // Converted from the header timestamp to local time and
                                        // formatted with the current culture's default pattern.
                                        // The same text goes into the panel and the grid.
                                        string alarmTime = (alarm.EventHeader.Timestamp).ToLocalTime().ToString();
                                        string alarmSource = alarm.EventHeader.Source.Name;
                                        Dictionary<string, object> descriptionInfo;

                                        try
                                        {
                                            // The trailing ';' is trimmed so that Split does not
                                            // yield an empty last section, which has no colon and
                                            // would make the dictionary step throw. For example,
                                            // "PlateNumber:X1;Speed:60;" becomes two sections. A
                                            // null Description also lands in this try's catch.
                                            string strArarmDescriptionGet = alarm.Description.ToString().TrimEnd(';');
                                            string[] descriptionSection = strArarmDescriptionGet.Split(';');
                                            // Each "key:value" section becomes one dictionary
                                            // entry. A section without a colon, or a repeated key,
                                            // throws here and the alarm is dropped without showing
                                            // it. Anything after a second colon in a section is
                                            // discarded.
                                            descriptionInfo = descriptionSection.ToDictionary(s => s.Split(':')[0], s => (object)s.Split(':')[1]);
                                        }
                                        catch
                                        {
                                            return null;
                                        }

                                        // Holds the decoded watch-list names. It also shows in the
                                        // panel and in the third grid cell.
                                        string alarmVehicleBlackList;
                                        string[] VehicleBlackList;
                                        if (descriptionInfo.ContainsKey("Name"))
                                        {
                                            // The Name field holds comma-separated Base64
                                            // segments. Each one is decoded as UTF-8 and the
                                            // results are joined with commas. The trailing comma
                                            // is cut off afterwards.
                                            VehicleBlackList = descriptionInfo["Name"].ToString().Split(',');
                                            alarmVehicleBlackList = "";
                                            foreach (string a in VehicleBlackList)
                                            {
                                                alarmVehicleBlackList += System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(a));
                                                alarmVehicleBlackList += ",";
                                            }
                                            // Removes the last comma. An empty Name still works:
                                            // Split gives one empty segment, which decodes to
                                            // nothing, so the result is "".
                                            alarmVehicleBlackList = alarmVehicleBlackList.Substring(0, alarmVehicleBlackList.Length - 1);
                                        }
                                        else
                                        {
                                            alarmVehicleBlackList = "None";
                                            // An alarm without a Name field is not shown in the
                                            // grid or the detail panel. It is still counted,
                                            // because it was already added to the lists above.
                                            return null;
                                        }

                                        // This and the optional fields below follow one pattern: a
                                        // missing key gives an empty string, so the alarm still
                                        // shows, with blank cells.
                                        string alarmVehicleColor;
                                        if (descriptionInfo.ContainsKey("Color"))
                                        {
                                            string strColorType = descriptionInfo["Color"].ToString();
                                            // The colour text is turned into display text by
                                            // fnParseVehicleColor, and that result is shown as is.
                                            alarmVehicleColor = fnParseVehicleColor(strColorType);
                                        }
                                        else
                                        {
                                            alarmVehicleColor = "";
                                        }

                                        string alarmVehicleType;
                                        if (descriptionInfo.ContainsKey("VehicleType"))
                                        {
                                            string strVehicleType = descriptionInfo["VehicleType"].ToString();
                                            // As with colour, the raw VehicleType value goes
                                            // through fnParseVehicleType before display.
                                            alarmVehicleType = fnParseVehicleType(strVehicleType);
                                        }
                                        else
                                        {
                                            alarmVehicleType = "";
                                        }

                                        string alarmVehiclePlate;
                                        if (descriptionInfo.ContainsKey("PlateNumber"))
                                        {
                                            // Shown exactly as received. The plate is not decoded
                                            // or normalised.
                                            alarmVehiclePlate = descriptionInfo["PlateNumber"].ToString();
                                        }
                                        else
                                        {
                                            alarmVehiclePlate = "";
                                        }

                                        string alarmVehicleCountry;
                                        if (descriptionInfo.ContainsKey("Country"))
                                        {
                                            string strCountryIndex = descriptionInfo["Country"].ToString();
                                            // This lookup throws for a Country code that is not in
                                            // the table. The outer catch then swallows the
                                            // exception, so the alarm is not shown.
                                            alarmVehicleCountry = countryIndex[strCountryIndex].ToString();
                                        }
                                        else
                                        {
                                            alarmVehicleCountry = "";
                                        }

                                        string alarmPlateColor;
                                        if (descriptionInfo.ContainsKey("PlateColor"))
                                        {
                                            string strPlateColorType = descriptionInfo["PlateColor"].ToString();
                                            // The raw PlateColor value goes through
                                            // fnParsePlateColor, separate from the vehicle colour
                                            // mapping.
                                            alarmPlateColor = fnParsePlateColor(strPlateColorType);
                                        }
                                        else
                                        {
                                            alarmPlateColor = "";
                                        }

                                        string alarmVehicleSpeed;
                                        if (descriptionInfo.ContainsKey("Speed"))
                                        {
                                            // The speed text is shown as received, with no unit
                                            // added.
                                            alarmVehicleSpeed = descriptionInfo["Speed"].ToString();
                                        }
                                        else
                                        {
                                            alarmVehicleSpeed = "";
                                        }

                                        // The detail panel follows the newest alarm only when the
                                        // user has no row selected.
                                        if (_selectedRow == null)
                                        {
                                            //大小图
                                            m_szTime.Text = alarmTime;
                                            // The panel fields are all overwritten together, so no
                                            // value from the previous alarm remains.
                                            m_szSource.Text = alarmSource;
                                            m_szBlackList.Text = alarmVehicleBlackList;
                                            m_szColor.Text = alarmVehicleColor;
                                            m_szVehicleType.Text = alarmVehicleType;
                                            m_szPlate.Text = alarmVehiclePlate;
                                            m_szRemark.Text = "";
                                            m_szCountry.Text = alarmVehicleCountry;
                                            m_szPlateColor.Text = alarmPlateColor;
                                            m_szSpeed.Text = alarmVehicleSpeed;
                                            // Both pictures are cleared first, so an alarm with no
                                            // snapshots, or with more than two, does not show the
                                            // previous alarm's images.
                                            m_BigPicture.Image = null;
                                            m_SmallPicture.Image = null;

                                            // With a single snapshot, that image becomes the big
                                            // picture. With two snapshots, the first is the small
                                            // image and the second is the big one. Any other count
                                            // leaves both picture boxes cleared.
                                            if (alarm.SnapshotList.Count == 1)
                                            {
                                                MemoryStream ms = new MemoryStream();
                                                // SizeInBytes bytes of the snapshot's Image buffer
                                                // are written into a fresh stream, which is then
                                                // decoded into a bitmap. An Image made by FromStream
                                                // needs its stream to stay open while the image is
                                                // in use, so the stream is not closed here.
                                                ms.Write(alarm.SnapshotList[0].Image, 0, (int)alarm.SnapshotList[0].SizeInBytes);
                                                m_BigPicture.Image = System.Drawing.Image.FromStream(ms);
                                            }
                                            else if (alarm.SnapshotList.Count == 2)
                                            {
                                                MemoryStream ms = new MemoryStream();
                                                ms.Write(alarm.SnapshotList[0].Image, 0, (int)alarm.SnapshotList[0].SizeInBytes);
                                                m_SmallPicture.Image = System.Drawing.Image.FromStream(ms);

                                                ms = new MemoryStream();
                                                // A new stream is made for the second snapshot, so
                                                // each image keeps its own backing stream.
                                                ms.Write(alarm.SnapshotList[1].Image, 0, (int)alarm.SnapshotList[1].SizeInBytes);
                                                m_BigPicture.Image = System.Drawing.Image.FromStream(ms);
                                            }

                                            // The viewer is disconnected first so that
                                            // FillCameraSelection can re-initialize it against the
                                            // new camera.
                                            imageViewerControl.Disconnect();
                                            // Must be assigned before the call below, because
                                            // FillCameraSelection reads this field and returns
                                            // early when it is null.
                                            _SelectCameraFQID = alarm.EventHeader.Source.FQID;
                                            // The alarm timestamp becomes the playback Goto time,
                                            // so recorded video opens at the moment of the alarm.
                                            FillCameraSelection(alarm.EventHeader.Timestamp);
                                            m_displayAlarm = alarm;
                                        }

                                        // Reached on both the "No filter" and the "Unread" paths,
                                        // whether or not the detail panel changed.
                                        fnUpdataAlarmNum();

                                        // The range labels here are based on the overall total.
                                        // The "Unread" branch below uses the unread count instead.
                                        if (m_labelFilterStatus1.Text == "No filter")
                                        {
                                            // A new row is inserted only while the first page is
                                            // shown, that is, when both "previous" buttons are
                                            // hidden. On later pages only the range label is
                                            // refreshed.
                                            if (!m_unFilterPicLeft.Visible && !m_filterpicleft.Visible)
                                            {
                                                // If there are at most 100 alarms, everything fits
                                                // on one page and the "next" buttons are hidden.
                                                // Otherwise the label shows the first page as
                                                // "1-100".
                                                if ((1 <= m_iAllAlarm) && (m_iAllAlarm <= 100))
                                                {
                                                    m_iCurrentNum = 1;
                                                    m_unFilterLabel.Visible = true;
                                                    m_filterLabel.Visible = true;
                                                    // For example, 57 alarms give "1-57", and 100 alarms
                                                    // give "1-100" with the next buttons still hidden.
                                                    m_unFilterLabel.Text = m_iCurrentNum.ToString() + "-" + m_iAllAlarm.ToString();
                                                    m_filterLabel.Text = m_iCurrentNum.ToString() + "-" + m_iAllAlarm.ToString();
                                                    m_unFilterPicRight.Visible = false;
                                                    m_filterpicright.Visible = false;
                                                }
                                                else
                                                {
                                                    m_iCurrentNum = 1;
                                                    m_unFilterLabel.Visible = true;
                                                    m_filterLabel.Visible = true;
                                                    m_filterpicright.Visible = true;
                                                    m_unFilterPicRight.Visible = true;
                                                    // With 101 or more alarms, the first page always
                                                    // reads "1-100", however large the total is.
                                                    m_unFilterLabel.Text = "1-100";
                                                    m_filterLabel.Text = "1-100";
                                                }

                                                //insert
                                                newAlarmRow.Tag = alarmLine;
                                                if (alarm.SnapshotList.Count > 0)
                                                {
                                                    MemoryStream ms = new MemoryStream();
                                                    // The grid's first cell gets the bytes of one of two
                                                    // stock icons. The choice only says whether the
                                                    // alarm has any snapshots.
                                                    m_pictureBoxImageIcon.Image.Save(ms, m_pictureBoxImageIcon.Image.RawFormat);
                                                    Byte[] bytestr = ms.ToArray();
                                                    // The value order must match the grid's column
                                                    // order. A mismatch places data under the wrong
                                                    // headings or fails in CreateCells, which the outer
                                                    // catch would swallow.
                                                    newAlarmRow.CreateCells(m_DataGridAlarm, new object[] { bytestr, alarmTime, alarmVehicleBlackList, alarmVehiclePlate, alarmSource, alarmVehicleColor, alarmVehicleType, alarmVehicleCountry, alarmPlateColor, alarmVehicleSpeed, "" });
                                                }
                                                else
                                                {
                                                    MemoryStream ms = new MemoryStream();
                                                    // Same row layout as above; only the icon differs,
                                                    // because the alarm has no snapshot.
                                                    m_pictureBoxNull.Image.Save(ms, m_pictureBoxNull.Image.RawFormat);
                                                    Byte[] bytestr = ms.ToArray();
                                                    newAlarmRow.CreateCells(m_DataGridAlarm, new object[] { bytestr, alarmTime, alarmVehicleBlackList, alarmVehiclePlate, alarmSource, alarmVehicleColor, alarmVehicleType, alarmVehicleCountry, alarmPlateColor, alarmVehicleSpeed, "" });
                                                }

                                                // With newest-first or no sorting, the row goes on
                                                // top and the bottom row is removed at 100. With
                                                // ascending sorting, the top row is removed and the
                                                // new row is appended. Either way the grid keeps at
                                                // most 100 rows.
                                                if (m_DataGridAlarm.SortOrder == SortOrder.None || (m_DataGridAlarm.SortOrder == SortOrder.Descending))
                                                {
                                                    // At 100 rows, the bottom row is removed first, so
                                                    // the insert at the top keeps the page at 100.
                                                    if (m_DataGridAlarm.RowCount == 100)
                                                    {
                                                        m_DataGridAlarm.Rows.RemoveAt(100 - 1);
                                                    }

                                                    m_DataGridAlarm.Rows.Insert(0, newAlarmRow);
                                                    if ((alarm.State == 4) || (alarm.State == 100))
                                                    {
                                                        // Read alarms use the regular weight and unread
                                                        // alarms bold, in the same 12-pixel font. The font
                                                        // is the only marker of read state in the row.
                                                        m_DataGridAlarm.Rows[0].DefaultCellStyle.Font = new Font("宋体", 12, FontStyle.Regular, GraphicsUnit.Pixel);
                                                    }
                                                    else
                                                    {
                                                        m_DataGridAlarm.Rows[0].DefaultCellStyle.Font = new Font("宋体", 12, FontStyle.Bold, GraphicsUnit.Pixel);
                                                    }

                                                }
                                                else
                                                {
                                                    if (m_DataGridAlarm.RowCount == 100)
                                                    {
                                                        // In ascending order the top row is the oldest, so
                                                        // it is the one dropped to make room.
                                                        m_DataGridAlarm.Rows.RemoveAt(0);
                                                    }
                                                    // Taken after any removal, so it equals the row
                                                    // count and the row is appended. Rows[index] then
                                                    // refers to the row just added.
                                                    int index = m_DataGridAlarm.RowCount;
                                                    m_DataGridAlarm.Rows.Insert(index, newAlarmRow);
                                                    if ((alarm.State == 4) || (alarm.State == 100))
                                                    {
                                                        m_DataGridAlarm.Rows[index].DefaultCellStyle.Font = new Font("宋体", 12, FontStyle.Regular, GraphicsUnit.Pixel);
                                                    }
                                                    else
                                                    {
                                                        m_DataGridAlarm.Rows[index].DefaultCellStyle.Font = new Font("宋体", 12, FontStyle.Bold, GraphicsUnit.Pixel);
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // This refreshes the last page only when the
                                                // right-hand tab flag is set. In that case the page
                                                // is rebuilt through fnGetRightRangeALarmForAnpr,
                                                // with the selected tab passed as 2 for unread, 1
                                                // for read and 0 for all.
                                                if (m_bRightTab)
                                                {
                                                    // This is the first number on the last page of 100.
                                                    // For example, 257 alarms gives 256 - 56 + 1 = 201,
                                                    // so the label reads "201-257"; 300 gives "201-300".
                                                    int iStepnum = (m_iAllAlarm - 1) - (m_iAllAlarm - 1) % 100 + 1;
                                                    // Only the range text changes here. The grid
                                                    // contents are replaced by the
                                                    // fnGetRightRangeALarmForAnpr call below.
                                                    m_unFilterLabel.Text = iStepnum.ToString() + "-" + m_iAllAlarm.ToString();
                                                    m_filterLabel.Text = iStepnum.ToString() + "-" + m_iAllAlarm.ToString();

                                                    lock (_objDataUpdate)
                                                    {
                                                        if (m_labelFilterStatus1.Text != "Custom Search")
                                                        {
                                                            // The unread tab is tested first, so if both tabs
                                                            // were gray the unread range would be used.
                                                            if (m_panelUnread.BackColor == Color.Gray)
                                                            {
                                                                fnGetRightRangeALarmForAnpr(0, 2);
                                                            }
                                                            else if (m_panelReaded.BackColor == Color.Gray)
                                                            {
                                                                fnGetRightRangeALarmForAnpr(0, 1);
                                                            }
                                                            else
                                                            {
                                                                fnGetRightRangeALarmForAnpr(0, 0);
                                                            }
                                                        }
                                                    }

                                                }
                                            }
                                        }
                                        else if (m_labelFilterStatus1.Text == "Unread")
                                        {
                                            // The unread list is trimmed from the end when it
                                            // already matches the recounted unread total, so its
                                            // length follows that total.
                                            if (listUnread.Count == m_iAlarmUnread)
                                            {
                                                // For example, if listUnread holds 5 entries and the
                                                // recount also gives 5, the last entry is dropped
                                                // and the new one is put at the front, leaving 5.
                                                listUnread.RemoveAt(m_iAlarmUnread - 1);
                                                listUnread.Insert(0, alarmLine);
                                            }
                                            else
                                            {
                                                listUnread.Insert(0, alarmLine);
                                            }


                                            // The same first-page test as in the "No filter"
                                            // branch. Rows are inserted only when neither previous
                                            // button is shown.
                                            if (!m_unFilterPicLeft.Visible && !m_filterpicleft.Visible)
                                            {
                                                // Unlike the "No filter" branch, the range is based
                                                // on the unread count only.
                                                if ((1 <= m_iAlarmUnread) && (m_iAlarmUnread <= 100))
                                                {
                                                    m_iCurrentNum = 1;
                                                    m_unFilterLabel.Visible = true;
                                                    m_filterLabel.Visible = true;
                                                    // For example, 42 unread alarms give "1-42".
                                                    m_unFilterLabel.Text = m_iCurrentNum.ToString() + "-" + m_iAlarmUnread.ToString();
                                                    m_filterLabel.Text = m_iCurrentNum.ToString() + "-" + m_iAlarmUnread.ToString();
                                                    m_unFilterPicRight.Visible = false;
                                                    m_filterpicright.Visible = false;
                                                }
                                                else
                                                {
                                                    m_iCurrentNum = 1;
                                                    m_unFilterLabel.Visible = true;
                                                    m_filterLabel.Visible = true;
                                                    m_filterpicright.Visible = true;
                                                    m_unFilterPicRight.Visible = true;
                                                    m_unFilterLabel.Text = "1-100";
                                                    m_filterLabel.Text = "1-100";
                                                }


                                                //insert
                                                newAlarmRow.Tag = alarmLine;
                                                if (alarm.SnapshotList.Count > 0)
                                                {
                                                    MemoryStream ms = new MemoryStream();
                                                    m_pictureBoxImageIcon.Image.Save(ms, m_pictureBoxImageIcon.Image.RawFormat);
                                                    Byte[] bytestr = ms.ToArray();
                                                    newAlarmRow.CreateCells(m_DataGridAlarm, new object[] { bytestr, alarmTime, alarmVehicleBlackList, alarmVehiclePlate, alarmSource, alarmVehicleColor, alarmVehicleType, alarmVehicleCountry, alarmPlateColor, alarmVehicleSpeed, "" });
                                                }
                                                else
                                                {
                                                    MemoryStream ms = new MemoryStream();
                                                    m_pictureBoxNull.Image.Save(ms, m_pictureBoxNull.Image.RawFormat);
                                                    Byte[] bytestr = ms.ToArray();
                                                    newAlarmRow.CreateCells(m_DataGridAlarm, new object[] { bytestr, alarmTime, alarmVehicleBlackList, alarmVehiclePlate, alarmSource, alarmVehicleColor, alarmVehicleType, alarmVehicleCountry, alarmPlateColor, alarmVehicleSpeed, "" });
                                                }

                                                if (m_DataGridAlarm.SortOrder == SortOrder.None || (m_DataGridAlarm.SortOrder == SortOrder.Descending))
                                                {
                                                    // Keeps the page at 100 rows when the order is
                                                    // newest first or unsorted.
                                                    if (m_DataGridAlarm.RowCount == 100)
                                                    {
                                                        m_DataGridAlarm.Rows.RemoveAt(100 - 1);
                                                    }

                                                    m_DataGridAlarm.Rows.Insert(0, newAlarmRow);
                                                    if ((alarm.State == 4) || (alarm.State == 100))
                                                    {
                                                        m_DataGridAlarm.Rows[0].DefaultCellStyle.Font = new Font("宋体", 12, FontStyle.Regular, GraphicsUnit.Pixel);
                                                    }
                                                    else
                                                    {
                                                        m_DataGridAlarm.Rows[0].DefaultCellStyle.Font = new Font("宋体", 12, FontStyle.Bold, GraphicsUnit.Pixel);
                                                    }

                                                }
                                                else
                                                {
                                                    if (m_DataGridAlarm.RowCount == 100)
                                                    {
                                                        // Drops the top row in ascending order before the
                                                        // new row is appended at the bottom.
                                                        m_DataGridAlarm.Rows.RemoveAt(0);
                                                    }
                                                    int index = m_DataGridAlarm.RowCount;
                                                    m_DataGridAlarm.Rows.Insert(index, newAlarmRow);
                                                    if ((alarm.State == 4) || (alarm.State == 100))
                                                    {
                                                        m_DataGridAlarm.Rows[index].DefaultCellStyle.Font = new Font("宋体", 12, FontStyle.Regular, GraphicsUnit.Pixel);
                                                    }
                                                    else
                                                    {
                                                        m_DataGridAlarm.Rows[index].DefaultCellStyle.Font = new Font("宋体", 12, FontStyle.Bold, GraphicsUnit.Pixel);
                                                    }
                                                }

                                            }
                                            else
                                            {
                                                // Used only on later pages. It refreshes the last
                                                // unread page, with the same tab priority as the "No
                                                // filter" branch.
                                                if (m_bRightTab)
                                                {
                                                    // This uses the same last-page start as the
                                                    // no-filter case, applied to the unread count. For
                                                    // example, 130 unread gives "101-130".
                                                    int iStepnum = (m_iAlarmUnread - 1) - (m_iAlarmUnread - 1) % 100 + 1;
                                                    m_unFilterLabel.Text = iStepnum.ToString() + "-" + m_iAlarmUnread.ToString();
                                                    m_filterLabel.Text = iStepnum.ToString() + "-" + m_iAlarmUnread.ToString();

                                                    lock (_objDataUpdate)
                                                    {
                                                        if (m_labelFilterStatus1.Text != "Custom Search")
                                                        {
                                                            // The unread tab again takes priority over the read
                                                            // tab when choosing the range type.
                                                            if (m_panelUnread.BackColor == Color.Gray)
                                                            {
                                                                fnGetRightRangeALarmForAnpr(0, 2);
                                                            }
                                                            else if (m_panelReaded.BackColor == Color.Gray)
                                                            {
                                                                fnGetRightRangeALarmForAnpr(0, 1);
                                                            }
                                                            else
                                                            {
                                                                fnGetRightRangeALarmForAnpr(0, 0);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }

            // The message handler does not return a result to the SDK. Every path returns null.
            return null;

        }

        /// <summary>
        /// Points the live viewer and the playback control at the selected camera. It then stops
        /// playback and jumps to the alarm time. Stop is sent before Goto so that playback resumes
        /// from the alarm moment instead of continuing. If no camera is selected, nothing happens.
        /// </summary>
        private void FillCameraSelection(DateTime dateTime)
        {
            if (_SelectCameraFQID != null)
            {
                imageViewerControl.CameraFQID = _SelectCameraFQID;
                // Allows the viewer to raise its recorded-image event for this camera.
                imageViewerControl.EnableRecordedImageDisplayedEvent = true;
                imageViewerControl.EnableMouseControlledPtz = true;
                // Mouse-driven PTZ is enabled, but the built-in mouse PTZ handler and digital zoom
                // are turned off.
                imageViewerControl.EnableMousePtzEmbeddedHandler = false;
                imageViewerControl.EnableDigitalZoom = false;

                // All properties above are set before Initialize, and Initialize runs before
                // Connect. The handler disconnects the viewer before this method, so each new
                // camera goes through the full sequence.
                imageViewerControl.Initialize();
                imageViewerControl.Connect();
                imageViewerControl.Selected = true;

                // Replaces the playback camera list with just this camera.
                _playbackUserControl.SetCameras(new List<FQID>() { _SelectCameraFQID });

                PlaybackCommandData stopData = new PlaybackCommandData();
                stopData.Command = "PlayStop";
                // Both commands go to _playbackFQID, and Goto follows PlayStop.
                EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.SmartClient.PlaybackCommand, stopData), _playbackFQID);

                PlaybackCommandData gotoData = new PlaybackCommandData();
                gotoData.Command = "Goto";
                gotoData.DateTime = dateTime;
                EnvironmentManager.Instance.SendMessage(new VideoOS.Platform.Messaging.Message(MessageId.SmartClient.PlaybackCommand, gotoData), _playbackFQID);
            }
        }

        /// <summary>
        /// Shows the unfiltered panel and hides the filter panel, so exactly one of the two is
        /// visible.
        /// </summary>
        private void displayUnfilter(object sender, EventArgs e)
        {
            m_panelFilter.Visible = false;
            m_panelNoFilter.Visible = true;
        }

        /// <summary>
        /// The reverse of displayUnfilter. The filter panel becomes the visible one.
        /// </summary>
        private void displayFilter(object sender, EventArgs e)
        {
            m_panelFilter.Visible = true;
            m_panelNoFilter.Visible = false;
        }

        /// <summary>
        /// Maps an alarm message text to a watch-list type. Any text other than
        /// ANPR_List1..ANPR_List10 (matched exactly and case-sensitively) returns -1.
        /// </summary>
        private int fnParseVehicleAlarmType(string strArarmType)
        {
            // -1 is the only value that marks a message as not a watch-list alarm, and both
            // callers here test only for -1.
            int iResult = -1;
            switch (strArarmType)
            {
                // The numeric results come from em_ANPRAlarmType. The callers here use them only
                // to compare against -1.
                case "ANPR_List1": iResult = (int)em_ANPRAlarmType.em_byType_list1; break;
                case "ANPR_List2": iResult = (int)em_ANPRAlarmType.em_byType_list2; break;
                case "ANPR_List3": iResult = (int)em_ANPRAlarmType.em_byType_list3; break;
                case "ANPR_List4": iResult = (int)em_ANPRAlarmType.em_byType_list4; break;
                case "ANPR_List5": iResult = (int)em_ANPRAlarmType.em_byType_list5; break;
                case "ANPR_List6": iResult = (int)em_ANPRAlarmType.em_byType_list6; break;
                case "ANPR_List7": iResult = (int)em_ANPRAlarmType.em_byType_list7; break;
                case "ANPR_List8": iResult = (int)em_ANPRAlarmType.em_byType_list8; break;
                case "ANPR_List9": iResult = (int)em_ANPRAlarmType.em_byType_list9; break;
                case "ANPR_List10": iResult = (int)em_ANPRAlarmType.em_byType_list10; break;
                default: iResult = -1;
                    break;
            }
            return iResult;
        }
        
        /// <summary>
        /// Appends only the watch-list alarms from a server query to the time-filtered list.
        /// Existing entries are kept, so calling this twice duplicates them.
        /// </summary>
        private void getFilterANPRAlarmFromService(AlarmLine[] alarmsAll)
        {
            // A null array throws here, because the loop reads alarmsAll directly.
            foreach (var alarmItem in alarmsAll)
            {
                int iAlarmType = fnParseVehicleAlarmType(alarmItem.Message);
                if (iAlarmType != -1)
                {
                    // The AlarmLine from the query is added as it is. No new AlarmLine is built,
                    // unlike in the live handler.
                    alarmsListFilterTimeAll.Add(alarmItem);
                }
            }
        }
    }
}
