/*
 * Stores one symbol's ID, name, allocation name, data type, index group and offset, and bit size,
 * and raises PropertyChanged from each setter. Copy clones it into another ISymbol, and the XML
 * methods write and read the same seven child elements in one fixed order. SymbolList reads and
 * writes symbols with the same layout on its own, so any change to the element order must be made
 * there as well.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using System.ComponentModel;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    public class Symbol : ISymbol, I_DBSrvObject, IXmlSerializable
    {
        #region Private Members

        uint _ID;
        string _Name;
        string _AllocationName;
        string _DataType;
        uint _IndexGroup;
        uint _IndexOffset;
        uint _BitSize;

        #endregion

        public uint ID
        {
            get { return _ID; }
            set { _ID = value; NotifyPropertyChanged("ID");  }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        public string AllocationName
        {
            get { return _AllocationName; }
            set { _AllocationName = value; NotifyPropertyChanged("AllocationName"); }
        }

        public string DataType
        {
            get { return _DataType; }
            set { _DataType = value; NotifyPropertyChanged("DataType"); }
        }

        public uint IndexGroup
        {
            get { return _IndexGroup; }
            set { _IndexGroup = value; NotifyPropertyChanged("IndexGroup"); }
        }

        public uint IndexOffset
        {
            get { return _IndexOffset; }
            set { _IndexOffset = value; NotifyPropertyChanged("IndexOffset"); }
        }

        /// <summary>
        /// Gives the byte size derived from BitSize, rounded down to whole bytes but never below 1.
        /// BitSize 1 gives 0/8 = 0 and so 1, 12 gives 1, and 32 gives 4. It has no setter and
        /// raises no notification of its own when BitSize changes.
        /// </summary>
        public uint Size
        {
            get
            {
                if ((_BitSize / 8u) >= 1)
                    return _BitSize / 8u;
                return 1;
            }
        }

        public uint BitSize
        {
            get { return _BitSize; } 
            set { _BitSize = value; NotifyPropertyChanged("BitSize"); }
        }

        /// <summary>
        /// Returns Name, so string formatting shows the symbol by its name. A null Name returns
        /// null.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        #region Methods

        /// <summary>
        /// Copies from this symbol into sym. Size is not copied because it follows from BitSize.
        /// </summary>
        public void Copy(ISymbol sym)
        {            
            sym.ID = this.ID;
            sym.Name = this.Name;
            sym.AllocationName = this.AllocationName;
            sym.DataType = this.DataType;
            sym.BitSize = this.BitSize;
            sym.IndexGroup = this.IndexGroup;
            sym.IndexOffset = this.IndexOffset;
        }

        #endregion

        #region I_DBSrvObject Members

        public E_DBSrvObjType Type
        {
            get { return E_DBSrvObjType.Symbol; }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;        
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }

        #endregion

        #region IXmlSerializable Members

        /// <summary>
        /// The reader is on the symbol element. The seven children must come in exactly
        /// WriteXml's order, because element names are not checked.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement("Symbol");
            // uint.Parse throws FormatException on empty or non-numeric text and OverflowException
            // on negative values or values above 4294967295.
            this.ID = uint.Parse(reader.ReadElementString());
            this.Name = reader.ReadElementString();
            this.AllocationName = reader.ReadElementString();
            this.DataType = reader.ReadElementString();
            this.BitSize = uint.Parse(reader.ReadElementString());
            this.IndexGroup = uint.Parse(reader.ReadElementString());
            this.IndexOffset = uint.Parse(reader.ReadElementString());
            
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("ID", ID.ToString());
            // A null string is written as an empty element and is read back as an empty string,
            // not null.
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("AllocationName", AllocationName);
            writer.WriteElementString("DataType", DataType);
            // BitSize is stored and Size is not, so Size is recomputed after reading.
            writer.WriteElementString("BitSize", BitSize.ToString());
            writer.WriteElementString("IndexGroup", IndexGroup.ToString());
            writer.WriteElementString("IndexOffset", IndexOffset.ToString());
        }

        public XmlSchema GetSchema()
        {
            // No schema is supplied. Null is the value IXmlSerializable expects from this method.
            return null;
        }

        #endregion
    }
}
