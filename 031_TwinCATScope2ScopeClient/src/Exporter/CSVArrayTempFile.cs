/*
 * Writes one array-valued scope channel into a temporary CSV file. It reuses the queued writer
 * thread, the read-back and the header logic of CSVTempFile, and changes only how array samples,
 * header cells and filler lines are formatted. Every array element is followed by ArraySeperator.
 * When ArraySeperator equals the column separator, each element lands in its own column, so header
 * cells and filler lines are padded with ArrayLength blank columns. Otherwise the whole array
 * stays in one column and the base header and filler formats are used.
 */
using System;
using System.Globalization;
using System.Text;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient.Exporter
{
    class CSVArrayTempFile : CSVTempFile
    {
        /// <summary>
        /// Written after each array element. It is compared with Seperator to choose between one
        /// column per element and one column for the whole array.
        /// </summary>
        char ArraySeperator;
        int ArrayLength;

        public CSVArrayTempFile(IScopeChannel channel, string DirectoryPath, int count, char Seperator, char ArraySeperator, NumberFormatInfo nfi, bool ScaleValue, bool IncludeUnit, long StartTime) : base(channel, DirectoryPath, count, Seperator, nfi, ScaleValue, IncludeUnit, StartTime)
        {
            this.ArraySeperator = ArraySeperator;
            // Taken once from the acquisition. It sizes the padding in header cells and filler
            // lines only; the number of elements written follows each sample array itself.
            ArrayLength = channel.Acquisition.ArrayLength;
        }

        protected internal override void OnIsExtendedChanged()
        {
            if (ArraySeperator == Seperator)
            {
                StringBuilder sb = new StringBuilder();

                // Filler for when this file has no rows left. It has one " sep" cell per element
                // plus one, and one more for the time column when extended. Example: ArrayLength 3
                // and extended gives start -2, so five " ;" cells are appended.
                int start = IsExtended ? -2 : -1;
                for (int i = start; i < ArrayLength; i++)
                    sb.AppendFormat(" {0}", Seperator);
                emptyLine = sb.ToString();
            }
            else
                base.OnIsExtendedChanged();
        }

        protected override string GetProperty(string Category, object YValue)
        {
            if (ArraySeperator == Seperator)
            {
                // The header row must span the element columns: an optional category cell, the
                // value cell, then ArrayLength blank cells. Example: "Name", "Ch", ';', length 2,
                // extended gives "Name;Ch; ; ;".
                StringBuilder sb = new StringBuilder();
                if (IsExtended)
                    sb.AppendFormat("{0}{1}", Category, Seperator);
                sb.AppendFormat("{0}{1}", YValue, Seperator);
                for (int i = 0; i < ArrayLength; i++)
                    sb.AppendFormat(" {0}", Seperator);

                return sb.ToString();
            }
            return base.GetProperty(Category, YValue);
        }

        protected override void WriteValue(object value)
        {
            // Unscaled elements: bool becomes 1 or 0, float and double use round-trip "R" with
            // nfi, and integers use plain ToString. The last element also gets a trailing
            // ArraySeperator. A value that is none of these array types writes nothing.
            if (value is bool[])
                foreach (var item in (bool[])value)
                    if (item)
                        writer.Write("1" + ArraySeperator);
                    else
                        writer.Write("0" + ArraySeperator);
            else if (value is sbyte[])
                foreach (var item in (sbyte[])value)
                    writer.Write(item.ToString() + ArraySeperator);
            else if (value is Int16[])
                foreach (var item in (Int16[])value)
                    writer.Write(item.ToString() + ArraySeperator);
            else if (value is Int32[])
                foreach (var item in (Int32[])value)
                    writer.Write(item.ToString() + ArraySeperator);
            else if (value is Int64[])
                foreach (var item in (Int64[])value)
                    writer.Write(item.ToString() + ArraySeperator);
            else if (value is float[])
                foreach (var item in (float[])value)
                    writer.Write(item.ToString("R", nfi) + ArraySeperator);
            else if (value is double[])
                foreach (var item in (double[])value)
                    writer.Write(item.ToString("R", nfi) + ArraySeperator);
            else if (value is byte[])
                foreach (var item in (byte[])value)
                    writer.Write(item.ToString() + ArraySeperator);
            else if (value is UInt16[])
                foreach (var item in (UInt16[])value)
                    writer.Write(item.ToString() + ArraySeperator);
            else if (value is UInt32[])
                foreach (var item in (UInt32[])value)
                    writer.Write(item.ToString() + ArraySeperator);
            else if (value is UInt64[])
                foreach (var item in (UInt64[])value)
                    writer.Write(item.ToString() + ArraySeperator);
        }
        protected override void WriteValue(object value, double sf, double off, ulong bm)
        {
            // Integers are masked with bm cut to the element width, multiplied by sf and shifted
            // by off. Floats skip the mask, and bool maps to off or off+sf. Example: Int16 0x1234,
            // bm 0xFF, sf 0.5, off 1 gives 0x34 = 52, then 27.
            if (value is bool[])
                foreach (var item in (bool[])value)
                    writer.Write((off + (item ? sf : 0)).ToString("R", nfi) + ArraySeperator);
            else if (value is sbyte[])
                foreach (var item in (sbyte[])value)
                    writer.Write((((item & (sbyte)bm) * sf) + off).ToString("R", nfi) + ArraySeperator);
            else if (value is Int16[])
                foreach (var item in (Int16[])value)
                    writer.Write((((item & (Int16)bm) * sf) + off).ToString("R", nfi) + ArraySeperator);
            else if (value is Int32[])
                foreach (var item in (Int32[])value)
                    writer.Write((((item & (Int32)bm) * sf) + off).ToString("R", nfi) + ArraySeperator);
            else if (value is Int64[])
                foreach (var item in (Int64[])value)
                    writer.Write((((item & (Int64)bm) * sf) + off).ToString("R", nfi) + ArraySeperator);
            else if (value is float[])
                foreach (var item in (float[])value)
                    writer.Write(((item * sf) + off).ToString("R", nfi) + ArraySeperator);
            else if (value is double[])
                foreach (var item in (double[])value)
                    writer.Write(((item * sf) + off).ToString("R", nfi) + ArraySeperator);
            else if (value is byte[])
                foreach (var item in (byte[])value)
                    writer.Write((((item & (byte)bm) * sf) + off).ToString("R", nfi) + ArraySeperator);
            else if (value is UInt16[])
                foreach (var item in (UInt16[])value)
                    writer.Write((((item & (UInt16)bm) * sf) + off).ToString("R", nfi) + ArraySeperator);
            else if (value is UInt32[])
                foreach (var item in (UInt32[])value)
                    writer.Write((((item & (UInt32)bm) * sf) + off).ToString("R", nfi) + ArraySeperator);
            else if (value is UInt64[])
                foreach (var item in (UInt64[])value)
                    writer.Write((((item & bm) * sf) + off).ToString("R", nfi) + ArraySeperator);
        }
    }
}
