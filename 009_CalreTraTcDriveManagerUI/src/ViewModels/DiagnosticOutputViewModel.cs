/*
 * Binds a drive channel's diagnostic output to one digital I/O in the UI. RefreshView reloads the
 * model from the channel, re-raises the bound properties and sets PageInfo. IsSelected is
 * recomputed from the model each time it is read. Its setter and the warning and error flags write
 * the model and hand it to TcLogic through OnSelectedChanged, which then tells the I/O view model
 * its configuration changed. Until RefreshView has set a model, the setters only change local
 * fields.
 */
using CalreTra.TcDriveManagerLib;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DiagnosticOutputViewModel : DigitalIOFuncBaseViewModel
    {
        /// <summary>
        /// Null until RefreshView finds a channel; every member checks it before use.
        /// </summary>
        DiagnosticOutputType model = null;

        public DiagnosticOutputViewModel() { }
        public DiagnosticOutputViewModel(DMBaseViewModel parentVM):base(parentVM)
        {
            Name = Culture.Strings.Diagnostic_output;
        }
        public override IDigtalIOFunction Model
        {
            get { return model; }
        }

        bool isSelected = false;
        /// <summary>
        /// Reading recomputes the field from the model, so it is true only when the output number
        /// equals this I/O's Id and the configuration is HighActive; any other configuration reads
        /// as unselected.
        /// </summary>
        public override bool IsSelected
        {
            get
            {
                isSelected = model != null && model.OutputNumber==DigIOVM.Id && model.Configuration == DiagnosticOutputTypeConfigration.HighActive;
                return isSelected;
            }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnSelectedChanged();
            }
        }
        /// <summary>
        /// Selecting routes the output to this I/O, turning NoOutput into HighActive but keeping
        /// any other configuration, and pushes the model. Deselecting clears to NoOutput only when
        /// the output is on this I/O, so an output held by another I/O is left alone. Both paths
        /// end by notifying the I/O view model.
        /// </summary>
        private async void OnSelectedChanged()
        {
            if (DigIOCollVM != null && DigIOVM != null && model != null && TcLogic != null)
            {
                if (isSelected)
                {
                    model.OutputNumber = (this.DigIOVM.Id);
                    if (model.Configuration == DiagnosticOutputTypeConfigration.NoOutput)
                        model.Configuration = DiagnosticOutputTypeConfigration.HighActive;
                    TcLogic.TrySetDigitalIOFunction(DrvTree, model);
                }
                else
                {
                    if (model.OutputNumber == (this.DigIOVM.Id) && model.Configuration != DiagnosticOutputTypeConfigration.NoOutput)
                    {
                        model.Configuration = DiagnosticOutputTypeConfigration.NoOutput;
                        TcLogic.TrySetDigitalIOFunction(DrvTree, model);
                    }
                }
                await DigIOVM.ConfigChanged();
            }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            await base.RefreshView(eRequestMode);
            if (DrvChannel != null && DrvChannel.HardwareEnable != null)
            {
                model =  DrvChannel.DiagnosticOutput;
                // The model instance may have changed, so the bound values are re-read.
                RaisePropertyChanged("IsSelected");
                RaisePropertyChanged("IsShowError");
                RaisePropertyChanged("IsShowWarning");
                // PageInfo becomes the model's info, with "@" and the channel name appended when a
                // name exists, or empty when this I/O is not selected.
                if (IsSelected)
                {
                    if (string.IsNullOrEmpty(ChnName))
                        PageInfo = model.GetInfo();
                    else
                        PageInfo = string.Format("{0}@{1}", model.GetInfo(), ChnName);
                }
                else
                    PageInfo = string.Empty;
            }
            return await Task.FromResult(true);
        }
        
        public bool IsShowWarning
        {
            get { return model != null && model.SetOutputOnWarning; }
            // A changed flag is pushed only while this I/O holds the output; otherwise it stays in
            // the model and goes out with the next selection.
            set
            {
                if (model != null)
                {
                    if (model.SetOutputOnWarning == value)
                        return;
                    model.SetOutputOnWarning = value;
                    if (IsSelected)
                        OnSelectedChanged();
                }
            }
        }
        public bool IsShowError
        {
            get { return model != null && model.SetOutputOnError; }
            set
            {
                if (model != null)
                {
                    if (model.SetOutputOnError == value)
                        return;
                    model.SetOutputOnError = value;
                    if (IsSelected)
                        OnSelectedChanged();
                }
            }
        }
    }
}
