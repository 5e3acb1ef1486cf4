// Stand-in for the framework's chart control (System.Windows.Forms.DataVisualization.Charting; Mono's build throws
// NotImplementedException): the members the parts call. It draws the first chart area's axes, every series as a plain
// line, the legend at the top, and raises GetToolTipText over a data point.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Line }
    public enum ChartDashStyle { NotSet, Dash }
    public enum DateTimeIntervalType { Auto, Hours }
    public enum Docking { Top }
    public enum ChartElementType { Nothing, DataPoint }

    /// <summary>A part of a chart; a change repaints the chart it belongs to.</summary>
    public abstract class ChartElement
    {
        internal Chart Owner;

        internal void Changed()
        {
            if (Owner != null && Owner.IsHandleCreated) Owner.Invalidate();
        }
    }

    public class ElementCollection<T> : Collection<T> where T : ChartElement
    {
        internal readonly Chart Owner;

        internal ElementCollection(Chart owner) { Owner = owner; }

        protected override void InsertItem(int index, T item)
        {
            item.Owner = Owner;
            base.InsertItem(index, item);
            if (Owner.IsHandleCreated) Owner.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            if (Owner.IsHandleCreated) Owner.Invalidate();
        }
    }

    public class Chart : Control, ISupportInitialize
    {
        private readonly ToolTip m_toolTip = new ToolTip();
        private string m_szToolTip;

        public Chart()
        {
            ChartAreas = new ElementCollection<ChartArea>(this);
            Series = new ElementCollection<Series>(this);
            Legends = new ElementCollection<Legend>(this);
            DoubleBuffered = true;
        }

        public ElementCollection<ChartArea> ChartAreas { get; private set; }
        public ElementCollection<Series> Series { get; private set; }
        public ElementCollection<Legend> Legends { get; private set; }
        public Color BorderlineColor { get; set; }

        public event EventHandler<ToolTipEventArgs> GetToolTipText;

        /// <summary>
        /// BeginInit and EndInit do nothing in this stub. Properties set between them take effect
        /// at once, and a set Minimum, Maximum or Interval repaints straight away once the handle
        /// exists.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>The plotting rectangle: room for the legend above and the labels left and below.</summary>
        private Rectangle PlotArea()
        {
            return Rectangle.FromLTRB(60, Legends.Count > 0 ? 34 : 12, Math.Max(61, Width - 20), Math.Max(35, Height - 30));
        }

        private PointF ToScreen(Rectangle plot, Axis x, Axis y, double xValue, double yValue)
        {
            return new PointF(
                plot.Left + (float)((xValue - x.Minimum) / (x.Maximum - x.Minimum) * plot.Width),
                plot.Bottom - (float)((yValue - y.Minimum) / (y.Maximum - y.Minimum) * plot.Height));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            if (ChartAreas.Count == 0) return;
            ChartArea area = ChartAreas[0];
            Rectangle plot = PlotArea();
            using (var back = new SolidBrush(area.BackColor)) g.FillRectangle(back, plot);
            DrawAxis(g, plot, area.AxisX, true);
            DrawAxis(g, plot, area.AxisY, false);

            Color[] palette = { Color.FromArgb(65, 140, 240), Color.FromArgb(252, 180, 65), Color.FromArgb(224, 64, 10), Color.FromArgb(5, 100, 146) };
            float legendX = plot.Left;
            for (int i = 0; i < Series.Count; i++)
            {
                using (var pen = new Pen(palette[i % palette.Length], 2))
                {
                    if (Series[i].BorderDashStyle == ChartDashStyle.Dash) pen.DashStyle = DashStyle.Dash;
                    var points = new List<PointF>();
                    foreach (DataPoint p in Series[i].Points)
                        points.Add(ToScreen(plot, area.AxisX, area.AxisY, p.XValue, p.YValues[0]));
                    g.SetClip(plot);
                    if (points.Count > 1) g.DrawLines(pen, points.ToArray());
                    foreach (PointF p in points) g.FillEllipse(pen.Brush, p.X - 2, p.Y - 2, 4, 4);
                    g.ResetClip();
                    if (Legends.Count > 0)
                    {
                        g.DrawLine(pen, legendX, 18, legendX + 24, 18);
                        using (var text = new SolidBrush(Legends[0].ForeColor))
                            g.DrawString(Series[i].Name, Legends[0].Font ?? Font, text, legendX + 28, 10);
                        legendX += 40 + g.MeasureString(Series[i].Name, Legends[0].Font ?? Font).Width;
                    }
                }
            }
        }

        private void DrawAxis(Graphics g, Rectangle plot, Axis axis, bool bHorizontal)
        {
            double step = axis.Interval > 0 ? axis.Interval : (axis.Maximum - axis.Minimum) / 10;
            if (bHorizontal && axis.IntervalType == DateTimeIntervalType.Hours) step /= 24;
            using (var line = new Pen(axis.LineColor))
            using (var text = new SolidBrush(axis.LabelStyle.ForeColor))
            {
                if (bHorizontal) g.DrawLine(line, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
                else g.DrawLine(line, plot.Left, plot.Top, plot.Left, plot.Bottom);
                int iLabels = 0;
                for (double v = axis.Minimum; v <= axis.Maximum + step / 1000 && iLabels < 200 && step > 0; v += step, iLabels++)
                {
                    string label = string.IsNullOrEmpty(axis.LabelStyle.Format) ? v.ToString("0.##")
                        : DateTime.FromOADate(v).ToString(axis.LabelStyle.Format);
                    SizeF size = g.MeasureString(label, Font);
                    PointF at = bHorizontal ? ToScreen(plot, axis, axis, v, 0) : ToScreen(plot, axis, axis, 0, v);
                    if (bHorizontal)
                    {
                        g.DrawLine(line, at.X, plot.Bottom, at.X, plot.Bottom + 4);
                        g.DrawString(label, Font, text, at.X - size.Width / 2, plot.Bottom + 6);
                    }
                    else
                    {
                        g.DrawLine(line, plot.Left - 4, at.Y, plot.Left, at.Y);
                        g.DrawString(label, Font, text, plot.Left - 6 - size.Width, at.Y - size.Height / 2);
                    }
                }
            }
        }

        /// <summary>Over a data point (within 5 pixels) asks GetToolTipText for the tip to show.</summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var args = new ToolTipEventArgs(e.X, e.Y, "", new HitTestResult());
            if (ChartAreas.Count > 0)
            {
                Rectangle plot = PlotArea();
                foreach (Series series in Series)
                    for (int i = 0; i < series.Points.Count; i++)
                    {
                        PointF p = ToScreen(plot, ChartAreas[0].AxisX, ChartAreas[0].AxisY, series.Points[i].XValue, series.Points[i].YValues[0]);
                        if (Math.Abs(p.X - e.X) <= 5 && Math.Abs(p.Y - e.Y) <= 5)
                            args = new ToolTipEventArgs(e.X, e.Y, "", new HitTestResult { ChartElementType = ChartElementType.DataPoint, Series = series, PointIndex = i });
                    }
            }
            if (GetToolTipText != null) GetToolTipText(this, args);
            if (args.Text != m_szToolTip) m_toolTip.SetToolTip(this, m_szToolTip = args.Text);
        }
    }

    public class ChartArea : ChartElement
    {
        public ChartArea()
        {
            AxisX = new Axis(this);
            AxisY = new Axis(this);
            BackColor = Color.Transparent;
        }

        public string Name { get; set; }
        public Color BackColor { get; set; }
        public Axis AxisX { get; private set; }
        public Axis AxisY { get; private set; }
    }

    public class Axis
    {
        private readonly ChartArea m_area;
        /// <summary>
        /// Minimum and Maximum start at 0 and 100 and stay there until set. The library's default
        /// for both is NaN, which fits the axis to the data. A chart that never sets them shows a
        /// fixed 0 to 100 range here.
        /// </summary>
        private double m_dMinimum, m_dMaximum = 100, m_dInterval;

        internal Axis(ChartArea area)
        {
            m_area = area;
            LabelStyle = new LabelStyle();
            MajorGrid = new Grid();
            MajorTickMark = new TickMark();
            LineColor = Color.Black;
        }

        public double Minimum { get { return m_dMinimum; } set { m_dMinimum = value; m_area.Changed(); } }
        public double Maximum { get { return m_dMaximum; } set { m_dMaximum = value; m_area.Changed(); } }
        public double Interval { get { return m_dInterval; } set { m_dInterval = value; m_area.Changed(); } }
        public DateTimeIntervalType IntervalType { get; set; }
        public LabelStyle LabelStyle { get; private set; }
        public Color LineColor { get; set; }
        /// <summary>
        /// MajorGrid and MajorTickMark are only held, never drawn. No grid lines appear, and ticks
        /// use the axis LineColor. The library draws major grid lines, enabled by default, where
        /// Grid.Enabled here starts false.
        /// </summary>
        public Grid MajorGrid { get; private set; }
        public TickMark MajorTickMark { get; private set; }
    }

    public class LabelStyle
    {
        public string Format { get; set; }
        public Color ForeColor { get; set; } = Color.Black;
    }

    public class Grid
    {
        public bool Enabled { get; set; }
        public Color LineColor { get; set; }
    }

    public class TickMark
    {
        public Color LineColor { get; set; }
    }

    public class Legend : ChartElement
    {
        public string Name { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; } = Color.Black;
        public Color HeaderSeparatorColor { get; set; }
        public Color InterlacedRowsColor { get; set; }
        public Color TitleForeColor { get; set; }
        public Docking Docking { get; set; }
        public Font Font { get; set; }
        public bool IsTextAutoFit { get; set; }
    }

    public class Series : ChartElement
    {
        public Series() : this("") { }

        public Series(string name)
        {
            Name = name;
            Points = new DataPointCollection(this);
        }

        public string Name { get; set; }
        public SeriesChartType ChartType { get; set; }
        public ChartDashStyle BorderDashStyle { get; set; }
        /// <summary>
        /// ChartArea and Legend are stored but never read. Every series is drawn in the first chart
        /// area and listed in the first legend, whereas the library places each series in the area
        /// and legend it names.
        /// </summary>
        public string ChartArea { get; set; }
        public string Legend { get; set; }
        /// <summary>
        /// ToolTip is never shown. Only the text a GetToolTipText handler sets reaches the tip,
        /// while the library shows a series' ToolTip over its points.
        /// </summary>
        public string ToolTip { get; set; }
        public DataPointCollection Points { get; private set; }
    }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        private readonly Series m_series;

        internal DataPointCollection(Series series) { m_series = series; }

        /// <summary>A DateTime X is kept as its OLE automation date, as the axes take it.</summary>
        public int AddXY(object xValue, params object[] yValue)
        {
            double x = xValue is DateTime ? ((DateTime)xValue).ToOADate() : Convert.ToDouble(xValue);
            Add(new DataPoint { XValue = x, YValues = Array.ConvertAll(yValue, v => Convert.ToDouble(v)) });
            m_series.Changed();
            return Count - 1;
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            m_series.Changed();
        }
    }

    public class HitTestResult
    {
        public ChartElementType ChartElementType { get; set; }
        public Series Series { get; set; }
        public int PointIndex { get; set; }
    }

    public class ToolTipEventArgs : EventArgs
    {
        public ToolTipEventArgs(int x, int y, string text, HitTestResult result)
        {
            X = x; Y = y; Text = text; HitTestResult = result;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public string Text { get; set; }
        public HitTestResult HitTestResult { get; private set; }
    }
}
