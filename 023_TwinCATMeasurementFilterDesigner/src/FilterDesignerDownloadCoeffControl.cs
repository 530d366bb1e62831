/*
 * Lets the user pick terminal filters on a target from a checkbox tree, then writes filter
 * coefficients to them, removes filters from them, or reads filters back from them. ParseTarget
 * must run first: it fills the bench list and builds the tree from it. Each transfer method then
 * asks ParseTargetHelper.GetCheckedList for the benches that match the checked nodes. Checking a
 * node cascades its state to all of its descendants. Before writing, the download methods compare
 * the set's sample rate with that of benches whose FilterNo is 2, log each mismatch through the
 * filter set and let the user cancel. Errors are shown in message boxes rather than thrown, except
 * in ParseTarget and UploadFilterFromTerminal.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.FilterDesigner
{
    public partial class FilterDesignerDownloadCoeffControl : UserControl
    {
        public FilterDesignerDownloadCoeffControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null until ParseTarget runs and replaced by each parse. It is passed to GetCheckedList
        /// together with the tree so that checked nodes can be mapped back to benches.
        /// </summary>
        private List<Filterbench> _filterBenchList;
        /// <summary>
        /// Rebuilt from the tree at the start of every transfer, and it holds the previous
        /// selection until then.
        /// </summary>
        private List<Filterbench> _checkedFilterBenches = new List<Filterbench>();
        /// <summary>
        /// Filled only by RemoveFilter, with what FilterDesignerFilterSet.RemoveFilter returns. A
        /// non-empty result triggers the error box.
        /// </summary>
        private List<string> _failedTransferedBenches = new List<string>();

        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Setting Checked in code raises AfterCheck with Action Unknown. So only user clicks
            // or key presses start the cascade, and the assignments made inside SetChildrenChecked
            // do not re-enter it.
            if (e.Action != TreeViewAction.Unknown)
                SetChildrenChecked(e.Node);
        }

        private void SetChildrenChecked(TreeNode treeNode)
        {
            foreach (TreeNode tn in treeNode.Nodes)
            {
                // Assigning only on a difference avoids raising AfterCheck for nodes that are
                // already in the right state.
                if (tn.Checked != treeNode.Checked)
                    tn.Checked = treeNode.Checked;
                // The recursion has to be explicit because the nested AfterCheck events are
                // ignored. Checking one node therefore sets every node in its whole subtree, not
                // just its direct children.
                if (tn.Nodes.Count > 0)
                    SetChildrenChecked(tn);
            }
        }

        public List<Filterbench> FilterbenchList
        {
            get {
                // Returns the stored list itself, which is null before the first ParseTarget.
                return _filterBenchList;
            }
        }

        public void ClearFilterBenchList()
        {
            // Empties the bench list in place but leaves the tree nodes as they are.
            if (_filterBenchList != null) 
                _filterBenchList.Clear();
        }

        public void ParseTarget(string _netId)
        {
            try
            {
                _filterBenchList = ParseTargetHelper.ParseTarget(_netId);
                // The old tree is cleared even when the new list is null or empty, so an empty
                // result shows a blank tree plus the "No filter terminals found" box.
                treeView1.Nodes.Clear();
                if (_filterBenchList != null && _filterBenchList.Count > 0)
                {
                    ParseTargetHelper.getTreeViewFromFilterBenchList(treeView1, _filterBenchList);
                    // Expanded fully so that every checkable filter node is visible at once.
                    this.treeView1.ExpandAll();
                }
                else
                    MessageBox.Show("No filter terminals found!", "No results", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception ex)
            {
                // Any failure while reading the target or building the tree reaches the caller
                // wrapped, with the original exception kept as the inner exception.
                throw new Exception("Failed to Parse Target!", ex);
            }
        }

        public void DownloadFilter(FilterDesignerSetBase set, bool saveEEPROM)
        {
            _checkedFilterBenches.Clear();
            bool showWarning = false;

            try
            {
                // When GetCheckedList returns null, nothing is transferred and no message is
                // shown.
                _checkedFilterBenches = ParseTargetHelper.GetCheckedList(treeView1, _filterBenchList);
                if (_checkedFilterBenches != null)
                {
                    FilterDesignerFilterSet fdFilterSet = set as FilterDesignerFilterSet;
                    // Only a FilterDesignerFilterSet can be written. Any other set type, or null,
                    // ends in the catch below and is shown as a message box.
                    if (fdFilterSet == null)
                        throw new Exception("Please choose a filter set!");
                    foreach (Filterbench fb in _checkedFilterBenches)
                    {
                        // Only benches with FilterNo 2 are checked against the set's SampleRate.
                        // For example, a set at 1000 Hz and a FilterNo 2 bench at 500 Hz log a
                        // warning naming the bench path, while a FilterNo 1 bench at 500 Hz is not
                        // checked.
                        if (fb.FilterNo == 2 && fb.SamplingRate != fdFilterSet.SampleRate)
                        {
                            showWarning = true;
                            fdFilterSet.HandleExternalMessage("The current sampling rate (" + fdFilterSet.SampleRate + " Hz) does not match with the sampling rate of the terminal filter (" + fb.SamplingRate + " Hz): " + fb.BenchPath, MessageEventArgs.MessageType.Warning);
                        }
                    }
                    // One Yes/No prompt covers all the mismatches found above, and No aborts
                    // before anything is written.
                    if (showWarning && MessageBox.Show("The sampling rate does not match with the sampling rate of one or more terminal filters! For further information see Error List. \n\nDo you want to continue?", "Multi-download warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                        return;

                    // All checked benches are written in one call to the list overload, and a true
                    // result from it is what shows the error box.
                    if (fdFilterSet.WriteDownFilerCoefficients(_checkedFilterBenches, saveEEPROM))
                        MessageBox.Show("Error during coefficients dowlnoad! \nFor further information see Error List.", "Multi-download error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Multi-download error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        public void RemoveFilter(bool saveEEPROM)
        {
            _checkedFilterBenches.Clear();
            _failedTransferedBenches.Clear();

            try
            {
                _checkedFilterBenches = ParseTargetHelper.GetCheckedList(treeView1, _filterBenchList);
                if (_checkedFilterBenches != null)
                {
                    // Removal runs through a freshly created FilterDesignerFilterSet, not through
                    // any set passed in by the caller.
                    FilterDesignerFilterSet mFset = new FilterDesignerFilterSet();
                    _failedTransferedBenches = mFset.RemoveFilter(_checkedFilterBenches, saveEEPROM);
                    if (_failedTransferedBenches.Count > 0)
                        MessageBox.Show("Error during coefficients dowlnoad! " +
                        "\nFor further information see Error List!",
                        "Multi-download error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Multi-download error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }                
        }

        public void DownloadSelectedFilter(List<FilterDesignerFilterSet> filterList, bool saveEEPROM)
        {
            _checkedFilterBenches.Clear();
            _failedTransferedBenches.Clear();
            bool showWarning = false;
            bool transFailure = false;

            try
            {
                _checkedFilterBenches = ParseTargetHelper.GetCheckedList(treeView1, _filterBenchList);
                if (_checkedFilterBenches != null)
                {
                    // An empty selection is rejected here, whereas DownloadFilter passes an empty
                    // list on.
                    if (_checkedFilterBenches.Count == 0)
                    {
                        MessageBox.Show("Choose at least one terminal filter!", "Multi-download warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }

                    // At most one of the Count == 1 and Count > 1 branches runs. An empty
                    // filterList writes nothing and shows nothing.
                    if (filterList.Count == 1)
                    {
                        // With terminal options, the set is written only to checked benches whose
                        // ChannelNo and FilterNo equal its TerminalChannel and TerminalFilter.
                        // Each such bench gets its own call, and a false result from the
                        // single-bench overload marks a failure.
                        if (filterList[0].EnableTerminalOptions)
                        {
                            foreach (Filterbench fb in _checkedFilterBenches)
                            {
                                if (filterList[0].TerminalChannel == fb.ChannelNo && filterList[0].TerminalFilter == fb.FilterNo)
                                {
                                    if (fb.FilterNo == 2 && fb.SamplingRate != filterList[0].SampleRate)
                                    {
                                        showWarning = true;
                                        filterList[0].HandleExternalMessage("The current sampling rate (" + filterList[0].SampleRate + " Hz) does not match with the sampling rate of the terminal filter (" + fb.SamplingRate + " Hz): " + fb.BenchPath, MessageEventArgs.MessageType.Warning);
                                    }
                                }
                            }

                            if (showWarning && MessageBox.Show("The sampling rate does not match with the sampling rate of one or more terminal filters! For further information see Error List. \n\nDo you want to continue?", "Multi-download warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                                return;
                            
                            foreach (Filterbench fb in _checkedFilterBenches)
                            {
                                if (filterList[0].TerminalChannel == fb.ChannelNo && filterList[0].TerminalFilter == fb.FilterNo)
                                {
                                    if (!filterList[0].WriteDownFilerCoefficients(fb, saveEEPROM))
                                        transFailure = true;
                                }
                            }
                        }
                        else
                        {
                            // Without terminal options, the single set goes to every checked
                            // bench, and the sample-rate check covers all of them.
                            foreach (Filterbench fb in _checkedFilterBenches)
                            {
                                if (fb.FilterNo == 2 && fb.SamplingRate != filterList[0].SampleRate)
                                {
                                    showWarning = true;
                                    filterList[0].HandleExternalMessage("The current sampling rate (" + filterList[0].SampleRate + " Hz) does not match with the sampling rate of the terminal filter (" + fb.SamplingRate + " Hz): " + fb.BenchPath, MessageEventArgs.MessageType.Warning);
                                }
                            }

                            if (showWarning && MessageBox.Show("The sampling rate does not match with the sampling rate of one or more terminal filters! For further information see Error List. \n\nDo you want to continue?", "Multi-download warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                                return;
                            
                            // The list overload's return value is used directly as the failure
                            // flag, read the same way as in DownloadFilter.
                            transFailure = filterList[0].WriteDownFilerCoefficients(_checkedFilterBenches, saveEEPROM);
                        }
                    }

                    if (filterList.Count > 1)
                    {
                        // Two sets that both use terminal options and name the same channel and
                        // filter number would target the same bench. In that case the whole
                        // download is refused before any warning or write. Sets without terminal
                        // options are not compared.
                        for (int i = 0; i < filterList.Count; i++)
                        {
                            for (int j = i + 1; j < filterList.Count; j++)
                            {
                                if (filterList[i].EnableTerminalOptions && filterList[j].EnableTerminalOptions)
                                {
                                    if (filterList[i].TerminalChannel == filterList[j].TerminalChannel && filterList[i].TerminalFilter == filterList[j].TerminalFilter)
                                        throw new Exception("Please choose only filter sets with unique channel and filter number");
                                }
                            }
                        }
                        // In the multi-set branch only sets with terminal options take part. A set
                        // without them is never written and later counts as not matching.
                        foreach (FilterDesignerFilterSet set in filterList)
                        {
                            foreach (Filterbench fb in _checkedFilterBenches)
                            {
                                if (set.EnableTerminalOptions)
                                {
                                    if (set.TerminalChannel == fb.ChannelNo && set.TerminalFilter == fb.FilterNo)
                                    {
                                        if (fb.FilterNo == 2 && fb.SamplingRate != set.SampleRate)
                                        {
                                            showWarning = true;
                                            set.HandleExternalMessage("The current sampling rate (" + set.SampleRate + " Hz) does not match with the sampling rate of the terminal filter (" + fb.SamplingRate + " Hz): " + fb.BenchPath, MessageEventArgs.MessageType.Warning);
                                        }
                                    }
                                }
                            }
                        }
                        if (showWarning && MessageBox.Show("The sampling rate does not match with the sampling rate of one or more terminal filters! For further information see Error List. \n\nDo you want to continue?", "Multi-download warning", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                            return;
                                                    
                        // mCount counts the sets that were written successfully to at least one
                        // bench. A set whose every write failed is not counted.
                        int mCount= 0;
                        foreach (FilterDesignerFilterSet set in filterList)
                        {
                            bool onceTransfer = false;
                            foreach (Filterbench fb in _checkedFilterBenches)
                            {
                                if (set.EnableTerminalOptions)
                                {
                                    if (set.TerminalChannel == fb.ChannelNo && set.TerminalFilter == fb.FilterNo)
                                    {
                                        if (!set.WriteDownFilerCoefficients(fb, saveEEPROM))
                                            transFailure = true;
                                        else
                                            onceTransfer = true;
                                    }
                                }
                            }
                            if(onceTransfer)
                                mCount++;
                        }

                        if (mCount > 0)
                        {
                            // mVal is the number of sets that were written nowhere. For example, 3
                            // sets with 2 written gives mVal 1 and "1 of 3 filter set doesn´t
                            // match…", and 4 sets with 1 written gives "3 of 4 filter sets don´t
                            // match…". When mCount is 0, no such message appears.
                            int mVal = filterList.Count - mCount;
                            string mString = string.Empty;
                            if (mVal == 1)
                                mString = mVal.ToString() + " of " + filterList.Count.ToString() + " filter set doesn´t match with selected target.";
                            else if (mVal > 1)
                                mString = mVal.ToString() + " of " + filterList.Count.ToString() + " filter sets don´t match with selected target.";
                            if(mVal>0)
                                MessageBox.Show(mString, "Multi-download warning", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }
                    if (transFailure)
                        MessageBox.Show("Error during coefficients dowlnoad! " +
                        "\nFor further information see Error List.",
                        "Multi-download error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Multi-download error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        public List<FilterDesignerFilterSet> UploadFilterFromTerminal(FilterDesignerPlot plot, bool enableTermnialOptions)
        {
            _checkedFilterBenches.Clear();
            _failedTransferedBenches.Clear();
            List<FilterDesignerFilterSet> fdFilterList = new List<FilterDesignerFilterSet>();

            // There is no try block here, so exceptions from GetCheckedList or from the plot's
            // upload reach the caller. A null checked list yields an empty result list.
            _checkedFilterBenches = ParseTargetHelper.GetCheckedList(treeView1, _filterBenchList);
            if (_checkedFilterBenches != null)
            {
                fdFilterList = plot.UploadFilterFromTerminal(_checkedFilterBenches, enableTermnialOptions);
            }

            return fdFilterList;
        }
    }
}
