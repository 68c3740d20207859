// Stand-in for System.Windows.Forms.DataVisualization.Charting (the chart control), written from the
// calls in clsChart.cs, LineC.cs, clsOpticalDetect.cs, clsScope.cs and WelralorX_Tag.cs. Mono's own
// build throws NotImplementedException, so this one is used instead.
// It holds what callers set and gives it back; it draws nothing. Axis limits left at NaN read back
// as the data range of the series on that axis, zooming keeps a history, the cursor maps pixels of
// the control onto the visible axis range, and DataBind fills series from a DataTable.
// Environment: none.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Point, Line, Spline, Column, Bar, Area }

    public enum ChartDashStyle { NotSet, Dash, DashDot, DashDotDot, Dot, Solid }

    public enum MarkerStyle { None, Square, Circle, Diamond, Triangle, Cross }

    public enum ChartValueType { Auto, Double, Single, Int32, Int64, String, DateTime }

    public enum AxisType { Primary, Secondary }

    public enum AxisEnabled { Auto, True, False }

    public enum ScrollBarButtonStyles { None, ResetZoom, SmallScroll, All }

    public class ChartNamedElement
    {
        public string Name { get; set; } = "";
    }

    /// <summary>A collection whose items can also be found by name.</summary>
    public class NamedCollection<T> : Collection<T> where T : ChartNamedElement
    {
        public T this[string name]
        {
            get
            {
                foreach (T item in this)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
                throw new ArgumentException("No chart element named '" + name + "'.");
            }
        }
    }

    public class ChartAreaCollection : NamedCollection<ChartArea>
    {
        private readonly Chart chart;

        internal ChartAreaCollection(Chart chart)
        {
            this.chart = chart;
        }

        protected override void InsertItem(int index, ChartArea item)
        {
            item.Chart = chart;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, ChartArea item)
        {
            item.Chart = chart;
            base.SetItem(index, item);
        }
    }

    public class Chart : Control
    {
        public Chart()
        {
            ChartAreas = new ChartAreaCollection(this);
        }

        public ChartAreaCollection ChartAreas { get; }

        public NamedCollection<Legend> Legends { get; } = new NamedCollection<Legend>();

        public NamedCollection<Series> Series { get; } = new NamedCollection<Series>();

        public object DataSource { get; set; }

        /// <summary>
        /// Refills each series that names an X and a Y column from the rows of a DataTable
        /// DataSource; rows with a null in either column are skipped.
        /// </summary>
        public void DataBind()
        {
            if (!(DataSource is DataTable table))
            {
                return;
            }
            foreach (Series s in Series)
            {
                if (string.IsNullOrEmpty(s.XValueMember) || string.IsNullOrEmpty(s.YValueMembers))
                {
                    continue;
                }
                s.Points.Clear();
                foreach (DataRow row in table.Rows)
                {
                    object x = row[s.XValueMember];
                    object y = row[s.YValueMembers];
                    if (x is DBNull || y is DBNull)
                    {
                        continue;
                    }
                    s.Points.AddXY(Convert.ToDouble(x), Convert.ToDouble(y));
                }
            }
        }
    }

    public class Legend : ChartNamedElement
    {
        public Legend()
        {
        }

        public Legend(string name)
        {
            Name = name;
        }

        public bool Enabled { get; set; } = true;
    }

    public class ChartArea : ChartNamedElement
    {
        public ChartArea()
        {
            AxisX = new Axis(this, AxisKind.X);
            AxisY = new Axis(this, AxisKind.Y);
            AxisY2 = new Axis(this, AxisKind.Y2);
            CursorX = new Cursor(this, true);
            CursorY = new Cursor(this, false);
        }

        public ChartArea(string name) : this()
        {
            Name = name;
        }

        internal Chart Chart { get; set; }

        public Axis AxisX { get; }
        public Axis AxisY { get; }
        public Axis AxisY2 { get; }
        public Cursor CursorX { get; }
        public Cursor CursorY { get; }

        /// <summary>The chart's series drawn in this area (an empty ChartArea name means the first area).</summary>
        internal IEnumerable<Series> AreaSeries()
        {
            if (Chart == null)
            {
                return Enumerable.Empty<Series>();
            }
            bool first = Chart.ChartAreas.Count > 0 && Chart.ChartAreas[0] == this;
            return Chart.Series.Where(s => s.ChartArea == Name || (first && string.IsNullOrEmpty(s.ChartArea)));
        }
    }

    internal enum AxisKind { X, Y, Y2 }

    public class Axis
    {
        private readonly ChartArea area;
        private readonly AxisKind kind;
        private double minimum = double.NaN;
        private double maximum = double.NaN;

        internal Axis(ChartArea area, AxisKind kind)
        {
            this.area = area;
            this.kind = kind;
        }

        /// <summary>NaN (the default) reads back as the smallest data value on this axis, or NaN with no data.</summary>
        public double Minimum
        {
            get { return double.IsNaN(minimum) ? DataValues().DefaultIfEmpty(double.NaN).Min() : minimum; }
            set { minimum = value; }
        }

        /// <summary>NaN (the default) reads back as the largest data value on this axis, or NaN with no data.</summary>
        public double Maximum
        {
            get { return double.IsNaN(maximum) ? DataValues().DefaultIfEmpty(double.NaN).Max() : maximum; }
            set { maximum = value; }
        }

        public double Interval { get; set; }
        public bool IsMarginVisible { get; set; } = true;
        public AxisEnabled Enabled { get; set; } = AxisEnabled.Auto;
        public string Title { get; set; } = "";
        public Color TitleForeColor { get; set; } = Color.Black;
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        public Grid MajorGrid { get; } = new Grid();
        public AxisScrollBar ScrollBar { get; } = new AxisScrollBar();
        public AxisScaleView ScaleView { get; } = new AxisScaleView();

        /// <summary>X values of every series in the area, or Y values of the series on this Y axis.</summary>
        private IEnumerable<double> DataValues()
        {
            IEnumerable<Series> series = area.AreaSeries();
            if (kind == AxisKind.X)
            {
                return series.SelectMany(s => s.Points).Select(p => p.XValue);
            }
            AxisType type = kind == AxisKind.Y2 ? AxisType.Secondary : AxisType.Primary;
            return series.Where(s => s.YAxisType == type).SelectMany(s => s.Points).SelectMany(p => p.YValues);
        }
    }

    public class LabelStyle
    {
        public string Format { get; set; } = "";
    }

    public class Grid
    {
        public bool Enabled { get; set; } = true;
    }

    public class AxisScrollBar
    {
        public ScrollBarButtonStyles ButtonStyle { get; set; } = ScrollBarButtonStyles.All;
    }

    public class AxisScaleView
    {
        private readonly Stack<KeyValuePair<double, double>> history = new Stack<KeyValuePair<double, double>>();

        public bool Zoomable { get; set; } = true;
        public double MinSize { get; set; } = double.NaN;
        public bool IsZoomed { get; private set; }
        public double Position { get; set; } = double.NaN;
        public double Size { get; set; } = double.NaN;
        public double SmallScrollSize { get; set; } = double.NaN;

        /// <summary>Shows viewStart..viewEnd, remembering the previous view for ZoomReset.</summary>
        public void Zoom(double viewStart, double viewEnd)
        {
            history.Push(new KeyValuePair<double, double>(Position, Size));
            Position = viewStart;
            Size = viewEnd - viewStart;
            IsZoomed = true;
        }

        /// <summary>Goes back one zoom level.</summary>
        public void ZoomReset()
        {
            if (history.Count == 0)
            {
                return;
            }
            KeyValuePair<double, double> previous = history.Pop();
            Position = previous.Key;
            Size = previous.Value;
            IsZoomed = history.Count > 0;
        }
    }

    public class Cursor
    {
        private readonly ChartArea area;
        private readonly bool isX;

        internal Cursor(ChartArea area, bool isX)
        {
            this.area = area;
            this.isX = isX;
        }

        public bool AutoScroll { get; set; } = true;
        public double Interval { get; set; } = 1;
        public Color LineColor { get; set; } = Color.Red;
        public double Position { get; set; } = double.NaN;

        /// <summary>
        /// Maps a pixel of the chart control onto the visible range of the axis: X across the width,
        /// Y up the height (top is the maximum). Rounds to Interval when asked and Interval > 0.
        /// </summary>
        public void SetCursorPixelPosition(Point point, bool roundToBoundary)
        {
            Chart chart = area.Chart;
            if (chart == null || chart.Width <= 0 || chart.Height <= 0)
            {
                throw new InvalidOperationException("The chart area is not laid out in a chart control.");
            }
            Axis axis = isX ? area.AxisX : area.AxisY;
            double low = axis.ScaleView.IsZoomed ? axis.ScaleView.Position : axis.Minimum;
            double high = axis.ScaleView.IsZoomed ? axis.ScaleView.Position + axis.ScaleView.Size : axis.Maximum;
            double fraction = isX ? (double)point.X / chart.Width : 1.0 - (double)point.Y / chart.Height;
            double value = low + fraction * (high - low);
            if (roundToBoundary && Interval > 0)
            {
                value = Math.Round(value / Interval) * Interval;
            }
            Position = value;
        }
    }

    public class Series : ChartNamedElement
    {
        public Series()
        {
        }

        public Series(string name)
        {
            Name = name;
        }

        public string ChartArea { get; set; } = "";
        public string Legend { get; set; } = "";
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Column;
        public Color Color { get; set; } = Color.Empty;
        public Color BorderColor { get; set; } = Color.Empty;
        public int BorderWidth { get; set; } = 1;
        public ChartDashStyle BorderDashStyle { get; set; } = ChartDashStyle.Solid;
        public Color MarkerColor { get; set; } = Color.Empty;
        public MarkerStyle MarkerStyle { get; set; } = MarkerStyle.None;
        public int MarkerSize { get; set; } = 5;
        public ChartValueType XValueType { get; set; } = ChartValueType.Auto;
        public ChartValueType YValueType { get; set; } = ChartValueType.Auto;
        public string XValueMember { get; set; } = "";
        public string YValueMembers { get; set; } = "";
        public bool IsVisibleInLegend { get; set; } = true;
        public AxisType YAxisType { get; set; } = AxisType.Primary;
        public bool IsXValueIndexed { get; set; }
        public DataPointCollection Points { get; } = new DataPointCollection();
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        /// <summary>Adds a point and returns its index.</summary>
        public int AddXY(double xValue, double yValue)
        {
            Add(new DataPoint(xValue, yValue));
            return Count - 1;
        }

        /// <summary>Numbers are converted with Convert.ToDouble, dates to OLE Automation dates.</summary>
        public int AddXY(object xValue, object yValue)
        {
            return AddXY(ToDouble(xValue), ToDouble(yValue));
        }

        private static double ToDouble(object value)
        {
            return value is DateTime date ? date.ToOADate() : Convert.ToDouble(value);
        }
    }

    public class DataPoint
    {
        public DataPoint()
        {
        }

        public DataPoint(double xValue, double yValue)
        {
            XValue = xValue;
            YValues = new[] { yValue };
        }

        public double XValue { get; set; }
        public double[] YValues { get; set; } = new double[] { 0 };
        public int MarkerSize { get; set; } = 5;
    }
}
