/*
 * Lets a regenerator drive choose which power-supply or regenerator DC links it is connected to,
 * and writes that choice into each linked drive's data. Update fills the groups from the project's
 * DC links, sorted by product series. Entries already linked to this drive start selected, and
 * entries linked to another drive are locked. Grouped_PropertyChanged keeps connections to a
 * single series at a time. OnOkButton writes or clears each entry's connection and saves it, while
 * Reset clears every editable entry. Update must run first, because it sets the drive logic and
 * drive reference that the other members read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Privalix.TcDriveCommon;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Dialog model for one regenerator drive. Its drive logic, drive reference and drive data are
    /// private and are assigned only by Update.
    /// </summary>
    public class DCLinkConnectionConfigViewModel : DMDialogVMBase
    {
        public DCLinkConnectionConfigViewModel()
        {
            this.IsOkButtonEnabled = true;
            this.GroupedDClinkViewModels = new ObservableCollection<GroupedDCLinkViewModel>();
        }

        /// <summary>
        /// Called when the OK button has been pressed.
        /// </summary>
        internal override async Task OnOkButton()
        {
            // Only entries with drive data that are a power supply with infeed data or a
            // regenerator with regenerator data are processed. Each such entry is saved, changed
            // or not, and all other entries are left untouched and unsaved.
            foreach (var item in GroupedDClinkViewModels)
            {
                foreach (var drvRefItem in item.DClinkVieModels)
                {
                    if (drvRefItem.DrvData != null)
                    {
                        if (drvRefItem.DrvData.IsPowerSupply && drvRefItem.DrvData.Infeed != null)
                        {
                            if (drvRefItem.IsSelected)
                            {
                                if (drvRefItem.DrvData.Infeed.ConnectedRegen == null)
                                    drvRefItem.DrvData.Infeed.ConnectedRegen = new ConnectedRegenType();

                                // This relative path must equal the one Update compares against.
                                // If it did not, a connection saved here would not show as
                                // selected the next time the dialog opens.
                                drvRefItem.DrvData.Infeed.ConnectedRegen.ConnectedPath = DMUtil.GetRelativePath(this.DrvRef.FileName, this.DrvLogic.ProjectDirectory);
                                drvRefItem.DrvData.Infeed.ConnectedRegen.RegenDriveRef = this.DrvRef;
                            }
                            else if (!drvRefItem.IsReadOnly)
                            {
                                // An unselected read-only entry is linked to another drive, so its
                                // connection is kept rather than cleared.
                                drvRefItem.DrvData.Infeed.ConnectedRegen = null;
                            }

                            this.DrvLogic.SaveDriveData(drvRefItem.DrvRef, true);
                        }
                        else if (drvRefItem.DrvData.IsRegenerator && drvRefItem.DrvData.Regenerator != null)
                        {
                            if (drvRefItem.IsSelected)
                            {
                                if (drvRefItem.DrvData.Regenerator.ConnectedRegen == null)
                                    drvRefItem.DrvData.Regenerator.ConnectedRegen = new ConnectedRegenType();

                                drvRefItem.DrvData.Regenerator.ConnectedRegen.ConnectedPath = DMUtil.GetRelativePath(this.DrvRef.FileName, this.DrvLogic.ProjectDirectory);
                                drvRefItem.DrvData.Regenerator.ConnectedRegen.RegenDriveRef = this.DrvRef;
                            }
                            else if (!drvRefItem.IsReadOnly)
                            {
                                drvRefItem.DrvData.Regenerator.ConnectedRegen = null;
                            }

                            this.DrvLogic.SaveDriveData(drvRefItem.DrvRef, true);
                        }
                    }
                }
            }

            // The base handler runs only after every save above has been issued.
            await base.OnOkButton();
        }

        /// <summary>
        /// Removes the connection from every editable entry with drive data and saves that entry,
        /// whatever its type. Read-only entries keep their links to other drives and are not saved.
        /// </summary>
        internal void Reset()
        {
            foreach (var item in GroupedDClinkViewModels)
            {
                foreach (var drvRefItem in item.DClinkVieModels)
                {
                    if (!drvRefItem.IsReadOnly && drvRefItem.DrvData != null)
                    {
                        if (drvRefItem.DrvData.IsPowerSupply && drvRefItem.DrvData.Infeed != null)
                        {
                            drvRefItem.DrvData.Infeed.ConnectedRegen = null;
                        }
                        else if (drvRefItem.DrvData.IsRegenerator && drvRefItem.DrvData.Regenerator != null)
                        {
                            drvRefItem.DrvData.Regenerator.ConnectedRegen = null;
                        }

                        this.DrvLogic.SaveDriveData(drvRefItem.DrvRef, true);
                    }
                }
            }
        }

        public ObservableCollection<GroupedDCLinkViewModel> GroupedDClinkViewModels { get; private set; }

        /// <summary>
        /// False both when the collection is empty and when it is null.
        /// </summary>
        public bool HasGroupedDClinkViewModels { get { return GroupedDClinkViewModels?.Count > 0; } }

        private string info;
        public string Info 
        {
            get { return info; } 
            set { this.SetProperty(ref info, value); }
        }

        public bool IsDCLinkConnected
        {
            // True when any group has at least one selected entry.
            get { return GroupedDClinkViewModels.FirstOrDefault(p => p.DClinkVieModels?.FirstOrDefault(d => d.IsSelected) != null) != null; }
        }

        /// <summary>
        /// Joins the names of selected entries in group order, separated by "; ". For example,
        /// selected entries A and B give "A; B", and no selection gives an empty string.
        /// </summary>
        public string GetConnectedDCLinks()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in GroupedDClinkViewModels)
            {
                foreach (var drvTreeItem in item.DClinkVieModels)
                {
                    if (drvTreeItem.IsSelected)
                    {
                        if (sb.Length > 0) 
                        {
                            sb.Append(";");
                            sb.Append(" ");
                        }
                        sb.Append(drvTreeItem.DrvData.Name);
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The list is rebuilt only when this drive's revision matches the AX8820 pattern and the
        /// drive is a regenerator. Otherwise the groups and Info keep their previous state. Any
        /// exception is passed to the drive logic's report instead of being thrown.
        /// </summary>
        internal void Update(DriveLogic driveLogic, DriveRefType drvRefType, bool isReadOnly)
        {
            try
            {
                this.DrvLogic = driveLogic;
                this.DrvRef = drvRefType;
                this.DrvData = this.DrvRef?.Data;

                if (!string.IsNullOrEmpty(this.DrvData?.ProductRevision) && Regex.IsMatch(this.DrvData.ProductRevision, DriveLogic.AX8820))
                {
                    // Maps each revision pattern to a group name. An entry goes into the group of
                    // the first key whose pattern matches its revision, and entries that match no
                    // key are left out.
                    Dictionary<string, string> dictRevisionExp = new Dictionary<string, string>
                    {
                        { DriveLogic.AX5xxx, "AX5000" },
                        { DriveLogic.AX8xxx, "AX8000" },
                        { DriveLogic.AX8820, "AX8820" }
                    };
                    if (this.DrvLogic?.DMProj != null && this.DrvRef != null && this.DrvData != null && this.DrvData.IsRegenerator)
                    {
                        // Refreshes the project's DC-link list before it is read below.
                        this.DrvLogic.UpdateDCLinks();

                        if (!isReadOnly)
                        {
                            // Handlers are detached from the old groups before they are cleared,
                            // mirroring the attach at the end of the editable path.
                            foreach (var item in GroupedDClinkViewModels) item.PropertyChanged -= Grouped_PropertyChanged;
                        }

                        GroupedDClinkViewModels.Clear();

                        if (this.DrvLogic.DMProj.DCLinks?.Count > 0)
                        {
                            foreach (var drvRef in this.DrvLogic.DMProj.DCLinks)
                            {
                                var drvRefItem = DMUtil.GetDriveRef(drvRef);
                                // Skips entries without drive data and the current drive itself,
                                // so a drive never lists itself as a DC link.
                                if (drvRefItem?.Data != null && drvRefItem != this.DrvRef)
                                {
                                    string serieKey = string.IsNullOrEmpty(drvRefItem?.Data?.ProductRevision) ? null :
                                        dictRevisionExp.Keys.FirstOrDefault(p => Regex.IsMatch(drvRefItem.Data.ProductRevision, p));
                                    if (!string.IsNullOrEmpty(serieKey))
                                    {
                                        GroupedDCLinkViewModel groupedDCLinkViewModel = GroupedDClinkViewModels.FirstOrDefault(g => g.SerieKey == serieKey);
                                        if (groupedDCLinkViewModel == null)
                                        {
                                            groupedDCLinkViewModel = new GroupedDCLinkViewModel() { SerieKey = serieKey, GroupName = dictRevisionExp[serieKey] };
                                            GroupedDClinkViewModels.Add(groupedDCLinkViewModel);
                                        }

                                        DriveRefTypeTreeViewModel vm = new DriveRefTypeTreeViewModel(null, drvRef);
                                        groupedDCLinkViewModel.DClinkVieModels.Add(vm);

                                        string linkPath = DriveManagerPrj.GetDCLinkConnectedRegenPath(drvRef);
                                        // An entry is selected when its recorded connection path
                                        // equals this drive's project-relative path.
                                        vm.IsSelected = !string.IsNullOrEmpty(linkPath) && linkPath == DMUtil.GetRelativePath(this.DrvRef.FileName, this.DrvLogic.ProjectDirectory);

                                        // An entry already linked to a different drive is locked,
                                        // and its info names that drive's file without the
                                        // extension. For example, a path ending in Regen2.xml
                                        // shows as "Already connected with Regen2".
                                        if (!string.IsNullOrEmpty(linkPath) && !vm.IsSelected)
                                        {
                                            vm.IsReadOnly = true;
                                            vm.Info = "Already connected with " + System.IO.Path.GetFileNameWithoutExtension(linkPath);
                                        }
                                        // A group starts selected when any of its entries is
                                        // already connected to this drive.
                                        if (vm.IsSelected)
                                            groupedDCLinkViewModel.IsSelected = true;
                                    }
                                }
                            }
                        }

                        if (isReadOnly)
                        {
                            foreach (var item in GroupedDClinkViewModels)
                            {
                                item.IsEnabled = false;
                                foreach (var item2 in item.DClinkVieModels) item2.IsEnabled = false;
                            }
                        }
                        else
                        {
                            foreach (var item in GroupedDClinkViewModels)
                            {
                                // Entries are enabled only inside a selected group and only when
                                // not locked. When nothing is connected yet, every entry stays
                                // disabled until the user selects a group.
                                foreach (var item2 in item.DClinkVieModels) item2.IsEnabled = item.IsSelected && !item2.IsReadOnly;
                                item.PropertyChanged += Grouped_PropertyChanged;
                            }
                        }

                        // Raised by hand because this property is computed and has no setter to
                        // raise it.
                        RaisePropertyChanged(nameof(HasGroupedDClinkViewModels));
                        // With no usable groups, Info lists the supported series, for example "No
                        // supported DCLink (AX5000; AX8000; AX8820) can be found.".
                        Info = HasGroupedDClinkViewModels ? string.Empty : 
                            "No supported DCLink (" + string.Join("; ", dictRevisionExp.Values) + ") can be found.";
                    }
                }
            }
            catch (Exception exc)
            {
                this.DrvLogic?.WriteReport(exc);
            }
        }

        /// <summary>
        /// Selecting a group clears and disables any other group that has a selected or enabled
        /// entry, so connections stay within one series. It then enables the chosen group's
        /// unlocked entries. Deselecting a group changes nothing here. Setting IsSelected to false
        /// on other groups calls this handler again, but that call returns at once.
        /// </summary>
        private void Grouped_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            GroupedDCLinkViewModel groupedDCLinkViewModel = sender as GroupedDCLinkViewModel;
            if (groupedDCLinkViewModel != null && e.PropertyName == nameof(GroupedDCLinkViewModel.IsSelected))
            {
                if (groupedDCLinkViewModel.IsSelected)
                {
                    foreach (var item in GroupedDClinkViewModels)
                    {
                        if (item.SerieKey != groupedDCLinkViewModel.SerieKey)
                        {
                            if (item.IsSelected || item.DClinkVieModels.Any(d => d.IsSelected || d.IsEnabled))
                            {
                                item.IsSelected = false;
                                foreach (var item2 in item.DClinkVieModels) 
                                { 
                                    item2.IsSelected = false; 
                                    item2.IsEnabled = false;
                                }
                            }
                        }
                    }

                    foreach (var item in groupedDCLinkViewModel.DClinkVieModels)
                    {
                        if (!item.IsReadOnly)
                        {
                            item.IsEnabled = true;
                        }
                    }
                }
            }
        }

        private DriveLogic DrvLogic;
        private DriveRefType DrvRef;
        private TcDMDrive DrvData;
    }

    /// <summary>
    /// One product-series group in the dialog. SerieKey holds the revision pattern that matched its
    /// entries, and GroupName holds the label shown for it.
    /// </summary>
    public class GroupedDCLinkViewModel : Privalix.TcDriveUICommon.ViewModels.ObservableObject
    {
        public GroupedDCLinkViewModel()
        {
            this.DClinkVieModels = new ObservableCollection<DriveRefTypeTreeViewModel>();
        }
        public string SerieKey { get; set; }

        public string GroupName { get; set; }

        private bool isSelected;
        public bool IsSelected { get { return isSelected; } set { this.SetProperty(ref isSelected, value); } }

        /// <summary>
        /// Starts enabled. Update sets it to false when the dialog opens read-only.
        /// </summary>
        private bool isEnabled = true;
        public bool IsEnabled { get { return isEnabled; } set { this.SetProperty(ref isEnabled, value); } }

        public ObservableCollection<DriveRefTypeTreeViewModel> DClinkVieModels { get; private set; }
    }

    /// <summary>
    /// Tree node for a drive reference. The constructor resolves the drive reference and its data,
    /// uses the drive name as its text, and builds child nodes for each container item right away,
    /// recursing through nested containers.
    /// </summary>
    public class DriveRefTypeTreeViewModel : TreeViewItemViewModel
    {
        public DriveRefTypeTreeViewModel(TreeViewItemViewModel parent, IDriveRefTypeContainer driveRefTypeContainer) 
            : base(parent, false)
        {
            this.driveRefTypeContainer = driveRefTypeContainer;
            this.DrvRef = DMUtil.GetDriveRef(driveRefTypeContainer);
            this.DrvData = this.DrvRef?.Data;

            this.Text = this.DrvData?.Name;
            this.LoadChildren();
        }

        private bool isReadOnly;
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set { this.SetProperty(ref isReadOnly, value); }
        }

        /// <summary>
        /// True for root nodes, which includes the entries Update creates, since it passes a null
        /// parent.
        /// </summary>
        public bool IsTop
        {
            get { return this.Parent == null; }
        }

        public IDriveRefTypeContainer DriveRefTypeContainer
        { 
            get
            {
                return this.driveRefTypeContainer;
            }
        }

        public DriveRefType DrvRef { get; private set; }
        public TcDMDrive DrvData { get; private set; }

        /// <summary>
        /// Recursion stops at containers with no items, because they add no children.
        /// </summary>
        protected override void LoadChildren()
        {
            if (this.driveRefTypeContainer?.ContainerItems?.Count > 0)
            {
                foreach (var item in this.driveRefTypeContainer.ContainerItems)
                {
                    this.Children.Add(new DriveRefTypeTreeViewModel(this, item));
                }
            }
        }

        private IDriveRefTypeContainer driveRefTypeContainer;
    }
}
