/*
 * Dialog view model that previews the presettings a probe unit operation option implies for one
 * drive channel, split into startup list items and process data items. The constructor reads the
 * offline parameter list once from TwinCATLogic and builds both lists. Each later change of
 * OperationOption writes the option into the ProbeUnitType and rebuilds both lists from fresh
 * presettings. StartuplistPresettingViewModel builds the startup list rows, while the process data
 * rows are built here, each as a PresettingItemViewModel over a new ParaViewModel for the channel.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ProbeUnitDetailConfirmViewModel : DMDialogVMBase
    {
        private TwinCATLogic TcLogic;
        private DMInverterChannelType DrvChannel;
        private ProbeUnitType ProbeUnitType;
        private List<ParaData> _parameters;
        private StartuplistPresettingViewModel startuplistPresettingVM = new StartuplistPresettingViewModel();
        private ObservableRangeCollection<PresettingItemViewModel> processDataPresettingItemVMList = new ObservableRangeCollection<PresettingItemViewModel>();
        private ProbeUnitOperationOption operationOption;
        public ProbeUnitOperationOption OperationOption
        {
            get { return operationOption; }
            set
            {
                // Only a real change with a ProbeUnitType present triggers the rebuild. The
                // parameterless constructor leaves ProbeUnitType null, so in that case the setter
                // just stores the value.
                if (SetProperty(ref operationOption, value))
                {
                    if (ProbeUnitType != null)
                    {
                        ProbeUnitType.OperationOption = value;
                        OnOperationOptionChanged();
                    }
                }
            }
        }
        public StartuplistPresettingViewModel StartuplistPresettingVM { get { return startuplistPresettingVM; } }
        public ProbeUnitPresettings Presettings { get; private set; }

        public ProbeUnitDetailConfirmViewModel()
        {
        }

        public ProbeUnitDetailConfirmViewModel(TwinCATLogic twinCATLogic, DMInverterChannelType drvChannel, ProbeUnitType probeUnitType)
        {
            TcLogic = twinCATLogic;
            DrvChannel = drvChannel;
            ProbeUnitType = probeUnitType;
            // Assigned to the field rather than the property, so the rebuild below runs once
            // instead of twice.
            operationOption = probeUnitType.OperationOption;
            // Read once and reused by every later rebuild, so all rebuilds work from this snapshot
            // of the offline parameters.
            _parameters = TcLogic.GetOfflineParameterlist();
            IsOkButtonEnabled = true;
            OnOperationOptionChanged();
        }

        private void OnOperationOptionChanged()
        {
            try
            {
                // With TcLogic null, Presettings becomes null. Any exception during the rebuild is
                // caught below, and steps already completed are not undone, so the lists may be
                // only partly refreshed.
                Presettings = TcLogic?.GetProbeUnitPresettings(DrvChannel, _parameters, ProbeUnitType);
                StartuplistPresettingVM.RefreshView(Presettings, DrvChannel.ChnId);
                ProcessDataPresettingItemVMList.Clear();
                if (Presettings != null)
                {
                    foreach (var processDataItemPresetting in Presettings.ProcessDataItemPresettingList)
                    {
                        PresettingItemViewModel presettingItemViewModel = new PresettingItemViewModel();
                        ParaViewModel paraViewModel = new ParaViewModel(processDataItemPresetting.Parameter, DrvChannel.ChnId, true);
                        presettingItemViewModel.Init(processDataItemPresetting, paraViewModel);
                        ProcessDataPresettingItemVMList.Add(presettingItemViewModel);
                    }
                }
            }
            catch
            {
            }
        }
        public ObservableRangeCollection<PresettingItemViewModel> ProcessDataPresettingItemVMList
        {
            get { return processDataPresettingItemVMList; }
        }

        internal override Task OnOkButton()
        {
            // Adds nothing to the base behaviour, because the setter has already stored the chosen
            // option in ProbeUnitType.
            return base.OnOkButton();
        }
    }
}
