/*
 * Hosts a set of sub-page view models and tracks which one is current. Pages are kept in a lazily
 * created collection. Switching to a page adds it if it is new, then asks the current page whether
 * it may be left before making the new one current and refreshing the view. Disposal and
 * compatible-type changes are passed on to each page that is a DMBaseViewModel. Visible pages also
 * fill the navigator tree.
 */
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMBaseWithPagesViewModel : DMBaseViewModel
    {
        ICommand _changePageCommand;

        private IPageViewModel _currentPageViewModel;
        ObservableCollection<IPageViewModel> _pageViewModels;

        public DMBaseWithPagesViewModel()
            : this(null)
        { }

        private bool isMenuVisible = true;
        private ICommand toggleMenuVisibleCommand;

        public DMBaseWithPagesViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        { }

        /// <summary>
        /// Each DMBaseViewModel page is disposed through its public Dispose, whatever the disposing
        /// flag, before the base class disposes this model.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // call subpages to dispose too
            foreach (IPageViewModel pvm in this.PageViewModels)
            {
                if (pvm is DMBaseViewModel)
                {
                    ((DMBaseViewModel)pvm).Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The base change runs first, so this model has switched before its pages are asked to
        /// follow.
        /// </summary>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            base.ChangeToCompatibleType(state);

            // call subpages to change Axistype too
            foreach (IPageViewModel pvm in this.PageViewModels)
            {
                if (pvm is DMBaseViewModel)
                {
                    ((DMBaseViewModel)pvm).ChangeToCompatibleType(state);
                }
            }
        }

        /// <summary>
        /// Empty hook that derived types can override to fill PageViewModels.
        /// </summary>
        protected virtual void InitPages()
        {
        }

        #region commands

        public ICommand ChangePageCommand
        {
            get
            {
                if (_changePageCommand == null)
                {
                    // The can-execute check turns away null and any parameter that is not an
                    // IPageViewModel, so the cast in the execute action cannot fail.
                    _changePageCommand = new RelayCommand(
                        async p => await ChangeViewModel((IPageViewModel)p),
                        p => p is IPageViewModel);
                }
                return _changePageCommand;
            }
        }

        #endregion

        #region Properties

        public ObservableCollection<IPageViewModel> PageViewModels
        {
            get
            {
                // Created on first access, so the loops in Dispose and ChangeToCompatibleType
                // never see null.
                if (_pageViewModels == null)
                    _pageViewModels = new ObservableCollection<IPageViewModel>();

                return _pageViewModels;
            }
        }

        public IPageViewModel CurrentPageViewModel
        {
            get
            {
                return _currentPageViewModel;
            }
            set
            {
                // Assigning the page that is already current does nothing and raises no
                // notification. Otherwise the old page is made inactive before the new one becomes
                // active, so at most one page managed here is active. Assigning null leaves no
                // page active.
                if (_currentPageViewModel != value)
                {
                    if (_currentPageViewModel != null)
                    {
                        _currentPageViewModel.IsActive = false;
                    }
                    _currentPageViewModel = value;
                    if (_currentPageViewModel != null)
                    {
                        _currentPageViewModel.IsActive = true;
                    }
                    OnPropertyChanged("CurrentPageViewModel");
                }
            }
        }

        public bool IsMenuVisible
        {
            get { return isMenuVisible; }
            set { SetProperty(ref isMenuVisible, value, "IsMenuVisible"); }
        }

        public ICommand ToggleMenuVisibleCommand
        {
            get
            {
                if (toggleMenuVisibleCommand == null)
                {
                    // Reads the backing field and writes through the property, so each toggle
                    // raises a change notification.
                    toggleMenuVisibleCommand = new RelayCommand((p) =>
                    {
                        IsMenuVisible = !isMenuVisible;
                    });
                }
                return toggleMenuVisibleCommand;
            }
        }

        #endregion


        public override async Task<bool> CanLeavePage(LeavingPageMode levingPageMode)
        {
            // With no current page, or one that is not a DMBaseViewModel, leaving is always
            // allowed.
            bool result = true;
            var currentDMBasePage = _currentPageViewModel as DMBaseViewModel;
            if (currentDMBasePage != null)
            {
                result = await currentDMBasePage.CanLeavePage(levingPageMode);
            }
            return result;
        }

        private async Task ChangeViewModel(IPageViewModel viewModel)
        {
            try
            {
                // The page is added before the leave check, so it stays in the collection even
                // when the switch is refused.
                if (!PageViewModels.Contains(viewModel))
                    PageViewModels.Add(viewModel);

                if (await CanLeavePage(LeavingPageMode.OnChangePageInternal))
                {
                    // Picks the instance that is now known to be in the collection.
                    CurrentPageViewModel =
                        PageViewModels.FirstOrDefault(vm => vm == viewModel);

                    await RefreshView();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds one expanded entry per visible DMBaseViewModel page, in collection order. An
        /// entry is selected only while this model is active and that page is current.
        /// </summary>
        public override List<NavigatorTreeViewModel> GetNavigatorTreeViewModels()
        {
            List<NavigatorTreeViewModel> list = new List<NavigatorTreeViewModel>();

            foreach (var page in PageViewModels)
            {
                if (page.Visibility == Visibility.Visible && page is DMBaseViewModel)
                {
                    list.Add(new NavigatorTreeViewModel((DMBaseViewModel)page)
                    {
                        IsExpanded = true,
                        IsSelected = IsActive && CurrentPageViewModel == page
                    });
                }
            }

            return list;
        }

        protected override void FindAndSelectPage(DMBaseViewModel page)
        {
            // The page is selected only if it is in the collection and visible. Unlike
            // ChangeViewModel, this skips the CanLeavePage check and RefreshView.
            if (PageViewModels.FirstOrDefault(p => p == page && p.Visibility == Visibility.Visible) != null)
            {
                CurrentPageViewModel = page;
            }
        }
    }
}
