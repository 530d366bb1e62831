/*
 * Extends the X-Y temporary file with a Z value, writing X, Y and Z, each followed by a separator
 * except the last, on every line. Z uses data usage index 2. Because DataUsageByIndex falls back
 * to the last usage, fewer usages reuse that last one for Z. Scaling and header cells follow the
 * same per-axis pattern as X and Y.
 */
using System;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API.Export
{
    internal class CSVXYZTempFile : CSVXYTempFile
    {

        protected bool ScaleZ;
        protected double ZScaleFactor = 1;
        protected double ZOffset;
        protected ulong ZBitMask = ulong.MaxValue;
        protected ClientChannel ZChannel;
        protected override void Initialize()
        {
            base.Initialize();
            // The base chain has already set up Y and X; Z's client channel is found last.
            ZChannel = FindClientChannel(DataUsageByIndex(2));
        }

        protected override void InitializeScale()
        {
            base.InitializeScale();


            var Z = channel.FirstOrDefault(x => x.Usage == DataUsageByIndex(2));
            ZScaleFactor = IncludeUnit ? Z.ScaleResult : Z.ScaleFactor;
            ZOffset = IncludeUnit ? Z.OffsetResult : Z.Offset;
            ZBitMask = Z.BitMask;
            // Z is scaled only when its factor, offset or mask changes the value.
            ScaleZ = ZScaleFactor != 1 || ZOffset != 0 || ZBitMask != ulong.MaxValue;
        }

        protected internal override void OnIsExtendedChanged()
        {
            if (IsExtended)
                emptyLine = string.Format(" {0} {1} ", Seperator, Seperator);
            else
                emptyLine = string.Format(" {0} ", Seperator);
        }

        public override void WriteValues(DisplayFrameEventArgs.ChannelFrame frame)
        {
            SingleChannelFrame X = frame[XChannel];
            SingleChannelFrame Y = frame[YChannel];
            SingleChannelFrame Z = frame[ZChannel];

            WriteIteration = 0;
            // Y's sample count and timestamps drive the loop; X and Z values are taken at the same
            // index.
            while (WriteIteration < Y.Values.Count)
            {
                if (TryWriteTime(Y.Times[WriteIteration]))
                {
                    WriteScaleValue(X.Values[WriteIteration], ScaleX, XScaleFactor, XOffset, XBitMask);
                    Write(Seperator);
                    WriteScaleValue(Y.Values[WriteIteration], ScaleY, YScaleFactor, YOffset, YBitMask);
                    Write(Seperator);
                    // Z uses its own factor, offset and mask, set by InitializeScale.
                    WriteScaleValue(Z.Values[WriteIteration], ScaleZ, ZScaleFactor, ZOffset, ZBitMask);
                    WriteLine();
                }
                WriteIteration++;
            }
        }

        public override string GetProperty(HeaderKonfig header)
        {
            // The name row gets three header cells, the channel name followed by " X", " Y" and "
            // Z".
            if (header == HeaderKonfig.Name)
                return GetProperty("Name", channel.Name + " X", channel.Name + " Y", channel.Name + " Z");
            var interX = channel.FirstOrDefault(x => x.Usage == DataUsageByIndex(0));
            var interY = channel.FirstOrDefault(x => x.Usage == DataUsageByIndex(1));
            var interZ = channel.FirstOrDefault(x => x.Usage == DataUsageByIndex(2));
            // Each interpreter becomes one cell of the header row, in X, Y, Z order to match the
            // data columns.
            return GetProperty(header, interX, interY, interZ);
        }
    }
}
