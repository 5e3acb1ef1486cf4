/*
 * Exports header-only templates and DataTable contents to Excel workbooks, and imports CSV or
 * Excel sheets back into DataTables. Each export asks for a path with a SaveFileDialog and starts
 * Excel through COM interop. It writes the whole header or data block with one Range.Value
 * assignment, saves a copy, and ends the Excel process by killing it through its window handle and
 * GetWindowThreadProcessId. Errors come back through a ref string message, and the success box
 * only appears while that message is still empty, so callers should pass it in empty. Import runs
 * as an asynchronous delegate call, picks the CSV parser or an OLE DB query by file extension, and
 * hands the message and table to a callback on the form's thread.
 */
using System;
using System.IO;
using System.Data;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using DG = System.Drawing;
using System.Data.OleDb;
using System.Collections.Generic;

namespace JalroVan
{
    /// <summary>
    /// The instance methods keep no state between calls; the only shared state is the public static
    /// column and sheet-name fields, which any caller can read or replace.
    /// </summary>
    public class ExcelHelper
    {
        #region mine
        /// <summary>
        /// 支持导出的列名
        /// </summary>
        public static List<string> columnListOut = new List<string>() { "LicensePlate", "remark" };
        /// <summary>
        /// 导出时默认的sheet 名称
        /// </summary>
        public static string szSheetName = "plateNumber";
        /// <summary>
        /// 支持导出的列名
        /// </summary>
        public static List<string> columnPoliceInfoListOut = new List<string>() { "PoliceID", "Name" };
        /// <summary>
        /// 导出时默认的sheet 名称
        /// </summary>
        public static string szPoliceInfoSheetName = "policeInfo";
        /// <summary>
        /// 通过窗体句柄获取到所在进程Id从而关闭该进程
        ///</summary>
        ///<param name="hwnd">窗体句柄</param>
        ///<param name="ID">进程ID</param>
        ///<returns></returns>
        [System.Runtime.InteropServices.DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern int GetWindowThreadProcessId(IntPtr hwnd, out int ID);
        /// <summary>
        /// 通过传入的列名来生成excel的表头导出
        /// </summary>
        /// <param name="columns">列的集合</param>
        /// <param name="FileName">文件名</param>
        public void SaveExcelTemplate(string [] columns, string FileName,string SheetName,ref string  message)
        {
            // Writes one bold header row of the given column names and no data rows; any failure
            // not handled inside falls through to the outer catch.
            try
            {
                #region 选定导出Excel文件的保存路径
                //选择目录提示框
                string filter = "*.xlsx|*.xlsx|*.xls|*.xls";
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = "xlsx";
                saveFileDialog.FileName = FileName;
                saveFileDialog.Filter = filter;
                saveFileDialog.FilterIndex = 0;
                saveFileDialog.RestoreDirectory = true;
                // CreatePrompt asks before creating a file that does not exist yet.
                saveFileDialog.CreatePrompt = true;
                saveFileDialog.Title = "Excel file";
                // The dialog starts in the process working directory, and RestoreDirectory puts
                // the current directory back afterwards, so later relative paths still resolve the
                // same way.
                saveFileDialog.InitialDirectory = Directory.GetCurrentDirectory();
                // Cancelling returns with message untouched and before Excel is started.
                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // The chosen path is saved exactly as picked, with no extension adjustment, unlike
                // the DataTable export.
                string localFilePath = saveFileDialog.FileName.ToString();
                #endregion
                // The interop type creates the Excel application through COM. Excel must be installed,
                // and if it is missing the creation throws into the outer catch.
                Excel.Application excel =
                    new Excel.Application();
                if (excel == null)
                {
                    message = "Unable to create the Excel object, the computer maybe not install Excel!";
                    return;
                }
                //创建一个工作簿
                Excel.Workbooks workbooks = excel.Workbooks;
                // The xlWBATWorksheet template gives a workbook with a single worksheet, which is
                // why index 2 is the only other sheet after the Add below.
                Excel.Workbook workbook = workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
               
                #region 表头
                // The new sheet goes in front, so it becomes Worksheets[1]. The default sheet from
                // the template is pushed to index 2 and deleted next. The header is written
                // through "worksheet", which is the same object as "sheet".
                Excel.Worksheet worksheet = (Excel.Worksheet)workbook.Worksheets.Add(Type.Missing, Type.Missing, 1, Excel.XlSheetType.xlWorksheet);
                Excel.Range range = null ;
                Excel.Worksheet sheet = workbook.Worksheets[1];
                sheet.Name = SheetName;
                Excel.Worksheet sheetToDelete = workbook.Worksheets[2];
                sheetToDelete.Delete();
                //表头行数
                int rowIndex = 0;
                //有多少个表头列
                int columnsCount = columns.Length;
                // A 1 by n object array lets the whole header go in with one Range.Value call
                // instead of one COM call per cell.
                object[,] title = new object[1, columnsCount];
                for (int i = 0; i < columnsCount; i++)
                {
                    title[0, i] = columns[i];
                }
                string startColumn = "A";
                // Builds the last column letter from the count. Example: 2 columns gives remainder
                // 0 and "B", 26 gives "Z", and 28 columns gives "AB".
                int remainder = (columnsCount - 1) / 26;
                // The result has at most two letters, reaching "ZZ" at 702 columns; columns is
                // expected to hold at least one name.
                string szFirstLetter = (remainder == 0) ? "" : ((char)(0x41 + (remainder - 1))).ToString();
                string szSecondLetter = ((char)(0x41 + (columnsCount - remainder * 26 - 1))).ToString();
                string endColumn = szFirstLetter + szSecondLetter;
                //设置单元格式为字符串类型
                range = worksheet.get_Range(startColumn + "1", endColumn + (rowIndex + 1).ToString());
                // "@" is Excel's text format; setting it before the values keeps numeric-looking
                // names as text rather than numbers.
                range.NumberFormatLocal = "@";
                //为单元格赋值
                range.Value = title;
                // 调整表头列的宽度
                range.EntireColumn.AutoFit();
                //设置单元格标题为粗体
                worksheet.get_Range(startColumn + "1", endColumn + "1").Font.Bold = 1;
                #endregion
                #region 数据行
                #region 将数据保存为Excel
                // A failed save sets message and returns before the kill block, so Excel is not
                // ended on this path.
                try
                {
                    //保存到指定的路劲，如果保存失败抛出异常
                    workbook.SaveCopyAs(localFilePath);
                }
                catch (Exception ex)
                {
                    message = "There are exceptions in the process of generating Excel attachments,Such as " + ex.ToString();
                    return;
                }
                #endregion
                #region 释放Excel进程
                try
                {
                    //如果创建成功则释放该进程，如果没有创建成功强制转换excel对象为null,
                    //查看进程列表发现excel进程还是没有被销毁，这时候需要执行该进程的关闭
                    if (excel != null)
                    {
                        int lpdwProcessId;
                        // Excel is shut down by killing its process, found through its main window
                        // handle, rather than by Quit. Any unsaved Excel state in that process is
                        // lost.
                        GetWindowThreadProcessId(new IntPtr(excel.Hwnd), out lpdwProcessId);
                        System.Diagnostics.Process.GetProcessById(lpdwProcessId).Kill();
                    }
                }
                catch (Exception ex)
                {
                    // The file is already saved at this point, but setting message suppresses the
                    // success box and tells the caller that ending Excel failed.
                    message = "Delete Excel Process Error:" + ex.Message;
                    return;
                }
                #endregion
                #endregion
                //弹出导出成功的消息
                if (string.IsNullOrEmpty(message))
                {
                    // Shown only when message was empty on entry and nothing in the method set it.
                    MessageBox.Show("export finish! ", "Tips ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch
            {
                // Reached for any exception not caught inside, so a failure in the dialog or while
                // writing cells also gets this Excel-not-installed text.
                message = "Unable to create the Excel object, the computer maybe not install Excel!";
            }
        }
        /// <summary>
        /// 通过传入的DataTable对象生成excel的表头导出
        /// </summary>
        /// <param name="dt">DataTable数据源</param>
        public void DataTableToExcel(string FileName,string SheetName, ref string message, DataTable dt)
        {
            // Writes the table's column names as a bold header and every cell below them, each
            // cell being decoded from Base64 as UTF-8 before it is written.
            try
            {
                #region 选定导出Excel文件的保存路径
                //选择目录提示框
                string filter = "Excel file|*.xls|Excel file|*.xlsx|Excel file|*.csv";
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = "xls";
                saveFileDialog.FileName = FileName;
                saveFileDialog.Filter = filter;
                saveFileDialog.FilterIndex = 0;
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.CreatePrompt = true;
                saveFileDialog.Title = "Excel file";
                saveFileDialog.InitialDirectory = Directory.GetCurrentDirectory();

                if (saveFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                string localFilePath = saveFileDialog.FileName.ToString();
                #endregion
                #region  创建Excel对象
                Excel.Application excel =
                    new Excel.Application();
                if (excel == null)
                {
                    message = "Unable to create the Excel object, the computer maybe not install Excel!";
                    return;
                }
                #endregion
                //创建一个工作簿
                Excel.Workbooks workbooks = excel.Workbooks;
                Excel.Workbook workbook = workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);
               
                #region 表头
                // The sheet is added in front of the template's default sheet, and that default
                // sheet is kept in the workbook.
                Excel.Worksheet worksheet = (Excel.Worksheet)workbook.Worksheets.Add(Type.Missing, Type.Missing, 1, Type.Missing);
                Excel.Range range = null;
                worksheet.Name = SheetName;
                #region 遍历DataTable赋值
                int rowCount = dt.Rows.Count;
                int colCount = dt.Columns.Count;
                int index = 0;
                // An empty table is refused, but this happens after Excel has been started, so
                // that process is left running.
                if (rowCount == 0)
                {
                    message = "Invalid data. Export failed!";
                    return;
                }
                // Row 0 holds the header and rows 1 to rowCount hold the data, all written with
                // one Range.Value assignment.
                object[,] value = new object[rowCount + 1, colCount];
                // Header names follow column order, so header index j matches dt.Rows[i][j] in the
                // loop below.
                foreach (DataColumn item in dt.Columns)
                {
                    value[0, index] = item.ColumnName;
                    index++;
                }
                #endregion
                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < colCount; j++)
                    {
                        // Each cell must hold Base64 text of UTF-8 bytes; a DBNull cell becomes an
                        // empty string and decodes to an empty cell, while non-Base64 text makes
                        // Convert throw into the outer catch.
                        value[i + 1, j] = Encoding.UTF8.GetString(Convert.FromBase64String(dt.Rows[i][j].ToString()));
                    }
                }
                string startColumn = "A";
                // Same column-letter scheme as the template export, e.g. 30 columns gives
                // remainder 1, first letter "A", second letter "D", so "AD".
                int remainder = (colCount - 1) / 26;
                string szFirstLetter = (remainder == 0) ? "" : ((char)(0x41 + (remainder - 1))).ToString();
                string szSecondLetter = ((char)(0x41 + (colCount - remainder * 26 - 1))).ToString();
                string endColumn = szFirstLetter + szSecondLetter;
                //设置单元格式为字符串类型
                range = worksheet.get_Range(startColumn + "1",endColumn + (rowCount + 1).ToString());
                range.NumberFormatLocal = "@";
                //为单元格赋值
                range.Value = value;
                // 调整表头列的宽度
                range.EntireColumn.AutoFit();
                //设置单元格标题为粗体
                worksheet.get_Range(startColumn + "1", endColumn + "1").Font.Bold = 1;
                #endregion
                #region 数据行
                #region 将数据保存为Excel
                try
                {
                    //保存到指定的路劲，如果保存失败抛出异常
                    localFilePath = Regex.Replace(localFilePath, ".xls$|.xlsx$", "", RegexOptions.IgnoreCase);
                    // A Version string of exactly "11.0" gets ".xls" and every other version gets
                    // ".xlsx", so "plates.xls" saved with a later Excel ends up as "plates.xlsx".
                    localFilePath += excel.Version.CompareTo("11.0") == 0 ? ".xls" : ".xlsx";
                    workbook.SaveCopyAs(localFilePath);
                }
                catch (Exception ex)
                {
                    message = "There are exceptions in the process of generating Excel attachments,Such as " + ex.ToString();
                    return;
                }
                #endregion
                #region 释放Excel进程
                try
                {
                    //如果创建成功则释放该进程，如果没有创建成功强制转换excel对象为null,
                    //查看进程列表发现excel进程还是没有被销毁，这时候需要执行该进程的关闭
                    if (excel != null)
                    {
                        int lpdwProcessId;
                        GetWindowThreadProcessId(new IntPtr(excel.Hwnd), out lpdwProcessId);
                        System.Diagnostics.Process.GetProcessById(lpdwProcessId).Kill();
                    }
                }
                catch (Exception ex)
                {
                    // As in the template export, the workbook is already saved but the message
                    // marks the cleanup as failed and no success box appears.
                    message = "Delete Excel Process Error:" + ex.Message;
                    return;
                }
                #endregion
                #endregion
                //弹出导出成功的消息
                if (string.IsNullOrEmpty(message))
                {
                    MessageBox.Show("export finish! ", "Tips ", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch
            {
                // Also catches a FormatException from the Base64 decoding, which is then reported
                // with this same text.
                message = "Unable to create the Excel object, the computer maybe not install Excel!";
            }
        }
        /// <summary>
        /// 通过传入的模版excel集合生成excel
        /// </summary>
        /// <param name="columns">列的集合</param>
        /// <param name="localFilePath">完整文件路径名称</param>
        /// <param name="SheetName">表名</param>
        /// <param name="message">提示信息</param>
        private void ArrayToExcelTemplate(string[] columns, string localFilePath, string SheetName, ref string message)
        {
            // Same build, save and kill sequence as the exports, but it takes the full path
            // directly, shows no dialog or success box, and has no outer catch, so a failed COM
            // start reaches the caller.
            Excel.Application excel =
                new Excel.Application();
            if (excel == null)
            {
                message = "Unable to create the Excel object, the computer maybe not install Excel!";
                return;
            }

            //创建一个工作簿
            Excel.Workbooks workbooks = excel.Workbooks;
            Excel.Workbook workbook = workbooks.Add(Excel.XlWBATemplate.xlWBATWorksheet);

            #region 表标题处理
            // The sheet goes in front of the template's default sheet, which stays in the
            // workbook.
            Excel.Worksheet worksheet = (Excel.Worksheet)workbook.Worksheets.Add(Type.Missing, Type.Missing, 1, Type.Missing);
            Excel.Range range = null;
            worksheet.Name = SheetName;
            //列索引
            int index = 0;
            #region 遍历Exceltemplate赋值
            for (int i = 0; i < columns.Length; i++)
            {
                // Header cells are written one COM call per cell and centred; no text format,
                // autofit or bold is applied here.
                worksheet.Cells[1, index + 1] = columns[i];
                range = (Excel.Range)worksheet.Cells[1, index + 1];
                //获取单元格的文本格式            
                range.HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                index++;
            }
            #endregion
            #endregion
            #region 数据行处理
            #region 将数据保存为Excel
            // Unlike the public exports, a save error only sets message and does not return, so
            // the kill block below still runs.
            try
            {
                //保存到指定的路劲，如果保存失败抛出异常
                localFilePath = Regex.Replace(localFilePath, ".xls$|.xlsx$", "", RegexOptions.IgnoreCase);
                localFilePath += excel.Version.CompareTo("11.0") == 0 ? ".xls" : ".xlsx";
                workbook.SaveCopyAs(localFilePath);
            }
            catch (Exception ex)
            {
                message = "There are exceptions in the process of generating Excel attachments,Such as " + ex.ToString();
            }
            #endregion
            #region 释放Excel进程
            try
            {
                //如果创建成功则释放该进程，如果没有创建成功强制转换excel对象为null,
                //查看进程列表发现excel进程还是没有被销毁，这时候需要执行该进程的关闭
                if (excel != null)
                {
                    int lpdwProcessId;
                    GetWindowThreadProcessId(new IntPtr(excel.Hwnd), out lpdwProcessId);
                    System.Diagnostics.Process.GetProcessById(lpdwProcessId).Kill();
                }
            }
            catch (Exception ex)
            {
                // A kill failure overwrites any save error already in message.
                message = "Delete Excel Process Error:" + ex.Message;
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// 导入数据源
        /// </summary>
        /// <param name="form"></param>
        /// <param name="callback"></param>
        public void ImportExcelToDataTable(Form form, Action<string,DataTable> callback, string SheetName, string localFilePath)
        {
            // The work runs through the delegate's BeginInvoke, so this method returns at once and
            // the callback fires later; when the file does not exist nothing happens and the
            // callback is never called.
            Action action = () =>
            {
                //功能代码
                if (File.Exists(localFilePath))
                {
                    //导入CSV文件数据
                    string message = string.Empty;

                    DataTable dt;
                    string extension = System.IO.Path.GetExtension(localFilePath);
                    //如果是.CSV文件就用.CSv的方式打开
                    if (extension.ToLower().Contains(".csv"))
                    {
                        try
                        {
                            // "Table1" only names the resulting DataTable; SheetName is not used
                            // for CSV files.
                            dt = ImportCSVFile(localFilePath, "Table1", ref message);
                        }
                        catch (Exception ex)
                        {
                            // An empty file or a line with more fields than the header: no table,
                            // and the callback is still called.
                            message = ex.Message;
                            dt = null;
                        }
                    }
                    else
                    {
                        // On failure this returns null with message set; the error box is shown,
                        // and the callback still receives that message and the null table.
                        dt = ImportExcelFile(localFilePath, "Table1", SheetName, ref message);
                        if (!string.IsNullOrEmpty(message))
                        {
                            // This error box is shown from the background thread, not through
                            // form.Invoke.
                            MessageBox.Show(message, "Error ", MessageBoxButtons.OK, MessageBoxIcon.Error);

                        }
                    }
                    // When called off the UI thread, Invoke runs the callback on the form's thread
                    // and blocks until it finishes, so the handler can touch controls; form must
                    // not be null.
                    if (callback != null)
                    {
                        if (form.InvokeRequired)
                            form.Invoke(callback, message, dt);
                        else
                            callback(message,dt);
                    }
                }
            };
            //异步操作
            action.BeginInvoke(null, null);
        }
        /// <summary>
        /// 导入CSV文件
        /// </summary>
        /// <param name="strFileName">导入CSV数据</param>
        /// <returns></returns>
        private DataTable ImportCSVFile(string strFileName, string typeName,ref string message)
        {
            // A null or empty name returns null without opening any file.
            if (String.IsNullOrEmpty(strFileName))
            {
                return null;
            }

            string strLine = string.Empty;
            string[] aryLine = null;
            bool IsFirst = true;
            bool hasFind;
            int index;
            int start;
            string temp = string.Empty;
            string tempNoChange = string.Empty;
            // Every column is created as string, so all imported values stay text.
            DataTable dt = new DataTable(typeName);
            DataRow dr = null;
            // The file is read as UTF-8, and the reader is closed only after the last line.
            StreamReader objReader = new StreamReader(strFileName, System.Text.Encoding.UTF8); ;

            #region 获取列名
            // The first line becomes the column names, split on plain commas with no quote
            // handling; duplicate names make Columns.Add throw.
            strLine = objReader.ReadLine();
            aryLine = strLine.Split(',');
            foreach (string str in aryLine)
            {
                dt.Columns.Add(str, Type.GetType("System.String"));

            }

            #endregion

            #region 添加读出列的信息
            int j = 0;
            // Each remaining line, including a blank one, becomes a row; a blank line yields one
            // empty field in the first column.
            while ((strLine = objReader.ReadLine()) != null)
            {

                start = 0;
                index = 0;
                if (strLine.IndexOf('\"') >= 0)
                {
                    hasFind = true;
                }
                else
                {
                    hasFind = false;
                }
                temp = string.Empty;
                // Each quoted span has its commas swapped to '|' and its quotes removed, so the
                // later Split on ',' keeps it as one field. The '|' is turned back into ',' when
                // the cell is stored, which also turns any original '|' in the data into ','.
                while (hasFind)
                {
                    // Trace for a,"b,c",d: index 2, start 6, temp "b,c" becomes b|c, the line
                    // becomes a,b|c,d, no quote is left, and the split gives a, b,c and d.
                    index = strLine.IndexOf('\"');
                    start = strLine.Length - 1;
                    if (strLine.Length - 1 > index)
                    {
                        start = strLine.IndexOf('\"', index + 1);
                    }
                    if (start - index > 0)
                    {
                        temp = strLine.Substring(index, start - index + 1);
                        tempNoChange = temp;
                        temp = temp.Replace(',', '|').Replace("\"", string.Empty);
                        strLine = strLine.Replace(tempNoChange, temp);
                    }
                    // An unmatched quote has no closing partner and stays in the text as it is.
                    if (start - index <= 0 || strLine.IndexOf('\"') == -1)
                    {
                        hasFind = false;
                    }
                }

                j = 0;
                dr = dt.NewRow();
                // A line with fewer fields than the header leaves the remaining columns as DBNull.
                aryLine = strLine.Split(',');
                foreach (string str in aryLine)
                {
                    dr[j] = str.Replace('|', ',');
                    j++;
                }
                dt.Rows.Add(dr);
            }
            objReader.Close();
            //返回Table
            return dt;
            #endregion
        }

        /// <summary>
        /// 导入excel文件，暂时支持2003 2007格式
        /// </summary>
        /// <param name="path">文件路劲</param>
        /// <param name="typeName">导出表名</param>
        /// <param name="message">保留错误或异常信息</param>
        /// <returns>返回datatable结果</returns>
        private DataTable ImportExcelFile(string strFileName, string typeName,string SheetName, ref string message)
        {
            // Reads the file through OLE DB rather than Excel's object model; Excel is started
            // only so its version can pick the provider.
            try
            {

                #region 参数引用
                if (String.IsNullOrEmpty(strFileName))
                {
                    return null;
                }
                Excel.Application excel =
                    new Excel.Application();
                #endregion
                OleDbConnection olecon = new OleDbConnection();
                //声明变量
                string strCon;
                try
                {
                    #region Excel在不用MicroSoft.Jet.OLEDB.4.0连接方式
                    // A version of exactly "11.0" uses Jet with Excel 8.0; any other uses ACE 12.0
                    // with "Excel 12.0 Xml" for .xlsx and "Excel 8.0" for other extensions.
                    // HDR=YES takes the first row as column names and IMEX=1 reads mixed-type
                    // columns as text.
                    if (excel.Version.CompareTo("11.0") == 0)//office2003
                    {
                        strCon = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + strFileName + ";Extended Properties='Excel 8.0;IMEX=1;HDR=YES;'";
                    }
                    else//office2007
                        strCon = "Provider=Microsoft.ACE.OLEDB.12.0;Extended Properties='" + (System.IO.Path.GetExtension(strFileName).ToLower() == ".xlsx" ? "Excel 12.0 Xml" : "Excel 8.0") + ";IMEX=1;HDR=YES'; Data Source=" + strFileName;
                    #endregion
                    olecon.ConnectionString = strCon;
                    //连接外部资源
                    olecon.Open();

                    // Lists the tables, that is the sheets and named ranges, the provider sees in
                    // the file.
                    DataTable workDataTable = olecon.GetSchema("Tables");
                    DataTableReader workDataReader = new DataTableReader(workDataTable);
                    string tableTempName = "";
                    // Only the first table name is taken, and it has no effect because the format
                    // string contains no {0}.
                    while (workDataReader.Read())
                    {
                        tableTempName = workDataReader["Table_Name"].ToString();
                        break;
                    }

                    // Doubling ']' keeps a sheet name that contains it inside the bracketed
                    // identifier.
                    string safeSheetName = (SheetName ?? string.Empty).Replace("]", "]]");
                    // Selects every row of the sheet named SheetName as "[name$]", e.g.
                    // "policeInfo" gives "[policeInfo$]"; a null SheetName gives "[$]".
                    OleDbDataAdapter dbAdapter = new OleDbDataAdapter(string.Format("select * from [" + safeSheetName + "$];", tableTempName), strCon);
                    DataSet dataSet = new DataSet();
                    dbAdapter.Fill(dataSet, typeName);

                    // The table Fill creates is named typeName, so Tables[0] is the sheet's data
                    // with the first row as headers.
                    return dataSet.Tables.Count > 0 ? dataSet.Tables[0] : null;
                }
                catch (OleDbException ex)
                {
                    // Both catches set the same message and return null; the finally block then
                    // closes the connection and ends Excel.
                    message = ex.Message;
                    return null;
                }
                catch (Exception ex)
                {
                    message = ex.Message;
                    return null;
                }
                finally
                {
                    // Runs on every path inside the inner try, including the early returns.
                    olecon.Close();
                    // Excel was started only for its version; its process is ended as after an
                    // export, and a failure to end it does not change the import.
                    try
                    {
                        int lpdwProcessId;
                        GetWindowThreadProcessId(new IntPtr(excel.Hwnd), out lpdwProcessId);
                        System.Diagnostics.Process.GetProcessById(lpdwProcessId).Kill();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch
            {
                // Reached mainly when Excel cannot be started, since everything after the
                // connection is created is wrapped by the inner try.
                message = "Unable to create the Excel object, the computer maybe not install Excel!";
                return null;
            }
                  
        }
        #endregion
    }
}
