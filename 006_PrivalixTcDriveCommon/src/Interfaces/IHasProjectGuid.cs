/*
 * Exposes a project Guid as read-only.
 */
using System;

namespace Privalix.TcDriveCommon.Interfaces
{
    public interface IHasProjectGuid
    {
        Guid ProjectGUID { get; }
    }
}
