/*
 * Integer helpers for power-of-two tests, prime factorization, greatest common divisor and least
 * common multiple. Each has overloads for every built-in integer width that widen the argument to
 * ulong or long, call one core routine and cast the result back. The least common multiple core
 * calls the greatest common divisor core. The signed divisor and multiple overloads take absolute
 * values first, so signs never reach the unsigned cores.
 */
using System;
using System.Collections.Generic;
using Privalix.TcDriveCommon.Exceptions;

namespace Privalix.TcDriveCommon
{
    public static class MathUtil
    {
        /// <summary>
        /// Subtracting one flips the lowest set bit and every bit below it, so the AND is zero only
        /// when exactly one bit is set. For example, 8 &amp; 7 = 0 gives true and 6 &amp; 5 = 4
        /// gives false. Zero is excluded explicitly.
        /// </summary>
        public static bool IsPowerOfTwo(ulong x) => x != 0 && (x & (x - 1)) == 0;

        public static bool IsPowerOfTwo(uint x) => IsPowerOfTwo((ulong) x);

        public static bool IsPowerOfTwo(ushort x) => IsPowerOfTwo((ulong) x);

        public static bool IsPowerOfTwo(byte x) => IsPowerOfTwo((ulong) x);

        /// <summary>
        /// Signed form of the same bit test; the int, short and sbyte overloads widen to long,
        /// which keeps the sign.
        /// </summary>
        public static bool IsPowerOfTwo(long x) => x != 0 && (x & (x - 1)) == 0;

        public static bool IsPowerOfTwo(int x) => IsPowerOfTwo((long) x);

        public static bool IsPowerOfTwo(short x) => IsPowerOfTwo((long) x);

        public static bool IsPowerOfTwo(sbyte x) => IsPowerOfTwo((long) x);

        /// <summary>
        /// Uses trial division from 2 upward. Each divisor is divided out completely before moving
        /// on, so only primes can still divide the remaining a, and the shrinking a also ends the
        /// loop sooner. Example: 360 yields 2→3, 3→2, 5→1. Inputs 0 and 1 return an empty
        /// dictionary.
        /// </summary>
        public static IDictionary<ulong,int> CalcPrimeFactorization(ulong a)
        {
            var result = new Dictionary<ulong, int>();

            for (var i = 2UL; i <= a; i++)
            {
                var exponent = 0;

                while (a % i == 0)
                {
                    exponent ++;
                    a /= i;
                }

                if (exponent != 0)
                    result.Add(i, exponent);
            }

            return result;
        }
        public static IDictionary<ulong, int> CalcPrimeFactorization(long a) => CalcPrimeFactorization((ulong) a);
        public static IDictionary<ulong, int> CalcPrimeFactorization(uint a) => CalcPrimeFactorization((ulong) a);
        public static IDictionary<ulong, int> CalcPrimeFactorization(int a) => CalcPrimeFactorization((ulong) a);
        public static IDictionary<ulong, int> CalcPrimeFactorization(ushort a) => CalcPrimeFactorization((ulong) a);
        public static IDictionary<ulong, int> CalcPrimeFactorization(short a) => CalcPrimeFactorization((ulong) a);
        public static IDictionary<ulong, int> CalcPrimeFactorization(sbyte a) => CalcPrimeFactorization((ulong) a);
        public static IDictionary<ulong, int> CalcPrimeFactorization(byte a) => CalcPrimeFactorization((ulong) a);

        /// <summary>
        /// Euclid's algorithm by remainders: the larger value is reduced modulo the smaller until
        /// one reaches zero, and the sum then equals the other. Example: (12, 18) becomes (12, 6),
        /// then (0, 6), and returns 6. The pair (0, 0) returns 0.
        /// </summary>
        public static ulong CalcGreatestCommonDivisor(ulong a, ulong b)
        {
            while (a > 0 && b > 0)
            {
                if (a > b)
                {
                    a %= b;
                }
                else
                {
                    b %= a;
                }
            }

            return a + b;
        }
        /// <summary>
        /// Math.Abs throws OverflowException for the type's minimum value, such as long.MinValue,
        /// so such inputs never reach the core.
        /// </summary>
        public static long CalcGreatestCommonDivisor(long a, long b) => (long) CalcGreatestCommonDivisor((ulong) Math.Abs(a), (ulong) Math.Abs(b));
        public static uint CalcGreatestCommonDivisor(uint a, uint b) => (uint) CalcGreatestCommonDivisor((ulong) a, (ulong) b);
        public static int CalcGreatestCommonDivisor(int a, int b) => (int) CalcGreatestCommonDivisor((ulong) Math.Abs(a), (ulong) Math.Abs(b));
        public static ushort CalcGreatestCommonDivisor(ushort a, ushort b) => (ushort) CalcGreatestCommonDivisor((ulong) a, (ulong) b);
        public static short CalcGreatestCommonDivisor(short a, short b) => (short) CalcGreatestCommonDivisor((ulong) Math.Abs(a), (ulong) Math.Abs(b));
        public static sbyte CalcGreatestCommonDivisor(sbyte a, sbyte b) => (sbyte) CalcGreatestCommonDivisor((ulong) Math.Abs(a), (ulong) Math.Abs(b));
        public static byte CalcGreatestCommonDivisor(byte a, byte b) => (byte) CalcGreatestCommonDivisor((ulong) a, (ulong) b);


        public static ulong CalcLeastCommonMultiple(ulong a, ulong b) 
        {
            // A zero operand is rejected with the project's own DivideByZeroException instead of
            // producing a result.
            if(a == 0 || b == 0) 
            {
                throw new Exceptions.DivideByZeroException("Least commomn multiplier from 0");
            }
            // Dividing by the divisor before multiplying keeps the intermediate value no larger
            // than the result: (4, 6) gives 4 / 2 * 6 = 12.
            return (a/CalcGreatestCommonDivisor(a, b))*b;
        }
        public static long CalcLeastCommonMultiple(long a, long b) => (long) CalcLeastCommonMultiple((ulong) Math.Abs(a), (ulong) Math.Abs(b));
        public static int CalcLeastCommonMultiple(int a, int b) => (int) CalcLeastCommonMultiple((ulong) Math.Abs(a), (ulong) Math.Abs(b));
        public static uint CalcLeastCommonMultiple(uint a, uint b) => (uint) CalcLeastCommonMultiple((ulong)a, (ulong)b);
        public static short CalcLeastCommonMultiple(short a, short b) => (short) CalcLeastCommonMultiple((ulong) Math.Abs(a), (ulong) Math.Abs(b));
        public static ushort CalcLeastCommonMultiple(ushort a, ushort b) => (ushort) CalcLeastCommonMultiple((ulong)a, (ulong)b);
        public static sbyte CalcLeastCommonMultiple(sbyte a, sbyte b) => (sbyte) CalcLeastCommonMultiple((ulong) Math.Abs(a), (ulong) Math.Abs(b));
        public static byte CalcLeastCommonMultiple(byte a, byte b) => (byte) CalcLeastCommonMultiple((ulong)a, (ulong)b);

    }
}
