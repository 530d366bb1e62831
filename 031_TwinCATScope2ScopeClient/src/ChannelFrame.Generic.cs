/*
 * Wraps one client channel's sampled data as a typed frame behind the untyped IChannelFrame
 * surface. The constructor stores the timestamp, value and scale arrays, and the accessors either
 * hand those arrays back directly or box the values as objects for callers that don't know T.
 */
using TwinCAT.Scope2;
using TwinCAT.Ads;
using TwinCAT;

using System.Diagnostics.CodeAnalysis;

// diadem export
using TwinCAT.Scope2.Export.Diadem;

// scope namespaces
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;


namespace TwinCAT.Scope2.ScopeClient
{
    internal class ChannelFrame<T> : IChannelFrame
    {
        private ClientChannel channel;          
        private long[] times;
        private T[] values;

        private double[] scaleMin;
        private double[] scaleMax;      
        private bool       validMinMax;

        public ChannelFrame(
            ClientChannel   channel,           
            long[]          times,
            T[]             values,

            double[]        min,
            double[]        max,
            bool            validMinMax)
        {
            // The arrays are kept by reference, not copied, so later changes made by the caller or
            // through TValues show up in every accessor.
            this.channel = channel;

            this.times = times;
            this.values = values;
    
            this.scaleMin = min;
            this.scaleMax = max;
                      
            this.validMinMax = validMinMax;
        }

        public ClientChannel Channel
        {
            get
            {
                return channel;
            }
        }

        public long[] Times
        {
            get
            {
                return times;
            }
        }

        public object[] Values
        {
            get
            {
                object[] returnValues;

                // Builds a fresh copy on every read, and for value types each element is boxed. A
                // 1000-sample frame therefore allocates one array plus 1000 boxes per call.
                returnValues = new object[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    returnValues[i] = values[i];
                }

                return returnValues;
            }
        }

        public T[] TValues
        {
            get
            {
                // Returns the stored array itself, so writing to it changes the frame.
                return values;
            }
        }

        public double[] ScaleMin
        {
            get
            {
                return scaleMin;
            }
        }

        public double[] ScaleMax
        {
            get
            {
                return scaleMax;
            }
        }

        public bool ValidMinMax
        {
            get
            {
                return validMinMax;
            }
        }

        public object GetValue(int idx)
        {
            // Boxes one element. An index outside 0 to Length-1 throws IndexOutOfRangeException.
            return values[idx];
        }

        public int Length
        {
            get
            {
                // Counts values only; the length of Times is not compared with it.
                return values.Length;
            }
        }
    }
}
