// Stand-in for the control library's statistics controls: IV gauge, IV percentile, IV per expiration and bar chart, drawn from what their providers give.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace AnalyzerInterface
{
    public delegate void OnDataDelegate(object sender);

    /// <summary>Option statistics of one symbol (IVs as fractions, 0.25 = 25%; IVPercentile 0..100), with change
    /// notification so that controls can bind to its properties.</summary>
    public interface IOptionsStatisticsCalculator : INotifyPropertyChanged
    {
        /// <summary>Where notifications are marshalled to (a control of the UI thread).</summary>
        ISynchronizeInvoke Synchronize { get; set; }
        double IV { get; }
        double IV52WkMin { get; }
        double IV52WkMax { get; }
        double IVMedian { get; }
        double IVPercentile { get; }
        double PutCallRatio { get; }
        double PutCallOpenInterestRatio { get; }
        long PutVolume { get; }
        long CallVolume { get; }
        long TotalContractsVolume { get; }
        long AverageContractsVolume { get; }
        long AveragePutVolume { get; }
        long AverageCallVolume { get; }
        long PutOpenInterest { get; }
        long CallOpenInterest { get; }
        /// <summary>The at-the-money IV of each expiration, earliest first.</summary>
        KeyValuePair<DateTime, double>[] GetIVPerExpiration();
        /// <summary>Raised when the per-expiration IVs changed.</summary>
        event OnDataDelegate OnExpirationIV;
    }
}

namespace PTAControls.Controls.BarChartControl
{
    public enum ChartStyle
    {
        Line = 0,
        Bar,
        Candle,
    }

    /// <summary>One price bar.</summary>
    public class BarData
    {
        public DateTime Time { get; set; }
        public double Open { get; set; }
        public double High { get; set; }
        public double Low { get; set; }
        public double Close { get; set; }
        public long Volume { get; set; }
    }

    /// <summary>What a bar provider implements besides AnalyzerInterface.IBarChartProvider so that the chart can
    /// read its bars: the bars of the subscribed symbol, oldest first, and a change notification.</summary>
    public interface IBarDataSource
    {
        IList<BarData> GetBars();
        event EventHandler BarsChanged;
    }

    /// <summary>Price bars of the provider's subscribed symbol as a line, OHLC bars or candles.</summary>
    public class BarChartControl : UserControl
    {
        private AnalyzerInterface.IBarChartProvider _provider;
        private ChartStyle _style;

        public BarChartControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        [Browsable(false)]
        public AnalyzerInterface.IBarChartProvider BarProvider
        {
            get { return _provider; }
            set
            {
                var oldSource = _provider as IBarDataSource;
                if (oldSource != null)
                    oldSource.BarsChanged -= Source_BarsChanged;
                _provider = value;
                var source = _provider as IBarDataSource;
                if (source != null)
                    source.BarsChanged += Source_BarsChanged;
                Invalidate();
            }
        }

        public ChartStyle Style
        {
            get { return _style; }
            set { _style = value; Invalidate(); }
        }

        private void Source_BarsChanged(object sender, EventArgs e)
        {
            ListsUi.OnUi(this, Invalidate);
        }

        /// <summary>The bars drawn now (empty without a provider that gives bars).</summary>
        public IList<BarData> GetBars()
        {
            var source = _provider as IBarDataSource;
            return (source == null ? null : source.GetBars()) ?? new List<BarData>();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var bars = GetBars();
            Rectangle r = new Rectangle(4, 4, Width - 50, Height - 20);
            if (bars.Count == 0 || r.Width < 10 || r.Height < 10)
            {
                TextRenderer.DrawText(e.Graphics, "No data", Font, ClientRectangle, ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                return;
            }
            double lo = bars.Min(b => _style == ChartStyle.Line ? b.Close : b.Low);
            double hi = bars.Max(b => _style == ChartStyle.Line ? b.Close : b.High);
            if (hi - lo < 1e-9)
            {
                hi += 0.5;
                lo -= 0.5;
            }
            float step = (float)r.Width / bars.Count;
            Func<double, float> y = v => (float)(r.Bottom - (v - lo) / (hi - lo) * r.Height);
            Func<int, float> x = i => r.Left + step * (i + 0.5f);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var axis = new Pen(Color.Gray))
            using (var line = new Pen(ForeColor))
            using (var up = new SolidBrush(AnalyzerInterface.Constants.UpColor))
            using (var down = new SolidBrush(AnalyzerInterface.Constants.DownColor))
            {
                e.Graphics.DrawRectangle(axis, r);
                if (_style == ChartStyle.Line)
                {
                    if (bars.Count > 1)
                        e.Graphics.DrawLines(line, bars.Select((b, i) => new PointF(x(i), y(b.Close))).ToArray());
                }
                else
                {
                    for (int i = 0; i < bars.Count; i++)
                    {
                        var b = bars[i];
                        float cx = x(i);
                        e.Graphics.DrawLine(line, cx, y(b.High), cx, y(b.Low));
                        if (_style == ChartStyle.Bar)
                        {
                            e.Graphics.DrawLine(line, cx - step / 3, y(b.Open), cx, y(b.Open));
                            e.Graphics.DrawLine(line, cx, y(b.Close), cx + step / 3, y(b.Close));
                        }
                        else
                        {
                            float top = Math.Min(y(b.Open), y(b.Close));
                            float h = Math.Max(1f, Math.Abs(y(b.Open) - y(b.Close)));
                            e.Graphics.FillRectangle(b.Close >= b.Open ? up : down, cx - step / 3, top, Math.Max(1f, step * 2 / 3), h);
                        }
                    }
                }
                var c = CultureInfo.CurrentCulture;
                e.Graphics.DrawString(hi.ToString("0.00", c), Font, Brushes.Gray, r.Right + 2, r.Top);
                e.Graphics.DrawString(lo.ToString("0.00", c), Font, Brushes.Gray, r.Right + 2, r.Bottom - Font.Height);
                e.Graphics.DrawString(bars[0].Time.ToString("g", c), Font, Brushes.Gray, r.Left, r.Bottom + 2);
            }
        }
    }
}

namespace PTAControls.Controls.IVGaugeControl
{
    /// <summary>A half-dial from MinValue to MaxValue with a needle at IV and a tick at the median.</summary>
    public class IVGaugeControl : UserControl
    {
        private double _iv, _min, _max, _median;

        public IVGaugeControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public double IV { get { return _iv; } set { _iv = value; Invalidate(); } }
        public double MinValue { get { return _min; } set { _min = value; Invalidate(); } }
        public double MaxValue { get { return _max; } set { _max = value; Invalidate(); } }
        public double Median { get { return _median; } set { _median = value; Invalidate(); } }

        /// <summary>Back to no values (an empty dial).</summary>
        public void Reset()
        {
            _iv = _min = _max = _median = 0;
            Invalidate();
        }

        /// <summary>The needle's position on the dial, 0 (MinValue) to 1 (MaxValue).</summary>
        public double Fraction(double value)
        {
            if (_max <= _min)
                return 0;
            return Math.Max(0, Math.Min(1, (value - _min) / (_max - _min)));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int d = Math.Min(Width - 8, (Height - 24) * 2);
            if (d < 10)
                return;
            var arc = new Rectangle((Width - d) / 2, 4, d, d);
            PointF center = new PointF(arc.Left + d / 2f, arc.Top + d / 2f);
            Func<double, PointF> at = (f) =>
            {
                double a = Math.PI * (1 - f);
                return new PointF(center.X + (float)(Math.Cos(a) * d / 2), center.Y - (float)(Math.Sin(a) * d / 2));
            };
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var band = new Pen(Color.LightGray, 8))
            using (var needle = new Pen(ForeColor, 2))
            using (var median = new Pen(Color.SteelBlue, 2))
            {
                var inner = Rectangle.Inflate(arc, -4, -4);
                e.Graphics.DrawArc(band, inner, 180, 180);
                bool empty = _max <= _min;
                if (!empty)
                {
                    e.Graphics.DrawLine(median, center, at(Fraction(_median)));
                    e.Graphics.DrawLine(needle, center, at(Fraction(_iv)));
                }
                var c = CultureInfo.CurrentCulture;
                string text = empty && _iv == 0 ? "-" : _iv.ToString("P1", c);
                var lbl = new Rectangle(0, (int)center.Y + 2, Width, Font.Height + 2);
                TextRenderer.DrawText(e.Graphics, text, Font, lbl, ForeColor, TextFormatFlags.HorizontalCenter);
                if (!empty)
                {
                    e.Graphics.DrawString(_min.ToString("P0", c), Font, Brushes.Gray, arc.Left, center.Y + 2);
                    string mx = _max.ToString("P0", c);
                    e.Graphics.DrawString(mx, Font, Brushes.Gray, arc.Right - e.Graphics.MeasureString(mx, Font).Width, center.Y + 2);
                }
            }
        }
    }
}

namespace PTAControls.Controls.IVPerExpirationControl
{
    /// <summary>One column per expiration, its height the expiration's IV.</summary>
    public class IVPerExpirationChartControl : UserControl
    {
        private KeyValuePair<DateTime, double>[] _data = new KeyValuePair<DateTime, double>[0];

        public IVPerExpirationChartControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public KeyValuePair<DateTime, double>[] GraphData { get { return _data; } }

        public void SetGraphData(KeyValuePair<DateTime, double>[] data)
        {
            _data = (data ?? new KeyValuePair<DateTime, double>[0]).OrderBy(p => p.Key).ToArray();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var r = new Rectangle(4, Font.Height + 4, Width - 8, Height - 2 * Font.Height - 10);
            if (_data.Length == 0 || r.Height < 4)
            {
                TextRenderer.DrawText(e.Graphics, "No data", Font, ClientRectangle, ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                return;
            }
            double max = Math.Max(1e-9, _data.Max(p => p.Value));
            float w = (float)r.Width / _data.Length;
            var c = CultureInfo.CurrentCulture;
            using (var brush = new SolidBrush(Color.SteelBlue))
            {
                for (int i = 0; i < _data.Length; i++)
                {
                    float h = (float)(Math.Max(0, _data[i].Value) / max * r.Height);
                    var bar = new RectangleF(r.Left + i * w + w * 0.15f, r.Bottom - h, w * 0.7f, h);
                    e.Graphics.FillRectangle(brush, bar);
                    var top = new Rectangle((int)(r.Left + i * w), (int)bar.Top - Font.Height, (int)w, Font.Height);
                    TextRenderer.DrawText(e.Graphics, _data[i].Value.ToString("P0", c), Font, top, ForeColor, TextFormatFlags.HorizontalCenter);
                    var bottom = new Rectangle((int)(r.Left + i * w), r.Bottom + 2, (int)w, Font.Height);
                    TextRenderer.DrawText(e.Graphics, _data[i].Key.ToString("MMM dd", c), Font, bottom, Color.Gray, TextFormatFlags.HorizontalCenter);
                }
            }
        }
    }
}

namespace PTAControls
{
    /// <summary>A horizontal 0..100 scale with a marker at Value (the IV percentile).</summary>
    public class IVPercentileControl : UserControl
    {
        private double _value;

        public IVPercentileControl()
        {
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public double Value
        {
            get { return _value; }
            set { _value = Math.Max(0, Math.Min(100, value)); Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var r = new Rectangle(8, Height / 2 - 8, Width - 16, 16);
            if (r.Width < 4)
                return;
            using (var back = new LinearGradientBrush(r, AnalyzerInterface.Constants.UpColor, AnalyzerInterface.Constants.DownColor, 0f))
                e.Graphics.FillRectangle(back, r);
            float x = r.Left + (float)(_value / 100 * r.Width);
            using (var pen = new Pen(ForeColor, 3))
                e.Graphics.DrawLine(pen, x, r.Top - 6, x, r.Bottom + 6);
            var lbl = new Rectangle(0, r.Bottom + 8, Width, Font.Height + 2);
            TextRenderer.DrawText(e.Graphics, _value.ToString("0", CultureInfo.CurrentCulture), Font, lbl, ForeColor, TextFormatFlags.HorizontalCenter);
        }
    }
}
