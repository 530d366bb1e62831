// Stand-in for the mailbox gateway of an EtherCAT master and the slaves behind it: a device reached
// over UDP (port 34980) that takes a mailbox request, hands it to the slave at the mailbox address
// and sends the slave's reply back. The slaves are plain object dictionaries: CoE objects by index
// and subindex, SoE IDNs by drive number; writes are kept and read back. A complete access from
// subindex 0 carries subindex 0 in 16 bits (8 bits of padding after it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace EtherCATMailboxGateway
{
    public class GatewayDevice : IDisposable
    {
        public const int Port = 34980;
        public const uint AbortObjectDoesNotExist = 0x06020000;
        public const uint AbortSubIndexDoesNotExist = 0x06090011;
        public const uint AbortCommandNotValid = 0x05040001;
        public const ushort SoeErrorNoIdn = 0x1001;

        private readonly Dictionary<(ushort slave, ushort index, byte sub), byte[]> coe = new Dictionary<(ushort, ushort, byte), byte[]>();
        private readonly Dictionary<(ushort slave, byte drive, ushort idn), byte[]> soe = new Dictionary<(ushort, byte, ushort), byte[]>();
        private readonly Socket socket;
        private readonly Thread thread;

        /// <summary>Listens on the address at the gateway port until disposed.</summary>
        public GatewayDevice(IPAddress address)
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(address, Port));
            thread = new Thread(Serve) { IsBackground = true, Name = "mailbox gateway " + address };
            thread.Start();
        }

        /// <summary>Requests answered so far.</summary>
        public int Requests { get; private set; }

        public void SetCoE(ushort slave, ushort index, byte subIndex, byte[] value)
        {
            lock (coe) coe[(slave, index, subIndex)] = value;
        }

        /// <summary>The bytes the slave keeps at the CoE index and subindex; null if none.</summary>
        public byte[] GetCoE(ushort slave, ushort index, byte subIndex)
        {
            lock (coe) return coe.TryGetValue((slave, index, subIndex), out var value) ? value : null;
        }

        public void SetSoE(ushort slave, byte driveNo, ushort idn, byte[] value)
        {
            lock (soe) soe[(slave, driveNo, idn)] = value;
        }

        private void Serve()
        {
            var buffer = new byte[1514];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int len;
                try { len = socket.ReceiveFrom(buffer, ref from); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                byte[] reply = Answer(buffer.Take(len).ToArray());
                if (reply != null)
                {
                    Requests++;
                    socket.SendTo(reply, from);
                }
            }
        }

        /// <summary>
        /// The reply to one frame: 2-byte frame header (11-bit length, type 5 in bits 12-15), 6-byte
        /// mailbox header (length, address, channel/priority, type 3 CoE or 5 SoE), then the
        /// protocol's data. Other frames go unanswered.
        /// </summary>
        private byte[] Answer(byte[] frame)
        {
            if (frame.Length < 8 || (frame[1] >> 4) != 5)
                return null;
            ushort mbxLen = BitConverter.ToUInt16(frame, 2);
            ushort slave = BitConverter.ToUInt16(frame, 4);
            byte[] data = frame.Skip(8).Take(mbxLen).ToArray();
            switch (frame[7] & 0x0F)
            {
                case 3: return Frame(slave, 3, CoE(slave, data), null);
                case 5: return SoE(slave, data);
                default: return null;
            }
        }

        private byte[] CoE(ushort slave, byte[] req)
        {
            if (req.Length < 6 || (req[1] >> 4) != 2)
                return null;
            byte cmd = req[2];
            ushort index = BitConverter.ToUInt16(req, 3);
            byte sub = req[5];
            bool ca = (cmd & 0x10) != 0;
            lock (coe)
            {
                var keys = coe.Keys.Where(k => k.slave == slave && k.index == index && (ca ? k.sub >= sub : k.sub == sub)).OrderBy(k => k.sub).ToList();
                if (keys.Count == 0)
                    return Abort(index, sub, coe.Keys.Any(k => k.slave == slave && k.index == index) ? AbortSubIndexDoesNotExist : AbortObjectDoesNotExist);
                switch (cmd >> 5)
                {
                    case 2: // upload: expedited up to 4 bytes, else normal with the complete size
                        byte[] value = keys.SelectMany(k => ca && k.sub == 0 ? coe[k].Take(1).Concat(new byte[1]) : coe[k]).ToArray();
                        if (value.Length <= 4 && !ca)
                            return Sdo(3, (byte)(0x43 | ((4 - value.Length) << 2)), index, sub, value.Concat(new byte[4 - value.Length]));
                        return Sdo(3, (byte)(0x41 | (cmd & 0x10)), index, sub, BitConverter.GetBytes((uint)value.Length).Concat(value));
                    case 1: // download: expedited (bit 1) with 4 - size bits of data, else size then data
                        byte[] written = (cmd & 0x02) != 0
                            ? req.Skip(6).Take(4 - ((cmd & 0x01) != 0 ? (cmd >> 2) & 3 : 0)).ToArray()
                            : req.Skip(10).Take((int)BitConverter.ToUInt32(req, 6)).ToArray();
                        int at = 0;
                        foreach (var key in keys)
                        {
                            int n = ca ? Math.Min(key.sub == 0 ? 2 : coe[key].Length, written.Length - at) : written.Length;
                            if (n <= 0) break;
                            coe[key] = written.Skip(at).Take(ca && key.sub == 0 ? 1 : n).ToArray();
                            at += n;
                        }
                        return Sdo(3, 0x60, index, sub, new byte[4]);
                    default:
                        return Abort(index, sub, AbortCommandNotValid);
                }
            }
        }

        /// <summary>An SDO abort goes out as an SDO request (CoE service 2) with command 4 and the code.</summary>
        private static byte[] Abort(ushort index, byte sub, uint code)
        {
            return Sdo(2, 0x80, index, sub, BitConverter.GetBytes(code));
        }

        private static byte[] Sdo(int service, byte cmd, ushort index, byte sub, IEnumerable<byte> rest)
        {
            return BitConverter.GetBytes((ushort)(service << 12)).Concat(new[] { cmd }).Concat(BitConverter.GetBytes(index))
                .Concat(new[] { sub }).Concat(rest).ToArray();
        }

        /// <summary>
        /// SoE: opcode 1 read / 3 write is answered with 2 / 4, same drive, elements and IDN. The
        /// mailbox length covers header and value; on an error (flag bit 4) the 2-byte error code
        /// follows the mailbox data.
        /// </summary>
        private byte[] SoE(ushort slave, byte[] req)
        {
            if (req.Length < 4)
                return null;
            int opcode = req[0] & 0x07;
            var key = (slave, (byte)(req[0] >> 5), BitConverter.ToUInt16(req, 2));
            byte[] value = null;
            lock (soe)
            {
                bool known = soe.ContainsKey(key);
                if (opcode == 1 && known)
                    value = soe[key];
                else if (opcode == 3 && known)
                    soe[key] = req.Skip(4).ToArray();
                else if (opcode != 1 && opcode != 3)
                    return null;
                byte[] header = { (byte)((req[0] & 0xE0) | (opcode + 1) | (known ? 0 : 0x10)), req[1], req[2], req[3] };
                return Frame(slave, 5, header.Concat(value ?? new byte[0]).ToArray(), known ? null : BitConverter.GetBytes(SoeErrorNoIdn));
            }
        }

        private static byte[] Frame(ushort slave, byte type, byte[] mbxData, byte[] trailer)
        {
            if (mbxData == null)
                return null;
            byte[] mbx = BitConverter.GetBytes((ushort)mbxData.Length).Concat(BitConverter.GetBytes(slave)).Concat(new byte[] { 0, type })
                .Concat(mbxData).Concat(trailer ?? new byte[0]).ToArray();
            return BitConverter.GetBytes((ushort)(0x5000 | mbx.Length)).Concat(mbx).ToArray();
        }

        public void Dispose()
        {
            socket.Close();
            thread.Join(1000);
        }
    }
}
