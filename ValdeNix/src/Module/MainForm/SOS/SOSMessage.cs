/*
 * Keeps one SOS popup for the application and fills its grid from the alarm and officer lists the
 * caller passes in. GetInstance hands out the shared form and builds a new one once the old one
 * has been disposed. update rebuilds every row and keeps a reference to the caller's alarm list.
 * The grid's button clicks then map a row back into that list through the row's Tag. update has to
 * run before any click can reach a row, and an ignore made here lasts only because it is written
 * into the caller's list, which the next update reads again.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorteTia.Data;
using ValdeNix.Client;
using ValdeNix.Resources;

namespace ValdeNix.Module.MainForm.SOS
{
    /// <summary>
    /// The SOS popup. It lists the SOS alarms of officers still in SOS that were not ignored,
    /// newest first. Preview sends SOS_Preview with the officer ID, which makes the plug-in show
    /// that officer's live view; Ignore drops the alarm from the popup.
    /// </summary>
    public class SOSMessage : Form
    {
        /// <summary>
        /// The one popup handed out by GetInstance; it is null until the first call.
        /// </summary>
        private static SOSMessage m_instance = null;

        /// <summary>
        /// The caller's SOS list itself, so an ignored alarm stays ignored in later updates. Each
        /// row's Tag is the alarm's iIndex in this list.
        /// </summary>
        private List<ValdeNixViewItemUserControl.AlarmInfo> m_lstSOSInfo = new List<ValdeNixViewItemUserControl.AlarmInfo>();

        private DataGridView m_grid = new DataGridView();

        public static SOSMessage GetInstance()
        {
            // A disposed form cannot be shown again, so it is replaced; the close button only
            // hides the form, so after it the same instance and grid come back.
            if (m_instance == null || m_instance.IsDisposed)
            {
                m_instance = new SOSMessage();
            }
            return m_instance;
        }

        private SOSMessage()
        {
            this.Text = "Police SOS";
            this.BackColor = Color.FromArgb(40, 40, 40);
            this.ClientSize = new Size(560, 260);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            PictureBox icon = new PictureBox();
            icon.Image = Resource.icon_alarm_64;
            icon.SetBounds(8, 8, 64, 64);
            Label title = new Label();
            title.Text = "Police SOS";
            title.ForeColor = Color.Red;
            title.Font = new Font(this.Font.FontFamily, 14F, FontStyle.Bold);
            title.SetBounds(80, 20, 300, 30);
            Button closeBtn = new Button();
            closeBtn.Image = Resource.icon_close_32;
            closeBtn.Text = "X";
            closeBtn.ForeColor = Color.White;
            closeBtn.FlatStyle = FlatStyle.Flat;
            closeBtn.SetBounds(516, 8, 36, 36);
            // Hides rather than closes, so the form is not disposed and the next update reuses it.
            closeBtn.Click += (sender, e) => this.Hide();
            m_grid.SetBounds(8, 80, 544, 172);
            m_grid.AllowUserToAddRows = false;
            m_grid.ReadOnly = true;
            m_grid.RowHeadersVisible = false;
            m_grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            m_grid.Columns.Add("Time", "Time");
            m_grid.Columns.Add("Police", "Police");
            m_grid.Columns.Add("Description", "Description");
            // With UseColumnTextForButtonValue every row's button shows the column Text, so rows
            // need no value for these two columns.
            m_grid.Columns.Add(new DataGridViewButtonColumn { Name = "Preview", HeaderText = "", Text = "Preview", UseColumnTextForButtonValue = true, Width = 60 });
            m_grid.Columns.Add(new DataGridViewButtonColumn { Name = "Ignore", HeaderText = "", Text = "Ignore", UseColumnTextForButtonValue = true, Width = 60 });
            m_grid.CellContentClick += Grid_CellContentClick;
            this.Controls.Add(icon);
            this.Controls.Add(title);
            this.Controls.Add(closeBtn);
            this.Controls.Add(m_grid);
        }

        public void update(List<ValdeNixViewItemUserControl.AlarmInfo> sosList, List<ValdeNixViewItemUserControl.PoliceInfo> officers)
        {
            // Kept by reference, not copied: the Ignore handler writes into this same list.
            m_lstSOSInfo = sosList;
            // The grid is rebuilt from scratch on each call, so an alarm whose officer has left
            // SOS disappears at the next update.
            m_grid.Rows.Clear();
            foreach (ValdeNixViewItemUserControl.AlarmInfo alarm in sosList)
            {
                bool bInSOS = false;
                foreach (ValdeNixViewItemUserControl.PoliceInfo officer in officers)
                {
                    // There is no break: the inner loop runs over all officers, and a second
                    // matching officer just sets the flag again.
                    if (officer.bSOSStatus && officer.szPoliceID == alarm.szPoliceID)
                    {
                        bInSOS = true;
                    }
                }
                if (bInSOS && !alarm.bIsIgnore)
                {
                    // Each kept alarm goes to the top, so the grid shows sosList in reverse: for
                    // alarms A, B, C in that order the rows read C, B, A.
                    m_grid.Rows.Insert(0, alarm.szTime, alarm.szPoliceID + " " + alarm.szPoliceName, alarm.szDescription);
                    // The click handler uses this value as a position in m_lstSOSInfo, so iIndex
                    // must equal the alarm's position in the list passed to update.
                    m_grid.Rows[0].Tag = alarm.iIndex;
                }
            }
        }

        private void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // Clicks on the header give a row index of -1.
            if (e.RowIndex < 0)
            {
                return;
            }
            int iIndex = (int)m_grid.Rows[e.RowIndex].Tag;
            ValdeNixViewItemUserControl.AlarmInfo alarm = m_lstSOSInfo[iIndex];
            if (m_grid.Columns[e.ColumnIndex].Name == "Preview")
            {
                // Only the officer ID goes out; the popup stays open and the row stays.
                MilestoneDataInteraction.GetInstance().SendChat("", alarm.szPoliceID, "SOS_Preview");
            }
            else if (m_grid.Columns[e.ColumnIndex].Name == "Ignore")
            {
                // The changed alarm is stored back into the list, so the next update, which reads
                // bIsIgnore from the same list, leaves the row out.
                alarm.bIsIgnore = true;
                m_lstSOSInfo[iIndex] = alarm;
                m_grid.Rows.RemoveAt(e.RowIndex);
                // Once the last row is ignored the popup hides; update fills the grid but never
                // shows the form itself.
                if (m_grid.Rows.Count == 0)
                {
                    this.Hide();
                }
            }
        }
    }
}
