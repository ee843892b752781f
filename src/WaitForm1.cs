using DevExpress.XtraWaitForm;
using PTAnalyzer.Properties;

namespace PTAnalyzer
{
    /// <summary>
    /// The wait form that the main window's splash screen manager shows while a chain loads.
    /// </summary>
    public class WaitForm1 : WaitForm
    {
        public WaitForm1()
        {
            SetDescription(Resources.Loading);
        }
    }
}
