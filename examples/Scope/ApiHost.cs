using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using TwinCAT.TypeSystem;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// The host's part for the scope API verbs, a .NET program of its own (the scope project
    /// registers its licence functions, which the licence stand-in refuses; see ApiSteps): it plays
    /// the PLC (an in-process ADS device at the NetId or another, port 851, with the symbols given as
    /// <c>name:TYPE</c>, TYPE a <see cref="Scope2DataType"/> name) and the Scope Server stand-in on that
    /// target, and creates a scope project with one ADS acquisition per symbol in its data pool and a YT
    /// chart whose axis group holds a channel for each (an IMAGE symbol gets an image marker instead).
    /// </summary>
    public sealed class ApiHost : IDisposable
    {
        private readonly AdsDevice plc;
        private readonly ScopeServer.ScopeServer server;
        private readonly Dictionary<string, Tuple<Symbol, Scope2DataType>> symbols = new Dictionary<string, Tuple<Symbol, Scope2DataType>>();

        public ScopeProject Project { get; }
        public ScopeServer.ScopeServer Server => server;
        public YTChart Chart { get; }

        /// <param name="plcNetId">Where the PLC runs when not at the project's NetId.</param>
        public ApiHost(string netId, IEnumerable<string> symbolTypes, string plcNetId = null)
        {
            var id = new AmsNetId(netId);
            plc = new AdsDevice(new AmsAddress(new AmsNetId(plcNetId ?? netId), 851), "PLC");
            server = new ScopeServer.ScopeServer(AdsRouter.LocalNetId);
            uint offset = 0;
            Project = new ScopeProject { Name = "Record" };
            Project.ProjectMessage += (s, e) => Console.WriteLine("message " + e.Type + ": " + e.Message);
            var pool = new DataPool();
            Project.AddMember(pool);
            foreach (var s in symbolTypes)
            {
                var type = (Scope2DataType)Enum.Parse(typeof(Scope2DataType), s.Split(':')[1]);
                var symbol = new Symbol(s.Split(':')[0], type.IsImage() ? new DataType(type.GetTcTypeName(), DataTypeCategory.Struct, ImageSize)
                    : (IDataType)new PrimitiveType(type.GetTcTypeName(), DataTypeConverter.Scope2ToAdsDatatype(type)), 0x4020, offset);
                plc.AddSymbol(symbol);
                symbols[symbol.InstancePath] = Tuple.Create(symbol, type);
                offset += (uint)symbol.Size;
                var acquisition = new AdsAcquisition { AmsNetId = id, SymbolName = symbol.InstancePath, DataType = type };
                if (type.IsImage())
                {
                    acquisition.VariableSize = ImageSize;
                    acquisition.BaseSampleTime = ImageSampleTime;
                }
                pool.AddMember(acquisition);
            }
            Chart = new YTChart();
            Project.AddMember(Chart);
            var group = Chart.SubMember.OfType<AxisGroup>().FirstOrDefault();
            if (group == null) { group = new AxisGroup(); Chart.AddMember(group); }
            group.Copy(pool.SubMember.OfType<Acquisition>().Where(a => !a.DataType.IsImage()).Cast<object>().ToList());
            // an image channel is shown by an image marker of the project (as its chart menu adds one)
            foreach (var image in pool.SubMember.OfType<Acquisition>().Where(a => a.DataType.IsImage()))
                Project.GetMarkerContainer(true).AddMember(new ImageMarker { ImageAcquisition = image });
        }

        /// <summary>Bytes of an image symbol: an Int64 byte count, then the bytes of the image file.</summary>
        public const int ImageSize = 8 + 16384;
        /// <summary>Sample time of an image channel (100 ns): 10 frames a second (a live image needs 100 ms or more).</summary>
        public const uint ImageSampleTime = 1000000;

        /// <summary>Sets the symbol to the value: a number, or for an image symbol a colour name, drawn
        /// as a small JPEG image of that colour (32 x 24 pixels), as a camera of the PLC would give it.</summary>
        public void Write(string symbol, string value)
        {
            var s = symbols[symbol];
            if (!s.Item2.IsImage())
            {
                Write(symbol, double.Parse(value));
                return;
            }
            var data = new MemoryStream();
            new byteImageSampleOperations().Write(new BinaryWriter(data), new ByteImage(CameraImage(value)));
            plc.Write(s.Item1.IndexGroup, s.Item1.IndexOffset, data.ToArray());
        }

        /// <summary>The camera's JPEG image of a colour (32 x 24 pixels).</summary>
        public static byte[] CameraImage(string colour)
        {
            var stream = new MemoryStream();
            using (var image = new Bitmap(32, 24))
            {
                using (var g = Graphics.FromImage(image))
                    g.Clear(Color.FromName(colour));
                image.Save(stream, ImageFormat.Jpeg);
            }
            return stream.ToArray();
        }

        /// <summary>Sets the symbol of the PLC to the value, as the PLC program would.</summary>
        public void Write(string symbol, double value)
        {
            var s = symbols[symbol];
            plc.Write(s.Item1.IndexGroup, s.Item1.IndexOffset, ScopeHost.Bytes(s.Item2, value));
        }

        public void Dispose()
        {
            Project.Dispose();
            server.Dispose();
            plc.Dispose();
        }
    }
}
