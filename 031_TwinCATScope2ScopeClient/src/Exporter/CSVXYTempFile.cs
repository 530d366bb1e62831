/*
 * Writes an XY channel to a temporary CSV file, extending CSVTempFile so that each row carries an
 * X value and a Y value in two columns. X gets its own scaling from the channel's X style,
 * computed the same way the base constructor computes Y. Header cells and filler lines also gain
 * the extra column. The queue, worker thread and read-back are inherited unchanged; only
 * WriteValues, the per-row WriteValue, header formatting and emptyLine differ.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient.Exporter
{
    class CSVXYTempFile : CSVTempFile
    {
        protected IScopeXYChannel xychannel;

        /// <summary>
        /// Plays the role of ScaleY for the X column. The identity values below leave X unscaled.
        /// </summary>
        protected bool ScaleX = false;
        protected double XScaleFactor = 1;
        protected double XOffset;
        protected UInt64 XBitMask = 0xffffffffffffffff;

        public CSVXYTempFile(IScopeXYChannel channel, string DirectoryPath, int count, char Seperator, NumberFormatInfo nfi, bool ScaleValues, bool IncludeUnit, long StartTime) : base(channel, DirectoryPath, count, Seperator, nfi, ScaleValues, IncludeUnit, StartTime)
        {
            if (ScaleValues)
            {
                // The unit conversion comes first, then the X style. Example: unit scale 2, unit
                // offset 1, XScaleFactor 0.5, XOffset 4 give factor 1 and offset 4.5, and the
                // non-zero offset turns ScaleX on.
                XScaleFactor = IncludeUnit ? channel.Style.XResultingUnit.UnitScaleResult * channel.Style.XScaleFactor : channel.Style.XScaleFactor;
                XOffset = IncludeUnit ? channel.Style.XScaleFactor * channel.Style.XResultingUnit.UnitOffsetResult + channel.Style.XOffset : channel.Style.XOffset;
                XBitMask = channel.Style.XBitMask;

                ScaleX = (XScaleFactor != 1) || (XOffset != 0) || (XBitMask != 0xffffffffffffffff);
            }
            this.xychannel = channel;
        }

        protected internal override void OnIsExtendedChanged()
        {
            // One blank cell more than the base filler, for the X column.
            if (IsExtended)
                emptyLine = string.Format(" {0} {0} ", Seperator);
            else
                emptyLine = string.Format(" {0} ", Seperator);
        }

        protected override void WriteValue(double TimeStamp, object xvalue, object yvalue)
        {
            // Uses the same time filter as the base class, so the X and Y of a sample are written
            // or skipped together.
            if ((lastExportTime < TimeStamp) || (lastExportTime == 0))
            {
                lastExportTime = TimeStamp;

                if (IsExtended)
                    WriteTime(TimeStamp);

                if (ScaleX)
                    WriteValue(xvalue, XScaleFactor, XOffset, XBitMask);
                else
                    WriteValue(xvalue);

                // Separates X from Y. When extended, WriteTime has already ended the time cell
                // with its own separator.
                writer.Write(Seperator);

                if (ScaleY)
                    WriteValue(yvalue, YScaleFactor, YOffset, YBitMask);
                else
                    WriteValue(yvalue);

                writer.WriteLine();
            }
        }
        /// <summary>
        /// xValues is indexed with the same i as yValues, so it must be at least as long.
        /// </summary>
        public override void WriteValues(List<long> Times, List<object> xValues, List<object> yValues)
        {
            //values @ every TimeSet
            for (int i = 0; i < yValues.Count; i++)
            {
                double timestamp = (Times[i] - StartTime) / 10000.0;
                WriteValue(timestamp, xValues[i], yValues[i]);
            }
        }

        protected virtual string GetProperty(string Category, object XValue, object YValue)
        {
            // Extended headers read "Category;X;Y"; otherwise "X;Y".
            if (IsExtended)
                return string.Format("{0}{1}{2}{1}{3}", Category, Seperator, XValue, YValue);
            return string.Format("{0}{1}{2}", XValue, Seperator, YValue);
        }

        public override string GetProperty(HeaderKonfig header)
        {
            switch (header)
            {
                case HeaderKonfig.Name:
                    {
                        // The channel name fills both cells, with " X" and " Y" suffixes.
                        return GetProperty("Name", channel.Name + " X", channel.Name + " Y");
                    }
                case HeaderKonfig.SymbolComment:
                    {
                        return GetProperty("SymbolComment", xychannel.XAcquisition.SymbolComment, channel.Acquisition.SymbolComment);
                    }
                case HeaderKonfig.DataType:
                    {
                        return GetProperty("Data-Type", xychannel.XAcquisition.DataType, channel.Acquisition.DataType);
                    }
                case HeaderKonfig.SampleTime:
                    {
                        // Both cells use the Y acquisition's sample time, scaled to ms as in the
                        // base class.
                        double st = channel.Acquisition.SampleTime / 10000.0;
                        return GetProperty("SampleTime[ms]", st, st);
                    }
                case HeaderKonfig.VariableSize:
                    {
                        return GetProperty("VariableSize", xychannel.XAcquisition.VariableSize, channel.Acquisition.VariableSize);
                    }
                case HeaderKonfig.SymbolBased:
                    {
                        return GetProperty("SymbolBased", xychannel.XAcquisition.IsSymbolBased, channel.Acquisition.IsSymbolBased);
                    }
                case HeaderKonfig.IndexGroup:
                    {
                        return GetProperty("IndexGroup", xychannel.XAcquisition.IndexGroup, channel.Acquisition.IndexGroup);
                    }
                case HeaderKonfig.IndexOffset:
                    {
                        return GetProperty("IndexOffset", xychannel.XAcquisition.IndexOffset, channel.Acquisition.IndexOffset);
                    }
                case HeaderKonfig.SymbolName:
                    {
                        return GetProperty("SymbolName", xychannel.XAcquisition.SymbolName, channel.Acquisition.SymbolName);
                    }
                case HeaderKonfig.NetID:
                    {
                        return GetProperty("NetID", xychannel.XAcquisition.AmsNetIdString, channel.Acquisition.AmsNetIdString);
                    }
                case HeaderKonfig.Port:
                    {
                        return GetProperty("Port", xychannel.XAcquisition.TargetPort, channel.Acquisition.TargetPort);
                    }
                case HeaderKonfig.Offset:
                    {
                        return GetProperty("Offset", channel.Style.XOffset, channel.Style.Offset);
                    }
                case HeaderKonfig.ScaleFactor:
                    {
                        return GetProperty("ScaleFactor", channel.Style.XScaleFactor, channel.Style.ScaleFactor);
                    }
                case HeaderKonfig.BitMask:
                    {
                        var cs = string.Format("0x{0:x}", channel.Style.BitMask);
                        var xs = string.Format("0x{0:x}", channel.Style.XBitMask);

                        // The X mask goes first to match the column order.
                        return GetProperty("BitMask", xs, cs);
                    }
                case HeaderKonfig.Unit:
                    {
                        return GetProperty("Unit", channel.Style.XResultingUnit, channel.Style.ResultingUnit);
                    }
                case HeaderKonfig.UnitScaleFactor:
                    {
                        return GetProperty("Unit ScaleFactor", channel.Style.XResultingUnit.UnitScaleResult, channel.Style.ResultingUnit.UnitScaleResult);
                    }
                case HeaderKonfig.UnitOffset:
                    {
                        return GetProperty("Unit Offset", channel.Style.XResultingUnit.UnitOffsetResult, channel.Style.ResultingUnit.UnitOffsetResult);
                    }
                default:
                    {
                        return GetProperty(" ", " ", " ");
                    }
            }
        }
    }
}
