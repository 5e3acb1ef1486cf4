// Stand-in for the spreadsheet program (its interop types, called members only): workbooks keep
// their cells in memory, and SaveCopyAs writes them to the named file as comma-separated text
// (UTF-8, one line per row; a "[sheet name]" line before each sheet when more than one has cells).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Each worksheet keeps its cells in a dictionary keyed by 1-based row and column, and a range
    /// is a pair of row and column bounds over it. SaveCopyAs writes every row up to the largest
    /// row and column used, with empty text for missing cells, and quotes cells that hold commas,
    /// quotes or line breaks.
    /// </summary>
    public enum XlWBATemplate { xlWBATWorksheet }
    public enum XlSheetType { xlWorksheet }
    public enum XlHAlign { xlHAlignCenter }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();
        /// <summary>
        /// A fixed version, unlike Excel, which reports the installed one.
        /// </summary>
        public string Version { get { return "16.0"; } }
        /// <summary>No window here.</summary>
        public int Hwnd { get { return 0; } }
    }

    public class Workbooks
    {
        /// <summary>A new workbook with one empty sheet.</summary>
        public Workbook Add(object Template) { return new Workbook(); }
    }

    public class Workbook
    {
        public Sheets Worksheets { get; }

        public Workbook()
        {
            Worksheets = new Sheets();
            Worksheets.Add(Type.Missing, Type.Missing, 1, Type.Missing);
        }

        public void SaveCopyAs(object Filename)
        {
            List<Worksheet> lstUsed = Worksheets.m_lstSheets.Where(s => s.m_dicCells.Count > 0).ToList();
            StringBuilder text = new StringBuilder();
            foreach (Worksheet sheet in lstUsed)
            {
                if (lstUsed.Count > 1)
                    text.Append("[" + sheet.Name + "]\r\n");
                int iRows = sheet.m_dicCells.Keys.Max(k => k.Item1), iColumns = sheet.m_dicCells.Keys.Max(k => k.Item2);
                for (int r = 1; r <= iRows; r++)
                {
                    string[] arrRow = new string[iColumns];
                    for (int c = 1; c <= iColumns; c++)
                    {
                        object value;
                        string szCell = sheet.m_dicCells.TryGetValue(Tuple.Create(r, c), out value) ? Convert.ToString(value) : "";
                        arrRow[c - 1] = szCell.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? szCell : "\"" + szCell.Replace("\"", "\"\"") + "\"";
                    }
                    text.Append(string.Join(",", arrRow) + "\r\n");
                }
            }
            File.WriteAllText(Filename.ToString(), text.ToString(), new UTF8Encoding(false));
        }
    }

    public class Sheets
    {
        internal readonly List<Worksheet> m_lstSheets = new List<Worksheet>();

        /// <summary>1-based.</summary>
        public Worksheet this[object Index] { get { return m_lstSheets[Convert.ToInt32(Index) - 1]; } }

        /// <summary>Inserts Count new sheets before the first one (or after the sheet After) and returns the last.</summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            Worksheet sheet = null;
            int iCount = Count is int ? (int)Count : 1;
            for (int i = 0; i < iCount; i++)
            {
                sheet = new Worksheet(this) { Name = "Sheet" + (m_lstSheets.Count + 1) };
                int iAt = After is Worksheet ? m_lstSheets.IndexOf((Worksheet)After) + 1 : Before is Worksheet ? m_lstSheets.IndexOf((Worksheet)Before) : 0;
                m_lstSheets.Insert(iAt, sheet);
            }
            return sheet;
        }
    }

    public class Worksheet
    {
        private readonly Sheets m_sheets;
        internal readonly Dictionary<Tuple<int, int>, object> m_dicCells = new Dictionary<Tuple<int, int>, object>();

        internal Worksheet(Sheets sheets) { m_sheets = sheets; }

        public string Name { get; set; }

        /// <summary>
        /// Removes even the last sheet, unlike Excel, which refuses to delete a workbook's only
        /// sheet.
        /// </summary>
        public void Delete() { m_sheets.m_lstSheets.Remove(this); }

        /// <summary>Cells[row, column] (1-based).</summary>
        public Range Cells { get { return new Range(this, 1, 1, 1, 1); } }

        /// <summary>Range["A1", "B2"].</summary>
        public Range Range { get { return Cells; } }

        public Range get_Range(object Cell1, object Cell2)
        {
            int[] from = Address(Cell1.ToString()), to = Address((Cell2 ?? Cell1).ToString());
            return new Range(this, from[0], from[1], to[0], to[1]);
        }

        /// <summary>"AB12" → { 12, 28 }.</summary>
        private static int[] Address(string szCell)
        {
            int iColumn = 0, i = 0;
            for (; i < szCell.Length && char.IsLetter(szCell[i]); i++)
                iColumn = iColumn * 26 + char.ToUpperInvariant(szCell[i]) - 'A' + 1;
            return new[] { int.Parse(szCell.Substring(i)), iColumn };
        }
    }

    public class Range
    {
        private readonly Worksheet m_sheet;
        private readonly int m_iRow1, m_iColumn1, m_iRow2, m_iColumn2;

        internal Range(Worksheet sheet, int iRow1, int iColumn1, int iRow2, int iColumn2)
        {
            m_sheet = sheet; m_iRow1 = iRow1; m_iColumn1 = iColumn1; m_iRow2 = iRow2; m_iColumn2 = iColumn2;
        }

        /// <summary>[row, column] from this range's first cell (set: the cell's value), or ["A1", "B2"] of the sheet.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                if (RowIndex is string)
                    return m_sheet.get_Range(RowIndex, ColumnIndex);
                int r = m_iRow1 + Convert.ToInt32(RowIndex) - 1, c = m_iColumn1 + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(m_sheet, r, c, r, c);
            }
            set { ((Range)this[RowIndex, ColumnIndex]).Value = value; }
        }

        /// <summary>The first cell's value; set: an object[,] fills the range from its first cell, any other value every cell.</summary>
        public object Value
        {
            // Gives only the first cell even for a larger range, unlike Excel, which gives an
            // object[,] of all its cells.
            get { object value; return m_sheet.m_dicCells.TryGetValue(Tuple.Create(m_iRow1, m_iColumn1), out value) ? value : null; }
            set
            {
                object[,] arrValues = value as object[,];
                for (int r = m_iRow1; r <= m_iRow2; r++)
                    for (int c = m_iColumn1; c <= m_iColumn2; c++)
                    {
                        object cell = value;
                        if (arrValues != null)
                        {
                            int i = r - m_iRow1, j = c - m_iColumn1;
                            // Cells beyond a smaller array keep their old values, unlike Excel,
                            // which fills them with #N/A.
                            if (i >= arrValues.GetLength(0) || j >= arrValues.GetLength(1)) continue;
                            cell = arrValues[i, j];
                        }
                        m_sheet.m_dicCells[Tuple.Create(r, c)] = cell;
                    }
            }
        }

        public object NumberFormatLocal { get; set; }
        public object HorizontalAlignment { get; set; }
        public Font Font { get; } = new Font();
        /// <summary>
        /// Gives the same range, not the whole column as Excel does.
        /// </summary>
        public Range EntireColumn { get { return this; } }

        /// <summary>Column widths are not kept in the text file.</summary>
        public object AutoFit() { return true; }
    }

    public class Font
    {
        public object Bold { get; set; }
    }
}
