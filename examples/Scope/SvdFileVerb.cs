using System;
using System.IO;
using System.Linq;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// Writes a recorded data file as the scope server stores one (binary header with one entry
    /// per channel, the channels' sample blocks, the configuration at the end), then reads its
    /// header and its configuration back.
    /// </summary>
    public class SvdFileVerb : IVerb
    {
        public string Name => "svdfile";
        public string Usage => "<config.tcscope> <out.svd>  (recorded data file: header, sample blocks, configuration)";

        public int Run(string[] args)
        {
            IScopeView scope = ScopeXmlSerializer.ReadScope(args[0]);
            // Only enabled channels get a header entry. Their order here fixes entry index i and
            // handle i + 1.
            var channels = scope.Charts.SelectMany(c => c.YAxes).SelectMany(a => a.Channels).Where(c => !c.Acquisition.Disabled).ToList();
            var header = new DataConfigFileHeader(channels.Count);
            var ops = new doubleSampleOperations();
            using (var file = File.Create(args[1]))
            {
                var writer = new BinaryWriter(file);
                // Reserves room for the header at the start of the file. The header is written
                // last, once every offset is known.
                file.Position = header.BufferSize;
                for (int i = 0; i < channels.Count; i++)
                {
                    uint sampleTime = channels[i].Acquisition.SampleTime;
                    // 50 samples at x = n·sampleTime with amplitude i + 1. Channel 0 therefore
                    // peaks near 1 (sin 1.6 ≈ 0.9996 at n = 8) and channel 1 near 2.
                    var samples = Enumerable.Range(0, 50).Select(n => new DataPoint<double>(n * sampleTime, Math.Sin(n / 5.0) * (i + 1)));
                    byte[] block = new DataBlock<double>((uint)i, samples, 0, 50 * sampleTime, sampleTime, ops).ToAdsBuffer();
                    // Handles start at 1. The same handle goes into the channel's configuration,
                    // so the stored configuration can be matched to its block.
                    header.ChannelInfos[i].Handle = i + 1;
                    channels[i].Acquisition.FileHandle = i + 1;
                    // Absolute file offset, taken before the block is written.
                    header.ChannelInfos[i].ChannelStart = file.Position;
                    header.ChannelInfos[i].ChannelSize = block.Length;
                    writer.Write(block);
                }
                var xml = new MemoryStream();
                ScopeXmlSerializer.WriteScope(scope, xml);
                byte[] config = xml.ToArray();
                // The configuration follows directly after the last sample block.
                header.ConfigStart = file.Position;
                header.ConfigSize = config.Length;
                writer.Write(config);
                // Overwrite the reserved space. This must come after all ChannelStart, ChannelSize
                // and Config values have been set.
                file.Position = 0;
                header.ToStream(writer);
                writer.Flush();
            }
            using (var file = File.OpenRead(args[1]))
            {
                var read = new DataConfigFileHeader(file);
                Console.WriteLine(args[1] + ": " + read.Channels + " channel(s), configuration at " + read.ConfigStart + " (" + read.ConfigSize + " bytes)");
                foreach (DataConfigFileHeader.ChannelConfigInfo info in read.ChannelInfos)
                {
                    file.Position = info.ChannelStart;
                    var block = new DataBlock<double>(new BinaryReader(file).ReadBytes((int)info.ChannelSize), ops);
                    // IndexOf maps the handle back to a header position. This lines up with
                    // channels only because entries were written in the same order.
                    Console.WriteLine("  channel " + info.Handle + " (" + channels[read.IndexOf(info.Handle)].Name + "): " + info.ChannelSize + " bytes at " + info.ChannelStart
                        + ", " + block.Samples.Count + " samples, max " + block.Samples[block.IndexOfMaxValue].yValue.ToString("0.###"));
                }
            }
            Console.WriteLine("configuration in the file: " + ScopeXmlSerializer.ReadScope(args[1]).Title);
            return 0;
        }
    }
}
