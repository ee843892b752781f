// Stand-in for the maker's pricing library: Black-Scholes and Black values, greeks and implied volatility.
using System;
using OptionsComplex2010;

namespace MarketDataEngine
{
    /// <summary>Greeks of one unit (one share of the contract): delta, gamma per 1.00 of the underlying, theta per
    /// calendar day, vega per volatility point, rho per percent of rate.</summary>
    public struct Greeks
    {
        public double Value;
        public double Delta;
        public double Gamma;
        public double Theta;
        public double Vega;
        public double Rho;

        public static Greeks operator +(Greeks a, Greeks b)
        {
            return new Greeks
            {
                Value = a.Value + b.Value, Delta = a.Delta + b.Delta, Gamma = a.Gamma + b.Gamma,
                Theta = a.Theta + b.Theta, Vega = a.Vega + b.Vega, Rho = a.Rho + b.Rho,
            };
        }

        public static Greeks operator *(Greeks a, double f)
        {
            return new Greeks
            {
                Value = a.Value * f, Delta = a.Delta * f, Gamma = a.Gamma * f,
                Theta = a.Theta * f, Vega = a.Vega * f, Rho = a.Rho * f,
            };
        }
    }

    public static class OptionPricing
    {
        public const double DaysPerYear = 365.0;

        /// <summary>Value of a call or put: Black-Scholes on a spot price (no dividends), or Black on a forward price
        /// (black = true). t is the time to expiration in years; at or after expiration the intrinsic value.</summary>
        public static double Price(bool call, double s, double k, double t, double r, double sigma, bool black)
        {
            if (t <= 0 || sigma <= 0 || s <= 0 || k <= 0)
            {
                double fwd = t > 0 && !black ? s - k * Math.Exp(-r * t) : s - k;
                double intrinsic = call ? Math.Max(0, fwd) : Math.Max(0, -fwd);
                return black && t > 0 ? intrinsic * Math.Exp(-r * t) : intrinsic;
            }
            double sq = sigma * Math.Sqrt(t);
            double d1 = (Math.Log(s / k) + (black ? 0.5 * sigma * sigma : r + 0.5 * sigma * sigma) * t) / sq;
            double d2 = d1 - sq;
            double disc = Math.Exp(-r * t);
            if (black)
            {
                return call
                    ? disc * (s * OCClass2010.CND_BL(d1) - k * OCClass2010.CND_BL(d2))
                    : disc * (k * OCClass2010.CND_BL(-d2) - s * OCClass2010.CND_BL(-d1));
            }
            return call
                ? s * OCClass2010.CND_BL(d1) - k * disc * OCClass2010.CND_BL(d2)
                : k * disc * OCClass2010.CND_BL(-d2) - s * OCClass2010.CND_BL(-d1);
        }

        /// <summary>Value and greeks by finite differences of Price (theta: the value change over one calendar day,
        /// reaching the intrinsic value on the last day).</summary>
        public static Greeks Compute(bool call, double s, double k, double t, double r, double sigma, bool black)
        {
            var g = new Greeks();
            g.Value = Price(call, s, k, t, r, sigma, black);
            double h = Math.Max(s * 1e-3, 1e-4);
            double up = Price(call, s + h, k, t, r, sigma, black);
            double down = Price(call, Math.Max(s - h, 1e-9), k, t, r, sigma, black);
            g.Delta = (up - down) / (2 * h);
            g.Gamma = (up - 2 * g.Value + down) / (h * h);
            double day = 1.0 / DaysPerYear;
            g.Theta = Price(call, s, k, Math.Max(0, t - day), r, sigma, black) - g.Value;
            if (t > 0)
            {
                g.Vega = (Price(call, s, k, t, r, sigma + 0.005, black) - Price(call, s, k, t, r, Math.Max(1e-6, sigma - 0.005), black));
                g.Rho = (Price(call, s, k, t, r + 0.005, sigma, black) - Price(call, s, k, t, r - 0.005, sigma, black));
            }
            return g;
        }

        /// <summary>The volatility (a fraction) at which Price equals the given price; NaN when no volatility between
        /// 0.1% and 1000% gives it (e.g. a price under the intrinsic value) or when expired.</summary>
        public static double ImpliedVolatility(bool call, double price, double s, double k, double t, double r, bool black)
        {
            if (t <= 0 || price <= 0 || s <= 0 || k <= 0 || double.IsNaN(price))
                return double.NaN;
            double lo = 0.001, hi = 10.0;
            double plo = Price(call, s, k, t, r, lo, black), phi = Price(call, s, k, t, r, hi, black);
            if (price < plo - 1e-9 || price > phi)
                return double.NaN;
            for (int i = 0; i < 100 && hi - lo > 1e-7; i++)
            {
                double mid = (lo + hi) / 2;
                if (Price(call, s, k, t, r, mid, black) < price)
                    lo = mid;
                else
                    hi = mid;
            }
            return (lo + hi) / 2;
        }
    }
}
