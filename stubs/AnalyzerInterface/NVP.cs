// Stand-in for the maker's name/value pair: one computed field of a spread (e.g. "Bid" and its value), with its display.
using System;
using System.Drawing;

namespace AnalyzerInterface
{
    public class NVP
    {
        public NVP(string field, object value)
        {
            Field = field;
            Value = value;
        }

        public NVP(string field, object value, string text) : this(field, value)
        {
            Text = text;
        }

        /// <summary>The field's name (a handler's FieldName).</summary>
        public string Field { get; set; }

        /// <summary>The value (a double, a string such as "Err", or null when unknown).</summary>
        public object Value { get; set; }

        /// <summary>The formatted value; when null, ToString formats Value.</summary>
        public string Text { get; set; }

        /// <summary>When set, the value is shown in ForeColor (e.g. gains up-coloured, losses down-coloured).</summary>
        public bool UseForeColor { get; set; }
        public Color ForeColor { get; set; }

        public override string ToString()
        {
            if (Text != null)
                return Text;
            if (Value == null)
                return "";
            var formattable = Value as IFormattable;
            return formattable != null ? formattable.ToString(null, Constants.CurrentCulture) : Value.ToString();
        }
    }
}
