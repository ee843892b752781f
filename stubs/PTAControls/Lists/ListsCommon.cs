// Stand-in for the control library's list plumbing: UI-thread marshalling, grid layout files and calculator value columns.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using AnalyzerInterface;
using MarketDataEngine;

namespace PTAControls.Controls
{
    internal static class ListsUi
    {
        /// <summary>Runs the action on the control's UI thread: at once when already there (unless deferred) or when
        /// the control has no window yet.</summary>
        public static void OnUi(Control control, Action action, bool deferred = false)
        {
            if (control.IsDisposed)
                return;
            if (control.IsHandleCreated && (control.InvokeRequired || deferred))
            {
                try
                {
                    control.BeginInvoke(action);
                }
                catch (InvalidOperationException)
                {
                }
                return;
            }
            action();
        }

        /// <summary>A read-only, full-row-select grid as the lists use it.</summary>
        public static DataGridView NewGrid()
        {
            var grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                AllowUserToOrderColumns = true,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoGenerateColumns = false,
                BackgroundColor = SystemColors.Window,
                BorderStyle = BorderStyle.None,
                EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2,
            };
            grid.DataError += (s, e) => e.ThrowException = false;
            return grid;
        }

        public static DataGridViewTextBoxColumn AddText(DataGridView grid, string name, string header, int width, bool readOnly = true)
        {
            var col = new DataGridViewTextBoxColumn { Name = name, HeaderText = header, Width = width, ReadOnly = readOnly, SortMode = DataGridViewColumnSortMode.NotSortable };
            grid.Columns.Add(col);
            return col;
        }

        public static ToolStripMenuItem AddItem(ContextMenuStrip menu, string text, Action action)
        {
            var item = new ToolStripMenuItem(text);
            item.Click += (s, e) => action();
            menu.Items.Add(item);
            return item;
        }

        /// <summary>The row under a right click becomes current (and selected when it was not) before the menu opens.</summary>
        public static void SelectRowOnRightClick(DataGridView grid)
        {
            grid.CellMouseDown += (s, e) =>
            {
                if (e.Button != MouseButtons.Right || e.RowIndex < 0)
                    return;
                var row = grid.Rows[e.RowIndex];
                if (!row.Selected)
                {
                    grid.ClearSelection();
                    row.Selected = true;
                }
                int col = e.ColumnIndex >= 0 ? e.ColumnIndex : grid.Columns.GetFirstColumn(DataGridViewElementStates.Visible).Index;
                if (grid.Columns[col].Visible)
                    grid.CurrentCell = row.Cells[col];
            };
        }
    }

    /// <summary>Runs an action once on the control's UI thread however often it is asked for before it runs (e.g. a
    /// reload after a burst of data set changes).</summary>
    internal class CoalescedAction
    {
        private readonly Control _control;
        private readonly Action _action;
        private bool _pending;

        public CoalescedAction(Control control, Action action)
        {
            _control = control;
            _action = action;
        }

        public void Schedule()
        {
            if (_pending)
                return;
            _pending = true;
            ListsUi.OnUi(_control, Run, true);
        }

        public void Run()
        {
            _pending = false;
            _action();
        }
    }

    /// <summary>Saves and restores a grid's column order, widths and visibility as XML.</summary>
    internal class GridLayout
    {
        private readonly DataGridView _grid;
        private XElement _default;

        public GridLayout(DataGridView grid)
        {
            _grid = grid;
        }

        /// <summary>Takes the current layout as the default (call once the columns are built).</summary>
        public void CaptureDefault()
        {
            _default = ToXml();
        }

        public XElement ToXml()
        {
            return new XElement("Layout", _grid.Columns.Cast<DataGridViewColumn>().Select(c =>
                new XElement("Column", new XAttribute("Name", c.Name), new XAttribute("Index", c.DisplayIndex),
                    new XAttribute("Width", c.Width), new XAttribute("Visible", c.Visible))));
        }

        public void FromXml(XElement layout)
        {
            var cols = layout.Elements("Column")
                .Select(e => new { Col = _grid.Columns[(string)e.Attribute("Name")], E = e })
                .Where(x => x.Col != null)
                .OrderBy(x => (int)x.E.Attribute("Index"))
                .ToList();
            foreach (var x in cols)
            {
                x.Col.Width = Math.Max(5, (int)x.E.Attribute("Width"));
                x.Col.Visible = (bool)x.E.Attribute("Visible");
            }
            for (int i = 0; i < cols.Count; i++)
                cols[i].Col.DisplayIndex = Math.Min((int)cols[i].E.Attribute("Index"), _grid.Columns.Count - 1);
        }

        public void Save(string file)
        {
            string dir = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            ToXml().Save(file);
        }

        public void Restore(string file)
        {
            FromXml(XElement.Load(file));
        }

        public void RestoreDefault()
        {
            if (_default != null)
                FromXml(_default);
        }
    }

    /// <summary>One grid column per handler of a spread calculator (header = Caption) and the values that its
    /// SpreadTick reports, kept per spread.</summary>
    internal class CalculatorColumns
    {
        public const string Prefix = "calc_";
        private readonly Control _owner;
        private readonly Dictionary<ISpread, Dictionary<string, NVP>> _values = new Dictionary<ISpread, Dictionary<string, NVP>>();
        private MarketDataSpreadCalculator _calc;

        public CalculatorColumns(Control owner)
        {
            _owner = owner;
        }

        /// <summary>Raised on the UI thread with the spread whose values arrived.</summary>
        public event Action<ISpread> ValuesChanged;

        public MarketDataSpreadCalculator Calculator
        {
            get { return _calc; }
            set
            {
                if (_calc != null)
                {
                    _calc.SpreadTick -= Calc_SpreadTick;
                    _calc.RemoveAllSpreads();
                }
                _calc = value;
                _values.Clear();
                if (_calc != null)
                    _calc.SpreadTick += Calc_SpreadTick;
            }
        }

        /// <summary>The handlers' field names and captions.</summary>
        public IEnumerable<KeyValuePair<string, string>> Fields
        {
            get
            {
                if (_calc == null || _calc.Handlers == null)
                    return Enumerable.Empty<KeyValuePair<string, string>>();
                return _calc.Handlers.ToList().Select(h => new KeyValuePair<string, string>(h.FieldName, h.Caption ?? h.FieldName));
            }
        }

        public void Add(ISpread spread)
        {
            if (_calc != null)
                _calc.AddSpread(spread);
        }

        public void Remove(ISpread spread)
        {
            _values.Remove(spread);
            if (_calc != null)
                _calc.RemoveSpread(spread);
        }

        public void Clear()
        {
            _values.Clear();
            if (_calc != null)
                _calc.RemoveAllSpreads();
        }

        public void Refresh()
        {
            if (_calc != null)
                _calc.Refresh(false);
        }

        /// <summary>Values the positions at the mid price (or not) and recomputes them.</summary>
        public void SetUseMidPoint(bool useMid)
        {
            if (_calc != null)
                _calc.UseMidPoint = useMid;
            Refresh();
        }

        public NVP Get(ISpread spread, string field)
        {
            Dictionary<string, NVP> values;
            NVP nvp;
            if (spread != null && _values.TryGetValue(spread, out values) && values.TryGetValue(field, out nvp))
                return nvp;
            return null;
        }

        private void Calc_SpreadTick(DataTickEventArgs e)
        {
            if (e == null || e.Spread == null)
                return;
            var copy = e.Values == null ? new List<NVP>() : e.Values.Where(v => v != null).ToList();
            ListsUi.OnUi(_owner, () =>
            {
                _values[e.Spread] = copy.GroupBy(v => v.Field ?? "").ToDictionary(g => g.Key, g => g.Last());
                var handler = ValuesChanged;
                if (handler != null)
                    handler(e.Spread);
            });
        }

        /// <summary>Adds the missing handler columns to the grid (after the existing ones).</summary>
        public static void EnsureColumns(DataGridView grid, params CalculatorColumns[] sources)
        {
            foreach (var source in sources)
            {
                foreach (var f in source.Fields)
                {
                    if (grid.Columns.Contains(Prefix + f.Key))
                        continue;
                    var col = ListsUi.AddText(grid, Prefix + f.Key, f.Value, 70);
                    col.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                }
            }
        }

        /// <summary>Writes the spread's values into the calculator columns of a grid row.</summary>
        public void Fill(DataGridViewRow row, ISpread spread)
        {
            foreach (DataGridViewColumn col in row.DataGridView.Columns)
            {
                if (!col.Name.StartsWith(Prefix, StringComparison.Ordinal))
                    continue;
                NVP nvp = Get(spread, col.Name.Substring(Prefix.Length));
                var cell = row.Cells[col.Index];
                cell.Value = nvp == null ? "" : nvp.ToString();
                cell.Style.ForeColor = nvp != null && nvp.UseForeColor ? nvp.ForeColor : Color.Empty;
            }
        }
    }

    internal static class ListsXml
    {
        public static string Str(XElement e, string name)
        {
            var a = e.Attribute(name);
            return a == null ? null : a.Value;
        }

        public static int Int(XElement e, string name, int def)
        {
            int v;
            return int.TryParse(Str(e, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
        }

        public static bool Bool(XElement e, string name, bool def)
        {
            bool v;
            return bool.TryParse(Str(e, name), out v) ? v : def;
        }
    }
}
