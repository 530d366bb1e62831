/*
 * Holds a CPU core selection as an int bit mask in which bit i stands for core i+1, and -1 stands
 * for the default selection. The string constructor turns a comma-separated list of 1-based core
 * numbers into that mask. ToString turns the mask back into such a list, limited to this machine's
 * processor count.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections;
using TwinCAT.Measurement.Scope.API.Properties;

namespace TwinCAT.Measurement.Scope.API
{
    public class SelectedCPUCores
    {
        public int CoreValue;

        public SelectedCPUCores(int value)
        {
            this.CoreValue = value;
        }

        public SelectedCPUCores(string value)
        {
            // Input that contains the default resource text anywhere, compared after lowercasing
            // the input, selects the default and skips parsing.
            if (value.ToLower().Contains(Resource.SelectedCPUCores_SelectedCPUCores__default))
            {
                CoreValue = -1;
                return;
            }
            var spitString = value.Split(new char[] { ',' });
            int intValue = 0;
            foreach (var item in spitString)
            {
                try
                {
                    if (item != "")
                    {
                        // Each core number n adds 2^(n-1), so "1,3" gives 1 + 4 = 5. An entry that
                        // does not parse is skipped by the empty catch. A duplicate is added
                        // twice, so "2,2" gives 4, which is core 3. The entry "0" adds (int)0.5 =
                        // 0.
                        intValue += (int)Math.Pow(2, int.Parse(item) - 1);
                    }
                }
                catch { }
            }
            // If every entry is empty or invalid the sum stays 0, and this turns it into the
            // default -1.
            if (intValue <= 0)
            {
                intValue = -1;
            }
            CoreValue = intValue;
        }


        /// <summary>
        /// Returns a string of ints
        /// </summary>
        /// <returns> A String with int values</returns>
        public override string ToString()
        {
            if (CoreValue < 0)
            {
                return TwinCAT.Measurement.Scope.API.Properties.Resource.SelectedCPUCores_ToString_Default;
            }
            var returnString = "";
            // BitConverter yields the int's bytes in platform order. On little-endian machines bit
            // i of the BitArray is bit i of CoreValue.
            var ba = new BitArray(BitConverter.GetBytes(CoreValue));
            // Bits beyond the processor count are dropped, so mask 5 on a two-core machine prints
            // only "1".
            for (int i = 0; i < Math.Min(Environment.ProcessorCount, ba.Length); i++)
            {
                if (ba[i])
                {
                    if (returnString != "")
                    {
                        returnString = returnString + ",";
                    }
                    returnString += (i + 1).ToString();
                }
            }
            return returnString;
        }
    }
}
