/*
 * Serializes one acquisition channel's metadata as a binary header record. Identity and addressing
 * come from the acquisition object, and scaling comes from either the Y or the X values of the
 * style. The constructor copies every value and computes HeaderSize once from the selected
 * HeaderKonfig flags. WriteHeader then emits the fields in a fixed order and skips the unselected
 * ones. GetSize and WriteHeader must agree field by field, because the size written first counts
 * the bytes of the record that follows.
 */
using System;
using System.IO;
using System.Text;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient.Exporter
{
	internal class BinaryChannelHeader
    {
        
        /// <summary>
        /// Byte length of this record as computed by GetSize, including its own eight bytes; it is
        /// fixed at construction.
        /// </summary>
        internal Int64 HeaderSize;
        /// <summary>
        /// Length prefixes like this one hold the string's char count, while the bytes written are
        /// its UTF-8 encoding; for "Temp" both are 4.
        /// </summary>
        internal Int32 NameSize;
        internal Char[] Name;
        internal Int32 NetIdSize;
        internal Char[] NetId;
        internal Int32 Port;
        internal Int64 Sampletime;
        internal Boolean SymbolBased;
        internal Int32 SymbolNameSize;
        internal Char[] symbolName;
        internal Int32 SymbolCommentSize;
        internal Char[] SymbolComment;
        internal Int64 IndexGroup;
        internal Int64 IndexOffset;
        internal Int32 DataTypeSize;
        internal Char[] DataType;
        internal Int32 DataTypeId;
        internal Int32 VariableSize;
        /// <summary>
        /// The constructor does not set SampleCount, DataSize or DataStartPosition, so the caller
        /// assigns them before WriteHeader or zeros are written. All three are written whatever the
        /// flags are.
        /// </summary>
        internal Int64 SampleCount;
        internal Int64 DataSize;
        internal Int64 DataStartPosition;
        internal Double ScaleFactor;
        internal Double Offset;
        internal UInt64 BitMask;
        internal Char[] Unit;
        internal Int32 UnitSize;
        internal Double UnitScaleFactor;
        internal Double UnitOffset;
        /// <summary>
        /// Flag set that chooses which optional fields GetSize counts and WriteHeader writes.
        /// </summary>
        internal readonly HeaderKonfig Header;

        /// <summary>
        /// String byte counts use UTF-8, so the writer given to WriteHeader must encode chars the
        /// same way for HeaderSize to match the output.
        /// </summary>
        Encoding encoding = Encoding.UTF8;

        /// <summary>
        /// The default flags leave out Unit, UnitScaleFactor and UnitOffset, so those values are
        /// captured but neither counted nor written unless requested. Every string property of
        /// acquise and both unit ToString results must be non-null, because ToCharArray is called
        /// on each.
        /// </summary>
        internal BinaryChannelHeader(String name, IScopeChannelAcquisition acquise, IScopeChannelStyle style, Boolean useXData = false, HeaderKonfig config = HeaderKonfig.Name | HeaderKonfig.SymbolComment | HeaderKonfig.DataType | HeaderKonfig.SampleTime | HeaderKonfig.VariableSize | HeaderKonfig.SymbolBased | HeaderKonfig.IndexGroup | HeaderKonfig.IndexOffset | HeaderKonfig.SymbolName | HeaderKonfig.NetID | HeaderKonfig.Port | HeaderKonfig.Offset | HeaderKonfig.ScaleFactor | HeaderKonfig.BitMask)
        {
            this.Header = config;
            this.Name = name.ToCharArray();
            this.NameSize = name.Length;
            this.NetId = acquise.AmsNetIdString.ToCharArray();
            this.NetIdSize = this.NetId.Length;
            this.Port = acquise.TargetPort;
            this.Sampletime = acquise.SampleTime;
            this.SymbolBased = acquise.IsSymbolBased;
            this.symbolName = acquise.SymbolName.ToCharArray();
            this.SymbolNameSize = this.symbolName.Length;
            this.SymbolComment = acquise.SymbolComment.ToCharArray();
            this.SymbolCommentSize = this.SymbolComment.Length;
            this.IndexGroup = acquise.IndexGroup;
            this.IndexOffset = acquise.IndexOffset;
            // The data type goes out twice: its enum name as text here and its numeric value as
            // DataTypeId.
            this.DataType = acquise.DataType.ToString().ToCharArray();
            this.DataTypeSize = this.DataType.Length;
            this.DataTypeId = (Int32)acquise.DataType;
            this.VariableSize = (Int32)acquise.VariableSize;

            // When useXData is true, the style's X-axis scale, offset, mask and unit are taken
            // instead of the Y-axis ones; all other fields are the same either way.
            if (useXData == false)
            {
                this.ScaleFactor = style.ScaleFactor;
                this.Offset = style.Offset;
                this.BitMask = style.BitMask;
                this.Unit = style.ResultingUnit.ToString().ToCharArray();
                this.UnitSize = this.Unit.Length;
                this.UnitScaleFactor = style.ResultingUnit.UnitScaleResult;
                this.UnitOffset = style.ResultingUnit.UnitOffsetResult;
            }
            else
            {
                this.ScaleFactor = style.XScaleFactor;
                this.Offset = style.XOffset;
                this.BitMask = style.XBitMask;
                this.Unit = style.XResultingUnit.ToString().ToCharArray();
                this.UnitSize = this.Unit.Length;
                this.UnitScaleFactor = style.XResultingUnit.UnitScaleResult;
                this.UnitOffset = style.XResultingUnit.UnitOffsetResult;
            } 
            // The size is computed only here, so reassigning a string field afterwards would leave
            // HeaderSize out of step with what WriteHeader emits.
            this.HeaderSize = GetSize();

        }

        /// <summary>
        /// Sums the bytes WriteHeader emits for each selected flag. Strings add their UTF-8 byte
        /// count plus a 4-byte length prefix, and DataType adds 8 more for its prefix and id. With
        /// the default flags the result is 113 plus the UTF-8 bytes of the name, NetId, symbol
        /// name, symbol comment and type name.
        /// </summary>
        private Int64 GetSize()
        {
            Int64 headersize = 0;
            if ((this.Header & HeaderKonfig.Name) != 0)
            {
                headersize += encoding.GetByteCount(this.Name) + 4;
            }
            if ((this.Header & HeaderKonfig.NetID) != 0)
            {
                headersize += encoding.GetByteCount(this.NetId) + 4;
            }
            if ((this.Header & HeaderKonfig.Port) != 0)
            {
                headersize += 4;
            }
            if ((this.Header & HeaderKonfig.SampleTime) != 0)
            {
                headersize += 8;
            }
            if ((this.Header & HeaderKonfig.SymbolBased) != 0)
            {
                headersize += 1;
            }
            if ((this.Header & HeaderKonfig.SymbolName) != 0)
            {
                headersize += encoding.GetByteCount(this.symbolName) + 4;
            }
            if ((this.Header & HeaderKonfig.SymbolComment) != 0)
            {
                headersize += encoding.GetByteCount(this.SymbolComment) + 4;
            }
            if ((this.Header & HeaderKonfig.IndexGroup) != 0)
            {
                headersize += 8;
            }
            if ((this.Header & HeaderKonfig.IndexOffset) != 0)
            {
                headersize += 8;
            }
            if ((this.Header & HeaderKonfig.DataType) != 0)
            {
                // The type name's bytes, plus 4 for DataTypeSize and 4 for DataTypeId.
                headersize += encoding.GetByteCount(this.DataType) + 4 + 4;
            }
            if ((this.Header & HeaderKonfig.VariableSize) != 0)
            {
                headersize += 4;
            }
            if ((this.Header & HeaderKonfig.ScaleFactor) != 0)
            {
                headersize += 8;
            }
            if ((this.Header & HeaderKonfig.Offset) != 0)
            {
                headersize += 8;
            }
            if ((this.Header & HeaderKonfig.BitMask) != 0)
            {
                headersize += 8;
            }
            if ((this.Header & HeaderKonfig.Unit) != 0)
            {
                headersize += encoding.GetByteCount(this.Unit) + 4;
            }
            if ((this.Header & HeaderKonfig.UnitScaleFactor) != 0)
            {
                headersize += 8;
            }
            if ((this.Header & HeaderKonfig.UnitOffset) != 0)
            {
                headersize += 8;
            }
            // This 32 covers the always-written HeaderSize, SampleCount, DataSize and
            // DataStartPosition, at eight bytes each.
            headersize += 32;
            return headersize;
        }

        /// <summary>
        /// The write order defines the binary layout a reader must follow; for example, Offset is
        /// written before ScaleFactor here, although GetSize counts them the other way round.
        /// </summary>
        internal void WriteHeader(BinaryWriter writer)
        {
            writer.Write(this.HeaderSize);

            if ((this.Header & HeaderKonfig.Name) != 0)
            {
                writer.Write(this.NameSize);
                // A char array is written as encoded bytes with no length prefix of its own, which
                // is why the explicit size is written before it.
                writer.Write(this.Name);
            }            
            if ((this.Header & HeaderKonfig.NetID) != 0)
            {
                writer.Write(this.NetIdSize);
                writer.Write(this.NetId);
            } 
            if ((this.Header & HeaderKonfig.Port) != 0)
            {
                writer.Write(this.Port);            
            }
            if ((this.Header & HeaderKonfig.SampleTime) != 0)
            {
                writer.Write(this.Sampletime);
            } 
            if ((this.Header & HeaderKonfig.SymbolBased) != 0)
            {
                // A Boolean is written as a single byte, matching the 1 counted in GetSize.
                writer.Write(this.SymbolBased);
            } 
            if ((this.Header & HeaderKonfig.SymbolName) != 0)
            {
                writer.Write(this.SymbolNameSize);
                writer.Write(this.symbolName);
            } 
            if ((this.Header & HeaderKonfig.SymbolComment) != 0)
            {
                writer.Write(this.SymbolCommentSize);
                writer.Write(this.SymbolComment);
            } 
            if ((this.Header & HeaderKonfig.IndexGroup) != 0)
            {
                writer.Write(this.IndexGroup);
            } 
            if ((this.Header & HeaderKonfig.IndexOffset) != 0)
            {
                writer.Write(this.IndexOffset);
            } 
            if ((this.Header & HeaderKonfig.DataType) != 0)
            {
                writer.Write(this.DataTypeSize);
                writer.Write(this.DataType);
                // The numeric enum value follows the name so a reader gets both forms.
                writer.Write(this.DataTypeId);
            } 
            if ((this.Header & HeaderKonfig.VariableSize) != 0)
            {
                writer.Write(this.VariableSize);
            } 
            writer.Write(this.SampleCount);
            writer.Write(this.DataSize);
            writer.Write(this.DataStartPosition);
            if ((this.Header & HeaderKonfig.Offset) != 0)
            {
                writer.Write(this.Offset);
            } 
            if ((this.Header & HeaderKonfig.ScaleFactor) != 0)
            {
                writer.Write(this.ScaleFactor);
            } 
            if ((this.Header & HeaderKonfig.BitMask) != 0)
            {
                writer.Write(this.BitMask);
            } 
            // This flag is off by default, so unit data appears only when the caller includes it
            // in config.
            if ((this.Header & HeaderKonfig.Unit) != 0)
            {
                writer.Write(this.UnitSize);
                writer.Write(this.Unit);
            }
            if ((this.Header & HeaderKonfig.UnitScaleFactor) != 0)
            {
                writer.Write(this.UnitScaleFactor);
            } 
            if ((this.Header & HeaderKonfig.UnitOffset) != 0)
            {
                writer.Write(this.UnitOffset);
            } 
        }

    }
}
