/*
 * Translates between a selection index from 0 to 6 and a signed increment offset.
 */
namespace PTAnalyzer.Utils
{
    public static class IncrementHelper
    {
        #region IncrementOptions enum
        /// <summary>
        /// Each member's value is the offset itself, not its list position, so an index cannot be
        /// cast to this enum directly; index 3 is not a defined member.
        /// </summary>
        public enum IncrementOptions
        {
            Last = 0,
            Minus5 = -5,
            Plus5 = 5,
            Minus10 = -10,
            Plus10 = 10,
            Minus15 = -15,
            Plus15 = 15
        }
        #endregion

        /// <summary>
        /// Index 3 gives Minus10 (-10). Index 0 and any index outside 1 to 6 give Last.
        /// </summary>
        public static IncrementOptions IncrementToOffset(int index)
        {
            switch (index)
            {
                case 1:
                    return IncrementOptions.Minus5;
                case 2:
                    return IncrementOptions.Plus5;
                case 3:
                    return IncrementOptions.Minus10;
                case 4:
                    return IncrementOptions.Plus10;
                case 5:
                    return IncrementOptions.Minus15;
                case 6:
                    return IncrementOptions.Plus15;
                default:
                    return IncrementOptions.Last;
            }
        }

        /// <summary>
        /// Reverses IncrementToOffset: -10 gives 3. The value 0 and any undefined offset give 0.
        /// </summary>
        public static int OffsetToIncrement(int offset)
        {
            switch (offset)
            {
                case (int)IncrementOptions.Minus5:
                    return 1;
                case (int)IncrementOptions.Plus5:
                    return 2;
                case (int)IncrementOptions.Minus10:
                    return 3;
                case (int)IncrementOptions.Plus10:
                    return 4;
                case (int)IncrementOptions.Minus15:
                    return 5;
                case (int)IncrementOptions.Plus15:
                    return 6;
                default:
                    return 0;
            }
        }
    }

}
