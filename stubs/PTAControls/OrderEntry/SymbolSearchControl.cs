// Stand-in for the control library's symbol search: type a symbol, list the matching instruments through the options filter, pick one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using AnalyzerInterface;

namespace PTAControls.Controls.SymbolSearchControl
{
    /// <summary>Finds loaded instruments whose symbol, underlying or description matches a text (the engine).</summary>
    public interface ISymbolSearchProvider
    {
        IEnumerable<IInstrument> Search(string text);
    }

    public delegate void SymbolSelectedEventHandler(object sender, string symbol);

    /// <summary>Which options the search lists; kept as the default when SetAsDefault is on (saved through ToStream).</summary>
    public class OptionsFilterSettings
    {
        private const string Header = "OFS1";

        public OptionsFilterSettings()
        {
            ShowCalls = true;
            ShowPuts = true;
            MaxDaysToExpiration = 365;
        }

        public bool SetAsDefault { get; set; }
        public bool ShowCalls { get; set; }
        public bool ShowPuts { get; set; }
        public int MinDaysToExpiration { get; set; }
        public int MaxDaysToExpiration { get; set; }
        /// <summary>Largest distance of the strike from the underlying's last price, in percent (0: any).</summary>
        public double MaxStrikeDistancePercent { get; set; }

        /// <summary>Whether the instrument passes (anything but an option always does).</summary>
        public bool Accepts(IInstrument inst)
        {
            if (!InstrumentHelper.IsOption(inst))
                return true;
            OptionType type = inst.OptType.Value;
            if ((type == OptionType.Call && !ShowCalls) || (type == OptionType.Put && !ShowPuts))
                return false;
            double days = (inst.Expiration.Value.Date - DateTime.Today).TotalDays;
            if (days < MinDaysToExpiration || (MaxDaysToExpiration > 0 && days > MaxDaysToExpiration))
                return false;
            IInstrument und = inst.Underlying;
            if (MaxStrikeDistancePercent > 0 && und != null && !und.Last.Empty && und.Last.Value > 0)
                return Math.Abs(inst.Strike.Value - und.Last.Value) / und.Last.Value * 100 <= MaxStrikeDistancePercent;
            return true;
        }

        public bool ToStream(Stream stream)
        {
            using (var w = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                w.Write(Header);
                w.Write(SetAsDefault);
                w.Write(ShowCalls);
                w.Write(ShowPuts);
                w.Write(MinDaysToExpiration);
                w.Write(MaxDaysToExpiration);
                w.Write(MaxStrikeDistancePercent);
            }
            return true;
        }

        /// <summary>Reads what ToStream wrote (bytes after it are ignored); false, with nothing changed, for other data.</summary>
        public bool FromStream(Stream stream)
        {
            try
            {
                using (var r = new BinaryReader(stream, Encoding.UTF8, true))
                {
                    if (r.ReadString() != Header)
                        return false;
                    bool asDefault = r.ReadBoolean(), calls = r.ReadBoolean(), puts = r.ReadBoolean();
                    int minDays = r.ReadInt32(), maxDays = r.ReadInt32();
                    double distance = r.ReadDouble();
                    SetAsDefault = asDefault;
                    ShowCalls = calls;
                    ShowPuts = puts;
                    MinDaysToExpiration = minDays;
                    MaxDaysToExpiration = maxDays;
                    MaxStrikeDistancePercent = distance;
                    return true;
                }
            }
            catch (Exception ex) when (ex is EndOfStreamException || ex is IOException || ex is FormatException)
            {
                return false;
            }
        }
    }

    /// <summary>A text box (Enter searches), the options filter, and the matching symbols; a double click or Enter on a
    /// result raises SymbolSelected.</summary>
    public class SymbolSearchControl : UserControl
    {
        private readonly TextBox _text = new TextBox { Width = 120 };
        private readonly CheckBox _calls = new CheckBox { Text = "Calls", AutoSize = true };
        private readonly CheckBox _puts = new CheckBox { Text = "Puts", AutoSize = true };
        private readonly NumericUpDown _minDays = new NumericUpDown { Maximum = 5000, Width = 55 };
        private readonly NumericUpDown _maxDays = new NumericUpDown { Maximum = 5000, Width = 55 };
        private readonly NumericUpDown _distance = new NumericUpDown { Maximum = 1000, Width = 55 };
        private readonly CheckBox _asDefault = new CheckBox { Text = "Set as default", AutoSize = true };
        private readonly ListBox _results = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private bool _loading;

        public SymbolSearchControl()
        {
            OptionsFilterSettings = new OptionsFilterSettings();
            var search = new Button { Text = "Search", AutoSize = true };
            var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            top.Controls.AddRange(new Control[] { _text, search, _calls, _puts, new Label { Text = "Days", AutoSize = true },
                _minDays, new Label { Text = "to", AutoSize = true }, _maxDays, new Label { Text = "Strike ±%", AutoSize = true },
                _distance, _asDefault });
            foreach (Control c in top.Controls)
                if (c is Label)
                    c.Margin = new Padding(3, 6, 0, 0);
            Controls.Add(_results);
            Controls.Add(top);
            Size = new System.Drawing.Size(560, 240);

            search.Click += (s, e) => RunSearch();
            _text.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    RunSearch();
                    e.SuppressKeyPress = true;
                }
            };
            _results.DoubleClick += (s, e) => SelectCurrent();
            _results.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    SelectCurrent();
            };
            foreach (var c in new Control[] { _calls, _puts, _minDays, _maxDays, _distance, _asDefault })
            {
                var check = c as CheckBox;
                if (check != null)
                    check.CheckedChanged += (s, e) => FilterEdited();
                else
                    ((NumericUpDown)c).ValueChanged += (s, e) => FilterEdited();
            }
            ShowFilter();
        }

        public ISymbolSearchProvider SearchProvider { get; set; }

        public OptionsFilterSettings OptionsFilterSettings { get; private set; }

        public event SymbolSelectedEventHandler SymbolSelected;

        /// <summary>Lists the instruments that match the text and pass the options filter.</summary>
        public void Search(string text)
        {
            _text.Text = text;
            RunSearch();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                ShowFilter();
        }

        private void RunSearch()
        {
            _results.Items.Clear();
            string text = _text.Text.Trim();
            if (SearchProvider == null || text.Length == 0)
                return;
            foreach (var inst in SearchProvider.Search(text).Where(OptionsFilterSettings.Accepts))
                _results.Items.Add(inst.Symbol.Value);
            if (_results.Items.Count > 0)
                _results.SelectedIndex = 0;
        }

        private void SelectCurrent()
        {
            if (_results.SelectedItem != null)
                SymbolSelected?.Invoke(this, _results.SelectedItem.ToString());
        }

        private void ShowFilter()
        {
            var f = OptionsFilterSettings;
            _loading = true;
            _calls.Checked = f.ShowCalls;
            _puts.Checked = f.ShowPuts;
            _minDays.Value = Math.Max(0, Math.Min(5000, f.MinDaysToExpiration));
            _maxDays.Value = Math.Max(0, Math.Min(5000, f.MaxDaysToExpiration));
            _distance.Value = (decimal)Math.Max(0, Math.Min(1000, f.MaxStrikeDistancePercent));
            _asDefault.Checked = f.SetAsDefault;
            _loading = false;
        }

        private void FilterEdited()
        {
            if (_loading)
                return;
            var f = OptionsFilterSettings;
            f.ShowCalls = _calls.Checked;
            f.ShowPuts = _puts.Checked;
            f.MinDaysToExpiration = (int)_minDays.Value;
            f.MaxDaysToExpiration = (int)_maxDays.Value;
            f.MaxStrikeDistancePercent = (double)_distance.Value;
            f.SetAsDefault = _asDefault.Checked;
            RunSearch();
        }
    }
}
