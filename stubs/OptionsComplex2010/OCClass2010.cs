// Stand-in for the maker's options maths library: the cumulative normal distribution.
using System;

namespace OptionsComplex2010
{
    public static class OCClass2010
    {
        /// <summary>Cumulative standard normal distribution (Hart's double precision approximation).</summary>
        public static double CND_BL(double x)
        {
            double a = Math.Abs(x), c;
            if (a > 37)
            {
                c = 0;
            }
            else if (a < 7.07106781186547)
            {
                double e = Math.Exp(-a * a / 2);
                double n = ((((((0.0352624965998911 * a + 0.700383064443688) * a + 6.37396220353165) * a
                    + 33.912866078383) * a + 112.079291497871) * a + 221.213596169931) * a + 220.206867912376);
                double d = (((((((0.0883883476483184 * a + 1.75566716318264) * a + 16.064177579207) * a
                    + 86.7807322029461) * a + 296.564248779674) * a + 637.333633378831) * a + 793.826512519948) * a
                    + 440.413735824752);
                c = e * n / d;
            }
            else
            {
                double b = a + 0.65;
                b = a + 4 / b;
                b = a + 3 / b;
                b = a + 2 / b;
                b = a + 1 / b;
                c = Math.Exp(-a * a / 2) / b / 2.506628274631;
            }
            return x > 0 ? 1 - c : c;
        }
    }
}
