/*
 * View models for the brake resistor settings of a drive. The base class builds its parameter
 * editors in its own collector during Init, and only when both drive data and drive logic exist.
 * RefreshView and Download go through that collector, and Download then refreshes the parent. The
 * internal-resistor subclass adds the online resistance and power parameters. It derives IsInUse
 * from the set value of the internal resistor mode, writes on/off changes back through TcLogic,
 * and builds a summary string while the drive is online. It refreshes itself whenever the online
 * flag of the drive status changes.
 */
using CalreTra.TcDriveManagerLib;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Text;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class BrakeResistorSettingBaseViewModel : DeviceBasicSettingBaseViewModel
    {
        /// <summary>
        /// Set only in Init, and only when DrvData and DrvLogic are both non-null; subclasses read
        /// it through the protected getter.
        /// </summary>
        private BleederConnectionType bleederConnctionType;

        public BrakeResistorSettingBaseViewModel() : this(null) { }

        /// <summary>
        /// Each instance owns its collector, so RefreshView and Download only touch the parameters
        /// added in InitEditors.
        /// </summary>
        private DMParaViewModelExCollector paraViewExColl = new DMParaViewModelExCollector();

        public BrakeResistorSettingBaseViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
        }

		public DMParaViewModelExCollector ParaViewExColl { get { return this.paraViewExColl; } }

		public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);

            if (DrvData != null)
            {
                // DrvLogic is only used after the null check below.
                if (DrvLogic != null)
                {
                    bleederConnctionType = DrvLogic.GetBleederConnectionType(DrvData);

                    // Editors are added before the collector is initialised with this view model.
                    // If DrvData or DrvLogic is null, neither step runs and every parameter
                    // property stays null.
                    InitEditors();
                    ParaViewExColl.Init(this);
                }
            }
        }

        protected BleederConnectionType BleederConnctionType
        {
            get { return bleederConnctionType; }
        }

        #region Para

        public ParaViewModelEx IntBRMode { get; private set; }
        public ParaViewModelEx ExtBRMode { get; private set; }
        public ParaViewModelEx ExtBrThresholdOvervoltage { get; private set; }

        /// <summary>
        /// Virtual so a subclass can append parameters; the internal subclass calls this first, so
        /// these three entries precede its own. All of them are created with a null offset.
        /// </summary>
        protected virtual void InitEditors()
        {
            string paraName;

            paraName = "InternalBrakeResistorMode";
            ParaViewExColl.AddParaViewModelEx(
                IntBRMode = new ParaViewModelEx(paraName, null)
            );

            paraName = "ExternalBrakeResistorMode";
            ParaViewExColl.AddParaViewModelEx(
                ExtBRMode = new ParaViewModelEx(paraName, null)
            );

            paraName = "ExternalBrakeThresholdOvervoltage";
            ParaViewExColl.AddParaViewModelEx(
                ExtBrThresholdOvervoltage = new ParaViewModelEx(paraName, null)
            );
        }
        #endregion

        /// <summary>
        /// Returns false without refreshing when the refresh can be ignored or there is no drive
        /// logic. Otherwise the base refresh and then the collector refresh are awaited in that
        /// order.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // refresh data asynchronously
            if (CanIgnoreRefreshView() || (DrvLogic == null))
            {
                return false;
            }

            await base.RefreshView(eRequestMode);

            await paraViewExColl.RefreshView(eRequestMode, false);
            return true;
        }

        /// <summary>
        /// Any exception from the download or the parent refresh is swallowed and reported as
        /// false. True means the download finished and, if there is a parent, the parent was
        /// refreshed.
        /// </summary>
        public override async Task<bool> Download()
        {
            try
            {
                if (CanIgnoreRefreshView() || (DrvLogic == null))
                {
                    return false;
                }

                await paraViewExColl.Download(false);
                if (ParentVM != null)
                {
                    await ParentVM.RefreshView();
                }
                return true;
            }
            catch
            {
            }
            return false;
        }
    }

    public class InternalBrakeResistorSettingViewModel : BrakeResistorSettingBaseViewModel
    {
        public InternalBrakeResistorSettingViewModel() : this(null) { }

        public InternalBrakeResistorSettingViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            // Select and Reset are hidden and the in-use control is shown. This entry is always
            // active.
            SelectVisibility = System.Windows.Visibility.Hidden;
            ResetVisibility = System.Windows.Visibility.Hidden;
            IsInUseVisibility = System.Windows.Visibility.Visible;

            IsActive = true;
            Name = Culture.Strings.Internal_brake_resistor;
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            // refresh data asynchronously
            if (CanIgnoreRefreshView() || (DrvLogic == null))
            {
                return false;
            }

            // first check online status to show and hide details
            this.HasDetails = (DrvData as CalreTra.TcDriveManagerLib.TcDMDriveBase)?.Status != null ? (DrvData as CalreTra.TcDriveManagerLib.TcDMDriveBase).Status.IsDriveOnline : false;

            // This runs the base-class refresh, which refreshes the parameter collector.
            await base.RefreshView(eRequestMode);

            if ((this.TcLogic != null))
            {
                // True only once Init has created the editors. IsInUse is then read from the set
                // value, not the actual value, of the internal resistor mode.
                this.IsInUseEnabled = ((this.IntBRMode != null));

                if (this.IsInUseEnabled)
                {
                    bool result = await this.TcLogic.CheckIfInternalBrakeResistorOn(DrvTree, this.IntBRMode.ParaData, WhichValue.SetValue);
                    this.IsInUse = result;
                }

                StringBuilder sbSummary = new StringBuilder();
                // If DrvData is not a TcDMDriveBase or has no status, the drive is treated as
                // offline.
                if ((DrvData as CalreTra.TcDriveManagerLib.TcDMDriveBase)?.Status?.IsDriveOnline == true)
                {
                    // With both values and units present, the summary reads like "R: 100 Ohm Pn:
                    // 50 W". A part is dropped when its value or unit is null. The power part has
                    // a leading space, so it starts the string with a space when it stands alone.
                    if ((this.InternalResistance?.ActValue != null))
                    {
                        if ((this.InternalResistance?.UnitOnline != null))
                        {
                            sbSummary.AppendFormat("R: {0} {1}", InternalResistance.ActValue, InternalResistance.UnitOnline);
                        }
                    }
                    if ((this.InternalPower?.ActValue != null))
                    {
                        if ((this.InternalPower?.UnitOnline != null))
                        {
                            sbSummary.AppendFormat(" Pn: {0} {1}", this.InternalPower.ActValue, this.InternalPower.UnitOnline);
                        }
                    }
                }
                else
                {
                    // When offline, details are collapsed and Summary becomes an empty string. The
                    // online branch does not set DetailsVisibility here.
                    this.DetailsVisibility = Visibility.Collapsed;
                }

                this.Summary = sbSummary.ToString();
            }

            return true;
        }

        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (tcDMDriveStatus != null)
            {
                // Only changes of IsDriveOnline trigger a refresh; other status properties and a
                // null status are ignored.
                if (statusProp == "IsDriveOnline")
                {
                    await RefreshView();
                }
            }
        }

        #region Para

        public ParaViewModelEx InternalResistance { get; private set; }
        public ParaViewModelEx InternalPower { get; private set; }

        protected override void InitEditors()
        {
            base.InitEditors();

            string paraName;

            paraName = "InternalBrakeResistor_Resistance_Online";
            // The border thickness of 0 and horizontal alignment apply only to these two read-out
            // entries.
            ParaViewExColl.AddParaViewModelEx(
                InternalResistance = new ParaViewModelEx(paraName, null) { DisplayName = Culture.Strings.Resistance, Alignment = Orientation.Horizontal, DisplayValueBorderThickness = 0 }
            );

            paraName = "InternalBrakeResistor_MaxPower_Online";
            ParaViewExColl.AddParaViewModelEx(
                InternalPower = new ParaViewModelEx(paraName, null) { DisplayName = Culture.Strings.Continous_power, Alignment = Orientation.Horizontal, DisplayValueBorderThickness = 0 }
            );
        }

        #endregion Para

        #region IsInUse

        protected override async Task SetIsInUse()
        {
            try
            {
                // Nothing happens without TcLogic or IntBRMode. After the on/off write, the parent
                // is refreshed so it reflects the new state. Exceptions are swallowed.
                if (TcLogic != null && IntBRMode != null)
                {
                    TcLogic.SetInternalBrakeResistorOnOff(DrvTree, IntBRMode.ParaData, IsInUse);

                    if (ParentVM != null)
                    {
                        await ParentVM.RefreshView(TcDMRefreshMode.Normal);
                    }
                }
            }
            catch
            { }
        }
        #endregion
    }
}
