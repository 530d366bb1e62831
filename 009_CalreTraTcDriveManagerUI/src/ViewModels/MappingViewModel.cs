/*
 * Builds editable views of the drive's data-sheet parameter mappings for one inverter channel.
 * MappingViewModel asks DriveLogic for motor mappings per block and construct type, and for
 * feedback mappings per available interface. It wraps each mapping in a DataSheetMappingViewModel,
 * which in turn wraps every mapping item in a MappingItemViewModel. Item view models write edits
 * straight into the underlying items. The add and remove commands change the mapping's Items list
 * and the view collection together, keeping the two in step.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MappingViewModel : ConnectivityBaseViewModel
    {
        private MotorDataSheetMappingViewModel selMotorDataSheetMappingVm = null;
        private FeedackDataSheetMappingViewModel selFb1DataSheetMappingVm = null;

        /// <summary>
        /// Chains to the main constructor with a null parent.
        /// </summary>
        public MappingViewModel() : this(null) { }

        /// <summary>
        /// The collections are created here, so the Clear calls made during Init never meet null.
        /// </summary>
        public MappingViewModel(DMBaseViewModel parentVM) : base(parentVM, "Database - Drive parameter mapping")
        {
            MotorDataSheetMappingVMs = new ObservableCollection<MotorDataSheetMappingViewModel>();
            Feedback1DataSheetMappingVMs = new ObservableCollection<FeedackDataSheetMappingViewModel>();
        }

        /// <summary>
        /// Mappings are rebuilt only when drive logic is present and the tree node is an inverter
        /// channel; otherwise the collections keep their previous contents. The view is Visible
        /// only if at least one motor mapping exists, so feedback mappings alone leave it
        /// Collapsed.
        /// </summary>
        public override void Init(DriveLogic driveLogic, IDriveTree driveTree)
        {
            base.Init(driveLogic, driveTree);

            if(DrvLogic != null && DrvTree is DMInverterChannelType)
            {
                InitMappingDic();
            }

            this.Visibility = MotorDataSheetMappingVMs != null && MotorDataSheetMappingVMs.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Motor mappings are built first, then feedback mappings. The feedback step casts DrvTree
        /// without checking, relying on the inverter-channel test in Init.
        /// </summary>
        private void InitMappingDic()
        {           
            InitResetMotorDataSheetMappingVMs();
            InitResetFeedbackDataSheetMappingVMs();
        }

        public ObservableCollection<MotorDataSheetMappingViewModel> MotorDataSheetMappingVMs
        {
            get; set;
        }

        /// <summary>
        /// For each block, queries SyncRot, SyncLin and AsyncRot in that order and skips null
        /// results. Two blocks can therefore yield up to six entries. Other construct types are not
        /// queried. The first entry becomes the selection, or null when nothing was found.
        /// </summary>
        private void InitResetMotorDataSheetMappingVMs()
        {
            MotorDataSheetMappingVMs.Clear();

            if(DrvTree is DMInverterChannelType inverterChnType)
            {
                foreach(var inverterChnTypeBlk in inverterChnType.Block)
                {
                    MotorDataSheetMapping rotmapping = DriveLogic.GetMotorDataSheetMapping(TcLogic, inverterChnType.ChnId, ConstrTypeType.SyncRot, inverterChnTypeBlk.Id);
                    if (rotmapping != null)
                    {
                        MotorDataSheetMappingVMs.Add(new MotorDataSheetMappingViewModel(rotmapping));
                    }

                    MotorDataSheetMapping linmapping = DriveLogic.GetMotorDataSheetMapping(TcLogic, inverterChnType.ChnId, ConstrTypeType.SyncLin, inverterChnTypeBlk.Id);
                    if (linmapping != null)
                    {
                        MotorDataSheetMappingVMs.Add(new MotorDataSheetMappingViewModel(linmapping));
                    }

                    MotorDataSheetMapping rotasynmapping = DriveLogic.GetMotorDataSheetMapping(TcLogic, inverterChnType.ChnId, ConstrTypeType.AsyncRot, inverterChnTypeBlk.Id);
                    if (rotasynmapping != null)
                    {
                        MotorDataSheetMappingVMs.Add(new MotorDataSheetMappingViewModel(rotasynmapping));
                    }
                }
            }

            SeletedMotorDataSheetMappingVM = MotorDataSheetMappingVMs.FirstOrDefault();
        }

        public ObservableCollection<FeedackDataSheetMappingViewModel> Feedback1DataSheetMappingVMs
        {
            get; set;
        }

        /// <summary>
        /// Makes one query per available interface, always with Commutation use and the primary
        /// flag set; each interface tuple's two values are passed through as they are. Null results
        /// are skipped, and the first entry is selected.
        /// </summary>
        private void InitResetFeedbackDataSheetMappingVMs()
        {
            Feedback1DataSheetMappingVMs.Clear();

            FeedbackTypeFeedbackUse fbUse = FeedbackTypeFeedbackUse.Commutation;
            bool bPrimary = true;

            var avaiFbIfs = DrvLogic.GetAvailibleFeedbackInterfaces();

            foreach(var ifs in avaiFbIfs)
            {
                FeedbackDataSheetMapping fb1mapping = DriveLogic.GetFeedbackDataSheetMapping(TcLogic, ((DMInverterChannelType)this.DrvTree).ChnId, ifs.Item1, ifs.Item2, fbUse, bPrimary);
                if (fb1mapping != null)
                {
                    Feedback1DataSheetMappingVMs.Add(new FeedackDataSheetMappingViewModel(fb1mapping));
                }
            }

            SeletedFeedback1DataSheetMappingVM = Feedback1DataSheetMappingVMs.FirstOrDefault();
        }

        public MotorDataSheetMappingViewModel SeletedMotorDataSheetMappingVM
        {
            get { return selMotorDataSheetMappingVm; }
            set { this.SetProperty(ref selMotorDataSheetMappingVm, value); }
        }

        public FeedackDataSheetMappingViewModel SeletedFeedback1DataSheetMappingVM
        {
            get { return selFb1DataSheetMappingVm; }
            set { this.SetProperty(ref selFb1DataSheetMappingVm, value); }
        }
    }

    public class MotorDataSheetMappingViewModel : DataSheetMappingViewModel<MotorDataSheetMapping, DataNameType>
    {
        public MotorDataSheetMappingViewModel(MotorDataSheetMapping dsmapping) : base(dsmapping)
        {
            string sConstrType = dsmapping.DataSheetSource.ToString();
            if (dsmapping.MotorConstructType == ConstrTypeType.SyncRot || dsmapping.MotorConstructType == ConstrTypeType.AsyncRot)
            {
                sConstrType = dsmapping.MotorConstructType == ConstrTypeType.SyncRot ? "rotary synchronous motor" : "rotary asynchronous motor";
            }
            else if(dsmapping.MotorConstructType == ConstrTypeType.SyncLin || dsmapping.MotorConstructType == ConstrTypeType.AsyncLin)
            {
                sConstrType = dsmapping.MotorConstructType == ConstrTypeType.SyncLin ? "linear synchronous motor" : "linear asynchronous motor";
            }

            Info = string.Format("Mapping between the parameters and the {0} data @paraset {1}", sConstrType, dsmapping.Paraset);
        }
    }

    /// <summary>
    /// Info joins the feedback use, the XML enum name of the absolute interface, and Rotary or
    /// Linear with "; ". The result reads "Mapping between the parameters and the feedback data
    /// (use; interface; Rotary)".
    /// </summary>
    public class FeedackDataSheetMappingViewModel : DataSheetMappingViewModel<FeedbackDataSheetMapping, FeedbackDataNameType>
    {
        public FeedackDataSheetMappingViewModel(FeedbackDataSheetMapping feedbackmapping) : base(feedbackmapping)
        {
            System.Text.StringBuilder sbFbInfo = new System.Text.StringBuilder();
            sbFbInfo.Append(feedbackmapping.FeedbackUse.ToString());
            sbFbInfo.Append("; ");
            
            sbFbInfo.Append(DMUtil.GetXmlEnumName<CalreTra.TcDriveBase.AbsolutePositionInterfaceType>(feedbackmapping.AbsoluteInterface));
            sbFbInfo.Append("; ");

            if (feedbackmapping.IsRotary)
            {
                sbFbInfo.Append("Rotary");
            }
            else
            {
                sbFbInfo.Append("Linear");
            }

            Info = string.Format("Mapping between the parameters and the feedback data ({0})", sbFbInfo.ToString());
        }
    }

    /// <summary>
    /// Wraps one mapping's item list for editing. T must be a value type, so new T() gives its
    /// default value as the data name for newly added items.
    /// </summary>
    public class DataSheetMappingViewModel<D, T> : ObservableObject where D : DataSheetMapping<T> where T : struct, IConvertible
    {
        private DataSheetMapping<T> dsmapping;
        private MappingItemViewModel<T> selectedMappintItemVM = null;

        public DataSheetMappingViewModel(DataSheetMapping<T> dsmapping)
        {
            this.dsmapping = dsmapping;
            MappingItemVMs = new ObservableCollection<MappingItemViewModel<T>>();

            // Item view models are built once, at construction. Items added to the mapping later
            // by other code only show up through NewMappingItem.
            UpdateMappingItems();

            AddItemCommand = new RelayCommand((p) =>
            {
                NewMappingItem();
            });
            RemoveItemCommand = new RelayCommand((p) =>
            {
                RemoveMappingItem();
            });
        }

        /// <summary>
        /// Adds one item view model per mapping item, in list order. A null mapping leaves the
        /// collection empty.
        /// </summary>
        private void UpdateMappingItems()
        {
            MappingItemVMs.Clear();

            if (dsmapping != null)
            {
                foreach (var v in dsmapping.Items)
                {
                    MappingItemVMs.Add(new MappingItemViewModel<T>(v));
                }
            }
        }

        /// <summary>
        /// A plain auto-property without change notification. The derived constructors set it
        /// before the object is handed out.
        /// </summary>
        public string Info
        {
            get;set;
        }

        public ObservableCollection<MappingItemViewModel<T>> MappingItemVMs
        {
            get; private set;
        }

        public MappingItemViewModel<T> SelectedMappintItemVM
        {
            get { return selectedMappintItemVM; }
            set { this.SetProperty(ref selectedMappintItemVM, value); }
        }

        public System.Windows.Input.ICommand AddItemCommand
        {
            get; private set;
        }

        public System.Windows.Input.ICommand RemoveItemCommand
        {
            get; private set;
        }

        /// <summary>
        /// Protocol values cast to 10 through 99 take the CoE path and SoE takes its own path; any
        /// other protocol adds nothing. Each path adds an item at index 0 (sub-index 0, or an empty
        /// sub-item path) with the default data name and factor 1. It does this only if no such
        /// item exists, so repeated clicks add one item until the user changes its index.
        /// </summary>
        private void NewMappingItem()
        {
            if (dsmapping != null)
            {
                if ((int)dsmapping.ProtocalType >= 10 && (int)dsmapping.ProtocalType < 100)
                {
                    int nIndex = 0;
                    int nSubIndex = 0;

                    // On this path every existing item's ParaRef must be a CoEMappingParaRef, or
                    // the cast throws InvalidCastException.
                    var chk = dsmapping.Items.FirstOrDefault(d => { return ((CoEMappingParaRef)d.ParaRef).Index == nIndex && ((CoEMappingParaRef)d.ParaRef).SubIndex == nSubIndex; });
                    if (chk == null)
                    {
                        T defaultDataName = new T();

                        var nmapping = dsmapping.AddMappingItem(nIndex, nSubIndex, defaultDataName, 1d);
                        // The new item view model is appended but not selected.
                        MappingItemVMs.Add(new MappingItemViewModel<T>(nmapping));
                    }
                }
                else if (dsmapping.ProtocalType == EcProtocolType.SoE)
                {
                    int nIndex = 0;
                    string subItemPath = string.Empty;

                    var chk = dsmapping.Items.FirstOrDefault(d => { return ((SoEMappingParaRef)d.ParaRef).Index == nIndex && ((SoEMappingParaRef)d.ParaRef).SubItemPath == subItemPath; });
                    if (chk == null)
                    {
                        T defaultDataName = new T();

                        // The SoE index is stored as an IDN string made from index 0, not as the
                        // raw number.
                        var nmapping = dsmapping.AddMappingItem(SoE.GetIDNstr((ushort)nIndex), subItemPath, defaultDataName, 1d);
                        MappingItemVMs.Add(new MappingItemViewModel<T>(nmapping));
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected item from both the mapping and the view collection, and only when
        /// it is still found in the mapping's Items. The selection property is left as it was.
        /// </summary>
        private void RemoveMappingItem()
        {
            if (dsmapping != null && selectedMappintItemVM != null && selectedMappintItemVM.DSMappingItem != null)
            {
                var chk = dsmapping.Items.FirstOrDefault(d => { return d == selectedMappintItemVM.DSMappingItem; });
                if (chk != null)
                {
                    dsmapping.Items.Remove(chk);
                    MappingItemVMs.Remove(selectedMappintItemVM);
                }
            }
        }
    }

    /// <summary>
    /// Edits one mapping item through its properties. The parameter reference is classified once in
    /// the constructor as CoE or SoE. If it is neither, both references stay null, and Index and
    /// SubIndex just return the last text set.
    /// </summary>
    public class MappingItemViewModel<T> : ObservableObject where T : struct, IConvertible
    {
        private DataSheetMappingItem<T> dsmappingItem;
        private CoEMappingParaRef coeParRef;
        private SoEMappingParaRef soeParRef;

        public DataSheetMappingItem<T> DSMappingItem
        {
            get { return dsmappingItem; }
        }

        private T selectedDataName;
        private double factor = 1d;
        private string indexStr = string.Empty;
        private string subIndexStr = string.Empty;
        private string expr;
        private string backExpr;
        private int? tableId;
        private int? eleId;

        public MappingItemViewModel(DataSheetMappingItem<T> dsmappingItem)
        {
            this.dsmappingItem = dsmappingItem;

            if (dsmappingItem != null)
            {
                if (dsmappingItem.ParaRef is CoEMappingParaRef)
                {
                    coeParRef = (CoEMappingParaRef)dsmappingItem.ParaRef;
                }
                else if (dsmappingItem.ParaRef is SoEMappingParaRef)
                {
                    soeParRef = (SoEMappingParaRef)dsmappingItem.ParaRef;
                }
            }
        }

        /// <summary>
        /// Every getter in this class reloads its backing field from the item, so the view shows
        /// changes made elsewhere. Every setter writes through only when SetProperty reports a
        /// changed value. With a null item, values live only in the field.
        /// </summary>
        public T SelectedDataName
        {
            get
            {
                if (dsmappingItem != null)
                {
                    selectedDataName = dsmappingItem.DataName;
                }

                return selectedDataName;
            }
            set
            {
                if (SetProperty(ref selectedDataName, value))
                {
                    if (dsmappingItem != null)
                    {
                        dsmappingItem.DataName = value;
                    }
                }
            }
        }

        public double Factor
        {
            get
            {
                if (dsmappingItem != null)
                {
                    factor = dsmappingItem.Factor;
                }

                return factor;
            }
            set
            {
                if (SetProperty(ref factor, value))
                {
                    if (dsmappingItem != null)
                    {
                        dsmappingItem.Factor = value;
                    }
                }
            }
        }

        public string Expression
        {
            get
            {
                if (dsmappingItem != null)
                {
                    expr = dsmappingItem.Expr;
                }

                return expr;
            }
            set
            {
                if (SetProperty(ref expr, value))
                {
                    if (dsmappingItem != null)
                    {
                        dsmappingItem.Expr = value;
                    }
                }
            }

        }

        public string BackExpression
        {
            get
            {
                if (dsmappingItem != null)
                {
                    backExpr = dsmappingItem.BackExpr;
                }

                return backExpr;
            }
            set
            {
                if (SetProperty(ref backExpr, value))
                {
                    if (dsmappingItem != null)
                    {
                        dsmappingItem.BackExpr = value;
                    }
                }
            }
        }

        public int? TableId
        {
            get
            {
                if (dsmappingItem != null)
                {
                    tableId = dsmappingItem.TableId;
                }

                return tableId;
            }
            set
            {
                if (SetProperty(ref tableId, value))
                {
                    if (dsmappingItem != null)
                    {
                        dsmappingItem.TableId = value;
                    }
                }
            }
        }

        public int? ElementId
        {
            get
            {
                if (dsmappingItem != null)
                {
                    eleId = dsmappingItem.ElementId;
                }

                return eleId;
            }
            set
            {
                if (SetProperty(ref eleId, value))
                {
                    if (dsmappingItem != null)
                    {
                        dsmappingItem.ElementId = value;
                    }
                }
            }
        }

        public string Index
        {
            get
            {
                if (coeParRef != null)
                {
                    // CoE indexes appear as 0x plus four upper-case hex digits; for example, 4096
                    // becomes "0x1000".
                    indexStr = string.Format("0x{0:X4}", coeParRef.Index);
                }
                else if (soeParRef != null)
                {
                    indexStr = SoE.GetIDNstr((ushort)soeParRef.Index);
                }

                return indexStr;
            }
            // For CoE, a leading lowercase "0x" is removed and the rest is parsed as invariant
            // hex, so "0x6040" sets Index to 24640. Text that fails to parse leaves the reference
            // unchanged, and the next get replaces the typed text with the stored value.
            set
            {
                if (SetProperty(ref indexStr, value))
                {
                    if (coeParRef != null)
                    {
                        if (indexStr != null && indexStr.StartsWith("0x"))
                        {
                            indexStr = indexStr.Remove(0, 2);
                        }

                        int nIndex = 0;
                        if (indexStr != null && int.TryParse(indexStr, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out nIndex))
                        {
                            coeParRef.Index = nIndex;
                        }
                    }
                    else if (soeParRef != null)
                    {
                        // For SoE, the text goes through SoE.GetIDNfromStr and the result is cast
                        // to int before it is stored.
                        soeParRef.Index = (int)SoE.GetIDNfromStr(indexStr);
                    }
                }
            }
        }

        public string SubIndex
        {
            get
            {
                if (coeParRef != null)
                {
                    // CoE sub-indexes appear as 0x plus two upper-case hex digits; for example, 1
                    // becomes "0x01". SoE shows the sub-item path as stored.
                    subIndexStr = string.Format("0x{0:X2}", coeParRef.SubIndex);
                }

                if (soeParRef != null)
                {
                    subIndexStr = soeParRef.SubItemPath;
                }

                return subIndexStr;
            }
            // Works like the Index setter for CoE hex text. For SoE, the text is stored unchanged
            // as the sub-item path.
            set
            {
                if (SetProperty(ref subIndexStr, value))
                {
                    if (coeParRef != null)
                    {
                        if (subIndexStr != null && subIndexStr.StartsWith("0x"))
                        {
                            subIndexStr = subIndexStr.Remove(0, 2);
                        }

                        int nSubIndex = 0;
                        if (subIndexStr != null && int.TryParse(subIndexStr, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out nSubIndex))
                        {
                            coeParRef.SubIndex = nSubIndex;
                        }
                    }
                    else if (soeParRef != null)
                    {
                        soeParRef.SubItemPath = subIndexStr;
                    }
                }
            }
        }

    }

}
