// Stand-in for the maker's colour helpers: blending two colours.
using System;
using System.Drawing;

namespace AnalyzerInterface
{
    public static class ColorHelper
    {
        /// <summary>The colour the fraction t of the way from a to b (0 gives a, 1 gives b), alpha included.</summary>
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Math.Max(0f, Math.Min(1f, t));
            return Color.FromArgb(
                Mix(a.A, b.A, t),
                Mix(a.R, b.R, t),
                Mix(a.G, b.G, t),
                Mix(a.B, b.B, t));
        }

        private static int Mix(int from, int to, float t)
        {
            return (int)Math.Round(from + (to - from) * t);
        }
    }
}
