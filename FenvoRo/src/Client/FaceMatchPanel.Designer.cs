namespace FenvoRo.Client
{
    partial class FaceMatchPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FaceMatchPanel));
            this.faceLibPanel = new System.Windows.Forms.TableLayoutPanel();
            this.libPic = new System.Windows.Forms.PictureBox();
            this.detailPanel = new System.Windows.Forms.Panel();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel13 = new System.Windows.Forms.TableLayoutPanel();
            this.libSim = new System.Windows.Forms.Label();
            this.labelLibName = new System.Windows.Forms.Label();
            this.tableLayoutPanel14 = new System.Windows.Forms.TableLayoutPanel();
            this.libName = new System.Windows.Forms.Label();
            this.tableLayoutPanel15 = new System.Windows.Forms.TableLayoutPanel();
            this.libGender = new System.Windows.Forms.Label();
            this.libAge = new System.Windows.Forms.Label();
            this.panel12 = new System.Windows.Forms.Panel();
            this.pictureFaceSearch = new System.Windows.Forms.PictureBox();
            this.snapPic = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.faceLibPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.libPic)).BeginInit();
            this.detailPanel.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.tableLayoutPanel13.SuspendLayout();
            this.tableLayoutPanel14.SuspendLayout();
            this.tableLayoutPanel15.SuspendLayout();
            this.panel12.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureFaceSearch)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.snapPic)).BeginInit();
            this.SuspendLayout();
            // 
            // faceLibPanel
            // 
            this.faceLibPanel.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.faceLibPanel.ColumnCount = 3;
            this.faceLibPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.faceLibPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.faceLibPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.faceLibPanel.Controls.Add(this.libPic, 2, 0);
            this.faceLibPanel.Controls.Add(this.detailPanel, 1, 0);
            this.faceLibPanel.Controls.Add(this.panel12, 0, 0);
            this.faceLibPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.faceLibPanel.Location = new System.Drawing.Point(0, 0);
            this.faceLibPanel.Name = "faceLibPanel";
            this.faceLibPanel.RowCount = 1;
            this.faceLibPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.faceLibPanel.Size = new System.Drawing.Size(320, 120);
            this.faceLibPanel.TabIndex = 7;
            // 
            // libPic
            // 
            this.libPic.Dock = System.Windows.Forms.DockStyle.Fill;
            this.libPic.Location = new System.Drawing.Point(243, 4);
            this.libPic.Name = "libPic";
            this.libPic.Size = new System.Drawing.Size(73, 112);
            this.libPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.libPic.TabIndex = 4;
            this.libPic.TabStop = false;
            // 
            // detailPanel
            // 
            this.detailPanel.Controls.Add(this.tableLayoutPanel);
            this.detailPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.detailPanel.Location = new System.Drawing.Point(84, 4);
            this.detailPanel.Name = "detailPanel";
            this.detailPanel.Size = new System.Drawing.Size(152, 112);
            this.detailPanel.TabIndex = 3;
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 1;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.Controls.Add(this.tableLayoutPanel13, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.tableLayoutPanel14, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.tableLayoutPanel15, 0, 2);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 45F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 30F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(152, 112);
            this.tableLayoutPanel.TabIndex = 1;
            // 
            // tableLayoutPanel13
            // 
            this.tableLayoutPanel13.ColumnCount = 3;
            this.tableLayoutPanel13.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel13.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45F));
            this.tableLayoutPanel13.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.tableLayoutPanel13.Controls.Add(this.libSim, 1, 0);
            this.tableLayoutPanel13.Controls.Add(this.labelLibName, 2, 0);
            this.tableLayoutPanel13.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel13.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel13.Name = "tableLayoutPanel13";
            this.tableLayoutPanel13.RowCount = 1;
            this.tableLayoutPanel13.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel13.Size = new System.Drawing.Size(146, 44);
            this.tableLayoutPanel13.TabIndex = 0;
            // 
            // libSim
            // 
            this.libSim.AutoSize = true;
            this.libSim.Dock = System.Windows.Forms.DockStyle.Fill;
            this.libSim.ForeColor = System.Drawing.Color.White;
            this.libSim.Location = new System.Drawing.Point(32, 0);
            this.libSim.Name = "libSim";
            this.libSim.Size = new System.Drawing.Size(59, 44);
            this.libSim.TabIndex = 5;
            this.libSim.Text = "Similarity";
            this.libSim.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolTip1.SetToolTip(this.libSim, "Similarity");
            this.libSim.SizeChanged += new System.EventHandler(this.libSim_SizeChanged);
            this.libSim.TextChanged += new System.EventHandler(this.libSim_TextChanged);
            // 
            // labelLibName
            // 
            this.labelLibName.AutoSize = true;
            this.labelLibName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelLibName.ForeColor = System.Drawing.Color.White;
            this.labelLibName.Location = new System.Drawing.Point(97, 0);
            this.labelLibName.Name = "labelLibName";
            this.labelLibName.Size = new System.Drawing.Size(46, 44);
            this.labelLibName.TabIndex = 6;
            this.labelLibName.Text = "FaceLib";
            this.labelLibName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.toolTip1.SetToolTip(this.labelLibName, "Name of Face Library");
            this.labelLibName.SizeChanged += new System.EventHandler(this.labelLibName_SizeChanged);
            this.labelLibName.TextChanged += new System.EventHandler(this.labelLibName_TextChanged);
            // 
            // tableLayoutPanel14
            // 
            this.tableLayoutPanel14.ColumnCount = 3;
            this.tableLayoutPanel14.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel14.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 45F));
            this.tableLayoutPanel14.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.tableLayoutPanel14.Controls.Add(this.libName, 1, 0);
            this.tableLayoutPanel14.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel14.Location = new System.Drawing.Point(3, 53);
            this.tableLayoutPanel14.Name = "tableLayoutPanel14";
            this.tableLayoutPanel14.RowCount = 1;
            this.tableLayoutPanel14.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel14.Size = new System.Drawing.Size(146, 27);
            this.tableLayoutPanel14.TabIndex = 1;
            // 
            // libName
            // 
            this.libName.AutoSize = true;
            this.libName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.libName.ForeColor = System.Drawing.Color.White;
            this.libName.Location = new System.Drawing.Point(32, 0);
            this.libName.Name = "libName";
            this.libName.Size = new System.Drawing.Size(59, 27);
            this.libName.TabIndex = 7;
            this.libName.Text = "Name";
            this.libName.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.toolTip1.SetToolTip(this.libName, "Name");
            this.libName.SizeChanged += new System.EventHandler(this.libName_SizeChanged);
            this.libName.TextChanged += new System.EventHandler(this.libName_TextChanged);
            // 
            // tableLayoutPanel15
            // 
            this.tableLayoutPanel15.ColumnCount = 3;
            this.tableLayoutPanel15.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
            this.tableLayoutPanel15.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 20F));
            this.tableLayoutPanel15.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
            this.tableLayoutPanel15.Controls.Add(this.libGender, 0, 0);
            this.tableLayoutPanel15.Controls.Add(this.libAge, 2, 0);
            this.tableLayoutPanel15.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel15.Location = new System.Drawing.Point(3, 86);
            this.tableLayoutPanel15.Name = "tableLayoutPanel15";
            this.tableLayoutPanel15.RowCount = 1;
            this.tableLayoutPanel15.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel15.Size = new System.Drawing.Size(146, 23);
            this.tableLayoutPanel15.TabIndex = 2;
            // 
            // libGender
            // 
            this.libGender.AutoSize = true;
            this.libGender.Dock = System.Windows.Forms.DockStyle.Fill;
            this.libGender.ForeColor = System.Drawing.Color.White;
            this.libGender.Location = new System.Drawing.Point(3, 0);
            this.libGender.Name = "libGender";
            this.libGender.Size = new System.Drawing.Size(52, 23);
            this.libGender.TabIndex = 10;
            this.libGender.Text = "Gender";
            this.libGender.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.toolTip1.SetToolTip(this.libGender, "Gender");
            this.libGender.SizeChanged += new System.EventHandler(this.libGender_SizeChanged);
            this.libGender.TextChanged += new System.EventHandler(this.libGender_TextChanged);
            // 
            // libAge
            // 
            this.libAge.AutoSize = true;
            this.libAge.Dock = System.Windows.Forms.DockStyle.Fill;
            this.libAge.ForeColor = System.Drawing.Color.White;
            this.libAge.Location = new System.Drawing.Point(90, 0);
            this.libAge.Name = "libAge";
            this.libAge.Size = new System.Drawing.Size(53, 23);
            this.libAge.TabIndex = 11;
            this.libAge.Text = "BirthDate";
            this.libAge.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            this.toolTip1.SetToolTip(this.libAge, "Date of Birth");
            this.libAge.SizeChanged += new System.EventHandler(this.libAge_SizeChanged);
            this.libAge.TextChanged += new System.EventHandler(this.libAge_TextChanged);
            // 
            // panel12
            // 
            this.panel12.Controls.Add(this.pictureFaceSearch);
            this.panel12.Controls.Add(this.snapPic);
            this.panel12.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel12.Location = new System.Drawing.Point(4, 4);
            this.panel12.Name = "panel12";
            this.panel12.Size = new System.Drawing.Size(73, 112);
            this.panel12.TabIndex = 5;
            // 
            // pictureFaceSearch
            // 
            this.pictureFaceSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureFaceSearch.Image = ((System.Drawing.Image)(resources.GetObject("pictureFaceSearch.Image")));
            this.pictureFaceSearch.Location = new System.Drawing.Point(56, 97);
            this.pictureFaceSearch.Name = "pictureFaceSearch";
            this.pictureFaceSearch.Size = new System.Drawing.Size(17, 16);
            this.pictureFaceSearch.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureFaceSearch.TabIndex = 5;
            this.pictureFaceSearch.TabStop = false;
            this.pictureFaceSearch.Click += new System.EventHandler(this.pictureFaceSearch_Click);
            // 
            // snapPic
            // 
            this.snapPic.Dock = System.Windows.Forms.DockStyle.Fill;
            this.snapPic.Location = new System.Drawing.Point(0, 0);
            this.snapPic.Name = "snapPic";
            this.snapPic.Size = new System.Drawing.Size(73, 112);
            this.snapPic.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.snapPic.TabIndex = 3;
            this.snapPic.TabStop = false;
            // 
            // FaceMatchPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.faceLibPanel);
            this.Name = "FaceMatchPanel";
            this.Size = new System.Drawing.Size(320, 120);
            this.faceLibPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.libPic)).EndInit();
            this.detailPanel.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel13.ResumeLayout(false);
            this.tableLayoutPanel13.PerformLayout();
            this.tableLayoutPanel14.ResumeLayout(false);
            this.tableLayoutPanel14.PerformLayout();
            this.tableLayoutPanel15.ResumeLayout(false);
            this.tableLayoutPanel15.PerformLayout();
            this.panel12.ResumeLayout(false);
            this.panel12.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureFaceSearch)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.snapPic)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel faceLibPanel;
        private System.Windows.Forms.PictureBox libPic;
        private System.Windows.Forms.Panel detailPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel13;
        private System.Windows.Forms.Label libSim;
        private System.Windows.Forms.Label labelLibName;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel14;
        private System.Windows.Forms.Label libName;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel15;
        private System.Windows.Forms.Label libGender;
        private System.Windows.Forms.Label libAge;
        private System.Windows.Forms.Panel panel12;
        private System.Windows.Forms.PictureBox pictureFaceSearch;
        private System.Windows.Forms.PictureBox snapPic;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
