/*
 * Defines the abstract base view model for one layer entry in the layer control. Each entry links
 * a related project member and keeps an observable list of sub-setting view models. It exposes
 * bindable state for expansion, short information text and three button pairs (visibility flag and
 * value for full graph, echo and eye), plus context-menu visibility and move/remove availability.
 * Derived classes supply RefreshButtonVisibilities and _RefreshShortInformation and may override
 * the RelatedMember hooks and the move handlers. The layer's license state is copied to
 * sub-settings when they are added and when it changes, and removal and echo changes go out
 * through internal events.
 */
namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.LayerControlModels;
    using TwinCAT.Measurement.Scope.API.Model;

    /// <seealso cref="VSToolWindowModelBase" />
    public abstract class SingleLayerVM : VSToolWindowModelBase
    {
        /// <summary>
        /// Protected so derived layers can reach the project; Dispose sets it to null.
        /// </summary>
        protected ScopeProjectBase scopeProject;
        private MeasurementMemberContainerBase _RelatedMember;
        private bool _IsExpanded;
        private ObservableCollection<VSToolWindowModelBase> _UsedSubSettings;
        private string _LayerShortInformation;
                
        /// <summary>
        /// Each button has a visibility flag and a value flag; the constructor makes all three
        /// buttons visible.
        /// </summary>
        private bool _FullGraph_BtnVisible;
        private bool _FullGraph_Value;       
        private bool _Echo_BtnVisible;
        private bool _Echo_Value;       
        private bool _Eye_BtnVisible;
        private bool _Eye_Value;        
        

        
        private bool _VisibleCM;
        private bool _CanMoveUp;
        private bool _CanMoveDown;
        private bool _CanRemoveLayer;
        private ICommand _MoveUp;
        private ICommand _MoveDown;
        private ICommand _RemoveLayer;


        /// <summary>
        /// Called from this base constructor before the derived constructor body runs, and before
        /// scopeProject, UsedSubSettings and RelatedMember are set, so overrides cannot rely on
        /// those.
        /// </summary>
        protected abstract void RefreshButtonVisibilities();

        /// <summary>
        /// Derived classes compute LayerShortInformation here; ShortInfoPropertyChanged forwards
        /// events to it.
        /// </summary>
        protected abstract void _RefreshShortInformation();

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleLayerVM"/> class.
        /// </summary>
        /// <param name="relatedMember">The related member.</param>
        /// <param name="scopeProject">The scope project.</param>
        public SingleLayerVM(MeasurementMemberContainerBase relatedMember, ScopeProjectBase scopeProject)
        {

            // All three buttons are made visible first so that RefreshButtonVisibilities can hide
            // the ones a layer does not use.
            this.Echo_BtnVisible = true;
            this.Eye_BtnVisible = true;           
            this.FullGraph_BtnVisible = true;

            this.RefreshButtonVisibilities();
            this.scopeProject = scopeProject;
            // UsedSubSettings is created before RelatedMember is assigned, so code run from the
            // RelatedMember setter already finds the collection and AddSubSetting works there.
            this.UsedSubSettings = new ObservableCollection<VSToolWindowModelBase>();
            // Assigning through the property runs OnRelatedMemberChanged; because the field is
            // still null, OnBeforeRelatedMemberChanged is skipped on this first assignment.
            this.RelatedMember = relatedMember;
        }

        /// <summary>
        /// Gets or sets the related member.
        /// </summary>
        /// <value>
        /// The related member.
        /// </value>
        public MeasurementMemberContainerBase RelatedMember
        {
            get
            {
                return this._RelatedMember;
            }
            set
            {
                // The before-hook runs only when a previous member exists, and while that member
                // is still in the field, so overrides can unhook from it before it is replaced.
                if (this._RelatedMember != value)
                {
                    if (this._RelatedMember != null)
                    {
                        this.OnBeforeRelatedMemberChanged();
                    }
                    this._RelatedMember = value;
                    this.OnRelatedMemberChanged();
                }

            }
        }
        /// <summary>
        /// Called when [before related member changed].
        /// </summary>
        protected virtual void OnBeforeRelatedMemberChanged()
        {
        }

        /// <summary>
        /// Called when [related member changed].
        /// </summary>
        protected virtual void OnRelatedMemberChanged()
        {
            this.RaisePropertyChanged(nameof(RelatedMember));
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpanded
        {
            get
            {
                return this._IsExpanded;
            }
            set
            {
                if (this._IsExpanded != value)
                {
                    this._IsExpanded = value;
                    this.OnIsExpandedChanged();
                }

            }
        }

        /// <summary>
        /// Called when [is expanded changed].
        /// </summary>
        protected virtual void OnIsExpandedChanged()
        {
            this.RaisePropertyChanged(nameof(IsExpanded));
        }

        /// <summary>
        /// Gets or sets the used sub settings.
        /// </summary>
        /// <value>
        /// The used sub settings.
        /// </value>
        public ObservableCollection<VSToolWindowModelBase> UsedSubSettings
        {
            get
            {
                return this._UsedSubSettings;
            }
            set
            {
                if (this._UsedSubSettings != value)
                {
                    this._UsedSubSettings = value;
                    this.OnUsedSubSettingsChanged();
                }

            }
        }

        private void OnUsedSubSettingsChanged()
        {
            this.RaisePropertyChanged(nameof(UsedSubSettings));
        }

        /// <summary>
        /// Gets or sets the layer short information.
        /// </summary>
        /// <value>
        /// The layer short information.
        /// </value>
        public string LayerShortInformation
        {
            get
            {
                return this._LayerShortInformation;
            }
            set
            {
                if (this._LayerShortInformation != value)
                {
                    this._LayerShortInformation = value;
                    this.OnLayerShortInformationChanged();
                }

            }
        }

        private void OnLayerShortInformationChanged()
        {
            this.RaisePropertyChanged(nameof(LayerShortInformation));
        }

        /// <summary>
        /// Raised by OnRemoveLayer so the owner can take this layer out; this class removes nothing
        /// itself.
        /// </summary>
        internal event EventHandler Remove;

        /// <summary>
        /// Raised after the Echo_Value property notification, once for each actual change of
        /// Echo_Value.
        /// </summary>
        internal event EventHandler EchoSettingChanged;

        /// <summary>
        /// Gets or sets a value indicating whether [full graph button visible].
        /// </summary>
        /// <value>
        /// <c>true</c> if [full graph button visible]; otherwise, <c>false</c>.
        /// </value>
        public bool FullGraph_BtnVisible
        {
            get
            {
                return this._FullGraph_BtnVisible;
            }
            set
            {
                if (this._FullGraph_BtnVisible != value)
                {
                    this._FullGraph_BtnVisible = value;
                    this.OnFullGraph_BtnVisibleChanged();
                }

            }
        }

        protected virtual void OnFullGraph_BtnVisibleChanged()
        {
            this.RaisePropertyChanged(nameof(FullGraph_BtnVisible));
        }

        public bool FullGraph_Value
        {
            get
            {
                return this._FullGraph_Value;
            }
            set
            {
                if (this._FullGraph_Value != value)
                {
                    this._FullGraph_Value = value;
                    this.OnFullGraph_ValueChanged();
                }

            }
        }

        protected virtual void OnFullGraph_ValueChanged()
        {
            this.RaisePropertyChanged(nameof(FullGraph_Value));
        }

        public bool Echo_BtnVisible
        {
            get
            {
                return this._Echo_BtnVisible;
            }
            set
            {
                if (this._Echo_BtnVisible != value)
                {
                    this._Echo_BtnVisible = value;
                    this.OnEcho_BtnVisibleChanged();
                }

            }
        }

        protected virtual void OnEcho_BtnVisibleChanged()
        {
            this.RaisePropertyChanged(nameof(Echo_BtnVisible));
        }

        public bool Echo_Value
        {
            get
            {
                return this._Echo_Value;
            }
            set
            {
                if (this._Echo_Value != value)
                {
                    this._Echo_Value = value;
                    this.OnEcho_ValueChanged();
                }

            }
        }

        /// <summary>
        /// Example: setting Echo_Value from false to true raises PropertyChanged and then
        /// EchoSettingChanged. Setting it to true again raises neither, because the setter compares
        /// first.
        /// </summary>
        protected virtual void OnEcho_ValueChanged()
        {
            this.RaisePropertyChanged(nameof(Echo_Value));
            this.EchoSettingChanged?.Invoke(
                this,
                EventArgs.Empty);
        }

        public bool Eye_BtnVisible
        {
            get
            {
                return this._Eye_BtnVisible;
            }
            set
            {
                if (this._Eye_BtnVisible != value)
                {
                    this._Eye_BtnVisible = value;
                    this.OnEye_BtnVisibleChanged();
                }

            }
        }

        protected virtual void OnEye_BtnVisibleChanged()
        {
            this.RaisePropertyChanged(nameof(Eye_BtnVisible));
        }

        public bool Eye_Value
        {
            get
            {
                return this._Eye_Value;
            }
            set
            {
                if (this._Eye_Value != value)
                {
                    this._Eye_Value = value;
                    this.OnEye_ValueChanged();
                }

            }
        }

        protected virtual void OnEye_ValueChanged()
        {
            this.RaisePropertyChanged(nameof(Eye_Value));
        }

        /// <summary>
        /// Gets the sub member.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerable<VSToolWindowModelBase> GetSubMember()
        {
            // The null check covers calls made before the constructor has created UsedSubSettings.
            if (this.UsedSubSettings != null)
            {
                foreach (var item in this.UsedSubSettings)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The base class's disposed flag makes a second call skip the cleanup, while
            // base.Dispose is still called each time.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Each sub-setting is disposed before the list is cleared. RelatedMember is
                    // then set to null through its setter, so OnBeforeRelatedMemberChanged runs
                    // for the old member and the change is notified.
                    foreach (var item in this.UsedSubSettings)
                    {
                        item.Dispose();
                    }
                    this.UsedSubSettings.Clear();
                    this.RelatedMember = null;
                    this.scopeProject = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Has an event-handler signature so derived classes can subscribe it to member events and
        /// recompute the short information whenever they fire.
        /// </summary>
        protected void ShortInfoPropertyChanged(object sender, EventArgs e)
        {
            _RefreshShortInformation();
        }

        /// <summary>
        /// After the base handling, pushes the new license state down to every current sub-setting.
        /// </summary>
        protected override void OnLayerControlLicenseStateChanged()
        {
            base.OnLayerControlLicenseStateChanged();
            if (this.UsedSubSettings != null)
            {
                foreach (var item in this.UsedSubSettings)
                {
                    item.LayerControlLicenseState = this.LayerControlLicenseState;
                }
            }
        }

        /// <summary>
        /// Use this and InsertSubSetting rather than adding to UsedSubSettings directly, so each
        /// new sub-setting starts with the layer's current license state.
        /// </summary>
        protected void AddSubSetting(VSToolWindowModelBase subSetting)
        {
            subSetting.LayerControlLicenseState = this.LayerControlLicenseState;
            this.UsedSubSettings.Add(subSetting);
        }

        /// <summary>
        /// The index follows ObservableCollection.Insert: 0 to Count, with any other value throwing
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected void InsertSubSetting(int index, VSToolWindowModelBase subSetting)
        {
            subSetting.LayerControlLicenseState = this.LayerControlLicenseState;
            this.UsedSubSettings.Insert(index, subSetting);
        }

        /// <summary>
        /// VisibleCM, CanMoveUp, CanMoveDown and CanRemoveLayer are plain notifying flags set from
        /// outside; the commands below are created without reading them.
        /// </summary>
        public bool VisibleCM
        {
            get
            {
                return this._VisibleCM;
            }
            set
            {
                if (this._VisibleCM != value)
                {
                    this._VisibleCM = value;
                    this.OnVisibleCMChanged();
                }

            }
        }

        private void OnVisibleCMChanged()
        {
            this.RaisePropertyChanged(nameof(VisibleCM));
        }

        public bool CanMoveUp
        {
            get
            {
                return this._CanMoveUp;
            }
            set
            {
                if (this._CanMoveUp != value)
                {
                    this._CanMoveUp = value;
                    this.OnCanMoveUpChanged();
                }

            }
        }

        private void OnCanMoveUpChanged()
        {
            this.RaisePropertyChanged(nameof(CanMoveUp));
        }

        public bool CanMoveDown
        {
            get
            {
                return this._CanMoveDown;
            }
            set
            {
                if (this._CanMoveDown != value)
                {
                    this._CanMoveDown = value;
                    this.OnCanMoveDownChanged();
                }

            }
        }

        private void OnCanMoveDownChanged()
        {
            this.RaisePropertyChanged(nameof(CanMoveDown));
        }

        public bool CanRemoveLayer
        {
            get
            {
                return this._CanRemoveLayer;
            }
            set
            {
                if (this._CanRemoveLayer != value)
                {
                    this._CanRemoveLayer = value;
                    this.OnCanRemoveLayerChanged();
                }

            }
        }

        private void OnCanRemoveLayerChanged()
        {
            this.RaisePropertyChanged(nameof(CanRemoveLayer));
        }

        public ICommand MoveUp
        {
            get
            {
                // The command is created on first read and reused afterwards, so every binding
                // gets the same instance.
                if (_MoveUp == null)
                {
                    _MoveUp = new RelayCommand(OnMoveUp);
                }
                return _MoveUp;
            }
        }

        /// <summary>
        /// Empty by default; a derived layer overrides this to perform the move, and MoveDown works
        /// the same way.
        /// </summary>
        protected virtual void OnMoveUp(object args)
        {
        }

        public ICommand MoveDown
        {
            get
            {
                if (_MoveDown == null)
                {
                    _MoveDown = new RelayCommand(OnMoveDown);
                }
                return _MoveDown;
            }
        }

        protected virtual void OnMoveDown(object args)
        {
        }

        public ICommand RemoveLayer
        {
            get
            {
                if (_RemoveLayer == null)
                {
                    _RemoveLayer = new RelayCommand(OnRemoveLayer);
                }
                return _RemoveLayer;
            }
        }

        /// <summary>
        /// The default removal only raises Remove, so with no subscriber nothing happens.
        /// </summary>
        protected virtual void OnRemoveLayer(object args)
        {
            Remove?.Invoke(this, EventArgs.Empty);
        }
    }
}
