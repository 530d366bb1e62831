/*
 * Declares the contract for one database connection entry: target server and table, credentials,
 * driver or provider, SSL options, a fail-over link and a name/value parameter list, with change
 * notification through INotifyPropertyChanged.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace TF6420DBSrv.Configuration.BaseObjects {
    public interface IDatabase : I_DBSrvObject, INotifyPropertyChanged {

        string Name { get; set; }
        string ServerName { get; set; }
        string DatabaseName { get; set; }
        string TableName { get; set; }
        bool Authentication { get; set; }
        string UserID { get; set; }
        string Password { get; set; }
        string EncryptedPwd { get; set; }
        string Driver { get; set; }
        string Provider { get; set; }
        uint Port { get; set; }
        string Protocol { get; set; }
        string Scheme { get; set; }
        string Sequence { get; set; }
        string SystemDB { get; set; }
        string FireBird_ClientDLLPath { get; set; }
        bool OLDASCIIFormat { get; set; }
        string ASCIISeparator { get; set; }
        E_ValueType DBValueType { get; set; }
        E_DatabaseType DBType { get; set; }
        E_OdbcSubType OdbcSubType { get; set; }
        bool Temporary { get; set; }
        
        /// <summary>
        /// FailOverDB has only a getter, so it cannot be set through this interface, unlike
        /// FailOverDBID below.
        /// </summary>
        bool FailOverDB { get; }
        uint FailOverDBID { get; set; }

        /// <summary>
        /// The list object cannot be replaced through this interface, so edits go to its items, and
        /// BindingList raises ListChanged for them.
        /// </summary>
        BindingList<ConnStringParameter> ParameterList { get; }
        bool Disabled { get; set; }
        string Description { get; set; }

        E_AuthenticationMechanism AuthenticationMechanism { get; set; }
        string SslCa { get; set; }

        string SslCertFilePath { get; set; }

        string SslCertPassword { get; set; }

        string EncryptedSslCertPassword { get; set; }
        
        /// <summary>
        /// Copy accepts any IDatabase implementation as its source.
        /// </summary>
        void Copy( IDatabase db );
    }

}
