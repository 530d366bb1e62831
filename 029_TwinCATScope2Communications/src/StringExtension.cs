/*
 * Encodes strings in the length-prefixed layout that BinaryReader.ReadString understands, and
 * writes or reads lists of them. ToByteArray puts a 7-bit variable-length byte count before the
 * encoded text. Write emits an Int32 item count followed by each array's raw bytes, GetWriteLength
 * predicts that total size, and ReadStringList reads the list back.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TwinCAT.Scope2.Communications
{
    internal static class StringExtension
    {
        /// <summary>
        /// Seven bits per byte, low groups first, with the high bit set while more bytes follow:
        /// 300 gives 0xAC, then 0x02.
        /// </summary>
        private static byte[] Encode7Bits(int x)
        {
            List<byte> bytes = new List<byte>();

            do
            {
                int currentByte = x & 0x7f;
                x >>= 7;

                if (x > 0)
                    currentByte |= 0x80;

                bytes.Add((byte)currentByte);
            } while (x > 0);

            return bytes.ToArray();
        }

        internal static byte[] ToByteArray(this string value, System.Text.Encoding Encoding = null)
        {
            if (Encoding == null)
                Encoding = System.Text.Encoding.UTF8;

            // A null or empty string becomes one zero byte, which is a length prefix of 0.
            if (string.IsNullOrEmpty(value)) return new byte[1];  //0 for 0 character string

            byte[] strBytes = Encoding.GetBytes(value);
            byte[] lenBytes = Encode7Bits(strBytes.Length);

            byte[] retVal = new byte[strBytes.Length + lenBytes.Length];
            System.Buffer.BlockCopy(lenBytes, 0, retVal, 0, lenBytes.Length);
            System.Buffer.BlockCopy(strBytes, 0, retVal, lenBytes.Length, strBytes.Length);

            return retVal;
        }



        internal static List<byte[]> ToByteArrayList(this IEnumerable<string> Values, System.Text.Encoding Encoding)
        {
            return Values.Select(x => StringExtension.ToByteArray(x, Encoding)).ToList();
        }

        internal static int GetWriteLength(this List<byte[]> Data)
        {
            // The extra 4 bytes cover the Int32 count that Write puts first.
            return Data.Sum(x => x.Length) + 4;
        }

        internal static void Write(this BinaryWriter writer, List<byte[]> Data)
        {
            writer.Write(Data.Count);
            foreach (var item in Data)
            {
                writer.Write(item);
            }
        }

        internal static List<string> ReadStringList(this BinaryReader reader, long EndPosition = long.MaxValue)
        {
            var retVal = new List<string>();

            int cnt = reader.ReadInt32();
            // Stops after cnt strings or at EndPosition; ReadString decodes with the reader's own
            // encoding, which has to match the one given to ToByteArray.
            while (reader.BaseStream.Position < EndPosition && retVal.Count < cnt)
                retVal.Add(reader.ReadString());

            return retVal;
        }
    }
}
