/*
 * Builds the comparison rows an import view shows for pairs of entries, where a source entry is
 * compared with a target entry. The pairs cover load blocks, controllers with their filters, and
 * slots. For each pair, RefreshView rebuilds ImportEntryPairItems from scratch. It makes one child
 * row per parameter or per filter, formats each side's value as a string and gives the row an
 * ImportPrompt by comparing those strings. When onlyShowChange is set, it keeps only rows whose
 * IsPromptActiveAvailable is true. Last it sets the pair's own prompt from which entries are
 * present and from Equals. Controller pairs nest filter pairs and refresh each child before
 * filtering. The slot pair chooses its prompt by comparing module idents. TargetEntry and
 * SourceEntry must be assigned before RefreshView is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcBaseData;
using CalreTra.TcDriveManagerUI.Culture;
using Privalix.TcDriveCommon.Unit;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Compares two load blocks parameter by parameter, with one child row per integer or text
    /// parameter.
    /// </summary>
    public class LoadImportEntryPairViewModel : DMConfigImportEntryPairViewModel<InverterChannelTypeBlockLoad>
    {
        /// <summary>
        /// Set only in the constructor. When true, RefreshView drops child rows whose
        /// IsPromptActiveAvailable is false.
        /// </summary>
        private bool onlyShowChange;

        public LoadImportEntryPairViewModel(bool isImportAllowed, bool onlyShowChange) : base(isImportAllowed)
        {
            this.onlyShowChange = onlyShowChange;
        }

        /// <summary>
        /// Does nothing when both entries are null, so any earlier rows stay. Otherwise it clears
        /// the items first, so calling it again does not duplicate rows.
        /// </summary>
        public override void RefreshView()
        {
            if (TargetEntry != null || SourceEntry != null)
            {
                // Rows follow this entry's parameter list, so when both entries exist only the
                // target's parameters are listed. Each one is then looked up by propertyName in
                // both entries.
                InverterChannelTypeBlockLoad tmpEntry = (TargetEntry != null) ? TargetEntry : SourceEntry;
                ImportEntryPairItems.Clear();

                // Each child's IsPromptEnabled is set to the negation of this flag, which is
                // false.
                bool isPromptEnabled = true;
                // Rows are gathered here first so that every prompt is set before the
                // onlyShowChange filter below reads them.
                List<ImportEntryPairBase> importEntryPairBases = new List<ImportEntryPairBase>();

                for (int index = 0; index < tmpEntry.NrOfParameters; index++)
                {
                    // The definition is picked by position in tmpEntry. Each side is then matched
                    // by propertyName, so a side lacking that name gets a null definition and a
                    // null unit.
                    ParameterDefinition paramDefinition = tmpEntry.GetParameterDefinition((uint)index);
                    ParameterDefinition targetParaDef = null;
                    Privalix.TcDriveCommon.Unit.Unit targetParaUnit = null;
                    if (TargetEntry != null)
                    {
                        targetParaDef = TargetEntry.GetParameterDefinition(paramDefinition.propertyName);
                        if (targetParaDef != null)
                        {
                            targetParaUnit = UnitHelper.GetUnitFromUnitType(targetParaDef.unit);
                        }
                    }

                    ParameterDefinition sourceParaDef = null;
                    Privalix.TcDriveCommon.Unit.Unit sourceParaUnit = null;
                    if (SourceEntry != null)
                    {
                        sourceParaDef = SourceEntry.GetParameterDefinition(paramDefinition.propertyName);
                        if (sourceParaDef != null)
                        {
                            sourceParaUnit = UnitHelper.GetUnitFromUnitType(sourceParaDef.unit);
                        }
                    }

                    // Name comes from tmpEntry's definition. TargetEntry and SourceEntry hold the
                    // per-side definitions and may be null.
                    DMConfigImportEntryPairViewModel<ParameterDefinition> tmpObj = new DMConfigImportEntryPairViewModel<ParameterDefinition>(IsImportAllowed)
                    {
                        Name = paramDefinition.name,
                        TargetEntry = targetParaDef,
                        SourceEntry = sourceParaDef,
                        IsPromptEnabled = !isPromptEnabled
                    };

                    // fill values
                    if (paramDefinition.paramType == ParameterDefinition.ParameterType.INTERGER || paramDefinition.paramType == ParameterDefinition.ParameterType.INTERGER)
                    {
                        // These stay null for a missing side, which makes the formatted value
                        // null. setItemImportPrompt reads a null value as absent.
                        double? targetValue = null;
                        double? sourceValue = null;

                        if (TargetEntry != null)
                        {
                            // Unboxing with a double cast requires the stored object to be a boxed
                            // double. A boxed int here would throw InvalidCastException.
                            targetValue = (double)TargetEntry.GetObjectParameter(paramDefinition.propertyName);
                        }
                        if (SourceEntry != null)
                        {
                            sourceValue = (double)SourceEntry.GetObjectParameter(paramDefinition.propertyName);
                        }

                        // With no unit the suffix is null, and String.Format prints null as empty,
                        // so 5 shows as "5 " with a trailing space.
                        var targetUnit = (targetParaUnit != null) ? targetParaUnit.Text : null;
                        if (targetParaUnit != null)
                        {
                            // Angular speed units are switched to revolutionsPerMinute before Text
                            // is read, so the suffix matches the converted value. Any other unit
                            // is shown as stored, with its default text.
                            if (targetParaUnit is AngularSpeedUnit)
                            {
                                (targetParaUnit as AngularSpeedUnit).UnitEnum = AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute;
                                targetUnit = targetParaUnit.Text;
                                if (targetValue != null)
                                {
                                    double valconv = targetParaUnit.ConvertFromSI((Double)targetValue);
                                    targetValue = valconv;
                                }
                            }

                        }
                        // Uses CurrentCulture, so 2.5 with unit text X reads "2.5 X", or "2,5 X"
                        // in a comma-decimal culture. Both sides are formatted the same way, so
                        // equal numbers give equal strings.
                        tmpObj.TargetValue = (targetValue != null) ? String.Format(CurrentCulture, "{0} {1}", targetValue, targetUnit) : null;


                        var sourceUnit = (sourceParaUnit != null) ? sourceParaUnit.Text : null;
                        if (sourceParaUnit != null)
                        {
                            if (sourceParaUnit is AngularSpeedUnit)
                            {
                                (sourceParaUnit as AngularSpeedUnit).UnitEnum = AngularSpeedUnit.AngularSpeedUnitEnum.revolutionsPerMinute;
                                sourceUnit = sourceParaUnit.Text;
                                if (sourceValue != null)
                                {
                                    double valconv = sourceParaUnit.ConvertFromSI((Double)sourceValue);
                                    sourceValue = valconv;
                                }
                            }


                        }
                        tmpObj.SourceValue = (sourceValue != null) ? String.Format(CurrentCulture, "{0} {1}", sourceValue, sourceUnit) : null;


                        // The prompt is set before the row is stored, because the filter loop
                        // below decides visibility from IsPromptActiveAvailable.
                        setItemImportPrompt(tmpObj);
                        importEntryPairBases.Add(tmpObj);
                    }
                    else if (paramDefinition.paramType == ParameterDefinition.ParameterType.TEXT)
                    {
                        tmpObj.TargetValue = (TargetEntry != null) ? TargetEntry.GetTextParameter(paramDefinition.propertyName) : null;
                        tmpObj.SourceValue = (SourceEntry != null) ? SourceEntry.GetTextParameter(paramDefinition.propertyName) : null;

                        setItemImportPrompt(tmpObj);
                        importEntryPairBases.Add(tmpObj);
                    }
                }

                foreach (ImportEntryPairBase importEntryPair in importEntryPairBases)
                {
                    // This condition reduces to !onlyShowChange || IsPromptActiveAvailable.
                    if ((!onlyShowChange) ||
                            ((onlyShowChange) && importEntryPair.IsPromptActiveAvailable))
                    {
                        ImportEntryPairItems.Add(importEntryPair);
                    }
                }

                // set ImportPrompt for whole entity
                if (SourceEntry != null && TargetEntry == null)
                {
                    ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Add;
                }
                else if (SourceEntry == null && TargetEntry != null)
                {
                    ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.DeleteTarget;
                }
                else if (SourceEntry != null && TargetEntry != null)
                {
                    if (SourceEntry.Equals(TargetEntry))
                    {
                        ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.NoChange;
                    }
                    else
                    {
                        ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Overwrite;
                    }
                }
            }
        }

        /// <summary>
        /// Compares the formatted strings case-insensitively, so "10 RPM" and "10 rpm" give
        /// NoChange. When both values are null the row's ImportPrompt is left as it was.
        /// </summary>
        private void setItemImportPrompt(ImportEntryPairBase item)
        {
            if (item.SourceValue != null && item.TargetValue == null)
            {
                item.ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Add;
            }
            else if (item.SourceValue == null && item.TargetValue != null)
            {
                item.ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.DeleteTarget;
            }
            else if (item.SourceValue != null && item.TargetValue != null)
            {
                if (String.Compare(item.SourceValue, item.TargetValue, true) == 0)
                {
                    item.ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.NoChange;
                }
                else
                {
                    item.ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Overwrite;
                }
            }
        }
    }

    /// <summary>
    /// Compares two controllers by their filters. Each filter pair becomes a nested
    /// ControlFilterImportEntryPairViewModel with its own parameter rows.
    /// </summary>
    public class ControllerImportEntryPairViewModel : DMConfigImportEntryPairViewModel<ControllerType>
    {
        private bool onlyShowChange;

        public ControllerImportEntryPairViewModel(bool isImportAllowed, bool onlyShowChange) : base(isImportAllowed)
        {
            this.onlyShowChange = onlyShowChange;
        }

        public override void RefreshView()
        {
            if (TargetEntry != null || SourceEntry != null)
            {
                ImportEntryPairItems.Clear();

                List<ImportEntryPairBase> importEntryPairBases = new List<ImportEntryPairBase>();
                // An empty filter list is turned into null, so a single null test covers both a
                // missing entry and an entry with no filters.
                List<ControllerFilter> targetFilters = (TargetEntry != null) ? TargetEntry.Filters : null;
                if ((targetFilters != null) && (targetFilters.Count <= 0))
                {
                    targetFilters = null;
                }
                List<ControllerFilter> sourceFilters = (SourceEntry != null) ? SourceEntry.Filters : null;
                if ((sourceFilters != null) && (sourceFilters.Count <= 0))
                {
                    sourceFilters = null;
                }

                // When neither side has filters no rows are built, but the controller's own prompt
                // is still set below.
                if ((targetFilters != null) || (sourceFilters != null))
                {
                    if (sourceFilters != null)
                    {
                        foreach (var sourceFilter in sourceFilters)
                        {
                            // Filters are paired by Id, taking the first target with the same Id.
                            // Example: source Ids 1, 2 and target Ids 2, 3 give the pairs (1,
                            // none) and (2, 2) here, and the loop below adds (none, 3).
                            ControllerFilter targetFilter = (targetFilters == null) ? null : targetFilters.FirstOrDefault(t => t.Id == sourceFilter.Id);
                            // The child gets the same onlyShowChange value, so its own parameter
                            // rows are filtered the same way.
                            ControlFilterImportEntryPairViewModel comparePair = new ControlFilterImportEntryPairViewModel(IsImportAllowed, onlyShowChange)
                            {
                                Name = String.Format("Filter {0}", sourceFilter.Id),
                                TargetEntry = targetFilter,
                                SourceEntry = sourceFilter
                            };
                            // The child is refreshed before it is stored, so its prompt and rows
                            // exist when the filter loop reads IsPromptActiveAvailable.
                            comparePair.RefreshView();
                            importEntryPairBases.Add(comparePair);
                        }
                    }

                    if (targetFilters != null)
                    {
                        foreach (var targetFilter in targetFilters)
                        {
                            // look if target id has been handled above
                            ImportEntryPairBase found = importEntryPairBases.FirstOrDefault(e => (e is ControlFilterImportEntryPairViewModel) ? ((ControlFilterImportEntryPairViewModel)e).TargetEntry == targetFilter : false);
                            if (found == null)
                            {
                                ControlFilterImportEntryPairViewModel comparePair = new ControlFilterImportEntryPairViewModel(IsImportAllowed, onlyShowChange)
                                {
                                    Name = String.Format(Strings.Filter + " {0}", targetFilter.Id),
                                    TargetEntry = targetFilter,
                                    SourceEntry = null
                                };
                                comparePair.RefreshView();
                                importEntryPairBases.Add(comparePair);
                            }
                        }
                    }

                }


                // Applies the same onlyShowChange filter to the filter pairs, each of which was
                // already refreshed.
                foreach (ImportEntryPairBase importEntryPair in importEntryPairBases)
                {
                    if ((!onlyShowChange) ||
                            ((onlyShowChange) && importEntryPair.IsPromptActiveAvailable))
                    {
                        ImportEntryPairItems.Add(importEntryPair);
                    }
                }


                // set ImportPrompt for whole entity
                if (SourceEntry != null && TargetEntry == null)
                {
                    ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Add;
                }
                else if (SourceEntry == null && TargetEntry != null)
                {
                    ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.DeleteTarget;
                }
                else if (SourceEntry != null && TargetEntry != null)
                {
                    if (SourceEntry.Equals(TargetEntry))
                    {
                        ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.NoChange;
                    }
                    else
                    {
                        ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Overwrite;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Compares two controller filters across their integer parameters. The filter type parameter
    /// is shown by its enum name instead of its number.
    /// </summary>
    public class ControlFilterImportEntryPairViewModel : DMConfigImportEntryPairViewModel<ControllerFilter>
    {
        bool onlyShowChange;

        public ControlFilterImportEntryPairViewModel(bool isImportAllowed, bool onlyShowChange) : base(isImportAllowed)
        {
            this.onlyShowChange = onlyShowChange;
        }

        public override void RefreshView()
        {
            if (TargetEntry != null || SourceEntry != null)
            {
                ImportEntryPairItems.Clear();

                // Rows follow this entry's parameter list, the target's when it exists.
                ControllerFilter tmpEntry = (TargetEntry != null) ? TargetEntry : SourceEntry;

                List<ImportEntryPairBase> importEntryPairBases = new List<ImportEntryPairBase>();

                for (int index = 0; index < tmpEntry.NrOfParameters; index++)
                {
                    ParameterDefinition paramDefinition = tmpEntry.GetParameterDefinition((uint)index);

                    // Enum.GetName returns null for a value that ControllerFilterType does not
                    // define. setItemImportPrompt then treats that side as missing.
                    if (paramDefinition.paramType == ParameterDefinition.ParameterType.INTERGER &&
                        paramDefinition.propertyName == DriveManagerParaNames.Filter_Type_n)
                    {
                        DMConfigImportEntryPairViewModel<ParameterDefinition> tmpObj = new DMConfigImportEntryPairViewModel<ParameterDefinition>(IsImportAllowed)
                        {
                            Name = paramDefinition.name,
                            TargetValue = (TargetEntry != null) ? System.Enum.GetName(typeof(ControllerFilterType), TargetEntry.GetIntParameter(paramDefinition.propertyName)) : null,
                            SourceValue = (SourceEntry != null) ? System.Enum.GetName(typeof(ControllerFilterType), SourceEntry.GetIntParameter(paramDefinition.propertyName)) : null
                        };

                        setItemImportPrompt(tmpObj);
                        importEntryPairBases.Add(tmpObj);
                    }
                    else if (paramDefinition.paramType == ParameterDefinition.ParameterType.INTERGER)
                    {
                        // Both sides take their unit text from tmpEntry's definition, with no
                        // conversion. Parameters that are not integers get no row.
                        DMConfigImportEntryPairViewModel<ParameterDefinition> tmpObj = new DMConfigImportEntryPairViewModel<ParameterDefinition>(IsImportAllowed)
                        {
                            Name = paramDefinition.name,
                            TargetValue = (TargetEntry != null) ? String.Format(CurrentCulture, "{0} {1}", TargetEntry.GetParameter(paramDefinition.propertyName), UnitHelper.GetUnitFromUnitType(paramDefinition.unit).Text) : null,
                            SourceValue = (SourceEntry != null) ? String.Format(CurrentCulture, "{0} {1}", SourceEntry.GetParameter(paramDefinition.propertyName), UnitHelper.GetUnitFromUnitType(paramDefinition.unit).Text) : null
                        };

                        setItemImportPrompt(tmpObj);
                        importEntryPairBases.Add(tmpObj);
                    }
                }

                foreach (ImportEntryPairBase importEntryPair in importEntryPairBases)
                {
                    if ((!onlyShowChange) ||
                            ((onlyShowChange) && importEntryPair.IsPromptActiveAvailable))
                    {
                        ImportEntryPairItems.Add(importEntryPair);
                    }
                }

                // set ImportPrompt for whole entity
                if (SourceEntry != null && TargetEntry == null)
                {
                    ImportPrompt = ImportPrompt.Add;
                }
                else if (SourceEntry == null && TargetEntry != null)
                {
                    ImportPrompt = ImportPrompt.DeleteTarget;
                }
                else if (SourceEntry != null && TargetEntry != null)
                {
                    if (SourceEntry.Equals(TargetEntry))
                    {
                        ImportPrompt = ImportPrompt.NoChange;
                    }
                    else
                    {
                        ImportPrompt = ImportPrompt.Overwrite;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same rules as the load pair's helper: case-insensitive string comparison, and
        /// no change to the prompt when both values are null.
        /// </summary>
        private void setItemImportPrompt(ImportEntryPairBase item)
        {
            if (item.SourceValue != null && item.TargetValue == null)
            {
                item.ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Add;
            }
            else if (item.SourceValue == null && item.TargetValue != null)
            {
                item.ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.DeleteTarget;
            }
            else if (item.SourceValue != null && item.TargetValue != null)
            {
                if (String.Compare(item.SourceValue, item.TargetValue, true) == 0)
                {
                    item.ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.NoChange;
                }
                else
                {
                    item.ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Overwrite;
                }
            }
        }
    }

    /// <summary>
    /// Compares one slot of the source and target configurations. It also keeps their
    /// SlotViewModels, which supply the names and module names shown.
    /// </summary>
    public class SlotImportEntryPairViewModel : ImportEntryPairBase,
        IImportEntryPair<DMSlotType, SlotViewModel>
    {
        #region -- ctor --

        public SlotImportEntryPairViewModel(bool isImportAllowed)
            : base(isImportAllowed)
        {
        }

        #endregion

        #region -- Public Methods --

        /// <summary>
        /// Matches on SlotId only, and nSubIndex is not used. Searches the source unless
        /// SearchInTarget is given, and returns false when the chosen entry is null.
        /// </summary>
        public override bool IsSameEntry(int nIndex, int nSubIndex, ImportEntryPairSearch searchIn)
        {
            DMSlotType tmpEntry = SourceEntry;
            if (searchIn == ImportEntryPairSearch.SearchInTarget)
            {
                tmpEntry = TargetEntry;
            }
            if (tmpEntry == null)
            {
                return false;
            }

            return (tmpEntry.SlotId == nIndex);
        }

        /// <summary>
        /// Decides the prompt first, because the branch chosen below depends on it. Index, Name and
        /// the values come from the view models, so those must be set together with the entries.
        /// </summary>
        public override void RefreshView()
        {
            DecideImportPrompt();

            // For Add only the source side is filled, and TargetValue is left as it was.
            if (ImportPrompt == CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Add)
            {   // Show only new element
                Index = "SL " + SourceEntry.SlotId.ToString();
                Name = SourceEntryViewModel.Name;
                SourceValue = SourceEntryViewModel.SetlectedModuleName;
                return;
            }

            // both are available
            if ((SourceEntry != null) && (SourceEntryViewModel != null))
            {
                Index = "SL " + SourceEntry.SlotId.ToString();
                Name = SourceEntryViewModel.Name;
                if (TargetEntryViewModel.Name != SourceEntryViewModel.Name)
                {
                    Name = String.Format(Strings._0_current_1_import, TargetEntryViewModel.Name, SourceEntryViewModel.Name);
                }
                TargetValue = TargetEntryViewModel.SetlectedModuleName;
                SourceValue = SourceEntryViewModel.SetlectedModuleName;
                return;
            }

            // Reached when SourceEntry or its view model is null, so TargetEntry and
            // TargetEntryViewModel must be set here.
            Index = "SL " + TargetEntry.SlotId.ToString();
            Name = TargetEntryViewModel.Name;
            TargetValue = TargetEntryViewModel.SetlectedModuleName;
        }


        /// <summary>
        /// Decides which color must be added to this import entry pair item.
        /// </summary>
        private void DecideImportPrompt()
        {
            // With a target present, the order is: a missing source gives DeleteTarget, a target
            // that is not changeable gives FixedModule, and otherwise the modules are compared.
            if ((TargetEntry != null) && (TargetEntry != null))
            {
                if (SourceEntry == null)
                {
                    ImportPrompt = (TargetEntryViewModel.IsChangeable) ?
                                        CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.DeleteTarget :
                                        CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.DeleteTarget;
                }
                else if (!TargetEntryViewModel.IsChangeable)
                {
                    ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.FixedModule;
                }
                else
                {
                    // When neither slot holds a module there is nothing to import, so the result
                    // is NoChange.
                    if ((SourceEntry.ConfigSlot.Module == null) && (TargetEntry.ConfigSlot.Module == null))
                    {   // NDI
                        ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.NoChange;
                        return;
                    }

                    // Overwrite is the default for the cases below: one side has a module and the
                    // other does not, or the idents match neither test.
                    ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Overwrite;

                    if ((SourceEntry.ConfigSlot.Module != null) && (TargetEntry.ConfigSlot.Module != null))
                    {
                        int sourceModId = Extra.ParseHexDecStringToInt(SourceEntry.ConfigSlot.Module.ModuleIdent);
                        int targetModId = Extra.ParseHexDecStringToInt(TargetEntry.ConfigSlot.Module.ModuleIdent);

                        // Equal parsed idents give SameModule.
                        if (sourceModId == targetModId)
                        {
                            ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.SameModule;
                            return;
                        }
                        else
                        {

                            // The mask keeps the low 16 bits. Example: 0x00010023 and 0x00020023
                            // differ in full, but both mask to 0x0023, giving CompatibleModule.
                            int sourceModeId = (sourceModId & (0xFFFF));
                            int targetModeId = (targetModId & (0xFFFF));

                            if (sourceModeId == targetModeId)
                            {
                                ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.CompatibleModule;
                                return;
                            }
                        }
                    }
                }
            }
            else if (SourceEntry != null)
            {
                // With no target and a source, the prompt is Add. With neither entry, the prompt
                // is left as it was.
                ImportPrompt = CalreTra.TcDriveManagerUI.ViewModels.ImportPrompt.Add;
            }
        }

        #endregion

        #region -- IImportEntryPair<DMSlotType,SlotViewModel> Members --

        /// <summary>
        /// TargetEntry and SourceEntry hold the slot data, read by IsSameEntry and
        /// DecideImportPrompt. The view models supply the displayed values and IsChangeable.
        /// </summary>
        public DMSlotType TargetEntry { get; set; }
        public SlotViewModel TargetEntryViewModel { get; set; }

        public DMSlotType SourceEntry { get; set; }
        public SlotViewModel SourceEntryViewModel { get; set; }

        #endregion
    }
}
