/*
 * A WinForms user control that shows a real-positions grid under a header row. The header holds a
 * beta-weighting checkbox, a beta symbol lookup, a "NOT WEIGHTED" label and a gear button that
 * opens the grid's action menu. SetModel must run before BindControls, the layout methods and the
 * beta handlers, because they all read the model, settings or layout path it stores. BindControls
 * ties the checkbox and the symbol caption to the first settings row. The chosen beta symbol is
 * always written to both the grid and the engine's beta calculator together. SettingsChanged
 * pushes the mid-price and single-symbol flags to the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using AnalyzerInterface;
using PTAControls.Controls.SettingsControl;
using MarketDataEngine;
using log4net;

namespace PTAnalyzer.Controls
{
    public class CtlPortfolio : XtraUserControl
    {
        AnalyzerModel _Model;
        SettingsDataSet _sds;
        string _ptaFolder;
        string _layoutFile;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemRealPos;
        private DevExpress.XtraEditors.LabelControl lblPortfolio;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemPortfolioTitle;
        private DevExpress.XtraEditors.CheckEdit checkEditBeta;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemCheckBeta;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemBetaSymbol;
        private DevExpress.XtraEditors.LabelControl labelNotWeighted;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItemNotWeighted;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem9;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        private DevExpress.XtraEditors.SimpleButton btnRealPosActions;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        public PTAControls.Controls.RealPositionsControl.RealPositionsListControl realPositionsListControl1;
        public SymbolLookup.SymbolLookupControl symbolLookupControl2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;

        public CtlPortfolio()
        {
            InitializeComponent();

            // Handlers are attached after InitializeComponent because the child controls exist
            // only from then on.
            this.symbolLookupControl2.NewSymbol += new SymbolLookup.SymbolLookupControl.NewSymbolDelegate(symbolLookupControl2_NewSymbol);
            this.checkEditBeta.CheckedChanged += new EventHandler(checkEditBeta_CheckedChanged);
            this.btnRealPosActions.Click += new EventHandler(btnRealPosActions_Click);
            this.SizeChanged += new EventHandler(CtlPortfolio_SizeChanged);
        }

        void CtlPortfolio_SizeChanged(object sender, EventArgs e)
        {
            // Math.Max leaves room for the wider of the two header items that swap visibility, so
            // the checkbox keeps its X when toggled. With the designer widths of 104 and 26 at a
            // width of 908, X becomes 908 - 104 - 26 - 180 = 598.
            this.layoutControlItemCheckBeta.X = this.layoutControl1.Width - Math.Max(this.layoutControlItemNotWeighted.Width, this.layoutControlItemBetaSymbol.Width) - this.layoutControlItem5.Width - 180;
        }

        public void SetModel(AnalyzerModel Model)
        {
            _Model = Model;
            _sds = Model.GetSettings();
            _ptaFolder = _Model.PTAFolder;

            // The grid layout is saved to and restored from CampaignsLayout.xml inside the model's
            // folder.
            _layoutFile = System.IO.Path.Combine(_ptaFolder, "CampaignsLayout.xml");
        }

        public void SetPositionsControlFilter()
        {
            realPositionsListControl1.SetUnderlier(_Model.SelectedSymbol);
        }

        public void SaveLayout()
        {
            realPositionsListControl1.SaveLayout(_layoutFile);
        }

        /// <summary>
        /// Returns false only when the file exists and restoring it throws. A missing file counts
        /// as success and leaves the current layout unchanged.
        /// </summary>
        public bool RestoreLayout()
        {
            // Restore the position list grid layout
            if (System.IO.File.Exists(_layoutFile))
            {
                try
                {
                    realPositionsListControl1.RestoreLayout(_layoutFile);
                }
                catch (Exception e)
                {
                    LogHelper.For(this).Error("Exception reading portfolio layout", e);
                    return false;
                }
            }

            return true;
        }

        public void RestoreDefaultLayout()
        {
            realPositionsListControl1.RestoreDefaultLayout();
        }

        public void BindControls()
        {
            this.symbolLookupControl2.DataBindings.Clear();
            // Binds to row 0, so the settings table needs at least one row. OnPropertyChanged
            // writes each edit straight back to the row. Clearing first lets BindControls be
            // called again without binding the same property twice.
            this.symbolLookupControl2.DataBindings.Add("Caption", _sds.Settings[0], "BetaSymbol", false, DataSourceUpdateMode.OnPropertyChanged);

            this.checkEditBeta.DataBindings.Clear();
            this.checkEditBeta.DataBindings.Add("Checked", _sds.Settings[0], "BetaWeighted", false, DataSourceUpdateMode.OnPropertyChanged);

            // Runs the handler directly so visibility and the beta symbol match the bound value
            // even if binding raised no CheckedChanged.
            checkEditBeta_CheckedChanged(this.checkEditBeta, new EventArgs());
        }

        public void SettingsChanged(SettingsDataSet.SettingsRow srow, DataColumn col)
        {
            // A null column means "refresh everything". Otherwise only the flag whose typed column
            // changed is pushed to the grid.
            bool bColIsNull = (col == null);
            SettingsDataSet.SettingsDataTable tab = null;
            if (!bColIsNull) tab = col.Table as SettingsDataSet.SettingsDataTable;

            if (bColIsNull || (col == tab.UseMidAsPriceColumn))
            {
                realPositionsListControl1.SetUseMidPrice(srow.UseMidAsPrice);
            }
            if (bColIsNull || (col == tab.SingleSymbolRealPositionsColumn))
            {
                realPositionsListControl1.SingleSymbolMode = srow.SingleSymbolRealPositions;
            }
        }


        #region Event Handlers and Methods (Real Pos. Beta Weighting)

        private void symbolLookupControl2_NewSymbol(object sender, SymbolLookup.SymbolLookupControl.NewSymbolEventArgs e)
        {
            SetBetaSymbol(e.Symbol);
        }

        private void SetBetaSymbol(string s)
        {
            // The comparison skips rewriting an unchanged caption, which is bound back to the
            // settings row.
            if (symbolLookupControl2.Caption != s)
            {
                symbolLookupControl2.Caption = s;
            }
            // The chained assignment keeps the grid and the engine calculator on the same symbol.
            realPositionsListControl1.BetaWeightingSymbol =
            _Model.Engine.BetaWeightCalculator.BetaSymbol =
            s;
        }

        void checkEditBeta_CheckedChanged(object sender, EventArgs e)
        {
            if (this.checkEditBeta.Checked)
            {
                layoutControlItemNotWeighted.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                layoutControlItemBetaSymbol.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;

                // An empty caption leaves the previously set symbol in place rather than clearing
                // it.
                if (!string.IsNullOrEmpty(symbolLookupControl2.Caption))
                {
                    realPositionsListControl1.BetaWeightingSymbol =
                    _Model.Engine.BetaWeightCalculator.BetaSymbol =
                    symbolLookupControl2.Caption;
                }
            }
            else
            {
                layoutControlItemBetaSymbol.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
                layoutControlItemNotWeighted.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Always;

                // Turning weighting off clears the symbol in both places, so neither keeps
                // weighting.
                realPositionsListControl1.BetaWeightingSymbol =
                _Model.Engine.BetaWeightCalculator.BetaSymbol =
                null;
            }
        }

        void btnRealPosActions_Click(object sender, EventArgs e)
        {
            // Location is relative to layoutControl1, which is docked at 0,0 of this control. The
            // point is therefore the button's bottom-left corner in this control's coordinates,
            // and the menu opens just below it.
            Point p = new Point(btnRealPosActions.Location.X, btnRealPosActions.Location.Y + btnRealPosActions.Height);
            this.realPositionsListControl1.ShowActionMenu(p, this);
        }

        #endregion

        /// <summary>
        /// Only the components container is disposed here, and base.Dispose handles child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each visible control sits in its own layout item. The checkbox handler swaps the
        /// visibility of the symbol item and the NOT WEIGHTED item, and the symbol lookup control
        /// itself starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
            this.btnRealPosActions = new DevExpress.XtraEditors.SimpleButton();
            this.labelNotWeighted = new DevExpress.XtraEditors.LabelControl();
            this.symbolLookupControl2 = new SymbolLookup.SymbolLookupControl();
            this.checkEditBeta = new DevExpress.XtraEditors.CheckEdit();
            this.lblPortfolio = new DevExpress.XtraEditors.LabelControl();
            this.realPositionsListControl1 = new PTAControls.Controls.RealPositionsControl.RealPositionsListControl();
            this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            this.layoutControlItemRealPos = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemPortfolioTitle = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemCheckBeta = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemBetaSymbol = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItemNotWeighted = new DevExpress.XtraLayout.LayoutControlItem();
            this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            this.emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem9 = new DevExpress.XtraLayout.EmptySpaceItem();
            this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
            this.layoutControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditBeta.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemRealPos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemPortfolioTitle)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCheckBeta)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemBetaSymbol)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemNotWeighted)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl1
            // 
            this.layoutControl1.AllowCustomization = false;
            this.layoutControl1.Controls.Add(this.btnRealPosActions);
            this.layoutControl1.Controls.Add(this.labelNotWeighted);
            this.layoutControl1.Controls.Add(this.symbolLookupControl2);
            this.layoutControl1.Controls.Add(this.checkEditBeta);
            this.layoutControl1.Controls.Add(this.lblPortfolio);
            this.layoutControl1.Controls.Add(this.realPositionsListControl1);
            this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutControl1.Location = new System.Drawing.Point(0, 0);
            this.layoutControl1.Name = "layoutControl1";
            this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(2119, 487, 487, 350);
            this.layoutControl1.OptionsView.UseDefaultDragAndDropRendering = false;
            this.layoutControl1.Root = this.layoutControlGroup1;
            this.layoutControl1.Size = new System.Drawing.Size(908, 261);
            this.layoutControl1.TabIndex = 0;
            this.layoutControl1.Text = "layoutControl1";
            // 
            // btnRealPosActions
            // 
            this.btnRealPosActions.Image = PTAnalyzer.Properties.Resources.Gear;
            this.btnRealPosActions.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.btnRealPosActions.Location = new System.Drawing.Point(883, 1);
            this.btnRealPosActions.Margin = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.btnRealPosActions.MaximumSize = new System.Drawing.Size(22, 20);
            this.btnRealPosActions.MinimumSize = new System.Drawing.Size(22, 20);
            this.btnRealPosActions.Name = "btnRealPosActions";
            this.btnRealPosActions.Size = new System.Drawing.Size(22, 20);
            this.btnRealPosActions.StyleController = this.layoutControl1;
            this.btnRealPosActions.TabIndex = 7;
            this.btnRealPosActions.ToolTip = "Configure";
            // 
            // labelNotWeighted
            // 
            this.labelNotWeighted.Location = new System.Drawing.Point(790, 5);
            this.labelNotWeighted.Name = "labelNotWeighted";
            this.labelNotWeighted.Size = new System.Drawing.Size(77, 13);
            this.labelNotWeighted.StyleController = this.layoutControl1;
            this.labelNotWeighted.TabIndex = 4;
            this.labelNotWeighted.Text = "NOT WEIGHTED";
            // 
            // symbolLookupControl2
            // 
            this.symbolLookupControl2.Caption = "";
            this.symbolLookupControl2.Location = new System.Drawing.Point(683, 2);
            this.symbolLookupControl2.Margin = new System.Windows.Forms.Padding(0);
            this.symbolLookupControl2.MarketDataProvider = null;
            this.symbolLookupControl2.MaximumSize = new System.Drawing.Size(100, 0);
            this.symbolLookupControl2.MaxMruSymbols = 5;
            this.symbolLookupControl2.MinimumSize = new System.Drawing.Size(100, 0);
            this.symbolLookupControl2.Name = "symbolLookupControl2";
            this.symbolLookupControl2.NullValuePrompt = "";
            this.symbolLookupControl2.NullValuePromptShowForEmptyValue = false;
            this.symbolLookupControl2.Password = "";
            this.symbolLookupControl2.Size = new System.Drawing.Size(100, 20);
            this.symbolLookupControl2.SymbolsFile = "Symbols.xml";
            this.symbolLookupControl2.TabIndex = 3;
            this.symbolLookupControl2.UserId = "";
            this.symbolLookupControl2.Visible = false;
            // 
            // checkEditBeta
            // 
            this.checkEditBeta.Location = new System.Drawing.Point(584, 2);
            this.checkEditBeta.MaximumSize = new System.Drawing.Size(96, 0);
            this.checkEditBeta.Name = "checkEditBeta";
            this.checkEditBeta.Properties.Caption = "Beta Weighting";
            this.checkEditBeta.Size = new System.Drawing.Size(95, 19);
            this.checkEditBeta.StyleController = this.layoutControl1;
            this.checkEditBeta.TabIndex = 2;
            // 
            // lblPortfolio
            // 
            this.lblPortfolio.Location = new System.Drawing.Point(5, 5);
            this.lblPortfolio.Margin = new System.Windows.Forms.Padding(0);
            this.lblPortfolio.Name = "lblPortfolio";
            this.lblPortfolio.Size = new System.Drawing.Size(42, 13);
            this.lblPortfolio.StyleController = this.layoutControl1;
            this.lblPortfolio.TabIndex = 1;
            this.lblPortfolio.Text = "Positions";
            // 
            // realPositionsListControl1
            // 
            this.realPositionsListControl1.BetaWeightingSymbol = null;
            this.realPositionsListControl1.DataCalculator = null;
            this.realPositionsListControl1.LegCalculator = null;
            this.realPositionsListControl1.Location = new System.Drawing.Point(0, 24);
            this.realPositionsListControl1.Name = "realPositionsListControl1";
            this.realPositionsListControl1.SingleSymbolMode = false;
            this.realPositionsListControl1.Size = new System.Drawing.Size(908, 237);
            this.realPositionsListControl1.TabIndex = 4;
            // 
            // layoutControlGroup1
            // 
            this.layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
            this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            this.layoutControlGroup1.GroupBordersVisible = false;
            this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemRealPos,
            this.layoutControlItemPortfolioTitle,
            this.layoutControlItemCheckBeta,
            this.layoutControlItemBetaSymbol,
            this.layoutControlItemNotWeighted,
            this.layoutControlItem5,
            this.emptySpaceItem3,
            this.emptySpaceItem2});
            this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            this.layoutControlGroup1.Name = "Root";
            this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup1.Size = new System.Drawing.Size(908, 261);
            this.layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItemRealPos
            // 
            this.layoutControlItemRealPos.Control = this.realPositionsListControl1;
            this.layoutControlItemRealPos.CustomizationFormText = "layoutControlItemRealPos";
            this.layoutControlItemRealPos.Location = new System.Drawing.Point(0, 24);
            this.layoutControlItemRealPos.Name = "layoutControlItemRealPos";
            this.layoutControlItemRealPos.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlItemRealPos.Size = new System.Drawing.Size(908, 237);
            this.layoutControlItemRealPos.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemRealPos.TextVisible = false;
            // 
            // layoutControlItemPortfolioTitle
            // 
            this.layoutControlItemPortfolioTitle.Control = this.lblPortfolio;
            this.layoutControlItemPortfolioTitle.CustomizationFormText = "layoutControlItemPortfolioTitle";
            this.layoutControlItemPortfolioTitle.Location = new System.Drawing.Point(0, 0);
            this.layoutControlItemPortfolioTitle.Name = "layoutControlItemPortfolioTitle";
            this.layoutControlItemPortfolioTitle.Size = new System.Drawing.Size(52, 24);
            this.layoutControlItemPortfolioTitle.Spacing = new DevExpress.XtraLayout.Utils.Padding(3, 3, 3, 3);
            this.layoutControlItemPortfolioTitle.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemPortfolioTitle.TextVisible = false;
            // 
            // layoutControlItemCheckBeta
            // 
            this.layoutControlItemCheckBeta.Control = this.checkEditBeta;
            this.layoutControlItemCheckBeta.ControlAlignment = System.Drawing.ContentAlignment.TopRight;
            this.layoutControlItemCheckBeta.CustomizationFormText = "layoutControlItemCheckBeta";
            this.layoutControlItemCheckBeta.Location = new System.Drawing.Point(582, 0);
            this.layoutControlItemCheckBeta.Name = "layoutControlItemCheckBeta";
            this.layoutControlItemCheckBeta.Size = new System.Drawing.Size(99, 24);
            this.layoutControlItemCheckBeta.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemCheckBeta.TextVisible = false;
            // 
            // layoutControlItemBetaSymbol
            // 
            this.layoutControlItemBetaSymbol.Control = this.symbolLookupControl2;
            this.layoutControlItemBetaSymbol.CustomizationFormText = "layoutControlItemBetaSymbol";
            this.layoutControlItemBetaSymbol.Location = new System.Drawing.Point(681, 0);
            this.layoutControlItemBetaSymbol.Name = "layoutControlItemBetaSymbol";
            this.layoutControlItemBetaSymbol.Size = new System.Drawing.Size(104, 24);
            this.layoutControlItemBetaSymbol.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemBetaSymbol.TextVisible = false;
            // 
            // layoutControlItemNotWeighted
            // 
            this.layoutControlItemNotWeighted.Control = this.labelNotWeighted;
            this.layoutControlItemNotWeighted.CustomizationFormText = "layoutControlItemNotWeighted";
            this.layoutControlItemNotWeighted.Location = new System.Drawing.Point(785, 0);
            this.layoutControlItemNotWeighted.Name = "layoutControlItemNotWeighted";
            this.layoutControlItemNotWeighted.Size = new System.Drawing.Size(87, 24);
            this.layoutControlItemNotWeighted.Spacing = new DevExpress.XtraLayout.Utils.Padding(3, 3, 3, 3);
            this.layoutControlItemNotWeighted.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItemNotWeighted.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            this.layoutControlItem5.Control = this.btnRealPosActions;
            this.layoutControlItem5.CustomizationFormText = "layoutControlItem5";
            this.layoutControlItem5.Location = new System.Drawing.Point(882, 0);
            this.layoutControlItem5.Name = "layoutControlItem5";
            this.layoutControlItem5.Padding = new DevExpress.XtraLayout.Utils.Padding(1, 1, 1, 1);
            this.layoutControlItem5.Size = new System.Drawing.Size(26, 24);
            this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            this.layoutControlItem5.TextVisible = false;
            // 
            // emptySpaceItem3
            // 
            this.emptySpaceItem3.AllowHotTrack = false;
            this.emptySpaceItem3.CustomizationFormText = "emptySpaceItem3";
            this.emptySpaceItem3.Location = new System.Drawing.Point(52, 0);
            this.emptySpaceItem3.MinSize = new System.Drawing.Size(10, 1);
            this.emptySpaceItem3.Name = "emptySpaceItem3";
            this.emptySpaceItem3.Size = new System.Drawing.Size(530, 24);
            this.emptySpaceItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem2
            // 
            this.emptySpaceItem2.AllowHotTrack = false;
            this.emptySpaceItem2.Location = new System.Drawing.Point(872, 0);
            this.emptySpaceItem2.Name = "emptySpaceItem2";
            this.emptySpaceItem2.Size = new System.Drawing.Size(10, 24);
            this.emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem9
            // 
            this.emptySpaceItem9.AllowHotTrack = false;
            this.emptySpaceItem9.CustomizationFormText = "emptySpaceItem9";
            this.emptySpaceItem9.Location = new System.Drawing.Point(451, 189);
            this.emptySpaceItem9.MinSize = new System.Drawing.Size(1, 1);
            this.emptySpaceItem9.Name = "emptySpaceItem9";
            this.emptySpaceItem9.Size = new System.Drawing.Size(593, 24);
            this.emptySpaceItem9.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem9.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem9";
            this.emptySpaceItem1.Location = new System.Drawing.Point(451, 189);
            this.emptySpaceItem1.MinSize = new System.Drawing.Size(1, 1);
            this.emptySpaceItem1.Name = "emptySpaceItem9";
            this.emptySpaceItem1.Size = new System.Drawing.Size(593, 24);
            this.emptySpaceItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // CtlPortfolio
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.layoutControl1);
            this.Name = "CtlPortfolio";
            this.Size = new System.Drawing.Size(908, 261);
            ((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
            this.layoutControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkEditBeta.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemRealPos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemPortfolioTitle)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemCheckBeta)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemBetaSymbol)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItemNotWeighted)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
