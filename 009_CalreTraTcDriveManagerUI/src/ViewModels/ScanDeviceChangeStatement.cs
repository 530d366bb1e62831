/*
 * Models a tree of drive comparison rows from a device scan, where each row pairs a new and an old
 * drive reference and holds one statement per detected kind of change. Each statement's change
 * state is fixed when it is built, and that state sets its description text, the decisions it
 * offers and the decision selected by default. A row listens to its statements and raises
 * SelectedDecisionChanged, with the row as sender, whenever a user picks another decision. Rows
 * nest through Items and Parent, and GetChangeReport turns a row's non-trivial changes into one
 * line of text.
 */
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection; //Type informations for C# class, methods and their invocation
using System.Collections; //Used  for list of items
using System.ComponentModel; // Used for object memvers
using System.Windows.Controls; //  Getting user controls
using System.Windows;
using System.Collections.ObjectModel;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ScanDeviceChangeStatement : ObservableObject
    {
        /// <summary>
        /// The decision list must exist before ChangeState is assigned, because the setter clears
        /// and refills it. If the given state equals the field's default enum value, the setter
        /// returns at once, so the statement keeps "No change" and an empty decision list.
        /// </summary>
        public ScanDeviceChangeStatement(ScanDeviceChangeState changeState)
        {
            possibleDecisions = new ObservableCollection<ScanDeviceChangeDecision>();
            Description = "No change";

            ChangeState = changeState;
        }

        public string Description { get; private set; }

        private ScanDeviceChangeState changeState;
        public ScanDeviceChangeState ChangeState
        {
            get
            {
                return changeState;
            }

            // The setter is private and only the constructor calls it, so a statement's state
            // never changes after it is built. Each branch sets the description, refills the
            // decision list and then selects its first entry. New, Renamed, VariantChanged,
            // SortIdChanged, TypeChanged and Deleted also offer Ignore. ParentChanged, Relink,
            // PhysAddrChanged and PreviousPortChanged offer a single decision. A state with no
            // branch leaves the description and the list as they were.
            private set
            {
                if (changeState == value)
                    return;

                changeState = value;
                if (changeState == ScanDeviceChangeState.New)
                {
                    Description = "A new drive is found.";
                    possibleDecisions.Clear();
                    possibleDecisions.Add(ScanDeviceChangeDecision.Insert);
                    possibleDecisions.Add(ScanDeviceChangeDecision.Ignore);

                    // The default is selected only after the list is filled, so a bound selector
                    // finds that value in its items. At construction no row handler is attached
                    // yet, so this does not raise the row's SelectedDecisionChanged.
                    this.SelectedDecision = ScanDeviceChangeDecision.Insert;
                }
                else if (changeState == ScanDeviceChangeState.Renamed)
                {
                    Description = "The drive is renamed.";
                    possibleDecisions.Clear();
                    possibleDecisions.Add(ScanDeviceChangeDecision.Rename);
                    possibleDecisions.Add(ScanDeviceChangeDecision.Ignore);

                    this.SelectedDecision = ScanDeviceChangeDecision.Rename;
                }
                else if (changeState == ScanDeviceChangeState.VariantChanged)
                {
                    Description = "The drive has new variant.";
                    possibleDecisions.Clear();
                    possibleDecisions.Add(ScanDeviceChangeDecision.ChangeVariant);
                    possibleDecisions.Add(ScanDeviceChangeDecision.Ignore);

                    this.SelectedDecision = ScanDeviceChangeDecision.ChangeVariant;
                }
                else if (changeState == ScanDeviceChangeState.SortIdChanged)
                {
                    Description = "The drive has new sort id.";
                    possibleDecisions.Clear();
                    possibleDecisions.Add(ScanDeviceChangeDecision.ChangeSortId);
                    possibleDecisions.Add(ScanDeviceChangeDecision.Ignore);

                    this.SelectedDecision = ScanDeviceChangeDecision.ChangeSortId;
                }
                else if (changeState == ScanDeviceChangeState.TypeChanged)
                {
                    Description = "The drive type is changed.";
                    possibleDecisions.Clear();
                    possibleDecisions.Add(ScanDeviceChangeDecision.ChangeToCompatibleType);
                    possibleDecisions.Add(ScanDeviceChangeDecision.Ignore);

                    this.SelectedDecision = ScanDeviceChangeDecision.ChangeToCompatibleType;
                }
                else if (changeState == ScanDeviceChangeState.Deleted)
                {
                    Description = "The drive type is deleted.";
                    possibleDecisions.Clear();
                    possibleDecisions.Add(ScanDeviceChangeDecision.Delete);
                    possibleDecisions.Add(ScanDeviceChangeDecision.Ignore);

                    this.SelectedDecision = ScanDeviceChangeDecision.Delete;
                }
                else if (changeState == ScanDeviceChangeState.ParentChanged)
                {
                    Description = "The drive is moved.";
                    possibleDecisions.Clear();
                    possibleDecisions.Add(ScanDeviceChangeDecision.ChangeParent);

                    this.SelectedDecision = ScanDeviceChangeDecision.ChangeParent;
                }
                else if (changeState == ScanDeviceChangeState.Relink)
                {
                    Description = "The drive is relinked.";
                    possibleDecisions.Clear();
                    possibleDecisions.Add(ScanDeviceChangeDecision.Relink);

                    this.SelectedDecision = ScanDeviceChangeDecision.Relink;
                }
                else if (changeState == ScanDeviceChangeState.PhysAddrChanged)
                {
                    Description = "The drive's EtherCAT physical address is changed.";
                    possibleDecisions.Clear();
                    possibleDecisions.Add(ScanDeviceChangeDecision.RefreshPhysAddr);

                    this.SelectedDecision = ScanDeviceChangeDecision.RefreshPhysAddr;
                }
                else if (changeState == ScanDeviceChangeState.PreviousPortChanged)
                {
                    Description = "The drive's connected previous EtherCAT physical address or port is changed.";
                    possibleDecisions.Clear();
                    // PhysAddrChanged and PreviousPortChanged both lead to the same
                    // RefreshPhysAddr decision.
                    possibleDecisions.Add(ScanDeviceChangeDecision.RefreshPhysAddr);

                    this.SelectedDecision = ScanDeviceChangeDecision.RefreshPhysAddr;
                }

                OnPropertyChanged("ChangeState");

                RaisePropertyChanged("PossibleDecisions");
                RaisePropertyChanged("SelectedDecision");
            }
        }

        private ObservableCollection<ScanDeviceChangeDecision> possibleDecisions;

        public ObservableCollection<ScanDeviceChangeDecision> PossibleDecisions
        {
            get
            {
                return possibleDecisions;
            }
        }

        /// <summary>
        /// Hidden keeps the element's layout space even when no decision is offered, unlike the
        /// Collapsed value used by ItemsVisibility.
        /// </summary>
        public Visibility PossibleDecisionsVisibility
        {
            get
            {
                if (possibleDecisions.Count > 0)
                    return Visibility.Visible;

                return Visibility.Hidden;
            }
        }

        private ScanDeviceChangeDecision selectedDecision;
        public ScanDeviceChangeDecision SelectedDecision
        {
            get
            {
                return selectedDecision;
            }

            set
            {
                // SetProperty raises PropertyChanged("SelectedDecision"), and the owning row
                // relies on that name to raise SelectedDecisionChanged.
                SetProperty(ref selectedDecision, value, "SelectedDecision");
            }
        }

        public bool EnableDecision { get; private set; }
    }

    public class ScanDeviceDrivesCompareItemViewModel : ObservableObject
    {
        /// <summary>
        /// This constructor leaves Parent, DeviceName and both drive references null, so it suits a
        /// root row.
        /// </summary>
        public ScanDeviceDrivesCompareItemViewModel()
        {
            changeStatements = new ObservableCollection<ScanDeviceChangeStatement>();
            items = new ObservableCollection<ScanDeviceDrivesCompareItemViewModel>();
        }

        DriveRefType newDrvRefType = null;
        public DriveRefType NewDrvRefType
        {
            get { return newDrvRefType; }
        }

        DriveRefType oldDrvRefType = null;
        public DriveRefType OldDrvRefType
        {
            get { return oldDrvRefType; }
        }

        /// <summary>
        /// DeviceName takes the new drive's name when that drive has data and falls back to the old
        /// one. For example, a drive that exists only in the old list gets the old drive's name.
        /// The cast throws InvalidCastException if Data is not a TcDMDriveBase.
        /// </summary>
        public ScanDeviceDrivesCompareItemViewModel(ScanDeviceDrivesCompareItemViewModel parent, DriveRefType newDrvRefType, DriveRefType oldDrvRefType)
        {
            this.Parent = parent;
            this.newDrvRefType = newDrvRefType;
            this.oldDrvRefType = oldDrvRefType;

            if (newDrvRefType != null && newDrvRefType.Data != null)
            {
                DeviceName = ((TcDMDriveBase)newDrvRefType.Data).Name;
            }
            else if (oldDrvRefType != null && oldDrvRefType.Data != null)
            {
                DeviceName = ((TcDMDriveBase)oldDrvRefType.Data).Name;
            }

            changeStatements = new ObservableCollection<ScanDeviceChangeStatement>();
            items = new ObservableCollection<ScanDeviceDrivesCompareItemViewModel>();
        }

        public string DeviceName { get; internal set; }

        private ObservableCollection<ScanDeviceChangeStatement> changeStatements;
        public ObservableCollection<ScanDeviceChangeStatement> ChangeStatements
        {
            get
            {
                return changeStatements;
            }
        }

        /// <summary>
        /// A row holds at most one statement per change state. A second call with Renamed finds the
        /// first one and changes nothing. The handler is attached only for statements created here,
        /// which is what lets a decision change reach the row.
        /// </summary>
        public void AddChangeStatement(ScanDeviceChangeState changeState)
        {
            var exist = ChangeStatements.FirstOrDefault(c => c.ChangeState == changeState);
            if (exist == null)
            {
                var state = new ScanDeviceChangeStatement(changeState);
                ChangeStatements.Add(state);
                state.PropertyChanged += changeStatement_PropertyChanged;
            }
        }

        /// <summary>
        /// Detaching the handler keeps a removed statement from raising SelectedDecisionChanged on
        /// this row.
        /// </summary>
        public void RemoveChangeStatement(ScanDeviceChangeState changeState)
        {
            var state = ChangeStatements.FirstOrDefault(c => c.ChangeState == changeState);
            if (state != null)
            {
                ChangeStatements.Remove(state);
                state.PropertyChanged -= changeStatement_PropertyChanged;
            }
        }
        public event EventHandler SelectedDecisionChanged;

        /// <summary>
        /// Only SelectedDecision changes are forwarded. The row itself is passed as sender, so
        /// listeners learn which drive row changed but not which statement did.
        /// </summary>
        private void changeStatement_PropertyChanged(object sender,PropertyChangedEventArgs e)
        {
            if(sender is ScanDeviceChangeStatement)
            {
                if (e.PropertyName == "SelectedDecision")
                {
                    if (SelectedDecisionChanged != null)
                    { 
                        SelectedDecisionChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        private ObservableCollection<ScanDeviceDrivesCompareItemViewModel> items;
        public ObservableCollection<ScanDeviceDrivesCompareItemViewModel> Items
        {
            get
            {
                return items;
            }
        }

        public ScanDeviceDrivesCompareItemViewModel Parent { get; private set; }

        public Visibility ItemsVisibility
        {
            get
            {
                if (items.Count > 0)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This replaces the old reference without raising PropertyChanged and without recomputing
        /// DeviceName, which was fixed in the constructor.
        /// </summary>
        internal void SetOldDrvRefType(DriveRefType drvDef)
        {
            this.oldDrvRefType = drvDef;
        }

        /// <summary>
        /// Returns null when the row has no statement other than NoChnage. Unlike the constructor,
        /// it prefers the old drive's name over the new one. It returns an empty string when a
        /// change exists but neither reference has data.
        /// </summary>
        internal string GetChangeReport()
        {
            if (changeStatements != null)
            {
                var sc = changeStatements.FirstOrDefault(s => s.ChangeState != ScanDeviceChangeState.NoChnage);
                if (sc != null)
                {
                    string deviceFullName = null;
                    if (oldDrvRefType != null && oldDrvRefType.Data != null)
                    {
                        deviceFullName = ((TcDMDriveBase)oldDrvRefType.Data).Name;
                        if (((TcDMDriveBase)oldDrvRefType.Data).Variants != null)
                        {
                            // The variants are joined with ";" and placed in brackets after the
                            // name.
                            deviceFullName += " [" + DMUtil.StringArrayToString(((TcDMDriveBase)oldDrvRefType.Data).Variants, ";") + "]";
                        }
                    }
                    else if (newDrvRefType != null && newDrvRefType.Data != null)
                    {
                        deviceFullName = ((TcDMDriveBase)newDrvRefType.Data).Name;
                        if (((TcDMDriveBase)newDrvRefType.Data).Variants != null)
                        {
                            deviceFullName += " [" + DMUtil.StringArrayToString(((TcDMDriveBase)newDrvRefType.Data).Variants, ";") + "]";
                        }
                    }

                    var builder = new StringBuilder();
                    if (!String.IsNullOrEmpty(deviceFullName))
                    {
                        builder.AppendFormat("{0} is ", deviceFullName);
                        // For a drive named Drv with Renamed and VariantChanged statements, the
                        // text is "Drv [variants] is Renamed; VariantChanged; ", with a trailing
                        // separator. States appear in the order the statements were added.
                        foreach (var changeItem in changeStatements)
                        {
                            if (changeItem.ChangeState != ScanDeviceChangeState.NoChnage)
                            {
                                builder.AppendFormat("{0}; ", changeItem.ChangeState.ToString());
                            }
                        }
                    }

                    return builder.ToString();

                }
            }

            return null;

        }

    }
}
