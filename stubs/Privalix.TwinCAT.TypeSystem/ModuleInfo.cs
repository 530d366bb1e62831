// Stand-in for the module class information of the user-mode TwinCAT runtime (Privalix.TwinCAT.TypeSystem).
using System;

namespace Privalix.TwinCAT.TypeSystem
{
    public interface ITcGroupInfo
    {
        string Name { get; }
        string DisplayName { get; }
    }

    /// <summary>A module class that the runtime can create objects of.</summary>
    public interface ITcModuleInfo
    {
        string Name { get; }
        ITcText DisplayName { get; }
        Guid Clsid { get; }
        Guid Guid { get; }
        Guid ConfigId { get; }
        string ClassFactory { get; }
        ITcGroupInfo GroupInfo { get; }
        bool IsHidden { get; }
        /// <summary>The file that describes the class; null for the classes of the runtime itself.</summary>
        string Path { get; }
        string TcSmClass { get; }
        TcPropertyCollection Properties { get; }
        /// <summary>The class's icon (large: its big image) as image file bytes, null if it has none.</summary>
        Array GetImageData(bool large);
    }
}
