using System;
using System.ComponentModel;

namespace TF6420DBSrv.Configuration.BaseObjects
{
    /// <summary>
    /// Verbindungsparameter
    /// </summary>
    public class ConnStringParameter : INotifyPropertyChanged
    {
        #region enums

        /// <summary>
        /// gibt den Typ des Connection-String-Parameters wieder (standard / passwort)
        /// </summary>
        public enum ConnStringParameterType
        {
            /// <summary>
            /// Written to XML by name and parsed by name, so renaming a member breaks existing
            /// files. The numeric values are not stored.
            /// </summary>
            standard = 0,
            password = 1
        }
        #endregion

        #region Felder
        /// <summary>
        /// ID des Parameters
        /// </summary>
        private int _ID;
        /// <summary>
        /// Parameter-Typ
        /// </summary>
        private ConnStringParameterType _ParameterType;
        /// <summary>
        /// Parameter-Name
        /// </summary>
        private String _ParameterName = string.Empty;
        /// <summary>
        /// Parameter-Wert
        /// </summary>
        private String _ParameterValue = string.Empty;
        #endregion

        #region Eigenschaften

        /// <summary>
        /// gibt die ID des Parameters wieder (bzw. setzt sie diese fest)
        /// </summary>
        public int ID
        {

            get
            {
                return _ID;
            }

            set
            {
                // Raises no PropertyChanged. Database.ReadXml assigns the 1-based position in the
                // file here.
                _ID = value;
            }

        }

        /// <summary>
        /// gibt den Typ des Connection-String-Parameters wieder (standard/passwort)
        /// </summary>
        public ConnStringParameterType ParameterType
        {

            get
            {
                return _ParameterType;
            }

            set
            {
                _ParameterType = value;
                this.NotifyPropertyChanged("ParameterType");
            }

        }

        /// <summary>
        /// gibt den Namen des Parameters wieder (bzw. setzt ihbn fest)
        /// </summary>
        public String ParameterName
        {

            get
            {
                return _ParameterName;
            }

            set
            {
                _ParameterName = value;
                this.NotifyPropertyChanged("ParameterName");
            }

        }

        /// <summary>
        /// gibt den Wert des Parameters wieder (bzw. setzt ihbn fest)
        /// </summary>
        public String ParameterValue
        {

            get
            {
                return _ParameterValue;
            }

            set
            {
                _ParameterValue = value;
                this.NotifyPropertyChanged("ParameterValue");
            }
        }
        #endregion

        #region Konstruktoren
        /// <summary>
        /// Ruft einen neuen leeren Connection-String-Parameter vom Typ standard ab
        /// </summary>  
        public ConnStringParameter()
        {
            // Name and value start as empty strings, not null, so the XML attributes are written
            // with empty text.
            this.ParameterName = "";
            this.ParameterValue = "";
            // No handler can be subscribed yet during construction, so the constructors raise no
            // events.
            this.ParameterType = ConnStringParameterType.standard;
        }
        /// <summary>
        /// Ruft einen neuen Connection-String-Parameter mit den angegebenen Namen und Wert ab
        /// </summary>  
        public ConnStringParameter(string name, string value)
        {
            this.ParameterName = name;
            this.ParameterValue = value;
            // Without an explicit type, the parameter is standard.
            this.ParameterType = ConnStringParameterType.standard;
        }

        /// <summary>
        /// Ruft einen neuen Connection-String-Parameter mit den angegebenen Namen, Wert und Typ ab
        /// </summary>  
        public ConnStringParameter(string name, string value, ConnStringParameterType type)
        {
            this.ParameterName = name;
            this.ParameterValue = value;
            this.ParameterType = type;
        }
        /// <summary>
        /// Ruft einen neuen Connection-String-Parameter mit den angegebenen ID, Namen, Wert und Typ ab
        /// </summary>  
        public ConnStringParameter(int id, string name, string value, ConnStringParameterType type)
        {
            // Only this constructor sets ID; the others leave it at 0.
            this.ID = id;
            this.ParameterName = name;
            this.ParameterValue = value;
            this.ParameterType = type;
        }
        #endregion

        #region Methoden PropertyChange
        /// <summary>
        /// PropertyChanged Event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Methode um das PropertChanged Event zu feuern
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
