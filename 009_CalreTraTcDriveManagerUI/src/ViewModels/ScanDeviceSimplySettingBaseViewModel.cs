/*
 * Base view model for an entry in a device scan's simple-settings view. It holds the status text,
 * colour and info shown for the entry, its child entries, a UI-enabled flag, and the flags
 * deciding whether an existing configuration is reused. SetConfigureWithExistedConfigCommand calls
 * the virtual OnConfigureWithExistedConfigChanged. That method only reports true here, and derived
 * classes override it to reload their settings after the toggle changes.
 */
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ScanDeviceSimplySettingBaseViewModel : ObservableObject
    {
        private System.Collections.ObjectModel.ObservableCollection<ScanDeviceSimplySettingBaseViewModel> items;

        private bool isExistedConfigAvailible = false;
        /// <summary>
        /// Protected so that derived classes can set the field during initialisation without
        /// raising a change notification.
        /// </summary>
        protected bool configureWithExistedConfig = false;
        private System.Windows.Input.ICommand setConfigureWithExistedConfigCommand;

        public string Name { set; get; }

        public System.Collections.ObjectModel.ObservableCollection<ScanDeviceSimplySettingBaseViewModel> Items
        {
            get
            {
                // Created lazily, so the getter never returns null.
                if (items == null)
                {
                    items = new System.Collections.ObjectModel.ObservableCollection<ScanDeviceSimplySettingBaseViewModel>();
                }

                return items;
            }
        }

        public string StatusText 
        { 
            get 
            { 
                return statusText; 
            }
            set
            {
                SetProperty(ref statusText, value);
            }
        }

        public System.Windows.Media.SolidColorBrush StatusTextColor 
        { 
            get 
            { 
                return statusTextColor; 
            }
            set
            {
                SetProperty(ref statusTextColor, value);
            }
        }

        public string StatusInfo 
        { 
            get 
            { 
                return statusInfo; 
            }
            set
            {
                SetProperty(ref statusInfo, value);
            }
        }

        public bool IsExistedConfigAvailible
        {
            set
            {
                SetProperty(ref isExistedConfigAvailible, value);
            }
            get
            {
                return isExistedConfigAvailible;
            }
        }

        public bool ConfigureWithExistedConfig
        {
            set
            {
                SetProperty(ref configureWithExistedConfig, value);
            }
            get
            {
                return configureWithExistedConfig;
            }
        }

        public System.Windows.Input.ICommand SetConfigureWithExistedConfigCommand
        {
            get
            {
                if (setConfigureWithExistedConfigCommand == null)
                {
                    // Built once on first read. The async lambda discards the bool returned by
                    // OnConfigureWithExistedConfigChanged, so a failed reload is not reported
                    // through the command.
                    setConfigureWithExistedConfigCommand = new RelayCommand(async p => await OnConfigureWithExistedConfigChanged());
                }

                return setConfigureWithExistedConfigCommand;
            }
        }

        protected virtual async Task<bool> OnConfigureWithExistedConfigChanged()
        {
            return await Task.FromResult(true);
        }

        public bool IsUIEnabled
        {
            set
            {
                SetProperty(ref isUIEnabled, value);
            }
            get
            {
                return isUIEnabled;
            }
        }

        /// <summary>
        /// Status shows "?" in gray until a derived class sets real values.
        /// </summary>
        private string statusText = "?";
        private System.Windows.Media.SolidColorBrush statusTextColor = System.Windows.Media.Brushes.Gray;
        private string statusInfo = "?";
        private bool isUIEnabled = true;

    }
}
