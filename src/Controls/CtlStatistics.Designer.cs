using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraLayout;
using DevExpress.XtraVerticalGrid;

namespace PTAnalyzer.Controls
{
    partial class CtlStatistics
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.cbxChartResolution = new DevExpress.XtraEditors.ComboBoxEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.vGridControl1 = new DevExpress.XtraVerticalGrid.VGridControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.liGrid = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
            this.liResolutionCbx = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.rowPutCallVolumeRatio = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowPutCallOpenInterestRatio = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowPutVolume = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowCallVolume = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowTotalContractsVolume = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowAverageVolume = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowAveragePutVolume = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowAverageCallVolume = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowPutOpenInterest = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowCallOpenInterest = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.ivPercentileControl1 = new PTAControls.IVPercentileControl();
            this.ivPerExpirationChartControl1 = new PTAControls.Controls.IVPerExpirationControl.IVPerExpirationChartControl();
            this.ivGaugeControl1 = new PTAControls.Controls.IVGaugeControl.IVGaugeControl();
            this.barChartControl1 = new PTAControls.Controls.BarChartControl.BarChartControl();
            this.liIV = new DevExpress.XtraLayout.LayoutControlItem();
            this.liIVPrecentile = new DevExpress.XtraLayout.LayoutControlItem();
            this.liBarChart = new DevExpress.XtraLayout.LayoutControlItem();
            this.lciIVPerExpiration = new DevExpress.XtraLayout.LayoutControlItem();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbxChartResolution.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.vGridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.liGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.liResolutionCbx)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.liIV)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.liIVPrecentile)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.liBarChart)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciIVPerExpiration)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.AllowCustomization = false;
            this.layoutControl1.Controls.Add(this.cbxChartResolution);
            this.layoutControl1.Controls.Add(this.labelControl1);
            this.layoutControl1.Controls.Add(this.vGridControl1);
            this.layoutControl1.Controls.Add(this.ivPercentileControl1);
            this.layoutControl1.Controls.Add(this.ivPerExpirationChartControl1);
            this.layoutControl1.Controls.Add(this.ivGaugeControl1);
            this.layoutControl1.Controls.Add(this.barChartControl1);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(2498, 317, 450, 400);
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(345, 602);
            this.layoutControl1.TabIndex = 9;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // cbxChartResolution
            // 
            this.cbxChartResolution.EditValue = "1 Min";
            this.cbxChartResolution.Location = new System.Drawing.Point(269, 350);
            this.cbxChartResolution.MaximumSize = new System.Drawing.Size(71, 20);
            this.cbxChartResolution.MinimumSize = new System.Drawing.Size(71, 20);
            this.cbxChartResolution.Name = "cbxChartResolution";
            this.cbxChartResolution.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.cbxChartResolution.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbxChartResolution.Properties.Items.AddRange(new object[] {
            "1 Min",
            "5 Min",
            "30 Min"});
            this.cbxChartResolution.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbxChartResolution.Size = new System.Drawing.Size(71, 20);
            this.cbxChartResolution.StyleController = this.layoutControl1;
            this.cbxChartResolution.TabIndex = 25;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(2, 352);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(116, 13);
            this.labelControl1.StyleController = this.layoutControl1;
            this.labelControl1.TabIndex = 24;
            this.labelControl1.Text = "   Underlying Asset Price";
            // 
            // vGridControl1
            // 
            this.vGridControl1.Appearance.RecordValue.Options.UseTextOptions = true;
            this.vGridControl1.Appearance.RecordValue.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            this.vGridControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.vGridControl1.Cursor = System.Windows.Forms.Cursors.Default;
            this.vGridControl1.LayoutStyle = DevExpress.XtraVerticalGrid.LayoutViewStyle.SingleRecordView;
            this.vGridControl1.Location = new System.Drawing.Point(0, 132);
            this.vGridControl1.Margin = new System.Windows.Forms.Padding(0);
            this.vGridControl1.Name = "vGridControl1";
            this.vGridControl1.OptionsBehavior.AllowAnimatedScrolling = false;
            this.vGridControl1.OptionsBehavior.AutoSelectAllInEditor = false;
            this.vGridControl1.OptionsBehavior.CopyToClipboardWithRowHeaders = false;
            this.vGridControl1.OptionsBehavior.Editable = false;
            this.vGridControl1.OptionsBehavior.ResizeHeaderPanel = false;
            this.vGridControl1.OptionsBehavior.ResizeRowHeaders = false;
            this.vGridControl1.OptionsBehavior.ResizeRowValues = false;
            this.vGridControl1.OptionsBehavior.SmartExpand = false;
            this.vGridControl1.OptionsBehavior.UseTabKey = false;
            this.vGridControl1.OptionsSelectionAndFocus.EnableAppearanceFocusedRow = false;
            this.vGridControl1.OptionsSelectionAndFocus.MultiSelectMode = DevExpress.XtraVerticalGrid.MultiSelectMode.None;
            this.vGridControl1.OptionsView.LevelIndent = 0;
            this.vGridControl1.OptionsView.MinRowAutoHeight = 20;
            this.vGridControl1.OptionsView.ShowButtons = false;
            this.vGridControl1.OptionsView.ShowFocusedFrame = false;
            this.vGridControl1.OptionsView.ShowHorzLines = false;
            this.vGridControl1.OptionsView.ShowRootCategories = false;
            this.vGridControl1.OptionsView.ShowVertLines = false;
            this.vGridControl1.RecordWidth = 71;
            this.vGridControl1.RowHeaderWidth = 129;
            this.vGridControl1.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowPutCallVolumeRatio,
            this.rowPutCallOpenInterestRatio,
            this.rowPutVolume,
            this.rowCallVolume,
            this.rowTotalContractsVolume,
            this.rowAverageVolume,
            this.rowAveragePutVolume,
            this.rowAverageCallVolume,
            this.rowPutOpenInterest,
            this.rowCallOpenInterest});
            this.vGridControl1.ScrollVisibility = DevExpress.XtraVerticalGrid.ScrollVisibility.Never;
            this.vGridControl1.Size = new System.Drawing.Size(345, 216);
            this.vGridControl1.TabIndex = 23;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.liIV,
            this.liIVPrecentile,
            this.liBarChart,
            this.lciIVPerExpiration,
            this.liGrid,
            this.layoutControlItem1,
            this.liResolutionCbx,
            this.emptySpaceItem1});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup1.Size = new System.Drawing.Size(345, 602);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // liGrid
            // 
            this.liGrid.Control = this.vGridControl1;
            this.liGrid.Location = new System.Drawing.Point(0, 122);
            this.liGrid.MaxSize = new System.Drawing.Size(0, 226);
            this.liGrid.MinSize = new System.Drawing.Size(100, 226);
            this.liGrid.Name = "liGrid";
            this.liGrid.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 10, 0);
            this.liGrid.Size = new System.Drawing.Size(345, 226);
            this.liGrid.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.liGrid.TextSize = new System.Drawing.Size(0, 0);
            this.liGrid.TextVisible = false;
            // 
            // layoutControlItem1
            // 
            this.layoutControlItem1.Control = this.labelControl1;
            this.layoutControlItem1.Location = new System.Drawing.Point(0, 348);
            this.layoutControlItem1.Name = "layoutControlItem1";
            this.layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 4, 0);
            this.layoutControlItem1.Size = new System.Drawing.Size(120, 22);
            this.layoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem1.TextVisible = false;
            // 
            // liResolutionCbx
            // 
            this.liResolutionCbx.Control = this.cbxChartResolution;
            this.liResolutionCbx.Location = new System.Drawing.Point(267, 348);
            this.liResolutionCbx.Name = "liResolutionCbx";
            this.liResolutionCbx.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 5, 2, 0);
            this.liResolutionCbx.Size = new System.Drawing.Size(78, 22);
            this.liResolutionCbx.TextSize = new System.Drawing.Size(0, 0);
            this.liResolutionCbx.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.Location = new System.Drawing.Point(120, 348);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new System.Drawing.Size(147, 22);
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // rowPutCallVolumeRatio
            // 
            this.rowPutCallVolumeRatio.Name = "rowPutCallVolumeRatio";
            this.rowPutCallVolumeRatio.Properties.Caption = "Put-Call Volume Ratio";
            this.rowPutCallVolumeRatio.Properties.FieldName = "PutCallRatio";
            // 
            // rowPutCallOpenInterestRatio
            // 
            this.rowPutCallOpenInterestRatio.Name = "rowPutCallOpenInterestRatio";
            this.rowPutCallOpenInterestRatio.Properties.Caption = "Put-Call Open Interest Ratio";
            this.rowPutCallOpenInterestRatio.Properties.FieldName = "PutCallOpenInterestRatio";
            // 
            // rowPutVolume
            // 
            this.rowPutVolume.Name = "rowPutVolume";
            this.rowPutVolume.Properties.Caption = "Put Volume";
            this.rowPutVolume.Properties.FieldName = "PutVolume";
            this.rowPutVolume.Properties.Format.FormatString = "#,0";
            this.rowPutVolume.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // rowCallVolume
            // 
            this.rowCallVolume.Name = "rowCallVolume";
            this.rowCallVolume.Properties.Caption = "Call Volume";
            this.rowCallVolume.Properties.FieldName = "CallVolume";
            this.rowCallVolume.Properties.Format.FormatString = "#,0";
            this.rowCallVolume.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // rowTotalContractsVolume
            // 
            this.rowTotalContractsVolume.Name = "rowTotalContractsVolume";
            this.rowTotalContractsVolume.Properties.Caption = "Total Contracts Volume";
            this.rowTotalContractsVolume.Properties.FieldName = "TotalContractsVolume";
            this.rowTotalContractsVolume.Properties.Format.FormatString = "#,0";
            this.rowTotalContractsVolume.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // rowAverageVolume
            // 
            this.rowAverageVolume.Name = "rowAverageVolume";
            this.rowAverageVolume.Properties.Caption = "Average Volume";
            this.rowAverageVolume.Properties.FieldName = "AverageContractsVolume";
            this.rowAverageVolume.Properties.Format.FormatString = "#,0";
            this.rowAverageVolume.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // rowAveragePutVolume
            // 
            this.rowAveragePutVolume.Name = "rowAveragePutVolume";
            this.rowAveragePutVolume.Properties.Caption = "Average Put Volume";
            this.rowAveragePutVolume.Properties.FieldName = "AveragePutVolume";
            this.rowAveragePutVolume.Properties.Format.FormatString = "#,0";
            this.rowAveragePutVolume.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // rowAverageCallVolume
            // 
            this.rowAverageCallVolume.Name = "rowAverageCallVolume";
            this.rowAverageCallVolume.Properties.Caption = "Average Call Volume";
            this.rowAverageCallVolume.Properties.FieldName = "AverageCallVolume";
            this.rowAverageCallVolume.Properties.Format.FormatString = "#,0";
            this.rowAverageCallVolume.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // rowPutOpenInterest
            // 
            this.rowPutOpenInterest.Name = "rowPutOpenInterest";
            this.rowPutOpenInterest.Properties.Caption = "Put Open Interest";
            this.rowPutOpenInterest.Properties.FieldName = "PutOpenInterest";
            this.rowPutOpenInterest.Properties.Format.FormatString = "#,0";
            this.rowPutOpenInterest.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // rowCallOpenInterest
            // 
            this.rowCallOpenInterest.Name = "rowCallOpenInterest";
            this.rowCallOpenInterest.Properties.Caption = "Call Open Interest";
            this.rowCallOpenInterest.Properties.FieldName = "CallOpenInterest";
            this.rowCallOpenInterest.Properties.Format.FormatString = "#,0";
            this.rowCallOpenInterest.Properties.Format.FormatType = DevExpress.Utils.FormatType.Numeric;
            // 
            // ivPercentileControl1
            // 
            this.ivPercentileControl1.Location = new System.Drawing.Point(172, 2);
            this.ivPercentileControl1.Margin = new System.Windows.Forms.Padding(0);
            this.ivPercentileControl1.Name = "ivPercentileControl1";
            this.ivPercentileControl1.Size = new System.Drawing.Size(171, 102);
            this.ivPercentileControl1.TabIndex = 22;
            this.ivPercentileControl1.Value = 20D;
            // 
            // ivPerExpirationChartControl1
            // 
            this.ivPerExpirationChartControl1.Location = new System.Drawing.Point(0, 483);
            this.ivPerExpirationChartControl1.Margin = new System.Windows.Forms.Padding(0);
            this.ivPerExpirationChartControl1.MinimumSize = new System.Drawing.Size(0, 92);
            this.ivPerExpirationChartControl1.Name = "ivPerExpirationChartControl1";
            this.ivPerExpirationChartControl1.Size = new System.Drawing.Size(345, 119);
            this.ivPerExpirationChartControl1.TabIndex = 21;
            // 
            // ivGaugeControl1
            // 
            this.ivGaugeControl1.IV = 0D;
            this.ivGaugeControl1.Location = new System.Drawing.Point(2, 2);
            this.ivGaugeControl1.Margin = new System.Windows.Forms.Padding(0);
            this.ivGaugeControl1.MaxValue = 0D;
            this.ivGaugeControl1.Median = 0D;
            this.ivGaugeControl1.MinValue = 0D;
            this.ivGaugeControl1.Name = "ivGaugeControl1";
            this.ivGaugeControl1.Size = new System.Drawing.Size(166, 102);
            this.ivGaugeControl1.TabIndex = 0;
            // 
            // barChartControl1
            // 
            this.barChartControl1.BarProvider = null;
            this.barChartControl1.Location = new System.Drawing.Point(0, 370);
            this.barChartControl1.Margin = new System.Windows.Forms.Padding(0);
            this.barChartControl1.MinimumSize = new System.Drawing.Size(0, 92);
            this.barChartControl1.Name = "barChartControl1";
            this.barChartControl1.Size = new System.Drawing.Size(345, 92);
            this.barChartControl1.Style = PTAControls.Controls.BarChartControl.ChartStyle.Line;
            this.barChartControl1.TabIndex = 2;
            // 
            // liIV
            // 
            this.liIV.AppearanceItemCaption.Options.UseTextOptions = true;
            this.liIV.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.liIV.Control = this.ivGaugeControl1;
            this.liIV.Location = new System.Drawing.Point(0, 0);
            this.liIV.MaxSize = new System.Drawing.Size(0, 122);
            this.liIV.MinSize = new System.Drawing.Size(152, 122);
            this.liIV.Name = "liIV";
            this.liIV.Size = new System.Drawing.Size(170, 122);
            this.liIV.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.liIV.Text = "Implied Volatility";
            this.liIV.TextLocation = DevExpress.Utils.Locations.Bottom;
            this.liIV.TextSize = new System.Drawing.Size(89, 13);
            // 
            // liIVPrecentile
            // 
            this.liIVPrecentile.AppearanceItemCaption.Options.UseTextOptions = true;
            this.liIVPrecentile.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.liIVPrecentile.Control = this.ivPercentileControl1;
            this.liIVPrecentile.Location = new System.Drawing.Point(170, 0);
            this.liIVPrecentile.MaxSize = new System.Drawing.Size(0, 122);
            this.liIVPrecentile.MinSize = new System.Drawing.Size(152, 122);
            this.liIVPrecentile.Name = "liIVPrecentile";
            this.liIVPrecentile.Size = new System.Drawing.Size(175, 122);
            this.liIVPrecentile.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.liIVPrecentile.Text = "IV Percentile";
            this.liIVPrecentile.TextLocation = DevExpress.Utils.Locations.Bottom;
            this.liIVPrecentile.TextSize = new System.Drawing.Size(89, 13);
            // 
            // liBarChart
            // 
            this.liBarChart.Control = this.barChartControl1;
            this.liBarChart.Location = new System.Drawing.Point(0, 370);
            this.liBarChart.MinSize = new System.Drawing.Size(84, 92);
            this.liBarChart.Name = "liBarChart";
            this.liBarChart.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.liBarChart.Size = new System.Drawing.Size(345, 92);
            this.liBarChart.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.liBarChart.TextSize = new System.Drawing.Size(0, 0);
            this.liBarChart.TextVisible = false;
            // 
            // lciIVPerExpiration
            // 
            this.lciIVPerExpiration.AppearanceItemCaption.Options.UseTextOptions = true;
            this.lciIVPerExpiration.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.lciIVPerExpiration.Control = this.ivPerExpirationChartControl1;
            this.lciIVPerExpiration.Location = new System.Drawing.Point(0, 462);
            this.lciIVPerExpiration.MinSize = new System.Drawing.Size(84, 92);
            this.lciIVPerExpiration.Name = "lciIVPerExpiration";
            this.lciIVPerExpiration.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 5, 0);
            this.lciIVPerExpiration.Size = new System.Drawing.Size(345, 140);
            this.lciIVPerExpiration.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.lciIVPerExpiration.Text = "   IV Per Expiration";
            this.lciIVPerExpiration.TextLocation = DevExpress.Utils.Locations.Top;
            this.lciIVPerExpiration.TextSize = new System.Drawing.Size(89, 13);
            // 
            // CtlStatistics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Name = "CtlStatistics";
            this.Size = new System.Drawing.Size(345, 602);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cbxChartResolution.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.vGridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.liGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.liResolutionCbx)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.liIV)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.liIVPrecentile)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.liBarChart)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lciIVPerExpiration)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private PTAControls.Controls.IVGaugeControl.IVGaugeControl ivGaugeControl1;
        private PTAControls.Controls.BarChartControl.BarChartControl barChartControl1;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem liBarChart;
        private DevExpress.XtraLayout.LayoutControlItem liIV;
        private PTAControls.Controls.IVPerExpirationControl.IVPerExpirationChartControl ivPerExpirationChartControl1;
        private DevExpress.XtraLayout.LayoutControlItem lciIVPerExpiration;
        private PTAControls.IVPercentileControl ivPercentileControl1;
        private DevExpress.XtraLayout.LayoutControlItem liIVPrecentile;
        private DevExpress.XtraVerticalGrid.VGridControl vGridControl1;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowPutCallVolumeRatio;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowPutCallOpenInterestRatio;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowPutVolume;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowCallVolume;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowAverageVolume;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowAveragePutVolume;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowAverageCallVolume;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowPutOpenInterest;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowCallOpenInterest;
        private DevExpress.XtraLayout.LayoutControlItem liGrid;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowTotalContractsVolume;
        private DevExpress.XtraEditors.ComboBoxEdit cbxChartResolution;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
        private DevExpress.XtraLayout.LayoutControlItem liResolutionCbx;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
    }
}
