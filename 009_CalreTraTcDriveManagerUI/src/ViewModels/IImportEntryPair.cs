/*
 * Pairs a source and a target entry of type T with their view models K, which must derive from
 * ObservableObject.
 */
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public interface IImportEntryPair<T, K> where K: ObservableObject
    {
        T TargetEntry { get; set; }
        K TargetEntryViewModel { get; set; }
        T SourceEntry { get; set; }
        K SourceEntryViewModel { get; set; }
    }
}
