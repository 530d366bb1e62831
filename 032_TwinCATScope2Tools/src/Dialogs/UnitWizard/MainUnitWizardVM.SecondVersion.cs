/*
 * Runs a wizard that builds a UnitConfiguration page by page: the first page picks a value type,
 * and each later page fills part of ResultingUnit and decides which page is appended next. Moving
 * forward calls createFollowingPage, which picks a GetPageAfter method from the current page's
 * Functionality code; when that page has changes, the method clears the pages after it, writes the
 * page's selection into ResultingUnit and adds the follower. A HaveChanges notification from the
 * open page enables or disables the menu points after it, depending on whether its selection still
 * matches the old one. RefreshSelectedPoint syncs buttons, info text, menu state and Create
 * visibility with the selected page, and Create marks the result as accepted and closes.
 */
using System;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools.Dialogs.UnitWizard.UnitWizardPages;
using TwinCAT.Measurement.WizardBase;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitWizard
{
    /// <summary>
    /// This Class represents the Wizard corresponding MainViewModel
    /// </summary>
    public partial class MainUnitWizardVM : MainWizardViewVM
    {
        /// <summary>
        /// Passed on to the value type chooser and to the terminal, transformation and user unit
        /// pages, so every page that depends on the product level gets the same flag.
        /// </summary>
        private bool _hasRequiredProductLevel;

        /// <summary>
        /// Instatiates a new Instance of the Wizard MainVM
        /// </summary>
        public MainUnitWizardVM(bool hasRequiredProductLevel)
        {
            this._hasRequiredProductLevel = hasRequiredProductLevel;
            // The value type chooser is always page 0; its Functionality must equal
            // ChooseValueType so that createFollowingPage and the property handler take the right
            // branch for it.
            this.AddUserControl(new Tools.Dialogs.UnitWizard.UnitWizardPages.ValueTypeChooserV(), new Tools.Dialogs.UnitWizard.UnitWizardPages.ValueTypeChooserVM(hasRequiredProductLevel));
            this.MenueVM.SelectedPoint = 0;
            // Starts as an empty configuration; the GetPageAfter methods either fill its parts or
            // replace it as a whole, so callers must read ResultingUnit and not keep this first
            // instance.
            resultingUnit = new UnitConfiguration();
        }

        #region fields
        /// <summary>
        /// Stays false until Create runs, so a reader can tell a wizard closed with Create from one
        /// closed any other way.
        /// </summary>
        private bool createdClicked = false;
        private UnitConfiguration resultingUnit;
        /// <summary>
        /// These codes are compared with each page's Functionality; the numbering is not the page
        /// order, for example the presentation page (7) comes before the transformation page (3) on
        /// the terminal path.
        /// </summary>
        private const int ChooseValueType = 0;
        private const int ScaledValueSelectUnit = 1;
        private const int TerminalValueSelectTerminal = 2;
        private const int TerminalValueSelectTransformation = 3;
        private const int TerminalValueSelectUserUnit = 4;
        private const int SelectPrefix = 5;
        private const int UnscaledValueSelectUnit = 6;
        private const int TerminalValueSelectPresentation = 7;
        /// <summary>
        /// A dictionary entry whose NameExtension contains this text counts as a presentation
        /// variant of the selected terminal, which inserts the presentation page.
        /// </summary>
        private const string presentationTerminalSearchKey = "[";
        #endregion

        #region public properties
        /// <summary>
        /// Gets or sets the CreatedClicked Property
        /// </summary>
        public bool CreatedClicked
        {
            get { return createdClicked; }
            set { createdClicked = value; }
        }

        /// <summary>
        /// Gets or sets the ResultingUnit Property
        /// </summary>
        public UnitConfiguration ResultingUnit
        {
            get { return resultingUnit; }
            // The setter only stores the value and raises no change notification, so bindings to
            // ResultingUnit are not told when a page replaces it.
            set { if (resultingUnit != value) resultingUnit = value; }
        }
        #endregion

        #region public overrides

        /// <summary>
        /// This Method is called when one of the visible Models raises an OnPropertyChanged Event
        /// </summary>
        /// <param name="sender">The sender corresponds to a VM raising an Event</param>
        /// <param name="e">the EventArgs contain the PropertyName</param>
        protected override void SelectedOpenViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base handling runs first; the menu enabling below only reacts to HaveChanges.
            base.SelectedOpenViewModel_PropertyChanged(sender, e);

            if (e.PropertyName.Equals("HaveChanges"))
            {
                // The sender is cast to the page type that matches its Functionality code; a page
                // whose code does not match its real type would throw an InvalidCastException
                // here.
                switch (((UserControlViewModelBase)sender).Functionality)
                {
                    case ChooseValueType:
                        {
                            // A selection equal to the old one keeps the existing later pages
                            // valid, so every menu point is enabled again; any other selection
                            // makes them stale until the next page is rebuilt.
                            if (((ValueTypeChooserVM)sender).SelectedValueType == ((ValueTypeChooserVM)sender).OldSelectedValueType)
                            {
                                MenueVM.EnableAll();
                            }

                            else
                            {
                                // Disables every point after the current one: with five entries
                                // and SelectedPoint 1, start is 2 and count is 5 - 1 - 1 = 3,
                                // covering points 2, 3 and 4.
                                MenueVM.DisableRange(MenueVM.SelectedPoint + 1, MenueVM.DataList.Count - MenueVM.SelectedPoint - 1);
                            }
                        }
                        break;
                    case ScaledValueSelectUnit:
                        {
                            // Both the unit and the quantity must match their old values; a change
                            // in either one disables the later points.
                            if (((ScaledValueUnitSelectorVM)sender).SelectedSuitableUnit == ((ScaledValueUnitSelectorVM)sender).OldSelectedSuitableUnit
                                && ((ScaledValueUnitSelectorVM)sender).SelectedQuantity == ((ScaledValueUnitSelectorVM)sender).OldSelectedQuantity)
                            {
                                MenueVM.EnableAll();
                            }

                            else
                            {
                                MenueVM.DisableRange(MenueVM.SelectedPoint + 1, MenueVM.DataList.Count - MenueVM.SelectedPoint - 1);
                            }
                        }
                        break;
                    case TerminalValueSelectTerminal:
                        {
                            if (((TerminalValueTerminalSelectorVM)sender).SelectedTerminal == ((TerminalValueTerminalSelectorVM)sender).OldSelectedTerminal)
                            {
                                MenueVM.EnableAll();
                            }
                            else
                            {
                                MenueVM.DisableRange(MenueVM.SelectedPoint + 1, MenueVM.DataList.Count - MenueVM.SelectedPoint - 1);
                            }
                        }
                        break;

                    case TerminalValueSelectPresentation:
                        {
                            // The presentation page is judged by its SelectedTerminal, just like
                            // the terminal selector, because it refines the terminal choice.
                            if (((TerminalValuePresentationSelectorVM)sender).SelectedTerminal == ((TerminalValuePresentationSelectorVM)sender).OldSelectedTerminal)
                            {
                                MenueVM.EnableAll();
                            }
                            else
                            {
                                MenueVM.DisableRange(MenueVM.SelectedPoint + 1, MenueVM.DataList.Count - MenueVM.SelectedPoint - 1);
                            }
                        }
                        break;

                    case TerminalValueSelectTransformation:
                        {
                            if (((TerminalValueTransformationSelectorVM)sender).SelectedTransformation == ((TerminalValueTransformationSelectorVM)sender).OldSelectedTransformation)
                            {
                                MenueVM.EnableAll();
                            }
                            else
                            {
                                MenueVM.DisableRange(MenueVM.SelectedPoint + 1, MenueVM.DataList.Count - MenueVM.SelectedPoint - 1);
                            }
                        }
                        break;
                    case TerminalValueSelectUserUnit:
                        {
                            if (((TerminalValueUserUnitSelectorVM)sender).SelectedUserUnit == ((TerminalValueUserUnitSelectorVM)sender).OldSelectedUserUnit)
                            {
                                MenueVM.EnableAll();
                            }
                            else
                            {
                                MenueVM.DisableRange(MenueVM.SelectedPoint + 1, MenueVM.DataList.Count - MenueVM.SelectedPoint - 1);
                            }
                        }
                        break;
                    case SelectPrefix:
                        {
                            if (((PrefixSelectorVM)sender).SelectedPrefix == ((PrefixSelectorVM)sender).OldSelectedPrefix)
                            {
                                MenueVM.EnableAll();
                            }

                            else
                            {
                                MenueVM.DisableRange(MenueVM.SelectedPoint + 1, MenueVM.DataList.Count - MenueVM.SelectedPoint - 1);
                            }
                        }
                        break;
                    case UnscaledValueSelectUnit:
                        {
                            if (((UnscaledValueUnitSelectorVM)sender).SelectedSuitableUnit == ((UnscaledValueUnitSelectorVM)sender).OldSelectedSuitableUnit
                                && ((UnscaledValueUnitSelectorVM)sender).SelectedQuantity == ((UnscaledValueUnitSelectorVM)sender).OldSelectedQuantity)
                            {
                                MenueVM.EnableAll();
                            }

                            else
                            {
                                MenueVM.DisableRange(MenueVM.SelectedPoint + 1, MenueVM.DataList.Count - MenueVM.SelectedPoint - 1);
                            }
                        }
                        break;
                    // Unknown Functionality codes leave the menu as it is.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Closes the wizard and sets the CreatedClicked property to true
        /// </summary>
        protected override void Create()
        {
            // Close is set after CreatedClicked, so anything that reacts to Close already sees the
            // flag as true.
            this.CreatedClicked = true;
            this.Close = true;
        }

        /// <summary>
        /// Handles the creation of the page following the currently selected page
        /// </summary>
        /// <param name="nextSelectionPage">Index of the next selection page</param>
        protected override bool createFollowingPage(int nextSelectionPage)
        {
            // refreshOldPage stays true only while the following page is being built and is reset
            // directly after the switch.
            this.refreshOldPage = true;
            bool b = false;
            switch (this.SelectedOpenViewModel.Functionality)
            {
                case ChooseValueType: b = GetPageAfterValueTypeChooser(); break;
                case ScaledValueSelectUnit: b = GetPageAfterScaledValueUnitSelector(); break;
                case TerminalValueSelectTerminal: b = GetPageAfterTerminalValueTerminalSelector(); break;
                case TerminalValueSelectPresentation: b = GetPageAfterTerminalValuePresentationSelector(); break;
                case TerminalValueSelectTransformation: b = GetPageAfterTerminalValueTransformationSelector(); break;
                case TerminalValueSelectUserUnit: b = GetPageAfterTerminalValueUserUnitSelector(); break;
                case SelectPrefix: b = GetPageAfterPrefixSelector(); break;
                case UnscaledValueSelectUnit: b = GetPageAfterUnscaledValueUnitSelector(); break;
            }
            this.refreshOldPage = false;

            // When the requested index equals the number of open pages, no page exists there, so
            // false is returned even if a follower was just built; for example with three pages,
            // index 3 gives false.
            if (nextSelectionPage == this.OpenViewModels.Count)
            {
                return false;
            }

            // b is false only when the value type chooser holds an unknown value type; every other
            // GetPageAfter method returns true.
            return b;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Builds the follower of the unscaled value page; without changes, the existing later
        /// pages stay and nothing is rebuilt.
        /// </summary>
        private bool GetPageAfterUnscaledValueUnitSelector()
        {
            UnscaledValueUnitSelectorVM firstVM = (UnscaledValueUnitSelectorVM)this.SelectedOpenViewModel;
            if (firstVM.HaveChanges)
            {
                this.ClearFollowingPages();

                // The Unit check comes first, so any selection that is a Unit takes this branch,
                // and the page's scale factor and offset go straight into ResultingUnit.Unit.
                if (firstVM.SelectedSuitableUnit is Unit)
                {
                    this.ResultingUnit.Unit = new Unit(firstVM.SelectedSuitableUnit.BaseUnit, eUnitPrefix.None, firstVM.ScaleFactor, firstVM.Offset);
                    this.AddUserControl(new Dialogs.UnitWizard.UnitWizardPages.TerminalValueTransformationSelectorV(), new Dialogs.UnitWizard.UnitWizardPages.TerminalValueTransformationSelectorVM(this.ResultingUnit.Unit, this._hasRequiredProductLevel));

                }

                else if (firstVM.SelectedSuitableUnit is DerivedUnit)
                {
                    // For a derived unit the base Unit keeps factor 1 and offset 0, while the
                    // page's scale factor, offset, name and symbol are stored in UserUnit; the
                    // prefix page then gets the whole configuration.
                    this.ResultingUnit.Unit = new Unit(firstVM.SelectedSuitableUnit.BaseUnit, eUnitPrefix.None, 1, 0);
                    this.ResultingUnit.UserUnit = new DerivedUnit(firstVM.SelectedSuitableUnit.BaseUnit, eUnitPrefix.None, firstVM.ScaleFactor, firstVM.Offset, firstVM.SelectedSuitableUnit.Name, firstVM.SelectedSuitableUnit.Symbol);
                    this.AddUserControl(new Dialogs.UnitWizard.UnitWizardPages.PrefixSelectorV(), new Dialogs.UnitWizard.UnitWizardPages.PrefixSelectorVM(this.ResultingUnit));
                }

                else
                {
                    // Any other selection, including null, drops the whole configuration and opens
                    // the transformation page with the fresh, empty Unit.
                    this.ResultingUnit = new UnitConfiguration();
                    this.AddUserControl(new Dialogs.UnitWizard.UnitWizardPages.TerminalValueTransformationSelectorV(), new Dialogs.UnitWizard.UnitWizardPages.TerminalValueTransformationSelectorVM(this.ResultingUnit.Unit, this._hasRequiredProductLevel));
                }
            }

            return true;
        }

        private bool GetPageAfterPrefixSelector()
        {
            PrefixSelectorVM firstVM = (PrefixSelectorVM)this.SelectedOpenViewModel;
            if (firstVM.HaveChanges)
            {
                this.ClearFollowingPages();
                // The prefix page hands back a complete configuration that replaces ResultingUnit;
                // no page follows, and RefreshSelectedPoint shows Create on this page.
                this.ResultingUnit = firstVM.ResultUnit;
            }

            return true;
        }

        private bool GetPageAfterTerminalValueUserUnitSelector()
        {
            TerminalValueUserUnitSelectorVM firstVM = (TerminalValueUserUnitSelectorVM)this.SelectedOpenViewModel;
            if (firstVM.HaveChanges)
            {
                this.ClearFollowingPages();
                // Replaces the whole configuration with terminal, transformation and user unit
                // taken from the page, discarding earlier partial values.
                this.ResultingUnit = new UnitConfiguration(firstVM._SelectedTerminal, firstVM._SelectedTransformation, firstVM.SelectedUserUnit);

                // A user unit with the symbol "mV/V" ends the wizard here: Create is shown, Next
                // is disabled, and no prefix page is added.
                if (firstVM.SelectedUserUnit.Symbol.Equals("mV/V"))
                {
                    this.CreateVisibility = true;
                    this.CanNext = false;
                }

                else
                {
                    this.AddUserControl(new Dialogs.UnitWizard.UnitWizardPages.PrefixSelectorV(), new Dialogs.UnitWizard.UnitWizardPages.PrefixSelectorVM(this.ResultingUnit));
                }
            }

            return true;
        }

        private bool GetPageAfterTerminalValueTransformationSelector()
        {
            TerminalValueTransformationSelectorVM firstVM = (TerminalValueTransformationSelectorVM)this.SelectedOpenViewModel;
            if (firstVM.HaveChanges)
            {
                this.ClearFollowingPages();

                // The transformation is copied into a new UnitTransformation instead of being
                // shared with the page, so later edits on the page do not change ResultingUnit.
                this.ResultingUnit.Transformation = new UnitTransformation(firstVM.SelectedTransformation.BaseUnit, firstVM.SelectedTransformation.TargetUnit, firstVM.SelectedTransformation.ScaleFactor, firstVM.SelectedTransformation.Name);
                // The user unit page receives the selected transformation and the terminal, which
                // it later passes back into the configuration built by
                // GetPageAfterTerminalValueUserUnitSelector.
                this.AddUserControl(new Dialogs.UnitWizard.UnitWizardPages.TerminalValueUserUnitSelectorV(), new Dialogs.UnitWizard.UnitWizardPages.TerminalValueUserUnitSelectorVM(firstVM.SelectedTransformation, firstVM._SelectedTerminal, this._hasRequiredProductLevel));
            }

            return true;
        }

        private bool GetPageAfterTerminalValuePresentationSelector()
        {
            TerminalValuePresentationSelectorVM firstVM = (TerminalValuePresentationSelectorVM)this.SelectedOpenViewModel;
            if (firstVM.HaveChanges)
            {
                this.ClearFollowingPages();

                // The presentation page is where the terminal path sets ResultingUnit.Unit when
                // presentation variants exist, copying base unit, prefix, scale, offset and name
                // extension from its chosen terminal.
                this.ResultingUnit.Unit = new Unit(firstVM.SelectedTerminal.BaseUnit, firstVM.SelectedTerminal.Prefix, firstVM.SelectedTerminal.ScaleFactor, firstVM.SelectedTerminal.Offset, firstVM.SelectedTerminal.NameExtension);
                this.AddUserControl(new Dialogs.UnitWizard.UnitWizardPages.TerminalValueTransformationSelectorV(), new Dialogs.UnitWizard.UnitWizardPages.TerminalValueTransformationSelectorVM(firstVM.SelectedTerminal, this._hasRequiredProductLevel));
            }

            return true;
        }

        private bool GetPageAfterTerminalValueTerminalSelector()
        {
            TerminalValueTerminalSelectorVM firstVM = (TerminalValueTerminalSelectorVM)this.SelectedOpenViewModel;
            if (firstVM.HaveChanges)
            {
                this.ClearFollowingPages();

                bool presentationUsed = false;
                // Scans the whole dictionary and does not stop at the first hit; any match sets
                // the flag, so the result is the same either way.
                foreach (Unit tm in UnitDictionary.Instance.SourceDict)
                {
                    // An entry matches when its NameExtension contains both the selected
                    // terminal's extension and the search key; for example, selected "ABC" and
                    // entry "ABC [1]" match. An empty selected extension is contained in every
                    // string, so then any entry with the key matches.
                    if (tm.NameExtension != null && tm.NameExtension.Contains(firstVM.SelectedTerminal.NameExtension) &&
                        tm.NameExtension.Contains(presentationTerminalSearchKey))
                    {
                        presentationUsed = true;
                    }
                }

                // With presentation variants the Unit is left unchanged here and set later by
                // GetPageAfterTerminalValuePresentationSelector.
                if (presentationUsed)
                {
                    this.AddUserControl(new Dialogs.UnitWizard.UnitWizardPages.TerminalValuePresentationSelectorV(), new TerminalValuePresentationSelectorVM(firstVM.SelectedTerminal));
                }

                else
                {
                    // Without variants the Unit is taken from the terminal at once and the path
                    // goes straight to the transformation page.
                    this.ResultingUnit.Unit = new Unit(firstVM.SelectedTerminal.BaseUnit, firstVM.SelectedTerminal.Prefix, firstVM.SelectedTerminal.ScaleFactor, firstVM.SelectedTerminal.Offset, firstVM.SelectedTerminal.NameExtension);
                    this.AddUserControl(new Dialogs.UnitWizard.UnitWizardPages.TerminalValueTransformationSelectorV(), new Dialogs.UnitWizard.UnitWizardPages.TerminalValueTransformationSelectorVM(firstVM.SelectedTerminal, this._hasRequiredProductLevel) { MenuTitle = "Transformation Selection" });
                }
            }

            return true;
        }

        private bool GetPageAfterScaledValueUnitSelector()
        {
            ScaledValueUnitSelectorVM firstVM = (ScaledValueUnitSelectorVM)this.SelectedOpenViewModel;
            if (firstVM.HaveChanges)
            {
                this.ClearFollowingPages();
                if (firstVM.SelectedSuitableUnit is Unit)
                {
                    // The base unit starts with factor 1 and offset 0, and only the selected
                    // prefix scales it; no page follows, since Create is shown on this page.
                    this.ResultingUnit.Unit = new Unit(firstVM.SelectedSuitableUnit.BaseUnit, eUnitPrefix.None, 1, 0);
                    eUnitPrefix prefix = eUnitPrefix.None;
                    // The prefix is converted through its text into eUnitPrefix; if parsing fails,
                    // the factor stays at 1 but Prefix is still assigned below.
                    if (Enum.TryParse(firstVM.SelectedPrefix.ToString(), out prefix))
                    {
                        // The enum's numeric value is used as a power of ten: a prefix with value
                        // 3 turns factor 1 into 1000, one with value -3 into 0.001.
                        this.ResultingUnit.Unit.ScaleFactor *= Math.Pow(10, (int)prefix);
                    }

                    this.ResultingUnit.Unit.Prefix = firstVM.SelectedPrefix;
                }

                else if (firstVM.SelectedSuitableUnit is DerivedUnit)
                {
                    // For a derived unit the prefix scales the UserUnit, while the base Unit keeps
                    // factor 1 and offset 0; a selection that is neither type leaves ResultingUnit
                    // unchanged.
                    this.ResultingUnit.Unit = new Unit(firstVM.SelectedSuitableUnit.BaseUnit, eUnitPrefix.None, 1, 0);
                    this.ResultingUnit.UserUnit = new DerivedUnit(firstVM.SelectedSuitableUnit.BaseUnit, eUnitPrefix.None, 1, 0, ((DerivedUnit)firstVM.SelectedSuitableUnit).Name, ((DerivedUnit)firstVM.SelectedSuitableUnit).Symbol);
                    eUnitPrefix prefix = eUnitPrefix.None;
                    if (Enum.TryParse(firstVM.SelectedPrefix.ToString(), out prefix))
                    {
                        this.ResultingUnit.UserUnit.ScaleFactor *= Math.Pow(10, (int)prefix);
                    }

                    this.ResultingUnit.UserUnit.Prefix = firstVM.SelectedPrefix;
                }
            }

            return true;
        }

        private bool GetPageAfterValueTypeChooser()
        {
            // The chosen value type decides which of the three paths (scaled, terminal, unscaled)
            // the wizard follows.
            ValueTypeChooserVM firstVM = (ValueTypeChooserVM)this.SelectedOpenViewModel;
            if (firstVM.HaveChanges)
            {
                this.ClearFollowingPages();

                ValueTypes selectedValueType = firstVM.SelectedValueType;
                switch (selectedValueType)
                {
                    case ValueTypes.ScaledValue:
                        {
                            this.AddUserControl(new Dialogs.UnitWizard.UnitWizardPages.ScaledValueUnitSelectorV(), new Dialogs.UnitWizard.UnitWizardPages.ScaledValueUnitSelectorVM());
                        }
                        break;

                    case ValueTypes.TerminalValue:
                        {
                            TerminalValueTerminalSelectorVM innerVM = new Dialogs.UnitWizard.UnitWizardPages.TerminalValueTerminalSelectorVM(this._hasRequiredProductLevel);
                            // Only the terminal page reports invalid selections; the subscription
                            // is made before the page is added, so it exists as soon as the page
                            // is shown.
                            innerVM.InvalidSelection += TerminalVM_InvalidSelection;
                            this.AddUserControl(new Dialogs.UnitWizard.UnitWizardPages.TerminalValueTerminalSelectorV(), innerVM);
                            }
                            break;
                    case ValueTypes.UnScaledValue:
                        {
                            this.AddUserControl(new Dialogs.UnitWizard.UnitWizardPages.UnscaledValueUnitSelectorV(), new Dialogs.UnitWizard.UnitWizardPages.UnscaledValueUnitSelectorVM());
                        }
                        break;
                    default:
                        // An unknown value type adds no page but still clears the later ones, and
                        // the false result reaches createFollowingPage.
                        return false;
                }
            }

            return true;
        }
        #endregion

        #region overrides
        /// <summary>
        /// This method sets the View visibility of buttons and sets the SelectedOpenViewModel
        /// </summary>
        protected override void RefreshSelectedPoint()
        {
            // Goto moves the view to the menu's selected point first, so SelectedOpenViewModel
            // below already refers to the page now shown.
            this.Goto(this.MenueVM.SelectedPoint, this.duration);
            this.SelectedOpenViewModel.IsCurrentOpen = true;
            this.InformationIcoVisibility = this.SelectedOpenViewModel.HaveInformation;
            // Next needs both the page's own CanNext and a ready page; CanBack is false only on
            // page 0.
            this.CanNext = this.SelectedOpenViewModel.CanNext && this.SelectedOpenViewModel.IsReady;
            this.CanBack = this.MenueVM.SelectedPoint == 0 ? false : true;

            // Removing the handler before adding it keeps exactly one subscription, even though
            // this method runs on every visit to the page; removing a handler that is not attached
            // does nothing.
            this.SelectedOpenViewModel.PropertyChanged -= SelectedOpenViewModel_PropertyChanged;
            this.SelectedOpenViewModel.PropertyChanged += SelectedOpenViewModel_PropertyChanged;

            // A page that isn't ready locks the points after it; a ready page unlocks all points
            // when the next point is disabled.
            if (!this.SelectedOpenViewModel.IsReady)
            {
                this.MenueVM.DisableRange(this.MenueVM.SelectedPoint + 1, this.MenueVM.DataList.Count - this.MenueVM.SelectedPoint - 1);
            }

            else if (this.MenueVM.ListContent.Count > this.OpenViewModels.IndexOf(this.SelectedOpenViewModel) + 1 &&
                !this.MenueVM.ListContent[this.OpenViewModels.IndexOf(this.SelectedOpenViewModel) + 1].IsEnabled)
            {
                this.MenueVM.EnableAll();
            }

            // On the last point everything is enabled, overriding the lock above.
            if (this.MenueVM.SelectedPoint == this.MenueVM.DataList.Count - 1)
            {
                this.MenueVM.EnableAll();
            }

            this.InfoText = this.SelectedOpenViewModel.InformationText;
            // GetType is compared exactly, so Create appears only on these two page types and not
            // on types derived from them.
            this.CreateVisibility = ((object)this.SelectedOpenViewModel).GetType() == typeof(PrefixSelectorVM) || ((object)this.SelectedOpenViewModel).GetType() == typeof(ScaledValueUnitSelectorVM);

            // A page with neither changes nor a ready state is asked to rebuild its view.
            if (!this.SelectedOpenViewModel.HaveChanges && !this.SelectedOpenViewModel.IsReady)
            {
                this.SelectedOpenViewModel.RefreshCurrentView();
            }
        }
        #endregion
    }
}
