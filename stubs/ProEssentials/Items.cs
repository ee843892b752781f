// Stand-in for the chart library's property groups: plain holders of every value the chart code sets and reads back.
using System;
using System.Collections.Generic;
using System.Drawing;
using Gigasoft.ProEssentials.Enums;

namespace Gigasoft.ProEssentials
{
    /// <summary>An indexed property: any index can be written; unwritten ones read as the default.</summary>
    public class PeArray<T>
    {
        private readonly Dictionary<int, T> _values = new Dictionary<int, T>();
        private readonly Func<T> _default;

        public PeArray(Func<T> defaultValue = null)
        {
            _default = defaultValue;
        }

        public T this[int index]
        {
            get
            {
                T v;
                if (_values.TryGetValue(index, out v))
                    return v;
                return _default == null ? default(T) : _default();
            }
            set
            {
                _values[index] = value;
                if (index >= Count)
                    Count = index + 1;
            }
        }

        /// <summary>One more than the highest index written.</summary>
        public int Count { get; private set; }

        public bool IsSet(int index)
        {
            return _values.ContainsKey(index);
        }
    }

    /// <summary>A two-index property (subset and point, row and column).</summary>
    public class PeArray2<T>
    {
        private readonly Dictionary<long, T> _values = new Dictionary<long, T>();
        private readonly Func<T> _default;

        public PeArray2(Func<T> defaultValue = null)
        {
            _default = defaultValue;
        }

        private static long Key(int i, int j)
        {
            return ((long)i << 32) | (uint)j;
        }

        public T this[int i, int j]
        {
            get
            {
                T v;
                if (_values.TryGetValue(Key(i, j), out v))
                    return v;
                return _default == null ? default(T) : _default();
            }
            set { _values[Key(i, j)] = value; }
        }

        public bool IsSet(int i, int j)
        {
            return _values.ContainsKey(Key(i, j));
        }

        /// <summary>Forgets every value whose first index is at or above <paramref name="first"/>.</summary>
        internal void RemoveFrom(int first)
        {
            var keys = new List<long>();
            foreach (var k in _values.Keys)
                if ((int)(k >> 32) >= first)
                    keys.Add(k);
            foreach (var k in keys)
                _values.Remove(k);
        }
    }

    public class AnnotationItems
    {
        public bool Show { get; set; }
        public bool InFront { get; set; }
        public GraphAnnotationItems Graph { get; } = new GraphAnnotationItems();
        public LineAnnotationItems Line { get; } = new LineAnnotationItems();
        public SGraphTableAnnotationItems Table { get; } = new SGraphTableAnnotationItems();
    }

    /// <summary>Points at graph coordinates: text, boxes, lines from the previous point, shaded bands.</summary>
    public class GraphAnnotationItems
    {
        public bool Show { get; set; }
        public int TextSize { get; set; } = 100;
        public PeArray<double> X { get; } = new PeArray<double>();
        public PeArray<double> Y { get; } = new PeArray<double>();
        public PeArray<int> Type { get; } = new PeArray<int>();
        public PeArray<Color> Color { get; } = new PeArray<Color>();
        public PeArray<string> Text { get; } = new PeArray<string>(() => "");
        public PeArray<int> Axis { get; } = new PeArray<int>();
        public PeArray<AnnotationHotSpot> HotSpot { get; } = new PeArray<AnnotationHotSpot>();
    }

    /// <summary>Vertical lines at X values and horizontal lines at Y values.</summary>
    public class LineAnnotationItems
    {
        public bool XAxisShow { get; set; }
        public PeArray<double> XAxis { get; } = new PeArray<double>();
        public PeArray<string> XAxisText { get; } = new PeArray<string>(() => "");
        public PeArray<LineAnnotationType> XAxisType { get; } = new PeArray<LineAnnotationType>();
        public PeArray<Color> XAxisColor { get; } = new PeArray<Color>();
        public PeArray<double> YAxis { get; } = new PeArray<double>();
        public PeArray<string> YAxisText { get; } = new PeArray<string>(() => "");
        public PeArray<LineAnnotationType> YAxisType { get; } = new PeArray<LineAnnotationType>();
        public PeArray<Color> YAxisColor { get; } = new PeArray<Color>();
        public PeArray<AnnotationInFront> YAxisInFront { get; } = new PeArray<AnnotationInFront>();
        public PeArray<int> YAxisAxis { get; } = new PeArray<int>();
    }

    /// <summary>The table annotation: a grid of cells drawn at the top left of the chart.</summary>
    public class SGraphTableAnnotationItems
    {
        private int _rows;

        public int Working { get; set; }
        public int Columns { get; set; }
        public int TextSize { get; set; } = 100;
        public int HeaderRows { get; set; }
        public bool Show { get; set; }
        public SGraphTALocation Location { get; set; }
        public TAMoveable Moveable { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; } = System.Drawing.Color.White;

        /// <summary>Row count; rows dropped by lowering it lose their cells.</summary>
        public int Rows
        {
            get { return _rows; }
            set
            {
                if (value < _rows)
                {
                    Text.RemoveFrom(value);
                    Color.RemoveFrom(value);
                    Type.RemoveFrom(value);
                    HotSpot.RemoveFrom(value);
                    Bold.RemoveFrom(value);
                    Italic.RemoveFrom(value);
                    Underline.RemoveFrom(value);
                    Justification.RemoveFrom(value);
                    Fonts.RemoveFrom(value);
                }
                _rows = Math.Max(0, value);
            }
        }

        public PeArray2<string> Text { get; } = new PeArray2<string>(() => "");
        public PeArray2<Color> Color { get; } = new PeArray2<Color>();
        public PeArray2<LegendAnnotationType> Type { get; } = new PeArray2<LegendAnnotationType>();
        public PeArray2<bool> HotSpot { get; } = new PeArray2<bool>();
        public PeArray2<bool> Bold { get; } = new PeArray2<bool>();
        public PeArray2<bool> Italic { get; } = new PeArray2<bool>();
        public PeArray2<bool> Underline { get; } = new PeArray2<bool>();
        public PeArray2<TAJustification> Justification { get; } = new PeArray2<TAJustification>();
        public PeArray2<string> Fonts { get; } = new PeArray2<string>(() => System.Drawing.SystemFonts.DefaultFont.FontFamily.Name);
        public PeArray<int> ColumnWidth { get; } = new PeArray<int>(() => 8);
    }

    public class ColorItems
    {
        public Color Desk { get; set; } = Color.Black;
        public Color GraphBackground { get; set; } = Color.Black;
        public Color GraphForeground { get; set; } = Color.White;
        public Color Text { get; set; } = Color.White;
        public QuickStyle QuickStyle { get; set; }
        public Color BarBorderColor { get; set; }
        public bool BitmapGradientMode { get; set; }
        public Color XZBackColor { get; set; }
        public Color YBackColor { get; set; }
        public PeArray<Color> SubsetColors { get; } = new PeArray<Color>();
    }

    public class ConfigureItems
    {
        public bool PrepareImages { get; set; }
        public bool CacheBmp { get; set; }
        public TextShadows TextShadows { get; set; }
        public RenderEngine RenderEngine { get; set; }
        public bool AntiAliasGraphics { get; set; }
        public bool AntiAliasText { get; set; }
    }

    public class DataItems
    {
        public int Subsets { get; set; }
        public int Points { get; set; }
        public double NullDataValue { get; set; }
        public DataPrecision Precision { get; set; }
        public PeArray2<double> X { get; } = new PeArray2<double>();
        public PeArray2<double> Y { get; } = new PeArray2<double>();
        public PeArray2<double> Z { get; } = new PeArray2<double>();
    }

    public class FontItems
    {
        public bool Fixed { get; set; }
        public FontSize FontSize { get; set; }
        public double SizeMultiSubTitleCntl { get; set; } = 1;
        public Styles.FontStyleItems Label { get; } = new Styles.FontStyleItems();
        public Styles.FontStyleItems SubTitle { get; } = new Styles.FontStyleItems();
    }

    public class GridItems
    {
        public GridItems(PeChartBase chart)
        {
            Configure = new GridConfigureItems(chart);
        }

        public int WorkingAxis { get; set; }
        public GridLineControl LineControl { get; set; }
        public GridStyle Style { get; set; }
        public GridConfigureItems Configure { get; }
        public GridOptionItems Option { get; } = new GridOptionItems();
        /// <summary>Number of subsets on each axis, from the top axis down; unset means one axis.</summary>
        public PeArray<int> MultiAxesSubsets { get; } = new PeArray<int>();
        /// <summary>Share of the plot height for each axis.</summary>
        public PeArray<float> MultiAxesProportions { get; } = new PeArray<float>();
    }

    /// <summary>Axis extents. They follow the data; the Y values are those of the working axis.</summary>
    public class GridConfigureItems
    {
        private readonly PeChartBase _chart;

        internal GridConfigureItems(PeChartBase chart)
        {
            _chart = chart;
        }

        public double ManualMinX { get { return _chart.GetLayout().MinX; } }
        public double ManualMaxX { get { return _chart.GetLayout().MaxX; } }
        public double ManualMinY { get { return _chart.GetLayout().AxisMinY(_chart.PeGrid.WorkingAxis); } }
        public double ManualMaxY { get { return _chart.GetLayout().AxisMaxY(_chart.PeGrid.WorkingAxis); } }
    }

    public class GridOptionItems
    {
        public MultiAxisStyle MultiAxisStyle { get; set; }
        public MultiAxesSeparators MultiAxesSeparators { get; set; }
        public bool CustomGridNumbersZ { get; set; }
    }

    public class LegendItems
    {
        public bool Show { get; set; } = true;
        public bool SimplePoint { get; set; }
        public bool SimpleLine { get; set; }
        public LegendStyle Style { get; set; }
        public PeArray<LineType> SubsetLineTypes { get; } = new PeArray<LineType>();
    }

    public class SpecialItems
    {
        internal SpecialItems(IntPtr handle)
        {
            HObject = handle;
        }

        public int DpiX { get; set; }
        public int DpiY { get; set; }
        /// <summary>The object handle that <see cref="Api.PEvsetW"/> takes.</summary>
        public IntPtr HObject { get; }
    }

    public class StringItems
    {
        private readonly GridItems _grid;
        private readonly PeArray<string> _yAxisLabels = new PeArray<string>(() => "");

        internal StringItems(GridItems grid)
        {
            _grid = grid;
        }

        public string MainTitle { get; set; } = "";
        public string SubTitle { get; set; } = "";
        public string XAxisLabel { get; set; } = "";
        public string ZAxisLabel { get; set; } = "";

        /// <summary>Label of the working axis.</summary>
        public string YAxisLabel
        {
            get { return _yAxisLabels[_grid.WorkingAxis]; }
            set { _yAxisLabels[_grid.WorkingAxis] = value; }
        }

        internal string YAxisLabelOf(int axis)
        {
            return _yAxisLabels[axis];
        }

        public PeArray<string> MultiSubTitles { get; } = new PeArray<string>(() => "");
        public PeArray<string> PointLabels { get; } = new PeArray<string>(() => "");
        public PeArray<string> SubsetLabels { get; } = new PeArray<string>(() => "");
    }

    public class UserInterfaceItems
    {
        public bool AutoRotation { get; set; }
        public RotationIncrement RotationIncrement { get; set; }
        public ScrollbarItems Scrollbar { get; } = new ScrollbarItems();
        public AllowItems Allow { get; } = new AllowItems();
        public HotSpotItems HotSpot { get; } = new HotSpotItems();
        public CursorUIItems Cursor { get; } = new CursorUIItems();
        public MenuItems Menu { get; } = new MenuItems();
        public DialogItems Dialog { get; } = new DialogItems();
    }

    public class ScrollbarItems
    {
        public bool MouseDraggingX { get; set; }
        public bool MouseDraggingY { get; set; }
        public int ViewingHeight { get; set; }
        public int DegreeOfRotation { get; set; }
    }

    public class AllowItems
    {
        public bool FocalRect { get; set; }
        public AllowZooming Zooming { get; set; }
        public bool Customization { get; set; }
        public AllowUserInterface UserInterface { get; set; }
    }

    /// <summary>Which parts of the chart answer hot-spot questions.</summary>
    public class HotSpotItems
    {
        public bool GridNumberX { get; set; }
        public bool Axis { get; set; }
        public bool Graph { get; set; }
        public AnnotationHotSpot GraphAnnotation { get; set; }
    }

    public class CursorUIItems
    {
        /// <summary>Where the mouse was last seen over the chart, in client pixels.</summary>
        public Point LastMouseMove { get; set; }
        public int Hand { get; set; }
    }

    /// <summary>The chart's right-click menu: the built-in entries' visibility and the custom entries.</summary>
    public class MenuItems
    {
        public MenuControl ViewingStyle { get; set; }
        public MenuControl BorderType { get; set; }
        public MenuControl FontSize { get; set; }
        public MenuControl ShowLegend { get; set; }
        public MenuControl MarkDataPoints { get; set; }
        public MenuControl DataShadow { get; set; }
        public MenuControl CustomizeDialog { get; set; }
        public MenuControl IncludeDataLabels { get; set; }
        public MenuControl DataPrecision { get; set; }
        public MenuControl UndoZoom { get; set; }
        public MenuControl Maximize { get; set; }
        public MenuControl ExportDialog { get; set; }
        public MenuControl BitmapGradient { get; set; }
        public MenuControl FixedFont { get; set; }
        public MenuControl GridBands { get; set; }
        public MenuControl GridBold { get; set; }
        public MenuControl GridInFront { get; set; }
        public MenuControl GridLine { get; set; }
        public MenuControl LegendLocation { get; set; }
        public MenuControl MultiAxisStyle { get; set; }
        public MenuControl PlotMethod { get; set; }
        public MenuControl QuickStyle { get; set; }
        public MenuControl ShowAnnotations { get; set; }
        public MenuControl ShowTableAnnotations { get; set; }
        public MenuControl XAxisLongTick { get; set; }
        public MenuControl YAxisLongTick { get; set; }
        public MenuControl ShowBoundingBox { get; set; }
        public MenuControl Contour { get; set; }
        public MenuControl Rotation { get; set; }
        /// <summary>Custom entries in menu order; "|" is a separator.</summary>
        public PeArray<string> CustomMenuText { get; } = new PeArray<string>(() => "");
        public PeArray2<CustomMenuState> CustomMenuState { get; } = new PeArray2<CustomMenuState>();
    }

    public class DialogItems
    {
        public ExportSizeDef ExportSizeDef { get; set; }
        public int ExportImageDpi { get; set; }
        public int PrintDpi { get; set; }
    }

    public class PlotAllowItems
    {
        public bool Ribbon { get; set; }
        public bool StackedData { get; set; }
    }

    /// <summary>Plot options of both charts (2D styles and 3D contour scale).</summary>
    public class PlotOptionItems
    {
        public bool BarGlassEffect { get; set; }
        public PlotGradientStyle AreaGradientStyle { get; set; }
        public BevelStyle AreaBevelStyle { get; set; }
        public PlotGradientStyle SplineGradientStyle { get; set; }
        public SplineBevelStyle SplineBevelStyle { get; set; }
        public ShadingStyle ShadingStyle { get; set; }
        public ShowBoundingBox ShowBoundingBox { get; set; }
        public RotationDetail RotationDetail { get; set; }
        public ManualScaleControl ManualContourScaleControl { get; set; }
        public double ManualContourMin { get; set; }
        public double ManualContourMax { get; set; }
        public double ManualContourLine { get; set; }
    }

    public class PlotItems<TMethod>
    {
        public TMethod Method { get; set; }
        public DataShadows DataShadows { get; set; }
        public bool MarkDataPoints { get; set; }
        public PlotAllowItems Allow { get; } = new PlotAllowItems();
        public PlotOptionItems Option { get; } = new PlotOptionItems();
    }
}

namespace Gigasoft.ProEssentials.Styles
{
    public class FontStyleItems
    {
        public bool Bold { get; set; }
        public string Font { get; set; } = "";
    }
}
