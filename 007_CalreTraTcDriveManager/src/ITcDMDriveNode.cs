using CalreTra.TcDriveManagerLib;
using Microsoft.VisualStudio.Project;

namespace CalreTra.TcDriveManager
{
    /// <summary>A node of the drive tree: the drive logic of its project, its drive reference and its part of the drive.</summary>
    public interface ITcDMDriveNode
    {
        DriveLogic DrvLogic { get; }
        DriveRefType DrvRef { get; }
        IDriveTree IDrvTree { get; }
    }

    /// <summary>The hierarchy of a drive manager project; its container gives the project node.</summary>
    public interface ITcDriveManagerProjectNode
    {
        ITcDMNodeContainer GetNodeContainer();
    }

    public interface ITcDMNodeContainer
    {
        HierarchyNode Node { get; }
    }
}
