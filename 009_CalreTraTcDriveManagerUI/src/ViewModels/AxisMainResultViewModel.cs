/*
 * Turns a flat list of parameter preview items into a tree of result rows, and can print that tree
 * as a fixed-width text table. InitItems groups items by Name. A group of one becomes a single row
 * with parameter, current value and new value. A larger group becomes a parent row whose children
 * are the items, and the parent is expanded when any child changes. getResultAsTable lays the rows
 * out with box-drawing characters, using four column-width trackers held in fields; the padding
 * helpers widen a tracker whenever a cell overflows, and the table is then built a second time
 * with the wider columns.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;
using CalreTra.TcDriveManagerUI.Helper;
using CalreTra.TcDriveManagerUI.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class AxisMainResultViewModel : DMDialogVMBase, ITree
    {
        /// <summary>
        /// Channel number handed to every ParaViewModel built for a row.
        /// </summary>
        private int nChn;
        /// <summary>
        /// Width trackers for the four table columns. getResultAsTable resets them, and the padding
        /// helpers update them through ref while prepareAsTable runs.
        /// </summary>
        private RowTableHelper stName;
        private RowTableHelper stParaName;
        private RowTableHelper stCurrentValue;
        private RowTableHelper stNewValue;
        /// <summary>
        /// Display values are formatted with the invariant culture, so a number prints the same
        /// whatever the UI culture is.
        /// </summary>
        private CultureInfo curCulture = CultureInfo.InvariantCulture;

        public AxisMainResultViewModel() { }

        /// <summary>
        /// Stores the channel before calling InitItems, because InitItems reads nChn when it builds
        /// each ParaViewModel.
        /// </summary>
        public AxisMainResultViewModel(List<AxisMainResultPreviewItem> resultPrevieItems, int nChn)
        {
            this.nChn = nChn;
            InitItems(resultPrevieItems);
        }

        public List<AxisMainResultItemViewModel> ResultItems
        {
            get; private set;
        }

        /// <summary>
        /// With a null list nothing is set, so on a new instance ResultItems stays null and
        /// HasAnyChange stays false. Each non-null call replaces ResultItems with a new list.
        /// </summary>
        public void InitItems(List<AxisMainResultPreviewItem> resultPreviewItems)
        {
            if (resultPreviewItems != null)
            {
                // HasAnyChange is true as soon as one item reports a differing value; an empty
                // list gives false.
                var checkChange = resultPreviewItems.FirstOrDefault(p => !p.IsSameValue());
                HasAnyChange = checkChange != null;

                // group by item name
                var groupedResult = new Dictionary<string, List<AxisMainResultPreviewItem>>();
                // Items that share a Name land in one group and keep their input order inside it,
                // so repeated names become children of one parent row rather than separate rows.
                foreach (var item in resultPreviewItems)
                {
                    string key = item.Name;
                    List<AxisMainResultPreviewItem> itemGroup = null;
                    if (groupedResult.ContainsKey(key))
                    {
                        itemGroup = groupedResult[key];
                    }
                    else
                    {
                        itemGroup = new List<AxisMainResultPreviewItem>();
                        groupedResult.Add(key, itemGroup);
                    }
                    itemGroup.Add(item);
                }

                // create viewmodel
                ResultItems = new List<AxisMainResultItemViewModel>();
                foreach (var grp in groupedResult)
                {
                    string sGrpKey = grp.Key;
                    List<AxisMainResultPreviewItem> grpItstm = grp.Value;
                    AxisMainResultItemViewModel resultItemVM = new AxisMainResultItemViewModel() { Name = sGrpKey };
                    ResultItems.Add(resultItemVM);
                    // A group always holds at least one item, so only these two branches occur. A
                    // single item becomes the row itself, named by the group key, and its
                    // SubItemName is not used.
                    if (grpItstm.Count == 1)
                    {
                        var item = grpItstm[0];
                        // normal data   
                        ParaViewModel paraVM = new ParaViewModel(item.Para, nChn, true);
                        resultItemVM.ParaName = $"{paraVM.Index}: {paraVM.Name}";
                        // Enum text wins when present. Otherwise the formatted value is used, or
                        // an empty string when CurrentValue is null. The new value has no null
                        // guard and always goes through GetDisplayNewValue when there is no enum
                        // text.
                        resultItemVM.CurrentValue = String.IsNullOrEmpty(item.CurrentValueEnumText) ? (item.CurrentValue != null ? item.GetDisplayCurrentValue(curCulture) : String.Empty) : item.CurrentValueEnumText;
                        resultItemVM.NewValue = String.IsNullOrEmpty(item.NewValueEnumText) ? item.GetDisplayNewValue(curCulture) : item.NewValueEnumText;
                    }
                    else if (grpItstm.Count > 1)
                    {
                        // The parent row starts collapsed and is expanded only if at least one
                        // child's value changes, so groups without changes stay folded in the
                        // tree.
                        bool bIsExpand = false;
                        foreach (var item in grpItstm)
                        {
                            // Children are named by SubItemName and filled the same way as a
                            // single-item row. The parent keeps only its Name, so its ParaName and
                            // values stay null.
                            AxisMainResultItemViewModel childVM = new AxisMainResultItemViewModel() { Name = item.SubItemName };
                            ParaViewModel paraVM = new ParaViewModel(item.Para, nChn, true);
                            childVM.ParaName = $"{paraVM.Index}: {paraVM.Name}";
                            childVM.CurrentValue = String.IsNullOrEmpty(item.CurrentValueEnumText) ? (item.CurrentValue != null ? item.GetDisplayCurrentValue(curCulture) : String.Empty) : item.CurrentValueEnumText;
                            childVM.NewValue = String.IsNullOrEmpty(item.NewValueEnumText) ? item.GetDisplayNewValue(curCulture) : item.NewValueEnumText;

                            resultItemVM.ItemVMs.Add(childVM);
                            if (!bIsExpand && !item.IsSameValue())
                            {
                                bIsExpand = true;
                            }
                        }
                        resultItemVM.IsExpanded = bIsExpand;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when there are no rows, including before
        /// InitItems has run with data.
        /// </summary>
        public IEnumerable GetItems()
        {
            if (ResultItems != null && ResultItems.Count > 0)
            {
                return ResultItems;
            }
            return null;
        }

        public bool HasAnyChange
        {
            get; private set;
        }

        public bool CanCancel { get; set; }
        /// <summary>
        /// Computed on each read from CanCancel. Changing CanCancel raises no change notification
        /// for Title here.
        /// </summary>
        public string Title
        {
            get
            {
                if (!CanCancel)
                {
                    return Strings.The_settings_will_be_executed;
                }
                return Strings.Click_Ok_to_accept_the_settings;
            }
        }

        #region convert to table
        /// <summary>
        /// Per-column width record: Length is the column width in characters, and IsValid turns
        /// false once any cell did not fit. Because it is a struct, the helpers take it by ref;
        /// passing it by value would widen only a copy, and the field would never learn of the
        /// overflow.
        /// </summary>
        internal struct RowTableHelper
        {
            internal bool IsValid;
            internal int Length;

            internal RowTableHelper(int nLength)
            {
                Length = nLength;
                IsValid = true;
            }

            /// <summary>
            /// Marks the column as too narrow and stores the enlarged width for the next pass.
            /// </summary>
            public void setInvalid(int nNewLength)
            {
                this.IsValid = false;
                this.Length = nNewLength;
            }
        }

        public List<string> getResultAsTable()
        {
            // Starting widths for the Name, Parameter, Current value and New value columns.
            stName = new RowTableHelper(30);
            stParaName = new RowTableHelper(70);
            stCurrentValue = new RowTableHelper(38);
            stNewValue = new RowTableHelper(38);

            var resultAsTable = prepareAsTable();
            // If any column overflowed, its tracker already carries the enlarged width. Example: a
            // name cell of 35 characters padded to 29 (width 30 minus the separator) adds 6,
            // giving width 36, so the rebuild pads that cell to 35. The rebuild runs only once,
            // and its result is returned whatever the trackers then say.
            if (!stName.IsValid || !stParaName.IsValid || !stCurrentValue.IsValid || !stNewValue.IsValid)
            {
                // recalc lenght and prepare again
                stName = new RowTableHelper(stName.Length);
                stParaName = new RowTableHelper(stParaName.Length);
                stCurrentValue = new RowTableHelper(stCurrentValue.Length);
                stNewValue = new RowTableHelper(stNewValue.Length);

                resultAsTable = prepareAsTable();

            }
            return resultAsTable;
        }

        /// <summary>
        /// Each column takes Length characters in every line. The header pads cells to Length,
        /// while border and data lines pad to Length - 1 and add one separator character, plus one
        /// closing character at the end. Trackers can grow mid-pass, so lines built before an
        /// overflow use the older width, which is why the caller rebuilds the table.
        /// </summary>
        private List<String> prepareAsTable()
        {
            List<String> result = new List<String>();

            string sHeader = padRight("   Name ", stName.Length, ' ', ref stName)
                + padRight(" Parameter ", stParaName.Length, ' ', ref stParaName)
                + padBoth(" Current value ", stCurrentValue.Length, ' ', ref stCurrentValue)
                + padBoth(" New value ", stNewValue.Length, ' ', ref stNewValue);

            // Top border. The name cell starts with a space and a corner, so the " │ " prefix of
            // later rows lines up under it.
            string sFirstLine = padRight(" ┌─", stName.Length - 1, '─', ref stName)
                + "┬" + padRight("", stParaName.Length - 1, '─', ref stParaName)
                + "┬" + padBoth("", stCurrentValue.Length - 1, '─', ref stCurrentValue)
                + "┬" + padBoth("", stNewValue.Length - 1, '─', ref stNewValue)
                + "┐";

            string sLastLine = padRight(" └─", stName.Length - 1, '─', ref stName)
                + "┴" + padRight("", stParaName.Length - 1, '─', ref stParaName)
                + "┴" + padBoth("", stCurrentValue.Length - 1, '─', ref stCurrentValue)
                + "┴" + padBoth("", stNewValue.Length - 1, '─', ref stNewValue)
                + "┘";

            result.Add(sHeader);
            result.Add(sFirstLine);
            if (this.ResultItems != null)
            {
                // recursivPrepare appends to and returns the same list, adding one line per row in
                // depth-first order.
                result = recursivPrepare(this.ResultItems, result);
            }
            result.Add(sLastLine);


            return result;
        }

        /// <summary>
        /// sStart is the indentation before names and grows by two spaces per tree level, so a
        /// child of a top row gets "  " before its name.
        /// </summary>
        private List<String> recursivPrepare(IEnumerable<AxisMainResultItemViewModel> infos, List<String> result, string sStart = "")
        {
            foreach (var ivm in infos)
            {
                var sName = " │ " + sStart + $"{(String.IsNullOrEmpty(ivm.Name) ? "" : ivm.Name)}" + " ";
                var sPara = " " + $"{(String.IsNullOrEmpty(ivm.ParaName) ? "" : ivm.ParaName)}" + " ";
                var sCurrent = " " + $"{(String.IsNullOrEmpty(ivm.CurrentValue) ? "" : ivm.CurrentValue)}" + " ";
                var sNew = " " + $"{(String.IsNullOrEmpty(ivm.NewValue) ? "" : ivm.NewValue)}" + " ";

                string sLine = String.Empty;
                // Rows whose current and new text differ have both value cells framed by markers.
                // The inner cells are padded to Length - 5, so the four marker characters keep the
                // cell at Length - 1: with width 38, 33 + 4 = 37, matching an unmarked cell.
                if (ivm.IsValueDiff)
                {
                    sLine = padRight(sName, stName.Length - 1, ' ', ref stName)
                        + "│" + padRight(sPara, stParaName.Length - 1, ' ', ref stParaName)
                        + "│" + "»»" + padBoth(sCurrent, stCurrentValue.Length - 5, ' ', ref stCurrentValue) + "««"
                        + "│" + "»»" + padBoth(sNew, stNewValue.Length - 5, ' ', ref stNewValue) + "««"
                        + "│";
                }
                else
                {
                    sLine = padRight(sName, stName.Length - 1, ' ', ref stName)
                        + "│" + padRight(sPara, stParaName.Length - 1, ' ', ref stParaName)
                        + "│" + padBoth(sCurrent, stCurrentValue.Length - 1, ' ', ref stCurrentValue)
                        + "│" + padBoth(sNew, stNewValue.Length - 1, ' ', ref stNewValue)
                        + "│";
                }
                result.Add(sLine);

                // Recurses into child rows; an empty ItemVMs adds nothing, so the recursion ends
                // at leaves.
                result = recursivPrepare(ivm.ItemVMs, result, sStart + "  ");
            }
            return result;
        }

        private string padLeft(string str, int length, char cReplace, ref RowTableHelper st)
        {
            if (str.Length > length)
            {
                st.setInvalid(st.Length + (str.Length - length));
            }
            return str.PadLeft(length, cReplace);
        }

        /// <summary>
        /// String.PadRight never shortens, so an oversized cell is returned whole and only the
        /// tracker records the excess over the requested length.
        /// </summary>
        private string padRight(string str, int length, char cReplace, ref RowTableHelper st)
        {
            if (str.Length > length)
            {
                st.setInvalid(st.Length + (str.Length - length));
            }
            return str.PadRight(length, cReplace);
        }

        /// <summary>
        /// Centers str in length characters, with the odd extra character going right. Example: "
        /// New value " (11 characters) in 38 leaves 27, so 13 go left and 14 go right. With a
        /// string that is too long, the left target drops below its length and PadLeft returns the
        /// string unchanged.
        /// </summary>
        private string padBoth(string str, int length, char cReplace, ref RowTableHelper st)
        {
            if (str.Length > length)
            {
                st.setInvalid(st.Length + (str.Length - length));
            }

            int spaces = length - str.Length;
            int padLeft = spaces / 2 + str.Length;
            return str.PadLeft(padLeft, cReplace).PadRight(length, cReplace);
        }

        #endregion
    }

    /// <summary>
    /// A tree row: a group or parameter line with display strings, its children in ItemVMs, and an
    /// expansion state reported through its own event.
    /// </summary>
    public class AxisMainResultItemViewModel : ObservableObject, ITree, IExpandableViewModel
    {
        public AxisMainResultItemViewModel()
        {
            ItemVMs = new System.Collections.ObjectModel.ObservableCollection<AxisMainResultItemViewModel>();
        }

        public string Name { get; set; }
        public string ParaName { get; set; }
        public string CurrentValue { get; set; }
        public string NewValue { get; set; }

        /// <summary>
        /// Compares the display strings with String.Compare, so a parent row whose values are both
        /// null counts as unchanged.
        /// </summary>
        public bool IsValueDiff
        {
            get
            {
                return String.Compare(CurrentValue, NewValue) != 0;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<AxisMainResultItemViewModel> ItemVMs
        {
            get; set;
        }

        /// <summary>
        /// Returns null instead of an empty collection for leaf rows.
        /// </summary>
        public IEnumerable GetItems()
        {
            if (ItemVMs != null && ItemVMs.Count > 0)
            {
                return ItemVMs;
            }
            return null;
        }

        #region IExpandableViewModel
        private bool isExpanded;
        public event PropertyChangedEventHandler IsExpandedPropertyChanged;
        /// <summary>
        /// Expansion is keyed by the row Name, so rows with equal names share a key.
        /// </summary>
        public string ExpandKey
        {
            get
            {
                return this.Name;
            }
        }

        /// <summary>
        /// Raised in addition to the normal property notification of IsExpanded.
        /// </summary>
        public void OnIsExpandedChanged()
        {
            if (this.IsExpandedPropertyChanged != null)
            {
                IsExpandedPropertyChanged(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
            }
        }

        [Browsable(false)]
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // OnIsExpandedChanged runs only when SetProperty reports a change, so setting the
                // same value twice fires the extra event once.
                if (this.SetProperty(ref isExpanded, value))
                {
                    OnIsExpandedChanged();
                }
            }
        }
        #endregion

    }
}
