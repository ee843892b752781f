// Stand-in for the control library's graph choices: probability types, plot counts and the standard deviation and probability date menus.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Utils.Menu;

namespace PTAControls.Controls.SettingsControl
{
    /// <summary>Which side of the probability cone the graph shades (the GraphProbabilityType setting).</summary>
    public enum GraphProbabilityType
    {
        [Description("In the Money")] InTheMoney = 0,
        [Description("Out of the Money")] OutOfTheMoney = 1,
    }

    /// <summary>Number of plot dates on the risk graph (the NumPlots setting).</summary>
    public enum NumPlotsType
    {
        [Description("1 Plot")] One = 1,
        [Description("2 Plots")] Two = 2,
        [Description("3 Plots")] Three = 3,
        [Description("4 Plots")] Four = 4,
    }
}

namespace PTAControls.Controls
{
    /// <summary>Menu of standard deviation counts; each item's Tag is the count as a double.</summary>
    public class StdDeviationsMenu : DXPopupMenu
    {
        public static readonly double[] Values = { 0.5, 1.0, 1.5, 2.0, 2.5, 3.0 };

        public StdDeviationsMenu(EventHandler click)
        {
            foreach (double v in Values)
            {
                Items.Add(new DXMenuItem(string.Format("{0} SD", v), click) { Tag = v });
            }
        }
    }

    /// <summary>Menu of probability dates: "pin to nearest expiration" (a check item) and one item per expiration (Tag = date).</summary>
    public class ProbDateMenu : DXPopupMenu
    {
        private readonly EventHandler _click;

        public ProbDateMenu(EventHandler click)
        {
            _click = click;
        }

        public void CreateItems(bool pinToNearestExpiration, IEnumerable<DateTime> expirations)
        {
            Items.Clear();
            var pin = new DXMenuCheckItem("Nearest Expiration", pinToNearestExpiration);
            pin.Click += _click;
            Items.Add(pin);
            bool first = true;
            foreach (DateTime d in expirations.Distinct().OrderBy(d => d))
            {
                Items.Add(new DXMenuItem(d.ToString("d"), _click) { Tag = d, BeginGroup = first });
                first = false;
            }
        }
    }
}
