using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;


using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;

using CalreTra.TcBaseData;
using Privalix.TcMbxGateway;



namespace CalreTra.TcDriveManagerLib
{
    public class CoEData : CoEDataItem
    {

        public CoEData() : base(null) { }

        public override ParaData Clone(ParaData parent)
        {
            // The base clone is made without a parent, and ObjectInProfile is cloned so that the
            // copy does not share it.
            CoEDataItem retval = (CoEDataItem)base.Clone(null);
            CoEData coeTwinSafeData = new CoEData();
            retval.CopyTo(coeTwinSafeData);
			if (ObjectInProfile != null)
			{
				coeTwinSafeData.ObjectInProfile = ObjectInProfile.Clone();
			}

            return coeTwinSafeData;
        }

        public ObjectType ObjectInProfile { get; internal set; }
        public bool IsList
        {
            get
            {
                // An empty item list counts as a single value.
                return Items != null && Items.Count > 0;
            }
        }

        public byte[] GetStartuplistBinaryArrFromValue(WhichValue wv)
        {
            if (IsList)
            {
                int sizeinbytes = BitSize / 8;
                byte[] ret = new byte[sizeinbytes];
                //Fill array with 0
                for (int i = 0; i < sizeinbytes; i++)
                {
                    ret[i] = 0;
                }
                foreach (CoEDataItem di in Items)
                {
                    byte[] values = di.GetBinaryArrFromValue(wv);
                    if (values != null && values.Length > 0)
                    {
                        // Each sub-entry is copied bit by bit to its bit offset, so packed entries
                        // that share a byte keep each other's bits. Example: BitOffs 20 writes
                        // from bit 4 of byte 2.
                        int bitcount = Math.Min(di.BitSize, values.Length * 8);
                        for (int b = 0; b < bitcount; b++)
                        {
                            int pos = (int)di.BitOffs + b;
                            int mask = 1 << (pos % 8);
                            if ((values[b / 8] & (1 << (b % 8))) != 0)
                            {
                                ret[pos / 8] |= (byte)mask;
                            }
                            else
                            {
                                ret[pos / 8] &= (byte)~mask;
                            }
                        }

                    }
                }

                return ret;
            }
            else
            {
                return base.GetBinaryArrFromValue(wv);
            }

        }

        public void SetValueFromStartuplistBinaryArr(WhichValue wv, byte[] byteArr, CultureInfo culture)
        {
            if (IsList)
            {
                // first task, determine the number of objects
                CoEDataItem dia = (CoEDataItem)Items[0];

                // the block write does not write the coe entries on startup, the application decides, 
                // whether a block is written or single datatypes
                if (wv != WhichValue.SetValue || Index != 0xF030)
                {
                    _SetItemValueFromCompleteBinaryArr(dia, wv, byteArr);
                }
                // A null count leaves items 1 and up untouched.
                double? val = dia.TryGetDoubleValueInUnit(wv, culture, false);
                if (val != null)
                {
                    int cnt = (int)val;
                    // this leads to an overflow, if the 
                    // number of coeitems read from the coe data is higher than Items.Count + 1
                    // e.g. FB_FW_FileMotControl has .NumberOfModes of type BYTE, which is 1 byte
                    // this may overflow with higher values
                    // introducing a constrain on it
                    if (cnt > 0)
                    {
                        // Item 0 holds the entry count, so the data items run from 1 to count; the
                        // +1 covers item 0. Example: a count of 3 with 10 items reads items 1..3,
                        // and a count of 200 with 10 items stops at item 9.
                        cnt = Math.Min(cnt + 1, Items.Count);
                        for (int i = 1; i < cnt; i++)
                        {
                            dia = (CoEDataItem)Items[i];
                            _SetItemValueFromCompleteBinaryArr(dia, wv, byteArr);
                        }
                    }


                }
            }
            else
            {
                SetValueFromBinaryArr(wv, byteArr, 0);
            }
        }

		/// <summary>
		/// subroutine for SetValueFromStartuplistBinaryArr, 
		/// since startuplist data seems to have a different byte structure
		/// </summary>
		/// <param name="coeitem"></param>
		/// <param name="wv"></param>
		/// <param name="byteArr"></param>
        private void _SetItemValueFromCompleteBinaryArr(CoEDataItem coeitem, WhichValue wv, byte[] byteArr)
        {
            int startbyte = (int)Math.Floor((double)coeitem.BitOffs / 8);
            // The end byte is rounded up from the bit offset inside the first byte plus BitSize, so
            // an item that starts part way into a byte and crosses a byte boundary keeps its last byte.
            int endbyte = startbyte + (int)Math.Ceiling((double)(coeitem.BitOffs % 8 + coeitem.BitSize) / 8);
            List<byte> partByteArray = new List<byte>();
            for (int i = startbyte; i < endbyte; i++)
            {
                // Bytes past the end of the input are skipped, so a short array gives a partial
                // slice, and an item that lies wholly outside it is left unchanged.
                if (i < byteArr.Length)
                {
                    partByteArray.Add(byteArr[i]);
                }
            }
            if (partByteArray.Count > 0)
            {
                // This is the bit offset left inside the first copied byte. Example: BitOffs 20
                // gives startbyte 2 and sublaybit 4.
                int sublaybit = coeitem.BitOffs - (startbyte * 8);
                coeitem.SetValueFromBinaryArr(wv, partByteArray.ToArray(), sublaybit);
            }
        }

    }
}
