using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    ///     The view model shown as a dialog, for the operation of linking a drive device/channel  with an NC/CNC axis item.
    /// </summary>
    public class LinkWithNcItemViewModel : DMDialogVMBase
    {
        TwinCATLogic twinCATLogic;
        DMInverterChannelType drvChannel;

        public LinkWithNcItemViewModel()
        {
        }

        public LinkWithNcItemViewModel(TwinCATLogic twinCATLogic, IDriveTree drvTree)
        {
            this.twinCATLogic = twinCATLogic;
            // The cast throws for a tree node that is not a channel. A null node leaves the
            // commands and the list uninitialized, so only the guarded paths work then.
            drvChannel = (DMInverterChannelType)drvTree;
            if (drvChannel != null)
                Init();
        }

        void Init()
        {
            AvailableNcCncItems = new ObservableCollection<NcCncAxisViewModel>();

            //The NewAndLinkNcCncItemCommand command
            NewAndLinkNcCncItemCommand = new RelayCommand(p => GenerateAndLinkNewNcCncItem());
            //The LinkNcCncItemCommand command
            LinkNcCncItemCommand = new RelayCommand(p => LinkSelectedNcCncItem());
            //The DeleteNcCncItemCommand command
            DeleteNcCncItemCommand = new RelayCommand(p => DeleteSelectedNcCncItem());
            //The UnlinkCurrentNcCncItemCommand command
            UnlinkCurrentNcCncItemCommand = new RelayCommand(p => UnlinkCurrentNcItem());

            // Read once when the dialog opens; these flags are not refreshed after later changes.
            HasNC = (twinCATLogic != null) && twinCATLogic.NcCncMcConfig.HasNC;
            HasCNC = (twinCATLogic != null) && twinCATLogic.NcCncMcConfig.HasCNC;
            HasMC = (twinCATLogic != null) && twinCATLogic.NcCncMcConfig.HasMC;

            if (twinCATLogic != null && twinCATLogic.NcCncMcConfig != null)
            {
                if (HasMC)
                    MCProjects = twinCATLogic.NcCncMcConfig.GetAllMCProjects();
                // The current link is read before the axis type is set, because the type and the
                // project are taken from it. A channel with no link falls back to NC.
                CurrentNcCncItem = new NcCncAxisViewModel(twinCATLogic, twinCATLogic.NcCncMcConfig.GetLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId));
                if (curNcCncItem != null && curNcCncItem.Type != NcCncMcAxisType.Unknown)
                {
                    // While curNcCncMcAxisType still holds its NC default, a linked NC axis
                    // changes nothing through this setter, so no refresh runs here; UpateUI covers
                    // it.
                    CurrentNcCncMcAxisType = curNcCncItem.Type;
                    // Written to the field, not to SelectedMCProject, so the list refresh and the
                    // name suggestion do not run here; UpateUI below runs them once.
                    selMCProject = curNcCncItem.MCProject;
                }
                else
                    CurrentNcCncMcAxisType = NcCncMcAxisType.NC;
            }

            UpateUI();
        }

        /// <summary>
        /// Update the controlls
        /// </summary>
        void UpateUI()
        {
            if (twinCATLogic != null && twinCATLogic.NcCncMcConfig != null)
            {
                // The link is read again on every refresh, because link, unlink and delete change
                // it in the config.
                CurrentNcCncItem = new NcCncAxisViewModel(twinCATLogic, twinCATLogic.NcCncMcConfig.GetLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId));
                // Must run before the list refresh and the name suggestion, as both filter by the
                // project it selects.
                RefreshMCProjectRelated();
                RefreshAvailableNcCncItems();
                RaisePropertyChanged("IsLinkEnabled");
                SuggestNewAxisName();
            }
        }

        /// <summary>
        /// Refresh the MC project related properties and controlls
        /// </summary>
        private void RefreshMCProjectRelated()
        {
            if (CurrentNcCncMcAxisType == NcCncMcAxisType.MC)
            {
                MCProjects = twinCATLogic.NcCncMcConfig.GetAllMCProjects();
                RaisePropertyChanged("MCProjects");
                if (MCProjects?.Count > 0)
                {
                    // Keeps the project of the linked MC axis when there is one. Otherwise the
                    // first project is chosen, so the axis list is never filtered by a project
                    // that is absent.
                    if (CurrentNcCncItem != null && CurrentNcCncItem.Type == NcCncMcAxisType.MC)
                        selMCProject = CurrentNcCncItem.MCProject;
                    else
                        selMCProject = MCProjects?.FirstOrDefault();
                    // Raised by hand because selMCProject is set without its setter, to avoid a
                    // second refresh.
                    RaisePropertyChanged("SelectedMCProject");
                }
            }
            // Raised even when the type is not MC, so the project selector hides after switching
            // away.
            RaisePropertyChanged("IsMCProjetsVisible");
        }

        /// <summary>
        /// Suggest a new axis name according to the current axis type and all the available axes names
        /// </summary>
        void SuggestNewAxisName()
        {
            // Starts at 0, so with no numbered axes the suggestion is "Axis 1" or "Axis_1"; a
            // negative trailing number never lowers it below that.
            int idx = 0;
            if (twinCATLogic != null && twinCATLogic.NcCncMcConfig != null)
            {
                var ncCncMcItems = twinCATLogic.NcCncMcConfig.GetAllNcCncMcAxis(curNcCncMcAxisType, SelectedMCProject);
                if (ncCncMcItems != null)
                {
                    foreach (var item in ncCncMcItems)
                    {
                        // Only the last token after splitting on '_' or ' ' counts, so "Axis 3"
                        // and "Axis_7" both yield a number, while a name whose last token is not
                        // an integer adds nothing. Example: existing "Axis 2", "Axis_5" and
                        // "Spindle" give idx 5, so the suggestion is "Axis 6" for NC or MC and
                        // "Axis_6" for CNC.
                        var splits = item.Name.Split('_', ' ');
                        if (splits != null && splits.Length > 0)
                        {
                            string digitStr = splits[splits.Length - 1];
                            int digitVal = 0;
                            if (!string.IsNullOrEmpty(digitStr) && int.TryParse(digitStr, out digitVal))
                                idx = Math.Max(digitVal, idx);
                        }
                    }
                }

                // For the none type no branch runs and the previous suggestion stays in
                // NewNcCncItemName.
                if (curNcCncMcAxisType == NcCncMcAxisType.NC || curNcCncMcAxisType == NcCncMcAxisType.MC)
                    NewNcCncItemName = string.Format("Axis {0}", idx + 1);
                else if (curNcCncMcAxisType == NcCncMcAxisType.CNC)
                    NewNcCncItemName = string.Format("Axis_{0}", idx + 1);
            }

        }

        /// <summary>
        /// Refresh the available NC-CNC axis items
        /// </summary>
        void RefreshAvailableNcCncItems()
        {
            // The list is rebuilt rather than patched, so SelectedNcCncItem may point to an item
            // that is no longer listed.
            AvailableNcCncItems.Clear();
            foreach (var item in twinCATLogic.NcCncMcConfig.GetAvailableNcCncMcAxis(curNcCncMcAxisType, selMCProject))
                AvailableNcCncItems.Add(new NcCncAxisViewModel(twinCATLogic, new LinkedNcCncMcItem() { SmTreeItem = item, NcCncMcAxisType = curNcCncMcAxisType, MCProject = selMCProject }));
        }

        /// <summary>
        /// If there is any NC axis item in the config file
        /// </summary>
        public bool HasNC { get; private set; }

        /// <summary>
        /// If there is any CNC axis item in the config file
        /// </summary>
        public bool HasCNC { get; private set; }

        /// <summary>
        /// If there is any MC axis item in the config file
        /// </summary>
        public bool HasMC { get; private set; }

        /// <summary>
        /// Get all the available axis projects in the config file
        /// </summary>
        public List<string> MCProjects { get; private set; }

        string selMCProject;

        /// <summary>
        /// Get/set the current selected axis project in the config file
        /// </summary>
        public string SelectedMCProject
        {
            get
            {
                return selMCProject;
            }
            set
            {
                // Only a real change refreshes the list and the name, because project names differ
                // between projects.
                if (SetProperty(ref selMCProject, value, "SelectedMCProject"))
                {
                    RefreshAvailableNcCncItems();
                    SuggestNewAxisName();
                }
            }
        }

        /// <summary>
        /// If the MC axis projects are visible
        /// </summary>
        public bool IsMCProjetsVisible
        {
            get
            {
                return (curNcCncMcAxisType == NcCncMcAxisType.MC) && (MCProjects?.Count > 0);
            }
        }

        NcCncMcAxisType curNcCncMcAxisType = NcCncMcAxisType.NC;

        /// <summary>
        /// Get/set the current NC/CNC/MC axis link type
        /// </summary>
        public NcCncMcAxisType CurrentNcCncMcAxisType
        {
            get
            {
                return curNcCncMcAxisType;
            }
            set
            {
                // The order matters: the MC project must be settled before the list and the
                // suggested name are filtered by type and project.
                if (SetProperty(ref curNcCncMcAxisType, value, "CurrentNcCncMcAxisType"))
                {
                    RefreshMCProjectRelated();
                    RefreshAvailableNcCncItems();
                    SuggestNewAxisName();
                }
            }
        }

        /// <summary>
        /// Get the command handler for generating and linking a new NC/CNC axis item
        /// </summary>
        public ICommand NewAndLinkNcCncItemCommand { get; private set; }

        /// <summary>
        /// Get the command handler for linking the currently selected NC/CNC axis item
        /// </summary>
        public ICommand LinkNcCncItemCommand { get; private set; }

        /// <summary>
        /// Get the command handler for unlinking the current NC/CNC axis item
        /// </summary>
        public ICommand UnlinkCurrentNcCncItemCommand { get; private set; }

        /// <summary>
        /// Get the command handler for deleting the current NC/CNC axis item
        /// </summary>
        public ICommand DeleteNcCncItemCommand { get; private set; }


        string newNcCncItemName;

        /// <summary>
        /// Get/set the name of the NC/CNC axis item to be generated/linked
        /// </summary>
        public string NewNcCncItemName
        {
            get
            {
                return newNcCncItemName;
            }
            set
            {
                // The setter rejects a name that matches an existing axis of the current type and
                // project, ignoring case, and keeps the old value. It raises the change anyway so
                // a bound text box reverts to the stored name.
                if (newNcCncItemName == value)
                    return;

                // An empty or null name skips the duplicate check and is stored, which is what
                // disables GenerateAndLinkNewNcCncItem.
                if (!string.IsNullOrEmpty(value))
                {
                    if (twinCATLogic != null && twinCATLogic.NcCncMcConfig != null)
                    {
                        var validationList = twinCATLogic.NcCncMcConfig.GetAllNcCncMcAxis(curNcCncMcAxisType, selMCProject);
                        if (validationList != null)
                        {
                            var axis = validationList.FirstOrDefault(n => string.Compare(n.Name, value, true) == 0);
                            if (axis != null)
                            {
                                ///A message box informing that the axis have the same name is shown up
                                MessageBox.Show(Application.Current.MainWindow, Strings.Same_name_already_existed_give);
                                OnPropertyChanged("NewNcCncItemName");
                                return;
                            }
                        }
                    }
                }

                newNcCncItemName = value;
                OnPropertyChanged("NewNcCncItemName");
            }
        }

        /// <summary>
        /// The available NC/CNC axis items in the current TwinCAT project II
        /// </summary>
        public ObservableCollection<NcCncAxisViewModel> AvailableNcCncItems { get; private set; }

        NcCncAxisViewModel selNcCncItem;

        /// <summary>
        /// Get/set the select NC/CNC axis item
        /// </summary>
        public NcCncAxisViewModel SelectedNcCncItem
        {
            get
            {
                return selNcCncItem;
            }
            set
            {
                if (SetProperty(ref selNcCncItem, value, "SelectedNcCncItem"))
                    RaisePropertyChanged("IsLinkEnabled");
            }
        }

        /// <summary>
        /// If a NC/CNC axis item is selected for link
        /// </summary>
        public bool IsLinkEnabled
        {
            get
            {
                // Linking needs only a selection; deleting uses the same selection.
                return selNcCncItem != null;
            }
        }


        public string CurrentLinkedNcCncMcItemLabel
        {
            get
            {
                // The label reflects the item held by the view model, not the config, so it
                // changes only when CurrentNcCncItem is replaced.
                if (curNcCncItem != null && curNcCncItem.NcCncSmItem != null)
                {
                    if (curNcCncItem.Type == NcCncMcAxisType.NC)
                        return Strings.Linked_NC_axis;
                    else if (curNcCncItem.Type == NcCncMcAxisType.CNC)
                        return Strings.Linked_CNC_axis;
                    else if (curNcCncItem.Type == NcCncMcAxisType.MC)
                        return Strings.Linked_MC_axis;
                }

                return Strings.No_linked_NCCNC_axis;
            }

        }

        NcCncAxisViewModel curNcCncItem;

        /// <summary>
        /// Get/set the current NC/CNC/MC axis item linked
        /// </summary>
        public NcCncAxisViewModel CurrentNcCncItem
        {
            get
            {
                return curNcCncItem;
            }
            set
            {
                if (curNcCncItem == value)
                    return;

                // Two view models wrapping the same tree item count as equal, so rebuilding the
                // wrapper on every UpateUI raises no change events unless the link itself changed.
                // A wrapper whose item is null passes this check only when the stored one holds a
                // non-null item.
                if (curNcCncItem != null && value != null && curNcCncItem.NcCncSmItem == value.NcCncSmItem)
                    return;

                curNcCncItem = value;
                OnPropertyChanged("CurrentNcCncItem");
                RaisePropertyChanged("UnlinkVisibility");
                RaisePropertyChanged("CurrentLinkedNcCncMcItemLabel");
            }
        }

        /// <summary>
        /// If the unlink function is visible
        /// </summary>
        public Visibility UnlinkVisibility
        {
            get
            {
                if (curNcCncItem != null && curNcCncItem.NcCncSmItem != null)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Get the current drive channel PCID path and name
        /// </summary>
        public string NcItemPathName { get; private set; }

        Visibility btnsVisibility = Visibility.Collapsed;

        /// <summary>
        /// Get the visibility of the Commands
        /// </summary>
        public Visibility ButtonVisibility
        {
            get
            {
                return btnsVisibility;
            }
            set
            {
                SetProperty(ref btnsVisibility, value, "ButtonVisibility");
            }
        }

        /// <summary>
        /// Generate the new NC/CNC axis item
        /// </summary>
        void GenerateAndLinkNewNcCncItem()
        {
            if (!string.IsNullOrEmpty(NewNcCncItemName))
            {
                // A null result means nothing was created; the existing link is then left as it is
                // and the dialog stays open.
                var newitem = twinCATLogic.NcCncMcConfig.NewNcCncMcAxis(NewNcCncItemName, curNcCncMcAxisType, selMCProject);
                if (newitem != null)
                {
                    // Any existing link is removed first, so the channel ends up linked to the new
                    // axis only.
                    twinCATLogic.NcCncMcConfig.UnLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId);
                    twinCATLogic.NcCncMcConfig.LinkNcCncMcAxis(newitem.PathName, drvChannel.TcLink.IoItemPathName, drvChannel.ChnId, twinCATLogic.ProtocalType);
                   
                    // Refreshes the channel's own link state in the drive tree; UpateUI only
                    // refreshes this dialog.
                    twinCATLogic.RefreshNcCncLink(drvChannel);
                    UpateUI();
                    //Close the dialog box
                    if (SelfAsDialog != null)
                        SelfAsDialog.DialogResult = true;
                }
            }
        }

        /// <summary>
        /// Link the selected NC/CNC axis item
        /// </summary>
        void LinkSelectedNcCncItem()
        {
            if (selNcCncItem != null && twinCATLogic != null && twinCATLogic.NcCncMcConfig != null)
            {
                // Unlinks before linking, so switching axes never leaves the channel linked twice.
                twinCATLogic.NcCncMcConfig.UnLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId);
                twinCATLogic.NcCncMcConfig.LinkNcCncMcAxis(selNcCncItem.PathName, drvChannel.TcLink.IoItemPathName, drvChannel.ChnId, twinCATLogic.ProtocalType);
                twinCATLogic.RefreshNcCncLink(drvChannel);
                UpateUI();
                //Close the dialog box
                if (SelfAsDialog != null)
                    SelfAsDialog.DialogResult = true;
            }
        }

        /// <summary>
        /// Delete the selected NC/CNC axis item
        /// </summary>
        void DeleteSelectedNcCncItem()
        {
            if (selNcCncItem != null && twinCATLogic != null && twinCATLogic.NcCncMcConfig != null)
            {
                // Only the axis is deleted from the config. If it was the linked one, the
                // following UpateUI reads the link again to show the result.
                twinCATLogic.NcCncMcConfig.DeleteNcCncMcAxis(selNcCncItem.Name, selNcCncItem.Type, selMCProject);
                UpateUI();
            }
        }

        /// <summary>
        /// Removes the link of this channel. The tree is refreshed only when the config then
        /// reports no linked axis, so a link that could not be removed is not shown as removed.
        /// </summary>
        void UnlinkCurrentNcItem()
        {
            if (twinCATLogic != null && twinCATLogic.NcCncMcConfig != null)
            {
                twinCATLogic.NcCncMcConfig.UnLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId);
                var item = twinCATLogic.NcCncMcConfig.GetLinkedNcCncMcAxis(drvChannel.TcLink.IoItemPathName, drvChannel.ChnId);
                if(item == null)
                    twinCATLogic.RefreshNcCncLink(drvChannel);

                UpateUI();
            }
        }
    }

    /// <summary>
    ///  The view model for NC/CNC/MC axis
    /// </summary>
    public class NcCncAxisViewModel
    {
        private TcSmTreeItem ncCncSmItem;

        /// <summary>
        /// Get the TC Io item
        /// </summary>
        public TcSmTreeItem NcCncSmItem
        {
            get
            {
                return ncCncSmItem;
            }
        }

        public NcCncAxisViewModel(TwinCATLogic twinCATLogic, LinkedNcCncMcItem linkedNcCncSmItem)
        {
            // A null item or tree item leaves every property at its default, so Type is none and
            // Name and PathName are null. The label and UnlinkVisibility treat that as no link.
            ncCncSmItem = linkedNcCncSmItem?.SmTreeItem;
            if (ncCncSmItem != null)
            {
                Name = ncCncSmItem.Name;
                PathName = ncCncSmItem.PathName;
                Type = linkedNcCncSmItem.NcCncMcAxisType;
                MCProject = linkedNcCncSmItem.MCProject;
            };
        }

        /// <summary>
        /// The type of this NC/CNC/MC axis
        /// </summary>
        public NcCncMcAxisType Type { get; set; }

        /// <summary>
        /// The name of this NC/CNC/MC axis
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The path name of this NC/CNC/MC axis
        /// </summary>
        public string PathName { get; set; }

        /// <summary>
        /// The MC axis project of this NC/CNC/MC axis
        /// </summary>
        public string MCProject { get; set; }

    }
}
