/*
 * Lets an object report whether it depends on files and list those files.
 */
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Helper
{
    public interface IHasFileDependency
    {
        bool HasFileDependency { get; }
        IList<string> GetDependentFiles();
    }
}
