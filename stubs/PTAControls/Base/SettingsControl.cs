// Stand-in for the control library's settings panel: a grid of the settings row's values, each edit written to the row and reported.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AnalyzerInterface;
using OXDoc;

namespace PTAControls.Controls.SettingsControl
{
    public delegate void SettingsChangedEventHandler(object sender, DataColumn col);
    public delegate void HelpEventHandler();

    public class SettingsControl : UserControl
    {
        private readonly DataGridView _grid = new DataGridView();
        private readonly Button _btnHelp = new Button();
        private readonly Dictionary<string, DataGridViewRow> _gridRows = new Dictionary<string, DataGridViewRow>();
        private readonly List<string> _equityAccounts = new List<string>();
        private readonly List<string> _futuresAccounts = new List<string>();
        private int _bulkLoad;
        private bool _valueChanges;
        private bool _updatingGrid;
        private OXDataSet _oxDataSet;

        public SettingsControl()
        {
            DataSet = new SettingsDataSet();
            DataSet.Settings.AddSettingsRow(DataSet.Settings.NewSettingsRow());
            DataSet.Settings.ColumnChanging += (s, e) => _valueChanges = !Equals(e.Row[e.Column], e.ProposedValue ?? DBNull.Value);
            DataSet.Settings.ColumnChanged += Settings_ColumnChanged;

            _btnHelp.Text = "Help";
            _btnHelp.Dock = DockStyle.Bottom;
            _btnHelp.Click += (s, e) => OnHelp?.Invoke();
            _grid.Dock = DockStyle.Fill;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.AllowUserToResizeRows = false;
            _grid.RowHeadersVisible = false;
            _grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _grid.EditMode = DataGridViewEditMode.EditOnEnter;
            _grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Setting", HeaderText = "Setting", ReadOnly = true, FillWeight = 60 });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { Name = "Value", HeaderText = "Value", FillWeight = 40 });
            _grid.CurrentCellDirtyStateChanged += (s, e) =>
            {
                if (_grid.CurrentCell is DataGridViewCheckBoxCell || _grid.CurrentCell is DataGridViewComboBoxCell)
                {
                    _grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            };
            // A click on a check box takes effect at once, not when the cell is left.
            _grid.CellContentClick += (s, e) =>
            {
                if (_grid.CurrentCell is DataGridViewCheckBoxCell)
                {
                    _grid.EndEdit();
                }
            };
            _grid.CellValueChanged += Grid_CellValueChanged;
            _grid.CellDoubleClick += Grid_CellDoubleClick;
            _grid.DataError += (s, e) => e.ThrowException = false;
            Controls.Add(_grid);
            Controls.Add(_btnHelp);
            BuildGrid();
        }

        /// <summary>Raised with the column whose value changed (whoever changed it); null after a whole load.</summary>
        public event SettingsChangedEventHandler SettingsChanged;

        /// <summary>Raised by the Help button.</summary>
        public event HelpEventHandler OnHelp;

        public SettingsDataSet DataSet { get; }

        private SettingsDataSet.SettingsRow Row
        {
            get { return DataSet.Settings[0]; }
        }

        /// <summary>Reads the settings file into the row (same row object, so bindings stay); settings missing in the
        /// file, or in a file that cannot be read, keep their defaults.</summary>
        public void LoadSettings(string fileName)
        {
            var file = new SettingsDataSet();
            try
            {
                file.ReadXml(fileName);
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception reading settings file " + fileName, ex);
            }
            if (file.Settings.Count == 0)
            {
                return;
            }
            CopyToRow(col => file.Settings[0].IsNull(col.ColumnName) ? col.DefaultValue : file.Settings[0][col.ColumnName]);
        }

        public void SaveSettings(string fileName)
        {
            string folder = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            DataSet.WriteXml(fileName);
        }

        /// <summary>Every setting back to its default.</summary>
        public void LoadDefaultSettings()
        {
            CopyToRow(col => col.DefaultValue);
        }

        /// <summary>The trading accounts become the choices of the account settings; an unset account takes the first one of its kind.</summary>
        public void InitRealtimeData(OXDataSet dataSet)
        {
            if (_oxDataSet != null)
            {
                _oxDataSet.Accounts.RowChanged -= Accounts_RowChanged;
            }
            _oxDataSet = dataSet;
            if (_oxDataSet != null)
            {
                _oxDataSet.Accounts.RowChanged += Accounts_RowChanged;
            }
            ReadAccounts();
        }

        /// <summary>Shows the row's current values again.</summary>
        public override void Refresh()
        {
            foreach (string name in _gridRows.Keys.ToList())
            {
                ShowValue(name);
            }
            base.Refresh();
        }

        private void Accounts_RowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(ReadAccounts));
            }
            else
            {
                ReadAccounts();
            }
        }

        private void ReadAccounts()
        {
            _equityAccounts.Clear();
            _futuresAccounts.Clear();
            if (_oxDataSet != null)
            {
                foreach (OXDataSet.AccountsRow a in _oxDataSet.Accounts.Where(r => r.RowState != DataRowState.Deleted))
                {
                    bool future = string.Equals(a.AC_Type, InstrumentType.Future.ToString(), StringComparison.OrdinalIgnoreCase);
                    (future ? _futuresAccounts : _equityAccounts).Add(a.AC_Account);
                }
            }
            BuildGrid();
            FillUnsetAccounts();
        }

        private void FillUnsetAccounts()
        {
            if (string.IsNullOrEmpty(Row.OrderEntryAccount) && _equityAccounts.Count > 0)
            {
                Row.OrderEntryAccount = _equityAccounts[0];
            }
            if (string.IsNullOrEmpty(Row.FuturesOrderEntryAccount) && _futuresAccounts.Count > 0)
            {
                Row.FuturesOrderEntryAccount = _futuresAccounts[0];
            }
        }

        private void CopyToRow(Func<DataColumn, object> valueOf)
        {
            _bulkLoad++;
            try
            {
                foreach (DataColumn col in DataSet.Settings.Columns)
                {
                    Row[col] = valueOf(col) ?? DBNull.Value;
                }
            }
            finally
            {
                _bulkLoad--;
            }
            Refresh();
            foreach (DataColumn col in DataSet.Settings.Columns)
            {
                Row.RaisePropertyChanged(col.ColumnName);
            }
            SettingsChanged?.Invoke(this, null);
            FillUnsetAccounts();
        }

        private void Settings_ColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            if (_bulkLoad > 0 || !_valueChanges)
            {
                return;
            }
            ShowValue(e.Column.ColumnName);
            ((SettingsDataSet.SettingsRow)e.Row).RaisePropertyChanged(e.Column.ColumnName);
            SettingsChanged?.Invoke(this, e.Column);
        }

        // ---- the grid: one line per shown setting, grouped by category ----

        private void BuildGrid()
        {
            _updatingGrid = true;
            _grid.Rows.Clear();
            _gridRows.Clear();
            foreach (var group in SettingsDataSet.Infos.Where(i => i.Caption != null).GroupBy(i => i.Category))
            {
                int header = _grid.Rows.Add(group.Key, "");
                _grid.Rows[header].ReadOnly = true;
                _grid.Rows[header].DefaultCellStyle.Font = new Font(_grid.Font, FontStyle.Bold);
                _grid.Rows[header].DefaultCellStyle.BackColor = SystemColors.Control;
                foreach (SettingInfo info in group)
                {
                    int index = _grid.Rows.Add("   " + info.Caption, "");
                    DataGridViewRow gridRow = _grid.Rows[index];
                    gridRow.Tag = info;
                    gridRow.Cells[1] = CreateCell(info);
                    gridRow.Cells[1].ReadOnly = info.Choices == "Color" || info.Name == "InterestRateAutoValue";
                    _gridRows[info.Name] = gridRow;
                }
            }
            _updatingGrid = false;
            Refresh();
        }

        private DataGridViewCell CreateCell(SettingInfo info)
        {
            if (info.Type == typeof(bool))
            {
                return new DataGridViewCheckBoxCell();
            }
            List<KeyValuePair<object, string>> choices = GetChoices(info);
            if (choices == null)
            {
                return new DataGridViewTextBoxCell();
            }
            var cell = new DataGridViewComboBoxCell { FlatStyle = FlatStyle.Flat };
            cell.Items.AddRange(choices.Select(c => (object)c.Value).ToArray());
            return cell;
        }

        /// <summary>The values the setting may take with their texts: an enum's values (as ints), or the accounts.</summary>
        private List<KeyValuePair<object, string>> GetChoices(SettingInfo info)
        {
            if (info.Choices == "Accounts")
            {
                var accounts = info.Name == "FuturesOrderEntryAccount" ? _futuresAccounts : _equityAccounts;
                var list = new List<KeyValuePair<object, string>> { new KeyValuePair<object, string>("", "") };
                list.AddRange(accounts.Select(a => new KeyValuePair<object, string>(a, a)));
                string current = Row[info.Name] as string;
                if (!string.IsNullOrEmpty(current) && !accounts.Contains(current))
                {
                    list.Add(new KeyValuePair<object, string>(current, current));
                }
                return list;
            }
            Type enumType = info.Choices == null ? null : typeof(SettingsDataSet).Assembly.GetType(info.Choices);
            if (enumType == null || !enumType.IsEnum)
            {
                return null;
            }
            return Enum.GetValues(enumType).Cast<Enum>().Distinct()
                .Select(v => new KeyValuePair<object, string>(Convert.ToInt32(v), v.GetDescription())).ToList();
        }

        private void ShowValue(string name)
        {
            DataGridViewRow gridRow;
            if (!_gridRows.TryGetValue(name, out gridRow))
            {
                return;
            }
            var info = (SettingInfo)gridRow.Tag;
            object v = Row[name];
            DataGridViewCell cell = gridRow.Cells[1];
            _updatingGrid = true;
            try
            {
                if (info.Choices == "Color")
                {
                    Color c = v is int ? Color.FromArgb((int)v) : Color.Empty;
                    cell.Style.BackColor = c;
                    cell.Style.SelectionBackColor = c;
                    cell.Value = "";
                }
                else if (cell is DataGridViewComboBoxCell)
                {
                    // The combo shows the choices' texts; the cell holds the text of the row's value.
                    var combo = (DataGridViewComboBoxCell)cell;
                    List<KeyValuePair<object, string>> choices = GetChoices(info);
                    if (info.Choices == "Accounts")
                    {
                        combo.Items.Clear();
                        combo.Items.AddRange(choices.Select(c => (object)c.Value).ToArray());
                    }
                    cell.Value = choices.Where(c => Equals(c.Key, v)).Select(c => c.Value).FirstOrDefault();
                }
                else if (v is double)
                {
                    cell.Value = ((double)v).ToString(CultureInfo.CurrentCulture);
                }
                else
                {
                    cell.Value = v == DBNull.Value ? null : v;
                }
            }
            finally
            {
                _updatingGrid = false;
            }
        }

        private void Grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (_updatingGrid || e.RowIndex < 0 || e.ColumnIndex != 1)
            {
                return;
            }
            var info = _grid.Rows[e.RowIndex].Tag as SettingInfo;
            if (info == null)
            {
                return;
            }
            object value = _grid.Rows[e.RowIndex].Cells[1].Value;
            try
            {
                if (value == null || value == DBNull.Value)
                {
                    Row[info.Name] = info.Type == typeof(string) ? (object)"" : Row[info.Name];
                }
                else if (_grid.Rows[e.RowIndex].Cells[1] is DataGridViewComboBoxCell)
                {
                    Row[info.Name] = GetChoices(info).First(c => c.Value == value.ToString()).Key;
                }
                else if (info.Type == typeof(string))
                {
                    Row[info.Name] = value.ToString();
                }
                else
                {
                    Row[info.Name] = Convert.ChangeType(value is string ? ((string)value).Trim() : value, info.Type, CultureInfo.CurrentCulture);
                }
            }
            catch (Exception)
            {
                // A value that doesn't parse is dropped: the cell shows the setting again.
            }
            if (IsHandleCreated)
            {
                BeginInvoke(new MethodInvoker(() => ShowValue(info.Name)));
            }
            else
            {
                ShowValue(info.Name);
            }
        }

        private void Grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            var info = _grid.Rows[e.RowIndex].Tag as SettingInfo;
            if (info == null || info.Choices != "Color")
            {
                return;
            }
            using (var dialog = new ColorDialog { Color = Color.FromArgb((int)Row[info.Name]), FullOpen = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Row[info.Name] = dialog.Color.ToArgb();
                }
            }
        }
    }
}
