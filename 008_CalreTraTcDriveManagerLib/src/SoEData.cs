/*
 * Extends SoEDataItem with per-channel Sercos attributes, startup-list flags, parameter groups and
 * related IDNs, and converts values to and from startup-list byte arrays. Per-channel state lives
 * in dictionaries keyed by channel number, and every per-channel method maps a device parameter to
 * channel 0. GetChnAttr falls back to AttributeInFile and stores that fallback, so a later
 * SetChnAttr replaces it. GetStartuplistBinaryArrFromValue chooses a byte layout from the
 * attribute's data length, and SetValueFromStartuplistBinaryArr makes the same choice to read
 * bytes back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerLib
{
	public class SoEData : SoEDataItem
	{
		/// <summary>
		/// The base item is created with a null parent.
		/// </summary>
		public SoEData() : base(null)
		{
		}

		public ObjectType ObjectInProfile { get; internal set; }

		public SercosAttrInfo AttributeInFile { get; internal set; }

		public FlagsPdoMapping PdoMapping { get; internal set; }

		/// <summary>
		/// A channel with no entry counts as false in GetMustBeInStartuplist.
		/// </summary>
		private Dictionary<int, bool> dicChnMustBeInStartuplist = new Dictionary<int, bool>();
		/// <summary>
		/// Filled by SetChnAttr, or on first read by GetChnAttr from AttributeInFile.
		/// </summary>
		private Dictionary<int, SercosAttrInfo> dicChnAttr = new Dictionary<int, SercosAttrInfo>();

		private List<EnumInfoType> groups = new List<EnumInfoType>();
		public List<EnumInfoType> Groups { get => groups; }

		public bool IsShownInExtView { get; internal set; }

		// "Structured
		//  Device
		//  Parameter"
		public bool IsDeviceParameter { get; internal set; }

		public bool IsRetainData { get; internal set; }

		private List<int> relatedIdns = new List<int>();
		public List<int> RelatedIdns { get => relatedIdns; }

		/// <summary>
		/// Returns true only when the channel is write-protected in CP2, CP3 and CP4 together, so a
		/// parameter that is writable in any one of these phases is not read-only.
		/// </summary>
		public override bool IsReadOnly(int nChn)
		{
			SercosAttrInfo info = GetChnAttr(nChn);
			return info.IsWriteProtectCP2 && info.IsWriteProtectCP3 && info.IsWriteProtectCP4;
		}

		public int PwdProtectionLevel { get; set; }

		public bool IsPassWord { get => Index == 267; }

		public int PossibleListMemberOf { get; set; }
		public Dictionary<int, string> PossibleMembers { get; internal set; }

		public string DefaultTransition { get; set; }

		public string RefDiagXmlSrc { get; set; }

		public bool IsSimpleArrayList { get; internal set; }

		/// <summary>
		/// Clones the base item with a null parent, then copies it into a new SoEData. The lists
		/// and dictionaries are rebuilt entry by entry, so the clone and the original never share a
		/// collection object. Attributes and groups are cloned one by one.
		/// </summary>
		public override ParaData Clone(ParaData parent)
		{
			SoEDataItem newData = (SoEDataItem)base.Clone(null);
			SoEData soeData = new SoEData();
			newData.CopyTo(soeData);

			soeData.ObjectInProfile = ObjectInProfile;
			soeData.AttributeInFile = AttributeInFile;
			soeData.PdoMapping = PdoMapping;
			soeData.IsShownInExtView = IsShownInExtView;
			soeData.IsDeviceParameter = IsDeviceParameter;
			soeData.IsRetainData = IsRetainData;
			soeData.PwdProtectionLevel = PwdProtectionLevel;
			soeData.PossibleListMemberOf = PossibleListMemberOf;
			soeData.DefaultTransition = DefaultTransition;
			soeData.RefDiagXmlSrc = RefDiagXmlSrc;
			soeData.IsSimpleArrayList = IsSimpleArrayList;

			foreach (var relatedIdn in relatedIdns)
			{
				soeData.relatedIdns.Add(relatedIdn);
			}

			foreach (var entry in dicChnAttr)
			{
				soeData.dicChnAttr.Add(entry.Key, entry.Value.Clone());
			}

			foreach (var group in this.Groups)
			{
				soeData.groups.Add(group.Clone());
			}

			foreach (var entry in dicChnMustBeInStartuplist)
			{
				soeData.dicChnMustBeInStartuplist.Add(entry.Key, entry.Value);
			}

			// PossibleMembers stays null in the clone when the source is null or empty.
			if (PossibleMembers != null && PossibleMembers.Count > 0)
			{
				soeData.PossibleMembers = new Dictionary<int, string>();
				foreach (var pm in PossibleMembers)
				{
					soeData.PossibleMembers.Add(pm.Key, pm.Value);
				}
			}
			return soeData;
		}

		/// <summary>
		/// Inserts or overwrites the flag, so the last call for a channel wins.
		/// </summary>
		internal void SetMustBeInStartuplist(int nChn, bool bShouldInStartuplist)
		{
			if (dicChnMustBeInStartuplist.ContainsKey(nChn))
			{
				dicChnMustBeInStartuplist[nChn] = bShouldInStartuplist;
			}
			else
			{
				dicChnMustBeInStartuplist.Add(nChn, bShouldInStartuplist);
			}
		}

		internal bool GetMustBeInStartuplist(int nChn)
		{
			return dicChnMustBeInStartuplist.ContainsKey(nChn) && dicChnMustBeInStartuplist[nChn];
		}

		/// <summary>
		/// Overwrites any earlier attribute for the channel, including a fallback that GetChnAttr
		/// stored.
		/// </summary>
		internal void SetChnAttr(int nChn, uint nAttr)
		{
			if (IsDeviceParameter)
			{
				nChn = 0;	// "Structured Device Parameter" have no channel
			}
			if (dicChnAttr.ContainsKey(nChn))
			{
				dicChnAttr[nChn] = new SercosAttrInfo(nAttr);
			}
			else
			{
				dicChnAttr.Add(nChn, new SercosAttrInfo(nAttr));
			}
		}

		internal SercosAttrInfo GetChnAttr(int nChn)
		{
			if (IsDeviceParameter)
			{
				nChn = 0;	// "Structured Device Parameter" have no channel
			}
			if (!dicChnAttr.ContainsKey(nChn))
			{
				dicChnAttr[nChn] = AttributeInFile;
			}
			return dicChnAttr[nChn];
		}

		/// <summary>
		/// A group whose Enum is already present is not added again.
		/// </summary>
		internal void SetGroupId(int nGroupId)
		{
			EnumInfoType enumInfo = groups.FirstOrDefault(g => g.Enum == nGroupId);
			if (enumInfo == null)
			{
				enumInfo = new EnumInfoType() { Enum = nGroupId };
				groups.Add(enumInfo);
			}
		}

		/// <summary>
		/// Duplicate IDNs are ignored, and insertion order is kept.
		/// </summary>
		internal void SetRelatedIdns(int nRelatedIdn)
		{
			if (!relatedIdns.Contains(nRelatedIdn))
			{
				relatedIdns.Add(nRelatedIdn);
			}
		}

		/// <summary>
		/// Returns null when no bytes are produced.
		/// </summary>
		public byte[] GetStartuplistBinaryArrFromValue(int nChn, WhichValue wv)
		{
			if (IsDeviceParameter)
			{
				nChn = 0;
			}
			List<byte> totalBytes = new List<byte>();
			SercosAttrInfo info = GetChnAttr(nChn);
			// Data lengths above 8 bytes use a 4-byte header, current length then maximum length,
			// each as a UInt16 in BitConverter byte order, followed by the data.
			if (info.DataLength > SoE.SERCOSATTRIB_LEN_8BYTE)
			{
				if (info.DataLength == SoE.SERCOSATTRIB_LEN_V1BYTE)
				{
					// 'Intrinsically big parameter' of elementary data types string (see 3.2.1 of SoE Spec)
					// String without '\0' at the end
					object value = GetValueObject(nChn, wv);
					int fullByteLength = BitSize / 8;
					UInt16 nCurrentDataLen = 0;
					// For example, a BitSize of 160 gives 20 bytes, so the maximum data length is
					// 16.
					UInt16 nMaxDataLen = (UInt16)(fullByteLength - 4);

					List<byte> dataBytes = new List<byte>();
					if (ValueType == typeof(string) && !string.IsNullOrEmpty((string)value))
					{
						// The length counts string characters, not encoded bytes.
						nCurrentDataLen = (UInt16)((string)value).Length;
						// A string that reaches the maximum is clamped to it and gets no padding.
						if (nCurrentDataLen >= nMaxDataLen)
						{
							nCurrentDataLen = nMaxDataLen;
							dataBytes.AddRange(SoE.Encoding.GetBytes((string)value));
						}
						else
						{
							dataBytes.AddRange(SoE.Encoding.GetBytes((string)value));
							// An odd length is padded with one zero byte: "ABC" gives a length of
							// 4 and the data bytes 41 42 43 00.
							if (nCurrentDataLen % 2 != 0)
							{
								nCurrentDataLen++;
								dataBytes.Add(0);
							}
						}

					}
					totalBytes.AddRange(BitConverter.GetBytes(nCurrentDataLen));
					totalBytes.AddRange(BitConverter.GetBytes(nMaxDataLen));
					// Add Padding and character from 5th to (8-byteLength) byte in ata field for shorter string
					if (nCurrentDataLen > 0 && dataBytes.Count >= nCurrentDataLen)
					{
						for (int i = 0; i < nCurrentDataLen; i++)
						{
							totalBytes.Add(dataBytes[i]);
						}
					}
				}
				else
				{
					// 'Misc. non-elementar data structure' or 'list parameters elementary data'
					int fullByteLength = BitSize / 8;
					UInt16 nMaxDataLen = (UInt16)(fullByteLength - 4);
					UInt16 nCurrentDataLen = nMaxDataLen;
					if (info.DataLength == SoE.SERCOSATTRIB_LEN_V2BYTE && info.DataTypeAndDisplayFormat == SoE.SERCOSATTRIB_TYPE_ID)
					{
						// Special logic in case of 'simple fast parameter tables'
						// - In diver implementation, only *leading* uint16 members have valid entry
						// - Calculate current data length based on following behavior
						//    - If two members are continuously 0, the 2nd 0 member and all behind it are not valid.
						// - In order to work with other drivers, current length is determined by data, instead of (LengthCn1-4)
						UInt16 idnCount = 0;
						// The code counts leading members until the first null or zero member. For
						// example, members 5, 7, 0, 9 give an idnCount of 2 and a current length
						// of 4. If any member is not a UInt16, the count stays 0.
						if (Items.All(p => ((SoEDataItem)p).ValueType == typeof(UInt16)))
						{
							foreach (var item in Items)
							{
								var value = ((SoEDataItem)item).GetValueObject(nChn, wv);
								if (value == null)
								{
									break;
								}
								else if ((UInt16)value == 0)
								{
									break;
								}
								else
								{
									idnCount++;
								}
							}
						}
						nCurrentDataLen = (UInt16)(idnCount * 2);
					}
					// FillValueBytes writes the members into the buffer after the header. Only the
					// header and the current data length are emitted, so entries beyond that
					// length are dropped.
					byte[] byteArr = new byte[fullByteLength];
					Array.Clear(byteArr, 0, fullByteLength);
					Array.Copy(BitConverter.GetBytes(nCurrentDataLen), byteArr, 2);
					Array.Copy(BitConverter.GetBytes(nMaxDataLen), 0, byteArr, 2, 2);
					FillValueBytes(nChn, wv, this, ref byteArr, this);
					if (byteArr.Length >= (nCurrentDataLen + 4))
					{
						for (int i = 0; i < nCurrentDataLen + 4; i++)
						{
							totalBytes.Add(byteArr[i]);
						}
					}
				}
			}
			else
			{
				if (Items != null && Items.Count > 0)
				{
					// 'List parameter of elementary data' or '16-bit blocks'
					int fullByteLength = BitSize / 8;
					byte[] byteArr = new byte[fullByteLength];
					Array.Clear(byteArr, 0, fullByteLength);
					FillValueBytes(nChn, wv, this, ref byteArr, this);
					totalBytes.AddRange(byteArr);
				}
				else
				{
					// 'Elementary data'
					byte[] bytes = GetByteArrFromValue(GetValueObject(nChn, wv), ValueType, SoE.Encoding);
					if (bytes != null)
					{
						totalBytes.AddRange(bytes);
					}
				}
			}

			if (totalBytes.Count > 0)
			{
				return totalBytes.ToArray();
			}
			else
			{
				return null;
			}
		}

		public void SetValueFromStartuplistBinaryArr(int nChn, WhichValue wv, byte[] byteArr, CultureInfo culture)
		{
			try
			{
				if (IsDeviceParameter)
				{
					nChn = 0;
				}
				if (byteArr != null && byteArr.Length > 0)
				{
					// Pads the input to at least BitSize/8 bytes so that item parsing can read the
					// full size when the input is shorter.
					byte[] neededByteArr = new byte[Math.Max(byteArr.Length, BitSize / 8)];
					byteArr.CopyTo(neededByteArr, 0);
					SercosAttrInfo info = GetChnAttr(nChn);
					if (info.DataLength > SoE.SERCOSATTRIB_LEN_8BYTE)
					{
						UInt16 currentDataLength = BitConverter.ToUInt16(byteArr, 0);
						UInt16 maxDataLength = BitConverter.ToUInt16(byteArr, 2);
						if (info.DataLength == SoE.SERCOSATTRIB_LEN_V1BYTE)
						{
							// All bytes after the 4-byte header are turned into the string,
							// regardless of the header's current length.
							if (byteArr.Length > 4)
							{
								byte[] data = new byte[byteArr.Length - 4];
								Array.Copy(byteArr, 4, data, 0, byteArr.Length - 4);
								object value = CalreTra.TcBaseData.Extra.ConvertByteArrayToString(data, SoE.Encoding);
								UpdateValue(nChn, wv, value);
							}
						}
						else
						{
							SetItemsValueFromByteArr(nChn, wv, this, neededByteArr, this);
						}
					}
					else
					{
						// The whole value is parsed first, and the member items are then also set
						// from the same bytes.
						object result = GetValueFromByteArr(byteArr, ValueType, SoE.Encoding, 0, BitSize);
						UpdateValue(nChn, wv, result);
						if (Items != null && Items.Count > 0)
						{
							SetItemsValueFromByteArr(nChn, wv, this, byteArr, this);
						}
					}
				}
			}
			catch (System.Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// A parameter can go into the startup list only when it has a non-empty DefaultTransition.
		/// A device parameter qualifies only for channel 0.
		/// </summary>
		internal bool CanBeAddToStartuplist(int nChn)
		{
			return !string.IsNullOrEmpty(DefaultTransition) &&
				(!IsDeviceParameter || (nChn == 0));
		}
	}
}
