// Stand-in for the order-entry price editor: a spin box (arrows, wheel, typing) that steps, limits, shows and reads prices through the price formatter in Properties.
using System;
using System.Windows.Forms;
using AnalyzerInterface;

namespace OrderEntryControls
{
    public class PriceSpinEdit : NumericUpDown
    {
        private const decimal Limit = 1000000000m;

        public PriceSpinEdit()
        {
            Properties = new PriceSpinEditProperties(this);
            Minimum = -Limit;
            Maximum = Limit;
            DecimalPlaces = 2;
            Increment = 0.01m;
        }

        public PriceSpinEditProperties Properties { get; }

        /// <summary>The price; values outside the formatter's range are brought to its nearest end.</summary>
        public new decimal Value
        {
            get { return base.Value; }
            set { base.Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        }

        private static decimal ToDecimal(double v)
        {
            return (decimal)Math.Max(-(double)Limit, Math.Min((double)Limit, v));
        }

        /// <summary>Takes the step, the decimals and the range from the formatter and shows the value through it.</summary>
        internal void ApplyFormatter()
        {
            var f = Properties.Formatter;
            if (f == null)
                return;
            decimal value = base.Value;
            Minimum = -Limit;
            Maximum = Limit;
            Minimum = ToDecimal(f.MinValue);
            Maximum = Math.Max(Minimum, ToDecimal(f.MaxValue));
            if (f.Increment > 0)
                Increment = f.Increment;
            DecimalPlaces = Math.Min(10, f.DecimalPlaces);
            Value = value;
            UpdateEditText();
        }

        protected override void UpdateEditText()
        {
            var f = Properties == null ? null : Properties.Formatter;
            if (f == null)
            {
                base.UpdateEditText();
                return;
            }
            if (UserEdit)
            {
                // Typed text that is left without Enter (the focus moves on) is taken as Enter takes it.
                ValidateEditText();
                return;
            }
            ChangingText = true;
            Text = f.FormatPrice((double)base.Value);
            ChangingText = false;
            UserEdit = false;
        }

        /// <summary>Typed text is read as the formatter writes prices (decimals or fractions); other text is put back.</summary>
        protected override void ValidateEditText()
        {
            var f = Properties == null ? null : Properties.Formatter;
            if (f == null)
            {
                base.ValidateEditText();
                return;
            }
            double price;
            bool ok = f.TryParsePrice(Text, out price);
            UserEdit = false;
            if (ok)
                Value = ToDecimal(price);
            UpdateEditText();
        }
    }

    public class PriceSpinEditProperties
    {
        private readonly PriceSpinEdit _owner;
        private PriceFormatter _formatter;

        internal PriceSpinEditProperties(PriceSpinEdit owner)
        {
            _owner = owner;
        }

        /// <summary>How prices are stepped, limited, shown and read.</summary>
        public PriceFormatter Formatter
        {
            get { return _formatter; }
            set
            {
                _formatter = value;
                _owner.ApplyFormatter();
            }
        }
    }
}
