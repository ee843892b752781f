// Stand-in for the chart library's common control part: property groups, plot geometry, pixel/graph conversion, hot spots, mouse and custom menu.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Gigasoft.ProEssentials.Enums;
using Gigasoft.ProEssentials.EventArg;
using Gigasoft.ProEssentials.Structs;

namespace Gigasoft.ProEssentials
{
    public abstract class PeChartBase : Control
    {
        [ThreadStatic]
        private static Graphics _measure;
        private readonly IntPtr _handle;
        private readonly Dictionary<string, Font> _fonts = new Dictionary<string, Font>();
        private bool _downSeen;
        private Point _downCell = new Point(-1, -1);

        internal HotSpotData HotSpot;

        public delegate void CustomMenuEventHandler(object sender, CustomMenuEventArgs e);

        /// <summary>Raised when an entry of the custom part of the right-click menu is picked.</summary>
        public event CustomMenuEventHandler PeCustomMenu;

        protected PeChartBase()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            _handle = Api.Register(this);
            ResetItems();
            ContextMenuStrip = new ContextMenuStrip();
            ContextMenuStrip.Opening += (s, e) => e.Cancel = !BuildCustomMenu(ContextMenuStrip);
        }

        public AnnotationItems PeAnnotation { get; private set; }
        public ColorItems PeColor { get; private set; }
        public ConfigureItems PeConfigure { get; private set; }
        public DataItems PeData { get; private set; }
        public FontItems PeFont { get; private set; }
        public FunctionItems PeFunction { get; private set; }
        public GridItems PeGrid { get; private set; }
        public LegendItems PeLegend { get; private set; }
        public SpecialItems PeSpecial { get; private set; }
        public StringItems PeString { get; private set; }
        public UserInterfaceItems PeUserInterface { get; private set; }

        /// <summary>Puts every property back to its default (PeFunction.Reset).</summary>
        internal virtual void ResetItems()
        {
            PeAnnotation = new AnnotationItems();
            PeColor = new ColorItems();
            PeConfigure = new ConfigureItems();
            PeData = new DataItems();
            PeFont = new FontItems();
            PeFunction = new FunctionItems(this);
            PeGrid = new GridItems(this);
            PeLegend = new LegendItems();
            PeSpecial = new SpecialItems(_handle);
            PeString = new StringItems(PeGrid);
            PeUserInterface = new UserInterfaceItems();
            Invalidate();
        }

        internal Font GetFont(string family, float size, FontStyle style)
        {
            string key = family + "|" + size + "|" + (int)style;
            Font f;
            if (!_fonts.TryGetValue(key, out f))
            {
                try
                {
                    f = new Font(family, Math.Max(1f, size), style);
                }
                catch (ArgumentException)
                {
                    f = new Font(Font.FontFamily, Math.Max(1f, size), style);
                }
                _fonts[key] = f;
            }
            return f;
        }

        internal static SizeF MeasureText(string text, Font font)
        {
            if (_measure == null)
                _measure = Graphics.FromImage(new Bitmap(1, 1));
            return _measure.MeasureString(text, font);
        }

        #region Geometry

        internal ChartLayout GetLayout()
        {
            return ComputeLayout(ClientSize);
        }

        internal ChartLayout ComputeLayout(Size size)
        {
            var l = new ChartLayout();
            int fh = Font.Height;
            int y = 4;
            if (!string.IsNullOrEmpty(PeString.MainTitle))
                y += TitleFont.Height + 2;
            if (!string.IsNullOrEmpty(PeString.SubTitle))
                y += fh + 2;
            for (int i = 0; i < PeString.MultiSubTitles.Count; i++)
                if (PeString.MultiSubTitles[i].Trim('|', ' ').Length > 0)
                    y += fh + 2;

            var t = PeAnnotation.Table;
            if (t.Show && t.Rows > 0 && t.Columns > 0)
            {
                l.TableFont = GetFont(Font.FontFamily.Name, Font.Size * t.TextSize / 100f, FontStyle.Regular);
                float cw = MeasureText("0000000000", l.TableFont).Width / 10f;
                l.ColumnLefts = new int[t.Columns + 1];
                l.ColumnLefts[0] = 6;
                for (int c = 0; c < t.Columns; c++)
                    l.ColumnLefts[c + 1] = l.ColumnLefts[c] + (int)(Math.Max(1, t.ColumnWidth[c]) * cw) + 8;
                l.RowHeight = l.TableFont.Height + 4;
                l.TableTop = y;
                y += t.Rows * l.RowHeight + 6;
            }

            int axes = Math.Max(1, PeGrid.MultiAxesSubsets.Count);
            bool anyYLabel = false;
            for (int a = 0; a < axes; a++)
                anyYLabel |= PeString.YAxisLabelOf(a).Length > 0;
            int left = 6 + (anyYLabel ? fh + 4 : 0) + (int)MeasureText("-00000.00", Font).Width;
            int top = y + fh / 2 + 2;
            int bottom = size.Height - 2 * fh - 12;
            int right = size.Width - 16;
            l.Graph = new Rectangle(left, top, Math.Max(0, right - left), Math.Max(0, bottom - top));
            l.XAxisBand = new Rectangle(l.Graph.Left, l.Graph.Bottom + 1, l.Graph.Width, fh + 8);

            ComputeRanges(l, axes);

            // Axis bands from the top down, sized by the proportions (equal when unset).
            l.Axes = new Rectangle[axes];
            float total = 0;
            for (int a = 0; a < axes; a++)
                total += Share(a, axes);
            int yy = l.Graph.Top;
            for (int a = 0; a < axes; a++)
            {
                int h = a == axes - 1 ? l.Graph.Bottom - yy : (int)Math.Round(l.Graph.Height * Share(a, axes) / total);
                l.Axes[a] = new Rectangle(l.Graph.Left, yy, l.Graph.Width, Math.Max(0, h));
                yy += h;
            }
            return l;
        }

        private float Share(int axis, int axes)
        {
            float p = PeGrid.MultiAxesProportions[axis];
            return p > 0 ? p : 1f / axes;
        }

        private bool Valid(double v)
        {
            return v != PeData.NullDataValue && !double.IsNaN(v) && !double.IsInfinity(v);
        }

        /// <summary>X extent of all data; Y extent of each axis's subsets, widened to whole grid steps.</summary>
        private void ComputeRanges(ChartLayout l, int axes)
        {
            int subsets = Math.Max(0, PeData.Subsets);
            int points = Math.Max(0, PeData.Points);
            l.SubsetAxis = new int[subsets];
            l.MinY = new double[axes];
            l.MaxY = new double[axes];
            for (int a = 0; a < axes; a++)
            {
                l.MinY[a] = double.MaxValue;
                l.MaxY[a] = double.MinValue;
            }
            double minX = double.MaxValue, maxX = double.MinValue;
            int axis = 0, used = 0;
            for (int s = 0; s < subsets; s++)
            {
                if (PeGrid.MultiAxesSubsets.Count > 0)
                {
                    while (axis < axes - 1 && used >= PeGrid.MultiAxesSubsets[axis])
                    {
                        axis++;
                        used = 0;
                    }
                }
                l.SubsetAxis[s] = axis;
                used++;
                for (int p = 0; p < points; p++)
                {
                    double x = PeData.X[s, p], v = PeData.Y[s, p];
                    if (!Valid(x) || !Valid(v))
                        continue;
                    minX = Math.Min(minX, x);
                    maxX = Math.Max(maxX, x);
                    l.MinY[axis] = Math.Min(l.MinY[axis], v);
                    l.MaxY[axis] = Math.Max(l.MaxY[axis], v);
                }
            }
            // With no data the first X value alone places the axis.
            if ((subsets == 0 || points == 0) && PeData.X.IsSet(0, 0) && Valid(PeData.X[0, 0]))
                minX = maxX = PeData.X[0, 0];

            if (minX > maxX)
            {
                minX = 0;
                maxX = 1;
            }
            else if (minX == maxX)
            {
                double pad = Math.Max(Math.Abs(minX) * 0.1, 1);
                minX -= pad;
                maxX += pad;
            }
            l.MinX = minX;
            l.MaxX = maxX;

            for (int a = 0; a < axes; a++)
            {
                double lo = l.MinY[a], hi = l.MaxY[a];
                if (lo > hi)
                {
                    lo = -1;
                    hi = 1;
                }
                else
                {
                    double pad = hi > lo ? (hi - lo) * 0.05 : Math.Max(Math.Abs(hi) * 0.1, 1);
                    lo -= pad;
                    hi += pad;
                    double step = NiceStep((hi - lo) / 10);
                    lo = Math.Floor(lo / step) * step;
                    hi = Math.Ceiling(hi / step) * step;
                }
                l.MinY[a] = lo;
                l.MaxY[a] = hi;
            }
        }

        /// <summary>A step of 1, 2 or 5 times a power of ten close to the raw step.</summary>
        internal static double NiceStep(double raw)
        {
            if (raw <= 0 || double.IsNaN(raw) || double.IsInfinity(raw))
                return 1;
            double p = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double f = raw / p;
            return (f <= 1 ? 1 : f <= 2 ? 2 : f <= 5 ? 5 : 10) * p;
        }

        #endregion

        #region Hot spots, mouse and menu

        /// <summary>What lies under the pixel (table cell, annotation, axis, plot area).</summary>
        internal virtual HotSpotData HitTest(ChartLayout l, int x, int y)
        {
            return new HotSpotData { Type = HotSpotType.hsNone };
        }

        /// <summary>Called when a hot table cell is clicked.</summary>
        internal virtual void OnTableCellClicked(int row, int column)
        {
        }

        private Point HotCellAt(Point p)
        {
            var h = HitTest(GetLayout(), p.X, p.Y);
            HotSpot = h;
            return h.Type == HotSpotType.hsTableAnnotation ? new Point(h.Data2, h.Data1) : new Point(-1, -1);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            PeUserInterface.Cursor.LastMouseMove = e.Location;
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            PeUserInterface.Cursor.LastMouseMove = e.Location;
            if (e.Button == MouseButtons.Left)
            {
                _downSeen = true;
                _downCell = HotCellAt(e.Location);
            }
            base.OnMouseDown(e);
        }

        /// <summary>A left click (down and up on the same hot table cell) raises the table event.</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            PeUserInterface.Cursor.LastMouseMove = e.Location;
            base.OnMouseUp(e);
            if (e.Button != MouseButtons.Left)
                return;
            Point cell = HotCellAt(e.Location);
            bool click = cell.X >= 0 && (!_downSeen || cell == _downCell);
            _downSeen = false;
            if (click)
                OnTableCellClicked(cell.Y, cell.X);
        }

        /// <summary>Fills the right-click menu with the custom entries; false when there are none.</summary>
        private bool BuildCustomMenu(ContextMenuStrip menu)
        {
            // The menu holds only the custom entries and does not open when there are none. The
            // real control's right-click menu also carries its own built-in entries alongside the
            // custom ones.
            menu.Items.Clear();
            var m = PeUserInterface.Menu;
            for (int i = 0; i < m.CustomMenuText.Count; i++)
            {
                string text = m.CustomMenuText[i];
                if (text == "|")
                {
                    menu.Items.Add(new ToolStripSeparator());
                    continue;
                }
                if (text.Length == 0)
                    continue;
                int index = i;
                var item = new ToolStripMenuItem(text);
                item.Checked = m.CustomMenuState[i, 0] == CustomMenuState.Checked;
                item.Enabled = m.CustomMenuState[i, 0] != CustomMenuState.Grayed;
                item.Click += (s, e) => RaiseCustomMenu(index);
                menu.Items.Add(item);
            }
            return menu.Items.Count > 0;
        }

        internal void RaiseCustomMenu(int index)
        {
            PeCustomMenu?.Invoke(this, new CustomMenuEventArgs(index));
        }

        #endregion

        #region Painting

        internal Font TitleFont
        {
            get { return GetFont(Font.FontFamily.Name, Font.Size * 1.25f, FontStyle.Bold); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PaintChart(e.Graphics, ClientSize);
        }

        internal abstract void PaintChart(Graphics g, Size size);

        internal Color Or(Color c, Color fallback)
        {
            return c.IsEmpty ? fallback : c;
        }

        /// <summary>Background and the titles (main, sub and the left|centre|right multi subtitles).</summary>
        internal void PaintBackgroundAndTitles(Graphics g, Size size)
        {
            using (var b = new SolidBrush(Or(PeColor.Desk, BackColor)))
                g.FillRectangle(b, 0, 0, size.Width, size.Height);
            int y = 4;
            using (var brush = new SolidBrush(Or(PeColor.Text, ForeColor)))
            using (var center = new StringFormat { Alignment = StringAlignment.Center })
            using (var far = new StringFormat { Alignment = StringAlignment.Far })
            {
                if (!string.IsNullOrEmpty(PeString.MainTitle))
                {
                    g.DrawString(PeString.MainTitle, TitleFont, brush, new RectangleF(0, y, size.Width, TitleFont.Height), center);
                    y += TitleFont.Height + 2;
                }
                if (!string.IsNullOrEmpty(PeString.SubTitle))
                {
                    g.DrawString(PeString.SubTitle, Font, brush, new RectangleF(0, y, size.Width, Font.Height), center);
                    y += Font.Height + 2;
                }
                for (int i = 0; i < PeString.MultiSubTitles.Count; i++)
                {
                    string[] parts = PeString.MultiSubTitles[i].Split('|');
                    if (PeString.MultiSubTitles[i].Trim('|', ' ').Length == 0)
                        continue;
                    var r = new RectangleF(4, y, size.Width - 8, Font.Height);
                    g.DrawString(parts[0], Font, brush, r);
                    if (parts.Length > 1)
                        g.DrawString(parts[1], Font, brush, r, center);
                    if (parts.Length > 2)
                        g.DrawString(parts[2], Font, brush, r, far);
                    y += Font.Height + 2;
                }
            }
        }

        #endregion
    }

    /// <summary>Where things are on the chart and the scales that map graph values to pixels.</summary>
    internal class ChartLayout
    {
        public Rectangle Graph;
        public Rectangle XAxisBand;
        public Rectangle[] Axes;
        public double MinX, MaxX;
        public double[] MinY, MaxY;
        public int[] SubsetAxis;
        public Font TableFont;
        public int[] ColumnLefts;
        public int RowHeight;
        public int TableTop;

        public int Clamp(int axis)
        {
            return Math.Max(0, Math.Min(Axes.Length - 1, axis));
        }

        public double AxisMinY(int axis)
        {
            return MinY[Clamp(axis)];
        }

        public double AxisMaxY(int axis)
        {
            return MaxY[Clamp(axis)];
        }

        /// <summary>The axis whose band holds the pixel row, or -1.</summary>
        public int AxisAt(int py)
        {
            for (int a = 0; a < Axes.Length; a++)
                if (py >= Axes[a].Top && py <= Axes[a].Bottom)
                    return a;
            return -1;
        }

        private static float Safe(double v)
        {
            return (float)Math.Max(-1e6, Math.Min(1e6, v));
        }

        public float XToPixel(double x)
        {
            return Safe(Graph.Left + (x - MinX) / (MaxX - MinX) * Graph.Width);
        }

        public float YToPixel(int axis, double y)
        {
            var r = Axes[Clamp(axis)];
            return Safe(r.Bottom - (y - AxisMinY(axis)) / (AxisMaxY(axis) - AxisMinY(axis)) * r.Height);
        }

        public double PixelToX(int px)
        {
            return MinX + (px - Graph.Left) * (MaxX - MinX) / Graph.Width;
        }

        public double PixelToY(int axis, int py)
        {
            var r = Axes[Clamp(axis)];
            return AxisMinY(axis) + (r.Bottom - py) * (AxisMaxY(axis) - AxisMinY(axis)) / Math.Max(1, r.Height);
        }

        public Rectangle Cell(int row, int column)
        {
            return new Rectangle(ColumnLefts[column], TableTop + row * RowHeight,
                ColumnLefts[column + 1] - ColumnLefts[column], RowHeight);
        }
    }

    /// <summary>The chart's functions: geometry questions, hot spots, redraw and reset.</summary>
    public class FunctionItems
    {
        private readonly PeChartBase _chart;

        internal FunctionItems(PeChartBase chart)
        {
            _chart = chart;
            Dialog = new FunctionDialogItems(chart);
        }

        public FunctionDialogItems Dialog { get; }

        /// <summary>The plot area in client pixels.</summary>
        public Rectangle GetRectGraph()
        {
            return _chart.GetLayout().Graph;
        }

        /// <summary>
        /// Pixel to graph values of an axis, or graph values to pixel when viceVersa is set.
        /// From pixels, the axis whose band holds the pixel is written back. Returns 1, or 0 when
        /// the chart has no plot area.
        /// </summary>
        public int ConvPixelToGraph(ref int axis, ref int pixelX, ref int pixelY, ref double graphX, ref double graphY,
            bool rightAxis, bool topAxis, bool viceVersa)
        {
            var l = _chart.GetLayout();
            if (l.Graph.Width <= 0 || l.Graph.Height <= 0)
                return 0;
            if (viceVersa)
            {
                pixelX = (int)Math.Round(l.XToPixel(graphX));
                pixelY = (int)Math.Round(l.YToPixel(axis, graphY));
            }
            else
            {
                int a = l.AxisAt(pixelY);
                if (a >= 0)
                    axis = a;
                graphX = l.PixelToX(pixelX);
                graphY = l.PixelToY(axis, pixelY);
            }
            return 1;
        }

        /// <summary>Finds what lies under the pixel; GetHotSpotData then reports it.</summary>
        public void GetHotSpot(int pixelX, int pixelY)
        {
            _chart.HotSpot = _chart.HitTest(_chart.GetLayout(), pixelX, pixelY);
        }

        public HotSpotData GetHotSpotData()
        {
            return _chart.HotSpot;
        }

        /// <summary>
        /// Reinitialize only invalidates here, so the next paint reads whatever the properties hold
        /// then. The real control rebuilds its chart from the current properties on this call.
        /// </summary>
        public void Reinitialize()
        {
            _chart.Invalidate();
        }

        /// <summary>
        /// ReinitializeResetImage also only invalidates in this stub. In the real control, property
        /// changes generally take effect on screen only after this call, whereas this stub shows
        /// them at the next paint.
        /// </summary>
        public void ReinitializeResetImage()
        {
            _chart.Invalidate();
        }

        public void Reset()
        {
            _chart.ResetItems();
        }
    }

    public class FunctionDialogItems
    {
        private readonly PeChartBase _chart;

        internal FunctionDialogItems(PeChartBase chart)
        {
            _chart = chart;
        }

        /// <summary>Shows the chart's drawing in a maximized window until it is closed.</summary>
        public void Maximize()
        {
            using (var f = new Form())
            {
                f.Text = _chart.PeString.MainTitle;
                f.WindowState = FormWindowState.Maximized;
                f.Paint += (s, e) => _chart.PaintChart(e.Graphics, f.ClientSize);
                f.Resize += (s, e) => f.Invalidate();
                f.ShowDialog(_chart.FindForm());
            }
        }
    }

    /// <summary>Raw property access by object handle.</summary>
    public static class Api
    {
        private static readonly Dictionary<IntPtr, WeakReference> Charts = new Dictionary<IntPtr, WeakReference>();
        private static int _next = 1000;

        internal static IntPtr Register(PeChartBase chart)
        {
            lock (Charts)
            {
                var h = new IntPtr(++_next);
                Charts[h] = new WeakReference(chart);
                return h;
            }
        }

        /// <summary>
        /// Sets a whole data array at once, subset after subset: 2135 the X values, 2140 the Y
        /// values, 2900 the Z values. Returns 1, or 0 for an unknown object or property.
        /// </summary>
        public static int PEvsetW(IntPtr hObject, int property, Array data, int count)
        {
            WeakReference w;
            lock (Charts)
                Charts.TryGetValue(hObject, out w);
            var chart = w == null ? null : w.Target as PeChartBase;
            if (chart == null || data == null)
                return 0;
            PeArray2<double> target = property == 2135 ? chart.PeData.X
                : property == 2140 ? chart.PeData.Y
                : property == 2900 ? chart.PeData.Z : null;
            if (target == null)
                return 0;
            int points = Math.Max(1, chart.PeData.Points);
            int n = Math.Min(count, data.Length);
            for (int i = 0; i < n; i++)
                target[i / points, i % points] = Convert.ToDouble(data.GetValue(i));
            chart.Invalidate();
            return 1;
        }
    }
}

namespace Gigasoft.ProEssentials.Structs
{
    /// <summary>What a pixel hit: for a table cell Data1 is the row and Data2 the column; for a graph annotation Data1 is its index.</summary>
    public struct HotSpotData
    {
        public Gigasoft.ProEssentials.Enums.HotSpotType Type;
        public int Data1;
        public int Data2;
        public Rectangle RectHotSpot;
    }
}

namespace Gigasoft.ProEssentials.EventArg
{
    public class TableAnnotationEventArgs : EventArgs
    {
        public TableAnnotationEventArgs(int row, int column)
        {
            Row = row;
            Column = column;
        }

        public int Row { get; }
        public int Column { get; }
    }

    public class CustomMenuEventArgs : EventArgs
    {
        public CustomMenuEventArgs(int menuIndex)
        {
            MenuIndex = menuIndex;
        }

        public int MenuIndex { get; }
    }

    public class CustomGridNumberEventArgs : EventArgs
    {
        public int AxisType { get; set; }
        public double NumberValue { get; set; }
        public string NumberString { get; set; }
    }
}
