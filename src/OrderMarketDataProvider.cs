/*
 * Turns an order's legs into spreads on a MarketDataSpreadCalculator and re-raises the
 * calculator's numeric ticks as PriceTick events named Bid, Ask, Mid, Last, MaxReward or MaxRisk.
 * Subscribe clears earlier spreads and adds a full spread from all legs, tagged FullSpreadID. For
 * a roll it also adds a spread from only the opening legs, tagged OpenSpreadID, and then
 * refreshes. _calc_SpreadTick routes values by the current order's position action: a roll takes
 * prices from the full spread and reward/risk from the open spread, an opening order passes both,
 * and a closing order passes prices only.
 */
using AnalyzerInterface;
using MarketData;
using MarketDataEngine;

using System;
using System.Linq;

namespace PTAnalyzer
{
    class OrderMarketDataProvider: IOrderMarketDataProvider
    {
        MarketDataSpreadCalculator _calc;
        IInstrumentsDataSet _ids;
        IOrderInfo _oinfo;

        /// <summary>
        /// Set while Subscribe runs, so that a nested call made meanwhile returns at once without
        /// changing anything.
        /// </summary>
        bool _bRecursion;

        /// <summary>
        /// These IDs are compared against the int in each tick's e.Tag to tell the two spreads
        /// apart.
        /// </summary>
        const int FullSpreadID = 1;
        const int OpenSpreadID = 2;

        public event OrderMarketDataEventHandler PriceTick;

        public OrderMarketDataProvider(IInstrumentsDataSet ids)
        {
            _ids = ids;
            _calc = new MarketDataSpreadCalculator(true);
            _calc.SpreadTick += new DataTickEventHandler(_calc_SpreadTick);
            // The first constructor argument is the field name that the Process methods match on.
            _calc.AddHandler(new BidHandler("Bid"));
            _calc.AddHandler(new AskHandler("Ask"));
            _calc.AddHandler(new MIdHandler("Mid"));
            _calc.AddHandler(new LastHandler("Last"));
            _calc.AddHandler(new MaxGainHandler("MaxReward", "Max Reward"));
            _calc.AddHandler(new MaxLossHandler("MaxRisk", "Max Risk"));
            
        }
        public void Subscribe(IOrderInfo oi)
        {
            if(_bRecursion)
                return;

            _bRecursion = true;

            // Clear also nulls _oinfo, which is assigned again on the next line.
            this.Clear();
            
            _oinfo = oi;
            ISpread fullSpread = this.CreateSpread(oi);

            fullSpread.SpreadID = FullSpreadID;

            _calc.AddSpread(fullSpread);

            if(oi.PositionAction == PositionActionType.Roll)
            {
                ISpread openSpread = this.CreateSpread(oi, true);

                openSpread.SpreadID = OpenSpreadID;

                _calc.AddSpread(openSpread);
            }

            _calc.Refresh(true);
            _bRecursion= false;
        }

        /// <summary>
        /// After Clear, ticks are ignored until the next Subscribe, because the tick handler
        /// returns when _oinfo is null.
        /// </summary>
        public void Clear()
        {
            _calc.RemoveAllSpreads();
            _oinfo = null;
        }

        void _calc_SpreadTick(DataTickEventArgs e)
        {
            if (PriceTick == null) return;
            if (_oinfo == null) return;

            //for simplicity we just using totals as is
            foreach (var nvp in e.Values.Where((nvp) => { return nvp.Value != null && nvp.Value is double; }))
            {
                if (_oinfo.PositionAction == PositionActionType.Roll)
                    ProcessRollingTick((int)e.Tag, nvp);
                else if (_oinfo.PositionAction == PositionActionType.Close)
                    ProcessClosingTick((int)e.Tag, nvp);
                else
                    ProcessOpeningTick((int)e.Tag, nvp);
            }
        }

        void ProcessRollingTick(int SpreadID, NVP nvp)
        {
            if (SpreadID == FullSpreadID)
            {
                switch (nvp.Field)
                {
                    case "Mid":
                    case "Ask":
                    case "Bid":
                    case "Last":
                        // For a single-leg order a price of -1.25 is reported as 1.25, while
                        // multi-leg prices keep their sign.
                        double d = IsSingleLeg ? Math.Abs((double)nvp.Value) : (double)nvp.Value;
                        PriceTick(nvp.Field, d);
                        break;
                }
            }
            else if (SpreadID == OpenSpreadID)
            {
                switch (nvp.Field)
                {
                    case "MaxReward":
                    case "MaxRisk":
                        // Reward and risk values pass through unchanged as objects.
                        PriceTick(nvp.Field, nvp.Value);
                        break;
                }
            }
        }
        void ProcessOpeningTick(int SpreadID, NVP nvp)
        {
            switch (nvp.Field)
            {
                case "Mid":
                case "Ask":
                case "Bid":
                case "Last":
                    double d = IsSingleLeg ? Math.Abs((double)nvp.Value) : (double)nvp.Value;
                    PriceTick(nvp.Field, d);
                    break;
                case "MaxReward":
                case "MaxRisk":
                    PriceTick(nvp.Field, nvp.Value);
                    break;
            }
        }
        void ProcessClosingTick(int SpreadID, NVP nvp)
        {
            switch (nvp.Field)
            {
                case "Mid":
                case "Ask":
                case "Bid":
                case "Last":
                    // A closing order reports only prices, and any MaxReward or MaxRisk values are
                    // dropped.
                    double d = IsSingleLeg ? Math.Abs((double)nvp.Value) : (double)nvp.Value;
                    PriceTick(nvp.Field, d);
                    break;
            }
        }

        
        /// <summary>
        /// Legs with no symbol, or with a symbol the instrument set does not know, are dropped, so
        /// the spread can have fewer legs than the order or none at all. With bOpenLegsOnly, only
        /// legs whose OpenClose is Open are used.
        /// </summary>
        ISpread CreateSpread(IOrderInfo oi, bool bOpenLegsOnly = false)
        {
            Spread result = new Spread();

            foreach(var oli in oi.Legs)
            {
                if(bOpenLegsOnly && oli.OpenClose != PositionOpenClose.Open) continue;

                var leg = this.CreateLeg(oli);
                if (leg != null)
                {
                    result.Legs.Add(leg);
                }
            }

            //adjust unit to credit/debit
            SpreadHelper.AdjustQuantityToUnit(result);
            
            return result;
        }
        RealPositionLeg CreateLeg(IOrderLegInfo oli)
        {
            if (string.IsNullOrEmpty(oli.Symbol))
                return null;

            IInstrument iin = _ids.Instruments.BySymbol(oli.Symbol);
            if (iin == null)
                return null;

            int q = oli.Quantity;
            RealPositionLeg result = new RealPositionLeg(iin, q);
            result.Id = 0;
            return result;
        }

        /// <summary>
        /// False when no order is subscribed.
        /// </summary>
        bool IsSingleLeg
        {
            get
            {
                if (_oinfo == null) return false;

                return _oinfo.IsSingleLeg;
            }
        }

    }
}
