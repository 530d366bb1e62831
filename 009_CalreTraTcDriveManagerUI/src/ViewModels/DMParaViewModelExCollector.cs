/*
 * Keeps a list of ParaViewModelEx items bound to drive parameters and moves their values between
 * the UI and the drive. PrivateRefreshView loads the offline parameter list and matches each item
 * to a parameter. It uploads the matched parameters grouped by channel, pushes them into the items
 * through a converter and attaches a PropertyChanged handler to each item. That handler stores
 * changed set values in the startup list and downloads single items on request, while Download
 * sends every item whose actual and set values differ. Fieldbus connectivity changes on the drive
 * logic trigger a refresh on the UI thread.
 */
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMParaViewModelExCollector
    {
        public DMParaViewModelExCollector()
        {
        }

        private DMBaseViewModel dmBase;
        /// <summary>
        /// Offline parameter list from the last refresh; it is empty until then and is passed to
        /// the password checks of both download paths.
        /// </summary>
        private List<ParaData> parameters = new List<ParaData>();

        /// <summary>
        /// The given view model must have DrvLogic set, since the subscription reads it without a
        /// check.
        /// </summary>
        public void Init(DMBaseViewModel dmBase)
        {
            this.dmBase = dmBase;
            if (dmBase != null)
            {
                dmBase.DrvLogic.FieldbusConnectivityChanged += DrvLogic_FieldbusConnectivityValueChanged;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ParaViewModelEx> ParaVMExList { get; private set; }

        /// <summary>
        /// The collection is created on the first add, so ParaVMExList stays null until an item is
        /// added.
        /// </summary>
        public void AddParaViewModelEx(ParaViewModelEx paraVMEx)
        {
            if (ParaVMExList == null)
            {
                ParaVMExList = new ObservableCollection<ParaViewModelEx>();
            }

            ParaVMExList.Add(paraVMEx);
        }

        private void DrvLogic_FieldbusConnectivityValueChanged(object sender, EventArgs e)
        {
            if (dmBase != null)
            {
                // The refresh runs through the view model's dispatcher, and only events sent by
                // the drive reference, tree or data object cause one.
                dmBase.DispatchIfNecessary(async () =>
                {
                    if (sender == dmBase.DrvRef || sender == dmBase.DrvTree || sender == dmBase.DrvData) //only if not driveLogic-base attributes (like address)
                    {
                        await RefreshView(TcDMRefreshMode.Normal);
                    }
                });
            }
        }

        public bool ShowDynamicsInNcUnit { get; set; }

        /// <summary>
        /// forceRefresh skips the CanIgnoreRefreshView check; any exception, including the one
        /// rethrown by PrivateRefreshView, is swallowed here.
        /// </summary>
        public async Task RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal, bool forceRefresh = false)
        {
            try
            {
                if (dmBase != null)
                {
                    if (forceRefresh || !dmBase.CanIgnoreRefreshView())
                    {
                        await PrivateRefreshView(eRequestMode);
                    }
                }
            }
            catch
            {
            }
        }

        private async Task PrivateRefreshView(TcDMRefreshMode eRequestMode)
        {
            if (dmBase != null)
            {
                TwinCATLogic tcLogic = dmBase.TcLogic;
                // Nothing is refreshed until the parameter manager reports ready.
                if (tcLogic != null && tcLogic.ParaManager != null && tcLogic.ParaManager.IsReady)
                {
                    parameters = tcLogic.GetOfflineParameterlist();

                    // These hold per-channel parameter lists for the batched upload and
                    // item-to-parameter pairs for the update below. Example: items on channels
                    // null, 1 and 1 give two groups, channel 0 with one parameter and channel 1
                    // with two, and so two UploadParameters calls.
                    Dictionary<int, List<ParaData>> dicChnDataList = new Dictionary<int, List<ParaData>>();
                    Dictionary<ParaViewModelEx, ParaData> dicVMuM = new Dictionary<ParaViewModelEx, ParaData>();
                    for (int i = 0; i < ParaVMExList.Count; i++)
                    {
                        ParaViewModelEx paraVMEx = ParaVMExList[i];
                        // Each item is detached while it is updated and reattached at the end, so
                        // notifications raised during the update do not run
                        // paraVMEx_PropertyChanged. Items with no matching parameter are collapsed
                        // and stay detached.
                        paraVMEx.PropertyChanged -= paraVMEx_PropertyChanged;

                        ParaData para = tcLogic.GetParamterPerDMPropName(dmBase.DrvTree, parameters, paraVMEx.Key, paraVMEx.ParasetId);

                        paraVMEx.Visibility = para != null ? Visibility.Visible : Visibility.Collapsed;

                        if (para != null)
                        {
                            dicVMuM.Add(paraVMEx, para);

                            if (dicChnDataList != null) //nur um sie später in einem Rutsch uploaden zu können, statt extra pro para
                            {
                                int chnId = paraVMEx.ChannelId.HasValue ? paraVMEx.ChannelId.Value : 0; //because of indexer
                                if (!dicChnDataList.ContainsKey(chnId))
                                {
                                    dicChnDataList.Add(chnId, new List<ParaData>());
                                }

                                dicChnDataList[chnId].Add(para);
                            }
                        }
                    }

                    if (dicVMuM.Count > 0)
                    {
                        IDMDrvUIConverter dmDrvUIConverter;
                        try
                        {
                            // The converter is fetched before the uploads; if either step throws,
                            // the catch reattaches the handler to every matched item before
                            // rethrowing, so a failed refresh does not leave them detached.
                            dmDrvUIConverter = await tcLogic.GetDrvUIConverter(dmBase.DrvTree, parameters, ShowDynamicsInNcUnit);

                            foreach (KeyValuePair<int, List<ParaData>> pair in dicChnDataList)
                            {
                                await tcLogic.UploadParameters(pair.Value, pair.Key);
                            }
                        }
                        catch
                        {
                            foreach (ParaViewModelEx vm in dicVMuM.Keys)
                            {
                                vm.PropertyChanged += paraVMEx_PropertyChanged;
                            }
                            throw;
                        }

                        foreach (KeyValuePair<ParaViewModelEx, ParaData> pair in dicVMuM)
                        {
                            if (pair.Key.ParaData == null)
                            {
                                //nur so erscheint der Wert im Editor, fast redundant, aber es nützt nichts!
                                pair.Key.SetParaData(pair.Value, pair.Key.ChannelId, dmDrvUIConverter, true);
                            }

                            // In AutoUpload mode an item with keyboard focus is left as it is, so
                            // a value being edited is not overwritten; every other mode updates
                            // each matched item. An item that had no ParaData was already filled
                            // above, whatever its focus.
                            if (eRequestMode == TcDMRefreshMode.AutoUpload)
                            {
                                if (!pair.Key.IsKeyboardFocused)
                                {
                                    pair.Key.SetParaData(pair.Value, pair.Key.ChannelId, dmDrvUIConverter, true);
                                }
                            }
                            else
                            {
                                pair.Key.SetParaData(pair.Value, pair.Key.ChannelId, dmDrvUIConverter, true);
                            }

                            pair.Key.PropertyChanged += paraVMEx_PropertyChanged;
                        }

                    }
                }
            }
        }

        public event PropertyChangedEventHandler ParaExViewModelPropertyChanged;

        /// <summary>
        /// On SetValue the item's parameter goes into the drive's startup list, and on
        /// RequestDownloadFired that item is downloaded. Every change is then forwarded through
        /// ParaExViewModelPropertyChanged.
        /// </summary>
        private async void paraVMEx_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ParaViewModelEx && dmBase != null && dmBase.TcLogic != null)
            {
                ParaViewModelEx paraVMEx = sender as ParaViewModelEx;
              
                if (e.PropertyName == "SetValue")
                {
                    // Whether the CRC can be refreshed is read before the startup list changes,
                    // and RefreshCRC runs only after the entry is added.
                    bool shouldCRCRefresh = dmBase.TcLogic.CanRefreshCRC();

                    dmBase.DrvLogic.AddToStartuplist(paraVMEx.ChannelId, dmBase.TcLogic, paraVMEx.ParaData);
                    if (shouldCRCRefresh)
                    {
                        dmBase.TcLogic.RefreshCRC();
                    }
                    // Raised by name so that bindings of these derived values update after the set
                    // value changed.
                    paraVMEx.RaisePropertyChanged("IsActSetValueNotSame");
                    paraVMEx.RaisePropertyChanged("ParaInfo");
                }
                else if (e.PropertyName == "RequestDownloadFired")
                {
                    await downloadSelectedParaVM(paraVMEx, true);
                }

                if (ParaExViewModelPropertyChanged != null)
                {
                    ParaExViewModelPropertyChanged(sender, e);
                }
            }
        }

        /// <summary>
        /// Returns true only when the password check passes and the drive's verify result is valid.
        /// With dueToRequestDownloadFired the item's flag must still be set; it is cleared before
        /// the download, so another such call does nothing until the flag is set again.
        /// </summary>
        internal async Task<bool> downloadSelectedParaVM(ParaViewModelEx paraVMEx, bool dueToRequestDownloadFired)
        {
            bool ret = false;

            try
            {
                if (paraVMEx != null && dmBase != null && dmBase.TcLogic != null)
                {
                    if (!dueToRequestDownloadFired || (dueToRequestDownloadFired && paraVMEx.RequestDownloadFired)) 
                    {
                        if (dueToRequestDownloadFired && paraVMEx.RequestDownloadFired)
                        {
                            paraVMEx.RequestDownloadFired = false;
                        }

                        if (await PasswordHelper.CheckAndGivePasswordIfRequierd(dmBase.TcLogic, parameters, paraVMEx.ParaData, paraVMEx.ChannelId,
                                string.Format("{0}: {1}", paraVMEx.Index, paraVMEx.Name), Strings.This_parameter_is_currently_pa, this.dmBase.Name))
                        {
                            VerifyResult verRet = await this.dmBase.TcLogic.DownloadParameter(paraVMEx.ParaData, paraVMEx.ChannelId, false, false);
                            ret = verRet.IsValid;
                            paraVMEx.Info = ret ? string.Empty : string.Format(Strings.Download + " " + "{0} ({1}): {2}", paraVMEx.Index, paraVMEx.Name, verRet.ErrMessage);
                            
                            // The parameter is uploaded again after the download whatever the
                            // result, so ActValue shows what the drive holds; Info was cleared on
                            // success and otherwise holds the verify error message.
                            await dmBase.TcLogic.UploadParameter(paraVMEx.ParaData, paraVMEx.ChannelId, false);
                            paraVMEx.RaisePropertyChanged("ActValue");
                            paraVMEx.RaisePropertyChanged("UnitOnline");
                            paraVMEx.RaisePropertyChanged("IsActSetValueNotSame");
                            paraVMEx.RaisePropertyChanged("ParaInfo");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception becomes the item's Info text, and the method returns false.
                if (paraVMEx != null)
                {
                    paraVMEx.Info = string.Format(Strings.Download + " " + "{0} ({1}): {2}", paraVMEx.Index, paraVMEx.Name, ex.Message);
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the non-empty Info lines of the items downloaded one by one; with
        /// forceCompleteAccess the results go only to each item's Info and the returned text stays
        /// empty.
        /// </summary>
        internal async Task<string> Download(bool forceCompleteAccess = false)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (forceCompleteAccess)
            {
                // Changed items are grouped first by channel and then by their top parameter, so
                // each top parameter is downloaded once with complete access and its result is
                // given to every item under it. Example: three changed items on one channel under
                // two top parameters give two downloads and two uploads.
                Dictionary<int?, List<ParaViewModelEx>> dicChnIdParaViewModelEx = new Dictionary<int?, List<ParaViewModelEx>>();
                foreach (ParaViewModelEx vm in this.ParaVMExList)
                {
                    if (!dicChnIdParaViewModelEx.ContainsKey(vm.ChannelId))
                    {
                        dicChnIdParaViewModelEx.Add(vm.ChannelId, new List<ParaViewModelEx>() { vm });
                    }
                    else
                    {
                        dicChnIdParaViewModelEx[vm.ChannelId].Add(vm);
                    }
                }

                foreach (KeyValuePair<int?, List<ParaViewModelEx>> pairChnVM in dicChnIdParaViewModelEx)
                {
                    int? chnId = pairChnVM.Key;
                    Dictionary<ParaData, List<ParaViewModelEx>> dicTopPara = new Dictionary<ParaData, List<ParaViewModelEx>>();
                    foreach (ParaViewModelEx vm in pairChnVM.Value)
                    {
                        if (vm.IsActSetValueNotSame && vm.ParaData != null)
                        {
                            ParaData topParaData = vm.ParaData.GetTopPara();

                            if (!dicTopPara.ContainsKey(topParaData))
                            {
                                dicTopPara.Add(topParaData, new List<ParaViewModelEx>() { vm });
                            }
                            else
                            {
                                dicTopPara[topParaData].Add(vm);
                            }
                        }
                    }

                    Dictionary<ParaData, VerifyResult> paraVerifyRetDic = new Dictionary<ParaData, VerifyResult>();
                    
                    foreach (KeyValuePair<ParaData, List<ParaViewModelEx>> pair in dicTopPara)
                    {
                        ParaData topParaData = pair.Key;

                        if (await PasswordHelper.CheckAndGivePasswordIfRequierd(dmBase.TcLogic, parameters, topParaData, chnId,
                                string.Format("{0}: {1}", topParaData.Index, topParaData.Name), Strings.This_parameter_is_currently_pa, this.dmBase.Name))
                        {
                            VerifyResult verifyRet = await dmBase.TcLogic.DownloadParameter(topParaData, chnId, false, true);
                            await dmBase.TcLogic.UploadParameter(topParaData, chnId, true);
                            paraVerifyRetDic.Add(topParaData, verifyRet);
                        }

                        foreach (ParaViewModelEx vm in pair.Value)
                        {
                            // When the password check was declined there is no result, so Info is
                            // kept, but the value notifications are still raised.
                            VerifyResult vr = paraVerifyRetDic.ContainsKey(topParaData) ? paraVerifyRetDic[topParaData] : null;
                            if (vr != null)
                            {
                                vm.Info = vr.IsValid ? string.Empty : string.Format(Strings.Download + " " + "{0} ({1}): {2}", vm.Index, vm.Name, vr.ErrMessage);
                            }

                            vm.RaisePropertyChanged("ActValue");
                            vm.RaisePropertyChanged("UnitOnline");
                            vm.RaisePropertyChanged("IsActSetValueNotSame");
                            vm.RaisePropertyChanged("ParaInfo");
                        }
                    }
                }
            }
            else
            {
                // Items whose actual and set values match are skipped; for example, two failed
                // downloads give two lines in the result.
                foreach (ParaViewModelEx paraVMEx in this.ParaVMExList)
                {
                    if (paraVMEx.IsActSetValueNotSame)
                    {
                        await this.downloadSelectedParaVM(paraVMEx, false);

                        if (!string.IsNullOrEmpty(paraVMEx.Info))
                        {
                            sb.AppendLine(paraVMEx.Info);
                        }
                    }
                }
            }

            return sb.ToString();
        }
    }
}
