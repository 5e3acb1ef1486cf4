using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using JalroVan;
using JalroVan.Control;
using milestoneService.TransBase;
using Xunit;

namespace Tests
{
    public class JalroVanTests
    {
        public JalroVanTests() { TestService.Start(); }

        /// <summary>
        /// An officer list (columns: row, ID, name, group) with the group editor on column 3; picks
        /// the group "Evening" for the first row.
        /// </summary>
        private static void PickGroup(string policeID, int officersAlreadyInGroup)
        {
            Ui.Run(messages =>
            {
                Form form = new Form { Size = new Size(600, 400) };
                ListView list = new ListView { View = View.Details, FullRowSelect = true, Bounds = new Rectangle(0, 0, 580, 300) };
                foreach (string column in new[] { "No.", "ID", "Name", "Group" }) list.Columns.Add(column, 120);
                list.Items.Add(new ListViewItem(new[] { "1", policeID, "Eva", "Morning" }));
                for (int i = 0; i < officersAlreadyInGroup; i++) list.Items.Add(new ListViewItem(new[] { "" + (i + 2), "x" + i, "x", "Evening" }));
                ComboBox groups = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
                groups.Items.AddRange(new object[] { "Morning", "Evening" });
                form.Controls.Add(groups);
                form.Controls.Add(list);
                ListViewCombox editor = new ListViewCombox(list, groups, 3);
                form.Show();
                Application.DoEvents();
                Rectangle cell = list.Items[0].SubItems[3].Bounds;
                editor.Location(cell.X + 5, cell.Y + 5);
                Assert.True(groups.Visible);
                groups.SelectedItem = "Evening";
                Application.DoEvents();
                form.Close();
            });
        }

        private static string GroupOf(string policeID)
        {
            DataRow[] rows = new ConvertPackage().fnSearchPoliceInfo().Select("PoliceID = '" + policeID + "'");
            return TestService.Text(rows[0]["PoliceGroup"]);
        }

        [Fact]
        public void TheGroupEditorChangesAnOfficersGroupOnTheService()
        {
            new ConvertPackage().fnAddPoliceInfo(new UploadPoliceInfo { m_sPoliceID = "7201", m_szPoliceName = TestService.B64("Eva"), m_szPoliceGroup = TestService.B64("Morning") });
            PickGroup("7201", 0);
            Assert.Equal("Evening", GroupOf("7201"));
        }

        [Fact]
        public void TheGroupEditorRefusesAGroupThatHasAHundredOfficers()
        {
            new ConvertPackage().fnAddPoliceInfo(new UploadPoliceInfo { m_sPoliceID = "7202", m_szPoliceName = TestService.B64("Eva"), m_szPoliceGroup = TestService.B64("Morning") });
            PickGroup("7202", 100);
            Assert.Equal("Morning", GroupOf("7202"));
        }
    }
}
