/*
 * Wraps one DMPdoType model for display and selection. At construction it builds one
 * DMPdoEntryViewModel per model entry, and afterwards it forwards the PDO's included flag to the
 * model and formats a display name from the PDO index and name. GetSelection and SetSelection read
 * and change entry inclusion in the model. SetSelection records a message when the model's entry
 * limit stops an inclusion and keeps the PDO's included flag equal to whether any of its entries
 * is included. Changes to inclusion are announced through IsSelfOrItsAnyEntryIncludedChanged.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerLib;
using System;
using System.Collections.ObjectModel;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class DMPdoViewModel : ObservableObject
    {
        bool isEnabled;
        /// <summary>
        /// Set by SetExcludedByDMPdoType; when it has an index, that index is appended to
        /// DisplayName.
        /// </summary>
        DMPdoType excludedby;
        public DMPdoViewModel(DMPdoType pdoType, EcProtocolType protocalType)
        {
            DMPdoModel = pdoType;
            ProtocalType = protocalType;
            EntryViewModels = new ObservableCollection<DMPdoEntryViewModel>();
            InitEntries();
        }

        internal DMPdoType DMPdoModel { get; private set; }
        public EcProtocolType ProtocalType { get; private set; }
        public bool IsIncluded
        {
            get
            {
                return DMPdoModel.IsIncluded;
            }
            set
            {
                // Returns early on no change, so the notification and event fire only when the
                // model's flag actually flips.
                if (DMPdoModel.IsIncluded == value) return;

                DMPdoModel.IsIncluded = value;
                OnPropertyChanged(nameof(IsIncluded));
                IsSelfOrItsAnyEntryIncludedChanged?.Invoke(this, new EventArgs());
            }
        }
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                SetProperty(ref isEnabled, value);
            }
        }
        public void SetExcludedByDMPdoType(DMPdoType excludedby)
        {
            this.excludedby = excludedby;
            // Mandatory PDOs and PDOs excluded by another PDO cannot be toggled; DisplayName is
            // re-raised because it shows the excluding PDO's index.
            IsEnabled = !DMPdoModel.IsMandatory && excludedby == null;
            RaisePropertyChanged(nameof(DisplayName));
        }

        bool isUIExpanded;
        public bool IsUIExpanded
        {
            get
            {
                return isUIExpanded;
            }
            set
            {
                SetProperty(ref isUIExpanded, value);
            }
        }

        public double OpacityVM
        {
            get
            {
                // Fixed PDOs are drawn dimmed at 0.6 opacity, all others at full opacity.
                return DMPdoModel.IsFixed == true ? 0.6 : 1;
            }
        }

        void InitEntries()
        {
            // With no model the entry list stays empty.
            if (DMPdoModel != null)
            {
                foreach (var entry in DMPdoModel.AllEntries)
                {
                    EntryViewModels.Add(new DMPdoEntryViewModel(entry, this));
                }
                RaisePropertyChanged(nameof(EntryViewModels));
            }
        }

        internal string SoEChannelString { get; private set; }
        public string DisplayName
        {
            get
            {
                string displayName = string.Empty;
                if (DMPdoModel != null && DMPdoModel.Pdo != null)
                {
                    // For SoE, indexes below the channel offset are labeled channel A and the rest
                    // channel B, and an index above the offset has the offset removed before it
                    // becomes an IDN string. Other protocols show the index as four hex digits,
                    // for example 5632 gives "name (0x1600)". The getter also stores the channel
                    // label in SoEChannelString as a side effect.
                    var pdoIdx = DMPdoModel.Pdo.Index.Value.ParseHexDecStringToInt();
                    var pdoName = DMPdoModel.Pdo.Name.GetCultureName(System.Globalization.CultureInfo.CurrentUICulture.LCID);
                    if (ProtocalType == EcProtocolType.SoE)
                    {
                        SoEChannelString = pdoIdx < AX5000TcHelper.PdoIndexOffsetForSoEChannel ? "Ch A" : "Ch B";
                        var paraIdx = pdoIdx > AX5000TcHelper.PdoIndexOffsetForSoEChannel ? (pdoIdx - AX5000TcHelper.PdoIndexOffsetForSoEChannel) : pdoIdx;

                        var idnStr = SoE.GetIDNstr((ushort)paraIdx);
                        displayName = $"{SoEChannelString} {pdoName} ({idnStr})";
                    }
                    else
                    {
                        displayName = $"{pdoName} (0x{pdoIdx:X4})";
                    }
                    if (!string.IsNullOrEmpty(excludedby?.Pdo?.Index?.Value))
                    {
                        displayName += $" (excluded by 0x{excludedby?.Pdo?.Index?.Value.ParseHexDecStringToInt():X4})";
                    }
                }

                return displayName;
            }
        }

        public ObservableCollection<DMPdoEntryViewModel> EntryViewModels { get; set; }

        internal bool GetSelection(EtherCATSlavePdoEntryType pdoEntry)
        {
            // Answers from the model whether it currently includes the given entry.
            return DMPdoModel.IsEntryIncluded(pdoEntry);
        }

        string maxEntryNumberinfo;
        public string MaxEntryNumberInfo
        {
            get
            {
                return maxEntryNumberinfo;
            }
            set
            {
                SetProperty(ref maxEntryNumberinfo, value);
            }
        }

        bool isInfoVisible;
        public bool IsInfoVisible
        {
            get
            {
                return isInfoVisible;
            }
            set
            {
                SetProperty(ref isInfoVisible, value);
            }
        }

        /// <summary>
        /// Selecting first asks the model's CheckSumEntryNumber; if that fails, a limit message is
        /// stored and the model is left unchanged. The message is cleared only by a deselection, so
        /// it stays after a later successful inclusion. When the model changed, the event fires and
        /// IsIncluded is recomputed from all entries, so excluding the last entry also clears the
        /// PDO, and IsIncluded's setter may fire the event a second time.
        /// </summary>
        internal void SetSelection(EtherCATSlavePdoEntryType pdoEntry, bool isSelected)
        {
            bool bChanged = false;
            if (isSelected)
            {
                if (!DMPdoModel.CheckSumEntryNumber(pdoEntry))
                {
                    MaxEntryNumberInfo = string.Format($"The maximal number of entries ({DMPdoModel.MaxEntryNumber}) has been reached.");
                }
                else
                {
                    bChanged = DMPdoModel.IncludeEntry(pdoEntry);
                }
            }
            else
            {
                MaxEntryNumberInfo = null;
                bChanged = DMPdoModel.ExcludeEntry(pdoEntry);
            }
            IsInfoVisible = !string.IsNullOrEmpty(MaxEntryNumberInfo);
            if (bChanged)
            {
                IsSelfOrItsAnyEntryIncludedChanged?.Invoke(this, new EventArgs());

                bool bIsAnyEntryIncluded = false;
                foreach (var entry in DMPdoModel.AllEntries)
                {
                    if (DMPdoModel.IsEntryIncluded(entry))
                    {
                        bIsAnyEntryIncluded = true;
                        break;
                    }
                }
                IsIncluded = bIsAnyEntryIncluded;
            }
        }

        public event EventHandler IsSelfOrItsAnyEntryIncludedChanged;
    }
}
