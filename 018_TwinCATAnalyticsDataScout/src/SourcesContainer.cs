/*
 * Holds a measurement's data sources, exposes them read-only and creates them on demand. GetSource
 * reads the first selected time range of a historical target's first record, reuses a source whose
 * target matches with records ignored, and otherwise builds one through SourceFactory with a
 * colour not yet in use. Sources are reported as sub-members to the base container, and copies
 * clone every source through _SetCopy.
 */
namespace TwinCAT.Analytics.DataScout
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;
    using System.Linq;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API;
    using TwinCAT.Measurement.Scope.API.Helper;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Communications.TargetDefinitions;

    public class SourcesContainer : MeasurementMemberContainerBase
    {
        /// <summary>
        /// Backing list that this class fills; outside code sees it only through _readOnlySources.
        /// </summary>
        private ObservableCollection<Source> _sources;
        private ColorCollection _colors;

        public SourcesContainer()
        {
            CreateCollections();
        }

        /// <summary>
        /// The collections are created in _SetCopy, which the base constructor calls before this
        /// body runs.
        /// </summary>
        public SourcesContainer(SourcesContainer org) : base(org)
        {
        }

        /// <summary>
        /// Builds the read-only view over _sources, so sources added later show up in Sources
        /// without rebuilding the view.
        /// </summary>
        private void CreateCollections()
        {
            _sources = new ObservableCollection<Source>();
            _readOnlySources = new ReadOnlyObservableCollection<Source>(_sources);
            _colors = new ColorCollection();
        }

        private ReadOnlyObservableCollection<Source> _readOnlySources;

        public ReadOnlyObservableCollection<Source> Sources
        {
            get
            {
                return _readOnlySources;
            }
        }

        /// <summary>
        /// Returns false with a null source when the target has no usable time range or the factory
        /// cannot build a source; otherwise returns true, and the times are file times taken from
        /// FindTimeRange.
        /// </summary>
        public bool GetSource(TargetDefinition_InputSource target, out Source source, out long startTime, out long endTime)
        {
            if (FindTimeRange(target, out startTime, out endTime))
            {
                // Records are ignored when matching, so the same input with a different time
                // selection reuses the existing source.
                source = _sources.FirstOrDefault(x => x.TargetInfo.Compare(target, TargetDefinitionContentSettings.IgnoreRecords));
                if (source == null)
                {
                    Color color = GetFreeSourceColor();
                    source = SourceFactory.CreateSource(target);
                    if (source != null)
                    {
                        source.SourceColor = color;
                        _sources.Add(source);
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            source = null;
            return false;
        }

        private bool FindTimeRange(TargetDefinition_InputSource target, out long startTime, out long endTime)
        {
            if (target != null)
            {
                // Only historical targets carry records; any other type, or a missing record or
                // selection, gives 0 for both times and false.
                TargetDefinition_InputSourceHistorical id = target as TargetDefinition_InputSourceHistorical;
                if (id != null)
                {
                    RecordTimeRange rtr = id.Records.FirstOrDefault();
                    if (rtr != null)
                    {
                        TargetBrowser.Definition.TimeRange trange = rtr.Selections.FirstOrDefault();
                        if (trange != null)
                        {
                            // ToFileTime converts to UTC and counts 100-nanosecond intervals since
                            // 1601.
                            endTime = trange.EndTime.ToFileTime();
                            startTime = trange.StartTime.ToFileTime();

                            return true;
                        }
                    }
                }
            }
            startTime = 0;
            endTime = 0;

            return false;
        }

        private Color GetFreeSourceColor()
        {
            IEnumerable<Color> colorsInUse = Sources.Select(x => x.SourceColor);
            Color color;
            int tries = 0;
            // Draws palette colours until one has an HSP value of at least 40 and no other source
            // uses it; on the 301st draw it takes Green instead, so the loop ends even when no
            // suitable colour is left.
            do
            {
                color = _colors.ChannelColors.GetColor();
                if (tries == 300)
                {
                    color = Color.Green;
                    break;
                }
                tries++;
            } while (color.GetHSPValue() < 40 || colorsInUse.Contains(color));
            return color;
        }

        protected override IEnumerable<MeasurementMemberBase> GetAdditionalSubMember()
        {
            // Appending the sources makes the base container treat them as child members.
            var useMembers = new List<MeasurementMemberBase>(base.GetAdditionalSubMember());
            useMembers.AddRange(Sources);
            return useMembers;
        }

        public override void AddMember(MeasurementMemberBase add)
        {
            Source source = add as Source;
            if (source != null)
            {
                _sources.Add(source);
                return;
            }
            // Any member that is not a Source is rejected with an exception rather than ignored.
            throw new WrongChildTypeException(this, add);
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            // The copy constructor's base call reaches this point before any constructor body
            // runs, so the collections may not exist yet.
            if (_sources == null)
                CreateCollections();
            SourcesContainer sourcesContainer = org as SourcesContainer;
            if (sourcesContainer != null)
            {
                foreach (Source s in sourcesContainer.Sources)
                {
                    // Clones are added rather than the original's Source instances.
                    _sources.Add(s.Clone() as Source);
                }
            }
        }
    }
}
