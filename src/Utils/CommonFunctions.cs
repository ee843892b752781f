using System;
using System.Linq;
using AnalyzerInterface;
using OptionsComplex2010;

namespace PTAnalyzer.Utils
{
    static class CommonFunctions
    {
        #region MIN_MOVE

        /// <summary>
        /// Extracts the threshold and minimum moves from the specified compressed value.
        /// </summary>
        /// <param name="dCALMinMove">The compressed minimum move.</param>
        /// <param name="pdThreshold">Returns the price threshold.</param>
        /// <param name="pdMinMove1">Returns the minimum move value before the threshold.</param>
        /// <param name="pdMinMove2">Returns the minimum move value after the threshold.</param>
        public static void GetMinMoveInfo(double dCALMinMove, ref double pdThreshold, ref double pdMinMove1,
                                       ref double pdMinMove2)
        {
            // Extract the threshold
            double dThreshold;
            double dMinMove1, dMinMove2;
            // Negative values pack three fields: -12.0105 becomes 120105, threshold 12, move 1
            // below it and 5 above it.
            if (dCALMinMove < 0.0)
            {
                int nCALMinMoveComp = (int)(dCALMinMove * -10000.0);
                // Integer division discards the lower digits before conversion to double.
                dThreshold = nCALMinMoveComp / 10000;
                dMinMove1 = (nCALMinMoveComp % 10000) / 100;
                dMinMove2 = (nCALMinMoveComp % 100);
            }
            else
            {
                // A non-negative value is a single move used on both sides of a zero threshold.
                dThreshold = 0.0;
                dMinMove1 = dMinMove2 = dCALMinMove;
            }

            pdThreshold = dThreshold;
            pdMinMove1 = dMinMove1;
            pdMinMove2 = dMinMove2;
        }
        #endregion

        #region GetPriceIncrement
        public static double GetPriceIncrement(IOrderInfo spread, double dPreferenceInc)
        {
            // Falls back to 0.01 unless the order is a single leg with at least one leg and a
            // positive preference.
            double pInc = 0.01;
            if (spread.IsSingleLeg && spread.Legs.Count > 0 && dPreferenceInc > 0)
            {
                pInc = GetOptionPriceIncFromMinMove(spread.MinMove, (char)spread.BaseCode, spread.Last, dPreferenceInc);
            }
            return pInc;
        }

        public static double GetOptionPriceIncFromMinMove(double minMove, char basecode, double last, double dPreferenceInc)
        {
            double dThreshold = 0, dMinMove1 = 0, dMinMove2 = 0;
            CommonFunctions.GetMinMoveInfo(minMove, ref dThreshold, ref dMinMove1, ref dMinMove2);
            // At or below the threshold the first move applies; the chosen move is scaled by the
            // base-code factor and the preference.
            minMove = ((last <= dThreshold) ? dMinMove1 : dMinMove2) * PriceFormatter.GetBaseCodeDecimalFactor((short)basecode) * dPreferenceInc;


            return minMove;
        }
        #endregion

        /// <summary>
        /// Probability of the price ending between sliceA and sliceB after the given days, under a
        /// log-normal model.
        /// </summary>
        public static void CalcProbability(double histVol, double last, double sliceA, double sliceB, double days, out double probability, out double stdDev)
        {
            double deltaStrikeVol =  ConvertFromAnnualToPeriodVolatility(histVol, days);
            double stdDevA = PriceChangeToNumStdDevs(sliceA, last, deltaStrikeVol);
            double stdDevB = PriceChangeToNumStdDevs(sliceB, last, deltaStrikeVol);
            // Abs makes the order of the two slices irrelevant.
            probability = Math.Abs(OCClass2010.CND_BL(stdDevA) - OCClass2010.CND_BL(stdDevB));
            // Only the B bound's deviation count is reported back.
            stdDev = stdDevB;
        }

        /// <summary>
        ///     Converts a target price to the number of std devs it represents given the price volatility.
        /// </summary>
        public static double PriceChangeToNumStdDevs(double TargetPrice, double Last, double periodVol)
        {
            // Log return, so a target equal to Last gives 0; a zero or negative target or last is
            // outside the log's domain.
            double dStdDev = Math.Log(TargetPrice / Last);
            dStdDev /= periodVol;
            return (dStdDev);
        }


        /// <summary>
        /// Converts annualized historical to a period historical volatility
        /// </summary>
        /// <param name="HistVol">Annualized historical volatility</param>
        /// <param name="DaysOut">Periods of the time in days</param>
        /// <returns>Historical Volatility for the desired period</returns>
        public static double ConvertFromAnnualToPeriodVolatility(double HistVol, double DaysOut)
        {
            // Square-root-of-time scaling over a 365-day year: 30% over 91.25 days gives 15%.
            return HistVol * Math.Sqrt(DaysOut / 365);
        }
    }
}
