using AnalyzerInterface;
using MarketDataEngine;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using OXDoc;

namespace PTAnalyzer
{
    /// <summary>
    /// We keep our own set of spread calculators corresponding to the
    /// totals that we use in order entry. This means that portfolio analyzer
    /// can show these totals while order entry is closed.
    /// Also this means that the analyzer number can differ from those in order entry
    /// due to calculation time differences.
    /// </summary>
    /// <remarks>Valuations can be expensive, so keeping totals up to date
    /// can actually affect the performance of order entry. Since the use cases
    /// are different it is important that we let control when updates for 
    /// Analyzer happen and not leave them to updates in order entry.</remarks>
    public class PortfolioTotalsProvider : IPortfolioTotalsProvider
    {
        
        #region Fields (5)
        
        private IBetaWeightingProvider _bwProvider;
        private MarketDataSpreadCalculator _calc;
        private OXDataSet _oxSet;
        private IInstrumentsCache _instrumentsCache;
        private string _account;
        #endregion Fields

        #region Constructors (1)

        public PortfolioTotalsProvider(IBetaWeightingProvider bwProvider, OXDataSet oxSet, IInstrumentsCache instruments)
        {
            this._bwProvider = bwProvider;
            this._oxSet = oxSet;
            this._instrumentsCache = instruments;
            this._calc = new MarketDataSpreadCalculator(true, null);

            this.DeltaIndicator = new DeltaHandler("Delta", "Delta", bwProvider, false);
            this.ThetaIndicator = new ThetaHandler("Theta", "Theta", false);
            this.PLIndicator = new TotalPLIndicator("OpenPL", "Open P/L");
            // All three handlers run on the same spread, so each tick carries delta, theta and
            // open P/L together.
            this._calc.AddHandler(DeltaIndicator, true );
            this._calc.AddHandler(ThetaIndicator, true );
            this._calc.AddHandler(PLIndicator, true );

            // Every spread tick is passed on as TotalChanged.
            this._calc.SpreadTick += _calc_SpreadTick;
            this._oxSet.RealPositions.DefaultView.ListChanged += DefaultView_ListChanged;
            _oxSet.DataEvents.OnDataReady += DataEvents_OnDataReady;
            if(_bwProvider != null)
                _bwProvider.BetaSymbolChanged += _bwProvider_BetaSymbolChanged;
            // The ready event may already have fired before this subscription, so the spread is
            // built here in that case.
            if (_oxSet.DataEvents.DataReady)
                ReplaceSpread();
        }

        private void _bwProvider_BetaSymbolChanged(object sender, string newSymbol)
        {
            _calc.Refresh(false);
        }

        private void DataEvents_OnDataReady(object sender, bool ready)
        {
            if (_oxSet.DataEvents.DataReady)
                ReplaceSpread();
            
        }

        private void DefaultView_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Changes before the data is ready are ignored. OnDataReady builds the spread once
            // loading finishes.
            if(!_oxSet.DataEvents.DataReady)
                return;

            switch (e.ListChangedType)
            {
                case ListChangedType.Reset:
                case ListChangedType.ItemAdded:
                case ListChangedType.ItemDeleted:
                    this.ReplaceSpread();
                    break;
                case ListChangedType.ItemChanged:
                    // Only a quantity change rebuilds the spread. Edits to any other column keep
                    // the current spread.
                    if(e.PropertyDescriptor != null && e.PropertyDescriptor.Name == this._oxSet.RealPositions.RP_QuantityColumn.ColumnName )
                        this.ReplaceSpread();
                    break;
                case ListChangedType.ItemMoved:
                default:
                    break;
            }
        }

        private IEnumerable<OXDataSet.RealPositionsRow> GetRealPosRows()
        {
            // Deleted and detached rows are skipped because reading their columns throws. Rows
            // with zero quantity add no leg.
            var rpRows = _oxSet.RealPositions.Where((rp) => 
                rp.RowState != DataRowState.Deleted 
                && rp.RowState != DataRowState.Detached 
                && rp.RP_Quantity != 0);
            // A null account means positions from all accounts are totalled.
            if (_account != null)
                return rpRows.Where(rp => rp.RP_Account == _account);
            return rpRows;
        }
        
        #endregion Constructors

        
        #region Properties (4)

        public HandlerBase DeltaIndicator { get; private set; }
        public HandlerBase ThetaIndicator { get; private set; }
        public HandlerBase PLIndicator { get; private set; }

        public string Account
        {
            get { return _account; }
            set
            {
                // The spread is rebuilt only when the account actually changes, and then refreshed
                // so the totals cover the new set of rows.
                if (_account != value)
                {
                    _account = value;
                    ReplaceSpread();
                    _calc.Refresh(false);
                }
            }
        }
        #endregion Properties

        #region Delegates and Events (1)

        // Events (1) 

        public event OnTotalChanged TotalChanged;

        #endregion Delegates and Events

        #region Methods (3)

        // Public Methods (1) 

        public void Recalculate()
        {
            _calc.Refresh(false);
        }

        // Private Methods (2) 

        private void _calc_SpreadTick(DataTickEventArgs e)
        {

            if (TotalChanged != null)
                TotalChanged(this, e);
        }
        /// <summary>
        /// Replace the underlying spread with a real position spread with the
        /// current selected legs and quantities.
        /// </summary>
        /// <remarks>
        /// We assume that the legs collection has been set to legs from rows in the positions datatable.
        /// If not we need to match rows with legs.
        /// </remarks>
        private void ReplaceSpread()
        {
            RealPositionSpread spread = new RealPositionSpread();
            var rows = GetRealPosRows();
            double cost = 0;
            foreach (var rp in rows)
            {
                var inst = this._instrumentsCache.BySymbol(rp.RP_Symbol);
                if (inst != null)
                {
                    spread.Legs.Add(new RealPositionLeg(inst, rp.RP_Quantity));
                    // Each row with a leg adds price times contract size times quantity. For
                    // example, 2.50 × 100 × 3 = 750, and a short quantity makes the term negative.
                    cost += rp.RP_AvgPrice * rp.RP_CNTRSIZE * rp.RP_Quantity;
                }
            }
            spread.TradeCost = cost;

            // clean out any spreads that haven't been unsubscribed.
            _calc.RemoveAllSpreads();

            // A single spread holds every position, so the handlers produce portfolio-wide totals.
            _calc.AddSpread(spread);
        }
        #endregion Methods
    }
}
