/*
 * Builds four dark-themed context menus for a sliced graph and turns each click into changes on
 * the owning GraphSlicesHandler. The constructor creates all four menus once. Callers then show
 * one menu at a point, and the two slice-level menus first record the slice index in m_sliceIndex,
 * which the click handlers later read. Pinned-main presets resize the owner's slice list to 1, 3,
 * 5 or 7 and assign every slice a price mode before refreshing, while pinned-slice items change
 * only the recorded slice. Item Tags are shared by painting, enabling and the opening events: true
 * marks a sigma item, and 1 to 4 mark a plot number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PTAnalyzer.Properties;

namespace PTAnalyzer
{
    /// <summary>
    ///     Delegates and logic for handling the menus for the Graph Sliced functionality
    ///     This class handles creating the menus, what happens when each item is clicked and
    ///     painting the menus to match the chart colors.
    /// </summary>
    public class GraphSlicesMenuHandler
    {
        #region Private Data Members

        /// <summary>
        /// Menu for one pinned slice: base price, ±5/10/15% and ±1/2/3σ items, where the six sigma
        /// items carry Tag true.
        /// </summary>
        private ContextMenuStrip _pinnedSliceMnu;
        /// <summary>
        /// Menu of whole-graph presets that rebuild the slice list; its three sigma presets carry
        /// Tag true.
        /// </summary>
        private ContextMenuStrip _pinnedMainMnu;
        /// <summary>
        /// Plot choice menus whose items carry int Tags 1 to 4, which are used both as plot numbers
        /// and as color indices.
        /// </summary>
        private ContextMenuStrip _mainPlotMnu;
        private ContextMenuStrip _slicePlotMnu;
        /// <summary>
        /// Owner that supplies slice count, price handlers, plot colors and the refresh and reset
        /// calls every handler uses.
        /// </summary>
        private readonly GraphSlicesHandler _mOwner;
        /// <summary>
        /// Holds the index passed to the last ShowPinnedSliceMenu or ShowSlicePlotMenu call; it is
        /// -1 until one of them runs.
        /// </summary>
        private int m_sliceIndex = -1;

        #endregion

        #region Public Events

        /// <summary>
        /// Raised from the main menu's Opening handler, only when subscribed, with its sigma items
        /// and a slice index of -1.
        /// </summary>
        public event GraphSliceMenuOpeningHandler PinnedMenuOpening;
        /// <summary>
        /// Raised from the slice menu's Opening handler with its six sigma items and the current
        /// m_sliceIndex.
        /// </summary>
        public event GraphSliceMenuOpeningHandler PinnedSliceMenuOpening;

        #endregion

        #region Constructor

        /// <summary>
        /// All four menus are built here, each with its items added before ConfigureMenu hooks
        /// their Paint handlers, so the Show and Set methods can be used right after construction.
        /// </summary>
        public GraphSlicesMenuHandler(GraphSlicesHandler owner)
        {
            _mOwner = owner;
            CreatePinnedMainMenu();
            CreatePinnedSliceMenu();
            CreateMainPlotMenu();
            CreateSlicePlotMenu();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Leaves m_sliceIndex unchanged, because the main presets address slices by fixed index
        /// rather than by a chosen slice.
        /// </summary>
        public void ShowPinnedMainMenu(Control parent, Point pt)
        {
            _pinnedMainMnu.Show(parent, pt);
        }

        public void ShowPinnedSliceMenu(Control parent, Point pt, int sliceIndex)
        {
            // Stored before Show so that the Opening event and any click fired from this menu act
            // on this slice.
            m_sliceIndex = sliceIndex;
            _pinnedSliceMnu.Show(parent, pt);
        }

        public void ShowSlicePlotMenu(Control parent, Point pt, int sliceIndex)
        {
            // Recorded so SlicePlotClicked knows which slice receives the chosen plot.
            m_sliceIndex = sliceIndex;
            _slicePlotMnu.Show(parent, pt);
        }

        public void ShowMainPlotMenu(Control parent, Point pt)
        {
            // Does not set m_sliceIndex, so PlotClicked passes whatever value the last slice menu
            // stored, or -1.
            _mainPlotMnu.Show(parent, pt);
        }

        public void SetPlotMenuOptions(int iPlots, bool bIsMainPlot = false)
        {
            // Enables items by position: the first iPlots items are enabled and the rest disabled.
            // With iPlots 2, Plot1 and Plot2 are enabled while Plot3 and Plot4 are greyed by
            // Menu_Paint; 0 disables all four, and 4 or more enables all.
            int i = 1;
            // The ternary picks which menu's items are walked, and items are counted in menu
            // order.
            foreach (ToolStripItem tsi in bIsMainPlot ? _mainPlotMnu.Items : _slicePlotMnu.Items)
            {
                tsi.Enabled = (i <= iPlots);
                i++;
            }
        }

        /// <summary>
        ///     Set the enabled property of the sigma options, if sigma is disabled
        /// </summary>
        /// <param name="isSDenabled"></param>
        public void SetSigmaMenuOptions(bool isSDenabled)
        {
            //Adjust the main menu
            foreach (ToolStripItem tsmnu in _pinnedMainMnu.Items)
                if (tsmnu.Tag != null)
                    tsmnu.Enabled = isSDenabled;
        }

        /// <summary>
        ///     Set the enabled property of the sigma options, if sigma is disabled
        /// </summary>
        /// <param name="isSDenabled"></param>
        public  void SetSigmaSliceOptions(bool isSDenabled)
        {
            //Adjust the slice's slice menu
            foreach (ToolStripItem tsmnu in _pinnedSliceMnu.Items)
                tsmnu.Enabled = tsmnu.Tag == null || isSDenabled;
        }

        #endregion

        #region Secondary Menu and Zone Selection and Painting

        /// <summary>
        ///     Create the pinned main curve menu.
        /// </summary>
        private void CreatePinnedMainMenu()
        {
            // Only the three sigma presets get a Tag, so they alone follow the flag in
            // SetSigmaMenuOptions and are the only items handed to PinnedMenuOpening.
            _pinnedMainMnu = new ContextMenuStrip();
            _pinnedMainMnu.Opening += pinnedMainMnu_Opening;
            // A PriceHandler in BasePrice mode is created only to read its Name, which labels the
            // base item and forms the middle of each preset label.
            string baseText = $"{new GraphSlicesHandler.PriceHandler(GraphSlicesHandler.PriceHandler.PriceMode.BasePrice).Name}";
            _pinnedMainMnu.Items.Add(baseText, null, ResetToLastClicked);
            _pinnedMainMnu.Items.Add(new ToolStripSeparator());
            _pinnedMainMnu.Items.Add($"-5%, {baseText}, +5%", null, ResetToLastPlusMinus5Clicked);
            _pinnedMainMnu.Items.Add($"-10%, -5%, {baseText}, +5% +10%", null, ResetToLastPlusMinus10Clicked);
            _pinnedMainMnu.Items.Add($"-15%, -10%, -5%, {baseText}, +5% +10% +15%", null,
                                     ResetToLastPlusMinus15Clicked);
            _pinnedMainMnu.Items.Add(new ToolStripSeparator());
            // Items.Add returns the new item, which lets the Tag be set inline; true marks it as a
            // sigma preset.
            _pinnedMainMnu.Items.Add($"-1σ, {baseText}, +1σ", null, SDPlusMinus1Clicked).Tag = true;
            _pinnedMainMnu.Items.Add($"-2σ, -1σ, {baseText}, +1σ, +2σ", null, SDPlusMinus2Clicked).Tag = true;
            _pinnedMainMnu.Items.Add($"-3σ, -2σ, -1σ, {baseText}, +1σ, +2σ +3σ", null, SDPlusMinus3Clicked).Tag = true;
            // Called after every item is added, because ConfigureMenu hooks Paint only on items
            // present at that moment.
            ConfigureMenu(_pinnedMainMnu);
        }

        private void pinnedMainMnu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Without a subscriber the menu opens unchanged and no item list is built.
            if (PinnedMenuOpening == null) return;
            ContextMenuStrip mnu = sender as ContextMenuStrip;
            var sigmaRelatedItems = new List<ToolStripItem>();
            // Collects items whose Tag is a bool, which here are only the sigma presets;
            // separators and percent items have null Tags.
            foreach (ToolStripItem item in mnu.Items)
                if (item.Tag is bool) //Is a sigma item
                    sigmaRelatedItems.Add(item);
            // A slice index of -1 tells the subscriber that this is the main menu rather than a
            // particular slice.
            PinnedMenuOpening(sender, new GraphSliceMenuOpeningEventArgs(sigmaRelatedItems.ToArray(), -1));
        }

        /// <summary>
        ///     Create the pinned curve menu
        /// </summary>
        private void CreatePinnedSliceMenu()
        {
            _pinnedSliceMnu = new ContextMenuStrip();
            // Opening fires before the menu appears, so a subscriber receives the sigma items
            // first.
            _pinnedSliceMnu.Opening += _pinnedSliceMnu_Opening;
            string baseText = $"{new GraphSlicesHandler.PriceHandler(GraphSlicesHandler.PriceHandler.PriceMode.BasePrice).Name}";
            // Each item changes only the slice in m_sliceIndex: percent items set OffsetPrecent,
            // and sigma items set StandardDeviation.
            _pinnedSliceMnu.Items.Add(baseText, null, Last_Clicked);
            _pinnedSliceMnu.Items.Add("-15%", null, LastMinus15Clicked);
            _pinnedSliceMnu.Items.Add("-10%", null, LastMinus10_Clicked);
            _pinnedSliceMnu.Items.Add("-5%", null, LastMinus5_Clicked);
            _pinnedSliceMnu.Items.Add(new ToolStripSeparator());
            _pinnedSliceMnu.Items.Add("+5%", null, LastPlus5_Clicked);
            _pinnedSliceMnu.Items.Add("+10%", null, LastPlus10_Clicked);
            _pinnedSliceMnu.Items.Add("+15%", null, LastPlus15Clicked);
            _pinnedSliceMnu.Items.Add(new ToolStripSeparator());
            // Separators and non-sigma items keep a null Tag, so SetSigmaSliceOptions keeps them
            // enabled while these six follow the sigma flag.
            _pinnedSliceMnu.Items.Add("-3σ", null, SDMinus3Clicked).Tag = true;
            _pinnedSliceMnu.Items.Add("-2σ", null, SDMinus2Clicked).Tag = true;
            _pinnedSliceMnu.Items.Add("-1σ", null, SDMinus1Clicked).Tag = true;
            _pinnedSliceMnu.Items.Add(new ToolStripSeparator());
            _pinnedSliceMnu.Items.Add("+1σ", null, SDPlus1Clicked).Tag = true;
            _pinnedSliceMnu.Items.Add("+2σ", null, SDPlus2Clicked).Tag = true;
            _pinnedSliceMnu.Items.Add("+3σ", null, SDPlus3Clicked).Tag = true;
            ConfigureMenu(_pinnedSliceMnu);
        }

        private void _pinnedSliceMnu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With no subscriber the menu opens as it is and nothing is collected.
            if (PinnedSliceMenuOpening == null) return;
            ContextMenuStrip mnu = sender as ContextMenuStrip;
            var sigmaRelatedItems = new List<ToolStripItem>();
            foreach (ToolStripItem item in mnu.Items)
                if (item.Tag is bool) //Is a sigma item
                    sigmaRelatedItems.Add(item);
            // Passes m_sliceIndex as set by ShowPinnedSliceMenu just before the menu opened.
            PinnedSliceMenuOpening(sender,
                                   new GraphSliceMenuOpeningEventArgs(sigmaRelatedItems.ToArray(), m_sliceIndex));
        }

        /// <summary>
        ///     Create the curve menu
        /// </summary>
        private void CreateMainPlotMenu()
        {
            _mainPlotMnu = new ContextMenuStrip();
            // The int Tag is the plot number: PlotClicked passes it to SetSlicePlot, and
            // Menu_Paint uses Tag minus one as an index into the owner's PlotsColor, so Tag 1 is
            // drawn in PlotsColor[0].
            _mainPlotMnu.Items.Add(string.Format(Resources.Plot1), null, PlotClicked).Tag = 1;
            _mainPlotMnu.Items.Add(string.Format(Resources.Plot2), null, PlotClicked).Tag = 2;
            _mainPlotMnu.Items.Add(string.Format(Resources.Plot3), null, PlotClicked).Tag = 3;
            _mainPlotMnu.Items.Add(string.Format(Resources.Plot4), null, PlotClicked).Tag = 4;
            ConfigureMenu(_mainPlotMnu);
        }

        /// <summary>
        ///     Create the slice plot menu
        /// </summary>
        private void CreateSlicePlotMenu()
        {
            _slicePlotMnu = new ContextMenuStrip();
            // Uses the same numbering as the main plot menu; SlicePlotClicked sends the Tag with
            // false as the main-plot flag.
            _slicePlotMnu.Items.Add(string.Format(Resources.Pt1), null, SlicePlotClicked).Tag = 1;
            _slicePlotMnu.Items.Add(string.Format(Resources.Pt2), null, SlicePlotClicked).Tag = 2;
            _slicePlotMnu.Items.Add(string.Format(Resources.Pt3), null, SlicePlotClicked).Tag = 3;
            _slicePlotMnu.Items.Add(string.Format(Resources.Pt4), null, SlicePlotClicked).Tag = 4;
            ConfigureMenu(_slicePlotMnu);
        }

        /// <summary>
        ///     Configure the menu
        /// </summary>
        /// <param name="target"></param>
        private void ConfigureMenu(ToolStripDropDownMenu target)
        {
            // Every Add call passes a null image, so the margin is hidden and the text starts near
            // the left edge, where Menu_Paint draws it at x 2.
            target.ShowImageMargin = false;
            foreach (ToolStripItem tsi in target.Items)
                tsi.Paint += Menu_Paint;
        }

        /// <summary>
        ///     Paint the menus to match the chart colors
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_Paint(object sender, PaintEventArgs e)
        {
            // Replaces the default item rendering on a black background, with one branch each for
            // separators, disabled items and enabled items.
            ToolStripItem tsi = sender as ToolStripItem;

            //Draw a separator
            if (tsi.GetType() == typeof(ToolStripSeparator))
            {
                // Paint the background.
                e.Graphics.FillRectangle(Brushes.Black, e.ClipRectangle);
                // The line sits at half the clip height using integer division; a 7-pixel-high
                // separator gets a white line at y 3 across its full width.
                var lineStart = new Point(e.ClipRectangle.Left, e.ClipRectangle.Height/2);
                var lineEnd = new Point(e.ClipRectangle.Right, e.ClipRectangle.Height/2);
                e.Graphics.DrawLine(Pens.White, lineStart, lineEnd);
            }
            else if (!tsi.Enabled)
            {
                // Paint the background.
                e.Graphics.FillRectangle(Brushes.Black, e.ClipRectangle);
                // Disabled items, such as plots beyond the count given to SetPlotMenuOptions or
                // sigma items switched off, draw grey text on black.
                e.Graphics.DrawString(tsi.Text, tsi.Font, Brushes.Gray, 2, 2);
            }
            else
            {
                // Paint the background.
                e.Graphics.FillRectangle(tsi.Selected ? Brushes.DarkBlue : Brushes.Black,
                                         e.ClipRectangle);
                // Items without an int Tag (base, percent and sigma items) keep white text, while
                // plot items take their plot's chart color; a selected item gets a dark blue
                // background.
                Color plotCol = Color.White;
                if (tsi.Tag is int)
                    plotCol = _mOwner.PlotsColor[(int) tsi.Tag - 1];
                // A new brush is made for each paint and disposed right after drawing.
                using (var brush = new SolidBrush(plotCol))
                    e.Graphics.DrawString(tsi.Text, tsi.Font, brush, 2, 2);
            }
        }

        #endregion

        #region Public Zone Menu Selections

        /// <summary>
        ///     Event for when a sigma is pinned
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SDMinus1Clicked(object sender, EventArgs e)
        {
            // Each single-slice sigma handler sets StandardDeviation and a sigma count from -3 to
            // +3 on the slice in m_sliceIndex, then refreshes only that slice through the int
            // overload of RefreshData.
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(m_sliceIndex).Offset = -1;
            _mOwner.RefreshData(m_sliceIndex);
        }

        private void SDMinus2Clicked(object sender, EventArgs e)
        {
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(m_sliceIndex).Offset = -2;
            _mOwner.RefreshData(m_sliceIndex);
        }

        private void SDMinus3Clicked(object sender, EventArgs e)
        {
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(m_sliceIndex).Offset = -3;
            _mOwner.RefreshData(m_sliceIndex);
        }

        private void SDPlus1Clicked(object sender, EventArgs e)
        {
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(m_sliceIndex).Offset = 1;
            _mOwner.RefreshData(m_sliceIndex);
        }

        private void SDPlus2Clicked(object sender, EventArgs e)
        {
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(m_sliceIndex).Offset = 2;
            _mOwner.RefreshData(m_sliceIndex);
        }

        private void SDPlus3Clicked(object sender, EventArgs e)
        {
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(m_sliceIndex).Offset = 3;
            _mOwner.RefreshData(m_sliceIndex);
        }

        private void SDPlusMinus1Clicked(object sender, EventArgs e)
        {
            // Slices are trimmed from the end, or appended with AddSlice(null), until exactly
            // three exist, so indices 0 to 2 used below are valid. Starting from 5 slices, indices
            // 4 and 3 are removed; starting from 1, two are added.
            while (_mOwner.NumSlices > 3)
                _mOwner.RemoveSlice(_mOwner.NumSlices - 1);
            while (_mOwner.NumSlices < 3)
                _mOwner.AddSlice(null);

            _mOwner.GetPriceHandler(0).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(0).Offset = -1;

            // The middle slice uses the base price; only Mode is set here, so its Offset stays as
            // it was.
            _mOwner.GetPriceHandler(1).Mode = GraphSlicesHandler.PriceHandler.PriceMode.BasePrice;

            _mOwner.GetPriceHandler(2).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(2).Offset = 1;

            // After every mode is set, the increment is reset, all slices are refreshed through
            // RefreshData(true), and SlicesReset runs last.
            _mOwner.ResetIncrement();
            _mOwner.RefreshData(true);
            _mOwner.SlicesReset();
        }

        private void SDPlusMinus2Clicked(object sender, EventArgs e)
        {
            // Five slices get -2σ, -1σ, base, +1σ and +2σ on indices 0 to 4, with the base price
            // at index 2.
            while (_mOwner.NumSlices > 5)
                _mOwner.RemoveSlice(_mOwner.NumSlices - 1);
            while (_mOwner.NumSlices < 5)
                _mOwner.AddSlice(null);

            _mOwner.GetPriceHandler(0).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(0).Offset = -2;

            _mOwner.GetPriceHandler(1).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(1).Offset = -1;

            _mOwner.GetPriceHandler(2).Mode = GraphSlicesHandler.PriceHandler.PriceMode.BasePrice;

            _mOwner.GetPriceHandler(3).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(3).Offset = 1;

            _mOwner.GetPriceHandler(4).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(4).Offset = 2;

            _mOwner.ResetIncrement();
            _mOwner.RefreshData(true);
            _mOwner.SlicesReset();
        }

        private void SDPlusMinus3Clicked(object sender, EventArgs e)
        {
            // Seven slices get sigma offsets from -3 to +3, with the base price at index 3.
            while (_mOwner.NumSlices > 7)
                _mOwner.RemoveSlice(_mOwner.NumSlices - 1);
            while (_mOwner.NumSlices < 7)
                _mOwner.AddSlice(null);
            _mOwner.GetPriceHandler(0).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(0).Offset = -3;

            _mOwner.GetPriceHandler(1).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(1).Offset = -2;

            _mOwner.GetPriceHandler(2).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(2).Offset = -1;

            _mOwner.GetPriceHandler(3).Mode = GraphSlicesHandler.PriceHandler.PriceMode.BasePrice;

            _mOwner.GetPriceHandler(4).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(4).Offset = 1;

            _mOwner.GetPriceHandler(5).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(5).Offset = 2;

            _mOwner.GetPriceHandler(6).Mode = GraphSlicesHandler.PriceHandler.PriceMode.StandardDeviation;
            _mOwner.GetPriceHandler(6).Offset = 3;

            _mOwner.ResetIncrement();
            _mOwner.RefreshData(true);
            _mOwner.SlicesReset();
        }

        /// <summary>
        ///     Event for pinning the main curve, setting the percent to 5%
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void ResetToLastPlusMinus5Clicked(object sender, EventArgs e)
        {
            // Follows the same shape as the sigma presets but uses OffsetPrecent with percent
            // offsets -5, base and +5 on three slices. It is internal, so code elsewhere in the
            // assembly can call it directly as well as through the menu.
            while (_mOwner.NumSlices > 3)
                _mOwner.RemoveSlice(_mOwner.NumSlices - 1);
            while (_mOwner.NumSlices < 3)
                _mOwner.AddSlice(null);
            _mOwner.GetPriceHandler(0).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(0).Offset = -5;

            _mOwner.GetPriceHandler(1).Mode = GraphSlicesHandler.PriceHandler.PriceMode.BasePrice;

            _mOwner.GetPriceHandler(2).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(2).Offset = 5;
            _mOwner.ResetIncrement();
            _mOwner.RefreshData(true);
            _mOwner.SlicesReset();
        }

        /// <summary>
        ///     Event for pinning the main curve, setting the percent to 10%
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetToLastPlusMinus10Clicked(object sender, EventArgs e)
        {
            // Five slices get -10, -5, base, +5 and +10 percent, with the base price at index 2.
            while (_mOwner.NumSlices > 5)
                _mOwner.RemoveSlice(_mOwner.NumSlices - 1);
            while (_mOwner.NumSlices < 5)
                _mOwner.AddSlice(null);
            _mOwner.GetPriceHandler(0).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(0).Offset = -10;

            _mOwner.GetPriceHandler(1).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(1).Offset = -5;

            _mOwner.GetPriceHandler(2).Mode = GraphSlicesHandler.PriceHandler.PriceMode.BasePrice;

            _mOwner.GetPriceHandler(3).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(3).Offset = 5;

            _mOwner.GetPriceHandler(4).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(4).Offset = 10;
            _mOwner.ResetIncrement();
            _mOwner.RefreshData(true);
            _mOwner.SlicesReset();
        }

        /// <summary>
        ///     Event for pinning the main curve, setting the percent to 15%
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetToLastPlusMinus15Clicked(object sender, EventArgs e)
        {
            // Seven slices run from -15% to +15% in steps of 5, with the base price at index 3.
            while (_mOwner.NumSlices > 7)
                _mOwner.RemoveSlice(_mOwner.NumSlices - 1);
            while (_mOwner.NumSlices < 7)
                _mOwner.AddSlice(null);
            _mOwner.GetPriceHandler(0).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(0).Offset = -15;

            _mOwner.GetPriceHandler(1).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(1).Offset = -10;

            _mOwner.GetPriceHandler(2).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(2).Offset = -5;

            _mOwner.GetPriceHandler(3).Mode = GraphSlicesHandler.PriceHandler.PriceMode.BasePrice;

            _mOwner.GetPriceHandler(4).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(4).Offset = 5;

            _mOwner.GetPriceHandler(5).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(5).Offset = 10;

            _mOwner.GetPriceHandler(6).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(6).Offset = 15;

            _mOwner.ResetIncrement();
            _mOwner.RefreshData(true);
            _mOwner.SlicesReset();
        }

        /// <summary>
        ///     Event for pinning the main curve, setting the percent to LAST
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ResetToLastClicked(object sender, EventArgs e)
        {
            // Trims to one slice, or adds one if none exist, so index 0 is present before its mode
            // is set to BasePrice.
            while (_mOwner.NumSlices > 1)
                _mOwner.RemoveSlice(_mOwner.NumSlices - 1);
            if (_mOwner.NumSlices == 0)
                _mOwner.AddSlice(null);

            _mOwner.GetPriceHandler(0).Mode = GraphSlicesHandler.PriceHandler.PriceMode.BasePrice;
            _mOwner.ResetIncrement();
            _mOwner.RefreshData(true);
            _mOwner.SlicesReset();
        }

        #endregion

        #region Slice Event Selections

        /// <summary>
        ///     The event for when a slice plot selection is made
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SlicePlotClicked(object sender, EventArgs e)
        {
            // Tag is the boxed plot number 1 to 4 set in CreateSlicePlotMenu; false marks this as
            // a slice plot rather than the main plot.
            _mOwner.SetSlicePlot(m_sliceIndex, Convert.ToInt32(((ToolStripItem) sender).Tag), false);
        }

        /// <summary>
        ///     The event for when the main plot is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlotClicked(object sender, EventArgs e)
        {
            // Uses m_sliceIndex, which only the slice-menu Show methods set, and passes true as
            // the main-plot flag.
            _mOwner.SetSlicePlot(m_sliceIndex, Convert.ToInt32(((ToolStripItem) sender).Tag), true);
        }

        /// <summary>
        ///     Event for the last slice option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Last_Clicked(object sender, EventArgs e)
        {
            // Returns only this slice to the base price; its Offset is left as it was, and only
            // this slice is refreshed.
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.BasePrice;
            _mOwner.RefreshData(m_sliceIndex);
        }

        #endregion

        #region Zone Event Selections

        /// <summary>
        ///     Plus +5% pinning option, where not set to curve
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastPlus5_Clicked(object sender, EventArgs e)
        {
            // Percent handlers set OffsetPrecent and a signed percent offset on the slice in
            // m_sliceIndex, then refresh that slice alone, unlike the presets, which refresh
            // everything.
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(m_sliceIndex).Offset = 5;
            _mOwner.RefreshData(m_sliceIndex);
        }

        /// <summary>
        ///     Plus +15% pinning option, where not set to curve
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastPlus15Clicked(object sender, EventArgs e)
        {
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(m_sliceIndex).Offset = 15;
            _mOwner.RefreshData(m_sliceIndex);
        }

        /// <summary>
        ///     Minus -15% pinning option, where not set to cuvre
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastMinus15Clicked(object sender, EventArgs e)
        {
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(m_sliceIndex).Offset = -15;
            _mOwner.RefreshData(m_sliceIndex);
        }

        /// <summary>
        ///     Plus +10% pinning option, where not set to curve
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastPlus10_Clicked(object sender, EventArgs e)
        {
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(m_sliceIndex).Offset = 10;
            _mOwner.RefreshData(m_sliceIndex);
        }

        /// <summary>
        ///     Minus -5% pinning option, where not set to curve
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastMinus5_Clicked(object sender, EventArgs e)
        {
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(m_sliceIndex).Offset = -5;
            _mOwner.RefreshData(m_sliceIndex);
        }

        /// <summary>
        ///     Minus -10% pinning option, where not set to curve
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LastMinus10_Clicked(object sender, EventArgs e)
        {
            _mOwner.GetPriceHandler(m_sliceIndex).Mode = GraphSlicesHandler.PriceHandler.PriceMode.OffsetPrecent;
            _mOwner.GetPriceHandler(m_sliceIndex).Offset = -10;
            _mOwner.RefreshData(m_sliceIndex);
        }

        #endregion
    }
}
