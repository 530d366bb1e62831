using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;

namespace CalreTra.TcDriveManagerUI.Controls
{
    /// <summary>A project property page of the drive manager that shows values bound from the project and changes none.</summary>
    public abstract class DMSettingsPage : SettingsPage
    {
        protected override int ApplyChanges()
        {
            IsDirty = false;
            return VSConstants.S_OK;
        }
    }
}
