// Stand-in for the control library's event arguments: what a click, menu pick or order action on a control hands out.
using System;
using System.Windows.Forms;
using AnalyzerInterface;

namespace PTAControls
{
    /// <summary>Base of the action arguments: the modifier keys held when the user acted.</summary>
    public class KeysEventArg : EventArgs
    {
        public KeysEventArg()
        {
        }

        public KeysEventArg(Keys modifierKeys)
        {
            ModifierKeys = modifierKeys;
        }

        public Keys ModifierKeys { get; set; }
    }

    /// <summary>A spread the user clicked or picked (to analyze, send or add to the order bar).</summary>
    public class SpreadClickEventArgs : KeysEventArg
    {
        public SpreadClickEventArgs(ISpread spread, Keys modifierKeys, bool useDefaultQuantity = true) : base(modifierKeys)
        {
            Spread = spread;
            UseDefaultQuantity = useDefaultQuantity;
        }

        public ISpread Spread { get; set; }

        /// <summary>True when the spread's ratios are unit ratios that the default order quantity scales.</summary>
        public bool UseDefaultQuantity { get; set; }
    }

    /// <summary>A held position the user wants to close.</summary>
    public class RealPositionEventArgs : KeysEventArg
    {
        public RealPositionEventArgs(ISpread spread, Keys modifierKeys) : base(modifierKeys)
        {
            Spread = spread;
        }

        public ISpread Spread { get; set; }
    }

    /// <summary>A held position the user wants to roll, with the spread to roll into (null: chosen automatically).</summary>
    public class RollPositionEventArgs : KeysEventArg
    {
        public RollPositionEventArgs(ISpread spread, ISpread targetSpread, Keys modifierKeys) : base(modifierKeys)
        {
            Spread = spread;
            TargetSpread = targetSpread;
        }

        public ISpread Spread { get; set; }
        public ISpread TargetSpread { get; set; }
    }

    /// <summary>Cancel one order (OrderId set) or all orders, for one symbol when Symbol is set.</summary>
    public class CancelOrderEventArg : EventArgs
    {
        public CancelOrderEventArg(string orderId, string symbol = null, bool includeGTC = false)
        {
            OrderId = orderId;
            Symbol = symbol;
            IncludeGTC = includeGTC;
        }

        public string OrderId { get; set; }
        public string Symbol { get; set; }

        /// <summary>When cancelling all: also cancel good-till orders (GTC/GTC+, GTD/GTD+).</summary>
        public bool IncludeGTC { get; set; }
    }

    /// <summary>A working order to replace, duplicate or reverse: its spread and its order fields.</summary>
    public class CancelReplaceEventArg : EventArgs
    {
        public CancelReplaceEventArg(string orderId, ISpread spread)
        {
            OrderId = orderId;
            Spread = spread;
        }

        public string OrderId { get; set; }
        public ISpread Spread { get; set; }
        public string OrderType { get; set; }
        public string Account { get; set; }
        public double? Limit { get; set; }
        public double? Stop { get; set; }
        public string Route { get; set; }
        public string Duration { get; set; }
        public DateTime? ActivationTime { get; set; }
        public DateTime? ActivationEndTime { get; set; }
        public string ActivationCondition { get; set; }
    }

    public delegate void SpreadClickEventHandler(object sender, SpreadClickEventArgs e);
    public delegate void RealPositionEventHandler(object sender, RealPositionEventArgs e);
    public delegate void RollPositionEventHandler(object sender, RollPositionEventArgs e);
    public delegate void CancelOrderEventHandler(object sender, CancelOrderEventArg e);
    public delegate void CancelReplaceEventHandler(object sender, CancelReplaceEventArg e);
    public delegate void SymbolEventHandler(object sender, string symbol);
}
