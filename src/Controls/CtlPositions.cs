/*
 * Hosts a docked position list and passes it the model's selected underlying and the mid-price
 * setting. It also saves and restores the list's grid layout in a file in the model's folder.
 * SetModel has to run before BindControls, SetPositionsControlFilter and the layout methods,
 * because they read the model and the layout path it sets. RestoreLayout returns false only when
 * reading an existing file throws.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using AnalyzerInterface;
using PTAControls;
using PTAControls.Controls;
using PTAControls.Controls.SettingsControl;

namespace PTAnalyzer.Controls
{
    /// <summary>
    /// Theoretical positions panel: the list of the spreads being analyzed.
    /// </summary>
    public class CtlPositions : XtraUserControl
    {
        AnalyzerModel _Model;
        string _layoutFile;

        public PositionListControl positionListControl1;

        public CtlPositions()
        {
            positionListControl1 = new PositionListControl();
            positionListControl1.Dock = DockStyle.Fill;
            positionListControl1.Name = "positionListControl1";
            Controls.Add(positionListControl1);
        }

        /// <summary>
        /// All positions, or only those of the selected underlying.
        /// </summary>
        public ShowPositionsType PositionsFilter
        {
            get { return positionListControl1.ShowPositions; }
            set { positionListControl1.ShowPositions = value; }
        }

        public void SetModel(AnalyzerModel Model)
        {
            _Model = Model;
            // Path.Combine throws on a null PTAFolder, so the folder must be set on the model
            // before this call.
            _layoutFile = Path.Combine(_Model.PTAFolder, "PositionsLayout.xml");
        }

        public void BindControls()
        {
            // Binding applies the current selected underlying straight away, so the list is
            // filtered before any later symbol change.
            SetPositionsControlFilter();
        }

        public void SetPositionsControlFilter()
        {
            // Limits the list to the model's selected underlying while the filter is SymbolOnly.
            positionListControl1.SetUnderlier(_Model.SelectedSymbol);
        }

        public void SettingsChanged(SettingsDataSet.SettingsRow srow, DataColumn col)
        {
            SettingsDataSet.SettingsDataTable tab = srow.Table as SettingsDataSet.SettingsDataTable;
            // A null column means every setting is applied.
            if (col == null || col == tab.UseMidAsPriceColumn)
            {
                positionListControl1.SetUseMidPrice(srow.UseMidAsPrice);
            }
        }

        public void SaveLayout()
        {
            positionListControl1.SaveLayout(_layoutFile);
        }

        public bool RestoreLayout()
        {
            // With no saved file nothing is restored and true is still returned, so a missing
            // layout is not treated as an error.
            if (File.Exists(_layoutFile))
            {
                try
                {
                    positionListControl1.RestoreLayout(_layoutFile);
                }
                catch (Exception e)
                {
                    LogHelper.For(this).Error("Exception reading positions layout", e);
                    // Returning false lets the caller react, for example by calling
                    // RestoreDefaultLayout.
                    return false;
                }
            }
            return true;
        }

        public void RestoreDefaultLayout()
        {
            positionListControl1.RestoreDefaultLayout();
        }
    }
}
