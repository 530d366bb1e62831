using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

using CalreTra.TcDriveManagerLib;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Dialog view model holding the compare tree and the preview tree; RaisePropertyChanged, used
    /// by UpatePreview, is not declared in this class.
    /// </summary>
    public class ScanDeviceDrivesCompareViewModel : DMDialogVMBase
    {
        /// <summary>
        /// Base directory for resolving relative TcPrjPath values during comparison. It stays null
        /// for the sample constructor, or when the DriveLogic passed in is null.
        /// </summary>
        private String dm2PrjDir;
        /// <summary>
        /// Only set by the DriveLogic constructor. GetDecisionDriveRef calls it with a
        /// null-conditional, so the other constructors simply skip that step.
        /// </summary>
        private DriveLogic drvLogic; 

        /// <summary>
        /// Root level of the compare tree; deeper levels live in each item's Items collection.
        /// </summary>
        private ObservableCollection<ScanDeviceDrivesCompareItemViewModel> compareItemVMs;

        /// <summary>
        /// collection of back to back PreviewDriveDefs which defines the preview tree
        /// </summary>
        private ObservableCollection<PreviewDriveDefViewModel> previewDriveDefVMs = new ObservableCollection<PreviewDriveDefViewModel>();

        /// <summary>
        /// While false, isSameProduct ignores variants, so a device whose variant differs still
        /// pairs with its old definition and is reported as VariantChanged. Set to true, a variant
        /// difference breaks the match and the device shows up as a New item plus a Deleted item
        /// instead.
        /// </summary>
        private bool defineDiffIfVariantChanged = false;

        /// <summary>
        /// get current IT (sample) creator - create some sample drive defination for test only
        /// </summary>
        public ScanDeviceDrivesCompareViewModel()
        {
            // These sample items are built with object initializers and get no
            // SelectedDecisionChanged handler, so changing a decision on them does not rebuild the
            // preview.
            compareItemVMs = new ObservableCollection<ScanDeviceDrivesCompareItemViewModel>();

            ScanDeviceDrivesCompareItemViewModel compItemVM0 = new ScanDeviceDrivesCompareItemViewModel()
            {
                DeviceName = "Sample device - unchanaged",
            };
            compItemVM0.AddChangeStatement(ScanDeviceChangeState.NoChnage);
            compareItemVMs.Add(compItemVM0);

            ScanDeviceDrivesCompareItemViewModel compItemVM1 = new ScanDeviceDrivesCompareItemViewModel()
            {
                DeviceName = "Sample device - new",
            };
            compItemVM1.AddChangeStatement(ScanDeviceChangeState.New);
            compareItemVMs.Add(compItemVM1);

            ScanDeviceDrivesCompareItemViewModel compItemVM11 = new ScanDeviceDrivesCompareItemViewModel()
            {
                DeviceName = "Sample child device - new",
            };
            compItemVM11.AddChangeStatement(ScanDeviceChangeState.New);
            // The child goes into the parent's Items, giving the two-level shape that UpatePreview
            // renders.
            compItemVM1.Items.Add(compItemVM11);

            ScanDeviceDrivesCompareItemViewModel compItemVM2 = new ScanDeviceDrivesCompareItemViewModel()
            {
                DeviceName = "Sample device - deleted",
            };
            compItemVM2.AddChangeStatement(ScanDeviceChangeState.Deleted);
            compareItemVMs.Add(compItemVM2);

            ScanDeviceDrivesCompareItemViewModel compItemVM3 = new ScanDeviceDrivesCompareItemViewModel()
            {
                DeviceName = "Sample device - changed",
            };
            // One item can carry several statements; GetPreviewDefVM and GetDecisionDriveRef
            // process them in the order they were added.
            compItemVM3.AddChangeStatement(ScanDeviceChangeState.Renamed);
            compItemVM3.AddChangeStatement(ScanDeviceChangeState.TypeChanged);
            compItemVM3.AddChangeStatement(ScanDeviceChangeState.PhysAddrChanged);
            compItemVM3.AddChangeStatement(ScanDeviceChangeState.VariantChanged);
            compareItemVMs.Add(compItemVM3);

            // The preview is built once here; nothing else refreshes it for the samples.
            UpatePreview();
        }

        public ScanDeviceDrivesCompareViewModel(String dm2PrjDir, List<DriveRefType> newDrvDefs, List<DriveRefType> oldDrvDefs)
        {
            this.dm2PrjDir = dm2PrjDir;
            // The compare items must exist before UpatePreview reads compareItemVMs.
            this.InitCompareItemVms(newDrvDefs, oldDrvDefs);
            UpatePreview();
        }

        public ScanDeviceDrivesCompareViewModel(DriveLogic drvLogic, List<DriveRefType> newDrvDefs, List<DriveRefType> oldDrvDefs)
        {
            this.drvLogic = drvLogic;
            // With a null drvLogic the project directory is null, and paths are then resolved by
            // DMUtil.GetAbsolutePath without a base.
            this.dm2PrjDir = drvLogic?.ProjectDirectory;
            this.InitCompareItemVms(newDrvDefs, oldDrvDefs);
            UpatePreview();
        }

        private void InitCompareItemVms(List<DriveRefType> newDrvDefs, List<DriveRefType> oldDrvDefs)
        {
            // Root items are created with a null parent.
            compareItemVMs = new ObservableCollection<ScanDeviceDrivesCompareItemViewModel>();
            GenerateScanCompareItem(null, newDrvDefs, oldDrvDefs, compareItemVMs);

            // correct false DRV7 parent lookup, like XFC
            foreach (var compVM in compareItemVMs)
            {
                // For each root item marked Deleted, its old children are looked up among
                // second-level New items by ObjectId. A match means the device was scanned under a
                // different parent. Only root deleted items are examined here, and
                // LookupChildCompareItem only searches the second level.
                if (compVM.ChangeStatements.FirstOrDefault(c => c.ChangeState == ScanDeviceChangeState.Deleted) != null)
                {
                    if (compVM.OldDrvRefType != null)
                    {
                        foreach (var item in compVM.OldDrvRefType.Items)
                        {
                            ScanDeviceDrivesCompareItemViewModel childCompItem = this.LookupChildCompareItem(item);
                            if (childCompItem != null)
                            {
                                // New is removed before ParentChanged is added, so GetPreviewDefVM
                                // and GetDecisionDriveRef no longer treat the item as a plain
                                // insert.
                                childCompItem.RemoveChangeStatement(ScanDeviceChangeState.New);
                                childCompItem.AddChangeStatement(ScanDeviceChangeState.ParentChanged);

                                // GetDecisionDriveRef clones OldDrvRefType when it handles
                                // ParentChanged, so the old reference has to be attached here.
                                childCompItem.SetOldDrvRefType(item);
                            }
                        }
                    }
                }
            }
        }

        public ObservableCollection<ScanDeviceDrivesCompareItemViewModel> CompareItemVMs
        {
            get
            {
                return this.compareItemVMs;
            }
        }

        /// <summary>
        /// Recomputed on every read by walking the whole tree.
        /// </summary>
        public bool HasDifference
        {
            get
            {
               return this.GetHasDifference(this.compareItemVMs);
            }
        }

        /// <summary>
        /// Depth-first search that returns true at the first statement other than NoChnage at any
        /// depth. A null or empty collection returns false. For example, an unchanged root with a
        /// New child returns true through the recursive call.
        /// </summary>
        private bool GetHasDifference(ObservableCollection<ScanDeviceDrivesCompareItemViewModel> items)
        {
            if (items != null && items.Count > 0)
            {
                foreach (var item in items)
                {
                    if (item.ChangeStatements != null)
                    {
                        // An item whose ChangeStatements is null counts as unchanged, but its
                        // children are still searched.
                        if (item.ChangeStatements.FirstOrDefault(s => (s.ChangeState != ScanDeviceChangeState.NoChnage)) != null)
                        {
                            return true;
                        }
                    }

                    if (this.GetHasDifference(item.Items))
                    {
                        return true;
                    }
                }
            }

            return false;
        }



        /// <summary>
        /// Returns null for a null or empty input, and an empty string when no item at any depth
        /// has a report. When an item has its own report, only that report is used and its children
        /// are skipped. The children are read only when the parent's report is empty, so a Renamed
        /// parent with a New child yields just the parent's line.
        /// </summary>
        public static String GetDifferenceReport(ObservableCollection<ScanDeviceDrivesCompareItemViewModel> compareItems)
        {
            if(compareItems == null || compareItems.Count == 0)
            {
                return null;
            }

            StringBuilder strBld = new StringBuilder();

            foreach (var compareVM in compareItems)
            {
                String report = compareVM.GetChangeReport();

                if (!String.IsNullOrEmpty(report))
                {
                    strBld.AppendLine(report);
                }
                else
                {
                    // Recursive call on the children; it returns null when there are no children,
                    // which the next check filters out.
                    String childReport = GetDifferenceReport(compareVM.Items);

                    if (!String.IsNullOrEmpty(childReport))
                    {
                        // Append rather than AppendLine, because every line in the child's string
                        // already ends with AppendLine's newline.
                        strBld.Append(childReport);
                    }
                }
            }

            return strBld.ToString();
        }

        /// <summary>
        /// to match new created drive definitions and old created drive definitions
        /// </summary>
        private void GenerateScanCompareItem(ScanDeviceDrivesCompareItemViewModel parent, List<DriveRefType> newDrvDefs, List<DriveRefType> oldDrvDefs, ObservableCollection<ScanDeviceDrivesCompareItemViewModel> items)
        {
            // Two definitions are the same product when both have Data, TcLink and TcLink.Info,
            // their ObjectId values match ignoring case, and their ProductCode values are equal;
            // variants count only when defineDiffIfVariantChanged is set. Name, revision, sort id
            // and addresses are not part of the match, so differences there become change
            // statements on a matched pair. For example, the same ObjectId and ProductCode with a
            // different RevisionNo matches and is later flagged TypeChanged.
            Func<DriveRefType, DriveRefType, Boolean> isSameProduct = (dt1, dt2) => ((dt1.Data != null && dt2.Data != null) && (!defineDiffIfVariantChanged || DMUtil.IsSameStringList(dt1.Data.Variants, dt2.Data.Variants)) && (dt1.Data.TcLink != null && dt2.Data.TcLink != null) && (dt1.Data.TcLink.Info != null && dt2.Data.TcLink.Info != null) && (String.Compare(dt1.Data.TcLink.ObjectId, dt2.Data.TcLink.ObjectId, true) == 0) && (dt1.Data.TcLink.Info.ProductCode == dt2.Data.TcLink.Info.ProductCode));

            // With no new definitions at this level, every old one becomes Deleted, and recursing
            // with a null new list marks its whole subtree Deleted as well.
            if (newDrvDefs == null || newDrvDefs.Count == 0)
            {
                if (oldDrvDefs != null && oldDrvDefs.Count > 0)
                {
                    foreach (var oldDrvRef in oldDrvDefs)
                    {
                        ScanDeviceDrivesCompareItemViewModel scanDeviceCompareVM = new ScanDeviceDrivesCompareItemViewModel(parent, null, oldDrvRef);
                        scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.Deleted);
                        items.Add(scanDeviceCompareVM);

                        // Any decision change on this item rebuilds the preview.
                        scanDeviceCompareVM.SelectedDecisionChanged += this.scanDeviceCompareVM_SelectedDecisionChanged;

                        // Passing null for the new list sends the recursion into the all-deleted
                        // branch for the children.
                        this.GenerateScanCompareItem(scanDeviceCompareVM, null, oldDrvRef.Items, scanDeviceCompareVM.Items);
                    }
                }
            }
            else
            {
                foreach (var newDrvRef in newDrvDefs)
                {
                    // With no old list at this level, each new drive becomes a New item.
                    if (oldDrvDefs == null)
                    {
                        ScanDeviceDrivesCompareItemViewModel scanDeviceCompareVM = new ScanDeviceDrivesCompareItemViewModel(parent, newDrvRef, null);
                        scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.New);
                        items.Add(scanDeviceCompareVM);

                        scanDeviceCompareVM.SelectedDecisionChanged += this.scanDeviceCompareVM_SelectedDecisionChanged;
                    }
                    else
                    {
                        // The first old definition that is the same product is taken. If several
                        // new drives match the same old one, all of them pair with it.
                        var oldDrvDef = oldDrvDefs.FirstOrDefault((odt) => isSameProduct(odt, newDrvRef));


                        if (oldDrvDef == null)
                        {
                            ScanDeviceDrivesCompareItemViewModel scanDeviceCompareVM = new ScanDeviceDrivesCompareItemViewModel(parent, newDrvRef, null);
                            scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.New);
                            items.Add(scanDeviceCompareVM);

                            scanDeviceCompareVM.SelectedDecisionChanged += this.scanDeviceCompareVM_SelectedDecisionChanged;

                            // Passing null for the old list makes every child a New item through
                            // the branch above.
                            this.GenerateScanCompareItem(scanDeviceCompareVM, newDrvRef.Items, null, scanDeviceCompareVM.Items);
                        }
                        else
                        {
                            // Matched pair: each differing aspect adds its own statement and bumps
                            // changeCounter. Statements are added in a fixed order (rename,
                            // variant, sort id, type, physical address, previous port, relink),
                            // which GetPreviewDefVM and GetDecisionDriveRef rely on when later
                            // statements overwrite or reuse the result of earlier ones.
                            ScanDeviceDrivesCompareItemViewModel scanDeviceCompareVM = new ScanDeviceDrivesCompareItemViewModel(parent, newDrvRef, oldDrvDef);

                            // Stays zero only when no check below adds a statement; that is when
                            // NoChnage is recorded.
                            int changeCounter = 0;

                            // Case-insensitive, so "Drive1" and "DRIVE1" do not count as a rename.
                            if (String.Compare(oldDrvDef.Data.Name, newDrvRef.Data.Name, true) != 0)
                            {
                                scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.Renamed);
                                changeCounter++;
                            }

                            // Variants are compared here no matter what the flag says. With the
                            // flag off, the match ignored them, so a difference surfaces as a
                            // statement instead.
                            if (!DMUtil.IsSameStringList(oldDrvDef.Data.Variants, newDrvRef.Data.Variants))
                            {
                                scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.VariantChanged);
                                changeCounter++;
                            }

                            // Any SortId difference is recorded, including a pure reordering.
                            if (oldDrvDef.Data.SortId != newDrvRef.Data.SortId)
                            {
                                scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.SortIdChanged);
                                changeCounter++;
                            }

                            // isSameProduct already required TcLink and TcLink.Info on both sides,
                            // so these guards hold for every pair that reaches this point.
                            if (oldDrvDef.Data.TcLink != null && newDrvRef.Data.TcLink != null)
                            {
                                if (oldDrvDef.Data.TcLink.Info != null && newDrvRef.Data.TcLink.Info != null)
                                {
                                    // ProductCode was already equal for the match, so in practice
                                    // a RevisionNo difference is what triggers TypeChanged.
                                    if (oldDrvDef.Data.TcLink.Info.ProductCode != newDrvRef.Data.TcLink.Info.ProductCode || oldDrvDef.Data.TcLink.Info.RevisionNo != newDrvRef.Data.TcLink.Info.RevisionNo)
                                    {
                                        scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.TypeChanged);

                                        changeCounter++;
                                    }

                                    // only for power supply
                                    if (oldDrvDef.Data.IsPowerSupply && (oldDrvDef.Data.TcLink.Info.PhysAddr != newDrvRef.Data.TcLink.Info.PhysAddr))
                                    {
                                        scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.PhysAddrChanged);
                                        changeCounter++;
                                    }
                                }

                                // Checked when at least one side has a previous port selected.
                                if (oldDrvDef.Data.TcLink.SelectedPreviousPort != null || newDrvRef.Data.TcLink.SelectedPreviousPort != null)
                                {
                                    if (oldDrvDef.Data.TcLink.SelectedPreviousPort != null && newDrvRef.Data.TcLink.SelectedPreviousPort != null)
                                    {
                                        // Both sides have one: a change in either PhysAddr or Port
                                        // counts.
                                        if (oldDrvDef.Data.TcLink.SelectedPreviousPort.PhysAddr != newDrvRef.Data.TcLink.SelectedPreviousPort.PhysAddr || oldDrvDef.Data.TcLink.SelectedPreviousPort.Port != newDrvRef.Data.TcLink.SelectedPreviousPort.Port)
                                        {
                                            scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.PreviousPortChanged);

                                            changeCounter++;
                                        }
                                    }
                                    else
                                    {
                                        // Only one side has a previous port, which counts as a
                                        // change by itself.
                                        scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.PreviousPortChanged);

                                        changeCounter++;
                                    }
                                }
                            }

                            // IoItemPathName is compared ignoring case. Null on both sides counts
                            // as equal; null on just one side counts as different.
                            if (String.Compare(oldDrvDef.Data.TcLink?.IoItemPathName, newDrvRef.Data.TcLink?.IoItemPathName, true) != 0)
                            {
                                scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.Relink);

                                changeCounter++;
                            }
                            else
                            {
                                // Reached only when the IO item path is unchanged. Both project
                                // paths are resolved against dm2PrjDir first, so a relative path
                                // and an absolute path to the same place compare equal.
                                if (String.Compare(DMUtil.GetAbsolutePath(oldDrvDef.Data.TcLink?.TcPrjPath, this.dm2PrjDir), DMUtil.GetAbsolutePath(newDrvRef.Data.TcLink?.TcPrjPath, this.dm2PrjDir), true) != 0)
                                {
                                    scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.Relink);

                                    changeCounter++;
                                }

                                if (oldDrvDef.Data.Inverter != null && newDrvRef.Data.Inverter != null)
                                {
                                    // Each old inverter channel is paired with the new channel
                                    // fetched with the old channel's ChnId; channels without a
                                    // TcLink on either side are skipped.
                                    foreach (var oldChn in oldDrvDef.Data.Inverter.Channels)
                                    {
                                        DMInverterChannelType newChn = newDrvRef.Data.Inverter.Channels[oldChn.ChnId];
                                        if (oldChn.TcLink != null && newChn.TcLink != null)
                                        {
                                            if (String.Compare(oldChn.TcLink.NcItemPathName?.Value, newChn.TcLink.NcItemPathName?.Value, true) != 0)
                                            {
                                                scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.Relink);
                                                changeCounter++;
                                                // The loop stops at the first channel with a
                                                // different NC item path, so the channel check adds
                                                // at most one Relink.
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // NoChnage never sits alongside another statement on an item built
                            // here.
                            if (changeCounter == 0)
                            {
                                scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.NoChnage);
                            }

                            items.Add(scanDeviceCompareVM);

                            scanDeviceCompareVM.SelectedDecisionChanged += this.scanDeviceCompareVM_SelectedDecisionChanged;

                            // Recursion pairs the children of the matched drives in the same way,
                            // and the children's items hang under this item.
                            this.GenerateScanCompareItem(scanDeviceCompareVM, newDrvRef.Items, oldDrvDef.Items, scanDeviceCompareVM.Items);
                        }
                    }
                } // end of foreach (var newDrvRef in newDrvDefs)

                // fill in the rest
                if (oldDrvDefs != null)
                {
                    foreach (var oldDrvDef in oldDrvDefs)
                    {
                        // Three conditions must hold before an old definition is added: no new
                        // definition at this level is the same product; no item here is already a
                        // Deleted entry for this exact object; and no item here already refers to
                        // it as OldDrvRefType. The comparisons use object references, which keeps
                        // an old definition that was already paired from showing up a second time
                        // as Deleted.
                        if (newDrvDefs.FirstOrDefault((ndt) => isSameProduct(ndt, oldDrvDef)) == null &&
                            items.FirstOrDefault((i) => i.ChangeStatements.FirstOrDefault(c => c.ChangeState == ScanDeviceChangeState.Deleted) != null && i.OldDrvRefType == oldDrvDef && i.NewDrvRefType == null) == null &&
                            items.FirstOrDefault((it) => it.OldDrvRefType == oldDrvDef) == null)
                        {
                            ScanDeviceDrivesCompareItemViewModel scanDeviceCompareVM = new ScanDeviceDrivesCompareItemViewModel(parent, null, oldDrvDef);
                            scanDeviceCompareVM.AddChangeStatement(ScanDeviceChangeState.Deleted);
                            items.Add(scanDeviceCompareVM);

                            scanDeviceCompareVM.SelectedDecisionChanged += this.scanDeviceCompareVM_SelectedDecisionChanged;

                            // The subtree of a leftover old definition is marked Deleted as well.
                            this.GenerateScanCompareItem(scanDeviceCompareVM, null, oldDrvDef.Items, scanDeviceCompareVM.Items);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any decision change rebuilds the whole preview rather than just the affected node.
        /// </summary>
        private void scanDeviceCompareVM_SelectedDecisionChanged(object sender, EventArgs e)
        {
            this.UpatePreview();
        }

        public ObservableCollection<PreviewDriveDefViewModel> PreviewDriveDefVMs
        {
            get
            {
                return this.previewDriveDefVMs;
            }
        }

        /// <summary>
        /// Rebuilds only two levels: root items and their direct children; grandchildren never
        /// appear. When a root item yields no preview node, its children are skipped. For example,
        /// a Deleted root whose decision is not Ignore hides its whole branch.
        /// </summary>
        private void UpatePreview()
        {
            this.previewDriveDefVMs.Clear();

            foreach (var compVM in this.compareItemVMs)
            {
                PreviewDriveDefViewModel previewVM = GetPreviewDefVM(compVM);

                if (previewVM != null)
                {
                    this.previewDriveDefVMs.Add(previewVM);

                    foreach (var childVM in compVM.Items)
                    {
                        PreviewDriveDefViewModel childPreviewVM = GetPreviewDefVM(childVM);

                        if (childPreviewVM != null)
                        {
                            previewVM.Children.Add(childPreviewVM);
                        }
                    }
                }
            }

            // Raised even though the collection instance is unchanged, so bindings re-read the
            // property.
            this.RaisePropertyChanged("PreviewDriveDefVMs");
        }

        /// <summary>
        /// Later statements overwrite earlier ones. NoChnage, New and Deleted create the node
        /// directly, while the other states build text in rename and typeChanged, which becomes a
        /// node at the end only if none was created. It returns null when nothing applies, for
        /// example a New item whose decision is not Insert.
        /// </summary>
        private PreviewDriveDefViewModel GetPreviewDefVM(ScanDeviceDrivesCompareItemViewModel compareItem)
        {
            PreviewDriveDefViewModel previewDrvDefVM = null;
            // Shared across all statements, so a later statement can replace or keep the text set
            // by an earlier one.
            String rename = String.Empty;
            String typeChanged = String.Empty;

            foreach (var changeStat in compareItem.ChangeStatements)
            {
                if (changeStat.ChangeState == ScanDeviceChangeState.NoChnage)
                {
                    // An unchanged device shows just its name.
                    previewDrvDefVM = new PreviewDriveDefViewModel(null) { Text = compareItem.DeviceName };
                }
                else if (changeStat.ChangeState == ScanDeviceChangeState.New)
                {
                    if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Insert)
                    {
                        // The new device appears only when Insert is chosen.
                        previewDrvDefVM = new PreviewDriveDefViewModel(null) { Text = compareItem.DeviceName + " (new)" };
                    }
                }
                else if (changeStat.ChangeState == ScanDeviceChangeState.Deleted)
                {
                    if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Ignore)
                    {
                        // A deleted device stays in the preview only when the deletion is ignored.
                        previewDrvDefVM = new PreviewDriveDefViewModel(null) { Text = compareItem.DeviceName + " (keep)" };
                    }
                }
                else
                {
                    if (changeStat.ChangeState == ScanDeviceChangeState.Renamed)
                    {
                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Rename)
                        {
                            if (compareItem.NewDrvRefType != null && compareItem.OldDrvRefType != null && compareItem.NewDrvRefType.Data != null && compareItem.OldDrvRefType.Data != null)
                            {
                                // Shows the new name and the old one, e.g. "Drv2 renamed from
                                // 'Drv1'".
                                rename = compareItem.NewDrvRefType.Data.Name + String.Format(" renamed from '{0}'", compareItem.OldDrvRefType.Data.Name);
                            }
                        }
                        else if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Ignore)
                        {
                            if (compareItem.OldDrvRefType != null && compareItem.OldDrvRefType.Data != null)
                            {
                                rename = compareItem.OldDrvRefType.Data.Name;
                            }
                        }
                    }
                    // Since VariantChanged is added after Renamed, its text replaces the rename
                    // text when both have a decision that sets it.
                    if (changeStat.ChangeState == ScanDeviceChangeState.VariantChanged)
                    {
                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.ChangeVariant)
                        {
                            if (compareItem.NewDrvRefType != null && compareItem.OldDrvRefType != null && compareItem.NewDrvRefType.Data != null && compareItem.OldDrvRefType.Data != null)
                            {
                                rename = compareItem.NewDrvRefType.Data.Name;
                                String str = DMUtil.StringArrayToString(compareItem.NewDrvRefType.Data.Variants, ";");
                                // An empty variant string yields the "without new variant" suffix.
                                rename += !String.IsNullOrEmpty(str) ? " with new variant " + str : " without new variant";
                            }
                        }
                        else if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Ignore)
                        {
                            if (compareItem.OldDrvRefType != null && compareItem.OldDrvRefType.Data != null)
                            {
                                rename = compareItem.OldDrvRefType.Data.Name;
                                String str = DMUtil.StringArrayToString(compareItem.OldDrvRefType.Data.Variants, ";");
                                rename += !String.IsNullOrEmpty(str) ? " with old vairant " + str : " without old variant";
                            }
                        }
                    }
                    if (changeStat.ChangeState == ScanDeviceChangeState.SortIdChanged)
                    {
                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.ChangeSortId)
                        {
                            if (compareItem.NewDrvRefType != null && compareItem.OldDrvRefType != null && compareItem.NewDrvRefType.Data != null && compareItem.OldDrvRefType.Data != null)
                            {
                                rename = compareItem.NewDrvRefType.Data.Name + "  with new sortid";
                            }
                        }
                        else if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Ignore)
                        {
                            if (compareItem.OldDrvRefType != null && compareItem.OldDrvRefType.Data != null)
                            {
                                rename = compareItem.OldDrvRefType.Data.Name + " with old sortid";
                            }
                        }
                    }

                    // Kept in typeChanged rather than rename, so it can be appended to whichever
                    // name text ends up in rename.
                    if (changeStat.ChangeState == ScanDeviceChangeState.TypeChanged)
                    {
                        string oldRevision = String.Empty;

                        if (compareItem.OldDrvRefType != null &&
                            compareItem.OldDrvRefType.Data != null &&
                            compareItem.OldDrvRefType.Data.TcLink != null &&
                            compareItem.OldDrvRefType.Data.TcLink.Info != null)
                        {
                            // The preview shows ProductRevision, while detection compared
                            // ProductCode and RevisionNo.
                            oldRevision = compareItem.OldDrvRefType.Data.TcLink.Info.ProductRevision;
                        }

                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.ChangeToCompatibleType)
                        {
                            string newRevision = String.Empty;
                            
                            if (compareItem.NewDrvRefType != null &&
                                compareItem.NewDrvRefType.Data != null &&
                                compareItem.NewDrvRefType.Data.TcLink != null &&
                                compareItem.NewDrvRefType.Data.TcLink.Info != null)
                            {
                                newRevision = compareItem.NewDrvRefType.Data.TcLink.Info.ProductRevision;
                            }

                            typeChanged = String.Format(" type changed from '{0}' to '{1}'", oldRevision, newRevision);
                        }
                        else if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Ignore)
                        {
                            typeChanged = String.Format(" keep type '{0}' ", oldRevision);
                        }
                    }

                    if (changeStat.ChangeState == ScanDeviceChangeState.ParentChanged)
                    {
                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.ChangeParent)
                        {
                            if (compareItem.NewDrvRefType != null && compareItem.NewDrvRefType.Data != null)
                            {
                                if(!String.IsNullOrEmpty(rename))
                                {
                                    rename = compareItem.NewDrvRefType.Data.Name;
                                }
                            }
                        }
                    }

                    // Relink, PhysAddrChanged and PreviousPortChanged only fill rename when it is
                    // still empty, so they show the old name without overriding more specific
                    // text.
                    if(changeStat.ChangeState == ScanDeviceChangeState.Relink)
                    {
                        if(changeStat.SelectedDecision == ScanDeviceChangeDecision.Relink)
                        {
                            if(String.IsNullOrEmpty(rename) && compareItem.OldDrvRefType != null && compareItem.OldDrvRefType.Data != null)
                            {
                                rename = compareItem.OldDrvRefType.Data.Name;
                            }
                        }
                    }

                    if (changeStat.ChangeState == ScanDeviceChangeState.PhysAddrChanged)
                    {
                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.RefreshPhysAddr)
                        {
                            if (String.IsNullOrEmpty(rename) && compareItem.OldDrvRefType != null && compareItem.OldDrvRefType.Data != null)
                            {
                                rename = compareItem.OldDrvRefType.Data.Name;
                            }
                        }
                    }

                    // PreviousPortChanged uses the same RefreshPhysAddr decision as
                    // PhysAddrChanged.
                    if (changeStat.ChangeState == ScanDeviceChangeState.PreviousPortChanged)
                    {
                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.RefreshPhysAddr)
                        {
                            if (String.IsNullOrEmpty(rename) && compareItem.OldDrvRefType != null && compareItem.OldDrvRefType.Data != null)
                            {
                                rename = compareItem.OldDrvRefType.Data.Name;
                            }
                        }
                    }
                }
            } // end of foreach (var changeStat in compareItem.ChangeStatements)

            // A node is built here only when rename is non-empty; typeChanged text is only ever
            // appended to it.
            if (previewDrvDefVM == null && !String.IsNullOrEmpty(rename))
            {
                if (!String.IsNullOrEmpty(typeChanged))
                {
                    // Example: rename "Drv2 renamed from 'Drv1'" and typeChanged " type changed
                    // from 'r1' to 'r2'" give " (Drv2 renamed from 'Drv1'; type changed from 'r1'
                    // to 'r2')".
                    previewDrvDefVM = new PreviewDriveDefViewModel(null) { Text = String.Format(" ({0};{1})", rename, typeChanged) };
                }
                else
                {
                    previewDrvDefVM = new PreviewDriveDefViewModel(null) { Text = rename };
                }
            }

            return previewDrvDefVM;
        }

        /// <summary>
        /// Searches only the direct children of root items, and only those carrying a New
        /// statement, comparing ObjectId with a case-sensitive ==. The first match is returned.
        /// Both definitions are expected to have Data and TcLink set.
        /// </summary>
        private ScanDeviceDrivesCompareItemViewModel LookupChildCompareItem(DriveRefType childDrvDef)
        {
            foreach (var compVM in this.compareItemVMs)
            {
                foreach (var childComp in compVM.Items)
                {
                    if (childComp.ChangeStatements.FirstOrDefault(s => s.ChangeState == ScanDeviceChangeState.New) != null)
                    {
                        if (childComp.NewDrvRefType != null)
                        {
                            if (childComp.NewDrvRefType.Data.TcLink.ObjectId == childDrvDef.Data.TcLink.ObjectId)
                            {
                                return childComp;
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Collects the decided references for every root item, then fixes the file names of direct
        /// children. For example, with drive FileName "P\Drv1.xml", Name "Drv1" and child FileName
        /// "P\Old\Ax.xml", the child's parent folder "Old" differs from "Drv1", so the child
        /// becomes "P\Drv1\Ax.xml".
        /// </summary>
        public List<DriveRefType> GetMergedDriveRefs()
        {
            List<DriveRefType> driveRefs = new List<DriveRefType>();
            foreach (var compVM in this.compareItemVMs)
            {
                this.FillDriveRefs(compVM, driveRefs);
            }

            // Only the direct children of root references are renamed here; deeper levels keep
            // their file names.
            foreach (var driveRef in driveRefs)
            {
                if (driveRef.Data != null)
                {
                    var fileInf = new DirectoryInfo(driveRef.FileName);
                    var drvname = driveRef.Data.Name;

                    foreach (var item in driveRef.Items)
                    {
                        // DirectoryInfo is used here only to read the name of the folder that
                        // contains the child file.
                        var childInf = new DirectoryInfo(item.FileName);
                        var parentName = childInf.Parent.Name;
                        // Compared ignoring case; a child already in a folder with the drive's
                        // name is left alone.
                        if (String.Compare(drvname, parentName, true) != 0)
                        {
                            item.FileName = Path.GetDirectoryName(driveRef.FileName) + "\\" + drvname + "\\" + Path.GetFileName(item.FileName);
                        }
                    }
                }
            }

            return driveRefs;
        }

        /// <summary>
        /// Walks the statements in order. The first statement that needs a base usually clones
        /// OldDrvRefType, and later statements overlay parts of NewDrvRefType onto that same clone.
        /// A null result means the item is left out of the merge, and FillDriveRefs then skips its
        /// children too. For example, Renamed with Rename plus TypeChanged with Ignore gives the
        /// old clone carrying the new file name, name and IO item path, but the old type.
        /// </summary>
        private DriveRefType GetDecisionDriveRef(ScanDeviceDrivesCompareItemViewModel compareItem)
        {
            DriveRefType resultDrvRef = null;

            foreach (var changeStat in compareItem.ChangeStatements)
            {
                if (changeStat.ChangeState == ScanDeviceChangeState.NoChnage)
                {
                    // For an unchanged item, the old definition is kept and the SortId is taken
                    // from the new scan.
                    resultDrvRef = compareItem.OldDrvRefType.Clone();
                    if(resultDrvRef.Data != null && compareItem.NewDrvRefType != null && compareItem.NewDrvRefType.Data != null)
                    {
                        resultDrvRef.Data.SortId = compareItem.NewDrvRefType.Data.SortId;
                    }
                }
                else if (changeStat.ChangeState == ScanDeviceChangeState.New)
                {
                    if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Insert)
                    {
                        if (compareItem.NewDrvRefType != null)
                        {
                            // Returned as is, not cloned, so the edits that FillDriveRefs and
                            // GetMergedDriveRefs make to Items and FileName later land on the
                            // scanned definition itself.
                            resultDrvRef = compareItem.NewDrvRefType;
                        }
                    }
                }
                else if (changeStat.ChangeState == ScanDeviceChangeState.Deleted)
                {
                    if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Ignore)
                    {
                        // Keeping a deleted device returns a clone of its old definition.
                        resultDrvRef = compareItem.OldDrvRefType.Clone();
                    }
                }
                else
                {
                    if (changeStat.ChangeState == ScanDeviceChangeState.Renamed)
                    {
                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Rename)
                        {
                            // Starts from the old clone unless an earlier statement already
                            // produced a result.
                            if (resultDrvRef == null)
                            {
                                resultDrvRef = compareItem.OldDrvRefType.Clone();
                            }

                            DriveRefType newDrvRef = compareItem.NewDrvRefType;

                            if (resultDrvRef != null && newDrvRef != null)
                            {

                                resultDrvRef.FileName = newDrvRef.FileName;

                                if (resultDrvRef.Data != null && newDrvRef.Data != null)
                                {
                                    resultDrvRef.Data.Name = newDrvRef.Data.Name;

                                    if (resultDrvRef.Data.TcLink != null && newDrvRef.Data.TcLink != null)
                                    {
                                        resultDrvRef.Data.TcLink.IoItemPathName = newDrvRef.Data.TcLink.IoItemPathName;

                                        if (resultDrvRef.Data.TcLink.Info != null && newDrvRef.Data.TcLink.Info != null)
                                        {
                                            resultDrvRef.Data.TcLink.Info.Name = newDrvRef.Data.TcLink.Info.Name;
                                        }
                                    }

                                    if (resultDrvRef.Data.Inverter != null && newDrvRef.Data.Inverter != null)
                                    {
                                        // Channel links are copied only when both drives have the
                                        // same number of channels; otherwise the old channel links
                                        // stay. Links are matched by index, not by ChnId.
                                        int count = resultDrvRef.Data.Inverter.Channels.Count;
                                        int newCount = newDrvRef.Data.Inverter.Channels.Count;
                                        if (count == newCount)
                                        {
                                            for (int i = 0; i < count; i++)
                                            {
                                                if (newDrvRef.Data.Inverter.Channels[i].TcLink != null)
                                                {
                                                    resultDrvRef.Data.Inverter.Channels[i].TcLink = newDrvRef.Data.Inverter.Channels[i].TcLink.Clone();
                                                }
                                                else
                                                {
                                                    resultDrvRef.Data.Inverter.Channels[i].TcLink = null;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Ignore)
                        {
                            if (resultDrvRef == null)
                            {
                                resultDrvRef = compareItem.OldDrvRefType.Clone();
                            }
                        }
                    }
                    if (changeStat.ChangeState == ScanDeviceChangeState.VariantChanged)
                    {
                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.ChangeVariant)
                        {
                            // Passes the new drive data to TryRestoreByTcDMDriveInTwinCAT before
                            // merging; this is skipped when drvLogic is null.
                            drvLogic?.TryRestoreByTcDMDriveInTwinCAT(compareItem.NewDrvRefType?.Data);

                            if (resultDrvRef == null)
                            {
                                // Unlike the other states, this starts from a clone of the new
                                // definition when nothing has been produced yet.
                                resultDrvRef = compareItem.NewDrvRefType.Clone();
                            }
                            else
                            {
                                DriveRefType newDrvRef = compareItem.NewDrvRefType;

                                if (newDrvRef?.Data != null)
                                {
                                    if (resultDrvRef.Data == null)
                                    {
                                        resultDrvRef.Data = new TcDMDrive();
                                    }

                                    // Otherwise the new data is copied with CopyTo onto the result
                                    // built by an earlier statement, such as a rename.
                                    newDrvRef.Data.CopyTo(resultDrvRef.Data);
                                }
                            }
                        }
                        else if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Ignore)
                        {
                            if (resultDrvRef == null)
                            {
                                resultDrvRef = compareItem.OldDrvRefType.Clone();
                            }
                        }
                    }

                    if (changeStat.ChangeState == ScanDeviceChangeState.SortIdChanged)
                    {
                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.ChangeSortId)
                        {
                            if (resultDrvRef == null)
                            {
                                resultDrvRef = compareItem.OldDrvRefType.Clone();
                            }

                            DriveRefType newDrvRef = compareItem.NewDrvRefType;

                            if (resultDrvRef != null && newDrvRef != null && resultDrvRef.Data != null && newDrvRef.Data != null)
                            {
                                // Both the reference Id and the SortId are taken from the new
                                // definition.
                                resultDrvRef.Id = newDrvRef.Id;
                                resultDrvRef.Data.SortId = newDrvRef.Data.SortId;
                            }
                        }
                        else if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Ignore)
                        {
                            if (resultDrvRef == null)
                            {
                                resultDrvRef = compareItem.OldDrvRefType.Clone();
                            }
                        }
                    }

                    if (changeStat.ChangeState == ScanDeviceChangeState.TypeChanged)
                    {
                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.ChangeToCompatibleType)
                        {
                            if (resultDrvRef == null)
                            {
                                resultDrvRef = compareItem.OldDrvRefType.Clone();
                            }

                            DriveRefType newDrvRef = compareItem.NewDrvRefType;

                            if (resultDrvRef != null && newDrvRef != null && resultDrvRef.Data != null && newDrvRef.Data != null)
                            {
                                if (resultDrvRef.Data.TcLink != null && newDrvRef.Data.TcLink != null && 
                                    resultDrvRef.Data.TcLink.Info != null && newDrvRef.Data.TcLink.Info != null)
                                {
                                    // Copies the five identity fields of Info; Name and PhysAddr
                                    // in the result are left as they were.
                                    resultDrvRef.Data.TcLink.Info.ProductCode = newDrvRef.Data.TcLink.Info.ProductCode;
                                    resultDrvRef.Data.TcLink.Info.RevisionNo = newDrvRef.Data.TcLink.Info.RevisionNo;
                                    resultDrvRef.Data.TcLink.Info.SerialNo = newDrvRef.Data.TcLink.Info.SerialNo;
                                    resultDrvRef.Data.TcLink.Info.ProductRevision = newDrvRef.Data.TcLink.Info.ProductRevision;
                                    resultDrvRef.Data.TcLink.Info.Type = newDrvRef.Data.TcLink.Info.Type;
                                }

                                if (resultDrvRef.Data.Inverter != null && newDrvRef.Data.Inverter != null)
                                {
                                    int count = resultDrvRef.Data.Inverter.Channels.Count;
                                    int newCount = newDrvRef.Data.Inverter.Channels.Count;
                                    if (count == newCount)
                                    {
                                        for (int i = 0; i < count; i++)
                                        {
                                            if (newDrvRef.Data.Inverter.Channels[i].TcLink != null)
                                            {
                                                resultDrvRef.Data.Inverter.Channels[i].TcLink = newDrvRef.Data.Inverter.Channels[i].TcLink.Clone();
                                            }
                                            else
                                            {
                                                resultDrvRef.Data.Inverter.Channels[i].TcLink = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Ignore)
                        {
                            if (resultDrvRef == null)
                            {
                                resultDrvRef = compareItem.OldDrvRefType.Clone();
                            }
                        }
                    }

                    // Takes the parent, file name, name, a TcLink clone and the channel links from
                    // the new definition, leaving the rest of the old clone in place.
                    if (changeStat.ChangeState == ScanDeviceChangeState.ParentChanged && changeStat.SelectedDecision == ScanDeviceChangeDecision.ChangeParent) // for DRV7 with XFC and XTS, there is parent switch
                    {
                        if (resultDrvRef == null)
                        {
                            resultDrvRef = compareItem.OldDrvRefType.Clone();
                        }

                        DriveRefType newDrvRef = compareItem.NewDrvRefType;

                        if (resultDrvRef != null && newDrvRef != null)
                        {
                            resultDrvRef.Parent = newDrvRef.Parent;
                            resultDrvRef.FileName = newDrvRef.FileName;

                            if (resultDrvRef.Data != null && newDrvRef.Data != null)
                            {
                                resultDrvRef.Data.Name = newDrvRef.Data.Name;
                                resultDrvRef.Data.TcLink = newDrvRef.Data.TcLink?.Clone();

                                if(resultDrvRef.Data.Inverter != null && newDrvRef.Data.Inverter != null)
                                {
                                    int count = resultDrvRef.Data.Inverter.Channels.Count;
                                    int newCount = newDrvRef.Data.Inverter.Channels.Count;
                                    if (count == newCount)
                                    {
                                        for(int i=0; i < count; i++)
                                        {
                                            if (newDrvRef.Data.Inverter.Channels[i].TcLink != null)
                                            {
                                                resultDrvRef.Data.Inverter.Channels[i].TcLink = newDrvRef.Data.Inverter.Channels[i].TcLink.Clone();
                                            }
                                            else
                                            {
                                                resultDrvRef.Data.Inverter.Channels[i].TcLink = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (changeStat.ChangeState == ScanDeviceChangeState.Relink)
                    {
                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.Relink)
                        {
                            if (resultDrvRef == null)
                            {
                                resultDrvRef = compareItem.OldDrvRefType.Clone();
                            }

                            DriveRefType newDrvRef = compareItem.NewDrvRefType;

                            if (resultDrvRef != null && newDrvRef != null && resultDrvRef.Data != null && newDrvRef.Data != null)
                            {
                                // The whole TcLink is replaced with a clone of the new one, so its
                                // Info fields come from the new scan even if an earlier
                                // TypeChanged was ignored.
                                resultDrvRef.Data.TcLink = newDrvRef.Data.TcLink?.Clone();

                                if (resultDrvRef.Data.Inverter != null && newDrvRef.Data.Inverter != null)
                                {
                                    int count = resultDrvRef.Data.Inverter.Channels.Count;
                                    int newCount = newDrvRef.Data.Inverter.Channels.Count;
                                    if (count == newCount)
                                    {
                                        for (int i = 0; i < count; i++)
                                        {
                                            if (newDrvRef.Data.Inverter.Channels[i].TcLink != null)
                                            {
                                                resultDrvRef.Data.Inverter.Channels[i].TcLink = newDrvRef.Data.Inverter.Channels[i].TcLink.Clone();
                                            }
                                            else
                                            {
                                                resultDrvRef.Data.Inverter.Channels[i].TcLink = null;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Both states share the RefreshPhysAddr decision but update different fields:
                    // PreviousPortChanged takes SelectedPreviousPort, and PhysAddrChanged takes
                    // Info.PhysAddr.
                    if (changeStat.ChangeState == ScanDeviceChangeState.PhysAddrChanged || changeStat.ChangeState == ScanDeviceChangeState.PreviousPortChanged)
                    {
                        if (changeStat.SelectedDecision == ScanDeviceChangeDecision.RefreshPhysAddr)
                        {
                            if (resultDrvRef == null)
                            {
                                resultDrvRef = compareItem.OldDrvRefType.Clone();
                            }

                            DriveRefType newDrvRef = compareItem.NewDrvRefType;

                            if (resultDrvRef != null && newDrvRef != null && resultDrvRef.Data?.TcLink != null && newDrvRef.Data?.TcLink != null)
                            {
                                if (changeStat.ChangeState == ScanDeviceChangeState.PreviousPortChanged)
                                {
                                    resultDrvRef.Data.TcLink.SelectedPreviousPort = newDrvRef.Data.TcLink.SelectedPreviousPort;
                                }
                                else if (resultDrvRef.Data.TcLink.Info != null && newDrvRef.Data.TcLink.Info != null)
                                {
                                    resultDrvRef.Data.TcLink.Info.PhysAddr = newDrvRef.Data.TcLink.Info.PhysAddr;
                                }
                            }
                        }
                    }
                }
            }

            return resultDrvRef;
        }

        /// <summary>
        /// Recursive. It adds this item's decided reference unless a reference with the same file
        /// name (ignoring case) is already in the list, then replaces its children with the decided
        /// references of the child items. When an item yields null, for example a Deleted item that
        /// is not kept, it and its whole subtree are dropped.
        /// </summary>
        private void FillDriveRefs(ScanDeviceDrivesCompareItemViewModel compareItem, List<DriveRefType> driveRefs)
        {
            DriveRefType drvRef = this.GetDecisionDriveRef(compareItem);
            if (drvRef != null)
            {
                // The first reference with a given file name wins; later ones with the same name
                // are dropped.
                if (driveRefs.FirstOrDefault((d) => String.Compare(d.FileName, drvRef.FileName, true) == 0) == null)
                {
                    driveRefs.Add(drvRef);
                }

                if (compareItem.Items.Count > 0)
                {
                    // A separate list per parent, so duplicates are only removed among siblings.
                    List<DriveRefType> childDriveRefs = new List<DriveRefType>();
                    foreach (var childCmp in compareItem.Items)
                    {
                        this.FillDriveRefs(childCmp, childDriveRefs);
                    }

                    // Clears the children carried over from the clone or the scanned definition,
                    // so that only children with a decided result remain. For example, old
                    // children A and B where B is deleted and not kept leave only A.
                    drvRef.Items.Clear();

                    foreach (var childDriveRef in childDriveRefs)
                    {
                        if (drvRef.Items.FirstOrDefault((d) => String.Compare(d.FileName, childDriveRef.FileName, true) == 0) == null)
                        {
                            drvRef.AddItem(childDriveRef);
                        }
                    }
                }
            }
        }
    }
}
