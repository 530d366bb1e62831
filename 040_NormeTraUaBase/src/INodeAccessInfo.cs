/*
 * Answers whether access is allowed, by required permissions and scope ids, by message security
 * mode, or by both together.
 */
namespace NormeTra.UaBase
{
    using System.Collections.Generic;

    public interface INodeAccessInfo
    {
        bool HasAccess(PermissionType requiredPermissions, IList<uint> scopeIds);
        bool HasAccess(PermissionType requiredPermissions, IList<uint> scopeIds, MessageSecurityMode securityMode);
        bool HasAccess(MessageSecurityMode securityMode);
    }
}
