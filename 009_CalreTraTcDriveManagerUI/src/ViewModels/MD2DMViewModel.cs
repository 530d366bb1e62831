/*
 * Drives a view that compares a target drive channel with an axis from exported XML project files
 * (TcMD2TcDM) and imports chosen parts of that axis into the channel. The target comes from an
 * ImpCmpDriveSelector, whose change events update the target logic, drive and channel. The sources
 * live in the drive logic's path-keyed dictionary and are shown as a project tree rebuilt by
 * InitResetMD2DMExportTree. Selecting an axis sets the three sel* fields, and RefreshView then
 * rebuilds the comparison group, which Import turns into a new channel block to validate, confirm
 * and write.
 */
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using Privalix.TcDriveCommon.Exceptions;
using Privalix.TcDriveCommon.Helper.Exchange;
using Privalix.TcDriveCommon.Unit;
using Privalix.TcDriveUICommon.ViewModels;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MD2DMViewModel : ObservableObject
    {
        DriveLogic targetDrvLogic;
        IDriveTree targetDrvTree;
        TcDMDrive targetDMDrive;
        TwinCATLogic targetTcLogic;
        /// <summary>
        /// Index of the target inverter channel; it starts at 0 and follows the selector's
        /// SelectedChannel.
        /// </summary>
        int? selTargetChannel;
        /// <summary>
        /// Channel looked up at selTargetChannel on the root drive's inverter. It is null when the
        /// drive is not an axis module or the lookup throws, which disables both comparison and
        /// import.
        /// </summary>
        DMInverterChannelType targetDrvChannel;

        public MD2DMViewModel() { }

        /// <summary>
        /// targetDrvTree may be null, in which case no root drive or channel is resolved.
        /// isImportMode is passed to the selector and later decides whether IsImportAllowed can
        /// become true.
        /// </summary>
        public MD2DMViewModel(DriveLogic targetDrvLogic, IDriveTree targetDrvTree, TwinCATLogic tcLogic, bool isImportMode)
        {
            this.targetDrvLogic = targetDrvLogic;
            this.targetDrvTree = targetDrvTree;
            this.targetTcLogic = tcLogic;
            this.targetDMDrive = this.targetDrvTree == null ? null : IDriveTreeHelper.GetRootDMDrive(this.targetDrvTree);

            this.IsImportMode = isImportMode;

            this.selTargetChannel = 0;
            if (this.targetDMDrive != null && this.targetDMDrive.IsAxisModule)
            {
                //It should be an motion module
                try
                {
                    // Any failure in the lookup, such as an index past the end of Channels, leaves
                    // the channel null instead of throwing out of the constructor.
                    this.targetDrvChannel =
                        this.selTargetChannel.HasValue
                        ?
                        IDriveTreeHelper.GetRootDMDrive(this.targetDrvTree)?.Inverter?.Channels?[this.selTargetChannel.Value]
                        :
                        null;
                }
                catch (Exception)
                {
                    this.targetDrvChannel = null;
                }
            }

            // The selector starts on channel 0 and reports its changes through PropertyChanged,
            // which is handled below.
            this.TargetDriveSelector = new ImpCmpDriveSelector(this.targetDrvLogic, this.targetTcLogic, this.selTargetChannel, true, isImportMode);
            this.TargetDriveSelector.PropertyChanged += TargetDriveSelector_PropertyChanged;

            this.ImportCommand = new RelayCommand(p =>
            {
                this.Import();
            });

            //Some labels initilization
            this.ComareImportInfo = this.isImportAllowed ? Strings.Select_a_source_device_and_chan : Strings.Select_both_targetsource_device;

            // Builds the project tree from the dictionary the drive logic already holds.
            this.InitResetMD2DMExportTree();
        }

        private void TargetDriveSelector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == this.TargetDriveSelector)
            {
                // Only these two selector properties affect the target; any other property change
                // is ignored.
                if (e.PropertyName == "SelectedChannel" || e.PropertyName == "SelectedTwinCATLogic")
                {
                    // A different TwinCAT logic brings a different root drive, so targetDMDrive is
                    // replaced; the same instance keeps the current drive.
                    if (!object.ReferenceEquals(this.targetTcLogic, this.TargetDriveSelector.SelectedTwinCATLogic))
                    {
                        this.targetTcLogic = this.TargetDriveSelector.SelectedTwinCATLogic;
                        this.targetDMDrive = this.targetTcLogic.RootTcDMDrive;
                    }
                    if (this.selTargetChannel != this.TargetDriveSelector.SelectedChannel)
                    {
                        this.selTargetChannel = this.TargetDriveSelector.SelectedChannel;
                    }
                    // When the new drive is not an axis module, the previously resolved channel is
                    // cleared.
                    if (this.targetDMDrive != null && this.targetDMDrive.IsAxisModule)
                    {
                        // The tree reference is pointed at the new root drive, which
                        // GetSelectedItem also requires to be non-null.
                        this.targetDrvTree = this.targetDMDrive;
                        try
                        {
                            this.targetDrvChannel =
                                this.selTargetChannel.HasValue
                                ?
                                IDriveTreeHelper.GetRootDMDrive(this.targetDrvTree)?.Inverter?.Channels?[this.selTargetChannel.Value]
                                :
                                null;
                        }
                        catch (Exception)
                        {
                            this.targetDrvChannel = null;
                        }
                    }
                    else
                    {
                        this.targetDrvChannel = null;
                    }

                    // The comparison is rebuilt for the new target even when only one of the two
                    // values changed.
                    this.RefreshView();
                }
            }
        }

        #region View Model Lifetime Follow up
        public MD2DMConfigImportGroupViewModel MD2DMConfigImportGroup { get; set; }

        /// <summary>
        /// Recomputes every label and the comparison group from the current source selection and
        /// target channel. The group exists only when both a target channel and a source axis are
        /// set. Otherwise its pairs are cleared, it is dropped and import is disabled. Any
        /// exception is swallowed, so values set before the failing step stay as they were.
        /// </summary>
        private void RefreshView()
        {
            try
            {
                // The path label reads " axis@order code@project" with a leading space and stays
                // null until both an axis and its drive module are selected. The project is then
                // set as well, because the selection command sets it whenever the drive module is
                // set.
                this.SelectedMD2DMItemPath = this.selMD2DMAxisTreeVM != null && this.selMD2DMAxisTreeVM.MD2DMAxis != null && this.selMD2DMDriveModuleTreeVM != null && this.selMD2DMDriveModuleTreeVM.MD2dDMriveModule != null ? string.Format(@" {0}@{1}@{2}", this.selMD2DMAxisTreeVM.MD2DMAxis.Name, this.selMD2DMDriveModuleTreeVM.MD2dDMriveModule.OrderCode, this.selMD2DMPrjTreeVM.MD2DMPrj.Name) : null;
                // Remove is enabled whenever any project node is selected, whether or not an axis
                // is chosen.
                this.IsRemoveEnanbled = this.MD2DMPrjs.FirstOrDefault(p => p.IsSelected) != null;

                if (this.targetDrvChannel == null || this.selMD2DMAxisTreeVM == null)
                {
                    this.IsBothConfigAvailible = false;
                    if (this.MD2DMConfigImportGroup != null)
                    {
                        this.MD2DMConfigImportGroup.ImportEntryPairs.Clear();
                    }
                    this.MD2DMConfigImportGroup = null;
                    this.IsImportAllowed = false;
                }
                else
                {
                    this.IsBothConfigAvailible = true;
                    // Import is offered only in import mode; in compare mode the group is still
                    // built but IsImportAllowed stays false. It is set before the group is built
                    // so the group receives the new value.
                    this.IsImportAllowed = this.IsImportMode;

                    // The DC-link voltage limit depends on the target channel's power supply and
                    // is null when there is no drive logic.
                    MDDouble maxVoltage = this.targetDrvLogic?.GetMaxDclinkVoltageBasedonPowerSupply(this.targetDrvChannel);

                    DMInverterChannelTypeBlock srcInvBloc = this.selMD2DMAxisTreeVM.GetDMInverterChannelTypeBlock();

                    // The target side is always the channel's first block, Block[0].
                    // onlyShowChange and isImportAllowed are read once here, so a later change
                    // needs another RefreshView to take effect.
                    this.MD2DMConfigImportGroup = new MD2DMConfigImportGroupViewModel(this.targetDrvChannel.Block[0], srcInvBloc, maxVoltage, this.onlyShowChange, this.isImportAllowed)
                    {
                        IsNameAsTreeGridExpanderKey = true,
                    };
                    this.MD2DMConfigImportGroup.FillImportEntryPairs();
                    // MD2DMConfigImportGroup is an auto-property without change notification, so
                    // the view is told explicitly.
                    RaisePropertyChanged("MD2DMConfigImportGroup");
                }

                // The info label is filled only for an axis flagged as error info;
                // SelectedMD2DMItemHasInfo follows it.
                this.SelectedMD2DMItemInfo = this.selMD2DMAxisTreeVM != null && this.selMD2DMAxisTreeVM.IsErrInfo ? this.selMD2DMAxisTreeVM.Info : null;
            }
            catch (Exception)
            {
            }
        }

        #endregion

        GridLength selectorHeight;

        public GridLength SelectorHeight
        {
            get
            {
                return this.selectorHeight;
            }
            set
            {
                SetProperty(ref this.selectorHeight, value, "SelectorHeight");
            }
        }

        bool isImportAllowed;

        bool isBothConfigAvailible;
        public bool IsImportMode { get; private set; }
        public string ComareImportInfo { get; private set; }

        public ImpCmpDriveSelector TargetDriveSelector { get; private set; }

        /// <summary>
        /// Owned by the drive logic and keyed by full file path. The add, search and remove
        /// commands change it in place and then rebuild the tree. It is null when there is no drive
        /// logic.
        /// </summary>
        public Dictionary<string, TcMD2TcDM> MD2DMExportDict
        {
            get { return this.targetDrvLogic == null ? null : this.targetDrvLogic.TcMD2DMModelAndFullPathDic; }
        }

        public bool IsImportAllowed
        {
            get
            {
                return this.isImportAllowed;
            }
            set
            {
                SetProperty(ref this.isImportAllowed, value, "IsImportAllowed");
            }
        }

        public bool IsBothConfigAvailible
        {
            get
            {
                return this.isBothConfigAvailible;
            }
            set
            {
                SetProperty(ref this.isBothConfigAvailible, value, "IsBothConfigAvailible");
            }
        }

        bool onlyShowChange = true;
        public bool OnlyShowChange
        {
            get
            {
                return this.onlyShowChange;
            }
            set
            {
                // The group copies this flag when it is built, so it is rebuilt only when
                // SetProperty reports an actual change.
                if (SetProperty(ref this.onlyShowChange, value, "OnlyShowChange"))
                {
                    this.RefreshView();
                }
            }
        }
        public ICommand ImportCommand { get; private set; }
        /// <summary>
        /// Needs a drive logic plus a selected axis and its drive module; otherwise it does
        /// nothing. The steps run in order: build the block, validate, confirm, import, refresh,
        /// notify. Each rejection stops with a message, and exceptions go to the TwinCAT logic's
        /// report.
        /// </summary>
        private void Import()
        {
            try
            {
                if (this.targetDrvLogic != null && this.selMD2DMDriveModuleTreeVM != null && this.selMD2DMAxisTreeVM != null)
                {
                    //Prepare the final blockBuilder with the volumn changed and updated
                    DMInverterChannelTypeBlock finalSrcDMInvBlock = this.GetFinalSourceDMChannelBlock();

                    // A null block means no sub-entry had an active add or overwrite prompt, so
                    // there is nothing to import.
                    if (finalSrcDMInvBlock != null)
                    {
                        var validateRet = this.targetDrvLogic.ValidateImportMDDrive(targetDrvChannel, this.selMD2DMPrjTreeVM.MD2DMPrj, this.selMD2DMDriveModuleTreeVM.MD2dDMriveModule, finalSrcDMInvBlock);
                        if (!validateRet.IsValid)
                        {
                            var err = Strings.The_motion_designer_axis_setti + "\r\n" + validateRet.ErrMessage;
                            MessageBox.Show(Application.Current.MainWindow, err, Strings.Import);
                            return;
                        }

                        // The question reads: the overwrite notice, a blank line, the optional
                        // warning, then the confirmation question.
                        var qMsg = Strings.The_current_configuration_will + "\r\n";
                        if (string.IsNullOrEmpty(validateRet.WarningMessage))
                        {
                            qMsg += "\r\n" + Strings.Are_you_sure_to_do_that;
                        }
                        else
                        {
                            qMsg += "\r\n" + validateRet.WarningMessage + "\r\n" + Strings.Are_you_sure_to_do_that;
                        }
                        // The default button is No, so pressing Enter cancels the import.
                        var msgRet = MessageBox.Show(Application.Current.MainWindow, qMsg, "Import", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                        if (msgRet == MessageBoxResult.No)
                        {
                            return;
                        }

                        VerifyResult vr = this.targetDrvLogic.TryImportMD2DMAxis(targetDrvChannel, this.selMD2DMPrjTreeVM.MD2DMPrj, this.selMD2DMDriveModuleTreeVM.MD2dDMriveModule, this.selMD2DMAxisTreeVM.MD2DMAxis, finalSrcDMInvBlock);
                        if (vr.IsValid)
                        {
                            StringBuilder msg = new StringBuilder();
                            msg.AppendLine(Strings.Succeeded_to_import_Motion_Des);
                            // On success, ErrMessage carries extra notes, which are appended under
                            // the success line.
                            msg.Append(vr.ErrMessage);
                            MessageBox.Show(Application.Current.MainWindow, msg.ToString(), Strings.Import, MessageBoxButton.OK, MessageBoxImage.Information);
                            // RefreshView rebuilds the comparison against the channel as the
                            // import changed it. The two notifications then tell other listeners
                            // that this channel changed.
                            this.RefreshView();
                            targetDrvLogic.NotifyFieldbusConnectivityChanged(this.targetDrvChannel);
                            targetDrvLogic.NotifyDataContentChanged(this.targetDrvChannel);
                        }
                        else
                        {
                            MessageBox.Show(Application.Current.MainWindow, Strings.Failed_to_import_Motion_Design, Strings.Import, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        MessageBox.Show(Application.Current.MainWindow, Strings.No_seleted_items_from_the_Moti, Strings.Import, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
            }
            catch (Exception ex)
            {
                this.targetTcLogic?.WriteReport(ex);
            }
        }

        /// <summary>
        /// Collects the chosen parts of the source into a new DMInverterChannelTypeBlock with the
        /// same block number. A group is used only when every pair is a
        /// DMChannelBlockImportEntryPairViewModel, and only its first pair is read. A sub-entry
        /// counts only when its prompt is available and active. The block is created on the first
        /// part that counts, so the result stays null when none does.
        /// </summary>
        private DMInverterChannelTypeBlock GetFinalSourceDMChannelBlock()
        {
            DMInverterChannelTypeBlock result = null;

            if (this.MD2DMConfigImportGroup != null && this.MD2DMConfigImportGroup.ImportEntryPairs != null && this.MD2DMConfigImportGroup.ImportEntryPairs.Count > 0)
            {
                if (this.MD2DMConfigImportGroup.ImportEntryPairs.All(e => e is DMChannelBlockImportEntryPairViewModel))
                {//The link ensures that it should be only one DMChannelBlockImportEntryPairViewModel
                    var firstEntry = this.MD2DMConfigImportGroup.ImportEntryPairs.FirstOrDefault();
                    if (firstEntry != null && firstEntry is DMChannelBlockImportEntryPairViewModel entryPair)
                    {
                        var srcInvBlock = this.MD2DMConfigImportGroup.SourceInverterChannelBlock;

                        var blockNr = entryPair.BlockNr;
                        foreach (ImportEntryPairBase sub in entryPair.ImportEntryPairItems)
                        {
                            if (sub.IsPromptActiveAvailable && sub.IsPromptActive)
                            {
                                switch (sub)
                                {
                                    case MotorImportEntryPairViewModel motor:
                                        // On Add or Overwrite, a clone of the source motor becomes
                                        // the block's motor.
                                        if (motor.IsPromptActive && (motor.ImportPrompt == ImportPrompt.Add || motor.ImportPrompt == ImportPrompt.Overwrite))
                                        {
                                            result = result ?? new DMInverterChannelTypeBlock(blockNr);
                                            result.Motor = motor.SourceEntry.Clone();
                                        }
                                        break;
                                    case FeedbackImportEntryPairViewModel feedback:
                                        if (feedback.IsPromptActive && (feedback.ImportPrompt == ImportPrompt.Add || feedback.ImportPrompt == ImportPrompt.Overwrite))
                                        {
                                            var src = feedback.SourceEntry;
                                            result = result ?? new DMInverterChannelTypeBlock(blockNr);
                                            // Feedback entries are appended, so several active
                                            // feedback pairs give several entries in the block.
                                            result.Feedback.Add(src.Clone());
                                        }
                                        break;
                                    case BrakeImportEntryPairViewModel brake:
                                        var src1 = brake.SourceEntry;
                                        if (brake.IsPromptActive && brake.ImportPrompt == ImportPrompt.Add || brake.ImportPrompt == ImportPrompt.Overwrite)
                                        {
                                            result = result ?? new DMInverterChannelTypeBlock(blockNr);
                                            result.Brake = src1.Clone();
                                        }
                                        break;
                                    case LoadImportEntryPairViewModel load:
                                        var src2 = load.SourceEntry;

                                        if (load.IsPromptActive && load.ImportPrompt == ImportPrompt.Add || load.ImportPrompt == ImportPrompt.Overwrite)
                                        {
                                            result = result ?? new DMInverterChannelTypeBlock(blockNr);
                                            // The load object is created first with the source's
                                            // rotary and linear-only flags, then the source values
                                            // are copied into it.
                                            result.CreateLoad(src2.IsMotorRotary, src2.IsOnlyLinearMoveAllowed);
                                            src2.CopyTo(result.Load);
                                        }
                                        break;
                                    default: break;
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        private ICommand searchMD2DMInSolutionCommand;
        public ICommand SearchMD2DMInSolutionCommand
        {
            get
            {
                if (searchMD2DMInSolutionCommand == null)
                {
                    searchMD2DMInSolutionCommand = new RelayCommand(p =>
                    {
                        this.SearchMD2DMInSolution();
                    });
                }
                return searchMD2DMInSolutionCommand;
            }
        }

        /// <summary>
        /// Merges the exports found in the current solution into the dictionary. A path already
        /// present is replaced, a new one is added, and entries not in the solution stay. The tree
        /// is then rebuilt and the dictionary change is raised.
        /// </summary>
        private void SearchMD2DMInSolution()
        {
            if (this.targetDrvLogic != null)
            {
                var dic = this.targetDrvLogic.GetMD2DMDictInCurSolution();
                if (dic != null)
                {
                    foreach (var kv in dic)
                    {
                        if (this.MD2DMExportDict.ContainsKey(kv.Key))
                        {
                            this.MD2DMExportDict[kv.Key] = kv.Value;
                        }
                        else
                        {
                            this.MD2DMExportDict.Add(kv.Key, kv.Value);
                        }
                    }

                    this.InitResetMD2DMExportTree();
                    RaisePropertyChanged("MD2DMExportDict");
                }
            }
        }

        private ICommand addMD2DMCommand;
        public ICommand AddMD2DMCommand
        {
            get
            {
                if (addMD2DMCommand == null)
                {
                    addMD2DMCommand = new RelayCommand(p =>
                    {
                        this.TryAddMD2DM();
                    });
                }
                return addMD2DMCommand;
            }
        }
        /// <summary>
        /// Loads one chosen XML file with XmlSerializer as TcMD2TcDM and stores it under its full
        /// file name, so picking the same file again replaces the earlier entry. Comments,
        /// processing instructions and whitespace are skipped while reading.
        /// </summary>
        private void TryAddMD2DM()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = Strings.Motion_Designer_export_file;
            ofd.Filter = Strings.Motion_Designer_export_file + " (*.xml)|*.xml";
            var ret = ofd.ShowDialog();
            if (ret.HasValue && ret.Value == true)
            {
                var fullFn = ofd.FileName;

                try
                {
                    var readerSetting = new XmlReaderSettings();
                    readerSetting.IgnoreComments = true;
                    readerSetting.IgnoreProcessingInstructions = true;
                    readerSetting.IgnoreWhitespace = true;
                    var xReader = XmlReader.Create(fullFn, readerSetting);
                    XmlSerializer xs = new XmlSerializer(typeof(TcMD2TcDM));
                    TcMD2TcDM obj = (TcMD2TcDM)xs.Deserialize(xReader);
                    if (obj != null)
                    {
                        if (this.MD2DMExportDict.ContainsKey(fullFn))
                        {
                            this.MD2DMExportDict[fullFn] = obj;
                        }
                        else
                        {
                            this.MD2DMExportDict.Add(fullFn, obj);
                        }

                        this.InitResetMD2DMExportTree();
                    }
                    else
                    {
                        MessageBox.Show(string.Format(Strings.Failed_to_load_motion_designer, fullFn));
                    }
                }
                catch (InvalidVersionException ex)
                {
                    // The localized text takes the file name as {0}, and the exception message is
                    // appended as {1} on a new line.
                    MessageBox.Show(string.Format(Strings.Failed_to_load_motion_designer + "\r\n{1}", fullFn, ex.Message));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format(Strings.Failed_to_load_motion_designer + "\r\n{1}", fullFn, ex.Message));
                }
            }
        }

        private ICommand removeMD2DMCommand;
        public ICommand RemoveMD2DMCommand
        {
            get
            {
                if (removeMD2DMCommand == null)
                {
                    removeMD2DMCommand = new RelayCommand(p =>
                    {
                        // Only the first selected project is removed, looked up by its full path,
                        // which is the dictionary key.
                        var selPrj = this.MD2DMPrjs.FirstOrDefault(m => m.IsSelected);
                        if (selPrj != null)
                        {
                            this.MD2DMExportDict.Remove(selPrj.MD2DMPrjFullPath);

                            this.InitResetMD2DMExportTree();
                        }
                    });
                }
                return removeMD2DMCommand;
            }
        }

        bool isRemoveEnabled;
        public bool IsRemoveEnanbled
        {
            get
            {
                return this.isRemoveEnabled;
            }
            set
            {
                this.SetProperty<bool>(ref this.isRemoveEnabled, value, "IsRemoveEnanbled");
            }
        }

        #region Label info
        string selMD2DMItemPath;
        string selMD2DMItemInfo;
        public string SelectedMD2DMItemPath
        {
            get { return this.selMD2DMItemPath; }
            set { this.SetProperty(ref this.selMD2DMItemPath, value, "SelectedMD2DMItemPath"); }
        }

        public string SelectedMD2DMItemInfo
        {
            get
            {
                return this.selMD2DMItemInfo;
            }
            set
            {
                // SelectedMD2DMItemHasInfo is derived from this value, so its change is raised
                // only when this value changes.
                if (this.SetProperty(ref this.selMD2DMItemInfo, value, "SelectedMD2DMItemInfo"))
                {
                    RaisePropertyChanged("SelectedMD2DMItemHasInfo");
                }
            }
        }
        public bool SelectedMD2DMItemHasInfo
        {
            get { return !string.IsNullOrEmpty(this.selMD2DMItemInfo); }
        }
        #endregion

        #region MD2DM Tree Related
        /// <summary>
        /// Replaces every tree node with new ones, one project per dictionary entry in enumeration
        /// order.
        /// </summary>
        private void InitResetMD2DMExportTree()
        {
            this.MD2DMPrjs.Clear();
            foreach (var kv in this.MD2DMExportDict)
            {
                this.MD2DMPrjs.Add(new MD2DMPrjTreeViewModel(kv.Key, kv.Value));
            }
        }

        private ObservableCollection<MD2DMPrjTreeViewModel> md2dmPrjs = new ObservableCollection<MD2DMPrjTreeViewModel>();
        public ObservableCollection<MD2DMPrjTreeViewModel> MD2DMPrjs
        {
            get
            {
                return this.md2dmPrjs;
            }
        }
        #endregion

        #region Selected Item


        private ICommand checkIfMD2DMDriveCommand;
        /// <summary>
        /// Resolves the current tree selection into axis, drive module and project, then refreshes.
        /// The drive module is the axis's parent only when that parent has the drive-module type,
        /// and the project is the drive module's grandparent. If the selection does not pass
        /// GetSelectedItem, all three become null and RefreshView disables import.
        /// </summary>
        public ICommand CheckIfItemCanBeSelectedCommand
        {
            get
            {
                if (checkIfMD2DMDriveCommand == null)
                {
                    checkIfMD2DMDriveCommand = new RelayCommand(p =>
                    {
                        this.selMD2DMAxisTreeVM = this.GetSelectedItem();
                        this.selMD2DMDriveModuleTreeVM = this.selMD2DMAxisTreeVM != null && this.selMD2DMAxisTreeVM.Parent != null && this.selMD2DMAxisTreeVM.Parent is MD2DMDriveModuleTreeViewModel ? (MD2DMDriveModuleTreeViewModel)this.selMD2DMAxisTreeVM.Parent : null;

                        this.selMD2DMPrjTreeVM = this.selMD2DMDriveModuleTreeVM == null ? null : (MD2DMPrjTreeViewModel)this.selMD2DMDriveModuleTreeVM.Parent.Parent;

                        this.RefreshView();
                    });
                }
                return checkIfMD2DMDriveCommand;
            }
        }

        MD2DMPrjTreeViewModel selMD2DMPrjTreeVM;
        MD2DMDriveModuleTreeViewModel selMD2DMDriveModuleTreeVM;
        MD2DMAxisTreeViewModel selMD2DMAxisTreeVM;

        /// <summary>
        /// Passes one ref variable to each project's GetSelectedTargetType in turn and returns the
        /// first result that has an MD2DMAxis. This happens only while the target is an axis module
        /// with a drive tree; otherwise it returns null even when an axis is selected.
        /// </summary>
        private MD2DMAxisTreeViewModel GetSelectedItem()
        {
            MD2DMAxisTreeViewModel selDriveModule = null;
            foreach (var prj in this.MD2DMPrjs)
            {
                prj.GetSelectedTargetType(ref selDriveModule);
                if (selDriveModule != null && selDriveModule.MD2DMAxis != null && this.targetDrvTree != null && this.targetDMDrive != null && this.targetDMDrive.IsAxisModule)
                {//Allow to check
                    return selDriveModule;
                }
            }

            return null;
        }
        #endregion
    }
}
