/*
 * Exposes an object's Guid as read-only.
 */
using System;

namespace Privalix.TcDriveCommon.Interfaces
{
    public interface IHasGuid
    {
        Guid GUID { get; }
    }
}
