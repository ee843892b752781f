// Stand-in for the exercise confirmation dialog: shows the exercise order (account, legs, quantity) and raises PlaceOrder on Exercise.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AnalyzerInterface;
using OrderEntryControls.ViewModel;

namespace OrderEntryControls
{
    /// <summary>
    /// Shows an exercise order and lets the user lower its quantity: InitForm caps the spin box at
    /// the order's quantity (at least one), SetData fills the labels and enables Exercise only when
    /// exercising is switched on and the order has legs, and Exercise writes the chosen quantity
    /// into the order, redraws and raises PlaceOrder; hiding it while modal ends it with OK.
    /// </summary>
    public class ExerciseConfirmDialog : Form
    {
        private readonly Label _account = new Label { AutoSize = true };
        private readonly TextBox _legs = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Height = 80, Width = 360 };
        private readonly NumericUpDown _quantity = new NumericUpDown { Minimum = 1, Maximum = 1000000, Width = 80 };
        private readonly Label _details = new Label { AutoSize = true };
        private readonly Button _exercise = new Button { Text = "Exercise", AutoSize = true };
        private readonly Button _cancel = new Button { Text = "Cancel", AutoSize = true, DialogResult = DialogResult.Cancel };

        public ExerciseConfirmDialog()
        {
            Text = "Exercise Confirmation";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            CancelButton = _cancel;
            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8), Dock = DockStyle.Fill };
            var quantity = new FlowLayoutPanel { AutoSize = true };
            quantity.Controls.Add(new Label { Text = "Quantity to exercise", AutoSize = true, Margin = new Padding(0, 6, 3, 0) });
            quantity.Controls.Add(_quantity);
            var buttons = new FlowLayoutPanel { AutoSize = true };
            buttons.Controls.Add(_exercise);
            buttons.Controls.Add(_cancel);
            layout.Controls.AddRange(new Control[] { _account, _legs, quantity, _details, buttons });
            Controls.Add(layout);
            _exercise.Click += (s, e) => Exercise();
        }

        /// <summary>The exercise order (a closing market order).</summary>
        public IOrderInfo OrderInfo { get; set; }

        /// <summary>Raised by Exercise with the order; the handler hides the dialog when it was sent.</summary>
        public event OrderEventHandler PlaceOrder;

        /// <summary>Takes the order to show; the quantity may be lowered down to one unit.</summary>
        public void InitForm(IOrderInfo orderInfo)
        {
            OrderInfo = orderInfo;
            _quantity.Maximum = Math.Max(1, orderInfo == null ? 1 : orderInfo.Quantity);
        }

        /// <summary>Shows the order's account, legs, quantity, duration and route.</summary>
        public void SetData()
        {
            var oi = OrderInfo;
            _exercise.Enabled = Constants.IsExerciseOptionEnabled && oi != null && oi.Legs.Count > 0;
            if (oi == null)
                return;
            _account.Text = "Account: " + oi.Account;
            _legs.Text = string.Join(Environment.NewLine, oi.Legs.Select(l => "Exercise " + Math.Abs(l.Quantity) + " " + l.Symbol
                + (l.IsOption && l.ExpirationDate.HasValue
                    ? string.Format(Constants.CurrentCulture, " ({0:dd MMM yy} {1} {2})", l.ExpirationDate.Value, l.StrikePrice, l.OptionType) : "")));
            _quantity.Value = Math.Max(_quantity.Minimum, Math.Min(_quantity.Maximum, oi.Quantity));
            _details.Text = string.Format("{0} {1}   Duration: {2}   Route: {3}", OrderTypeTag.GetDisplay(oi.OrderType), oi.SpreadName, oi.Duration, oi.Route);
        }

        private void Exercise()
        {
            var oi = OrderInfo;
            if (oi == null)
                return;
            OrderDataModel.SetQuantity(oi, (int)_quantity.Value);
            SetData();
            PlaceOrder?.Invoke(this, oi);
        }

        /// <summary>A shown dialog that its caller hides has ended, as with the real dialog.</summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible && Modal)
                DialogResult = DialogResult.OK;
        }
    }
}
