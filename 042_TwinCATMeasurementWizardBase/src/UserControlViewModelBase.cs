namespace TwinCAT.Measurement.WizardBase
{
    /// <summary>
    /// A page of a wizard; it is also the page's entry in the wizard's menu (Text: MenuTitle).
    /// A page is ready when its input is complete; HasChanges tells that its choices differ from
    /// those saved when the wizard last went on from it, so the pages after it must be built anew.
    /// </summary>
    public abstract class UserControlViewModelBase : ScrollDataBase
    {
        /// <summary>Kind of the page, which the wizard uses to decide the page after it.</summary>
        protected int functionality;
        private bool isReady;
        private bool canNext = true;
        private bool hasChanges = true;
        private bool isCurrentOpen;
        private bool useCreate;
        private string informationText = string.Empty;

        protected UserControlViewModelBase()
        {
        }

        protected UserControlViewModelBase(string menuTitle)
        {
            MenuTitle = menuTitle;
        }

        public string MenuTitle
        {
            get { return Text; }
            set { Text = value; }
        }

        public int Functionality => functionality;

        public override object DataObject => this;

        public bool IsReady
        {
            get { return isReady; }
            set
            {
                if (isReady != value)
                {
                    isReady = value;
                    RaisePropertyChanged(nameof(IsReady));
                }
            }
        }

        /// <summary>Whether the wizard may go on from this page.</summary>
        public bool CanNext
        {
            get { return canNext; }
            set
            {
                if (canNext != value)
                {
                    canNext = value;
                    RaisePropertyChanged(nameof(CanNext));
                }
            }
        }

        public bool HasChanges
        {
            get { return hasChanges; }
            set
            {
                if (hasChanges != value)
                {
                    hasChanges = value;
                    RaisePropertyChanged(nameof(HaveChanges));
                }
            }
        }

        public bool HaveChanges
        {
            get { return HasChanges; }
            set { HasChanges = value; }
        }

        /// <summary>Whether the page ends the wizard with Create.</summary>
        public bool UseCreate
        {
            get { return useCreate; }
            set
            {
                if (useCreate != value)
                {
                    useCreate = value;
                    RaisePropertyChanged(nameof(UseCreate));
                }
            }
        }

        public bool IsCurrentOpen
        {
            get { return isCurrentOpen; }
            set
            {
                if (isCurrentOpen != value)
                {
                    isCurrentOpen = value;
                    RaisePropertyChanged(nameof(IsCurrentOpen));
                }
            }
        }

        public string InformationText
        {
            get { return informationText; }
            set
            {
                if (informationText != value)
                {
                    informationText = value ?? string.Empty;
                    RaisePropertyChanged(nameof(InformationText));
                }
            }
        }

        public bool HasInformation => !string.IsNullOrEmpty(InformationText);

        public bool HaveInformation => HasInformation;

        /// <summary>
        /// Keeps the current choices as the saved ones (the wizard goes on from the page).
        /// </summary>
        protected internal virtual void SaveCurrentState()
        {
            HasChanges = false;
        }

        /// <summary>
        /// Returns to the saved choices (the wizard left the page without going on).
        /// </summary>
        public virtual void ResetToOldState()
        {
            HasChanges = false;
        }

        /// <summary>
        /// Rebuilds what the page shows from current data.
        /// </summary>
        public virtual void RefreshCurrentView()
        {
            RaisePropertyChanged(string.Empty);
        }
    }
}
