/*
 * Base view model for a basic-settings page tied to one drive channel. Init lets the base class
 * set up, records the channel when the tree node is an inverter channel, and subscribes to
 * DrvLogic.DataContentChanged. Those events pass through DispatchIfNecessary to the virtual
 * DriveDataContentChanged, which is empty here. Four actions, select, scan, configure and reset,
 * each pair a visibility and an enabled flag with a lazily created command that awaits a virtual
 * task; here each task completes at once. It also holds the summary, image, details toggle and
 * page info state, plus a collection of child settings view models.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class BasicSettingBaseViewModel : DMBaseViewModel
    {
        private string summary;
        private ImageSource image;
        private bool hasDetails;
        /// <summary>
        /// All four action visibilities start Collapsed and their enabled flags start false, so no
        /// action shows until something sets them.
        /// </summary>
        private Visibility detailsVisibility = Visibility.Collapsed;
        private Visibility selectVisibility = Visibility.Collapsed;
        private bool isSelectEnabled;
        private bool isScanEnabled;
        private Visibility scanVisibility = Visibility.Collapsed;
        private bool isConfigEnabled;
        private Visibility configVisibility = Visibility.Collapsed;
        private Visibility resetVisibility = Visibility.Collapsed;
        private bool isResetEnabled;
        private ICommand changeDetailsVisibilityCommand;
        private ICommand selectCommand;
        private ICommand scanCommand;
        private ICommand configCommand;
        private ICommand resetCommand;
        private ICommand infoReactionCommand;
        private string infoReactionText;
        /// <summary>
        /// Backs HasInfoReaction.
        /// </summary>
        private bool hasIfoReaction;
        private SolidColorBrush pageInfoColor;
        private ICommand showPageInfoRecationCommand;
        private bool isPageInfoReactionOpen;
        /// <summary>
        /// Created with the instance and never replaced, so SubBasicSettingVMCol is never null.
        /// </summary>
        private ObservableCollection<BasicSettingBaseViewModel> subBasicSettingCol = new ObservableCollection<BasicSettingBaseViewModel>();

        public BasicSettingBaseViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
        }

        /// <summary>
        /// base.Init runs before DrvLogic is read. Each call with a non-null DrvLogic adds one more
        /// subscription. DrvChannel and ChannelNr keep their earlier values when driveTree is not
        /// an inverter channel.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);
            if (driveTree is DMInverterChannelType)
            {
                DrvChannel = (DMInverterChannelType)driveTree;
                ChannelNr = DrvChannel.ChnId;
            }

            if (DrvLogic != null)
            {
                DrvLogic.DataContentChanged += DrvLogic_DataContentChanged;
            }
        }

        /// <summary>
        /// Forwards the event through DispatchIfNecessary and keeps the original sender; the
        /// EventArgs are dropped.
        /// </summary>
        private void DrvLogic_DataContentChanged(object sender, EventArgs e)
        {
            DispatchIfNecessary(() =>
            {
                DriveDataContentChanged(sender);
            });
        }

        /// <summary>
        /// Drives the data content changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        public virtual void DriveDataContentChanged(object sender)
        {

        }

        /// <summary>
        /// Null and 0 until Init receives an inverter channel node.
        /// </summary>
        public DMInverterChannelType DrvChannel { get; private set; }
        public int ChannelNr { get; private set; }


        /// <summary>
        /// Gets or sets the summary.
        /// </summary>
        public virtual string Summary
        {
            // Virtual, so derived pages can supply their own summary; this version stores the
            // value and notifies through SetProperty.
            get => summary;
            set
            {
                SetProperty(ref summary, value);
            }
        }

        /// <summary>
        /// Hides the base Image, so code holding the object as a base type reads the base property,
        /// not this field.
        /// </summary>
        public new virtual ImageSource Image
        {
            get => image;
            set
            {
                // The same reference is ignored, and so is a new BitmapImage with the same
                // UriSource as the current one, so loading the same picture again neither replaces
                // it nor notifies. Example: two separate BitmapImage objects created from one URI
                // leave the first one in place.
                if (value != image)
                {
                    if (value is BitmapImage && image is BitmapImage && ((BitmapImage)image).UriSource == ((BitmapImage)value).UriSource)
                        return;

                    image = value;
                    OnPropertyChanged();
                    // HasImage has no setter of its own, so its change is announced here.
                    RaisePropertyChanged(nameof(HasImage));
                }
            }
        }

        /// <summary>
        /// Returns true if an image is set.
        /// </summary>
        public new bool HasImage
        {
            // Reads this class's field, not the base image.
            get { return image != null; }
        }

        public bool HasDetails
        {
            get => hasDetails;
            set
            {
                SetProperty(ref hasDetails, value);
            }
        }

        public Visibility DetailsVisibility
        {
            get => detailsVisibility;
            set => SetProperty(ref detailsVisibility, value);
        }

        public Visibility SelectVisibility
        {
            get => selectVisibility;
            set => SetProperty(ref selectVisibility, value);
        }

        public bool IsSelectEnabled
        {
            get => isSelectEnabled;
            set => SetProperty(ref isSelectEnabled, value);
        }
        public bool IsScanEnabled
        {
            get => isScanEnabled;
            set => SetProperty(ref isScanEnabled, value);
        }

        public Visibility ScanVisibility
        {
            get => scanVisibility;
            set => SetProperty(ref scanVisibility, value);
        }

        public bool IsConfigueEnabled
        {
            get => isConfigEnabled;
            set => SetProperty(ref isConfigEnabled, value);
        }
        public Visibility ConfigueVisibility
        {
            get => configVisibility;
            set => SetProperty(ref configVisibility, value);
        }

        public Visibility ResetVisibility
        {
            get => resetVisibility;
            set => SetProperty(ref resetVisibility, value);
        }

        public bool IsResetEnabled
        {
            get => isResetEnabled;
            set => SetProperty(ref isResetEnabled, value);
        }
        /// <summary>
        /// Gets the change details visibility command.
        /// </summary>
        /// <value>
        /// The change details visibility command.
        /// </value>
        public ICommand ChangeDetailsVisibilityCommand
        {
            get
            {
                if (changeDetailsVisibilityCommand == null)
                {
                    changeDetailsVisibilityCommand = new RelayCommand(p => ChangeDetailsVisibility());
                }

                return changeDetailsVisibilityCommand;

            }
        }

        /// <summary>
        /// Changes the visibility of details.
        /// </summary>
        private void ChangeDetailsVisibility()
        {
            // Only Collapsed becomes Visible; Visible and Hidden both become Collapsed. Writing
            // through the property raises change notification.
            if (detailsVisibility == Visibility.Collapsed)
            {
                DetailsVisibility = Visibility.Visible;
            }
            else
            {
                DetailsVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the select command.
        /// </summary>
        public virtual ICommand SelectCommand
        {
            get
            {
                if (selectCommand == null)
                {
                    // Created on first read and cached, so every binding gets the same command
                    // object. Executing it awaits Select, which derived classes can override.
                    selectCommand = new RelayCommand(async p => await Select());
                }

                return selectCommand;
            }
        }

        public virtual ICommand ScanCommand
        {
            get
            {
                if (scanCommand == null)
                {
                    // Same lazy, cached pattern as SelectCommand, running Scan.
                    scanCommand = new RelayCommand(async p => await Scan());
                }

                return scanCommand;
            }
        }

        public virtual ICommand ConfigueCommand
        {
            get
            {
                if (configCommand == null)
                {
                    // Same lazy, cached pattern, running Configure.
                    configCommand = new RelayCommand(async p => await Configure());
                }

                return configCommand;
            }
        }

        public virtual ICommand ResetCommand
        {
            get
            {
                if (resetCommand == null)
                {
                    // Same lazy, cached pattern, running Reset.
                    resetCommand = new RelayCommand(async p => await Reset());
                }
                return resetCommand;
            }
        }

        public ICommand InfoReactionCommand
        {
            get
            {
                if (infoReactionCommand == null)
                {
                    // Runs OnInfoReaction, which is internal and virtual, so only types in this
                    // assembly can override it.
                    infoReactionCommand = new RelayCommand(p => { OnInfoReaction(); }
                );
                }

                return infoReactionCommand;

            }
        }

        /// <summary>
        /// Called when [the information reaction].
        /// </summary>
        internal virtual void OnInfoReaction()
        {
            if (HasPageInfo)
            {
                MessageBox.Show("TODO: do something in 'OnInfoReaction' method");
            }
        }

        public string InfoReactionText
        {
            get => infoReactionText;
            set => SetProperty(ref infoReactionText, value);
        }

        public bool HasInfoReaction
        {
            get => hasIfoReaction;
            set => SetProperty(ref hasIfoReaction, value);
        }
        public SolidColorBrush PageInfoColor
        {
            get => pageInfoColor;
            set => SetProperty(ref pageInfoColor, value);
        }

        /// <summary>
        /// Clears the page info text, restores a black brush, empties the reaction text and hides
        /// the reaction. It writes through the properties so bound views refresh.
        /// </summary>
        protected void ResetPageInfoAndReaction()
        {
            this.PageInfo = String.Empty;
            this.PageInfoColor = Brushes.Black;
            this.InfoReactionText = String.Empty;
            this.HasInfoReaction = false;
        }

        /// <summary>
        /// Scan Command (actual command can differ due to inheritance).
        /// </summary>
        protected virtual async Task Scan()
        {
            // The default does no work and returns a completed task; an override gives the command
            // its effect. The same holds for Select, Reset and Configure below.
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Select Command (actual command can differ due to inheritance).
        /// </summary>
        protected virtual async Task Select()
        {
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Reset Command (actual command can differ due to inheritance).
        /// </summary>
        protected virtual async Task Reset()
        {
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Configure Command (actual command can differ due to inheritance).
        /// </summary>
        protected virtual async Task Configure()
        {
            await DMUtil.CompletedTask;
        }

        /// <summary>
        /// Returns ParentVM only when it is itself a basic-settings view model, otherwise null.
        /// </summary>
        public BasicSettingBaseViewModel BasicSettingBaseParentVM
        {
            get
            {
                if (ParentVM != null && (ParentVM is BasicSettingBaseViewModel))
                {
                    return (BasicSettingBaseViewModel)ParentVM;
                }
                return null;
            }
        }

        public ObservableCollection<BasicSettingBaseViewModel> SubBasicSettingVMCol
        {
            get
            {
                return subBasicSettingCol;
            }
        }

        /// <summary>
        /// Computed on each read; adding or removing items raises no notification for this
        /// property.
        /// </summary>
        public bool HasSubBasicSettingVMCol
        {
            get
            {
                return subBasicSettingCol != null && subBasicSettingCol.Count > 0;
            }
        }

        public ICommand ShowPageInfoRecationCommand
        {
            get
            {
                if (showPageInfoRecationCommand == null)
                {
                    // Only sets IsPageInfoReactionOpen to true; closing needs a write of false
                    // through the property.
                    showPageInfoRecationCommand = new RelayCommand(p => { IsPageInfoReactionOpen = true; }
                );
                }

                return showPageInfoRecationCommand;

            }
        }
        public bool IsPageInfoReactionOpen
        {
            get => isPageInfoReactionOpen;
            set => SetProperty(ref isPageInfoReactionOpen, value);
        }
    }
}
