/*
 * Groups drive modules under one named tree node. The node's children are created lazily, one per
 * drive, from each drive's general order code.
 */
using CalreTra.TcDriveBase.Models;
using System.Collections.Generic;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Represents a specific group of drives. Contains a list of drives.
    /// </summary>
    public class DMDriveGroupTreeViewModel : TreeViewItemViewModel
    {
        private List<DriveModuleModel> drives;
        #region Constructor
        public DMDriveGroupTreeViewModel(string groupName, List<DriveModuleModel> drives)
            : base(null, false)
        {
            this.Text = groupName;
            this.drives = drives;
        }

        /// <summary>
        /// A null drive list yields no children. Each child takes this node as parent and shows the
        /// drive's GeneralOrderCode as its text.
        /// </summary>
        protected override void LoadChildren()
        {
            if (this.drives != null)
            {
                foreach (var drive in this.drives)
                {
                    this.Children.Add(new DMDriveTreeViewModel(
                        this, drive.GeneralOrderCode));
                }
            }
        }
        #endregion Constructor

    }
}
