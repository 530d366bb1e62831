/*
 * Backs the editing of one inverter channel's configured current inside a parent current-setting
 * view. Init binds the view model to a channel node, takes the number culture from TcLogic and
 * creates one parameter editor whose parameter depends on the parent's setting type. Edits reach
 * the drive by two routes: text typed into that editor, or a dragged width sent through
 * SetChnCurrentWidthCommand and converted to amps in proportion to the parent's sum limit. Both
 * routes accept only values from 0 to ChnConfigurableCurrentLimit and then ask the parent to
 * refresh. RefreshEditors reloads the editor and copies its value into ConfiguredChnCurrent.
 */
#region using
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
#endregion

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ChannelCurrentSettingViewModel : DMBaseViewModel
    {
        #region Variables
        /// <summary>
        /// The same parent that is passed to the base, used for SettingType, the sum-limit values
        /// and RefreshView. It stays null with the parameterless constructor, and InitEditors, the
        /// edit handler and SetChnCurrentWidth dereference it when they do work.
        /// </summary>
        private CurrentSettingViewModel currentSettingVM;
        private bool isChnCurrentVisible=false;
        private GridLength chnCurrentWidth;
        private double maxChnCurrentWidth = 0;
        private ICommand setChnCurrentWidthCommand;
        #endregion

        #region Ctor
        public ChannelCurrentSettingViewModel() : this(null) { }
        public ChannelCurrentSettingViewModel(CurrentSettingViewModel parentVM) : base(parentVM)
        {
            currentSettingVM = parentVM;
            IsActive = true;
        }
        #endregion

        /// <summary>
        /// Set only by Init, and only when the tree node is an inverter channel; while it is null,
        /// SetChnCurrentWidth does nothing.
        /// </summary>
        internal DMInverterChannelType DrvChannel { get; private set; }

        #region Properties
        public bool IsChnCurrentVisible
        {
            get { return isChnCurrentVisible; }
            set { SetProperty(ref isChnCurrentVisible, value); }
        }
        public GridLength ChnCurrentWidth
        {
            get { return chnCurrentWidth; }
            set { SetProperty(ref chnCurrentWidth, value); }
        }
        public double MaxChnCurrentWidth
        {
            get { return maxChnCurrentWidth; }
            set { SetProperty(ref maxChnCurrentWidth, value); }
        }
        /// <summary>
        /// Created on first read and cached. It can execute only when the parameter is a boxed
        /// double, which the execute lambda then casts; the channel id passed on is always 0.
        /// </summary>
        public ICommand SetChnCurrentWidthCommand
        {
            get
            {
                if (setChnCurrentWidthCommand == null)
                {
                    setChnCurrentWidthCommand = new RelayCommand(
                        async p => { await SetChnCurrentWidth(0, (double)p); },
                        p => p is double
                    );
                }
                return setChnCurrentWidthCommand;
            }
        }
        #endregion

        #region ParaEditors
        /// <summary>
        /// Formats the ...Text properties. It is InvariantCulture until Init replaces it with
        /// TcLogic's culture, so values set before Init use a period as the decimal separator.
        /// </summary>
        private CultureInfo culture = CultureInfo.InvariantCulture;
        /// <summary>
        /// Holds the editors created in InitEditors so that Init and RefreshEditors can initialize
        /// and refresh them together.
        /// </summary>
        private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();

        #region configured ChannenCurrent/MotorMorF
        private double configuredChnCurrent;
        public double ConfiguredChnCurrent
        {
            get { return configuredChnCurrent; }
            set { SetProperty(ref configuredChnCurrent, value); }
        }
        public ParaViewModelEx ConfiguredChnCurrentVM { get; private set; }
        #endregion
        #region ChannelCurrent(CurrentLimitings)
        private double chnCurrentLimit;
        public double ChnCurrentLimit
        {
            get { return chnCurrentLimit; }
            set
            {
                // The text is rebuilt only when the value actually changes; for example, 12.5
                // gives "12.5A" under the invariant culture.
                if (SetProperty(ref chnCurrentLimit, value))
                {
                    ChnCurrentLimitText = value.ToString(culture) + "A";
                }
            }
        }
        private string chnCurrentLimitText;
        public string ChnCurrentLimitText
        {
            get { return chnCurrentLimitText; }
            set { SetProperty(ref chnCurrentLimitText, value); }
        }
        private double chnConfigurableCurrentLimit;
        public double ChnConfigurableCurrentLimit
        {
            get { return chnConfigurableCurrentLimit; }
            set
            {
                if (SetProperty(ref chnConfigurableCurrentLimit, value))
                {
                    ChnConfigurableCurrentLimitText = value.ToString(culture) + "A";
                }
            }
        }
        private string chnConfigurableCurrentLimitText;
        public string ChnConfigurableCurrentLimitText
        {
            get { return chnConfigurableCurrentLimitText; }
            set { SetProperty(ref chnConfigurableCurrentLimitText, value); }
        }
        private double chnMotorCurrent;
        public double ChnMotorCurrent
        {
            get { return chnMotorCurrent; }
            set
            {
                if (SetProperty(ref chnMotorCurrent, value))
                {
                    ChnMotorCurrentText = value.ToString(culture) + "A";
                }
            }
        }
        private string chnMotorCurrentText;
        public string ChnMotorCurrentText
        {
            get { return chnMotorCurrentText; }
            set { SetProperty(ref chnMotorCurrentText, value); }
        }
        private double configuredChnMotorMorF;
        public double ConfiguredChnMotorMorF
        {
            get { return configuredChnMotorMorF; }
            set { SetProperty(ref configuredChnMotorMorF, value); }
        }
        private string configuredChnMotorMorFText;
        public string ConfiguredChnMotorMorFText
        {
            get { return configuredChnMotorMorFText; }
            set { SetProperty(ref configuredChnMotorMorFText, value); }
        }
        #endregion

        #endregion

        /// <summary>
        /// Chooses the edited parameter from the parent's setting type. Ipeak edits
        /// ConfiguredChannelRatedCurrent and In edits ConfiguredChannelPeakCurrent. Any other type
        /// leaves ConfiguredChnCurrentVM null, so no editor is registered or watched.
        /// </summary>
        private void InitEditors()
        {
            int? nChId = null;
            if(DrvChannel!=null) nChId = DrvChannel.ChnId;

            if (currentSettingVM.SettingType == CurrentSettingType.Ipeak)
            {
                ConfiguredChnCurrentVM = new ParaViewModelEx("ConfiguredChannelRatedCurrent", nChId);
                ConfiguredChnCurrentVM.DisplayNameVisibility = System.Windows.Visibility.Collapsed;
            }
            else if (currentSettingVM.SettingType == CurrentSettingType.In)
            {
                ConfiguredChnCurrentVM = new ParaViewModelEx("ConfiguredChannelPeakCurrent", nChId);
                ConfiguredChnCurrentVM.DisplayNameVisibility = System.Windows.Visibility.Collapsed;
            }
            if (ConfiguredChnCurrentVM != null)
            {
                paraViewExColl.AddParaViewModelEx(ConfiguredChnCurrentVM);
                // This subscription is what routes user entries to
                // ConfiguredChnCurrentVM_PropertyChanged.
                ConfiguredChnCurrentVM.PropertyChanged += ConfiguredChnCurrentVM_PropertyChanged;
            }
        }

        /// <summary>
        /// Runs on every property change of the editor but acts only on SetValue. A parsed value in
        /// range is added to the channel's startup list, and the CRC is refreshed only if
        /// CanRefreshCRC was true before the list changed. The parent view is refreshed whether or
        /// not the value was accepted.
        /// </summary>
        private async void ConfiguredChnCurrentVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is ParaViewModelEx)
            {
                ParaViewModelEx paraVM = sender as ParaViewModelEx;
                if (e.PropertyName == "SetValue")
                {
                    // Parsed with the editor's own culture, since SetValue is text formatted in
                    // that culture. Unparsable text is treated as out of range.
                    double dCurrentValue;
                    if (!double.TryParse((sender as ParaViewModelEx).SetValue, NumberStyles.Float | NumberStyles.AllowThousands, (sender as ParaViewModelEx).CurrentCulture, out dCurrentValue)) dCurrentValue = double.NaN;
                    // NaN fails both comparisons, so unparsable text is skipped. For example, with
                    // a configurable limit of 10, an entry of 10 passes, while 12 or -1 does not.
                    if (dCurrentValue >= 0 && dCurrentValue <= ChnConfigurableCurrentLimit)
                    {
                        bool bInvOn = false;
                        bInvOn = this.TcLogic.CanRefreshCRC();
                        if(DrvTree is DMInverterChannelType)
                        {
                            bool bDisable = (DrvTree as DMInverterChannelType).IsChnDisabled;
                        }
                        this.DrvLogic.AddToStartuplist(paraVM.ChannelId, this.TcLogic, ((sender as ParaViewModelEx).ParaData));
                        if(bInvOn) this.TcLogic.RefreshCRC();
                        // Raised by name so that anything bound to these editor properties reads
                        // them again after the value has been stored.
                        paraVM.RaisePropertyChanged("IsActSetValueNotSame");
                        paraVM.RaisePropertyChanged("ParaInfo");
                    }
                    await currentSettingVM.RefreshView(TcDMRefreshMode.Normal);
                }
            }
        }

        /// <summary>
        /// Order matters here: the culture is taken before any text is formatted, and DrvChannel
        /// must be set before InitEditors reads its ChnId and before paraViewExColl.Init sees the
        /// editor. For a node that is not an inverter channel, only the base init and the culture
        /// change happen.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            if (this.TcLogic != null)
            {
                culture = this.TcLogic.CurrentCulture;
            }
            if (idrvTree != null && idrvTree is DMInverterChannelType)
            {
                DrvChannel = idrvTree as DMInverterChannelType;
                Name = DriveLogic.GetInvChnText(DrvChannel.ChnId);
                InitEditors();
                this.paraViewExColl.Init(this);
            }
        }

        /// <summary>
        /// Turns a drag width into amps as SumCurrentLimit × newWidth / MaxChnSumCurrentWidth,
        /// rounded to three decimals. For example, with a sum of 20 A, a full width of 400 and
        /// newWidth 100, the limit is 5 A. Only motor block 0 is consulted, and nothing happens
        /// unless that block has a motor with a database type.
        /// </summary>
        protected virtual async Task SetChnCurrentWidth(int nChnId, double newWidth)
        {
            if (DrvChannel != null)
            {
                int nmotorId = 0;
                if (DrvChannel.Block?[nmotorId].Motor?.DatabaseType != null)
                {
                    double dCurrentLimit = Math.Round(currentSettingVM.SumCurrentLimit * (newWidth / currentSettingVM.MaxChnSumCurrentWidth), 3);
                    if (dCurrentLimit >= 0 && dCurrentLimit <= ChnConfigurableCurrentLimit)
                    {
                        MainSupplyType procLimitType = MainSupplyType.MST_Diode;
                        double dChargingPowerLimit = 0.0;

                        // Fills the supply type and the charging power limit by ref; the diode and
                        // 0.0 defaults above are what is passed on if the call does not overwrite
                        // them.
                        this.DrvLogic.GetPowerSupplySettings(DrvChannel, ref dChargingPowerLimit, ref procLimitType);

                        TcLogic.AdjustConfiguredPeakOrRatedChannelCurrent(DrvTree, nmotorId, procLimitType, new MDDouble(dChargingPowerLimit, new VoltageUnit()), currentSettingVM.SettingType, dCurrentLimit);
                    }
                    // The parent is refreshed even when the computed limit was out of range and
                    // nothing was adjusted.
                    await currentSettingVM.RefreshView(TcDMRefreshMode.Normal);
                }
            }
        }
        /// <summary>
        /// Refreshes all collected editors, then copies the editor's SetValue text into
        /// ConfiguredChnCurrent using the editor's culture. This requires an editor from
        /// InitEditors, and double.Parse throws on text that does not parse.
        /// </summary>
        internal async Task RefreshEditors()
        {
            await this.paraViewExColl?.RefreshView(TcDMRefreshMode.Normal);
            ConfiguredChnCurrent = double.Parse(ConfiguredChnCurrentVM.SetValue, ConfiguredChnCurrentVM.CurrentCulture);
        }
    }
}
