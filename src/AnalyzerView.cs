/*
 * Builds and runs the analyzer's main window, a DevExpress ribbon form that ties the AnalyzerModel
 * to docked panels for option chains, analysis graphs, theoretical and real positions, orders,
 * search and settings. The constructor derives every workspace file path from the program path,
 * builds the controls, hands the model to each child control and subscribes to model, engine and
 * control events. The Load handler then snapshots the built-in dock layout, restores the saved
 * workspace and replays every setting. A symbol change goes through loadChain into
 * AnalyzerModel.LoadChain, and its LoadCompleted event refreshes the ticker, position filters and
 * graphs. Spread clicks from the chain matrix, ticker, search and position lists are checked by
 * IsSpreadTradable, then either dropped into theoretical positions or routed to
 * PositionSendOrderHelper. Row 0 of the settings data set is the shared state that most handlers
 * read and write, and SaveWorkspace writes it back with the layouts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AnalyzerInterface;
using DevExpress.Data;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Frames;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraLayout;
using DevExpress.XtraSplashScreen;
using MarketDataEngine;
using OrderEntryControls;
using PTAControls;
using PTAControls.Controls.SettingsControl;
using PTAnalyzer.Interops;
using PTAnalyzer.Properties;
using PTAnalyzer.Utils;

namespace PTAnalyzer
{
    /// <summary>
    /// Handlers below dereference _orderHelper, the child controls and parts of the model that the
    /// constructor sets up inside its try block. They rely on that block having finished.
    /// </summary>
    public class AnalyzerView : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        #region Fields
        /// <summary>
        /// Model passed to the constructor. Every child panel receives it through SetModel, and all
        /// loading, engine, search and order calls go through it.
        /// </summary>
        public AnalyzerModel m_GAModel;

        /// <summary>
        /// Stays false until AnalyzerView_Load has run, whether or not loading succeeded.
        /// GaModelLoadCompleted ignores load results while it is false.
        /// </summary>
        protected bool _bFormLoaded;

        /// <summary>
        /// Set when the user picks a symbol in the lookup box. GaModelLoadCompleted uses it to
        /// limit the delayed-data warning to such picks, and clears it after each load result once
        /// the form is loaded.
        /// </summary>
        private bool _newSymbol;

        /// <summary>
        /// Created in InitOrderHelper. Sending, closing, rolling, exercising, duplicating and
        /// customizing orders all go through it, and it also gives the ticker its action texts.
        /// </summary>
        private PositionSendOrderHelper _orderHelper;

        /// <summary>
        /// Number of fast graph refreshes still due. updateGraph raises it, each timer tick lowers
        /// it by one, and a tick that finds zero puts the timer back to the slow 30000 ms interval.
        /// </summary>
        private int m_scheduledUpdates;

        /// <summary>
        /// Set by RestoreWorkspace when no layout file exists. AnalyzerView_Load then loads a starter
        /// chain.
        /// </summary>
        private bool _bFirstTimeUser;

        /// <summary>
        /// Confirmation text shown before Load Last and before Reset to Default, since both replace
        /// the current layout.
        /// </summary>
        protected static readonly string ChangeLayoutMessage = Resources.ChangeLayoutMessage;

        /// <summary>
        /// Skin name taken from the look-and-feel component before saved settings are applied, so
        /// Reset to Default can return to the built-in skin.
        /// </summary>
        private string m_DefaultSkin;

        /// <summary>
        /// Guard between the Save on Exit check item and the settings row. Each side sets it while
        /// writing the other, so the change event that results does not write the value back again.
        /// </summary>
        private bool m_bDisableToolBarEvent;

        /// <summary>
        /// Built over the six main dock panels, and told about skin changes at the end of
        /// AdjustVisualElementsToSkin.
        /// </summary>
        private PTAnalyzer.Controls.DockHelper _dockHelper;

        /// <summary>
        /// Data folder chosen by SetPaths. Every workspace file below is combined from it, and the
        /// model receives the same path.
        /// </summary>
        private string _ptaFolder;

        /// <summary>
        /// Dock layout XML, written by SaveWorkspace and read by RestoreWorkspace. When this file
        /// is absent at startup, the user is treated as a first-time user.
        /// </summary>
        private string _layoutFile;

        /// <summary>
        /// Settings XML, read by ReadSettings at construction and on Load Last, and written by
        /// SaveWorkspace.
        /// </summary>
        private string _settingsFile;

        /// <summary>
        /// Theoretical positions, saved from and read back into the theoretical position list.
        /// </summary>
        private string _positionsFile;

        /// <summary>
        /// Real positions file, handed to the real position list at initialization and also written
        /// by SaveWorkspace.
        /// </summary>
        private string _realPositionsFile;

        /// <summary>
        /// Symbols file that the lookup control loads its symbol list from.
        /// </summary>
        private string _symbolsFile;

        /// <summary>
        /// Ticker layout file, written by SaveWorkspace.
        /// </summary>
        private string _undLayoutFile;

        /// <summary>
        /// Order list layout, saved on workspace save and restored only when the file exists.
        /// </summary>
        private string _ordersListCtrlFile;

        /// <summary>
        /// Search panel layout, saved on workspace save and restored only when the file exists.
        /// </summary>
        private string _searchLayoutFile;

        /// <summary>
        /// Snapshot of the designer dock layout, taken in AnalyzerView_Load before any saved layout is
        /// applied. RestoreDefaultWorkspace replays it.
        /// </summary>
        private MemoryStream m_streamDefaultLayout = new MemoryStream();

        /// <summary>
        /// Handle passed in through SetWindowHandle. Both help actions post to it, and it is
        /// IntPtr.Zero until that call.
        /// </summary>
        private IntPtr _windowHandle;
        #endregion

        #region Controls
        /// <summary>
        /// Container for designer components, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Label under the symbol box that shows Loading, a load error, Cancelled, or a blank after
        /// success. Its bottom edge sets the splitter position of the top area.
        /// </summary>
        private DevExpress.XtraEditors.LabelControl labelSymbolError;
        private PTAnalyzer.Controls.CustomDockManager dockManager1;
        private PTAnalyzer.Controls.CustomDockPanel panelSpreadMtx;
        private ControlContainer dockPanel1_Container;
        private PTAnalyzer.Controls.CustomDockPanel panelManage;
        private ControlContainer controlContainer1;
        private PTAnalyzer.Controls.CustomDockPanel panelAnalyze;
        private ControlContainer controlContainer3;
        private PTAnalyzer.Controls.CustomDockPanel panelSettings;
        private ControlContainer controlContainer4;
        private PTAControls.Controls.SettingsControl.SettingsControl settingsControl1;
        private PTAControls.Controls.UnderlierControl.UnderlierTickerControl underlierTickerControl1;
        private BarSubItem barSubItemWorkspace;
        private BarSubItem barSubItemView;
        private BarCheckItem barCheckItemSaveOnExit;
        private BarButtonItem barButtonItemSave;
        private BarButtonItem barButtonItemRestore;
        private BarButtonItem barButtonItemDefault;
        /// <summary>
        /// Status-bar text for initialization, workspace and chain-load errors.
        /// </summary>
        private BarStaticItem barStaticItem1;
        /// <summary>
        /// Status-bar text that mirrors the order manager's last message, or shows the reason a
        /// spread was refused.
        /// </summary>
        private BarStaticItem barStaticItemMessage;
        private RibbonControl ribbonControl1;
        private RibbonPage ribbonPage1;
        private RibbonPageGroup ribbonPageGroup1;
        private BarButtonItem iHelp;
        private RibbonStatusBar ribbonStatusBar1;
        private BarButtonItem barButtonItem2;
        private DockingHostControl dockingHostControl1;
        private SymbolLookup.SymbolLookupControl symbolLookupControl1;
        private BarButtonItem barButtonItemTestOpen;
        private BarButtonItem barButtonItemTestSave;
        private BarCheckItem barCheckItemTestMode;
        private BarButtonItem barButtonItemTestRun;
        private BarButtonItem barButtonItemTestRunAll;
        /// <summary>
        /// Graph refresh timer. It starts at 5000 ms, is disabled during chain loads and is enabled
        /// again by updateGraph.
        /// </summary>
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Right-aligned status-bar item showing the data connection status.
        /// </summary>
        private BarStaticItem barStaticItem2;
        private BarCheckItem barCkSpreads;
        private BarCheckItem barCk2D;
        private BarCheckItem barCk3D;
        private BarCheckItem barCkThPos;
        private BarCheckItem barCkRPos;
        private BarCheckItem barCkSettings;
        private PTAnalyzer.Controls.CustomDockPanel panelTopContainer;
        private ImageCollection ribbonImageCollection;
        private BarButtonItem btnExit;
        private BarCheckItem barCkOrderView;
        private AutoHideContainer hideContainerRight;
        private RepositoryItemComboBox ri_cbSkin;
        private RibbonPage riPageAppearance;
        private RibbonPageGroup ribGroupAppearance;
        private DevExpress.XtraEditors.LabelControl label2;
        private RepositoryItemFontEdit ri_FontEdit;
        private BarEditItem btnFont;
        private RepositoryItemButtonEdit ri_btnFont;
        private FontDialog fontDialog1;
        private RibbonGalleryBarItem rgbiSkins;
        private RibbonPageGroup skinsRibbonPageGroup;
        private BarAndDockingController barAndDockingController1;
        private BarButtonItem barButtonItemResetFont;
        private BarEditItem cbFontSize;
        private RepositoryItemComboBox ri_cbFontSize;
        private PTAnalyzer.Controls.CustomDockPanel panelSearch;
        private ControlContainer controlContainer6;
        private PTAControls.Controls.SearchControl.SearchControl searchControl1;
        private BarCheckItem barCkSearch;
        private EmptySpaceItem emptySpaceItem2;
        /// <summary>
        /// Vertical split with the symbol box, ticker and error label on top and the docking host
        /// below.
        /// </summary>
        private SplitContainerControl splitContainerControl1;
        private LayoutControl layoutControlAnalyze;
        public PTAnalyzer.Controls.CtlGraphs _ctlGraphs;
        private LayoutControlGroup layoutControlGroupAnalyzeMain;
        private LayoutControl layoutControlManage;
        private LayoutControlGroup layoutControlGroupManageMain;
        private SplitterItem splitterItem2;
        private PTAnalyzer.Controls.PanelOrderEntry panelOrderEntry;
        private ControlContainer controlContainer2;
        private SpreadOrderControl spreadOrderControl1;
        private AutoHideContainer hideContainerBottom;
        private SplitterItem splitterAnalyze;
        private LayoutControlGroup layoutControlGroupGraphSlices;
        private LayoutControlGroup layoutControlGroupSlices;
        private EmptySpaceItem emptySpaceItem1;
        private LayoutControlItem layoutControlItemGraphs;
        private PTAnalyzer.Controls.CtlChains _ctlChains;
        private PTAnalyzer.Controls.CtlPositions _ctlPositions;
        private LayoutControlItem layoutControlItem1;
        private PTAnalyzer.Controls.CtlPortfolio _ctlPortfolio;
        private LayoutControlItem layoutControlItem2;
        /// <summary>
        /// Shows the wait form while a chain loads. It is closed on every load result.
        /// </summary>
        private SplashScreenManager splashScreenManager1;
        private DefaultLookAndFeel defaultLookAndFeel1;
        private SkinRegistration skinRegistration1;
        private PTAnalyzer.Controls.CtlOrders _ctlOrders;
        private LayoutControlItem layoutControlItem3;
        #endregion

        #region Construction
        /// <summary>
        /// The order of steps matters. The model is stored first because SetPaths writes the data
        /// folder into it, and controls exist only after InitializeComponent. Settings are read
        /// before the model is initialized with the settings data set, so the model starts from
        /// saved values. If the main setup fails, the form still opens, with symbol lookup disabled
        /// and the error in the status bar.
        /// </summary>
        public AnalyzerView(AnalyzerModel m, string sProgramPath)
        {
            m_GAModel = m;
            SetPaths(sProgramPath);
            InitializeComponent();
            GlobalMenuManager.MenuManager = ribbonControl1;
            _dockHelper = new PTAnalyzer.Controls.DockHelper(dockManager1, new DockPanel[] { panelAnalyze, panelManage, panelOrderEntry, panelSearch, panelSettings, panelSpreadMtx });
            // KeyPreview, set at build time, lets the form see keys before the focused child.
            // These two handlers pass every press and release to the ticker and the chain matrix.
            base.KeyDown += AnalyzerView_KeyDown;
            base.KeyUp += AnalyzerView_KeyUp;
            try
            {
                // Unhandled exceptions from the UI thread or from any other thread are shown in
                // the modal exception dialog.
                AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
                Application.ThreadException += ApplicationThreadException;
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Fatal("Fatal Exception", ex);
                ShowException(ex);
            }
            ((RepositoryItemButtonEdit)btnFont.Edit).ButtonClick += btnFont_ButtonClick;
            // Creates the data folder early. A failure is only reported, and construction
            // continues, so later saves into the folder can fail on their own.
            CreateOSProFolder();
            try
            {
                // The settings file is optional. Without it, the settings control keeps its
                // defaults.
                ReadSettings();
                // Runs after ReadSettings so the model is initialized with the loaded settings
                // data set, not the defaults.
                m_GAModel.Initialize(settingsControl1.DataSet);
                _ctlGraphs.SetModel(m_GAModel);
                _ctlChains.SetModel(m_GAModel);
                _ctlPositions.SetModel(m_GAModel);
                _ctlPortfolio.SetModel(m_GAModel);
                _ctlOrders.SetModel(m_GAModel);
                // Taken before ApplySkinFromSettings, so it holds the built-in skin rather than
                // the saved one.
                m_DefaultSkin = defaultLookAndFeel1.LookAndFeel.SkinName;
                ApplySkinFromSettings();
                RibbonSkinHelper.InitSkinGallery(rgbiSkins);
                rgbiSkins.Gallery.ItemClick += rgbiSkinsGallery_ItemClick;
                // Shows the size of the current font cast to int, so an 8.25 pt font appears as 8.
                cbFontSize.EditValue = (int)FontsHelper.GetCurrentFont().Size;
                ((RepositoryItemComboBox)cbFontSize.Edit).Items.AddRange(new int[5] { 8, 9, 10, 12, 14 });
                ((RepositoryItemComboBox)cbFontSize.Edit).SelectedValueChanged += btnFontSize_SelectedValueChanged;
                btnFont.EditValue = FontsHelper.FontToDisplayString(FontsHelper.GetCurrentFont());
                // Sub-menus use the current font in all four states. Each Font setting needs its
                // UseFont flag to take effect.
                barAndDockingController1.AppearancesBar.SubMenu.AppearanceMenu.Normal.Font = FontsHelper.GetCurrentFont();
                barAndDockingController1.AppearancesBar.SubMenu.AppearanceMenu.Normal.Options.UseFont = true;
                barAndDockingController1.AppearancesBar.SubMenu.AppearanceMenu.Hovered.Font = FontsHelper.GetCurrentFont();
                barAndDockingController1.AppearancesBar.SubMenu.AppearanceMenu.Hovered.Options.UseFont = true;
                barAndDockingController1.AppearancesBar.SubMenu.AppearanceMenu.Pressed.Font = FontsHelper.GetCurrentFont();
                barAndDockingController1.AppearancesBar.SubMenu.AppearanceMenu.Pressed.Options.UseFont = true;
                barAndDockingController1.AppearancesBar.SubMenu.AppearanceMenu.Disabled.Font = FontsHelper.GetCurrentFont();
                barAndDockingController1.AppearancesBar.SubMenu.AppearanceMenu.Disabled.Options.UseFont = true;
                InitSymbolLookupControl();
                m_GAModel.Engine.ConnectionStatus += Engine_ConnectionStatus;
                m_GAModel.OrderManager.LastMessage.PropertyChanged+=LastMessagePropertyChanged;
                m_GAModel.OrderManager.ConnectionState.PropertyChanged+=ConnectionState_PropertyChanged;
                // Results of AnalyzerModel.LoadChain arrive here, including errors and
                // cancellation.
                m_GAModel.LoadCompleted += GaModelLoadCompleted;
                // Price ticks and both volatility strategies redraw the graphs for the spreads
                // selected in the theoretical list.
                m_GAModel.PriceMonitor.PriceChanged+=Analyzing_PriceChanged;
                m_GAModel.Engine.VolatilityStrategy.DataChanged+=VolatilityStrategy_DataChanged;
                m_GAModel.Engine.VolatilityStrategy.StockVolStrategy.DataChanged+=VolatilityStrategy_DataChanged;
                dockManager1.Sizing+=dockManager1_Sizing;
                // This order is required. The order helper must exist before InitStockControl
                // gives it to the ticker, and the theoretical list must be initialized before
                // search and chains take its SpreadBuilder.
                InitOrderHelper();
                InitOrderListControl();
                InitStockControl();
                // Pulls the current trading connection once. Later changes arrive through
                // ConnectionState_PropertyChanged.
                SetTradingConnectionState();
                InitTheoPositionsControl();
                InitCampaignsControl();
                InitSearchControl();
                InitChainsControl();
                BindControls();
                // Shows the data status that held before the ConnectionStatus subscription,
                // because no event may come for it.
                SetDataConnectionStatus(m_GAModel.Engine.CurrentConnectionStatus);
                ribbonControl1.SizeChanged+=ribbonControl1_SizeChanged;
                settingsControl1.OnHelp += settingsControl1_OnHelp;
                settingsControl1.SettingsChanged+=settingsControl1_SettingsChanged;
                ribbonControl1.Minimized = true;
                barStaticItemMessage.Caption = (m_GAModel.OrderManager.LastMessage.HasValue ? m_GAModel.OrderManager.LastMessage.Value : "");
            }
            catch (Exception ex)
            {
                symbolLookupControl1.Enabled = false;
                barStaticItem1.Caption = $"INITIALIZATION FAILED! {ex.Message}";
                barStaticItem1.Appearance.ForeColor = AnalyzerInterface.Constants.ErrorForeColor;
                LogHelper.For(this).Fatal("FORM INITIALIZATION FAILED!", ex);
                ShowException(ex);
            }
        }
        #endregion

        #region Events
        public delegate void SymbolContextChange(string sSymbol);

        /// <summary>
        /// Raised with the symbol as typed when the user picks one in the lookup box, and with the
        /// leg symbol when a single-leg spread with no side is clicked in the matrix.
        /// </summary>
        public event SymbolContextChange OnFireSymbolContext;
        #endregion

        #region Initialize UI Controls
        private void InitOrderHelper()
        {
            // The helper gets the order entry panel, where it shows its order bar, and it shares
            // the form's splash manager.
            _orderHelper = new PositionSendOrderHelper(m_GAModel, this, panelOrderEntry);
            _orderHelper.SplashManager = splashScreenManager1;
            spreadOrderControl1.ViewModel.DataModel.AnalyzeOrder+=OrderBar_AnalyzeOrder;
        }

        private void OrderBar_AnalyzeOrder(object sender, ISpread spread)
        {
            // Sends the order bar's spread to theoretical positions with its own quantity
            // (useDefaultQuantity is false), then hides the order form.
            DropToTheoretical(new SpreadClickEventArgs(spread, Keys.None, useDefaultQuantity: false));
            _orderHelper.HideOrderForm();
        }

        private void dockManager1_Sizing(object sender, SizingEventArgs e)
        {

        }

        private void AnalyzerView_KeyUp(object sender, KeyEventArgs e)
        {
            underlierTickerControl1.ApplicationKeyEvent(sender, e);
            _ctlChains.spreadsMartixControl1.ApplicationKeyEvent(sender, e);
        }

        private void AnalyzerView_KeyDown(object sender, KeyEventArgs e)
        {
            underlierTickerControl1.ApplicationKeyEvent(sender, e);
            _ctlChains.spreadsMartixControl1.ApplicationKeyEvent(sender, e);
        }

        private void VolatilityStrategy_DataChanged(object sender)
        {
            // Graphs always follow the spreads that are selected and visible in the theoretical
            // positions list. See getSpreadsToGraph.
            _ctlGraphs.GraphPosition(getSpreadsToGraph(), updateRotating: true);
        }

        private void Analyzing_PriceChanged(object sender, EventArgs e)
        {
            _ctlGraphs.GraphPosition(getSpreadsToGraph(), updateRotating: true);
        }

        /// <summary>
        /// On failure the reason is logged, put in the status bar and shown in a message box.
        /// Nothing is thrown.
        /// </summary>
        private void CreateOSProFolder()
        {
            try
            {
                if (!Directory.Exists(_ptaFolder))
                {
                    Directory.CreateDirectory(_ptaFolder);
                }
            }
            catch (Exception exception)
            {
                string text = $"{Resources.CantCreateOSProFolder} {_ptaFolder}\n{exception.Message}\n{Resources.ConfigurationSettingsWillNotBeSaved}";
                barStaticItem1.Caption = text;
                barStaticItem1.Appearance.ForeColor = AnalyzerInterface.Constants.ErrorForeColor;
                LogHelper.For(this).Error(text, exception);
                XtraMessageBox.Show(text, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Used at construction and by Load Last. An absent file leaves the current settings as
        /// they are.
        /// </summary>
        private void ReadSettings()
        {
            if (File.Exists(_settingsFile))
            {
                settingsControl1.LoadSettings(_settingsFile);
            }
        }

        private void InitSymbolLookupControl()
        {
            // The lookup box shares its data with the portfolio's second lookup control, loads
            // symbols from _symbolsFile and reports picks through NewSymbol.
            symbolLookupControl1.MarketDataProvider = m_GAModel.MarketDataProvider;
            symbolLookupControl1.SymbolsFile = _symbolsFile;
            symbolLookupControl1.BindData(_ctlPortfolio.symbolLookupControl2);
            symbolLookupControl1.LoadSymbols();
            symbolLookupControl1.NewSymbol += symbolLookupControl1_NewSymbol;
        }

        private void InitStockControl()
        {
            // Each calculator is built from an indicator file under Indicators in the data folder:
            // tick.dat here, tpos.dat and tpsl.dat for theoretical positions, rpos.dat and
            // rposl.dat for real positions.
            underlierTickerControl1.DataCalculator = m_GAModel.CreateStockControlCalculator(Path.Combine(_ptaFolder, "Indicators", "tick.dat"));
            underlierTickerControl1.Initialize(m_GAModel.InstrumentsSet, m_GAModel.OrderManager.PositionInfoProvider);
            underlierTickerControl1.ActionTextProvider = _orderHelper;
            underlierTickerControl1.SpreadClick += UnderlierTickerControl1SpreadClick;
            underlierTickerControl1.SendOrder += underlierTickerControl1_OnSendOrder;
            underlierTickerControl1.ClosePosition += underlierTickerControl1_ClosePosition;
            underlierTickerControl1.CurrentSymbolChanged += underlierTickerControl1_CurrentSymbolChanged;
            underlierTickerControl1.SwitchToSymbol += underlierTickerControl1_SwitchToSymbol;
        }

        private void InitChainsControl()
        {
            // Chains reuse the theoretical list's spread builder, so InitTheoPositionsControl must
            // already have run. The matrix reads the currently selected spread from the order
            // bar's generated info.
            _ctlChains.SpreadBuilder = _ctlPositions.positionListControl1.SpreadBuilder;
            _ctlChains.spreadsMartixControl1.SpreadClick+=SpreadsMartixControl1SpreadClick;
            _ctlChains.spreadsMartixControl1.SendOrder+=spreadsMartixControl1_SendOrder;
            _ctlChains.spreadsMartixControl1.ClosePosition+=spreadsMartixControl1_ClosePosition;
            _ctlChains.spreadsMartixControl1.RollPosition+=spreadsMartixControl1_RollPosition;
            _ctlChains.spreadsMartixControl1.SelectedSpreadProvider=spreadOrderControl1.ViewModel.DataModel.GeneratedInfo;
        }

        private void InitTheoPositionsControl()
        {
            _ctlPositions.positionListControl1.SpreadDataCalculator = m_GAModel.CreateTheoPositionsControlSpreadsCalculator(Path.Combine(_ptaFolder, "Indicators", "tpos.dat"));
            _ctlPositions.positionListControl1.LegDataCalculator = m_GAModel.CreateTheoPositionsControlLegsCalculator(Path.Combine(_ptaFolder, "Indicators", "tpsl.dat"));
            // The theoretical list reads instruments from the model and order data from the order
            // manager's data set. Its data changes redraw the graphs.
            _ctlPositions.positionListControl1.Initialize(m_GAModel.InstrumentsSet, m_GAModel.OrderManager.DataSet);
            _ctlPositions.positionListControl1.PositionListDataChanged+=PositionListControl1PositionListDataChanged;
            _ctlPositions.positionListControl1.OnSendOrder+=positionListControl1_OnSendOrder;
            _ctlPositions.positionListControl1.OnClosePosition+=realPositionsListControl1_OnClosePosition;
            _ctlPositions.positionListControl1.OnRollPosition+=realPositionsListControl1_OnRollPosition;
        }

        private void InitCampaignsControl()
        {
            _ctlPortfolio.realPositionsListControl1.DataCalculator = m_GAModel.CreateRealPositionsControlCalculator(Path.Combine(_ptaFolder, "Indicators", "rpos.dat"));
            _ctlPortfolio.realPositionsListControl1.LegCalculator = m_GAModel.CreateRealPositionsControlLegsCalculator(Path.Combine(_ptaFolder, "Indicators", "rposl.dat"));
            // The real position list also receives _realPositionsFile.
            _ctlPortfolio.realPositionsListControl1.Initialize(m_GAModel.InstrumentsSet, m_GAModel.OrderManager.DataSet, _realPositionsFile);
            _ctlPortfolio.realPositionsListControl1.OnClosePosition+=realPositionsListControl1_OnClosePosition;
            _ctlPortfolio.realPositionsListControl1.OnRollPosition+=realPositionsListControl1_OnRollPosition;
            _ctlPortfolio.realPositionsListControl1.OnExercisePosition+=realPositionsListControl1_OnExercisePosition;
            _ctlPortfolio.realPositionsListControl1.OnLoadChain+=realPositionsListControl1_OnLoadChain;
            _ctlPortfolio.realPositionsListControl1.AnalyzeSpread+=realPositionsListControl1_AnalyzeSpread;
        }

        private void realPositionsListControl1_AnalyzeSpread(object sender, SpreadClickEventArgs e)
        {
            // Spreads with no legs are ignored. Otherwise the chain of the spread's underlying is
            // loaded, and then the spread goes to theoretical positions.
            if (e.Spread.Legs.Count != 0)
            {
                OnSymbolContextChange(e.Spread.GetUnderlying().Symbol.Value);
                DropToTheoretical(e);
            }
        }

        private void InitSearchControl()
        {
            // Search uses the same spread builder as the theoretical list. Copy to Theoretical
            // from search uses the default quantity.
            ISpreadBuilder spreadBuilder = _ctlPositions.positionListControl1.SpreadBuilder;
            ISearchControlDataModel dataModel = searchControl1.DataModel;
            m_GAModel.InitSearch(dataModel, spreadBuilder);
            searchControl1.DataModel.CopyToTheoretical+=SearchDataModel_CopyToTheoretical;
        }

        private void SearchDataModel_CopyToTheoretical(object sender, ISpread spread)
        {
            DropToTheoretical(new SpreadClickEventArgs(spread, Keys.None, useDefaultQuantity: true));
        }

        private void InitOrderListControl()
        {
            // The order list asks the form, through these callbacks, for cancels, replace checks,
            // price and quantity steps, market hours, and customized, duplicate or opposite
            // orders.
            _ctlOrders.orderListControl.Initialize(m_GAModel.InstrumentsSet, m_GAModel.OrderManager.DataSet);
            _ctlOrders.orderListControl.OnCancelOrder+=OnCancelOrder;
            _ctlOrders.orderListControl.OnCancelExercise+=OnCancelExercise;
            _ctlOrders.orderListControl.OnCanReplace+=OnCanReplace;
            _ctlOrders.orderListControl.OnGetPriceIncrement+=OnGetPriceIncrement;
            _ctlOrders.orderListControl.OnGetQuantityIncrement+=OnGetQuantityIncrement;
            _ctlOrders.orderListControl.OnIsMarketOpen+=OnIsMarketOpen;
            _ctlOrders.orderListControl.OnCustomizeOrder+=orderListControl_OnCustomizeOrder;
            _ctlOrders.orderListControl.OnCreateDuplicateOrder+=orderListControl_OnCreateDuplicateOrder;
            _ctlOrders.orderListControl.OnCreateOppositeOrder+=orderListControl_OnCreateOppositeOrder;
        }
        #endregion

        #region UI Events
        /// <summary>
        /// Does nothing in the designer. Any failure in the setup below leaves symbol lookup
        /// disabled and reports the error, but the last symbol is still loaded afterwards.
        /// </summary>
        private void AnalyzerView_Load(object sender, EventArgs e)
        {
            if (base.DesignMode)
            {
                return;
            }
            try
            {
                // Must come before RestoreWorkspace overwrites the layout. This snapshot of the
                // built-in layout is what Reset to Default replays.
                dockManager1.SaveLayoutToStream(m_streamDefaultLayout);
                RestoreWorkspace();
                AdjustVisualElementsToSkin();
                settingsControl1.InitRealtimeData(m_GAModel.OrderManager.DataSet);
                // A null column means a full refresh, which pushes every setting to the engine and
                // the child controls.
                settingsControl1_SettingsChanged(settingsControl1, null);
                dockManager1.ForceInitialize();
                ribbonControl1.ForceInitialize();
                ribbonControl1.Manager.DockManager=dockManager1;
                adjustUnderlyingPanelHeight(bShowErrorLabel: false);
                // A saved window position that cannot be read is ignored, and the form keeps its
                // default placement.
                try
                {
                    string windowPosition = settingsControl1.DataSet.Settings[0].WindowPosition;
                    if (!string.IsNullOrEmpty(windowPosition))
                    {
                        PositionFromString(windowPosition, this);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                symbolLookupControl1.Enabled = false;
                barStaticItem1.Caption = $"{Resources.INITIALIZATIONFAILED} {ex.Message}";
                barStaticItem1.Appearance.ForeColor = AnalyzerInterface.Constants.ErrorForeColor;
                LogHelper.For(this).FatalFormat("{0} {1}", Resources.FORMLOADFAILED, ex);
                ShowException(ex);
            }
            // Set even after a failed load, so that later load results are shown.
            _bFormLoaded = true;
            // Reloads the symbol saved by the last workspace save. A first-time user with no
            // layout file gets a fixed starter symbol instead.
            if (!string.IsNullOrEmpty(settingsControl1.DataSet.Settings[0].LastLoadedSymbol))
            {
                loadChain(settingsControl1.DataSet.Settings[0].LastLoadedSymbol);
            }
            else if (_bFirstTimeUser)
            {
                loadChain("SPY");
            }
        }

        /// <summary>
        /// Also run again by Load Last after the settings are reread.
        /// </summary>
        private void BindControls()
        {
            _ctlGraphs.BindControls();
            _ctlChains.BindControls();
            _ctlPositions.BindControls();
            _ctlPortfolio.BindControls();
            _ctlOrders.BindControls();
        }

        private void UnderlierTickerControl1SpreadClick(object sender, SpreadClickEventArgs e)
        {
            DropToTheoretical(e);
        }

        private void SetTradingConnectionState()
        {
            // Reads the connected flag, current user and mock flag from the order manager, and
            // passes the same three values to both position lists.
            m_GAModel.OrderManager.GetTradingConnectionState(out var IsConnected, out var sCurrentUser, out var ismock);
            _ctlPortfolio.realPositionsListControl1.SetConnected(IsConnected, sCurrentUser, ismock);
            _ctlPositions.positionListControl1.SetConnected(IsConnected, sCurrentUser, ismock);
        }

        private void ConnectionState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetTradingConnectionState();
        }

        private bool OnIsMarketOpen(object sender, string symbol)
        {
            // Without an order manager, the market is reported as closed.
            if (m_GAModel.OrderManager != null)
            {
                return m_GAModel.OrderManager.IsMarketOpen(symbol);
            }
            return false;
        }

        /// <summary>
        /// Quantity step for the order list. Stocks use the equity preference or 100, and every
        /// other type uses the option preference or 1. The int cast truncates any fraction.
        /// </summary>
        private int OnGetQuantityIncrement(object sender, InstrumentType type)
        {
            if (type == InstrumentType.Stock)
            {
                if (m_GAModel.OrderManager != null && m_GAModel.OrderManager.EquityPreferences != null)
                {
                    return (int)m_GAModel.OrderManager.EquityPreferences.QuantityInc;
                }
                return 100;
            }
            if (m_GAModel.OrderManager != null && m_GAModel.OrderManager.OptionPreferences != null)
            {
                return (int)m_GAModel.OrderManager.OptionPreferences.QuantityInc;
            }
            return 1;
        }

        /// <summary>
        /// Price step for the order list. Stocks use the equity preference or 0.01. Options derive
        /// the step from the instrument's minimum move, base code and last price, with the option
        /// preference as an input. When the symbol is not in the instrument set, the order
        /// manager's stored info for the order id supplies those values. Every other case returns
        /// 0.01.
        /// </summary>
        private double OnGetPriceIncrement(object sender, InstrumentType type, string symbol, string orderId)
        {
            if (type == InstrumentType.Stock)
            {
                if (m_GAModel.OrderManager != null && m_GAModel.OrderManager.EquityPreferences != null)
                {
                    return m_GAModel.OrderManager.EquityPreferences.PriceInc;
                }
                return 0.01;
            }
            if (m_GAModel.OrderManager != null && m_GAModel.OrderManager.OptionPreferences != null && m_GAModel.InstrumentsSet.Instruments != null)
            {
                AnalyzerInterface.IInstrument instrument = m_GAModel.InstrumentsSet.Instruments.BySymbol(symbol);
                if (instrument != null)
                {
                    return CommonFunctions.GetOptionPriceIncFromMinMove(instrument.MinMove.Value, (char)instrument.BaseCode.Value, instrument.Last.Value, m_GAModel.OrderManager.OptionPreferences.PriceInc);
                }
                // These starting values matter only through the ref call. If GetOrderSymbolInfo
                // returns false, the method falls through to 0.01.
                double UnderlyingPrice = 0.0;
                double MinMove = 0.0;
                short BaseCode = 109;
                if (m_GAModel.OrderManager.GetOrderSymbolInfo(orderId, ref MinMove, ref BaseCode, ref UnderlyingPrice))
                {
                    return CommonFunctions.GetOptionPriceIncFromMinMove(MinMove, (char)BaseCode, UnderlyingPrice, m_GAModel.OrderManager.OptionPreferences.PriceInc);
                }
            }
            return 0.01;
        }

        private bool OnCanReplace(object sender, string orderId)
        {
            return m_GAModel.OrderManager.CanReplaceOrder(orderId);
        }

        private void OnCancelOrder(object sender, CancelOrderEventArg orderEvent)
        {
            // An order id cancels just that order. An empty id means cancel all orders for
            // orderEvent.Symbol, which may be empty. The confirmation is asked only when the
            // option preference enables it, and IncludeGTC is passed negated.
            if (!string.IsNullOrEmpty(orderEvent.OrderId))
            {
                m_GAModel.OrderManager.CancelOrder(orderEvent.OrderId);
            }
            else
            {
                if (m_GAModel.OrderManager.OptionPreferences != null && m_GAModel.OrderManager.OptionPreferences.ShowCancelAllWarning)
                {
                    string text = $"{Resources.CancelOpenOrders} {(orderEvent.IncludeGTC ? Resources.including : Resources.excluding)} GTC/GTC+ GTD/GTD+";
                    if (!string.IsNullOrEmpty(orderEvent.Symbol))
                    {
                        text += $" for {orderEvent.Symbol.ToUpper()}";
                    }
                    // Answering No leaves every order in place.
                    if (XtraMessageBox.Show(text, Resources.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.No)
                    {
                        return;
                    }
                }
                m_GAModel.OrderManager.CancelAllOrderForSymbol(orderEvent.Symbol, !orderEvent.IncludeGTC);
            }
        }

        private void OnCancelExercise(object sender, CancelOrderEventArg orderEvent)
        {
            // Only a single exercise is cancelled. An empty id does nothing.
            if (!string.IsNullOrEmpty(orderEvent.OrderId))
            {
                m_GAModel.OrderManager.CancelOrder(orderEvent.OrderId);
            }
        }

        private void orderListControl_OnCustomizeOrder(object sender, CancelReplaceEventArg e)
        {
            // Duplicate, opposite and customize requests from the order list are passed straight
            // to the order helper.
            _orderHelper.OnCustomizeOrder(sender, e);
        }

        private void orderListControl_OnCreateOppositeOrder(object sender, CancelReplaceEventArg e)
        {
            _orderHelper.OnCreateOpposite(sender, e);
        }

        private void orderListControl_OnCreateDuplicateOrder(object sender, CancelReplaceEventArg e)
        {
            _orderHelper.OnCreateDuplicate(sender, e);
        }

        private void realPositionsListControl1_OnClosePosition(object sender, RealPositionEventArgs e)
        {
            // Closes from the real position list always show the order bar. Spreads with no legs
            // are ignored.
            if (e.Spread.Legs.Count != 0)
            {
                _orderHelper.OnClosePosition(sender, e.Spread, ShowOrderBar: true);
            }
        }

        /// <summary>
        /// Close actions show the order bar, so the order can be reviewed first. Only in quick
        /// trading mode does Ctrl-click send the order at once.
        /// </summary>
        private void spreadsMartixControl1_ClosePosition(object sender, RealPositionEventArgs e)
        {
            // The flag lands in OnClosePosition's ShowOrderBar parameter, as the named argument in
            // realPositionsListControl1_OnClosePosition shows. True keeps the bar, and quick mode
            // plus Ctrl gives false.
            bool autoSendOrder = true;
            if (settingsControl1.DataSet.Settings[0].QuickTradingMode && e.ModifierKeys == Keys.Control)
            {
                autoSendOrder = false;
            }
            _orderHelper.OnClosePosition(sender, e.Spread, autoSendOrder);
        }

        private void underlierTickerControl1_ClosePosition(object sender, RealPositionEventArgs e)
        {
            // Same rule as the chain matrix close: only Ctrl alone in quick trading mode gives
            // false.
            bool autoSendOrder = true;
            if (settingsControl1.DataSet.Settings[0].QuickTradingMode && e.ModifierKeys == Keys.Control)
            {
                autoSendOrder = false;
            }
            _orderHelper.OnClosePosition(sender, e.Spread, autoSendOrder);
        }

        private void spreadsMartixControl1_RollPosition(object sender, RollPositionEventArgs e)
        {
            // Spreads with no legs are ignored. TargetSpread is the roll destination, and the flag
            // follows the same rule as closing.
            if (e.Spread.Legs.Count != 0)
            {
                bool autoSendOrder = true;
                if (settingsControl1.DataSet.Settings[0].QuickTradingMode && e.ModifierKeys == Keys.Control)
                {
                    autoSendOrder = false;
                }
                _orderHelper.OnRollPosition(sender, e.Spread, e.TargetSpread, autoSendOrder);
            }
        }

        /// <summary>
        /// Rolls from the position lists have no target spread and always show the order bar.
        /// </summary>
        private void realPositionsListControl1_OnRollPosition(object sender, RollPositionEventArgs e)
        {
            _orderHelper.OnRollPosition(sender, e.Spread, null, true);
        }

        private void realPositionsListControl1_OnExercisePosition(object sender, SpreadClickEventArgs e)
        {
            // Exercise requests go to the order helper without a tradability check.
            _orderHelper.OnExercisePosition(sender, e.Spread);
        }

        private void realPositionsListControl1_OnLoadChain(object sender, SpreadClickEventArgs e)
        {
            // The chain is reloaded only when the underlying exists and differs from the loaded
            // symbol, which avoids reloading the same chain.
            if (e.Spread.Legs.Count != 0 && e.Spread.GetUnderlying()!=null && e.Spread.GetUnderlying().Symbol.Value != m_GAModel.CurrentLoadedSymbol)
            {
                OnSymbolContextChange(e.Spread.GetUnderlying().Symbol.Value);
            }
        }

        private void positionListControl1_OnSendOrder(object sender, SpreadClickEventArgs e)
        {
            // Every send path first passes IsSpreadTradable, which shows a message box for a
            // refused spread and sends nothing.
            if (IsSpreadTradable(e.Spread))
            {
                _orderHelper.OnSendOrder(sender, e);
            }
        }

        private void underlierTickerControl1_OnSendOrder(object sender, SpreadClickEventArgs e)
        {
            if (IsSpreadTradable(e.Spread))
            {
                _orderHelper.OnSendOrder(sender, e);
            }
        }

        private void spreadsMartixControl1_SendOrder(object sender, SpreadClickEventArgs e)
        {
            if (IsSpreadTradable(e.Spread))
            {
                _orderHelper.OnSendOrder(sender, e);
            }
        }

        private void underlierTickerControl1_SwitchToSymbol(object sender, string symbol)
        {
            // Here a ticker symbol switch only re-lays out the top area. The model update happens
            // in CurrentSymbolChanged.
            adjustUnderlyingPanelHeight(bShowErrorLabel: false);
        }

        private void underlierTickerControl1_CurrentSymbolChanged(object sender, EventArgs e)
        {
            // Sets the model's SelectedSymbol first. It then rebuilds the matrix with all
            // subscriptions, refilters both position lists, redraws the graphs and points search
            // at the symbol.
            string selectedSymbol = underlierTickerControl1.GetSelectedSymbol();
            m_GAModel.SelectedSymbol = selectedSymbol;
            _ctlChains.InitSpreadMatrix(RefreshAllSubs: true);
            _ctlPositions.SetPositionsControlFilter();
            _ctlPortfolio.SetPositionsControlFilter();
            _ctlGraphs.GraphPosition(getSpreadsToGraph(), updateRotating: true);
            m_GAModel.Engine.Search.SetSymbol(selectedSymbol);
        }

        /// <summary>
        /// Must be called before help is used. It also hands the handle to every child control that
        /// takes one.
        /// </summary>
        public void SetWindowHandle(IntPtr windowHandle)
        {
            _windowHandle = windowHandle;
            underlierTickerControl1.AppWindowHandle = windowHandle;
            _ctlChains.spreadsMartixControl1.AppWindowHandle = windowHandle;
            _ctlPositions.positionListControl1.AppWindowHandle = windowHandle;
            _ctlPortfolio.realPositionsListControl1.AppWindowHandle = windowHandle;
            _ctlOrders.orderListControl.AppWindowHandle = windowHandle;
            searchControl1.AppWindowHandle = windowHandle;
            _ctlGraphs.AppWindowHandle = windowHandle;
        }

        /// <summary>
        /// Trace of updateGraph(10, 1000): ticks 1 to 10 redraw each second while the count drops
        /// to 0. Tick 11 redraws and sets the interval to 30000, and the timer keeps running at
        /// that rate.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            _ctlGraphs.GraphPosition(getSpreadsToGraph(), updateRotating: true);
            if (m_scheduledUpdates > 0)
            {
                m_scheduledUpdates--;
            }
            else
            {
                timer1.Interval = 30000;
            }
        }

        /// <summary>
        /// Only ever raises the count and lowers the interval, so overlapping requests keep the
        /// longest and most frequent schedule. It always enables the timer.
        /// </summary>
        private void updateGraph(int times, int interval)
        {
            if (times > m_scheduledUpdates)
            {
                m_scheduledUpdates = times;
            }
            if (interval < timer1.Interval)
            {
                timer1.Interval = interval;
            }
            timer1.Enabled = true;
        }

        private void ribbonControl1_SizeChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Places the ticker 4 px right of the symbol box, and sets the top splitter 2 px below the
        /// error label. The label at Y 25 with height 8 gives 35.
        /// </summary>
        private void adjustUnderlyingPanelHeight(bool bShowErrorLabel)
        {
            int preferredHeight = underlierTickerControl1.GetPreferredHeight();
            underlierTickerControl1.Left = symbolLookupControl1.Right + 4;
            splitContainerControl1.SplitterPosition = labelSymbolError.Location.Y + labelSymbolError.Height + 2;
        }
        #endregion

        private void loadChain(string symbol)
        {
            // An empty symbol does nothing.
            if (symbol.Length == 0)
            {
                return;
            }
            // Stores the graph slice settings under the symbol being left. UpdateSlices in
            // GaModelLoadCompleted brings back those of the new symbol.
            _ctlGraphs.graphSlicesSerializer.UpdateMap(m_GAModel.CurrentLoadedSymbol);
            // The refresh timer stays off until a successful load calls updateGraph.
            timer1.Enabled = false;
            if (splashScreenManager1 != null && !splashScreenManager1.IsSplashFormVisible)
            {
                // The wait form is shown only if it is not already visible. GaModelLoadCompleted
                // closes it.
                splashScreenManager1.ShowWaitForm();
            }
            labelSymbolError.Appearance.Options.UseForeColor = false;
            labelSymbolError.ToolTip = labelSymbolError.Text = Resources.Loading;
            barStaticItem1.Caption = "";
            string text = symbol.ToUpper();
            adjustUnderlyingPanelHeight(bShowErrorLabel: true);
            // The model receives the upper-cased symbol, and its result comes back through
            // LoadCompleted.
            m_GAModel.LoadChain(text);
        }

        private void symbolLookupControl1_NewSymbol(object sender, SymbolLookup.SymbolLookupControl.NewSymbolEventArgs e)
        {
            _newSymbol = true;
            string symbol = e.Symbol;
            // Future roots are converted to the internal form before loading, while
            // OnFireSymbolContext still gets the symbol as typed.
            if (e.Type == InstrumentType.FutureRoot)
            {
                symbol = InstrumentHelper.MakeInternalFutureRoot(symbol);
            }
            loadChain(symbol);
            // The stock volatility adjustment is reset to 0 for every new pick.
            settingsControl1.DataSet.Settings[0].StockVolatilityAdjustment = 0.0;
            if (this.OnFireSymbolContext != null)
            {
                this.OnFireSymbolContext(e.Symbol);
            }
        }

        /// <summary>
        /// Public way to switch symbols: it shows the symbol in the lookup box and loads its chain.
        /// </summary>
        public void OnSymbolContextChange(string sSymbol)
        {
            symbolLookupControl1.Caption=sSymbol;
            loadChain(sSymbol);
        }

        /// <summary>
        /// Ignored until the form has loaded. An error is shown in the label and status bar, with
        /// the plain "Disconnected!" text swapped for the localized one. Cancel shows Cancelled.
        /// Success refreshes the ticker, filters and graphs, schedules ten refreshes one second
        /// apart and restores the slices for the symbol. The finally block closes any visible wait
        /// form on every path.
        /// </summary>
        private void GaModelLoadCompleted(AnalyzerModel.LoadCompletedEventArgs e)
        {
            try
            {
                if (_bFormLoaded)
                {
                    if (e.Error != null)
                    {
                        labelSymbolError.ForeColor = AnalyzerInterface.Constants.ErrorForeColor;
                        string message = e.Error;
                        if (message == "Disconnected!")
                        {
                            message = Resources.Disconnected;
                        }
                        labelSymbolError.ToolTip = labelSymbolError.Text = message;
                        barStaticItem1.Caption = message;
                        adjustUnderlyingPanelHeight(bShowErrorLabel: true);
                    }
                    else if (e.Cancelled)
                    {
                        labelSymbolError.ToolTip = labelSymbolError.Text = Resources.Cancelled;
                        adjustUnderlyingPanelHeight(bShowErrorLabel: true);
                    }
                    else
                    {
                        labelSymbolError.ToolTip = labelSymbolError.Text = " ";
                        initTickerControl(e.Symbol);
                        _ctlPositions.SetPositionsControlFilter();
                        _ctlPortfolio.SetPositionsControlFilter();
                        _ctlGraphs.GraphPosition(getSpreadsToGraph(), updateRotating: true);
                        updateGraph(10, 1000);
                        AnalyzerInterface.IInstrument instrument = m_GAModel.InstrumentsSet.Instruments.BySymbol(e.Symbol);
                        // The delayed-data warning appears only for lookup picks whose data is
                        // delayed by more than zero minutes, and only while the setting allows it.
                        // The dialog's result is stored back, so the user can turn it off.
                        if (_newSymbol && instrument != null && instrument.MinutesDelayed.Value > 0)
                        {
                            if (splashScreenManager1 != null && splashScreenManager1.IsSplashFormVisible)
                            {
                                // The wait form is closed before the warning dialog is shown.
                                splashScreenManager1.CloseWaitForm();
                            }
                            if (settingsControl1.DataSet.Settings[0].ShowDelayedDataWarning)
                            {
                                settingsControl1.DataSet.Settings[0].ShowDelayedDataWarning = PTAnalyzer.Dialogs.WarningDelayedData.ShowMessage();
                            }
                        }
                        adjustUnderlyingPanelHeight(bShowErrorLabel: false);
                        _ctlGraphs.graphSlicesSerializer.UpdateSlices(e.Symbol);
                        symbolLookupControl1.Caption=e.Symbol;
                    }
                    _newSymbol = false;
                }
            }
            finally
            {
                if (splashScreenManager1 != null && splashScreenManager1.IsSplashFormVisible)
                {
                    splashScreenManager1.CloseWaitForm();
                }
            }
        }

        private void LastMessagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Shows the order manager's last message, or an empty caption when it has none.
            barStaticItemMessage.Caption=(m_GAModel.OrderManager.LastMessage.HasValue ? m_GAModel.OrderManager.LastMessage.Value : "");
        }

        private void Engine_ConnectionStatus(object sender, EngineConnectionStatus status)
        {
            SetDataConnectionStatus(status);
        }

        /// <summary>
        /// Maps each engine status to a caption and color: green when connected, white while
        /// connecting and light coral for every failure state. Any other value leaves the item as
        /// it was.
        /// </summary>
        private void SetDataConnectionStatus(EngineConnectionStatus status)
        {
            switch (status)
            {
                case EngineConnectionStatus.Aborted:
                    barStaticItem2.Caption = Resources.ConnectionAborted;
                    barStaticItem2.Appearance.ForeColor = Color.LightCoral;
                    break;
                case EngineConnectionStatus.Connected:
                    barStaticItem2.Caption = Resources.Online;
                    barStaticItem2.Appearance.ForeColor = Color.LightGreen;
                    break;
                case EngineConnectionStatus.Connecting:
                    barStaticItem2.Caption = Resources.Connecting;
                    barStaticItem2.Appearance.ForeColor = Color.White;
                    break;
                case EngineConnectionStatus.ExitingApp:
                    barStaticItem2.Caption = Resources.ConnectionExitedForUpgrade;
                    barStaticItem2.Appearance.ForeColor = Color.LightCoral;
                    break;
                case EngineConnectionStatus.InsufficientDiskSpace:
                    barStaticItem2.Caption = Resources.NoDiskSpace;
                    barStaticItem2.Appearance.ForeColor = Color.LightCoral;
                    break;
                case EngineConnectionStatus.Offline:
                    barStaticItem2.Caption = Resources.Offline;
                    barStaticItem2.Appearance.ForeColor = Color.LightCoral;
                    break;
                case EngineConnectionStatus.Reset:
                    barStaticItem2.Caption = Resources.ConnectionReset;
                    barStaticItem2.Appearance.ForeColor = Color.LightCoral;
                    break;
                case EngineConnectionStatus.NotConnected:
                    barStaticItem2.Caption = Resources.ConnectionUnknown;
                    barStaticItem2.Appearance.ForeColor = Color.LightCoral;
                    break;
            }
        }

        #region Error Handling And Workspace Load/Save
        /// <summary>
        /// Modal. Used by both global exception handlers and by the setup catch blocks.
        /// </summary>
        public static void ShowException(Exception e)
        {
            PTAnalyzer.Dialogs.ExceptionDialog exceptionDialog = new PTAnalyzer.Dialogs.ExceptionDialog();
            exceptionDialog.SetException(e);
            exceptionDialog.ShowDialog();
        }

        private static void ApplicationThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ShowException(e.Exception);
        }

        private static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            // No dialog is shown when no object is given.
            if (ex != null)
            {
                ShowException(ex);
            }
        }
        #endregion

        private void AnalyzerView_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Saves only when Save on Exit is set in the settings row. Closing is never cancelled
            // here.
            if (settingsControl1.DataSet.Settings[0].WorkspaceSaveOnExit)
            {
                SaveWorkspace();
            }
        }

        private void initTickerControl(string loadedSymbol)
        {
            // Lists the underlyings of the loaded symbol, capped at ProximityOnFutures. Five
            // underlyings with a setting of 3 show the first three. With none, the ticker is left
            // unchanged.
            IEnumerable<string> underlyingSymbols = (from i in m_GAModel.GetUnderlyings(loadedSymbol)
                                          select i.Symbol.Value);
            if (underlyingSymbols.Count() != 0)
            {
                int maxFuturesLoad = settingsControl1.DataSet.Settings[0].ProximityOnFutures;
                underlierTickerControl1.SetSymbols(underlyingSymbols.Take(maxFuturesLoad).ToArray());
                adjustUnderlyingPanelHeight(bShowErrorLabel: false);
            }
        }

        private void RaiseOptionSymbolLinking(ISpread s)
        {
            // Only single-leg spreads raise OnFireSymbolContext, with that leg's symbol. An empty
            // symbol or no subscriber does nothing.
            if (s.Legs.Count != 1)
            {
                return;
            }
            string symbol = s.Legs[0].DataRow.Symbol.Value;
            if (!string.IsNullOrEmpty(symbol) && this.OnFireSymbolContext != null)
            {
                this.OnFireSymbolContext(symbol);
            }
        }

        private void AddToOrderBar(SpreadClickEventArgs e)
        {
            // Passes the click, with its spread, to the order helper's order bar.
            _orderHelper.OnAddToOrderBar(e);
        }

        private void DropToTheoretical(SpreadClickEventArgs e)
        {
            ISpread spread = e.Spread;
            // Does nothing when no spread type is selected in the chains or the spread is refused.
            // Otherwise it shows and activates the Analysis panel, loads the underlying's chain if
            // it differs, filters theoretical positions to that symbol, hands the spread to the
            // list and redraws.
            if (_ctlChains.GetSpreadType().Length != 0 && IsSpreadTradable(spread))
            {
                if (e.UseDefaultQuantity)
                {
                    // Applied before the spread is handed over, so it arrives with the default
                    // quantity.
                    _orderHelper.SetDefaultQuantity(spread);
                }
                if (panelAnalyze.Visibility != DevExpress.XtraBars.Docking.DockVisibility.Visible)
                {
                    panelAnalyze.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Visible;
                }
                dockManager1.ActivePanel=panelAnalyze;
                string underlyingSymbol = spread.GetUnderlying().Symbol.Value;
                if (m_GAModel.CurrentLoadedSymbol != underlyingSymbol)
                {
                    loadChain(underlyingSymbol);
                }
                _ctlPositions.PositionsFilter = ShowPositionsType.SymbolOnly;
                _ctlPositions.positionListControl1.SetSpread(spread);
                _ctlGraphs.GraphPosition(getSpreadsToGraph(), updateRotating: true);
            }
        }

        private void SpreadsMartixControl1SpreadClick(object sender, SpreadClickEventArgs e)
        {
            // A spread with no side is a plain symbol link, not a trade.
            if (e.Spread.Side == Side.Undefined)
            {
                RaiseOptionSymbolLinking(e.Spread);
                return;
            }
            // Only Ctrl alone adds to the order bar. Ctrl with Shift falls through to the drop
            // below.
            if (e.ModifierKeys == Keys.Control)
            {
                AddToOrderBar(e);
                return;
            }
            DropToTheoretical(e);
            AnalyzerInterface.IInstrument underlying = e.Spread.GetUnderlying();
            if (underlying != null)
            {
                // After the drop, the ticker selects the spread's underlying, which triggers
                // CurrentSymbolChanged.
                underlierTickerControl1.SetSelectedSymbol(underlying.Symbol.Value);
            }
        }

        private void PositionListControl1PositionListDataChanged(object sender, DataColumnChangeEventArgs e)
        {
            _ctlGraphs.GraphPosition(getSpreadsToGraph(), updateRotating: true);
        }

        private void settingsControl1_SettingsChanged(object sender, DataColumn col)
        {
            // Applies one changed column, or every setting when col is null, as Load passes. The
            // five child panels get the change first. Each later block runs on a full refresh or
            // when col is one of its columns, except the volatility average parameters, which are
            // rebuilt on every call.
            bool fullRefresh = col == null;
            SettingsDataSet.SettingsRow row = settingsControl1.DataSet.Settings[0];
            SettingsDataSet.SettingsDataTable settingsDataTable = row.Table as SettingsDataSet.SettingsDataTable;
            _ctlGraphs.SettingsChanged(row, col);
            _ctlChains.SettingsChanged(row, col);
            _ctlPositions.SettingsChanged(row, col);
            _ctlPortfolio.SettingsChanged(row, col);
            _ctlOrders.SettingsChanged(row, col);
            if (fullRefresh && !m_bDisableToolBarEvent)
            {
                // Updates the check item without letting its CheckedChanged handler write the
                // value back into the row.
                m_bDisableToolBarEvent = true;
                barCheckItemSaveOnExit.Checked = row.WorkspaceSaveOnExit;
                m_bDisableToolBarEvent = false;
            }
            if (fullRefresh && !row.IsSymbolSelectorStateNull())
            {
                symbolLookupControl1.SetState(row.SymbolSelectorState);
            }
            if (fullRefresh || col == settingsDataTable.SymbolSelectorMruSizeColumn)
            {
                symbolLookupControl1.MaxMruSymbols=row.SymbolSelectorMruSize;
            }
            if (fullRefresh || col == settingsDataTable.ShowOptionCategoryColumn)
            {
                m_GAModel.Engine.Search.MktOutlookCatBuilder.ShowOptions = (ShowOptionCategory)row.ShowOptionCategory;
            }
            if (fullRefresh || col == settingsDataTable.ClickActionColumn)
            {
                underlierTickerControl1.LeftClickAction=(ClickAction)row.ClickAction;
            }
            if (fullRefresh || col == settingsDataTable.ProximityOnFuturesColumn)
            {
                // Raising the limit above the engine's current one reloads a loaded future-root
                // chain so more contracts arrive. A lower or equal value on a single-column change
                // re-trims the ticker, then stores the limit. With the engine at 3, a setting of 5
                // reloads, and a setting of 2 shows two contracts. On a full refresh a lower value
                // leaves the engine as it is.
                if (m_GAModel.Engine.MaxFuturesLoad < row.ProximityOnFutures)
                {
                    m_GAModel.Engine.MaxFuturesLoad = row.ProximityOnFutures;
                    if (!string.IsNullOrEmpty(m_GAModel.CurrentLoadedSymbol) && m_GAModel.CurrentLoadedSymbol.IsInternalFutureRoot())
                    {
                        loadChain(m_GAModel.CurrentLoadedSymbol);
                    }
                }
                else if (!fullRefresh)
                {
                    if (!string.IsNullOrEmpty(m_GAModel.CurrentLoadedSymbol) && m_GAModel.CurrentLoadedSymbol.IsInternalFutureRoot())
                    {
                        initTickerControl(m_GAModel.CurrentLoadedSymbol);
                    }
                    m_GAModel.Engine.MaxFuturesLoad = row.ProximityOnFutures;
                }
            }
            if (fullRefresh || col == settingsDataTable.FractionsAsDecimalsColumn)
            {
                FormattersFactory.FormatType = (PriceFormatType)row.FractionsAsDecimals;
            }
            if (fullRefresh || col == settingsDataTable.BarsBackColumn)
            {
                // BarsBack is assigned only when it differs.
                if (m_GAModel.Engine.BarsBack != row.BarsBack)
                {
                    m_GAModel.Engine.BarsBack = row.BarsBack;
                }
            }
            if (fullRefresh || col == settingsDataTable.PricingModelColumn)
            {
                m_GAModel.Engine.Model = (PricingModelId)row.PricingModel;
            }
            if (fullRefresh || col == settingsDataTable.InterestRateFixedValueColumn || col == settingsDataTable.InterestRateAllowTrimColumn || col == settingsDataTable.InterestRateSliderPosColumn || col == settingsDataTable.InterestRateTrimValueColumn || col == settingsDataTable.InterestRateFromColumn || col==settingsDataTable.InterestRateToColumn || col == settingsDataTable.InterestRateTypeColumn)
            {
                // With no rate from the calculator (double.MinValue) or a status message, the
                // fixed percent is used and the status is shown as the auto value. Otherwise type
                // 0 means fixed, and any other type takes the calculator rate. The fixed percent
                // becomes a fraction capped at 1.0: 4.5 gives 0.045, and 250 gives 1.0.
                if (m_GAModel.Engine.RateCalculator.Rate == double.MinValue || !string.IsNullOrEmpty(m_GAModel.Engine.RateCalculator.Status))
                {
                    m_GAModel.Engine.InterestRate = ((row.InterestRateFixedValue / 100.0 < 1.0) ? (row.InterestRateFixedValue / 100.0) : 1.0);
                    row.InterestRateAutoValue = m_GAModel.Engine.RateCalculator.Status;
                }
                else if (row.InterestRateType == 0)
                {
                    m_GAModel.Engine.InterestRate = ((row.InterestRateFixedValue / 100.0 < 1.0) ? (row.InterestRateFixedValue / 100.0) : 1.0);
                    row.InterestRateAutoValue = $"{m_GAModel.Engine.RateCalculator.Rate:P2}";
                }
                else
                {
                    m_GAModel.Engine.InterestRate = m_GAModel.Engine.RateCalculator.Rate;
                    row.InterestRateAutoValue = $"{m_GAModel.Engine.RateCalculator.Rate:P2}";
                }
            }
            if (fullRefresh)
            {
                // The core calculator is reset only on a full refresh.
                m_GAModel.Engine.CoreCalculator.Reset();
            }
            if (fullRefresh || col == settingsDataTable.UpdateRateColumn)
            {
                m_GAModel.Engine.TimerInterval = row.UpdateRate;
            }
            if (fullRefresh || col == settingsDataTable.UseMidAsPriceColumn)
            {
                bool useMidAsPriceColumn = row.UseMidAsPrice;
                // The model and both calculators get the same mid-price flag, so prices stay
                // consistent.
                m_GAModel.UseMidPrice = useMidAsPriceColumn;
                m_GAModel.Engine.GraphCalculator.UseMidPrice = useMidAsPriceColumn;
                m_GAModel.Engine.CoreCalculator.UseMidPrice = useMidAsPriceColumn;
            }
            if (fullRefresh || col == settingsDataTable.ShowPositionsForAllAccountsColumn || col == settingsDataTable.OrderEntryAccountColumn || col==settingsDataTable.FuturesOrderEntryAccountColumn)
            {
                // An empty account string is used when positions for all accounts are shown.
                // Otherwise the order-entry accounts filter the ticker's positions.
                underlierTickerControl1.PositionsProvider.EquitiesAccount = (row.ShowPositionsForAllAccounts ? "" : row.OrderEntryAccount);
                underlierTickerControl1.PositionsProvider.FuturesAccount = (row.ShowPositionsForAllAccounts ? "" : row.FuturesOrderEntryAccount);
            }
            if (fullRefresh || col == settingsDataTable.ProximityOnStrikesBelowColumn || col == settingsDataTable.ProximityOnStrikesAboveColumn)
            {
                // Strike proximity is the average of the below and above counts. The same value
                // feeds StrikeProximity in the average parameters.
                m_GAModel.Engine.ProximityOnStrikes = (row.ProximityOnStrikesBelow + row.ProximityOnStrikesAbove) / 2;
            }
            if (fullRefresh || col == settingsDataTable.ProximityOnExpirationsColumn)
            {
                m_GAModel.Engine.NumExpirations = row.ProximityOnExpirations;
            }
            // Rebuilt on every call, whatever the column, from the three exclusion flags and the
            // strike average.
            m_GAModel.Engine.CoreCalculator.AverageParameters = new MarketDataEngine.VolatilityAverageParameters
            {
                ExcludeZeroBids = row.ExcludeOptionsWithZeroBidPrices,
                ExcludeZeroOpenInterest = row.ExcludeOptionsWithZeroOpenInterest,
                ExcludeOutsideStrikeProximity = row.ExcludeOptionsOutsideOfStrikeProximity,
                StrikeProximity = (row.ProximityOnStrikesBelow + row.ProximityOnStrikesAbove) / 2
            };
            if (fullRefresh || col == settingsDataTable.GreeksDecimalsColumn)
            {
                FormattersFactory.GreeksFormatProvider.Places = row.GreeksDecimals;
            }
            if (fullRefresh || col == settingsDataTable.ProbDecimalsColumn)
            {
                FormattersFactory.ProbabilityFormatProvider.Places = row.ProbDecimals;
            }
            // Turning quick trading on asks for confirmation, and No writes false back into the
            // row. A full refresh never asks.
            if (!fullRefresh && col == settingsDataTable.QuickTradingModeColumn && row.QuickTradingMode)
            {
                DialogResult dialogResult = XtraMessageBox.Show(Resources.QuickTradeModeWarning, "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                if (dialogResult == DialogResult.No)
                {
                    row.QuickTradingMode = false;
                }
            }
            // Graphs are redrawn after every settings change.
            _ctlGraphs.GraphPosition(getSpreadsToGraph(), updateRotating: true);
        }

        /// <summary>
        /// Creates the folder if needed and writes window position, symbol selector state and last
        /// symbol into the settings row before saving it. It then writes each layout and position
        /// file and serializes the graph slices. The first failure stops the remaining steps, and
        /// it is logged and shown in the status bar, not thrown.
        /// </summary>
        public void SaveWorkspace()
        {
            try
            {
                if (!Directory.Exists(_ptaFolder))
                {
                    Directory.CreateDirectory(_ptaFolder);
                }
                settingsControl1.DataSet.Settings[0].WindowPosition = PositionToString(this);
                dockManager1.SaveLayoutToXml(_layoutFile);
                settingsControl1.DataSet.Settings[0].SymbolSelectorState = symbolLookupControl1.GetState();
                // This caption becomes LastLoadedSymbol, which Load reloads on the next start.
                settingsControl1.DataSet.Settings[0].LastLoadedSymbol = symbolLookupControl1.Caption;
                settingsControl1.SaveSettings(_settingsFile);
                _ctlPositions.positionListControl1.SavePositions(_positionsFile);
                _ctlPortfolio.realPositionsListControl1.SavePositions(_realPositionsFile);
                underlierTickerControl1.SaveLayout(_undLayoutFile);
                _ctlOrders.orderListControl.SaveLayout(_ordersListCtrlFile);
                searchControl1.SaveLayout(_searchLayoutFile);
                _ctlPortfolio.SaveLayout();
                _ctlPositions.SaveLayout();
                _ctlChains.SaveLayout();
                // Stores the slices of the current symbol before serializing all of them.
                _ctlGraphs.graphSlicesSerializer.UpdateMap(m_GAModel.CurrentLoadedSymbol);
                _ctlGraphs.graphSlicesSerializer.Serialize();
            }
            catch (Exception e)
            {
                LogHelper.For(this).Error("Failed to Save Layout", e);
                barStaticItem1.Caption = Resources.workspaceErr;
                barStaticItem1.Caption = barStaticItem1.Caption + " " + e.Message;
            }
        }

        public void RestoreWorkspace()
        {
            // Each part is tried on its own. A failure clears allRestored, but later parts still
            // run, and one status message covers them all. Absent position, order or search files
            // are skipped.
            bool allRestored = true;
            if (File.Exists(_layoutFile))
            {
                try
                {
                    dockManager1.RestoreLayoutFromXml(_layoutFile);
                    // Whatever the file held, the order entry panel is put back to auto-hide at
                    // its default height.
                    panelOrderEntry.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
                    panelOrderEntry.SetDefaultHeight();
                }
                catch (Exception ex)
                {
                    LogHelper.For(this).Error("Exception reading layout", ex);
                    allRestored = false;
                }
            }
            else
            {
                _bFirstTimeUser = true;
            }
            if (File.Exists(_positionsFile))
            {
                try
                {
                    _ctlPositions.positionListControl1.ReadPositions(_positionsFile);
                }
                catch (Exception ex)
                {
                    LogHelper.For(this).Error("Exception reading theoretical positions", ex);
                    allRestored = false;
                }
            }
            // The three panels restore their own layouts and report success as a bool.
            if (!_ctlPortfolio.RestoreLayout())
            {
                allRestored = false;
            }
            if (!_ctlPositions.RestoreLayout())
            {
                allRestored = false;
            }
            if (!_ctlChains.RestoreLayout())
            {
                allRestored = false;
            }
            if (File.Exists(_ordersListCtrlFile))
            {
                try
                {
                    _ctlOrders.orderListControl.RestoreLayout(_ordersListCtrlFile);
                }
                catch (Exception ex)
                {
                    LogHelper.For(this).Error("Exception reading orders control layout", ex);
                    allRestored = false;
                }
            }
            if (File.Exists(_searchLayoutFile))
            {
                try
                {
                    searchControl1.RestoreLayout(_searchLayoutFile);
                }
                catch (Exception ex)
                {
                    LogHelper.For(this).Error("Exception reading search control layout", ex);
                    allRestored = false;
                }
            }
            if (!allRestored)
            {
                LogHelper.For(this).Error("Exception while reading workspace");
                barStaticItem1.Caption = Resources.workspaceRestoreErr;
                barStaticItem1.Appearance.ForeColor = AnalyzerInterface.Constants.ErrorForeColor;
            }
        }

        public void RestoreDefaultWorkspace()
        {
            try
            {
                // Settings are reset to defaults except spread type, spread width and expiration
                // width, which are read first and written back.
                string spreadType = _ctlChains.GetSpreadType();
                int spreadWidth = settingsControl1.DataSet.Settings[0].SpreadWidth;
                int expirationWidth = settingsControl1.DataSet.Settings[0].ExpirationWidth;
                settingsControl1.LoadDefaultSettings();
                settingsControl1.DataSet.Settings[0].CurrentSpreadType = spreadType;
                settingsControl1.DataSet.Settings[0].SpreadWidth = spreadWidth;
                settingsControl1.DataSet.Settings[0].ExpirationWidth = expirationWidth;
                // The stream position is at its end after SaveLayoutToStream or a previous replay,
                // so it must be rewound.
                m_streamDefaultLayout.Seek(0L, SeekOrigin.Begin);
                dockManager1.RestoreLayoutFromStream(m_streamDefaultLayout);
                _ctlChains.RestoreDefaultLayout();
                _ctlPositions.RestoreDefaultLayout();
                _ctlPortfolio.RestoreDefaultLayout();
                underlierTickerControl1.RestoreDefaultLayout();
                _ctlOrders.orderListControl.RestoreDefaultLayout();
                searchControl1.RestoreDefaultLayout();
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception Restoring Default workspace", ex);
            }
        }

        public string GetProgramPath()
        {
            return _ptaFolder;
        }

        /// <summary>
        /// Refreshes the status message, then refuses spreads with a non-standard option leg, spreads with
        /// index legs and spreads with future-option legs. Each refusal shows a message box.
        /// </summary>
        private bool IsSpreadTradable(ISpread spread)
        {
            // The status message is refreshed before any check, so a refusal message below
            // replaces it.
            barStaticItemMessage.Caption=(m_GAModel.OrderManager.LastMessage.HasValue ? m_GAModel.OrderManager.LastMessage.Value : "");
            if (spread.HasNonStandardOptionLeg())
            {
                string message = Resources.Nonstandardspreadnottradable;
                XtraMessageBox.Show(message, Resources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                barStaticItemMessage.Caption=message;
                return false;
            }
            // Only the first index symbol found is named in the message.
            IEnumerable<ISynchronized<string>> indexSymbols = (from l in spread.Legs
                                                         where l.DataRow.Type.Value == InstrumentType.Index
                                                         select l.DataRow.Symbol).Distinct();
            if (indexSymbols.Count() > 0)
            {
                string message = string.Format(Resources.SymbolnottradableFormat, indexSymbols.ElementAt(0).Value);
                XtraMessageBox.Show(message, Resources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                barStaticItemMessage.Caption=message;
                return false;
            }
            IEnumerable<ISynchronized<string>> futureOptionSymbols = (from l in spread.Legs
                                                          where l.DataRow.Type.Value == InstrumentType.FutureOption
                                                          select l.DataRow.Symbol).Distinct();
            if (futureOptionSymbols.Count() > 0)
            {
                string message = "Trading of Future Options is not yet supported";
                XtraMessageBox.Show(message, Resources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                barStaticItemMessage.Caption=message;
                return false;
            }
            return true;
        }

        private void SetPaths(string sProgramPath)
        {
            // With a program path of X\bin, the folder is X\OSPro. A path with no parent, or an
            // empty path, falls back to ..\OSPro relative to the working directory.
            if (!string.IsNullOrEmpty(sProgramPath))
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(sProgramPath);
                _ptaFolder = ((directoryInfo.Parent != null) ? (directoryInfo.Parent.FullName + "\\OSPro") : "..\\OSPro");
            }
            else
            {
                _ptaFolder = "..\\OSPro";
            }
            // The model gets the same folder, so both sides write under it.
            m_GAModel.PTAFolder = _ptaFolder;
            _layoutFile = Path.Combine(_ptaFolder, "PTALayout.xml");
            _settingsFile = Path.Combine(_ptaFolder, "PTASettings.xml");
            _positionsFile = Path.Combine(_ptaFolder, "Positions.xml");
            _symbolsFile = Path.Combine(_ptaFolder, "Symbols.xml");
            _undLayoutFile = Path.Combine(_ptaFolder, "UndLayout.xml");
            _realPositionsFile = Path.Combine(_ptaFolder, "RealPositions.xml");
            _ordersListCtrlFile = Path.Combine(_ptaFolder, "OrdersViewLayout.xml");
            _searchLayoutFile = Path.Combine(_ptaFolder, "SearchLayout.xml");
        }

        private void dockManager1_BeforeLoadLayout(object sender, DevExpress.Utils.LayoutAllowEventArgs e)
        {
            // Saved dock layouts with no version or a version below 8 are not applied. The dock
            // manager's LayoutVersion is 8, and the built-in layout then stays.
            int version = ((!string.IsNullOrEmpty(e.PreviousVersion)) ? Convert.ToInt32(e.PreviousVersion) : 0);
            if (version < 8)
            {
                e.Allow = false;
            }
        }

        private ISpread[] getSpreadsToGraph()
        {
            // Returns the selected visible spreads of the theoretical list, or an empty array when
            // there are none. It never returns null.
            List<ISpread> list = new List<ISpread>();
            ISpread[] selectedVisibleSpreads = _ctlPositions.positionListControl1.GetSelectedVisibleSpreads();
            if (selectedVisibleSpreads != null && selectedVisibleSpreads.Length != 0)
            {
                list.AddRange(selectedVisibleSpreads);
            }
            return list.ToArray();
        }

        private void BarButtonItemSaveItemClick(object sender, ItemClickEventArgs e)
        {
            SaveWorkspace();
        }

        private void BarButtonItemRestoreItemClick(object sender, ItemClickEventArgs e)
        {
            // After confirmation, rereads settings, rebinds the panels, restores the layouts and
            // reapplies the saved skin.
            if (XtraMessageBox.Show(ChangeLayoutMessage, Resources.LoadLast, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                ReadSettings();
                BindControls();
                RestoreWorkspace();
                ApplySkinFromSettings();
            }
        }

        private void BarButtonItemDefaultItemClick(object sender, ItemClickEventArgs e)
        {
            // After confirmation, also returns to the skin captured in m_DefaultSkin.
            if (XtraMessageBox.Show(ChangeLayoutMessage, Resources.ResettoDefault, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                RestoreDefaultWorkspace();
                ApplySkin(m_DefaultSkin);
            }
        }

        private void BarCheckItemSaveOnExitCheckedChanged(object sender, ItemClickEventArgs e)
        {
            if (!m_bDisableToolBarEvent)
            {
                // Writes the check state into the settings row and refreshes the settings control,
                // while the guard keeps SettingsChanged from writing it back.
                m_bDisableToolBarEvent = true;
                settingsControl1.DataSet.Settings[0].WorkspaceSaveOnExit = barCheckItemSaveOnExit.Checked;
                settingsControl1.Refresh();
                m_bDisableToolBarEvent = false;
            }
        }
        
        private string PositionToString(Form frm)
        {
            // Format is X|Y|Width|Height|WindowState, for example 100|50|1200|800|Normal.
            // PositionFromString parses the same order.
            return frm.Location.X.ToString() + "|" + frm.Location.Y + "|" + frm.Size.Width + "|" + frm.Size.Height + "|" + frm.WindowState;
        }

        /// <summary>
        /// Maximized restores only the location before maximizing. Minimized and any other state
        /// are skipped. Normal applies location and size when both fit the screens, or only the
        /// size when just that fits. Parse errors are logged and the defaults are kept.
        /// bOverrideSize skips the checks and widens the form by one pixel.
        /// </summary>
        private void PositionFromString(string sWindowPos, Form form, bool bOverrideSize = false)
        {
            if (string.IsNullOrEmpty(sWindowPos))
            {
                return;
            }
            try
            {
                string[] parts = sWindowPos.Split('|');
                Point point = new Point(int.Parse(parts[0]), int.Parse(parts[1]));
                Size size = new Size(int.Parse(parts[2]), int.Parse(parts[3]));
                string windowState = parts[4];
                if (windowState != null)
                {
                    if (windowState != "Normal")
                    {
                        if (windowState == "Maximized")
                        {
                            form.Location = point;
                            form.StartPosition = FormStartPosition.Manual;
                            form.WindowState = FormWindowState.Maximized;
                        }
                    }
                    else
                    {
                        bool locationOk = IsWindowLocationOk(point, size);
                        bool sizeOk = IsWindowSizeOk(size);
                        if (bOverrideSize || locationOk && sizeOk)
                        {
                            form.Location = point;
                            form.Size = size;
                            form.StartPosition = FormStartPosition.Manual;
                            form.WindowState = FormWindowState.Normal;
                        }
                        else if (sizeOk)
                        {
                            form.Size = size;
                        }
                    }
                }
                if (bOverrideSize)
                {
                    base.Width++;
                }
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception trying to restore window size and position. Using defaults. ", ex);
            }
        }

        /// <summary>
        /// The width limit is the sum of all screens' working widths, and the height limit is the
        /// tallest one. Two 1920x1040 screens allow up to 3840x1040.
        /// </summary>
        private bool IsWindowSizeOk(Size size)
        {
            int totalWidth = 0;
            int maxHeight = 0;
            Screen[] allScreens = Screen.AllScreens;
            foreach (Screen screen in allScreens)
            {
                totalWidth = totalWidth + screen.WorkingArea.Width;
                if (screen.WorkingArea.Height > maxHeight)
                {
                    maxHeight = screen.WorkingArea.Height;
                }
            }
            return size.Height <= maxHeight && size.Width <= totalWidth;
        }

        /// <summary>
        /// Treats all screens as one block from 0,0, using summed widths and summed heights, and
        /// negative coordinates always fail. Two 1920x1040 screens give 3840x2080, so a window at
        /// 3000,0 with width 1000 fails, since 4000 exceeds 3840.
        /// </summary>
        private bool IsWindowLocationOk(Point point, Size size)
        {
            int totalWidth = 0;
            int totalHeight = 0;
            Screen[] allScreens = Screen.AllScreens;
            foreach (Screen screen in allScreens)
            {
                totalWidth = totalWidth + screen.WorkingArea.Width;
                totalHeight = totalHeight + screen.WorkingArea.Height;
            }
            if (point.X < 0 || point.Y < 0)
            {
                return false;
            }
            if (point.X + size.Width > totalWidth)
            {
                return false;
            }
            if (point.Y + size.Height > totalHeight)
            {
                return false;
            }
            return true;
        }

        private void AnalyzerViewKeyDown(object sender, KeyEventArgs e)
        {

        }

        private void BtnExitItemClick(object sender, ItemClickEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Values are posted as the wParam of the help message. In this class only Main and
        /// Settings are sent.
        /// </summary>
        private enum ActivePanelEnum
        {
            None = 0,
            Main = 70100,
            Underlier = 70000,
            Spread = 71000,
            TwoDGraph = 72000,
            ThreeDGraph = 73000,
            Settings = 74000,
            RealPosition = 75000,
            Theoretical = 76000,
            OrderBar = 77000,
            OrderView = 78000,
            Search = 79000
        }

        private void settingsControl1_OnHelp()
        {
            // Posts message 1026 with the Settings id to the handle from SetWindowHandle.
            NativeInterops.PostMessage(_windowHandle, 1026, (IntPtr)(int)ActivePanelEnum.Settings, IntPtr.Zero);
        }

        private void iHelp_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Same message as settings help, with the Main id.
            NativeInterops.PostMessage(_windowHandle, 1026, (IntPtr)(int)ActivePanelEnum.Main, IntPtr.Zero);
        }

        private void rgbiSkinsGallery_ItemClick(object sender, GalleryItemClickEventArgs e)
        {
            string caption = e.Item.Caption;
            // Brightness of the grid row color before the skin change, for comparison after it.
            Color gridRowBackColor = PTAControls.SkinsHelper.GetGridRowBackColor(base.LookAndFeel);
            ApplySkin(caption);
            // A brightness change above 0.5, such as 0.9 to 0.2, means light and dark have
            // swapped, so the plot colors are reset.
            if (Math.Abs(PTAControls.SkinsHelper.GetGridRowBackColor(base.LookAndFeel).GetBrightness() - gridRowBackColor.GetBrightness()) > 0.5)
            {
                _ctlGraphs.ResetPlotColors();
            }
        }

        private void ApplySkin(string skin)
        {
            // Unknown skin names are ignored. The name is stored in settings when it differs, and
            // the visual adjustments run only when the active skin actually changes.
            if (PTAControls.SkinsHelper.GetAvailableSkins().Contains(skin))
            {
                if (settingsControl1.DataSet.Settings[0].IsSkinNull() || settingsControl1.DataSet.Settings[0].Skin != skin)
                {
                    settingsControl1.DataSet.Settings[0].Skin = skin;
                }
                if (defaultLookAndFeel1.LookAndFeel.SkinName != skin)
                {
                    defaultLookAndFeel1.LookAndFeel.SkinName=skin;
                    AdjustVisualElementsToSkin();
                }
            }
        }

        private void ApplySkinFromSettings()
        {
            // A null or empty skin setting keeps the current skin.
            if (!settingsControl1.DataSet.Settings[0].IsSkinNull() && !string.IsNullOrEmpty(settingsControl1.DataSet.Settings[0].Skin))
            {
                ApplySkin(settingsControl1.DataSet.Settings[0].Skin);
            }
        }

        /// <summary>
        /// Sizes the grid expand buttons, check boxes and radio buttons to the font size plus 3, so
        /// a 9 pt font gives 12x12. It colors the main panels from the grid row colors. Up and down
        /// colors move 20% toward black on light backgrounds (brightness over 0.5) and toward white
        /// on dark ones.
        /// </summary>
        private void AdjustVisualElementsToSkin()
        {
            Skin skin = GridSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel);
            if (skin == null)
            {
                return;
            }
            int fontSize = (int)FontsHelper.GetCurrentFont().Size;
            System.Drawing.Size size = new System.Drawing.Size(fontSize + 3, fontSize + 3);
            SkinElement skinElement = skin[GridSkins.SkinPlusMinusEx];
            if (skinElement != null)
            {
                skinElement.Size.MinSize=size;
                skinElement.Image.Stretch=SkinImageStretch.Stretch;
            }
            skinElement = skin[GridSkins.SkinPlusMinus];
            if (skinElement != null)
            {
                skinElement.Size.MinSize=size;
                skinElement.Image.Stretch=SkinImageStretch.Stretch;
            }
            // The editor skin is read without a null check, unlike the grid skin above.
            skin = EditorsSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel);
            skinElement = skin[EditorsSkins.SkinCheckBox];
            if (skinElement != null)
            {
                skinElement.Size.MinSize=size;
                skinElement.Image.Stretch=SkinImageStretch.Stretch;
            }
            skinElement = skin[EditorsSkins.SkinRadioButton];
            if (skinElement != null)
            {
                skinElement.Size.MinSize=size;
                skinElement.Image.Stretch=SkinImageStretch.Stretch;
            }
            panelSpreadMtx.Appearance.BackColor=PTAControls.SkinsHelper.GetGridRowBackColor(base.LookAndFeel);
            panelSpreadMtx.Appearance.ForeColor=PTAControls.SkinsHelper.GetGridRowForeColor(base.LookAndFeel);
            panelAnalyze.Appearance.BackColor=PTAControls.SkinsHelper.GetGridRowBackColor(base.LookAndFeel);
            panelAnalyze.Appearance.ForeColor=PTAControls.SkinsHelper.GetGridRowForeColor(base.LookAndFeel);
            panelManage.Appearance.BackColor=PTAControls.SkinsHelper.GetGridRowBackColor(base.LookAndFeel);
            panelManage.Appearance.ForeColor=PTAControls.SkinsHelper.GetGridRowForeColor(base.LookAndFeel);
            _ctlGraphs.Appearance.BackColor=PTAControls.SkinsHelper.GetGridRowBackColor(base.LookAndFeel);
            _ctlGraphs.AdjustGraphsToSkin();
            _ctlChains.Appearance.BackColor=PTAControls.SkinsHelper.GetGridRowBackColor(base.LookAndFeel);
            System.Drawing.Color gridRowBackColor = PTAControls.SkinsHelper.GetGridRowBackColor(base.LookAndFeel);
            System.Drawing.Color gridRowForeColor = PTAControls.SkinsHelper.GetGridRowForeColor(base.LookAndFeel);
            if (gridRowBackColor.GetBrightness() > 0.5f)
            {
                AnalyzerInterface.Constants.UpColor = AnalyzerInterface.ColorHelper.Lerp(AnalyzerInterface.Constants.UpBaseColor, System.Drawing.Color.Black, 0.2f);
                AnalyzerInterface.Constants.DownColor = AnalyzerInterface.ColorHelper.Lerp(AnalyzerInterface.Constants.DownBaseColor, System.Drawing.Color.Black, 0.2f);
            }
            else
            {
                AnalyzerInterface.Constants.UpColor = AnalyzerInterface.ColorHelper.Lerp(AnalyzerInterface.Constants.UpBaseColor, System.Drawing.Color.White, 0.2f);
                AnalyzerInterface.Constants.DownColor = AnalyzerInterface.ColorHelper.Lerp(AnalyzerInterface.Constants.DownBaseColor, System.Drawing.Color.White, 0.2f);
            }
            // Text cursors are rebuilt from the new grid row colors.
            PTAControls.TextCursors.Create(gridRowForeColor, gridRowBackColor);
            _dockHelper.SkinChange();
        }

        private void btnFont_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            fontDialog1.Font=FontsHelper.GetCurrentFont();
            // With the ribbon collapsed, its popup is closed before the dialog opens.
            if (ribbonControl1.Minimized)
            {
                ribbonControl1.Manager.ClosePopupForms();
            }
            // A different font is only stored in settings and shown on the button. It takes effect
            // after a restart.
            if (fontDialog1.ShowDialog(this) == DialogResult.OK && !fontDialog1.Font.Equals(FontsHelper.GetCurrentFont()))
            {
                XtraMessageBox.Show("Font settings will be applied next time you start OptionStation Pro", "Restart Required", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                btnFont.EditValue=FontsHelper.FontToDisplayString(fontDialog1.Font);
                settingsControl1.DataSet.Settings[0].Font = FontsHelper.FontToString(fontDialog1.Font);
            }
        }

        private void barButtonItemResetFont_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (XtraMessageBox.Show($"{Resources.FontReset}\n {Resources.Continue} ?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // After confirmation, clears the stored font from the settings row.
                settingsControl1.DataSet.Settings[0].SetFontNull();
            }
        }

        private void btnFontSize_SelectedValueChanged(object sender, EventArgs e)
        {
            XtraMessageBox.Show($"{Resources.FontApply}", $"{Resources.RestartRequired}", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            ComboBoxEdit comboBoxEdit = sender as ComboBoxEdit;
            Font currentFont = FontsHelper.GetCurrentFont();
            // Keeps the current font family and takes the size from the combo. The new font is
            // only stored in settings.
            int fontSize = (int)comboBoxEdit.EditValue;
            Font font = new Font(currentFont.FontFamily, fontSize);
            settingsControl1.DataSet.Settings[0].Font = FontsHelper.FontToString(font);
        }

        private void AnalyzerView_Shown(object sender, EventArgs e)
        {
            // Puts focus in the symbol box once the form is shown.
            symbolLookupControl1.Select();
        }

        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            // Disposes the components container with the form.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the ribbon and status bar, plus a split container with the lookup box, ticker and
        /// error label above the docking host. The host holds four tabbed panels (Options,
        /// Analysis, Manage, Search) in one fill container, with Settings auto-hidden on the right
        /// and Trade at the bottom. LayoutVersion 8 here matches the check in
        /// dockManager1_BeforeLoadLayout.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnalyzerView));
            labelSymbolError = new DevExpress.XtraEditors.LabelControl();
            ribbonControl1 = new RibbonControl();
            barAndDockingController1 = new BarAndDockingController();
            ribbonImageCollection = new ImageCollection();
            barSubItemWorkspace = new BarSubItem();
            barCheckItemSaveOnExit = new BarCheckItem();
            barButtonItemSave = new BarButtonItem();
            barButtonItemRestore = new BarButtonItem();
            barButtonItemDefault = new BarButtonItem();
            barSubItemView = new BarSubItem();
            barStaticItemMessage = new BarStaticItem();
            barStaticItem1 = new BarStaticItem();
            barButtonItem2 = new BarButtonItem();
            barButtonItemTestOpen = new BarButtonItem();
            barButtonItemTestSave = new BarButtonItem();
            barCheckItemTestMode = new BarCheckItem();
            barButtonItemTestRun = new BarButtonItem();
            barButtonItemTestRunAll = new BarButtonItem();
            barStaticItem2 = new BarStaticItem();
            barCkSpreads = new BarCheckItem();
            barCk2D = new BarCheckItem();
            barCk3D = new BarCheckItem();
            barCkThPos = new BarCheckItem();
            barCkRPos = new BarCheckItem();
            barCkSettings = new BarCheckItem();
            iHelp = new BarButtonItem();
            btnExit = new BarButtonItem();
            barCkOrderView = new BarCheckItem();
            btnFont = new BarEditItem();
            ri_btnFont = new RepositoryItemButtonEdit();
            rgbiSkins = new RibbonGalleryBarItem();
            barButtonItemResetFont = new BarButtonItem();
            cbFontSize = new BarEditItem();
            ri_cbFontSize = new RepositoryItemComboBox();
            barCkSearch = new BarCheckItem();
            ribbonPage1 = new RibbonPage();
            ribbonPageGroup1 = new RibbonPageGroup();
            riPageAppearance = new RibbonPage();
            skinsRibbonPageGroup = new RibbonPageGroup();
            ribGroupAppearance = new RibbonPageGroup();
            ri_cbSkin = new RepositoryItemComboBox();
            ri_FontEdit = new RepositoryItemFontEdit();
            ribbonStatusBar1 = new RibbonStatusBar();
            dockManager1 = new PTAnalyzer.Controls.CustomDockManager();
            hideContainerRight = new AutoHideContainer();
            panelSettings = new PTAnalyzer.Controls.CustomDockPanel();
            controlContainer4 = new ControlContainer();
            settingsControl1 = new PTAControls.Controls.SettingsControl.SettingsControl();
            hideContainerBottom = new AutoHideContainer();
            panelOrderEntry = new PTAnalyzer.Controls.PanelOrderEntry();
            controlContainer2 = new ControlContainer();
            spreadOrderControl1 = new SpreadOrderControl();
            dockingHostControl1 = new DockingHostControl();
            panelTopContainer = new PTAnalyzer.Controls.CustomDockPanel();
            panelSpreadMtx = new PTAnalyzer.Controls.CustomDockPanel();
            dockPanel1_Container = new ControlContainer();
            _ctlChains = new PTAnalyzer.Controls.CtlChains();
            panelAnalyze = new PTAnalyzer.Controls.CustomDockPanel();
            controlContainer3 = new ControlContainer();
            layoutControlAnalyze = new LayoutControl();
            _ctlPositions = new PTAnalyzer.Controls.CtlPositions();
            _ctlGraphs = new PTAnalyzer.Controls.CtlGraphs();
            layoutControlGroupAnalyzeMain = new LayoutControlGroup();
            splitterAnalyze = new SplitterItem();
            layoutControlGroupGraphSlices = new LayoutControlGroup();
            layoutControlGroupSlices = new LayoutControlGroup();
            emptySpaceItem1 = new EmptySpaceItem();
            layoutControlItemGraphs = new LayoutControlItem();
            layoutControlItem1 = new LayoutControlItem();
            panelManage = new PTAnalyzer.Controls.CustomDockPanel();
            controlContainer1 = new ControlContainer();
            layoutControlManage = new LayoutControl();
            _ctlOrders = new PTAnalyzer.Controls.CtlOrders();
            _ctlPortfolio = new PTAnalyzer.Controls.CtlPortfolio();
            layoutControlGroupManageMain = new LayoutControlGroup();
            splitterItem2 = new SplitterItem();
            layoutControlItem2 = new LayoutControlItem();
            layoutControlItem3 = new LayoutControlItem();
            panelSearch = new PTAnalyzer.Controls.CustomDockPanel();
            controlContainer6 = new ControlContainer();
            searchControl1 = new PTAControls.Controls.SearchControl.SearchControl();
            symbolLookupControl1 = new SymbolLookup.SymbolLookupControl();
            underlierTickerControl1 = new PTAControls.Controls.UnderlierControl.UnderlierTickerControl();
            timer1 = new System.Windows.Forms.Timer();
            label2 = new DevExpress.XtraEditors.LabelControl();
            fontDialog1 = new FontDialog();
            emptySpaceItem2 = new EmptySpaceItem();
            splashScreenManager1 = new SplashScreenManager(this, typeof(WaitForm1), true, true);
            splitContainerControl1 = new SplitContainerControl();
            defaultLookAndFeel1 = new DefaultLookAndFeel();
            skinRegistration1 = new SkinRegistration();
            ((ISupportInitialize)ribbonControl1).BeginInit();
            ((ISupportInitialize)barAndDockingController1).BeginInit();
            ((ISupportInitialize)ribbonImageCollection).BeginInit();
            ((ISupportInitialize)ri_btnFont).BeginInit();
            ((ISupportInitialize)ri_cbFontSize).BeginInit();
            ((ISupportInitialize)ri_cbSkin).BeginInit();
            ((ISupportInitialize)ri_FontEdit).BeginInit();
            ((ISupportInitialize)dockManager1).BeginInit();
            hideContainerRight.SuspendLayout();
            panelSettings.SuspendLayout();
            controlContainer4.SuspendLayout();
            hideContainerBottom.SuspendLayout();
            panelOrderEntry.SuspendLayout();
            controlContainer2.SuspendLayout();
            dockingHostControl1.SuspendLayout();
            panelTopContainer.SuspendLayout();
            panelSpreadMtx.SuspendLayout();
            dockPanel1_Container.SuspendLayout();
            panelAnalyze.SuspendLayout();
            controlContainer3.SuspendLayout();
            ((ISupportInitialize)layoutControlAnalyze).BeginInit();
            layoutControlAnalyze.SuspendLayout();
            ((ISupportInitialize)layoutControlGroupAnalyzeMain).BeginInit();
            ((ISupportInitialize)splitterAnalyze).BeginInit();
            ((ISupportInitialize)layoutControlGroupGraphSlices).BeginInit();
            ((ISupportInitialize)layoutControlGroupSlices).BeginInit();
            ((ISupportInitialize)emptySpaceItem1).BeginInit();
            ((ISupportInitialize)layoutControlItemGraphs).BeginInit();
            ((ISupportInitialize)layoutControlItem1).BeginInit();
            panelManage.SuspendLayout();
            controlContainer1.SuspendLayout();
            ((ISupportInitialize)layoutControlManage).BeginInit();
            layoutControlManage.SuspendLayout();
            ((ISupportInitialize)layoutControlGroupManageMain).BeginInit();
            ((ISupportInitialize)splitterItem2).BeginInit();
            ((ISupportInitialize)layoutControlItem2).BeginInit();
            ((ISupportInitialize)layoutControlItem3).BeginInit();
            panelSearch.SuspendLayout();
            controlContainer6.SuspendLayout();
            ((ISupportInitialize)emptySpaceItem2).BeginInit();
            ((ISupportInitialize)splitContainerControl1).BeginInit();
            splitContainerControl1.SuspendLayout();
            SuspendLayout();
            // labelSymbolError
            labelSymbolError.Appearance.Options.UseTextOptions = true;
            labelSymbolError.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            labelSymbolError.AutoEllipsis = true;
            labelSymbolError.BorderStyle = BorderStyles.NoBorder;
            labelSymbolError.Location = new Point(3, 25);
            labelSymbolError.MinimumSize = new Size(40, 8);
            labelSymbolError.Name = "labelSymbolError";
            labelSymbolError.Size = new Size(40, 8);
            labelSymbolError.TabIndex = 3;
            labelSymbolError.UseMnemonic = false;
            // ribbonControl1
            ribbonControl1.ApplicationButtonText = null;
            ribbonControl1.ApplicationIcon = Resources.OptionStationPro32x32;
            ribbonControl1.Controller = barAndDockingController1;
            ribbonControl1.ExpandCollapseItem.Id = 0;
            ribbonControl1.Images = ribbonImageCollection;
            ribbonControl1.Items.AddRange(new BarItem[] { ribbonControl1.ExpandCollapseItem, barSubItemWorkspace, barSubItemView, barCheckItemSaveOnExit, barButtonItemSave, barButtonItemRestore, barButtonItemDefault, barStaticItemMessage, barStaticItem1, barButtonItem2, barButtonItemTestOpen, barButtonItemTestSave, barCheckItemTestMode, barButtonItemTestRun, barButtonItemTestRunAll, barStaticItem2, barCkSpreads, barCk2D, barCk3D, barCkThPos, barCkRPos, barCkSettings, iHelp, btnExit, barCkOrderView, btnFont, rgbiSkins, barButtonItemResetFont, cbFontSize, barCkSearch });
            ribbonControl1.Location = new Point(0, 0);
            ribbonControl1.MaxItemId = 38;
            ribbonControl1.Name = "ribbonControl1";
            ribbonControl1.PageHeaderItemLinks.Add(iHelp);
            ribbonControl1.Pages.AddRange(new RibbonPage[] { ribbonPage1, riPageAppearance });
            ribbonControl1.QuickToolbarItemLinks.Add(barButtonItem2);
            ribbonControl1.RepositoryItems.AddRange(new RepositoryItem[] { ri_cbSkin, ri_FontEdit, ri_btnFont, ri_cbFontSize });
            ribbonControl1.RibbonStyle = RibbonControlStyle.Office2010;
            ribbonControl1.ShowApplicationButton = DefaultBoolean.False;
            ribbonControl1.ShowExpandCollapseButton = DefaultBoolean.True;
            ribbonControl1.ShowToolbarCustomizeItem = false;
            ribbonControl1.Size = new Size(1097, 147);
            ribbonControl1.StatusBar = ribbonStatusBar1;
            ribbonControl1.Toolbar.ShowCustomizeItem = false;
            ribbonControl1.ToolbarLocation = RibbonQuickAccessToolbarLocation.Hidden;
            // barAndDockingController1
            barAndDockingController1.PropertiesBar.AllowLinkLighting = false;
            barAndDockingController1.PropertiesBar.DefaultGlyphSize = new Size(16, 16);
            barAndDockingController1.PropertiesBar.DefaultLargeGlyphSize = new Size(32, 32);
            // ribbonImageCollection
            ribbonImageCollection.ImageStream = (ImageCollectionStreamer)resources.GetObject("ribbonImageCollection.ImageStream");
            ribbonImageCollection.Images.SetKeyName(0, "help.bmp");
            // barSubItemWorkspace
            barSubItemWorkspace.Caption = Resources.Workspace;
            barSubItemWorkspace.Id = 0;
            barSubItemWorkspace.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(barCheckItemSaveOnExit), new LinkPersistInfo(barButtonItemSave), new LinkPersistInfo(barButtonItemRestore), new LinkPersistInfo(barButtonItemDefault) });
            barSubItemWorkspace.Name = "barSubItemWorkspace";
            // barCheckItemSaveOnExit
            barCheckItemSaveOnExit.Caption = Resources.SaveonExit;
            barCheckItemSaveOnExit.Id = 7;
            barCheckItemSaveOnExit.Name = "barCheckItemSaveOnExit";
            barCheckItemSaveOnExit.CheckedChanged += BarCheckItemSaveOnExitCheckedChanged;
            // barButtonItemSave
            barButtonItemSave.Caption = Resources.Save;
            barButtonItemSave.Id = 8;
            barButtonItemSave.Name = "barButtonItemSave";
            barButtonItemSave.ItemClick += BarButtonItemSaveItemClick;
            // barButtonItemRestore
            barButtonItemRestore.Caption = Resources.LoadLast;
            barButtonItemRestore.Id = 9;
            barButtonItemRestore.Name = "barButtonItemRestore";
            barButtonItemRestore.ItemClick += BarButtonItemRestoreItemClick;
            // barButtonItemDefault
            barButtonItemDefault.Caption = Resources.ResettoDefault;
            barButtonItemDefault.Id = 10;
            barButtonItemDefault.Name = "barButtonItemDefault";
            barButtonItemDefault.ItemClick += BarButtonItemDefaultItemClick;
            // barSubItemView
            barSubItemView.Caption = Resources.View;
            barSubItemView.Id = 1;
            barSubItemView.Name = "barSubItemView";
            // barStaticItemMessage
            barStaticItemMessage.AutoSize = BarStaticItemSize.Spring;
            barStaticItemMessage.Id = 12;
            barStaticItemMessage.Name = "barStaticItemMessage";
            barStaticItemMessage.TextAlignment = StringAlignment.Near;
            barStaticItemMessage.Width = 450;
            // barStaticItem1
            barStaticItem1.AutoSize = BarStaticItemSize.Spring;
            barStaticItem1.Id = 11;
            barStaticItem1.Name = "barStaticItem1";
            barStaticItem1.TextAlignment = StringAlignment.Near;
            barStaticItem1.Width = 450;
            // barButtonItem2
            barButtonItem2.Caption = Resources.Connection;
            barButtonItem2.Id = 7;
            barButtonItem2.Name = "barButtonItem2";
            barButtonItem2.Visibility = BarItemVisibility.Never;
            // barButtonItemTestOpen
            barButtonItemTestOpen.Caption = Resources.Open;
            barButtonItemTestOpen.Id = 9;
            barButtonItemTestOpen.Name = "barButtonItemTestOpen";
            // barButtonItemTestSave
            barButtonItemTestSave.Caption = Resources.Save;
            barButtonItemTestSave.Id = 10;
            barButtonItemTestSave.Name = "barButtonItemTestSave";
            // barCheckItemTestMode
            barCheckItemTestMode.Caption = Resources.TestMode;
            barCheckItemTestMode.Id = 11;
            barCheckItemTestMode.Name = "barCheckItemTestMode";
            // barButtonItemTestRun
            barButtonItemTestRun.Caption = Resources.Run;
            barButtonItemTestRun.Id = 12;
            barButtonItemTestRun.Name = "barButtonItemTestRun";
            // barButtonItemTestRunAll
            barButtonItemTestRunAll.Caption = Resources.RunAll;
            barButtonItemTestRunAll.Id = 13;
            barButtonItemTestRunAll.Name = "barButtonItemTestRunAll";
            // barStaticItem2
            barStaticItem2.Alignment = BarItemLinkAlignment.Right;
            barStaticItem2.Caption = Resources.Connection;
            barStaticItem2.Id = 17;
            barStaticItem2.Name = "barStaticItem2";
            barStaticItem2.TextAlignment = StringAlignment.Near;
            // barCkSpreads
            barCkSpreads.BindableChecked = true;
            barCkSpreads.Caption = Resources.OptionChains;
            barCkSpreads.Checked = true;
            barCkSpreads.Id = 21;
            barCkSpreads.Name = "barCkSpreads";
            barCkSpreads.Tag = "1";
            barCkSpreads.Visibility = BarItemVisibility.Never;
            // barCk2D
            barCk2D.BindableChecked = true;
            barCk2D.Caption = Resources._2DGraph;
            barCk2D.Checked = true;
            barCk2D.Id = 22;
            barCk2D.Name = "barCk2D";
            barCk2D.Tag = "2";
            // barCk3D
            barCk3D.BindableChecked = true;
            barCk3D.Caption = Resources.Graph3D;
            barCk3D.Checked = true;
            barCk3D.Id = 23;
            barCk3D.Name = "barCk3D";
            barCk3D.Tag = "3";
            // barCkThPos
            barCkThPos.BindableChecked = true;
            barCkThPos.Caption = Resources.TheoreticalPositions;
            barCkThPos.Checked = true;
            barCkThPos.Id = 24;
            barCkThPos.Name = "barCkThPos";
            barCkThPos.Tag = "4";
            // barCkRPos
            barCkRPos.BindableChecked = true;
            barCkRPos.Caption = Resources.RealPos;
            barCkRPos.Checked = true;
            barCkRPos.Id = 25;
            barCkRPos.Name = "barCkRPos";
            barCkRPos.Tag = "5";
            // barCkSettings
            barCkSettings.BindableChecked = true;
            barCkSettings.Caption = Resources.Settings;
            barCkSettings.Checked = true;
            barCkSettings.Id = 26;
            barCkSettings.Name = "barCkSettings";
            barCkSettings.Tag = "6";
            // iHelp
            iHelp.Caption = Resources.Help;
            iHelp.Description = Resources.OptionStationProHelp;
            iHelp.Hint = Resources.DisplaysOptionStationProHelp;
            iHelp.Id = 27;
            iHelp.ImageOptions.ImageIndex = 0;
            iHelp.ImageOptions.LargeImageIndex = 0;
            iHelp.Name = "iHelp";
            iHelp.ItemClick += iHelp_ItemClick;
            // btnExit
            btnExit.Caption = Resources.Exit;
            btnExit.Id = 29;
            btnExit.Name = "btnExit";
            btnExit.ItemClick += BtnExitItemClick;
            // barCkOrderView
            barCkOrderView.BindableChecked = true;
            barCkOrderView.Caption = Resources.Orders;
            barCkOrderView.Checked = true;
            barCkOrderView.Id = 30;
            barCkOrderView.Name = "barCkOrderView";
            barCkOrderView.Tag = "7";
            // btnFont
            btnFont.Caption = Resources.Font;
            btnFont.Edit = ri_btnFont;
            btnFont.EditWidth = 150;
            btnFont.Id = 33;
            btnFont.Name = "btnFont";
            btnFont.Visibility = BarItemVisibility.Never;
            // ri_btnFont
            ri_btnFont.AutoHeight = false;
            ri_btnFont.Buttons.AddRange(new EditorButton[] { new EditorButton() });
            ri_btnFont.Name = "ri_btnFont";
            ri_btnFont.TextEditStyle = TextEditStyles.HideTextEditor;
            // rgbiSkins
            rgbiSkins.Caption = Resources.Skins;
            rgbiSkins.Id = 34;
            rgbiSkins.Name = "rgbiSkins";
            // barButtonItemResetFont
            barButtonItemResetFont.Caption = Resources.ResetFont;
            barButtonItemResetFont.Id = 35;
            barButtonItemResetFont.Name = "barButtonItemResetFont";
            barButtonItemResetFont.Visibility = BarItemVisibility.Never;
            barButtonItemResetFont.ItemClick += barButtonItemResetFont_ItemClick;
            // cbFontSize
            cbFontSize.Caption = Resources.FontSize;
            cbFontSize.Edit = ri_cbFontSize;
            cbFontSize.Id = 36;
            cbFontSize.Name = "cbFontSize";
            // ri_cbFontSize
            ri_cbFontSize.AutoHeight = false;
            ri_cbFontSize.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            ri_cbFontSize.Name = "ri_cbFontSize";
            ri_cbFontSize.TextEditStyle = TextEditStyles.HideTextEditor;
            // barCkSearch
            barCkSearch.BindableChecked = true;
            barCkSearch.Caption = Resources.Search;
            barCkSearch.Checked = true;
            barCkSearch.Id = 37;
            barCkSearch.Name = "barCkSearch";
            barCkSearch.Tag = "8";
            // ribbonPage1
            ribbonPage1.Groups.AddRange(new RibbonPageGroup[] { ribbonPageGroup1 });
            ribbonPage1.Name = "ribbonPage1";
            ribbonPage1.Text = Resources.File;
            // ribbonPageGroup1
            ribbonPageGroup1.ItemLinks.Add(barButtonItemSave);
            ribbonPageGroup1.ItemLinks.Add(barCheckItemSaveOnExit);
            ribbonPageGroup1.ItemLinks.Add(barButtonItemRestore, true);
            ribbonPageGroup1.ItemLinks.Add(barButtonItemDefault);
            ribbonPageGroup1.ItemLinks.Add(iHelp, true);
            ribbonPageGroup1.ItemLinks.Add(btnExit);
            ribbonPageGroup1.Name = "ribbonPageGroup1";
            ribbonPageGroup1.Text = Resources.Layout;
            // riPageAppearance
            riPageAppearance.Groups.AddRange(new RibbonPageGroup[] { skinsRibbonPageGroup, ribGroupAppearance });
            riPageAppearance.Name = "riPageAppearance";
            riPageAppearance.Text = Resources.Appearance;
            // skinsRibbonPageGroup
            skinsRibbonPageGroup.ItemLinks.Add(rgbiSkins);
            skinsRibbonPageGroup.Name = "skinsRibbonPageGroup";
            skinsRibbonPageGroup.Text = Resources.Skins;
            // ribGroupAppearance
            ribGroupAppearance.ItemLinks.Add(btnFont);
            ribGroupAppearance.ItemLinks.Add(barButtonItemResetFont);
            ribGroupAppearance.ItemLinks.Add(cbFontSize);
            ribGroupAppearance.Name = "ribGroupAppearance";
            ribGroupAppearance.Text = Resources.Font;
            // ri_cbSkin
            ri_cbSkin.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            ri_cbSkin.Name = "ri_cbSkin";
            ri_cbSkin.TextEditStyle = TextEditStyles.HideTextEditor;
            // ri_FontEdit
            ri_FontEdit.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
            ri_FontEdit.Name = "ri_FontEdit";
            // ribbonStatusBar1
            ribbonStatusBar1.ItemLinks.Add(barStaticItemMessage);
            ribbonStatusBar1.ItemLinks.Add(barStaticItem1);
            ribbonStatusBar1.ItemLinks.Add(barStaticItem2);
            ribbonStatusBar1.Location = new Point(0, 682);
            ribbonStatusBar1.Name = "ribbonStatusBar1";
            ribbonStatusBar1.Ribbon = ribbonControl1;
            ribbonStatusBar1.Size = new Size(1097, 23);
            // dockManager1
            dockManager1.AutoHideContainers.AddRange(new AutoHideContainer[] { hideContainerRight, hideContainerBottom });
            dockManager1.AutoHideSpeed = 3;
            dockManager1.Controller = barAndDockingController1;
            dockManager1.Form = dockingHostControl1;
            dockManager1.LayoutVersion = "8";
            dockManager1.RootPanels.AddRange(new DockPanel[] { panelTopContainer });
            dockManager1.SerializationOptions.RestoreDockPanelsText = false;
            dockManager1.ShowTabCaption = false;
            dockManager1.TopZIndexControls.AddRange(new string[] { "DevExpress.XtraBars.BarDockControl", "DevExpress.XtraBars.StandaloneBarDockControl", "System.Windows.Forms.StatusBar", "DevExpress.XtraBars.Ribbon.RibbonStatusBar", "DevExpress.XtraBars.Ribbon.RibbonControl" });
            dockManager1.BeforeLoadLayout += dockManager1_BeforeLoadLayout;
            // hideContainerRight
            hideContainerRight.BackColor = Color.DarkGray;
            hideContainerRight.Controls.Add(panelSettings);
            hideContainerRight.Dock = DockStyle.Right;
            hideContainerRight.Location = new Point(1080, 0);
            hideContainerRight.Name = "hideContainerRight";
            hideContainerRight.Size = new Size(17, 484);
            // panelSettings
            panelSettings.Controls.Add(controlContainer4);
            panelSettings.Dock = DockingStyle.Right;
            panelSettings.DockTabIndex = -1;
            panelSettings.FloatSize = new Size(240, 600);
            panelSettings.ID = new Guid("e36d7a82-f004-4542-943b-8803605b361f");
            panelSettings.Location = new Point(754, 0);
            panelSettings.Name = "panelSettings";
            panelSettings.Options.AllowFloating = false;
            panelSettings.Options.ShowCloseButton = false;
            panelSettings.Options.ShowMaximizeButton = false;
            panelSettings.OriginalSize = new Size(326, 413);
            panelSettings.SavedDock = DockingStyle.Right;
            panelSettings.SavedIndex = 1;
            panelSettings.Size = new Size(326, 467);
            panelSettings.Text = "Settings";
            panelSettings.Visibility = DockVisibility.AutoHide;
            // controlContainer4
            controlContainer4.Controls.Add(settingsControl1);
            controlContainer4.Location = new Point(4, 29);
            controlContainer4.Name = "controlContainer4";
            controlContainer4.Size = new Size(319, 435);
            controlContainer4.TabIndex = 0;
            // settingsControl1
            settingsControl1.Dock = DockStyle.Fill;
            settingsControl1.Location = new Point(0, 0);
            settingsControl1.Margin = new Padding(3, 4, 3, 4);
            settingsControl1.Name = "settingsControl1";
            settingsControl1.Size = new Size(319, 435);
            settingsControl1.TabIndex = 0;
            // hideContainerBottom
            hideContainerBottom.BackColor = Color.DarkGray;
            hideContainerBottom.Controls.Add(panelOrderEntry);
            hideContainerBottom.Dock = DockStyle.Bottom;
            hideContainerBottom.Location = new Point(0, 467);
            hideContainerBottom.Margin = new Padding(0);
            hideContainerBottom.Name = "hideContainerBottom";
            hideContainerBottom.Size = new Size(1080, 17);
            // panelOrderEntry
            panelOrderEntry.Controls.Add(controlContainer2);
            panelOrderEntry.Dock = DockingStyle.Bottom;
            panelOrderEntry.DockTabIndex = -1;
            panelOrderEntry.ID = new Guid("e725e691-bb9c-437f-bcd8-1dc6e3e5753d");
            panelOrderEntry.Location = new Point(0, 0);
            panelOrderEntry.Margin = new Padding(0);
            panelOrderEntry.Name = "panelOrderEntry";
            panelOrderEntry.Options.AllowDockAsTabbedDocument = false;
            panelOrderEntry.Options.AllowDockFill = false;
            panelOrderEntry.Options.AllowDockLeft = false;
            panelOrderEntry.Options.AllowDockRight = false;
            panelOrderEntry.Options.AllowDockTop = false;
            panelOrderEntry.Options.FloatOnDblClick = false;
            panelOrderEntry.Options.ShowCloseButton = false;
            panelOrderEntry.Options.ShowMaximizeButton = false;
            panelOrderEntry.OriginalSize = new Size(200, 198);
            panelOrderEntry.SavedDock = DockingStyle.Bottom;
            panelOrderEntry.SavedIndex = 0;
            panelOrderEntry.Size = new Size(1080, 198);
            panelOrderEntry.Text = "Trade";
            panelOrderEntry.Visibility = DockVisibility.AutoHide;
            // controlContainer2
            controlContainer2.Controls.Add(spreadOrderControl1);
            controlContainer2.Location = new Point(3, 30);
            controlContainer2.Name = "controlContainer2";
            controlContainer2.Size = new Size(1074, 165);
            controlContainer2.TabIndex = 0;
            // spreadOrderControl1
            spreadOrderControl1.Appearance.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            spreadOrderControl1.AutoSize = true;
            spreadOrderControl1.Dock = DockStyle.Fill;
            spreadOrderControl1.Location = new Point(0, 0);
            spreadOrderControl1.Margin = new Padding(0);
            spreadOrderControl1.Name = "spreadOrderControl1";
            spreadOrderControl1.Size = new Size(1074, 165);
            spreadOrderControl1.TabIndex = 0;
            // dockingHostControl1
            dockingHostControl1.Appearance.BackColor = Color.DarkGray;
            dockingHostControl1.Appearance.Options.UseBackColor = true;
            dockingHostControl1.Controls.Add(panelTopContainer);
            dockingHostControl1.Controls.Add(hideContainerBottom);
            dockingHostControl1.Controls.Add(hideContainerRight);
            dockingHostControl1.Dock = DockStyle.Fill;
            dockingHostControl1.Location = new Point(0, 0);
            dockingHostControl1.Margin = new Padding(3, 4, 3, 4);
            dockingHostControl1.Name = "dockingHostControl1";
            dockingHostControl1.Size = new Size(1097, 484);
            dockingHostControl1.TabIndex = 0;
            dockingHostControl1.TabStop = false;
            // panelTopContainer
            panelTopContainer.ActiveChild = panelSpreadMtx;
            panelTopContainer.Controls.Add(panelSpreadMtx);
            panelTopContainer.Controls.Add(panelAnalyze);
            panelTopContainer.Controls.Add(panelManage);
            panelTopContainer.Controls.Add(panelSearch);
            panelTopContainer.Dock = DockingStyle.Fill;
            panelTopContainer.DockTabIndex = -1;
            panelTopContainer.FloatSize = new Size(775, 484);
            panelTopContainer.FloatVertical = true;
            panelTopContainer.ID = new Guid("0c29b343-8faf-4c4c-b463-040dd1a19be2");
            panelTopContainer.Location = new Point(0, 0);
            panelTopContainer.Name = "panelTopContainer";
            panelTopContainer.Options.AllowDockBottom = false;
            panelTopContainer.Options.AllowDockLeft = false;
            panelTopContainer.Options.AllowDockRight = false;
            panelTopContainer.Options.AllowFloating = false;
            panelTopContainer.Options.FloatOnDblClick = false;
            panelTopContainer.Options.ShowAutoHideButton = false;
            panelTopContainer.Options.ShowCloseButton = false;
            panelTopContainer.Options.ShowMaximizeButton = false;
            panelTopContainer.OriginalSize = new Size(1078, 318);
            panelTopContainer.Size = new Size(1080, 467);
            panelTopContainer.Tabbed = true;
            panelTopContainer.Text = "panelTopContainer";
            // panelSpreadMtx
            panelSpreadMtx.Controls.Add(dockPanel1_Container);
            panelSpreadMtx.Dock = DockingStyle.Fill;
            panelSpreadMtx.DockTabIndex = 0;
            panelSpreadMtx.FloatSize = new Size(1000, 500);
            panelSpreadMtx.FloatVertical = true;
            panelSpreadMtx.ID = new Guid("10f69ef5-da31-4ca9-bb50-2c03848f1dcf");
            panelSpreadMtx.Location = new Point(3, 1);
            panelSpreadMtx.Margin = new Padding(0);
            panelSpreadMtx.Name = "panelSpreadMtx";
            panelSpreadMtx.Options.AllowDockBottom = false;
            panelSpreadMtx.Options.AllowDockLeft = false;
            panelSpreadMtx.Options.AllowDockRight = false;
            panelSpreadMtx.Options.AllowDockTop = false;
            panelSpreadMtx.Options.FloatOnDblClick = false;
            panelSpreadMtx.Options.ShowAutoHideButton = false;
            panelSpreadMtx.Options.ShowCloseButton = false;
            panelSpreadMtx.OriginalSize = new Size(1068, 429);
            panelSpreadMtx.Size = new Size(1074, 441);
            panelSpreadMtx.Text = "Options";
            // dockPanel1_Container
            dockPanel1_Container.Controls.Add(_ctlChains);
            dockPanel1_Container.Location = new Point(0, 0);
            dockPanel1_Container.Name = "dockPanel1_Container";
            dockPanel1_Container.Size = new Size(1074, 441);
            dockPanel1_Container.TabIndex = 0;
            // _ctlChains
            _ctlChains.Appearance.BackColor = SystemColors.Control;
            _ctlChains.Appearance.Options.UseBackColor = true;
            _ctlChains.Dock = DockStyle.Fill;
            _ctlChains.Location = new Point(0, 0);
            _ctlChains.Margin = new Padding(0);
            _ctlChains.Name = "_ctlChains";
            _ctlChains.Size = new Size(1074, 441);
            _ctlChains.SpreadBuilder = null;
            _ctlChains.TabIndex = 0;
            // panelAnalyze
            panelAnalyze.Controls.Add(controlContainer3);
            panelAnalyze.Dock = DockingStyle.Fill;
            panelAnalyze.DockTabIndex = 1;
            panelAnalyze.FloatSize = new Size(600, 353);
            panelAnalyze.FloatVertical = true;
            panelAnalyze.ID = new Guid("e7f0a646-d63e-4362-81a8-587def5444b0");
            panelAnalyze.Location = new Point(3, 1);
            panelAnalyze.Margin = new Padding(0);
            panelAnalyze.Name = "panelAnalyze";
            panelAnalyze.Options.AllowDockBottom = false;
            panelAnalyze.Options.AllowDockLeft = false;
            panelAnalyze.Options.AllowDockRight = false;
            panelAnalyze.Options.AllowDockTop = false;
            panelAnalyze.Options.FloatOnDblClick = false;
            panelAnalyze.Options.ShowAutoHideButton = false;
            panelAnalyze.Options.ShowCloseButton = false;
            panelAnalyze.OriginalSize = new Size(1068, 429);
            panelAnalyze.Size = new Size(1074, 441);
            panelAnalyze.Text = "Analysis";
            // controlContainer3
            controlContainer3.Controls.Add(layoutControlAnalyze);
            controlContainer3.Location = new Point(0, 0);
            controlContainer3.Name = "controlContainer3";
            controlContainer3.Size = new Size(1074, 441);
            controlContainer3.TabIndex = 0;
            // layoutControlAnalyze
            layoutControlAnalyze.AllowCustomization = false;
            layoutControlAnalyze.Controls.Add(_ctlPositions);
            layoutControlAnalyze.Controls.Add(_ctlGraphs);
            layoutControlAnalyze.Dock = DockStyle.Fill;
            layoutControlAnalyze.Location = new Point(0, 0);
            layoutControlAnalyze.Name = "layoutControlAnalyze";
            layoutControlAnalyze.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(528, 393, 520, 350);
            layoutControlAnalyze.Root = layoutControlGroupAnalyzeMain;
            layoutControlAnalyze.Size = new Size(1074, 441);
            layoutControlAnalyze.TabIndex = 0;
            layoutControlAnalyze.Text = "layoutControlAnalyze";
            // _ctlPositions
            _ctlPositions.Location = new Point(0, 237);
            _ctlPositions.Margin = new Padding(0);
            _ctlPositions.Name = "_ctlPositions";
            _ctlPositions.Size = new Size(1074, 204);
            _ctlPositions.TabIndex = 5;
            // _ctlGraphs
            _ctlGraphs.Location = new Point(1, 1);
            _ctlGraphs.Margin = new Padding(0);
            _ctlGraphs.Name = "_ctlGraphs";
            _ctlGraphs.Size = new Size(1072, 206);
            _ctlGraphs.TabIndex = 4;
            // layoutControlGroupAnalyzeMain
            layoutControlGroupAnalyzeMain.CustomizationFormText = "layoutControlGroupAnalyzeMain";
            layoutControlGroupAnalyzeMain.EnableIndentsWithoutBorders = DefaultBoolean.True;
            layoutControlGroupAnalyzeMain.GroupBordersVisible = false;
            layoutControlGroupAnalyzeMain.Items.AddRange(new BaseLayoutItem[] { splitterAnalyze, layoutControlGroupGraphSlices, layoutControlItem1 });
            layoutControlGroupAnalyzeMain.Location = new Point(0, 0);
            layoutControlGroupAnalyzeMain.Name = "Root";
            layoutControlGroupAnalyzeMain.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlGroupAnalyzeMain.Size = new Size(1074, 441);
            layoutControlGroupAnalyzeMain.Text = "layoutControlGroupAnalyzeMain";
            layoutControlGroupAnalyzeMain.TextVisible = false;
            // splitterAnalyze
            splitterAnalyze.AllowHotTrack = true;
            splitterAnalyze.CustomizationFormText = "splitterAnalyze";
            splitterAnalyze.Location = new Point(0, 231);
            splitterAnalyze.Name = "splitterAnalyze";
            splitterAnalyze.Size = new Size(1074, 6);
            // layoutControlGroupGraphSlices
            layoutControlGroupGraphSlices.CustomizationFormText = "layoutControlGroup2";
            layoutControlGroupGraphSlices.Items.AddRange(new BaseLayoutItem[] { layoutControlGroupSlices, layoutControlItemGraphs });
            layoutControlGroupGraphSlices.Location = new Point(0, 0);
            layoutControlGroupGraphSlices.Name = "layoutControlGroupGraphSlices";
            layoutControlGroupGraphSlices.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlGroupGraphSlices.Size = new Size(1074, 231);
            layoutControlGroupGraphSlices.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlGroupGraphSlices.TextVisible = false;
            // layoutControlGroupSlices
            layoutControlGroupSlices.CustomizationFormText = "Price Slices";
            layoutControlGroupSlices.ExpandButtonVisible = true;
            layoutControlGroupSlices.Expanded = false;
            layoutControlGroupSlices.Items.AddRange(new BaseLayoutItem[] { emptySpaceItem1 });
            layoutControlGroupSlices.Location = new Point(0, 206);
            layoutControlGroupSlices.Name = "layoutControlGroupSlices";
            layoutControlGroupSlices.Size = new Size(1072, 23);
            layoutControlGroupSlices.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlGroupSlices.Text = "Price Slices";
            layoutControlGroupSlices.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.OnlyInCustomization;
            // emptySpaceItem1
            emptySpaceItem1.AllowHotTrack = false;
            emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
            emptySpaceItem1.Location = new Point(0, 0);
            emptySpaceItem1.MaxSize = new Size(0, 26);
            emptySpaceItem1.MinSize = new Size(104, 26);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new Size(1046, 26);
            emptySpaceItem1.SizeConstraintsType = SizeConstraintsType.Custom;
            emptySpaceItem1.TextSize = new Size(0, 0);
            // layoutControlItemGraphs
            layoutControlItemGraphs.Control = _ctlGraphs;
            layoutControlItemGraphs.CustomizationFormText = "layoutControlItemGraphs";
            layoutControlItemGraphs.Location = new Point(0, 0);
            layoutControlItemGraphs.Name = "layoutControlItemGraphs";
            layoutControlItemGraphs.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlItemGraphs.Size = new Size(1072, 206);
            layoutControlItemGraphs.TextSize = new Size(0, 0);
            layoutControlItemGraphs.TextVisible = false;
            // layoutControlItem1
            layoutControlItem1.Control = _ctlPositions;
            layoutControlItem1.CustomizationFormText = "layoutControlItem1";
            layoutControlItem1.Location = new Point(0, 237);
            layoutControlItem1.Name = "layoutControlItem1";
            layoutControlItem1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlItem1.Size = new Size(1074, 204);
            layoutControlItem1.TextSize = new Size(0, 0);
            layoutControlItem1.TextVisible = false;
            // panelManage
            panelManage.Controls.Add(controlContainer1);
            panelManage.Dock = DockingStyle.Fill;
            panelManage.DockTabIndex = 2;
            panelManage.FloatSize = new Size(1000, 500);
            panelManage.ID = new Guid("731931e1-ebe0-42e3-b14f-a3c7e31bb11b");
            panelManage.Location = new Point(3, 1);
            panelManage.Name = "panelManage";
            panelManage.Options.AllowDockBottom = false;
            panelManage.Options.AllowDockLeft = false;
            panelManage.Options.AllowDockRight = false;
            panelManage.Options.AllowDockTop = false;
            panelManage.Options.FloatOnDblClick = false;
            panelManage.Options.ShowAutoHideButton = false;
            panelManage.Options.ShowCloseButton = false;
            panelManage.OriginalSize = new Size(1068, 429);
            panelManage.Size = new Size(1074, 441);
            panelManage.Text = "Manage";
            // controlContainer1
            controlContainer1.Controls.Add(layoutControlManage);
            controlContainer1.Location = new Point(0, 0);
            controlContainer1.Name = "controlContainer1";
            controlContainer1.Size = new Size(1074, 441);
            controlContainer1.TabIndex = 0;
            // layoutControlManage
            layoutControlManage.AllowCustomization = false;
            layoutControlManage.Controls.Add(_ctlOrders);
            layoutControlManage.Controls.Add(_ctlPortfolio);
            layoutControlManage.Dock = DockStyle.Fill;
            layoutControlManage.Location = new Point(0, 0);
            layoutControlManage.Margin = new Padding(0);
            layoutControlManage.Name = "layoutControlManage";
            layoutControlManage.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(2105, 681, 598, 350);
            layoutControlManage.Root = layoutControlGroupManageMain;
            layoutControlManage.Size = new Size(1074, 441);
            layoutControlManage.TabIndex = 0;
            layoutControlManage.Text = "layoutControl1";
            // _ctlOrders
            _ctlOrders.Location = new Point(0, 0);
            _ctlOrders.Margin = new Padding(0);
            _ctlOrders.Name = "_ctlOrders";
            _ctlOrders.Size = new Size(1074, 192);
            _ctlOrders.TabIndex = 10;
            // _ctlPortfolio
            _ctlPortfolio.Location = new Point(0, 198);
            _ctlPortfolio.Name = "_ctlPortfolio";
            _ctlPortfolio.Size = new Size(1074, 243);
            _ctlPortfolio.TabIndex = 9;
            // layoutControlGroupManageMain
            layoutControlGroupManageMain.CustomizationFormText = "layoutControlGroupManageMain";
            layoutControlGroupManageMain.EnableIndentsWithoutBorders = DefaultBoolean.True;
            layoutControlGroupManageMain.GroupBordersVisible = false;
            layoutControlGroupManageMain.Items.AddRange(new BaseLayoutItem[] { splitterItem2, layoutControlItem2, layoutControlItem3 });
            layoutControlGroupManageMain.Location = new Point(0, 0);
            layoutControlGroupManageMain.Name = "Root";
            layoutControlGroupManageMain.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlGroupManageMain.Size = new Size(1074, 441);
            layoutControlGroupManageMain.TextVisible = false;
            // splitterItem2
            splitterItem2.AllowHotTrack = true;
            splitterItem2.CustomizationFormText = "splitterItem2";
            splitterItem2.Location = new Point(0, 192);
            splitterItem2.Name = "splitterItem2";
            splitterItem2.Size = new Size(1074, 6);
            // layoutControlItem2
            layoutControlItem2.Control = _ctlPortfolio;
            layoutControlItem2.CustomizationFormText = "layoutControlItem2";
            layoutControlItem2.Location = new Point(0, 198);
            layoutControlItem2.Name = "layoutControlItem2";
            layoutControlItem2.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlItem2.Size = new Size(1074, 243);
            layoutControlItem2.TextSize = new Size(0, 0);
            layoutControlItem2.TextVisible = false;
            // layoutControlItem3
            layoutControlItem3.Control = _ctlOrders;
            layoutControlItem3.Location = new Point(0, 0);
            layoutControlItem3.Name = "layoutControlItem3";
            layoutControlItem3.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlItem3.Size = new Size(1074, 192);
            layoutControlItem3.TextSize = new Size(0, 0);
            layoutControlItem3.TextVisible = false;
            // panelSearch
            panelSearch.Controls.Add(controlContainer6);
            panelSearch.Dock = DockingStyle.Fill;
            panelSearch.DockTabIndex = 3;
            panelSearch.FloatSize = new Size(1500, 500);
            panelSearch.ID = new Guid("c6f6f4d2-927a-4517-bdaa-e26714507342");
            panelSearch.Location = new Point(3, 1);
            panelSearch.Margin = new Padding(0);
            panelSearch.Name = "panelSearch";
            panelSearch.Options.AllowDockBottom = false;
            panelSearch.Options.AllowDockLeft = false;
            panelSearch.Options.AllowDockRight = false;
            panelSearch.Options.AllowDockTop = false;
            panelSearch.Options.FloatOnDblClick = false;
            panelSearch.Options.ShowAutoHideButton = false;
            panelSearch.Options.ShowCloseButton = false;
            panelSearch.OriginalSize = new Size(1068, 429);
            panelSearch.Size = new Size(1074, 441);
            panelSearch.Text = "Search";
            // controlContainer6
            controlContainer6.Controls.Add(searchControl1);
            controlContainer6.Location = new Point(0, 0);
            controlContainer6.Name = "controlContainer6";
            controlContainer6.Size = new Size(1074, 441);
            controlContainer6.TabIndex = 0;
            // searchControl1
            searchControl1.Dock = DockStyle.Fill;
            searchControl1.Location = new Point(0, 0);
            searchControl1.Margin = new Padding(3, 4, 3, 4);
            searchControl1.Name = "searchControl1";
            searchControl1.Size = new Size(1074, 441);
            searchControl1.TabIndex = 0;
            // symbolLookupControl1
            symbolLookupControl1.AutoSize = true;
            symbolLookupControl1.Caption = "";
            symbolLookupControl1.Location = new Point(0, 0);
            symbolLookupControl1.Margin = new Padding(3, 4, 3, 4);
            symbolLookupControl1.MarketDataProvider = null;
            symbolLookupControl1.MaxMruSymbols = 5;
            symbolLookupControl1.Name = "symbolLookupControl1";
            symbolLookupControl1.NullValuePrompt = "Type Symbol Here";
            symbolLookupControl1.NullValuePromptShowForEmptyValue = true;
            symbolLookupControl1.Password = "";
            symbolLookupControl1.Size = new Size(159, 21);
            symbolLookupControl1.SymbolsFile = "Symbols.xml";
            symbolLookupControl1.TabIndex = 1;
            symbolLookupControl1.UserId = "";
            // underlierTickerControl1
            underlierTickerControl1.ActionTextProvider = null;
            underlierTickerControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            underlierTickerControl1.DataCalculator = null;
            underlierTickerControl1.LeftClickAction = default(ClickAction);
            underlierTickerControl1.Location = new Point(162, 1);
            underlierTickerControl1.Margin = new Padding(0);
            underlierTickerControl1.MenuManager = ribbonControl1;
            underlierTickerControl1.Name = "underlierTickerControl1";
            underlierTickerControl1.Size = new Size(933, 45);
            underlierTickerControl1.TabIndex = 1;
            // timer1
            timer1.Interval = 5000;
            timer1.Tick += timer1_Tick;
            // label2
            label2.Location = new Point(8, 4);
            label2.Name = "label2";
            label2.Size = new Size(24, 13);
            label2.TabIndex = 13;
            label2.Text = "Type";
            // fontDialog1
            fontDialog1.AllowVectorFonts = false;
            fontDialog1.ShowEffects = false;
            // emptySpaceItem2
            emptySpaceItem2.AllowHotTrack = false;
            emptySpaceItem2.CustomizationFormText = "emptySpaceItem2";
            emptySpaceItem2.Location = new Point(0, 263);
            emptySpaceItem2.Name = "emptySpaceItem2";
            emptySpaceItem2.Size = new Size(1011, 23);
            emptySpaceItem2.TextSize = new Size(0, 0);
            // splitContainerControl1
            splitContainerControl1.Dock = DockStyle.Fill;
            splitContainerControl1.Horizontal = false;
            splitContainerControl1.Location = new Point(0, 147);
            splitContainerControl1.Margin = new Padding(0);
            splitContainerControl1.Name = "splitContainerControl1";
            splitContainerControl1.Panel1.BorderStyle = BorderStyles.Default;
            splitContainerControl1.Panel1.Controls.Add(labelSymbolError);
            splitContainerControl1.Panel1.Controls.Add(underlierTickerControl1);
            splitContainerControl1.Panel1.Controls.Add(symbolLookupControl1);
            splitContainerControl1.Panel1.Text = "Panel1";
            splitContainerControl1.Panel2.Controls.Add(dockingHostControl1);
            splitContainerControl1.Panel2.Text = "Panel2";
            splitContainerControl1.Size = new Size(1097, 535);
            splitContainerControl1.SplitterPosition = 45;
            splitContainerControl1.TabIndex = 3;
            splitContainerControl1.Text = "splitContainerControl1";
            // defaultLookAndFeel1
            defaultLookAndFeel1.LookAndFeel.SkinName = "OptionStation Pro";
            // AnalyzerView
            Appearance.BackColor = SystemColors.Control;
            Appearance.Options.UseBackColor = true;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1097, 705);
            Controls.Add(splitContainerControl1);
            Controls.Add(ribbonStatusBar1);
            Controls.Add(ribbonControl1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            KeyPreview = true;
            Name = "AnalyzerView";
            Ribbon = ribbonControl1;
            StatusBar = ribbonStatusBar1;
            Text = "OptionStation Pro";
            FormClosing += AnalyzerView_FormClosing;
            Load += AnalyzerView_Load;
            Shown += AnalyzerView_Shown;
            KeyDown += AnalyzerViewKeyDown;
            ((ISupportInitialize)ribbonControl1).EndInit();
            ((ISupportInitialize)barAndDockingController1).EndInit();
            ((ISupportInitialize)ribbonImageCollection).EndInit();
            ((ISupportInitialize)ri_btnFont).EndInit();
            ((ISupportInitialize)ri_cbFontSize).EndInit();
            ((ISupportInitialize)ri_cbSkin).EndInit();
            ((ISupportInitialize)ri_FontEdit).EndInit();
            ((ISupportInitialize)dockManager1).EndInit();
            hideContainerRight.ResumeLayout(false);
            panelSettings.ResumeLayout(false);
            controlContainer4.ResumeLayout(false);
            hideContainerBottom.ResumeLayout(false);
            panelOrderEntry.ResumeLayout(false);
            controlContainer2.ResumeLayout(false);
            controlContainer2.PerformLayout();
            dockingHostControl1.ResumeLayout(false);
            panelTopContainer.ResumeLayout(false);
            panelSpreadMtx.ResumeLayout(false);
            dockPanel1_Container.ResumeLayout(false);
            panelAnalyze.ResumeLayout(false);
            controlContainer3.ResumeLayout(false);
            ((ISupportInitialize)layoutControlAnalyze).EndInit();
            layoutControlAnalyze.ResumeLayout(false);
            ((ISupportInitialize)layoutControlGroupAnalyzeMain).EndInit();
            ((ISupportInitialize)splitterAnalyze).EndInit();
            ((ISupportInitialize)layoutControlGroupGraphSlices).EndInit();
            ((ISupportInitialize)layoutControlGroupSlices).EndInit();
            ((ISupportInitialize)emptySpaceItem1).EndInit();
            ((ISupportInitialize)layoutControlItemGraphs).EndInit();
            ((ISupportInitialize)layoutControlItem1).EndInit();
            panelManage.ResumeLayout(false);
            controlContainer1.ResumeLayout(false);
            ((ISupportInitialize)layoutControlManage).EndInit();
            layoutControlManage.ResumeLayout(false);
            ((ISupportInitialize)layoutControlGroupManageMain).EndInit();
            ((ISupportInitialize)splitterItem2).EndInit();
            ((ISupportInitialize)layoutControlItem2).EndInit();
            ((ISupportInitialize)layoutControlItem3).EndInit();
            panelSearch.ResumeLayout(false);
            controlContainer6.ResumeLayout(false);
            ((ISupportInitialize)emptySpaceItem2).EndInit();
            ((ISupportInitialize)splitContainerControl1).EndInit();
            splitContainerControl1.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
