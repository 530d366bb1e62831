/*
 * Coordinates moving hierarchy nodes under a new parent with the document tracker. CanMoveItems
 * works out each item's destination path, asks the tracker whether the rename may happen and
 * records the accepted moves. OnItemsMoved then reports those recorded renames. The two calls
 * share the move list and the tracker captured in CanMoveItems, so CanMoveItems must run first,
 * and each call to it replaces the state left by the previous one.
 */
using Microsoft.VisualStudio.Shell.Interop;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.VisualStudio.Project
{
    public class MoveNodeNotifier
    {
        private List<MovedFile> _filesToMove;
        private TrackDocumentsHelper _tracker;

        public MoveNodeNotifier()
        {
        }

        public bool CanMoveItems(IList<HierarchyNode> sourceNodes, HierarchyNode target)
        {
            // Each query starts a fresh list, and the tracker is taken from the target's project.
            _filesToMove = new List<MovedFile>();
            _tracker = target.ProjectMgr.Tracker;
            foreach (var sourceNode in sourceNodes)
            {
                var oldFilepath = sourceNode.GetMkDocument();
                var isFolder = sourceNode is FolderNode;
                var newFilepath = CalculateNewFilepath(sourceNode, target);

                if(!_tracker.CanRenameItem(oldFilepath, newFilepath, (isFolder ? VSRENAMEFILEFLAGS.VSRENAMEFILEFLAGS_Directory : VSRENAMEFILEFLAGS.VSRENAMEFILEFLAGS_NoFlags)))
                {
                    // The first veto ends the check, and the list then holds only the items
                    // accepted before it.
                    return false;
                }

                _filesToMove.Add(new MovedFile(oldFilepath, newFilepath, isFolder));
            }
            
            return true;
        }

        public void OnItemsMoved()
        {
            foreach(var file in _filesToMove)
            {
                _tracker.OnItemRenamed(file.OldFilepath, file.NewFilepath, (file.IsFolder ? VSRENAMEFILEFLAGS.VSRENAMEFILEFLAGS_Directory : VSRENAMEFILEFLAGS.VSRENAMEFILEFLAGS_NoFlags));
            }
        }

        public string CalculateNewFilepath(HierarchyNode sourceNode, HierarchyNode targetNode)
        {
            var targetdir = targetNode.GetMkDocument();
            // A target that is not an existing directory, such as a file node, is replaced by the
            // directory that contains it.
            if (!Directory.Exists(targetdir))
            {
                targetdir = Path.GetDirectoryName(targetdir);
            }

            // Folder paths can end in a separator; trimming it keeps GetFileName from returning an
            // empty name. Example: source "proj\Src\" with target "proj\Dst\a.txt" gives
            // "proj\Dst\Src".
            var sourcePath = sourceNode.GetMkDocument().TrimEnd(new[]{Path.DirectorySeparatorChar});

            return Path.Combine(targetdir, Path.GetFileName(sourcePath));
        }
    }

    /// <summary>
    /// An immutable record of one planned move, including whether it is a directory, so the tracker
    /// receives the matching rename flag.
    /// </summary>
    public class MovedFile
    {
        public MovedFile(string oldFilepath, string newFilePath, bool isFolder = false)
        {
            IsFolder = isFolder;
            OldFilepath = oldFilepath;
            NewFilepath = newFilePath;
        }

        public string OldFilepath { get; private set; }
        public string NewFilepath { get; private set; }
        public bool IsFolder { get; private set; }
    }
}
