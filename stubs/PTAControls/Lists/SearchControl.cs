// Stand-in for the control library's search panel: a data model holding the engine's search results for a symbol, and the grid that shows them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AnalyzerInterface;

namespace PTAControls
{
    public delegate void CopyToTheoreticalDelegate(object sender, ISpread spread);

    /// <summary>One search result: a spread and the values found for it (e.g. max gain, probability).</summary>
    public class SpreadSearchResult
    {
        public SpreadSearchResult(ISpread spread, IEnumerable<NVP> values = null)
        {
            Spread = spread;
            Values = values == null ? new List<NVP>() : values.ToList();
        }

        public ISpread Spread { get; private set; }
        public List<NVP> Values { get; private set; }
    }

    /// <summary>What the search panel shows: the results of a search for a symbol. Whoever runs the search puts
    /// its results in with SetResults and the categories searched (e.g. market outlooks) with SetCategories; the
    /// panel reports the category the user picks (CategoryChanged), asks for a new search with SearchRequested and
    /// hands a chosen result out with CopyToTheoretical.</summary>
    public interface ISearchControlDataModel
    {
        IList<SpreadSearchResult> Results { get; }
        /// <summary>The category searched; setting another raises CategoryChanged.</summary>
        string SelectedCategory { get; set; }
        void SetCategories(IEnumerable<string> categories, string selected);
        void SetResults(string symbol, IEnumerable<SpreadSearchResult> results);
        /// <summary>Raises CopyToTheoretical with the spread.</summary>
        void CopyToTheoreticalPositions(ISpread spread);
        /// <summary>Asks for a new search (the panel's Search button), with the symbol shown.</summary>
        void RequestSearch();
        event EventHandler CategoryChanged;
        event EventHandler SearchRequested;
        event CopyToTheoreticalDelegate CopyToTheoretical;
    }

    public class SearchControlDataModel : ISearchControlDataModel
    {
        private readonly List<SpreadSearchResult> _results = new List<SpreadSearchResult>();
        private readonly List<string> _categories = new List<string>();
        private string _category;

        public string Symbol { get; private set; }

        public IList<SpreadSearchResult> Results
        {
            get { return _results.AsReadOnly(); }
        }

        public IList<string> Categories
        {
            get { return _categories.AsReadOnly(); }
        }

        public string SelectedCategory
        {
            get { return _category; }
            set
            {
                if (_category == value)
                    return;
                _category = value;
                Raise(CategoryChanged);
            }
        }

        public void SetCategories(IEnumerable<string> categories, string selected)
        {
            _categories.Clear();
            if (categories != null)
                _categories.AddRange(categories);
            _category = selected;
            Raise(CategoriesChanged);
        }

        public void SetResults(string symbol, IEnumerable<SpreadSearchResult> results)
        {
            Symbol = symbol;
            _results.Clear();
            if (results != null)
                _results.AddRange(results.Where(r => r != null && r.Spread != null));
            Raise(ResultsChanged);
        }

        public void CopyToTheoreticalPositions(ISpread spread)
        {
            var handler = CopyToTheoretical;
            if (spread != null && handler != null)
                handler(this, spread);
        }

        public void RequestSearch()
        {
            Raise(SearchRequested);
        }

        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler ResultsChanged;
        public event EventHandler CategoriesChanged;
        public event EventHandler CategoryChanged;
        public event EventHandler SearchRequested;
        public event CopyToTheoreticalDelegate CopyToTheoretical;
    }
}

namespace PTAControls.Controls.SearchControl
{
    /// <summary>The search results of the data model: one row per spread with its values; double-click or the menu
    /// copies a spread to the theoretical positions.</summary>
    public class SearchControl : UserControl
    {
        private readonly DataGridView _grid;
        private readonly Label _title;
        private readonly ComboBox _category;
        private readonly GridLayout _layout;
        private readonly SearchControlDataModel _model = new SearchControlDataModel();

        public SearchControl()
        {
            _grid = ListsUi.NewGrid();
            _grid.MultiSelect = false;
            _grid.ReadOnly = true;
            ListsUi.AddText(_grid, "Description", "Spread", 260);
            ListsUi.AddText(_grid, "Side", "Side", 50);
            ListsUi.AddText(_grid, "Bid", "Bid", 60).DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            ListsUi.AddText(_grid, "Ask", "Ask", 60).DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            _grid.CellDoubleClick += (s, e) =>
            {
                if (e.RowIndex >= 0)
                    CopySelected();
            };
            var menu = new ContextMenuStrip();
            ListsUi.AddItem(menu, "Copy to Theoretical Positions", CopySelected);
            ListsUi.AddItem(menu, "Search Again", () => _model.RequestSearch());
            _grid.ContextMenuStrip = menu;
            ListsUi.SelectRowOnRightClick(_grid);
            _layout = new GridLayout(_grid);
            _layout.CaptureDefault();

            _title = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Text = "No search results" };
            var search = new Button { Text = "Search", Dock = DockStyle.Right, Width = 70 };
            search.Click += (s, e) => _model.RequestSearch();
            var copy = new Button { Text = "Analyze", Dock = DockStyle.Right, Width = 70 };
            copy.Click += (s, e) => CopySelected();
            _category = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Left, Width = 120, Visible = false };
            _category.SelectedIndexChanged += (s, e) =>
            {
                if (_category.SelectedIndex >= 0)
                    _model.SelectedCategory = (string)_category.SelectedItem;
            };
            var top = new Panel { Dock = DockStyle.Top, Height = 26 };
            top.Controls.Add(_title);
            top.Controls.Add(_category);
            top.Controls.Add(copy);
            top.Controls.Add(search);
            Controls.Add(_grid);
            Controls.Add(top);

            _model.ResultsChanged += (s, e) => ListsUi.OnUi(this, ShowResults);
            _model.CategoriesChanged += (s, e) => ListsUi.OnUi(this, () =>
            {
                _category.Items.Clear();
                _category.Items.AddRange(_model.Categories.Cast<object>().ToArray());
                _category.SelectedItem = _model.SelectedCategory;
                _category.Visible = _category.Items.Count > 0;
            });
        }

        public ISearchControlDataModel DataModel
        {
            get { return _model; }
        }

        public IntPtr AppWindowHandle { get; set; }

        /// <summary>The result of the selected row, or null.</summary>
        public SpreadSearchResult SelectedResult
        {
            get { return _grid.CurrentRow == null ? null : _grid.CurrentRow.Tag as SpreadSearchResult; }
        }

        private void CopySelected()
        {
            var result = SelectedResult;
            if (result != null)
                _model.CopyToTheoreticalPositions(result.Spread);
        }

        private void ShowResults()
        {
            var results = _model.Results;
            foreach (var nvp in results.SelectMany(r => r.Values))
            {
                string name = CalculatorColumns.Prefix + nvp.Field;
                if (!string.IsNullOrEmpty(nvp.Field) && !_grid.Columns.Contains(name))
                    ListsUi.AddText(_grid, name, Regex.Replace(nvp.Field, "(?<=[a-z])(?=[A-Z])", " "), 70).DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            }
            _grid.Rows.Clear();
            foreach (var r in results)
            {
                var row = _grid.Rows[_grid.Rows.Add()];
                row.Tag = r;
                row.Cells["Description"].Value = SpreadHelper.GetDescription(r.Spread);
                row.Cells["Side"].Value = SpreadHelper.GetSpreadSide(r.Spread).ToString();
                var f = FormattersFactory.GetPriceFormatterCR(r.Spread);
                double? bid = SpreadHelper.GetBid(r.Spread), ask = SpreadHelper.GetAsk(r.Spread);
                row.Cells["Bid"].Value = bid.HasValue ? f.FormatPrice(bid.Value) : "";
                row.Cells["Ask"].Value = ask.HasValue ? f.FormatPrice(ask.Value) : "";
                foreach (var nvp in r.Values.Where(v => !string.IsNullOrEmpty(v.Field)))
                {
                    var cell = row.Cells[CalculatorColumns.Prefix + nvp.Field];
                    cell.Value = nvp.ToString();
                    if (nvp.UseForeColor)
                        cell.Style.ForeColor = nvp.ForeColor;
                }
            }
            _title.Text = string.IsNullOrEmpty(_model.Symbol) ? "No search results"
                : string.Format("{0}: {1} result(s)", _model.Symbol, results.Count);
        }

        public void SaveLayout(string file)
        {
            _layout.Save(file);
        }

        public void RestoreLayout(string file)
        {
            _layout.Restore(file);
        }

        public void RestoreDefaultLayout()
        {
            _layout.RestoreDefault();
        }
    }
}
