/*
 * Tests the plate-list import dialog and the template writer against the test service, running
 * every window on its own STA thread through Ui.Run. A WinForms timer on that thread calls Answer
 * every 100 ms whenever messages are pumped, either by a modal dialog's loop or by PumpUntil.
 * Message boxes get their text collected and are accepted, and file dialogs get the given file
 * name typed and confirmed. Import feeds a temporary CSV into the dialog and returns the collected
 * messages. The tests then read the stored list back through ConvertPackage or check the last
 * message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JalroVan.Control;
using JalroVan.TransBase;
using QuariRa;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs a window scenario on its own UI thread and answers the modal dialogs it opens: message
    /// boxes (their text is collected; OK or Yes is pressed) and file dialogs (FileName is typed and
    /// the Save/Open button pressed).
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// Returns the texts of all message boxes answered during the scenario, in order. A
        /// fileName, when given, is typed into each file dialog that opens.
        /// </summary>
        public static List<string> Run(Action<List<string>> scenario, string fileName = null)
        {
            List<string> messages = new List<string>();
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // A Forms timer ticks only while this thread pumps messages, so the scenario must
                // show a modal dialog or call PumpUntil for its dialogs to be answered.
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, e) => Answer(messages, fileName);
                timer.Start();
                // The exception is kept and rethrown on the test thread below, so it fails the
                // test instead of ending this thread.
                try { scenario(messages); }
                catch (Exception ex) { error = ex; }
                timer.Dispose();
            });
            // Windows Forms dialogs, file dialogs among them, need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(60000), "window scenario timed out");
            // The scenario's exception is kept as the inner exception.
            if (error != null) throw new Exception("window scenario failed", error);
            return messages;
        }

        /// <summary>Pumps messages until the condition holds (at most 20 s).</summary>
        public static void PumpUntil(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            // DoEvents runs the answering timer and any queued clicks between checks. The
            // condition is tested once more after the loop so that a timeout fails through an
            // assertion.
            while (!condition() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
            Assert.True(condition(), "condition not reached");
        }

        /// <summary>
        /// Searches all descendants; a name that is not found throws at the [0] index rather than
        /// returning null.
        /// </summary>
        public static T Find<T>(Control parent, string name) where T : Control { return (T)parent.Controls.Find(name, true)[0]; }

        private static void Answer(List<string> messages, string fileName)
        {
            // OpenForms is copied first because answering a dialog closes it, which would change
            // the collection while it is being walked.
            foreach (Form form in new ArrayList(Application.OpenForms))
            {
                if (!form.Modal || !form.Visible) continue;
                // A form with a msgbox_text field is taken for a message box; any other visible
                // modal form is treated as a file dialog.
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    messages.Add((string)text.GetValue(form));
                    string buttons = form.GetType().GetField("msgbox_buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form).ToString();
                    // A YesNo box is answered Yes and every other box OK; setting DialogResult
                    // closes the modal form.
                    form.DialogResult = buttons.StartsWith("YesNo") ? DialogResult.Yes : DialogResult.OK;
                }
                else if (fileName != null && form.Tag == null)
                {
                    // The Tag marks the dialog as handled, so later ticks do not type the name
                    // again.
                    form.Tag = fileName;
                    // The file name box is the combo box whose type is exactly ComboBox, with the
                    // editable DropDown style.
                    form.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                    // Pressed later, outside this tick: it may open a message box of its own.
                    form.BeginInvoke((Action)form.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick);
                }
            }
        }
    }

    public class QuariRaTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so the service is started before each test.
        /// </summary>
        public QuariRaTests() { TestService.Start(); }

        private static string Csv(string text)
        {
            // A fresh name for each file, so tests never share or overwrite a file.
            string path = Path.Combine(Path.GetTempPath(), "plates-" + Guid.NewGuid().ToString("N") + ".csv");
            File.WriteAllText(path, text);
            return path;
        }

        private static List<string> Import(string path)
        {
            return Ui.Run(messages =>
            {
                // The dialog imports into list index 2, named Imported.
                ImportBlackList form = new ImportBlackList("2", "Imported");
                form.Show();
                Ui.Find<TextBox>(form, "m_textBoxImportFile").Text = path;
                Button ok = Ui.Find<Button>(form, "m_btnImportOK");
                ok.PerformClick();
                // Refused files leave the dialog open with OK enabled again; an import closes it.
                Ui.PumpUntil(() => form.IsDisposed || (ok.Enabled && messages.Any(m => !m.StartsWith("The license plate information"))));
                if (!form.IsDisposed) form.Close();
                // An empty path has no file to delete.
                if (path != "") File.Delete(path);
            });
        }

        [Fact]
        public void ImportingACsvReplacesThePlateList()
        {
            ConvertPackage client = new ConvertPackage();
            client.fnChangeBlackListName(new BlackListName { m_szBlackListNameIndex = "2", m_szBlackListName = TestService.B64("Imported") });
            // OLD1 is appended to list 2 before the import, so its absence afterwards shows that
            // the import replaced the list rather than adding to it.
            client.fnAddBlackList(new UpLoadBlackList { m_szBlackListNameIndex = "2", m_bAppenList = true, m_lstBlackList = new List<License> { new License { m_szLicense = TestService.B64("OLD1"), m_szRemark = "" } } });

            // A header, a row without a plate that must be left out, and a quoted remark holding a
            // comma.
            Import(Csv("LicensePlate,remark\nAB123,first car\n,no plate\nXY999,\"second, car\"\n"));

            DataTable plates = client.fnSearchBlackList("Imported");
            Assert.Equal(new[] { "AB123 first car", "XY999 second, car" },
                plates.Rows.Cast<DataRow>().Select(r => TestService.Text(r["LicensePlate"]) + " " + TestService.Text(r["remark"])).OrderBy(s => s));
        }

        [Fact]
        public void QuotedFirstFieldsAndLoneQuotesAreImported()
        {
            ConvertPackage client = new ConvertPackage();
            client.fnChangeBlackListName(new BlackListName { m_szBlackListNameIndex = "2", m_szBlackListName = TestService.B64("Imported") });

            // A quoted plate with a comma inside, a quote in the middle of a remark and one at the
            // end of a remark; the expected values keep the lone quotes as written.
            Import(Csv("LicensePlate,remark\n\"AB,123\",first car\nCD456,5\" wheels\nEF789,tall\"\n"));

            DataTable plates = client.fnSearchBlackList("Imported");
            Assert.Equal(new[] { "AB,123 first car", "CD456 5\" wheels", "EF789 tall\"" },
                plates.Rows.Cast<DataRow>().Select(r => TestService.Text(r["LicensePlate"]) + " " + TestService.Text(r["remark"])).OrderBy(s => s));
        }

        [Fact]
        public void ALineWithMoreFieldsThanTheHeaderIsRefused()
        {
            // A row with three fields against a two-field header leaves nothing to import, and the
            // last message says so.
            Assert.Equal("The file has no data!", Import(Csv("LicensePlate,remark\nAB123,red, big car\n")).Last());
        }

        [Fact]
        public void AnEmptyPathAndAWrongHeaderAreRefused()
        {
            List<string> messages = Import("");
            // An empty path stops at the first check: exactly one message, trailing space
            // included.
            Assert.Equal(new[] { "please select file! " }, messages);

            // A header naming Plate instead of LicensePlate is refused.
            messages = Import(Csv("Plate,remark\nAB123,x\n"));
            Assert.Equal("Invalid format!", messages.Last());
        }

        [Fact]
        public void DownloadTemplateWritesTheTemplateThroughTheSpreadsheetProgram()
        {
            string path = Path.Combine(Path.GetTempPath(), "template-" + Guid.NewGuid().ToString("N") + ".xlsx");
            Ui.Run(messages =>
            {
                ImportBlackList form = new ImportBlackList("2", "Imported");
                form.Show();
                LinkLabel link = Ui.Find<LinkLabel>(form, "m_linkLabelDownloadtem");
                // OnLinkClicked is protected, so reflection raises the click; the save dialog that
                // follows is given path by Ui.Run.
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                form.Close();
            }, path);
            // Only the first line is checked: the two headers joined by a comma.
            Assert.Equal("LicensePlate,remark", File.ReadAllLines(path)[0]);
            File.Delete(path);
        }

        [Fact]
        public void ATemplateOfTwentySixColumnsOrMoreHasEveryHeader()
        {
            // 26 and 27 sit on either side of the step from column Z to column AA in spreadsheet
            // column names.
            foreach (int count in new[] { 26, 27 })
            {
                string[] columns = Enumerable.Range(1, count).Select(i => "C" + i).ToArray();
                string path = Path.Combine(Path.GetTempPath(), "template-" + Guid.NewGuid().ToString("N") + ".xlsx");
                // message is passed by ref as the method requires, and it is not checked.
                Ui.Run(messages => { string message = ""; new JalroVan.ExcelHelper().SaveExcelTemplate(columns, "template", "plateNumber", ref message); }, path);
                Assert.True(File.Exists(path), count + " columns: no file");
                // The whole file must be a single line: every header joined by commas.
                Assert.Equal(new[] { string.Join(",", columns) }, File.ReadAllLines(path));
                File.Delete(path);
            }
        }
    }
}
