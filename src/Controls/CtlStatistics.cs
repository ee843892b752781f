/*
 * Shows options statistics for a symbol by binding the IV gauge, the IV percentile control and the
 * vertical grid to an IOptionsStatisticsCalculator, and redrawing the IV-per-expiration chart
 * whenever that provider raises OnExpirationIV. Nothing is bound until StatisticsProvider gets a
 * non-null value. BarProvider and the resolution combo box together set the bar chart's resolution
 * in seconds, and SetSymbol moves the bar subscription to a new symbol. Grid header and value
 * cells share one alternating shade derived from the control's BackColor.
 */
using AnalyzerInterface;
using PTAControls.Controls.BarChartControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PTAnalyzer.Controls
{
    public partial class CtlStatistics : DevExpress.XtraEditors.XtraUserControl
    {
        private IOptionsStatisticsCalculator _dataProvider;
        private string _symbol;

        [Browsable(false)]
        public IOptionsStatisticsCalculator StatisticsProvider
        {
            get { return _dataProvider; }
            set
            {
                // A null value is ignored, so the current provider, its bindings and its handler
                // all stay in place.
                if (value == null) return;
                if (_dataProvider != null)
                    _dataProvider.OnExpirationIV -= new OnDataDelegate(_dataProvider_OnExpirationIV);
                _dataProvider = value;
                _dataProvider.Synchronize = this;
                BindStatisticsData();
                // The previous provider's handler was removed above, so each provider refreshes once.
                _dataProvider.OnExpirationIV += new OnDataDelegate(_dataProvider_OnExpirationIV);                
            }
        }

        /// <summary>
        /// Reads the whole IV-per-expiration array from the current provider rather than from
        /// sender and hands it to the chart in one call.
        /// </summary>
        private void _dataProvider_OnExpirationIV(object sender)
        {
            if (_dataProvider != null)
            {               
                KeyValuePair<DateTime, double>[] IVs = _dataProvider.GetIVPerExpiration();
                ivPerExpirationChartControl1.SetGraphData(IVs);
            }
        }


        [Browsable(false)]
        public AnalyzerInterface.IBarChartProvider BarProvider
        {
            get
            {
                return this.barChartControl1.BarProvider;
            }
            set
            {
                // Null is accepted here, unlike StatisticsProvider, but then no resolution is
                // pushed.
                this.barChartControl1.BarProvider = value;
                if (value != null)
                {
                    // Gives a newly attached provider the resolution shown in the combo box. If
                    // nothing is selected the index is -1, which maps to 60 seconds.
                    SetBarChartResolution(cbxChartResolution.SelectedIndex);
                }
            }
        }

        public CtlStatistics()
        {
            InitializeComponent();
            // The handler is attached after InitializeComponent, so the designer's initial
            // EditValue assignment never reaches it.
            cbxChartResolution.SelectedIndexChanged += CbxChartResolution_SelectedIndexChanged;
            ivGaugeControl1.Reset();
        }

        private void CbxChartResolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            DevExpress.XtraEditors.ComboBoxEdit cbx = sender as DevExpress.XtraEditors.ComboBoxEdit;
            SetBarChartResolution(cbx.SelectedIndex);
        }

        private void BindStatisticsData()
        {
            if (_dataProvider == null) return;

            // Clearing first matters on a provider change, because WinForms throws if the same
            // control property is bound twice.
            ivGaugeControl1.DataBindings.Clear();
            this.ivGaugeControl1.DataBindings.Add("IV", _dataProvider, "IV", true, DataSourceUpdateMode.OnPropertyChanged);
            this.ivGaugeControl1.DataBindings.Add("MinValue", _dataProvider, "IV52WkMin", true, DataSourceUpdateMode.OnPropertyChanged);
            this.ivGaugeControl1.DataBindings.Add("MaxValue", _dataProvider, "IV52WkMax", true, DataSourceUpdateMode.OnPropertyChanged);
            this.ivGaugeControl1.DataBindings.Add("Median", _dataProvider, "IVMedian", true, DataSourceUpdateMode.OnPropertyChanged);

            ivPercentileControl1.DataBindings.Clear();
            this.ivPercentileControl1.DataBindings.Add("Value", _dataProvider, "IVPercentile", true, DataSourceUpdateMode.OnPropertyChanged);
            
            // A one-item list makes the provider the grid's single record. Each row then reads the
            // provider property named by its FieldName.
            vGridControl1.DataSource = new BindingList<IOptionsStatisticsCalculator> { _dataProvider };

            vGridControl1.RecordCellStyle += VGridControl1_RecordCellStyle;
            vGridControl1.CustomDrawRowHeaderCell += VGridControl1_CustomDrawRowHeaderCell;
            BackColorChanged += CtlStatistics_BackColorChanged;
        }

        private void VGridControl1_CustomDrawRowHeaderCell(object sender, DevExpress.XtraVerticalGrid.Events.CustomDrawRowHeaderCellEventArgs e)
        {
            e.Appearance.BackColor = GetRowBackColor(e.Row.VisibleIndex);
            e.Appearance.ForeColor = this.ForeColor;

        }

        private void VGridControl1_RecordCellStyle(object sender, DevExpress.XtraVerticalGrid.Events.GetCustomRowCellStyleEventArgs e)
        {
            e.Appearance.BackColor = GetRowBackColor(e.Row.VisibleIndex);
            e.Appearance.ForeColor = this.ForeColor;
        }

        /// <summary>
        /// Even visible indexes are shaded 5%, so rows 0, 2 and 4 are shaded and 1 and 3 are plain.
        /// Header and value cells use the same rule, so each row reads as one band.
        /// </summary>
        private Color GetRowBackColor(int RowIndex)
        {
            if (RowIndex % 2 == 0)
                return AnalyzerInterface.ColorHelper.Shade(this.BackColor, 0.05f);

            return this.BackColor;
        }

        private void CtlStatistics_BackColorChanged(object sender, EventArgs e)
        {
            // Repaints the grid so the cell style handlers recompute their colors from the new
            // BackColor.
            vGridControl1.Refresh();
        }

        public void SetSymbol(string symbol)
        {
            ivGaugeControl1.Reset();
            _symbol = symbol;
            SubscribeBarChart();
        }

        private void SubscribeBarChart()
        {
            if (barChartControl1.BarProvider == null) return;

            // Unsubscribing always runs first, so a null or empty symbol leaves the bar provider
            // with no subscription at all.
            barChartControl1.BarProvider.UnSubscribeBars();
            if (!string.IsNullOrEmpty(_symbol))
            {
                barChartControl1.BarProvider.SubscribeBars(_symbol);
            }
        }
        
        private void UpdateLabel(DevExpress.XtraEditors.LabelControl lbl, AnalyzerInterface.NVP nvp)
        {
            lbl.Text = nvp.ToString();
            // When the NVP asks for no color, ResetForeColor returns the label to its default
            // color instead of keeping the last one set.
            if (nvp.UseForeColor)
            {
                lbl.ForeColor = nvp.ForeColor;
            }
            else
            {
                lbl.ResetForeColor();
            }
        }

        private void UpdateLabel(DevExpress.XtraEditors.LabelControl lbl, double d)
        {
            lbl.Text = d.ToString();
        }

        private void UpdateLabel(DevExpress.XtraEditors.LabelControl lbl, int i)
        {
            lbl.Text = i.ToString("#,0");
        }

        /// <summary>
        /// Keeps only the three leading digits, then scales to B/M/K. For 1234567, Log10 is about
        /// 6.09, minus 2 truncates to 4, so pow is 10000 and num becomes 1230000, printed as
        /// "1.23M". Values below 1000 use pow 1 and print with separators, and 0 prints as "0".
        /// </summary>
        private static string FormatNumber(int num)
        {
            int pow = (int)Math.Pow(10, (int)Math.Max(0, Math.Log10(num) - 2));
            num = num / pow * pow;
            if (num >= 1000000000)
                return (num / 1000000000D).ToString("0.##") + "B";
            if (num >= 1000000)
                return (num / 1000000D).ToString("0.##") + "M";
            if (num >= 1000)
                return (num / 1000D).ToString("0.##") + "K";
            return num.ToString("#,0");
        }

        private void SetBarChartResolution(int ind)
        {
            int sec = 60;
            // Indexes follow the combo items' order: 0→60, 1→300, 2→1800 seconds. Any other index,
            // including -1, falls back to 60.
            switch (ind)
            {
                case 0:
                    sec = 60;
                    break;
                case 1:
                    sec = 300;
                    break;
                case 2:
                    sec = 1800;
                    break;
                default:
                    sec = 60;
                    break;
            }
            // Without a provider the chosen value is dropped. The BarProvider setter applies the
            // combo selection again once a provider is attached.
            if (this.barChartControl1.BarProvider != null)
                this.barChartControl1.BarProvider.ChartResolutionSeconds = sec;
        }
    }
}
