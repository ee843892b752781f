/*
 * Mutable record for one slice line: price, horizontal position, days to expiry, plot id and
 * historical volatility come from the constructor.
 */
namespace PTAnalyzer
{
    public class SliceLine
    {
        private double price, daysToExp;
        private int plotId;
        public SliceLine(double prc, double xpos, double daysToExpiry, int pltId, double histVol)
        {
            price = prc;
            XPos = xpos;
            plotId = pltId;
            daysToExp = daysToExpiry;
            HistVol = histVol;
        }

        public double XPos{ get; set; }

        public double Price 
        {
            get { return price; }
            set { price = value; }
        }

        public int PlotId
        {
            get { return plotId; }
            set { plotId = value; }
        }

        /// <summary>
        /// Not set by the constructor, so it stays zero until assigned.
        /// </summary>
        public double Probability { get; set; }

        public double HistVol { get; set; }

        public double DaysToExpiry
        {
            get { return daysToExp; }
            set { daysToExp = value; }
        }
    }
}
