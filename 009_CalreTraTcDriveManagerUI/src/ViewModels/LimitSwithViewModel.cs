/*
 * View model for a positive or negative position limit switch on one digital input. On refresh it
 * picks the channel's limit switch model with the matching direction and builds page info from it
 * while the switch is assigned to this input. The NO/NC, reaction and selection setters change
 * that model and call OnSelectedChanged. That method writes the function through TcLogic and then
 * asks the owning I/O to propagate the change. Until a refresh finds a model, the getters report
 * false, Off or null and the setters leave everything unchanged.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using CalreTra.TcDriveManagerLib;
    using CalreTra.TcDriveManagerUI.Culture;

    public class LimitSwithViewModel : DigitalIOFuncBaseViewModel
    {
        private PositionLimitSwitchTypeDirection direction;
        private PositionLimitSwitchType model;

        public LimitSwithViewModel() : this(null, PositionLimitSwitchTypeDirection.Positive)
        {
        }

        public LimitSwithViewModel(DMBaseViewModel parentVM, PositionLimitSwitchTypeDirection direction) : base(parentVM)
        {
            // The display name depends only on the direction.
            this.Name = direction == PositionLimitSwitchTypeDirection.Positive ? Strings.Positive_limit_switch : Strings.Negative_limit_switch;
            this.direction = direction;
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            await base.RefreshView(eRequestMode);

            if (DrvChannel != null && DrvChannel.PositionLimitSwitch != null)
            {
                // Takes the first model with the matching direction. If there is none, model stays
                // null and the getters fall back to their defaults.
                this.model = DrvChannel.PositionLimitSwitch.FirstOrDefault(l => l.Direction == direction);
                if (this.model != null && DigIOVM != null)
                {
                    // IsSelected is recomputed from the model on every read, so raising its change
                    // lets bindings see assignments made by other inputs or channels.
                    RaisePropertyChanged("IsSelected");
                    if (IsSelected)
                    {
                        RaisePropertyChanged("IsNormallyOpen");
                        RaisePropertyChanged("IsNormallyClosed");

                        if (string.IsNullOrEmpty(ChnName))
                        {
                            PageInfo = this.model.GetInfo();
                        }
                        else
                        {
                            // Example: model info "X" with channel name "Y" gives "X@Y".
                            PageInfo = string.Format("{0}@{1}", this.model.GetInfo(), ChnName);
                        }
                    }
                    else
                    {
                        PageInfo = string.Empty;
                    }
                }
            }
            return await Task.FromResult(true);
        }

        public override IDigtalIOFunction Model { get { return model; } }

        public PositionLimitSwitchTypeDirection Direction
        {
            get { return direction; }
        }

        public bool IsNormallyOpen
        {
            get { return this.model != null && this.model.Configuration == PositionLimitSwitchTypeConfiguration.NormallyOpen; }
            set
            {
                // Setting the current state returns early. Setting false never changes the model,
                // so the configuration moves away only when the other option is set true.
                if ((this.model != null && this.model.Configuration == PositionLimitSwitchTypeConfiguration.NormallyOpen) == value)
                    return;
                if (value && this.model != null)
                {
                    this.model.Configuration = PositionLimitSwitchTypeConfiguration.NormallyOpen;
                    OnSelectedChanged();
                }
            }
        }

        public bool IsNormallyClosed
        {
            get { return this.model != null && this.model.Configuration == PositionLimitSwitchTypeConfiguration.NormallyClosed; }
            set
            {
                if ((this.model != null && this.model.Configuration == PositionLimitSwitchTypeConfiguration.NormallyClosed) == value)
                    return;
                if (value && this.model != null)
                {
                    this.model.Configuration = PositionLimitSwitchTypeConfiguration.NormallyClosed;
                    OnSelectedChanged();
                }
            }
        }

        public bool IsReactionConfigurable
        {
            get { return this.model != null && this.model.IsReactionConfigurable; }
        }

        public string Reaction
        {
            get
            {
                return this.model == null ? PositionLimitSwitchTypeReaction.Off.ToString() : this.model.Reaction.ToString();
            }
            set
            {
                if (this.model == null) return;
                PositionLimitSwitchTypeReaction rType;
                if (value == null)return;
                // If parsing fails, rType holds the enum's default value, and that value is
                // compared and stored.
                Enum.TryParse(value, out rType);
                if (this.model.Reaction == rType) return;
                this.model.Reaction = rType;
                // The new reaction is always kept in the model but is written to the drive only
                // while the switch is selected.
                if (IsSelected)
                    OnSelectedChanged();
                return;
            }
        }
        
        public List<string> SupportedReactions
        {
            // Returns enum names, the same form that Reaction returns and parses. It is null when
            // there is no model or no reaction list.
            get { return this.model == null || this.model.SupportedReactions == null ? null : this.model.SupportedReactions.Select(p => p.ToString()).ToList(); }
        }

        private bool isSelected;
        public override bool IsSelected
        {
            // The switch counts as selected when a model exists, its configuration is not
            // NoLimitSwitch, and its input number equals this I/O's Id. The cached field is
            // overwritten on each read, and the setter compares against it.
            get { isSelected = (this.model != null && this.model.Configuration != PositionLimitSwitchTypeConfiguration.NoLimitSwitch && this.model.InputNo == DigIOVM.Id); return isSelected; }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnSelectedChanged();
            }
        }

        /// <summary>
        /// Runs as async void, so the setters that call it return before ConfigChanged finishes.
        /// </summary>
        private async void OnSelectedChanged()
        {
            if (this.DigIOCollVM != null && this.DigIOVM != null && this.TcLogic != null && this.model != null)
            {
                // Selecting assigns the switch to this input and defaults it to normally closed if
                // it had no configuration. Deselecting clears it only when it is assigned to this
                // input, so a switch owned by another input stays untouched.
                if (isSelected)
                {
                    this.model.InputNo = this.DigIOVM.Id;
                    if (this.model.Configuration == PositionLimitSwitchTypeConfiguration.NoLimitSwitch)
                    {
                        this.model.Configuration = PositionLimitSwitchTypeConfiguration.NormallyClosed;
                    }
                    this.TcLogic.TrySetDigitalIOFunction(this.DrvChannel, this.model);
                }
                else if (this.model.InputNo == this.DigIOVM.Id)
                {
                    if (this.model.Configuration != PositionLimitSwitchTypeConfiguration.NoLimitSwitch)
                    {
                        this.model.Configuration = PositionLimitSwitchTypeConfiguration.NoLimitSwitch;
                    }
                    this.TcLogic.TrySetDigitalIOFunction(this.DrvChannel, this.model);
                }
                // Runs whenever the guard passes, even when deselecting a switch owned by another
                // input, where nothing was written.
                await this.DigIOVM.ConfigChanged();
            }
        }
    }
}
