using System.ComponentModel;
using System.Windows.Controls;

namespace TwinCAT.Measurement.WizardBase
{
    /// <summary>
    /// View of a wizard (MainWizardViewVM as DataContext): the menu of its pages, the selected
    /// page's view and the Back/Next/Create/Cancel buttons.
    /// </summary>
    public partial class WizardView : UserControl
    {
        public WizardView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                // The old view model is unhooked, so it no longer drives this view after a switch.
                if (e.OldValue is MainWizardViewVM old)
                    old.PropertyChanged -= Wizard_PropertyChanged;
                if (e.NewValue is MainWizardViewVM vm)
                    vm.PropertyChanged += Wizard_PropertyChanged;
                // The page is shown at once for the new context, not only after the next selection
                // change.
                ShowSelectedPage();
            };
        }

        private void Wizard_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MainWizardViewVM.SelectedOpenViewModel))
                ShowSelectedPage();
        }

        private void ShowSelectedPage()
        {
            var vm = DataContext as MainWizardViewVM;
            // OpenViewModels and Views are read as parallel lists. A missing view model or a
            // selection not in the list gives -1.
            int index = vm == null ? -1 : vm.OpenViewModels.IndexOf(vm.SelectedOpenViewModel);
            // At -1 the page is empty. A null view shows the view model itself.
            page.Content = index < 0 ? null : vm.Views[index] ?? vm.SelectedOpenViewModel;
        }
    }
}
