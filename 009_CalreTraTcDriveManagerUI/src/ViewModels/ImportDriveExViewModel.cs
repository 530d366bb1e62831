/*
 * View models for an import dialog and the comparison rows it shows. ImportDriveExViewModel offers
 * import sources: DriveManager always, and MotionDesigner only when
 * DriveLogic.IsImportDriveSupported accepts the target tree. Selecting a source creates that
 * source's child view model on first use, caches it, and exposes it through SelectedImportVM.
 * ImportItemBaseViewModel compares a source string with a target string to classify a row and
 * choose the colours of its two value columns. ImportEntryPairBase adds an import prompt with
 * display text and a tree of child pairs; changes to IsPromptActive and IsPromptEnabled are pushed
 * down to children whose prompt is available.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Top-level dialog model whose content area is whichever child view model SelectedImportVM
    /// holds.
    /// </summary>
    public class ImportDriveExViewModel : ObservableObject
    {
        /// <summary>
        /// These four values are kept only to pass to the child view models, which are built later
        /// in OnSelectedImportSourceChanged.
        /// </summary>
        DriveLogic targetDrvLogic;
        IDriveTree targetDrvTree;
        TwinCATLogic targetTcLogic;
        bool isImportMode;

        /// <summary>
        /// With this constructor ImportSources and SelectedImportVM stay null and no source is
        /// selected.
        /// </summary>
        public ImportDriveExViewModel()
        {
        }

        public ImportDriveExViewModel(DriveLogic targetDrvLogic, IDriveTree targetDrvTree, TwinCATLogic tcLogic, bool isImportMode)
        {
            this.targetDrvLogic = targetDrvLogic;
            this.targetDrvTree = targetDrvTree;
            this.targetTcLogic = tcLogic;
            this.isImportMode = isImportMode;

            // The order of these lists is the order the sources appear in, with DriveManager
            // first.
            ImportSources = new List<ImportSourceType>();
            ImportSources.Add(ImportSourceType.DriveManager);
            if (DriveLogic.IsImportDriveSupported(targetDrvTree))
            {
                ImportSources.Add(ImportSourceType.MotionDesigner);
            }
            // The fields must be assigned before this point, because the setter builds the
            // DriveManager child from them. The dialog therefore opens with that child already in
            // place.
            SelectedImportSource = ImportSourceType.DriveManager;
        }

        ICommand showOptionsCommand;
        public ICommand ShowOptionsCommand
        {
            get
            {
                if (showOptionsCommand == null)
                {
                    // The command is created on first access and reused afterwards. Its parameter
                    // is ignored.
                    showOptionsCommand = new RelayCommand(
                        p =>
                        {
                            // IsOptionsOpen is a plain auto-property that raises no notification,
                            // so the change is announced by hand.
                            this.IsOptionsOpen = true;
                            this.OnPropertyChanged("IsOptionsOpen");
                        });
                }

                return showOptionsCommand;
            }
        }

        public bool IsOptionsOpen { get; set; }

        public List<ImportSourceType> ImportSources { get; private set; }

        ImportSourceType selImportSource;
        /// <summary>
        /// The setter does not check for an unchanged value. Assigning the same source again still
        /// raises notifications, re-selects the cached child and closes the options.
        /// </summary>
        public ImportSourceType SelectedImportSource
        {
            get { return selImportSource; }
            set
            {
                selImportSource = value;
                this.OnPropertyChanged("SelectedImportSource");
                this.OnSelectedImportSourceChanged();

                // Choosing a source always closes the options panel opened by ShowOptionsCommand.
                IsOptionsOpen = false;
                this.OnPropertyChanged("IsOptionsOpen");
            }
        }

        ObservableObject selImportVM;
        public ObservableObject SelectedImportVM
        {
            get { return selImportVM; }
            set
            {
                SetProperty(ref selImportVM, value, "SelectedImportVM");
            }
        }

        MD2DMViewModel md2dmVM;
        ImportDriveViewModel dm2dmVM;
        /// <summary>
        /// Each source gets at most one child view model per dialog. Switching back to a source
        /// reuses the same instance, so its state is kept. Any other source value leaves
        /// SelectedImportVM unchanged.
        /// </summary>
        void OnSelectedImportSourceChanged()
        {
            if (selImportSource == ImportSourceType.DriveManager)
            {
                if (dm2dmVM == null)
                {
                    dm2dmVM = new ImportDriveViewModel(targetDrvLogic, targetDrvTree, targetTcLogic, isImportMode);
                    // IsCurrentDrive is set only when the child is first created. A later switch
                    // does not reset it.
                    dm2dmVM.TargetDriveSelector.IsCurrentDrive = true;
                }
                SelectedImportVM = dm2dmVM;
            }
            else if (selImportSource == ImportSourceType.MotionDesigner)
            {
                if (md2dmVM == null)
                {
                    md2dmVM = new MD2DMViewModel(targetDrvLogic, targetDrvTree, targetTcLogic, isImportMode);
                    md2dmVM.TargetDriveSelector.IsCurrentDrive = true;
                }
                SelectedImportVM = md2dmVM;
            }
        }

    }

    /// <summary>
    /// Base for one comparison row: an index and a name with a target value and a source value,
    /// plus expansion state for tree display.
    /// </summary>
    public class ImportItemBaseViewModel : ObservableObject, IExpandableViewModel
    {
        bool hasNotSameContent;
        bool hasOnlyTargetContent;
        bool hasOnlySourceContent;

        /// <summary>
        /// Fixed colours: red for differing values, black for normal, green for target-only, blue
        /// for source-only.
        /// </summary>
        System.Windows.Media.Brush notSameBrush = System.Windows.Media.Brushes.Red;
        System.Windows.Media.Brush normalBrush = System.Windows.Media.Brushes.Black;
        System.Windows.Media.Brush onlyTargetBrush = System.Windows.Media.Brushes.Green;
        System.Windows.Media.Brush onlySourceBrush = System.Windows.Media.Brushes.Blue;

        public ImportItemBaseViewModel()
        {

        }

        [System.ComponentModel.Category("General")]
        [System.ComponentModel.Description("Index of the parameter")]
        public string Index { get; set; }

        [System.ComponentModel.Category("General")]
        [System.ComponentModel.Description("Name of the parameter")]
        public string Name { get; set; }

        public string TargetValue { get; set; }

        public string SourceValue { get; set; }

        public string OriginalSourceValue { get; set; }

        public bool IsSourceEntryAdjustedForImport { get; set; }

        public string AdjustedMessage { get; set; }

        public bool NeedAdjust { get; set; }
        public System.Windows.Media.Brush NotSameBrush { get { return notSameBrush; } }
        public System.Windows.Media.Brush NormalBrush { get { return normalBrush; } }
        public System.Windows.Media.Brush OnlyTargetBrush { get { return onlyTargetBrush; } }
        public System.Windows.Media.Brush OnlySourceBrush { get { return onlySourceBrush; } }

        public enum ValueStateEnum
        {
            None = 0,
            NotSame,
            OnlyTarget,
            OnlySource,
        }

        /// <summary>
        /// Values are trimmed and compared case-insensitively only when both are non-empty. For
        /// example, source " 10 " and target "10" give None, and "ABC" against "abc" also gives
        /// None. Source "5" with a null target gives OnlySource, and two empty values give None. A
        /// whitespace-only value still counts as present, so source "  " against target "x" gives
        /// NotSame.
        /// </summary>
        public ValueStateEnum GetValueState()
        {
            if (!string.IsNullOrEmpty(SourceValue))
            {
                if (string.IsNullOrEmpty(TargetValue))
                    return ValueStateEnum.OnlySource;
                else
                {
                    if (String.Compare(TargetValue.Trim(), SourceValue.Trim(), true) != 0)
                        return ValueStateEnum.NotSame;
                    else
                        return ValueStateEnum.None;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(TargetValue))
                    return ValueStateEnum.OnlyTarget;
                else
                    return ValueStateEnum.None;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public System.Windows.Media.Brush SourceValueBrush
        {
            get
            {
                // The source column is blue when only the source has a value and red when the
                // values differ. Otherwise it is black, including the OnlyTarget case.
                if (GetValueState() == ValueStateEnum.OnlySource)
                {
                    return onlySourceBrush;
                }
                else if (GetValueState() == ValueStateEnum.NotSame)
                {
                    return notSameBrush;
                }
                else
                    return normalBrush;
            }
        }
        [System.ComponentModel.Browsable(false)]
        public System.Windows.Media.Brush TargetValueBrush
        {
            get
            {
                // This mirrors SourceValueBrush for the target column. It is green when only the
                // target has a value and black when only the source has one.
                if (GetValueState() == ValueStateEnum.OnlyTarget)
                {
                    return onlyTargetBrush;
                }
                else if (GetValueState() == ValueStateEnum.NotSame)
                {
                    return notSameBrush;
                }
                else
                    return normalBrush;
            }
        }

        
        /// <summary>
        /// These three flags are stored values set from outside. Nothing in this class derives them
        /// from GetValueState.
        /// </summary>
        public bool HasNotSameContent
        {
            get { return hasNotSameContent; }
            set { SetProperty(ref hasNotSameContent, value, "HasNotSameContent"); }
        }

        public bool HasOnlyTargetContent
        {
            get { return hasOnlyTargetContent; }
            set { SetProperty(ref hasOnlyTargetContent, value, "HasOnlyTargetContent"); }
        }

        public bool HasOnlySourceContent
        {
            get { return hasOnlySourceContent; }
            set { SetProperty(ref hasOnlySourceContent, value, "HasOnlySourceContent"); }
        }

        /// <summary>
        /// The key used to identify a row when expansion state is tracked. It defaults to Index,
        /// and subclasses may override it.
        /// </summary>
        public virtual string ExpandKey { get { return Index; } }

        #region ITreeVM
        #region notify event
        /// <summary>
        /// This event is separate from the ordinary PropertyChanged notification, so a listener can
        /// follow expansion alone.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler IsExpandedPropertyChanged;
        public void OnIsExpandedChanged()
        {
            if (IsExpandedPropertyChanged != null)
                IsExpandedPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IsExpanded"));
        }
        #endregion // notify event
        bool isExpanded;
        [System.ComponentModel.Browsable(false)]
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // SetProperty returns true only on a real change, so setting the same value again
                // does not raise IsExpandedPropertyChanged.
                if (SetProperty(ref isExpanded, value, "IsExpanded"))
                    OnIsExpandedChanged();
            }
        }
        #endregion // ITreeVM
    }

    /// <summary>
    /// A comparison row that can hold child rows and carries an import prompt with its active and
    /// enabled switches.
    /// </summary>
    public class ImportEntryPairBase : ImportItemBaseViewModel, CalreTra.TcDriveManagerUI.Helper.ITree
    {
        /// <summary>
        /// The prompt starts active and enabled. It is not available until ImportPrompt is set to a
        /// value other than Fixed, NoChange or zero.
        /// </summary>
        bool isPromptActive = true;
        bool isImportAllowed;
        bool isPromptEnabled = true;
        bool isPromptActiveAvailable;
        ImportPrompt importPrompt;
        string importPromptText;
        string promptInfo;

        public ImportEntryPairBase(bool isImportAllowed)
        {
            // Defaults to the invariant culture, so formatting does not depend on machine settings
            // unless a caller sets CurrentCulture.
            this.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            this.ImportEntryPairItems = new System.Collections.ObjectModel.ObservableCollection<ImportEntryPairBase>();
            this.isImportAllowed = isImportAllowed;
        }

        public bool IsImportAllowed
        {
            get { return isImportAllowed; }
        }

        public System.Globalization.CultureInfo CurrentCulture { get; set; }

        public ImportPrompt ImportPrompt
        {
            get
            {
                return importPrompt;

            }
            set
            {
                if (SetProperty(ref importPrompt, value, "ImportPrompt"))
                {
                    // The flag is recalculated only when the prompt really changes. Fixed,
                    // NoChange and the zero value cannot be toggled by the user.
                    IsPromptActiveAvailable =  (importPrompt != CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Fixed && importPrompt != CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.NoChange && importPrompt != 0);

                    // When import is allowed, the text is the enum name. Otherwise the row is
                    // compare-only and shows a localized label: Add becomes SourceOnly,
                    // DeleteTarget becomes TargetOnly, Overwrite becomes Different, and any other
                    // value falls back to its enum name.
                    if (isImportAllowed)
                    {
                        ImportPromptText = importPrompt.ToString();
                    }
                    else
                    {
                        if (importPrompt == CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Add)
                        {
                            ImportPromptText = CalreTra.TcDriveManagerUI.Culture.Strings.SourceOnly;
                        }
                        else if (importPrompt == CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.DeleteTarget)
                        {
                            ImportPromptText = CalreTra.TcDriveManagerUI.Culture.Strings.TargetOnly;   
                        }
                        else if (importPrompt == CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Overwrite)
                        {
                            ImportPromptText = CalreTra.TcDriveManagerUI.Culture.Strings.Different;   
                        }
                        else 
                            ImportPromptText = importPrompt.ToString();
                    }
                }
            }
        }

        public string ImportPromptText
        {
            get
            {
                return importPromptText;
            }
            set
            {
                SetProperty(ref importPromptText, value, "ImportPromptText");
            }
        }

        public virtual bool IsPromptActive
        {
            get { return isPromptActive; }
            set
            {
                // Propagation is recursive, because each child's own setter pushes the value on to
                // its own children. A child whose prompt is not available is skipped, and so is
                // its whole subtree. Deactivating also disables children, but reactivating does
                // not re-enable them.
                if (SetProperty(ref isPromptActive, value, "IsPromptActive"))
                {
                    if (this.ImportEntryPairItems != null && this.ImportEntryPairItems.Count > 0)
                    {
                        foreach (var item in this.ImportEntryPairItems)
                        {
                            if (item.IsPromptActiveAvailable)
                            {
                                item.IsPromptActive = isPromptActive;
                                if (!isPromptActive)
                                    item.IsPromptEnabled = false;
                            }
                        }
                    }
                }
            }
        }

        public bool IsPromptActiveAvailable
        {
            get { return isPromptActiveAvailable; }
            set
            {
                SetProperty(ref isPromptActiveAvailable, value, "IsPromptActiveAvailable");
            }
        }

        public virtual bool IsPromptEnabled
        {
            get { return isPromptEnabled; }
            set
            {
                // Works like IsPromptActive: the value is copied down the tree to children with an
                // available prompt, and each child passes it on further.
                if (SetProperty(ref isPromptEnabled, value, "IsPromptEnabled"))
                {
                    if (this.ImportEntryPairItems != null && this.ImportEntryPairItems.Count > 0)
                    {
                        foreach (var item in this.ImportEntryPairItems)
                        {
                            if (item.IsPromptActiveAvailable)
                            {
                                item.IsPromptEnabled = isPromptEnabled;
                            }
                        }
                    }
                }
            }
        }

        public string PromptInfo
        {
            get { return promptInfo; }
            set
            {
                // HasPromptInfo is calculated from promptInfo, so its change is raised together
                // with PromptInfo.
                if (SetProperty(ref promptInfo, value, "PromptInfo"))
                {
                    RaisePropertyChanged("HasPromptInfo");
                }
            }
        }

        public bool HasPromptInfo
        {
            get
            {
                return !string.IsNullOrEmpty(promptInfo);
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ImportEntryPairBase> ImportEntryPairItems { get; private set; }

        /// <summary>
        /// Returns null rather than an empty collection when there are no children, so callers can
        /// treat the row as a leaf.
        /// </summary>
        public virtual System.Collections.IEnumerable GetItems()
        {
            if (this.ImportEntryPairItems != null && this.ImportEntryPairItems.Count > 0)
            {
                return this.ImportEntryPairItems;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Does nothing by default. Subclasses override it to refresh their display.
        /// </summary>
        public virtual void RefreshView()
        {
            return;
        }

        /// <summary>
        /// The base row never matches. Subclasses override this to match by index, subindex and the
        /// search mode.
        /// </summary>
        public virtual bool IsSameEntry(int nIndex, int nSubIndex, ImportEntryPairSearch searchIn)
        {
            return false;
        }
    }
}
