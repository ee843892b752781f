/*
 * Hosts a spreads matrix that shows the option spreads for the selected or loaded symbol, with
 * toolbar controls for spread type, filter, strike count and click action. Every toolbar choice is
 * written into the first row of the model's settings table, and that row is then read back to
 * query spreads from the spread builder and feed them to the matrix. In these settings, 500 in
 * either strike-proximity column means all strikes, while the popup filter uses its own AllStrikes
 * value, so each path between them converts. SetModel must run before the settings, filter or
 * matrix methods are used, because they read the settings and model it stores.
 */
using AnalyzerInterface;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using MarketDataEngine;
using OptionsCache;
using OrderEntryControls;
using PTAControls;
using PTAControls.ChainsFilter;
using PTAControls.Controls.SettingsControl;
using PTAControls.Utils;
using PTAnalyzer.Properties;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

// Numeric spreads have 500 for "All" Strikes

namespace PTAnalyzer.Controls
{
	public class CtlChains : DevExpress.XtraEditors.XtraUserControl
	{
		AnalyzerModel _Model;

		SettingsDataSet _sds;

		[Browsable(false)]
		public ISpreadBuilder SpreadBuilder
		{
			get { return _spreadBuilder; }
			set
			{
				_spreadBuilder = value;
				// A null builder is accepted, but no menu is built for it, and InitSpreadMatrix
				// needs a non-null builder once it gets past its early returns.
				if (_spreadBuilder != null)
				{
					ctlSpreadType.CreateMenu(_spreadBuilder.GetSupportedSpreads());
				}
			}
		}
		ISpreadBuilder _spreadBuilder;

		string _ptaFolder;
		string _chainsLayoutFile;

		public CtlChains()
		{
			InitializeComponent();
			
			Utilities.FillComboWithEnum<ClickAction>(cbClickAction); // Set the click action combo values.

			ctlSpreadType.SelectionChanged += CtlSpreadType_SelectionChanged;
			spreadsMartixControl1.ShowTitleRowProperties += SpreadsMartixControl1_ShowTitleRowProperties;

		}
		public void SetModel(AnalyzerModel Model)
		{
			_Model = Model;
			_sds = Model.GetSettings();
			_ptaFolder = _Model.PTAFolder;
			// The layout file sits directly in the model's folder, so SaveLayout and RestoreLayout
			// share one path per folder.
			_chainsLayoutFile = Path.Combine(_ptaFolder, "ChainsLayout.xml");

			spreadsMartixControl1.DataCalculator = _Model.CreateChainsControlCalculator(Path.Combine(_ptaFolder, "Indicators", "chan.dat"));
            spreadsMartixControl1.Initialize( _Model.InstrumentsSet, 
			                                  _Model.Engine as IVolatilityAverageProvider, 
											  _Model, 
											  _Model.OrderManager.PositionInfoProvider);

			InitPopupChainsFilterControl();

		}

		public void SaveLayout()
		{
			spreadsMartixControl1.SaveLayout(_chainsLayoutFile);
		}
		public bool RestoreLayout()
        {
	        // Returns false only when an existing file fails to load; a missing file counts as
	        // success and leaves the current layout in place.
	        if (File.Exists(_chainsLayoutFile))
	        {
		        try
		        {
			        spreadsMartixControl1.RestoreLayout(_chainsLayoutFile);
		        }
		        catch (Exception ex)
		        {
			        LogHelper.For(this).Error("Exception reading chains layout", ex);
					return false;
				}
			}
			return true;
        }

		public void RestoreDefaultLayout()
		{
			spreadsMartixControl1.RestoreDefaultLayout();
			ResetChainsFilter();
		}

		public string GetSpreadType()
        {
			// Expects the spread menu to have a selected item that implements ISpreadMenuLink.
			return (ctlSpreadType.SelectedItem as ISpreadMenuLink).SpreadName;
		}

		// Setups the filter values as the per instrumentType defaults.
		public void ResetChainsFilter()
        {
			// Sends a new FilterResult through the same handler the popup uses, so the settings,
			// strike text, filter text and matrix all update together.
			popupFilterEdit1_FilterChanged(popupFilterEdit1, new FilterResult(21));
        }


		// ----------------------------------------------------------------------------------
		#region Settings
		// ----------------------------------------------------------------------------------

		public void BindControls()
		{
			// Clearing first stops a second binding from being added when this runs again.
			cbClickAction.DataBindings.Clear();
			cbClickAction.DataBindings.Add("EditValue", _sds.Settings[0], "ClickAction", false, DataSourceUpdateMode.OnPropertyChanged);

			ctlSpreadType.SetDefaultSpreadType(_sds.Settings[0].CurrentSpreadType);

			InitPopupChainsFilterControl();
		}


		public void SettingsChanged(SettingsDataSet.SettingsRow srow, DataColumn col)
		{
			// A null column means every setting may have changed, so each block below is applied.
			var isAllChanges = col == null;
			SettingsDataSet.SettingsDataTable sdt = null;
			if (!isAllChanges)
			{
				sdt = col.Table as SettingsDataSet.SettingsDataTable;
			}

			if (isAllChanges || col == sdt.ClickActionColumn)
			{
				spreadsMartixControl1.LeftClickAction = (ClickAction)srow.ClickAction;
			}

			if(isAllChanges || col == sdt.ShowPositionsForAllAccountsColumn || col == sdt.OrderEntryAccountColumn ||
				col == sdt.FuturesOrderEntryAccountColumn )
            {
				// An empty account string is passed when positions for all accounts are requested;
				// otherwise the order-entry account for each market is used.
				spreadsMartixControl1.PositionsProvider.EquitiesAccount = srow.ShowPositionsForAllAccounts ? "" : srow.OrderEntryAccount;
				spreadsMartixControl1.PositionsProvider.FuturesAccount = srow.ShowPositionsForAllAccounts ? "" : srow.FuturesOrderEntryAccount;
			}
		}
		#endregion // Settings


		#region Chains Filter menus
		// ----------------------------------------------------------------------------------
		// Update the Spread Matrix using the new proximity settings
		public void InitSpreadMatrix(bool RefreshAllSubs)
		{
			// The selected symbol takes priority over the loaded one; with neither, or with no
			// spread selected, the matrix is left unchanged.
			var selSym = _Model.SelectedSymbol;
			var loadedSym = _Model.CurrentLoadedSymbol;

			var symbol = string.IsNullOrEmpty(selSym) ? loadedSym : selSym;

			if (string.IsNullOrEmpty(symbol))
			{
				return;
			}

			var ssl = ctlSpreadType.SelectedItem as ISpreadMenuLink;

			if (ssl == null)
			{
				return;
			}

			var spreadName = ssl.SpreadName;
			if (spreadName.Length == 0)
			{
				return;
			}

			var width = _sds.Settings[0].SpreadWidth;
			var inc = 1;
			var somd = _sds.Settings[0].ProximityOnStrikesBelow;
			var somu = _sds.Settings[0].ProximityOnStrikesAbove;
			var exp = _sds.Settings[0].ProximityOnExpirations;

			// The expiration count is raised to 99 here, for this symbol only, without writing it
			// back to the settings.
			if(InstrumentHelper.IsInternalFutureRoot(loadedSym)) // Setup for might have no options -.
            {
				exp = 99;
            }

			var filt = new OptionsFilter( (ShowOptionCategory)_sds.Settings[0].ShowOptionCategory);
			var sprds = _spreadBuilder.QuerySpreads(true, width, spreadName, symbol, filt, inc, somd, somu, exp);
			if (sprds != null)
			{
				// On a full refresh, the old subscriptions are dropped before the new spreads are
				// set, and new ones are added only after they have been set.
				if(RefreshAllSubs)
				{
					spreadsMartixControl1.DataCalculator.UnsubscribeSymbols();
				}

				// Count forces the query to run, so an empty result can clear the grid and show
				// the builder's last error instead of an empty matrix.
				var cnt = sprds.Count();    // deferred execution.
				if(cnt == 0)
				{
					spreadsMartixControl1.Clear();
					spreadsMartixControl1.SetEmptyText(_spreadBuilder.GetLastError());
					return;
				}

				spreadsMartixControl1.SetSpreads(sprds);

				if(RefreshAllSubs)
				{
					spreadsMartixControl1.DataCalculator.SubscribeSymbols();
				}
			}
		}

		// ----------------------------------------------------------------------------------
		// Strikes

		// Returns the string version of the strikes values.
		string GetStrikesString()
		{
			// Builds the strike text from the stored proximities, for example below 5 and above 5
			// gives "10", below 3 and above 7 gives "3-7", and 500 on one side puts the
			// all-strikes label on that side.
			var above = _sds.Settings[0].ProximityOnStrikesAbove;
			var below = _sds.Settings[0].ProximityOnStrikesBelow;
			if(above == 500 && below == 500)
			{
				return ((NumStrikes)500).GetDescription();
			}
			if(below == 500)
			{
				return $"{((NumStrikes)500).GetDescription()}-{above}";
			}
			if(above == 500)
			{
				return $"{below}-{((NumStrikes)500).GetDescription()}";
			}
			if(above == below)
			{
				return (above + below).ToString();
			}
			return $"{below}-{above}";
		}

		// Handle the Strikes menu.
		void OnMenuClick(Object sender, EventArgs e)
		{
			// The menu value is a total strike count, split evenly above and below the price, so
			// 10 stores 5 on each side; 500 is stored unchanged on both sides so it keeps meaning
			// all strikes.
			var itm = sender as DevExpress.Utils.Menu.DXMenuItem;
			var val = (NumStrikes)itm.Tag;
			var s = val.GetDescription();
			// Choosing the entry already shown does nothing, so the matrix is not rebuilt.
			if (s != beStrikes.EditValue.ToString())
			{
				beStrikes.EditValue = s;
				if((int)val == 500)
                {
					_sds.Settings[0].ProximityOnStrikesAbove = _sds.Settings[0].ProximityOnStrikesBelow = (int)val;
                }
                else
                {
					_sds.Settings[0].ProximityOnStrikesAbove = _sds.Settings[0].ProximityOnStrikesBelow = (int)val / 2;
                }
				popupFilterEdit1.EditValue = GetChainsFilterSettings();
				// A strike change rebuilds the matrix with a full refresh of subscriptions, unlike
				// a change from the popup filter.
				InitSpreadMatrix(true);
			}
		}

		private void beStrikes_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			var menu = new DXPopupMenu();
			Utilities.FillMenuWithEnum<AnalyzerInterface.NumStrikes>(menu, OnMenuClick);
			// Puts the popup menu just under the strikes box.
			var pnt = new Point(beStrikes.Location.X, beStrikes.Location.Y + beStrikes.Height);
			menu.Show(GlobalMenuManager.MenuManager, this, pnt);
		}

		// ----------------------------------------------------------------------------------
		// Popup Filter Control
		private void popupFilterEdit1_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
		{
			(popupFilterEdit1.Properties.PopupControl.Controls[0] as PopupFilterControl).Result = GetChainsFilterSettings();
		}
		// Initialize the filter using the current settings and attach the change event.
		void InitPopupChainsFilterControl()
		{
			popupFilterEdit1.EditValue = GetChainsFilterSettings();
			// Removing the handler before adding it keeps one subscription, since both SetModel
			// and BindControls call this.
			popupFilterEdit1.FilterChanged -= popupFilterEdit1_FilterChanged;
			popupFilterEdit1.FilterChanged += popupFilterEdit1_FilterChanged;

			beStrikes.EditValue = GetStrikesString();
		}

		// Returns the FilterResult containing the current filter settings for the instrument type.
		FilterResult GetChainsFilterSettings()
		{
			var r = new FilterResult(21);
			r.Category = (ShowOptionCategory)_sds.Settings[0].ShowOptionCategory;

			// Stored values above AllStrikes, such as the 500 sentinel, are clamped to AllStrikes
			// so the popup shows them as all strikes.
			r.StrikesAbove = (_sds.Settings[0].ProximityOnStrikesAbove > r.AllStrikes) ? r.AllStrikes : _sds.Settings[0].ProximityOnStrikesAbove;
			r.StrikesBelow = (_sds.Settings[0].ProximityOnStrikesBelow > r.AllStrikes) ? r.AllStrikes : _sds.Settings[0].ProximityOnStrikesBelow;
			r.NumExpirations = (AnalyzerInterface.NumExpirations)_sds.Settings[0].ProximityOnExpirations;
			r.SpreadWidth = _sds.Settings[0].SpreadWidth;
			return r;
		}

		// Event from PopupFilterControl when the user enables/disables a type of option or changes the number of strikes.
		// The FilterResult includes the settings per instrument type.
		// Change the spread matrix filter settings and refresh the table.
		private void popupFilterEdit1_FilterChanged(Object sender, FilterResult r)
		{
			// BeginLoadData and EndLoadData bracket the batch of writes to the settings table.
			_sds.Settings.BeginLoadData();
			_sds.Settings[0].ShowOptionCategory = (int)r.Category;
			// Maps the popup's AllStrikes back to the 500 sentinel used in settings.
			_sds.Settings[0].ProximityOnStrikesAbove = r.StrikesAbove == r.AllStrikes ? 500 : r.StrikesAbove;
			_sds.Settings[0].ProximityOnStrikesBelow = r.StrikesBelow == r.AllStrikes ? 500 : r.StrikesBelow;
			_sds.Settings[0].ProximityOnExpirations = (int)r.NumExpirations;
			_sds.Settings[0].SpreadWidth = r.SpreadWidth;
			_sds.Settings.EndLoadData();

			beStrikes.EditValue = GetStrikesString();

			popupFilterEdit1.EditValue = r;
			// Rebuilds without dropping subscriptions; only the strikes menu asks for a full
			// refresh.
			InitSpreadMatrix(false);
		}
		#endregion // Chains filter menus

		// ----------------------------------------------------------------------------------
		// Show the Properties dlg
		private void SpreadsMartixControl1_ShowTitleRowProperties(object sender, EventArgs e)
		{
			// The dialog edits the shared settings dataset directly.
			var dlg = new PTAControls.Controls.SpreadsMtxControl.TitleRowPropertiesForm(_Model.PTAFolder);
			dlg.DataSet = _sds;
			var ret = dlg.ShowDialog();
			if (ret == DialogResult.OK)
			{
				var sr = _sds.Settings[0];
				// Only on OK are the dialog's exclusion choices copied into the engine's averaging
				// parameters.
				_Model.Engine.CoreCalculator.AverageParameters.ExcludeZeroBids = sr.ExcludeOptionsWithZeroBidPrices;
				_Model.Engine.CoreCalculator.AverageParameters.ExcludeZeroOpenInterest = sr.ExcludeOptionsWithZeroOpenInterest;
				_Model.Engine.CoreCalculator.AverageParameters.ExcludeOutsideStrikeProximity = sr.ExcludeOptionsOutsideOfStrikeProximity;
				// Uses the mean of the two proximities, for example below 4 and above 6 gives 5.
				_Model.Engine.CoreCalculator.AverageParameters.StrikeProximity = (sr.ProximityOnStrikesBelow + sr.ProximityOnStrikesAbove) / 2;
			}
			dlg.Dispose();
		}

		// Save the spread type then rebuild the matrix if the model is loaded
		void CtlSpreadType_SelectionChanged(object sender, Object link)
		{
			// Stores the link name, which BindControls passes back to the menu to restore the
			// selection.
			_sds.Settings[0].CurrentSpreadType = (ctlSpreadType.SelectedItem as ISpreadMenuLink).LinkName;
			// Before a model is loaded, only the stored spread type changes; the matrix is built
			// later.
			if (_Model.IsLoaded)
			{
				InitSpreadMatrix(false);
			}
		}

		// ---------------------------------------------------------------------------
		// Show the actionmenu
		private void btnChainTools_Click(object sender, EventArgs e)
		{
			// Opens the action menu just under the gear button.
			var pnt = new Point(btnChainTools.Location.X, btnChainTools.Location.Y + btnChainTools.Height);
			spreadsMartixControl1.ShowActionMenu(pnt, this);
		}

		// ----------------------------------------------------------------------------------
		private void cbClickAction_EditValueChanged(object sender, EventArgs e)
		{
			// Adjust the width of the combo for the selected click item.
			SizeF textSize;
			using (Graphics g = CreateGraphics())
				textSize = g.MeasureString(cbClickAction.Text, cbClickAction.Font);

			// Text width plus 5% and 20 pixels for the drop-down button, for example 100 pixels of
			// text gives 125.
			var w = (int)(textSize.Width * 1.05) + 20;
			// Equal minimum and maximum widths pin the combo to that width; a height of 0 leaves
			// the height unconstrained.
			cbClickAction.MaximumSize = cbClickAction.MinimumSize = new System.Drawing.Size(w, 0);

			// Redraws the layout so the other toolbar items move to fit the combo's new width.
			layoutControl1.Refresh();
		}
		// ----------------------------------------------------------------------------------
		protected override void Dispose(bool disposing)
        {
            // Follows the designer pattern of disposing the component container only on an
            // explicit dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraLayout.LayoutControl layoutControl1;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
		private PopupFilterContainerEdit popupFilterEdit1;
		private DevExpress.XtraEditors.ImageComboBoxEdit cbClickAction;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem4;
        private DevExpress.XtraEditors.SimpleButton btnChainTools;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
		private TreeMenuComboControl ctlSpreadType;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem1;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItemFilter;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItem2;
		private DevExpress.XtraEditors.ButtonEdit beStrikes;
		private DevExpress.XtraLayout.LayoutControlItem layoutControlItemStrikes;
		/// <summary>
		/// Public, so other code can reach the matrix control directly.
		/// </summary>
		public SpreadsMartixControl spreadsMartixControl1;
		private DevExpress.Utils.ImageCollection spreadsImageCollection;
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CtlChains));
			this.layoutControl1 = new DevExpress.XtraLayout.LayoutControl();
			this.beStrikes = new DevExpress.XtraEditors.ButtonEdit();
			this.spreadsMartixControl1 = new SpreadsMartixControl();
			this.ctlSpreadType = new TreeMenuComboControl();
			this.spreadsImageCollection = new DevExpress.Utils.ImageCollection();
			this.btnChainTools = new DevExpress.XtraEditors.SimpleButton();
			this.cbClickAction = new DevExpress.XtraEditors.ImageComboBoxEdit();
			this.popupFilterEdit1 = new PopupFilterContainerEdit();
			this.layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
			this.layoutControlItemFilter = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem4 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
			this.emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
			this.layoutControlItem1 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItem2 = new DevExpress.XtraLayout.LayoutControlItem();
			this.layoutControlItemStrikes = new DevExpress.XtraLayout.LayoutControlItem();
			((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).BeginInit();
			this.layoutControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.beStrikes.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctlSpreadType.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spreadsImageCollection)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbClickAction.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.popupFilterEdit1.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemFilter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemStrikes)).BeginInit();
			this.SuspendLayout();
			// 
			// layoutControl1
			// 
			this.layoutControl1.AllowCustomization = false;
			this.layoutControl1.Controls.Add(this.beStrikes);
			this.layoutControl1.Controls.Add(this.spreadsMartixControl1);
			this.layoutControl1.Controls.Add(this.ctlSpreadType);
			this.layoutControl1.Controls.Add(this.btnChainTools);
			this.layoutControl1.Controls.Add(this.cbClickAction);
			this.layoutControl1.Controls.Add(this.popupFilterEdit1);
			this.layoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutControl1.Location = new System.Drawing.Point(0, 0);
			this.layoutControl1.Margin = new System.Windows.Forms.Padding(0);
			this.layoutControl1.Name = "layoutControl1";
			this.layoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(2335, 374, 250, 350);
			this.layoutControl1.OptionsItemText.TextAlignMode = DevExpress.XtraLayout.TextAlignMode.AutoSize;
			this.layoutControl1.OptionsView.UseDefaultDragAndDropRendering = false;
			this.layoutControl1.Root = this.layoutControlGroup1;
			this.layoutControl1.Size = new System.Drawing.Size(680, 308);
			this.layoutControl1.TabIndex = 0;
			this.layoutControl1.Text = "layoutControl1";
			// 
			// beStrikes
			// 
			this.beStrikes.Location = new System.Drawing.Point(228, 2);
			this.beStrikes.MaximumSize = new System.Drawing.Size(65, 0);
			this.beStrikes.MinimumSize = new System.Drawing.Size(45, 0);
			this.beStrikes.Name = "beStrikes";
			this.beStrikes.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.beStrikes.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.beStrikes.Size = new System.Drawing.Size(50, 20);
			this.beStrikes.StyleController = this.layoutControl1;
			this.beStrikes.TabIndex = 3;
			this.beStrikes.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.beStrikes_ButtonClick);
			// 
			// spreadsMartixControl1
			// 
			this.spreadsMartixControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.spreadsMartixControl1.DataCalculator = null;
			this.spreadsMartixControl1.LeftClickAction = AnalyzerInterface.ClickAction.SendToPosEval;
			this.spreadsMartixControl1.Location = new System.Drawing.Point(0, 24);
			this.spreadsMartixControl1.Name = "spreadsMartixControl1";
			this.spreadsMartixControl1.Size = new System.Drawing.Size(680, 284);
			this.spreadsMartixControl1.SpreadName = null;
			this.spreadsMartixControl1.TabIndex = 34;
			// 
			// ctlSpreadType
			// 
			this.ctlSpreadType.CausesValidation = false;
			this.ctlSpreadType.Images = this.spreadsImageCollection;
			this.ctlSpreadType.Location = new System.Drawing.Point(39, 2);
			this.ctlSpreadType.Margin = new System.Windows.Forms.Padding(0);
			this.ctlSpreadType.Name = "ctlSpreadType";
			this.ctlSpreadType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.ctlSpreadType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.ctlSpreadType.Size = new System.Drawing.Size(50, 20);
			this.ctlSpreadType.StyleController = this.layoutControl1;
			this.ctlSpreadType.TabIndex = 1;
			this.ctlSpreadType.Tag = "";
			// 
			// spreadsImageCollection
			// 
			this.spreadsImageCollection.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("spreadsImageCollection.ImageStream")));
			this.spreadsImageCollection.TransparentColor = System.Drawing.Color.White;
			this.spreadsImageCollection.Images.SetKeyName(0, "Butterfly");
			this.spreadsImageCollection.Images.SetKeyName(1, "Calendar");
			this.spreadsImageCollection.Images.SetKeyName(2, "Condor");
			this.spreadsImageCollection.Images.SetKeyName(3, "Ratio/Back");
			this.spreadsImageCollection.Images.SetKeyName(4, "Strangle");
			this.spreadsImageCollection.Images.SetKeyName(5, "Iron Butterfly");
			this.spreadsImageCollection.Images.SetKeyName(6, "Iron Condor");
			this.spreadsImageCollection.Images.SetKeyName(7, "Straddle");
			this.spreadsImageCollection.Images.SetKeyName(8, "Collar");
			this.spreadsImageCollection.Images.SetKeyName(9, "Covered/Married Stock");
			this.spreadsImageCollection.Images.SetKeyName(10, "Combo");
			this.spreadsImageCollection.Images.SetKeyName(11, "Single");
			this.spreadsImageCollection.Images.SetKeyName(12, "Diagonal");
			this.spreadsImageCollection.Images.SetKeyName(13, "Vertical");
			// 
			// btnChainTools
			// 
			this.btnChainTools.Image = global::PTAnalyzer.Properties.Resources.Gear;
			this.btnChainTools.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
			this.btnChainTools.Location = new System.Drawing.Point(655, 1);
			this.btnChainTools.Margin = new System.Windows.Forms.Padding(0);
			this.btnChainTools.MaximumSize = new System.Drawing.Size(22, 20);
			this.btnChainTools.MinimumSize = new System.Drawing.Size(22, 20);
			this.btnChainTools.Name = "btnChainTools";
			this.btnChainTools.Size = new System.Drawing.Size(22, 20);
			this.btnChainTools.StyleController = this.layoutControl1;
			this.btnChainTools.TabIndex = 5;
			this.btnChainTools.ToolTip = "Configure";
			this.btnChainTools.Click += new System.EventHandler(this.btnChainTools_Click);
			// 
			// cbClickAction
			// 
			this.cbClickAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cbClickAction.Location = new System.Drawing.Point(502, 2);
			this.cbClickAction.Margin = new System.Windows.Forms.Padding(0);
			this.cbClickAction.MaximumSize = new System.Drawing.Size(150, 0);
			this.cbClickAction.MinimumSize = new System.Drawing.Size(150, 0);
			this.cbClickAction.Name = "cbClickAction";
			this.cbClickAction.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbClickAction.Size = new System.Drawing.Size(150, 20);
			this.cbClickAction.StyleController = this.layoutControl1;
			this.cbClickAction.TabIndex = 4;
			this.cbClickAction.EditValueChanged += new System.EventHandler(this.cbClickAction_EditValueChanged);
			// 
			// popupFilterEdit1
			// 
			this.popupFilterEdit1.Location = new System.Drawing.Point(128, 2);
			this.popupFilterEdit1.Margin = new System.Windows.Forms.Padding(0);
			this.popupFilterEdit1.MaximumSize = new System.Drawing.Size(53, 0);
			this.popupFilterEdit1.MinimumSize = new System.Drawing.Size(53, 0);
			this.popupFilterEdit1.Name = "popupFilterEdit1";
			this.popupFilterEdit1.Properties.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
			this.popupFilterEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.popupFilterEdit1.Size = new System.Drawing.Size(53, 20);
			this.popupFilterEdit1.StyleController = this.layoutControl1;
			this.popupFilterEdit1.TabIndex = 2;
			this.popupFilterEdit1.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.popupFilterEdit1_QueryPopUp);
			// 
			// layoutControlGroup1
			// 
			this.layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
			this.layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.layoutControlGroup1.GroupBordersVisible = false;
			this.layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutControlItemFilter,
            this.layoutControlItem4,
            this.layoutControlItem5,
            this.emptySpaceItem1,
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItemStrikes});
			this.layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
			this.layoutControlGroup1.Name = "Root";
			this.layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.layoutControlGroup1.Size = new System.Drawing.Size(680, 308);
			this.layoutControlGroup1.TextVisible = false;
			// 
			// layoutControlItemFilter
			// 
			this.layoutControlItemFilter.Control = this.popupFilterEdit1;
			this.layoutControlItemFilter.CustomizationFormText = "Filter";
			this.layoutControlItemFilter.Location = new System.Drawing.Point(91, 0);
			this.layoutControlItemFilter.Name = "layoutControlItemFilter";
			this.layoutControlItemFilter.Padding = new DevExpress.XtraLayout.Utils.Padding(10, 2, 2, 2);
			this.layoutControlItemFilter.Size = new System.Drawing.Size(92, 24);
			this.layoutControlItemFilter.Text = "Filter";
			this.layoutControlItemFilter.TextSize = new System.Drawing.Size(24, 13);
			// 
			// layoutControlItem4
			// 
			this.layoutControlItem4.Control = this.cbClickAction;
			this.layoutControlItem4.CustomizationFormText = "layoutControlItem4";
			this.layoutControlItem4.Location = new System.Drawing.Point(459, 0);
			this.layoutControlItem4.Name = "layoutControlItem4";
			this.layoutControlItem4.Size = new System.Drawing.Size(195, 24);
			this.layoutControlItem4.Text = "Click to:";
			this.layoutControlItem4.TextSize = new System.Drawing.Size(38, 13);
			// 
			// layoutControlItem5
			// 
			this.layoutControlItem5.Control = this.btnChainTools;
			this.layoutControlItem5.CustomizationFormText = "layoutControlItem5";
			this.layoutControlItem5.Location = new System.Drawing.Point(654, 0);
			this.layoutControlItem5.Name = "layoutControlItem5";
			this.layoutControlItem5.Padding = new DevExpress.XtraLayout.Utils.Padding(1, 1, 1, 1);
			this.layoutControlItem5.Size = new System.Drawing.Size(26, 24);
			this.layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem5.TextVisible = false;
			// 
			// emptySpaceItem1
			// 
			this.emptySpaceItem1.AllowHotTrack = false;
			this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
			this.emptySpaceItem1.Location = new System.Drawing.Point(280, 0);
			this.emptySpaceItem1.Name = "emptySpaceItem1";
			this.emptySpaceItem1.Size = new System.Drawing.Size(179, 24);
			this.emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
			// 
			// layoutControlItem1
			// 
			this.layoutControlItem1.Control = this.ctlSpreadType;
			this.layoutControlItem1.CustomizationFormText = "Spread";
			this.layoutControlItem1.Location = new System.Drawing.Point(0, 0);
			this.layoutControlItem1.Name = "layoutControlItem1";
			this.layoutControlItem1.Size = new System.Drawing.Size(91, 24);
			this.layoutControlItem1.Text = "Spread";
			this.layoutControlItem1.TextSize = new System.Drawing.Size(34, 13);
			// 
			// layoutControlItem2
			// 
			this.layoutControlItem2.Control = this.spreadsMartixControl1;
			this.layoutControlItem2.CustomizationFormText = "layoutControlItem2";
			this.layoutControlItem2.Location = new System.Drawing.Point(0, 24);
			this.layoutControlItem2.Name = "layoutControlItem2";
			this.layoutControlItem2.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.layoutControlItem2.Size = new System.Drawing.Size(680, 284);
			this.layoutControlItem2.TextSize = new System.Drawing.Size(0, 0);
			this.layoutControlItem2.TextVisible = false;
			// 
			// layoutControlItemStrikes
			// 
			this.layoutControlItemStrikes.Control = this.beStrikes;
			this.layoutControlItemStrikes.CustomizationFormText = "Strikes";
			this.layoutControlItemStrikes.Location = new System.Drawing.Point(183, 0);
			this.layoutControlItemStrikes.Name = "layoutControlItemStrikes";
			this.layoutControlItemStrikes.Padding = new DevExpress.XtraLayout.Utils.Padding(10, 2, 2, 2);
			this.layoutControlItemStrikes.Size = new System.Drawing.Size(97, 24);
			this.layoutControlItemStrikes.Text = "Strikes";
			this.layoutControlItemStrikes.TextSize = new System.Drawing.Size(32, 13);
			// 
			// CtlChains
			// 
			this.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.Appearance.Options.UseBackColor = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.layoutControl1);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "CtlChains";
			this.Size = new System.Drawing.Size(680, 308);
			((System.ComponentModel.ISupportInitialize)(this.layoutControl1)).EndInit();
			this.layoutControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.beStrikes.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctlSpreadType.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spreadsImageCollection)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbClickAction.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.popupFilterEdit1.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemFilter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItem1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItem2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layoutControlItemStrikes)).EndInit();
			this.ResumeLayout(false);

		}

        #endregion
    }
}
