/*
 * Checks two numeric helpers of CommonFunctions: the probability and deviation count of a price
 * range, and the unpacking of a compressed minimum price move into a threshold and two increments.
 */
using System;
using PTAnalyzer.Utils;
using Xunit;

namespace PTAnalyzer.Tests
{
    public class CommonFunctionsTests
    {
        [Fact]
        public void CalcProbabilityOfOneStandardDeviation()
        {
            // 30% a year over a quarter is 15%; exp(0.15) above the last price is one deviation.
            double probability, stdDev;
            // 91.25 days is a quarter of a 365-day year, and its square root 0.5 times 0.3 gives
            // 0.15. The range from the last price to one deviation up holds the normal mass
            // 0.3413.
            CommonFunctions.CalcProbability(0.3, 100, 100, 100 * Math.Exp(0.15), 91.25, out probability, out stdDev);

            Assert.Equal(0.341344746, probability, 6);
            Assert.Equal(1.0, stdDev, 9);
        }

        [Fact]
        public void GetMinMoveInfoUnpacksACompressedMove()
        {
            double threshold = 0, move1 = 0, move2 = 0;
            // The single value -3.0105 unpacks to threshold 3, first move 1 and second move 5,
            // read through the ref arguments.
            CommonFunctions.GetMinMoveInfo(-3.0105, ref threshold, ref move1, ref move2);

            Assert.Equal(new[] { 3.0, 1.0, 5.0 }, new[] { threshold, move1, move2 });
            // A price of 4.5, above the threshold 3, takes the larger increment 0.05; a price of
            // 2.5, below it, takes 0.01.
            Assert.Equal(0.05, CommonFunctions.GetOptionPriceIncFromMinMove(-3.0105, (char)102, 4.5, 1), 10);
            Assert.Equal(0.01, CommonFunctions.GetOptionPriceIncFromMinMove(-3.0105, (char)102, 2.5, 1), 10);
        }
    }
}
