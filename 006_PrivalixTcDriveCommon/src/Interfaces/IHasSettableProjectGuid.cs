/*
 * Adds a setter method to the read-only project Guid.
 */
using System;

namespace Privalix.TcDriveCommon.Interfaces
{
    public interface IHasSettableProjectGuid : IHasProjectGuid
    {
        void SetProjectGUID(Guid guid);
    }
}
