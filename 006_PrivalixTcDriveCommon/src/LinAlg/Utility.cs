/*
 * Rounds an unsigned value up to the nearest power of two and leaves exact powers unchanged.
 */
namespace Privalix.TcDriveCommon.LinAlg
{
    using System;

    public static class Utility
    {
        public static uint nextPow2(uint x)
        {
            int power = (int) Math.Log(x, 2.0);
            int powerOfTwo = 1 << power;
            // Any bit outside the floored power means rounding up, so 5 gives 4 and then 8, while
            // 8 stays 8.
            if ((x | powerOfTwo) != powerOfTwo)
            {
                power++;
                powerOfTwo = 1 << power;
            }
            return (uint) powerOfTwo;
        }
    }
}
