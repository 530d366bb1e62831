/*
 * View model for a dialog that edits a set of FusionChannels, with or without a base sample time.
 * The channels-only constructor leaves the sample-time settings off. The second constructor stores
 * a sample time and turns them on. CanFinish is recomputed only when BaseSampleTime changes. The
 * UseSampleTimeAndClose command marks the dialog finished and raises the internal Exit event,
 * which the owner in this assembly can use to close it.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Model;

    public class EditChannelStretchVM : ColorViewModelBase
    {
        private ICommand _UseSampleTimeAndClose;
        private uint _BaseSampleTime;
        private ObservableCollection<FusionChannel> _FusionChannels;
        private bool _CanFinish;
        private bool _Finished;
        private bool _UseSampleTimeSettings;

        public EditChannelStretchVM(IEnumerable<FusionChannel> fusionChannels)
        {
            this.FusionChannels = new ObservableCollection<FusionChannel>(fusionChannels);
            // The field already starts false, so this assignment raises no notification.
            this.UseSampleTimeSettings = false;
        }

        public EditChannelStretchVM(IEnumerable<FusionChannel> fusionChannels, uint sampleTime)
            : this(fusionChannels)
        {
            // A sample time of 0 equals the field's default, so the setter skips
            // OnBaseSampleTimeChanged and CanFinish stays false.
            this.BaseSampleTime = sampleTime;
            this.UseSampleTimeSettings = true;
        }

        public ICommand UseSampleTimeAndClose
        {
            get
            {
                // The command is created on first read, and the same instance is returned
                // afterwards.
                if (_UseSampleTimeAndClose == null)
                {
                    _UseSampleTimeAndClose = new RelayCommand(OnUseSampleTimeAndClose);
                }
                return _UseSampleTimeAndClose;
            }
        }

        private void OnUseSampleTimeAndClose(object args)
        {
            // Finished is set before Exit is raised, so handlers already see it as true.
            this.Finished = true;
            Exit?.Invoke(this, EventArgs.Empty);
        }

        internal event EventHandler Exit;

        public uint BaseSampleTime
        {
            get { return _BaseSampleTime; }
            set
            {
                if (_BaseSampleTime != value)
                {
                    _BaseSampleTime = value;
                    OnBaseSampleTimeChanged();
                }
            }
        }

        private void OnBaseSampleTimeChanged()
        {
            base.RaisePropertyChanged(nameof(this.BaseSampleTime));
            // CanFinish needs a positive sample time and a positive IndexSpacing on every channel.
            // For example, 10000 with spacings 1.0 and 0.0 gives false. An empty channel list
            // passes All, so any positive time gives true. Later changes to the channels or their
            // spacing do not recompute this.
            this.CanFinish = this.BaseSampleTime > 0 && this.FusionChannels.All(x => x.IndexSpacing > 0.0d);
        }

        public ObservableCollection<FusionChannel> FusionChannels
        {
            get { return _FusionChannels; }
            set
            {
                if (_FusionChannels != value)
                {
                    _FusionChannels = value;
                    OnFusionChannelsChanged();
                }
            }
        }

        private void OnFusionChannelsChanged()
        {
            base.RaisePropertyChanged(nameof(this.FusionChannels));
        }

        public bool CanFinish
        {
            get { return _CanFinish; }
            set
            {
                if (_CanFinish != value)
                {
                    _CanFinish = value;
                    OnCanFinishChanged();
                }
            }
        }

        private void OnCanFinishChanged()
        {
            base.RaisePropertyChanged(nameof(this.CanFinish));
        }

        public bool Finished
        {
            get { return _Finished; }
            // Only the command sets this, through the private setter.
            private set
            {
                if (_Finished != value)
                {
                    _Finished = value;
                    OnFinishedChanged();
                }
            }
        }

        private void OnFinishedChanged()
        {
            base.RaisePropertyChanged(nameof(this.Finished));
        }

        public bool UseSampleTimeSettings
        {
            get { return _UseSampleTimeSettings; }
            set
            {
                if (_UseSampleTimeSettings != value)
                {
                    _UseSampleTimeSettings = value;
                    OnUseSampleTimeSettingsChanged();
                }
            }
        }

        private void OnUseSampleTimeSettingsChanged()
        {
            base.RaisePropertyChanged(nameof(this.UseSampleTimeSettings));
        }
    }
}
