using CalreTra.TcDriveBase.Models;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Represents a specific drive within the TreeView component. Contains an ArtNr.
    /// </summary>
    public class DMDriveTreeViewModel : TreeViewItemViewModel
    {
        #region Constructor
        /// <summary>
        /// A leaf node: false is passed to the base class for lazy child loading, and the text is
        /// the drive's order code.
        /// </summary>
        public DMDriveTreeViewModel(DMDriveGroupTreeViewModel parent, string name)
            : base(parent, false)
        {
            this.Text = name;
        }
        #endregion // Constructor
    }
}
