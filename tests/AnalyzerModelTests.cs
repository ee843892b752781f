/*
 * Tests that drive the analyzer's model and window end to end over a data folder and the Windows
 * Forms message loop. Win starts the whole window with sample data and waits for SPY to load. Rig
 * builds only the model over CSV files it writes itself. Boxes answers modal windows with a timer.
 * Rig swaps the synchronization context and restores it, and CoreCalculator.Default, in Dispose,
 * so tests create these fixtures in using blocks. The static helpers walk control trees to find
 * grids and buttons, and format order legs for comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AnalyzerInterface;
using MarketDataEngine;
using OrderEntryControls.ViewModel;
using PTAControls.Controls.SettingsControl;
using Xunit;

namespace PTAnalyzer.Tests
{
    public class AnalyzerModelTests
    {
        [Fact]
        public void LoadChainCompletesOnTheUiThreadAndANewerLoadCancelsTheEarlierOne()
        {
            using (var w = new Win())
            {
                var model = w.Model;
                var done = new List<AnalyzerModel.LoadCompletedEventArgs>();
                // Each completion overwrites this, so the thread check below tests the later of
                // the two handler calls.
                int thread = 0;
                model.LoadCompleted += e => { done.Add(e); thread = Thread.CurrentThread.ManagedThreadId; };

                model.LoadChain("NOPE");
                model.LoadChain("SPY");
                // The cancelled NOPE load reports too, so the wait is for two completions, not
                // one.
                Ui.PumpUntil(() => done.Count == 2);

                Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
                Assert.True(done.Single(e => e.Symbol == "NOPE").Cancelled);
                var loaded = done.Single(e => e.Symbol == "SPY");
                Assert.False(loaded.Cancelled);
                Assert.Null(loaded.Error);
            }
        }

        [Fact]
        public void ThePriceMonitorRaisesPriceChangedWhenTheSelectedSymbolMovesATick()
        {
            using (var rig = new Rig())
            {
                rig.Load("XYZ");
                var monitor = rig.Model.PriceMonitor;
                int changes = 0;
                monitor.PriceChanged += (s, e) => changes++;

                // Last moves from 100 to 101, so exactly one PriceChanged is expected.
                rig["XYZ"].Last.Value = 101;
                Assert.Equal(1, changes);
                // The option's move must not count while the stock is the selected symbol.
                rig["XYZ030C100"].Last.Value = 5;
                // 101.004 is less than the 0.01 MinMove from 101, so no event is raised, yet Price
                // still reports the new value.
                rig["XYZ"].Last.Value = 101.004;
                Assert.Equal(1, changes);
                Assert.Equal(101.004, monitor.Price);

                // Once the option is selected, the stock's move is ignored and only the option's
                // move gives the single change.
                rig.Model.SelectedSymbol = "XYZ030C100";
                changes = 0;
                rig["XYZ"].Last.Value = 102;
                rig["XYZ030C100"].Last.Value = 6;
                Assert.Equal(1, changes);
            }
        }

        [Fact]
        public void ChangingTheSpreadTypeRebuildsTheMatrixFromTheLoadedChain()
        {
            using (var w = new Win())
            {
                Assert.All(w.Matrix.Spreads, s => Assert.Single(s.Legs));
                // The spread-type menu is a private field of the chains control, fetched by name;
                // selecting a link acts like a user's pick.
                var types = Ui.Field<PTAControls.TreeMenuComboControl>(w.F<Controls.CtlChains>("_ctlChains"), "ctlSpreadType");
                types.Select(types.Links.Single(l => l.SpreadName == "Straddle"));

                // The choice is written to the first settings row as well as rebuilding the
                // matrix.
                Assert.Equal("Straddle", w.Model.GetSettings().Settings[0].CurrentSpreadType);
                Assert.Equal(27, w.Matrix.Spreads.Count);
                Assert.All(w.Matrix.Spreads, s => Assert.Equal(new[] { "SPY Put", "SPY Call" },
                    s.Legs.Select(l => l.DataRow.UnderlyingSymbol.Value + " " + l.DataRow.OptType.Value)));
                Assert.All(w.Matrix.Spreads, s => Assert.Single(s.Legs.Select(l => l.DataRow.Strike.Value).Distinct()));
                // The 480 straddle of the first expiration: bid 20.21 + 0.08, ask 20.83 + 0.12.
                Assert.StartsWith("480\t20.29\t20.95\t", w.Matrix.GetRowTexts()[1]);

                // A covered call counts its 100 shares and its contract per share: 499.98 - 20.83, 500.02 - 20.21.
                types.Select(types.Links.Single(l => l.SpreadName == "Covered/Married Stock"));
                Assert.StartsWith("479.15\t479.81\t479.48\t", w.Matrix.GetRowTexts()[1]);
            }
        }

        [Fact]
        public void AClickInTheChainAnalyzesTheSpreadAndCtrlClickAddsItToTheOrderBar()
        {
            using (var w = new Win())
            {
                var matrix = w.Matrix;
                // A plain click on the left ask of row 1 puts just the 480 call in the theoretical
                // positions and leaves the order bar empty.
                matrix.PerformCellClick(1, matrix.Grid.Columns["L:Ask"].Index, Keys.None);

                var analyzed = w.Theoretical.GetSpreads().Single();
                Assert.Equal("+1 SPY007C480", analyzed.Legs.Single().ToString());
                Assert.Same(analyzed, w.Theoretical.GetSelectedVisibleSpreads().Single());
                Assert.Null(w.Bar.OrderInfo);

                // With Control held, clicks build an order instead: the right bid of row 1 sells
                // the 480 put and the left ask of row 2 buys the 485 call.
                matrix.PerformCellClick(1, matrix.Grid.Columns["R:Bid"].Index, Keys.Control);
                matrix.PerformCellClick(2, matrix.Grid.Columns["L:Ask"].Index, Keys.Control);

                // Ctrl-clicks leave the theoretical positions as they were.
                Assert.Single(w.Theoretical.GetSpreads());
                var order = w.Bar.OrderInfo;
                Assert.Equal(PositionActionType.Open, order.PositionAction);
                Assert.Equal("Sell -1 SPY007P480 Open, Buy 1 SPY007C485 Open", Legs(order));
                Assert.Matches("480 Put, .* 485 Call$", order.SpreadDescription);
            }
        }

        [Fact]
        public void ASearchResultIsCopiedToTheTheoreticalPositionsAtTheDefaultQuantity()
        {
            using (var w = new Win())
            {
                var search = w.F<PTAControls.Controls.SearchControl.SearchControl>("searchControl1").DataModel;
                search.RequestSearch();
                Ui.PumpUntil(() => search.Results.Count > 0);
                w.Model.OrderManager.OptionPreferences.Quantity = 3;
                var result = search.Results[0].Spread;
                // Each leg's ratio is scaled from the spread's own quantity to 3. For example, if
                // Qty gives 2 for legs 2 and -4, the expected ratios are 3 and -6.
                var expected = result.Legs.Select(l => l.DataRow.Symbol.Value + " " + l.Ratio / SpreadHelper.Qty(result) * 3).ToList();

                search.CopyToTheoreticalPositions(result);

                Assert.Equal(expected, w.Theoretical.GetSpreads().Single().Legs.Select(l => l.DataRow.Symbol.Value + " " + l.Ratio));
            }
        }

        /// <summary>The model as the window makes it, over a data folder of its own: XYZ at 99.90/100.10 (last 100),
        /// a 30-day 100 call at 3.90/4.10, positions in A1 and A2.</summary>
        internal sealed class Rig : IDisposable
        {
            /// <summary>
            /// Captured so Dispose can put back whatever context the test thread had.
            /// </summary>
            private readonly SynchronizationContext _context = SynchronizationContext.Current;
            /// <summary>
            /// Kept so that a test that replaces the default calculator gets the original back in
            /// Dispose.
            /// </summary>
            private readonly CoreCalculator _core = CoreCalculator.Default;
            public readonly TestData Data = new TestData();
            public readonly AnalyzerModel Model = new AnalyzerModel();

            public Rig()
            {
                // One stock and one call on it, with MinMove 0.01, which the tick test relies on.
                Data.Write("MarketData.csv", "Symbol,Type,Underlying,Expiration,Strike,OptionType,Bid,Ask,Last,Close,Volume,OpenInterest,ContractSize,MinMove,BaseCode,MinutesDelayed,Description",
                    "XYZ,Stock,,,,,99.90,100.10,100,99,1000,0,1,0.01,102,0,XYZ",
                    "XYZ030C100,EquityOption,XYZ,+30,100,Call,3.90,4.10,4,3.80,10,100,100,0.01,102,0,XYZ call");
                Data.Write("Accounts.csv", "Account,Type,User", "A1,EquityOption,U", "A2,EquityOption,U");
                Data.Write("Positions.csv", "Account,Symbol,Quantity,AvgPrice", "A1,XYZ,100,95", "A1,XYZ030C100,2,3", "A2,XYZ,-50,102");
                // Installed before Initialize so the model starts under a Windows Forms context;
                // Dispose restores the old one.
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                var settings = new SettingsDataSet();
                // Initialize gets a settings set holding a single new row.
                settings.Settings.AddSettingsRow(settings.Settings.NewSettingsRow());
                Model.Initialize(settings);
            }

            /// <summary>
            /// Reads instruments from the model's loaded set, so tests can push prices into them.
            /// </summary>
            public IInstrument this[string symbol] => Model.InstrumentsSet.Instruments.BySymbol(symbol);

            /// <summary>
            /// Subscribes a handler only for this call, pumps until it fires, then unsubscribes so
            /// later loads cannot overwrite the result. Cancelled or failed loads are returned as
            /// they are.
            /// </summary>
            public AnalyzerModel.LoadCompletedEventArgs Load(string symbol)
            {
                AnalyzerModel.LoadCompletedEventArgs done = null;
                AnalyzerModel.LoadCompletedEventHandler handler = e => done = e;
                Model.LoadCompleted += handler;
                Model.LoadChain(symbol);
                Ui.PumpUntil(() => done != null);
                Model.LoadCompleted -= handler;
                return done;
            }

            public void Dispose()
            {
                // The model is disposed before the global state it was built under is restored,
                // and the data folder goes last.
                Model.Dispose();
                CoreCalculator.Default = _core;
                SynchronizationContext.SetSynchronizationContext(_context);
                Data.Dispose();
            }
        }

        /// <summary>The window started as the host does (sample data, SPY loaded); the exchange clock on a weekday
        /// morning and no order confirmation, so that sending asks nothing.</summary>
        internal sealed class Win : IDisposable
        {
            public readonly TestData Data = new TestData();
            public readonly GraphAnalyzer Analyzer;

            /// <param name="files">Writes the test's own data files before the start.</param>
            public Win(Action<TestData> files = null)
            {
                // The test's files are written before Ui.Start, so the starting window reads them.
                files?.Invoke(Data);
                Analyzer = Ui.Start(Data);
                // Tests may assume SPY is already loaded once the constructor returns.
                Ui.PumpUntil(() => Model.CurrentLoadedSymbol == "SPY");
                var om = Model.OrderManager;
                om.Clock = () => new DateTime(2024, 1, 3, 11, 0, 0);
                // The chained assignment turns off confirmation for both option and equity orders.
                om.OptionPreferences.ShowConfirmation = om.EquityPreferences.ShowConfirmation = false;
            }

            public AnalyzerView View => Analyzer.Form;
            public AnalyzerModel Model => View.m_GAModel;
            public T F<T>(string name) => Ui.Field<T>(View, name);
            public PositionSendOrderHelper Helper => F<PositionSendOrderHelper>("_orderHelper");
            public OrderDataModel Bar => F<OrderEntryControls.SpreadOrderControl>("spreadOrderControl1").ViewModel.DataModel;
            public PTAControls.Controls.PositionListControl Theoretical => F<Controls.CtlPositions>("_ctlPositions").positionListControl1;
            public PTAControls.SpreadsMartixControl Matrix => F<Controls.CtlChains>("_ctlChains").spreadsMartixControl1;
            /// <summary>
            /// Unlike Rig's indexer, this asks the engine for the instrument.
            /// </summary>
            public IInstrument this[string symbol] => Model.Engine.GetInstrument(symbol);

            /// <summary>
            /// Arguments come in pairs of symbol and ratio, e.g. ("SPY007P480", -1, "SPY007C485",
            /// 1) gives two legs. An odd count fails at legs[i + 1], and wrong types fail at the
            /// casts.
            /// </summary>
            public ISpread Spread(params object[] legs)
            {
                var s = new Spread();
                for (int i = 0; i < legs.Length; i += 2)
                    s.Legs.Add(new Spread.Leg(this[(string)legs[i]], (int)legs[i + 1]));
                return s;
            }

            public void Dispose()
            {
                // The window is closed before its data folder is disposed.
                Analyzer.Close();
                Data.Dispose();
            }
        }

        /// <summary>Answers the modal windows that open while it lives (clicks the first of the buttons that they have,
        /// else closes them) and keeps "caption: message" of each.</summary>
        internal sealed class Boxes : IDisposable
        {
            /// <summary>
            /// A Windows Forms timer ticks on the UI thread only while messages are pumped, as
            /// happens inside a modal window's own loop.
            /// </summary>
            private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
            public readonly List<string> Captions = new List<string>();

            public Boxes(params string[] buttons)
            {
                _timer.Tick += (s, e) =>
                {
                    // Taken as a list first, because clicking or closing a form changes
                    // Application.OpenForms during the loop.
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
                    {
                        // The message text is read through reflection from a private field. Forms
                        // without that field give null, and the entry ends in ": ".
                        var text = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                        Captions.Add(form.Text + ": " + text?.GetValue(form));
                        // Buttons are tried in the order given, and the first that the form has
                        // wins; Boxes("Yes", "OK") clicks Yes when both exist.
                        var button = buttons.Select(b => Find<Button>(form, x => x.Text == b)).FirstOrDefault(x => x != null);
                        if (button != null)
                            button.PerformClick();
                        else
                            form.Close();
                    }
                };
                _timer.Start();
            }

            public void Dispose() => _timer.Dispose();
        }

        /// <summary>
        /// Gives "Side Quantity Symbol OpenClose" per leg, joined by commas, as in "Buy 1
        /// SPY007C485 Open".
        /// </summary>
        internal static string Legs(IOrderInfo oi) => string.Join(", ", oi.Legs.Select(l => l.Side + " " + l.Quantity + " " + l.Symbol + " " + l.OpenClose));

        /// <summary>
        /// Depth-first search: the control itself is tested first, then each child subtree in
        /// order. It returns null when nothing matches, and a null match accepts any control of
        /// type T.
        /// </summary>
        internal static T Find<T>(Control control, Func<T, bool> match = null) where T : Control
        {
            var found = control as T;
            if (found != null && (match == null || match(found)))
                return found;
            return control.Controls.Cast<Control>().Select(c => Find(c, match)).FirstOrDefault(c => c != null);
        }

        /// <summary>A right click on a row of a list's grid and a click on an item of its menu.</summary>
        internal static void Menu(Control list, Func<DataGridViewRow, bool> row, string item)
        {
            // Uses the first grid found under the list. Making the row's first visible cell
            // current makes that row the menu's target, and First throws when no row or menu item
            // matches.
            var grid = Find<DataGridView>(list);
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(row).Cells.Cast<DataGridViewCell>().First(c => c.Visible);
            grid.ContextMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == item).PerformClick();
        }
    }
}
