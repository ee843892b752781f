using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using PTAControls.Controls;
using PTAControls.Controls.SettingsControl;

namespace PTAnalyzer.Controls
{
    /// <summary>
    /// Orders panel: the order list. Its layout is saved and restored by the main window.
    /// </summary>
    public class CtlOrders : XtraUserControl
    {
        AnalyzerModel _Model;

        public OrderListControl orderListControl;

        public CtlOrders()
        {
            orderListControl = new OrderListControl();
            orderListControl.Dock = DockStyle.Fill;
            orderListControl.Name = "orderListControl";
            Controls.Add(orderListControl);
        }

        public void SetModel(AnalyzerModel Model)
        {
            _Model = Model;
        }

        /// <summary>
        /// The order list binds to the order manager's data set in Initialize, so nothing is
        /// bound here.
        /// </summary>
        public void BindControls()
        {
        }

        /// <summary>
        /// No setting changes the order list.
        /// </summary>
        public void SettingsChanged(SettingsDataSet.SettingsRow srow, DataColumn col)
        {
        }
    }
}
