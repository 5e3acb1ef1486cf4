namespace QuariRa
{
    partial class ImportBlackList
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.m_textBoxImportFile = new System.Windows.Forms.TextBox();
            this.m_btnBrowse = new System.Windows.Forms.Button();
            this.m_btnImportOK = new System.Windows.Forms.Button();
            this.m_btnImportCancel = new System.Windows.Forms.Button();
            this.m_linkLabelDownloadtem = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(77, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "Import File:";
            // 
            // m_textBoxImportFile
            // 
            this.m_textBoxImportFile.Location = new System.Drawing.Point(16, 32);
            this.m_textBoxImportFile.Name = "m_textBoxImportFile";
            this.m_textBoxImportFile.Size = new System.Drawing.Size(464, 21);
            this.m_textBoxImportFile.TabIndex = 1;
            // 
            // m_btnBrowse
            // 
            this.m_btnBrowse.Location = new System.Drawing.Point(496, 32);
            this.m_btnBrowse.Name = "m_btnBrowse";
            this.m_btnBrowse.Size = new System.Drawing.Size(75, 23);
            this.m_btnBrowse.TabIndex = 2;
            this.m_btnBrowse.Text = "Browse";
            this.m_btnBrowse.UseVisualStyleBackColor = true;
            this.m_btnBrowse.Click += new System.EventHandler(this.m_btnBrowse_Click);
            // 
            // m_btnImportOK
            // 
            this.m_btnImportOK.Location = new System.Drawing.Point(400, 88);
            this.m_btnImportOK.Name = "m_btnImportOK";
            this.m_btnImportOK.Size = new System.Drawing.Size(75, 23);
            this.m_btnImportOK.TabIndex = 4;
            this.m_btnImportOK.Text = "OK";
            this.m_btnImportOK.UseVisualStyleBackColor = true;
            this.m_btnImportOK.Click += new System.EventHandler(this.m_btnImportOK_Click);
            // 
            // m_btnImportCancel
            // 
            this.m_btnImportCancel.Location = new System.Drawing.Point(496, 88);
            this.m_btnImportCancel.Name = "m_btnImportCancel";
            this.m_btnImportCancel.Size = new System.Drawing.Size(75, 23);
            this.m_btnImportCancel.TabIndex = 5;
            this.m_btnImportCancel.Text = "Cancel";
            this.m_btnImportCancel.UseVisualStyleBackColor = true;
            this.m_btnImportCancel.Click += new System.EventHandler(this.m_btnImportCancel_Click);
            // 
            // m_linkLabelDownloadtem
            // 
            this.m_linkLabelDownloadtem.AutoSize = true;
            this.m_linkLabelDownloadtem.Location = new System.Drawing.Point(16, 64);
            this.m_linkLabelDownloadtem.Name = "m_linkLabelDownloadtem";
            this.m_linkLabelDownloadtem.Size = new System.Drawing.Size(107, 12);
            this.m_linkLabelDownloadtem.TabIndex = 3;
            this.m_linkLabelDownloadtem.TabStop = true;
            this.m_linkLabelDownloadtem.Text = "Download template";
            this.m_linkLabelDownloadtem.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_linkLabelDownloadtem_LinkClicked);
            // 
            // ImportBlackList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(588, 131);
            this.Controls.Add(this.m_linkLabelDownloadtem);
            this.Controls.Add(this.m_btnImportCancel);
            this.Controls.Add(this.m_btnImportOK);
            this.Controls.Add(this.m_btnBrowse);
            this.Controls.Add(this.m_textBoxImportFile);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportBlackList";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Import";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox m_textBoxImportFile;
        private System.Windows.Forms.Button m_btnBrowse;
        private System.Windows.Forms.Button m_btnImportOK;
        private System.Windows.Forms.Button m_btnImportCancel;
        private System.Windows.Forms.LinkLabel m_linkLabelDownloadtem;
    }
}
