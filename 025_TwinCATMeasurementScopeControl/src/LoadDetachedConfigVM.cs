/*
 * View model for a dialog that picks a target system and then one of its scope server connections.
 * Changing the target calls RefreshConfigs, which rebuilds the connection list from
 * AdsCommunicationPool. Selecting a list entry stores its connection GUID, so the same connection
 * is selected again after the next rebuild. SelectedConfiguration fetches the configuration text
 * for the current selection from the server. The OK command only raises OK_Clicked.
 */
using System;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.Control;
using TwinCAT.Measurement.WizardBase;

namespace TwinCAT.Measurement.Scope.Control
{
    public partial class LoadDetachedConfigVM : ModelBase
    {
        public LoadDetachedConfigVM()
        {
            SelectedConnectionGuid = Guid.Empty;
            BtnOK = new RelayCommand((o)=> { OnBtnOK(); });
            TargetVM = SystemServiceWrapper.CreateViewModel();
            Configs = new ListScrollControlVM();
            // Both handlers are attached only after TargetVM and Configs are created, because they
            // subscribe to events on those instances.
            TargetVM.TargetListVM.SelectedPointChanged += TargetListVM_SelectedPointChanged;
            Configs.SelectedItemChanged += Configs_SelectedItemChanged;
        }
        /// <summary>
        /// Holds the last selected non-empty connection GUID. It stays set across list rebuilds and
        /// is never reset to empty here.
        /// </summary>
        private Guid SelectedConnectionGuid;

        public event EventHandler OK_Clicked;
        private ICommand _BtnOK;
        public ICommand BtnOK
        {
            get { return _BtnOK; }
            set
            {
                // Assigning the same command again does nothing, and this setter raises no change
                // notification.
                if (_BtnOK == value) return;
                _BtnOK = value;
            }
        }
        private void OnBtnOK()
        {
            OK_Clicked?.Invoke(this, EventArgs.Empty);
        }

        private ChooseTargetVM _TargetVM;
        public ChooseTargetVM TargetVM
        {
            get { return _TargetVM; }
            set
            {
                if (value != _TargetVM)
                {
                    RaisePropertyChanging(@"TargetVM");
                    _TargetVM = value;
                    RaisePropertyChanged(@"TargetVM");
                }
            }
        }

        public ListScrollControlVM Configs
        {
            get { return _Configs; }
            set
            {
                if (value != _Configs)
                {
                    RaisePropertyChanging(@"Configs");
                    _Configs = value;
                    RaisePropertyChanged("Configs");
                }
            }
        }

        private void RefreshConfigs()
        {
            var t = TargetVM.SelectedTarget;
            // The list is cleared even when no target is selected. Connections are queried only
            // for targets that are running or in config mode.
            Configs.DataList.Clear();
            if (t != null)
            {
                if (t.IsRunning || t.IsConfig)
                {
                    var conlist = Scope.API.AdsCommunicationPool.ScopeServerConnections(t.GetAmsNetId());

                    foreach (var con in conlist)
                    {
                        Configs.DataList.Add(new ConnectionScrollData(con));
                    }
                }
            }
            // After a rebuild, the first entry whose GUID matches the remembered one is selected
            // again.
            if (SelectedConnectionGuid != Guid.Empty)
            {
                foreach (var item in Configs.DataList)
                {
                    if ((item as ConnectionScrollData).Data.HeadlessServerConId == SelectedConnectionGuid)
                    {
                        Configs.SelectTreeNode(item);
                        break;
                    }
                }
            }
        }

        private void TargetListVM_SelectedPointChanged(object sender, IntEventArg e)
        {
            RefreshConfigs();
        }
        private void Configs_SelectedItemChanged(object sender, ScrollDataEventArgs e)
        {
            // A null selection, or an entry with an empty GUID, keeps the previously remembered
            // GUID.
            if (e.value != null)
            {
                if (e.value is ConnectionScrollData config)
                    if (config.Data.HeadlessServerConId != Guid.Empty)
                    {
                        SelectedConnectionGuid = config.Data.HeadlessServerConId;
                    }
            }
        }


        /// <summary>
        /// Asks the server for the configuration on every read. Returns an empty string when there
        /// is no target, the target is neither running nor in config mode, or no connection entry
        /// is selected.
        /// </summary>
        public string SelectedConfiguration
        {
            get
            {
                var t = TargetVM.SelectedTarget;
                if (t != null)
                {
                    if (t.IsRunning || t.IsConfig)
                    {
                        var conItem = Configs.SelectedItem as ConnectionScrollData;
                        if (conItem != null)
                        {
                            return AdsCommunicationPool.GetConfigFromServer(t.GetAmsNetId(), conItem.Data);
                        }
                    }
                }
                return string.Empty;
            }
        }
    }
}
