// Stand-in for the control library's symbol lookup box: type a symbol and press Enter; recent symbols kept in a file.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AnalyzerInterface;

namespace SymbolLookup
{
    /// <summary>What the lookup asks the market data about a symbol (the program's model hands one in).</summary>
    public interface IMarketDataProvider
    {
        /// <summary>The symbol's instrument type (Unknown when the symbol is not known).</summary>
        InstrumentType GetInstrumentType(string symbol);
    }

    public class SymbolLookupControl : UserControl
    {
        /// <summary>The recent symbols, newest first; shared by bound lookups.</summary>
        private class MruList
        {
            public readonly List<string> Symbols = new List<string>();
            public event EventHandler Changed;

            public void RaiseChanged()
            {
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public class NewSymbolEventArgs : EventArgs
        {
            public NewSymbolEventArgs(string symbol, InstrumentType type)
            {
                Symbol = symbol;
                Type = type;
            }

            public string Symbol { get; private set; }
            public InstrumentType Type { get; private set; }
        }

        public delegate void NewSymbolDelegate(object sender, NewSymbolEventArgs e);

        private readonly ComboBox _box = new ComboBox();
        private MruList _mru = new MruList();
        private SymbolLookupControl _master;
        private string _caption = "";
        private string _nullValuePrompt = "";
        private int _maxMruSymbols = 10;
        private bool _showingPrompt;

        public SymbolLookupControl()
        {
            _box.Dock = DockStyle.Fill;
            _box.DropDownStyle = ComboBoxStyle.DropDown;
            _box.KeyDown += Box_KeyDown;
            _box.SelectionChangeCommitted += (s, e) =>
            {
                if (_box.SelectedItem != null)
                {
                    Commit(_box.SelectedItem.ToString());
                }
            };
            _box.Enter += (s, e) => HidePrompt();
            _box.Leave += (s, e) => ShowPrompt();
            Controls.Add(_box);
            Height = _box.PreferredHeight;
            _mru.Changed += Mru_Changed;
        }

        /// <summary>Raised when the user enters a symbol (Enter, or a pick from the recent symbols).</summary>
        public event NewSymbolDelegate NewSymbol;

        /// <summary>Raised when Caption changes (lets it be bound).</summary>
        public event EventHandler CaptionChanged;

        /// <summary>The symbol shown in the box.</summary>
        public string Caption
        {
            get { return _caption; }
            set
            {
                value = value ?? "";
                bool changed = value != _caption;
                _caption = value;
                _showingPrompt = false;
                _box.ForeColor = SystemColors.WindowText;
                _box.Text = value;
                ShowPrompt();
                if (changed)
                {
                    CaptionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IMarketDataProvider MarketDataProvider { get; set; }

        /// <summary>How many recent symbols are kept.</summary>
        public int MaxMruSymbols
        {
            get { return _maxMruSymbols; }
            set
            {
                _maxMruSymbols = Math.Max(0, value);
                if (Trim())
                {
                    _mru.RaiseChanged();
                    SaveSymbols();
                }
            }
        }

        /// <summary>The file the recent symbols are kept in.</summary>
        public string SymbolsFile { get; set; }

        /// <summary>Grey text shown while the box is empty.</summary>
        public string NullValuePrompt
        {
            get { return _nullValuePrompt; }
            set { _nullValuePrompt = value ?? ""; ShowPrompt(); }
        }

        public bool NullValuePromptShowForEmptyValue { get; set; }

        public string Password { get; set; }
        public string UserId { get; set; }

        /// <summary>The other lookup shares this one's recent symbols, symbols file and market data.</summary>
        public void BindData(SymbolLookupControl other)
        {
            if (other == null || other == this)
            {
                return;
            }
            other._mru.Changed -= other.Mru_Changed;
            other._mru = _mru;
            other._master = this;
            _mru.Changed += other.Mru_Changed;
            other.Mru_Changed(this, EventArgs.Empty);
        }

        /// <summary>Reads the recent symbols from SymbolsFile (none when it is missing or unreadable).</summary>
        public void LoadSymbols()
        {
            string file = SymbolsFile;
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return;
            }
            try
            {
                XDocument doc = XDocument.Load(file);
                SetSymbols(doc.Root.Elements("Symbol").Select(e => e.Value));
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception reading symbols file " + file, ex);
            }
        }

        /// <summary>The lookup's state for the settings: its recent symbols.</summary>
        public string GetState()
        {
            return string.Join(",", _mru.Symbols);
        }

        /// <summary>Restores a state that GetState gave; symbols already in the list keep their place.</summary>
        public void SetState(string state)
        {
            if (string.IsNullOrEmpty(state))
            {
                return;
            }
            SetSymbols(_mru.Symbols.Concat(state.Split(',')).ToList());
        }

        private void SetSymbols(IEnumerable<string> symbols)
        {
            List<string> list = symbols.Select(s => s.Trim().ToUpperInvariant()).Where(s => s.Length > 0).Distinct().ToList();
            _mru.Symbols.Clear();
            _mru.Symbols.AddRange(list);
            // Not cut to MaxMruSymbols here: the designer's size applies until the settings' size is set.
            _mru.RaiseChanged();
        }

        private bool Trim()
        {
            int max = (_master ?? this)._maxMruSymbols;
            if (_mru.Symbols.Count <= max)
            {
                return false;
            }
            _mru.Symbols.RemoveRange(max, _mru.Symbols.Count - max);
            return true;
        }

        private void SaveSymbols()
        {
            string file = (_master ?? this).SymbolsFile;
            if (string.IsNullOrEmpty(file))
            {
                return;
            }
            try
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(file));
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                new XDocument(new XElement("Symbols", _mru.Symbols.Select(s => new XElement("Symbol", s)))).Save(file);
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception saving symbols file " + file, ex);
            }
        }

        private void Box_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                Commit(_box.Text);
            }
            else if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                _box.Text = _caption;
            }
        }

        /// <summary>Takes the typed symbol: newest in the recent list (saved) when the market data knows it, shown as the
        /// caption, and reported with its type.</summary>
        private void Commit(string text)
        {
            string symbol = (text ?? "").Trim().ToUpperInvariant();
            if (symbol.Length == 0)
            {
                return;
            }
            IMarketDataProvider provider = MarketDataProvider ?? (_master != null ? _master.MarketDataProvider : null);
            InstrumentType type = provider != null ? provider.GetInstrumentType(symbol) : InstrumentType.Unknown;
            if (type != InstrumentType.Unknown)
            {
                _mru.Symbols.Remove(symbol);
                _mru.Symbols.Insert(0, symbol);
                Trim();
                _mru.RaiseChanged();
                SaveSymbols();
            }
            Caption = symbol;
            NewSymbol?.Invoke(this, new NewSymbolEventArgs(symbol, type));
        }

        private void Mru_Changed(object sender, EventArgs e)
        {
            string text = _box.Text;
            _box.BeginUpdate();
            _box.Items.Clear();
            _box.Items.AddRange(_mru.Symbols.Cast<object>().ToArray());
            _box.EndUpdate();
            _box.Text = text;
        }

        private void ShowPrompt()
        {
            if (_caption.Length == 0 && _nullValuePrompt.Length > 0 && NullValuePromptShowForEmptyValue && !_box.Focused)
            {
                _showingPrompt = true;
                _box.ForeColor = SystemColors.GrayText;
                _box.Text = _nullValuePrompt;
            }
        }

        private void HidePrompt()
        {
            if (_showingPrompt)
            {
                _showingPrompt = false;
                _box.ForeColor = SystemColors.WindowText;
                _box.Text = _caption;
            }
        }
    }
}
