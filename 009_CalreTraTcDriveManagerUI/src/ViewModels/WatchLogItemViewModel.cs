namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using Privalix.TcDriveUICommon.ViewModels;
    using TcDriveManagerLib;
    /// <summary>
    /// Watch log item view model
    /// </summary>
    public class WatchLogItemViewModel : ObservableObject
    {
        private TcDMDriveWatchLogItem watchLogItem;

        /// <summary>
        /// Gets the watch log item.
        /// </summary>
        /// <value>
        /// The watch log item.
        /// </value>
        public TcDMDriveWatchLogItem WatchLogItem
        {
            get
            {
                return this.watchLogItem;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WatchLogItemViewModel"/> class.
        /// </summary>
        /// <param name="watchLogItem">the watch log item to be handled in the view model.</param>
        public WatchLogItemViewModel(TcDMDriveWatchLogItem watchLogItem)
        {
            // The item is stored before RefreshView runs, because the properties read from this
            // field.
            this.watchLogItem = watchLogItem;
            this.RefreshView(watchLogItem);
        }

        /// <summary>
        /// Gets or sets the alias.
        /// </summary>
        /// <value>
        /// The alias.
        /// </value>
        public string Alias
        {
            get
            {
                if (this.watchLogItem != null)
                {
                    return this.watchLogItem.Alias;
                }

                return null;
            }

            set
            {
                if (this.watchLogItem != null)
                {
                    if (this.watchLogItem.Alias != value)
                    {
                        this.watchLogItem.Alias = value;
                        this.OnPropertyChanged(nameof(this.Alias));
                    }
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can show value in hex.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can show value in hex; otherwise, <c>false</c>.
        /// </value>
        public bool CanShowValueInHex
        {
            get
            {
                if (this.watchLogItem == null)
                {
                    return false;
                }

                return this.watchLogItem.CanShowValueInHex;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [show value in hex].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show value in hex]; otherwise, <c>false</c>.
        /// </value>
        public bool ShowValueInHex
        {
            // Changing this raises PropertyChanged. While polling is paused, the watch page uses
            // that to re-read values in the chosen format.
            get
            {
                if (this.watchLogItem == null)
                {
                    return false;
                }

                return this.watchLogItem.ShowValueInHex;
            }

            set
            {
                if (this.watchLogItem != null)
                {
                    if (this.watchLogItem.ShowValueInHex != value)
                    {
                        this.watchLogItem.ShowValueInHex = value;
                        this.OnPropertyChanged(nameof(this.ShowValueInHex));
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the display value.
        /// </summary>
        /// <value>
        /// The display value.
        /// </value>
        public string DisplayValue { get; set; }

        /// <summary>
        /// Gets or sets the parameter information.
        /// </summary>
        /// <value>
        /// The parameter information.
        /// </value>
        public string ParaInfo { get; set; }

        /// <summary>
        /// Refreshes the view.
        /// </summary>
        /// <param name="watchlogItem">the watch Log Item, like PO for TwinCAT.</param>
        internal void RefreshView(TcDMDriveWatchLogItem watchlogItem)
        {
            // Goes through the Alias setter, which raises a change only if the text differs.
            this.Alias = watchLogItem.Alias;
            // Value and unit are joined with a space, for example 1500 and rpm give "1500 rpm". A
            // null unit leaves a trailing space.
            this.DisplayValue = string.Format("{0} {1}", watchLogItem.OnlineValue, watchLogItem.OnlineUnit);
            this.RaisePropertyChanged(nameof(this.DisplayValue));
            this.ParaInfo = watchLogItem.ParaInfo;
            this.RaisePropertyChanged(nameof(this.ParaInfo));
        }
    }
}
