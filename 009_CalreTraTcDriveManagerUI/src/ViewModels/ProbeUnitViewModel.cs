/*
 * Binds one probe unit of a drive channel to a digital I/O in the UI. RefreshView selects the
 * probe unit whose ID equals Id, then re-raises the mux, logic, edge, value-source, mode and
 * auto-activation properties. Setters write straight into the model and mostly end in
 * OnSelectedChanged, which assigns a mux input, marks the unit configured or unconfigured, pushes
 * it to TcLogic and notifies the I/O view model. A unit may have one or several mux inputs. With
 * two or more, a logic operation decides which input or combination matters, and selection depends
 * on it. Mode and auto-activation appear only after Init matches an AX5xxx revision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalreTra.TcDriveManagerLib;
using System.Windows;
using Privalix.TcDriveUICommon.ViewModels;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ProbeUnitViewModel : DigitalIOFuncBaseViewModel
    {
        /// <summary>
        /// Null until RefreshView finds a probe unit whose ID matches Id, and stays null if none
        /// matches.
        /// </summary>
        ProbeUnitType model = null;
        /// <summary>
        /// Display labels per supported logic operation, filled once by LogicOperationsDic.
        /// </summary>
        private Dictionary<ProbeUnitTypeLogicLogicOperation, string> dicLogicOperations = null;

        public ProbeUnitViewModel() { }
        /// <summary>
        /// An id of 0 is labelled as probe unit 1 and any other id as probe unit 2; the id is what
        /// RefreshView matches against each unit's ID.
        /// </summary>
        public ProbeUnitViewModel(DMBaseViewModel parentVM, int id):base(parentVM)
        {
            Name = (id == 0) ? Culture.Strings.Probe_unit_1 : Culture.Strings.Probe_unit_2;
            Id = id;
        }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            if (DrvData != null)
            {
                // DriveLogic.AX5xxx is used as a regular-expression pattern on the product
                // revision; only a match reveals the auto-activation and mode controls, which
                // otherwise stay hidden and are never re-raised.
                if (System.Text.RegularExpressions.Regex.IsMatch(DrvData.ProductRevision, DriveLogic.AX5xxx))
                {
                    IsAutoActivationVisible = true;
                    IsModeVisible = true;
                }
            }
        }

        public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            await base.RefreshView(eRequestMode);
            // Nothing is refreshed when the channel has no probe units; the previous model and
            // PageInfo remain.
            if (DrvChannel != null && DrvChannel.ProbeUnit != null && DrvChannel.ProbeUnit.Count > 0)
            {
                model = DrvChannel.ProbeUnit.FirstOrDefault(p => p.ID == Id);
                RaisePropertyChanged("IsSelected");
                RaisePropertyChanged("ShouldShowMux");
                // Mux and logic bindings are re-raised only when ShouldShowMux holds.
                if (ShouldShowMux)
                {
                    RaisePropertyChanged("IsMux1Selected");
                    RaisePropertyChanged("IsMux2Selected");
                    RaisePropertyChanged("IsMux1Used");
                    RaisePropertyChanged("IsMux2Used");
                    RaisePropertyChanged("SelectedLogicOperation");
                    RaisePropertyChanged("SelectedLogicOperationText");
                }
                RaisePropertyChanged("ActivePositiveEdge");
                RaisePropertyChanged("ActiveNegativeEdge");
                RaisePropertyChanged("IsProbeValueSourceChangable");
                RaisePropertyChanged("SupportedProbeValueSoruces");
                RaisePropertyChanged("ProbeValueSoruce");
                // Auto-activation and mode are re-raised only when Init made them visible.
                if (IsAutoActivationVisible)
                    RaisePropertyChanged("AutoActivation");
                if (IsModeVisible)
                    RaisePropertyChanged("Mode");

                // PageInfo is the model's info, plus "@" and the channel name when one exists, or
                // empty when this I/O does not hold the unit.
                if (IsSelected && model != null)
                {
                    if (string.IsNullOrEmpty(ChnName))
                        PageInfo = model.GetInfo();
                    else
                        PageInfo = string.Format("{0}@{1}", model.GetInfo(), ChnName);
                }
                else
                    PageInfo = string.Empty;
            }
            return await Task.FromResult(true);

        }

        /// <summary>
        /// Probe unit index fixed at construction.
        /// </summary>
        public int Id { get; private set; }

        public override IDigtalIOFunction Model
        {
            get { return model; }
        }

        #region Mux  Properties

        #region Mux

        /// <summary>
        /// True only for a model with at least two mux entries; single-input probe units hide the
        /// mux choice.
        /// </summary>
        public bool ShouldShowMux
        {
            get
            {
                return model != null && model.Mux != null && model.Mux.Count > 1;
            }
        }
        public bool IsMux1Selected
        {
            get
            {
                return GetMuxIsWithDigIO(0);
            }
            // The assigned value is not read: any write binds mux 1 to this I/O, after a
            // confirmation if a software trigger is set, and then runs OnSelectedChanged with the
            // last stored selection.
            set
            {
                if (model != null)
                {
                    SetMuxWithDigIO(0);
                    OnSelectedChanged();
                }
            }
        }


        /// <summary>
        /// Mux 1 counts as used when it is on this I/O and the logic is anything but Mux2 alone;
        /// without a mux choice SelectedLogicOperation reads Mux1, so this then equals
        /// IsMux1Selected.
        /// </summary>
        public bool IsMux1Used
        {
            get
            {
                return IsMux1Selected && SelectedLogicOperation != ProbeUnitTypeLogicLogicOperation.Mux2;
            }
        }
        public bool IsMux2Selected
        {
            get
            {
                // Also requires ShouldShowMux, so index 1 is never read on a single-mux unit.
                return ShouldShowMux && GetMuxIsWithDigIO(1);
            }
            set
            {
                if (ShouldShowMux)
                {
                    SetMuxWithDigIO(1);
                    OnSelectedChanged();
                }
            }
        }
        /// <summary>
        /// Example: logic Mux1 with mux 2 on this I/O gives IsMux2Selected true but IsMux2Used
        /// false.
        /// </summary>
        public bool IsMux2Used
        {
            get
            {
                return IsMux2Selected && SelectedLogicOperation != ProbeUnitTypeLogicLogicOperation.Mux1;
            }
        }
        #endregion

        #region Logic Operations

        /// <summary>
        /// Built on the first read that finds a non-empty list of supported operations and kept
        /// afterwards; earlier reads return null. Five operations get short symbolic labels, all
        /// others show their enum name.
        /// </summary>
        public Dictionary<ProbeUnitTypeLogicLogicOperation, string> LogicOperationsDic
        {
            get
            {
                if (dicLogicOperations == null)
                {
                    if (model != null && model.Logic != null)
                    {
                        if (model.Logic.SupportedLogicOperations != null && model.Logic.SupportedLogicOperations.Count > 0)
                        {
                            dicLogicOperations = new Dictionary<ProbeUnitTypeLogicLogicOperation, string>();
                            foreach (ProbeUnitTypeLogicLogicOperation operation in model.Logic.SupportedLogicOperations)
                            {
                                string s = operation.ToString();
                                if (operation == ProbeUnitTypeLogicLogicOperation.Mux1)
                                    s = "①";
                                else if (operation == ProbeUnitTypeLogicLogicOperation.Mux2)
                                    s = "②";
                                else if (operation == ProbeUnitTypeLogicLogicOperation.Mux1AndMux2)
                                    s = "AND";
                                else if (operation == ProbeUnitTypeLogicLogicOperation.Mux1OrMux2)
                                    s = "OR";
                                else if (operation == ProbeUnitTypeLogicLogicOperation.Mux1AndRisingEdgeMux2)
                                    s = "AND②↑";

                                dicLogicOperations.Add(operation, s);
                            }
                        }
                    }
                }
                return dicLogicOperations;
            }
        }

        private ICommand showLogicOperationsCommand = null;
        /// <summary>
        /// Lazily created command that opens the logic-operation popup; the SelectedLogicOperation
        /// setter closes it again.
        /// </summary>
        public ICommand ShowLogicOperationsCommand
        {
            get
            {
                if (showLogicOperationsCommand == null)
                {
                    showLogicOperationsCommand = new RelayCommand((p) =>
                    {
                        IsLogicOperationsOpen = true;
                    });
                }
                return showLogicOperationsCommand;
            }
        }
        bool isLogicOperationOpen = false;
        public bool IsLogicOperationsOpen
        {
            get
            {
                return isLogicOperationOpen;
            }
            set
            {
                SetProperty(ref isLogicOperationOpen, value, nameof(IsLogicOperationsOpen));
            }
        }
        /// <summary>
        /// Null when the dictionary is not built or has no label for the current operation.
        /// </summary>
        public string SelectedLogicOperationText
        {
            get
            {
                string s = null;
                if (LogicOperationsDic != null)
                    LogicOperationsDic.TryGetValue(SelectedLogicOperation, out s);
                return s;
            }
        }
        public ProbeUnitTypeLogicLogicOperation SelectedLogicOperation
        {
            get
            {
                // Without several muxes or a logic block, the operation reads as Mux1.
                if (ShouldShowMux && model.Logic != null)
                {
                    return model.Logic.LogicOperation;
                }
                return ProbeUnitTypeLogicLogicOperation.Mux1;
            }
            set
            {
                // A new operation is written to the model and pushed through OnSelectedChanged,
                // then the popup is closed; on a single-mux unit the write is ignored.
                if (ShouldShowMux && model.Logic != null)
                {
                    model.Logic.LogicOperation = value;
                    OnSelectedChanged();
                    IsLogicOperationsOpen = false;
                }
            }
        }

        #endregion Logic Operations
        #region Mode
        /// <summary>
        /// Set by Init for AX5xxx revisions; controls whether Mode is re-raised.
        /// </summary>
        public bool IsModeVisible { get; set; }
        /// <summary>
        /// Exposed as the enum name for a selector; without a model it reads Measurement. A changed
        /// value goes to OnSelectedChanged without checking IsSelected, unlike the probe value
        /// source.
        /// </summary>
        public string Mode
        {
            get
            {
                return (model != null) ? model.Mode.ToString() : ProbeUnitTypeMode.Measurement.ToString();
            }
            set
            {
                if (model != null)
                {
                    ProbeUnitTypeMode mode;
                    Enum.TryParse(value, out mode);
                    if (model.Mode != mode)
                    {
                        model.Mode = mode;
                        OnSelectedChanged();
                    }
                }
            }
        }
        /// <summary>
        /// Enum names of the allowed modes, or null without a model or list.
        /// </summary>
        public List<string> SupportedModes
        {
            get
            {
                if (model == null || model.SupportedModes == null)
                    return null;
                return model.SupportedModes.Select(p => p.ToString()).ToList();
            }
        }
        #endregion Mode

        #region AutoActivation
        public bool IsAutoActivationVisible { get; set; }
        /// <summary>
        /// Same pattern as Mode; without a model it reads ActivationWithCommand.
        /// </summary>
        public string AutoActivation
        {
            get
            {
                return (model != null) ? model.AutoActivation.ToString() : ProbeUnitTypeAutoActivation.ActivationWithCommand.ToString();
            }
            set
            {
                if (model != null)
                {
                    ProbeUnitTypeAutoActivation mode;
                    Enum.TryParse(value, out mode);
                    if (model.AutoActivation != mode)
                    {
                        model.AutoActivation = mode;
                        OnSelectedChanged();
                    }
                }
            }
        }
        /// <summary>
        /// Enum names of the allowed activation kinds, or null without a model or list.
        /// </summary>
        public List<string> SupportedAutoActivations
        {
            get
            {
                if (model == null || model.SupportedAutoActivation == null)
                    return null;
                return model.SupportedAutoActivation.Select(p => p.ToString()).ToList();
            }
        }
        #endregion

        /// <summary>
        /// True only when the mux at index nMux resolves to a digital input number equal to this
        /// I/O's Id; a null model, a missing index or any other exception yields false.
        /// </summary>
        private bool GetMuxIsWithDigIO(int nMux)
        {
            try
            {
                if (model != null)
                {
                    var no = model.Mux[nMux].CheckAndGetDigtalInputNo();
                    return no.HasValue && no.Value == DigIOVM.Id;
                }
            }
            catch (Exception)
            {

            }
            return false;
        }
        /// <summary>
        /// Points mux nMux at this I/O by name and Id; exceptions, including an index past the mux
        /// list, are swallowed without feedback.
        /// </summary>
        private void SetMuxWithDigIO(int nMux)
        {
            try
            {
                if (model != null)
                {
                    bool isOK = false;
                    // A null or hardware signal selection is replaced without asking; any other
                    // selection, such as a software trigger, needs a Yes in a message box on the
                    // main window, and No leaves the mux as it is.
                    if (model.Mux[nMux].SignalSelection == null || model.Mux[nMux].SignalSelection is ProbeUnitTypeSignalSelectionHardware)
                        isOK = true;
                    else
                        isOK = MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow, "A software trigger is configured, are you sure to set this input as source", Name, MessageBoxButton.YesNo);

                    if (isOK)
                    {
                        model.Mux[nMux].SetDigitalInputAsSource(DigIOVM.Name, DigIOVM.Id);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion

        /// <summary>
        /// Reads fall back to false when the model or its ProbeControl is missing, because any
        /// exception is caught.
        /// </summary>
        public bool ActivePositiveEdge
        {
            get
            {
                try
                {
                    return model != null ? model.ProbeControl.ActivePositiveEdge : false;
                }
                catch (Exception)
                {
                }
                return false;
            }
            set
            {
                try
                {
                    if (model != null)
                    {
                        if (model.ProbeControl.ActivePositiveEdge == value)
                            return;
                        model.ProbeControl.ActivePositiveEdge = value;
                        // When the drive cannot trigger on both edges, enabling one clears the
                        // other: with negative active and CanActivateBothPosAndNegEdge false,
                        // setting positive true leaves only positive active.
                        if (value == true && model.ProbeControl.CanActivateBothPosAndNegEdge == false)
                            model.ProbeControl.ActiveNegativeEdge = false;
                        OnSelectedChanged();
                    }

                }
                catch (Exception)
                {
                }
            }
        }
        public bool ActiveNegativeEdge
        {
            get
            {
                try
                {
                    return model != null ? model.ProbeControl.ActiveNegativeEdge : false;
                }
                catch (Exception)
                {
                }
                return false;
            }
            set
            {
                try
                {
                    if (model != null)
                    {
                        if (model.ProbeControl.ActiveNegativeEdge == value)
                            return;
                        model.ProbeControl.ActiveNegativeEdge = value;
                        // Mirror of the positive edge: enabling negative clears positive when both
                        // cannot be active together.
                        if (value == true && model.ProbeControl.CanActivateBothPosAndNegEdge == false)
                            model.ProbeControl.ActivePositiveEdge = false;
                        OnSelectedChanged();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Shown as the enum name; without a model, or if reading throws, it reads Feedback1Value.
        /// </summary>
        public string ProbeValueSoruce
        {
            get
            {
                try
                {
                    if (model != null)
                        return model.ProbeValueSource.ToString();
                }
                catch
                {

                }
                return ProbeUnitTypeProbeValueSource.Feedback1Value.ToString();
            }
            set
            {
                try
                {
                    if (model != null)
                    {
                        ProbeUnitTypeProbeValueSource v;
                        Enum.TryParse(value, out v);
                        if (model.ProbeValueSource == v)
                            return;
                        model.ProbeValueSource = v;
                        // Pushed only while this I/O holds the unit.
                        if (IsSelected)
                            OnSelectedChanged();
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Null when there is no model or no list; the view pairs it with
        /// IsProbeValueSourceChangable.
        /// </summary>
        public List<string> SupportedProbeValueSoruces
        {
            get
            {
                try
                {
                    if (model?.SupportedProbeValueSources != null)
                    {
                        return model.SupportedProbeValueSources.Select(p => p.ToString()).ToList();
                    }
                }
                catch
                {

                }
                return null;
            }
        }

        public bool IsProbeValueSourceChangable
        {
            get
            {
                try
                {
                    if (model != null)
                    {
                        // With a null list the lifted comparison is false, so a missing list and a
                        // single entry both lock the choice.
                        return model.SupportedProbeValueSources?.Count > 1;
                    }
                }
                catch
                {

                }
                return false;
            }
        }
        #region InterfaceImplement
        bool isSelected = false;
        public override bool IsSelected
        {
            get
            {
                // Selected when the unit is configured and either mux is on this I/O, whatever the
                // logic operation.
                isSelected = model != null && model.IsConfigured==true && (IsMux1Selected || IsMux2Selected);
                return isSelected;
            }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnSelectedChanged();
            }
        }
        /// <summary>
        /// Selecting assigns a mux only when neither mux is on this I/O yet, then marks the unit
        /// configured in OnlyMonitor mode and pushes it. Deselecting unconfigures only when the
        /// inputs the logic uses are on this I/O. The I/O view model is notified in every case.
        /// </summary>
        private async void OnSelectedChanged()
        {
            if (DigIOCollVM != null && DigIOVM != null && model != null && TcLogic != null)
            {
                if (isSelected)
                {
                    if (ShouldShowMux)
                    {
                        // With several muxes, index 1 is taken for Mux2-only logic and index 0
                        // otherwise; without a logic block no mux is assigned, yet the unit is
                        // still marked configured below.
                        if (!GetMuxIsWithDigIO(0) && !GetMuxIsWithDigIO(1))//不是已经被选中的，即没配置
                        {
                            if (model.Logic != null)
                            {
                                if (model.Logic.LogicOperation == ProbeUnitTypeLogicLogicOperation.Mux2)
                                {
                                    SetMuxWithDigIO(1);
                                }
                                else
                                {
                                    SetMuxWithDigIO(0);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Single-mux units always use index 0.
                        SetMuxWithDigIO(0);
                    }
                    model.IsConfigured = true;
                    model.OperationOption = ProbeUnitOperationOption.OnlyMonitor;
                    if (model.ProbeControl.ActiveNegativeEdge == false && model.ProbeControl.ActiveNegativeEdge == false)
                        model.ProbeControl.ActivePositiveEdge = true;

                    TcLogic.TrySetDigitalIOFunction(DrvTree, model);
                }
                else
                {
                    // Single mux: unconfigure only if mux 1 is this I/O.
                    if (!ShouldShowMux)//单输入选项的时候
                    {
                        if (GetMuxIsWithDigIO(0))
                        {
                            model.IsConfigured = false;
                            model.OperationOption = ProbeUnitOperationOption.OnlyMonitor;
                            TcLogic.TrySetDigitalIOFunction(DrvTree, model);
                        }
                    }
                    else//双输入选项
                    {
                        // Mux1 logic checks index 0, Mux2 logic checks index 1, and any combined
                        // operation needs both on this I/O. Example: Mux1OrMux2 with only index 0
                        // on this I/O keeps the unit configured. Without a logic block nothing is
                        // changed.
                        bool isMux1With = false;
                        if (model.Logic != null)
                        {
                            if (model.Logic.LogicOperation == ProbeUnitTypeLogicLogicOperation.Mux1)
                            {
                                isMux1With = GetMuxIsWithDigIO(0);
                            }
                            else if (model.Logic.LogicOperation == ProbeUnitTypeLogicLogicOperation.Mux2)
                            {
                                isMux1With = GetMuxIsWithDigIO(1);
                            }
                            else
                            {
                                isMux1With = GetMuxIsWithDigIO(0) && GetMuxIsWithDigIO(1);
                            }
                        }

                        if (isMux1With)
                        {
                            model.IsConfigured = false;
                            model.OperationOption = ProbeUnitOperationOption.OnlyMonitor;
                            TcLogic.TrySetDigitalIOFunction(DrvTree, model);
                        }
                    }
                }
                // The I/O view model is notified even when nothing was written.
                await DigIOVM.ConfigChanged();
            }
        }
        #endregion
    }
}
