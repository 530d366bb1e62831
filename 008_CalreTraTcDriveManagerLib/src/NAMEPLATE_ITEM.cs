/*
 * Holds one named entry of a motor nameplate, either a single value or a table, and turns it to
 * and from bytes and display text. Each row pairs a type-and-unit definition in itemDEFs with raw
 * bytes in itemDATAs at the same index; a table has several such rows that share one column count.
 * Edits to table columns and values change the raw bytes, then call UpdateItemByteSize so that
 * size stays in step. GetBytes recomputes the row and column counts and writes the entry, but
 * returns it only when the result matches size. NewItem builds the predefined entries, with their
 * types, units and decimal exponents, through New1DItem or by hand for tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using System.Globalization;


namespace CalreTra.TcDriveManagerLib
{
	public class NAMEPLATE_ITEM
	{
		/// <summary>
		/// Used for the name bytes, for text values and for display conversion; if it is null,
		/// GetName returns null.
		/// </summary>
		private Encoding encoding;

		internal ushort size;					// Size of the DataItem entry including the size field (2Byte)
		internal byte nameSize;					// Size of the name string
		internal byte[] nameByteArr;			// Name string data (without \0 termination)
		/// <summary>
		/// Rows are paired by index: row i is itemDEFs[i] together with itemDATAs[i]. A single
		/// value has exactly one of each.
		/// </summary>
		internal List<NAMEPLATE_ITEM_DEF> itemDEFs = new List<NAMEPLATE_ITEM_DEF>();
		internal List<NAMEPLATE_DATA> itemDATAs = new List<NAMEPLATE_DATA>();
		/// <summary>
		/// Table shape. NewItem sets it for tables, the column edits below change it, and GetBytes
		/// recomputes it. Items built by New1DItem keep 0 and 0 here until GetBytes runs.
		/// </summary>
		internal byte dataRowNr;
		internal byte dataColNr;

		/// <summary>
		/// Metadata set by the factory methods. GetBytes does not write these fields and CopyTo
		/// does not copy them.
		/// </summary>
		public NAMEPLATE_ITEM_REQUIRED DefinedRequirement;
		public bool IsFixed;
		public NAMEPLATE_ITEM_GROUP Group;

		// Constructor
		public NAMEPLATE_ITEM(Encoding encoding)
		{
			this.encoding = encoding;
		}

		// Constructor
		public NAMEPLATE_ITEM(Encoding encoding, string name)
			: this(encoding)
		{
			// The length prefix is a single byte, so it matches the array only for names that
			// encode to at most 255 bytes.
			this.nameByteArr = encoding.GetBytes(name);
			this.nameSize = (byte)this.nameByteArr.Length;
		}

		// Make a hard copy
		public NAMEPLATE_ITEM Clone()
		{
			// The clone shares this encoding instance, and CopyTo then deep-copies the remaining
			// serialized state into it.
			NAMEPLATE_ITEM x = new NAMEPLATE_ITEM(this.encoding);
			CopyTo(x);
			return x;
		}

		/// <summary>
		/// Copies size, name, rows and table shape into an existing item and does nothing for a
		/// null target. The target keeps its own encoding and its public metadata fields.
		/// </summary>
		public void CopyTo(NAMEPLATE_ITEM target)
		{
			if (target != null)
			{
				target.size = this.size;
				target.nameSize = this.nameSize;
				// When the source has no name, the target keeps the name array it already had,
				// even though nameSize was just overwritten.
				if (this.nameByteArr != null)
				{
					target.nameByteArr = new byte[this.nameByteArr.Length];
					Array.Copy(this.nameByteArr, target.nameByteArr, this.nameByteArr.Length);
				}
				// Clearing first makes the copy replace the target's rows rather than add to them.
				// Each row is cloned, so later edits do not reach back into the source.
				target.itemDEFs.Clear();
				foreach (NAMEPLATE_ITEM_DEF itemDef in this.itemDEFs)
				{
					target.itemDEFs.Add(itemDef.Clone());
				}
				target.itemDATAs.Clear();
				foreach (NAMEPLATE_DATA itemData in this.itemDATAs)
				{
					target.itemDATAs.Add(itemData.Clone());
				}
				target.dataRowNr = this.dataRowNr;
				target.dataColNr = this.dataColNr;
			}
		}

		// Return the Bytes
		internal byte[] GetBytes()
		{
			// An item with no definition or no data row serializes to null.
			if (this.itemDEFs != null && this.itemDEFs.Count >= 1 && this.itemDATAs != null && this.itemDATAs.Count >= 1)
			{
				List<byte> rt = new List<byte>();

				// Size is computed here from the stored dataColNr, before the row and column
				// counts are recomputed below. The final length check therefore compares the two.
				UpdateItemByteSize();

				// BitConverter writes in the machine's byte order.
				rt.AddRange(BitConverter.GetBytes(this.size));
				rt.Add(this.nameSize);
				rt.AddRange(this.nameByteArr);

				// If the row lists differ in length, only the header is written. That header is
				// shorter than any computed size, so the method returns null.
				if (itemDEFs.Count == itemDATAs.Count)
				{
					dataRowNr = (byte)itemDEFs.Count;
					dataColNr = 1;
					// Text rows vary in length, so a text entry always counts as one column.
					if (itemDEFs[0].dataType != (byte)DataTypeType.visibleString && itemDEFs[0].dataType != (byte)DataTypeType.PARAMETER_DATATYPE_UNICODE16)
					{
						// Example: a 20-byte row of 2-byte elements gives 10 columns.
						dataColNr = (byte)(itemDATAs[0].dataByteArr.Length / itemDEFs[0].GetDataByteSize(1));
					}

					// Every other row must hold the same number of elements as row 0. Rows with
					// null data are not checked here.
					for (int iRow = 1; iRow < dataRowNr; iRow++)
					{
						if (itemDATAs[iRow].dataByteArr != null)
						{
							if (dataColNr != itemDATAs[iRow].dataByteArr.Length / itemDEFs[iRow].GetDataByteSize(1))
							{
								throw new Exception("The table columns has to be the same.");
							}
						}
					}

					if (dataRowNr >= 1)
					{
						// Layout: up to two definitions, then a row byte and a column byte for
						// tables only, then any further definitions, then every data row in order.
						// A two-row table is therefore name, def0, def1, rows, cols, data0, data1.
						for (int iRow = 0; iRow < dataRowNr && iRow < 2; iRow++)
						{
							rt.AddRange(itemDEFs[iRow].GetBytes());
						}
					}
					if (dataRowNr > 1)
					{
						// A single value carries no shape bytes. This matches the 7 + nameSize
						// base in UpdateItemByteSize: 2 size bytes, 1 name length byte and the 4
						// bytes it counts per definition.
						rt.Add(dataRowNr);
						rt.Add(dataColNr);
					}
					if (dataRowNr > 2)
					{
						for (int iRow = 2; iRow < dataRowNr; iRow++)
						{
							rt.AddRange(itemDEFs[iRow].GetBytes());
						}
					}
					for (int iRow = 0; iRow < dataRowNr; iRow++)
					{
						rt.AddRange(itemDATAs[iRow].dataByteArr);
					}
				}

				// Returns null when the bytes produced disagree with the size recomputed above.
				if (this.size == rt.Count)
				{
					return rt.ToArray();
				}
			}
			return null;
		}

		public string GetName()
		{
			if (this.nameByteArr != null && this.encoding != null)
			{
				return Extra.ConvertByteArrayToString(this.nameByteArr, this.encoding);
			}
			return null;
		}
		#region Tabel Functions

		/// <summary>
		/// Returns the stored count, which is 0 for single-value items until GetBytes has run.
		/// </summary>
		public int TableRowCount
		{
			get
			{
				return this.dataRowNr;
			}
		}

		public int TableColCount
		{
			get
			{
				return this.dataColNr;
			}
		}

		/// <summary>
		/// Deletes the element at column nCol from every row. Only rows whose length is exactly
		/// dataColNr elements are changed.
		/// </summary>
		public void RemoveTableColData(int nCol)
		{
			if (IsTable && nCol < this.dataColNr)
			{
				int nRow = 0;
				for (int iRow = 0; iRow < this.dataRowNr; iRow++)
				{
					NAMEPLATE_ITEM_DEF itemDef = this.itemDEFs[iRow];
					NAMEPLATE_DATA data = this.itemDATAs[iRow];
					int nDataByteSize = itemDef.GetDataByteSize(1);
					if (data.dataByteArr != null && data.dataByteArr.Length == this.dataColNr * nDataByteSize)
					{
						List<byte> byteList = new List<byte>();
						for (int iB = 0; iB < data.dataByteArr.Length; iB++)
						{
							// Keeps every byte outside column nCol's span. Example: with 2-byte
							// elements and nCol 1, bytes 2 and 3 are dropped and bytes 0, 1, 4 and
							// 5 are kept.
							if (iB < nCol * nDataByteSize || iB >= (nCol + 1) * nDataByteSize)
							{
								byteList.Add(data.dataByteArr[iB]);
							}
						}
						data.dataByteArr = byteList.ToArray();
						nRow++;
					}
				}
				// The column count and size change only if every row matched. Any rows already
				// trimmed keep their shorter arrays.
				if (nRow == this.dataRowNr)
				{
					this.dataColNr--;
					UpdateItemByteSize();
				}
			}
		}

		/// <summary>
		/// Inserts a zero element before column nCol. nCol must be an existing column, so adding at
		/// the end goes through AddTabelColData instead.
		/// </summary>
		public void InsertTabelColData(int nCol)
		{
			if (IsTable && nCol >= 0 && nCol < this.dataColNr)
			{
				int nRow = 0;
				for (int iRow = 0; iRow < this.dataRowNr; iRow++)
				{
					NAMEPLATE_ITEM_DEF itemDef = this.itemDEFs[iRow];
					NAMEPLATE_DATA data = this.itemDATAs[iRow];
					int nDataByteSize = itemDef.GetDataByteSize(1);
					if (data.dataByteArr != null && data.dataByteArr.Length == this.dataColNr * nDataByteSize)
					{
						List<byte> byteList = new List<byte>();
						// Column 0 simply prepends the zero element to the row.
						if (nCol == 0)
						{
							byteList.AddRange(new byte[nDataByteSize]);
							byteList.AddRange(data.dataByteArr);
						}
						else
						{
							// Example: with 2-byte elements and nCol 2, bytes 0 to 3 are copied,
							// then two zero bytes, then the rest of the row.
							for (int iB = 0; iB < nCol * nDataByteSize; iB++)
							{
								byteList.Add(data.dataByteArr[iB]);
							}
							byteList.AddRange(new byte[nDataByteSize]);
							for (int iB = nCol * nDataByteSize; iB < data.dataByteArr.Length; iB++)
							{
								byteList.Add(data.dataByteArr[iB]);
							}
						}
						data.dataByteArr = byteList.ToArray();
						nRow++;
					}
				}
				if (nRow == this.dataRowNr)
				{
					this.dataColNr++;
					UpdateItemByteSize();
				}
			}
		}

		/// <summary>
		/// Appends a zero element to each row. Like the insert, the count and size change only when
		/// every row had full length.
		/// </summary>
		public void AddTabelColData()
		{
			if (IsTable)
			{
				int nRow = 0;
				for (int iRow = 0; iRow < this.dataRowNr; iRow++)
				{
					NAMEPLATE_ITEM_DEF itemDef = this.itemDEFs[iRow];
					NAMEPLATE_DATA data = this.itemDATAs[iRow];
					int nDataByteSize = itemDef.GetDataByteSize(1);
					if (data.dataByteArr != null && data.dataByteArr.Length == this.dataColNr * nDataByteSize)
					{
						List<byte> byteList = new List<byte>();
						byteList.AddRange(data.dataByteArr);
						byteList.AddRange(new byte[nDataByteSize]);
						data.dataByteArr = byteList.ToArray();
						nRow++;
					}
				}
				if (nRow == this.dataRowNr)
				{
					this.dataColNr++;
					UpdateItemByteSize();
				}
			}
		}
		#endregion

		/// <summary>
		/// Throws InvalidOperationException when the row index is at or past the number of
		/// definitions.
		/// </summary>
		public DataTypeType GetDataType(int nRow = 0)
		{
			if (nRow < this.itemDEFs.Count)
			{
				return (DataTypeType)this.itemDEFs[nRow].dataType;
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Returns the enum name of the row's numerator unit. It returns an empty string for none
		/// or for a row past the end.
		/// </summary>
		public string GetDisplayUnitNumerator(int nRow = 0)
		{
			if (nRow < this.itemDEFs.Count)
			{
				DataSheetDataUnitType unit = (DataSheetDataUnitType)this.itemDEFs[nRow].unitSiNumerator;
				if (unit != DataSheetDataUnitType.none)
				{
					return unit.ToString();
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Same as the numerator method, but for the denominator unit.
		/// </summary>
		public string GetDisplayUnitDenominator(int nRow = 0)
		{
			if (nRow < this.itemDEFs.Count)
			{
				DataSheetDataUnitType unit = (DataSheetDataUnitType)this.itemDEFs[nRow].unitSiDenominator;
				if (unit != DataSheetDataUnitType.none)
				{
					return unit.ToString();
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// An item is a table only when it has at least two definitions and at least two data rows.
		/// </summary>
		public bool IsTable
		{
			get
			{
				return this.itemDEFs.Count > 1 && this.itemDATAs.Count > 1;
			}
		}

		/// <summary>
		/// Returns an empty string when the row or column is out of range. InvariantCulture is used
		/// when no culture is given.
		/// </summary>
		public string GetDisplayValue(int nRow = 0, int nCol = 0, CultureInfo cultureInfo = null)
		{
			if (cultureInfo == null)
			{
				cultureInfo = CultureInfo.InvariantCulture;
			}
			if (nRow < this.itemDATAs.Count && nRow < this.itemDEFs.Count)
			{
				if (IsTable)
				{
					// Table cells are decoded to doubles for the whole row, and the requested
					// column is picked from that array.
					double[] dVal = ElectronicDataSheet.GetDoubleValueArr(this.itemDEFs[nRow], this.itemDATAs[nRow].dataByteArr);
					if (dVal != null && nCol < dVal.Length)
					{
						return dVal[nCol].ToString(cultureInfo);
					}
				}
				else
				{
					// Single values are formatted whole, so nCol is ignored.
					return ElectronicDataSheet.GetValueString(this.itemDEFs[nRow], this.itemDATAs[nRow].dataByteArr, this.encoding, cultureInfo);
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Parses display text into the stored raw bytes of one cell. It returns false when parsing
		/// or type conversion fails.
		/// </summary>
		public bool TrySetDataWithDisplayValue(string displayVal, int nRow = 0, int nCol = 0, CultureInfo cultureInfo = null)
		{
			if (cultureInfo == null)
			{
				cultureInfo = CultureInfo.InvariantCulture;
			}
			bool bOK = false;
			// nRow is used as an index without a bounds check, so an out-of-range row throws
			// instead of returning false.
			NAMEPLATE_ITEM_DEF itemDef = this.itemDEFs[nRow];
			// Only visibleString is stored as raw encoded text. Its length can change, so size is
			// recomputed.
			if (itemDef.dataType == (byte)DataTypeType.visibleString)
			{
				this.itemDATAs[nRow].dataByteArr = this.encoding.GetBytes(displayVal);
				UpdateItemByteSize();
				bOK = true;
			}
			else
			{
				int nDecimals = GetDecimals(nRow);
				DataTypeType dt = GetDataType(nRow);
				double dValue;
				if (double.TryParse(displayVal, NumberStyles.Float, cultureInfo, out dValue))
				{
					// Convert to real value without decimals
					dValue /= Math.Pow((double)10, (double)nDecimals);
					Type baseType = GetBaseValueType(dt);
					try
					{
						// Convert the real value to something in sync with the data type:
						object valueInType = Convert.ChangeType(dValue, baseType);
						// The boxed type must be exactly what GetDataBytes unboxes, which is why
						// both methods map the same data types.
						byte[] byteA = GetDataBytes(dt, valueInType);
						if (IsTable)
						{
							NAMEPLATE_DATA data = this.itemDATAs[nRow];
							if (data.dataByteArr == null)
							{
								// A missing table row is allocated as a full row of zeroes first.
								data.dataByteArr = new byte[itemDef.GetDataByteSize(this.dataColNr)];
							}
							// The destination offset is nCol elements, for example 6 bytes for
							// column 3 with 2-byte elements. Exactly one element is written.
							Array.Copy(byteA, 0, data.dataByteArr, itemDef.GetDataByteSize(nCol), itemDef.GetDataByteSize(1));
						}
						else
						{
							// A single value always goes into row 0, whatever nRow was.
							this.itemDATAs[0].dataByteArr = byteA;
						}
						bOK = true;
					}
					catch (Exception)
					{
					}
				}
			}
			return bOK;
		}

		/// <summary>
		/// Encodes a converted value as raw bytes. Each paired data type, such as uint16 and
		/// uint161, shares one encoding. Text and unknown types return null.
		/// </summary>
		private byte[] GetDataBytes(DataTypeType dt, object valueInType)
		{
			if (dt == DataTypeType.boolean)
			{
				return BitConverter.GetBytes((bool)valueInType);
			}
			else if (dt == DataTypeType.int8 || dt == DataTypeType.int81)
			{
				// Unboxes as sbyte, then reinterprets it as a byte, so −1 is stored as 0xFF.
				return new byte[] { (byte)(sbyte)valueInType };
			}
			else if (dt == DataTypeType.int16 || dt == DataTypeType.int161)
			{
				return BitConverter.GetBytes((short)valueInType);
			}
			else if (dt == DataTypeType.int32 || dt == DataTypeType.int321)
			{
				return BitConverter.GetBytes((int)valueInType);
			}
			else if (dt == DataTypeType.int64 || dt == DataTypeType.int641)
			{
				return BitConverter.GetBytes((long)valueInType);
			}
			else if (dt == DataTypeType.uint8 || dt == DataTypeType.uint81)
			{
				return new byte[] { (byte)valueInType };
			}
			else if (dt == DataTypeType.uint16 || dt == DataTypeType.uint161)
			{
				return BitConverter.GetBytes((ushort)valueInType);
			}
			else if (dt == DataTypeType.uint32 || dt == DataTypeType.uint321)
			{
				return BitConverter.GetBytes((uint)valueInType);
			}
			else if (dt == DataTypeType.uint64 || dt == DataTypeType.uint641)
			{
				return BitConverter.GetBytes((ulong)valueInType);
			}
			else if (dt == DataTypeType.real32 || dt == DataTypeType.real321)
			{
				return BitConverter.GetBytes((float)valueInType);
			}
			else if (dt == DataTypeType.real64 || dt == DataTypeType.real641)
			{
				return BitConverter.GetBytes((double)valueInType);
			}
			return null;
		}

		/// <summary>
		/// Maps a data type to the CLR type that TrySetDataWithDisplayValue converts the parsed
		/// double into. Unknown types return null.
		/// </summary>
		private Type GetBaseValueType(DataTypeType dt)
		{
			if (dt == DataTypeType.boolean)
			{
				return typeof(bool);
			}
			else if (dt == DataTypeType.int8 || dt == DataTypeType.int81)
			{
				return typeof(sbyte);
			}
			else if (dt == DataTypeType.int16 || dt == DataTypeType.int161)
			{
				return typeof(short);
			}
			else if (dt == DataTypeType.int32 || dt == DataTypeType.int321)
			{
				return typeof(int);
			}
			else if (dt == DataTypeType.int64 || dt == DataTypeType.int641)
			{
				return typeof(long);
			}
			else if (dt == DataTypeType.uint8 || dt == DataTypeType.uint81)
			{
				return typeof(byte);
			}
			else if (dt == DataTypeType.uint16 || dt == DataTypeType.uint161)
			{
				return typeof(ushort);
			}
			else if (dt == DataTypeType.uint32 || dt == DataTypeType.uint321)
			{
				return typeof(uint);
			}
			else if (dt == DataTypeType.uint64 || dt == DataTypeType.uint641)
			{
				return typeof(ulong);
			}
			else if (dt == DataTypeType.real32 || dt == DataTypeType.real321)
			{
				return typeof(float);
			}
			else if (dt == DataTypeType.real64 || dt == DataTypeType.real641)
			{
				return typeof(double);
			}
			else if (dt == DataTypeType.visibleString || dt == DataTypeType.PARAMETER_DATATYPE_UNICODE16)
			{
				return typeof(string);
			}
			return null;
		}

		/// <summary>
		/// Recomputes size from the current rows. It needs at least one definition and, for text, a
		/// non-null data array.
		/// </summary>
		internal void UpdateItemByteSize()
		{
			int byteSize = 7 + this.nameSize;
			if (IsTable)
			{
				int rowNr = this.itemDEFs.Count;
				// Header (3 + name) plus 4 bytes per definition plus 2 shape bytes, then every
				// row's data. Example: "M(i)" with 2 rows gives 3+4+8+2 = 17 bytes before the
				// data.
				byteSize = 3 + this.nameSize + 4 * rowNr + 2;
				for (int iRow = 0; iRow < rowNr; iRow++)
				{
					byteSize += this.itemDEFs[iRow].GetDataByteSize(this.dataColNr);
				}
			}
			else
			{
				// Only visibleString is sized by its actual bytes; other types take one element's
				// width. Example: "Vendor" with value "ABC" gives 7+6+3 = 16.
				if (this.itemDEFs[0].dataType == (byte)DataTypeType.visibleString)
				{
					byteSize += this.itemDATAs[0].dataByteArr.Length;
				}
				else
				{
					byteSize += this.itemDEFs[0].GetDataByteSize(1);
				}
			}
			this.size = (ushort)byteSize;
		}

		/// <summary>
		/// Returns null for non-tables or when the row is past the end of the data.
		/// </summary>
		public double[] GetTableRowDoubleValues(int nRow)
		{
			if (this.IsTable && nRow < this.itemDATAs.Count)
			{
				return ElectronicDataSheet.GetDoubleValueArr(this.itemDEFs[nRow], this.itemDATAs[nRow].dataByteArr);
			}
			return null;
		}

		/// <summary>
		/// unitPrefix stores the decimal exponent in one byte. Values from 0xEE to 0xFF read as −18
		/// to −1; for example, 0xFE gives 254 − 256 = −2.
		/// </summary>
		public int GetDecimals(int nRow = 0)
		{
			if (nRow < this.itemDEFs.Count)
			{
				byte pre = this.itemDEFs[nRow].unitPrefix;
				int nDecimals = pre;
				if (pre >= 0xEE)
				{
					nDecimals = pre - 255 - 1;
				}
				return nDecimals;
			}
			return 0;
		}

		/// <summary>
		/// Stores a negative exponent as 256 + n, for example −2 as 254. Values from −18 to 237
		/// read back unchanged through GetDecimals.
		/// </summary>
		public bool SetDecimals(int nDecimals, int nRow = 0)
		{
			if (nRow < this.itemDEFs.Count)
			{
				if (nDecimals >= 0)
				{
					this.itemDEFs[nRow].unitPrefix = (byte)nDecimals;
				}
				else
				{
					this.itemDEFs[nRow].unitPrefix = (byte)(255 + nDecimals + 1);
				}
				return true;
			}
			return false;
		}

		#region New Item functions
		/// <summary>
		/// Builds a single-value item with one definition and a zero-filled data row one element
		/// wide. Its size is left at 0 until UpdateItemByteSize or GetBytes runs.
		/// </summary>
		public static NAMEPLATE_ITEM New1DItem(Encoding encoding, string name, DataTypeType datatypeEnum, DataSheetDataUnitType unitSiNumeratorEnum = DataSheetDataUnitType.none, DataSheetDataUnitType unitSiDenominatorEnum = DataSheetDataUnitType.none, int nDecimals = 0, NAMEPLATE_ITEM_REQUIRED required = NAMEPLATE_ITEM_REQUIRED.Mandatory, NAMEPLATE_ITEM_GROUP group = NAMEPLATE_ITEM_GROUP.Basic)
		{
			NAMEPLATE_ITEM item = new NAMEPLATE_ITEM(encoding, name);
			NAMEPLATE_ITEM_DEF dEF = new NAMEPLATE_ITEM_DEF(datatypeEnum, unitSiNumeratorEnum, unitSiDenominatorEnum, nDecimals);
			item.itemDEFs.Add(dEF);
			NAMEPLATE_DATA dATA = new NAMEPLATE_DATA()
			{
				dataByteArr = new byte[dEF.GetDataByteSize(1)],
			};
			item.itemDATAs.Add(dATA);
			item.DefinedRequirement = required;
			item.Group = group;
			return item;
		}

		/// <summary>
		/// Builds the predefined entry for a name type and throws for types without a definition
		/// here. Some entries use a display name that differs from the enum name.
		/// </summary>
		public static NAMEPLATE_ITEM NewItem(Encoding encoding, DataNameType nametype)
		{
			switch (nametype)
			{
				case DataNameType.Vendor:
				case DataNameType.CompName:
				case DataNameType.OrderCode:
				case DataNameType.ManufacturerSpecificInformation:
					// Manufacturer-specific text is optional; vendor, component name and order
					// code are mandatory.
					return New1DItem(encoding, nametype.ToString(), DataTypeType.visibleString, required: nametype == DataNameType.ManufacturerSpecificInformation ? NAMEPLATE_ITEM_REQUIRED.Optional : NAMEPLATE_ITEM_REQUIRED.Mandatory);
				case DataNameType.SerialNr:
					return New1DItem(encoding, "Serial#", DataTypeType.visibleString);
				case DataNameType.I0rms:
				case DataNameType.Inrms:
				case DataNameType.Iprms:
					// Currents are stored in hundredths of an ampere: 1.5 A is kept as 150.
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.ampere, DataSheetDataUnitType.none, -2);
				case DataNameType.PolePairs:
				case DataNameType.CompMotMain_PoleNumber:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint8);
				case DataNameType.Umaxrms:
				case DataNameType.Unrms:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.volt, DataSheetDataUnitType.none, 0);
				case DataNameType.dudtMax:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.volt, DataSheetDataUnitType.second, 0);
				case DataNameType.Mpeak:
				case DataNameType.M0:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.newtonmetre, DataSheetDataUnitType.none, 0);
				case DataNameType.kT:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.newtonmetre, DataSheetDataUnitType.ampere, -3);
				case DataNameType.Mi:
					// Table entries set the row and column counts before adding definitions,
					// because each data row is sized from dataColNr. Here the first row holds
					// currents and the second holds torques, with 10 columns each.
					NAMEPLATE_ITEM MAX_IqQuantityExchange = new NAMEPLATE_ITEM(encoding, "M(i)");
					MAX_IqQuantityExchange.dataRowNr = 2;
					MAX_IqQuantityExchange.dataColNr = 10;
					NAMEPLATE_ITEM_DEF IDEF = new NAMEPLATE_ITEM_DEF(DataTypeType.uint161, DataSheetDataUnitType.ampere, DataSheetDataUnitType.none, -2);
					MAX_IqQuantityExchange.itemDEFs.Add(IDEF);
					MAX_IqQuantityExchange.itemDATAs.Add(new NAMEPLATE_DATA()
					{
						dataByteArr = new byte[IDEF.GetDataByteSize(MAX_IqQuantityExchange.dataColNr)],
					});

					NAMEPLATE_ITEM_DEF NDEF = new NAMEPLATE_ITEM_DEF(DataTypeType.uint161, DataSheetDataUnitType.newtonmetre, DataSheetDataUnitType.none, -3);
					MAX_IqQuantityExchange.itemDEFs.Add(NDEF);
					MAX_IqQuantityExchange.itemDATAs.Add(new NAMEPLATE_DATA()
					{
						dataByteArr = new byte[NDEF.GetDataByteSize(MAX_IqQuantityExchange.dataColNr)],
					});
					// The table is returned with size still 0; it is filled in by GetBytes or a
					// column edit.
					return MAX_IqQuantityExchange;
				case DataNameType.kErms:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.volt, DataSheetDataUnitType.revolutionsminuterpm, -4);
				case DataNameType.R:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.ohm, DataSheetDataUnitType.none, -1);
				case DataNameType.Ld:
				case DataNameType.Lq:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.henry, DataSheetDataUnitType.none, -4);
				case DataNameType.Lqi:
					NAMEPLATE_ITEM MaximumLeQuantityExchange = new NAMEPLATE_ITEM(encoding, "Lq(i)");
					MaximumLeQuantityExchange.dataRowNr = 2;
					MaximumLeQuantityExchange.dataColNr = 10;
					NAMEPLATE_ITEM_DEF MAXLeDEF = new NAMEPLATE_ITEM_DEF(DataTypeType.uint161, DataSheetDataUnitType.ampere, DataSheetDataUnitType.none, -2);
					MaximumLeQuantityExchange.itemDEFs.Add(MAXLeDEF);
					MaximumLeQuantityExchange.itemDATAs.Add(new NAMEPLATE_DATA()
					{
						dataByteArr = new byte[MAXLeDEF.GetDataByteSize(MaximumLeQuantityExchange.dataColNr)],
					});

					NAMEPLATE_ITEM_DEF MAXNDEF = new NAMEPLATE_ITEM_DEF(DataTypeType.uint161, DataSheetDataUnitType.henry, DataSheetDataUnitType.none, -4);
					MaximumLeQuantityExchange.itemDEFs.Add(MAXNDEF);
					MaximumLeQuantityExchange.itemDATAs.Add(new NAMEPLATE_DATA()
					{
						dataByteArr = new byte[MAXNDEF.GetDataByteSize(MaximumLeQuantityExchange.dataColNr)],
					});
					return MaximumLeQuantityExchange;
				case DataNameType.Nmax:
					// An exponent of +2 stores hundreds of rpm, so 6000 rpm is kept as 60.
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.revolutionsminuterpm, DataSheetDataUnitType.none, 2);
				case DataNameType.J:
					// Moment of inertia uses an exponent of −7, so one raw step is 10^−7 of the
					// unit.
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.momentofinertia, DataSheetDataUnitType.none, -7);
				case DataNameType.TMotorWarn:
				case DataNameType.TMotorLimit:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.degreeCelsius, DataSheetDataUnitType.none);
				case DataNameType.Ti2t:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.second, DataSheetDataUnitType.none, -1);
				case DataNameType.Mtc:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.hour, DataSheetDataUnitType.none, -1);
				case DataNameType.NnUnrms:
					// A 2×2 optional table pairing voltages with speeds.
					NAMEPLATE_ITEM FreqLimit = new NAMEPLATE_ITEM(encoding, "NnUnrms");
					FreqLimit.dataRowNr = 2;
					FreqLimit.dataColNr = 2;
					FreqLimit.DefinedRequirement = NAMEPLATE_ITEM_REQUIRED.Optional;
					NAMEPLATE_ITEM_DEF FDEF = new NAMEPLATE_ITEM_DEF(DataTypeType.uint161, DataSheetDataUnitType.volt, DataSheetDataUnitType.none, 0);
					FreqLimit.itemDEFs.Add(FDEF);
					FreqLimit.itemDATAs.Add(new NAMEPLATE_DATA()
					{
						dataByteArr = new byte[FDEF.GetDataByteSize(FreqLimit.dataColNr)],
					});

					NAMEPLATE_ITEM_DEF NRMSDEF = new NAMEPLATE_ITEM_DEF(DataTypeType.uint161, DataSheetDataUnitType.revolutionsminuterpm, DataSheetDataUnitType.none, 0);
					FreqLimit.itemDEFs.Add(NRMSDEF);
					FreqLimit.itemDATAs.Add(new NAMEPLATE_DATA()
					{
						dataByteArr = new byte[NRMSDEF.GetDataByteSize(FreqLimit.dataColNr)],
					});
					return FreqLimit;
				case DataNameType.MnUnrms:
					// A 2×2 optional table pairing voltages with torques.
					NAMEPLATE_ITEM MinFreqLimit = new NAMEPLATE_ITEM(encoding, "MnUnrms");
					MinFreqLimit.dataRowNr = 2;
					MinFreqLimit.dataColNr = 2;
					MinFreqLimit.DefinedRequirement = NAMEPLATE_ITEM_REQUIRED.Optional;
					NAMEPLATE_ITEM_DEF MF1DEF = new NAMEPLATE_ITEM_DEF(DataTypeType.uint161, DataSheetDataUnitType.volt, DataSheetDataUnitType.none, 0);
					MinFreqLimit.itemDEFs.Add(MF1DEF);
					MinFreqLimit.itemDATAs.Add(new NAMEPLATE_DATA()
					{
						dataByteArr = new byte[MF1DEF.GetDataByteSize(MinFreqLimit.dataColNr)],
					});

					NAMEPLATE_ITEM_DEF MF2DEF = new NAMEPLATE_ITEM_DEF(DataTypeType.uint161, DataSheetDataUnitType.newtonmetre, DataSheetDataUnitType.none, 0);
					MinFreqLimit.itemDEFs.Add(MF2DEF);
					MinFreqLimit.itemDATAs.Add(new NAMEPLATE_DATA()
					{
						dataByteArr = new byte[MF2DEF.GetDataByteSize(MinFreqLimit.dataColNr)],
					});
					return MinFreqLimit;
				case DataNameType.ControlType:
				case DataNameType.PowerRatingType:
				case DataNameType.ThermalClassType:
				case DataNameType.ProtectionClassType:
				case DataNameType.PrincipleRotorType:
				case DataNameType.CompCon_STO:
				case DataNameType.CompMotFB_SensorType:
				case DataNameType.CompMotFB_GearBoxType:
				case DataNameType.CompInterFace_EncType:
				case DataNameType.CompInterFace_EncSignalType:
				case DataNameType.CompInterFace_EncafetyType:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint8, required: NAMEPLATE_ITEM_REQUIRED.Optional);
				// Optional ratings of the motor: factors in hundredths, powers in watt, weight in
				// hundredths of a kilogram, flux density in millitesla, counts and ratios unscaled.
				case DataNameType.ASMCosFi:
				case DataNameType.MechEff:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.none, DataSheetDataUnitType.none, -2, NAMEPLATE_ITEM_REQUIRED.Optional);
				case DataNameType.CompCon_PeakPower:
				case DataNameType.CompCon_MecMechPerformance:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.watt, DataSheetDataUnitType.none, 0, NAMEPLATE_ITEM_REQUIRED.Optional);
				case DataNameType.CompCon_Weight:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.kilogram, DataSheetDataUnitType.none, -2, NAMEPLATE_ITEM_REQUIRED.Optional);
				case DataNameType.CompMotMain_MagnFluxDensity:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.tesla, DataSheetDataUnitType.none, -3, NAMEPLATE_ITEM_REQUIRED.Optional);
				case DataNameType.CompCon_MaxAcceleration:
				case DataNameType.CompMotFB_SensorResolution:
				case DataNameType.CompMotFB_GearRatio:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint32, required: NAMEPLATE_ITEM_REQUIRED.Optional);
				case DataNameType.BrakeType:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint8, required: NAMEPLATE_ITEM_REQUIRED.Optional, group: NAMEPLATE_ITEM_GROUP.Brake);
				case DataNameType.UBrakeMin:
				case DataNameType.UBrakeMax:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.volt, DataSheetDataUnitType.none, 0, NAMEPLATE_ITEM_REQUIRED.MandatoryDependOn, NAMEPLATE_ITEM_GROUP.Brake);
				case DataNameType.IBrakeMin:
				case DataNameType.IBrakeRed:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.ampere, DataSheetDataUnitType.none, -2, NAMEPLATE_ITEM_REQUIRED.MandatoryDependOn, NAMEPLATE_ITEM_GROUP.Brake);
				case DataNameType.MBrake:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.newtonmetre, DataSheetDataUnitType.none, 0, NAMEPLATE_ITEM_REQUIRED.MandatoryDependOn, NAMEPLATE_ITEM_GROUP.Brake);
				case DataNameType.TBrakeOff:
				case DataNameType.TBrakeRed:
				case DataNameType.TBrakeOn:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint16, DataSheetDataUnitType.second, DataSheetDataUnitType.none, -1, NAMEPLATE_ITEM_REQUIRED.MandatoryDependOn, NAMEPLATE_ITEM_GROUP.Brake);
				case DataNameType.TemperatureSensorCount:
					return New1DItem(encoding, nametype.ToString(), DataTypeType.uint8, required: NAMEPLATE_ITEM_REQUIRED.Optional, group: NAMEPLATE_ITEM_GROUP.TemperatureSensor);
				case DataNameType.TempSensorRT:
					// The first row holds signed temperatures in tenths of a degree; the second
					// holds resistances in ohm, with 10 columns each.
					NAMEPLATE_ITEM R = new NAMEPLATE_ITEM(encoding, "TempSensorR(T)");
					R.dataRowNr = 2;
					R.dataColNr = 10;
					R.DefinedRequirement = NAMEPLATE_ITEM_REQUIRED.MandatoryDependOn;
					R.Group = NAMEPLATE_ITEM_GROUP.TemperatureSensor;
					NAMEPLATE_ITEM_DEF RDEF = new NAMEPLATE_ITEM_DEF(DataTypeType.int161, DataSheetDataUnitType.degreeCelsius, DataSheetDataUnitType.none, -1);
					R.itemDEFs.Add(RDEF);
					R.itemDATAs.Add(new NAMEPLATE_DATA()
					{
						dataByteArr = new byte[RDEF.GetDataByteSize(R.dataColNr)],
					});

					NAMEPLATE_ITEM_DEF TDEF = new NAMEPLATE_ITEM_DEF(DataTypeType.uint161, DataSheetDataUnitType.ohm, DataSheetDataUnitType.none, 0);
					R.itemDEFs.Add(TDEF);
					R.itemDATAs.Add(new NAMEPLATE_DATA()
					{
						dataByteArr = new byte[TDEF.GetDataByteSize(R.dataColNr)],
					});
					return R;
				// Name types not listed above have no predefined entry.
				default:
					throw new ArgumentOutOfRangeException("nametype");
			}
		}
		#endregion
	}
}
