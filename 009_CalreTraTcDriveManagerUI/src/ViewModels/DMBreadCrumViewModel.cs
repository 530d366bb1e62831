/*
 * Models one breadcrumb entry that points at a page of a paged view model. Choosing the entry
 * makes that page current on the owner and refreshes the owner's view. Items holds nested entries
 * of the same kind.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMBreadCrumViewModel : Privalix.TcDriveUICommon.ViewModels.ObservableObject
    {
        public DMBreadCrumViewModel(DMBaseWithPagesViewModel root, IPageViewModel ipage)
        {
            this.root = root;
            this.ipage = ipage;

            this.Items = new ObservableCollection<DMBreadCrumViewModel>();

            // The command forwards to OnSeletedMe. The command parameter is ignored.
            this.SelectMeCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand(async p => await OnSeletedMe());

            // With a null page, Name stays null.
            if (ipage != null)
            {
                this.Name = ipage.Name;
            }
        }

        private async Task OnSeletedMe()
        {
            // Without an owner the command does nothing. Otherwise the page is set before the
            // refresh, so the refresh renders the chosen page.
            if (root != null)
            {
                root.CurrentPageViewModel = ipage;
                await root.RefreshView(TcDMRefreshMode.Normal);
            }
        }

        public string Name { get; private set; }

        public ICommand SelectMeCommand { get; private set; }

        public ObservableCollection<DMBreadCrumViewModel> Items { get; private set; }

        public bool HasItems { get { return this.Items.Count > 0; } }

        private DMBaseWithPagesViewModel root;
        private IPageViewModel ipage;
    }
}
