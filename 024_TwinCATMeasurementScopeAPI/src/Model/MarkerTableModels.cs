namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Xml.Serialization;
    using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
    using System.Collections.Specialized;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// The element chosen in a cell of a marker table: the container of the marker table that it
    /// edits and the elements it offers.
    /// </summary>
    public abstract class ElementSelectionVM : ModelBase
    {
        private MeasurementMemberBase referencedMember;
        private ObservableCollection<ComboBoxElement> refElements;

        public MeasurementMemberBase ReferencedMember
        {
            get { return referencedMember; }
            set
            {
                if (referencedMember != value)
                {
                    referencedMember = value;
                    ReferencedMemberChanged();
                }
            }
        }

        internal virtual void ReferencedMemberChanged()
        {
            RaisePropertyChanged(nameof(ReferencedMember));
        }

        /// <summary>
        /// The elements to choose from, shared by the cells of a table.
        /// </summary>
        public ObservableCollection<ComboBoxElement> RefElements
        {
            get { return refElements; }
            set
            {
                if (refElements != value)
                {
                    BeforeRefElementsChanged();
                    refElements = value;
                    RefElementsChanged();
                }
            }
        }

        protected virtual void BeforeRefElementsChanged()
        {
            if (refElements != null)
            {
                refElements.CollectionChanged -= RefElements_CollectionChanged;
            }
        }

        protected virtual void RefElementsChanged()
        {
            if (refElements != null)
            {
                refElements.CollectionChanged += RefElements_CollectionChanged;
            }

            RaisePropertyChanged(nameof(RefElements));
        }

        protected virtual void RefElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(RefElements));
        }
    }

    /// <summary>
    /// An entry of the drop-down of a marker table cell: a member, shown by its title.
    /// </summary>
    public class ComboBoxElement : ModelBase
    {
        public ComboBoxElement(MeasurementMemberBase member)
        {
            Member = member;
        }

        public MeasurementMemberBase Member { get; }

        public override string ToString()
        {
            return Member?.Title ?? string.Empty;
        }
    }

    /// <summary>
    /// The view model of a marker table: its rows and columns.
    /// </summary>
    public abstract class BaseMarkerTableVM : ModelBase
    {
    }

    /// <summary>
    /// The element whose Guid changed in a marker table container, with the old and the new Guid.
    /// </summary>
    public class ElementGUIDEventArgs : EventArgs
    {
        public ElementGUIDEventArgs(Guid elementGuid)
        {
            ElementGuid = elementGuid;
        }

        public Guid ElementGuid { get; }

        /// <summary>
        /// The element found for the Guid; null when there is none.
        /// </summary>
        public MeasurementMemberBase Element { get; set; }
    }

    /// <summary>
    /// The settings of a marker table: the member (chart or axis group) whose markers it lists and
    /// whether the markers stand in its rows or its columns.
    /// </summary>
    public abstract class BaseMarkerControlStyle : ScopeMemberContainerBase
    {
        private MeasurementMemberBase referencedMember;
        private Guid referencedMemberGuid;
        private bool markerInRows = true;

        protected BaseMarkerControlStyle()
        {
        }

        protected BaseMarkerControlStyle(BaseMarkerControlStyle org)
            : base(org)
        {
            this.referencedMemberGuid = org.referencedMemberGuid;
            this.markerInRows = org.markerInRows;
        }

        [XmlIgnore]
        [Browsable(false)]
        public MeasurementMemberBase ReferencedMember
        {
            get { return referencedMember; }
            set
            {
                if (referencedMember != value)
                {
                    OnBeforeReferencedMemberChanged();
                    referencedMember = value;
                    OnReferencedMemberChanged();
                }
            }
        }

        /// <summary>
        /// The Guid of the referenced member, saved with the style and resolved after loading.
        /// </summary>
        [Browsable(false)]
        public Guid ReferencedMemberGuid
        {
            get { return referencedMemberGuid; }
            set
            {
                if (referencedMemberGuid != value)
                {
                    referencedMemberGuid = value;
                    RaisePropertyChanged(nameof(ReferencedMemberGuid), true);
                }
            }
        }

        [ResourceDisplayName("MarkerControlStyle.MarkerInRows")]
        [ResourceDescription("MarkerControlStyle.MarkerInRows")]
        public bool MarkerInRows
        {
            get { return markerInRows; }
            set
            {
                if (markerInRows != value)
                {
                    Change(nameof(MarkerInRows), markerInRows, value, v =>
                    {
                        markerInRows = v;
                        OnBindMarkerInRowsChanged();
                    });
                }
            }
        }

        protected virtual void OnBeforeReferencedMemberChanged()
        {
            RaisePropertyChanging(nameof(ReferencedMember));
        }

        protected virtual void OnReferencedMemberChanged()
        {
            RaisePropertyChanged(nameof(ReferencedMember));
        }

        protected virtual void OnBindMarkerInRowsChanged()
        {
            RaisePropertyChanged(nameof(MarkerInRows), true);
        }

        /// <summary>
        /// Collects the markers of the referenced member.
        /// </summary>
        protected virtual void CollectAllReferencedMarkers(ref List<BaseMarker> markers)
        {
            if (ReferencedMember is MeasurementMemberContainerBase container)
            {
                markers.AddRange(container.SubMember.OfType<BaseMarker>().Where(x => !markers.Contains(x)));
            }
        }

        /// <summary>
        /// Fills the table with the markers of the referenced member.
        /// </summary>
        public virtual void AutoFill()
        {
            var markers = new List<BaseMarker>();
            CollectAllReferencedMarkers(ref markers);
            foreach (var marker in markers.Where(x => !SubMember.OfType<MarkerTable_SingleContainer>().Any(y => y.UsedValue == x)))
            {
                AddMember(new MarkerTable_SingleContainer() { UsedValue = marker });
            }
        }
    }
}
