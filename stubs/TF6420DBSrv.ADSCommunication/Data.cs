// Stand-in for the record buffers of the TF6420 database server's ADS client (TF6420DBSrv.Data:
// DBDataInfo, DBDataAdapter; TF6420DBSrv.DatabaseTypes: ToDatabaseTypesFormat). Rows are packed
// into records as the PLC lays out a structure: each value aligned to its size (at most the byte
// alignment; texts and byte arrays not aligned), the record padded to its widest aligned value.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TwinCAT.Ads;
using static TF6420DBSrv.ADSCommunication.TF6420_SQL;

namespace TF6420DBSrv.Data
{
    internal static class DBRecordLayout
    {
        /// <summary>Offsets of the fields (size, whether text) in a record and the record size.</summary>
        public static int[] Offsets(IList<(int size, bool text)> fields, int byteAlignment, out int recordSize)
        {
            var offsets = new int[fields.Count];
            int offset = 0, widest = 1;
            for (int i = 0; i < fields.Count; i++)
            {
                int align = fields[i].text || fields[i].size <= 0 ? 1 : Math.Min(fields[i].size, byteAlignment);
                widest = Math.Max(widest, align);
                offset = (offset + align - 1) / align * align;
                offsets[i] = offset;
                offset += fields[i].size;
            }
            recordSize = (offset + widest - 1) / widest * widest;
            return offsets;
        }

        public static bool IsText(AdsDatatypeId type) =>
            type == AdsDatatypeId.ADST_STRING || type == AdsDatatypeId.ADST_WSTRING || type == AdsDatatypeId.ADST_BIGTYPE;

        public static string ReadText(byte[] b, int at, int size, Encoding encoding)
        {
            int step = encoding == Encoding.Unicode ? 2 : 1, end = at;
            while (end + step <= at + size && (b[end] != 0 || (step == 2 && b[end + 1] != 0)))
                end += step;
            return encoding.GetString(b, at, end - at);
        }
    }

    /// <summary>A record to write: the table's columns and the row's values.</summary>
    public class DBRecordInfo
    {
        public DBRecordInfo(List<ST_SchemaValue> schema, object[] values)
        {
            Schema = schema;
            Values = values;
        }

        public List<ST_SchemaValue> Schema { get; }
        public object[] Values { get; }
    }

    /// <summary>The columns of a table and rows of values for them.</summary>
    public class DBDataInfo
    {
        public DBDataInfo(List<ST_SchemaValue> schema) : this(schema, new List<object[]>())
        {
        }

        public DBDataInfo(List<ST_SchemaValue> schema, List<object[]> data)
        {
            Schema = schema;
            Data = data;
        }

        public List<ST_SchemaValue> Schema { get; }
        public List<object[]> Data { get; }

        public List<DBRecordInfo> GetRecordInfoList() => Data.Select(row => new DBRecordInfo(Schema, row)).ToList();
    }

    /// <summary>Writes records into the byte buffer that the server reads.</summary>
    public class DBDataAdapter
    {
        public int ByteAlignment { get; set; } = 8;

        /// <summary>Writes the records one after the other; a buffer too small is enlarged.</summary>
        public void ReadValues(List<DBRecordInfo> records, ref byte[] buffer)
        {
            if (records.Count == 0)
                return;
            var schema = records[0].Schema;
            int[] offsets = DBRecordLayout.Offsets(schema.Select(c => ((int)c.nLength, DBRecordLayout.IsText(c.DataType))).ToList(), ByteAlignment, out int recordSize);
            if (buffer == null || buffer.Length < recordSize * records.Count)
                Array.Resize(ref buffer, recordSize * records.Count);
            for (int r = 0; r < records.Count; r++)
            {
                for (int i = 0; i < schema.Count; i++)
                {
                    byte[] value = Encode(records[r].Values[i], schema[i]);
                    Array.Copy(value, 0, buffer, r * recordSize + offsets[i], Math.Min(value.Length, (int)schema[i].nLength));
                }
            }
        }

        private static byte[] Encode(object v, ST_SchemaValue column)
        {
            if (v == null)
                return new byte[0];
            switch (column.DataType)
            {
                case AdsDatatypeId.ADST_BIT: return new[] { Convert.ToBoolean(v) ? (byte)1 : (byte)0 };
                case AdsDatatypeId.ADST_INT8: return new[] { (byte)Convert.ToSByte(v) };
                case AdsDatatypeId.ADST_UINT8: return new[] { Convert.ToByte(v) };
                case AdsDatatypeId.ADST_INT16: return BitConverter.GetBytes(Convert.ToInt16(v));
                case AdsDatatypeId.ADST_UINT16: return BitConverter.GetBytes(Convert.ToUInt16(v));
                case AdsDatatypeId.ADST_INT32: return BitConverter.GetBytes(Convert.ToInt32(v));
                case AdsDatatypeId.ADST_UINT32: return BitConverter.GetBytes(Convert.ToUInt32(v));
                case AdsDatatypeId.ADST_INT64: return BitConverter.GetBytes(Convert.ToInt64(v));
                case AdsDatatypeId.ADST_UINT64: return BitConverter.GetBytes(Convert.ToUInt64(v));
                case AdsDatatypeId.ADST_REAL32: return BitConverter.GetBytes(Convert.ToSingle(v));
                case AdsDatatypeId.ADST_REAL64: return BitConverter.GetBytes(Convert.ToDouble(v));
                case AdsDatatypeId.ADST_STRING: return Encoding.UTF8.GetBytes(Convert.ToString(v));
                case AdsDatatypeId.ADST_WSTRING: return Encoding.Unicode.GetBytes(Convert.ToString(v));
                default: return v as byte[] ?? new byte[0];
            }
        }
    }
}

namespace TF6420DBSrv.DatabaseTypes
{
    public static class DatabaseTypesExtension
    {
        /// <summary>The columns with the byte size of their values in a record: the size of the
        /// type, for texts their length and a terminator (two bytes a character for WSTRING).</summary>
        public static List<ST_SchemaValue> ToDatabaseTypesFormat(this List<ST_SchemaValue> schema)
        {
            return schema.Select(c =>
            {
                switch (c.DataType)
                {
                    case AdsDatatypeId.ADST_BIT: case AdsDatatypeId.ADST_INT8: case AdsDatatypeId.ADST_UINT8: c.nLength = 1; break;
                    case AdsDatatypeId.ADST_INT16: case AdsDatatypeId.ADST_UINT16: c.nLength = 2; break;
                    case AdsDatatypeId.ADST_INT32: case AdsDatatypeId.ADST_UINT32: case AdsDatatypeId.ADST_REAL32: c.nLength = 4; break;
                    case AdsDatatypeId.ADST_INT64: case AdsDatatypeId.ADST_UINT64: case AdsDatatypeId.ADST_REAL64: c.nLength = 8; break;
                    case AdsDatatypeId.ADST_STRING: c.nLength += 1; break;
                    case AdsDatatypeId.ADST_WSTRING: c.nLength = (c.nLength + 1) * 2; break;
                }
                return c;
            }).ToList();
        }
    }
}
