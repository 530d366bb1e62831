/*
 * Base view-model for one group in the import comparison tree. It holds a key, a description and
 * the top-level entry pairs, which derived groups fill by overriding FillImportEntryPairs.
 * Recursive walks over the pair tree collect adjusted messages and the pairs that need adjusting;
 * only active Add or Overwrite prompts count, but children are always visited. GetItems and the
 * expand and collapse commands let a tree grid navigate the group. The column width getters return
 * 0 for a hidden column and at least 50 otherwise, and the setters ignore values while the column
 * is hidden.
 */
using CalreTra.TcDriveManagerUI.Helper;
using Privalix.TcDriveUICommon.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ImportGroupViewModel : ObservableObject, Helper.ITree
    {
        /// <summary>
        /// Controls the prompt header text and whether the prompt-active column has any width.
        /// </summary>
        private bool isImportAllowed;
        /// <summary>
        /// When true, the name expander column is shown; when false, the index and regular name
        /// columns are shown instead.
        /// </summary>
        private bool isNameAsTreeGridExpanderKey;
        private bool isDescriptionVisible = true;
        /// <summary>
        /// These are only the starting widths; each getter still raises a stored value below 50 up
        /// to 50.
        /// </summary>
        private double isPromptActiveColumWidth = 70;
        private double indexGridColumWidth = 150;
        private double nameRegularGridColumWidth = 300;
        private double nameExpenderGridColumWidth = 300;
        private double targetValueExpenderGridColumWidth = 300;
        private double sourceValueExpenderGridColumWidth = 300;


        /// <summary>
        /// This constructor leaves ImportEntryPairs and both commands null, so ImportEntryPairs
        /// must be assigned before RefreshView is called.
        /// </summary>
        public ImportGroupViewModel() { }

        public ImportGroupViewModel(ImportGroupKey key)
        {
            Key = key;
            // The description defaults to the enum name; derived groups may replace it in their
            // own constructors.
            Description = key.ToString();
            ImportEntryPairs = new ObservableCollection<ImportEntryPairBase>();
            // Both commands act only when the command parameter is a TreeNode; any other
            // parameter, or null, does nothing.
            ExpandAllItemsCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand((p) => 
                { 
                    if(p != null && p is Helper.TreeNode)
                    {
                        expandAllItems(p as Helper.TreeNode, true); 
                    }
                });
            DeExpandAllItemsCommand = new Privalix.TcDriveUICommon.ViewModels.RelayCommand((p) =>
                {
                    if (p != null && p is Helper.TreeNode)
                    {
                        expandAllItems(p as Helper.TreeNode, false);
                    }
                });
        }


        /// <summary>
        /// Key also decides the target and source value column visibility; a ProcessData group
        /// hides both.
        /// </summary>
        public ImportGroupKey Key { get; set; }
        public String Description { get; set; }
        public bool IsDescriptionVisible
        {
            get { return isDescriptionVisible; }
            set { SetProperty(ref isDescriptionVisible, value); }
        }


        /// <summary>
        /// Returns one line for each qualifying pair, in depth-first order with each parent before
        /// its children; returns an empty string when no pair qualifies.
        /// </summary>
        internal virtual string GetAdjustedMessage()
        {
            StringBuilder adjustedPairsMsg = new StringBuilder();
            FillAdjustedMessage(this.ImportEntryPairs, adjustedPairsMsg);
            return adjustedPairsMsg.ToString();
        }


        /// <summary>
        /// A null collection ends this branch of the recursion. Children are visited even when
        /// their parent does not qualify.
        /// </summary>
        private void FillAdjustedMessage(ObservableCollection<ImportEntryPairBase> importEntryPairs, StringBuilder sb)
        {
            if (importEntryPairs != null && sb != null)
            {
                foreach (var item in importEntryPairs)
                {
                    // Inactive prompts and prompts other than Add or Overwrite add no line; a
                    // qualifying pair with a null or empty message is also skipped.
                    if (item.IsPromptActive && (item.ImportPrompt == ImportPrompt.Add || item.ImportPrompt == ImportPrompt.Overwrite))
                    {
                        if (!string.IsNullOrEmpty(item.AdjustedMessage))
                        {
                            sb.AppendLine(item.AdjustedMessage);
                        }
                    }
                    FillAdjustedMessage(item.ImportEntryPairItems, sb);
                }
            }
        }


        /// <summary>
        /// Collects the same qualifying pairs as the message walk, but keeps only those with
        /// NeedAdjust set, in depth-first order.
        /// </summary>
        internal virtual List<ImportEntryPairBase> GetNeedAdjustImportEntryPairs()
        {
            List<ImportEntryPairBase> result = new List<ImportEntryPairBase>();
            FillNeedAdjustEntries(this.ImportEntryPairs, result);
            return result;
        }


        private void FillNeedAdjustEntries(ObservableCollection<ImportEntryPairBase> importEntryPairs, List<ImportEntryPairBase> needAdjustEntrys)
        {
            if (importEntryPairs != null && needAdjustEntrys != null)
            {
                foreach (var item in importEntryPairs)
                {
                    if (item.IsPromptActive && (item.ImportPrompt == ImportPrompt.Add || item.ImportPrompt == ImportPrompt.Overwrite))
                    {
                        if (item.NeedAdjust)
                        {
                            needAdjustEntrys.Add(item);
                        }
                    }
                    // The recursion continues into children regardless of whether the parent was
                    // added, so nested pairs are found under a non-qualifying parent too.
                    FillNeedAdjustEntries(item.ImportEntryPairItems, needAdjustEntrys);
                }
            }
        }

        
        public ObservableCollection<ImportEntryPairBase> ImportEntryPairs { get; set; }
        

        /// <summary>
        /// Does nothing here; derived groups override it to build ImportEntryPairs.
        /// </summary>
        public virtual void FillImportEntryPairs() { }


        /// <summary>
        /// Calls RefreshView on each top-level pair in collection order.
        /// </summary>
        internal void RefreshView()
        {
            foreach (var item in ImportEntryPairs)
            {
                item.RefreshView();
            }
        }


        /// <summary>
        /// Returns null, not an empty sequence, when the collection is null or has no pairs.
        /// </summary>
        public IEnumerable GetItems()
        {
            if (this.ImportEntryPairs != null && this.ImportEntryPairs.Count > 0)
            {
                return this.ImportEntryPairs;
            }
            return null;
        }


        public event EventHandler ContentChanged;
        /// <summary>
        /// Raised with this group as sender and EventArgs.Empty.
        /// </summary>
        internal void NotifyContentChanged()
        {
            if (ContentChanged != null)
            {
                ContentChanged(this, EventArgs.Empty);
            }
        }


        #region columm attributes

        public string CurrentValueHeader { get; set; }
        public string ImportValueHeader { get; set; }
        public string ImportPromptHeader
        {
            // The same column reads "Compare result" when import is not allowed and "Import
            // prompt" when it is.
            get { if (!isImportAllowed) { return "Compare result"; } else { return "Import prompt"; } }
        }
        #endregion

        #region columm group width
        public double IsPromptActiveColumWidth
        {
            // For example, a stored width of 30 reads as 50 while import is allowed, and as 0 when
            // import is not allowed.
            get { if (isImportAllowed) { return Math.Max(50, isPromptActiveColumWidth); } else { return 0; } }
            set
            {
                // A value set while import is not allowed is discarded, not kept for later.
                if (isPromptActiveColumWidth != value && isImportAllowed)
                {
                    isPromptActiveColumWidth = value;
                    OnPropertyChanged("IsPromptActiveColumWidth");
                }
            }
        }

        public ICommand ExpandAllItemsCommand { get; private set; }
        public ICommand DeExpandAllItemsCommand { get; private set; }

        /// <summary>
        /// Nodes at Level -1 keep their expansion state but still have their children walked, so
        /// the whole subtree below is set; node.Children must be non-null.
        /// </summary>
        public void expandAllItems(TreeNode node, bool value)
        {
            if (node != null)
            {
                if (node.Level > -1)
                {
                    node.IsExpanded = value;
                }
                for (int i = 0; i < node.Children.Count; i++)
                {
                    expandAllItems(node.Children[i], value);
                }
            }
        }


        public bool IsImportAllowed
        {
            get { return isImportAllowed; }
            set 
            {
                // Dependent properties are notified only when SetProperty reports a change, so
                // both the header and the prompt width update together.
                if (SetProperty(ref isImportAllowed, value))
                {
                    RaisePropertyChanged("ImportPromptHeader");
                    RaisePropertyChanged("IsPromptActiveColumWidth");
                }
            }
        }

        public bool IsNameAsTreeGridExpanderKey
        {
            get { return isNameAsTreeGridExpanderKey; }
            set 
            {
                // The index width and the two name column widths all depend on this flag.
                if (SetProperty(ref isNameAsTreeGridExpanderKey, value))
                {
                    OnPropertyChanged("MenueItemIndexGridColumWidth");
                    OnPropertyChanged("MenueItemNameRegularGridColumWidth");
                    OnPropertyChanged("MenueItemNameExpenderGridColumWidth");
                }
            }
        }

        /// <summary>
        /// Reads 0 when the name is the expander key; otherwise reads the stored width, with a
        /// minimum of 50.
        /// </summary>
        public double MenueItemIndexGridColumWidth
        {
            get
            {
                if (isNameAsTreeGridExpanderKey) { return 0; } else { return Math.Max(50, indexGridColumWidth); }
            }
            set
            {
                // Like the other width setters, it drops values while its column is hidden.
                if (indexGridColumWidth != value && !isNameAsTreeGridExpanderKey)
                {
                    indexGridColumWidth = value;
                    OnPropertyChanged("MenueItemIndexGridColumWidth");
                }
            }
        }


        /// <summary>
        /// This column and the expander name column are complementary: the flag makes exactly one
        /// of them 0.
        /// </summary>
        public double MenueItemNameRegularGridColumWidth
        {
            get
            {
                if (isNameAsTreeGridExpanderKey)
                {
                    return 0;
                }
                else
                {
                    return Math.Max(50, nameRegularGridColumWidth);
                }
            }
            set
            {
                if (nameRegularGridColumWidth != value && !isNameAsTreeGridExpanderKey)
                {
                    nameRegularGridColumWidth = value;
                    OnPropertyChanged("MenueItemNameRegularGridColumWidth");
                }
            }
        }

        
        public double MenueItemNameExpenderGridColumWidth
        {
            get
            {
                if(isNameAsTreeGridExpanderKey)
                {
                    return Math.Max(50, nameExpenderGridColumWidth);
                }
                else
                {
                    return 0;
                }
                
            }
            set
            {
                if (nameExpenderGridColumWidth != value && isNameAsTreeGridExpanderKey)
                {
                    nameExpenderGridColumWidth = value;
                    OnPropertyChanged("MenueItemNameExpenderGridColumWidth");
                }
            }
        }

        /// <summary>
        /// Only a ProcessData group hides the current value column; every other key shows it.
        /// </summary>
        public bool IsTargetValueVisible
        {
            get
            {
                if (Key == ImportGroupKey.ProcessData)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Reads 0 when the target column is hidden; otherwise reads the stored width, with a
        /// minimum of 50.
        /// </summary>
        public double MenueItemTargetValueGridColumWidth
        {
            get
            {
                if (IsTargetValueVisible)
                {
                    return Math.Max(50, targetValueExpenderGridColumWidth);
                }
                else
                {
                    return 0;
                }

            }
            set
            {
                if (targetValueExpenderGridColumWidth != value && IsTargetValueVisible)
                {
                    targetValueExpenderGridColumWidth = value;
                    OnPropertyChanged("MenueItemTargetValueGridColumWidth");
                }
            }
        }

        /// <summary>
        /// Uses the same rule as IsTargetValueVisible, so the two value columns are always shown or
        /// hidden together.
        /// </summary>
        public bool IsSourceValueVisible
        {
            get
            {
                if (Key == ImportGroupKey.ProcessData)
                {
                    return false;
                }
                return true;
            }
        }

        public double MenueItemSourceValueGridColumWidth
        {
            get
            {
                if (IsSourceValueVisible)
                {
                    return Math.Max(50, sourceValueExpenderGridColumWidth);
                }
                else
                {
                    return 0;
                }

            }
            set
            {
                if (sourceValueExpenderGridColumWidth != value && IsSourceValueVisible)
                {
                    sourceValueExpenderGridColumWidth = value;
                    OnPropertyChanged("MenueItemSourceValueGridColumWidth");
                }
            }
        }





        /// <summary>
        /// Has no behaviour here; derived groups may override it to supply sorting.
        /// </summary>
        public virtual ICommand SortRowCommand { get; set; }
        public virtual string SortID { get; set; }

        #endregion


    }
}
