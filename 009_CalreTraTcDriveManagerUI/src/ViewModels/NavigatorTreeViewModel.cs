/*
 * Wraps a page view model as a navigator tree node that takes its text and info from the page and
 * builds its children during construction, not on expansion. LoadChildren asks the page for its
 * child nodes, and each child's constructor does the same, so the whole subtree under a page is
 * built recursively in one pass.
 */
using System.Collections.Generic;

using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Resources;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class NavigatorTreeViewModel : TreeViewItemViewModel
    {
        private DMBaseViewModel pageViewModel;

        /// <summary>
        /// A null page leaves the node without text, info or children.
        /// </summary>
        public NavigatorTreeViewModel(DMBaseViewModel pageViewModel) : base(null, false)
        {
            this.pageViewModel = pageViewModel;
            if (pageViewModel != null)
            {
                Text = pageViewModel.Name;
                Info = pageViewModel.PageInfo;
                this.LoadChildren();                 // first level
            }
        }

        public DMBaseViewModel PaageViewModel
        {
            get { return this.pageViewModel; }
        }

        protected override void LoadChildren()
        {
            if (pageViewModel != null)
            {
                DMBaseViewModel vm = pageViewModel as DMBaseViewModel;
                if (vm != null)
                {
                    List<NavigatorTreeViewModel> sublayer = vm.GetNavigatorTreeViewModels();
                    if ((sublayer != null) && (sublayer.Count > 0))
                    {
                        foreach (NavigatorTreeViewModel subVM in sublayer)
                        {
                            Children.Add(subVM);
                        }
                    }
                }
            }
        }
    }
}
