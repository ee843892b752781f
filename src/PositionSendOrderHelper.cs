/*
 * Turns spreads chosen in the analyzer into order tickets and sends them either to a single docked
 * order-entry panel or, in the quick path, straight to that panel's place-order request without
 * showing it. The public handlers (send, add to bar, close, roll, exercise, replace, duplicate,
 * opposite) first run the delayed-data check, then build an IOrderInfo from the spread's legs
 * through FormatSpreadOrder; closing and rolling invert the spread first, and rolling appends
 * target legs. The panel and the exercise dialog are wired once in the constructor, and their
 * PlaceOrder, ValidateOrder and ClearOrder events come back here to call the order manager's
 * InitOrder, SendOrder or ReplaceOrder. A roll needs the underlying's option chain: if it is not
 * loaded, loading starts asynchronously and the roll resumes in the BackLoadChainCompleted
 * handler. The same preference defaults also supply the tooltip and menu texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using PTAControls;
using AnalyzerInterface;
using TradeStation.Domain.OX;
using OrderEntryControls;
using OrderEntryControls.ViewModel;
using PTAnalyzer.Properties;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using log4net;
using MarketData;
using MarketDataEngine;
using OXDoc;
using OptionsCache;
using PTAnalyzer.Controls;
using DevExpress.XtraSplashScreen;
using PTAnalyzer.Utils;

namespace PTAnalyzer
{
    /// <summary>
    /// Implements IActionTextProvider so that hover tooltips and context-menu labels can describe
    /// what a click will do, built from the same order preferences that ticket creation applies.
    /// </summary>
    public class PositionSendOrderHelper : PTAControls.IActionTextProvider
    {
        /// <summary>
        /// Optional wait form; both uses check for null. ShowWaitForm is called before an
        /// asynchronous chain load and CloseWaitForm in the completion handler, so it has to be
        /// assigned before a roll for the wait form to appear.
        /// </summary>
        private SplashScreenManager splashScreenManager1;
        public SplashScreenManager SplashManager
        {
            get => splashScreenManager1;
            set => splashScreenManager1 = value;
        }

        /// <summary>
        /// This is the model's Engine. It answers whether an underlying's option chain is loaded
        /// and back-loads it, raising BackLoadChainCompleted when done.
        /// </summary>
        private IChainLoader _chainLoader;

        private AnalyzerModel m_GAModel;
        /// <summary>
        /// The one order-entry panel every ticket passes through; InitOrderEntryForm replaces its
        /// OrderInfo each time, so only one ticket is live at a time.
        /// </summary>
        PanelOrderEntry _orderForm;
        private OrderEntryControls.ExerciseConfirmDialog _exerciseConfirmDialog;
        /// <summary>
        /// ShowOrderEntryForm casts this to Form to call BeginInvoke, so the window passed in must
        /// really be a Form.
        /// </summary>
        private IWin32Window _parentForm;      

        /// <summary>
        /// The model and panel must be stored before CreateOrderEntryForm runs, because that method
        /// attaches the symbol search control and event handlers to this panel and reads settings
        /// from the model.
        /// </summary>
        public PositionSendOrderHelper(AnalyzerModel model, IWin32Window parentForm, PanelOrderEntry orderPanel)
        {
            m_GAModel = model;
            _chainLoader = model.Engine;
            _parentForm = parentForm;
            _orderForm = orderPanel;
            CreateOrderEntryForm();
            _orderForm.SetHeight();
            CreateExerciseConfirmForm();          
            // Keeps the panel's ShowAlias flag in step with the account alias settings for as long
            // as this helper is subscribed.
            m_GAModel.OrderManager.OnAliasSettingChanged += OnAliasSettingChanged;
            // Completes rolls that had to wait for an option chain; see OnRollPosition.
            _chainLoader.BackLoadChainCompleted += Engine_BackLoadChainCompleted;
        }

        /// <summary>
        /// Second half of a roll started while the chain was missing. The wait form is closed on
        /// both the error and the success path. UserData carries the spread that OnRollPosition
        /// passed to BackLoadChainAsync; anything that is not an ISpread is ignored. This path
        /// always shows the order bar and rolls with automatic target choice, whatever target and
        /// ShowOrderBar the first call had, and it does not set Last.
        /// </summary>
        private void Engine_BackLoadChainCompleted(object sender, LoadCompletedEventArgs e)
        {
            if (splashScreenManager1 != null)
            {
                splashScreenManager1.CloseWaitForm();
            }
            // A non-empty Error means the load failed; the roll is abandoned after the message and
            // the log entry.
            if (!string.IsNullOrEmpty(e.Error))
            {
                string msg = string.Format(Resources.UnabletoloadOptionChainFormat, e.Error );
                XtraMessageBox.Show(msg, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                LogHelper.For(this).Error(msg);
                return;
            }
            
            var spread = e.UserData as ISpread;
            if (spread == null)
            {
                return;
            }

            IOrderInfo dlginfo = FormatRollingOrder(spread);
            ShowOrderEntryForm(dlginfo);
        }

        /// <summary>
        /// Rolls a position: closing legs for s plus opening legs in later options. With target
        /// null, ChooseTargetLegs picks each target automatically; otherwise target's legs are
        /// paired with the source legs by index. ShowOrderBar false skips the panel and hands the
        /// ticket straight to its data model as a place request. When the chain is not loaded yet,
        /// the method returns right after starting the load, and Engine_BackLoadChainCompleted
        /// finishes the work.
        /// </summary>
        public void OnRollPosition(object sender, ISpread s, ISpread target = null, bool ShowOrderBar = true)
        {
            if ( !CheckIfRealTimeData(s) )
            {
                return;                
            }
            try
            {
                LogHelper.For(this).InfoFormat("User Requested to Roll Position");
                // A spread with no underlying cannot be rolled and is dropped silently.
                IInstrument underlying = SpreadHelper.GetUnderlying(s);
                if (underlying == null)
                {
                    return;
                }
                // The chain is looked up by the underlying's symbol string; roll targets are read
                // from the loaded instruments, so a roll cannot be built before the chain exists.
                if(_chainLoader.IsChainLoaded(underlying.Symbol.Value))
                {
                    IOrderInfo dlginfo = FormatRollingOrder(s, target);
                    // Only a single-leg ticket gets a Last price from the leg's data row;
                    // multi-leg tickets leave Last unset here.
                    if (s.Legs.Count == 1)
                    {
                        dlginfo.Last = s.Legs[0].DataRow.Last.Value;
                    }
                    if (ShowOrderBar)
                    {
                        ShowOrderEntryForm(dlginfo);
                    }
                    else
                    {
                        // InitOrderEntryForm returns false only when there is no order manager,
                        // and then nothing is placed.
                        if (!InitOrderEntryForm(dlginfo))
                        {
                            return;
                        }
                        _orderForm.OrderControl.ViewModel.DataModel.RaisePlaceOrder(this, dlginfo);
                    }
                }
                else
                {
                    if( splashScreenManager1 != null )
                    {
                        splashScreenManager1.ShowWaitForm();
                    }
                    // The spread is passed as user data so the completion handler can rebuild the
                    // roll from it.
                    _chainLoader.BackLoadChainAsync(underlying.Symbol.Value, s);
                }
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception Rolling Position", ex);
                XtraMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Closes a position by building an inverted, all-Close ticket through FormatClosingOrder.
        /// The caller's spread object is given directly to SpreadHelper.AggregateCommonLegs and
        /// SpreadHelper.Invert, whose results are not assigned. ShowOrderBar works as in
        /// OnRollPosition. Exceptions anywhere in the build are logged and shown, not rethrown.
        /// </summary>
        public void OnClosePosition(object sender, ISpread s, bool ShowOrderBar = true)
        {
            if ( !CheckIfRealTimeData(s) )
            {
                return;                
            }
            try
            {
                LogHelper.For(this).InfoFormat("User Requested to Close Position");
                IOrderInfo dlginfo = FormatClosingOrder(s);
                if( s.Legs.Count == 1 )
                {
                    dlginfo.Last = s.Legs[0].DataRow.Last.Value;
                }
                if (ShowOrderBar)
                {
                    ShowOrderEntryForm(dlginfo);
                }
                else
                {
                    if (!InitOrderEntryForm(dlginfo))
                    {
                        return;
                    }
                    _orderForm.OrderControl.ViewModel.DataModel.RaisePlaceOrder(this, dlginfo);
                }
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception Closing Position", ex);
                XtraMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
       
        /// <summary>
        /// Merges a clicked spread into the ticket already on the order bar. When the bar holds no
        /// ticket the click is treated as an ordinary send. The merge works on a new Spread built
        /// from the bar's current spread, gets a freshly derived name and side, and has SpreadID
        /// set to -1 before it is sent again through OnSendOrder with the original modifier keys.
        /// </summary>
        public void OnAddToOrderBar(SpreadClickEventArgs e)
        {
            var spread = e.Spread;
            if (spread.Legs.Count == 0)
            {
                return;
            }

            // With no ticket on the bar OnSendOrder handles the default quantity itself, so it is
            // not applied here first.
            if (_orderForm.OrderControl.ViewModel.DataModel.OrderInfo == null)
            {
                OnSendOrder(this, e);
                return;
            }
            // The bar's generated info has to provide ISpreadProvider here; a null spread ends the
            // merge without a message.
            ISpread currentSpread = ((ISpreadProvider)_orderForm.OrderControl.ViewModel.DataModel.GeneratedInfo).Spread;         
            if( currentSpread == null  )
            {
                return;
            }
            currentSpread = new Spread(currentSpread);
            if (e.UseDefaultQuantity)
            {
                // Only the incoming legs are scaled to the default quantity; the legs already on
                // the bar keep their quantities.
                SetDefaultQuantity(e.Spread);                
            }
            currentSpread.Legs.AddRange(e.Spread.Legs);
            SpreadHelper.AggregateCommonLegs(currentSpread);
            // The four-leg limit is checked after SpreadHelper.AggregateCommonLegs, so it applies
            // to the leg count that remains after that step. With three legs on the bar and two
            // clicked, the merge goes through only if aggregation brings the total down to four.
            if( currentSpread.Legs.Count > 4 )
            {
                XtraMessageBox.Show("Can not add more than 4 legs", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
                return;
            }
            currentSpread.Name = SpreadHelper.GetSpreadName(currentSpread);
            currentSpread.Side = SpreadHelper.GetSpreadSide(currentSpread);
            currentSpread.SpreadID = -1;
            OnSendOrder(this, new SpreadClickEventArgs(currentSpread, e.ModifierKeys, false ) );
        }

        /// <summary>
        /// Opens a new position from a clicked spread. The quick path, which skips the bar, is
        /// taken only when QuickTradingMode is on and the modifier keys equal exactly Keys.Control,
        /// so Ctrl combined with Shift still shows the bar. The default quantity is applied before
        /// the delayed-data check, so the spread is scaled even when that check then stops the
        /// send.
        /// </summary>
        public void OnSendOrder(object sender, SpreadClickEventArgs e)
        {
            ISpread spread = e.Spread;
            if (e.UseDefaultQuantity)
            {
                SetDefaultQuantity(e.Spread);                
            }
            bool ShowOrderBar = true;
            // Settings[0] is the single settings row the model keeps; the same row is read for
            // tooltips and saved filters.
            if (m_GAModel.GetSettings().Settings[0].QuickTradingMode == true &&
                e.ModifierKeys == Keys.Control)
            {
                ShowOrderBar = false;
            }           
            if (!CheckIfRealTimeData(spread))
            {
                return;
            }
            try
            {
                LogHelper.For(this).InfoFormat("User Requested to Send Order");
                IOrderInfo dlginfo = FormatSpreadOrder(spread);
                // Open is set only after FormatSpreadOrder has built the ticket; closing and
                // rolling use their own PositionAction values.
                dlginfo.PositionAction = PositionActionType.Open;
                IInstrument underlying = SpreadHelper.GetUnderlying(spread);
                // The account follows the underlying's type: stock or index underlyings (their
                // options included) use the current equities account, futures and future roots the
                // futures account. Any other type keeps the account set by CreateOrderInfo, which
                // is only set for a RealPositionSpread.
                if( underlying != null )
                {
                    if( InstrumentHelper.IsStockOrIndex(underlying) )
                    {
                        dlginfo.Account = m_GAModel.CurrentEquitiesAccount;
                    }
                    else if( InstrumentHelper.IsFuture(underlying) || InstrumentHelper.IsFutureRoot(underlying))
                    {
                        dlginfo.Account = m_GAModel.CurrentFuturesAccount;
                    }
                }
                // SetOpenClose must run after the account is chosen, because the open/close lookup
                // for each leg is per account. It returns the last non-empty warning from that
                // lookup.
                string sugg = SetOpenClose(dlginfo);
                if( sugg?.Length > 0 && ! ShowOrderBar )
                {
                    // displays the suggstion only when quick order is selected
                    if( DialogResult.No == XtraMessageBox.Show(string.Format(Resources.Ordermayberejected1, sugg) + "\nWouild you like to continue ?", Resources.Confirm, MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
                    {
                        return;
                    }
                }

                if (spread.Legs.Count == 1)
                {
                    dlginfo.Last = spread.Legs[0].DataRow.Last.Value;
                }
                if (ShowOrderBar)
                {
                    ShowOrderEntryForm(dlginfo);
                }
                else
                {                    
                    if (!InitOrderEntryForm(dlginfo))
                    {
                        return;
                    }
                    _orderForm.OrderControl.ViewModel.DataModel.RaisePlaceOrder(this, dlginfo);
                }
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception Sending Order", ex);
                XtraMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns false only when the underlying's data is delayed and the spread has an index or
        /// stock leg; that case is an error and blocks the order. Delayed data on spreads without
        /// such legs only raises a warning and returns true. A spread with no underlying, or with
        /// MinutesDelayed of 0, passes without a message.
        /// </summary>
        private bool CheckIfRealTimeData(ISpread s)
        {
            var underlying = SpreadHelper.GetUnderlying(s);
            if (underlying != null)
            {
                int mnsDelayed = underlying.MinutesDelayed.Value;
                if (mnsDelayed != 0)
                {
                    if (SpreadHelper.HasIndexLeg(s) || SpreadHelper.HasStockLeg(s))
                    {
                        LogHelper.For(this).Error(Resources.DataDelayed);
                        XtraMessageBox.Show(Resources.DataDelayed, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                    LogHelper.For(this).Warn(Resources.DataDelayed);
                    XtraMessageBox.Show(Resources.DataDelayed, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            return true;
        }

        /// <summary>
        /// Builds an exercise request: a closing ticket forced to a market order with the advanced
        /// option string set, shown in the modal exercise dialog instead of the order bar. The
        /// dialog's own PlaceOrder event sends it through OnExerciseOrder.
        /// </summary>
        internal void OnExercisePosition(object sender, ISpread s)
        {
            if ( !CheckIfRealTimeData(s) )
            {
                return;
            }
            try
            {
                LogHelper.For(this).InfoFormat("User Requested to Exercise Position");
                IOrderInfo oi = FormatClosingOrder(s);
                oi.OrderType = "MKT";
                oi.AdvancedOptions = "EXO=1";
                ShowExerciseConfirmForm(oi);
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception Exercising Position", ex);
                XtraMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Turns a held position into the order that closes it: the spread is aggregated and
        /// inverted first, so a long leg becomes a sell. The ticket's side is taken from the
        /// inverted spread, and every leg is marked Close without asking the order manager.
        /// </summary>
        private IOrderInfo FormatClosingOrder(ISpread spread)
        {
            SpreadHelper.AggregateCommonLegs(spread);
            SpreadHelper.Invert(spread);
            IOrderInfo oi = FormatSpreadOrder(spread);
            oi.SpreadSide = spread.Side;
            oi.PositionAction = PositionActionType.Close;
            foreach (IOrderLegInfo oli in oi.Legs)
            {
                oli.OpenClose = PositionOpenClose.Close;
            }
            return oi;
        }

        /// <summary>
        /// A roll ticket holds the closing legs first and then the target legs. Side is None
        /// because the ticket mixes both directions. AllTargetOptions must be filled before
        /// ChooseTargetLegs, which picks its targets from that list. With automatic choice there is
        /// one target per closing leg, so a two-leg position gives a four-leg ticket; with an
        /// explicit target, only as many target legs as both spreads share are added.
        /// </summary>
        private IOrderInfo FormatRollingOrder(ISpread spread, ISpread target = null)
        {
            IOrderInfo oi = FormatClosingOrder(spread);
            oi.SpreadSide = Side.None;
            oi.PositionAction = PositionActionType.Roll;
            oi.AllTargetOptions = GetRollTargetOptions(oi);

            IEnumerable<IOrderLegInfo> legs;
            if (target == null)
            {
                legs = ChooseTargetLegs(oi);
            }
            else
            {
                legs = CreateTargetLegs(oi, target);
            }
            foreach (var oiLeg in legs)
            {
                // Each appended leg is pointed at this ticket, as FormatSpreadOrder does for the
                // closing legs.
                oiLeg.OrderInfo = oi;
                oi.Legs.Add(oiLeg);
            }
            return oi;
        }

        /// <summary>
        /// Common builder for every ticket. Each spread leg becomes an order leg linked back to the
        /// ticket. BigPoint takes the contract size of option legs (the last option leg read wins)
        /// and stays 1 from CreateOrderInfo when no leg is an option. Underlying symbol, MinMove
        /// and BaseCode come from the first leg. An empty spread yields a ticket with no legs and
        /// none of those fields set.
        /// </summary>
        private IOrderInfo FormatSpreadOrder(ISpread spread)
        {
            SpreadHelper.AggregateCommonLegs(spread);
            IOrderInfo oi = CreateOrderInfo(spread);
            foreach (var sleg in spread.Legs)
            {
                var oiLeg = CreateLegInfo(sleg);
                oiLeg.OrderInfo = oi;

                if (InstrumentHelper.IsOption(sleg.DataRow))
                {
                    oi.BigPoint = sleg.DataRow.ContractSize.Value;
                    oiLeg.IsRollTarget = true;
                }
                oi.Legs.Add(oiLeg);
            }

            if (oi.Legs.Count > 0)
            {
                oi.UnderlyingSymbol = oi.Legs[0].UnderlyingSymbol;
                oi.MinMove = spread.Legs[0].DataRow.MinMove.Value;
                oi.BaseCode = spread.Legs[0].DataRow.BaseCode.Value;
                // Needs UnderlyingSymbol and the first leg's ContractSize, both set just above.
                oi.AllTargetOptions = GetRollTargetOptions(oi);
            }
            return oi;
        }

        /// <summary>
        /// Ticket defaults are a limit order, BigPoint 1 and the quantity from SpreadHelper.Qty. A
        /// missing name, a side of None or a missing description is derived and written back to the
        /// spread as well as the ticket, so the spread carries those values afterwards. A real
        /// position supplies its account and cost; a user-priced spread pins both limit and stop
        /// price to the user's price.
        /// </summary>
        private IOrderInfo CreateOrderInfo(ISpread spread)
        {
            var oi = new OrderInfo { Synchronize = null };
            oi.BigPoint = 1;
            oi.OrderType = "LMT";
            oi.Quantity = SpreadHelper.Qty(spread);
            spread.Name = oi.SpreadName = string.IsNullOrEmpty( spread.Name ) ? SpreadHelper.GetSpreadName(spread) : spread.Name ;
            spread.Side = oi.SpreadSide = spread.Side == Side.None ? SpreadHelper.GetSpreadSide(spread) : spread.Side;
            spread.Description = oi.SpreadDescription = string.IsNullOrEmpty(spread.Description) ? SpreadHelper.GetDescription(spread) : spread.Description;
            if (spread is RealPositionSpread)
            {
                oi.Account = ((RealPositionSpread)spread).Account;
                oi.RealPositionCost = ((RealPositionSpread)spread).TradeCost;
            }
            else if (spread is UserPricedSpread)
            {
                oi.LimitPrice = oi.StopPrice = ((UserPricedSpread)spread).UserPrice;
                oi.PricePinned = true;
            }
            return oi;
        }

        /// <summary>
        /// Asks the order manager, per leg and account, whether the leg opens or closes, with the
        /// quantity as an absolute value, and stores the answer as both OpenClose and
        /// CorrectOpenClose. Only the last non-empty message survives: with warnings on the first
        /// and third of three legs, the third leg's text is returned. No warnings give an empty
        /// string.
        /// </summary>
        private string SetOpenClose(IOrderInfo oi)
        {
            string ret = "";
            foreach (var leg in oi.Legs)
            {
                string msg = null;
                leg.OpenClose = leg.CorrectOpenClose = m_GAModel.OrderManager.GetInstrumentOpenClose(leg.Symbol, oi.Account, Math.Abs(leg.Quantity), leg.Side, ref msg);
                if( !string.IsNullOrEmpty( msg ))
                {
                    ret = msg;                    
                }
            }
            return ret;
        }

        /// <summary>
        /// Quantity keeps the signed ratio and the side follows its sign: a ratio of -2 gives Sell
        /// with quantity -2, and a ratio of 0 also gives Sell. Expiration, strike and other option
        /// fields are filled only for option legs.
        /// </summary>
        private IOrderLegInfo CreateLegInfo(ISpreadLeg sleg)
        {
            var oiLeg = new OrderLegInfo
            {
                InstrType = sleg.DataRow.Type.Value,
                Symbol = sleg.DataRow.Symbol.Value,
                UnderlyingSymbol = sleg.DataRow.UnderlyingSymbol.Value,
                Quantity = sleg.Ratio,
                Side = sleg.Ratio > 0 ? Side.Buy : Side.Sell,
            };
            if (InstrumentHelper.IsOption(sleg.DataRow))
            {
                oiLeg.ExpirationDate = sleg.DataRow.Expiration.Value;
                oiLeg.EndTradingLocalTime = sleg.DataRow.EndTradingTime.Value;
                oiLeg.StrikePrice = sleg.DataRow.Strike.Value;
                oiLeg.OptionType = sleg.DataRow.OptType.Value;
                oiLeg.ExpiryType = sleg.DataRow.ExpirType.Value;
                oiLeg.ContractSize = sleg.DataRow.ContractSize.Value;
            }
            return oiLeg;
        }

        /// <summary>
        /// Maps an order leg back to a spread leg on the instrument with that symbol, using the
        /// leg's quantity as the ratio. It returns null when the symbol is empty or no loaded
        /// instrument has that symbol, such as a roll placeholder before a target is picked.
        /// </summary>
        private ISpreadLeg CreateLeg(IOrderLegInfo oli)
        {
            if (string.IsNullOrEmpty(oli.Symbol))
            {
                return null;
            }
            IInstrument inst = m_GAModel.InstrumentsSet.Instruments.BySymbol(oli.Symbol);
            if (inst == null)
            {
                return null;
            }
            int ratio = oli.Quantity;
            return new AnalyzerInterface.Spread.Leg(inst, ratio) { Id = 0 };
        }

        /// <summary>
        /// Builds a neutral candidate leg for a roll list: quantity 1 and side None. Callers set
        /// the real side and quantity once the instrument is chosen.
        /// </summary>
        private IOrderLegInfo CreateLegInfo(IInstrument instr)
        {
            var oiLeg = new OrderLegInfo
            {
                InstrType = instr.Type.Value,
                Symbol = instr.Symbol.Value,
                UnderlyingSymbol = instr.UnderlyingSymbol.Value,
                Quantity = 1,
                Side = Side.None,
            };
            if (InstrumentHelper.IsOption(instr))
            {
                oiLeg.ExpirationDate = instr.Expiration.Value;
                oiLeg.EndTradingLocalTime = instr.EndTradingTime.Value;
                oiLeg.StrikePrice = instr.Strike.Value;
                oiLeg.OptionType = instr.OptType.Value;
                oiLeg.ExpiryType = instr.ExpirType.Value;
                oiLeg.ContractSize = instr.ContractSize.Value;
            }
            return oiLeg;
        }

        /// <summary>
        /// Lists every roll candidate on the ticket's underlying: options from the Big category
        /// filter, flattened across expiration groups and kept only when their contract size equals
        /// the first leg's. The ordering matters to ChooseTargetLegs, which takes the first match.
        /// An empty ticket gives an empty list.
        /// </summary>
        private IEnumerable<IOrderLegInfo> GetRollTargetOptions(IOrderInfo oi)
        {
            var legs = new List<IOrderLegInfo>();

            if (oi.Legs.Count == 0)
            {
                return legs;
            }

            IEnumerable<IInstrument> expirationGroups =
                m_GAModel.InstrumentsSet.Instruments.QueryOptionsInExpirationsGroups(
                    oi.UnderlyingSymbol, new OptionCategoryFilter(ShowOptionCategory.Big))               
                .SelectMany(ExpGroup => ExpGroup);

            int cs = oi.Legs[0].ContractSize;
            // Chained OrderBy calls each sort the whole sequence again, and LINQ's OrderBy is
            // stable, so the last key is the primary one: results run by expiration, then strike
            // within an expiration, then option type within a strike.
            foreach (var target in
                expirationGroups.Where( o => o.ContractSize.Value == cs)
                .OrderBy(o => o.OptType.Value)
                .OrderBy(o => o.Strike.Value)
                .OrderBy(o => o.Expiration.Value)
                )
            {
                var oiLeg = CreateLegInfo(target);
                oiLeg.IsRollTarget = true;
                legs.Add(oiLeg);
            }
            return legs;
        }

        /// <summary>
        /// A weekly source only matches a weekly target. Any other source type matches any target
        /// whose enum value is equal or higher, so the result depends on the declared order of
        /// ExpiryType.
        /// </summary>
        private bool ExpiryTypeRule(ExpiryType srcExpType, ExpiryType tgtExpType)
        {
            if (srcExpType == ExpiryType.Weekly)
            {
                return tgtExpType == srcExpType;
            }
            return tgtExpType >= srcExpType;
        }

        /// <summary>
        /// Picks one target per closing leg. The closing leg has already been inverted, so the
        /// target takes the opposite side and negated quantity: a long position of 2 calls closes
        /// as Sell -2, and its target becomes Buy +2. When no candidate fits, a placeholder leg
        /// with no symbol is added, linked to its source, so the ticket still has one target per
        /// source leg.
        /// </summary>
        private IEnumerable<IOrderLegInfo> ChooseTargetLegs(IOrderInfo oi)
        {
            List<IOrderLegInfo> legs = new List<IOrderLegInfo>();

            if (oi.Legs.Count == 0)
            {
                return legs;
            }

            foreach (var sourceLeg in oi.Legs)
            {
                Side sourceSide = sourceLeg.Side;
                Side newSide = sourceSide.OppositeSide();
                // Because AllTargetOptions is sorted by expiration and then strike, the first
                // match is the nearest later expiration and, within it, the lowest strike at or
                // above the source. For a 100 call with candidates in the next month at 95, 100
                // and 105 and one month later at 100, the next month's 100 is chosen.
                int quantity = -sourceLeg.Quantity;

                // adjust strike price
                var tgtOptLegsFilteredBySrc =
                    oi.AllTargetOptions.Where(
                            targetLeg =>
                                    //  target leg(option) expiration date greater than source leg(option) expiration date
                                    (targetLeg.ExpirationDate.Value > sourceLeg.ExpirationDate.Value) 
                                    // AND the right type of option(PUT or CALL) matches
                                    && targetLeg.OptionType.Value == sourceLeg.OptionType.Value
                                    // AND the contract size matches
                                    && (targetLeg.ContractSize == sourceLeg.ContractSize)
                                    // AND the Strike price is at or above the source strike price
                                    && targetLeg.StrikePrice.Value >= sourceLeg.StrikePrice.Value
                        ).Take(1);

                if( tgtOptLegsFilteredBySrc.Count() == 0 )
                {
                    var oiLeg = new OrderLegInfo
                    {
                        IsRollTarget = true,
                        RollSource = sourceLeg,
                        Side = newSide,
                        Quantity = quantity,
                        InstrType = sourceLeg.InstrType,
                        UnderlyingSymbol = sourceLeg.UnderlyingSymbol,
                    };
                    legs.Add(oiLeg);
                }
                else 
                {
                    // The candidate is cloned before side, quantity and source are set on it. Its
                    // open/close flag is looked up with the signed quantity.
                    var oiLeg = tgtOptLegsFilteredBySrc.First().Clone();
                    oiLeg.IsRollTarget = true;
                    oiLeg.RollSource = sourceLeg;
                    oiLeg.Side = newSide;
                    oiLeg.Quantity = quantity;
                    string msg = null;
                    oiLeg.OpenClose = m_GAModel.OrderManager.GetInstrumentOpenClose(oiLeg.Symbol, oi.Account, quantity, newSide, ref msg);
                    legs.Add(oiLeg);
                }
            }
            return legs;
        }

        /// <summary>
        /// Pairs the closing legs with the target spread's legs by index, stopping at the shorter
        /// list: three closing legs and two target legs give two targets. Only the target's
        /// instruments are used; side and quantity come from the paired closing leg, inverted, and
        /// the target spread's ratios are ignored.
        /// </summary>
        private IEnumerable<IOrderLegInfo> CreateTargetLegs(IOrderInfo oi, ISpread targetSpread)
        {
            List<IOrderLegInfo> legs = new List<IOrderLegInfo>();

            if (oi.Legs.Count == 0)
            {
                return legs;
            }
            for (int n = 0; n < oi.Legs.Count && n < targetSpread.Legs.Count; ++n)
            {
                var oiLeg = CreateLegInfo(targetSpread.Legs[n].DataRow);
                oiLeg.IsRollTarget = true;
                oiLeg.RollSource = oi.Legs[n];
                oiLeg.Side = oi.Legs[n].Side.OppositeSide();
                oiLeg.Quantity = -oi.Legs[n].Quantity;
                string msg = null;
                oiLeg.OpenClose = m_GAModel.OrderManager.GetInstrumentOpenClose(oiLeg.Symbol, oi.Account, Math.Abs(oiLeg.Quantity), oiLeg.Side, ref msg);
                legs.Add(oiLeg);
            }
            return legs;
        }

        /// <summary>
        /// Fills the panel's choice lists for the asset kind: accounts filtered by type, durations,
        /// order types, routes, and, when the matching preferences exist, quantity step, price step
        /// and the confirmation flag. Equity tickets also filter accounts by the EquityOption type.
        /// Unknown kind leaves the lists as they were. When the ticket is a Replace, the order-type
        /// list is cut to MKT plus the order's current type.
        /// </summary>
        private void InitOrderControlSettings(IOrderSettings settings, IOrderInfo oi, AssetType kind)
        {
            if (settings == null)
            {
                return;
            }
            if (m_GAModel.OrderManager != null)
            {
                switch (kind)
                {
                    case AssetType.EquityOption:
                        settings.Accounts = new BindingList<AccountData>(
                            m_GAModel.OrderManager.Accounts.Where(ad => ad.Type == InstrumentType.EquityOption).ToList()
                        );
                        settings.Durations = new BindingList<DurationTag>(
                            Constants.OptionDurations.ToList());
                        settings.OrderTypes = new BindingList<OrderTypeTag>(Constants.OptionOrderTypes.ToList());
                        settings.Routes = m_GAModel.OrderManager.OptionRoutes;
                        if (m_GAModel.OrderManager.OptionPreferences != null)
                        {
                            settings.QuantityIncrement = (int)
                                m_GAModel.OrderManager.OptionPreferences.QuantityInc;
                            // Option and option-spread price steps go through
                            // CommonFunctions.GetPriceIncrement with the preference value;
                            // equities pass 1 and futures use their preference directly.
                            settings.PriceInc = CommonFunctions.GetPriceIncrement(oi, m_GAModel.OrderManager.OptionPreferences.PriceInc);
                            settings.ShowConfirmation = m_GAModel.OrderManager.OptionPreferences.ShowConfirmation;
                        }
                        break;
                    case AssetType.EquityOptionSpread:
                        settings.Accounts = new BindingList<AccountData>(
                            m_GAModel.OrderManager.Accounts.Where(ad => ad.Type == InstrumentType.EquityOption).ToList()
                        );
                        settings.Durations = new BindingList<DurationTag>(
                            Constants.SpreadDurations.ToList());
                        settings.OrderTypes = new BindingList<OrderTypeTag>(Constants.SpreadOrderTypes.ToList());
                        settings.Routes = m_GAModel.OrderManager.SpreadRoutes;
                        if (m_GAModel.OrderManager.OptionPreferences != null)
                        {
                            settings.QuantityIncrement = (int)
                                m_GAModel.OrderManager.OptionPreferences.QuantityInc;
                            settings.PriceInc = CommonFunctions.GetPriceIncrement(oi, m_GAModel.OrderManager.OptionPreferences.PriceInc);
                            settings.ShowConfirmation = m_GAModel.OrderManager.OptionPreferences.ShowConfirmation;
                        }
                        break;
                    case AssetType.Equity:
                        settings.Accounts = new BindingList<AccountData>(
                            m_GAModel.OrderManager.Accounts.Where(ad => ad.Type == InstrumentType.EquityOption).ToList()
                        );
                        settings.Durations = new BindingList<DurationTag>(
                            Constants.EquityDurations.ToList());
                        settings.OrderTypes = new BindingList<OrderTypeTag>(Constants.EquityOrderTypes.ToList());
                        settings.Routes = m_GAModel.OrderManager.EquityRoutes;
                        if (m_GAModel.OrderManager.EquityPreferences != null)
                        {
                            settings.QuantityIncrement = (int)
                                m_GAModel.OrderManager.EquityPreferences.QuantityInc;
                            settings.PriceInc = CommonFunctions.GetPriceIncrement(oi, 1);
                            settings.ShowConfirmation = m_GAModel.OrderManager.EquityPreferences.ShowConfirmation;
                        }
                        break;
                    case AssetType.Future:
                        settings.Accounts = new BindingList<AccountData>(
                            m_GAModel.OrderManager.Accounts.Where(ad => ad.Type == InstrumentType.Future).ToList()
                        );
                        settings.Durations = new BindingList<DurationTag>(
                            Constants.FuturesDurations.ToList());
                        settings.OrderTypes = new BindingList<OrderTypeTag>(Constants.FuturesOrderTypes.ToList());
                        settings.Routes = m_GAModel.OrderManager.FutureRoutes;
                        if (m_GAModel.OrderManager.FuturePreferences != null)
                        {
                            settings.QuantityIncrement = (int)
                                m_GAModel.OrderManager.FuturePreferences.QuantityInc;
                            settings.PriceInc = m_GAModel.OrderManager.FuturePreferences.PriceInc;
                            settings.ShowConfirmation = m_GAModel.OrderManager.FuturePreferences.ShowConfirmation;
                        }
                        break;
                }
            }

            if (oi.PositionAction == PositionActionType.Replace)
            {
                // state specific combo box lists here
                settings.OrderTypes.Clear();
                settings.OrderTypes.Add(new AnalyzerInterface.OrderTypeTag("MKT"));
                if (oi.OrderType != "MKT")
                {                    
                    settings.OrderTypes.Add(new AnalyzerInterface.OrderTypeTag(oi.OrderType));
                }
            }
        }

        /// <summary>
        /// Overwrites the ticket's order type, duration and route with the preferences of its kind,
        /// replacing the LMT default from CreateOrderInfo. Equities outside the regular session use
        /// the Outside values. A single option also gets Last from its instrument, replacing any
        /// Last set by the caller. The settings argument is not read here.
        /// </summary>
        private void SetDefaultsForOrder(IOrderSettings settings, IOrderInfo oi, AssetType kind)
        {
            if (m_GAModel.OrderManager != null)
            {
                switch (kind)
                {
                    case AssetType.Equity:
                        if (m_GAModel.OrderManager.EquityPreferences != null)
                        {
                            if (!m_GAModel.OrderManager.EquityPreferences.IsRegularSession)
                            {
                                oi.OrderType = m_GAModel.OrderManager.EquityPreferences.OutsideOrderType;
                                oi.Duration = m_GAModel.OrderManager.EquityPreferences.OutsideDuration;
                                oi.Route = m_GAModel.OrderManager.EquityPreferences.OutsideRoute;
                            }
                            else
                            {
                                oi.OrderType = m_GAModel.OrderManager.EquityPreferences.OrderType;
                                oi.Duration = m_GAModel.OrderManager.EquityPreferences.Duration;
                                oi.Route = m_GAModel.OrderManager.EquityPreferences.Route;
                            }
                        }
                        break;

                    case AssetType.EquityOption:
                        if (m_GAModel.OrderManager.OptionPreferences != null)
                        {
                            oi.OrderType = m_GAModel.OrderManager.OptionPreferences.OrderType;
                            oi.Duration = m_GAModel.OrderManager.OptionPreferences.Duration;
                            oi.Route = m_GAModel.OrderManager.OptionPreferences.Route;
                            IInstrument inst = m_GAModel.InstrumentsSet.Instruments.BySymbol(
                                oi.Legs.Select(m => m.Symbol).FirstOrDefault()
                                );
                            if (inst != null)
                            {
                                oi.Last = !inst.Last.Empty ? inst.Last.Value : 0;
                                // An empty or zero last price falls back to the bid/ask midpoint:
                                // with bid 1.20 and ask 1.30, Last becomes 1.25.
                                oi.Last = Math.Abs(oi.Last - 0.0) < double.Epsilon ? (inst.Ask.Value + inst.Bid.Value) / 2 : oi.Last;
                            }
                        }
                        break;
                    case AssetType.Future:
                        if (m_GAModel.OrderManager.FuturePreferences != null)
                        {
                            oi.OrderType = m_GAModel.OrderManager.FuturePreferences.OrderType;
                            oi.Duration = m_GAModel.OrderManager.FuturePreferences.Duration;
                            oi.Route = m_GAModel.OrderManager.FuturePreferences.Route;
                        }
                        break;
                    case AssetType.EquityOptionSpread:
                        if (m_GAModel.OrderManager.OptionPreferences != null)
                        {
                            oi.OrderType = m_GAModel.OrderManager.OptionPreferences.OrderType;
                            oi.Duration = m_GAModel.OrderManager.OptionPreferences.Duration;
                            oi.Route = m_GAModel.OrderManager.OptionPreferences.Route;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the panel only when InitOrderEntryForm accepted the ticket.
        /// </summary>
        private void ShowOrderEntryForm(IOrderInfo oi)
        {
            if (InitOrderEntryForm(oi))
            {
                // Showing the panel is posted through BeginInvoke, so it runs after the current
                // message handling finishes, while focus and the data-update stop happen right
                // away.
                _orderForm.SetHeight();
                ((Form)_parentForm).BeginInvoke(new Action(ShowOrderForm));
                _orderForm.OrderControl.Focus();
                _orderForm.OrderControl.ViewModel.DataModel.GeneratedInfo.StopDataUpdate();
                // When the search filter is marked as default, it is serialized into the settings
                // row so that CreateOrderEntryForm restores it on the next start.
                if( _orderForm.OrderControl.ViewModel.DataModel.SymbolSearchControl.OptionsFilterSettings.SetAsDefault )
                {
                    MemoryStream memStream = new MemoryStream();
                    if( _orderForm.OrderControl.ViewModel.DataModel.SymbolSearchControl.OptionsFilterSettings.ToStream(memStream))
                    {
                        var settings = memStream.GetBuffer();
                        m_GAModel.GetSettings().Settings[0].OptionSearchFilter = settings;
                    }
                }
            }
        }

        /// <summary>
        /// The dialog is modal; ShowDialog returns only after it closes. Placing from the dialog
        /// runs OnExerciseOrder, which hides it on success.
        /// </summary>
        private void ShowExerciseConfirmForm(IOrderInfo oi)
        {
            if (InitExerciseForm(oi))
            {
                // initialization
                _exerciseConfirmDialog.InitForm(oi);
                _exerciseConfirmDialog.SetData();
                
                _exerciseConfirmDialog.ShowDialog(_parentForm);
            }
        }

        // The order entry bar is created only once when the program starts
        private void CreateOrderEntryForm()
        {
            // Gives the panel a new symbol search control backed by the engine and restores a
            // saved option filter when the settings row holds one.
            PTAControls.Controls.SymbolSearchControl.SymbolSearchControl symSearch = new PTAControls.Controls.SymbolSearchControl.SymbolSearchControl();

            symSearch.SearchProvider = m_GAModel.Engine.SymbolSearchProvider;

            if (m_GAModel.GetSettings().Settings[0].IsOptionSearchFilterNull() == false )
            {
                MemoryStream memoryStream = new MemoryStream(m_GAModel.GetSettings().Settings[0].OptionSearchFilter);
                symSearch.OptionsFilterSettings.FromStream(memoryStream);
            }
            _orderForm.OrderControl.ViewModel.DataModel.SymbolSearchControl = symSearch;
            _orderForm.OrderControl.ViewModel.DataModel.GeneratedInfo.InstrumentProvider = m_GAModel.Engine;
            // From here on the panel's place, clear and validate requests are all handled by this
            // helper.
            _orderForm.OrderControl.ViewModel.DataModel.PlaceOrder += OrderBarPlaceOrder;
            _orderForm.OrderControl.ViewModel.DataModel.ClearOrder += OrderBarClearOrder;
            _orderForm.OrderControl.ViewModel.DataModel.ValidateOrder += DataModelValidateOrder;           
            _orderForm.OrderControl.ViewModel.DataModel.GeneratedInfo.OrderMarketDataProvider = new OrderMarketDataProvider(m_GAModel.InstrumentsSet);
        }

        // The exercise confirmation form is created once as hidden
        private void CreateExerciseConfirmForm()
        {
            // The one dialog is reused for every exercise; InitExerciseForm resets its OrderInfo
            // each time.
            _exerciseConfirmDialog = new OrderEntryControls.ExerciseConfirmDialog();
            _exerciseConfirmDialog.PlaceOrder += OnExerciseOrder;            
        }

        /// <summary>
        /// Loads a ticket into the panel and returns false only when there is no order manager. The
        /// asset kind decides the lists and defaults: a multi-leg ticket is Future when its first
        /// leg is a future and EquityOptionSpread otherwise (so stock-and-option combinations count
        /// as spreads); a single leg is EquityOption, Equity or Future; an empty ticket stays
        /// Unknown.
        /// </summary>
        private bool InitOrderEntryForm(IOrderInfo oi)
        {
            if (m_GAModel.OrderManager == null)
            {
                return false;
            }

            AssetType kind = AssetType.Unknown;
            if (oi.Legs.Count != 0)
            {
                if( !oi.IsSingleLeg )
                {
                    if (InstrumentHelper.IsFuture(oi.Legs[0].InstrType))
                    {
                        kind = AssetType.Future;
                    }                             
                    else
                    {
                        kind = AssetType.EquityOptionSpread;
                    }
                }
                else
                {
                    if (oi.Legs[0].IsOption)
                    {
                        kind = AssetType.EquityOption;
                    }
                    else if( InstrumentHelper.IsStockOrIndex(oi.Legs[0].InstrType) )
                    {
                        kind = AssetType.Equity;
                    }
                    else if (InstrumentHelper.IsFuture(oi.Legs[0].InstrType))
                    {
                        kind = AssetType.Future;
                    }                    
                }              
            }          
            InitOrderControlSettings(_orderForm.OrderControl.ViewModel.DataModel.OrderSettings, oi, kind);
            // Replace, Duplicate and Opposite tickets already carry the original order's type,
            // duration and route from the event args, so the preference defaults are applied only
            // to other tickets.
            if (oi.PositionAction != PositionActionType.Replace 
                && oi.PositionAction != PositionActionType.Duplicate
                && oi.PositionAction != PositionActionType.Opposite)
            {
                SetDefaultsForOrder(_orderForm.OrderControl.ViewModel.DataModel.OrderSettings, oi, kind);
            }
            _orderForm.OrderControl.ViewModel.DataModel.GeneratedInfo.PositionOpenCloseProvider = m_GAModel.OrderManager;
            _orderForm.OrderControl.ViewModel.DataModel.GeneratedInfo.UseMidPrice = m_GAModel.UseMidPrice;

            IOrderSettings os = _orderForm.OrderControl.ViewModel.DataModel.OrderSettings;
            // A route the current list does not offer is replaced by the intelligent route.
            if( os != null && !os.Routes.Contains( oi.Route ) )
            {
                oi.Route = Resources.Intelligent;
            }
            // The leg-list handler moves from the old ticket to the new one, so edits to a ticket
            // no longer on the panel do not resize it.
            if (_orderForm.OrderControl.ViewModel.DataModel.OrderInfo != null)
            {
                _orderForm.OrderControl.ViewModel.DataModel.OrderInfo.Legs.ListChanged -= Legs_ListChanged;
            }
            _orderForm.OrderControl.ViewModel.DataModel.OrderInfo = oi;
            _orderForm.OrderControl.ViewModel.DataModel.OrderInfo.Legs.ListChanged += Legs_ListChanged;
            return true;
        }

        /// <summary>
        /// Resizes the panel when legs are added or removed.
        /// </summary>
        private void Legs_ListChanged(object sender, ListChangedEventArgs e)
        {
            _orderForm.SetHeight();
        }

        private void ClearOrderEntryForm()
        {
            _orderForm.OrderControl.ViewModel.DataModel.Clear();
        }

        /// <summary>
        /// The account falls back to the current equities account before the order manager check,
        /// so it is set even when false is returned. Duration and route come from the option
        /// preferences, and Last uses the same last-or-midpoint rule as SetDefaultsForOrder.
        /// </summary>
        private bool InitExerciseForm(IOrderInfo oi)
        {
            // set the account to the default account
            
            if( string.IsNullOrEmpty( oi.Account) )
            {
                oi.Account = m_GAModel.CurrentEquitiesAccount;
            }
            
            if (m_GAModel.OrderManager == null)
            {
                return false;
            }
          
            oi.Duration = m_GAModel.OrderManager.OptionPreferences.Duration;
            oi.Route = m_GAModel.OrderManager.OptionPreferences.Route;           
            IInstrument inst = m_GAModel.InstrumentsSet.Instruments.BySymbol(
                oi.Legs.Select(m => m.Symbol).FirstOrDefault()
                );
            if (inst != null)
            {
                oi.Last = !inst.Last.Empty ? inst.Last.Value : 0;
                oi.Last = Math.Abs(oi.Last - 0.0) < double.Epsilon ? (inst.Ask.Value + inst.Bid.Value) / 2 : oi.Last;
            }
            _exerciseConfirmDialog.OrderInfo = oi;
            
            return true;
        }

        /// <summary>
        /// Sends the confirmed exercise. An exception is turned into the error text, so both
        /// failure kinds show the same message box and leave the dialog open; only a send with no
        /// error text hides it.
        /// </summary>
        private void OnExerciseOrder(object sender, IOrderInfo oi)
        {
            if (m_GAModel.OrderManager == null || oi == null )
            {
                return;
            }
            string err;
            try
            {
                m_GAModel.OrderManager.InitOrder(oi);
                LogHelper.For(this).InfoFormat("Sending Order:\n\r{0}", oi.ToString());
                m_GAModel.OrderManager.SendOrder(out err);
            }
            catch (Exception ex)
            {
                err = ex.Message;
                LogHelper.For(this).Error("Exception Placing Exercise Order", ex);
            }
            if (!string.IsNullOrEmpty(err))
            {
                LogHelper.For(this).ErrorFormat("Error Placing Exercise Order: {0}", err);
                XtraMessageBox.Show(_parentForm, err, Resources.Validation, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            _exerciseConfirmDialog.Hide();
        }

        /// <summary>
        /// Runs when the panel validates an order and stops it by setting Cancel. InitOrder is
        /// called first because the next-session and user-settings checks read the loaded order. An
        /// exception here is only logged and does not cancel the order.
        /// </summary>
        private void DataModelValidateOrder(object sender, OnValidateEventArgs eventArgs)
        {
            IOrderInfo oi = eventArgs.OrderInfo;
          
            // order checking/validation is handled by the OX provider here
            if (m_GAModel.OrderManager == null || oi == null)
            {
                return;
            }
            try
            {
                m_GAModel.OrderManager.InitOrder(oi);
                // If the user answers No to carrying the order into the next session, the send is
                // cancelled.
                if (m_GAModel.OrderManager.IsOrderForNextSesson())
                {
                    string quesMsg =
                        "You are placing a GTC/GTD order outside of the regular session. Click Yes if you want to make the order available for the next regular session.";
                    LogHelper.For(this).Info(quesMsg);
                    if (XtraMessageBox.Show(quesMsg, "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Information ) == System.Windows.Forms.DialogResult.No)
                    {
                        eventArgs.Cancel = true;
                        return;
                    }
                }
                string errorMessage;
                if (!m_GAModel.OrderManager.ValidateUserSettings(out errorMessage))
                {
                    // The error text holds several prompts split by the section sign. Each
                    // non-empty piece is asked as a Yes/No question; the first No cancels, and if
                    // every answer is Yes the order goes on. Text of A§B§ gives two prompts.
                    var msgs = errorMessage.Split('§');
                    foreach (var msg in msgs)
                    {
                        if (!string.IsNullOrEmpty(msg))
                        {
                            LogHelper.For(this).Info(msg);
                            if (XtraMessageBox.Show(msg, "TradeStation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            {
                                LogHelper.For(this).Info("User Answered NO - Send Order Cancelled");
                                eventArgs.Cancel = true;
                                return;
                            }
                        }
                    }
                }
            }
            catch( Exception ex )
            {
                LogHelper.For(this).Error("Exception while Validating Order", ex );
            }
        }

        /// <summary>
        /// A floating panel is left as it is; only a docked panel is hidden, inside a dock manager
        /// update.
        /// </summary>
        public void HideOrderForm()
        {
            if( _orderForm.Dock == DevExpress.XtraBars.Docking.DockingStyle.Float )
            {
                return;
            }
            _orderForm.DockManager.BeginUpdate();
            _orderForm.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
            _orderForm.HideImmediately();
            _orderForm.DockManager.EndUpdate();
        }

        /// <summary>
        /// Shown even when floating, unlike HideOrderForm.
        /// </summary>
        public void ShowOrderForm()
        {           
            _orderForm.DockManager.BeginUpdate();
            _orderForm.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Visible;      
            _orderForm.Show();
            _orderForm.DockManager.EndUpdate();
        }

        /// <summary>
        /// Clearing from the panel only hides it; the panel's own Clear is not called here.
        /// </summary>
        private void OrderBarClearOrder(object sender, IOrderInfo oi)
        {
            HideOrderForm();
        }

        /// <summary>
        /// Replace tickets go to ReplaceOrder without InitOrder or SendOrder, and the panel is
        /// cleared and hidden with no error check. Other tickets are initialized and sent; on any
        /// error the ticket stays on the panel for correction, and only a clean send clears and
        /// hides it.
        /// </summary>
        private void OrderBarPlaceOrder(object sender, IOrderInfo oi)
        {
            if (oi.PositionAction == PositionActionType.Replace)
            {
                OrderBarReplaceOrder(sender, oi);
                ClearOrderEntryForm();
                HideOrderForm();
                return;
            }
                
            // data validation occurs in ox provider
            if (m_GAModel.OrderManager == null || oi == null)
            {
                return;
            }
            string err;
            try
            {
                m_GAModel.OrderManager.InitOrder(oi);
                LogHelper.For(this).InfoFormat("Sending Order:\n\r{0}", oi.ToString());
                m_GAModel.OrderManager.SendOrder(out err);
            }
            catch (Exception ex)
            {
                err = ex.Message;
                LogHelper.For(this).Error("Exception Placing Order", ex);
            }
            if (!string.IsNullOrEmpty(err))
            {
                LogHelper.For(this).ErrorFormat("Error Placing Order: {0}", err);
                XtraMessageBox.Show(_parentForm, err, Resources.Validation, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            _orderForm.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
            ClearOrderEntryForm();
            HideOrderForm();
        }

        /// <summary>
        /// Maps the order type onto ReplaceOrder's optional arguments: MKT sets only the market
        /// flag, LMT the limit price, STP the stop price, STL both. Any other type sends neither
        /// price with the market flag false. The quantity and activation fields are always passed.
        /// </summary>
        private void OrderBarReplaceOrder(object sender, IOrderInfo oi)
        {
           
            double? orderPrice = null, stopPrice = null;
            bool? isMarketOrder = false;
            switch (oi.OrderType)
            {
                case "MKT":
                    isMarketOrder = true;
                    break;
                case "LMT":
                    orderPrice = oi.LimitPrice;
                    break;
                case "STL":
                    orderPrice = oi.LimitPrice;
                    stopPrice = oi.StopPrice;
                    break;
                case "STP":
                    stopPrice = oi.StopPrice;
                    break;
            }
            int? orderQuantity = oi.Quantity;
            m_GAModel.OrderManager.ReplaceOrder(oi.OrderId, isMarketOrder, orderQuantity, orderPrice, stopPrice, oi.ActivationCondition, oi.ActivationTime, oi.ActivationEndTime);
        }
       
        /// <summary>
        /// ShowAlias is true when at least one account has AC_ShowAlias set.
        /// </summary>
        private void OnAliasSettingChanged(object sender, EventArgs args)
        {
            if( _orderForm == null )
            {
                return;
            }
            IOrderSettings currSettings = _orderForm.OrderControl.ViewModel.DataModel.OrderSettings;
            if (currSettings != null)
            {
                bool bShowAlias = m_GAModel.OrderManager.DataSet.Accounts.Where(m => m.AC_ShowAlias == true).Any();
                currSettings.ShowAlias = bShowAlias;                    
            }
        }

        /// <summary>
        /// Loads an existing order onto the bar for changes. All order fields come from the event
        /// args, and Replace makes InitOrderEntryForm skip defaults and narrow the order types, and
        /// makes OrderBarPlaceOrder call ReplaceOrder with OrderId. No delayed-data check is made
        /// on this path.
        /// </summary>
        public void OnCustomizeOrder(object sender, CancelReplaceEventArg e)
        {
            try
            {
                LogHelper.For(this).InfoFormat("User Requested to Replace Order");
                IOrderInfo dlginfo = FormatSpreadOrder(e.Spread);
                dlginfo.PositionAction = PositionActionType.Replace;
                dlginfo.OrderId = e.OrderId;
                dlginfo.OrderType = e.OrderType;
                dlginfo.Account = e.Account;
                dlginfo.LimitPrice = e.Limit;
                dlginfo.PricePinned = true;
                dlginfo.StopPrice = e.Stop;
                dlginfo.Route = e.Route;
                dlginfo.Duration = e.Duration;
                dlginfo.ActivationTime = e.ActivationTime;
                dlginfo.ActivationEndTime = e.ActivationEndTime;
                dlginfo.ActivationCondition = e.ActivationCondition;
                SetOpenClose(dlginfo);
                ShowOrderEntryForm(dlginfo);

            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception Formatting Replace Order", ex);
                XtraMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same as OnCustomizeOrder, but without an order id and marked Duplicate, so placing it
        /// sends a new order.
        /// </summary>
        public void OnCreateDuplicate(object sender,  CancelReplaceEventArg e)
        {
           
            try
            {
                LogHelper.For(this).InfoFormat("User Requested to Create Duplicate Order");
                IOrderInfo dlginfo = FormatSpreadOrder(e.Spread);
                dlginfo.PositionAction = PositionActionType.Duplicate;
                dlginfo.OrderType = e.OrderType;
                dlginfo.Account = e.Account;
                dlginfo.LimitPrice = e.Limit;
                dlginfo.PricePinned = true;
                dlginfo.StopPrice = e.Stop;
                dlginfo.Route = e.Route;
                dlginfo.Duration = e.Duration;
                dlginfo.ActivationTime = e.ActivationTime;
                dlginfo.ActivationEndTime = e.ActivationEndTime;
                dlginfo.ActivationCondition = e.ActivationCondition;
                SetOpenClose(dlginfo);
                ShowOrderEntryForm(dlginfo);
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception Formatting Duplicate Order", ex);
                XtraMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The spread is inverted before the ticket is built, so each leg takes the other side.
        /// Unlike the duplicate path, the price is not pinned.
        /// </summary>
        public void OnCreateOpposite(object sender, CancelReplaceEventArg e)
        {
            try
            {
                LogHelper.For(this).InfoFormat("User Requested to Create Duplicate Order");
                SpreadHelper.Invert(e.Spread);
                IOrderInfo dlginfo = FormatSpreadOrder(e.Spread);
                dlginfo.PositionAction = PositionActionType.Opposite;
                dlginfo.OrderType = e.OrderType;
                dlginfo.Account = e.Account;
                dlginfo.LimitPrice = e.Limit;
                dlginfo.StopPrice = e.Stop;
                dlginfo.Route = e.Route;
                dlginfo.Duration = e.Duration;
                dlginfo.ActivationTime = e.ActivationTime;
                dlginfo.ActivationEndTime = e.ActivationEndTime;
                dlginfo.ActivationCondition = e.ActivationCondition;
                SetOpenClose(dlginfo);
                ShowOrderEntryForm(dlginfo);
            }
            catch (Exception ex)
            {
                LogHelper.For(this).Error("Exception Formatting Duplicate Order", ex);
                XtraMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // defaults
        enum QuantityRoundEnum
        {
            /// <summary>
            /// These values are compared with the equity preference's QuantityRound integer in
            /// GetDefaultQuantity.
            /// </summary>
            DowntoNearestEvenLot = 0, UptoNearestEvenLot = 1, NearestEvenLot = 2
        }

        /// <summary>
        /// Compared as integers with the preference's QuantityType; other values leave the default
        /// quantity at 1.
        /// </summary>
        enum QuantityTypeEnum
        {
            Quantity = 35, QuantityInDollar = 36
        }

        /// <summary>
        /// Snapshot of the defaults used for tooltips and menu texts. Fields stay null, 0 or false
        /// when the spread is empty or the matching preferences are missing.
        /// </summary>
        public struct OrderDefaults
        {
            public string OrderType;
            public string Duration;
            public string Route;
            public int Quantity;
            public bool ShowConfirmation;
            public bool QuickTradeMode;
            public bool UseMid;
        }

        /// <summary>
        /// After SpreadHelper.AdjustQuantityToUnit, each ratio is multiplied by the default
        /// quantity: ratios 1 and -2 with a default of 3 become 3 and -6. A default of 0, possible
        /// in dollar mode, zeroes every ratio.
        /// </summary>
        public void SetDefaultQuantity(ISpread s)
        {
            SpreadHelper.AdjustQuantityToUnit(s);
            int unit = GetDefaultQuantity(s);
            foreach (var leg in s.Legs)
            {
                leg.Ratio *= unit;
            }
        }

        /// <summary>
        /// An option leg anywhere in the spread selects option preferences before the single-stock
        /// and single-future checks. Other spreads, such as several stocks, get only quantity,
        /// quick-trade mode and the mid-price flag.
        /// </summary>
        public OrderDefaults GetDefaultsForOrder(ISpread s)
        {
            OrderDefaults ret = new OrderDefaults();

            if (s.Legs.Count == 0)
            {
                return ret;
            }
            ret.Quantity = GetDefaultQuantity(s);
            ret.QuickTradeMode = m_GAModel.GetSettings().Settings[0].QuickTradingMode;
            ret.UseMid = m_GAModel.UseMidPrice;

            if (SpreadHelper.HasOptionLeg(s))
            {
                if (m_GAModel.OrderManager.OptionPreferences != null)
                {
                    ret.OrderType = m_GAModel.OrderManager.OptionPreferences.OrderType;
                    ret.Duration = m_GAModel.OrderManager.OptionPreferences.Duration;
                    ret.Route = m_GAModel.OrderManager.OptionPreferences.Route;
                    ret.ShowConfirmation = m_GAModel.OrderManager.OptionPreferences.ShowConfirmation;
                }
            }
            else if (SpreadHelper.IsSingleStock(s))
            {
                if (m_GAModel.OrderManager.EquityPreferences != null)
                {
                    if (!m_GAModel.OrderManager.EquityPreferences.IsRegularSession)
                    {
                        ret.OrderType = m_GAModel.OrderManager.EquityPreferences.OutsideOrderType;
                        ret.Duration = m_GAModel.OrderManager.EquityPreferences.OutsideDuration;
                        ret.Route = m_GAModel.OrderManager.EquityPreferences.OutsideRoute;
                    }
                    else
                    {
                        ret.OrderType = m_GAModel.OrderManager.EquityPreferences.OrderType;
                        ret.Duration = m_GAModel.OrderManager.EquityPreferences.Duration;
                        ret.Route = m_GAModel.OrderManager.EquityPreferences.Route;
                    }
                    ret.ShowConfirmation = m_GAModel.OrderManager.EquityPreferences.ShowConfirmation;
                }
            }
            else if (SpreadHelper.IsSingleFuture(s))
            {
                if (m_GAModel.OrderManager.FuturePreferences != null)
                {
                    ret.OrderType = m_GAModel.OrderManager.FuturePreferences.OrderType;
                    ret.Duration = m_GAModel.OrderManager.FuturePreferences.Duration;
                    ret.Route = m_GAModel.OrderManager.FuturePreferences.Route;
                    ret.ShowConfirmation = m_GAModel.OrderManager.FuturePreferences.ShowConfirmation;
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns 1 unless both equity and option preferences exist and the spread has legs.
        /// Options use the option preference quantity. A single stock uses either a fixed quantity
        /// or a dollar amount divided by the price and rounded to a 100-share lot. A single future
        /// uses its fixed quantity when its preferences exist. Every other case stays at 1.
        /// </summary>
        public int GetDefaultQuantity(ISpread spread)
        {
            int ret = 1;
            // Both equity and option preferences must be present before any preference is read.
            // Future preferences are checked in the future branch.
            if (m_GAModel.OrderManager.EquityPreferences == null ||
                m_GAModel.OrderManager.OptionPreferences == null ||
                spread.Legs.Count <= 0 )
            {
                return ret;
            }
            Preferences pref;
            if( SpreadHelper.HasOptionLeg(spread) )
            {
                pref = m_GAModel.OrderManager.OptionPreferences;
                ret = (int)m_GAModel.OrderManager.OptionPreferences.Quantity;
            }
            else if( SpreadHelper.IsSingleStock(spread) )
            {
                pref = m_GAModel.OrderManager.EquityPreferences;
                if (pref.QuantityType == (int)QuantityTypeEnum.Quantity)
                {
                    ret = (int)pref.Quantity;
                }
                else if (pref.QuantityType == (int)QuantityTypeEnum.QuantityInDollar)
                {
                    int qty = pref.QuantityInDollar;
                    int qtyRound = pref.QuantityRound;
                    IInstrument leg1 = spread.Legs[0].DataRow;
                    // A buy ratio prices at the ask, a sell at the bid; a zero price is replaced
                    // by 1 so the division below cannot be by zero.
                    double ap = spread.Legs[0].Ratio > 0 ? leg1.Ask.Value : leg1.Bid.Value;
                    if (ap == 0)
                    {
                        ap = 1;
                    }
                    // Worked example: 10000 dollars at an ask of 37.5 gives 266.67 shares, which
                    // rounds down to 200, up to 300 and to nearest 300. Math.Round rounds halves
                    // to even, so 250 shares gives 2.5, then 2, then 200.
                    double calQty = qty / ap;
                    switch (qtyRound)
                    {
                        case (int)QuantityRoundEnum.DowntoNearestEvenLot:
                            ret = (int)Math.Floor(calQty / 100) * 100;
                            break;
                        case (int)QuantityRoundEnum.UptoNearestEvenLot:
                            ret = (int)Math.Ceiling(calQty / 100) * 100;
                            break;
                        case (int)QuantityRoundEnum.NearestEvenLot:
                            ret = (int)Math.Round(calQty / 100) * 100;
                            break;
                        default:
                            // An unknown rounding mode gives a quantity of 0.
                            ret = 0;
                            break;
                    }
                }
            }
            else if (SpreadHelper.IsSingleFuture(spread))
            {
                pref = m_GAModel.OrderManager.FuturePreferences;
                if (pref != null && pref.QuantityType == (int)QuantityTypeEnum.Quantity)
                {
                    ret = (int)pref.Quantity;
                }
            }

            return ret;
        }

        // string representation of the order price that would be used if the spread was dropped on the order bar.  It used the default settings only
        //   NO Order Bar of QTM check - that's done in the caunlling routines

        // formats the order type and the price
        //   for QuickTrade display
        string GetOrderPriceString(string OrderType, ISpread s, bool bUseMidPrice )
        {
            // Works on s.AsSingle(). MKT shows only its label, LMT and STP show one price with the
            // label, and STL shows the same quote twice because both its prices come from it. Any
            // other type gives an empty string.
            s = s.AsSingle();
            string ret = "";
            string dispOrderType = OrderTypeTag.GetDisplay(OrderType);
            switch (OrderType)
            {
                case "MKT":
                    ret = dispOrderType;
                    break;
                case "LMT":
                    ret = string.Format("{0} {1}", GetPriceString(s, bUseMidPrice), dispOrderType);
                    break;
                case "STP":
                    ret = string.Format("{0} {1}", GetPriceString(s, bUseMidPrice), dispOrderType);
                    break;
                case "STL":
                    ret = string.Format("{0}/{1} {2}", GetPriceString(s, bUseMidPrice), GetPriceString(s, bUseMidPrice), dispOrderType);
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Without mid pricing the ask is used; with it, the bid/ask average: bid 1.10 and ask 1.30
        /// give 1.20. double.MinValue stands for a missing quote and is checked by GetPriceString.
        /// </summary>
        double GetOrderPrice(ISpread s, bool bUseMid)
        {
            if (!bUseMid)
            {
                double? ask = SpreadHelper.GetAsk(s);
                return ask == null ? double.MinValue : (double)ask;
            }
            else
            {
                double? bid = SpreadHelper.GetBid(s);
                double? ask = SpreadHelper.GetAsk(s);
                if (bid == null || ask == null)
                {
                    return double.MinValue;
                }
                else
                {
                    return ((double)bid + (double)ask) / 2;
                }
            }
                
        }
        // Order Price for a single spread
        // use Asking Price or Average of Bid/Ask
        string GetPriceString(ISpread s, bool bUseMid)
        {
            // A missing quote yields an empty price instead of a number.
            double orderPrice = GetOrderPrice(s, bUseMid);
            if (orderPrice == double.MinValue)
            {
                return "";
            }

            // Single-leg prices drop their sign before formatting, while spread prices keep it.
            if (s.Legs.Count < 2)
            {
                orderPrice = Math.Abs(orderPrice);
            }
            return FormattersFactory.GetPriceFormatterCR(s).FormatPrice(orderPrice);
        }

        /// <summary>
        /// Returns true only after filling the tooltip. It handles spread clicks, roll requests and
        /// real positions; any other event type, or a side that is neither buy nor sell, returns
        /// false. Ctrl changes the text only where it changes the action: with quick-trade mode
        /// off, Ctrl sends a clicked spread to the bar, and with it on, Ctrl sends to market. A
        /// warning icon marks sends without confirmation.
        /// </summary>
        bool IActionTextProvider.ConfigureToolTip(KeysEventArg e, ToolTipControlInfo info)
        {
            Keys modifiers = e.ModifierKeys;

            // bShortTips is the inverse of the LongTips setting: true selects the short tip texts
            // below and false selects the detailed ones with quantity and price.
            bool bShortTips = !m_GAModel.GetSettings().Settings[0].LongTips;
           
            if (e is SpreadClickEventArgs)
            {
                SpreadClickEventArgs sp = (SpreadClickEventArgs)e;
                PositionSendOrderHelper.OrderDefaults od = GetDefaultsForOrder(sp.Spread);

                string buySell = null;
                Side oSide = SpreadHelper.GetSpreadSide(sp.Spread);
                if (oSide == Side.Sell || oSide == Side.Short)
                {
                    buySell = "<b>SELL</b>";
                }
                else if (oSide == Side.Buy || oSide == Side.Cover)
                {
                    buySell = "<b>BUY</b>";
                }
                if (buySell == null)
                {
                    return false;
                }

                if (!od.QuickTradeMode)
                {
                    if (modifiers == Keys.Control)
                    {
                        if (bShortTips == true)
                        {
                            info.Text = string.Format("Send to Order Bar: {0}", buySell);
                        }
                        else
                        {
                            info.Text = string.Format("Send to Order Bar:\n{0} {1} @ {2}", buySell,
                            od.Quantity,
                            GetOrderPriceString(od.OrderType, sp.Spread, od.UseMid));
                        }
                    }
                    else
                    {
                        if (bShortTips == true)
                        {
                            info.Text = string.Format("Analyze {0}: ", buySell);
                        }
                        else
                        {
                            info.Text = string.Format("Analyze {0}: (Send to Theoretical Positions)", buySell);
                        }
                    }
                }
                else
                {
                    if (modifiers == Keys.Control)
                    {
                        // In quick-trade mode a stop-limit order is described as going to the bar
                        // so the stop price can be set, whatever the confirmation setting.
                        if (od.OrderType == "STL")
                        {
                            info.Text = string.Format("Send to Order Bar to Set Stop Price and {0}", buySell);
                        }
                        else if (od.ShowConfirmation)
                        {
                            if (bShortTips == true)
                            {
                                info.Text = string.Format("Send to market <b>WITH</b> confirmation: {0}", buySell);
                            }
                            else
                            {
                                info.Text = string.Format("Send to market <b>WITH</b> confirmation:\n{0} {1} @ {2}", buySell,
                                od.Quantity,
                                GetOrderPriceString(od.OrderType, sp.Spread, od.UseMid));
                            }
                        }
                        else
                        {
                            info.IconType = ToolTipIconType.Warning;
                            if (bShortTips == true)
                            {
                                info.Text = string.Format("Send to market <b>NO</b> confirmation: {0}", buySell);
                            }
                            else
                            {
                                info.Text = string.Format("Send to market <b>NO</b> confirmation:\n{0} {1} @ {2}", buySell,
                                od.Quantity,
                                GetOrderPriceString(od.OrderType, sp.Spread, od.UseMid));
                            }
                        }
                    }
                    else
                    {
                        if (bShortTips == true)
                        {
                            info.Text = string.Format("Analyze: {0}", buySell);
                        }
                        else
                        {
                            info.Text = string.Format("Analyze: {0} (Send to Theoretical Positions)", buySell);
                        }
                    }
                }                
                return true;
            }
            if( e is RollPositionEventArgs )
            {
                RollPositionEventArgs rp = (RollPositionEventArgs)e;
                var od = GetDefaultsForOrder(rp.Spread);
                // Without quick-trade mode, a roll is described the same way with or without Ctrl.
                if (!od.QuickTradeMode)
                {
                    if (bShortTips == true)
                    {
                        info.Text = string.Format("Roll");
                    }
                    else
                    {
                        info.Text = string.Format("Roll Position: (Send to Order Bar)");
                    }
                }
                else
                {
                    if (modifiers == Keys.Control)
                    {
                        if (od.ShowConfirmation)
                        {
                            if (bShortTips == true)
                            {
                                info.Text = string.Format("Roll <b>WITH</b> confirmation");
                            }
                            else
                            {
                                info.Text = string.Format("Roll Position <b>WITH</b> confirmation (Send to Market)");
                            }
                        }
                        else
                        {
                            info.IconType = ToolTipIconType.Warning;
                            if (bShortTips == true)
                            {
                                info.Text = string.Format("Roll <b>NO</b> confirmation");
                            }
                            else
                            {
                                info.Text = string.Format("Roll Position <b>NO</b> confirmation (Send to Market)");
                            }
                        }
                    }
                    else
                    {
                        if (bShortTips == true)
                        {
                            info.Text = string.Format("Roll");
                        }
                        else
                        {
                            info.Text = string.Format("Roll Position: (Send to Order Bar)");
                        }
                    }                    
                }                
                return true;
            }
            // The side word is inverted for a real position because the action closes it: a long
            // or covered position shows SELL. The quantity is the position's own, not the default
            // quantity.
            if (e is RealPositionEventArgs)
            {
                RealPositionEventArgs rp = (RealPositionEventArgs)e;
                OrderDefaults od = GetDefaultsForOrder(rp.Spread);
                string buySell = null;
                Side oSide = SpreadHelper.GetSpreadSide(rp.Spread);
                if (oSide == Side.Cover || oSide == Side.Buy)
                {
                    buySell = "<b>SELL</b>";
                }
                else if (oSide == Side.Short || oSide == Side.Sell)
                {
                    buySell = "<b>BUY</b>";
                }
                if (buySell == null)
                {
                    return false;
                }
                
                if (!od.QuickTradeMode)
                {
                    if (bShortTips == true)
                    {
                        info.Text = string.Format("Send to Order Bar: {0} to Close", buySell);
                    }
                    else
                    {
                        info.Text = string.Format("Send to Order Bar:\n {0} to Close {1} @ {2}", buySell,
                        SpreadHelper.Qty(rp.Spread),
                        GetOrderPriceString(od.OrderType, rp.Spread, od.UseMid));
                    }
                }
                else
                {
                    if (modifiers == Keys.Control)
                    {
                        if (od.ShowConfirmation)
                        {
                            if (bShortTips == true)
                            {
                                info.Text = string.Format("Send to market <b>WITH</b> confirmation: {0} to Close", buySell);
                            }
                            else
                            {
                                info.Text = string.Format("Send to market <b>WITH</b> confirmation:\n{0} to Close {1} @ {2}", buySell,
                                SpreadHelper.Qty(rp.Spread),
                                GetOrderPriceString(od.OrderType, rp.Spread, od.UseMid));
                            }
                        }
                        else
                        {
                            info.IconType = ToolTipIconType.Warning;
                            if (bShortTips == true)
                            {
                                info.Text = string.Format("Send to market <b>NO</b> confirmation: {0} to Close", buySell);
                            }
                            else
                            {
                                info.Text = string.Format("Send to market <b>NO</b> confirmation:\n{0} to Close {1} @ {2}", buySell,
                                SpreadHelper.Qty(rp.Spread),
                                GetOrderPriceString(od.OrderType, rp.Spread, od.UseMid));
                            }
                        }
                    }
                    else
                    {
                        if (bShortTips == true)
                        {
                            info.Text = string.Format("Send to Order Bar: {0} to Close", buySell);
                        }
                        else
                        {
                            info.Text = string.Format("Send to Order Bar:\n {0} to Close {1} @ {2}", buySell,
                            SpreadHelper.Qty(rp.Spread),
                            GetOrderPriceString(od.OrderType, rp.Spread, od.UseMid));
                        }
                    }
                }

                return true;
            }
           
            return false;
        }

        /// <summary>
        /// Returns null for a null spread, for a side that is neither buy nor sell, and for actions
        /// not listed. The side word comes from s.Side as stored, with no inversion for closing.
        /// New orders show the default quantity, while close and duplicate show the spread's own
        /// quantity; roll text has no price.
        /// </summary>
        string IActionTextProvider.GetMenuText(ISpread s, TradingAction action)
        {
            string ret = null;
            if( s == null )
            {
                return ret;
            }
            string buySell = null;
            if (s.Side == Side.Sell || s.Side == Side.Short)
            {
                buySell = "SELL";
            }
            else if (s.Side == Side.Buy || s.Side == Side.Cover)
            {
                buySell = "BUY";
            }
            if ( buySell == null )
            {
                return ret;
            }

            OrderDefaults od = GetDefaultsForOrder(s);

            switch (action)
            {
                case TradingAction.Order:
                    ret = string.Format("{0} {1} @ {2}", buySell, 
                        od.Quantity,
                        GetOrderPriceString(od.OrderType, s, od.UseMid));
                    break;
                case TradingAction.Analyze:
                case TradingAction.AnalyzeFromSelection:
                    ret = string.Format("Analyze {0}", buySell);
                    break;
                case TradingAction.ClosingOrder:
                    ret = string.Format("Close Position: {0} {1} @ {2}", buySell,
                        SpreadHelper.Qty(s),                        
                        GetOrderPriceString(od.OrderType, s, od.UseMid));
                    break;
                case TradingAction.DuplicateOrder:
                    ret = string.Format("Double Position: {0} to open {1} more @ {2}", buySell, 
                        SpreadHelper.Qty(s),                         
                        GetOrderPriceString(od.OrderType, s, od.UseMid));
                    break;
                case TradingAction.RollOrder:
                    ret = "Roll Position";
                    break;
                default:
                    break;
            }
            return ret;
        }
    }
}
