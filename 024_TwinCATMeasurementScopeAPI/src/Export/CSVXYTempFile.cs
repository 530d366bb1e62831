/*
 * Extends the temporary export file to channels with an X and a Y value per sample, writing X, the
 * separator, then Y on each line. X uses data usage index 0 and Y index 1. Scaling, blank rows and
 * header cells are built per axis in the same way the base class handles Y.
 */
using System;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Export
{
    internal class CSVXYTempFile : CSVTempFile
    {

        protected bool ScaleX;
        protected double XScaleFactor = 1;
        protected double XOffset;
        protected ulong XBitMask = ulong.MaxValue;
        protected ClientChannel XChannel;
        protected override void Initialize()
        {
            base.Initialize();
            // base.Initialize calls the overridden InitializeScale, so X scaling is already set
            // here; only the X client channel is still needed.
            XChannel = FindClientChannel(DataUsageByIndex(0));
        }

        protected override void InitializeScale()
        {
            base.InitializeScale();


            var X = channel.FirstOrDefault(x => x.Usage == DataUsageByIndex(0));
            XScaleFactor = IncludeUnit ? X.ScaleResult : X.ScaleFactor;
            XOffset = IncludeUnit ? X.OffsetResult : X.Offset;
            XBitMask = X.BitMask;
            // As for Y, scaling is applied only when the factor, offset or mask changes the value.
            ScaleX = XScaleFactor != 1 || XOffset != 0 || XBitMask != ulong.MaxValue;
        }

        protected internal override void OnIsExtendedChanged()
        {
            // One more blank cell than the base class, for the X column.
            if (IsExtended)
                emptyLine = string.Format(" {0} {1} ", Seperator, Seperator);
            else
                emptyLine = string.Format(" {0} ", Seperator);
        }

        public override void WriteValues(DisplayFrameEventArgs.ChannelFrame frame)
        {
            SingleChannelFrame X = frame[XChannel];
            SingleChannelFrame Y = frame[YChannel];

            WriteIteration = 0;
            // The loop counts Y samples and uses Y timestamps for X too, so both frames are read
            // at the same index.
            while (WriteIteration < Y.Values.Count)
            {
                if (TryWriteTime(Y.Times[WriteIteration]))
                {
                    WriteScaleValue(X.Values[WriteIteration], ScaleX, XScaleFactor, XOffset, XBitMask);
                    Write(Seperator);
                    WriteScaleValue(Y.Values[WriteIteration], ScaleY, YScaleFactor, YOffset, YBitMask);
                    WriteLine();
                }
                WriteIteration++;
            }
        }

        public override string GetProperty(HeaderKonfig header)
        {
            // The name row gets one header cell per axis, the channel name followed by " X" or "
            // Y".
            if (header == HeaderKonfig.Name)
                return GetProperty("Name", channel.Name + " X", channel.Name + " Y");
            var interX = channel.FirstOrDefault(x => x.Usage == DataUsageByIndex(0));
            var interY = channel.FirstOrDefault(x => x.Usage == DataUsageByIndex(1));
            return GetProperty(header, interX, interY);
        }
    }
}
