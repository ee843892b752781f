/*
 * Mutable public fields for one slice point; PlotID starts at 1 and every other field starts at
 * zero or false.
 */
namespace PTAnalyzer
{
    public class SliceData
    {
        public double uprice;
        public double tv;
        public double pnl;
        public double delta;
        public double gamma;
        public double theta;
        public double rho;
        public double vega;
        public double last;
        public double SliceVol;
        public int PlotID = 1;
        public bool ne;
    }
}
