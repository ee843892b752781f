// Stand-in for the control library's shared contracts: action texts, trading actions, position filters and the account-filtered positions.
using System;
using System.Collections.Generic;
using System.Linq;
using AnalyzerInterface;
using DevExpress.Utils;
using OXDoc;

namespace PTAControls
{
    /// <summary>What a control offers to do with a spread; menus and tooltips ask for its text.</summary>
    public enum TradingAction
    {
        Order,
        Analyze,
        AnalyzeFromSelection,
        ClosingOrder,
        DuplicateOrder,
        RollOrder,
    }

    /// <summary>Which positions a position list shows.</summary>
    public enum ShowPositionsType
    {
        All,
        SymbolOnly,
    }

    /// <summary>Supplies the tooltip and menu texts of trading actions (the program's order helper).</summary>
    public interface IActionTextProvider
    {
        /// <summary>Fills the tooltip for the action the args describe; false when there is none.</summary>
        bool ConfigureToolTip(KeysEventArg e, ToolTipControlInfo info);

        /// <summary>The menu text of the action on the spread, null when none.</summary>
        string GetMenuText(ISpread s, TradingAction action);
    }

    /// <summary>
    /// The held positions a control shows: the order manager's positions, limited to the equities
    /// account (stocks, indexes and their options) and the futures account (futures and their
    /// options); an empty or null account means all accounts.
    /// </summary>
    public class PositionsProvider
    {
        private IPositionInfoProvider _source;

        public PositionsProvider(IPositionInfoProvider source)
        {
            Source = source;
        }

        public event EventHandler PositionsChanged;

        public IPositionInfoProvider Source
        {
            get { return _source; }
            set
            {
                if (_source != null)
                {
                    _source.PositionsChanged -= OnSourceChanged;
                }
                _source = value;
                if (_source != null)
                {
                    _source.PositionsChanged += OnSourceChanged;
                }
            }
        }

        private string _equitiesAccount = "", _futuresAccount = "";

        /// <summary>Account of stock, index and option positions ("" or null: all); a change raises PositionsChanged.</summary>
        public string EquitiesAccount
        {
            get { return _equitiesAccount; }
            set { if (value != _equitiesAccount) { _equitiesAccount = value; OnSourceChanged(this, EventArgs.Empty); } }
        }

        /// <summary>Account of futures and futures option positions ("" or null: all); a change raises PositionsChanged.</summary>
        public string FuturesAccount
        {
            get { return _futuresAccount; }
            set { if (value != _futuresAccount) { _futuresAccount = value; OnSourceChanged(this, EventArgs.Empty); } }
        }

        /// <summary>True when the account filter lets this position through.</summary>
        public bool Accepts(PositionInfo p)
        {
            bool future = p.Type == InstrumentType.Future || p.Type == InstrumentType.FutureOption || p.Type == InstrumentType.FutureRoot;
            string account = future ? FuturesAccount : EquitiesAccount;
            return string.IsNullOrEmpty(account) || string.Equals(account, p.Account, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Positions held in the symbol through the account filter.</summary>
        public IList<PositionInfo> GetPositions(string symbol)
        {
            if (_source == null || string.IsNullOrEmpty(symbol))
            {
                return new List<PositionInfo>();
            }
            return _source.GetPositions(symbol).Where(Accepts).ToList();
        }

        /// <summary>Positions on the underlying and on its options or futures, through the account filter.</summary>
        public IList<PositionInfo> GetUnderlyingPositions(string underlying)
        {
            if (_source == null || string.IsNullOrEmpty(underlying))
            {
                return new List<PositionInfo>();
            }
            return _source.GetUnderlyingPositions(underlying).Where(Accepts).ToList();
        }

        /// <summary>Net quantity held in the symbol through the account filter.</summary>
        public int GetQuantity(string symbol)
        {
            return GetPositions(symbol).Sum(p => p.Quantity);
        }

        /// <summary>
        /// The positions in the symbol as real-position spreads (one per account, a single leg of the
        /// held quantity on the loaded instrument); none when the instrument is not loaded.
        /// </summary>
        public IList<RealPositionSpread> GetPositionSpreads(string symbol, IInstrumentsCache instruments)
        {
            var list = new List<RealPositionSpread>();
            IInstrument instrument = instruments == null ? null : instruments.BySymbol(symbol);
            if (instrument == null)
            {
                return list;
            }
            foreach (PositionInfo p in GetPositions(symbol))
            {
                var spread = new RealPositionSpread { Account = p.Account, TradeCost = p.TradeCost };
                spread.Legs.Add(new RealPositionLeg(instrument, p.Quantity));
                spread.Name = SpreadHelper.GetSpreadName(spread);
                spread.Side = SpreadHelper.GetSpreadSide(spread);
                list.Add(spread);
            }
            return list;
        }

        private void OnSourceChanged(object sender, EventArgs e)
        {
            PositionsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
