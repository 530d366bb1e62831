
/*
 * Digital I/O function entry labelled ready to operation, with all behaviour inherited from
 * DigitalIOFuncBaseViewModel.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class RTOViewModel: DigitalIOFuncBaseViewModel
    {
        public RTOViewModel() { }
        public RTOViewModel(DMBaseViewModel parentVM):base(parentVM)
        {
            Name = Culture.Strings.Ready_to_operation;
        }
    }
}
