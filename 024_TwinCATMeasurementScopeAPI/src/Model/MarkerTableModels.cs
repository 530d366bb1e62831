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
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using TwinCAT.Measurement.ControlBaseModels;
    using TwinCAT.Measurement.ProjectBase;

    /// <summary>
    /// The element chosen in a cell of a marker table: the container of the marker table that it
    /// edits and the elements it offers.
    /// </summary>
    public abstract class ElementSelectionVM : ModelBase
    {
        private MarkerTable_Container referencedMember;
        private ObservableCollection<ComboBoxElement> refElements;

        public MarkerTable_Container ReferencedMember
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

        private Color foregroundColor = Color.Black;

        /// <summary>The text colour of the selection's view (the host's theme).</summary>
        public Color ForegroundColor
        {
            get { return foregroundColor; }
            set
            {
                if (foregroundColor != value)
                {
                    foregroundColor = value;
                    RaisePropertyChanged(nameof(ForegroundColor));
                }
            }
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
        protected BaseMarkerTableVM(BaseMarkerControlStyle controlStyle)
        {
            ControlStyle = controlStyle;
        }

        /// <summary>The settings of the table.</summary>
        public BaseMarkerControlStyle ControlStyle { get; }

        public ObservableCollection<MarkerTable_RowVM> Rows { get; } = new ObservableCollection<MarkerTable_RowVM>();

        public ObservableCollection<ColumnConfig> Columns { get; } = new ObservableCollection<ColumnConfig>();

        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private bool isSelected;

        /// <summary>Whether the table is chosen in its host (a click selects it, Ctrl+click toggles).</summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        // The colours of the table's view, set by the host after its theme.
        public Color ForegroundColor { get => GetColor(Color.Black); set => SetColor(value); }
        public Color SelectedColor { get => GetColor(Color.LightBlue); set => SetColor(value); }
        public Color BackgroundColor { get => GetColor(Color.White); set => SetColor(value); }
        public Color DarkControlColor { get => GetColor(Color.Gainsboro); set => SetColor(value); }
        public Color LightControlColor { get => GetColor(Color.WhiteSmoke); set => SetColor(value); }
        public Color SplitterColor { get => GetColor(Color.LightGray); set => SetColor(value); }
        public Color BorderColor { get => GetColor(Color.Gray); set => SetColor(value); }

        private Color GetColor(Color initial, [CallerMemberName] string name = null)
        {
            return colors.TryGetValue(name, out Color color) ? color : initial;
        }

        private void SetColor(Color value, [CallerMemberName] string name = null)
        {
            if (!colors.TryGetValue(name, out Color old) || old != value)
            {
                colors[name] = value;
                RaisePropertyChanged(name);
            }
        }

        /// <summary>
        /// The table as text for the clipboard: a header row with the column titles, then the
        /// selected rows (all rows when <paramref name="selectedOnly"/> is false or none is
        /// selected); cells separated by tabs.
        /// </summary>
        public string GetClipboardString(bool selectedOnly)
        {
            var rows = Rows.Where(x => x.IsSelected || !selectedOnly).ToList();
            if (rows.Count == 0)
                rows = Rows.ToList();
            var text = new System.Text.StringBuilder("Marker");
            foreach (CC_ElementChooser column in Columns.OfType<CC_ElementChooser>())
                text.Append('\t').Append(Title(column.ElementSelector.ReferencedMember));
            text.Append("\r\n");
            foreach (MarkerTable_RowVM row in rows)
            {
                text.Append(Title(row.ElementSelector.ReferencedMember));
                foreach (CellValue cell in row.Values)
                    text.Append('\t').Append(cell.Value);
                text.Append("\r\n");
            }
            return text.ToString();
        }

        /// <summary>The title of a row or column: its element, or for a pair "second - first".</summary>
        public static string Title(MarkerTable_Container container)
        {
            return container is MarkerTable_PairContainer pair ? pair.SecondElement?.Name + " - " + pair.FirstElement?.Name
                : (container as MarkerTable_SingleContainer)?.UsedValue?.Name ?? string.Empty;
        }
    }

    /// <summary>
    /// The view model of a marker table: a row for each row of its settings (the markers and
    /// their differences when the markers stand in the rows, else the other elements), a column for
    /// each of the other kind, and in each cell the value of the marker (or the difference of the
    /// two markers) at the channel.
    /// </summary>
    public class MarkerTableVM : BaseMarkerTableVM
    {
        public MarkerTableVM(ScopeProjectBase project, MarkerControlStyle style)
            : base(style)
        {
            Project = project;
            var containers = style.SubMember.OfType<MarkerTable_Container>().OrderBy(x => x.SortPriority).ToList();
            var markerContainers = containers.Where(IsMarkerContainer).ToList();
            var others = containers.Where(x => !IsMarkerContainer(x)).ToList();
            var columnSelectors = (style.MarkerInRows ? others : markerContainers).Select(Selector).ToList();
            Columns.Add(new CC_MarkerSelector());
            foreach (var selector in columnSelectors)
            {
                Columns.Add(new CC_ElementChooser() { ElementSelector = selector });
            }
            foreach (var container in style.MarkerInRows ? markerContainers : others)
            {
                var row = new MarkerTable_RowVM() { ElementSelector = Selector(container) };
                foreach (var column in columnSelectors)
                {
                    var marker = style.MarkerInRows ? row.ElementSelector : column;
                    var element = style.MarkerInRows ? column : row.ElementSelector;
                    row.Values.Add(new CellValue(marker, element, CellText(marker.ReferencedMember, element.ReferencedMember)));
                }
                Rows.Add(row);
            }
        }

        public ScopeProjectBase Project { get; }

        private static bool IsMarkerContainer(MarkerTable_Container container)
        {
            return container is MarkerTable_PairContainer pair ? pair.Type == MarkerTable_ChooserType.Marker
                : (container as MarkerTable_SingleContainer)?.UsedValue is BaseMarker;
        }

        private static ElementSelectionVM Selector(MarkerTable_Container container)
        {
            return container is MarkerTable_PairContainer
                ? new TwoElementSelection_VM() { ReferencedMember = container }
                : (ElementSelectionVM)new OneElementSelection_VM() { ReferencedMember = container };
        }

        private static string CellText(MarkerTable_Container markerContainer, MarkerTable_Container elementContainer)
        {
            if (!((elementContainer as MarkerTable_SingleContainer)?.UsedValue is Channel channel))
                return string.Empty;
            if (markerContainer is MarkerTable_SingleContainer single && single.UsedValue is Marker marker && marker.ContainsChannelValue(channel))
                return Convert.ToString(marker.GetChannelValue(channel), System.Globalization.CultureInfo.InvariantCulture);
            if (markerContainer is MarkerTable_PairContainer pair && pair.FirstElement is Marker first && pair.SecondElement is Marker second
                && first.ContainsChannelValue(channel) && second.ContainsChannelValue(channel))
                return Convert.ToString(Convert.ToDouble(second.GetChannelValue(channel)) - Convert.ToDouble(first.GetChannelValue(channel)), System.Globalization.CultureInfo.InvariantCulture);
            return string.Empty;
        }
    }

    /// <summary>
    /// The entry "Position" of the drop-down of a marker table cell: the position of a marker
    /// rather than a member.
    /// </summary>
    public class PositionPlaceholder : ScopeMemberBase
    {
        public PositionPlaceholder()
        {
            Name = "Position";
            Guid = OneElementSelection_VM.PositionPlaceholderGuid;
        }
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
                List<BaseMarker> found = markers;
                markers.AddRange(container.SubMember.OfType<BaseMarker>().Where(x => !found.Contains(x)).ToList());
            }
        }

        /// <summary>
        /// The markers of the referenced member.
        /// </summary>
        internal IEnumerable<BaseMarker> GetAllReferencedMarkers()
        {
            var markers = new List<BaseMarker>();
            CollectAllReferencedMarkers(ref markers);
            return markers;
        }

        /// <summary>
        /// Starts filling the table anew: the rows that it holds go.
        /// </summary>
        public virtual void AutoFill()
        {
            RemoveMemberRange(SubMember.OfType<MarkerTable_Container>().ToArray());
        }

        private bool autoMarkerDiffs;

        /// <summary>
        /// Whether the table holds the difference of each two marker rows that follow each other.
        /// </summary>
        public bool AutoMarkerDiffs
        {
            get { return autoMarkerDiffs; }
            set
            {
                if (autoMarkerDiffs != value)
                {
                    Change(nameof(AutoMarkerDiffs), autoMarkerDiffs, value, v =>
                    {
                        autoMarkerDiffs = v;
                        RaisePropertyChanged(nameof(AutoMarkerDiffs), true);
                    });
                    if (value)
                    {
                        AutoFillMarkerDiffs();
                    }
                }
            }
        }

        /// <summary>
        /// The marker rows in the order of the table.
        /// </summary>
        private List<MarkerTable_SingleContainer> MarkerRows()
        {
            return SubMember.OfType<MarkerTable_SingleContainer>().Where(x => x.UsedValue is BaseMarker).OrderBy(x => x.SortPriority).ToList();
        }

        /// <summary>
        /// Adds a difference row for each two marker rows that follow each other and have none.
        /// </summary>
        internal void AutoFillMarkerDiffs()
        {
            var markers = MarkerRows().Select(x => x.UsedValue).ToList();
            for (int i = 1; i < markers.Count; i++)
            {
                if (!SubMember.OfType<MarkerTable_PairContainer>().Any(x => x.FirstElement == markers[i - 1] && x.SecondElement == markers[i]))
                {
                    AddMember(new MarkerTable_PairContainer() { FirstElement = markers[i - 1], SecondElement = markers[i], Type = MarkerTable_ChooserType.Marker });
                }
            }
        }

        /// <summary>
        /// Numbers the marker rows anew in their order, then adds the differences of the markers
        /// that now follow each other.
        /// </summary>
        internal void RefreshRowOrder()
        {
            var rows = MarkerRows();
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].SortPriority = i - 1000;
            }
            AutoFillMarkerDiffs();
        }

        /// <summary>
        /// Removes the rows that show the member, alone or as one end of a difference.
        /// </summary>
        internal void RemoveRemovedMember(MeasurementMemberBase member)
        {
            RemoveMemberRange(SubMember.OfType<MarkerTable_SingleContainer>().Where(x => x.UsedValue == member).ToArray());
            RemoveMemberRange(SubMember.OfType<MarkerTable_PairContainer>().Where(x => x.FirstElement == member || x.SecondElement == member).ToArray());
        }
    }
}
