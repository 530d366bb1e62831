/*
 * Holds one sample of an array-valued channel: a timestamp plus an untyped array. It exposes the
 * array's elements as a lazily produced sequence of doubles. The element type is found only when
 * DblValues is enumerated, by testing the stored object against eleven primitive array types in
 * turn. ValueType reports the stored object's runtime type for callers that need to choose a data
 * type.
 */
using System;
using System.Collections.Generic;


namespace TwinCAT.Scope2.Export.Diadem
{
    public class DIAdemArrayChannelValue : DIAdemData
    {
        /// <summary>
        /// The array reference is stored as given, so later changes the caller makes to that same
        /// array show up in DblValues. Null is accepted; it gives an empty DblValues and a string
        /// ValueType.
        /// </summary>
        public DIAdemArrayChannelValue(long timestamp, object value)
        {
            _Value = value;
            _TimeStamp = timestamp;
        }

        #region public members

        public IEnumerable<double> DblValues
        {
            get
            {
                if (_Value is bool[])
                {
                    foreach (var value in (bool[]) _Value)
                    {
                        yield return Convert.ToDouble(value);
                    }
                    yield break;
                }
                if (_Value is sbyte[])
                {
                    foreach (var value in (sbyte[])_Value)
                    {
                        yield return Convert.ToDouble(value);
                    }
                    yield break;
                }
                if (_Value is short[])
                {
                    foreach (var value in (short[])_Value)
                    {
                        yield return Convert.ToDouble(value);
                    }
                    yield break;
                }
                if (_Value is int[])
                {
                    foreach (var value in (int[])_Value)
                    {
                        yield return Convert.ToDouble(value);
                    }
                    yield break;
                }
                // Values beyond 2^53 in magnitude lose precision as doubles; for example
                // 9007199254740993 comes out as 9007199254740992.
                if (_Value is long[])
                {
                    foreach (var value in (long[])_Value)
                    {
                        yield return Convert.ToDouble(value);
                    }
                    yield break;
                }
                if (_Value is float[])
                {
                    foreach (var value in (float[])_Value)
                    {
                        yield return Convert.ToDouble(value);
                    }
                    yield break;
                }
                if (_Value is double[])
                {
                    // Already doubles, so elements are passed through without conversion.
                    foreach (var value in (double[])_Value)
                    {
                        yield return value;
                    }
                    yield break;
                }
                if (_Value is byte[])
                {
                    foreach (var value in (byte[])_Value)
                    {
                        yield return Convert.ToDouble(value);
                    }
                    yield break;
                }
                if (_Value is ushort[])
                {
                    foreach (var value in (ushort[])_Value)
                    {
                        yield return Convert.ToDouble(value);
                    }
                    yield break;
                }
                if (_Value is uint[])
                {
                    foreach (var value in (uint[])_Value)
                    {
                        yield return Convert.ToDouble(value);
                    }
                    yield break;
                }
                if (_Value is ulong[])
                {
                    foreach (var value in (ulong[])_Value)
                    {
                        yield return Convert.ToDouble(value);
                    }
                    yield break;
                }
            }
        }

        /// <summary>
        /// Gives the runtime array type, such as typeof(int[]). With no value it falls back to
        /// typeof(string), which is not an array type, so a comparison against any array type will
        /// not match it.
        /// </summary>
        public Type ValueType
        {
            get
            {
                if (_Value!=null)
                {
                    return _Value.GetType();
                }
                return typeof(string);
            }
        }
        #endregion
        #region private
        private object _Value;
        #endregion
    }
}
