using System.Collections.ObjectModel;

namespace TwinCAT.SupportInfoReport
{
    /// <summary>
    /// The rows of the remote file dialog's file list, shared by the dialog as one instance.
    /// </summary>
    internal class OFDRListViewItem
    {
        private static readonly OFDRListViewItem instance = new OFDRListViewItem();

        public static OFDRListViewItem Instance
        {
            get { return instance; }
        }

        public ObservableCollection<FileData> ActListViewItems { get; } = new ObservableCollection<FileData>();

        public void AddItem(FileData item)
        {
            ActListViewItems.Add(item);
        }

        public void ClearList()
        {
            ActListViewItems.Clear();
        }
    }
}
