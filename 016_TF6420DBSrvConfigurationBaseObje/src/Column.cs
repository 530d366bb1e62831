/*
 * A column definition whose four properties each raise PropertyChanged with their own name on
 * every set, even when the value does not change. Table keeps these in its Columns list, builds
 * new ones when it reads XML, and clones them one at a time through Copy.
 */
using System;
using System.ComponentModel;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    public class Column : IColumn
    {
        #region Private Members

        /// <summary>
        /// A new column starts with a null name, Mode UNMAPPED, Type BigInt and MappedSymbolID 0,
        /// which are the zero values of these fields.
        /// </summary>
        string _Name;
        E_ColumnMode _Mode;
        E_ColumnType _Type;
        uint _MappedSymbolID;

        #endregion

        #region Public Members

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }        

        public E_ColumnMode Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                _Mode = value;
                NotifyPropertyChanged("Mode");
            }
        }

        public E_ColumnType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
                NotifyPropertyChanged("Type");
            }
        }

        public uint MappedSymbolID
        {
            get
            {
                return _MappedSymbolID;
            }
            set
            {
                _MappedSymbolID = value;
                NotifyPropertyChanged("MappedSymbolID");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies from this column into col, not the other way round. Each assignment goes through
        /// col's setters, so it raises col's notifications.
        /// </summary>
        public void Copy(IColumn col)
        {
            col.Name = this.Name;
            col.Mode = this.Mode;
            col.Type = this.Type;
            col.MappedSymbolID = this.MappedSymbolID;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event field is null, and the change is not reported.
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
