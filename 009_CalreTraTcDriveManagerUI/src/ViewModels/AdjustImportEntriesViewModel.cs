/*
 * Backs a dialog that shows import warnings and already-adjusted messages and lets the user edit
 * parameter values of startup import entries. The constructor gathers the parameter view models of
 * SoE and CoE entry pairs into the list the view binds to. When OK is pressed, the same entry
 * pairs are walked again and each edited set value is written back as bytes onto its startup init
 * command, then the base dialog handling runs.
 */
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class AdjustImportEntriesViewModel : DMDialogVMBase
    {
        /// <summary>
        /// The parameterised constructor replaces this with the list it is given; with the default
        /// constructor it stays empty, so OnOkButton writes nothing.
        /// </summary>
        List<ImportEntryPairBase> needAdjustEntries = new List<ImportEntryPairBase>();
        public AdjustImportEntriesViewModel()
        {
        }
        public AdjustImportEntriesViewModel(string warningMessages, string adjustedMessages, List<ImportEntryPairBase> needAdjustEntries)
        {
            // Trailing line breaks are trimmed for display, but the flag tests the untrimmed text,
            // so a message made only of line breaks yields an empty text with its flag true.
            this.WarningMessages = warningMessages?.TrimEnd('\r', '\n');
            this.HasWarningMessages = !string.IsNullOrEmpty(warningMessages);

            this.AdjustedMessages = adjustedMessages?.TrimEnd('\r', '\n');
            this.HasAdjustedMessages = !string.IsNullOrEmpty(adjustedMessages);

            // If the list is null, the lifted comparison null > 0 is false rather than an error.
            this.HasAdjustItems = needAdjustEntries?.Count > 0;
            this.needAdjustEntries = needAdjustEntries;
            foreach (var entryPair in needAdjustEntries)
            {
                // Only SoE and CoE pairs that have a source view model are collected; any other
                // pair type is skipped, here and in OnOkButton.
                if (entryPair is StartupSoEImportEntryPairViewModel)
                {
                    var soeEntryPair = entryPair as StartupSoEImportEntryPairViewModel;
                    if (soeEntryPair.SourceEntryViewModel != null)
                    {
                        needAdjustParaViewModelList.Add(soeEntryPair.SourceEntryViewModel);
                    }
                }
                else if (entryPair is StartupCoEImportEntryPairViewModel)
                {
                    var coeEntryPair = entryPair as StartupCoEImportEntryPairViewModel;
                    if (coeEntryPair.SourceEntryViewModel != null)
                    {
                        needAdjustParaViewModelList.Add(coeEntryPair.SourceEntryViewModel);
                    }                   
                }
            }
        }

        public bool HasWarningMessages { get; private set; }
        public string WarningMessages { get; private set; }

        public bool HasAdjustedMessages { get; private set; }
        public string AdjustedMessages { get; private set; }

        public bool HasAdjustItems { get; private set; }

        /// <summary>
        /// Public field behind NeedAdjustParaViewModelList, filled only in the constructor.
        /// </summary>
        public List<ParaViewModel> needAdjustParaViewModelList = new List<ParaViewModel>();
        public List<ParaViewModel> NeedAdjustParaViewModelList
        {
            get { return needAdjustParaViewModelList; }
        }

        /// <summary>
        /// Data is written before base.OnOkButton runs, so the commands are updated by the time the
        /// dialog's own OK handling proceeds.
        /// </summary>
        internal override Task OnOkButton()
        {
            foreach (var entryPair in needAdjustEntries)
            {
                if (entryPair is StartupSoEImportEntryPairViewModel)
                {
                    var soeEntryPair = entryPair as StartupSoEImportEntryPairViewModel;
                    if (soeEntryPair.SourceEntryViewModel != null)
                    {
                        var sourceEntryViewModel = soeEntryPair.SourceEntryViewModel;
                        var paraData = sourceEntryViewModel.ParaData;
                        if (paraData is SoEDataItem)
                        {
                            // The whole top-level SoE parameter is serialised for the entry's
                            // channel, not just the edited item; an entry with no channel uses
                            // channel 0.
                            var soeTopPara = (SoEData)paraData.GetTopPara();
                            var channelId = sourceEntryViewModel.ChannelId ?? 0;
                            (soeEntryPair.SourceEntry as DeviceTypeMailboxSoEInitCmd).Data = soeTopPara.GetStartuplistBinaryArrFromValue(channelId, WhichValue.SetValue);
                        }
                    }

                }
                else if (entryPair is StartupCoEImportEntryPairViewModel)
                {
                    var coeEntryPair = entryPair as StartupCoEImportEntryPairViewModel;
                    if (coeEntryPair.SourceEntryViewModel != null)
                    {
                        var paraData = coeEntryPair.SourceEntryViewModel.ParaData;
                        if (paraData is CoEDataItem)
                        {
                            // A CoE item serialises itself directly from its set value into the
                            // command's data value.
                            var coeDataItem = (CoEDataItem)paraData;
                            (coeEntryPair.SourceEntry as DeviceTypeMailboxCoEInitCmd).Data.Value = coeDataItem.GetBinaryArrFromValue(WhichValue.SetValue);
                        }
                    }
                }
            }
            return base.OnOkButton();
        }
    }
    /// <summary>
    /// Pairs an Index and SubIndex with a list of EtherCATSlavePdoEntryType entries.
    /// </summary>
    class GroupedEtherCATSlavePdoEntryType
    {
        public int Index;
        public int SubIndex;
        public List<EtherCATSlavePdoEntryType> Entries;
    }
}
