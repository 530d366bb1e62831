using CalreTra.TcDriveManagerLib;
using System;
using System.Threading;
using CalreTra.TcDriveManagerUI.Helper;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Collections;
using System.Threading.Tasks;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// ViewModel for CheckDeviceDescViewModel
    /// </summary>
    public class CheckDeviceDescViewModel : DMBaseViewModel, ITree
    {
        /// <summary>
        /// The wraper vm
        /// </summary>
        CheckDeviceDescWrapViewModel wraperVM = null;

        /// <summary>
        /// The CTS
        /// </summary>
        CancellationTokenSource cts = null;
        /// <summary>
        /// The online paralist
        /// </summary>
        List<ParaData> onlineParalist = null;

        /// <summary>
        /// The has different count
        /// </summary>
        bool hasDifferentCount = false;
        /// <summary>
        /// The XML desc para count
        /// </summary>
        int xmlDescParaCount = 0;
        /// <summary>
        /// The online desc para count
        /// </summary>
        int onlineDescParaCount = 0;

        /// <summary>
        /// The is compare successfully
        /// </summary>
        bool isCompareFinisched = false;
        /// <summary>
        /// Initializes a new instance of the CheckDeviceDescViewModel class.
        /// </summary>
        public CheckDeviceDescViewModel()
            : base(null)
        {

        }
        /// <summary>
        /// ViewModel for CheckDeviceDescViewModel
        /// </summary>
        /// <param name="parentVM">The parent vm.</param>
        public CheckDeviceDescViewModel(DMBaseViewModel parentVM)
            : base(parentVM)
        {
            // The lists are created only by this constructor. With the parameterless constructor
            // they stay null, which the IsAny* getters tolerate.
            OnlyInXmlDescFileList = new ObservableCollection<ParaViewModel>();
            OnlyInOnlineDescFileList = new ObservableCollection<ParaViewModel>();
            CheckDevicDescEntryVMs = new ObservableRangeCollection<CheckDeviceDescEntryViewModel>();

            if (parentVM is CheckDeviceDescWrapViewModel)
                wraperVM = parentVM as CheckDeviceDescWrapViewModel;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return Culture.Strings.Compare_xml_with_online_descri;
            }
        }
        /// <summary>
        /// Changes to compatible type.
        /// </summary>
        /// <param name="state">The state.</param>
        public override void ChangeToCompatibleType(ChangeToCompatibleTypeState state)
        {
            // The running read is cancelled before the mode change. The child's finally block then
            // restores the wrapper's buttons.
            if (cts != null)
                cts.Cancel();
            base.ChangeToCompatibleType(state);
        }

        /// <summary>
        /// Cancels the compare.
        /// </summary>
        internal void CancelCompare()
        {
            try
            {
                if (cts != null)
                {
                    // The status text is reset only when a compare was ever started. The finally
                    // block always re-evaluates Refresh from the drive's online state.
                    cts.Cancel();
                    if (wraperVM != null)
                    {
                        wraperVM.IsProgressBarVisible = false;
                        wraperVM.StatusColor = Brushes.Gray;
                        wraperVM.CurrentStatusText = Culture.Strings.Compare_device_description_onl;
                    }
                }
            }
            catch 
        {
            }
            finally
            {
                if (wraperVM != null)
                    wraperVM.IsRefreshEnabled = DrvData != null ? DrvData.Status.IsDriveOnline : false;
            }
        }

        /// <summary>
        /// Compares this instance.
        /// </summary>
        internal async Task Compare()
        {
            IsCompareFinished = false;

            // A new token source is made for every compare. The previous one is replaced without
            // disposal, and CancelCompare only affects the latest.
            cts = new CancellationTokenSource();
            try
            {
                if (wraperVM != null)
                {
                    wraperVM.IsRefreshEnabled = false;
                    wraperVM.IsCancelEnabled = true;
                }

                if (TcLogic == null) return;
                if (wraperVM != null)
                    wraperVM.IsProgressBarVisible = true;
                // The collection is replaced rather than cleared, so the view must be told through
                // RaisePropertyChanged("CheckDevicDescEntryVMs"). Both branches below do this.
                CheckDevicDescEntryVMs = new ObservableRangeCollection<CheckDeviceDescEntryViewModel>();

                // A null result means either cancellation or a failed read. The else branch tells
                // these apart through the token.
                onlineParalist = await TcLogic.GetOnlineParameterList(cts.Token);

                string infoMsg;
                if (onlineParalist != null)
                {
                    infoMsg = Culture.Strings.Succeeded_to_get_online_parame;
                    WriteReport(infoMsg, ReportType.Information);
                    if (wraperVM != null)
                        wraperVM.CurrentStatusText = infoMsg;

                    List<ParaData> xmlParaList = TcLogic.GetOfflineParameterlist();
                    XmlDescParaCount = xmlParaList.Count;
                    OnlineDescParaCount = onlineParalist.Count;
                    // The counts can differ even when every shared index matches. For example, 120
                    // offline and 118 online parameters give HasDifferentCount true on their own.
                    HasDifferentCount = (xmlParaList.Count != onlineParalist.Count);

                    OnlyInXmlDescFileList.Clear();
                    OnlyInOnlineDescFileList.Clear();
                    List<CheckDeviceDescEntryViewModel> newEntryVMs = new List<CheckDeviceDescEntryViewModel>();

                    foreach (ParaData xmlPara in xmlParaList)
                    {
                        // Parameters are matched only by Index, using the first match. Duplicate
                        // indices in either list are not compared separately. The lookup is
                        // O(n·m).
                        ParaData onlinePara = onlineParalist.FirstOrDefault(p => p.Index == xmlPara.Index);
                        if (onlinePara != null)
                        {
                            CheckDeviceDescEntryViewModel newEntryVM = new CheckDeviceDescEntryViewModel(xmlPara, onlinePara);
                            // Pairs present in both lists are kept only if they differ, so
                            // identical parameters never appear.
                            if (newEntryVM.HasDiffs)
                                newEntryVMs.Add(newEntryVM);
                        }
                        else
                        {
                            OnlyInXmlDescFileList.Add(new ParaViewModel(xmlPara));
                        }
                    }
                    // The differing pairs are added as one batch rather than one Add per entry.
                    CheckDevicDescEntryVMs.AddRange(newEntryVMs, System.Collections.Specialized.NotifyCollectionChangedAction.Add);

                    RaisePropertyChanged("CheckDevicDescEntryVMs");
         

                    //find para which exists only in online parameter
                    foreach (ParaData onlinePara in onlineParalist)
                    {
                        ParaData xmlPara = xmlParaList.FirstOrDefault(p => p.Index == onlinePara.Index);
                        if (xmlPara == null)
                        {
                            OnlyInOnlineDescFileList.Add(new ParaViewModel(onlinePara));
                        }
                    }
                    infoMsg = Culture.Strings.Succeeded_to_compare_online_an;
                    if (wraperVM != null)
                    {
                        wraperVM.StatusColor = Brushes.Green;
                        wraperVM.CurrentStatusText = infoMsg;
                    }

                    IsCompareFinished = true;
                }
                else
                {
                    // The offline count is still shown on failure, next to an online count of 0.
                    List<ParaData> xmlParaList = TcLogic.GetOfflineParameterlist();
                    XmlDescParaCount = xmlParaList.Count;
                    OnlineDescParaCount = 0;
                    if (cts.Token.IsCancellationRequested)
                    {
                        infoMsg = Culture.Strings.Compare_online_and_xml_device_;
                        WriteReport(infoMsg, ReportType.Information);
                        if (wraperVM != null)
                        {
                            wraperVM.StatusColor = Brushes.Gray;
                            wraperVM.CurrentStatusText = infoMsg;
                        }
                    }
                    else
                    {
                        infoMsg = Culture.Strings.Failed_to_get_online_parameters;
                        WriteReport(infoMsg, ReportType.Information);
                        if (wraperVM != null)
                        {
                            wraperVM.StatusColor = Brushes.Red;
                            wraperVM.CurrentStatusText = infoMsg;
                        }
                    }
                    RaisePropertyChanged("CheckDevicDescEntryVMs");
                }

                // These getters are computed from the lists, so they are raised explicitly after
                // both branches. They are not raised when an exception is thrown.
                RaisePropertyChanged("IsAnyDiffDesc");
                RaisePropertyChanged("IsAnyOnlyInXmlDesc");
                RaisePropertyChanged("IsAnyOnlyInOnlineDesc");
                RaisePropertyChanged("HasAnyDiff");

            }
            catch (OperationCanceledException)
            {
                string infoMsg = Culture.Strings.Compare_online_and_xml_device_;
                WriteReport(infoMsg, ReportType.Information);
                if (wraperVM != null)
                {
                    wraperVM.StatusColor = Brushes.Gray;
                    wraperVM.CurrentStatusText = infoMsg;
                }
            }
            catch (Exception ex)
            {
                string errMsg = Culture.Strings.Compare_online_and_xml_device__1;
                WriteReport(ex, null);
                if (wraperVM != null)
                {
                    wraperVM.StatusColor = Brushes.Red;
                    wraperVM.CurrentStatusText = errMsg;
                }
            }
            finally
            {
                if (wraperVM != null)
                {
                    // This runs on every exit, including the early return when TcLogic is null.
                    // Refresh is re-enabled only if the drive is still online.
                    wraperVM.IsRefreshEnabled = DrvData != null ? DrvData.Status.IsDriveOnline : false;
                    wraperVM.IsCancelEnabled = false;
                    wraperVM.IsProgressBarVisible = false;
                }
            }

            
        }

        /// <summary>
        /// Gets a value indicating whether this instance has different count.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has different count; otherwise, <c>false</c>.
        /// </value>
        public bool HasDifferentCount
        {
            get
            {
                return hasDifferentCount;
            }
            set
            {
                SetProperty(ref hasDifferentCount, value);
            }
        }
        /// <summary>
        /// Gets or sets the XML desc para count.
        /// </summary>
        /// <value>
        /// The XML desc para count.
        /// </value>
        public int XmlDescParaCount
        {
            get
            {
                return xmlDescParaCount;
            }
            set
            {
                SetProperty(ref xmlDescParaCount, value);
            }
        }
        /// <summary>
        /// Gets or sets the online desc para count.
        /// </summary>
        /// <value>
        /// The online desc para count.
        /// </value>
        public int OnlineDescParaCount
        {
            get
            {
                return onlineDescParaCount;
            }
            set
            {
                SetProperty(ref onlineDescParaCount, value);
            }
        }

        /// <summary>
        /// Gets the only in XML desc file list.
        /// </summary>
        /// <value>
        /// The only in XML desc file list.
        /// </value>
        public ObservableCollection<ParaViewModel> OnlyInXmlDescFileList { get; private set; }
        /// <summary>
        /// Gets a value indicating whether this instance is any only in XML desc.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is any only in XML desc; otherwise, <c>false</c>.
        /// </value>
        public bool IsAnyOnlyInXmlDesc
        {
            get
            {
                return OnlyInXmlDescFileList != null && OnlyInXmlDescFileList.Count > 0;
            }
        }
        /// <summary>
        /// Gets the only in online desc file list.
        /// </summary>
        /// <value>
        /// The only in online desc file list.
        /// </value>
        public ObservableCollection<ParaViewModel> OnlyInOnlineDescFileList { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is any only in online desc.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is any only in online desc; otherwise, <c>false</c>.
        /// </value>
        public bool IsAnyOnlyInOnlineDesc
        {
            get
            {
                return OnlyInOnlineDescFileList != null && OnlyInOnlineDescFileList.Count > 0;
            }
        }

        /// <summary>
        /// Gets the check devic desc entry vmS.
        /// </summary>
        /// <value>
        /// The check devic desc entry vmS.
        /// </value>
        public ObservableRangeCollection<CheckDeviceDescEntryViewModel> CheckDevicDescEntryVMs { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is any diff desc.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is any diff desc; otherwise, <c>false</c>.
        /// </value>
        public bool IsAnyDiffDesc
        {
            get
            {
                return ((CheckDevicDescEntryVMs != null &&
                CheckDevicDescEntryVMs.Count > 0) || IsAnyOnlyInOnlineDesc || IsAnyOnlyInXmlDesc);
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is compare finished.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is compare finished; otherwise, <c>false</c>.
        /// </value>
        public bool IsCompareFinished
        {
            get
            {
                return isCompareFinisched;
            }
            set
            {
                SetProperty(ref isCompareFinisched, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has any difference..
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has any difference.; otherwise, <c>false</c>.
        /// </value>
        public bool HasAnyDiff
        {
            get
            {
                // IsAnyDiffDesc already covers the two only-in lists, so this adds only the count
                // mismatch.
                return HasDifferentCount || IsAnyOnlyInXmlDesc || IsAnyOnlyInOnlineDesc || IsAnyDiffDesc;
            }
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <returns></returns>
        public IEnumerable GetItems()
        {
            // An empty result is reported as null rather than as an empty sequence.
            if (CheckDevicDescEntryVMs == null || CheckDevicDescEntryVMs.Count <= 0)
                return null;
            return CheckDevicDescEntryVMs;
        }
    }
}
