/*
 * Wraps a byte buffer that is exposed through Buffer and orders it against other instances or
 * against a double. The field starts as a Size-byte array, but the constructor replaces it with
 * the caller's array, so Buffer returns that same array.
 */
using System;
using System.Linq;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    public class String255 : IComparable
    {
        public byte[] Buffer { get { return Value; } }
        byte[] Value = new byte[Size];
        public String255(byte[] buffer)
        {
            Value = buffer;
        }

        public static int Size = 256;

        public int CompareTo(object obj)
        {
            // Null and any unsupported type put this instance first by returning -1.
            if (obj == null)
            {
                return -1;
            }
            else if(obj is double)
            {
                // Against a double, the sum of all bytes is compared: bytes {1, 2} sum to 3, so
                // comparing with 2.5 returns 1.
                return Value.Sum(v => (double)v).CompareTo((double)obj);
            }
            else if (obj is String255)
            {
                var d = obj as String255;
                // The first differing byte decides the result; the loop runs over this buffer's
                // length, so the other buffer must be at least as long.
                for(int i = 0; i < Value.Length; i++)
                {
                    if (Value[i] < d.Value[i])
                    {
                        return -1;
                    }
                    if (Value[i] > d.Value[i])
                    {
                        return 1;
                    }
                }
                return 0;
            }
            else
            {
                return -1;
            }
        }
    }
}
