/*
 * Builds a UnitConfiguration through a multi-page wizard whose pages are appended one at a time
 * according to the user's choices. Each page reports an integer Functionality code: 0 value type
 * chooser, 1 scaled unit, 2 terminal, 3 transformation, 4 user unit, 5 prefix, 6 unscaled unit, 7
 * presentation. When moving forward, createFollowingPage dispatches on the current page's code to
 * a GetPageAfter method, which, only if that page has changes, drops all later pages, updates
 * ResultingUnit and appends the next page. While a page is open, its "HaveChanges" notifications
 * lock or unlock the menu entries after it, and Create marks the result as accepted and closes the
 * wizard.
 */
namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Controls;
    using TwinCAT.Measurement.WizardBase;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.TargetBrowser.Utilities.Units;
    using TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages;

    /// <seealso cref="TwinCAT.Measurement.WizardBase.MainWizardViewVM" />
    public partial class MainUnitWizardVM : MainWizardViewVM
    {
        /// <summary>
        /// Passed unchanged into the value type, terminal, transformation and user unit pages when
        /// they are constructed.
        /// </summary>
        private bool _hasRequiredProductLevel;
        /// <summary>
        /// Set only by Create, so it stays false when the wizard closes any other way.
        /// </summary>
        private bool createdClicked;
        /// <summary>
        /// Shared result that the page handlers fill in or replace step by step; several pages are
        /// constructed with it or with its Unit.
        /// </summary>
        private UnitConfiguration resultingUnit;

        public MainUnitWizardVM(bool hasRequiredProductLevel)
        {
            // Stored before the first page is built because later pages receive the same flag.
            this._hasRequiredProductLevel = hasRequiredProductLevel;

            // The value type chooser is always the first page, index 0, which the next line
            // selects.
            this.AddUserControl(new ValueTypeChooserV(), new ValueTypeChooserVM(hasRequiredProductLevel));
            this.MenueVM.SelectedPoint = 0;

            // Created after the first page is added; the chooser page does not receive it, so this
            // ordering has no effect on that page.
            this.resultingUnit = new UnitConfiguration();
        }

        /// <summary>
        /// Gets or sets a value indicating whether [created clicked].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [created clicked]; otherwise, <c>false</c>.
        /// </value>
        public bool CreatedClicked
        {
            // Starts false and is set to true by Create just before the wizard closes.
            get
            {
                return this.createdClicked;
            }
            set
            {
                this.createdClicked = value;
            }
        }

        /// <summary>
        /// Gets or sets the resulting unit.
        /// </summary>
        /// <value>
        /// The resulting unit.
        /// </value>
        public UnitConfiguration ResultingUnit
        {
            get
            {
                return this.resultingUnit;
            }
            set
            {
                // A plain reference assignment that raises no property change notification, so
                // bindings to ResultingUnit are not refreshed when a handler replaces the whole
                // object.
                if (this.resultingUnit != value)
                {
                    this.resultingUnit = value;
                }
            }
        }

        /// <summary>
        /// Selecteds the open view model property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void SelectedOpenViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handling runs first; only "HaveChanges" notifications get the extra menu
            // handling below.
            base.SelectedOpenViewModel_PropertyChanged(sender, e);
            if (e.PropertyName.Equals("HaveChanges"))
            {
                // Each case casts the sender to the page type that matches its code, so a page
                // reporting a code that does not match its type would throw InvalidCastException.
                // If the current choice equals the one recorded as old, every menu entry is
                // enabled again; otherwise all entries after the current one are disabled.
                // DisableRange gets start SelectedPoint + 1 and count Count - SelectedPoint - 1:
                // with 5 entries and SelectedPoint 1 it disables entries 2, 3 and 4.
                switch (((UserControlViewModelBase)sender).Functionality)
                {
                    case 0:
                        if (((ValueTypeChooserVM)sender).SelectedValueType == ((ValueTypeChooserVM)sender).OldSelectedValueType)
                        {
                            this.MenueVM.EnableAll();
                        }
                        else
                        {
                            this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1, this.MenueVM.DataList.Count - (this.MenueVM.SelectedPoint) - 1);
                        }
                        break;
                    case 1:
                        // The scaled unit page counts as unchanged only if both the unit and the
                        // quantity still match their old values.
                        if (((ScaledValueUnitSelectorVM)sender).SelectedSuitableUnit == ((ScaledValueUnitSelectorVM)sender).OldSelectedSuitableUnit && ((ScaledValueUnitSelectorVM)sender).SelectedQuantity == ((ScaledValueUnitSelectorVM)sender).OldSelectedQuantity)
                        {
                            this.MenueVM.EnableAll();
                        }
                        else
                        {
                            this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1, this.MenueVM.DataList.Count - (this.MenueVM.SelectedPoint) - 1);
                        }
                        break;
                    case 2:
                        if (((TerminalValueTerminalSelectorVM)sender).SelectedTerminal == ((TerminalValueTerminalSelectorVM)sender).OldSelectedTerminal)
                        {
                            this.MenueVM.EnableAll();
                        }
                        else
                        {
                            this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1,
                                this.MenueVM.DataList.Count - (this.MenueVM.SelectedPoint) - 1);
                        }
                        break;
                    // The presentation page (code 7) is checked by its selected terminal, just
                    // like the terminal page (code 2).
                    case 7:
                        if (((TerminalValuePresentationSelectorVM)sender).SelectedTerminal ==
                            ((TerminalValuePresentationSelectorVM)sender).OldSelectedTerminal)
                        {
                            this.MenueVM.EnableAll();
                        }
                        else
                        {
                            this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1,
                                this.MenueVM.DataList.Count - (this.MenueVM.SelectedPoint) - 1);
                        }
                        break;
                    case 3:
                        if (((TerminalValueTransformationSelectorVM)sender).SelectedTransformation == ((TerminalValueTransformationSelectorVM)sender).OldSelectedTransformation)
                        {
                            this.MenueVM.EnableAll();
                        }
                        else
                        {
                            this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1, this.MenueVM.DataList.Count - (this.MenueVM.SelectedPoint) - 1);
                        }
                        break;
                    case 4:
                        if (((TerminalValueUserUnitSelectorVM)sender).SelectedUserUnit == ((TerminalValueUserUnitSelectorVM)sender).OldSelectedUserUnit)
                        {
                            this.MenueVM.EnableAll();
                        }
                        else
                        {
                            this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1, this.MenueVM.DataList.Count - (this.MenueVM.SelectedPoint) - 1);
                        }
                        break;
                    case 5:
                        if (((PrefixSelectorVM)sender).SelectedPrefix == ((PrefixSelectorVM)sender).OldSelectedPrefix)
                        {
                            this.MenueVM.EnableAll();
                        }
                        else
                        {
                            this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1, this.MenueVM.DataList.Count - (this.MenueVM.SelectedPoint) - 1);
                        }
                        break;
                    case 6:
                        // The unscaled page uses the same two-part test as the scaled page.
                        if (((UnscaledValueUnitSelectorVM)sender).SelectedSuitableUnit == ((UnscaledValueUnitSelectorVM)sender).OldSelectedSuitableUnit && ((UnscaledValueUnitSelectorVM)sender).SelectedQuantity == ((UnscaledValueUnitSelectorVM)sender).OldSelectedQuantity)
                        {
                            this.MenueVM.EnableAll();
                        }
                        else
                        {
                            this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1, this.MenueVM.DataList.Count - (this.MenueVM.SelectedPoint) - 1);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Creates this instance.
        /// </summary>
        protected override void Create()
        {
            // Set before Close so the flag is already true when closing takes effect.
            this.CreatedClicked = true;
            this.Close = true;
        }

        /// <summary>
        /// Creates the following page.
        /// </summary>
        /// <param name="nextSelectionPage">The next selection page.</param>
        protected override bool createFollowingPage(int nextSelectionPage)
        {
            // refreshOldPage stays true for the whole dispatch, including the ClearFollowingPages
            // and AddUserControl calls, and is reset to false right after.
            this.refreshOldPage = true;
            bool result = false;
            // A code outside 0 to 7 matches no case and leaves result false. The scaled unit and
            // prefix handlers never add a page, so those pages end the chain.
            switch (this.SelectedOpenViewModel.Functionality)
            {
                case 0:
                    result = this.GetPageAfterValueTypeChooser();
                    break;
                case 1:
                    result = this.GetPageAfterScaledValueUnitSelector();
                    break;
                case 2:
                    result = this.GetPageAfterTerminalValueTerminalSelector();
                    break;
                case 3:
                    result = this.GetPageAfterTerminalValueTransformationSelector();
                    break;
                case 4:
                    result = this.GetPageAfterTerminalValueUserUnitSelector();
                    break;
                case 5:
                    result = this.GetPageAfterPrefixSelector();
                    break;
                case 6:
                    result = this.GetPageAfterUnscaledValueUnitSelector();
                    break;
                case 7:
                    result = this.GetPageAfterTerminalValuePresentationSelector();
                    break;
            }

            this.refreshOldPage = false;

            // If the requested index equals the page count even after the handler ran, no page
            // exists there and false is returned whatever the handler reported. For example, with
            // pages 0 and 1 open, a request for page 2 fails when the handler added nothing.
            if (nextSelectionPage == this.OpenViewModels.Count)
            {
                return false;
            }

            return result;
        }

        /// <summary>
        /// Gets the page after unscaled value unit selector.
        /// </summary>
        private bool GetPageAfterUnscaledValueUnitSelector()
        {
            // Turns the unscaled unit choice into ResultingUnit. When the page has no changes, the
            // existing later pages are kept and nothing is rebuilt.
            UnscaledValueUnitSelectorVM unitSelector = (UnscaledValueUnitSelectorVM)this.SelectedOpenViewModel;
            if (unitSelector.HasChanges)
            {
                this.ClearFollowingPages();
                if (unitSelector.SelectedSuitableUnit is Unit)
                {
                    // A plain unit keeps its base unit but gets no prefix, and takes the scale
                    // factor and offset typed on the page; the transformation page then starts
                    // from this unit.
                    this.ResultingUnit.Unit = new Unit(unitSelector.SelectedSuitableUnit.BaseUnit, eUnitPrefix.none, unitSelector.ScaleFactor, unitSelector.Offset);

                    this.AddUserControl(new TerminalValueTransformationSelectorV(), new TerminalValueTransformationSelectorVM(this.ResultingUnit.Unit, this._hasRequiredProductLevel));
                }
                else if (unitSelector.SelectedSuitableUnit is DerivedUnit userUnit)
                {
                    // For a derived unit, the measured Unit comes from the selected quantity (base
                    // unit and prefix) with the page's scale and offset. The derived unit is
                    // copied into UserUnit with prefix none and its own scale, offset, name and
                    // symbol, and the prefix page is added next.
                    this.ResultingUnit.Unit = new Unit(unitSelector.SelectedQuantity.BaseUnit, unitSelector.SelectedQuantity.Prefix, unitSelector.ScaleFactor, unitSelector.Offset);

                    this.ResultingUnit.UserUnit = new DerivedUnit(userUnit.BaseUnit, eUnitPrefix.none, userUnit.ScaleFactor, userUnit.Offset, userUnit.Name, userUnit.Symbol);

                    this.AddUserControl(new PrefixSelectorV(), new PrefixSelectorVM(this.ResultingUnit));
                }
                else
                {
                    // When the selection is neither a Unit nor a DerivedUnit, the whole
                    // configuration is reset and the transformation page is built from the fresh
                    // object's Unit.
                    this.ResultingUnit = new UnitConfiguration();

                    this.AddUserControl(new TerminalValueTransformationSelectorV(), new TerminalValueTransformationSelectorVM(this.ResultingUnit.Unit, this._hasRequiredProductLevel));
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the page after prefix selector.
        /// </summary>
        private bool GetPageAfterPrefixSelector()
        {
            // The prefix page is a final page, so no page is added after it.
            PrefixSelectorVM prefixSelector = (PrefixSelectorVM)this.SelectedOpenViewModel;
            if (prefixSelector.HasChanges)
            {
                this.ClearFollowingPages();

                // The prefix page's ResultUnit replaces the whole configuration object, not just
                // its prefix.
                this.ResultingUnit = prefixSelector.ResultUnit;
            }

            return true;
        }

        /// <summary>
        /// Gets the page after terminal value user unit selector.
        /// </summary>
        private bool GetPageAfterTerminalValueUserUnitSelector()
        {
            TerminalValueUserUnitSelectorVM terminalValueUserUnitSelector = (TerminalValueUserUnitSelectorVM)this.SelectedOpenViewModel;
            if (terminalValueUserUnitSelector.HasChanges)
            {
                this.ClearFollowingPages();
                // Replaces the whole configuration with one made from the terminal unit (cast to
                // Unit), the chosen user unit and the transformation, so any Unit or
                // Transformation set earlier on the old object is discarded.
                this.ResultingUnit = new UnitConfiguration((Unit)terminalValueUserUnitSelector._SelectedTerminal, terminalValueUserUnitSelector.SelectedUserUnit, terminalValueUserUnitSelector._SelectedTransformation);

                // A user unit with the exact symbol "mV/V" finishes the wizard here: Create
                // becomes visible and Next is disabled instead of adding a prefix page.
                if (terminalValueUserUnitSelector.SelectedUserUnit.Symbol.Equals("mV/V"))
                {
                    this.CreateVisibility = true;
                    this.CanNext = false;
                    return true;
                }
                else
                {
                    this.AddUserControl(new PrefixSelectorV(), new PrefixSelectorVM(this.ResultingUnit));
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the page after terminal value transformation selector.
        /// </summary>
        private bool GetPageAfterTerminalValueTransformationSelector()
        {
            // Copies the chosen transformation into ResultingUnit as a new UnitTransformation
            // built from its base unit, target unit, scale factor and name, then adds the user
            // unit page.
            TerminalValueTransformationSelectorVM terminalValueTransformationSelector = (TerminalValueTransformationSelectorVM)this.SelectedOpenViewModel;
            if (terminalValueTransformationSelector.HasChanges)
            {
                this.ClearFollowingPages();
                this.ResultingUnit.Transformation = new UnitTransformation(terminalValueTransformationSelector.SelectedTransformation.BaseUnit,
                    terminalValueTransformationSelector.SelectedTransformation.TargetUnit,
                    terminalValueTransformationSelector.SelectedTransformation.ScaleFactor,
                    terminalValueTransformationSelector.SelectedTransformation.Name);

                // The user unit page receives the transformation object chosen on this page and
                // the terminal the page holds, not the copy stored in ResultingUnit.
                this.AddUserControl(new TerminalValueUserUnitSelectorV(), new TerminalValueUserUnitSelectorVM(terminalValueTransformationSelector.SelectedTransformation, terminalValueTransformationSelector._SelectedTerminal, this._hasRequiredProductLevel));
            }
            return true;
        }

        private bool GetPageAfterTerminalValuePresentationSelector()
        {
            // Reached only after the terminal page found related entries; the presentation chosen
            // here supplies the unit values.
            TerminalValuePresentationSelectorVM terminalValuePresentationSelector = (TerminalValuePresentationSelectorVM)this.SelectedOpenViewModel;
            if (terminalValuePresentationSelector.HasChanges)
            {
                this.ClearFollowingPages();

                // Copies base unit, prefix, scale factor, offset and name extension from the
                // chosen presentation into a new Unit.
                this.ResultingUnit.Unit = new Unit(terminalValuePresentationSelector.SelectedTerminal.BaseUnit,
                    terminalValuePresentationSelector.SelectedTerminal.Prefix,
                    terminalValuePresentationSelector.SelectedTerminal.ScaleFactor,
                    terminalValuePresentationSelector.SelectedTerminal.Offset,
                    terminalValuePresentationSelector.SelectedTerminal.NameExtension);

                // The transformation page is built from the chosen presentation itself rather than
                // from ResultingUnit.Unit.
                this.AddUserControl(new TerminalValueTransformationSelectorV(), new TerminalValueTransformationSelectorVM(terminalValuePresentationSelector.SelectedTerminal, this._hasRequiredProductLevel));
            }

            return true;
        }
        /// <summary>
        /// Gets the page after terminal value terminal selector.
        /// </summary>
        private bool GetPageAfterTerminalValueTerminalSelector()
        {
            // Chooses between the presentation page and the transformation page for the selected
            // terminal.
            TerminalValueTerminalSelectorVM terminalValueTerminalSelector = (TerminalValueTerminalSelectorVM)this.SelectedOpenViewModel;
            if (terminalValueTerminalSelector.HasChanges)
            {
                this.ClearFollowingPages();

                bool hasInvariantUnits = false;

                // The flag becomes true if any dictionary entry has a non-null NameExtension that
                // contains the selected terminal's NameExtension and also contains "[". The loop
                // does not stop early, which does not change the result.
                foreach (var item in UnitDictionary.Instance.SourceDict)
                {
                    if (item.NameExtension != null && item.NameExtension.Contains(terminalValueTerminalSelector.SelectedTerminal.NameExtension) && item.NameExtension.Contains("["))
                    {
                        hasInvariantUnits = true;
                    }
                }

                if (hasInvariantUnits)
                {
                    // With such entries present, the unit is not set here; the presentation page
                    // sets it after the user picks one.
                    this.AddUserControl(new TerminalValuePresentationSelectorV(), new TerminalValuePresentationSelectorVM(terminalValueTerminalSelector.SelectedTerminal));
                }
                else
                {
                    // Without such entries, the terminal's own values become the unit directly and
                    // the presentation step is skipped.
                    this.ResultingUnit.Unit = new Unit(terminalValueTerminalSelector.SelectedTerminal.BaseUnit,
                        terminalValueTerminalSelector.SelectedTerminal.Prefix,
                        terminalValueTerminalSelector.SelectedTerminal.ScaleFactor,
                        terminalValueTerminalSelector.SelectedTerminal.Offset,
                        terminalValueTerminalSelector.SelectedTerminal.NameExtension);

                    // Only this path sets the page's Text to "Transformation Selection".
                    this.AddUserControl(new TerminalValueTransformationSelectorV(), new TerminalValueTransformationSelectorVM(terminalValueTerminalSelector.SelectedTerminal, this._hasRequiredProductLevel) { Text = "Transformation Selection" });
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the page after scaled value unit selector.
        /// </summary>
        private bool GetPageAfterScaledValueUnitSelector()
        {
            // The scaled unit page adds no further page; it only fills in ResultingUnit.
            ScaledValueUnitSelectorVM unitSelector = (ScaledValueUnitSelectorVM)this.SelectedOpenViewModel;
            if (unitSelector.HasChanges)
            {
                this.ClearFollowingPages();
                if (unitSelector.SelectedSuitableUnit is Unit)
                {
                    // The Unit starts with no prefix, a scale factor of 1 and an offset of 0; the
                    // prefix is applied below.
                    this.ResultingUnit.Unit = new Unit(unitSelector.SelectedSuitableUnit.BaseUnit, eUnitPrefix.none, 1, 0);

                    eUnitPrefix prefix = eUnitPrefix.none;
                    // If PrefixScaling is off, the prefix is also folded into the scale factor.
                    // SelectedPrefix is parsed by name into eUnitPrefix and multiplied in as 10 to
                    // the power of its integer value: a value of 3 turns the factor 1 into 1000,
                    // and -3 turns it into 0.001. If parsing fails, the factor stays 1.
                    if (!unitSelector.PrefixScaling)
                    {
                        if (Enum.TryParse(unitSelector.SelectedPrefix.ToString(), out prefix))
                        {
                            this.ResultingUnit.Unit.ScaleFactor *= Math.Pow(10, (int)prefix);
                        }
                    }

                    // The prefix is stored in either case, whether or not it was also folded into
                    // the scale factor.
                    this.ResultingUnit.Unit.Prefix = unitSelector.SelectedPrefix;
                }
                else if (unitSelector.SelectedSuitableUnit is DerivedUnit userUnit)
                {
                    // For a derived unit, Unit comes from the selected quantity with scale 1 and
                    // offset 0, while the prefix scaling below goes onto UserUnit instead of Unit.
                    this.ResultingUnit.Unit = new Unit(unitSelector.SelectedQuantity.BaseUnit, unitSelector.SelectedQuantity.Prefix, 1, 0);

                    this.ResultingUnit.UserUnit = new DerivedUnit(userUnit.BaseUnit, eUnitPrefix.none, 1, 0, userUnit.Name, userUnit.Symbol);

                    eUnitPrefix prefix = eUnitPrefix.none;
                    if (!unitSelector.PrefixScaling)
                    {
                        if (Enum.TryParse(unitSelector.SelectedPrefix.ToString(), out prefix))
                        {
                            this.ResultingUnit.UserUnit.ScaleFactor *= Math.Pow(10, (int)prefix);
                        }
                    }

                    this.ResultingUnit.UserUnit.Prefix = unitSelector.SelectedPrefix;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the page after value type chooser.
        /// </summary>
        private bool GetPageAfterValueTypeChooser()
        {
            // Picks the second page from the chosen value type; any other value type returns false
            // and adds no page.
            ValueTypeChooserVM valueTypeChooser = (ValueTypeChooserVM)this.SelectedOpenViewModel;
            if (valueTypeChooser.HasChanges)
            {
                this.ClearFollowingPages();
                switch (valueTypeChooser.SelectedValueType)
                {
                    case ValueTypes.ScaledValue:
                        this.AddUserControl(new ScaledValueUnitSelectorV(), new ScaledValueUnitSelectorVM());
                        break;
                    case ValueTypes.UnScaledValue:
                        this.AddUserControl(new UnscaledValueUnitSelectorV(), new UnscaledValueUnitSelectorVM());
                        break;
                    case ValueTypes.TerminalValue:
                        TerminalValueTerminalSelectorVM termVM = new TerminalValueTerminalSelectorVM(this._hasRequiredProductLevel);
                        // The terminal page is the only page whose event this wizard subscribes
                        // to; it lets that page send the wizard back to itself.
                        termVM.InvalidSelection += this.TerminalVM_InvalidSelection;
                        this.AddUserControl(new TerminalValueTerminalSelectorV(), termVM);
                        break;
                    default:
                        return false;
                }
            }

            return true;
        }

        private void TerminalVM_InvalidSelection(object sender, EventArgs e)
        {
            // Jumps back to the terminal page (code 2) and disables every entry after it. If more
            // than one page had code 2, the last one found would end up selected.
            foreach (UserControlViewModelBase page in this.OpenViewModels)
            {
                if (page.Functionality == 2)
                {
                    // Set to true only while the selection is changed, just as createFollowingPage
                    // sets it around its page building.
                    this.refreshOldPage = true;
                    this.MenueVM.SelectedPoint = this.OpenViewModels.IndexOf(page);
                    this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1, this.MenueVM.DataList.Count - (this.MenueVM.SelectedPoint) - 1);
                    this.refreshOldPage = false;
                }
            }
        }

        /// <summary>
        /// Refreshes the selected point.
        /// </summary>
        protected override void RefreshSelectedPoint()
        {
            // Runs whenever a page is shown: it moves the view to the selected entry and copies
            // the page's state into the wizard's buttons and information area.
            this.Goto(this.MenueVM.SelectedPoint, this.duration);
            this.SelectedOpenViewModel.IsCurrentOpen = true;
            this.InformationIcoVisibility = this.SelectedOpenViewModel.HasInformation;
            this.CanNext = this.SelectedOpenViewModel.CanNext && this.SelectedOpenViewModel.IsReady;
            // Back is disabled only on the first page.
            this.CanBack = this.MenueVM.SelectedPoint != 0;

            // Removing the handler before adding it keeps exactly one subscription, however often
            // the same page is shown again.
            this.SelectedOpenViewModel.PropertyChanged -= this.SelectedOpenViewModel_PropertyChanged;
            this.SelectedOpenViewModel.PropertyChanged += this.SelectedOpenViewModel_PropertyChanged;

            // A page that is not ready locks all entries after it. A ready page re-enables
            // everything if the entry right after it exists and is disabled; the bounds check
            // keeps the last page from indexing past ListContent.
            if (!this.SelectedOpenViewModel.IsReady)
            {
                this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1, this.MenueVM.DataList.Count - (this.MenueVM.SelectedPoint) - 1);
            }
            else if (this.MenueVM.ListContent.Count > (this.OpenViewModels.IndexOf(this.SelectedOpenViewModel) + 1) && !this.MenueVM.ListContent[this.OpenViewModels.IndexOf(this.SelectedOpenViewModel) + 1].IsEnabled)
            {
                this.MenueVM.EnableAll();
            }

            // On the last menu entry everything is enabled, even if the line above disabled an
            // empty range.
            if (this.MenueVM.SelectedPoint == this.MenueVM.DataList.Count - 1)
            {
                this.MenueVM.EnableAll();
            }

            this.InfoText = this.SelectedOpenViewModel.InformationText;

            // Create is shown only on the prefix page or the scaled unit page. The exact type
            // comparison means subclasses of these pages do not count. The user unit handler can
            // turn Create on by other means.
            this.CreateVisibility = this.SelectedOpenViewModel.GetType() == typeof(PrefixSelectorVM) || this.SelectedOpenViewModel.GetType() == typeof(ScaledValueUnitSelectorVM);

            // A page with neither changes nor readiness is asked to refresh its own view.
            if (!this.SelectedOpenViewModel.HaveChanges && !this.SelectedOpenViewModel.IsReady)
            {
                this.SelectedOpenViewModel.RefreshCurrentView();
            }
        }
    }
}
