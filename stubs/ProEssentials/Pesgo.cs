// Stand-in for the chart library's 2D scientific graph: draws the subsets as lines with grid, line, graph and table annotations, and answers hot-spot questions from the same geometry.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Gigasoft.ProEssentials.Enums;
using Gigasoft.ProEssentials.EventArg;
using Gigasoft.ProEssentials.Structs;

namespace Gigasoft.ProEssentials
{
    public class Pesgo : PeChartBase
    {
        private static readonly Color[] Palette = { Color.Cyan, Color.Lime, Color.Coral, Color.Yellow, Color.Magenta, Color.DodgerBlue };

        public delegate void TableAnnotationEventHandler(object sender, TableAnnotationEventArgs e);

        /// <summary>Raised when a table cell whose HotSpot is set is clicked.</summary>
        public event TableAnnotationEventHandler PeTableAnnotation;

        public PlotItems<SGraphPlottingMethod> PePlot { get; private set; }

        internal override void ResetItems()
        {
            PePlot = new PlotItems<SGraphPlottingMethod>();
            base.ResetItems();
        }

        internal override void OnTableCellClicked(int row, int column)
        {
            PeTableAnnotation?.Invoke(this, new TableAnnotationEventArgs(row, column));
        }

        #region Hot spots

        private static bool IsLineType(int type)
        {
            return type == (int)AnnotationGraphType.LineContinue || type == (int)AnnotationGraphType.LineWithArrowhead;
        }

        private static double SegmentDistance(PointF p, PointF a, PointF b)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double len = dx * dx + dy * dy;
            double t = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len));
            double cx = a.X + t * dx - p.X, cy = a.Y + t * dy - p.Y;
            return Math.Sqrt(cx * cx + cy * cy);
        }

        private PointF AnnotationPoint(ChartLayout l, int i)
        {
            var ga = PeAnnotation.Graph;
            return new PointF(l.XToPixel(ga.X[i]), l.YToPixel(ga.Axis[i], ga.Y[i]));
        }

        internal override HotSpotData HitTest(ChartLayout l, int x, int y)
        {
            var t = PeAnnotation.Table;
            if (l.ColumnLefts != null && y >= l.TableTop && y < l.TableTop + t.Rows * l.RowHeight)
            {
                int row = (y - l.TableTop) / l.RowHeight;
                for (int c = 0; c < t.Columns; c++)
                {
                    if (x >= l.ColumnLefts[c] && x < l.ColumnLefts[c + 1] && t.HotSpot[row, c])
                        return new HotSpotData { Type = HotSpotType.hsTableAnnotation, Data1 = row, Data2 = c, RectHotSpot = l.Cell(row, c) };
                }
            }

            var ga = PeAnnotation.Graph;
            var p = new PointF(x, y);
            if (PeUserInterface.HotSpot.GraphAnnotation != AnnotationHotSpot.None && (PeAnnotation.Show || ga.Show)
                && l.Graph.Width > 0 && l.Graph.Height > 0)
            {
                for (int i = ga.X.Count - 1; i >= 0; i--)
                {
                    if (!ga.X.IsSet(i) || ga.HotSpot[i] == AnnotationHotSpot.None)
                        continue;
                    PointF a = AnnotationPoint(l, i);
                    if (a.X < l.Graph.Left - 1 || a.X > l.Graph.Right + 1)
                        continue;
                    bool hit = Math.Abs(a.X - x) <= 5 && Math.Abs(a.Y - y) <= 5;
                    if (!hit && IsLineType(ga.Type[i]) && i > 0 && ga.X.IsSet(i - 1))
                        hit = SegmentDistance(p, AnnotationPoint(l, i - 1), a) <= 4 && l.Graph.Contains(x, y);
                    if (hit)
                        return new HotSpotData { Type = HotSpotType.hsGraphAnnotation, Data1 = i, RectHotSpot = new Rectangle((int)a.X - 5, (int)a.Y - 5, 10, 10) };
                }
            }

            if ((PeUserInterface.HotSpot.Axis || PeUserInterface.HotSpot.GridNumberX) && l.XAxisBand.Contains(x, y))
                return new HotSpotData { Type = HotSpotType.hsXAxis, RectHotSpot = l.XAxisBand };
            if (PeUserInterface.HotSpot.Graph && l.Graph.Contains(x, y))
                return new HotSpotData { Type = HotSpotType.hsGraphInfo, Data1 = Math.Max(0, l.AxisAt(y)), RectHotSpot = l.Graph };
            return new HotSpotData { Type = HotSpotType.hsNone };
        }

        #endregion

        #region Painting

        internal override void PaintChart(Graphics g, Size size)
        {
            var l = ComputeLayout(size);
            PaintBackgroundAndTitles(g, size);
            g.SmoothingMode = PeConfigure.AntiAliasGraphics ? SmoothingMode.AntiAlias : SmoothingMode.Default;
            if (l.Graph.Width > 2 && l.Graph.Height > 2)
            {
                using (var b = new SolidBrush(PeColor.GraphBackground))
                    g.FillRectangle(b, l.Graph);
                PaintGrid(g, l);
                g.SetClip(l.Graph);
                PaintBands(g, l);
                PaintYLines(g, l, true);
                // Each subset is drawn as a polyline whatever PePlot.Method is set to. The real
                // scientific graph draws points, bars, areas and its other plotting methods
                // according to that setting.
                PaintSubsets(g, l);
                PaintYLines(g, l, false);
                PaintXLines(g, l);
                if (PeAnnotation.Show || PeAnnotation.Graph.Show)
                    PaintGraphAnnotations(g, l);
                g.ResetClip();
                using (var pen = new Pen(PeColor.GraphForeground))
                {
                    for (int a = 1; a < l.Axes.Length; a++)
                        g.DrawLine(pen, l.Graph.Left, l.Axes[a].Top, l.Graph.Right, l.Axes[a].Top);
                    g.DrawRectangle(pen, l.Graph);
                }
            }
            PaintTable(g, l);
        }

        private static string Format(double v, double step)
        {
            int d = 0;
            while (d < 6 && Math.Abs(step * Math.Pow(10, d) - Math.Round(step * Math.Pow(10, d))) > 1e-6)
                d++;
            return v.ToString("F" + d);
        }

        private void PaintGrid(Graphics g, ChartLayout l)
        {
            var lc = PeGrid.LineControl;
            using (var pen = new Pen(Color.FromArgb(70, PeColor.GraphForeground)))
            using (var brush = new SolidBrush(PeColor.Text))
            using (var center = new StringFormat { Alignment = StringAlignment.Center })
            using (var right = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
            {
                if (PeGrid.Style == GridStyle.Dot)
                    pen.DashStyle = DashStyle.Dot;
                double step = NiceStep((l.MaxX - l.MinX) / Math.Max(2, l.Graph.Width / 80));
                for (double k = Math.Ceiling(l.MinX / step); k * step <= l.MaxX + step * 1e-9; k++)
                {
                    double v = k * step + 0.0;
                    float px = l.XToPixel(v);
                    if (lc == GridLineControl.Both || lc == GridLineControl.XAxis)
                        g.DrawLine(pen, px, l.Graph.Top, px, l.Graph.Bottom);
                    g.DrawString(Format(v, step), Font, brush, px, l.Graph.Bottom + 3, center);
                }
                g.DrawString(PeString.XAxisLabel, Font, brush,
                    new RectangleF(l.Graph.Left, l.Graph.Bottom + Font.Height + 5, l.Graph.Width, Font.Height + 2), center);

                for (int a = 0; a < l.Axes.Length; a++)
                {
                    var r = l.Axes[a];
                    double ys = NiceStep((l.MaxY[a] - l.MinY[a]) / Math.Max(2, r.Height / 40));
                    for (double k = Math.Ceiling(l.MinY[a] / ys); k * ys <= l.MaxY[a] + ys * 1e-9; k++)
                    {
                        double v = k * ys + 0.0;
                        float py = l.YToPixel(a, v);
                        if (lc == GridLineControl.Both || lc == GridLineControl.YAxis)
                            g.DrawLine(pen, l.Graph.Left, py, l.Graph.Right, py);
                        g.DrawString(Format(v, ys), Font, brush, l.Graph.Left - 3, py, right);
                    }
                    string label = PeString.YAxisLabelOf(a);
                    if (label.Length > 0)
                    {
                        var state = g.Save();
                        g.TranslateTransform(4, r.Top + r.Height / 2f);
                        g.RotateTransform(-90);
                        g.DrawString(label, Font, brush, 0, 0, center);
                        g.Restore(state);
                    }
                }
            }
        }

        /// <summary>Shaded bands: a start point, an end point and the colour point after them.</summary>
        private void PaintBands(Graphics g, ChartLayout l)
        {
            var ga = PeAnnotation.Graph;
            for (int i = 0; i + 1 < ga.Type.Count; i++)
            {
                if (ga.Type[i] != (int)AnnotationGraphType.BandStart || ga.Type[i + 1] != (int)AnnotationGraphType.BandEnd)
                    continue;
                Color c = ga.Type[i + 2] == (int)AnnotationGraphType.BandColor ? ga.Color[i + 2] : ga.Color[i];
                float x1 = Math.Max(l.Graph.Left, l.XToPixel(ga.X[i]));
                float x2 = Math.Min(l.Graph.Right, l.XToPixel(ga.X[i + 1]));
                if (x2 > x1 && c.A > 0)
                    using (var b = new SolidBrush(c))
                        g.FillRectangle(b, x1, l.Graph.Top, x2 - x1, l.Graph.Height);
            }
        }

        private Pen LinePen(Color c, LineAnnotationType type)
        {
            var pen = new Pen(Or(c, PeColor.GraphForeground));
            if (type == LineAnnotationType.Dot)
                pen.DashStyle = DashStyle.Dot;
            else if (type == LineAnnotationType.Dash)
                pen.DashStyle = DashStyle.Dash;
            return pen;
        }

        private void PaintYLines(Graphics g, ChartLayout l, bool behind)
        {
            var la = PeAnnotation.Line;
            for (int i = 0; i < la.YAxis.Count; i++)
            {
                if (!la.YAxis.IsSet(i) || (la.YAxisInFront[i] == AnnotationInFront.Behind) != behind)
                    continue;
                int a = l.Clamp(la.YAxisAxis[i]);
                double v = la.YAxis[i];
                if (v < l.MinY[a] || v > l.MaxY[a])
                    continue;
                float py = l.YToPixel(a, v);
                using (var pen = LinePen(la.YAxisColor[i], la.YAxisType[i]))
                {
                    g.DrawLine(pen, l.Graph.Left, py, l.Graph.Right, py);
                    if (la.YAxisText[i].Length > 0)
                        using (var b = new SolidBrush(pen.Color))
                        using (var far = new StringFormat { Alignment = StringAlignment.Far })
                            g.DrawString(la.YAxisText[i], Font, b, l.Graph.Right - 2, py - Font.Height, far);
                }
            }
        }

        private void PaintXLines(Graphics g, ChartLayout l)
        {
            var la = PeAnnotation.Line;
            if (!la.XAxisShow)
                return;
            for (int i = 0; i < la.XAxis.Count; i++)
            {
                double v = la.XAxis[i];
                if (!la.XAxis.IsSet(i) || v < l.MinX || v > l.MaxX)
                    continue;
                float px = l.XToPixel(v);
                using (var pen = LinePen(la.XAxisColor[i], la.XAxisType[i]))
                using (var b = new SolidBrush(PeColor.Text))
                {
                    g.DrawLine(pen, px, l.Graph.Top, px, l.Graph.Bottom);
                    g.DrawString(la.XAxisText[i], Font, b, px + 2, l.Graph.Top + 2);
                }
            }
        }

        private void PaintSubsets(Graphics g, ChartLayout l)
        {
            var clip = g.Clip;
            var points = new System.Collections.Generic.List<PointF>();
            for (int s = 0; s < l.SubsetAxis.Length; s++)
            {
                int a = l.SubsetAxis[s];
                g.SetClip(l.Axes[a]);
                LineType lt = PeLegend.SubsetLineTypes[s];
                Color c = PeColor.SubsetColors.IsSet(s) ? PeColor.SubsetColors[s] : Palette[s % Palette.Length];
                using (var pen = new Pen(c, lt == LineType.ExtraThickSolid ? 3 : lt == LineType.MediumSolid ? 2 : 1))
                {
                    if (lt == LineType.Dots_Small)
                        pen.DashStyle = DashStyle.Dot;
                    points.Clear();
                    for (int p = 0; p <= PeData.Points; p++)
                    {
                        double x = PeData.X[s, p], y = PeData.Y[s, p];
                        bool ok = p < PeData.Points && x != PeData.NullDataValue && y != PeData.NullDataValue
                            && !double.IsNaN(x) && !double.IsNaN(y);
                        if (ok)
                        {
                            points.Add(new PointF(l.XToPixel(x), l.YToPixel(a, y)));
                            continue;
                        }
                        if (points.Count > 1)
                            g.DrawLines(pen, points.ToArray());
                        points.Clear();
                    }
                }
            }
            g.Clip = clip;
        }

        /// <summary>
        /// Graph annotations: text at its point, a box, or a line from the previous point (with an
        /// arrowhead when asked).
        /// </summary>
        private void PaintGraphAnnotations(Graphics g, ChartLayout l)
        {
            var ga = PeAnnotation.Graph;
            Font font = GetFont(Font.FontFamily.Name, Font.Size * ga.TextSize / 100f, FontStyle.Regular);
            using (var center = new StringFormat { Alignment = StringAlignment.Center })
            {
                for (int i = 0; i < ga.X.Count; i++)
                {
                    int type = ga.Type[i];
                    if (!ga.X.IsSet(i) || type == (int)AnnotationGraphType.BandStart || type == (int)AnnotationGraphType.BandEnd
                        || type == (int)AnnotationGraphType.BandColor)
                        continue;
                    Color c = Or(ga.Color[i], PeColor.GraphForeground);
                    PointF a = AnnotationPoint(l, i);
                    bool line = IsLineType(type) || type == (int)AnnotationGraphType.LineStart;
                    if (IsLineType(type) && i > 0 && ga.X.IsSet(i - 1))
                    {
                        // A line takes the colour of the point it starts from.
                        using (var pen = new Pen(Or(ga.Color[i - 1], PeColor.GraphForeground), 2))
                        {
                            if (type == (int)AnnotationGraphType.LineWithArrowhead)
                                pen.CustomEndCap = new AdjustableArrowCap(4, 4);
                            g.DrawLine(pen, AnnotationPoint(l, i - 1), a);
                        }
                    }
                    else if (type == (int)AnnotationGraphType.SolidBox)
                    {
                        using (var b = new SolidBrush(c))
                            g.FillRectangle(b, a.X - 3, a.Y - 3, 7, 7);
                    }
                    string text = ga.Text[i];
                    if (string.IsNullOrEmpty(text) || a.X < l.Graph.Left - 1 || a.X > l.Graph.Right + 1)
                        continue;
                    using (var b = new SolidBrush(c))
                    {
                        if (line || type == (int)AnnotationGraphType.SolidBox)
                            g.DrawString(text, font, b, a.X + 4, a.Y - font.Height - 1);
                        else
                            g.DrawString(text, font, b, a.X, a.Y - font.Height, center);
                    }
                }
            }
        }

        private void PaintTable(Graphics g, ChartLayout l)
        {
            var t = PeAnnotation.Table;
            if (l.ColumnLefts == null)
                return;
            var whole = new Rectangle(l.ColumnLefts[0], l.TableTop, l.ColumnLefts[t.Columns] - l.ColumnLefts[0], t.Rows * l.RowHeight);
            if (t.BackColor.A > 0)
                using (var b = new SolidBrush(t.BackColor))
                    g.FillRectangle(b, whole);
            using (var pen = new Pen(Color.FromArgb(90, t.ForeColor)))
            {
                g.DrawRectangle(pen, whole);
                if (t.HeaderRows > 0 && t.HeaderRows < t.Rows)
                    g.DrawLine(pen, whole.Left, whole.Top + t.HeaderRows * l.RowHeight, whole.Right, whole.Top + t.HeaderRows * l.RowHeight);
            }
            var format = new StringFormat { LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoWrap, Trimming = StringTrimming.None };
            for (int r = 0; r < t.Rows; r++)
            {
                for (int c = 0; c < t.Columns; c++)
                {
                    Rectangle cell = l.Cell(r, c);
                    Color color = Or(t.Color[r, c], t.ForeColor);
                    int midY = cell.Top + cell.Height / 2, midX = cell.Left + cell.Width / 2;
                    switch (t.Type[r, c])
                    {
                        case LegendAnnotationType.lsLineSample:
                            using (var pen = new Pen(color, 3))
                                g.DrawLine(pen, cell.Left + 3, midY, cell.Right - 3, midY);
                            break;
                        case LegendAnnotationType.asHotSpotArrow:
                            using (var b = new SolidBrush(color))
                                g.FillPolygon(b, new[] { new Point(midX - 4, midY - 2), new Point(midX + 4, midY - 2), new Point(midX, midY + 3) });
                            break;
                        case LegendAnnotationType.LargeCross:
                            using (var pen = new Pen(color, 2))
                            {
                                g.DrawLine(pen, midX - 4, midY - 4, midX + 4, midY + 4);
                                g.DrawLine(pen, midX - 4, midY + 4, midX + 4, midY - 4);
                            }
                            break;
                    }
                    string text = t.Text[r, c];
                    if (string.IsNullOrEmpty(text))
                        continue;
                    var style = (t.Bold[r, c] ? FontStyle.Bold : 0) | (t.Italic[r, c] ? FontStyle.Italic : 0)
                        | (t.Underline[r, c] ? FontStyle.Underline : 0);
                    var just = t.Justification[r, c];
                    format.Alignment = just == TAJustification.TAJustificationRight ? StringAlignment.Far
                        : just == TAJustification.TAJustificationCenter ? StringAlignment.Center : StringAlignment.Near;
                    using (var b = new SolidBrush(color))
                        g.DrawString(text, GetFont(t.Fonts[r, c], l.TableFont.Size, style), b, new RectangleF(cell.X + 2, cell.Y, cell.Width - 4, cell.Height), format);
                }
            }
            format.Dispose();
        }

        #endregion
    }
}
