/*
 * Maps user and group names to numeric ids and reports the administrator and security admin
 * scopes.
 */
namespace NormeTra.UaBase
{
    public interface IScopeMapper
    {
        void GetAdministratorScopes(out uint administrator, out uint securityAdmin);
        uint GroupId(string name);
        uint UserId(string name);
    }
}
