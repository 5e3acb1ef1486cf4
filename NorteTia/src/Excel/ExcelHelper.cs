/*
 * Builds spreadsheet files through Office interop and reads them back as DataTables. The export
 * methods share the same sequence. They get a path, start a new spreadsheet process, add a named
 * worksheet, write a header row (and for a DataTable, the data rows below it), and save a copy
 * with an extension chosen by the installed version. They then kill that process through its
 * window's process id. The import entry point runs on a background thread and picks a CSV parser
 * or an OLE DB query by file extension. It then hands the message and the table to a callback on
 * the form's thread. Errors are reported through the ref message string rather than thrown.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Collections.Generic;

namespace NorteTia.Excel
{
    /// <summary>
    /// 操作EXCEL模板并根据
    /// </summary>
    public class ExcelHelper
    {
        /// <summary>
        /// 获得导出的Excel数据列集合
        /// </summary>
        public static List<String> columnListOut = new List<string>() 
        { 
             "LicensePlate","remark", 
        };

        /// <summary>
        /// Excel 的SheetName
        /// </summary>
        public static String szSheetName = "Alarm Info.";

        /// <summary>

        /// 获取窗体句柄

        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]

        private static extern int GetWindowThreadProcessId(IntPtr hwnd, out int ID);


        /// <summary>
        /// 生成带有表头的模板文件
        /// </summary>
        public void SaveExcelTemplate(string[] columns, string FileName, string SheetName, ref string message)
        {
            #region 选择保存路径
            // The filter pairs a label with a pattern, separated by '|'. Whichever type the user
            // picks, the extension is rewritten before saving.
            string Filter = "Excel file|*.xls|Excel file|*.xlsx|Excel file|*.csv";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = "xls";
            saveFileDialog.FileName = FileName;
            saveFileDialog.Filter = Filter;
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.CreatePrompt = true;
            saveFileDialog.Title = "Excel file";
            saveFileDialog.InitialDirectory = Directory.GetCurrentDirectory();
            // Cancelling returns before any spreadsheet process starts, leaving message untouched
            // and showing no box.
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;
            string FileNameNew = saveFileDialog.FileName;
            #endregion

            #region 创建表单（仅针对表名进行修改）
            // The spreadsheet application is created through its interop type. A new,
            // separate process is started on each call, and that process is killed again at the
            // end of this method.
            Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
            if (excelApp == null) { message = "Unable to create the Excel object, the computer maybe not install Excel!"; return; };
            Microsoft.Office.Interop.Excel.Workbooks workBooks = excelApp.Workbooks;
            // xlWBATWorksheet gives a workbook with one sheet. The Add below inserts one more
            // before the active sheet, and only that new sheet gets SheetName.
            Microsoft.Office.Interop.Excel.Workbook workBook = workBooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);
            Microsoft.Office.Interop.Excel.Worksheet worksheet = null;
            if (worksheet == null) worksheet = (Microsoft.Office.Interop.Excel.Worksheet)workBook.Worksheets.Add(Type.Missing, Type.Missing, 1, Type.Missing); ;
            Microsoft.Office.Interop.Excel.Range range = null;
            worksheet.Name = SheetName;
            int count = 0;
            #endregion

            #region 写入表头（仅针对表头进行修改，如果没有表头可以略过）
            // The header is copied into a 1 x n array so the whole row can be written with a
            // single Value assignment on a range of the same shape.
            int totalcount = columns.Length;
            //第一行写入表头
            object[,] objtArry = new object[1, totalcount];//Value
            for (int i = 0; i < totalcount; i++)//填充数组
            {
                objtArry[0, i] = columns[i];
            }
            string strFirstColumn = "A";
            // The last column letter is built from the column count. Three columns give x = 0 and
            // "C", twenty-six give x = 0 and "Z". Twenty-eight columns give x = 1, so the letters
            // are "A" plus 'A' + 28 - 26 - 1 = 'B', which makes "AB".
            int x = (totalcount - 1) / 26;
            string strLastColumn = x == 0 ? "" : ((char)('A' + (x - 1))).ToString();
            strLastColumn += ((char)('A' + totalcount - x * 26 - 1));
            // count is still 0 here, so the row part is "1". Three columns give the range A1:C1,
            // which is exactly the size of the 1 x totalcount array.
            range = (Microsoft.Office.Interop.Excel.Range)worksheet.Range[strFirstColumn + "1", strLastColumn + (count + 1).ToString()];
            // The text format is applied before the values, so headers that look like numbers or
            // dates are kept as typed.
            range.NumberFormatLocal = "@";  //把单元格设置成文本类型
            range.Value = objtArry;   //给EXCEL单元格赋值
            range.EntireColumn.AutoFit();
            //让标题加粗
            ((Microsoft.Office.Interop.Excel.Range)worksheet.Range[strFirstColumn + "1", strLastColumn + "1"]).Font.Bold = 1;
            #endregion

            #region 保存
            try
            {
                // Example: "report.xls" becomes "report", then "report.xls" when Version is
                // exactly "11.0" or "report.xlsx" otherwise. A ".csv" name isn't stripped, so
                // "data.csv" is saved as "data.csv.xlsx".
                FileNameNew = Regex.Replace(FileNameNew, ".xls$|.xlsx$", "", RegexOptions.IgnoreCase);
                FileNameNew += (excelApp.Version).CompareTo("11.0") == 0 ? ".xls" : ".xlsx";
                // SaveCopyAs writes a copy to disk and leaves the open workbook unsaved, so no
                // save prompt is involved when the process is ended below.
                workBook.SaveCopyAs(FileNameNew);
            }
            catch (Exception ex)
            {
                message = "There are exceptions in the process of generating Excel attachments,Such as " + ex.ToString();
            }
            #endregion

            #region 结束时清理进程（如果有多个EXCEL，优化方式）
            try
            {
                if (excelApp != null)
                {
                    int excelProcessId = -1;

                    // Hwnd is the application's main window handle. GetWindowThreadProcessId
                    // writes the owning process id into excelProcessId, which lets this call end
                    // exactly the process started above.
                    GetWindowThreadProcessId(new IntPtr(excelApp.Hwnd), out excelProcessId);

                    // Killing must come after SaveCopyAs. Anything not yet written is lost with
                    // the process.
                    Process.GetProcessById(excelProcessId).Kill();
                }
            }
            catch (Exception geterror)
            {
                message = "Delete Excel Process Error:" + geterror.Message;
            }
            #endregion

            // The success box depends on message being empty, so callers must pass it in empty or
            // null. Text passed in suppresses the box even when the save worked.
            if (string.IsNullOrEmpty(message))
            {
                MessageBox.Show("export finish! ", "Tips ", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// 将列表数据写入Excel
        /// </summary>
        public void DataTableToExcel(string FileName, string SheetName, ref string message, DataTable dt)
        {
            #region 选择保存路径
            // Same dialog as SaveExcelTemplate. Here the sheet gets the table's column names as a
            // header row and every row of the DataTable below it.
            string Filter = "Excel file|*.xls|Excel file|*.xlsx|Excel file|*.csv";
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = "xls";
            saveFileDialog.FileName = FileName;
            saveFileDialog.Filter = Filter;
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.CreatePrompt = true;
            saveFileDialog.Title = "Excel file";
            saveFileDialog.InitialDirectory = Directory.GetCurrentDirectory();
            if (saveFileDialog.ShowDialog() != DialogResult.OK)
                return;
            #endregion
            try
            {
                // Everything after the dialog is in one try. A failure anywhere from starting the
                // process to saving goes to the outer catch, which shows a box as well as setting
                // message.
                string FileNameNew = saveFileDialog.FileName;
                #region 创建表单（仅针对表名进行修改）
                Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
                if (excelApp == null) { message = "Unable to create the Excel object, the computer maybe not install Excel!"; return; };
                Microsoft.Office.Interop.Excel.Workbooks workBooks = excelApp.Workbooks;
                Microsoft.Office.Interop.Excel.Workbook workBook = workBooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);
                Microsoft.Office.Interop.Excel.Worksheet worksheet = null;
                if (worksheet == null) worksheet = (Microsoft.Office.Interop.Excel.Worksheet)workBook.Worksheets.Add(Type.Missing, Type.Missing, 1, Type.Missing);
                Microsoft.Office.Interop.Excel.Range range = null;
                worksheet.Name = SheetName;
                int rowsCount = dt.Rows.Count;
                #endregion
                #region 写入表头（仅针对表头进行修改，如果没有表头可以略过）

                int totalcount = dt.Columns.Count;
                int j = 0;
                // A table with no rows returns here, before anything is written or saved. No
                // message is set and no success box is shown.
                if (rowsCount == 0) return;
                //第一行写入表头
                object[,] objtArry = new object[rowsCount + 1, totalcount];//Value
                foreach (DataColumn dc in dt.Columns)//填充第一行数组
                {
                    objtArry[0, j] = dc.ColumnName;
                    j++;
                }

                #endregion
                #region 写入数据（行循环）

                //从指定行开始循环写数据
                for (int i = 0; i < rowsCount; i++)
                {
                    for (int k = 0; k < totalcount; k++)
                    {
                        // Values are copied as the row's objects, by column index, in the same
                        // order as the header loop above.
                        objtArry[i + 1, k] = dt.Rows[i][k];
                    }
                }
                string strFirstColumn = "A";
                int x = (totalcount - 1) / 26;
                string strLastColumn = x == 0 ? "" : ((char)('A' + (x - 1))).ToString();
                strLastColumn += ((char)('A' + totalcount - x * 26 - 1));
                // The last row is rowsCount + 1. With 5 data rows and 3 columns the range is
                // A1:C6, which matches the size of the array.
                range = (Microsoft.Office.Interop.Excel.Range)worksheet.Range[strFirstColumn + "1", strLastColumn + (rowsCount + 1).ToString()];
                // Every cell, data included, is formatted as text before the write. Numbers and
                // dates therefore land as text rather than as numeric cells.
                range.NumberFormatLocal = "@";

                // A single assignment writes the whole block in one interop call instead of one
                // call per cell.
                range.Value = objtArry;
                //填充数组
                range.EntireColumn.AutoFit();
                //让标题加粗
                ((Microsoft.Office.Interop.Excel.Range)worksheet.Range[strFirstColumn + "1", strLastColumn + "1"]).Font.Bold = 1;
                #endregion
                #region 保存

                FileNameNew = Regex.Replace(FileNameNew, ".xls$|.xlsx$", "", RegexOptions.IgnoreCase);
                FileNameNew += (excelApp.Version).CompareTo("11.0") == 0 ? ".xls" : ".xlsx";
                // The extension and version rules are the same as in SaveExcelTemplate.
                workBook.SaveCopyAs(FileNameNew);
                #endregion

                #region 结束时清理进程（如果有多个EXCEL，优化方式）
                try
                {
                    if (excelApp != null)
                    {
                        int excelProcessId = -1;

                        GetWindowThreadProcessId(new IntPtr(excelApp.Hwnd), out excelProcessId);

                        // The process is ended only on the success path through this point. An
                        // exception earlier skips to the outer catch.
                        Process.GetProcessById(excelProcessId).Kill();
                    }
                }
                catch (Exception geterror)
                {
                    message = "Delete Excel Process Error:" + geterror.Message;
                }
                #endregion
            }
            catch (Exception geterror)
            {
                // This prefix is used for any failure caught here, not only process cleanup, so
                // the text after the colon tells which step failed.
                message = "Delete Excel Process Error:" + geterror.Message;
                MessageBox.Show(geterror.Message, "Tips ", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            // The rule is the same as in SaveExcelTemplate: the box shows only if no step set
            // message.
            if (string.IsNullOrEmpty(message))
            {
                MessageBox.Show("export finish! ", "Tips ", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// 生成带有表头的模板文件
        /// </summary>
        /// <param name="columns"></param>
        /// <param name="localFilePath"></param>
        private void ArrayToExcelTemplate(string[] columns, string localFilePath, string SheetName, ref string message)
        {
            #region 创建表单（仅针对表名进行修改）
            // The path comes from the caller rather than a dialog, and no box is shown. Unlike the
            // other export, headers are written one cell at a time and centered instead of bolded.
            Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
            if (excelApp == null) { message = "Unable to create the Excel object, the computer maybe not install Excel!"; return; };
            Microsoft.Office.Interop.Excel.Workbooks workBooks = excelApp.Workbooks;
            Microsoft.Office.Interop.Excel.Workbook workBook = workBooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);
            Microsoft.Office.Interop.Excel.Worksheet worksheet = null;
            if (worksheet == null) worksheet = (Microsoft.Office.Interop.Excel.Worksheet)workBook.Worksheets.Add(Type.Missing, Type.Missing, 1, Type.Missing);
            Microsoft.Office.Interop.Excel.Range range = null;
            worksheet.Name = SheetName;
            int count = 0;
            #endregion

            #region 写入表头（仅针对表头进行修改，如果没有表头可以略过）
            for (int i = 0; i < columns.Length; i++)
            {
                // Cells is 1-based. count tracks i, so columns[0] goes to row 1, column 1 (A1) and
                // columns[2] to C1.
                worksheet.Cells[1, count + 1] = columns[i];
                range = (Microsoft.Office.Interop.Excel.Range)(worksheet.Cells[1, count + 1]);
                // The alignment is set per cell right after each write, through a Range cast of
                // that same cell.
                range.HorizontalAlignment = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter;
                count++;
            }
            #endregion

            #region 保存
            try
            {
                // The extension is handled the same way as in the other exports, so the saved name
                // can differ from localFilePath.
                localFilePath = Regex.Replace(localFilePath, ".xls$|.xlsx$", "", RegexOptions.IgnoreCase);
                localFilePath += (excelApp.Version).CompareTo("11.0") == 0 ? ".xls" : ".xlsx";
                workBook.SaveCopyAs(localFilePath);
            }
            catch (Exception ex)
            {
                message = "There are exceptions in the process of generating Excel attachments,Such as " + ex.ToString();
            }
            #endregion

            #region 结束时清理进程（如果有多个EXCEL，优化方式）
            // Cleanup runs even when the save failed, so the process is ended on both paths.
            try
            {
                if (excelApp != null)
                {
                    int excelProcessId = -1;

                    GetWindowThreadProcessId(new IntPtr(excelApp.Hwnd), out excelProcessId);

                    Process.GetProcessById(excelProcessId).Kill();
                }
            }
            catch (Exception geterror)
            {
                message = "Delete Excel Process Error:" + geterror.Message;
            }
            #endregion
        }

        /// <summary>
        /// 导入EXCEL到DataTable并绑定到DataGridView
        /// </summary>
        public void ImportExcelToDataTable(Form form, Action<String, DataTable> callback, String SheetName, String localFilePath)
        {
            (new Action(() =>
            {
                // A missing file or a read that throws reaches the callback as a message with no
                // table, as a failed OLE DB read does.
                String message = String.Empty;
                // The body runs through the delegate's BeginInvoke, so this method returns at
                // once. Reading happens off the UI thread, and null stays as the table whenever
                // message is set.
                DataTable dataTable = null;
                if (File.Exists(localFilePath))
                {
                    string extName = Path.GetExtension(localFilePath);
                    try
                    {
                        // The extension is lowercased and tested with Contains. ".csv" or ".CSV"
                        // goes to the CSV parser, and any other extension is treated as a
                        // workbook.
                        if (extName.ToLower().Contains(".csv"))
                        {
                            // "Table1" only names the resulting DataTable. For CSV, SheetName
                            // plays no part.
                            dataTable = ImportCSVFile(localFilePath, "Table1", ref message);
                        }
                        else
                        {
                            dataTable = ImportExcelFile(localFilePath, "Table1", SheetName, ref message);
                        }
                    }
                    catch (Exception ex)
                    {
                        message = ex.Message;
                    }
                }
                else
                {
                    message = "File not found: " + localFilePath;
                }

                if (callback != null)
                {
                    // When called from a worker thread, Invoke marshals the callback onto the
                    // form's UI thread so it can bind controls. The background thread waits until
                    // the callback returns.
                    if (form.InvokeRequired)
                    {
                        form.Invoke(callback, new Object[] { message, dataTable });
                    }
                    else
                    {
                        callback.Invoke(message, dataTable);
                    }
                }

            })).BeginInvoke(null, null);
        }

        /// <summary>
        /// 导入CSV到DataTable并绑定到DataGridView
        /// </summary>
        /// <param name="strFileName">文件名</param>
        /// <param name="typeName">表名</param>
        /// <returns></returns>
        private DataTable ImportCSVFile(string strFileName, string typeName, ref String message)
        {
            // Fields are split on commas. Quoted fields have their inner commas swapped for '|'
            // and their quotes dropped, and every value is read as a string.
            if (string.IsNullOrEmpty(strFileName)) return null;
            string strLine = "";
            string[] aryLine;
            bool IsFilter;
            int iQuoteEnd;
            int iQuoteStart;
            string strTemp = "";                //临时变量，存储处理后的当前行
            string ReplaceChar = "";           //千分号被替别内容
            DataTable tb = new DataTable(typeName);
            DataRow dr = null;
            // Encoding.Default reads the file in the system's default code page, so a file saved
            // in another encoding can come out garbled.
            StreamReader reader = new StreamReader(strFileName, System.Text.Encoding.Default);
            //读取第一行数据
            strLine = reader.ReadLine();
            // The first line supplies the column names. An empty file makes ReadLine return null,
            // and this Split then throws, which the caller's catch turns into message. Repeated
            // names make Columns.Add throw.
            aryLine = strLine.Split(',');
            foreach (string s in aryLine)
            {
                tb.Columns.Add(s, Type.GetType("System.String"));
            }
            int columnIndex = 0;
            while ((strLine = reader.ReadLine()) != null)
            {
                iQuoteEnd = 0;
                iQuoteStart = 0;
                // Only lines containing a double quote go through the quote-collapsing loop. Other
                // lines are split as they are.
                if (strLine.IndexOf('\"') >= 0)
                {
                    IsFilter = true;
                }
                else
                {
                    IsFilter = false;
                }
                //过滤逗号
                strTemp = "";
                while (IsFilter == true)
                {
                    // Each pass takes the first pair of quotes, turns the commas inside it into
                    // '|', and drops the quotes. The loop ends once no quote is left in the line,
                    // or when the quote left has no partner, which then stays in the data.
                    iQuoteStart = strLine.IndexOf('\"');
                    //一个数据对儿的结束千分号位置和两个千分号之间的逗号
                    iQuoteEnd = strLine.Length - 1;
                    // If the first quote is the last character, iQuoteEnd stays equal to
                    // iQuoteStart and the loop stops. If the quote has no partner, IndexOf gives
                    // -1 and the difference goes negative, which also stops it.
                    if (strLine.Length - 1 > iQuoteStart)
                    {
                        iQuoteEnd = strLine.IndexOf('\"', iQuoteStart + 1);
                    }
                    //如果第2个千分号的位置 大于第一个千分号位置 就是处理数据对
                    if (iQuoteEnd - iQuoteStart > 0)
                    {
                        //截取数据对
                        strTemp = strLine.Substring(iQuoteStart, iQuoteEnd - iQuoteStart + 1);
                        ReplaceChar = strTemp;
                        //替换数据对里面的逗号，这里用'|'，可以根据实际情况而定，前提是：该符在数据中不存在！
                        strTemp = strTemp.Replace(',', '|').Replace("\"", string.Empty);
                        //替换带有千分号和逗号的数据
                        strLine = strLine.Replace(ReplaceChar, strTemp);
                    }
                    else
                    {
                        IsFilter = false;
                    }
                    if (strLine.IndexOf('\"') == -1)
                    {
                        IsFilter = false;
                    }
                }
                //开始处理数据行
                columnIndex = 0;
                dr = tb.NewRow();
                // Splitting a,1|2,b gives a, 1|2 and b, and each '|' is turned back into a comma,
                // so the stored values are a, 1,2 and b. A line with more fields than header
                // columns makes the dr indexer throw, while a shorter one leaves the remaining
                // columns unset.
                aryLine = strLine.Split(',');
                foreach (string s in aryLine)
                {
                    dr[columnIndex] = s.Replace('|', ',');
                    columnIndex++;
                }
                tb.Rows.Add(dr);
            }
            // The reader is closed only after every line has been read and added.
            reader.Close();
            return tb;
        }
        /// <summary>
        /// 导入EXCEL到DataTable
        /// </summary>
        /// <param name="strFileName">文件名</param>
        /// <param name="typeName">表名</param>
        private DataTable ImportExcelFile(string strFileName, string typeName, String SheetName, ref String message)
        {
            if (string.IsNullOrEmpty(strFileName)) return null;
            DataSet ds;
            // The interop application is started only to read Version, which decides between the
            // Jet 4.0 and ACE 12.0 OLE DB providers.
            Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
            OleDbConnection obj_Connection = new OleDbConnection();
            try
            {
                // HDR=YES takes the sheet's first row as column names, and IMEX=1 reads mixed-type
                // columns as text. The Jet string is used only when Version is exactly "11.0".
                string strcon = (excelApp.Version).CompareTo("11.0") == 0 ? "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strFileName + ";Extended Properties='Excel 8.0;IMEX=1;HDR=YES;'"
                : "Provider=Microsoft.ACE.OLEDB.12.0;Extended Properties='Excel 8.0;IMEX=1;HDR=YES'; Data Source=" + strFileName;
                obj_Connection.ConnectionString = strcon;
                obj_Connection.Open();
                // The first row of the provider's table list is read into tableName, and the loop
                // breaks after one row.
                DataTable schemaTable = obj_Connection.GetSchema("Tables");
                DataTableReader dataTableReader = new DataTableReader(schemaTable);
                string tableName = "";
                while (dataTableReader.Read())
                {
                    tableName = dataTableReader["Table_Name"].ToString();
                    //Sheet默认第一个,取不到Sheet1或者Sheet2等等可以使用tableName
                    break;
                }
                // Removing ']' keeps the name inside the bracketed identifier. SheetName "Alarm
                // Info." gives the query select * from [Alarm Info.$];, and a null name gives [$].
                string safeSheetName = (SheetName ?? string.Empty).Replace("]", string.Empty);
                OleDbDataAdapter oda = new OleDbDataAdapter(string.Format("select * from [" + safeSheetName + "$];", tableName), strcon);
                ds = new DataSet();
                // Fill puts the result into a table named typeName. The first table of the set is
                // returned, or null if Fill added none.
                oda.Fill(ds, typeName);
                return ds.Tables.Count > 0 ? ds.Tables[0] : null;
            }
            catch (OleDbException excepton)
            {
                // Both catch blocks store the exception text in message and return null, so the
                // caller gets a message with no table.
                message = excepton.Message;
                return null;
            }
            catch (System.Exception ex)
            {
                message = ex.Message;
                return null;
            }
            finally
            {
                // The finally closes the connection on the success return and on both error
                // returns.
                obj_Connection.Close();
            }
        }
    }
}
