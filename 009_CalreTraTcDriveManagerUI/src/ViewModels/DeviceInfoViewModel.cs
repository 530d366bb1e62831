/*
 * Shows read-only device identification as four label lists: hardware, software, safety and
 * dual-use. Init builds each list once from DrvData. RefreshLabels then lets TcLogic update the
 * device data from the offline parameter list and rewrites each label's DisplayValue by matching
 * its Name. The Name strings are the shared key between the Init methods and RefreshLabels, so a
 * label added under a new name needs a matching branch there. Full view refreshes and a change of
 * the IsDriveOnline status both rerun RefreshLabels.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DeviceInfoViewModel : DMBaseViewModel
    {
        #region Ctor
        public DeviceInfoViewModel() : this(null) { }
        /// <summary>
        /// The collections are created here so that bindings always see a list, even when DrvData
        /// is null and Init adds no labels.
        /// </summary>
        public DeviceInfoViewModel(DMBaseViewModel parentVM) : base(parentVM)
        {
            Name = Strings.Device_info;
            HardwareInfos = new ObservableCollection<DMLabelViewModel>();
            SoftwareInfos = new ObservableCollection<DMLabelViewModel>();
            SafetyInfos = new ObservableCollection<DMLabelViewModel>();
            DualUseInfos = new ObservableCollection<DMLabelViewModel>();
        }
        #endregion
        /// <summary>
        /// The label lists must be built before RefreshLabels runs, because it only updates labels
        /// that already exist. Each call appends a new set of labels to the collections.
        /// </summary>
        public override async void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);
            InitHardWareInfos();
            InitSoftWareInfos();
            InitSafetyInfos();
            InitDualUseInfos();

            await this.RefreshLabels();
        }
        /// <summary>
        /// Returns true only when the refresh actually ran. It is skipped when CanIgnoreRefreshView
        /// is true or no DrvLogic is set. Any exception from the base refresh or the label update
        /// is swallowed and reported as false.
        /// </summary>
        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            try
            {
                if (!CanIgnoreRefreshView() && DrvLogic != null)
                {
                    await base.RefreshView(eRequestMode);
                    await this.RefreshLabels();

                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Reacts only to the IsDriveOnline status property with a non-null status, and not while
        /// refreshes are being ignored.
        /// </summary>
        public override async Task OnDMDriveStatusChanged(TcDMDriveStatus tcDMDriveStatus, string statusProp)
        {
            if (CanIgnoreRefreshView())
            {
                return;
            }
            else if (tcDMDriveStatus != null && statusProp == "IsDriveOnline")
            {
                await RefreshView();
            }
        }
        /// <summary>
        /// Does nothing unless both DrvLogic and TcLogic are set. The device data is updated first,
        /// so the label loops below read any values that update changed.
        /// </summary>
        private async Task RefreshLabels()
        {
            if (DrvLogic != null && TcLogic != null)
            {
                List<ParaData> pDataList = TcLogic.GetOfflineParameterlist();
                HasSafetyInfo = TcLogic.IsSafetyInfoAvailable(DrvData, pDataList);

                if (await TcLogic.UpdateDeviceInfoWithPara(DrvTree, pDataList))
                {
                    // Notifies DrvLogic that this tree node's data changed, and only when the
                    // update reported a change.
                    DrvLogic.NotifyDataContentChanged(DrvTree);
                }

                foreach (DMLabelViewModel labelVM in SoftwareInfos)
                {
                    if (labelVM.Name == "FirmwareVersion")
                    {
                        labelVM.DisplayValue = DrvData.FirmwareVersion;
                    }
                    if (labelVM.Name == "ProductRevision")
                    {
                        labelVM.DisplayValue = DrvData.ProductRevision;
                    }
                }

                // HardwareInfos holds either a BTN label or a SerialNr label, chosen once in
                // InitHardWareInfos, so only one of those two branches ever matches here.
                foreach (DMLabelViewModel labelVM in HardwareInfos)
                {
                    if (labelVM.Name == "CatalogNo")
                    {
                        labelVM.DisplayValue = DrvData.CatalogNo;
                    }
                    if (labelVM.Name == "HardwareVersion")
                    {
                        labelVM.DisplayValue = DrvData.HardwareVersion;
                    }
                    if (labelVM.Name == "SerialNr")
                    {
                        labelVM.DisplayValue = DrvData.SerialNr;
                    }
                    if (labelVM.Name == "BTN")
                    {
                        labelVM.DisplayValue = DrvData.BTN;
                    }
                }
                // HasSafetyInfo has no notifying setter, so its change is raised explicitly here.
                RaisePropertyChanged("HasSafetyInfo");
                // When safety info is unavailable, the safety labels keep their previous values.
                if (HasSafetyInfo)
                {
                    foreach (DMLabelViewModel labelVM in SafetyInfos)
                    {
                        if (labelVM.Name == "SafetyDeviceName")
                        {
                            labelVM.DisplayValue = DrvData.SafetyDeviceName;
                        }
                        if (labelVM.Name == "SafetySoftwareVersion")
                        {
                            labelVM.DisplayValue = DrvData.SafetySoftwareVersion;
                        }
                    }
                }

                // This setter raises the change itself; the check below reads the backing field
                // that was just set.
                HasDualUseInfo = DrvData.HasDualUseInfo;
                if(hasDualUseInfo)
                {
                    foreach (DMLabelViewModel labelVM in DualUseInfos)
                    {
                        if(labelVM.Name == "OperatingFrequencyLimitation")
                        {
                            // Shown as Enabled or Disabled, the same wording used when the label
                            // was created.
                            labelVM.DisplayValue = DrvData.OperatingFrequencyLimitation?"Enabled": "Disabled";
                        }
                    }
                }
            }
        }
        private void InitSoftWareInfos()
        {
            if (DrvData != null)
            {
                SoftwareInfos.Add(new DMLabelViewModel() { Name = "FirmwareVersion", DisplayName = "Version:", DisplayValue = DrvData.FirmwareVersion });
                SoftwareInfos.Add(new DMLabelViewModel() { Name = "ProductRevision", DisplayName = "Product revision:", DisplayValue = DrvData.ProductRevision });
            }
        }
        /// <summary>
        /// The presence of a BIC parameter in the offline list decides whether the last hardware
        /// label shows the BTN or the serial number. Without DrvLogic or TcLogic, HasBICInfo keeps
        /// its current value, which starts as false and so gives the serial number label.
        /// </summary>
        private void InitHardWareInfos()
        {
            if (DrvData != null)
            {
                HardwareInfos.Add(new DMLabelViewModel() { Name = "CatalogNo", DisplayName = "Catalog No.:", DisplayValue = DrvData.CatalogNo });
                HardwareInfos.Add(new DMLabelViewModel() { Name = "HardwareVersion", DisplayName = "Version:", DisplayValue = DrvData.HardwareVersion });

                if (DrvLogic != null && TcLogic != null)
                {
                    List<ParaData> pDataList = TcLogic.GetOfflineParameterlist();
                    var pDataBIC = TcLogic.GetParamterPerDMPropName(DrvTree, pDataList, "BIC");
                    HasBICInfo = pDataBIC != null;
                }

                if(HasBICInfo)
                {
                    HardwareInfos.Add(new DMLabelViewModel() { Name = "BTN", DisplayName = "BTN:", DisplayValue = DrvData.BTN });
                }
                else
                {
                    HardwareInfos.Add(new DMLabelViewModel() { Name = "SerialNr", DisplayName = "Serial number:", DisplayValue = DrvData.SerialNr });
                }
            }
        }
        private void InitSafetyInfos()
        {
            if (DrvData != null)
            {
                SafetyInfos.Add(new DMLabelViewModel() { Name = "SafetyDeviceName", DisplayName = "Device name:", DisplayValue = DrvData.SafetyDeviceName });
                SafetyInfos.Add(new DMLabelViewModel() { Name = "SafetySoftwareVersion", DisplayName = "Software version:", DisplayValue = DrvData.SafetySoftwareVersion });
            }
        }
        private void InitDualUseInfos()
        {
            if (DrvData != null)
            {
                DualUseInfos.Add(new DMLabelViewModel() { Name = "OperatingFrequencyLimitation", DisplayName = "Operating frequency limitation of 599 Hz:", DisplayValue = DrvData.OperatingFrequencyLimitation ? "Enabled" : "Disabled" });
            }
        }

        /// <summary>
        /// Set only in InitHardWareInfos, with no change notification; RefreshLabels does not
        /// re-evaluate it.
        /// </summary>
        public bool HasBICInfo { get; private set; }

        public ObservableCollection<DMLabelViewModel> HardwareInfos { get; private set; }
        public ObservableCollection<DMLabelViewModel> SoftwareInfos { get; private set; }
        public bool HasSafetyInfo { get; private set; }
        public ObservableCollection<DMLabelViewModel> SafetyInfos { get; private set; }
        private bool hasDualUseInfo = false;
        public bool HasDualUseInfo { get { return hasDualUseInfo; } set { SetProperty(ref hasDualUseInfo,value); } }
        public ObservableCollection<DMLabelViewModel> DualUseInfos { get; private set; }
    }
}
