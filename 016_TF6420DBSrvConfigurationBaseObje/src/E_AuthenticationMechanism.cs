/*
 * Lists the authentication options, implicitly numbered from None as 0 to LDAP as 4.
 */
namespace TF6420DBSrv.Configuration.BaseObjects
{
    public enum E_AuthenticationMechanism
    {
        None,
        UserNamePassword,
        x509Cert,
        GSSAPI,
        LDAP
    }
}
