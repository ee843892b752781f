/*
 * End-to-end tests of the main window, started as the host starts it on a fresh TestData folder:
 * first start, symbol loading and errors, workspace save and load, settings flowing into the
 * engine, save on exit, the status bar, linked symbol groups and keys. The helpers at the end are
 * shared with other test classes. WithWindow starts the window, waits until SPY is loaded and
 * always closes it. Answering answers modal dialogs from a timer while an action runs and counts
 * them. Tick, All and Settings reach a dialog's check box, a control tree and the settings row.
 * Private controls are found by field name through Ui.Field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using AnalyzerInterface.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using MarketDataEngine;
using PTAControls.Controls.SettingsControl;
using PTAnalyzer.Properties;
using PTAnalyzer.Utils;
using Xunit;

namespace PTAnalyzer.Tests
{
    public class GraphAnalyzerTests
    {
        [Fact]
        public void ShowOpensTheWindowAndLoadsSpyForAFirstTimeUser()
        {
            using (var data = new TestData())
            {
                GraphAnalyzer analyzer = Ui.Start(data);
                AnalyzerView view = analyzer.Form;
                // A first-time user has no saved symbol, so SPY is loaded without blocking the
                // start; the test pumps messages until it is current.
                Ui.PumpUntil(() => view.m_GAModel.CurrentLoadedSymbol == "SPY");

                Assert.True(view.Visible);
                Assert.NotNull(view.m_GAModel.InstrumentsSet.Instruments.BySymbol("SPY"));
                // Panels are keyed by caption, and ToDictionary would throw if two shared one.
                Dictionary<string, DockPanel> panels = Ui.Field<DockManager>(view, "dockManager1").Panels.ToDictionary(p => p.Text);
                foreach (string caption in new[] { "Options", "Analysis", "Manage", "Search" })
                    Assert.Equal(DockVisibility.Visible, panels[caption].Visibility);
                Assert.Equal(DockVisibility.AutoHide, panels["Settings"].Visibility);
                Assert.Equal(DockVisibility.AutoHide, panels["Trade"].Visibility);
                analyzer.Close();
                // Closing the host disposes its form.
                Assert.True(view.IsDisposed);
            }
        }

        [Fact]
        public void ATypedSymbolLoadsItsChainAndAnUnknownOneShowsItsError()
        {
            WithWindow((analyzer, view, data) =>
            {
                Control label = Ui.Field<Control>(view, "labelSymbolError");
                // AAPL is delayed: the warning shows once the user has ticked its box.
                Func<bool> loaded = () => label.Text == " ";
                // The first AAPL load opens the warning once; ticking its box turns the setting
                // off, so the second load below opens no dialog at all.
                Assert.Equal(1, Answering(Tick(true), () => Type(view, "aapl"), loaded));
                Assert.Equal("AAPL", view.m_GAModel.CurrentLoadedSymbol);
                Assert.NotNull(view.m_GAModel.InstrumentsSet.Instruments.BySymbol("AAPL035C190"));
                Assert.Equal("AAPL", view.m_GAModel.SelectedSymbol);
                // A loaded symbol is added to the saved symbol list; the unknown one below never
                // is.
                Assert.Contains("AAPL", File.ReadAllText(Path.Combine(data.Folder, "OSPro", "Symbols.xml")));
                Assert.False(Settings(view).ShowDelayedDataWarning);
                Assert.Equal(0, Answering(Tick(true), () => Type(view, "AAPL"), loaded));

                Type(view, "ZZZZ");
                // The load runs in the background, so the test waits for the Loading text to be
                // replaced.
                Ui.PumpUntil(() => label.Text != Resources.Loading);
                Assert.Equal("Symbol ZZZZ not found.", label.Text);
                Assert.Equal(label.Text, Caption(view, "barStaticItem1"));
                // A failed load keeps the previously loaded symbol.
                Assert.Equal("AAPL", view.m_GAModel.CurrentLoadedSymbol);
                Assert.DoesNotContain("ZZZZ", File.ReadAllText(Path.Combine(data.Folder, "OSPro", "Symbols.xml")));
            });
        }

        [Fact]
        public void SaveWritesTheWorkspaceAndLoadLastReadsItBackUnlessTheLayoutIsOld()
        {
            WithWindow((analyzer, view, data) =>
            {
                DockPanel search = Ui.Field<DockPanel>(view, "panelSearch");
                DockManager dock = Ui.Field<DockManager>(view, "dockManager1");
                SettingsDataSet.SettingsRow settings = Settings(view);
                // A single Save click writes each of these seven files into the settings folder.
                Ui.Field<BarItem>(view, "barButtonItemSave").PerformClick();
                foreach (string file in new[] { "PTALayout.xml", "PTASettings.xml", "Positions.xml", "RealPositions.xml", "UndLayout.xml", "OrdersViewLayout.xml", "SearchLayout.xml" })
                    Assert.True(File.Exists(Path.Combine(data.Folder, "OSPro", file)), file);

                // Both values are changed after the save, so Load Last must bring them back.
                search.Visibility = DockVisibility.Hidden;
                settings.ProximityOnExpirations = 2;
                LoadLast(view);
                Assert.Equal(DockVisibility.Visible, search.Visibility);
                Assert.Equal(4, settings.ProximityOnExpirations);
                // The restored proximity is also pushed on to the engine, not just the settings
                // row.
                Assert.Equal(4, view.m_GAModel.Engine.NumExpirations);

                // A layout saved by a version before 8 is refused: the panel stays as it is.
                dock.LayoutVersion = "7";
                // The workspace is saved under layout version 7, then the dock manager goes back
                // to 8, so the saved layout counts as older on load.
                view.SaveWorkspace();
                dock.LayoutVersion = "8";
                search.Visibility = DockVisibility.Hidden;
                LoadLast(view);
                Assert.Equal(DockVisibility.Hidden, search.Visibility);
            });
        }

        [Fact]
        public void SettingsChangesReachTheEngine()
        {
            WithWindow((analyzer, view, data) =>
            {
                OptionsEngine engine = view.m_GAModel.Engine;
                SettingsDataSet.SettingsRow settings = Settings(view);
                settings.PricingModel = (int)PricingModelId.Black;
                settings.ProximityOnStrikesBelow = 10;
                settings.ProximityOnStrikesAbove = 15;
                settings.ProximityOnExpirations = 2;
                Assert.Equal(PricingModelId.Black, engine.Model);
                // The engine keeps a single strike proximity; 10 below and 15 above give 12.
                Assert.Equal(12, engine.ProximityOnStrikes);
                Assert.Equal(2, engine.NumExpirations);

                // A fixed rate is in percent, capped at 100%; the automatic one is the rate index's yield.
                settings.InterestRateFixedValue = 3;
                // The fixed rate is stored as a fraction, so 3 becomes 0.03.
                Assert.Equal(0.03, engine.InterestRate, 10);
                settings.InterestRateFixedValue = 150;
                Assert.Equal(1.0, engine.InterestRate, 10);
                settings.InterestRateType = 1;
                Assert.Equal(0.045, engine.InterestRate, 10);

                // The stock volatility adjustment is typed in the settings panel, in percent; the chain's theoretical
                // values follow at once, with no new quote.
                var matrix = Ui.Field<Controls.CtlChains>(view, "_ctlChains").spreadsMartixControl1;
                // Row 1's text is taken before the change so the wait below can see it differ.
                string row = matrix.GetRowTexts()[1];
                DataGridView panel = All(Ui.Field<SettingsControl>(view, "settingsControl1")).OfType<DataGridView>().Single();
                // The row is found by the SettingInfo in its Tag; typing "10" in the value cell
                // gives a shift of 0.10.
                panel.Rows.Cast<DataGridViewRow>().Single(r => (r.Tag as SettingInfo)?.Name == "StockVolatilityAdjustment").Cells[1].Value = "10";
                Assert.Equal(0.10, engine.CoreCalculator.VolatilityShift, 10);
                Ui.PumpUntil(() => matrix.GetRowTexts()[1] != row);

                // So do the greeks' decimals and the title rows' average, with no new quote.
                var delta = matrix.Grid.Rows[1].Cells["L:Delta"];
                settings.GreeksDecimals = 4;
                // The wait ends once the delta cell ends in exactly four decimals.
                Ui.PumpUntil(() => System.Text.RegularExpressions.Regex.IsMatch((string)delta.Value, @"\.\d{4}$"));
                string title = matrix.GetRowTexts()[0];
                settings.ExcludeOptionsOutsideOfStrikeProximity = true;
                // Both proximities are set to 1 in one statement; the title row must change at
                // once, with no pump.
                settings.ProximityOnStrikesBelow = settings.ProximityOnStrikesAbove = 1;
                Assert.NotEqual(title, matrix.GetRowTexts()[0]);
            });
        }

        [Fact]
        public void CloseSavesTheWorkspaceOnlyWhenSaveOnExitIsSet()
        {
            using (var data = new TestData())
            {
                // The two files a close writes when save on exit is on.
                string[] files = { Path.Combine(data.Folder, "OSPro", "PTASettings.xml"), Path.Combine(data.Folder, "OSPro", "PTALayout.xml") };
                WithWindow(data, (analyzer, view) =>
                {
                    BarCheckItem saveOnExit = Ui.Field<BarCheckItem>(view, "barCheckItemSaveOnExit");
                    Assert.True(saveOnExit.Checked);
                    // The click turns save on exit off, so the close below writes neither file.
                    saveOnExit.PerformClick();
                    Assert.False(Settings(view).WorkspaceSaveOnExit);
                    analyzer.Close();
                    Assert.DoesNotContain(files, File.Exists);
                });
                // Nothing was saved, so the next start reads the default setting again, save on
                // exit is on, and this close writes both files.
                WithWindow(data, (analyzer, view) => analyzer.Close());
                Assert.All(files, file => Assert.True(File.Exists(file)));
            }
        }

        [Fact]
        public void TheStatusBarShowsTheConnectionsAndTheOrderManagersLastMessage()
        {
            WithWindow((analyzer, view, data) =>
            {
                Assert.Equal(Resources.Online, Caption(view, "barStaticItem2"));
                Assert.Contains("DemoUser", Caption(view, "barStaticItemMessage"));
                Control portfolio = Ui.Field<Controls.CtlPortfolio>(view, "_ctlPortfolio").realPositionsListControl1;
                Assert.Contains(All(portfolio), c => c is Label && c.Text.Contains("DemoUser"));

                // The order manager's cancel message reaches the status bar at once, with no pump.
                view.m_GAModel.OrderManager.CancelAllOrderForSymbol("SPY", true);
                Assert.Contains("cancelled", Caption(view, "barStaticItemMessage"));

                // Without market data the data connection goes offline and a load says so.
                File.Delete(Path.Combine(data.Folder, "MarketData.csv"));
                Type(view, "SPY");
                Control label = Ui.Field<Control>(view, "labelSymbolError");
                Ui.PumpUntil(() => label.Text != Resources.Loading);
                Assert.Equal(Resources.Disconnected, label.Text);
                Assert.Equal(Resources.Disconnected, Caption(view, "barStaticItem1"));
                Assert.Equal(Resources.Offline, Caption(view, "barStaticItem2"));
            });
        }

        [Fact]
        public void TheHostsSymbolIsLoadedWhenItComesFromTheLinkedGroup()
        {
            WithWindow((analyzer, view, data) =>
            {
                // SLink.xml beside the settings links the window to the red group.
                using (FileStream file = File.Create(Path.Combine(data.Folder, "OSPro", "SLink.xml")))
                    new XmlSerializer(typeof(SymbolSettings)).Serialize(file, new SymbolSettings { GroupName = "Red", GroupType = (int)LinkGroupType.GlobalSymbolLink });
                // Two groups, Red and Blue, each given with its colour, separated by ";".
                analyzer.SetGroups("Red-255,0,0-1;Blue-0,0,255-1");
                var lookup = Ui.Field<SymbolLookup.SymbolLookupControl>(view, "symbolLookupControl1");

                // Blue is not the linked group, so this change must leave SPY in place.
                analyzer.OnSymbolContextChange("Blue", "AAPL");
                // A call posted after the change runs once the change has been handled.
                bool handled = false;
                // The posted call runs only after the change's own queued work, so when it has run
                // the ignored change is known to be finished.
                view.BeginInvoke(new Action(() => handled = true));
                Ui.PumpUntil(() => handled);
                Assert.Equal("SPY", lookup.Caption);

                // A change from the linked group is loaded.
                analyzer.OnSymbolContextChange("Red", "AAPL");
                Ui.PumpUntil(() => view.m_GAModel.CurrentLoadedSymbol == "AAPL");
                Assert.Equal("AAPL", lookup.Caption);
            });
        }

        [Fact]
        public void AKeyOnTheFormReachesTheChain()
        {
            WithWindow((analyzer, view, data) =>
            {
                Control matrix = Ui.Field<Controls.CtlChains>(view, "_ctlChains").spreadsMartixControl1;
                DataGridView grid = All(matrix).OfType<DataGridView>().First();
                // Ctrl held down: a click will add to the order bar, so the chain shows the hand.
                Ui.Call(view, "OnKeyDown", new KeyEventArgs(Keys.ControlKey | Keys.Control));
                Assert.Equal(Cursors.Hand, grid.Cursor);
                Ui.Call(view, "OnKeyUp", new KeyEventArgs(Keys.ControlKey));
                Assert.Equal(Cursors.Default, grid.Cursor);
            });
        }

        // Helpers

        /// <summary>Starts the window as the host does, runs the test once SPY is loaded, and closes the window.</summary>
        internal static void WithWindow(TestData data, Action<GraphAnalyzer, AnalyzerView> test)
        {
            GraphAnalyzer analyzer = Ui.Start(data);
            try
            {
                // Tests start with SPY loaded, so they never run against a half-loaded window.
                Ui.PumpUntil(() => analyzer.Form.m_GAModel.CurrentLoadedSymbol == "SPY");
                test(analyzer, analyzer.Form);
            }
            finally
            {
                // A test may have closed the window itself; it is closed only if the form still
                // exists.
                if (!analyzer.Form.IsDisposed)
                    analyzer.Close();
            }
        }

        /// <summary>
        /// Each call owns its own test data and disposes it after the window is closed.
        /// </summary>
        private static void WithWindow(Action<GraphAnalyzer, AnalyzerView, TestData> test)
        {
            using (var data = new TestData())
                WithWindow(data, (analyzer, view) => test(analyzer, view, data));
        }

        /// <summary>Runs the action (and pumps until the condition holds), answering each modal dialog that opens
        /// meanwhile from a timer; returns how many opened.</summary>
        internal static int Answering(Action<Form> answer, Action act, Func<bool> until = null)
        {
            // Forms already open before the action are put in the set first, so they are never
            // answered or counted.
            var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            int count = 0;
            // A Windows Forms timer ticks on the UI thread, so its handler also runs inside the
            // message loop of a modal dialog the action is blocked in, every 50 ms.
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // The list is copied because answering closes forms and changes OpenForms.
                    // seen.Add is true only the first time, so each dialog is counted and answered
                    // once.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && seen.Add(f)).ToList())
                    {
                        count++;
                        answer(dialog);
                    }
                };
                timer.Start();
                act();
                // Dialogs that open later, while waiting for the condition, are answered too,
                // since the timer is still running.
                if (until != null)
                    Ui.PumpUntil(until);
            }
            return count;
        }

        /// <summary>Ticks (or leaves) the dialog's check box and closes it.</summary>
        internal static Action<Form> Tick(bool tick)
        {
            return dialog =>
            {
                // Single throws unless the dialog has exactly one check box anywhere in its tree.
                All(dialog).OfType<CheckBox>().Single().Checked = tick;
                dialog.Close();
            };
        }

        internal static IEnumerable<Control> All(Control root)
        {
            // Depth-first with each parent before its children; the root itself is not included.
            return root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        internal static SettingsDataSet.SettingsRow Settings(AnalyzerView view)
        {
            // The settings data set holds its values in its first row.
            return Ui.Field<SettingsControl>(view, "settingsControl1").DataSet.Settings[0];
        }

        private static string Caption(AnalyzerView view, string item)
        {
            return Ui.Field<BarItem>(view, item).Caption;
        }

        /// <summary>Types the symbol into the lookup and presses Enter.</summary>
        private static void Type(AnalyzerView view, string symbol)
        {
            ComboBox box = All(Ui.Field<Control>(view, "symbolLookupControl1")).OfType<ComboBox>().Single();
            box.Text = symbol;
            Ui.Call(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
        }

        /// <summary>Ribbon's Load Last, answered OK.</summary>
        private static void LoadLast(AnalyzerView view)
        {
            Assert.Equal(1, Answering(dialog => dialog.DialogResult = DialogResult.OK, () => Ui.Field<BarItem>(view, "barButtonItemRestore").PerformClick()));
        }
    }
}
