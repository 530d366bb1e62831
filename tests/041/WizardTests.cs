using System.Linq;
using TwinCAT.Measurement.WizardBase;
using Xunit;

namespace Tests.MeasurementFramework
{
    // A wizard built the way the unit wizard and the export wizard are: a choice page decides
    // which page follows, the last page ends the wizard with Create.
    internal class ChoicePage : UserControlViewModelBase
    {
        private string choice;
        private string savedChoice;

        public ChoicePage() : base("Choice")
        {
            functionality = 0;
            List = new ListScrollControlVM();
            List.DataList.Add(new ScrollData<string>("scaled"));
            List.DataList.Add(new ScrollData<string>("terminal"));
            // Picking an item in the list sets Choice, and that drives readiness and change
            // tracking.
            List.SelectedPointChanged += (s, e) => Choice = ((ScrollData<string>)List.SelectedItem).Data;
        }

        public ListScrollControlVM List { get; }

        public string Choice
        {
            get { return choice; }
            private set
            {
                choice = value;
                IsReady = value != null;
                // Changes are measured against the choice stored by the last SaveCurrentState, not
                // against the first choice.
                HasChanges = choice != savedChoice;
            }
        }

        protected override void SaveCurrentState()
        {
            base.SaveCurrentState();
            // Without this, going forward again with the same choice would still count as a change
            // and rebuild the end page.
            savedChoice = choice;
        }
    }

    internal class EndPage : UserControlViewModelBase
    {
        public EndPage(string title) : base(title)
        {
            functionality = 1;
            UseCreate = true;
            // As the last page, it offers Create instead of Next.
            CanNext = false;
            IsReady = true;
        }
    }

    internal class TestWizard : MainWizardViewVM
    {
        public TestWizard()
        {
            AddUserControl(new ChoicePage());
            MenueVM.SelectedPoint = 0;
        }

        public int Built { get; private set; }

        protected override bool createFollowingPage(int nextSelectionPage)
        {
            if (SelectedOpenViewModel is ChoicePage page && page.HaveChanges)
            {
                // Older end pages are removed first, so only the page for the current choice
                // follows.
                ClearFollowingPages();
                AddUserControl(new EndPage(page.Choice));
                Built++;
            }
            // Returning false keeps the wizard on the current page when no page exists at that
            // index.
            return nextSelectionPage < OpenViewModels.Count;
        }
    }

    public class WizardTests
    {
        // Pages, next/back/create and the validation that keeps the wizard on a page.
        [Fact]
        public void WizardGoesOnOnlyFromReadyPagesAndRebuildsAfterChanges()
        {
            var wizard = new TestWizard();
            var first = (ChoicePage)wizard.SelectedOpenViewModel;
            // No choice has been made yet, so the page is not ready and Next stays where it is.
            Assert.False(wizard.CanNext);
            wizard.Next();
            Assert.Same(first, wizard.SelectedOpenViewModel);

            first.List.SelectedPoint = 1;
            Assert.True(wizard.CanNext);
            wizard.Next();
            Assert.Equal("terminal", wizard.SelectedOpenViewModel.MenuTitle);
            Assert.True(wizard.CreateVisibility && wizard.CanBack && !wizard.CanNext);

            wizard.Back();
            Assert.Same(first, wizard.SelectedOpenViewModel);
            wizard.MenueVM.SelectedPoint = 1;
            // Returning to the same choice does not rebuild the end page.
            Assert.Equal(1, wizard.Built);

            wizard.Back();
            first.List.SelectedPoint = 0;
            // Changing the choice disables the following page, so selecting it in the menu leaves
            // the wizard on the first page.
            Assert.False(((UserControlViewModelBase)wizard.MenueVM.DataList[1]).IsEnabled);
            wizard.MenueVM.SelectedPoint = 1;
            Assert.Same(first, wizard.SelectedOpenViewModel);
            wizard.Next();
            Assert.Equal(2, wizard.Built);
            // The rebuild replaced "terminal" with "scaled" rather than adding a third page.
            Assert.Equal(new[] { "Choice", "scaled" }, wizard.MenueVM.DataList.Select(x => x.Text));

            wizard.CreateCommand.Execute(null);
            Assert.True(wizard.Created && wizard.Close);
        }
    }
}
