/*
 * Shows one drive parameter, either a CoE or an SoE ParaData, to a WPF view and property grid, and
 * writes user input back into it as display strings. The constructor runs Init, which picks the
 * protocol branch, fills index, name, comment, data type and combo lists, then wraps each child
 * ParaData in a new view model, so building the root builds the whole subtree. Getters such as
 * ActValue, SetValue and Unit recompute on every read and store their result in the cur* fields;
 * IsActSetValueNotSame, DisplayValueBrush and ToString then read those fields, so updateView has
 * to raise change notifications before bindings show fresh values. A write goes from the UI text
 * through the optional DMDrvUIConverter into SetDisplayValue, and rejected input is reported
 * through Info. SoE parameters that have possible members or are simple array lists get no child
 * nodes; they are edited through the member popup or the list instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcBaseData;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerLib.Exceptions;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.Views;
#pragma warning disable IDE0051 // Remove unused private member
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Each instance wraps exactly one ParaData and exposes its children as tree nodes through
    /// ParaViewModelItems and GetItems; the DisplayName is the caption a property grid shows for
    /// the type.
    /// </summary>
    [DisplayName("Parameter")]
    public class ParaViewModel : ObservableObject, IExpandableViewModel, ITree
    {
        /// <summary>
        /// The wrapped parameter. Every member below branches on its runtime type, CoEDataItem or
        /// SoEDataItem, and gives null or false when it is null or of neither type.
        /// </summary>
        private ParaData paraData;

        /// <summary>
        /// Display names of the member keys currently written into the SoE list slots;
        /// UpdateEditListEx rebuilds it and the property creates it lazily.
        /// </summary>
        private ObservableCollection<String> configuredMembers;

        /// <summary>
        /// Selection from the configured-members list control; IsRemoveMembersEnabled is computed
        /// from it.
        /// </summary>
        private IList selConfiguredMembers;

        /// <summary>
        /// Display names from PossibleMembers that are not configured; after UpdateEditListEx each
        /// possible member name sits in this list or in configuredMembers.
        /// </summary>
        private ObservableCollection<String> availibeMembers;

        /// <summary>
        /// Selection from the available-members list control; IsAddMembersEnabled is computed from
        /// it.
        /// </summary>
        private IList selAvailableMembers;

        private ICommand showPopupCommand;

        private bool isPopupOpen;

        private ICommand addMembersCommand;

        private ICommand removeMembersCommand;

        private ICommand showListCommand;

        private bool isListOpen;

        private ICommand showPassWordDialogCommand;

        /// <summary>
        /// Error text for the user. Only the exact empty string hides it, because
        /// ErrorInfoVisibility compares with String.Empty.
        /// </summary>
        private string info = String.Empty;

        /// <summary>
        /// Last act value string built by UpdateActValue; comparing against it tells whether the
        /// display changed.
        /// </summary>
        private string curDisplayActValue;

        /// <summary>
        /// Last set value string built by UpdateSetValue, kept the same way as the act value cache.
        /// </summary>
        private string curDisplaySetValue;

        private bool isToolTipOpen;

        private bool isKeyboardFocused;

        private bool isSelected;

        private bool isExpanded;

        private SortableObservableCollection<ParaViewModel> paraViewModelItems = new SortableObservableCollection<ParaViewModel>();

        /// <summary>
        /// Unit of the set value. IsActSetValueNotSame and ToString read this field directly, so
        /// they call the Unit getter or UpdateUnit first to refresh it.
        /// </summary>
        private string curUnit;

        /// <summary>
        /// Unit of the act value, refreshed by UpdateUnitOnline, which UpdateActValue and the
        /// UnitOnline getter both call.
        /// </summary>
        private string curUnitOnline;

        /// <summary>
        /// Used by DisplayValueBrush when act and set value or their units differ.
        /// </summary>
        private Brush notSameBrush = Brushes.Red;

        private Brush normalBrush = Brushes.Black;

        /// <summary>
        /// Used by DisplayValueBrush for read-only parameters whose act and set values agree.
        /// </summary>
        private Brush disabledBrush = Brushes.LightGray;

        /// <summary>
        /// Culture for act and set values, names, comments and enum texts. It starts invariant, so
        /// the Init run from the constructor always uses the invariant LCID.
        /// </summary>
        private CultureInfo curCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Parameterlose Konstruktor für den WPF-Visualstudio designer
        /// </summary>
        public ParaViewModel()
        { }

        /// <summary>
        /// Create and Initialize the ParaViewModel with ParaData defined in <paramref name="paraData"/>
        /// </summary>
        /// <param name="paraData">The paradata</param>
        public ParaViewModel(ParaData paraData, int? channelId = null, bool isParaReallyExisted = true)
        {
            // The fields are assigned before Init because Init reads paraData and ChannelId
            // through IsEnabled and hands ChannelId to every child view model.
            this.paraData = paraData;
            // A null channel is turned into 0 wherever an SoE call needs one.
            this.ChannelId = channelId;
            this.ParaIsReallyExisted = isParaReallyExisted;
            // The command only raises the request flag; no data is sent from this class.
            this.RequestDownloadCommand = new RelayCommand((p) =>
               {
                   this.RaiseRequestDownloadEvent();
               }
            );
            // Init has to run last, after the parameter and the channel are known.
            this.Init();
        }

        [Browsable(false)]
        public ICommand RequestDownloadCommand { get; private set; }

        /// <summary>
        /// Set to true by RaiseRequestDownloadEvent. Nothing in this class sets it back; the
        /// notification is raised on every request, even when the flag is already true.
        /// </summary>
        [Browsable(false)]
        public bool RequestDownloadFired { get; set; }

        private void RaiseRequestDownloadEvent()
        {
            RequestDownloadFired = true;
            RaisePropertyChanged("RequestDownloadFired");
        }

        /// <summary>
        /// CoEData and SoEData are tested before their item base types, because the item test would
        /// also match them. Any other ParaData type leaves ProtocolType, Name, Index and the rest
        /// null.
        /// </summary>
        private void Init()
        {
            if (this.paraData != null)
            {
                if (this.paraData is CoEDataItem)
                {
                    this.ProtocolType = "CoE";
                    if (this.paraData is CoEData)
                    {
                        InitWithCoEData((CoEData)this.paraData);
                    }
                    else if (this.paraData is CoEDataItem)
                    {
                        InitWithCoEDataItem((CoEDataItem)this.paraData);
                    }
                }
                else if (this.paraData is SoEDataItem)
                {
                    this.ProtocolType = "SoE";
                    if (this.paraData is SoEData)
                    {
                        InitWithSoEData((SoEData)this.paraData);
                    }
                    else if (this.paraData is SoEDataItem)
                    {
                        InitWithSoEDataItem((SoEDataItem)this.paraData);
                    }
                }
            }
        }

        #region ViewModel
        /// <summary>
        /// Set only from the constructor argument, which defaults to true.
        /// </summary>
        [Browsable(false)]
        public bool ParaIsReallyExisted { get; protected set; }

        /// <summary>
        /// Copied from SoEData only; it stays false for CoE parameters and SoE sub items.
        /// </summary>
        [Browsable(false)]
        public bool IsPassWord { get; private set; }

        /// <summary>
        /// Copied from SoEData only. When true, Init adds no child nodes and ShowList shows the
        /// items instead.
        /// </summary>
        [Browsable(false)]
        public bool IsSimpleArrayList { get; private set; }

        /// <summary>
        /// Null means channel 0 for every SoE read and write.
        /// </summary>
        [Browsable(false)]
        public int? ChannelId { get; protected set; }
        #endregion ViewModel

        #region Model
        [Category("General")]
        [DisplayName("Protocol type")]
        public String ProtocolType { get; private set; }

        [Category("General")]
        [DisplayName("Data type")]
        public String DataType { get; private set; }

        /// <summary>
        /// a concrete Parameter
        /// </summary>
        [Browsable(false)]
        public ParaData ParaData
        {
            get
            {
                return paraData;
            }
            // Setting a different parameter runs Init again for the new data; assigning the same
            // reference does nothing.
            protected set
            {
                if (this.paraData != value)
                {
                    this.paraData = value;
                    this.Init();
                }
            }
        }
        /// <summary>
        /// Optional hook that rewrites values and units between device and UI form. When it is
        /// null, strings pass through unchanged. It is not handed to the child view models that
        /// Init creates.
        /// </summary>
        [Browsable(false)]
        public IDMDrvUIConverter DMDrvUIConverter { get; set; }

        /// <summary>
        /// For CoE this is "0x" plus four hex digits of the index, for example index 24640 gives
        /// "0x6040"; CoE sub items also get ":" and two hex digits of the subindex, such as
        /// "0x6040:02".
        /// </summary>
        [Browsable(false)]
        public string SortIndex { get; private set; }

        /// <summary>
        /// Used as ExpandKey and as the header text in ToString. SoE sub items take the library
        /// path from GetPath(true), and SoEData takes its IDN text.
        /// </summary>
        [Category("General")]
        [Description("Complete display path of the parameter")]
        public string Index { get; private set; }

        /// <summary>
        /// Left null for SoE sub items unless DMUtil.CheckIfIsDeveloper returns true; ToString
        /// picks its header format by checking whether this is empty.
        /// </summary>
        [Browsable(false)]
        public string DisplayIndex { get; private set; }

        [Category("General")]
        [Description("Name of the parameter")]
        public String Name { get; protected set; }

        [Category("General")]
        [Description("Comment of the parameter")]
        public String Comment { get; protected set; }

        [Browsable(false)]
        public bool HasComment { get { return !string.IsNullOrEmpty(this.Comment); } }

        /// <summary>
        /// Maps member keys to display names for an SoE list parameter. A non-empty map switches
        /// the parameter to popup editing and stops Init from creating child nodes.
        /// </summary>
        [Browsable(false)]
        public Dictionary<int, String> PossibleMembers { get; private set; }

        [Browsable(false)]
        public ObservableCollection<String> ConfiguredMembers
        {
            get
            {
                // Created on first read, so a binding never sees null.
                if (this.configuredMembers == null)
                {
                    this.configuredMembers = new ObservableCollection<string>();
                }
                return this.configuredMembers;
            }
        }
        [Browsable(false)]
        public IList SelectedConfiguredMembers
        {
            get
            {
                return this.selConfiguredMembers;
            }
            // The enable flag has no setter of its own, so it is raised here whenever the
            // selection changes.
            set
            {
                this.selConfiguredMembers = value;
                this.OnPropertyChanged("SelectedConfiguredMembers");
                this.RaisePropertyChanged("IsRemoveMembersEnabled");
            }
        }
        [Browsable(false)]
        public bool IsRemoveMembersEnabled
        {
            get
            {
                // True only when at least one configured member is selected.
                return this.selConfiguredMembers != null && this.selConfiguredMembers.Count > 0;
            }
        }
        [Browsable(false)]
        public ObservableCollection<String> AvailibeMembers
        {
            get
            {
                // Created on first read, like ConfiguredMembers.
                if (this.availibeMembers == null)
                {
                    this.availibeMembers = new ObservableCollection<string>();
                }
                return this.availibeMembers;
            }
        }
        [Browsable(false)]
        public IList SelectedAvailibeMembers
        {
            get
            {
                return this.selAvailableMembers;
            }
            // Raises IsAddMembersEnabled, which is computed from this selection.
            set
            {
                this.selAvailableMembers = value;
                this.OnPropertyChanged("SelectedAvailibeMembers");
                this.RaisePropertyChanged("IsAddMembersEnabled");
            }
        }
        [Browsable(false)]
        public bool IsAddMembersEnabled
        {
            get
            {
                // True only when at least one available member is selected.
                return this.selAvailableMembers != null && this.selAvailableMembers.Count > 0;
            }
        }

        [Browsable(false)]
        public ICommand ShowPopupCommand
        {
            get
            {
                // Created once and reused on later reads.
                if (showPopupCommand == null)
                {
                    showPopupCommand = new RelayCommand((p) => { this.ShowPopup(); });
                }
                return showPopupCommand;
            }
        }
        /// <summary>
        /// For SoEData both lists are rebuilt from the slots' current set values before the popup
        /// opens. For other parameter types the popup opens with the lists as they are.
        /// </summary>
        internal void ShowPopup()
        {
            if (this.paraData is SoEData)
            {
                UpdateEditListEx((SoEData)this.paraData);
            }
            this.IsPopupOpen = true;
        }
        [Browsable(false)]
        public bool IsPopupOpen
        {
            get
            {
                return isPopupOpen;
            }
            set
            {
                this.SetProperty(ref isPopupOpen, value);
            }
        }

        [Browsable(false)]
        public ICommand AddMembersCommand
        {
            get
            {
                if (addMembersCommand == null)
                {
                    addMembersCommand = new RelayCommand((p) => { AddRemoveMembers(true); });
                }
                return addMembersCommand;
            }
        }
        [Browsable(false)]
        public ICommand RemoveMembersCommand
        {
            get
            {
                if (removeMembersCommand == null)
                {
                    removeMembersCommand = new RelayCommand((p) => { AddRemoveMembers(false); });
                }
                return removeMembersCommand;
            }
        }
        /// <summary>
        /// Builds the complete new list of member keys, sorts it and writes it slot by slot into
        /// the SoE items. Adding keeps every configured key and appends the selected available
        /// ones; removing keeps only the configured keys that are not selected. Nothing happens
        /// without PossibleMembers or for non-SoEData parameters.
        /// </summary>
        protected virtual void AddRemoveMembers(bool bAddMember)
        {
            if (this.PossibleMembers != null && this.PossibleMembers.Count > 0)
            {
                if (paraData is SoEData)
                {
                    SoEData soEData = this.paraData as SoEData;
                    List<int> newList = new List<int>();
                    if (bAddMember)
                    {
                        // Starting from all configured members keeps the existing entries when new
                        // ones are added. First throws if a name is missing from PossibleMembers,
                        // but ConfiguredMembers is only filled with names from that map.
                        foreach (String member in this.ConfiguredMembers)
                        {
                            KeyValuePair<int, String> kvp = this.PossibleMembers.First(p => p.Value == member);
                            // The Contains check drops duplicates, so each key is written at most
                            // once.
                            if (!newList.Contains(kvp.Key))
                            {
                                newList.Add(kvp.Key);
                            }
                        }
                        if (this.SelectedAvailibeMembers != null && this.SelectedAvailibeMembers.Count > 0)
                        {
                            foreach (String member in this.SelectedAvailibeMembers)
                            {
                                KeyValuePair<int, String> kvp = this.PossibleMembers.First(p => p.Value == member);
                                if (!newList.Contains(kvp.Key))
                                {
                                    newList.Add(kvp.Key);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Example: configured A and C with A selected keeps only C's key. If two
                        // keys share a display name, First always returns the first of them.
                        if (this.SelectedConfiguredMembers != null && this.SelectedConfiguredMembers.Count > 0)
                        {
                            foreach (String member in this.ConfiguredMembers)
                            {
                                if (!this.SelectedConfiguredMembers.Contains(member))
                                {
                                    KeyValuePair<int, String> kvp = this.PossibleMembers.First(p => p.Value == member);
                                    if (!newList.Contains(kvp.Key))
                                    {
                                        newList.Add(kvp.Key);
                                    }
                                }
                            }
                        }
                    }
                    // Sorting makes the slot order ascending by key, whatever order the names were
                    // picked in.
                    newList.Sort();
                    // Example: keys 5 and 1 sort to 1 and 5; with four items the slots get "1",
                    // "5", "0", "0". Keys beyond the number of items are not written.
                    for (int i = 0; i < soEData.Items.Count; i++)
                    {
                        SoEDataItem soEDataItem = (SoEDataItem)soEData.Items[i];
                        String valueToSet = (i < newList.Count) ? newList[i].ToString() : "0";
                        // The values are plain integer strings, so they are written with the
                        // invariant culture, not curCulture.
                        soEDataItem.SetDisplayValue(this.ChannelId.HasValue ? this.ChannelId.Value : 0, WhichValue.SetValue, valueToSet, CultureInfo.InvariantCulture, true);
                    }
                    // SetValue is raised so bound displays refresh, and then the lists are rebuilt
                    // from what the slots now hold.
                    this.RaisePropertyChanged("SetValue");
                    this.UpdateEditListEx(soEData);
                }
            }
        }
        /// <summary>
        /// Sorts each possible member into ConfiguredMembers or AvailibeMembers according to the
        /// keys held in the slots' set values. Nothing changes when there are no possible members.
        /// </summary>
        private void UpdateEditListEx(SoEData soEData)
        {
            if (this.PossibleMembers != null && this.PossibleMembers.Count > 0)
            {
                this.ConfiguredMembers.Clear();
                this.AvailibeMembers.Clear();
                foreach (ParaData item in soEData.Items)
                {
                    SoEDataItem item1 = item as SoEDataItem;
                    try
                    {
                        // Slots holding 0, a negative number or a key missing from the map are
                        // skipped. This matches the "0" that AddRemoveMembers writes into empty
                        // slots.
                        object value = item1.GetValueObject(this.ChannelId.HasValue ? ChannelId.Value : 0, WhichValue.SetValue);
                        if (value != null)
                        {
                            int iKey = Convert.ToInt32(value);
                            if (iKey > 0 && this.PossibleMembers.ContainsKey(iKey))
                            {
                                this.ConfiguredMembers.Add(this.PossibleMembers[iKey]);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex.Message);
                    }
                }
                // Available names follow the map's enumeration order, and configured names follow
                // slot order.
                foreach (KeyValuePair<int, String> kvp in this.PossibleMembers)
                {
                    if (!this.ConfiguredMembers.Contains(kvp.Value))
                    {
                        this.AvailibeMembers.Add(kvp.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Only SoEData has a list to show; for other types the command does nothing.
        /// </summary>
        private void ShowList()
        {
            if (paraData is SoEData)
            {
                UpdateSimpleArrayList((paraData as SoEData));
                this.IsListOpen = true;
            }
        }

        public List<ParaViewModel> SimpleListItems { get; private set; }

        /// <summary>
        /// The same List instance is reused and filled with new view models for the items on the
        /// same channel. List&lt;T&gt; sends no change notifications, so the property change is
        /// raised explicitly.
        /// </summary>
        private void UpdateSimpleArrayList(SoEData soeData)
        {
            if (SimpleListItems == null)
            {
                SimpleListItems = new List<ParaViewModel>();
            }
            SimpleListItems.Clear();
            foreach (ParaData para in soeData.Items)
            {
                SimpleListItems.Add(new ParaViewModel(para, this.ChannelId));
            }
            // Raised after the list is filled, so the binding reads the new items.
            this.RaisePropertyChanged(nameof(SimpleListItems));
        }

        [Browsable(false)]
        public ICommand ShowListCommand
        {
            get
            {
                if (showListCommand == null)
                {
                    // Created once and reused on later reads.
                    showListCommand = new RelayCommand((p) => { this.ShowList(); });
                }
                return showListCommand;
            }
        }

        [Browsable(false)]
        public bool IsListOpen
        {
            get
            {
                return isListOpen;
            }
            set
            {
                this.SetProperty(ref isListOpen, value);
                // Closing the list of an editable parameter raises SetValue, so the parent shows
                // values edited through the list items.
                if (!isListOpen && this.IsEnabled)
                {
                    this.RaisePropertyChanged(nameof(this.SetValue));
                }
            }
        }

        [Browsable(false)]
        public ICommand ShowPassWordDialogCommand
        {
            get
            {
                if (showPassWordDialogCommand == null)
                {
                    // Created once and reused on later reads.
                    showPassWordDialogCommand = new RelayCommand((p) => { this.ShowPassWordDialog(); });
                }
                return showPassWordDialogCommand;
            }
        }

        /// <summary>
        /// Opens a modal dialog that reuses the selection window with its combo box hidden and its
        /// password box shown.
        /// </summary>
        private void ShowPassWordDialog()
        {
            DMSimpleSelectionWindow window = new DMSimpleSelectionWindow();
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The title shows the parameter's Index and Name, for example "0x6040: Control".
            window.Title = string.Format("{0}: {1}", Index, this.Name);
            window.lblDescription.Text = Strings.Please_give_the_correct_password;
            window.lblDescription.FontSize = 16;
            window.cmbSeletions.Visibility = Visibility.Collapsed;
            window.passwordBox.Visibility = Visibility.Visible;
            window.passwordBox.Focus();
            window.Owner = System.Windows.Application.Current.MainWindow;
            window.ShowDialog();
            // If the dialog result is null or false, nothing is written. If it is true, the
            // password becomes the set value first and then the request flag is raised, so the
            // value is stored before the request fires.
            if (window.DialogResult.HasValue)
            {
                if (window.DialogResult.Value)
                {
                    this.SetValue = window.passwordBox.Password;
                    this.RaiseRequestDownloadEvent();
                }
            }
        }

        /// <summary>
        /// Update the actual displayed value
        /// </summary>
        /// <returns></returns>
        protected bool UpdateActValue()
        {
            // Builds the act value string, runs it through the converter and stores it in
            // curDisplayActValue. Returns true only when the string differs from the stored one.
            string value;
            if (this.paraData != null)
            {
                // Stays 0 for CoE, and the converter receives that 0 as the channel.
                int uChnId = 0;
                if (this.paraData is CoEDataItem)
                {
                    // Formatted with curCulture, as the set value below, so equal values compare
                    // equal.
                    value = (this.paraData as CoEDataItem).GetDisplayValue(WhichValue.ActValue, curCulture.LCID);
                }
                else if (this.paraData is SoEDataItem)
                {
                    uChnId = this.ChannelId.HasValue ? ChannelId.Value : 0;
                    value = (this.paraData as SoEDataItem).GetDisplayValue(uChnId, WhichValue.ActValue, curCulture.LCID);
                }
                else
                {
                    value = null;
                }
                // The converter is applied only to non-empty values, so null and "" pass through
                // unchanged.
                if (!string.IsNullOrEmpty(value) && DMDrvUIConverter != null)
                {
                    DMDrvUIConverter.FromDeviceToUIValue(uChnId, this.paraData, WhichValue.ActValue, ref value);
                }

                // Update de/active unit
                this.UpdateUnitOnline();
            }
            else
            {
                value = null;
            }
            // String inequality compares content, so an identical reread returns false.
            if (value != this.curDisplayActValue)
            {
                this.curDisplayActValue = value;
                return true;
            }
            else
            {
                return false;
            }
        }

        [Category("Value")]
        [Description("The actual online value")]
        [DisplayName("Act value")]
        public String ActValue
        {
            get
            {
                // Recomputed on every read; the returned change flag is not used here.
                UpdateActValue();
                return this.curDisplayActValue;
            }
        }

        /// <summary>
        /// Update the displayed set value
        /// </summary>
        /// <returns></returns>
        protected bool UpdateSetValue()
        {
            // Works like UpdateActValue but for the set value, and refreshes curUnit instead of
            // curUnitOnline.
            string value;
            if (this.paraData != null)
            {
                int uChnId = 0;
                // CoE values need no channel, so uChnId stays 0 for them.
                if (this.paraData is CoEDataItem)
                {
                    value = (this.paraData as CoEDataItem).GetDisplayValue(WhichValue.SetValue, curCulture.LCID);
                }
                else if (this.paraData is SoEDataItem)
                {
                    uChnId = this.ChannelId.HasValue ? ChannelId.Value : 0;
                    value = (this.paraData as SoEDataItem).GetDisplayValue(uChnId, WhichValue.SetValue, curCulture.LCID);
                }
                else
                {
                    value = null;
                }
                // As with the act value, empty strings skip the converter.
                if (!string.IsNullOrEmpty(value) && DMDrvUIConverter != null)
                {
                    DMDrvUIConverter.FromDeviceToUIValue(uChnId, this.paraData, WhichValue.SetValue, ref value);
                }
                this.UpdateUnit();
            }
            else
            {
                value = null;
            }
            if (this.curDisplaySetValue != value)
            {
                this.curDisplaySetValue = value;
                return true;
            }
            else
            {
                return false;
            }
        }
        [Category("Value")]
        [Description("The set value")]
        [DisplayName("Set value")]
        public virtual String SetValue
        {
            get
            {
                // Recomputed on every read; the change flag is not used here.
                UpdateSetValue();
                return this.curDisplaySetValue;
            }
            set
            {
                if (this.paraData != null)
                {
                    // The input is copied into a local so the converter can rewrite it through ref
                    // without touching the original value.
                    string userInputValue = value;
                    int uChId = this.ChannelId.HasValue ? ChannelId.Value : 0;
                    if (DMDrvUIConverter != null)
                    {
                        // This maps UI text to device text, the reverse of FromDeviceToUIValue in
                        // the getter.
                        DMDrvUIConverter.FromUIToDeviceValue(uChId, this.paraData, WhichValue.SetValue, ref userInputValue);
                    }

                    // for CoE parameters
                    if (this.paraData is CoEDataItem)
                    {
                        SetCoESetValue(userInputValue);
                    }

                    // for SoE parameters
                    else if (this.paraData is SoEDataItem)
                    {
                        SetSoESetValue(uChId, userInputValue);
                    }
                    // A write can change whether act and set values differ, so the brush is raised
                    // after either branch. If there is no parameter, the input is ignored.
                    this.RaisePropertyChanged(nameof(DisplayValueBrush));
                }
            }
        }

        /// <summary>
        /// Parses the text with curCulture into the CoE set value. A false result or an exception
        /// is turned into a message in Info.
        /// </summary>
        private void SetCoESetValue(String value)
        {
            CoEDataItem coeDataItem = this.paraData as CoEDataItem;
            try
            {
                bool bOK = coeDataItem.SetDisplayValue(WhichValue.SetValue, value, this.curCulture);
                // SetValue is raised whether or not the write succeeded, so the UI rereads what
                // the parameter holds.
                this.OnPropertyChanged(nameof(this.SetValue));
                if (!bOK)
                {
                    String str = string.Empty;
                    // The range message is built only when both limits exist; otherwise Info
                    // becomes empty and the error stays hidden.
                    if (coeDataItem.MinValue != null && coeDataItem.MaxValue != null)
                    {
                        // The limits are formatted with LCID 1033 (en-US) whatever curCulture is,
                        // and they do not pass through the converter.
                        str = string.Format(Strings._0_is_out_of_range_of_1_and_2
                            , value, coeDataItem.GetDisplayValue(WhichValue.MinValue, 1033), coeDataItem.GetDisplayValue(WhichValue.MaxValue, 1033));
                    }
                    this.Info = str;
                }
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                // Out-of-range and overflow exceptions get the same range message; any other
                // exception shows its own message.
                if (ex is DMOutofRangeException || ex is System.OverflowException)
                {
                    if (coeDataItem.MinValue != null && coeDataItem.MaxValue != null)
                    {
                        str = string.Format(Strings._0_is_out_of_range_of_1_and_2
                            , value, coeDataItem.GetDisplayValue(WhichValue.MinValue, 1033), coeDataItem.GetDisplayValue(WhichValue.MaxValue, 1033));
                    }
                }
                this.Info = str;
            }
        }
        /// <summary>
        /// Same flow as the CoE version but for one channel. Here the limits come from the MinValue
        /// and MaxValue properties, which do pass through the converter.
        /// </summary>
        private void SetSoESetValue(int nChn, String value)
        {
            SoEDataItem soeDataItem = this.paraData as SoEDataItem;
            try
            {
                bool bOK = soeDataItem.SetDisplayValue(nChn, WhichValue.SetValue, value, this.curCulture);
                this.OnPropertyChanged(nameof(this.SetValue));
                if (!bOK)
                {
                    String str = string.Empty;
                    if (soeDataItem.GetValueObject(nChn, WhichValue.MinValue) != null && soeDataItem.GetValueObject(nChn, WhichValue.MaxValue) != null)
                    {
                        str = string.Format(Strings._0_is_out_of_range_of_1_and_2, value, this.MinValue, this.MaxValue);
                    }
                    this.Info = str;
                }
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                if (ex is DMOutofRangeException || ex is System.OverflowException)
                {
                    if (soeDataItem.GetValueObject(nChn, WhichValue.MinValue) != null && soeDataItem.GetValueObject(nChn, WhichValue.MaxValue) != null)
                    {
                        str = string.Format(Strings._0_is_out_of_range_of_1_and_2, value, this.MinValue, this.MaxValue);
                    }
                }
                this.Info = str;
            }
        }

        [Category("General")]
        [Browsable(false)]
        public String Info
        {
            get
            {
                return info;
            }
            set
            {
                // Visibility is derived from Info, so it is raised along with it.
                this.SetProperty(ref info, value);
                RaisePropertyChanged(nameof(ErrorInfoVisibility));
            }
        }

        [Browsable(false)]
        public bool IsToolTipOpen
        {
            get
            {
                return this.isToolTipOpen;
            }
            set
            {
                // Closing a tooltip that was open clears Info, which hides the error. No change
                // notification is raised for this property itself.
                if (this.isToolTipOpen && !value)
                {
                    this.Info = String.Empty;
                }
                this.isToolTipOpen = value;
            }
        }

        [Browsable(false)]
        public Visibility ErrorInfoVisibility
        {
            get
            {
                // A null Info gives Visible, because only String.Empty collapses.
                return (this.Info == String.Empty) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        [Browsable(false)]
        public bool IsKeyboardFocused
        {
            get
            {
                return this.isKeyboardFocused;
            }
            set
            {
                this.SetProperty(ref isKeyboardFocused, value);
            }
        }
        
        [Browsable(false)]
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.SetProperty(ref isSelected, value);
            }
        }

        [Category("Value")]
        [DisplayName("Default value")]
        [Description("Default value")]
        public String DefaultValue
        {
            get
            {
                // Formatted with LCID 1033, not curCulture, so it does not follow CurrentCulture
                // the way the act and set values do. The same holds for MinValue and MaxValue.
                if (this.paraData != null)
                {
                    int uChn = 0;
                    string value = null;
                    if (this.paraData is CoEDataItem)
                    {
                        value = (this.paraData as CoEDataItem).GetDisplayValue(WhichValue.DefaultValue, 1033);
                    }
                    else if (this.paraData is SoEDataItem)
                    {
                        SoEDataItem soeDataItem = this.paraData as SoEDataItem;
                        // An SoE default value is read for the parameter's channel, or channel 0.
                        uChn = this.ChannelId.HasValue ? ChannelId.Value : 0;
                        value = soeDataItem.GetDisplayValue(uChn, WhichValue.DefaultValue, 1033);
                    }
                    // Empty values skip the converter, as in the other value getters.
                    if (!string.IsNullOrEmpty(value) && DMDrvUIConverter != null)
                    {
                        DMDrvUIConverter.FromDeviceToUIValue(uChn, this.paraData, WhichValue.DefaultValue, ref value);
                    }
                    return value;
                }
                else
                {
                    return null;
                }
            }
        }

        [Category("Value")]
        [DisplayName("Minimum value")]
        [Description("Minimum value")]
        public String MinValue
        {
            get
            {
                if (this.paraData != null)
                {
                    int uChn = 0;
                    string value = null;
                    if (this.paraData is CoEDataItem)
                    {
                        // CoE limits need no channel; SoE limits are read per channel.
                        value = (this.paraData as CoEDataItem).GetDisplayValue(WhichValue.MinValue, 1033);
                    }
                    else if (this.paraData is SoEDataItem)
                    {
                        SoEDataItem soeDataItem = this.paraData as SoEDataItem;
                        uChn = this.ChannelId.HasValue ? ChannelId.Value : 0;
                        value = soeDataItem.GetDisplayValue(uChn, WhichValue.MinValue, 1033);
                    }
                    if (!string.IsNullOrEmpty(value) && DMDrvUIConverter != null)
                    {
                        DMDrvUIConverter.FromDeviceToUIValue(uChn, this.paraData, WhichValue.MinValue, ref value);
                    }
                    return value;
                }
                else
                {
                    return null;
                }
            }
        }

        [Category("Value")]
        [DisplayName("Maximum value")]
        [Description("Maximum value")]
        public String MaxValue
        {
            get
            {
                if (this.paraData != null)
                {
                    int uChn = 0;
                    string value = null;
                    if (this.paraData is CoEDataItem)
                    {
                        // Same pattern as MinValue, with the upper limit.
                        value = (this.paraData as CoEDataItem).GetDisplayValue(WhichValue.MaxValue, 1033);
                    }
                    else if (this.paraData is SoEDataItem)
                    {
                        SoEDataItem soeDataItem = this.paraData as SoEDataItem;
                        uChn = this.ChannelId.HasValue ? ChannelId.Value : 0;
                        value = soeDataItem.GetDisplayValue(uChn, WhichValue.MaxValue, 1033);
                    }
                    if (!string.IsNullOrEmpty(value) && DMDrvUIConverter != null)
                    {
                        DMDrvUIConverter.FromDeviceToUIValue(uChn, this.paraData, WhichValue.MaxValue, ref value);
                    }
                    return value;
                }
                else
                {
                    return null;
                }
            }
        }

        [Category("General")]
        [Description("BitSize")]
        public String BitSize
        {
            get
            {
                if (this.paraData != null)
                {
                    // Gives the numeric size as text, or null when there is no parameter.
                    return paraData.BitSize.ToString();
                }
                else
                {
                    return null;
                }
            }
        }

        [Category("General")]
        [Description("BitOffset")]
        public String BitOffset
        {
            get
            {
                if (this.paraData != null)
                {
                    // Gives the bit offset as text, or null when there is no parameter.
                    return paraData.BitOffs.ToString();
                }
                else
                {
                    return null;
                }
            }
        }

        [Category("General")]
        [DisplayName("Access (CoE) | Attribute (SoE)")]
        [Description("Access for CoE parameter or Attribute for SoE parameter")]
        public String Access
        {
            get
            {
                if (this.paraData != null)
                {
                    // CoE gives the text of its Access entry, or null if there is none. For SoE
                    // only SoEData gives an attribute, so SoE sub items give null.
                    if (this.paraData is CoEDataItem)
                    {
                        return (this.paraData as CoEDataItem).Access?.Value;
                    }
                    else if (this.paraData is SoEData)
                    {
                        return ((SoEData)this.paraData).AttributeInFile.ToString();
                    }
                }
                return null;
            }
        }

        [Browsable(false)]
        public virtual bool IsEnabled
        {
            get
            {
                // Editable means not read-only, checked per channel for SoE. Without a parameter
                // this is false, which also gives the gray brush.
                if (this.paraData != null)
                {
                    if (this.paraData is CoEDataItem)
                    {
                        return !((((CoEDataItem)this.paraData).IsReadOnly));
                    }
                    else if (this.paraData is SoEDataItem)
                    {
                        int uChn = this.ChannelId.HasValue ? ChannelId.Value : 0;
                        return !(((SoEDataItem)this.paraData).IsReadOnly(uChn));
                    }
                }
                return false;
            }
        }

        public event PropertyChangedEventHandler IsExpandedPropertyChanged;

        /// <summary>
        /// A separate event for listeners that only care about expansion, raised in addition to the
        /// normal property change.
        /// </summary>
        public void OnIsExpandedChanged()
        {
            if (this.IsExpandedPropertyChanged != null)
            {
                this.IsExpandedPropertyChanged(this, new PropertyChangedEventArgs(nameof(this.IsExpanded)));
            }
        }
        [Browsable(false)]
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                // Fires only when SetProperty reports a real change, so setting the same value
                // again raises nothing.
                if (this.SetProperty(ref this.isExpanded, value))
                {
                    this.OnIsExpandedChanged();
                }
            }
        }

        [Browsable(false)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public SortableObservableCollection<ParaViewModel> ParaViewModelItems
        {
            get
            {
                return paraViewModelItems;
            }
            set
            {
                // Replacing the collection raises a change; items added by Init go into the
                // collection created with the field.
                SetProperty(ref paraViewModelItems, value);
            }
        }

        [Browsable(false)]
        public bool HasItems { get { return paraViewModelItems == null ? false : paraViewModelItems.Count > 0; } }

        /// <summary>
        /// Refreshes curUnit from the set value unit. Unlike the value getters, the converter runs
        /// even when the unit is null, and through ref it can replace the unit.
        /// </summary>
        protected void UpdateUnit()
        {
            if (this.paraData != null)
            {
                int uChn = 0;
                if (this.paraData is CoEDataItem)
                {
                    // CoE takes its display unit directly; SoE asks for the channel's unit.
                    curUnit = (this.paraData as CoEDataItem).DisplayUnit;
                }
                else if (this.paraData is SoEDataItem)
                {
                    uChn = this.ChannelId.HasValue ? ChannelId.Value : 0;
                    curUnit = (this.paraData as SoEDataItem).GetChnUnit(uChn);
                }
                else
                {
                    curUnit = null;
                }
                if (DMDrvUIConverter != null)
                {
                    DMDrvUIConverter.FromDeviceToUIUnit(uChn, this.paraData, WhichValue.SetValue, ref curUnit);
                }
            }
            else
            {
                this.curUnit = null;
            }
        }
        [Category("General")]
        [Description("Unit")]
        public string Unit
        {
            get
            {
                // Refreshed on every read so callers get the current unit.
                UpdateUnit();
                return this.curUnit;
            }
        }

        /// <summary>
        /// Works like UpdateUnit but for the act value unit, passing ActValue to the converter.
        /// </summary>
        private void UpdateUnitOnline()
        {
            if (this.paraData != null)
            {
                int uChn = 0;
                if (this.paraData is CoEDataItem)
                {
                    curUnitOnline = (this.paraData as CoEDataItem).DisplayUnitAct;
                }
                else if (this.paraData is SoEDataItem)
                {
                    uChn = this.ChannelId.HasValue ? ChannelId.Value : 0;
                    curUnitOnline = (this.paraData as SoEDataItem).GetChnUnitAct(uChn);
                }
                else
                {
                    curUnitOnline = null;
                }
                if (DMDrvUIConverter != null)
                {
                    DMDrvUIConverter.FromDeviceToUIUnit(uChn, this.paraData, WhichValue.ActValue, ref curUnitOnline);
                }
            }
            else
            {
                this.curUnitOnline = null;
            }
        }
        [Category("General")]
        [Description("Online unit")]
        public string UnitOnline
        {
            get
            {
                // Refreshed on every read so callers get the current act unit.
                UpdateUnitOnline();
                return this.curUnitOnline;
            }
        }

        [Category("General")]
        [Description("Offline scaling formula for convert raw formatted value to offline display value.")]
        public string ScalingOffline
        {
            get
            {
                try
                {
                    // Only CoE items have scaling entries. A formatting error is logged to the
                    // debug output and gives null.
                    if (this.paraData is CoEDataItem)
                    {
                        return (this.paraData as CoEDataItem).ScalingEntry == null ? null : Extra.GetFormulaForDisplayValue((this.paraData as CoEDataItem).ScalingEntry, curCulture);
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }
                return null;
            }
        }

        [Category("General")]
        [Description("Online scaling formula for convert raw formatted value to online display value.")]
        public string ScalingOnline
        {
            get
            {
                try
                {
                    // Same as ScalingOffline but uses the act value's scaling entry.
                    if (this.paraData is CoEDataItem)
                    {
                        return (this.paraData as CoEDataItem).ScalingEntryAct == null ? null : Extra.GetFormulaForDisplayValue((this.paraData as CoEDataItem).ScalingEntryAct, curCulture);
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.Message);
                }
                return null;
            }
        }

        [Browsable(false)]
        public bool IsActSetValueNotSame
        {
            get 
            {
                // Reading Unit and UnitOnline refreshes curUnit and curUnitOnline before they are
                // compared. Both comparisons ignore case. Example: act "10 mm" and set "10 MM"
                // count as the same. An empty act value is never reported as different.
                return !string.IsNullOrEmpty(this.ActValue) 
                    && ((string.Compare(this.ActValue, this.SetValue, true) != 0)
                    || (!string.IsNullOrEmpty(this.Unit) && !string.IsNullOrEmpty(this.UnitOnline) && string.Compare(this.curUnit, curUnitOnline, true) != 0)); 
            }
        }

        [Browsable(false)]
        public Brush DisplayValueBrush  
        { 
            get
            {
                // A mismatch wins over read-only, so a read-only parameter whose values differ
                // still shows red.
                if (IsActSetValueNotSame)
                {
                    return notSameBrush;
                }
                else if (!this.IsEnabled)
                {
                    return this.disabledBrush;
                }
                else
                {
                    return normalBrush;
                }
            }
        }

        /// <summary>
        /// Filled only for editable bool parameters; it stays null otherwise.
        /// </summary>
        [Browsable(false)]
        public List<bool> ComboBoxItemsBool 
        {
            get;
            private set;
        }

        /// <summary>
        /// Enum texts in EnumInfos order; it stays null for parameters without enum entries.
        /// </summary>
        [Browsable(false)]
        public List<string> ComboBoxItemsString
        {
            get;
            private set;
        }

        /// <summary>
        /// Missing channels count as 0. Parameters that are neither CoE nor SoE also give null
        /// through the ?. operator.
        /// </summary>
        [Browsable(false)]
        /// <summary>The set value as a number in its display unit; null when there is no parameter or no number.</summary>
        public double? DoubleValue => ParaData is CoEDataItem coe ? coe.TryGetDoubleValueInUnit(WhichValue.SetValue, CurrentCulture)
            : (ParaData as SoEDataItem)?.TryGetDoubleValueInUnit(ChannelId ?? 0, WhichValue.SetValue, CurrentCulture);

        /// <summary>
        /// The setter raises no notification and does not rerun Init, so Name, Comment and enum
        /// texts keep the culture they were built with. Value getters use the new culture from the
        /// next read.
        /// </summary>
        public CultureInfo CurrentCulture
        {
            get
            {
                return curCulture;
            }
            set
            {
                curCulture = value;
            }
        }

        /// <summary>
        /// A CoE sub item shows index and subindex together, for example "0x6040:02".
        /// </summary>
        private void InitWithCoEDataItem(CoEDataItem coEDataItem)
        {
            // The chained assignment gives DisplayIndex, SortIndex and Index the same string.
            string sortIndex = this.DisplayIndex = this.SortIndex = string.Format("0x{0:X4}", coEDataItem.Index) + string.Format(":{0:X2}", coEDataItem.SubIndex);
            this.Index = sortIndex;
            this.Name = coEDataItem.GetCultureName(curCulture.LCID);
            this.Comment = Extra.GetCultureName(coEDataItem.Comments.ToArray(), curCulture.LCID);
            if (coEDataItem.ValueType != null)
            {
                this.DataType = coEDataItem.ValueType.ToString();
            }
            this.InitWithCoE(coEDataItem);
        }

        private void InitWithCoEData(CoEData coEData)
        {
            // A CoE object shows only its index, for example "0x6040".
            string sortIndex = this.DisplayIndex = this.SortIndex = string.Format("0x{0:X4}", coEData.Index);
            this.Index = sortIndex;
            this.Name = coEData.GetCultureName(curCulture.LCID);
            this.Comment = Extra.GetCultureName(coEData.Comments.ToArray(), curCulture.LCID);
            if (coEData.ValueType != null)
            {
                this.DataType = coEData.ValueType.ToString();
            }
            this.InitWithCoE(coEData);
        }

        private void InitWithCoE(CoEDataItem coEData)
        {
            // For CoE, enum entries take precedence over the bool list; InitWithSoE checks bool
            // first.
            if (coEData.EnumInfos.Count > 0)
            {
                this.ComboBoxItemsString = new List<string>();
                for (int i = 0; i < coEData.EnumInfos.Count; i++)
                {
                    EnumInfoType info = coEData.EnumInfos[i];
                    this.ComboBoxItemsString.Add(coEData.GetEnumText(info, curCulture.LCID));
                }
            }
            else if ((coEData.ValueType == typeof(bool)) && this.IsEnabled)
            {
                this.ComboBoxItemsBool = new List<bool> { true, false };
            }
            // Notifications are raised before the children are added; each child raises its own in
            // its constructor.
            this.updateView();

            // Each child gets the same channel, and its constructor runs Init again, so
            // grandchildren are built recursively.
            foreach (ParaData tmpPara in coEData.Items)
            {
                this.ParaViewModelItems.Add(new ParaViewModel(tmpPara, this.ChannelId));
            }
        }

        private void InitWithSoEDataItem(SoEDataItem soEDataItem)
        {
            // Index and DisplayIndex can differ here, and SortIndex follows the numeric index so
            // sorting ignores the path text.
            this.Index = soEDataItem.GetPath(true);
            this.SortIndex = "0x" + string.Format("{0:X4}", soEDataItem.Index);
            // Without this check DisplayIndex stays null, and ToString falls back to IDN, top
            // parameter name and display path.
            if (DMUtil.CheckIfIsDeveloper())
            {
                this.DisplayIndex = this.Index;
            }
            this.Name = soEDataItem.GetCultureName(curCulture.LCID);
            this.Comment = Extra.GetCultureName(soEDataItem.Comments.ToArray(), curCulture.LCID);
            if(soEDataItem.ValueType != null)
            {
                this.DataType = soEDataItem.ValueType.ToString();
            }
            this.InitWithSoE(soEDataItem);
        }
        private void InitWithSoEData(SoEData soEData)
        {
            // Index and DisplayIndex are the IDN text, while SortIndex uses the hex index.
            this.Index = this.DisplayIndex = String.Format("{0}", soEData.IDN);
            this.SortIndex = "0x" + string.Format("{0:X4}", soEData.Index);
            this.Name = soEData.GetCultureName(curCulture.LCID);
            this.Comment = Extra.GetCultureName(soEData.Comments.ToArray(), curCulture.LCID);
            if (soEData.ValueType != null)
            {
                this.DataType = soEData.ValueType.ToString();
            }
            this.IsPassWord = soEData.IsPassWord;
            this.PossibleMembers = soEData.PossibleMembers;
            this.IsSimpleArrayList = soEData.IsSimpleArrayList;
            // Parameters with possible members or a simple array list get no combo lists and no
            // child nodes; ShowPopup and ShowList cover them.
            if (this.PossibleMembers == null || this.PossibleMembers.Count <= 0)
            {
                if (!IsSimpleArrayList)
                {
                    this.InitWithSoE(soEData);
                }
            }
        }

        private void InitWithSoE(SoEDataItem soEData)
        {
            // For SoE the bool list is checked before enum entries, the reverse of InitWithCoE.
            if ((soEData.ValueType == typeof(bool)) && this.IsEnabled)
            {
                this.ComboBoxItemsBool = new List<bool> { true, false };
            }
            else if (soEData.EnumInfos.Count > 0)
            {
                this.ComboBoxItemsString = new List<string>();
                for (int i = 0; i < soEData.EnumInfos.Count; i++)
                {
                    EnumInfoType info = soEData.EnumInfos[i];
                    this.ComboBoxItemsString.Add(soEData.GetEnumText(info, curCulture.LCID));
                }
            }
            this.updateView();

            // Each item becomes a child node on the same channel.
            foreach (ParaData tmpPara in soEData.Items)
            {
                this.ParaViewModelItems.Add(new ParaViewModel(tmpPara, this.ChannelId));
            }
        }
        /// <summary>
        /// The getters recompute on read, so raising these names is what makes bindings fetch fresh
        /// values after the parameter data changes. ParaInfo is included because it repeats the
        /// values as text.
        /// </summary>
        internal void updateView()
        {
            this.OnPropertyChanged(nameof(ActValue));
            this.OnPropertyChanged(nameof(UnitOnline));
            this.OnPropertyChanged(nameof(SetValue));
            this.OnPropertyChanged(nameof(IsActSetValueNotSame));
            this.OnPropertyChanged(nameof(DisplayValueBrush));
            this.OnPropertyChanged(nameof(DefaultValue));
            this.OnPropertyChanged(nameof(MinValue));
            this.OnPropertyChanged(nameof(MaxValue));
            this.OnPropertyChanged(nameof(Unit));
            this.OnPropertyChanged(nameof(ParaInfo));
        }

        private void HideProperty(string propName, bool visible)
        {
            // The Browsable attribute is looked up on the type's property descriptor and its
            // private "browsable" field is set through reflection. The change therefore applies to
            // the attribute object for the type, not to this instance. propName must name a
            // property of this type.
            BrowsableAttribute attrib = (BrowsableAttribute)TypeDescriptor.GetProperties(this.GetType())[propName].Attributes[typeof(BrowsableAttribute)];
            attrib.GetType().GetField("browsable", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(attrib, visible);
        }
        #endregion
        #region Helper methods

        [Browsable(false)]
        public string ExpandKey
        {
            get
            {
                // The index string identifies the node for expansion tracking.
                return this.Index;
            }
        }

        public IEnumerable GetItems()
        {
            // Returns null instead of an empty collection when there are no children.
            if(ParaViewModelItems == null || paraViewModelItems.Count <= 0)
            {
                return null;
            }
            else
            {
                return ParaViewModelItems;
            }
        }
        #endregion
        #region Overridden Methods
        public override string ToString()
        {
            // Builds a multi-line text: a header, then act, set, min, default and max values, each
            // with its unit. Without a parameter it gives the localized "no parameter" text.
            if (this.paraData != null)
            {
                StringBuilder sb = new StringBuilder();
                // Even though DisplayIndex decides the branch, the header shows Index followed by
                // the name and any converter info.
                if (!string.IsNullOrEmpty(this.DisplayIndex))
                {
                    sb.Append(this.Index);
                    if (!string.IsNullOrEmpty(this.Name))
                    {
                        sb.Append(": " + this.Name);
                    }
                    if (DMDrvUIConverter != null)
                    {
                        int uChn = this.ChannelId.HasValue ? ChannelId.Value : 0;
                        string convertInfo = DMDrvUIConverter.GetConvertInfo(uChn, this.paraData);
                        if (!string.IsNullOrEmpty(convertInfo))
                        {
                            sb.Append(convertInfo);
                        }
                    }
                }
                else if (this.paraData is SoEDataItem)
                {
                    // SoE sub items without a DisplayIndex show IDN and the top parameter's name
                    // on the first line and the display path on the second.
                    sb.Append(string.Format("{0}: {1}"
                        , (this.paraData as SoEDataItem).IDN
                        , this.paraData.GetTopPara().Name));
                    sb.AppendLine();
                    sb.Append(string.Format("SubItem: {0}", this.paraData.GetDisplayPath(curCulture)));
                }

                // The act value line appears only for editable parameters.
                if (IsEnabled)
                {
                    if (!string.IsNullOrEmpty(this.ActValue))
                    {
                        sb.AppendLine();
                        sb.AppendFormat(Strings.Actual_value + ": {0} {1}", this.ActValue, this.UnitOnline);
                    }
                }
                // The min, default and max lines read curUnit directly, so it is refreshed here
                // first.
                this.UpdateUnit();
                if (!string.IsNullOrEmpty(this.SetValue))
                {
                    sb.AppendLine();
                    sb.AppendFormat(Strings.Set_value + ": {0} {1}", this.SetValue, this.curUnit);
                }
                if (!string.IsNullOrEmpty(this.MinValue))
                {
                    sb.AppendLine();
                    sb.AppendFormat(Strings.Min_value + ": {0} {1}", this.MinValue, this.curUnit);
                }
                if (!string.IsNullOrEmpty(this.DefaultValue))
                {
                    sb.AppendLine();
                    sb.AppendFormat(Strings.Default_value + ": {0} {1}", this.DefaultValue, this.curUnit);
                }
                if (!string.IsNullOrEmpty(this.MaxValue))
                {
                    sb.AppendLine();
                    sb.AppendFormat(Strings.Max_value + ": {0} {1}", this.MaxValue, this.curUnit);
                }
                return sb.ToString();
            }
            else
            {
                return Strings.no_parameter;
            }
        }

        [Browsable(false)]
        public virtual string ParaInfo
        {
            get
            {
                // Raised by updateView, so any text bound to this property shows the current
                // values.
                return ToString();
            }
        }
        #endregion
    }
}
