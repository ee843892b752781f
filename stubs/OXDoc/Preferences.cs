// Stand-in for the trading server's order preferences and routes, read from Preferences.csv and Routes.csv.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Stubs;

namespace OXDoc
{
    /// <summary>The user's order defaults for one kind of instrument (equities, options, futures).</summary>
    public class Preferences
    {
        /// <summary>QuantityType code: a fixed quantity.</summary>
        public const int QuantityTypeQuantity = 35;
        /// <summary>QuantityType code: a dollar amount turned into a quantity.</summary>
        public const int QuantityTypeDollars = 36;

        public Preferences()
        {
            Quantity = 1;
            QuantityInc = 1;
            PriceInc = 0.01;
            QuantityType = QuantityTypeQuantity;
            OrderType = OutsideOrderType = "LMT";
            Duration = OutsideDuration = "DAY";
            Route = OutsideRoute = "Intelligent";
            IsRegularSession = true;
        }

        /// <summary>Default quantity (shares, contracts).</summary>
        public double Quantity { get; set; }
        public double QuantityInc { get; set; }
        /// <summary>Price step: the price for equities and futures, a multiple of the minimum move for options.</summary>
        public double PriceInc { get; set; }
        public int QuantityType { get; set; }
        public int QuantityInDollar { get; set; }
        /// <summary>0 down, 1 up, 2 nearest even lot.</summary>
        public int QuantityRound { get; set; }
        public string OrderType { get; set; }
        public string Duration { get; set; }
        public string Route { get; set; }
        /// <summary>Defaults used outside the regular session.</summary>
        public string OutsideOrderType { get; set; }
        public string OutsideDuration { get; set; }
        public string OutsideRoute { get; set; }
        public bool ShowConfirmation { get; set; }
        public bool ShowCancelAllWarning { get; set; }
        /// <summary>Whether the regular session is on now (kept current by the order manager).</summary>
        public bool IsRegularSession { get; set; }

        /// <summary>Preferences of each kind (Equity, Option, Future) from Preferences.csv; defaults for a kind without a row.</summary>
        public static Dictionary<string, Preferences> Load()
        {
            var result = new Dictionary<string, Preferences>(StringComparer.OrdinalIgnoreCase);
            foreach (var row in StubData.ReadCsv("Preferences.csv"))
            {
                var p = new Preferences();
                p.Quantity = Number(row, "Quantity", p.Quantity);
                p.QuantityInc = Number(row, "QuantityInc", p.QuantityInc);
                p.PriceInc = Number(row, "PriceInc", p.PriceInc);
                p.QuantityType = (int)Number(row, "QuantityType", p.QuantityType);
                p.QuantityInDollar = (int)Number(row, "QuantityInDollar", p.QuantityInDollar);
                p.QuantityRound = (int)Number(row, "QuantityRound", p.QuantityRound);
                p.OrderType = Text(row, "OrderType", p.OrderType);
                p.Duration = Text(row, "Duration", p.Duration);
                p.Route = Text(row, "Route", p.Route);
                p.OutsideOrderType = Text(row, "OutsideOrderType", p.OrderType);
                p.OutsideDuration = Text(row, "OutsideDuration", p.Duration);
                p.OutsideRoute = Text(row, "OutsideRoute", p.Route);
                p.ShowConfirmation = Text(row, "ShowConfirmation", "false").Equals("true", StringComparison.OrdinalIgnoreCase);
                p.ShowCancelAllWarning = Text(row, "ShowCancelAllWarning", "false").Equals("true", StringComparison.OrdinalIgnoreCase);
                result[Text(row, "Kind", "")] = p;
            }
            foreach (string kind in new[] { "Equity", "Option", "Future" })
            {
                if (!result.ContainsKey(kind))
                {
                    result[kind] = new Preferences();
                }
            }
            return result;
        }

        /// <summary>Routes of each kind (Equity, Option, Spread, Future) from Routes.csv (Kind,Route), in file order.</summary>
        public static Dictionary<string, List<string>> LoadRoutes()
        {
            var result = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (string kind in new[] { "Equity", "Option", "Spread", "Future" })
            {
                result[kind] = new List<string>();
            }
            foreach (var row in StubData.ReadCsv("Routes.csv"))
            {
                string kind = Text(row, "Kind", "");
                string route = Text(row, "Route", "");
                if (route.Length == 0)
                {
                    continue;
                }
                if (!result.ContainsKey(kind))
                {
                    result[kind] = new List<string>();
                }
                result[kind].Add(route);
            }
            return result;
        }

        private static string Text(Dictionary<string, string> row, string column, string fallback)
        {
            string value;
            return row.TryGetValue(column, out value) && value.Length > 0 ? value : fallback;
        }

        private static double Number(Dictionary<string, string> row, string column, double fallback)
        {
            double value;
            return double.TryParse(Text(row, column, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
        }
    }
}
