// Stand-in for the control library's title row properties dialog: what the chain's average volatility leaves out, and the strike proximities.
using System;
using System.Drawing;
using System.Windows.Forms;
using PTAControls.Controls.SettingsControl;

namespace PTAControls.Controls.SpreadsMtxControl
{
    /// <summary>Edits the settings row's three exclude flags and strikes below/above the money (500: all); OK writes
    /// them into DataSet.Settings[0].</summary>
    public class TitleRowPropertiesForm : Form
    {
        private readonly CheckBox _zeroBids = new CheckBox { Text = "Exclude options with zero bid prices", AutoSize = true };
        private readonly CheckBox _zeroOpenInterest = new CheckBox { Text = "Exclude options with zero open interest", AutoSize = true };
        private readonly CheckBox _outside = new CheckBox { Text = "Exclude options outside of the strike proximity", AutoSize = true };
        private readonly NumericUpDown _below = new NumericUpDown { Minimum = 0, Maximum = 500, Width = 70 };
        private readonly NumericUpDown _above = new NumericUpDown { Minimum = 0, Maximum = 500, Width = 70 };
        private SettingsDataSet _dataSet;

        public TitleRowPropertiesForm(string ptaFolder)
        {
            PTAFolder = ptaFolder;
            Text = "Title Row Properties";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(330, 205);
            Controls.Add(new Label { Text = "Average volatility of the title rows:", Location = new Point(10, 10), AutoSize = true });
            _zeroBids.Location = new Point(20, 32);
            _zeroOpenInterest.Location = new Point(20, 56);
            _outside.Location = new Point(20, 80);
            Controls.AddRange(new Control[] { _zeroBids, _zeroOpenInterest, _outside });
            Controls.Add(new Label { Text = "Strikes below the money (500: all):", Location = new Point(10, 113), AutoSize = true });
            Controls.Add(new Label { Text = "Strikes above the money (500: all):", Location = new Point(10, 140), AutoSize = true });
            _below.Location = new Point(245, 110);
            _above.Location = new Point(245, 137);
            Controls.Add(_below);
            Controls.Add(_above);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(160, 172), Size = new Size(75, 23) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(245, 172), Size = new Size(75, 23) };
            ok.Click += (s, e) => Apply();
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string PTAFolder { get; private set; }

        /// <summary>The settings whose first row the dialog shows and, on OK, changes.</summary>
        public SettingsDataSet DataSet
        {
            get { return _dataSet; }
            set
            {
                _dataSet = value;
                if (_dataSet == null || _dataSet.Settings.Count == 0)
                {
                    return;
                }
                var row = _dataSet.Settings[0];
                _zeroBids.Checked = row.ExcludeOptionsWithZeroBidPrices;
                _zeroOpenInterest.Checked = row.ExcludeOptionsWithZeroOpenInterest;
                _outside.Checked = row.ExcludeOptionsOutsideOfStrikeProximity;
                _below.Value = Math.Max(0, Math.Min(500, row.ProximityOnStrikesBelow));
                _above.Value = Math.Max(0, Math.Min(500, row.ProximityOnStrikesAbove));
            }
        }

        public bool ExcludeZeroBids
        {
            get { return _zeroBids.Checked; }
            set { _zeroBids.Checked = value; }
        }

        public bool ExcludeZeroOpenInterest
        {
            get { return _zeroOpenInterest.Checked; }
            set { _zeroOpenInterest.Checked = value; }
        }

        public bool ExcludeOutsideStrikeProximity
        {
            get { return _outside.Checked; }
            set { _outside.Checked = value; }
        }

        public int StrikesBelow
        {
            get { return (int)_below.Value; }
            set { _below.Value = Math.Max(0, Math.Min(500, value)); }
        }

        public int StrikesAbove
        {
            get { return (int)_above.Value; }
            set { _above.Value = Math.Max(0, Math.Min(500, value)); }
        }

        /// <summary>Writes the values into the settings row (what OK does).</summary>
        public void Apply()
        {
            if (_dataSet == null || _dataSet.Settings.Count == 0)
            {
                return;
            }
            var row = _dataSet.Settings[0];
            row.ExcludeOptionsWithZeroBidPrices = ExcludeZeroBids;
            row.ExcludeOptionsWithZeroOpenInterest = ExcludeZeroOpenInterest;
            row.ExcludeOptionsOutsideOfStrikeProximity = ExcludeOutsideStrikeProximity;
            row.ProximityOnStrikesBelow = StrikesBelow;
            row.ProximityOnStrikesAbove = StrikesAbove;
        }
    }
}
