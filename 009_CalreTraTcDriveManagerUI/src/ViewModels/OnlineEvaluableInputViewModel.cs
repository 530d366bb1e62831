/*
 * Online-evaluation group. It exposes whether an evaluation is running and whether one may start,
 * plus a command that runs an asynchronous action supplied from outside.
 * MotorManualDataSheetBaseViewModel.Validate reads IsOnlineEvaluateExcuting to skip this group
 * while an evaluation runs.
 */
using System;
using System.Windows.Input;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class OnlineEvaluableInputViewModel : GroupedManualInputDataViewModel
    {
        public OnlineEvaluableInputViewModel(ManualDataSheetParameterCollection manualDataSheetParaCol, MDEditorViewModel.DriveUnitGroup driveUnitGroup = MDEditorViewModel.DriveUnitGroup.Normal)
            : base(ManualDataSheetItemGroup.OnlineEvaluable, manualDataSheetParaCol, driveUnitGroup)
        {
        }

        private bool isOnlineEvaluateExcuting = false;
        public bool IsOnlineEvaluateExcuting
        {
            get
            {
                return isOnlineEvaluateExcuting;
            }
            set
            {
                SetProperty(ref isOnlineEvaluateExcuting, value);
            }
        }

        private bool canOnlineEvaluate = true;
        public bool CanOnlineEvaluate
        {
            get
            {
                return canOnlineEvaluate;
            }
            set
            {
                SetProperty(ref canOnlineEvaluate, value);
            }
        }

        private ICommand onlineEvaluateCommand;
        public ICommand OnlineEvaluateCommand
        {
            get
            {
                // The command is built once and reused. It checks OnlineEvaluateAction and
                // CanOnlineEvaluate at execution time, so both can change after binding.
                if (this.onlineEvaluateCommand == null)
                {
                    this.onlineEvaluateCommand = new RelayCommand(p =>
                    {
                        if (this.OnlineEvaluateAction != null && CanOnlineEvaluate)
                        {
                            // The command does not wait for the Task the action returns.
                            this.OnlineEvaluateAction();
                        }
                    });
                }
                return this.onlineEvaluateCommand;
            }
        }

        /// <summary>
        /// Leaving this null makes the command do nothing.
        /// </summary>
        public Func<System.Threading.Tasks.Task> OnlineEvaluateAction { get; set; }
    }
}
