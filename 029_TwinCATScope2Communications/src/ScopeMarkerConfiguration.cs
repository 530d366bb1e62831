/*
 * Defines the serializable forms of chart markers and of the marker control table.
 * ScopeMarkerSerializable describes one marker identified by a Guid. MarkerControlRowSerializable
 * refers to a marker and a channel by Guid and holds a list of DifMarkerSerializable entries, each
 * of which is only a marker Guid. MarkerControlStyleSerializable holds the rows and a list of
 * width values. Interface-typed list properties are XmlIgnore views that wrap incoming items in
 * new serializable objects, and the width values are read from XML by hand.
 */
namespace TwinCAT.Scope2.Communications
{
    using System.Collections.Generic;
    using System;
    using System.Drawing;
    using System.Xml.Serialization;
    using System.Reflection;
    using System.Windows.Forms.DataVisualization.Charting;
    
    [Serializable]
    public class ScopeMarkerSerializable : ScopeSerializableBase, IScopeMarker
    {
        /// <summary>
        /// Each default-constructed marker gets a fresh Guid from Guid.NewGuid, so two default
        /// markers get different identities. The other defaults describe a locked, vertical Plum
        /// marker, 3 wide, at position 0 with zero bandwidth.
        /// </summary>
        public ScopeMarkerSerializable()
        {
            this.Name = "Marker";
            this.Position = 0;
            this.Bandwidth = 0;
            this.Width = 3;
            this.ColorValue = System.Drawing.Color.Plum.ToArgb();
            this.Orientation = CursorAlignment.Vertical;
            this.Locked = true;
            this.GUID = Guid.NewGuid();
            this.ShowPosition = false;
            this.ValuePrecision = 0;
        }

        public ScopeMarkerSerializable(IScopeMarker marker)
        {
            this.Name = marker.Name;
            this.Position = marker.Position;
            this.Bandwidth = marker.Bandwidth;
            this.Width = marker.Width;
            this.ColorValue = marker.ColorValue;
            this.Orientation = marker.Orientation;
            this.Locked = marker.Locked;
            // The copy keeps the source Guid, so rows and DifMarker entries that refer to the
            // original marker by MarkerGUID also match the copy.
            this.GUID = marker.GUID;
            this.ShowPosition = marker.ShowPosition;
            this.ValuePrecision = marker.ValuePrecision;
        }

        private Guid guid;

        public Guid GUID
        {
            get { return this.guid; }
            set { this.guid = value; }
        }
        private string name;

        public string Name
        {
            get { return name; }
            set { this.name = value; }
        }

        private double position;

        public double Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        private double bandwidth;
        public double Bandwidth
        {
            get { return this.bandwidth; }
            set { this.bandwidth = value; }
        }

        private int width;
        public int Width
        {
            get { return this.width; }
            set { this.width = value; }
        }

        private int colorValue;
        public int ColorValue
        {
            get { return this.colorValue; }
            set { this.colorValue = value; }
        }

        private CursorAlignment orientation;
        public CursorAlignment Orientation
        {
            get { return this.orientation; }
            set { this.orientation = value; }
        }

        private bool locked;
        public bool Locked
        {
            get { return this.locked; }
            set { this.locked = value; }
        }

        private bool showPosition;
        public bool ShowPosition
        {
            get { return this.showPosition; }
            set { this.showPosition = value; }
        }

        private int valuePrecision;
        public int ValuePrecision
        {
            get { return this.valuePrecision; }
            set { this.valuePrecision = value; }
        }
    }

    [Serializable]
    public class MarkerControlStyleSerializable : ScopeSerializableBase, IMarkerControlStyle
    {
        public MarkerControlStyleSerializable()
        {
            this.WidthValues = new List<double>();
            this.CreatedRows = new List<MarkerControlRowSerializable>();
        }

        /// <summary>
        /// A null controlStyle leaves the empty lists created by this(). Otherwise WidthValues
        /// takes the list object the source returns, without copying it here. The rows go through
        /// the interface setter, which wraps each row in a new MarkerControlRowSerializable.
        /// </summary>
        public MarkerControlStyleSerializable(IMarkerControlStyle controlStyle)
            :this()
        {
            if (controlStyle != null)
            {
                this.WidthValues = controlStyle.WidthValues;
                ((IMarkerControlStyle)this).CreatedRows = controlStyle.CreatedRows;
            }
        }

        private List<double> widthValues;
        public List<double> WidthValues
        {
            get { return widthValues; }
            set { this.widthValues = value; }
        }
        private List<MarkerControlRowSerializable> createdRows;
        public List<MarkerControlRowSerializable> CreatedRows
        {
            get { return this.createdRows; }
            set { this.createdRows = value; }
        }
        [XmlIgnore]
        List<IMarkerControlRow> IMarkerControlStyle.CreatedRows
        {
            get 
            { 
                // Returns a new list of the same row objects, so adding to it does not add rows to
                // this style.
                return this.createdRows.ConvertAll<IMarkerControlRow>((MarkerControlRowSerializable msrs) => 
                { return msrs;});
            }
            set 
            {
                this.createdRows = value.ConvertAll<MarkerControlRowSerializable>((IMarkerControlRow imcsr) => 
                { return new MarkerControlRowSerializable(imcsr); });
            }
        }

        protected internal override void ReadXmlProperty(System.Xml.XmlReader reader, System.Reflection.PropertyInfo pInfo)
        {
            if (reader.Name.ToLower().Equals("widthvalues"))
            {
                while (reader.Read())
                {
                    while (reader.NodeType == System.Xml.XmlNodeType.EndElement)
                    {
                        if (reader.Name.ToLower().Equals("widthvalues"))
                        {
                            // Moves past the closing tag so the caller continues at the node after
                            // WidthValues.
                            reader.Read();
                            return;
                        }
                        else
                        {
                            reader.Read();
                        }
                    }
                    if ((reader.NodeType == System.Xml.XmlNodeType.Element) && (!reader.IsEmptyElement) && (reader.Name == "Double"))
                    {
                        reader.Read();
                        this.WidthValues.Add(Convert.ToDouble(reader.Value));
                    }
                }
            }
            else
            {
                base.ReadXmlProperty(reader, pInfo);
            }
        }

    }

    [Serializable]
    public class MarkerControlRowSerializable : ScopeSerializableBase, IMarkerControlRow
    {
        /// <summary>
        /// By default the row points at no marker and no channel (Guid.Empty), uses the main axis
        /// and has an empty DifMarker list.
        /// </summary>
        public MarkerControlRowSerializable()
        {
            this.ChoosenAxis = ChartAxis.MainAxis;
            this.SelChannelGuid = Guid.Empty;
            this.MarkerGUID = Guid.Empty;
            this.DifMarkerCollection = new List<DifMarkerSerializable>();
        }

        /// <summary>
        /// Chains to this() and then copies the axis and both Guids. The DifMarker list goes
        /// through the interface setter, so each entry becomes a new DifMarkerSerializable.
        /// </summary>
        public MarkerControlRowSerializable(IMarkerControlRow markerControlRow)
            :this()
        {
            this.ChoosenAxis = markerControlRow.ChoosenAxis;
            this.SelChannelGuid = markerControlRow.SelChannelGuid;
            this.MarkerGUID = markerControlRow.MarkerGUID;
            ((IMarkerControlRow)this).DifMarkerCollection = markerControlRow.DifMarkerCollection;
        }

        private ChartAxis choosenAxis;
        public ChartAxis ChoosenAxis
        {
            get { return this.choosenAxis; }
            set { this.choosenAxis = value; }
        }
        private Guid selChannelGuid;
        public Guid SelChannelGuid
        {
            get { return this.selChannelGuid; }
            set { this.selChannelGuid = value; }
        }
        private Guid markerGUID;
        public Guid MarkerGUID
        {
            get { return this.markerGUID; }
            set { this.markerGUID = value; }
        }
        private List<DifMarkerSerializable> difMarkerCollection;
        public List<DifMarkerSerializable> DifMarkerCollection
        {
            get { return this.difMarkerCollection; }
            set { this.difMarkerCollection = value; }
        }
        [XmlIgnore]
        List<IDifMarker> IMarkerControlRow.DifMarkerCollection
        {
            get 
            {
                return this.difMarkerCollection.ConvertAll<IDifMarker>((DifMarkerSerializable dms) =>
                { return dms; });
            }
            set
            {
                // Replaces the stored list with new DifMarkerSerializable copies of the given
                // entries.
                this.difMarkerCollection = value.ConvertAll<DifMarkerSerializable>((IDifMarker idm) =>
                { return new DifMarkerSerializable(idm); });
            }
        }

    }

    [Serializable]
    public class DifMarkerSerializable : ScopeSerializableBase, IDifMarker
    {
        public DifMarkerSerializable()
        {
            this.MarkerGUID = Guid.Empty;
        }
        public DifMarkerSerializable(IDifMarker difMarker)
        {
            this.MarkerGUID = difMarker.MarkerGUID;
        }

        private Guid markerGUID;
        public Guid MarkerGUID
        {
            get { return this.markerGUID; }
            set { this.markerGUID = value; }
        }
    }
}
