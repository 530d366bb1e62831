using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tests.Diadem
{
    /// <summary>Reads a little-endian TDMS file, segment by segment: each object's properties and values by path.</summary>
    public class TdmsReader
    {
        public readonly Dictionary<string, Dictionary<string, object>> Properties = new Dictionary<string, Dictionary<string, object>>();
        public readonly Dictionary<string, List<object>> Values = new Dictionary<string, List<object>>();

        /// <summary>
        /// Every object's properties are merged across segments, and a later segment overwrites an
        /// earlier value of the same name. Values are appended in segment order.
        /// </summary>
        public TdmsReader(string path)
        {
            using (var r = new BinaryReader(File.OpenRead(path)))
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    // The segment lead-in must have a non-zero table-of-contents mask and version
                    // 4713.
                    if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "TDSm" || r.ReadInt32() == 0 || r.ReadInt32() != 4713)
                        throw new InvalidDataException("no TDMS 2.0 segment");
                    // Both offsets count from the end of the lead-in, which is saved as start.
                    long next = r.ReadInt64(), rawOffset = r.ReadInt64(), start = r.BaseStream.Position;
                    var raw = new List<Tuple<string, int, long>>();
                    for (int objects = r.ReadInt32(); objects > 0; objects--)
                    {
                        string obj = Text(r);
                        // A raw data index of -1 means the object has no values in this segment.
                        if (r.ReadInt32() != -1)
                        {
                            int type = r.ReadInt32();
                            r.ReadInt32();
                            raw.Add(Tuple.Create(obj, type, r.ReadInt64()));
                            // String channels carry an extra 64-bit total byte size after the
                            // value count.
                            if (type == 0x20) r.ReadInt64();
                        }
                        if (!Properties.ContainsKey(obj))
                        {
                            Properties[obj] = new Dictionary<string, object>();
                            Values[obj] = new List<object>();
                        }
                        for (int n = r.ReadInt32(); n > 0; n--)
                        {
                            string name = Text(r);
                            Properties[obj][name] = Value(r, r.ReadInt32());
                        }
                    }
                    // The raw data is read one channel block after another, in the order the
                    // objects were listed.
                    r.BaseStream.Position = start + rawOffset;
                    foreach (var channel in raw)
                    {
                        if (channel.Item2 != 0x20)
                            for (long i = 0; i < channel.Item3; i++) Values[channel.Item1].Add(Value(r, channel.Item2));
                        else
                        {
                            // A string block stores the end offset of each string first, then the
                            // joined UTF-8 bytes. Each length is the difference to the previous
                            // end.
                            var ends = new uint[channel.Item3];
                            for (long i = 0; i < ends.Length; i++) ends[i] = r.ReadUInt32();
                            for (long i = 0; i < ends.Length; i++)
                                Values[channel.Item1].Add(Encoding.UTF8.GetString(r.ReadBytes((int)(ends[i] - (i > 0 ? ends[i - 1] : 0)))));
                        }
                    }
                    r.BaseStream.Position = start + next;
                }
        }

        static string Text(BinaryReader r) => Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()));

        static object Value(BinaryReader r, int type)
        {
            switch (type)
            {
                case 2: return r.ReadInt16();
                case 3: return r.ReadInt32();
                case 5: return r.ReadByte();
                case 9: return r.ReadSingle();
                case 10: return r.ReadDouble();
                case 0x20: return Text(r);
                case 0x44:
                    ulong fraction = r.ReadUInt64();
                    // A timestamp is a 64-bit fraction of 2^-64 s followed by whole seconds since
                    // 1904 UTC. A fraction of 2^63 is 0.5 s, which is 5,000,000 ticks.
                    return new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(r.ReadInt64()).AddTicks((long)Math.Round(fraction / Math.Pow(2, 64) * 1e7));
                default: throw new InvalidDataException("TDMS type " + type);
            }
        }
    }
}
