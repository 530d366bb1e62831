/*
 * Shows a CommentTemplate inside a comment group and saves it to disk only when it has unsaved
 * changes. Saving reuses the model's stored file path, or else picks a name that is not yet taken
 * in the given folder.
 */
using System.IO;
using System.Windows;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.Helper;
using TwinCAT.Measurement.Scope.Control.Properties;
using FileHelper = TwinCAT.Measurement.Scope.API.Helper.FileHelper;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    /// <summary>
    /// Displays a <see cref="CommentTemplate"/> inside a comment group.
    /// </summary>
    public class CommentTemplateVM : CommentTextBoxVM<CommentTemplate>
    {
        /// <inheritdoc/>
        public CommentTemplateVM(CommentTemplate referenceModel, ToolBarVM toolBarVM) : base(referenceModel, toolBarVM)
        {
            IsExpanded = true;
        }

        /// <summary>
        /// Saves the Comment value of the commentmodel.
        /// </summary>
        /// <param name="path"></param>
        public void Save(string path)
        {
            // With no unsaved changes nothing is written, not even a new file.
            if (ReferencedModel.UnsavedChanges)
            {
                if (!string.IsNullOrEmpty(ReferencedModel.FilePath))
                {
                    ReferencedModel.SaveToFile(ReferencedModel.FilePath);
                }
                else
                {
                    // Gets a name not yet taken in path, built from the model's file name and
                    // suffix.
                    string newPath = FileHelper.GetFreeFilePath(path, ReferencedModel.GetFileName(), ReferencedModel.Suffix, 100);
                    string finalPath = Path.Combine(path, newPath);
                    if (!File.Exists(finalPath))
                    {

                        // Creates an empty file and disposes the stream at once, so no handle
                        // stays open when SaveToFile writes.
                        File.Create(finalPath).Dispose();
                    }
                    ReferencedModel.SaveToFile(finalPath);
                }
            }
        }
    }
}
