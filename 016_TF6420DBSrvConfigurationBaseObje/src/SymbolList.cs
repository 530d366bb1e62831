/*
 * A bindable list of ISymbol items with its own ID and display name, which reports both property
 * changes and list changes through PropertyChanged. Copy deep-copies every item into new Symbol
 * objects. The XML methods nest each symbol's seven fields inside a Symbols element, repeating
 * Symbol's element order rather than calling Symbol's own XML methods. SymbolSize adds up the
 * whole bytes of all items.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    public class SymbolList : BindingList<ISymbol>, ISymbolList, IXmlSerializable
    {
        #region Private Members

        uint _ID;
        string _Name;
        #endregion

        #region Public Properties

        public uint ID
        {
            get { return _ID; }
            set { _ID = value; NotifyPropertyChanged("ID"); }
        }

        public string Name
        {
            get 
            {
                // A null or empty name reads as "Symbols", so Copy and WriteXml pass that value
                // on, and a round trip turns an empty name into "Symbols".
                if (string.IsNullOrEmpty(_Name))
                    return "Symbols";
                return _Name;
            }
            set 
            { 
                _Name = value; 
                NotifyPropertyChanged("Name");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds BitSize / 8 for each item, rounding each down with no minimum, unlike Symbol.Size.
        /// Bit sizes 1, 16 and 12 give 0 + 2 + 1 = 3. An empty list gives 0.
        /// </summary>
        public uint SymbolSize
        {
            get
            {
                uint size = 0;
                foreach (ISymbol sym in this.Items)
                    size += (sym.BitSize / 8);
                return size;
            }
        }

        /// <summary>
        /// Returns the first match in list order, or null when nothing matches or the list is
        /// empty. A null predicate makes FirstOrDefault throw ArgumentNullException.
        /// </summary>
        public ISymbol Find(Func<ISymbol, bool> predicate)
        {
            return this.FirstOrDefault(predicate);
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Each ListChanged that the base class raises is followed by a PropertyChanged for
        /// "Symbols".
        /// </summary>
        protected override void OnListChanged(ListChangedEventArgs e)
        {
            base.OnListChanged(e);
            this.NotifyPropertyChanged("Symbols");
        }

        #endregion

        #region Methods

        public void Copy(ISymbolList symList)
        {
            // Name goes through the getter, so an empty name arrives at the target as "Symbols".
            symList.ID = this.ID;
            symList.Name = this.Name;
            // The target is emptied first and then filled with new Symbol objects, so the two
            // lists share no symbol instances.
            symList.Clear();
            foreach (ISymbol sym in this)
            {
                ISymbol new_sym = new Symbol();
                sym.Copy(new_sym);
                symList.Add(new_sym);
            }
        }

        #endregion

        #region I_DBSrvObject Members

        public E_DBSrvObjType Type
        {
            get { return E_DBSrvObjType.SymbolList; }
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
        /// Appends symbols without clearing the list. It expects a "SymbolList" start element and
        /// reads through its matching end tag.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // Throws XmlException unless the reader is on a SymbolList start element.
            reader.ReadStartElement("SymbolList");

            // Stops at the first end tag it reaches, which is normally SymbolList's own.
            // MoveToContent skips whitespace before each test.
            while (!reader.EOF && reader.MoveToContent() != XmlNodeType.EndElement)
            {
                if (reader.IsStartElement("ID"))
                {
                    // uint.Parse throws on empty or non-numeric text and on values outside the
                    // uint range.
                    ID = uint.Parse(reader.ReadElementString());
                }
                else if (reader.IsStartElement("Name"))
                {
                    Name = reader.ReadElementString();
                }
                else if (reader.IsStartElement("Symbols"))
                {
                    // Steps into Symbols. Each Symbol child then has its fields read by position
                    // in WriteXml's order, and their element names are not checked.
                    reader.ReadStartElement();
                    while(reader.IsStartElement("Symbol"))
                    {
                        reader.ReadStartElement();
                        Symbol sym = new Symbol();
                        sym.ID = uint.Parse(reader.ReadElementString());
                        sym.Name = reader.ReadElementString();
                        sym.AllocationName = reader.ReadElementString();
                        sym.DataType = reader.ReadElementString();
                        sym.BitSize = uint.Parse(reader.ReadElementString());
                        sym.IndexGroup = uint.Parse(reader.ReadElementString());
                        sym.IndexOffset = uint.Parse(reader.ReadElementString());
                        // Appends, so symbols already in the list stay. Each Add raises
                        // ListChanged and then a "Symbols" notification.
                        this.Add(sym);
                        // Consumes the Symbol end tag so that the while test sees the next
                        // sibling.
                        reader.ReadEndElement();
                    }
                    // Consumes the Symbols end tag after the last Symbol.
                    reader.ReadEndElement();
                }
                else
                {
                    // Any child other than ID, Name or Symbols lands here, and ReadEndElement
                    // throws XmlException on it.
                    reader.ReadEndElement();
                }
            }            
            // Consumes SymbolList's own end tag and leaves the reader on the next sibling.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("Name", Name);
            writer.WriteStartElement("Symbols");

            foreach (ISymbol s in this)
            {
                // Writes the same seven children, in the same order, as Symbol.WriteXml. ReadXml
                // above depends on that order.
                writer.WriteStartElement("Symbol");
                writer.WriteElementString("ID", s.ID.ToString());
                writer.WriteElementString("Name", s.Name);
                writer.WriteElementString("AllocationName", s.AllocationName);
                writer.WriteElementString("DataType", s.DataType);
                writer.WriteElementString("BitSize", s.BitSize.ToString());
                writer.WriteElementString("IndexGroup", s.IndexGroup.ToString());
                writer.WriteElementString("IndexOffset", s.IndexOffset.ToString());
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        public XmlSchema GetSchema()
        {
            // No schema is supplied. Null is the value IXmlSerializable expects from this method.
            return null;
        }

        #endregion
    }
}
