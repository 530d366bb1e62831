/*
 * Holds one channel's slice of a received frame: the owning channel, parallel arrays of sample
 * times and values, scale minimum and maximum arrays, and a flag saying whether those two arrays
 * are usable. The constructor keeps the passed array references instead of copying them, so later
 * changes to those arrays show through the getters. Length and GetValue both work on the values
 * array, so callers using only the interface see values indexed from 0 to Length minus one.
 */
namespace TwinCAT.Scope2.ScopeClient
{
    internal class ChannelFrame : IChannelFrame
    {
        private ClientChannel channel;

        private long[] times;

        private object[] values;

        private double[] scaleMin;

        private double[] scaleMax;
        
        private bool validMinMax;
        public ChannelFrame(ClientChannel channel, long[] times, object[] values, double[] min, double[] max, bool validMinMax)
        {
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
                return this.channel;
            }
        }

        public long[] Times
        {
            get
            {
                return this.times;
            }
        }

        public object[] Values
        {
            get
            {
                return this.values;
            }
        }

        public double[] ScaleMin
        {
            get
            {
                return this.scaleMin;
            }
        }

        public double[] ScaleMax
        {
            get
            {
                return this.scaleMax;
            }
        }

        public bool ValidMinMax
        {
            get
            {
                return this.validMinMax;
            }
        }

        #region IChannelFrame Members

        public object GetValue(int idx)
        {
            return this.values[idx];
        }

        public int Length
        {
            get { return values.Length; }
        }

        #endregion
    }
}
