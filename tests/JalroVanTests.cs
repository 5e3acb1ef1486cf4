/*
 * Drives the officer-group editor on a real form and checks, through ConvertPackage, what reaches
 * the service's police records. Each group test adds an officer under its own police ID, opens the
 * editor on the list's group column, acts on it, and reads that officer's group back from the
 * service. Two further tests check that a reply cut short ends a count request with 0, and that a
 * 27-column table is exported with every row. TestService.Start runs before each test.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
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
        /// An officer list (columns: row, ID, name, group; one row per { ID, name, group }) with the
        /// group editor on column 3 and the groups "Morning" and "Evening", shown at 100,100.
        /// </summary>
        private static void WithGroupEditor(ComboBoxStyle style, string[][] officers, Action<ListView, ComboBox, ListViewCombox> scenario)
        {
            Ui.Run(messages =>
            {
                // The form is placed at 100,100 by hand, so its cells and the pointer position
                // used in one test have known screen coordinates.
                Form form = new Form { Size = new Size(600, 400), StartPosition = FormStartPosition.Manual, Location = new Point(100, 100) };
                ListView list = new ListView { View = View.Details, FullRowSelect = true, Bounds = new Rectangle(0, 0, 580, 300) };
                foreach (string column in new[] { "No.", "ID", "Name", "Group" }) list.Columns.Add(column, 120);
                for (int i = 0; i < officers.Length; i++) list.Items.Add(new ListViewItem(new[] { "" + (i + 1), officers[i][0], officers[i][1], officers[i][2] }));
                // The combo box starts hidden and is added before the list, which puts it above
                // the list in z-order whenever the editor shows it over a cell.
                ComboBox groups = new ComboBox { DropDownStyle = style, Visible = false };
                groups.Items.AddRange(new object[] { "Morning", "Evening" });
                form.Controls.Add(groups);
                form.Controls.Add(list);
                ListViewCombox editor = new ListViewCombox(list, groups, 3);
                form.Show();
                // DoEvents lets the shown form finish creating and laying out the list, so
                // sub-item bounds are valid when the scenario clicks.
                Application.DoEvents();
                scenario(list, groups, editor);
                // Lets messages raised by the scenario be handled before the form closes.
                Application.DoEvents();
                form.Close();
            });
        }

        /// <summary>Clicks the cell (row, column) of the list.</summary>
        private static void Click(ListView list, ListViewCombox editor, int row, int column)
        {
            // Aims 5 pixels inside the cell's top-left corner, in list coordinates, and hands that
            // point to the editor's Location as a click would.
            Rectangle cell = list.Items[row].SubItems[column].Bounds;
            editor.Location(cell.X + 5, cell.Y + 5);
        }

        /// <summary>Picks the group "Evening" for the first row, whose group is "Morning".</summary>
        private static void PickGroup(string policeID, int officersAlreadyInGroup)
        {
            // Builds officersAlreadyInGroup + 1 rows: the officer in Morning, followed by fillers
            // x0, x1, and so on, all in Evening. For example, 100 gives 101 rows with 100 already
            // in Evening.
            string[][] officers = new string[officersAlreadyInGroup + 1][];
            officers[0] = new[] { policeID, "Eva", "Morning" };
            for (int i = 0; i < officersAlreadyInGroup; i++) officers[i + 1] = new[] { "x" + i, "x", "Evening" };
            WithGroupEditor(ComboBoxStyle.DropDownList, officers, (list, groups, editor) =>
            {
                Click(list, editor, 0, 3);
                Assert.True(groups.Visible);
                // Selecting the item sends the change; the tests then read the group back from the
                // service.
                groups.SelectedItem = "Evening";
            });
        }

        private static void AddOfficer(string policeID, string group)
        {
            // Name and group go through TestService.B64 before being sent, and GroupOf reads the
            // group back through TestService.Text.
            new ConvertPackage().fnAddPoliceInfo(new UploadPoliceInfo { m_sPoliceID = policeID, m_szPoliceName = TestService.B64("Eva"), m_szPoliceGroup = TestService.B64(group) });
        }

        private static string GroupOf(string policeID)
        {
            // Filters the whole police table by PoliceID; Rows[0] throws if the officer was never
            // added.
            DataRow[] rows = new ConvertPackage().fnSearchPoliceInfo().Select("PoliceID = '" + policeID + "'");
            return TestService.Text(rows[0]["PoliceGroup"]);
        }

        [Fact]
        public void TheGroupEditorChangesAnOfficersGroupOnTheService()
        {
            AddOfficer("7201", "Morning");
            PickGroup("7201", 0);
            Assert.Equal("Evening", GroupOf("7201"));
        }

        [Fact]
        public void TheGroupEditorRefusesAGroupThatHasAHundredOfficers()
        {
            AddOfficer("7202", "Morning");
            // With 100 officers already listed in Evening, the pick is refused and the service
            // keeps Morning.
            PickGroup("7202", 100);
            Assert.Equal("Morning", GroupOf("7202"));
        }

        [Fact]
        public void AGroupPickedAfterAClickOnAnotherColumnGoesIntoTheOpenedCell()
        {
            AddOfficer("7203", "Morning");
            AddOfficer("7204", "Morning");
            string name = null, group = null;
            WithGroupEditor(ComboBoxStyle.DropDownList, new[] { new[] { "7203", "Eva", "Morning" }, new[] { "7204", "Bob", "Morning" } }, (list, groups, editor) =>
            {
                Click(list, editor, 0, 3);
                // The second click lands on row 1's name column rather than the group column. The
                // editor stays open for row 0, so the pick changes only row 0's group, both on
                // screen and on the service.
                Click(list, editor, 1, 2);
                Assert.True(groups.Visible);
                groups.SelectedItem = "Evening";
                name = list.Items[1].SubItems[2].Text;
                group = list.Items[0].SubItems[3].Text;
            });
            Assert.Equal("Bob", name);
            Assert.Equal("Evening", group);
            Assert.Equal("Evening", GroupOf("7203"));
            Assert.Equal("Morning", GroupOf("7204"));
        }

        [Fact]
        public void OpeningTheGroupEditorSendsNothing()
        {
            // The list still shows the group the officer had when it was filled.
            AddOfficer("7205", "Evening");
            WithGroupEditor(ComboBoxStyle.DropDownList, new[] { new[] { "7205", "Eva", "Morning" } }, (list, groups, editor) =>
            {
                Click(list, editor, 0, 3);
                Assert.True(groups.Visible);
            });
            // Had opening the editor sent the shown Morning, the service would no longer hold
            // Evening.
            Assert.Equal("Evening", GroupOf("7205"));
        }

        [Fact]
        public void AGroupTypedIntoTheEditorIsSentWhenThePointerLeavesIt()
        {
            AddOfficer("7206", "Morning");
            string cellText = null;
            WithGroupEditor(ComboBoxStyle.DropDown, new[] { new[] { "7206", "Eva", "Morning" } }, (list, groups, editor) =>
            {
                Click(list, editor, 0, 3);
                // DropDown style allows text that is not one of the items.
                groups.Text = "Night";
                // The real pointer moves to 10,10, outside the form at 100,100, so the editor
                // finds it outside itself. OnMouseLeave is protected, so it is invoked by
                // reflection.
                Cursor.Position = new Point(10, 10);
                typeof(Control).GetMethod("OnMouseLeave", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(groups, new object[] { EventArgs.Empty });
                cellText = list.Items[0].SubItems[3].Text;
            });
            Assert.Equal("Night", cellText);
            Assert.Equal("Night", GroupOf("7206"));
        }

        [Fact]
        public void AReplyCutShortEndsTheRequestAsAFailure()
        {
            // A service that announces 100 characters, sends 8 and closes its side.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                // Reads the request once, answers with a head announcing 100 characters but only 8
                // following, and shuts down its sending side. It then drains until the client
                // closes; the 15-second receive timeout's IOException also ends the thread.
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    peer.ReceiveTimeout = 15000;
                    NetworkStream stream = peer.GetStream();
                    byte[] buffer = new byte[4096];
                    stream.Read(buffer, 0, buffer.Length);
                    byte[] reply = Encoding.ASCII.GetBytes("<Head>100</Head>PFJlc3Bv");
                    stream.Write(reply, 0, reply.Length);
                    peer.Client.Shutdown(SocketShutdown.Send);
                    try { while (stream.Read(buffer, 0, buffer.Length) > 0) { } } catch (IOException) { }
                }
            }) { IsBackground = true }.Start();
            int port = DorderixTcpClient.m_iPort;
            // Points the client's static port at the listener; the finally block restores it and
            // reconnects so later tests reach the normal service.
            DorderixTcpClient.m_iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            try
            {
                // Starting at -1 keeps a request that never returns from passing as 0. The
                // 10-second join makes a request stuck waiting for the rest of the reply fail
                // instead of hang.
                int count = -1;
                Thread request = new Thread(() => count = new ConvertPackage().fnGetListCount(FunctionType.GetAlarmDevNum)) { IsBackground = true };
                request.Start();
                Assert.True(request.Join(10000), "the request did not end");
                Assert.Equal(0, count);
            }
            finally
            {
                DorderixTcpClient.m_iPort = port;
                listener.Stop();
                DorderixTcpClient.TryConnect();
            }
        }

        [Fact]
        public void AnExportOfMoreThanTwentySixColumnsWritesEveryRow()
        {
            DataTable table = new DataTable();
            // 27 columns go one past the 26 single-letter spreadsheet columns A to Z.
            for (int c = 0; c < 27; c++) table.Columns.Add("C" + c);
            // Each cell holds TestService.B64 of "row.column", and the exported file is expected
            // to hold the plain text.
            for (int r = 0; r < 30; r++) table.Rows.Add(Enumerable.Range(0, 27).Select(c => (object)TestService.B64(r + "." + c)).ToArray());
            string path = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N") + ".xlsx");
            Ui.Run(messages => { string message = ""; new ExcelHelper().DataTableToExcel("export", "plates", ref message, table); }, path);
            // Read back as comma-separated lines, the header plus 30 rows makes 31 lines, and the
            // last row must run from 29.0 to 29.26.
            string[] lines = File.ReadAllLines(path);
            File.Delete(path);
            Assert.Equal(31, lines.Length);
            Assert.Equal(string.Join(",", Enumerable.Range(0, 27).Select(c => "C" + c)), lines[0]);
            Assert.Equal(string.Join(",", Enumerable.Range(0, 27).Select(c => "29." + c)), lines[30]);
        }
    }
}
