namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public partial class DMBaseViewModelWithParaViewModelExCollector
    {
        /// <summary>
        /// Creates the page's editors before the collector takes them in (see Init). The page itself has
        /// none: each controller page overrides this with its own.
        /// </summary>
        protected virtual void InitEditors()
        {
        }
    }
}
