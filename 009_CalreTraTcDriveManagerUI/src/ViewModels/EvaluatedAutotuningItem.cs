/*
 * Represents one suggested parameter value from autotuning, bound to the parameter view model it
 * may be written to. TakeOver saves the target's SetValue and then copies Value into it, and
 * UndoTakeOver writes the saved value back once. Switching ShouldTakeOver off collapses the target
 * parameter in the view. Unit and every write go through the target given at construction.
 */
using Privalix.TcDriveUICommon;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using System.ComponentModel;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class EvaluatedAutotuningItem : ObservableObject
    {
        private bool isVisible = true;
        private string sKey = string.Empty;
        private string sDescription = string.Empty;
        private string sValue = string.Empty;
        private bool canTakeOver = true;
        private bool shouldTakeOver = true;
        private string sBackupValue = string.Empty;


        /// <summary>
        /// With only a key there is no target, so Unit is empty and TakeOver and UndoTakeOver do
        /// nothing.
        /// </summary>
        public EvaluatedAutotuningItem(string key)
        {
            this.Key = key;
        }

        public EvaluatedAutotuningItem(ParaViewModelEx target)
        {
            if (target != null)
            {
                this.Key = target.Key;
                this.Description = "Suggested " + target.DisplayName;
                TargetParaViewModel = target;
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                SetProperty(ref isVisible, value);

                if (TargetParaViewModel != null)
                {
                    TargetParaViewModel.Visibility = shouldTakeOver ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }
        }

        public string Key
        {
            get { return sKey; }
            set    { SetProperty(ref sKey, value); }
        }

        public string Description
        {
            get { return sDescription; }
            set
            {
                SetProperty(ref sDescription, value); 
            }
        }

        public string Value
        {
            get { return sValue; }
            set
            {
                SetProperty(ref sValue, value); 
            }
        }

        /// <summary>
        /// Read from the target on every access; RefreshView raises the change notification, since
        /// there is no setter to do it.
        /// </summary>
        public string Unit
        {
            get { 
                if (TargetParaViewModel == null) { return string.Empty; }
                return TargetParaViewModel.Unit;
            }
        }

        public bool CanTakeOver
        {
            get { return canTakeOver; }
            set
            {
                SetProperty(ref canTakeOver, value);
            }
        }

        public bool ShouldTakeOver
        {
            get { return shouldTakeOver; }
            set
            {
                // Turning this off collapses the target parameter and turning it on shows it
                // again; IsVisible is notified as well, so bindings on it read it again.
                SetProperty(ref shouldTakeOver, value); 
                if (TargetParaViewModel != null)
                {
                    TargetParaViewModel.Visibility = shouldTakeOver ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
                RaisePropertyChanged("IsVisible");
            }
        }

        

        /// <summary>
        /// With an empty value, a later TakeOver keeps the target's current value but still saves
        /// it as the backup.
        /// </summary>
        public void ResetValue()
        {
            Value = string.Empty;
        }

        public void TakeOver()
        {
            if (CanTakeOver && ShouldTakeOver && TargetParaViewModel != null)
            {
                // The backup is saved even when Value is empty, so an undo then writes back the
                // same value.
                sBackupValue = TargetParaViewModel.SetValue;
                if (!string.IsNullOrEmpty(Value))
                {
                    TargetParaViewModel.SetValue = Value;
                }
            }
        }

        public void UndoTakeOver()
        {
            // An empty backup means nothing was saved, so the target is left alone; clearing the
            // backup after a restore makes a second undo do nothing.
            if (ShouldTakeOver && TargetParaViewModel != null && !string.IsNullOrEmpty(sBackupValue))
            {
                TargetParaViewModel.SetValue = sBackupValue;
                sBackupValue = string.Empty;
            }
        }

        public void RefreshView()
        {
            RaisePropertyChanged("Unit");
        }

        public ParaViewModelEx TargetParaViewModel { get; private set; }
    }
}
