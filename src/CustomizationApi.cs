/*
 * Reads the platform customization settings through ManagedCustomizationInterface and copies them
 * into static fields and lists on Constants: position colors, a date format, duration and
 * order-type lists for each asset class, countries, and feature flags. ReadSettings drives the
 * whole read. The static helpers split the delimited strings the interface returns, with ';'
 * between entries, ',' between the two fields of an entry and ',' between RGB parts. The helpers
 * swallow their own errors, so a malformed entry is skipped instead of ending the read. Any other
 * exception is logged and reported as false.
 */
using AnalyzerInterface;
using System.Collections.Generic;
using TradeStation.Customization;

namespace PTAnalyzer
{
    public class CustomizationApi
    {
        /// <summary>
        /// Returns true only when no exception escaped. Settings assigned before a failure stay in
        /// Constants.
        /// </summary>
        public bool ReadSettings()
        {
            try
            {
                var api = new ManagedCustomizationInterface();

                string positiveColor = api.GetTradeManagerPositivePosition();
                string negativeColor = api.GetTradeManagerNegativePosition();


                // A string that does not split into three integers gives Color.Empty. For example,
                // "0,128,0" gives a green color and "bad" gives Empty.
                Constants.BuyColor = GetColorFromRGBString(positiveColor);
                Constants.SellColor = GetColorFromRGBString(negativeColor);
                Constants.UpBaseColor = Constants.BuyColor;
                Constants.DownBaseColor = Constants.SellColor;
                // The expiration format and bid/ask shading are replaced only when the UI culture
                // is not en-US. Under en-US these Constants keep their previous values.
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name != "en-US")
                {
                    Constants.ExpirationFormat = System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat.ShortDatePattern;
                    Constants.BidBackShadeColor = Constants.BuyColor;
                    Constants.AskBackShadeColor = Constants.SellColor;
                }

                // Each call appends to the given list without clearing it. An input such as
                // "a,b;c,d" adds two tags.
                ParseDurations(api.GetEquitiesDurations(), Constants.EquityDurations);
                ParseDurations(api.GetOptionsDurations(), Constants.OptionDurations);
                ParseDurations(api.GetOptionsSpreadDurations(), Constants.SpreadDurations);
                ParseDurations(api.GetFuturesDurations(), Constants.FuturesDurations);
                ParseDurations(api.GetFuturesSpreadDurations(), Constants.FuturesSpreadDurations);

                ParseOrderTypes(api.GetEquitiesOrderTypes(), Constants.EquityOrderTypes);
                ParseOrderTypes(api.GetOptionsOrderTypes(), Constants.OptionOrderTypes);
                ParseOrderTypes(api.GetOptionsSpreadOrderTypes(), Constants.SpreadOrderTypes);
                ParseOrderTypes(api.GetFuturesOrderTypes(), Constants.FuturesOrderTypes);
                ParseOrderTypes(api.GetFuturesSpreadOrderTypes(), Constants.FuturesSpreadOrderTypes);

                // Codes are comma separated, and each one is looked up for its display name. An
                // empty string splits into a single empty code, which is still looked up and
                // added.
                string[] countryCodes = api.GetOrderBarAvailableCountries().Split(',');
                foreach (string countryCode in countryCodes)
                {
                    string countryName = api.GetCountryNameFromCode(countryCode);
                    Constants.Countries.Add(new Constants.CountryDef { Code = countryCode, Name = countryName });
                }

                Constants.AdvanceOptionEnabledEquities = api.IsAdvanceOptionEnabledEquities();
                Constants.AdvanceOptionEnabledOptions = api.IsAdvanceOptionEnabledOptions();
                Constants.ShowRoute = api.IsOrderInfoShowRoute();
                // The stored flag is the inverse of the interface's spread-enable flag.
                Constants.DisableSpreadsTrading = !api.IsOrderBarOpIsSpreadEnable();
                Constants.IsExerciseOptionEnabled = api.IsExerciseOptionEnabled();
            }
            catch (System.Exception ex)
            {
                LogHelper.For(this).Error("Exception gettting customization settings", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns null unless the entry has exactly two comma-separated fields. For example, the
        /// empty entry left by a trailing ';' gives null, and so does "a,b,c". The catch also turns
        /// a null input or a constructor exception into null.
        /// </summary>
        static DurationTag ParseDuration(string s)
        {
            try
            {
                string[] parts = s.Split(',');
                if (parts.Length != 2) return null;
                return new DurationTag(parts[0], parts[1]);
            }
            catch { }

            return null;
        }
        /// <summary>
        /// A null string throws inside the try and is swallowed, leaving result unchanged. Tags
        /// added before a later failure stay in the list, in input order.
        /// </summary>
        static void ParseDurations(string s, List<DurationTag> result)
        {
            try
            {
                string[] durs = s.Split(';');
                foreach (string dur in durs)
                {
                    DurationTag tag = ParseDuration(dur);
                    if (tag != null) result.Add(tag);
                }
            }
            catch { }
        }

        /// <summary>
        /// Follows the same two-field rule as ParseDuration, returning null for any other field
        /// count or an exception.
        /// </summary>
        static OrderTypeTag ParseOrderType(string s)
        {
            try
            {
                string[] parts = s.Split(',');
                if (parts.Length != 2) return null;
                return new OrderTypeTag(parts[0], parts[1]);
            }
            catch { }

            return null;
        }
        /// <summary>
        /// Null input leaves result unchanged. Invalid entries are skipped, and valid ones are
        /// appended in order.
        /// </summary>
        static void ParseOrderTypes(string s, List<OrderTypeTag> result)
        {
            try
            {
                string[] orderTypes = s.Split(';');
                foreach (string orderType in orderTypes)
                {
                    OrderTypeTag tag = ParseOrderType(orderType);
                    if (tag != null) result.Add(tag);
                }
            }
            catch { }
        }

        /// <summary>
        /// Non-numeric parts make Convert.ToInt32 throw, and values outside 0–255 make
        /// Color.FromArgb throw. In both cases the catch returns Color.Empty.
        /// </summary>
        static System.Drawing.Color GetColorFromRGBString(string input)
        {
            System.Drawing.Color result = System.Drawing.Color.Empty;

            try
            {
                string[] vals = input.Split(',');
                if (vals.Length == 3)
                {
                    int r = System.Convert.ToInt32(vals[0]);
                    int g = System.Convert.ToInt32(vals[1]);
                    int b = System.Convert.ToInt32(vals[2]);

                    result = System.Drawing.Color.FromArgb(r, g, b);
                }
            }
            catch { }

            return result;
        }
    } //end CustomizationApi
}
