/*
 * Describes a database table: a display name, a table name and a fail-over table name, a mode,
 * extra name/value parameters and a bindable list of columns, all reported through
 * PropertyChanged. Copy deep-copies the parameters and columns into another ITable, and Clean
 * empties both lists. ColumnList picks out the names of the mapped and timestamp columns. The XML
 * form stores parameters as attributes and each column as four child elements in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    public class Table : ITable, IXmlSerializable
    {
        #region Private Members

        uint _ID;
        /// <summary>
        /// A new table is named "DBTable" until a setter or ReadXml changes it. TableName and
        /// FailOverTableName start as null, and TableMode starts as STANDARD.
        /// </summary>
        string _Name = "DBTable";
        string _TableName;
        string _FailOverTableName;
        E_TableMode _TableMode;
        /// <summary>
        /// This list is created here and the column list in the constructor, so both exist on every
        /// new table, and Clean and Copy can clear them directly.
        /// </summary>
        List<AdditionalParameter> _AdditionalSettings = new List<AdditionalParameter>();
        BindingList<IColumn> _Columns;

        #endregion

        public Table()
        {
            _Columns = new BindingList<IColumn>();
            // Turns any change to the column list, such as Add, Remove or Clear, into a "Columns"
            // property change on the table.
            _Columns.ListChanged += new ListChangedEventHandler(_Columns_ListChanged);
        }

        public uint ID
        {
            get { return _ID; }
            set { _ID = value; NotifyPropertyChanged("ID"); }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; NotifyPropertyChanged("Name"); }
        }

        public string TableName
        {
            get { return _TableName; }
            set { _TableName = value; NotifyPropertyChanged("TableName"); }
        }

        public string FailOverTableName
        {
            get { return _FailOverTableName; }
            set { _FailOverTableName = value; NotifyPropertyChanged("FailOverTableName"); }
        }

        public E_TableMode TableMode
        {
            get { return _TableMode; }
            set { _TableMode = value; NotifyPropertyChanged("TableMode"); }
        }

        /// <summary>
        /// The getter hands out the live list. Adding to it raises no notification; only the setter
        /// does.
        /// </summary>
        public List<AdditionalParameter> AdditionalSettings
        {
            get { return _AdditionalSettings; }
            set { _AdditionalSettings = value; NotifyPropertyChanged("AdditionalSettings"); }
        }

        public BindingList<IColumn> Columns
        {
            get { return _Columns; }
            set { _Columns = value; NotifyPropertyChanged("Columns"); }
        }

        void _Columns_ListChanged(object sender, ListChangedEventArgs e)
        {
            this.NotifyPropertyChanged("Columns");
        }

        /// <summary>
        /// Gets the names of the mapped and timestamp columns.
        /// </summary>
        public List<string> ColumnList
        {
            get
            {
                // Builds a new list on each call, so changing it does not touch the table. Column
                // order is kept and duplicates are not removed, and a null Columns gives an empty
                // list.
                List<string> retstr = new List<string>();
                if (_Columns != null)
                    foreach (IColumn cols in _Columns)
                        if (cols.Mode == E_ColumnMode.MAPPED || cols.Mode == E_ColumnMode.TIMESTAMP)
                            retstr.Add(cols.Name);
                return retstr;
            }
        }

        #region Methods

        /// <summary>
        /// Copies from this table into tbl. The scalar values go first, and then both lists are
        /// cleared and refilled with new copies.
        /// </summary>
        public void Copy(ITable tbl)
        {
            tbl.ID = this.ID;
            tbl.Name = this.Name;
            tbl.TableName = this.TableName;
            tbl.FailOverTableName = this.FailOverTableName;
            tbl.TableMode = this.TableMode;

            tbl.AdditionalSettings.Clear();
            foreach (AdditionalParameter a in this.AdditionalSettings)
            {
                // Builds a new struct from the name and value, and null fields stay null.
                AdditionalParameter param = new AdditionalParameter(a.ParameterName, a.ParameterValue);
                tbl.AdditionalSettings.Add(param);
            }

            // Each column is copied into a new Column, so the two tables share no column objects.
            tbl.Columns.Clear();
            foreach (IColumn c in this.Columns)
            {
                IColumn col = new Column();
                c.Copy(col);
                tbl.Columns.Add(col);
            }
        }

        #endregion

        #region I_DBSrvObject Members

        public E_DBSrvObjType Type
        {
            get { return E_DBSrvObjType.Table; }
        }

        #endregion

        #region Public Methods

        public void Clean()
        {
            // Leaves ID, the names and TableMode as they are, and empties only the two lists that
            // ReadXml appends to.
            _AdditionalSettings.Clear();
            _Columns.Clear();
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
        /// Appends to AdditionalSettings and Columns without clearing, so call it on a new table or
        /// after Clean(). It expects a "Table" start element and reads through its matching end tag.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            // Throws XmlException unless the reader is on a Table start element.
            reader.ReadStartElement("Table");

            // IsStartElement calls MoveToContent, so whitespace between children is skipped. The
            // loop has no end-tag test of its own and stops through the else branch below.
            while (!reader.EOF)
            {
                if (reader.IsStartElement("ID"))
                {
                    ID = uint.Parse(reader.ReadElementString());
                }
                else if (reader.IsStartElement("Name"))
                {
                    Name = reader.ReadElementString();
                }
                else if (reader.IsStartElement("TableName"))
                {
                    TableName = reader.ReadElementString();
                }
                else if (reader.IsStartElement("FailOverTableName"))
                {
                    FailOverTableName = reader.ReadElementString();
                }
                else if (reader.IsStartElement("TableMode"))
                {
                    // Enum.Parse ignores case here, so "custom" gives CUSTOM. A numeric string
                    // such as "1" also parses, and an unknown name throws ArgumentException.
                    TableMode = (E_TableMode)Enum.Parse(typeof(E_TableMode), reader.ReadElementString(), true);
                }
                else if (reader.IsStartElement("AdditionalSettings"))
                {
                    reader.ReadStartElement();
                    // This check matters for an empty list. WriteXml then emits a self-closing
                    // AdditionalSettings element, ReadStartElement consumes it whole, and no end
                    // tag is left for ReadEndElement.
                    if (reader.IsStartElement("Parameter"))
                    {
                        while (reader.IsStartElement("Parameter"))
                        {
                            reader.ReadAttributeValue();
                            AdditionalParameter param;
                            // Both values come from attributes, and a missing attribute gives
                            // null.
                            param.ParameterName = reader.GetAttribute("Name");
                            param.ParameterValue = reader.GetAttribute("Value");
                            AdditionalSettings.Add(param);
                            // Moves past the self-closing Parameter element that WriteXml writes,
                            // so the while test sees the next sibling.
                            reader.ReadStartElement();
                        }
                        // Consumes the AdditionalSettings end tag after the last Parameter.
                        reader.ReadEndElement();
                    }
                }
                else if (reader.IsStartElement("Columns"))
                {
                    reader.ReadStartElement();
                    // As with AdditionalSettings, this check skips the end-tag read when an empty
                    // list was written as a self-closing Columns element.
                    if (reader.IsStartElement("Column"))
                    {
                        while (reader.IsStartElement("Column"))
                        {
                            reader.ReadStartElement();
                            Column col = new Column();
                            // Fields are read by position in WriteXml's order, Name, Type, Mode
                            // and MappedSymbolID, and element names are not checked. Type and Mode
                            // are parsed without regard to case.
                            col.Name = reader.ReadElementString();
                            col.Type = (E_ColumnType)Enum.Parse(typeof(E_ColumnType), reader.ReadElementString(), true);
                            col.Mode = (E_ColumnMode)Enum.Parse(typeof(E_ColumnMode), reader.ReadElementString(), true);
                            col.MappedSymbolID = uint.Parse(reader.ReadElementString());
                            // Appends through the Columns property. On a new table, each Add
                            // raises a "Columns" notification through the list handler.
                            Columns.Add(col);
                            reader.ReadEndElement();
                        }
                        reader.ReadEndElement();
                    }
                }
                else
                {
                    // Any node not matched above lands here. Normally it is Table's end tag, which
                    // this call consumes before the loop ends. An unknown start element makes
                    // ReadEndElement throw XmlException.
                    reader.ReadEndElement();
                    break;
                }
            }   
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes only the child elements. The enclosing Table element is left to the caller,
            // while ReadXml consumes it.
            writer.WriteElementString("ID", ID.ToString());
            writer.WriteElementString("Name", Name);
            writer.WriteElementString("TableName", TableName);
            writer.WriteElementString("FailOverTableName", FailOverTableName);
            // The enum is written by name, such as "STANDARD", so the stored text does not depend
            // on member numbers.
            writer.WriteElementString("TableMode", TableMode.ToString());

            writer.WriteStartElement("AdditionalSettings");
            foreach (AdditionalParameter param in this.AdditionalSettings)
            {
                writer.WriteStartElement("Parameter");
                // The name and value go into attributes, matching ReadXml's GetAttribute calls.
                writer.WriteAttributeString("Name", param.ParameterName);
                writer.WriteAttributeString("Value", param.ParameterValue);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();


            writer.WriteStartElement("Columns");
            foreach (IColumn col in this.Columns)
            {
                writer.WriteStartElement("Column");
                writer.WriteElementString("Name", col.Name);
                // Type and Mode are written by name, so reordering E_ColumnType members leaves
                // stored tables unchanged, but renaming a member does not.
                writer.WriteElementString("Type", col.Type.ToString());
                writer.WriteElementString("Mode", col.Mode.ToString());
                writer.WriteElementString("MappedSymbolID", col.MappedSymbolID.ToString());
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
