/*
 * Shared base for the view models of the functions a digital I/O can take on. The constructor
 * walks up the parent chain and caches the owning I/O view model and, above it, the collection of
 * all I/Os. Derived functions use these to read the I/O's Id and to trigger refreshes. Init then
 * records the drive channel. On AX5xxx-revision drives with more than one channel it also stores a
 * channel text, which derived classes append to their page info.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using CalreTra.TcDriveManagerLib;
    using System.Text.RegularExpressions;
    using System.Windows;

    public class DigitalIOFuncBaseViewModel : DMBaseViewModel
    {
        private string chnName;
        
        private string footnote = string.Empty;

        #region Constructors
        public DigitalIOFuncBaseViewModel()
        {
        }

        public DigitalIOFuncBaseViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            // Either cached parent stays null when the parent is not of the expected type, so
            // derived code has to check both before using them.
            if (parentVM != null && parentVM is DigitalIOViewModel)
            {
                DigIOVM = parentVM as DigitalIOViewModel;
                if (DigIOVM.ParentVM != null && DigIOVM.ParentVM is DigitalIOsViewModel)
                {
                    DigIOCollVM = DigIOVM.ParentVM as DigitalIOsViewModel;
                }
            }
        }
        #endregion Constructors
        #region Public Properties

        /// <summary>
        /// Returns null here; derived function view models override it to expose their own model
        /// object.
        /// </summary>
        public virtual IDigtalIOFunction Model { get { return null; } }
        
        protected DigitalIOViewModel DigIOVM { get; private set; }
        protected DigitalIOsViewModel DigIOCollVM { get; private set; }
        
        public DMInverterChannelType DrvChannel { get; private set; }
        #endregion
        #region Public Methods

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            if ((DrvTree != null) && (DrvTree is DMInverterChannelType))
            {
                DrvChannel = (DMInverterChannelType)DrvTree;
                // The channel name is set only when the product revision matches the AX5xxx
                // pattern and the inverter has two or more channels. Otherwise ChnName stays null
                // and page info carries no channel suffix.
                if (
                    Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx)
                    && (DrvData.Inverter.Channels.Count > 1)
                    )
                {
                    ChnName = DriveLogic.GetInvChnText(DrvChannel.ChnId); ;
                }
            }
        }
        #endregion
        #region Public Properties

        public virtual bool IsSelected { get; set; }

        public string ChnName
        {
            get { return chnName; }
            set { SetProperty(ref chnName, value); }
        }

        public double IsEnabledOpacity
        {
            // IsEnabled is false for functions created for a channel other than the I/O's own, and
            // those are drawn at half opacity.
            get { return IsEnabled ? 1.0 : 0.5; }
        }
        public string Footnote
        {
            get { return footnote; }
            set
            {
                // HasFootnote is derived from footnote, so its notification is raised only when
                // SetProperty reports an actual change.
                if (SetProperty(ref footnote, value))
                    RaisePropertyChanged(nameof(HasFootnote));
            }
        }

        public bool HasFootnote
        {
            get { return !string.IsNullOrEmpty(footnote); }
        }
        #endregion
    }
}
