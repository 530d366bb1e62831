using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using TwinCAT.Measurement.Export.Utilities;

namespace Examples.Scope
{
    /// <summary>
    /// The host's recording for the export jobs: a CSV table (';' separated, '.' decimal mark)
    /// read as export source. The first column is the time in seconds since 1970-01-01 UTC, each
    /// other column a channel given as path[:type] ("Axis.fPos:LREAL", "aTemp[0]:REAL",
    /// "sName:STRING(20)"; LREAL when no type is given). Dots make structs, [i] arrays (from 0).
    /// </summary>
    public class TableSource : ISource
    {
        /// <summary>
        /// The Unix epoch expressed as a file time (100 ns ticks since 1601 UTC).
        /// </summary>
        private static readonly long Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToFileTimeUtc();
        private readonly string _path;
        private readonly List<TableChannel> _channels = new List<TableChannel>();
        private readonly List<TableChannel> _leaves = new List<TableChannel>();
        private readonly List<long> _times = new List<long>();
        private readonly List<string[]> _rows = new List<string[]>();
        private IChannel[] _read;
        private long _start, _end;
        private bool _withTime;

        public TableSource(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Rounds to whole ticks. For example, 1.5 s gives Epoch + 15,000,000.
        /// </summary>
        public static long ToFileTime(double seconds) => Epoch + (long)Math.Round(seconds * 1e7);

        public ReadOnlyCollection<IProperty> GlobalProperties => new List<IProperty> { new SingleProperty<string>("Path", _path) }.AsReadOnly();
        public ReadOnlyCollection<IHierarchyChannel> Channels => _channels.OfType<IHierarchyChannel>().ToList().AsReadOnly();
        public ReadOnlyCollection<IChannel> SelectedChannels => _leaves.OfType<IChannel>().ToList().AsReadOnly();
        public bool CanHandleSyncPull => true;
        public bool CanAsyncPush => false;
        public int CanHandleColumn => 0;
        public int CanHandleRows => 1;
        public string Name => Path.GetFileNameWithoutExtension(_path);
        public bool UseOversampling { get; set; }
        /// <summary>
        /// Both return 0 when there are no rows. Start and end are taken from the first and last
        /// rows, so rows are expected in ascending time.
        /// </summary>
        public long StartTime => _times.FirstOrDefault();
        public long EndTime => _times.LastOrDefault();

        public void Init()
        {
            // Blank lines are dropped. The first remaining line is the header, and a file with no
            // lines makes lines[0] throw.
            string[] lines = File.ReadAllLines(_path).Where(l => l.Trim().Length > 0).ToArray();
            string[] header = lines[0].Split(';');
            foreach (string line in lines.Skip(1))
            {
                string[] cells = line.Split(';');
                // The time cell must use '.' as the decimal mark, or Init throws.
                _times.Add(ToFileTime(double.Parse(cells[0], CultureInfo.InvariantCulture)));
                _rows.Add(cells);
            }
            // The sample time is the spacing of the first two rows only; 0.001 s steps give 10000
            // ticks. With fewer than two rows it defaults to 10000 (1 ms).
            ulong sampleTime = _times.Count > 1 ? (ulong)(_times[1] - _times[0]) : 10000;
            for (int c = 1; c < header.Length; c++)
            {
                string[] nameType = header[c].Split(':');
                var leaf = Add(nameType[0].Trim(), nameType.Length > 1 ? nameType[1].Trim() : "LREAL", sampleTime);
                // Columns start at 1 because 0 is the time. Struct and array nodes keep Column 0,
                // so Value returns null for them.
                leaf.Column = c;
                // Only leaves are selectable. A header repeated verbatim adds the same node twice,
                // and the later column wins.
                _leaves.Add(leaf);
            }
        }

        public Task InitAsync() => Task.Run(() => Init());

        /// <summary>The channel at the path, with the structs and arrays above it.</summary>
        private TableChannel Add(string path, string type, ulong sampleTime)
        {
            List<TableChannel> level = _channels;
            TableChannel channel = null;
            string fullName = null;
            // "aTemp[0]" yields "aTemp" and "[0]"; "Axis.fPos" yields "Axis" and "fPos".
            foreach (Match m in Regex.Matches(path, @"([^.\[]+)|\[(\d+)\]"))
            {
                bool element = m.Groups[2].Success;
                string name = element ? "[" + m.Groups[2].Value + "]" : m.Value;
                // Elements join without a dot ("aTemp[0]"), members with one ("Axis.fPos").
                fullName = fullName == null ? name : element ? fullName + name : fullName + "." + name;
                if (channel != null)
                {
                    // A parent becomes an array if any child is an element and a struct if any
                    // child is a name. Mixed columns set both flags.
                    channel.IsArray |= element;
                    channel.IsStruct |= !element;
                }
                // Reuse a node of the same name, so columns that share a prefix share their
                // parents.
                var next = level.FirstOrDefault(x => x.Name == name);
                if (next == null)
                {
                    next = new TableChannel(name, fullName, sampleTime);
                    level.Add(next);
                }
                channel = next;
                level = next.Children;
            }
            // The path must contain at least one name, or channel is still null here.
            channel.SetType(type);
            return channel;
        }

        /// <summary>
        /// Only stores the request; rows are produced by ReadRowValues. StartWithTime is never
        /// changed.
        /// </summary>
        public void InitRead(IChannel[] Channels, long StartTime, long EndTime, ref bool StartWithTime)
        {
            _read = Channels;
            _start = StartTime;
            _end = EndTime;
            _withTime = StartWithTime;
        }

        public IEnumerable<object[]> ReadRowValues(CancellationToken Token, InterpolationMode interpolation)
        {
            var channels = new List<IChannel>();
            if (_withTime)
            {
                // The null placeholder puts the time stamp in the first position of each row.
                channels.Add(null);
            }
            channels.AddRange(_read);
            return ReadRowValues(Token, channels.ToArray(), interpolation);
        }

        /// <summary>A row per line in the time range; a null channel takes the time stamp.</summary>
        public IEnumerable<object[]> ReadRowValues(CancellationToken Token, IChannel[] channels, InterpolationMode interpolation)
        {
            // Cancellation is checked before each row and ends the sequence without an error.
            for (int r = 0; r < _rows.Count && !Token.IsCancellationRequested; r++)
            {
                // The range is inclusive at both ends.
                if (_times[r] < _start || _times[r] > _end)
                {
                    continue;
                }
                // Lazy: rows are read only when enumerated. Nothing is returned if Init has not
                // run.
                yield return channels.Select(c => c == null ? _times[r] : ((TableChannel)c).Value(_rows[r])).ToArray();
            }
        }

        public IEnumerable<object> ReadColumnValues(IChannel Channel, long StartTime, long EndTime, CancellationToken Token) => throw new NotSupportedException();
        public void PushValues(ISink Sink, long StartTime, long EndTime) => throw new NotSupportedException();

        public void CompleteRead()
        {
            _read = null;
        }

        public void Dispose()
        {
        }

        private class TableChannel : IHierarchyChannel
        {
            public TableChannel(string name, string fullName, ulong sampleTime)
            {
                Name = name;
                FullName = fullName;
                SampleTime = sampleTime;
            }

            public List<TableChannel> Children { get; } = new List<TableChannel>();
            public int Column { get; set; }
            private TypeCode _typeCode = TypeCode.Object;
            private StringOptions _stringOptions;

            /// <summary>An array has its elements' type, a struct Object.</summary>
            public TypeCode TypeCode => IsArray ? Children[0].TypeCode : IsStruct ? TypeCode.Object : _typeCode;
            public ulong SampleTime { get; }
            public string Name { get; }
            public string FullName { get; }
            public bool IsStruct { get; set; }
            public string StructName => null;
            public bool IsArray { get; set; }
            public int ArrayLength => IsArray ? Children.Count : 0;
            public StringOptions StringTypeOptions => IsArray ? Children[0].StringTypeOptions : _stringOptions;
            public ReadOnlyCollection<IHierarchyChannel> SubChannels => Children.OfType<IHierarchyChannel>().ToList().AsReadOnly();

            public List<IProperty> GetProperties() => new List<IProperty> { new SingleProperty<int>("Column", Column) };

            public bool GetProperty(string Name, out IProperty Property)
            {
                Property = GetProperties().FirstOrDefault(x => x.Name == Name);
                return Property != null;
            }

            /// <summary>The leaf's type from its name.</summary>
            public void SetType(string type)
            {
                var s = Regex.Match(type, @"^(W?STRING)\((\d+)\)$", RegexOptions.IgnoreCase);
                if (s.Success)
                {
                    _typeCode = TypeCode.String;
                    // STRING maps to UTF-8 and WSTRING to UTF-16. The length is one more than
                    // declared, so STRING(20) gives 21, matching a PLC string's terminator.
                    _stringOptions = new StringOptions(s.Groups[1].Value.Length == 6 ? Encoding.UTF8 : Encoding.Unicode, uint.Parse(s.Groups[2].Value) + 1);
                    return;
                }
                var codes = new Dictionary<string, TypeCode>(StringComparer.OrdinalIgnoreCase)
                {
                    { "LREAL", TypeCode.Double }, { "REAL", TypeCode.Single }, { "LINT", TypeCode.Int64 }, { "DINT", TypeCode.Int32 },
                    { "INT", TypeCode.Int16 }, { "SINT", TypeCode.SByte }, { "ULINT", TypeCode.UInt64 }, { "UDINT", TypeCode.UInt32 },
                    { "UINT", TypeCode.UInt16 }, { "USINT", TypeCode.Byte }, { "BYTE", TypeCode.Byte }, { "BOOL", TypeCode.Boolean }
                };
                // Type names are case-insensitive. An unknown name throws KeyNotFoundException.
                _typeCode = codes[type];
            }

            public object Value(string[] cells)
            {
                if (Column == 0)
                {
                    return null;
                }
                // A row with too few cells reads as empty. That is fine for strings and bools but
                // makes numeric conversion throw.
                string cell = Column < cells.Length ? cells[Column].Trim() : string.Empty;
                if (TypeCode == TypeCode.String)
                {
                    return cell;
                }
                if (TypeCode == TypeCode.Boolean)
                {
                    // Only "1" or "true" (any case) is true; any other text is false.
                    return cell == "1" || cell.Equals("true", StringComparison.OrdinalIgnoreCase);
                }
                return Convert.ChangeType(cell, TypeCode, CultureInfo.InvariantCulture);
            }
        }
    }
}
