/*
 * Edits the CSV export options of a scope project. The constructor builds the child view models
 * and the marker-table list, then assigns Project, which fills that list, before Properties, which
 * selects entries in it. Reading Properties writes every current UI value back into the same
 * CSVProperties object and returns it, while the private setter pushes an object's values into the
 * UI. The marker-table list always starts with a fixed "none" entry and an "all" entry, followed
 * by one entry per marker table in the project.
 */
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Extensibility.Interop;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public partial class CSVOptionsSelectorVM : UserControlViewModelBase
    {
        public CSVOptionsSelectorVM(CSVProperties Properties, Model.ScopeProject Project, bool ShowInterpolation)
            : base(Resource.CSVOptionsSelectorVM_CSVOptionsSelectorVM_Options)
        {
            this.functionality = 16;
            // The child view models must exist before Project and Properties are assigned, because
            // both setters write into them.
            MarkerTablesVM = new ListScrollControlVM();
            TimestampVM = new CSVTimestampVM(Properties.TimelineMode);
            InterpolationVM = new CSVInterpolationVM(Properties.Interpolation);

            IsReady = true;
            CanNext = true;

            // Project has to be assigned first: UpdateProperties indexes DataList[0] and
            // DataList[1], which only exist after InitMarkerTableList has run.
            this.Project = Project;
            this.ShowInterpolation = ShowInterpolation;
            this.Properties = Properties;
        }

        #region Private Fields
        private Model.ScopeProject _Project;
        private CSVProperties _properties;
        private CSVTimestampVM _TimestampVM;
        private CSVInterpolationVM _InterpolationVM;
        private bool _ShowInterpolation;
        private bool sortChannels;
        private bool containEOF;
        private bool _IncludeTriggerInfos;
        private bool _FullTimeStamp;
        private bool scaleValues;
        private bool _MTOnlyIncludedChannels;
        private bool _MTOnlyIncludedMarker;
        #endregion

        #region Project and Marker Table Handling
        private Model.ScopeProject Project
        {
            get
            {
                return _Project;
            }

            set
            {
                // The list is rebuilt only for a different project instance; assigning the same
                // project again keeps the current entries.
                if (value != _Project)
                {
                    _Project = value;
                    InitMarkerTableList();
                }
            }
        }

        /// <summary>
        /// Entry positions are fixed: index 0 is the "none" entry and index 1 the "all" entry, and
        /// UpdateProperties relies on exactly these indices.
        /// </summary>
        private void InitMarkerTableList()
        {
            MarkerTablesVM.DataList.Clear();
            MarkerTablesVM.DataList.Add(new NoMarkerTableScrollData());
            MarkerTablesVM.DataList.Add(new AllMarkerTableScrollData());

            foreach (var table in GetTables(Project))
            {
                MarkerTablesVM.DataList.Add(new MarkerTableScrollData(table));
            }
        }

        /// <summary>
        /// Searches only two levels deep: marker containers directly under the project, then marker
        /// styles directly under each container, yielded lazily in that order.
        /// </summary>
        private IEnumerable<Model.MarkerControlStyle> GetTables(Model.ScopeProject Project)
        {
            foreach (Model.MarkerContainer container in Project.SubMember.OfType<Model.MarkerContainer>())
            {
                foreach (Model.MarkerControlStyle table in container.SubMember.OfType<Model.MarkerControlStyle>())
                {
                    yield return table;
                }
            }
        }
        #endregion

        #region Properties
        public CSVProperties Properties
        {
            // Reading has a side effect: UpdateConfig first copies the current UI state into the
            // stored object, which is then returned itself rather than as a copy.
            get
            {
                UpdateConfig();
                return _properties;
            }

            private set
            {
                if (value != _properties)
                {
                    // Assigning the same reference again is ignored, so the UI is loaded from a
                    // given object only once.
                    UpdateProperties(value);
                    _properties = value;
                }
            }
        }

        /// <summary>
        /// Mutates the stored object in place and does nothing when none is stored. MarkerTables is
        /// replaced with a new list on every call, so names never accumulate across reads.
        /// Selection precedence: an empty selection or any selection that contains the "none" entry
        /// gives None, even if tables are also selected; otherwise a selection that contains "all"
        /// gives All; otherwise the names of the selected tables give Selected. For example, {all,
        /// table A} yields All with an empty name list, and {none, all} yields None.
        /// </summary>
        private void UpdateConfig()
        {
            if (_properties != null)
            {
                _properties.TimelineMode = TimestampVM.Value;
                _properties.Interpolation = InterpolationVM.Value;
                _properties.SortChannels = SortChannels;
                _properties.ContainEOF = ContainEOF;
                _properties.IncludeTriggerInfos = IncludeTriggerInfos;
                _properties.FullTimeStamp = FullTimeStamp;

                _properties.MarkerTables = new List<string>();

                _properties.ScaleValues = ScaledValues;

                _properties.MarkerTableOnlyIncludedMarker = MTOnlyIncludedMarker;
                _properties.MarkerTableOnlyIncludedChannels = MTOnlyIncludedChannels;
                if (MarkerTablesVM.SelectedItems.Any(x => x is NoMarkerTableScrollData) ||
                   !MarkerTablesVM.SelectedItems.Any())
                {
                    _properties.IncludeMarkerTables = GroupSelect.None;
                }
                else if (MarkerTablesVM.SelectedItems.Any(x => x is AllMarkerTableScrollData))
                {
                    _properties.IncludeMarkerTables = GroupSelect.All;
                }
                else
                {
                    foreach (MarkerTableScrollData scrollData in MarkerTablesVM.SelectedItems.OfType<MarkerTableScrollData>())
                    {
                        _properties.MarkerTables.Add(scrollData.Data.Name);
                    }
                    _properties.IncludeMarkerTables = GroupSelect.Selected;
                }
            }
        }

        /// <summary>
        /// Loads an object's values into the UI, the reverse of UpdateConfig. For Selected, only
        /// names that match a table currently in the list are selected; if the name list is empty
        /// or nothing matches, the selection falls back to the "none" entry. For example, names [A,
        /// X] with project tables A and B select only A.
        /// </summary>
        private void UpdateProperties(CSVProperties properties)
        {
            if (properties != null)
            {
                TimestampVM.Value = properties.TimelineMode;
                InterpolationVM.Value = properties.Interpolation;
                SortChannels = properties.SortChannels;
                ContainEOF = properties.ContainEOF;
                IncludeTriggerInfos = properties.IncludeTriggerInfos;
                FullTimeStamp = properties.FullTimeStamp;
                ScaledValues = properties.ScaleValues;
                MTOnlyIncludedChannels = properties.MarkerTableOnlyIncludedChannels;
                MTOnlyIncludedMarker = properties.MarkerTableOnlyIncludedMarker;
                switch (properties.IncludeMarkerTables)
                {
                    case GroupSelect.None:
                        MarkerTablesVM.SelectedItem = MarkerTablesVM.DataList[0];
                        break;

                    case GroupSelect.All:
                        MarkerTablesVM.SelectedItem = MarkerTablesVM.DataList[1];
                        break;

                    case GroupSelect.Selected:
                        if (properties.MarkerTables.Count == 0)
                        {
                            MarkerTablesVM.SelectedItem = MarkerTablesVM.DataList[0];
                        }
                        else
                        {
                            // The matches are gathered into a collection first, so the whole
                            // selection is assigned in a single step.
                            IScrollDataCollection tables = CollectionInitializer.CreateScrollDataCollection();
                            foreach (MarkerTableScrollData scrollData in MarkerTablesVM.DataList.OfType<MarkerTableScrollData>())
                            {
                                if (properties.MarkerTables.Contains(scrollData.Data.Name))
                                {
                                    tables.Add(scrollData);
                                }
                            }
                            if (tables.Count > 0)
                            {
                                MarkerTablesVM.SelectedItems = tables;
                            }
                            else
                            {
                                MarkerTablesVM.SelectedItem = MarkerTablesVM.DataList[0];
                            }
                        }
                        break;
                }
            }
        }

        #region TimestampVM
        public CSVTimestampVM TimestampVM
        {
            get { return _TimestampVM; }
            set
            {
                if (_TimestampVM != value)
                {
                    _TimestampVM = value;
                    OnTimestampVMChanged();
                }
            }
        }

        private void OnTimestampVMChanged()
        {
            RaisePropertyChanged("TimestampVM");
        }
        #endregion

        #region InterpolationVM
        public CSVInterpolationVM InterpolationVM
        {
            get { return _InterpolationVM; }
            set
            {
                if (_InterpolationVM != value)
                {
                    _InterpolationVM = value;
                    OnInterpolationVMChanged();
                }
            }
        }

        private void OnInterpolationVMChanged()
        {
            RaisePropertyChanged("InterpolationVM");
        }
        #endregion

        #region ShowInterpolation
        /// <summary>
        /// This flag is not written into CSVProperties by UpdateConfig; it only controls what the
        /// view model exposes.
        /// </summary>
        public bool ShowInterpolation
        {
            get { return _ShowInterpolation; }
            set
            {
                if (_ShowInterpolation != value)
                {
                    _ShowInterpolation = value;
                    OnShowInterpolationChanged();
                }
            }
        }

        private void OnShowInterpolationChanged()
        {
            RaisePropertyChanged("ShowInterpolation");
        }
        #endregion

        public bool SortChannels
        {
            get
            {
                return sortChannels;
            }
            set
            {
                if (sortChannels != value)
                {
                    sortChannels = value;
                    RaisePropertyChanged("SortChannels");
                }
            }
        }

        public bool ContainEOF
        {
            get
            {
                return containEOF;
            }
            set
            {
                if (containEOF != value)
                {
                    containEOF = value;
                    RaisePropertyChanged("ContainEOF");
                }
            }
        }

        public bool IncludeTriggerInfos
        {
            get { return _IncludeTriggerInfos; }
            set
            {
                if (_IncludeTriggerInfos != value)
                {
                    _IncludeTriggerInfos = value;
                    RaisePropertyChanged("IncludeTriggerInfos");
                }
            }
        }

        public bool FullTimeStamp
        {
            get { return _FullTimeStamp; }
            set
            {
                if (_FullTimeStamp != value)
                {
                    _FullTimeStamp = value;
                    RaisePropertyChanged("FullTimeStamp");
                }
            }
        }

        private ListScrollControlVM _MarkerTablesVM;
        
        public ListScrollControlVM MarkerTablesVM
        {
            get
            {
                return _MarkerTablesVM;
            }
            set
            {
                if (value != _MarkerTablesVM)
                {
                    _MarkerTablesVM = value;
                    RaisePropertyChanged("MarkerTablesVM");
                }
            }
        }

        /// <summary>
        /// The UI property is named ScaledValues, but it maps to CSVProperties.ScaleValues in both
        /// directions.
        /// </summary>
        public bool ScaledValues
        {
            get
            {
                return scaleValues;
            }
            set
            {
                if (scaleValues != value)
                {
                    scaleValues = value;
                    RaisePropertyChanged("ScaledValues");
                }
            }
        }

        /// <summary>
        /// This value is copied to and from MarkerTableOnlyIncludedChannels.
        /// </summary>
        public bool MTOnlyIncludedChannels
        {
            get { return _MTOnlyIncludedChannels; }
            set
            {
                if (_MTOnlyIncludedChannels != value)
                {
                    _MTOnlyIncludedChannels = value;
                    RaisePropertyChanged("MTOnlyIncludedChannels");
                }
            }
        }

        /// <summary>
        /// This value is copied to and from MarkerTableOnlyIncludedMarker.
        /// </summary>
        public bool MTOnlyIncludedMarker
        {
            get { return _MTOnlyIncludedMarker; }
            set
            {
                if (_MTOnlyIncludedMarker != value)
                {
                    _MTOnlyIncludedMarker = value;
                    RaisePropertyChanged("MTOnlyIncludedMarker");
                }
            }
        }
        #endregion

        /// <summary>
        /// There is nothing to save, because the options are written into the CSVProperties object
        /// whenever Properties is read.
        /// </summary>
        protected override void SaveCurrentState()
        {
        }
    }
}
