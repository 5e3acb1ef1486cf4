/*
 * Lets the user pick an Excel file and imports its license plates into the list whose name index
 * was given to the constructor. The OK handler asks for confirmation and passes a callback to
 * ExcelHelper.ImportExcelToDataTable. The callback checks the returned DataTable, Base64-encodes
 * each plate and remark, and hands the batch to ConvertPackage.fnAddBlackList before closing the
 * form. The OK button is disabled once the import starts, and each branch that rejects the data
 * re-enables it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using JalroVan;
using JalroVan.TransBase;
using JalroVan.Control;

namespace QuariRa
{
    public partial class ImportBlackList : Form
    {
        /// <summary>
        /// Copied into the upload request so the imported plates go to this list.
        /// </summary>
        private string m_szBlackListNameIndex;
        private string m_szBlackListname;
        public ImportBlackList(string szBlackListNameIndex,string szBlackListName)
        {
            m_szBlackListNameIndex = szBlackListNameIndex;
            m_szBlackListname = szBlackListName;
            InitializeComponent();
        }

        private void m_linkLabelDownloadtem_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The template's columns come from ExcelHelper.columnListOut, the same list the import
            // checks against, so a filled-in template passes the field check.
            ExcelHelper excelHelper = new ExcelHelper();
            String _ErrorMessage = String.Empty;
            string strfileName = "template";
            String[] arrModel = ExcelHelper.columnListOut.ToArray();
            excelHelper.SaveExcelTemplate(arrModel, strfileName, ExcelHelper.szSheetName, ref _ErrorMessage);
            // SaveExcelTemplate reports failure only through the ref string, so a non-empty
            // message means the template was not saved.
            if (!String.IsNullOrEmpty(_ErrorMessage))
            {
                MessageBox.Show(_ErrorMessage, "Error ", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        private void m_btnBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Multiselect = false;
            fileDialog.Title = "please select file";
            // The pattern *.xls* matches both .xls and .xlsx files.
            fileDialog.Filter = "All Files(*xls*)|*.xls*";
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                m_textBoxImportFile.Text = fileDialog.FileName;
            }
        }

        private void m_btnImportOK_Click(object sender, EventArgs e)
        {

            ExcelHelper excelHelper = new ExcelHelper();

            // Only an exactly empty box is rejected here; whitespace or a bad path is passed on to
            // ImportExcelToDataTable.
            if (m_textBoxImportFile.Text.Equals(""))
            {
                MessageBox.Show("please select file! ", "Prompt", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The default button is Button2 (Cancel), so pressing Enter does not confirm
            // overwriting existing plates.
            DialogResult ret = MessageBox.Show("The license plate information already exists in the list will be overwritten. Continue? ",
                            "Prompt", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (ret != DialogResult.OK)
            {
                return;
            }
            // The string argument is not read. The checks run in order (no rows, column count,
            // column names, row limit, template fields), and the first failure shows its message
            // and stops.
            Action<string, DataTable> callback = new Action<string, DataTable>((string str, DataTable dt) =>
            {
                if (dt == null || dt.Rows.Count == 0)
                {
                    MessageBox.Show("The file has no data!", "Prompt", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    m_btnImportOK.Enabled = true;
                    return;
                }
                if (dt.Columns.Count != 2)
                {
                    MessageBox.Show("Invalid file!", "Prompt", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    m_btnImportOK.Enabled = true;
                    return;
                }
                if (dt.Columns[0].ColumnName != "LicensePlate" || dt.Columns[1].ColumnName != "remark")
                {
                    MessageBox.Show("Invalid format!", "Prompt", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    m_btnImportOK.Enabled = true;
                    return;
                }
                // A file of 2001 data rows is rejected even if some of its plate cells are blank.
                if (dt.Rows.Count > 2000)
                {
                    MessageBox.Show("The file exceeds 2000 license plates, adding failure!", "Prompt", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    m_btnImportOK.Enabled = true;
                    return;
                }
                if (!ExcelHelper.columnListOut.ToArray().All(t => dt.Columns.Contains(t)))
                {
                    MessageBox.Show("Imported data fields do not match!", "Prompt", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    m_btnImportOK.Enabled = true;
                    return;
                }
                //1、解析数据
                UpLoadBlackList lstbl = new UpLoadBlackList();
                lstbl.m_szBlackListNameIndex = m_szBlackListNameIndex;
                lstbl.m_bAppenList = false;
                lstbl.m_lstBlackList = new List<License>();
                foreach (DataRow dtRow in dt.Rows)
                {
                    License lic = new License();
                    // Values are sent as Base64 of their UTF-8 bytes: a plate "AB" becomes bytes
                    // 0x41 0x42 and then "QUI="; an empty remark becomes "".
                    lic.m_szLicense = Convert.ToBase64String(Encoding.UTF8.GetBytes((dtRow[ExcelHelper.columnListOut[0]].ToString())));
                    lic.m_szRemark = Convert.ToBase64String(Encoding.UTF8.GetBytes((dtRow[ExcelHelper.columnListOut[1]].ToString())));
                    // Rows whose plate cell is empty or blank are dropped here. The 2000 limit
                    // above counts rows before this filter.
                    if (!dtRow[ExcelHelper.columnListOut[0]].ToString().Trim().Equals(""))
                    {
                        lstbl.m_lstBlackList.Add(lic);
                    }
                }
                //2、调用导入黑名单进程
                ConvertPackage ConvPackage = new ConvertPackage();
                // The form closes right after the list is handed over.
                ConvPackage.fnAddBlackList(lstbl);
                this.Close();
            });
            excelHelper.ImportExcelToDataTable(this, callback, ExcelHelper.szSheetName, this.m_textBoxImportFile.Text);
            // Disabling the button after starting the import keeps a second click from starting
            // another import.
            m_btnImportOK.Enabled = false;
        }

        private void m_btnImportCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
