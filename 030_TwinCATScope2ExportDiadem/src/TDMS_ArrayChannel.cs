/*
 * Maps an array-typed signal onto one TDMS channel per element. The constructor creates a native
 * channel for each element in the given group and wraps each in its own TDMS_Channel. When a batch
 * of samples arrives, each sample must be an array. Its element idx is forwarded to sub-channel
 * idx, one value per call. Min/max, properties and closing are passed on to those sub-channels
 * rather than handled by this object.
 */
using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Export.Diadem
{
    //-----------------------------------------------------------------------------
    // TDMS Channel for array values, one sub-channel per element
    // Inherits from TDMS_Channel
    //-----------------------------------------------------------------------------
    public class TDMS_ArrayChannel : TDMS_Channel
    {
        /// <summary>
        /// Element sub-channels in index order: Channels[i] receives element i of every sample and
        /// is named with the suffix "[i]".
        /// </summary>
        List<TDMS_Channel> Channels = new List<TDMS_Channel>();
        /// <summary>
        /// Number of sub-channels created. It is also the cut-off index past which array elements
        /// are ignored when values are added.
        /// </summary>
        int ArrayLength;
        //-----------------------------------------------------------------------------
        // Constructor
        public TDMS_ArrayChannel(String sName, CommonTdms.DDCDataType eType, IntPtr GroupHandle, String sDescription, String sUnitString, int ArrayLength, Double ScaleFactor = 1.0, Double Offset = 0.0, UInt64 BitMask = 0xffffffffffffffff, bool IncludeMinMax = false)
            : base(sName, eType, GroupHandle, ScaleFactor, Offset, BitMask, IncludeMinMax)
        {

            this.ArrayLength = ArrayLength;
            // Each pass creates a real channel in the group through DDC_AddChannel, so the group
            // ends up with ArrayLength separate channels rather than one channel holding arrays.
            for (int i = 0; i < ArrayLength; i++)
            {
                // For example, sName "Speed" with ArrayLength 3 yields "Speed[0]", "Speed[1]" and
                // "Speed[2]".
                String sName1 = String.Format("{0}[{1}]", sName, i);
                IntPtr ChannelHandle;
                ChannelHandle = (IntPtr)0;
                int iResult = CommonTdms.DDC_AddChannel(GroupHandle, eType, sName1, sDescription, sUnitString, ref ChannelHandle);
                // A negative result aborts the constructor, so no TDMS_ArrayChannel is returned
                // once any element channel fails.
                if (iResult < 0)
                {
                    throw new TDMSException(iResult, "DDC_AddChannel", "Error on creating channel");
                }

                // Every sub-channel gets the same data type, scaling, bit mask and min/max setting
                // as the array channel itself.
                Channels.Add(new TDMS_Channel(sName1, eType, ChannelHandle, ScaleFactor, Offset, BitMask, IncludeMinMax));
            }
        }

        //-----------------------------------------------------------------------------
        // Add Time or Channel Values     
        //
        // This is what should be uses everywhere
        public override void addChannelValues(object[] Values, int startIdx)
        {
            // Each entry from startIdx on is one sample whose value is a whole array. Entries
            // before startIdx are skipped.
            for (int i = startIdx; i < Values.Length; ++i)
            {
                var val = Values[i];
                // Only the typed arrays tested below are recognised. An entry of any other runtime
                // type, including null, adds nothing to any sub-channel.
                if (val is bool[])
                {
                    bool[] objArr = (bool[])val;
                    for (int idx = 0; idx < objArr.Length; idx++)
                    {
                        // Extra elements are dropped. For example, with ArrayLength 3 and a sample
                        // int[]{1,2,3,4}, Speed[0..2] get 1, 2, 3 and the 4 is ignored. A shorter
                        // sample leaves the higher sub-channels without a value for that sample.
                        if (idx >= this.ArrayLength) break;
                        // The element is wrapped in a one-item array with start 0. The sub-channel
                        // reads the runtime type from index 0 and so converts and scales it as a
                        // single value.
                        Channels[idx].addChannelValues(new object[] { objArr[idx] }, 0);
                    }
                }
                else if (val is sbyte[])
                {
                    sbyte[] objArr = (sbyte[])val;
                    for (int idx = 0; idx < objArr.Length; idx++)
                    {
                        if (idx >= this.ArrayLength) break;
                        Channels[idx].addChannelValues(new object[] { objArr[idx] }, 0);
                    }
                }
                else if (val is Int16[])
                {
                    Int16[] objArr = (Int16[])val;
                    for (int idx = 0; idx < objArr.Length; idx++)
                    {
                        if (idx >= this.ArrayLength) break;
                        Channels[idx].addChannelValues(new object[] { objArr[idx] }, 0);
                    }
                }
                else if (val is Int32[])
                {
                    Int32[] objArr = (Int32[])val;
                    for (int idx = 0; idx < objArr.Length; idx++)
                    {
                        if (idx >= this.ArrayLength) break;
                        Channels[idx].addChannelValues(new object[] { objArr[idx] }, 0);
                    }
                }
                else if (val is Int64[])
                {
                    Int64[] objArr = (Int64[])val;
                    for (int idx = 0; idx < objArr.Length; idx++)
                    {
                        if (idx >= this.ArrayLength) break;
                        Channels[idx].addChannelValues(new object[] { objArr[idx] }, 0);
                    }
                }
                else if (val is Single[])
                {
                    Single[] objArr = (Single[])val;
                    for (int idx = 0; idx < objArr.Length; idx++)
                    {
                        if (idx >= this.ArrayLength) break;
                        Channels[idx].addChannelValues(new object[] { objArr[idx] }, 0);
                    }
                }
                else if (val is Double[])
                {
                    Double[] objArr = (Double[])val;
                    for (int idx = 0; idx < objArr.Length; idx++)
                    {
                        if (idx >= this.ArrayLength) break;
                        Channels[idx].addChannelValues(new object[] { objArr[idx] }, 0);
                    }
                }
                else if (val is byte[])
                {
                    byte[] objArr = (byte[])val;
                    for (int idx = 0; idx < objArr.Length; idx++)
                    {
                        if (idx >= this.ArrayLength) break;
                        Channels[idx].addChannelValues(new object[] { objArr[idx] }, 0);
                    }
                }
                else if (val is UInt16[])
                {
                    UInt16[] objArr = (UInt16[])val;
                    for (int idx = 0; idx < objArr.Length; idx++)
                    {
                        if (idx >= this.ArrayLength) break;
                        Channels[idx].addChannelValues(new object[] { objArr[idx] }, 0);
                    }
                }
                else if (val is UInt32[])
                {
                    UInt32[] objArr = (UInt32[])val;
                    for (int idx = 0; idx < objArr.Length; idx++)
                    {
                        if (idx >= this.ArrayLength) break;
                        Channels[idx].addChannelValues(new object[] { objArr[idx] }, 0);
                    }
                }
                else if (val is UInt64[])
                {
                    UInt64[] objArr = (UInt64[])val;
                    for (int idx = 0; idx < objArr.Length; idx++)
                    {
                        if (idx >= this.ArrayLength) break;
                        Channels[idx].addChannelValues(new object[] { objArr[idx] }, 0);
                    }
                }

            }
        }



        //-----------------------------------------------------------------------------
        public override void SetMinMax()
        {
            // Each sub-channel writes its own minimum and maximum properties. The array channel
            // itself keeps no combined range.
            foreach (var channel in Channels)
            {
                channel.SetMinMax();
            }

  
        }
        //-----------------------------------------------------------------------------
        public override void AddProperty(string name, object value)
        {
            // A property is attached to the first element channel only. When no sub-channels
            // exist, as with ArrayLength 0, the call is ignored.
            if (Channels.Count > 0)
                Channels[0].AddProperty(name, value);
        }
        //-----------------------------------------------------------------------------
        // Close this object and release all memory
        public override void Close()
        {
            // Sub-channels are closed before the base Close, which releases this node.
            foreach (var channel in Channels)
            {
                channel.Close();
            }

            base.Close();
        }
    }

}
