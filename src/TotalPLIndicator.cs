/*
 * Computes open profit or loss for a real-position spread as its cost to close minus its recorded
 * trade cost. It returns a null value for any other spread type and "Err" when the trade cost
 * holds the sentinel.
 */
using System;
using AnalyzerInterface;
using MarketDataEngine;
using OXDoc;

namespace PTAnalyzer
{
    internal class TotalPLIndicator : RealSpreadEstimatedClosingPLHandler
    {
        public TotalPLIndicator(string FieldName, string caption) : base(FieldName, caption) { Caption = caption; }

        /// <summary>
        /// Calculate the change in cost to close a spread and the cost of the original spread.
        /// </summary>
        public override NVP Process(ISpreadWithValues sw)
        {
            RealPositionSpread rps = sw.Spread as RealPositionSpread;
            if(rps == null)
                return new NVP(this.FieldName, null);

            
            double closeCost = SpreadHelper.GetClosingCost(rps, this.UseMidPoint);
            double tradeCost = rps.TradeCost;
            // Double.MinValue is treated as a sentinel, so it never reaches the subtraction.
            if( tradeCost == Double.MinValue)
                return new NVP(this.FieldName,  "Err" );
            // Example: a close cost of 900 and a trade cost of 750 give 150.
            double value =  closeCost - tradeCost ;
            return this.FormatValue(value);
        }
    }

}
