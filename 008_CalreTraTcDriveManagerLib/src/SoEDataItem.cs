/*
 * Holds one SoE parameter element, either the top parameter or a nested sub-item, with per-channel
 * set, actual, default, minimum and maximum values, plus per-channel decimal places and units, and
 * converts between the stored raw values and display text. Stored numbers are raw values scaled by
 * decimal places: GetDisplayValue divides by 10^n, and ConvertDisplayValueToObject multiplies back
 * and checks the result against the channel's limits. After SetDisplayValue stores a value, items
 * that belong to a union (children sharing one bit offset) are kept consistent. FillValueBytes
 * packs the source member's leaves into bytes, and SetItemsValueFromByteArr decodes those bytes
 * into every member. Then the top parameter is re-derived from its startup list bytes. When the
 * top parameter is a device parameter, every channel number maps to 0, so all channels share one
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib.Exceptions;

namespace CalreTra.TcDriveManagerLib
{
	public class SoEDataItem : ParaData
	{
		/// <summary>
		/// Cached IDN text, built on first read of IDN.
		/// </summary>
		private string idn;

		/// <summary>
		/// Cached dotted path without IDN, built on first read of SubItemPath.
		/// </summary>
		private string subItemPath;

		private bool isUIReadOnly;

		private object minValueInFile;

		private object maxValueInFile;

		private object defaultValueInFile;

		/// <summary>
		/// Cached top of the parent chain; CopyTo does not copy it, so a clone resolves its own top
		/// through its new parent.
		/// </summary>
		private SoEData topPara;

		private bool isUIVisible = true;

		/// <summary>
		/// Per-channel values keyed by channel number. Set and actual entries exist only once
		/// written, while default, minimum and maximum entries are created from the file values on
		/// first read.
		/// </summary>
		private Dictionary<int, object> dicChnSetValue = new Dictionary<int, object>();

		protected Dictionary<int, object> dicChnActValue = new Dictionary<int, object>();

		private Dictionary<int, object> dicChnMinValue = new Dictionary<int, object>();

		private Dictionary<int, object> dicChnMaxValue = new Dictionary<int, object>();

		private Dictionary<int, object> dicChnDefaultValue = new Dictionary<int, object>();

		/// <summary>
		/// Decimal places are kept separately for set/default values and for actual values, so an
		/// actual reading can carry its own scaling. A missing channel is filled from
		/// DecimalPlacesInFile on first read.
		/// </summary>
		private Dictionary<int, int> dicChnDecimalPlaces = new Dictionary<int, int>();

		protected Dictionary<int, int> dicChnDecimalPlacesAct = new Dictionary<int, int>();

		/// <summary>
		/// Units follow the same rule as decimal places: separate set and actual maps, each seeded
		/// from UnitInFile on first read of a channel.
		/// </summary>
		private Dictionary<int, string> dicChnUint = new Dictionary<int, string>();

		protected Dictionary<int, string> dicChnUintAct = new Dictionary<int, string>();

		/// <summary>
		/// Built once from the low 16 bits of Index and then cached. Sub-items copy Index from
		/// their parent, so they report the parent's IDN.
		/// </summary>
		public string IDN
		{
			get
			{
				if (string.IsNullOrEmpty(idn))
				{
					idn = SoE.GetIDNstr((ushort)base.Index);
				}
				return idn;
			}
		}

		/// <summary>
		/// Null for the top parameter. For sub-items, the path is computed once and cached, so a
		/// later change of Name is not reflected.
		/// </summary>
		public string SubItemPath
		{
			get
			{
				if (Parent != null)
				{
					if (string.IsNullOrEmpty(subItemPath))
					{
						subItemPath = GetPath(bWithIdn: false);
					}
					return subItemPath;
				}
				return null;
			}
		}

		public bool IsUIVisible
		{
			get
			{
				return isUIVisible;
			}
			internal set
			{
				isUIVisible = value;
			}
		}

		public bool IsUIReadOnly
		{
			get
			{
				return isUIReadOnly;
			}
			internal set
			{
				isUIReadOnly = value;
			}
		}

		/// <summary>
		/// Bits 12 to 14 of Index; for example Index 0x2005 gives (0x2005 &amp; 0x7000) &gt;&gt; 12
		/// = 2.
		/// </summary>
		public int ParaSetId
		{
			get
			{
				return (base.Index & 0x7000) >> 12;
			}
		}

		/// <summary>
		/// Read-only when the top parameter is read-only for this channel, or when the UI flag is
		/// set.
		/// </summary>
		public virtual bool IsReadOnly(int nChn)
		{
			if (((SoEData)GetTopPara()).IsReadOnly(nChn))
			{
				return true;
			}
			return IsUIReadOnly;
		}

		public bool IsUnionType
		{
			get
			{
				return GetIsUnionType();
			}
		}

		/// <summary>
		/// A union needs more than one item, all with the same BitOffs as the first. Offsets 0,0,0
		/// give true; offsets 0,0,8 stop at the third item, leaving num 2 of 3, and give false.
		/// </summary>
		private bool GetIsUnionType()
		{
			bool result = false;
			if (Items != null && Items.Count > 1)
			{
				int count = Items.Count;
				if (count > 1)
				{
					int num = 1;
					int bitOffs = Items[0].BitOffs;
					for (int i = 1; i < count; i++)
					{
						if (Items[i].BitOffs != bitOffs)
						{
							break;
						}
						num++;
					}
					if (num == count)
					{
						result = true;
					}
				}
			}
			return result;
		}

		public int DisplayFormat { get; internal set; }

		/// <summary>
		/// A null field means not yet computed. The limit is then derived from the value type and
		/// cached, so a derived null is derived again on each read.
		/// </summary>
		public object MinValueInFile
		{
			get
			{
				if (minValueInFile == null)
				{
					minValueInFile = GetLimitValueDependsOnValueType(true);
				}
				return minValueInFile;
			}
			internal set
			{
				minValueInFile = value;
			}
		}

		public object MaxValueInFile
		{
			get
			{
				if (maxValueInFile == null)
				{
					maxValueInFile = GetLimitValueDependsOnValueType(false);
				}
				return maxValueInFile;
			}
			internal set
			{
				maxValueInFile = value;
			}
		}

		public object DefaultValueInFile
		{
			get
			{
				if (defaultValueInFile == null)
				{
					defaultValueInFile = GetDefaultValueDependsOnValueType();
				}
				return defaultValueInFile;
			}
			internal set
			{
				defaultValueInFile = value;
			}
		}

		public string UnitInFile { get; internal set; }

		public int DecimalPlacesInFile { get; internal set; }

		private SoEData TopPara
		{
			get
			{
				if (topPara == null)
				{
					topPara = (SoEData)GetTopPara();
				}
				return topPara;
			}
		}

		/// <summary>
		/// Sub-items take the parent's Index, so IDN and ParaSetId match the parent. Space is the
		/// number group separator for display text.
		/// </summary>
		public SoEDataItem(ParaData parent)
			: base(parent)
		{
			base.NumberGroupSeparator = " ";
			if (parent != null)
			{
				base.Index = parent.Index;
			}
		}

		public override ParaData Clone(ParaData parent)
		{
			SoEDataItem soEDataItem = new SoEDataItem(parent);
			CopyTo(soEDataItem);
			return soEDataItem;
		}

		/// <summary>
		/// Entries are added to the target dictionaries with Add, so a target that already holds a
		/// channel key throws ArgumentException. Clone always passes a freshly constructed item,
		/// which has none.
		/// </summary>
		public void CopyTo(SoEDataItem target)
		{
			base.CopyTo(target);
			target.idn = idn;
			target.subItemPath = subItemPath;
			target.isUIVisible = isUIVisible;
			target.isUIReadOnly = isUIReadOnly;
			target.DisplayFormat = DisplayFormat;
			target.minValueInFile = minValueInFile;
			target.maxValueInFile = maxValueInFile;
			target.defaultValueInFile = defaultValueInFile;
			target.UnitInFile = UnitInFile;
			target.DecimalPlacesInFile = DecimalPlacesInFile;
			foreach (KeyValuePair<int, object> item in dicChnSetValue)
			{
				target.dicChnSetValue.Add(item.Key, item.Value);
			}
			foreach (KeyValuePair<int, object> item2 in dicChnActValue)
			{
				target.dicChnActValue.Add(item2.Key, item2.Value);
			}
			foreach (KeyValuePair<int, object> item3 in dicChnMinValue)
			{
				target.dicChnMinValue.Add(item3.Key, item3.Value);
			}
			foreach (KeyValuePair<int, object> item4 in dicChnMaxValue)
			{
				target.dicChnMaxValue.Add(item4.Key, item4.Value);
			}
			foreach (KeyValuePair<int, object> item5 in dicChnDefaultValue)
			{
				target.dicChnDefaultValue.Add(item5.Key, item5.Value);
			}
			foreach (KeyValuePair<int, int> item6 in dicChnDecimalPlaces)
			{
				target.dicChnDecimalPlaces.Add(item6.Key, item6.Value);
			}
			foreach (KeyValuePair<int, int> item7 in dicChnDecimalPlacesAct)
			{
				target.dicChnDecimalPlacesAct.Add(item7.Key, item7.Value);
			}
			foreach (KeyValuePair<int, string> item8 in dicChnUint)
			{
				// Empty units become null in the copy; non-empty ones are copied with string.Copy.
				string text = (!string.IsNullOrEmpty(item8.Value)) ? string.Copy(item8.Value) : null;
				string text2;
				string value = (text2 = text);
				value = text2;
				target.dicChnUint.Add(item8.Key, value);
			}
			foreach (KeyValuePair<int, string> item9 in dicChnUintAct)
			{
				string text3 = (!string.IsNullOrEmpty(item9.Value)) ? string.Copy(item9.Value) : null;
				string text4;
				string value2 = (text4 = text3);
				value2 = text4;
				target.dicChnUintAct.Add(item9.Key, value2);
			}
		}

		/// <summary>
		/// The first read for a channel stores DecimalPlacesInFile, so a later change of
		/// DecimalPlacesInFile does not reach channels already read.
		/// </summary>
		public int GetChnDecimalPlaces(int nChn)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			if (dicChnDecimalPlaces.ContainsKey(nChn))
			{
				return dicChnDecimalPlaces[nChn];
			}
			dicChnDecimalPlaces.Add(nChn, DecimalPlacesInFile);
			return DecimalPlacesInFile;
		}

		public void SetChnDecimalPlaces(int nChn, int nComma)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			if (dicChnDecimalPlaces.ContainsKey(nChn))
			{
				dicChnDecimalPlaces[nChn] = nComma;
			}
			else
			{
				dicChnDecimalPlaces.Add(nChn, nComma);
			}
		}

		/// <summary>
		/// Same seeding as GetChnDecimalPlaces, but kept in the separate actual-value map that
		/// ResetActValue clears.
		/// </summary>
		public int GetChnDecimalPlacesAct(int nChn)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			if (dicChnDecimalPlacesAct.ContainsKey(nChn))
			{
				return dicChnDecimalPlacesAct[nChn];
			}
			dicChnDecimalPlacesAct.Add(nChn, DecimalPlacesInFile);
			return DecimalPlacesInFile;
		}

		public void SetChnDecimalPlacesAct(int nChn, int nComma)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			if (dicChnDecimalPlacesAct.ContainsKey(nChn))
			{
				dicChnDecimalPlacesAct[nChn] = nComma;
			}
			else
			{
				dicChnDecimalPlacesAct.Add(nChn, nComma);
			}
		}

		/// <summary>
		/// The first read for a channel stores UnitInFile for it; later reads return that entry, or
		/// whatever SetChnUnit wrote.
		/// </summary>
		public string GetChnUnit(int nChn)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			if (dicChnUint.ContainsKey(nChn))
			{
				return dicChnUint[nChn];
			}
			dicChnUint.Add(nChn, UnitInFile);
			return UnitInFile;
		}

		public void SetChnUnit(int nChn, string offlineUnit)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			if (dicChnUint.ContainsKey(nChn))
			{
				dicChnUint[nChn] = offlineUnit;
			}
			else
			{
				dicChnUint.Add(nChn, offlineUnit);
			}
		}

		public string GetChnUnitAct(int nChn)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			if (dicChnUintAct.ContainsKey(nChn))
			{
				return dicChnUintAct[nChn];
			}
			dicChnUintAct.Add(nChn, UnitInFile);
			return UnitInFile;
		}

		public void SetChnUnitAct(int nChn, string onlineUnit)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			if (dicChnUintAct.ContainsKey(nChn))
			{
				dicChnUintAct[nChn] = onlineUnit;
			}
			else
			{
				dicChnUintAct.Add(nChn, onlineUnit);
			}
		}

		/// <summary>
		/// Checks run in a fixed order: hex request, bool, string, float, double, enum texts, then
		/// DisplayFormat. Any exception, including the InvalidCastException thrown for mismatched
		/// formats, is swallowed and yields the empty string. Empty is also returned when no value
		/// is stored or no branch matches. nCulture is a Windows LCID; 1033 is en-US.
		/// </summary>
		public string GetDisplayValue(int nChn, WhichValue wv, int nCulture = 1033, bool showInHex = false)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			CultureInfo cultureInfo = CultureInfo.GetCultureInfo(nCulture);
			object valueObject = GetValueObject(nChn, wv);
			string text = string.Empty;
			try
			{
				if (valueObject != null && ValueType != null)
				{
					if (CanShowValueInHex && showInHex)
					{
						return GetTextNumberGroup(valueObject, DisplayMode.Hex);
					}
					if (ValueType == typeof(bool))
					{
						return valueObject.ToString();
					}
					if (ValueType == typeof(string))
					{
						if (DisplayFormat == SoE.SERCOSATTRIB_TYPE_ASCII)
						{
							return valueObject.ToString();
						}
						throw new InvalidCastException($"{GetPath(bWithIdn: true)}: String type should be defined as text format.");
					}
					if (ValueType == typeof(float))
					{
						return ((float)valueObject).ToString(cultureInfo);
					}
					if (ValueType == typeof(double))
					{
						return ((double)valueObject).ToString(cultureInfo);
					}
					if (EnumInfos != null && EnumInfos.Count > 0)
					{
						long nEnum = 0L;
						// ulong values are reinterpreted as long so they can be compared with the
						// enum numbers. A value with no matching enum falls back to its plain
						// number.
						nEnum = ((!(ValueType != typeof(ulong))) ? ((long)(ulong)valueObject) : Convert.ToInt64(valueObject));
						EnumInfoType enumInfoType = EnumInfos.FirstOrDefault((EnumInfoType e) => e.Enum == nEnum);
						if (enumInfoType != null)
						{
							return GetEnumText(enumInfoType, nCulture);
						}
						return GetTextNumberGroup(valueObject, DisplayMode.DictDefined);
					}
					if (DisplayFormat == SoE.SERCOSATTRIB_TYPE_BIN)
					{
						return DMUtil.DecimalToBinaryString(valueObject, BitSize, useGroupSeparator);
					}
					if (DisplayFormat == SoE.SERCOSATTRIB_TYPE_ID)
					{
						return SoE.GetIDNstr(Convert.ToUInt16(valueObject));
					}
					if (DisplayFormat == SoE.SERCOSATTRIB_TYPE_HEX)
					{
						// One hex digit per 4 bits, rounded up: BitSize 12 gives X3, so 255 shows
						// as 0x0FF.
						int num = (int)Math.Ceiling((double)BitSize / 4.0);
						string text2 = $"X{num}";
						return string.Format("0x{0:" + text2 + "}", valueObject);
					}
					if (DisplayFormat == SoE.SERCOSATTRIB_TYPE_FLOAT)
					{
						// The stored raw value is scaled down: with 2 decimal places, 12345
						// becomes 123.45 and prints as "123.45" in en-US. Actual values use the
						// actual decimal places.
						double num2 = Convert.ToDouble(valueObject);
						int num3 = ((wv != WhichValue.ActValue) ? GetChnDecimalPlaces(nChn) : GetChnDecimalPlacesAct(nChn));
						if (num3 > 0)
						{
							num2 = Math.Round(num2 / Math.Pow(10.0, num3), num3);
						}
						string format = $"F{num3}";
						return num2.ToString(format, cultureInfo);
					}
					if (DisplayFormat == SoE.SERCOSATTRIB_TYPE_SIGNED)
					{
						// With decimal places, the value is scaled as in FLOAT. Without them, only
						// signed integer types are accepted; other types throw, and the catch
						// turns that into empty text.
						int num4 = ((wv != WhichValue.ActValue) ? GetChnDecimalPlaces(nChn) : GetChnDecimalPlacesAct(nChn));
						if (num4 > 0)
						{
							double num5 = Convert.ToDouble(valueObject);
							num5 = Math.Round(num5 / Math.Pow(10.0, num4), num4);
							string format2 = $"F{num4}";
							return num5.ToString(format2, cultureInfo);
						}
						if (ValueType == typeof(sbyte) || ValueType == typeof(short) || ValueType == typeof(int) || ValueType == typeof(long))
						{
							return GetTextNumberGroup(valueObject, DisplayMode.DictDefined);
						}
						throw new InvalidCastException($"{GetPath(bWithIdn: true)}: Non signed byte and integer can not be shown in signed.");
					}
					if (DisplayFormat == SoE.SERCOSATTRIB_TYPE_UNSIGNED)
					{
						int num6 = ((wv != WhichValue.ActValue) ? GetChnDecimalPlaces(nChn) : GetChnDecimalPlacesAct(nChn));
						if (num6 > 0)
						{
							double num7 = Convert.ToDouble(valueObject);
							num7 = Math.Round(num7 / Math.Pow(10.0, num6), num6);
							string format3 = $"F{num6}";
							return num7.ToString(format3, cultureInfo);
						}
						if (ValueType == typeof(byte) || ValueType == typeof(ushort) || ValueType == typeof(uint) || ValueType == typeof(ulong))
						{
							return GetTextNumberGroup(valueObject, DisplayMode.DictDefined);
						}
						throw new InvalidCastException($"{GetPath(bWithIdn: true)}: Signed byte and integer can not be shown in unsigned.");
					}
				}
			}
			catch (Exception)
			{
			}
			return text;
		}

		/// <summary>
		/// Returns true when the text converted and was stored, and false when conversion gave null
		/// (invalid or out of range while bSilence is true). Exceptions from the conversion and
		/// sync steps propagate to the caller.
		/// </summary>
		public bool SetDisplayValue(int nChn, WhichValue wv, string text, CultureInfo culture, bool bSilence = true)
		{
			bool flag = false;
			try
			{
				if (TopPara.IsDeviceParameter)
				{
					nChn = 0;
				}
				object obj = ConvertDisplayValueToObject(nChn, wv, text, culture, bSilence);
				flag = obj != null;
				if (flag)
				{
					UpdateValue(nChn, wv, obj);
					// After this block, soEDataItem is the member whose bytes are the source, and
					// soEDataItem2 is the union whose members are rewritten.
					SoEDataItem soEDataItem = null;
					SoEDataItem soEDataItem2 = null;
					// If this item is itself a union, its widest child is the source. On equal
					// widths the first one wins, because only a strictly greater BitSize replaces
					// it.
					if (IsUnionType)
					{
						soEDataItem2 = this;
						int num = 0;
						foreach (ParaData item in Items)
						{
							if (item.BitSize > num)
							{
								soEDataItem = (item as SoEDataItem);
								num = item.BitSize;
							}
						}
					}
					else
					{
						// Otherwise the loop walks up the ancestors until one whose parent is a
						// union is found. If the chain ends first, soEDataItem becomes null and no
						// union sync happens.
						soEDataItem = (Parent as SoEDataItem);
						soEDataItem2 = null;
						while (soEDataItem != null)
						{
							soEDataItem2 = (soEDataItem.Parent as SoEDataItem);
							if (soEDataItem2 != null && soEDataItem2.IsUnionType)
							{
								break;
							}
							soEDataItem = soEDataItem2;
						}
					}
					if (soEDataItem != null && soEDataItem2 != null)
					{
						// The buffer is sized from the source member's width; for example 20 bits
						// need 3 bytes.
						byte[] valBytes = new byte[(int)Math.Ceiling((double)soEDataItem.BitSize / 8.0)];
						FillValueBytes(nChn, wv, soEDataItem, ref valBytes, soEDataItem2);
						SetItemsValueFromByteArr(nChn, wv, soEDataItem2, valBytes, soEDataItem2);
					}
					// The top parameter's values are encoded into its startup list bytes and
					// decoded back, so its stored values are re-derived after the change. This is
					// skipped for this item itself and for data lengths above 8 bytes.
					SoEData soEData = GetTopPara() as SoEData;
					if (soEData != null && soEData != this && soEData.GetChnAttr(nChn).DataLength <= SoE.SERCOSATTRIB_LEN_8BYTE)
					{
						byte[] startuplistBinaryArrFromValue = soEData.GetStartuplistBinaryArrFromValue(nChn, wv);
						soEData.SetValueFromStartuplistBinaryArr(nChn, wv, startuplistBinaryArrFromValue, culture);
					}
					return flag;
				}
				return flag;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Returns the value as a number in its display unit, or null when no value is stored, the
		/// type is string, bool or byte[], or the display text does not parse.
		/// </summary>
		public double? TryGetDoubleValueInUnit(int nChn, WhichValue wv, CultureInfo culture)
		{
			double? result = null;
			try
			{
				if (TopPara.IsDeviceParameter)
				{
					nChn = 0;
				}
				object valueObject = GetValueObject(nChn, wv);
				if (valueObject != null && ValueType != typeof(string) && ValueType != typeof(bool) && ValueType != typeof(byte[]))
				{
					long? num = null;
					// Signed integer types are read through Int64 and unsigned ones through
					// UInt64. Any other type leaves num null, so the text path below is used.
					num = ((ValueType == typeof(sbyte) || ValueType == typeof(short) || ValueType == typeof(int) || ValueType == typeof(long)) ? new long?((long)(int)Convert.ToInt64(valueObject)) : ((ValueType == typeof(byte) || ValueType == typeof(ushort) || ValueType == typeof(uint) || ValueType == typeof(ulong)) ? new long?((long)Convert.ToUInt64(valueObject)) : ((long?)null)));
					// Enum, binary, hex and IDN displays are not plain numeric text, so the raw
					// integer is returned without decimal scaling.
					if (num.HasValue && ((EnumInfos != null && EnumInfos.Count > 0) || DisplayFormat == SoE.SERCOSATTRIB_TYPE_BIN || DisplayFormat == SoE.SERCOSATTRIB_TYPE_HEX || DisplayFormat == SoE.SERCOSATTRIB_TYPE_ID))
					{
						return num.HasValue ? new double?((double)num.GetValueOrDefault()) : ((double?)null);
					}
					double result2 = 0.0;
					// Going through the display text applies the decimal places: raw 12345 with 2
					// places gives "123.45" and so 123.45. The group separator is stripped first,
					// because the display text may contain it.
					string value = GetDisplayValue(nChn, wv, culture.LCID).Replace(NumberGroupSeparator, string.Empty);
					if (double.TryParse(value, NumberStyles.Float, culture, out result2))
					{
						result = result2;
					}
				}
				return result;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Inverse of GetDisplayValue: returns a raw object of ValueType, or null. With bSilence
		/// false, parse and range errors throw; with true, they give null.
		/// </summary>
		internal object ConvertDisplayValueToObject(int nChn, WhichValue wv, string text, CultureInfo culture, bool bSilence)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			object result = null;
			if (ValueType == null)
			{
				return null;
			}
			if (ValueType != typeof(string) && string.IsNullOrEmpty(text))
			{
				return null;
			}
			// Tries "true"/"false" first, then an integer in decimal or with a 0x or &h hex
			// prefix, where any non-zero value means true; for example "0x01" gives true.
			if (ValueType == typeof(bool))
			{
				try
				{
					return bool.Parse(text);
				}
				catch (Exception)
				{
					try
					{
						if (useGroupSeparator)
						{
							text = text.Replace(NumberGroupSeparator, string.Empty);
						}
						int num = 0;
						num = ((!text.StartsWith("0x", true, culture) && !text.StartsWith("&h", true, culture)) ? int.Parse(text) : int.Parse(text.Remove(0, 2), NumberStyles.HexNumber, culture));
						return num != 0;
					}
					catch (Exception)
					{
						if (!bSilence)
						{
							throw;
						}
						return result;
					}
				}
			}
			if (ValueType == typeof(string))
			{
				// Text is limited to BitSize/8 characters; BitSize 64 allows 8.
				int num2 = (int)((double)BitSize / 8.0);
				if (text.Length > num2)
				{
					if (!bSilence)
					{
						GetPath(bWithIdn: true);
						throw new DMOutofRangeException($"The length of {text} is more than allowed length '{num2}'", "TcDriveManagerLib", "C:\\agent\\_work\\1\\s\\TcDriveManager2\\TcDriveManager\\TcDriveManagerLib\\SoEData.cs", "ConvertDisplayValueToObject", 737);
					}
					return result;
				}
				return text;
			}
			// Enum texts in the given culture are tried before numeric parsing, so text matching
			// an enum entry maps to its number.
			EnumInfoType enumInfoType = LookupEnumInfoType(text, culture.LCID);
			double num3 = 0.0;
			bool flag = false;
			if (enumInfoType != null)
			{
				num3 = enumInfoType.Enum;
				flag = true;
			}
			else
			{
				try
				{
					if (ValueType == typeof(double) || ValueType == typeof(float))
					{
						num3 = double.Parse(text, NumberStyles.Float, culture);
					}
					else
					{
						if (useGroupSeparator)
						{
							text = text.Replace(NumberGroupSeparator, string.Empty);
						}
						// The 0x and &h prefixes mark hex digits, and 0b marks binary digits; the
						// prefix is removed before parsing.
						if (text.StartsWith("0x", true, culture) || text.StartsWith("&h", true, culture))
						{
							num3 = long.Parse(text.Remove(0, 2), NumberStyles.HexNumber, culture);
						}
						else if (text.StartsWith("0b", true, culture))
						{
							string value = text.Remove(0, 2).Trim();
							// Binary digits are parsed as unsigned or signed 64-bit to match
							// ValueType: "0b101" gives 5.
							num3 = ((ValueType == typeof(byte) || ValueType == typeof(ushort) || ValueType == typeof(uint) || ValueType == typeof(ulong)) ? ((double)Convert.ToUInt64(value, 2)) : ((double)Convert.ToInt64(value, 2)));
						}
						else
						{
							// For IDN display, the text is parsed as an IDN string; otherwise any
							// number style in the culture is accepted.
							num3 = ((DisplayFormat != SoE.SERCOSATTRIB_TYPE_ID) ? double.Parse(text, NumberStyles.Any, culture) : ((double)SoE.GetIDNfromStr(text)));
						}
					}
					flag = true;
				}
				catch (Exception)
				{
					if (!bSilence)
					{
						throw;
					}
				}
			}
			if (flag)
			{
				// Scaling up by the decimal places restores the raw value that GetDisplayValue
				// divides back: text "1.5" with 2 places becomes 150.
				int num4 = ((wv != WhichValue.ActValue) ? GetChnDecimalPlaces(nChn) : GetChnDecimalPlacesAct(nChn));
				if (num4 > 0)
				{
					num3 *= Math.Pow(10.0, num4);
				}
				if (ValueType != typeof(double) && ValueType != typeof(float))
				{
					num3 = Math.Round(num3, 0);
					// For unsigned types, negative results are wrapped to their two's-complement
					// pattern: -1 becomes 65535 for ushort and 255 for byte.
					if (num3 < 0.0)
					{
						if (ValueType == typeof(byte) || ValueType == typeof(ushort) || ValueType == typeof(uint) || ValueType == typeof(ulong))
						{
							if (ValueType == typeof(byte))
							{
								num3 = (byte)(sbyte)num3;
							}
							else if (ValueType == typeof(ushort))
							{
								num3 = (ushort)(short)num3;
							}
							else if (ValueType == typeof(uint))
							{
								num3 = (uint)(int)num3;
							}
							else if (ValueType == typeof(ulong))
							{
								num3 = (ulong)(long)num3;
							}
						}
					}
				}
				// The converted value is accepted only if it lies within the channel's minimum and
				// maximum, which are seeded from the file limits on first read.
				object obj = Convert.ChangeType(num3, ValueType);
				object valueObject = GetValueObject(nChn, WhichValue.MinValue);
				object valueObject2 = GetValueObject(nChn, WhichValue.MaxValue);
				if (CalreTra.TcBaseData.Extra.CheckValueBonds(obj, valueObject, valueObject2, ValueType))
				{
					result = obj;
				}
				else if (!bSilence)
				{
					throw new DMOutofRangeException($"{obj} is out of range of {valueObject} and {valueObject2}", "TcDriveManagerLib", "C:\\agent\\_work\\1\\s\\TcDriveManager2\\TcDriveManager\\TcDriveManagerLib\\SoEData.cs", "ConvertDisplayValueToObject", 833);
				}
				return result;
			}
			return result;
		}

		/// <summary>
		/// Depth-first search in item order: each child is compared before its own subtree is
		/// searched, and the first match is returned. Returns null when nothing matches.
		/// </summary>
		public SoEDataItem LookupSubItem(string subItemPath)
		{
			if (Items != null && Items.Count > 0)
			{
				foreach (SoEDataItem item in Items)
				{
					if (item.SubItemPath == subItemPath)
					{
						return item;
					}
					SoEDataItem soEDataItem = item.LookupSubItem(subItemPath);
					if (soEDataItem != null)
					{
						return soEDataItem;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Joins names from this item up to, but not including, the top: for a grandchild B under
		/// child A of the top, the path is "A.B", prefixed with the IDN and a dot when bWithIdn is
		/// set. The top itself yields only the IDN, or null.
		/// </summary>
		public string GetPath(bool bWithIdn)
		{
			string text = null;
			ParaData parent = Parent;
			if (parent != null)
			{
				text = Name;
				for (parent = Parent; parent != null; parent = parent.Parent)
				{
					if (parent.Parent == null)
					{
						break;
					}
					text = parent.Name + "." + text;
				}
			}
			if (string.IsNullOrEmpty(text))
			{
				text = (bWithIdn ? IDN : null);
			}
			else
			{
				string text2 = bWithIdn ? (IDN + ".") : string.Empty;
				text = text2 + text;
			}
			return text;
		}

		/// <summary>
		/// Set and actual values are null until written. Default, minimum and maximum values are
		/// created from the file values on first read of a channel and cached from then on.
		/// </summary>
		public object GetValueObject(int nChn, WhichValue wv)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			object result = null;
			if (wv == WhichValue.SetValue)
			{
				if (dicChnSetValue.ContainsKey(nChn))
				{
					result = dicChnSetValue[nChn];
				}
			}
			else if (wv == WhichValue.ActValue)
			{
				if (dicChnActValue.ContainsKey(nChn))
				{
					result = dicChnActValue[nChn];
				}
			}
			else if (wv == WhichValue.DefaultValue)
			{
				if (dicChnDefaultValue.ContainsKey(nChn))
				{
					result = dicChnDefaultValue[nChn];
				}
				else
				{
					dicChnDefaultValue.Add(nChn, DefaultValueInFile);
					result = DefaultValueInFile;
				}
			}
			else if (wv == WhichValue.MinValue)
			{
				if (dicChnMinValue.ContainsKey(nChn))
				{
					result = dicChnMinValue[nChn];
				}
				else
				{
					dicChnMinValue.Add(nChn, MinValueInFile);
					result = MinValueInFile;
				}
			}
			else if (wv == WhichValue.MaxValue)
			{
				if (dicChnMaxValue.ContainsKey(nChn))
				{
					result = dicChnMaxValue[nChn];
				}
				else
				{
					dicChnMaxValue.Add(nChn, MaxValueInFile);
					result = MaxValueInFile;
				}
			}
			return result;
		}

		/// <summary>
		/// A null value is ignored, so no entry can be cleared here; ResetActValue is what removes
		/// actual entries.
		/// </summary>
		internal void UpdateValue(int nChn, WhichValue wv, object valueObj)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			if (valueObj == null)
			{
				return;
			}
			if (wv == WhichValue.SetValue)
			{
				if (dicChnSetValue.ContainsKey(nChn))
				{
					dicChnSetValue[nChn] = valueObj;
				}
				else
				{
					dicChnSetValue.Add(nChn, valueObj);
				}
			}
			else if (wv == WhichValue.ActValue)
			{
				if (dicChnActValue.ContainsKey(nChn))
				{
					dicChnActValue[nChn] = valueObj;
				}
				else
				{
					dicChnActValue.Add(nChn, valueObj);
				}
			}
			else if (wv == WhichValue.DefaultValue)
			{
				if (dicChnDefaultValue.ContainsKey(nChn))
				{
					dicChnDefaultValue[nChn] = valueObj;
				}
				else
				{
					dicChnDefaultValue.Add(nChn, valueObj);
				}
			}
			else if (wv == WhichValue.MinValue)
			{
				if (dicChnMinValue.ContainsKey(nChn))
				{
					dicChnMinValue[nChn] = valueObj;
				}
				else
				{
					dicChnMinValue.Add(nChn, valueObj);
				}
			}
			else if (wv == WhichValue.MaxValue)
			{
				if (dicChnMaxValue.ContainsKey(nChn))
				{
					dicChnMaxValue[nChn] = valueObj;
				}
				else
				{
					dicChnMaxValue.Add(nChn, valueObj);
				}
			}
		}

		/// <summary>
		/// Only leaves have entries removed: a container recurses into its items and keeps its own.
		/// After removal, the actual decimal places and units fall back to the file values on the
		/// next read.
		/// </summary>
		internal void ResetActValue(int nChn)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			if (Items != null && Items.Count > 0)
			{
				foreach (ParaData item in Items)
				{
					((SoEDataItem)item).ResetActValue(nChn);
				}
				return;
			}
			if (dicChnActValue.ContainsKey(nChn))
			{
				dicChnActValue.Remove(nChn);
			}
			if (dicChnDecimalPlacesAct.ContainsKey(nChn))
			{
				dicChnDecimalPlacesAct.Remove(nChn);
			}
			if (dicChnUintAct.ContainsKey(nChn))
			{
				dicChnUintAct.Remove(nChn);
			}
		}

		/// <summary>
		/// Writes each leaf value under parent into valBytes at its position measured against
		/// relativePara, keeping bits outside each field through the mask. A union parent writes
		/// only through its widest member, and containers recurse.
		/// </summary>
		protected void FillValueBytes(int nChn, WhichValue wv, SoEDataItem parent, ref byte[] valBytes, SoEDataItem relativePara)
		{
			if (TopPara.IsDeviceParameter)
			{
				nChn = 0;
			}
			if (parent.IsUnionType && parent.Items != null && parent.Items.Count > 0)
			{
				int num = 0;
				SoEDataItem soEDataItem = null;
				foreach (ParaData item in parent.Items)
				{
					if (item.BitSize > num)
					{
						soEDataItem = (item as SoEDataItem);
						num = item.BitSize;
					}
				}
				FillValueBytes(nChn, wv, soEDataItem, ref valBytes, relativePara);
				return;
			}
			foreach (SoEDataItem item2 in parent.Items)
			{
				if (item2.Items == null || item2.Items.Count == 0)
				{
					object valueObject = item2.GetValueObject(nChn, wv);
					// Leaves with no value, or starting past the buffer, leave the bytes
					// unchanged.
					if (valueObject == null)
					{
						continue;
					}
					int startByte = GetStartByte(item2, relativePara);
					if (startByte >= valBytes.Length)
					{
						continue;
					}
					// Bit offset inside the start byte; the value is shifted by it before being
					// ORed in.
					int num2 = GetStartBit(item2, relativePara) % 8;
					int num3 = (int)Math.Ceiling((double)item2.BitSize / 8.0);
					// Text bytes fill the field from its start byte. Unused bytes are zeroed,
					// except inside a union, where they are left as they are.
					if (item2.ValueType == typeof(string))
					{
						byte[] bytes = SoE.Encoding.GetBytes((string)valueObject);
						for (int i = 0; i < num3; i++)
						{
							if (i < bytes.Length)
							{
								valBytes[startByte + i] = bytes[i];
							}
							else if (!parent.IsUnionType)
							{
								valBytes[startByte + i] = 0;
							}
						}
					}
					else if (item2.ValueType == typeof(byte) || item2.ValueType == typeof(bool))
					{
						// For example, a 3-bit value 5 at bit offset 2 is shifted to 0x14 and ORed
						// into the byte after the mask from GetMask is applied.
						byte b = valBytes[startByte];
						byte mask = GetMask<byte>(num2, item2.BitSize);
						b = (byte)(b & mask);
						byte b2 = (byte)(Convert.ToByte(valueObject) << num2);
						valBytes[startByte] = (byte)(b | b2);
					}
					else if (item2.ValueType == typeof(ushort))
					{
						// Reads two bytes from startByte; BitConverter throws if fewer than two
						// remain.
						ushort num4 = BitConverter.ToUInt16(valBytes, startByte);
						ushort mask2 = GetMask<ushort>(num2, item2.BitSize);
						ushort num5 = (ushort)(num4 & mask2);
						ushort num6 = (ushort)((ushort)valueObject << num2);
						byte[] bytes2 = BitConverter.GetBytes((ushort)(num5 | num6));
						for (int j = 0; j < bytes2.Length; j++)
						{
							int num7 = startByte + j;
							valBytes[num7] = bytes2[j];
						}
					}
					else if (item2.ValueType == typeof(uint))
					{
						if (startByte + num3 > valBytes.Length)
						{
							throw new DMOutofRangeException("Value bytes array are not long enough for " + item2.GetPath(bWithIdn: true), "TcDriveManagerLib", "C:\\agent\\_work\\1\\s\\TcDriveManager2\\TcDriveManager\\TcDriveManagerLib\\SoEData.cs", "FillValueBytes", 1110);
						}
						uint valueFromByteArr;
						// When a 4-byte read would pass the buffer end, the whole buffer is read
						// from byte 0 with zero padding, and the shift uses the absolute start
						// bit. An 8-bit field at bit 16 of a 3-byte buffer is shifted by 16, and
						// bytes past the end are dropped on write-back.
						if (startByte + 4 > valBytes.Length)
						{
							startByte = 0;
							num2 = GetStartBit(item2, relativePara);
							valueFromByteArr = BitConverter.ToUInt32(valBytes.Concat(new byte[4]).ToArray(), 0);
						}
						else
						{
							valueFromByteArr = BitConverter.ToUInt32(valBytes, startByte);
						}
						uint num8 = (uint)valueObject;
						uint mask3 = GetMask<uint>(num2, item2.BitSize);
						valueFromByteArr &= mask3;
						uint num9 = num8 << num2;
						byte[] bytes3 = BitConverter.GetBytes(valueFromByteArr | num9);
						for (int k = 0; k < bytes3.Length; k++)
						{
							int num10 = startByte + k;
							if (num10 >= valBytes.Length)
							{
								break;
							}
							valBytes[num10] = bytes3[k];
						}
					}
					else if (item2.ValueType == typeof(ulong))
					{
						if (startByte + num3 > valBytes.Length)
						{
							throw new DMOutofRangeException("Value bytes array are not long enough for " + item2.GetPath(bWithIdn: true), "TcDriveManagerLib", "C:\\agent\\_work\\1\\s\\TcDriveManager2\\TcDriveManager\\TcDriveManagerLib\\SoEData.cs", "FillValueBytes", 1142);
						}
						ulong valueFromByteArr2;
						// Same fallback as the uint case, using an 8-byte window.
						if (startByte + 8 > valBytes.Length)
						{
							startByte = 0;
							num2 = GetStartBit(item2, relativePara);
							valueFromByteArr2 = BitConverter.ToUInt64(valBytes.Concat(new byte[8]).ToArray(), 0);
						}
						else
						{
							valueFromByteArr2 = BitConverter.ToUInt64(valBytes, startByte);
						}
						ulong num11 = (ulong)valueObject;
						ulong mask4 = GetMask<ulong>(num2, item2.BitSize);
						valueFromByteArr2 &= mask4;
						ulong num12 = num11 << num2;
						byte[] bytes4 = BitConverter.GetBytes(valueFromByteArr2 | num12);
						for (int l = 0; l < bytes4.Length; l++)
						{
							int num13 = startByte + l;
							if (num13 >= valBytes.Length)
							{
								break;
							}
							valBytes[num13] = bytes4[l];
						}
					}
					else if (item2.ValueType == typeof(sbyte))
					{
						sbyte b3 = (sbyte)valBytes[startByte];
						sbyte mask5 = GetMask<sbyte>(num2, item2.BitSize);
						b3 = (sbyte)(b3 & mask5);
						sbyte b4 = (sbyte)((sbyte)valueObject << num2);
						valBytes[startByte] = (byte)(b3 | b4);
					}
					else if (item2.ValueType == typeof(short))
					{
						short num14 = BitConverter.ToInt16(valBytes, startByte);
						short mask6 = GetMask<short>(num2, item2.BitSize);
						short num15 = (short)(num14 & mask6);
						short num16 = (short)((short)valueObject << num2);
						byte[] bytes5 = BitConverter.GetBytes((short)(num15 | num16));
						Array.Copy(bytes5, 0, valBytes, startByte, bytes5.Length);
					}
					else if (item2.ValueType == typeof(int))
					{
						int num17 = (int)valueObject;
						int num18 = BitConverter.ToInt32(valBytes, startByte);
						int mask7 = GetMask<int>(num2, item2.BitSize);
						int num19 = num18 & mask7;
						int num20 = num17 << num2;
						byte[] bytes6 = BitConverter.GetBytes(num19 | num20);
						Array.Copy(bytes6, 0, valBytes, startByte, bytes6.Length);
					}
					else if (item2.ValueType == typeof(float))
					{
						// Floating values are copied as raw IEEE 754 bytes at the start byte, with
						// no bit shift or mask.
						byte[] bytes7 = BitConverter.GetBytes((float)valueObject);
						Array.Copy(bytes7, 0, valBytes, startByte, bytes7.Length);
					}
					else if (item2.ValueType == typeof(long))
					{
						long num21 = (long)valueObject;
						long num22 = BitConverter.ToInt64(valBytes, startByte);
						long mask8 = GetMask<long>(num2, item2.BitSize);
						long num23 = num22 & mask8;
						long num24 = num21 << num2;
						byte[] bytes8 = BitConverter.GetBytes(num23 | num24);
						Array.Copy(bytes8, 0, valBytes, startByte, bytes8.Length);
					}
					else if (item2.ValueType == typeof(double))
					{
						byte[] bytes9 = BitConverter.GetBytes((double)valueObject);
						Array.Copy(bytes9, 0, valBytes, startByte, bytes9.Length);
					}
				}
				else
				{
					FillValueBytes(nChn, wv, item2, ref valBytes, relativePara);
				}
			}
		}

		/// <summary>
		/// Inverse of FillValueBytes: each leaf under parent is decoded from valBytes at its
		/// position measured against relativePara, then stored with UpdateValue for the same
		/// channel and value kind; containers recurse. SetDisplayValue passes the union as both
		/// parent and relativePara, so every member, including the edited one, is rewritten from
		/// the packed bytes.
		/// </summary>
		protected void SetItemsValueFromByteArr(int nChn, WhichValue wv, SoEDataItem parent, byte[] valBytes, SoEDataItem relativePara)
		{
			foreach (SoEDataItem item in parent.Items)
			{
				if (item.Items == null || item.Items.Count == 0)
				{
					int startByte = GetStartByte(item, relativePara);
					if (startByte >= valBytes.Length)
					{
						continue;
					}
					int num = GetStartBit(item, relativePara) % 8;
					// The byte count covers the bit offset plus the field: a 4-bit field at bit 6
					// spans ceil(10/8) = 2 bytes.
					int num2 = (int)Math.Ceiling((double)(num + item.BitSize) / 8.0);
					byte[] array = new byte[num2];
					// Copies whole bytes for the leaf, from its start byte to the byte that holds
					// its last bit. The bit offset within the first byte is passed on so that only
					// BitSize bits are taken.
					Array.Copy(valBytes, startByte, array, 0, num2);
					object value = ParaData.GetValueFromByteArr(array, item.ValueType, SoE.Encoding, num, item.BitSize);
					item.UpdateValue(nChn, wv, value);
				}
				else
				{
					SetItemsValueFromByteArr(nChn, wv, item, valBytes, relativePara);
				}
			}
		}
	}
}
