// Stand-in for the ADS library's addressing types (TwinCAT.Ads: AmsNetId, AmsAddress, AmsPort,
// AmsNetIdComparer). A NetId is six bytes written "a.b.c.d.e.f"; anything else is refused.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace TwinCAT.Ads
{
    public sealed class AmsNetId : IEquatable<AmsNetId>
    {
        private readonly byte[] bytes;

        public AmsNetId(string netId)
        {
            bytes = ParseBytes(netId) ?? throw new FormatException(string.Format("'{0}' is not a valid AmsNetId.", netId));
        }

        public AmsNetId(byte[] netId)
        {
            if (netId == null || netId.Length != 6)
                throw new ArgumentException("An AmsNetId has 6 bytes.", nameof(netId));
            bytes = (byte[])netId.Clone();
        }

        /// <summary>The NetId of this system: the router's local NetId.</summary>
        public static AmsNetId Local => AdsRouter.LocalNetId;

        public static readonly AmsNetId LocalHost = new AmsNetId("127.0.0.1.1.1");

        public static readonly AmsNetId Empty = new AmsNetId(new byte[6]);

        public bool IsLocal => Equals(LocalHost) || Equals(Local);

        public static AmsNetId Parse(string netId) => new AmsNetId(netId);

        public static bool TryParse(string netId, out AmsNetId result)
        {
            var parsed = ParseBytes(netId);
            result = parsed == null ? null : new AmsNetId(parsed);
            return result != null;
        }

        /// <summary>Reads the twelve hex digits of the six bytes, e.g. "C0A800010101".</summary>
        public static AmsNetId FromBinHexString(string hex)
        {
            if (hex == null || hex.Length != 12)
                throw new FormatException(string.Format("'{0}' is not a hex AmsNetId.", hex));
            var b = new byte[6];
            for (int i = 0; i < 6; i++)
            {
                if (!byte.TryParse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b[i]))
                    throw new FormatException(string.Format("'{0}' is not a hex AmsNetId.", hex));
            }
            return new AmsNetId(b);
        }

        public byte[] ToBytes() => (byte[])bytes.Clone();

        private static byte[] ParseBytes(string netId)
        {
            if (netId == null) return null;
            var parts = netId.Trim().Split('.');
            if (parts.Length != 6) return null;
            var b = new byte[6];
            for (int i = 0; i < 6; i++)
            {
                if (!byte.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out b[i]))
                    return null;
            }
            return b;
        }

        public bool Equals(AmsNetId other) => !ReferenceEquals(other, null) && bytes.SequenceEqual(other.bytes);

        public override bool Equals(object obj) => Equals(obj as AmsNetId);

        public override int GetHashCode() => BitConverter.ToInt32(bytes, 0) ^ (bytes[4] << 8 | bytes[5]);

        public static bool operator ==(AmsNetId a, AmsNetId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);

        public static bool operator !=(AmsNetId a, AmsNetId b) => !(a == b);

        public override string ToString() => string.Join(".", bytes.Select(x => x.ToString(CultureInfo.InvariantCulture)));
    }

    /// <summary>Orders NetIds byte by byte.</summary>
    public class AmsNetIdComparer : IComparer<AmsNetId>
    {
        public int Compare(AmsNetId x, AmsNetId y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (ReferenceEquals(x, null)) return -1;
            if (ReferenceEquals(y, null)) return 1;
            byte[] a = x.ToBytes(), b = y.ToBytes();
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return 0;
        }
    }

    /// <summary>ADS port numbers of the runtime's servers.</summary>
    public enum AmsPort
    {
        R0_Realtime = 200,
        R0_TComServerTask = 350,
        R0_NCSAF = 501,
        SystemService = 10000,
    }

    /// <summary>A NetId and a port: the address of one ADS device.</summary>
    public sealed class AmsAddress : IEquatable<AmsAddress>
    {
        public AmsAddress(AmsNetId netId, int port)
        {
            NetId = netId ?? throw new ArgumentNullException(nameof(netId));
            Port = port;
        }

        public AmsAddress(AmsNetId netId, AmsPort port) : this(netId, (int)port) { }

        public AmsAddress(string netId, int port) : this(new AmsNetId(netId), port) { }

        public AmsAddress(string netId, AmsPort port) : this(new AmsNetId(netId), (int)port) { }

        public AmsAddress(byte[] netId, int port) : this(new AmsNetId(netId), port) { }

        public AmsNetId NetId { get; }

        public int Port { get; }

        public bool Equals(AmsAddress other) => !ReferenceEquals(other, null) && NetId == other.NetId && Port == other.Port;

        public override bool Equals(object obj) => Equals(obj as AmsAddress);

        public override int GetHashCode() => NetId.GetHashCode() ^ Port;

        public static bool operator ==(AmsAddress a, AmsAddress b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);

        public static bool operator !=(AmsAddress a, AmsAddress b) => !(a == b);

        public override string ToString() => NetId + ":" + Port.ToString(CultureInfo.InvariantCulture);
    }
}
