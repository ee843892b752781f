/*
 * Shows the spreads handed to GraphPosition as a 2D line chart (Pesgo1) or a 3D bar chart
 * (Pe3do1), with editors above them for plot count, graph type, standard-deviation width,
 * probability type and probability date. SetModel must run first: it stores the model and
 * settings, subscribes to the model's events, builds the slice handler and legend, and sets up
 * both charts. GraphPosition keeps the spread array in _arrToGraph and asks the model to
 * calculate. The GraphCompleted2D/3D handlers then copy the returned GraphData into the charts,
 * add probability shading and refresh the slices. Mouse moves, slice events and menu clicks feed
 * back through the same model calls, and all of them read and write row 0 of the settings table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraBars;
using AnalyzerInterface;
using PTAControls.Controls.SettingsControl;
using PTAControls.Controls;
using PTAnalyzer.Utils;
using PTAnalyzer;
using PTAnalyzer.Properties;
using MarketDataEngine;
using PTAControls;
using OrderEntryControls;
using DevExpress.XtraEditors.Controls;
using System.IO;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;
using Gigasoft.ProEssentials.EventArg;

namespace PTAnalyzer.Controls
{
    public partial class CtlGraphs : XtraUserControl
    {
        /// <summary>
        /// Assigned only in SetModel. Until then GraphPosition returns at once, so the call made
        /// from the constructor does nothing.
        /// </summary>
        private AnalyzerModel _Model;
        /// <summary>
        /// Settings taken from the model. Every read and write in this control goes to Settings[0],
        /// and the editor bindings write user changes straight into that row.
        /// </summary>
        private SettingsDataSet _sds;
        /// <summary>
        /// Drop-down of standard-deviation choices shown under spinProbability. Its click handler
        /// copies the clicked item's Tag into the spin editor.
        /// </summary>
        private StdDeviationsMenu _stdDevMenu;
        /// <summary>
        /// True only when the last crosshair calculation got Y values for the price under the
        /// mouse. While it is false, legend rows show the ".. .. " placeholder in place of
        /// _trackChartYValues.
        /// </summary>
        private bool _trackChartValidYValues;
        /// <summary>
        /// _dStartTime and _dEndTime keep the time frame reported by the most recent completed 2D
        /// calculation, as OLE Automation date numbers.
        /// </summary>
        private double _dStartTime;
        private double _dEndTime;
        /// <summary>
        /// Custom legend drawn over Pesgo1. It has Graph rows, one per plot, and an optional Cone
        /// row. It is created at the end of SetModel.
        /// </summary>
        private PTAnalyzer.CustomLegend.LegendHandler graphLegend;

        /// <summary>
        /// Starts as an empty array, not null, so the Length checks and LINQ queries work before
        /// the first GraphPosition call. getSpreadsToGraph returns this field.
        /// </summary>
        private AnalyzerInterface.ISpread[] _arrToGraph = new AnalyzerInterface.ISpread[0];
        /// <summary>
        /// Loads saved price slices into gsh when the control starts up. The file path is built
        /// under the model's PTAFolder.
        /// </summary>
        public PTAnalyzer.Serialization.GraphSlicesSerializer graphSlicesSerializer;
        /// <summary>
        /// Window that receives the help messages posted from both charts' custom menus. It is set
        /// through AppWindowHandle.
        /// </summary>
        private IntPtr _windowHandle;
        private const int anbase = 50;

        /// <summary>
        /// Slice handler attached to Pesgo1. Its events (slice moved, added, removed, price
        /// changed, shift and zoom) come back to the gsh_ handlers below, which recalculate through
        /// the model.
        /// </summary>
        private GraphSlicesHandler gsh;
        /// <summary>
        /// One text per plot, filled by Calculate2DYValues for the crosshair price. Index i matches
        /// legend row and subset i, so at most four plots are covered.
        /// </summary>
        private string[] _trackChartYValues = new string[4] { String.Empty, String.Empty, String.Empty, String.Empty };
        /// <summary>
        /// While true, the probability date follows the earliest option expiration among the
        /// graphed spreads. Choosing or typing a date clears it. The menu's check item or a symbol
        /// change sets it again.
        /// </summary>
        private bool _pinToNearestExpiration = true;

        /// <summary>
        /// Palettes indexed by plot number 0–3. ResetPlotColors uses the light set on dark
        /// backgrounds and the dark set on light ones.
        /// </summary>
        private static Color[] LightPlotColors = new Color[] { Color.White, Color.Cyan, Color.Lime, Color.Coral };
        private static Color[] DarkPlotColors = new Color[] { Color.DimGray, Color.Blue, Color.Green, Color.Red };

        /// <summary>
        /// Builds the editors and their item lists. It does not touch the charts' data, because the
        /// model is not set yet.
        /// </summary>
        public CtlGraphs()
        {
            InitializeComponent();

            if (this.DesignMode)
                return;

            // One empty menu object replaces the default right-click menu of both the date and
            // probability editors.
            ContextMenu m = new ContextMenu();
            calProbDate.Properties.ContextMenu = m;
            spinProbability.Properties.ContextMenu = m;

            _stdDevMenu = new StdDeviationsMenu(OnStdDevMenuClick);

            // Default probability date, two days ahead. EditValueChanged is hooked only further
            // down, so this first assignment neither clears the pin flag nor triggers a graph.
            calProbDate.EditValue = DateTime.Now.AddDays(2);

            // Each combo item's value is stored as an int, so it matches the int settings columns
            // these editors are bound to in BindControls.
            FillComboWithEnum<ChartTypeId>(cbGraphType);
            FillComboWithEnum<GraphProbabilityType>(cbProbabilityType);
            cbProbabilityType.SelectedIndex = 0;

            FillComboWithEnum<NumPlotsType>(cbNumPlots);
            cbNumPlots.SelectedIndex = 0;

            Load += CtlGraphs_Load;

            calProbDate.EditValueChanged += calProbDate_EditValueChanged;

            // Places the graph-type combo before the first layout pass. The Resize handler keeps
            // it centred after that.
            CenterGraphType();

            // Applies the 2D/3D visibility for the designer's default "2D" selection. The
            // GraphPosition call inside returns at once while _Model is null.
            SwitchGraph();
        }

        private void CtlGraphs_Resize(object sender, EventArgs e)
        {
            CenterGraphType();
        }

        private void CenterGraphType()
        {
            // Centres the graph-type combo horizontally. Example: a width of 1072 and an item
            // width of 104 give X = (1072 − 104) / 2 = 484.
            layoutControlItemGraphType.X = (Width - layoutControlItemGraphType.Width) / 2;
        }

        public IntPtr AppWindowHandle
        {
            set
            {
                _windowHandle = value;
            }
        }

        /// <summary>
        /// A null col means refresh everything. Otherwise only the block for the changed column
        /// runs. The column's table is used to compare column objects, and graphLegend must already
        /// exist, so SetModel has to have run.
        /// </summary>
        public void SettingsChanged(SettingsDataSet.SettingsRow srow, DataColumn col)
        {
            bool ChangeEverything = col == null;
            SettingsDataSet.SettingsDataTable stable = null;
            if (!ChangeEverything)
                stable = col.Table as SettingsDataSet.SettingsDataTable;
            if (ChangeEverything || col == stable.ShowProbabilityConeColumn)
            {
                // The legend is moved to the bottom before the Cone row is shown or hidden, so
                // showing or hiding that row lays out against the bottom position.
                graphLegend.PositionBottom();
                if (srow.ShowProbabilityCone)
                    graphLegend.Show(CustomLegend.GraphLegend.LegendType.Cone);
                else
                    graphLegend.Hide(CustomLegend.GraphLegend.LegendType.Cone);
            }

            if (ChangeEverything || col == stable.NumPlotsColumn)
            {
                // Resets the plot date percentages for the new plot count before the legend rows
                // are adjusted. Only then is the combo synced with the settings value.
                setPlotDates();
                graphLegend.AdjustRows();
                cbNumPlots.EditValue = srow.NumPlots;
            }
            
            if (ChangeEverything || col == stable.Plot1ColorColumn
                || col == stable.Plot2ColorColumn
                || col == stable.Plot3ColorColumn
                || col == stable.Plot4ColorColumn)
            {
                graphLegend.UpdateAllRowColors();
            }

            if (ChangeEverything || col == stable.GraphTypeColumn)
            {
                // The new graph type goes to the calculator. Crosshair values computed for the old
                // type no longer apply, so the legend shows placeholders until the mouse moves
                // again.
                _Model.Engine.GraphCalculator.GraphType = (ChartTypeId)srow.GraphType;
                _trackChartValidYValues = false;
            }
        }

        /// <summary>
        /// Stores each plot's position as a percentage of the time frame, which GetDateBasedOnPlot
        /// divides by PlotsDateSliderSteps. With 100 steps, 3 plots land at the start, end and
        /// midpoint, and 4 plots at 0, 100, 33 and 66. Any other count leaves the dates as they
        /// are.
        /// </summary>
        private void setPlotDates()
        {
            switch (_sds.Settings[0].NumPlots)
            {
                case 2:
                    _sds.Settings[0].Plot1Date = 0;
                    _sds.Settings[0].Plot2Date = 100;
                    break;
                case 3:
                    {
                        _sds.Settings[0].Plot1Date = 0;
                        _sds.Settings[0].Plot2Date = 100;
                        _sds.Settings[0].Plot3Date = 50;
                        break;
                    }
                case 4:
                    {
                        _sds.Settings[0].Plot1Date = 0;
                        _sds.Settings[0].Plot2Date = 100;
                        _sds.Settings[0].Plot3Date = 33;
                        _sds.Settings[0].Plot4Date = 66;
                        break;
                    }
            }
        }

        private void spinProbability_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Index 1 is the second button added in InitializeComponent, the combo-style one. The
            // menu opens just below the editor's bottom-left corner.
            if (e.Button.Index == 1)
            {
                Point p = new Point(spinProbability.Location.X, spinProbability.Location.Y + spinProbability.Height);
                ((IDXDropDownControl)_stdDevMenu).Show(GlobalMenuManager.MenuManager, this, p);
            }
        }

        private void cbProbabilityType_SelectedValueChanged(object sender, EventArgs e)
        {

        }

        private void calProbDate_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Index 1 is the combo button; index 0 is the calendar glyph button. The menu is
            // rebuilt on every click, so it reflects the current pin flag and the expirations of
            // the spreads graphed now.
            if (e.Button.Index == 1)
            {
                var spreads = GetSelectedSpreadExpirations();
                var m = new ProbDateMenu(OnProbDateMenuClick);
                m.CreateItems(_pinToNearestExpiration, spreads);
                Point p = new Point(calProbDate.Location.X, calProbDate.Location.Y + calProbDate.Height);
                ((IDXDropDownControl)m).Show(GlobalMenuManager.MenuManager, this, p);
            }
        }

        private void OnStdDevMenuClick(object sender, EventArgs e)
        {
            // The clicked item's Tag must hold a boxed double. Setting EditValue writes it into
            // StandardDeviations through the binding.
            spinProbability.EditValue = (double)(sender as DXMenuItem).Tag;
        }

        private void OnProbDateMenuClick(object sender, EventArgs e)
        {
            // The check item is tested first because a check item is also a DXMenuItem and would
            // otherwise fall into the date branch.
            if (sender is DXMenuCheckItem)
            {
                _pinToNearestExpiration = true;
            }
            else if (sender is DXMenuItem)
            {
                // When the date differs from the current one, setting EditValue raises
                // calProbDate_EditValueChanged, which clears the pin and calls GraphPosition. The
                // call below then graphs in both branches.
                DateTime val = (DateTime)(sender as DXMenuItem).Tag;
                _pinToNearestExpiration = false;
                calProbDate.EditValue = val;
            }

            GraphPosition(getSpreadsToGraph());
        }

        private void calProbDate_EditValueChanged(object sender, EventArgs e)
        {
            // Any change made outside the detached-handler blocks counts as a manual choice, so
            // the date stops following expirations.
            _pinToNearestExpiration = false;
            GraphPosition(getSpreadsToGraph());
        }

        private GraphProbabilityType GraphProbabilityType
        {
            // Casts the combo value to the enum. It relies on the int values that
            // FillComboWithEnum stored.
            get { return (GraphProbabilityType)cbProbabilityType.EditValue; }
        }

        public void BindControls()
        {
            // Each binding is cleared first, so calling BindControls again does not add a second
            // binding for the same property, which WinForms rejects. OnPropertyChanged writes each
            // selection into Settings[0] right away.
            cbGraphType.DataBindings.Clear();
            cbGraphType.DataBindings.Add("EditValue", _sds.Settings[0], "GraphType", false, DataSourceUpdateMode.OnPropertyChanged);
            spinProbability.DataBindings.Clear();
            spinProbability.DataBindings.Add("EditValue", _sds.Settings[0], "StandardDeviations", false, DataSourceUpdateMode.OnPropertyChanged);
            cbProbabilityType.DataBindings.Clear();
            cbProbabilityType.DataBindings.Add("EditValue", _sds.Settings[0], "GraphProbabilityType", false, DataSourceUpdateMode.OnPropertyChanged);
            cbNumPlots.DataBindings.Clear();
            cbNumPlots.DataBindings.Add("EditValue", _sds.Settings[0], "NumPlots", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        public void SetModel(AnalyzerModel Model)
        {
            // The model and settings are stored first because everything below depends on them.
            // InitSlicesControl reads PTAFolder, the graph setup reads _sds for axis labels, and
            // the legend reads _sds.
            _Model = Model;
            _sds = Model.GetSettings();

            _Model.SelectedSymbolChanged += m_GAModel_SelectedSymbolChanged;
            _Model.GraphCompleted2D += m_GAModel_GraphCompleted2D;
            _Model.GraphCompleted3D += m_GAModel_GraphCompleted3D;

            // Update graphs on mouseMove
            Pesgo1.MouseMove += Pesgo1_MouseMove;

            Pesgo1.PeCustomMenu += Pesgo1_PeCustomMenu;

            // Starting 3D view angles. reinitialize3DGraph saves and restores these whenever the
            // chart is rebuilt.
            Pe3do1.PeUserInterface.Scrollbar.ViewingHeight = 180;
            Pe3do1.PeUserInterface.Scrollbar.DegreeOfRotation = 30;
            Pe3do1.PeCustomMenu += Pe3do1_PeCustomMenu;
            Pe3do1.PeCustomGridNumber += Pe3do1_PeCustomGridNumber;

            InitSlicesControl();
            Initialize2DGraph();
            Initialize3DGraph();
            Customize2DChartMenu();
            Customize3DChartMenu();
            // Applies all the properties set above to both charts before the legend is attached.
            Pesgo1.PeFunction.ReinitializeResetImage();
            Pe3do1.PeFunction.ReinitializeResetImage();

            // Created last, after both charts are set up. SettingsChanged, the skin adjustment and
            // the 2D handlers all call into it.
            graphLegend = new CustomLegend.LegendHandler(Pesgo1, _sds);
        }

        public void GraphPosition(AnalyzerInterface.ISpread[] arr, bool updateRotating = true)
        {
            // Nothing is calculated before a model has been set and has loaded its data.
            if (_Model == null || !_Model.IsLoaded)
                return;

            _arrToGraph = arr;
            var spreadsExpirations = GetSelectedSpreadExpirations();
            // While pinned, the date snaps to the earliest expiration. The handler is detached
            // around the assignment so this change neither clears the pin nor re-enters
            // GraphPosition.
            if (spreadsExpirations.Count() > 0 && _pinToNearestExpiration)
            {
                calProbDate.EditValueChanged -= calProbDate_EditValueChanged;
                calProbDate.EditValue = spreadsExpirations.First();
                calProbDate.EditValueChanged += calProbDate_EditValueChanged;
            }

            try
            {
				// The crosshair is recalculated before the 2D request so the legend labels match
				// the current mouse position.
				if (Pesgo1.Visible)
				{
					calculateCrossHair();
					graphPosition2D();
				}

				if (Pe3do1.Visible)
				{
                    // A false updateRotating skips the 3D recalculation only while auto-rotation
                    // runs. When rotation is off, the 3D chart is always recalculated.
                    if (updateRotating || !Pe3do1.PeUserInterface.AutoRotation)
                        graphPosition3D();
				}
            }
            catch (Exception exp)
            {
                // Errors from either chart are logged and not rethrown, so a failed calculation
                // does not reach the caller.
                LogHelper.For(this).Error("Exception in Graph", exp);
            }
        }
        #region Graph Shading
        public void AddProbabilityShade(double left, double right)
        {
            // Annotation slots 50–55 are cleared first, so a switch from the out-of-the-money
            // shade to the in-the-money one leaves no second band behind. Any other probability
            // type leaves the chart unshaded.
            ClearProbabilityShade();
            if (GraphProbabilityType == GraphProbabilityType.InTheMoney)
                AddProbabilityShadeITM(left, right);
            else if (GraphProbabilityType == GraphProbabilityType.OutOfTheMoney)
                AddProbabilityShadeOTM(left, right);
        }

        public void ResetPlotColors()
        {
            // Reset plot colors
            Color color = SkinsHelper.GetGridRowBackColor(this.LookAndFeel);
            // The grid row background decides which palette all four plots get. Example: white has
            // brightness 1.0, so every plot takes the dark palette.
            for (int i = 0; i < 4; i++)
            {
                // A light grid background gets the dark palette and a dark background gets the
                // light palette, so the plots stay visible.
                Color newColor = color.GetBrightness() > 0.5f ? DarkPlotColors[i] : LightPlotColors[i];
                setPlotColor(i, newColor);
            }
            // Redraws the current spreads with the new colours.
            GraphPosition(getSpreadsToGraph());
        }

        public void AdjustGraphsToSkin()
        {
            Adjust2DGraphToSkin();
            Pesgo1.Refresh();

            Adjust3dGraphToSkin();
            Pe3do1.PeFunction.ReinitializeResetImage();
            Pe3do1.Refresh();
        }

        private Color GetProbabilityShadingColor()
        {
            // Returns a translucent shade, alpha 50 of 255, that contrasts with the graph
            // background: black on light backgrounds and white on dark ones.
            if (Pesgo1.PeColor.GraphBackground.GetBrightness() > 0.5f)
                return Color.FromArgb(50, 0, 0, 0);
            else
                return Color.FromArgb(50, 255, 255, 255);
        }

        private void ClearProbabilityShade()
        {
            // Slots 50–55 are kept for probability shading. Zeroing their Type resets each one, so
            // no earlier band is drawn.
            for (int i = 50; i <= 55; i++)
            {
                Pesgo1.PeAnnotation.Graph.X[i] = 0;
                Pesgo1.PeAnnotation.Graph.Y[i] = 0;
                Pesgo1.PeAnnotation.Graph.Type[i] = 0;
                Pesgo1.PeAnnotation.Graph.Color[i] = Color.Empty;
            }
        }

        private void AddProbabilityShadeITM(double left, double right)
        {
            var clr = GetProbabilityShadingColor();

            // One band between left and right. Slots 50 and 51 take its edges and slot 52 takes
            // the shade colour.
            Pesgo1.PeAnnotation.Graph.X[50] = left;
            Pesgo1.PeAnnotation.Graph.Type[50] = 199;
            Pesgo1.PeAnnotation.Graph.X[51] = right;
            Pesgo1.PeAnnotation.Graph.Type[51] = 200;
            Pesgo1.PeAnnotation.Graph.X[52] = left;
            Pesgo1.PeAnnotation.Graph.Type[52] = 55;
            Pesgo1.PeAnnotation.Graph.Color[52] = clr;
            Pesgo1.PeAnnotation.Graph.Show = true;
        }

        private void AddProbabilityShadeOTM(double left, double right)
        {
            var clr = GetProbabilityShadingColor();

            // Two bands outside the cone, one from −1e20 to left and one from right to 1e20. The
            // very large bounds reach past any visible axis range. Slots 50–52 hold the first band
            // and 53–55 the second.
            Pesgo1.PeAnnotation.Graph.X[50] = -1e20;
            Pesgo1.PeAnnotation.Graph.Type[50] = 199;
            Pesgo1.PeAnnotation.Graph.X[51] = left;
            Pesgo1.PeAnnotation.Graph.Type[51] = 200;
            Pesgo1.PeAnnotation.Graph.X[52] = left;
            Pesgo1.PeAnnotation.Graph.Type[52] = 55;
            Pesgo1.PeAnnotation.Graph.Color[52] = clr;

            Pesgo1.PeAnnotation.Graph.X[53] = right;
            Pesgo1.PeAnnotation.Graph.Type[53] = 199;
            Pesgo1.PeAnnotation.Graph.X[54] = 1e20;
            Pesgo1.PeAnnotation.Graph.Type[54] = 200;
            Pesgo1.PeAnnotation.Graph.X[55] = right;
            Pesgo1.PeAnnotation.Graph.Type[55] = 55;
            Pesgo1.PeAnnotation.Graph.Color[55] = clr;
            Pesgo1.PeAnnotation.Graph.Show = true;
        }
        #endregion

        #region Control Handling
        private void CtlGraphs_Load(object sender, EventArgs e)
        {
            // Fills the area below the graph-type combo with both charts at the same size. The
            // layout control takes over sizing after this.
            Pe3do1.Top = Pesgo1.Top = cbBtnGraphType.Bottom;
            Pe3do1.Left = Pesgo1.Left = 0;
            Pe3do1.Width = Pesgo1.Width = Width;
            Pe3do1.Height = Pesgo1.Height = Height - cbBtnGraphType.Bottom;
        }

        private void cbBtnGraphType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SwitchGraph already calls GraphPosition with _arrToGraph, so this second call
            // recalculates once more with the same array.
            SwitchGraph();
            GraphPosition(getSpreadsToGraph());
        }

        private void SwitchGraph()
        {
            // Index 0 is "2D". The probability spin, probability type and date editors appear only
            // with the 2D chart, because only Pesgo1 gets probability shading.
            if (cbBtnGraphType.SelectedIndex == 0)
            {
                layoutControlItem3D.Visibility = LayoutVisibility.Never;
                layoutControlItem4.Visibility = LayoutVisibility.Always;
                layoutControlItem5.Visibility = LayoutVisibility.Always;
                layoutControlItem6.Visibility = LayoutVisibility.Always;

                layoutControlItem2D.Visibility = LayoutVisibility.Always;
            }
            else
            {
                layoutControlItem2D.Visibility = LayoutVisibility.Never;

                layoutControlItem3D.Visibility = LayoutVisibility.Always;
                layoutControlItem4.Visibility = LayoutVisibility.Never;
                layoutControlItem5.Visibility = LayoutVisibility.Never;
                layoutControlItem6.Visibility = LayoutVisibility.Never;
            }

            GraphPosition(_arrToGraph);
        }
        #endregion

        #region 2D Handling
        private void Initialize2DGraph()
		{
            // The chart starts empty. Subsets and Points are set from each completed calculation.
            Pesgo1.PeData.Subsets = 0;
            Pesgo1.PeData.Points = 0;

            Pesgo1.PeUserInterface.Scrollbar.MouseDraggingX = true;
            Pesgo1.PeUserInterface.Scrollbar.MouseDraggingY = true;

            Pesgo1.PePlot.Option.BarGlassEffect = true;
            Pesgo1.PePlot.Option.AreaGradientStyle = PlotGradientStyle.BackwardDiagonal;
            Pesgo1.PePlot.Option.AreaBevelStyle = BevelStyle.Raised;
            Pesgo1.PePlot.Option.SplineGradientStyle = PlotGradientStyle.BackwardDiagonal;
            Pesgo1.PePlot.Option.SplineBevelStyle = SplineBevelStyle.Raised;
            Pesgo1.PeConfigure.PrepareImages = true;

            Pesgo1.PePlot.DataShadows = DataShadows.Shadows;
            Pesgo1.PeUserInterface.Allow.FocalRect = false;
            Pesgo1.PePlot.Method = SGraphPlottingMethod.Line;
            Pesgo1.PeGrid.LineControl = GridLineControl.Both;
            Pesgo1.PeGrid.Style = GridStyle.Dot;
            Pesgo1.PePlot.Allow.Ribbon = true;
            Pesgo1.PeUserInterface.Allow.Zooming = AllowZooming.None;
            Pesgo1.PeString.SubTitle = "";
            Pesgo1.PeString.XAxisLabel = Resources.UnderlyingPrice;
            // The Y axis label is the description of the current graph type. If the setting is
            // null, the label is left unset.
            if (_sds != null && !_sds.Settings[0].IsGraphTypeNull())
            {
                var chartTypeId = (ChartTypeId)_sds.Settings[0].GraphType;
                Pesgo1.PeString.YAxisLabel = Enums.GetDescription(chartTypeId);
            }
            Pesgo1.PeUserInterface.HotSpot.GridNumberX = true;
            Pesgo1.PeUserInterface.HotSpot.Axis = true;
            Pesgo1.PeUserInterface.HotSpot.Graph = true;
            Pesgo1.PeFont.SizeMultiSubTitleCntl = 1;
            Pesgo1.PeString.MultiSubTitles[0] = string.Format("||{0} ", Resources.DragToZoomPan);
            Pesgo1.PeLegend.SimplePoint = true;
            Pesgo1.PeLegend.SimpleLine = true;
            Pesgo1.PeLegend.Style = LegendStyle.OneLineInsideAxis;
            Pesgo1.PePlot.Allow.StackedData = true;
            Pesgo1.PeFont.Fixed = true;
            Pesgo1.PeColor.QuickStyle = QuickStyle.DarkNoBorder;
            Pesgo1.PeString.MainTitle = "";
            Pesgo1.PeFont.SubTitle.Bold = true;
            Pesgo1.PeFont.Label.Bold = true;
            Pesgo1.PeConfigure.TextShadows = TextShadows.ShadowedText;

            Pesgo1.PeFont.FontSize = FontSize.Large;
            Pesgo1.PeData.Precision = DataPrecision.TwoDecimals;
            // Points whose value is double.MaxValue are drawn as gaps.
            Pesgo1.PeData.NullDataValue = double.MaxValue;
            Pesgo1.PePlot.MarkDataPoints = false;

            // Line annotation slot 0 on the Y axis is used for the zero line. The crosshair uses
            // X-axis slot 0.
            addZeroValueLine();

            Pesgo1.PeSpecial.DpiX = 600;
            Pesgo1.PeSpecial.DpiY = 600;

            Pesgo1.PeConfigure.RenderEngine = RenderEngine.GdiPlus;
            Pesgo1.PeConfigure.AntiAliasGraphics = true;
            Pesgo1.PeConfigure.AntiAliasText = true;
            Pesgo1.PeUserInterface.Allow.Customization = false;
		}

        /// <summary>
        /// Draws a dotted, half-transparent white horizontal line at Y = 0, in front of the data.
        /// </summary>
        private void addZeroValueLine()
        {
            Pesgo1.PeAnnotation.Line.YAxis[0] = 0;
            Pesgo1.PeAnnotation.Line.YAxisType[0] = LineAnnotationType.Dot;
            Pesgo1.PeAnnotation.Line.YAxisColor[0] = Color.FromArgb(128, 255, 255, 255);
            Pesgo1.PeAnnotation.Line.YAxisInFront[0] = AnnotationInFront.ShowLineInFrontOfGraph;
            Pesgo1.PeAnnotation.Line.YAxisAxis[0] = 0;
        }
        #endregion

        #region 3D Handling
        private void Initialize3DGraph()
		{
            if (Pe3do1 == null)
                return;

			// Reset clears every chart property, including view angles and auto-rotation. That is
			// why reinitialize3DGraph saves them before calling here and restores them afterwards.
			Pe3do1.PeFunction.Reset();

			Pe3do1.PeData.Subsets = 0;
			Pe3do1.PeData.Points = 0;

			Pe3do1.PeUserInterface.Scrollbar.MouseDraggingX = true;
			Pe3do1.PeUserInterface.Scrollbar.MouseDraggingY = true;

			Pe3do1.PeColor.XZBackColor = Color.Empty;
			Pe3do1.PeColor.YBackColor = Color.Empty;
			Pe3do1.PeColor.BarBorderColor = Color.FromArgb(255, 0, 0, 0);

			Pe3do1.PeColor.SubsetColors[32000] = Color.FromArgb(200, 0, 255, 64);
			Pe3do1.PeColor.SubsetColors[32001] = Color.FromArgb(200, 0, 150, 0);

            Pe3do1.PePlot.Method = ThreeDGraphPlottingMethod.BarGraphXY;
			Pe3do1.PeColor.BitmapGradientMode = true;
			Pe3do1.PeColor.QuickStyle = QuickStyle.MediumInset;
			Pe3do1.PeUserInterface.Menu.ShowLegend = MenuControl.Hide;
			Pe3do1.PeLegend.Show = false;

            // Label and subtitle fonts follow the application's current font name.
            Pe3do1.PeFont.Label.Font = FontsHelper.GetCurrentFont().Name;
			Pe3do1.PeFont.SubTitle.Font = FontsHelper.GetCurrentFont().Name;
			Pe3do1.PeFont.Fixed = true;
            Pe3do1.PeFont.FontSize = FontSize.Medium;

			Pe3do1.PeConfigure.PrepareImages = true;
			Pe3do1.PeConfigure.CacheBmp = true;
			Pe3do1.PeConfigure.TextShadows = TextShadows.ShadowedText;

			Pe3do1.PePlot.Option.ShadingStyle = ShadingStyle.DataColor;
			Pe3do1.PePlot.Option.ShowBoundingBox = ShowBoundingBox.DefaultOnReset;
			Pe3do1.PePlot.Option.RotationDetail = RotationDetail.Solid;
            Pe3do1.PeUserInterface.RotationIncrement = RotationIncrement.Default;
            Pe3do1.PeUserInterface.Allow.FocalRect = false;
			Pe3do1.PeString.SubTitle = "";
            Pe3do1.PeString.MainTitle = "";
            // The Y axis label uses the graph-type description, as on the 2D chart.
            if (_sds != null && !_sds.Settings[0].IsGraphTypeNull())
            {
                var chartTypeId = (ChartTypeId)_sds.Settings[0].GraphType;
                Pe3do1.PeString.YAxisLabel = Enums.GetDescription(chartTypeId);
            }
			Pe3do1.PeString.XAxisLabel = Resources.UnderlyingPrice;
			Pe3do1.PeString.ZAxisLabel = Resources.Date;

			Pe3do1.PeSpecial.DpiX = 600;
			Pe3do1.PeSpecial.DpiY = 600;
			Pe3do1.PeConfigure.RenderEngine = RenderEngine.GdiPlus;
			Pe3do1.PeConfigure.AntiAliasGraphics = true;
			Pe3do1.PeConfigure.AntiAliasText = true;
            
            // With custom Z grid numbers on, Pe3do1_PeCustomGridNumber formats the Z axis values
            // as dates.
            Pe3do1.PeGrid.Option.CustomGridNumbersZ = true;
		}
        #endregion

		#region Common Handling

        /// <summary>
        /// An empty excludeList keeps every enum value. T must be an enum type: each value is
        /// passed as an Enum for its description and stored as an int. Example: a value with
        /// underlying number 2 becomes an item whose Value is the int 2.
        /// </summary>
        public static void FillComboWithEnum<T>(ImageComboBoxEdit combo, params T[] excludeList)
		{
			var arr = Enums.EnumToList<T>() ;
			foreach ( T val in arr )
			{
				if ( excludeList.Length == 0 || !excludeList.Contains(val) )
				{
					var cbItem = new ImageComboBoxItem( Enums.GetDescription(val as Enum), val ) ;
					cbItem.Value = (int)cbItem.Value ;
					combo.Properties.Items.Add( cbItem ) ;
				}
			}
		}

		private Color getPlotColor( int n )
		{
			// Plots 0–3 map to the ARGB ints in Plot1Color–Plot4Color. Any other index gives
			// white.
			switch ( n )
			{
			case 0:
				return Color.FromArgb( _sds.Settings[0].Plot1Color ) ;
			case 1:
				return Color.FromArgb( _sds.Settings[0].Plot2Color ) ;
			case 2:
				return Color.FromArgb( _sds.Settings[0].Plot3Color ) ;
			case 3:
				return Color.FromArgb( _sds.Settings[0].Plot4Color ) ;
			}
			return Color.White ;
		}

		private void setPlotColor( int n, Color clr )
		{
			// The colour is stored as an ARGB int. An index outside 0–3 changes nothing.
			switch ( n )
			{
			case 0:
				_sds.Settings[0].Plot1Color = clr.ToArgb() ;
				break ;
			case 1:
				_sds.Settings[0].Plot2Color = clr.ToArgb() ;
				break ;
			case 2:
				_sds.Settings[0].Plot3Color = clr.ToArgb() ;
				break ;
			case 3:
				_sds.Settings[0].Plot4Color = clr.ToArgb() ;
				break ;
			}
		}

		private AnalyzerInterface.ISpread[] getSpreadsToGraph()
		{
			// Every graphing and slice path reads the spreads through this method, and it returns
			// the array last passed to GraphPosition.
			return _arrToGraph;
        }


        private IEnumerable<DateTime> GetSelectedSpreadExpirations()
        {
            // Collects the expirations of all option legs across the graphed spreads, removes
            // duplicates and sorts them ascending, so First() is the earliest. The query is lazy,
            // so Count() and First() each run it again. With no spreads it is empty.
            return getSpreadsToGraph().SelectMany(s => s.Legs)
                .Where(l => InstrumentHelper.IsOption(l.DataRow))
                .Select(l => l.DataRow.Expiration.Value)
                .Distinct()
                .OrderBy(exp => exp);
        }
        #endregion

        void Customize2DChartMenu()
		{
			// Hides the built-in menu entries users shouldn't change. Custom entries 0 (reset), 1
			// (separator) and 2 (help) line up with the MenuIndex checks in Pesgo1_PeCustomMenu.
			Pesgo1.PeUserInterface.Menu.ViewingStyle = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.BorderType = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.FontSize = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.ShowLegend = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.MarkDataPoints = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.DataShadow = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.CustomizeDialog = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.IncludeDataLabels = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.DataPrecision = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.UndoZoom = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.Maximize = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.ExportDialog = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.BitmapGradient = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.FixedFont = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.GridBands = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.GridBold = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.GridInFront = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.GridLine = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.LegendLocation = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.MultiAxisStyle = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.PlotMethod = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.QuickStyle = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.ShowAnnotations = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.ShowTableAnnotations = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.XAxisLongTick = MenuControl.Hide;
			Pesgo1.PeUserInterface.Menu.YAxisLongTick = MenuControl.Hide;

			Pesgo1.PeUserInterface.Menu.CustomMenuText[0] = Resources.Reset;
			Pesgo1.PeUserInterface.Menu.CustomMenuText[1] = "|";
			Pesgo1.PeUserInterface.Menu.CustomMenuText[2] = Resources.HelpF1;
			Pesgo1.PeUserInterface.Allow.UserInterface = AllowUserInterface.Customize;
			Pesgo1.PeUserInterface.Dialog.ExportSizeDef = ExportSizeDef.UseSimpleDialog;
			Pesgo1.PeUserInterface.Dialog.ExportImageDpi = 600;
			Pesgo1.PeUserInterface.Dialog.PrintDpi = 600;
		}

		void Customize3DChartMenu()
		{
			// Custom entries are 0 animate, 2 maximize and 4 help, with separators at 1 and 3.
			// Pe3do1_PeCustomMenu uses the same indices.
			Pe3do1.PeUserInterface.Menu.ViewingStyle = MenuControl.Hide;
			Pe3do1.PeUserInterface.Menu.BorderType = MenuControl.Hide;
			Pe3do1.PeUserInterface.Menu.FixedFont = MenuControl.Hide;
			Pe3do1.PeUserInterface.Menu.FontSize = MenuControl.Hide;
			Pe3do1.PeUserInterface.Menu.DataPrecision = MenuControl.Hide;
			Pe3do1.PeUserInterface.Menu.ShowBoundingBox = MenuControl.Hide;
			Pe3do1.PeUserInterface.Menu.PlotMethod = MenuControl.Hide;
			Pe3do1.PeUserInterface.Menu.Contour = MenuControl.Hide;
			Pe3do1.PeUserInterface.Menu.GridLine = MenuControl.Hide;
			Pe3do1.PeUserInterface.Menu.CustomizeDialog = MenuControl.Hide; //hide the Customize Dialog
			Pe3do1.PeUserInterface.Menu.Rotation = MenuControl.Hide;
			Pe3do1.PeUserInterface.Menu.ExportDialog = MenuControl.Hide; //hide ExportDialog menu
			Pe3do1.PeUserInterface.Menu.Maximize = MenuControl.Hide; //hide maximize button menu
			Pe3do1.PeUserInterface.Menu.CustomMenuText[0] = Resources.Animate; //first custom menu item
			// The Animate check mark starts in step with the chart's AutoRotation state.
			Pe3do1.PeUserInterface.Menu.CustomMenuState[0, 0] = Pe3do1.PeUserInterface.AutoRotation ? CustomMenuState.Checked : CustomMenuState.Normal;
			Pe3do1.PeUserInterface.Menu.CustomMenuText[1] = "|";
			Pe3do1.PeUserInterface.Menu.CustomMenuText[2] = Resources.Maximize; //second custom menu item
			Pe3do1.PeUserInterface.Menu.CustomMenuText[3] = "|";
			Pe3do1.PeUserInterface.Menu.CustomMenuText[4] = Resources.HelpF1; //third custom menu item
			Pe3do1.PeUserInterface.Allow.UserInterface = AllowUserInterface.Customize;
			Pe3do1.PeUserInterface.Dialog.ExportSizeDef = ExportSizeDef.UseSimpleDialog;
			Pe3do1.PeUserInterface.Dialog.ExportImageDpi = 600;
			Pe3do1.PeUserInterface.Dialog.PrintDpi = 600;
		}

		private void Pe3do1_PeCustomMenu(object sender, CustomMenuEventArgs e)
		{
			if ( e.MenuIndex == 4 ) // Help
			{
				// PostMessage queues the message to the application window and does not wait for
				// it to be handled.
				PTAnalyzer.Interops.NativeInterops.PostMessage( _windowHandle, 1026,
					new IntPtr( 73000 ), IntPtr.Zero ) ;
			}
			else if ( e.MenuIndex == 0 ) // Animate
			{
				// Toggles rotation and updates the check mark so the menu shows the new state.
				Pe3do1.PeUserInterface.AutoRotation = !Pe3do1.PeUserInterface.AutoRotation;
                Pe3do1.PeUserInterface.Menu.CustomMenuState[0, 0] = Pe3do1.PeUserInterface.AutoRotation ? CustomMenuState.Checked : CustomMenuState.Normal;
			}
			else if ( e.MenuIndex == 2 ) // Maximize
			{
				Pe3do1.PeFunction.Dialog.Maximize();
			}
		}

        private void Pesgo1_PeCustomMenu(object sender, CustomMenuEventArgs e)
        {
            if ( e.MenuIndex == 2 ) // Help
            {
                PTAnalyzer.Interops.NativeInterops.PostMessage( _windowHandle, 1026,
                    new IntPtr( 72000 ), IntPtr.Zero ) ;
            }
            else if ( e.MenuIndex == 0 ) // Reset zoom
            {
                // Setting both zoom and shift percents to zero and redrawing restores the full X
                // range, the same as ResetZoom2D.
                _Model.Engine.GraphCalculator.XZoomPercent = 0;
                _Model.Engine.GraphCalculator.XShiftPercent = 0;
                GraphPosition( getSpreadsToGraph() );
            }
        }

        private void Pe3do1_PeCustomGridNumber(object sender, CustomGridNumberEventArgs e)
		{
			if ( e.AxisType == 2 ) // z axis
			{
				// Z values are OLE Automation dates taken from GraphData.ZData. They are shown as
				// short dates in the current culture.
				e.NumberString = DateTime.FromOADate( e.NumberValue ).ToShortDateString();
			}
		}

		private void Pesgo1_MouseMove( object sender, MouseEventArgs e )
		{
			// With no spreads the crosshair is not tracked. Otherwise each move asks the model
			// again for Y values at the mouse price.
			if ( getSpreadsToGraph().Length > 0 )
			{
				calculateCrossHair();
				Pesgo1.Refresh();
			}
		}

		private void reinitialize3DGraph()
		{
			// Initialize3DGraph calls Reset, so the view height, rotation angle, auto-rotation
			// flag and plot method are saved here and put back after it.
			int viewingHeight = Pe3do1.PeUserInterface.Scrollbar.ViewingHeight;
			int degrees = Pe3do1.PeUserInterface.Scrollbar.DegreeOfRotation;
			bool autoRotation = Pe3do1.PeUserInterface.AutoRotation;
			ThreeDGraphPlottingMethod method = Pe3do1.PePlot.Method;

			Initialize3DGraph( );

			// Rebuilt charts use Large fonts, while Initialize3DGraph sets Medium.
			Pe3do1.PeFont.FontSize = FontSize.Large;

			Pe3do1.PePlot.Method = method;
			Pe3do1.PeUserInterface.Scrollbar.ViewingHeight = viewingHeight;
			Pe3do1.PeUserInterface.Scrollbar.DegreeOfRotation = degrees;
			Pe3do1.PeUserInterface.AutoRotation = autoRotation;

			// Menu setup and skin colours are applied again because Reset cleared them.
			Customize3DChartMenu( );
			Adjust3dGraphToSkin();
		}



		// Adjust colors depending on skin
		private void Adjust2DGraphToSkin()
		{
			// The charts take their colours from the grid row skin so they match the grids.
			var gridRowBack = SkinsHelper.GetGridRowBackColor(this.LookAndFeel);
			var gridRowFore = SkinsHelper.GetGridRowForeColor(this.LookAndFeel);

			Pesgo1.PeColor.GraphBackground = gridRowBack;
			Pesgo1.PeColor.GraphForeground = gridRowFore;

			Pesgo1.ForeColor = gridRowFore;
			Pesgo1.BackColor = gridRowBack;

			Pesgo1.PeColor.Text = gridRowFore;
			Pesgo1.PeColor.Desk = gridRowBack;

            graphLegend.AdjustToSkin(gridRowBack, gridRowFore);

            // gsh is created in InitSlicesControl, so before that only the charts and legend are
            // recoloured.
            if (gsh != null)
            {
                gsh.ForeColor = gridRowFore;
                gsh.BackColor = gridRowBack;
            }
		}
		private void Adjust3dGraphToSkin()
		{
			// Uses the same skin-derived colours as the 2D chart, without a legend or slices.
			var gridRowBack = SkinsHelper.GetGridRowBackColor(this.LookAndFeel);
			var gridRowFore = SkinsHelper.GetGridRowForeColor(this.LookAndFeel);

			Pe3do1.PeColor.GraphBackground = gridRowBack;
			Pe3do1.PeColor.GraphForeground = gridRowFore;

			Pe3do1.ForeColor = gridRowFore;
			Pe3do1.BackColor = gridRowBack;

			Pe3do1.PeColor.Text = gridRowFore;
			Pe3do1.PeColor.Desk = gridRowBack;
		}


		// 
		//		3D Graph Calculation Code
		//
		private void graphPosition3D()
		{
			// With no spreads, the chart is rebuilt empty only if it still holds data (more than
			// one subset or point), which avoids rebuilding it again on each call.
			AnalyzerInterface.ISpread[] arr = getSpreadsToGraph();
			if ( arr.Length == 0 )
			{
				if ( Pe3do1.PeData.Subsets > 1 || Pe3do1.PeData.Points > 1 )
				{
					reinitialize3DGraph();

					Pe3do1.PeFunction.ReinitializeResetImage();
					Pe3do1.Refresh();

				}
				return;
			}

			double startTime = 0 ;
			double endTime = 0 ;

			// If the model cannot give a time frame for these spreads, the chart is cleared and
			// not recalculated.
			if ( !_Model.GetCalculationTimeFrames( arr, ref startTime, ref endTime ) )
			{
				reinitialize3DGraph();

				Pe3do1.PeFunction.ReinitializeResetImage();
				Pe3do1.Refresh();
				return;
			}
			// The result arrives through m_GAModel_GraphCompleted3D, which fills the chart.
			_Model.Calculate3DPositionGraph( arr, startTime, endTime ) ;
		}

		//
		//		2D Graph Calculation Code
		//
		private void graphPosition2D()
		{
			// With no spreads, an empty axis is shown around a single X value and the legend and
			// slice table are cleared. That value is the underlying's last price, or 10 when no
			// symbol is loaded.
			AnalyzerInterface.ISpread[] arr = getSpreadsToGraph() ;
			if ( arr.Length == 0 )
			{
				string symbol = _Model.CurrentLoadedSymbol;
				if ( string.IsNullOrEmpty( symbol ) )
				{
					Pesgo1.PeData.Subsets = 0;
					Pesgo1.PeData.Points = 0;
					Pesgo1.PeData.X[0, 0] = 10; // Add an artificial underlying price
					Pesgo1.Refresh();

					graphLegend.Hide();

					gsh.ClearSliceTable();
					return;
				}

                // If the loaded symbol is not found, execution continues with the empty array to
                // the time-frame step below.
                var ur = _Model.InstrumentsSet.Instruments.BySymbol(symbol);
				if ( ur != null )
				{
					double last = (double)ur.Last;
					Pesgo1.PeData.Subsets = 0;
					Pesgo1.PeData.Points = 0;
					Pesgo1.PeData.X[0, 0] = (float)last;
					Pesgo1.Refresh();

                    graphLegend.Hide();

                    gsh.ClearSliceTable();

                    return;
				}
			}

			double startTime = 0 ;
			double endTime = 0 ;

			if ( !_Model.GetCalculationTimeFrames( arr, ref startTime, ref endTime ) )
			{
				Pesgo1.PeData.Subsets = 0;
				Pesgo1.PeData.Points = 0;
				Pesgo1.Refresh();
				return;
			}

			// The legend is shown once the calculation has been requested. The Cone row appears
			// only while ShowProbabilityCone is set.
			_Model.Calculate2DPositionGraph( arr, startTime, endTime );

            graphLegend.Show(CustomLegend.GraphLegend.LegendType.Graph);
            if (_sds.Settings[0].Field<bool>(_sds.Settings.ShowProbabilityConeColumn))
                graphLegend.Show(CustomLegend.GraphLegend.LegendType.Cone);
        }

		private DateTime GetSelectedProbabilityDate()
		{
            // Returns default(DateTime) when no instrument is loaded. Callers check for that
            // value.
            var ur = _Model.InstrumentsSet.Instruments.BySymbol(_Model.CurrentLoadedSymbol);
            if (ur == null)
                return default(DateTime);

            DateTime dt = (DateTime)calProbDate.EditValue;
            var spreadsExpirations = GetSelectedSpreadExpirations();
            // While pinned and expirations exist, the earliest expiration replaces the editor's
            // date.
            if (spreadsExpirations.Count() > 0 && _pinToNearestExpiration)
                dt = spreadsExpirations.First();

            // Keeps the chosen day and takes the time from the underlying's Session1Close.
            // Example: a session close of 16:00:00 turns any chosen day into that day at 16:00:00.
            dt = new DateTime(dt.Year, dt.Month, dt.Day, ur.Session1Close.Value.Hour, ur.Session1Close.Value.Minute, ur.Session1Close.Value.Second);

            return dt;
        }

        private double GetVolatilityAtSelectedTime()
        {
            DateTime dt = GetSelectedProbabilityDate();
            // double.MaxValue marks "no instrument" for callers.
            if (dt == default(DateTime))
                return double.MaxValue;

            return _Model.Engine.GetAverage(dt.ToOADate());
        }

		#region Model Graph Completed Delegates
		//
		//		Graph Completed Delegates
		//
		private void m_GAModel_GraphCompleted2D( AnalyzerModel.GraphCompletedEventArgs e )
		{
            // With no instrument or no data, the 2D chart is emptied.
            var ur = _Model.InstrumentsSet.Instruments.BySymbol(_Model.CurrentLoadedSymbol);
			if ( ur == null || e.Data == null )
			{
				Pesgo1.PeData.Subsets = 0;
				Pesgo1.PeData.Points = 0;
				Pesgo1.Refresh();
				return;
			}

			// The data is set before the slice updates below, because UpdateGSHVolatility fills
			// the cone points only when Pesgo1 already has points.
			set2DGraphData( e.Data );

            DateTime dt = GetSelectedProbabilityDate();
            // The probability date, as an OLE Automation number, is the end time for the shading's
            // volatility and cone calculation.
            AddStockProbabilityBackgroundShading(ur, dt.ToOADate());

			double currentPrice = (double)ur.Last;
			_dStartTime = e.StartTime;
			_dEndTime = e.EndTime;
            // The order is: settings into the slice handler, cone points, new-data notice, then
            // the current price so slices can recompute against it.
            UpdateGSHProperties();
            UpdateGSHVolatility(dt.ToOADate());
            gsh.OnNewData();
            gsh.PriceTick(currentPrice);
           
            // Applies the new data and annotations to the chart image.
            Pesgo1.PeFunction.ReinitializeResetImage();
		}

		private void m_GAModel_GraphCompleted3D( AnalyzerModel.GraphCompletedEventArgs e )
		{
			// A missing result rebuilds an empty 3D chart.
			if ( e.Data == null )
			{
				reinitialize3DGraph();

				Pe3do1.PeFunction.ReinitializeResetImage();
				Pe3do1.Refresh();
				return;
			}

			set3DGraphData( e.Data );

			Pe3do1.PeFunction.ReinitializeResetImage();
			Pe3do1.Refresh();
		}
		#endregion

		#region Set Graph Data
		private void set3DGraphData( GraphData gdata )
		{
			// Each array holds Sets × Points values, stored set by set. Example: 4 sets of 50
			// points gives 200 values, and set 1, point 3 is at index 53.
			int count = gdata.Sets * gdata.Points;
			// The chart is rebuilt before sizing and loading data, because the Reset inside the
			// rebuild would otherwise wipe it.
			reinitialize3DGraph( );
			Pe3do1.PeData.Subsets = gdata.Sets;
			Pe3do1.PeData.Points = gdata.Points;
			// Loads the X, Y and Z arrays in one call each through the native API, by property
			// number and value count.
			Api.PEvsetW( Pe3do1.PeSpecial.HObject, 2135, gdata.XData, count ) ;
			Api.PEvsetW( Pe3do1.PeSpecial.HObject, 2140, gdata.YData, count ) ;
			Api.PEvsetW( Pe3do1.PeSpecial.HObject, 2900, gdata.ZData, count ) ;
            // Turned on again after the rebuild so the date labels for the Z axis stay on.
            Pe3do1.PeGrid.Option.CustomGridNumbersZ = true;
			set3DColorCoding( gdata );
		}

		private void set3DColorCoding( GraphData gdata )
		{
			// maxValue starts at double.MinValue and climbs to the largest value, and minValue
			// starts at double.MaxValue and sinks to the smallest.
			double maxValue = double.MinValue;
			double minValue = double.MaxValue;

			// Scans every Y value to find the extremes.
			for ( int i = 0 ; i < gdata.Sets ; i++ )
			{
				for ( int j = 0 ; j < gdata.Points ; j++ )
				{
                    var val = gdata.YData[i * gdata.Points + j];
                    if (val > maxValue)
				        maxValue = val;
                    if (val < minValue)
					    minValue = val;
				}
			}

			Pe3do1.PePlot.Option.ManualContourScaleControl = ManualScaleControl.Both ;

            // Builds a contour scale symmetric around zero from the largest magnitude plus 1%.
            // Example: min −200 and max 150 give 200 × 1.01 = 202, so the scale runs from −202 to
            // 202. If Sets or Points is zero the loops never run, minValue stays double.MaxValue,
            // and the bound becomes positive infinity after the multiply.
            double maxAbsoluteValue = Math.Max(Math.Abs(minValue), Math.Abs(maxValue));
            maxAbsoluteValue = maxAbsoluteValue * 1.01;
            Pe3do1.PePlot.Option.ManualContourMin = -maxAbsoluteValue ;
            Pe3do1.PePlot.Option.ManualContourMax = maxAbsoluteValue;
            Pe3do1.PePlot.Option.ManualContourLine = maxAbsoluteValue;

			// Subset colours 0 and 1 are set to red and green.
			Pe3do1.PeColor.SubsetColors[0] = Color.Red;
			Pe3do1.PeColor.SubsetColors[1] = Color.Green;
		}

        private void UpdateGSHVolatility(double endTime)
        {
            // Without a loaded instrument the cone points keep their previous values.
            var ur = _Model.InstrumentsSet.Instruments.BySymbol(_Model.CurrentLoadedSymbol);
            if (ur == null)
                return;

            double currentPrice = (double)ur.Last;
            double volatility = _Model.Engine.GetAverage(endTime);

            double minCone;
            double maxCone;
            // SDPoints holds the lower bounds for 1, 2 and 3 standard deviations at indices 0–2
            // and the upper bounds at 3–5. They are filled only when the 2D chart has points.
            if (Pesgo1.PeData.Points > 0)
            {
                var probabilityProvider = (IUnderlyingProbabilityProvider)_Model;
                probabilityProvider.GetStockProbabilityPoints(currentPrice, endTime, volatility, 1, out minCone, out maxCone);
                gsh.SDPoints[0] = minCone;
                gsh.SDPoints[3] = maxCone;
                probabilityProvider.GetStockProbabilityPoints(currentPrice, endTime, volatility, 2, out minCone, out maxCone);
                gsh.SDPoints[1] = minCone;
                gsh.SDPoints[4] = maxCone;
                probabilityProvider.GetStockProbabilityPoints(currentPrice, endTime, volatility, 3, out minCone, out maxCone);
                gsh.SDPoints[2] = minCone;
                gsh.SDPoints[5] = maxCone;
            }
        }

        private void UpdateGSHProperties()
        {
            // Copies the four plot colours, the plot count, the cone flag and the probability date
            // into the slice handler. Slice handlers call this before each slice update so the
            // slices match current settings.
            gsh.PlotsColor[0] = getPlotColor(0);
            gsh.PlotsColor[1] = getPlotColor(1);
            gsh.PlotsColor[2] = getPlotColor(2);
            gsh.PlotsColor[3] = getPlotColor(3);
            gsh.NoOfPlots = _sds.Settings[0].NumPlots;

            gsh.IsSDEnabled = _sds.Settings[0].ShowProbabilityCone;

            gsh.ProbabilityDate = GetSelectedProbabilityDate();
        }

        private DateTime getSpreadsMinMaxDate()
        {
            AnalyzerInterface.ISpread[] arr = getSpreadsToGraph();

            DateTime maxdt = DateTime.MinValue;
            // DateRangeType 0 uses the earliest settlement of the graphed spreads; any other value
            // uses the latest. The result is the reference date for DTE. Callers treat
            // DateTime.MinValue as having no reference date and leave DTE out of the label.
            if (_sds.Settings[0].DateRangeType == 0)
                maxdt = DateTime.FromOADate(AnalyzerModel.GetEarliestSettlement(arr));
            else
                maxdt = DateTime.FromOADate(AnalyzerModel.GetLatestSettlement(arr));

            return maxdt;
        }

        private string GetDTEFormatted(TimeSpan diff)
        {
            // A negative gap shows "0". On the day itself, 3 or more whole hours use one decimal,
            // formatted "0.0", and fewer use two, formatted "0.00". Example: 2 h 59 min has Hours
            // = 2 and takes the two-decimal branch. From one day up, whole days are shown, so 3
            // days 20 hours (3.83) shows "3".
            if (diff.TotalDays < 0)
                return "0";

            if (diff.Days == 0 && diff.Hours > 2)
                return MathHelper.Truncate(diff.TotalDays, 1).ToString("0.0");
            else if (diff.Days == 0 && diff.Hours <= 2)
                return MathHelper.Truncate(diff.TotalDays, 2).ToString("0.00");
            else
                return Math.Floor(diff.TotalDays).ToString("0");
        }

		private void set2DGraphData( GraphData gdata )
		{
			// Subsets are the plotted dates and points are the price steps. Their sizes come
			// straight from GraphData.
			Pesgo1.PeData.Subsets = gdata.Sets;
			Pesgo1.PeData.Points = gdata.Points;

            DateTime maxdt = getSpreadsMinMaxDate();

			// Each set gets a thick line and the plot colour at its index. Its X/Y values come
			// from the flat arrays at i × Points + j.
			for ( int i = 0 ; i < gdata.Sets ; i++ )
			{
				Pesgo1.PeLegend.SubsetLineTypes[i] = LineType.ExtraThickSolid;
				Pesgo1.PeColor.SubsetColors[i] = this.getPlotColor( i );

                DateTime dt = DateTime.FromOADate(gdata.ZData[i * gdata.Points]);
                TimeSpan diff = maxdt - dt;
                string dte = GetDTEFormatted(diff);

                string subset = string.Format("{0} [{1} {2}] {3}", dt.ToString("MM/dd/yy"), Resources.DTE, dte,
                    _trackChartValidYValues ? _trackChartYValues[i] : ".. .. ");

                if (maxdt == DateTime.MinValue)
                    subset = string.Format("{0} {1}", dt.ToString("MM/dd/yy"),
                        _trackChartValidYValues ? _trackChartYValues[i] : ".. .. ");

				for ( int j = 0 ; j < gdata.Points ; j++ )
				{
					int index = i * gdata.Points + j ;
					Pesgo1.PeData.X[i, j] = (float)gdata.XData[index] ;
					Pesgo1.PeData.Y[i, j] = (float)gdata.YData[index] ;
				}
				// The set's date, from its first Z value, is kept in Z[i,0].
				// Update2DGraphSubsetLabels reads it back to build the legend rows.
				Pesgo1.PeData.Z[i, 0] = gdata.ZData[i * gdata.Points] ;
			}
			// X-axis point labels come from the first set's X values, formatted with two decimals.
			for ( int i = 0 ; i < gdata.Points ; i++ )
			{
				Pesgo1.PeString.PointLabels[i] = ( (float)gdata.XData[i] ).ToString( "0.00" ) ;
			}

			Pesgo1.PeString.XAxisLabel = Resources.UnderlyingPrice ;
			if ( !_sds.Settings[0].IsGraphTypeNull() )
			{
				var chartTypeId = (ChartTypeId)_sds.Settings[0].GraphType;
				Pesgo1.PeString.YAxisLabel = Enums.GetDescription(chartTypeId);
			}
		}

		private void calculateCrossHair()
		{
			// The last mouse position in chart pixels is tested against the plot rectangle, with
			// points on the edges counting as outside.
			Point mp = Pesgo1.PeUserInterface.Cursor.LastMouseMove ;
			int mx = mp.X ;
			int my = mp.Y ;
			Rectangle rect = Pesgo1.PeFunction.GetRectGraph() ;
			int top = rect.Top;
			int left = rect.Left;
			int right = rect.Right;
			int bottom = rect.Bottom;
			// The flag is cleared first, so a mouse outside the plot area leaves the legend with
			// placeholders.
			_trackChartValidYValues = false;
			if ( mx > left && mx < right && my > top && my < bottom )
			{
				int axis = 0 ;
				int x = mx ;
				int y = my ;
				double graphX = 0 ;
				double graphY = 0 ;
				// Converts the pixel to graph units. graphX is the underlying price under the
				// cursor.
				Pesgo1.PeFunction.ConvPixelToGraph( ref axis, ref x, ref y, ref graphX, ref graphY, false, false, false ) ;

                _trackChartValidYValues = CalculateYValuesForPrice(graphX, _trackChartYValues);

				// X-axis line slot 0 is the vertical crosshair, labelled with the price to two
				// decimals. Outside the plot area it is moved to −1 and hidden.
				Pesgo1.PeAnnotation.Line.XAxis[0] = graphX;
				Pesgo1.PeAnnotation.Line.XAxisText[0] = string.Format( "{0:0.00}", graphX ); 
				Pesgo1.PeAnnotation.Line.XAxisShow = true;
				Pesgo1.PeAnnotation.Line.XAxisType[0] = LineAnnotationType.Dot ;
				Pesgo1.PeAnnotation.Line.XAxisColor[0] = Color.Gray ;
			}
			else
			{
				Pesgo1.PeAnnotation.Line.XAxis[0] = -1;
				Pesgo1.PeAnnotation.Line.XAxisShow = false;
			}

            // Runs on every path, so legend rows always reflect whether the current values are
            // valid.
            Update2DGraphSubsetLabels(_trackChartValidYValues);
        }

        private void Update2DGraphSubsetLabels(bool validYValues)
        {
            // Builds one legend row per plot from the date stored in Z[i,0]. Each row shows that
            // date, the DTE label and days to the reference date, and either the crosshair values
            // or ".. .. ". Index 0 takes Plot1Color and so on, and every index from 3 up takes
            // Plot4Color.
            int plots = _sds.Settings[0].NumPlots;
            DateTime maxdt = getSpreadsMinMaxDate();
            for (int i = 0; i < plots; ++i)
            {
                DateTime dt = DateTime.FromOADate(Pesgo1.PeData.Z[i, 0]);
                TimeSpan diff = maxdt - dt;
                string dte = GetDTEFormatted(diff);

                string subset = string.Format("{0} [{1} {2}] {3}", dt.ToString("MM/dd/yy"), Resources.DTE, dte,
                    validYValues ? _trackChartYValues[i] : ".. .. ");

                if (maxdt == DateTime.MinValue)
                    subset = string.Format("{0} {1}", dt.ToString("MM/dd/yy"),
                        validYValues ? _trackChartYValues[i] : ".. .. ");

                Color clr;
                if (i == 0)
                    clr = Color.FromArgb(_sds.Settings[0].Plot1Color);
                else if (i == 1)
                    clr = Color.FromArgb(_sds.Settings[0].Plot2Color);
                else if (i == 2)
                    clr = Color.FromArgb(_sds.Settings[0].Plot3Color);
                else
                    clr = Color.FromArgb(_sds.Settings[0].Plot4Color);

                graphLegend.UpdateRow(CustomLegend.GraphLegend.LegendType.Graph, i, clr, subset);
            }
        }

        private bool CalculateYValuesForPrice(double price, string[] results)
        {
            AnalyzerInterface.ISpread[] arr = getSpreadsToGraph();
            // Returns false with no spreads or no time frame. Otherwise the model fills results
            // and its own return value is passed back.
            if (arr.Length == 0)
                return false;

            double startTime = 0;
            double endTime = 0;

            if (!_Model.GetCalculationTimeFrames(arr, ref startTime, ref endTime))
                return false;

            return _Model.Calculate2DYValues(arr, startTime, endTime, price, results);
        }
        #endregion

        private void AddStockProbabilityBackgroundShading(IInstrument ur, double endTime)
        {
            // The cone width is the StandardDeviations setting, which the spin editor holds
            // between 0.5 and 3 in steps of 0.1. The model turns it into lower and upper prices,
            // and AddProbabilityShade then shades those prices according to the probability type.
            double currentPrice = (double)ur.Last;
            double volatility = _Model.Engine.GetAverage(endTime);
            double SD = _sds.Settings[0].StandardDeviations;

            double minCone;
            double maxCone;
            _Model.GetStockProbabilityPoints(currentPrice, endTime, volatility, SD, out minCone, out maxCone);
            AddProbabilityShade(minCone, maxCone);
        }

        private void gsh_OnDTENeeded(int plotId, out double dte)
        {
            // Days from the plot's date to the reference date. The value can be negative when the
            // plot lies past it.
            AnalyzerInterface.ISpread[] arr = getSpreadsToGraph();
            DateTime dt = GetDateBasedOnPlot(arr, plotId);
            dte = (getSpreadsMinMaxDate() - dt).TotalDays;
        }

        private void gsh_OnSlicesReset(object sender, EventArgs e)
        {
            graphLegend.PositionLegends();
        }

        private void gsh_OnPriceChanged(object sender, GraphSlicesHandler.OnPriceChangedEventArgs e)
        {
            // Builds a slice for the new price and plot and lets the model fill its values.
            // Volatility is added only when spreads exist, and the handler's settings are
            // refreshed before the slice at e.Index is replaced.
            SliceData sd = new SliceData();
            sd.uprice = e.Price;
            sd.PlotID = e.PlotID;
            AnalyzerInterface.ISpread[] arr = getSpreadsToGraph();
            DateTime dt = GetDateBasedOnPlot(arr, sd.PlotID);
            _Model.CalculatePriceSlice(arr, sd, dt);
            if (arr.Length > 0)
                sd.SliceVol = GetVolatilityAtSelectedTime();
            UpdateGSHProperties();

            gsh.UpdateSlice(e.Index, sd);
        }

        public DateTime GetDateBasedOnPlot(AnalyzerInterface.ISpread[] spreadArray, int plot)
        {
            double startTime = 0;
            double endTime = 0;
            // Plots are numbered 1–4 here, while the colour helpers use 0–3. An unknown plot falls
            // back to Plot1Date.
            _Model.GetCalculationTimeFrames(spreadArray, ref startTime, ref endTime);

            int steps = _sds.Settings[0].PlotsDateSliderSteps;
            int percentage = 0;
            switch (plot)
            {
                case 1:
                    percentage = _sds.Settings[0].Plot1Date;
                    break;
                case 2:
                    percentage = _sds.Settings[0].Plot2Date;
                    break;
                case 3:
                    percentage = _sds.Settings[0].Plot3Date;
                    break;
                case 4:
                    percentage = _sds.Settings[0].Plot4Date;
                    break;
                default:
                    percentage = _sds.Settings[0].Plot1Date;
                    break;
            }

            // Interpolates across the time frame. Example: start 45000, end 45030, 100 steps and a
            // percentage of 50 give 45000 + 30 × 50 / 100 = 45015.
            return DateTime.FromOADate(startTime + ((endTime - startTime) * percentage / steps));
        }

        private void gsh_OnNewSlice(object sender)
        {
            var ur = _Model.InstrumentsSet.Instruments.BySymbol(_Model.CurrentLoadedSymbol);
            if (ur == null)
                return;

            // The new slice is pinned first, then the current last price is passed so it gets
            // values at once. The legends are repositioned afterwards.
            gsh.AddPinnedSlice();
            gsh.PriceTick((double)ur.Last);
            graphLegend.PositionLegends();      // move legends below graph

        }
        private void gsh_OnSliceRemoved(object sender)
        {
            AnalyzerInterface.ISpread[] arr = getSpreadsToGraph();
            if (arr.Length > 0)
            {
                // The remaining slices' probabilities are recomputed from the selected-date
                // volatility and the first spread's underlying last price.
                double sliceVol = GetVolatilityAtSelectedTime();
                gsh.UpdateProbabilities(sliceVol, SpreadHelper.GetUnderlying(arr[0]).Last.Value);
            }

            graphLegend.PositionLegends();      // move legends below graph
        }
        private void gsh_OnSliceXMoved(object sender, GraphSlicesHandler.OnSliceXMovedEventArgs e)
        {
            // Same steps as gsh_OnPriceChanged, but the price is the slice's X position in graph
            // units.
            SliceData sd = new SliceData();
            sd.uprice = e.XGraph;
            sd.PlotID = e.PlotID;
            AnalyzerInterface.ISpread[] arr = getSpreadsToGraph();
            DateTime dt = GetDateBasedOnPlot(arr, sd.PlotID);
            _Model.CalculatePriceSlice(arr, sd, dt);
            if (arr.Length > 0)
                sd.SliceVol = GetVolatilityAtSelectedTime();
            UpdateGSHProperties();

            gsh.UpdateSlice(e.Index, sd);
        }
        private void m_GAModel_SelectedSymbolChanged(object sender, string symbol)
        {
            // The new symbol's base code goes to the slice handler. Pinning is turned back on, and
            // the date snaps to the earliest expiration with the change handler detached, so no
            // graph request is made here.
            var ur = _Model.InstrumentsSet.Instruments.BySymbol(symbol);
            if (ur != null)
            {
                gsh.BaseCode = ur.BaseCode.Value;
            }

            _pinToNearestExpiration = true;
            var spreadsExpirations = GetSelectedSpreadExpirations();
            if (spreadsExpirations.Count() > 0)
            {
                calProbDate.EditValueChanged -= calProbDate_EditValueChanged;
                calProbDate.EditValue = spreadsExpirations.First();
                calProbDate.EditValueChanged += calProbDate_EditValueChanged;
            }
        }

        #region Common Slice Control Handling

        // Sets up the GraphSlicesControl
        private void InitSlicesControl()
        {
            // The handler is created and attached to Pesgo1 before the saved slices are loaded
            // into it.
            gsh = new GraphSlicesHandler();
            gsh.OnSliceXMoved += gsh_OnSliceXMoved;
            gsh.OnNewSlice += gsh_OnNewSlice;
            gsh.OnSliceRemoved += gsh_OnSliceRemoved;
            gsh.OnPriceChanged += gsh_OnPriceChanged;
            gsh.OnGraphShift += gsh_OnGraphShift;
            gsh.OnXAxisShift += gsh_OnXAxisShift;
            gsh.Attach(Pesgo1);
            gsh.ShowLabels = true;

            graphSlicesSerializer = new PTAnalyzer.Serialization.GraphSlicesSerializer(Path.Combine(_Model.PTAFolder, "PriceSlices", "slices.dat"), gsh);
            graphSlicesSerializer.Deserialize();
            // These two events are hooked only after Deserialize returns, so if loading raises
            // either of them, they are not handled here.
            gsh.OnSlicesReset += gsh_OnSlicesReset;
            gsh.OnDTENeeded += gsh_OnDTENeeded;


        }

        private void gsh_OnXAxisShift(object sender, double shift)
        {
            // The shift, scaled by 100, is added to the X zoom percent. Example: 0.05 adds 5.
            // Nothing happens unless the chart has more than one point.
            if (Pesgo1.PeData.Points > 1)
            {
                _Model.Engine.GraphCalculator.XZoomPercent += shift * 100;
                GraphPosition(getSpreadsToGraph());
            }
        }

        private void gsh_OnGraphShift(object sender, double shift)
        {
            if (Pesgo1.PeData.Points > 1)
            {
                // The shift, scaled by 100, is added to the X shift percent, under the same
                // more-than-one-point condition as the zoom.
                _Model.Engine.GraphCalculator.XShiftPercent += shift * 100;
                GraphPosition(getSpreadsToGraph());
            }
        }

        private void ResetZoom2D()
        {
            // Sets zoom and shift to zero and redraws, the same as the 2D menu's reset entry.
            _Model.Engine.GraphCalculator.XZoomPercent = 0;
            _Model.Engine.GraphCalculator.XShiftPercent = 0;
            GraphPosition(getSpreadsToGraph());
        }

        #endregion
    }
}
