namespace ValdeNix.Module.MainForm.Playback
{
    partial class PlaybackForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                VideoOS.Platform.EnvironmentManager.Instance.UnRegisterReceiver(m_objPlaybackTimeReceiver);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.SpeedBtn = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.ForwardBtn = new System.Windows.Forms.Button();
            this.startAndStopBtn = new System.Windows.Forms.Button();
            this.ReverseBtn = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.bigBtn = new System.Windows.Forms.Button();
            this.smallBtn = new System.Windows.Forms.Button();
            this.SpeedContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.xToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.xToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.xToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.xToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.xToolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.xToolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.xToolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SpeedContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.pictureBox);
            this.splitContainer1.Panel1.SizeChanged += new System.EventHandler(this.splitContainer1_Panel1_SizeChanged);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer1.Size = new System.Drawing.Size(674, 582);
            this.splitContainer1.SplitterDistance = 482;
            this.splitContainer1.TabIndex = 0;
            // 
            // pictureBox
            // 
            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.Location = new System.Drawing.Point(0, 0);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(674, 482);
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer3.IsSplitterFixed = true;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer3.Panel1.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer3.Size = new System.Drawing.Size(674, 96);
            this.splitContainer3.SplitterDistance = 47;
            this.splitContainer3.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 5;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ForwardBtn, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.startAndStopBtn, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.ReverseBtn, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 4, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(674, 47);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 2;
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.Controls.Add(this.SpeedBtn, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 1;
            this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(256, 41);
            this.tableLayoutPanel3.TabIndex = 1;
            // 
            // SpeedBtn
            // 
            this.SpeedBtn.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.SpeedBtn.BackColor = System.Drawing.Color.FromArgb(40, 40, 40);
            this.SpeedBtn.FlatAppearance.BorderSize = 0;
            this.SpeedBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SpeedBtn.ForeColor = System.Drawing.Color.White;
            this.SpeedBtn.Location = new System.Drawing.Point(131, 9);
            this.SpeedBtn.Name = "SpeedBtn";
            this.SpeedBtn.Size = new System.Drawing.Size(52, 23);
            this.SpeedBtn.TabIndex = 1;
            this.SpeedBtn.Text = "1 x";
            this.SpeedBtn.UseVisualStyleBackColor = false;
            this.SpeedBtn.Click += new System.EventHandler(this.SpeedBtn_Click);
            this.SpeedBtn.MouseLeave += new System.EventHandler(this.SpeedBtn_MouseLeave);
            this.SpeedBtn.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SpeedBtn_MouseMove);
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(90, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "Speed";
            // 
            // ForwardBtn
            // 
            this.ForwardBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ForwardBtn.BackColor = System.Drawing.Color.Transparent;
            this.ForwardBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ForwardBtn.Location = new System.Drawing.Point(365, 3);
            this.ForwardBtn.Name = "ForwardBtn";
            this.ForwardBtn.Size = new System.Drawing.Size(44, 41);
            this.ForwardBtn.TabIndex = 2;
            this.ForwardBtn.UseVisualStyleBackColor = false;
            this.ForwardBtn.Click += new System.EventHandler(this.ForwardBtn_Click);
            this.ForwardBtn.MouseLeave += new System.EventHandler(this.ForwardBtn_MouseLeave);
            this.ForwardBtn.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ForwardBtn_MouseMove);
            // 
            // startAndStopBtn
            // 
            this.startAndStopBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.startAndStopBtn.BackColor = System.Drawing.Color.Transparent;
            this.startAndStopBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.startAndStopBtn.Location = new System.Drawing.Point(315, 3);
            this.startAndStopBtn.Name = "startAndStopBtn";
            this.startAndStopBtn.Size = new System.Drawing.Size(44, 41);
            this.startAndStopBtn.TabIndex = 0;
            this.startAndStopBtn.UseVisualStyleBackColor = false;
            this.startAndStopBtn.Click += new System.EventHandler(this.stopBtn_Click);
            this.startAndStopBtn.MouseLeave += new System.EventHandler(this.startAndStopBtn_MouseLeave);
            this.startAndStopBtn.MouseMove += new System.Windows.Forms.MouseEventHandler(this.startAndStopBtn_MouseMove);
            // 
            // ReverseBtn
            // 
            this.ReverseBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ReverseBtn.BackColor = System.Drawing.Color.Transparent;
            this.ReverseBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ReverseBtn.Location = new System.Drawing.Point(265, 3);
            this.ReverseBtn.Name = "ReverseBtn";
            this.ReverseBtn.Size = new System.Drawing.Size(44, 41);
            this.ReverseBtn.TabIndex = 1;
            this.ReverseBtn.UseVisualStyleBackColor = false;
            this.ReverseBtn.Click += new System.EventHandler(this.ReverseBtn_Click);
            this.ReverseBtn.MouseLeave += new System.EventHandler(this.ReverseBtn_MouseLeave);
            this.ReverseBtn.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ReverseBtn_MouseMove);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 3;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel2.Controls.Add(this.bigBtn, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.smallBtn, 2, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(415, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(256, 41);
            this.tableLayoutPanel2.TabIndex = 3;
            // 
            // bigBtn
            // 
            this.bigBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.bigBtn.BackColor = System.Drawing.Color.White;
            this.bigBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bigBtn.Location = new System.Drawing.Point(209, 3);
            this.bigBtn.Name = "bigBtn";
            this.bigBtn.Size = new System.Drawing.Size(19, 35);
            this.bigBtn.TabIndex = 3;
            this.bigBtn.Text = "+";
            this.bigBtn.UseVisualStyleBackColor = false;
            this.bigBtn.Click += new System.EventHandler(this.bigBtn_Click);
            // 
            // smallBtn
            // 
            this.smallBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.smallBtn.BackColor = System.Drawing.Color.White;
            this.smallBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.smallBtn.Location = new System.Drawing.Point(234, 3);
            this.smallBtn.Name = "smallBtn";
            this.smallBtn.Size = new System.Drawing.Size(19, 35);
            this.smallBtn.TabIndex = 4;
            this.smallBtn.Text = "-";
            this.smallBtn.UseVisualStyleBackColor = false;
            this.smallBtn.Click += new System.EventHandler(this.smallBtn_Click);
            // 
            // SpeedContextMenuStrip
            // 
            this.SpeedContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.xToolStripMenuItem,
            this.xToolStripMenuItem1,
            this.xToolStripMenuItem2,
            this.xToolStripMenuItem3,
            this.xToolStripMenuItem4,
            this.xToolStripMenuItem5,
            this.xToolStripMenuItem6});
            this.SpeedContextMenuStrip.Name = "SpeedContextMenuStrip";
            this.SpeedContextMenuStrip.Size = new System.Drawing.Size(111, 158);
            // 
            // xToolStripMenuItem
            // 
            this.xToolStripMenuItem.BackColor = System.Drawing.Color.Black;
            this.xToolStripMenuItem.ForeColor = System.Drawing.Color.White;
            this.xToolStripMenuItem.Name = "xToolStripMenuItem";
            this.xToolStripMenuItem.Size = new System.Drawing.Size(110, 22);
            this.xToolStripMenuItem.Text = "0.25 x";
            this.xToolStripMenuItem.Click += new System.EventHandler(this.xToolStripMenuItem_Click);
            // 
            // xToolStripMenuItem1
            // 
            this.xToolStripMenuItem1.BackColor = System.Drawing.Color.Black;
            this.xToolStripMenuItem1.ForeColor = System.Drawing.Color.White;
            this.xToolStripMenuItem1.Name = "xToolStripMenuItem1";
            this.xToolStripMenuItem1.Size = new System.Drawing.Size(110, 22);
            this.xToolStripMenuItem1.Text = "0.5 x";
            this.xToolStripMenuItem1.Click += new System.EventHandler(this.xToolStripMenuItem1_Click);
            // 
            // xToolStripMenuItem2
            // 
            this.xToolStripMenuItem2.BackColor = System.Drawing.Color.Black;
            this.xToolStripMenuItem2.ForeColor = System.Drawing.Color.White;
            this.xToolStripMenuItem2.Name = "xToolStripMenuItem2";
            this.xToolStripMenuItem2.Size = new System.Drawing.Size(110, 22);
            this.xToolStripMenuItem2.Text = "1 x";
            this.xToolStripMenuItem2.Click += new System.EventHandler(this.xToolStripMenuItem2_Click);
            // 
            // xToolStripMenuItem3
            // 
            this.xToolStripMenuItem3.BackColor = System.Drawing.Color.Black;
            this.xToolStripMenuItem3.ForeColor = System.Drawing.Color.White;
            this.xToolStripMenuItem3.Name = "xToolStripMenuItem3";
            this.xToolStripMenuItem3.Size = new System.Drawing.Size(110, 22);
            this.xToolStripMenuItem3.Text = "2 x";
            this.xToolStripMenuItem3.Click += new System.EventHandler(this.xToolStripMenuItem3_Click);
            // 
            // xToolStripMenuItem4
            // 
            this.xToolStripMenuItem4.BackColor = System.Drawing.Color.Black;
            this.xToolStripMenuItem4.ForeColor = System.Drawing.Color.White;
            this.xToolStripMenuItem4.Name = "xToolStripMenuItem4";
            this.xToolStripMenuItem4.Size = new System.Drawing.Size(110, 22);
            this.xToolStripMenuItem4.Text = "4 x";
            this.xToolStripMenuItem4.Click += new System.EventHandler(this.xToolStripMenuItem4_Click);
            // 
            // xToolStripMenuItem5
            // 
            this.xToolStripMenuItem5.BackColor = System.Drawing.Color.Black;
            this.xToolStripMenuItem5.ForeColor = System.Drawing.Color.White;
            this.xToolStripMenuItem5.Name = "xToolStripMenuItem5";
            this.xToolStripMenuItem5.Size = new System.Drawing.Size(110, 22);
            this.xToolStripMenuItem5.Text = "8 x";
            this.xToolStripMenuItem5.Click += new System.EventHandler(this.xToolStripMenuItem5_Click);
            // 
            // xToolStripMenuItem6
            // 
            this.xToolStripMenuItem6.BackColor = System.Drawing.Color.Black;
            this.xToolStripMenuItem6.ForeColor = System.Drawing.Color.White;
            this.xToolStripMenuItem6.Name = "xToolStripMenuItem6";
            this.xToolStripMenuItem6.Size = new System.Drawing.Size(110, 22);
            this.xToolStripMenuItem6.Text = "16 x";
            this.xToolStripMenuItem6.Click += new System.EventHandler(this.xToolStripMenuItem6_Click);
            // 
            // toolTip
            // 
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 2000;
            this.toolTip.ReshowDelay = 500;
            this.toolTip.ShowAlways = true;
            // 
            // PlaybackForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(674, 582);
            this.Controls.Add(this.splitContainer1);
            this.Name = "PlaybackForm";
            this.Text = "PlaybackForm";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.splitContainer3.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.SpeedContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button startAndStopBtn;
        private System.Windows.Forms.Button ReverseBtn;
        private System.Windows.Forms.Button ForwardBtn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button bigBtn;
        private System.Windows.Forms.Button smallBtn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Button SpeedBtn;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ContextMenuStrip SpeedContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem xToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem xToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem xToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem xToolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem xToolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem xToolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem xToolStripMenuItem6;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
