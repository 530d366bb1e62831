/*
 * Generic import entry pair that holds a target entry and a source entry of type T, each next to
 * an optional view-model, and uses its Name as the key for expanding the row in a tree grid.
 */
using System.Windows;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMConfigImportEntryPairViewModel<T> : ImportEntryPairBase, IImportEntryPair<T, Privalix.TcDriveUICommon.ViewModels.ObservableObject>
    {
        public DMConfigImportEntryPairViewModel(bool isImportAllowed) : base(isImportAllowed)
        {
        }

        public override string ExpandKey
        {
            get { return Name; }
        }

        public T TargetEntry { get; set; }
        public Privalix.TcDriveUICommon.ViewModels.ObservableObject TargetEntryViewModel { get; set; }
        public T SourceEntry { get; set; }
        public Privalix.TcDriveUICommon.ViewModels.ObservableObject SourceEntryViewModel { get; set; }
    }
}
