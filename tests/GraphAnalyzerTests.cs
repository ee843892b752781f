using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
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
                Ui.PumpUntil(() => view.m_GAModel.CurrentLoadedSymbol == "SPY");

                Assert.True(view.Visible);
                Assert.NotNull(view.m_GAModel.InstrumentsSet.Instruments.BySymbol("SPY"));
                analyzer.Close();
                Assert.True(view.IsDisposed);
            }
        }
    }
}
