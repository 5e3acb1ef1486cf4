using System.Windows.Forms;

namespace EvroVel.Module
{
    /// <summary>
    /// AlarmListDisplayViewItemControl class
    /// </summary>
    public partial class AlarmListDisplayViewItemControl
    {
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlarmListDisplayViewItemControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.m_panelFilter = new Panel();
            this.label15 = new Label();
            this.m_uiUpperLimit = new TextBox();
            this.m_comboSearchType = new ComboBox();
            this.pictureBox4 = new Button();
            this.m_filterpicright = new Button();
            this.m_filterpicleft = new Button();
            this.m_buttonClearSearch = new Button();
            this.m_filterLabel = new Label();
            this.m_dataTimeEnd = new DateTimePicker();
            this.m_dataTimeFrom = new DateTimePicker();
            this.label10 = new Label();
            this.m_buttonSearch = new Button();
            this.label9 = new Label();
            this.m_comboColor = new ComboBox();
            this.label8 = new Label();
            this.label6 = new Label();
            this.m_szSourceFilter = new Button();
            this.label5 = new Label();
            this.m_checkPlate = new CheckBox();
            this.label4 = new Label();
            this.m_szPlateNumberFilter = new TextBox();
            this.label3 = new Label();
            this.m_labelFilterStatus2 = new Label();
            this.label2 = new Label();
            this.m_panelNoFilter = new Panel();
            this.pictureBox5 = new Button();
            this.m_unFilterPicRight = new Button();
            this.m_unFilterPicLeft = new Button();
            this.m_unFilterLabel = new Label();
            this.m_labelFilterStatus1 = new Label();
            this.label12 = new Label();
            this.m_panelQuickFilter = new Panel();
            this.m_pictureBoxNull = new PictureBox();
            this.m_pictureBoxImageIcon = new PictureBox();
            this.m_panelAll = new Panel();
            this.pictureBox1 = new PictureBox();
            this.m_labelAll = new Label();
            this.m_panelUnread = new Panel();
            this.pictureBox7 = new PictureBox();
            this.m_labelUnread = new Label();
            this.m_panelReaded = new Panel();
            this.pictureBox6 = new PictureBox();
            this.m_labelReaded = new Label();
            this.label1 = new Label();
            this.m_panelAlarmAll = new Panel();
            this.m_panelFilterAll = new Panel();
            this.m_DataGridAlarm = new DataGridView();
            this.SourceSelectPanel = new Panel();
            this.SourceSelectBtn = new Button();
            this.SelectCameraTreeView = new TreeView();
            this.m_labelTime = new Label();
            this.m_labelSource = new Label();
            this.m_labelBlackList = new Label();
            this._selectedWorkSpaceLabel = new Label();
            this.m_labelRemark = new Label();
            this.m_labelColor = new Label();
            this._selectedWorkSpaceStateLabel = new Label();
            this.m_buttonSave = new Button();
            this.m_BigPicture = new PictureBox();
            this.m_SmallPicture = new PictureBox();
            this.m_szRemark = new TextBox();
            this.m_szPlate = new Label();
            this.label7 = new Label();
            this.m_szTime = new Label();
            this.m_szBlackList = new Label();
            this.m_szColor = new Label();
            this.m_szSource = new Label();
            this.label11 = new Label();
            this.m_szCountry = new Label();
            this.m_pPlayback = new Panel();
            this.m_panelControl = new Panel();
            this.m_panelPlayback = new Panel();
            this.m_labelVehicleType = new Label();
            this.m_szVehicleType = new Label();
            this.label13 = new Label();
            this.m_panelDetail = new Panel();
            this.m_szSpeed = new Label();
            this.m_szPlateColor = new Label();
            this.label14 = new Label();
            this.m_panelFilter.SuspendLayout();
            this.m_panelNoFilter.SuspendLayout();
            this.m_panelQuickFilter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxNull)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxImageIcon)).BeginInit();
            this.m_panelAll.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.m_panelUnread.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
            this.m_panelReaded.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
            this.m_panelAlarmAll.SuspendLayout();
            this.m_panelFilterAll.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_DataGridAlarm)).BeginInit();
            this.SourceSelectPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_BigPicture)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SmallPicture)).BeginInit();
            this.m_pPlayback.SuspendLayout();
            this.m_panelDetail.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_panelFilter
            // 
            this.m_panelFilter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_panelFilter.Controls.Add(this.label15);
            this.m_panelFilter.Controls.Add(this.m_uiUpperLimit);
            this.m_panelFilter.Controls.Add(this.m_comboSearchType);
            this.m_panelFilter.Controls.Add(this.pictureBox4);
            this.m_panelFilter.Controls.Add(this.m_filterpicright);
            this.m_panelFilter.Controls.Add(this.m_filterpicleft);
            this.m_panelFilter.Controls.Add(this.m_buttonClearSearch);
            this.m_panelFilter.Controls.Add(this.m_filterLabel);
            this.m_panelFilter.Controls.Add(this.m_dataTimeEnd);
            this.m_panelFilter.Controls.Add(this.m_dataTimeFrom);
            this.m_panelFilter.Controls.Add(this.label10);
            this.m_panelFilter.Controls.Add(this.m_buttonSearch);
            this.m_panelFilter.Controls.Add(this.label9);
            this.m_panelFilter.Controls.Add(this.m_comboColor);
            this.m_panelFilter.Controls.Add(this.label8);
            this.m_panelFilter.Controls.Add(this.label6);
            this.m_panelFilter.Controls.Add(this.m_szSourceFilter);
            this.m_panelFilter.Controls.Add(this.label5);
            this.m_panelFilter.Controls.Add(this.m_checkPlate);
            this.m_panelFilter.Controls.Add(this.label4);
            this.m_panelFilter.Controls.Add(this.m_szPlateNumberFilter);
            this.m_panelFilter.Controls.Add(this.label3);
            this.m_panelFilter.Controls.Add(this.m_labelFilterStatus2);
            this.m_panelFilter.Controls.Add(this.label2);
            this.m_panelFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_panelFilter.Location = new System.Drawing.Point(0, 25);
            this.m_panelFilter.Name = "m_panelFilter";
            this.m_panelFilter.Size = new System.Drawing.Size(946, 86);
            this.m_panelFilter.TabIndex = 54;
            this.m_panelFilter.DoubleClick += new System.EventHandler(this.alarmGridMaxMim);
            // 
            // label15
            // 
            this.label15.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(440, 8);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(113, 12);
            this.label15.TabIndex = 61;
            this.label15.Text = "Speed Limit (km/h)";
            // 
            // m_uiUpperLimit
            // 
            this.m_uiUpperLimit.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.m_uiUpperLimit.Location = new System.Drawing.Point(567, 5);
            this.m_uiUpperLimit.Name = "m_uiUpperLimit";
            this.m_uiUpperLimit.Size = new System.Drawing.Size(60, 21);
            this.m_uiUpperLimit.TabIndex = 60;
            this.m_uiUpperLimit.TextChanged += new System.EventHandler(this.m_uiUpperLimit_TextChanged);
            this.m_uiUpperLimit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_uiUpperLimit_KeyPress);
            // 
            // m_comboSearchType
            // 
            this.m_comboSearchType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboSearchType.FormattingEnabled = true;
            this.m_comboSearchType.Items.AddRange(new object[] {
            "Match",
            "NoMatch",
            "All"});
            this.m_comboSearchType.Location = new System.Drawing.Point(100, 65);
            this.m_comboSearchType.Name = "m_comboSearchType";
            this.m_comboSearchType.Size = new System.Drawing.Size(81, 20);
            this.m_comboSearchType.TabIndex = 58;
            this.m_comboSearchType.SelectedIndexChanged += new System.EventHandler(this.m_comboSearchType_SelectedIndexChanged);
            // 
            // pictureBox4
            // 
            this.pictureBox4.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox4.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pictureBox4.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox4.Image")));
            this.pictureBox4.Location = new System.Drawing.Point(141, 4);
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.Size = new System.Drawing.Size(15, 14);
            this.pictureBox4.TabIndex = 57;
            this.pictureBox4.UseVisualStyleBackColor = false;
            this.pictureBox4.Click += new System.EventHandler(this.displayUnfilter);
            // 
            // m_filterpicright
            // 
            this.m_filterpicright.BackColor = System.Drawing.Color.Transparent;
            this.m_filterpicright.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_filterpicright.Image = ((System.Drawing.Image)(resources.GetObject("m_filterpicright.Image")));
            this.m_filterpicright.Location = new System.Drawing.Point(872, 4);
            this.m_filterpicright.Name = "m_filterpicright";
            this.m_filterpicright.Size = new System.Drawing.Size(15, 14);
            this.m_filterpicright.TabIndex = 56;
            this.m_filterpicright.UseVisualStyleBackColor = false;
            this.m_filterpicright.Click += new System.EventHandler(this.arrowRight_Click);
            // 
            // m_filterpicleft
            // 
            this.m_filterpicleft.BackColor = System.Drawing.Color.Transparent;
            this.m_filterpicleft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_filterpicleft.Image = ((System.Drawing.Image)(resources.GetObject("m_filterpicleft.Image")));
            this.m_filterpicleft.Location = new System.Drawing.Point(789, 4);
            this.m_filterpicleft.Name = "m_filterpicleft";
            this.m_filterpicleft.Size = new System.Drawing.Size(15, 14);
            this.m_filterpicleft.TabIndex = 55;
            this.m_filterpicleft.UseVisualStyleBackColor = false;
            this.m_filterpicleft.Click += new System.EventHandler(this.arrowLeft_Click);
            // 
            // m_buttonClearSearch
            // 
            this.m_buttonClearSearch.Location = new System.Drawing.Point(158, 4);
            this.m_buttonClearSearch.Name = "m_buttonClearSearch";
            this.m_buttonClearSearch.Size = new System.Drawing.Size(88, 19);
            this.m_buttonClearSearch.TabIndex = 54;
            this.m_buttonClearSearch.Text = "Clear Search";
            this.m_buttonClearSearch.UseVisualStyleBackColor = true;
            this.m_buttonClearSearch.Visible = false;
            this.m_buttonClearSearch.Click += new System.EventHandler(this.m_buttonClearSearch_Click);
            // 
            // m_filterLabel
            // 
            this.m_filterLabel.AutoSize = true;
            this.m_filterLabel.Location = new System.Drawing.Point(820, 7);
            this.m_filterLabel.Name = "m_filterLabel";
            this.m_filterLabel.Size = new System.Drawing.Size(47, 12);
            this.m_filterLabel.TabIndex = 52;
            this.m_filterLabel.Tag = "";
            this.m_filterLabel.Text = "label13";
            // 
            // m_dataTimeEnd
            // 
            this.m_dataTimeEnd.Checked = false;
            this.m_dataTimeEnd.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.m_dataTimeEnd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.m_dataTimeEnd.Location = new System.Drawing.Point(479, 54);
            this.m_dataTimeEnd.Name = "m_dataTimeEnd";
            this.m_dataTimeEnd.ShowCheckBox = true;
            this.m_dataTimeEnd.Size = new System.Drawing.Size(163, 21);
            this.m_dataTimeEnd.TabIndex = 50;
            this.m_dataTimeEnd.Value = new System.DateTime(2000, 1, 2, 0, 0, 0, 0);
            // 
            // m_dataTimeFrom
            // 
            this.m_dataTimeFrom.Checked = false;
            this.m_dataTimeFrom.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.m_dataTimeFrom.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.m_dataTimeFrom.Location = new System.Drawing.Point(479, 28);
            this.m_dataTimeFrom.Name = "m_dataTimeFrom";
            this.m_dataTimeFrom.ShowCheckBox = true;
            this.m_dataTimeFrom.Size = new System.Drawing.Size(163, 21);
            this.m_dataTimeFrom.TabIndex = 49;
            this.m_dataTimeFrom.Value = new System.DateTime(2000, 1, 2, 0, 0, 0, 0);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(5, 68);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(77, 12);
            this.label10.TabIndex = 47;
            this.label10.Text = "Matched Type";
            // 
            // m_buttonSearch
            // 
            this.m_buttonSearch.Location = new System.Drawing.Point(842, 53);
            this.m_buttonSearch.Name = "m_buttonSearch";
            this.m_buttonSearch.Size = new System.Drawing.Size(70, 18);
            this.m_buttonSearch.TabIndex = 42;
            this.m_buttonSearch.Text = "Search";
            this.m_buttonSearch.UseVisualStyleBackColor = true;
            this.m_buttonSearch.Click += new System.EventHandler(this.m_buttonSearch_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(439, 58);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(23, 12);
            this.label9.TabIndex = 41;
            this.label9.Text = "To:";
            // 
            // m_comboColor
            // 
            this.m_comboColor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_comboColor.FormattingEnabled = true;
            this.m_comboColor.Items.AddRange(new object[] {
            "white",
            "silver",
            "gray",
            "black",
            "red",
            "deep blue",
            "blue",
            "yellow",
            "green",
            "brown",
            "pink",
            "purple",
            "dark gray",
            "cyan",
            "other color"});
            this.m_comboColor.Location = new System.Drawing.Point(307, 53);
            this.m_comboColor.Name = "m_comboColor";
            this.m_comboColor.Size = new System.Drawing.Size(81, 20);
            this.m_comboColor.TabIndex = 40;
            this.m_comboColor.SelectedIndexChanged += new System.EventHandler(this.comboBox_ValueChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(220, 56);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(89, 12);
            this.label8.TabIndex = 39;
            this.label8.Text = "Vehicle Color:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(438, 33);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 12);
            this.label6.TabIndex = 38;
            this.label6.Text = "From:";
            // 
            // m_szSourceFilter
            // 
            this.m_szSourceFilter.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_szSourceFilter.Location = new System.Drawing.Point(307, 28);
            this.m_szSourceFilter.Name = "m_szSourceFilter";
            this.m_szSourceFilter.Size = new System.Drawing.Size(81, 21);
            this.m_szSourceFilter.TabIndex = 37;
            this.m_szSourceFilter.UseVisualStyleBackColor = true;
            this.m_szSourceFilter.Click += new System.EventHandler(this.m_szSourceFilter_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(221, 32);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(47, 12);
            this.label5.TabIndex = 36;
            this.label5.Text = "Source:";
            // 
            // m_checkPlate
            // 
            this.m_checkPlate.AutoSize = true;
            this.m_checkPlate.Location = new System.Drawing.Point(110, 51);
            this.m_checkPlate.Name = "m_checkPlate";
            this.m_checkPlate.Size = new System.Drawing.Size(15, 14);
            this.m_checkPlate.TabIndex = 35;
            this.m_checkPlate.UseVisualStyleBackColor = true;
            this.m_checkPlate.Click += new System.EventHandler(this.m_checkPlate_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(5, 51);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(95, 12);
            this.label4.TabIndex = 34;
            this.label4.Text = "No Plate Number";
            // 
            // m_szPlateNumberFilter
            // 
            this.m_szPlateNumberFilter.Location = new System.Drawing.Point(100, 30);
            this.m_szPlateNumberFilter.Name = "m_szPlateNumberFilter";
            this.m_szPlateNumberFilter.Size = new System.Drawing.Size(91, 21);
            this.m_szPlateNumberFilter.TabIndex = 33;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 32);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(83, 12);
            this.label3.TabIndex = 2;
            this.label3.Text = "Plate Number:";
            // 
            // m_labelFilterStatus2
            // 
            this.m_labelFilterStatus2.AutoSize = true;
            this.m_labelFilterStatus2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_labelFilterStatus2.Location = new System.Drawing.Point(77, 7);
            this.m_labelFilterStatus2.Name = "m_labelFilterStatus2";
            this.m_labelFilterStatus2.Size = new System.Drawing.Size(59, 12);
            this.m_labelFilterStatus2.TabIndex = 1;
            this.m_labelFilterStatus2.Text = "No filter";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(59, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "ANPR Info";
            // 
            // m_panelNoFilter
            // 
            this.m_panelNoFilter.Controls.Add(this.pictureBox5);
            this.m_panelNoFilter.Controls.Add(this.m_unFilterPicRight);
            this.m_panelNoFilter.Controls.Add(this.m_unFilterPicLeft);
            this.m_panelNoFilter.Controls.Add(this.m_unFilterLabel);
            this.m_panelNoFilter.Controls.Add(this.m_labelFilterStatus1);
            this.m_panelNoFilter.Controls.Add(this.label12);
            this.m_panelNoFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_panelNoFilter.Location = new System.Drawing.Point(0, 0);
            this.m_panelNoFilter.Name = "m_panelNoFilter";
            this.m_panelNoFilter.Size = new System.Drawing.Size(946, 25);
            this.m_panelNoFilter.TabIndex = 57;
            this.m_panelNoFilter.DoubleClick += new System.EventHandler(this.alarmGridMaxMim);
            // 
            // pictureBox5
            // 
            this.pictureBox5.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox5.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pictureBox5.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox5.Image")));
            this.pictureBox5.Location = new System.Drawing.Point(140, 8);
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.Size = new System.Drawing.Size(15, 14);
            this.pictureBox5.TabIndex = 58;
            this.pictureBox5.UseVisualStyleBackColor = false;
            this.pictureBox5.Click += new System.EventHandler(this.displayFilter);
            // 
            // m_unFilterPicRight
            // 
            this.m_unFilterPicRight.BackColor = System.Drawing.Color.Transparent;
            this.m_unFilterPicRight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_unFilterPicRight.Image = ((System.Drawing.Image)(resources.GetObject("m_unFilterPicRight.Image")));
            this.m_unFilterPicRight.Location = new System.Drawing.Point(872, 6);
            this.m_unFilterPicRight.Name = "m_unFilterPicRight";
            this.m_unFilterPicRight.Size = new System.Drawing.Size(15, 14);
            this.m_unFilterPicRight.TabIndex = 57;
            this.m_unFilterPicRight.UseVisualStyleBackColor = false;
            this.m_unFilterPicRight.Click += new System.EventHandler(this.arrowRight_Click);
            // 
            // m_unFilterPicLeft
            // 
            this.m_unFilterPicLeft.BackColor = System.Drawing.Color.Transparent;
            this.m_unFilterPicLeft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_unFilterPicLeft.Image = ((System.Drawing.Image)(resources.GetObject("m_unFilterPicLeft.Image")));
            this.m_unFilterPicLeft.Location = new System.Drawing.Point(789, 6);
            this.m_unFilterPicLeft.Name = "m_unFilterPicLeft";
            this.m_unFilterPicLeft.Size = new System.Drawing.Size(15, 14);
            this.m_unFilterPicLeft.TabIndex = 56;
            this.m_unFilterPicLeft.UseVisualStyleBackColor = false;
            this.m_unFilterPicLeft.Click += new System.EventHandler(this.arrowLeft_Click);
            // 
            // m_unFilterLabel
            // 
            this.m_unFilterLabel.AutoSize = true;
            this.m_unFilterLabel.Location = new System.Drawing.Point(821, 8);
            this.m_unFilterLabel.Name = "m_unFilterLabel";
            this.m_unFilterLabel.Size = new System.Drawing.Size(47, 12);
            this.m_unFilterLabel.TabIndex = 54;
            this.m_unFilterLabel.Tag = "";
            this.m_unFilterLabel.Text = "label13";
            this.m_unFilterLabel.Visible = false;
            // 
            // m_labelFilterStatus1
            // 
            this.m_labelFilterStatus1.AutoSize = true;
            this.m_labelFilterStatus1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_labelFilterStatus1.Location = new System.Drawing.Point(78, 9);
            this.m_labelFilterStatus1.Name = "m_labelFilterStatus1";
            this.m_labelFilterStatus1.Size = new System.Drawing.Size(59, 12);
            this.m_labelFilterStatus1.TabIndex = 51;
            this.m_labelFilterStatus1.Text = "No filter";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(6, 9);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(59, 12);
            this.label12.TabIndex = 50;
            this.label12.Text = "ANPR Info";
            // 
            // m_panelQuickFilter
            // 
            this.m_panelQuickFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_panelQuickFilter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_panelQuickFilter.Controls.Add(this.m_pictureBoxNull);
            this.m_panelQuickFilter.Controls.Add(this.m_pictureBoxImageIcon);
            this.m_panelQuickFilter.Controls.Add(this.m_panelAll);
            this.m_panelQuickFilter.Controls.Add(this.m_panelUnread);
            this.m_panelQuickFilter.Controls.Add(this.m_panelReaded);
            this.m_panelQuickFilter.Controls.Add(this.label1);
            this.m_panelQuickFilter.Location = new System.Drawing.Point(3, 6);
            this.m_panelQuickFilter.Name = "m_panelQuickFilter";
            this.m_panelQuickFilter.Size = new System.Drawing.Size(133, 259);
            this.m_panelQuickFilter.TabIndex = 56;
            // 
            // m_pictureBoxNull
            // 
            this.m_pictureBoxNull.Image = ((System.Drawing.Image)(resources.GetObject("m_pictureBoxNull.Image")));
            this.m_pictureBoxNull.Location = new System.Drawing.Point(17, 172);
            this.m_pictureBoxNull.Name = "m_pictureBoxNull";
            this.m_pictureBoxNull.Size = new System.Drawing.Size(18, 16);
            this.m_pictureBoxNull.TabIndex = 19;
            this.m_pictureBoxNull.TabStop = false;
            this.m_pictureBoxNull.Visible = false;
            // 
            // m_pictureBoxImageIcon
            // 
            this.m_pictureBoxImageIcon.Image = ((System.Drawing.Image)(resources.GetObject("m_pictureBoxImageIcon.Image")));
            this.m_pictureBoxImageIcon.Location = new System.Drawing.Point(17, 140);
            this.m_pictureBoxImageIcon.Name = "m_pictureBoxImageIcon";
            this.m_pictureBoxImageIcon.Size = new System.Drawing.Size(18, 17);
            this.m_pictureBoxImageIcon.TabIndex = 18;
            this.m_pictureBoxImageIcon.TabStop = false;
            this.m_pictureBoxImageIcon.Visible = false;
            // 
            // m_panelAll
            // 
            this.m_panelAll.BackColor = System.Drawing.SystemColors.Control;
            this.m_panelAll.Controls.Add(this.pictureBox1);
            this.m_panelAll.Controls.Add(this.m_labelAll);
            this.m_panelAll.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_panelAll.Location = new System.Drawing.Point(4, 20);
            this.m_panelAll.Name = "m_panelAll";
            this.m_panelAll.Size = new System.Drawing.Size(128, 25);
            this.m_panelAll.TabIndex = 16;
            this.m_panelAll.Click += new System.EventHandler(this.alarmAll_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(14, 4);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(18, 19);
            this.pictureBox1.TabIndex = 12;
            this.pictureBox1.TabStop = false;
            // 
            // m_labelAll
            // 
            this.m_labelAll.AutoSize = true;
            this.m_labelAll.BackColor = System.Drawing.Color.Transparent;
            this.m_labelAll.Location = new System.Drawing.Point(31, 6);
            this.m_labelAll.Name = "m_labelAll";
            this.m_labelAll.Size = new System.Drawing.Size(41, 12);
            this.m_labelAll.TabIndex = 13;
            this.m_labelAll.Text = "label2";
            this.m_labelAll.Click += new System.EventHandler(this.alarmAll_Click);
            // 
            // m_panelUnread
            // 
            this.m_panelUnread.Controls.Add(this.pictureBox7);
            this.m_panelUnread.Controls.Add(this.m_labelUnread);
            this.m_panelUnread.Location = new System.Drawing.Point(4, 71);
            this.m_panelUnread.Name = "m_panelUnread";
            this.m_panelUnread.Size = new System.Drawing.Size(128, 23);
            this.m_panelUnread.TabIndex = 17;
            this.m_panelUnread.Click += new System.EventHandler(this.alarmUnread_Click);
            // 
            // pictureBox7
            // 
            this.pictureBox7.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox7.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox7.Image")));
            this.pictureBox7.Location = new System.Drawing.Point(14, 2);
            this.pictureBox7.Name = "pictureBox7";
            this.pictureBox7.Size = new System.Drawing.Size(18, 18);
            this.pictureBox7.TabIndex = 16;
            this.pictureBox7.TabStop = false;
            // 
            // m_labelUnread
            // 
            this.m_labelUnread.AutoSize = true;
            this.m_labelUnread.BackColor = System.Drawing.Color.Transparent;
            this.m_labelUnread.Location = new System.Drawing.Point(30, 4);
            this.m_labelUnread.Name = "m_labelUnread";
            this.m_labelUnread.Size = new System.Drawing.Size(41, 12);
            this.m_labelUnread.TabIndex = 17;
            this.m_labelUnread.Text = "label2";
            this.m_labelUnread.Click += new System.EventHandler(this.alarmUnread_Click);
            // 
            // m_panelReaded
            // 
            this.m_panelReaded.Controls.Add(this.pictureBox6);
            this.m_panelReaded.Controls.Add(this.m_labelReaded);
            this.m_panelReaded.Location = new System.Drawing.Point(4, 46);
            this.m_panelReaded.Name = "m_panelReaded";
            this.m_panelReaded.Size = new System.Drawing.Size(128, 25);
            this.m_panelReaded.TabIndex = 17;
            this.m_panelReaded.Click += new System.EventHandler(this.alarmRead_Click);
            // 
            // pictureBox6
            // 
            this.pictureBox6.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox6.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox6.Image")));
            this.pictureBox6.Location = new System.Drawing.Point(14, 3);
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.Size = new System.Drawing.Size(18, 18);
            this.pictureBox6.TabIndex = 14;
            this.pictureBox6.TabStop = false;
            // 
            // m_labelReaded
            // 
            this.m_labelReaded.AutoSize = true;
            this.m_labelReaded.BackColor = System.Drawing.Color.Transparent;
            this.m_labelReaded.Location = new System.Drawing.Point(30, 5);
            this.m_labelReaded.Name = "m_labelReaded";
            this.m_labelReaded.Size = new System.Drawing.Size(41, 12);
            this.m_labelReaded.TabIndex = 15;
            this.m_labelReaded.Text = "label2";
            this.m_labelReaded.Click += new System.EventHandler(this.alarmRead_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.Location = new System.Drawing.Point(11, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(83, 12);
            this.label1.TabIndex = 7;
            this.label1.Text = "Quick Filters";
            // 
            // m_panelAlarmAll
            // 
            this.m_panelAlarmAll.AutoSize = true;
            this.m_panelAlarmAll.Controls.Add(this.m_panelFilterAll);
            this.m_panelAlarmAll.Controls.Add(this.m_panelQuickFilter);
            this.m_panelAlarmAll.Location = new System.Drawing.Point(0, 261);
            this.m_panelAlarmAll.Name = "m_panelAlarmAll";
            this.m_panelAlarmAll.Size = new System.Drawing.Size(1092, 268);
            this.m_panelAlarmAll.TabIndex = 16;
            // 
            // m_panelFilterAll
            // 
            this.m_panelFilterAll.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_panelFilterAll.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_panelFilterAll.Controls.Add(this.m_DataGridAlarm);
            this.m_panelFilterAll.Controls.Add(this.m_panelFilter);
            this.m_panelFilterAll.Controls.Add(this.m_panelNoFilter);
            this.m_panelFilterAll.Location = new System.Drawing.Point(141, 6);
            this.m_panelFilterAll.Name = "m_panelFilterAll";
            this.m_panelFilterAll.Size = new System.Drawing.Size(948, 259);
            this.m_panelFilterAll.TabIndex = 57;
            // 
            // m_DataGridAlarm
            // 
            this.m_DataGridAlarm.AllowUserToAddRows = false;
            this.m_DataGridAlarm.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.ControlDark;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            this.m_DataGridAlarm.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.m_DataGridAlarm.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.m_DataGridAlarm.BackgroundColor = System.Drawing.SystemColors.Control;
            this.m_DataGridAlarm.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.m_DataGridAlarm.DefaultCellStyle = dataGridViewCellStyle2;
            this.m_DataGridAlarm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_DataGridAlarm.GridColor = System.Drawing.SystemColors.Control;
            this.m_DataGridAlarm.Location = new System.Drawing.Point(0, 111);
            this.m_DataGridAlarm.MultiSelect = false;
            this.m_DataGridAlarm.Name = "m_DataGridAlarm";
            this.m_DataGridAlarm.ReadOnly = true;
            this.m_DataGridAlarm.RowHeadersVisible = false;
            this.m_DataGridAlarm.RowTemplate.DefaultCellStyle.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_DataGridAlarm.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.m_DataGridAlarm.Size = new System.Drawing.Size(946, 146);
            this.m_DataGridAlarm.TabIndex = 58;
            this.m_DataGridAlarm.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.OnCellClick);
            this.m_DataGridAlarm.CellMouseEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellMouseEnter);
            this.m_DataGridAlarm.CellMouseLeave += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellMouseLeave);
            this.m_DataGridAlarm.Paint += new System.Windows.Forms.PaintEventHandler(this.m_DataGridAlarm_Paint);
            // 
            // SourceSelectPanel
            // 
            this.SourceSelectPanel.BackColor = System.Drawing.Color.DimGray;
            this.SourceSelectPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.SourceSelectPanel.Controls.Add(this.SourceSelectBtn);
            this.SourceSelectPanel.Controls.Add(this.SelectCameraTreeView);
            this.SourceSelectPanel.Location = new System.Drawing.Point(450, 10);
            this.SourceSelectPanel.Name = "SourceSelectPanel";
            this.SourceSelectPanel.Size = new System.Drawing.Size(335, 284);
            this.SourceSelectPanel.TabIndex = 0;
            // 
            // SourceSelectBtn
            // 
            this.SourceSelectBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.SourceSelectBtn.Location = new System.Drawing.Point(268, 257);
            this.SourceSelectBtn.Name = "SourceSelectBtn";
            this.SourceSelectBtn.Size = new System.Drawing.Size(47, 23);
            this.SourceSelectBtn.TabIndex = 1;
            this.SourceSelectBtn.Text = "OK";
            this.SourceSelectBtn.UseVisualStyleBackColor = true;
            this.SourceSelectBtn.Click += new System.EventHandler(this.SourceSelectBtn_Click);
            // 
            // SelectCameraTreeView
            // 
            this.SelectCameraTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.SelectCameraTreeView.CheckBoxes = true;
            this.SelectCameraTreeView.Location = new System.Drawing.Point(14, 14);
            this.SelectCameraTreeView.Margin = new System.Windows.Forms.Padding(10);
            this.SelectCameraTreeView.Name = "SelectCameraTreeView";
            this.SelectCameraTreeView.ShowLines = false;
            this.SelectCameraTreeView.ShowNodeToolTips = true;
            this.SelectCameraTreeView.ShowPlusMinus = false;
            this.SelectCameraTreeView.ShowRootLines = false;
            this.SelectCameraTreeView.Size = new System.Drawing.Size(301, 240);
            this.SelectCameraTreeView.TabIndex = 0;
            // 
            // m_labelTime
            // 
            this.m_labelTime.BackColor = System.Drawing.Color.Transparent;
            this.m_labelTime.Location = new System.Drawing.Point(261, 11);
            this.m_labelTime.Name = "m_labelTime";
            this.m_labelTime.Size = new System.Drawing.Size(35, 12);
            this.m_labelTime.TabIndex = 22;
            this.m_labelTime.Text = "Time:";
            // 
            // m_labelSource
            // 
            this.m_labelSource.BackColor = System.Drawing.Color.Transparent;
            this.m_labelSource.Location = new System.Drawing.Point(261, 39);
            this.m_labelSource.Name = "m_labelSource";
            this.m_labelSource.Size = new System.Drawing.Size(47, 14);
            this.m_labelSource.TabIndex = 23;
            this.m_labelSource.Text = "Source:";
            // 
            // m_labelBlackList
            // 
            this.m_labelBlackList.BackColor = System.Drawing.Color.Transparent;
            this.m_labelBlackList.Location = new System.Drawing.Point(261, 23);
            this.m_labelBlackList.Name = "m_labelBlackList";
            this.m_labelBlackList.Size = new System.Drawing.Size(101, 12);
            this.m_labelBlackList.TabIndex = 24;
            this.m_labelBlackList.Text = "Matched List:";
            // 
            // _selectedWorkSpaceLabel
            // 
            this._selectedWorkSpaceLabel.Location = new System.Drawing.Point(377, 56);
            this._selectedWorkSpaceLabel.Name = "_selectedWorkSpaceLabel";
            this._selectedWorkSpaceLabel.Size = new System.Drawing.Size(0, 12);
            this._selectedWorkSpaceLabel.TabIndex = 25;
            // 
            // m_labelRemark
            // 
            this.m_labelRemark.BackColor = System.Drawing.Color.Transparent;
            this.m_labelRemark.Location = new System.Drawing.Point(261, 148);
            this.m_labelRemark.Name = "m_labelRemark";
            this.m_labelRemark.Size = new System.Drawing.Size(47, 12);
            this.m_labelRemark.TabIndex = 26;
            this.m_labelRemark.Text = "Remark:";
            // 
            // m_labelColor
            // 
            this.m_labelColor.BackColor = System.Drawing.Color.Transparent;
            this.m_labelColor.Location = new System.Drawing.Point(261, 74);
            this.m_labelColor.Name = "m_labelColor";
            this.m_labelColor.Size = new System.Drawing.Size(89, 12);
            this.m_labelColor.TabIndex = 27;
            this.m_labelColor.Text = "Vehicle Color:";
            // 
            // _selectedWorkSpaceStateLabel
            // 
            this._selectedWorkSpaceStateLabel.Location = new System.Drawing.Point(405, 106);
            this._selectedWorkSpaceStateLabel.Name = "_selectedWorkSpaceStateLabel";
            this._selectedWorkSpaceStateLabel.Size = new System.Drawing.Size(0, 12);
            this._selectedWorkSpaceStateLabel.TabIndex = 28;
            // 
            // m_buttonSave
            // 
            this.m_buttonSave.Location = new System.Drawing.Point(423, 232);
            this.m_buttonSave.Name = "m_buttonSave";
            this.m_buttonSave.Size = new System.Drawing.Size(64, 21);
            this.m_buttonSave.TabIndex = 29;
            this.m_buttonSave.Text = "Save";
            this.m_buttonSave.UseVisualStyleBackColor = true;
            this.m_buttonSave.Click += new System.EventHandler(this.m_buttonSave_Click);
            // 
            // m_BigPicture
            // 
            this.m_BigPicture.Location = new System.Drawing.Point(3, 10);
            this.m_BigPicture.Name = "m_BigPicture";
            this.m_BigPicture.Size = new System.Drawing.Size(248, 154);
            this.m_BigPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.m_BigPicture.TabIndex = 30;
            this.m_BigPicture.TabStop = false;
            // 
            // m_SmallPicture
            // 
            this.m_SmallPicture.Location = new System.Drawing.Point(3, 194);
            this.m_SmallPicture.Name = "m_SmallPicture";
            this.m_SmallPicture.Size = new System.Drawing.Size(129, 34);
            this.m_SmallPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.m_SmallPicture.TabIndex = 31;
            this.m_SmallPicture.TabStop = false;
            // 
            // m_szRemark
            // 
            this.m_szRemark.Location = new System.Drawing.Point(314, 148);
            this.m_szRemark.MaxLength = 64;
            this.m_szRemark.Multiline = true;
            this.m_szRemark.Name = "m_szRemark";
            this.m_szRemark.Size = new System.Drawing.Size(173, 79);
            this.m_szRemark.TabIndex = 32;
            // 
            // m_szPlate
            // 
            this.m_szPlate.AutoSize = true;
            this.m_szPlate.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.m_szPlate.Location = new System.Drawing.Point(154, 199);
            this.m_szPlate.Name = "m_szPlate";
            this.m_szPlate.Size = new System.Drawing.Size(71, 26);
            this.m_szPlate.TabIndex = 33;
            this.m_szPlate.Text = "label4";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(379, 31);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(0, 12);
            this.label7.TabIndex = 34;
            // 
            // m_szTime
            // 
            this.m_szTime.AutoSize = true;
            this.m_szTime.Location = new System.Drawing.Point(356, 10);
            this.m_szTime.Name = "m_szTime";
            this.m_szTime.Size = new System.Drawing.Size(41, 12);
            this.m_szTime.TabIndex = 35;
            this.m_szTime.Text = "label8";
            // 
            // m_szBlackList
            // 
            this.m_szBlackList.AutoSize = true;
            this.m_szBlackList.Location = new System.Drawing.Point(356, 22);
            this.m_szBlackList.Name = "m_szBlackList";
            this.m_szBlackList.Size = new System.Drawing.Size(41, 12);
            this.m_szBlackList.TabIndex = 36;
            this.m_szBlackList.Text = "label9";
            // 
            // m_szColor
            // 
            this.m_szColor.AutoSize = true;
            this.m_szColor.Location = new System.Drawing.Point(356, 74);
            this.m_szColor.Name = "m_szColor";
            this.m_szColor.Size = new System.Drawing.Size(47, 12);
            this.m_szColor.TabIndex = 38;
            this.m_szColor.Text = "label11";
            // 
            // m_szSource
            // 
            this.m_szSource.Location = new System.Drawing.Point(356, 39);
            this.m_szSource.Name = "m_szSource";
            this.m_szSource.Size = new System.Drawing.Size(148, 35);
            this.m_szSource.TabIndex = 37;
            this.m_szSource.Text = "label10";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(261, 100);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(53, 12);
            this.label11.TabIndex = 39;
            this.label11.Text = "Country:";
            // 
            // m_szCountry
            // 
            this.m_szCountry.AutoSize = true;
            this.m_szCountry.Location = new System.Drawing.Point(356, 100);
            this.m_szCountry.Name = "m_szCountry";
            this.m_szCountry.Size = new System.Drawing.Size(47, 12);
            this.m_szCountry.TabIndex = 40;
            this.m_szCountry.Text = "label13";
            // 
            // m_pPlayback
            // 
            this.m_pPlayback.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_pPlayback.Controls.Add(this.m_panelControl);
            this.m_pPlayback.Controls.Add(this.m_panelPlayback);
            this.m_pPlayback.Location = new System.Drawing.Point(509, 3);
            this.m_pPlayback.Name = "m_pPlayback";
            this.m_pPlayback.Size = new System.Drawing.Size(582, 258);
            this.m_pPlayback.TabIndex = 41;
            // 
            // m_panelControl
            // 
            this.m_panelControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_panelControl.Location = new System.Drawing.Point(0, 221);
            this.m_panelControl.Name = "m_panelControl";
            this.m_panelControl.Size = new System.Drawing.Size(580, 35);
            this.m_panelControl.TabIndex = 10;
            // 
            // m_panelPlayback
            // 
            this.m_panelPlayback.BackColor = System.Drawing.Color.Black;
            this.m_panelPlayback.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.m_panelPlayback.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_panelPlayback.Location = new System.Drawing.Point(0, 0);
            this.m_panelPlayback.Name = "m_panelPlayback";
            this.m_panelPlayback.Size = new System.Drawing.Size(580, 221);
            this.m_panelPlayback.TabIndex = 9;
            // 
            // m_labelVehicleType
            // 
            this.m_labelVehicleType.BackColor = System.Drawing.Color.Transparent;
            this.m_labelVehicleType.Location = new System.Drawing.Point(261, 86);
            this.m_labelVehicleType.Name = "m_labelVehicleType";
            this.m_labelVehicleType.Size = new System.Drawing.Size(89, 12);
            this.m_labelVehicleType.TabIndex = 42;
            this.m_labelVehicleType.Text = "Vehicle Type:";
            // 
            // m_szVehicleType
            // 
            this.m_szVehicleType.AutoSize = true;
            this.m_szVehicleType.Location = new System.Drawing.Point(356, 86);
            this.m_szVehicleType.Name = "m_szVehicleType";
            this.m_szVehicleType.Size = new System.Drawing.Size(47, 12);
            this.m_szVehicleType.TabIndex = 43;
            this.m_szVehicleType.Text = "labe114";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(261, 115);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(77, 12);
            this.label13.TabIndex = 44;
            this.label13.Text = "Plate Color:";
            // 
            // m_panelDetail
            // 
            this.m_panelDetail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_panelDetail.Controls.Add(this.m_szSpeed);
            this.m_panelDetail.Controls.Add(this.m_szPlateColor);
            this.m_panelDetail.Controls.Add(this.label14);
            this.m_panelDetail.Controls.Add(this.label13);
            this.m_panelDetail.Controls.Add(this.m_szVehicleType);
            this.m_panelDetail.Controls.Add(this.m_labelVehicleType);
            this.m_panelDetail.Controls.Add(this.m_pPlayback);
            this.m_panelDetail.Controls.Add(this.m_szCountry);
            this.m_panelDetail.Controls.Add(this.label11);
            this.m_panelDetail.Controls.Add(this.m_szSource);
            this.m_panelDetail.Controls.Add(this.m_szColor);
            this.m_panelDetail.Controls.Add(this.m_szBlackList);
            this.m_panelDetail.Controls.Add(this.m_szTime);
            this.m_panelDetail.Controls.Add(this.label7);
            this.m_panelDetail.Controls.Add(this.m_szPlate);
            this.m_panelDetail.Controls.Add(this.m_szRemark);
            this.m_panelDetail.Controls.Add(this.m_SmallPicture);
            this.m_panelDetail.Controls.Add(this.m_BigPicture);
            this.m_panelDetail.Controls.Add(this.m_buttonSave);
            this.m_panelDetail.Controls.Add(this._selectedWorkSpaceStateLabel);
            this.m_panelDetail.Controls.Add(this.m_labelColor);
            this.m_panelDetail.Controls.Add(this.m_labelRemark);
            this.m_panelDetail.Controls.Add(this._selectedWorkSpaceLabel);
            this.m_panelDetail.Controls.Add(this.m_labelBlackList);
            this.m_panelDetail.Controls.Add(this.m_labelSource);
            this.m_panelDetail.Controls.Add(this.m_labelTime);
            this.m_panelDetail.Dock = System.Windows.Forms.DockStyle.Top;
            this.m_panelDetail.Location = new System.Drawing.Point(0, 0);
            this.m_panelDetail.Name = "m_panelDetail";
            this.m_panelDetail.Size = new System.Drawing.Size(1095, 261);
            this.m_panelDetail.TabIndex = 14;
            // 
            // m_szSpeed
            // 
            this.m_szSpeed.AutoSize = true;
            this.m_szSpeed.Location = new System.Drawing.Point(356, 130);
            this.m_szSpeed.Name = "m_szSpeed";
            this.m_szSpeed.Size = new System.Drawing.Size(47, 12);
            this.m_szSpeed.TabIndex = 47;
            this.m_szSpeed.Text = "label13";
            // 
            // m_szPlateColor
            // 
            this.m_szPlateColor.AutoSize = true;
            this.m_szPlateColor.Location = new System.Drawing.Point(356, 115);
            this.m_szPlateColor.Name = "m_szPlateColor";
            this.m_szPlateColor.Size = new System.Drawing.Size(47, 12);
            this.m_szPlateColor.TabIndex = 46;
            this.m_szPlateColor.Text = "label13";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(261, 130);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(41, 12);
            this.label14.TabIndex = 45;
            this.label14.Text = "Speed:";
            // 
            // AlarmListDisplayViewItemControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.SourceSelectPanel);
            this.Controls.Add(this.m_panelAlarmAll);
            this.Controls.Add(this.m_panelDetail);
            this.Name = "AlarmListDisplayViewItemControl";
            this.Selected = true;
            this.Size = new System.Drawing.Size(1095, 532);
            this.Tag = "1095:579";
            this.Load += new System.EventHandler(this.OnLoad);
            this.m_panelFilter.ResumeLayout(false);
            this.m_panelFilter.PerformLayout();
            this.m_panelNoFilter.ResumeLayout(false);
            this.m_panelNoFilter.PerformLayout();
            this.m_panelQuickFilter.ResumeLayout(false);
            this.m_panelQuickFilter.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxNull)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pictureBoxImageIcon)).EndInit();
            this.m_panelAll.ResumeLayout(false);
            this.m_panelAll.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.m_panelUnread.ResumeLayout(false);
            this.m_panelUnread.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
            this.m_panelReaded.ResumeLayout(false);
            this.m_panelReaded.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
            this.m_panelAlarmAll.ResumeLayout(false);
            this.m_panelFilterAll.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_DataGridAlarm)).EndInit();
            this.SourceSelectPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_BigPicture)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SmallPicture)).EndInit();
            this.m_pPlayback.ResumeLayout(false);
            this.m_panelDetail.ResumeLayout(false);
            this.m_panelDetail.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label10;
        private Label label11;
        private Label label12;
        private Label label13;
        private Label label14;
        private Label label15;
        private Label _selectedWorkSpaceLabel;
        private Label _selectedWorkSpaceStateLabel;
        private Label m_labelAll;
        private Label m_labelReaded;
        private Label m_labelUnread;
        private Label m_labelFilterStatus2;
        private Label m_labelTime;
        private Label m_labelSource;
        private Label m_labelBlackList;
        private Label m_labelRemark;
        private Label m_labelColor;
        private Label m_labelVehicleType;
        private Panel m_panelQuickFilter;
        private Panel m_panelAll;
        private Panel m_panelAlarmAll;
        private Panel m_panelFilterAll;
        private Panel m_panelDetail;
        private Panel m_pPlayback;
        private Panel m_panelControl;
        private Panel m_panelPlayback;
        private Panel SourceSelectPanel;
        private Button m_buttonSearch;
        private Button m_buttonClearSearch;
        private Button m_buttonSave;
        private Button m_szSourceFilter;
        private Button pictureBox4;
        private Button pictureBox5;
        private Button SourceSelectBtn;
        private PictureBox pictureBox1;
        private PictureBox pictureBox6;
        private PictureBox pictureBox7;
        private ComboBox m_comboColor;
        private ComboBox m_comboSearchType;
        private TextBox m_szPlateNumberFilter;
        private TextBox m_uiUpperLimit;
        private DateTimePicker m_dataTimeFrom;
        private DateTimePicker m_dataTimeEnd;
        private CheckBox m_checkPlate;
        private TreeView SelectCameraTreeView;
    }
}
