using System.Collections;

namespace CalreTra.TcDriveManagerUI.Helper
{
    public partial class TreeGridList
    {
        /// <summary>The top level items: those of the view model that the list shows.</summary>
        public IEnumerable GetItems()
        {
            return ViewModel?.GetItems();
        }
    }
}
