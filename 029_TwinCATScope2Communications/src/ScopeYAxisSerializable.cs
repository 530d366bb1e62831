/*
 * Models a scope Y axis for XML serialization: name and caption, style, channels, markers,
 * marker-control style and sort priority. Each interface-typed member has two properties: a
 * concrete-typed public one that the serializer writes, and an XmlIgnore interface one whose
 * setter converts incoming values into serializable copies, element by element for lists. The copy
 * constructor takes everything from an IScopeYAxis. CreateEmpty keeps only the name, caption,
 * style and sort priority. The array axis and XY axis classes derive from this type.
 */
using System;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    [Serializable()]
    public class ScopeYAxisSerializable : ScopeSerializableBase, IScopeYAxis
    {  
        private string                                  caption;
        private string                                  name;
		private ScopeYAxisStyleSerializable				style;
        private List<ScopeChannelSerializable>       channels;
        /// <summary>
        /// The initializer runs before either constructor body, so markers is non-null even in the
        /// copy constructor until Markers replaces it.
        /// </summary>
        private List<ScopeMarkerSerializable>        markers =new List<ScopeMarkerSerializable>();
        private MarkerControlStyleSerializable          markerControl;

        private int         sortPriority;
        
        public ScopeYAxisSerializable()
        {
            channels           = new List<ScopeChannelSerializable>();
            name               = "Axis";
            markers            = new List<ScopeMarkerSerializable>();
            style              = new ScopeYAxisStyleSerializable();
            // The next line goes through MarkerControlStyle, whose setter copies the fresh default
            // into another MarkerControlStyleSerializable before storing it.
            sortPriority       = -1;
            ((IScopeYAxis)this).MarkerControlStyle = new MarkerControlStyleSerializable();
        }

        /// <summary>
        /// Does not chain to this(); every member is filled from iaxis. Channels, style, markers
        /// and the marker control go through the interface setters, so each is stored as a new
        /// serializable copy.
        /// </summary>
        public ScopeYAxisSerializable(IScopeYAxis iaxis)
        {
            ((IScopeYAxis)this).Channels           = iaxis.Channels;
            this.Name = iaxis.Name;
            
            // A null or empty caption falls back to the name: Name "Y1" with Caption null gives
            // Caption "Y1".
            if (iaxis.Caption == null || iaxis.Caption.Length == 0)
                this.Caption = this.Name;
            else
                this.Caption       =  iaxis.Caption;
            ((IScopeYAxis)this).Style              = iaxis.Style ;
            SortPriority       =  iaxis.SortPriority;
            ((IScopeYAxis)this).Markers          = iaxis.Markers;
            ((IScopeYAxis)this).MarkerControlStyle     = iaxis.MarkerControlStyle;
            
        }

        /// <summary>
        /// Builds an axis with the source's name, sort priority, caption and style. Channels and
        /// markers are empty and the marker control is the default, all from the parameterless
        /// constructor.
        /// </summary>
        public static ScopeYAxisSerializable CreateEmpty(IScopeYAxis iaxis)
        {
            ScopeYAxisSerializable  ysts = new ScopeYAxisSerializable();
            ysts.Name          = iaxis.Name;
            ysts.SortPriority  = iaxis.SortPriority;
            ysts.Caption       = (iaxis.Caption == null || iaxis.Caption.Length == 0)
                                ? iaxis.Name : iaxis.Caption;
            ((IScopeYAxis)ysts).Style             = iaxis.Style ;

            return ysts;
        }

        public string Caption
        {
            get
            {
                return this.caption;
            }
            set
            {
                this.caption = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public ScopeYAxisStyleSerializable Style
        {	
			get
			{
                return style;
			}
			set
			{
				style = value;
			}
        }
        [XmlIgnore]
		IScopeYAxisStyle IScopeYAxis.Style 
		{	
			get
			{
                return style;
			}
			set
			{
                style = new ScopeYAxisStyleSerializable(value);
			}
		}


        public List<ScopeChannelSerializable> Channels
        {
            get
            {
                return channels;
            }
            set
            {
                channels = value;
            }
        }
        [XmlIgnore]
        List<IScopeChannel> IScopeYAxis.Channels
        {
            get
            {
                // Returns a new list over the same channel objects. Adding to or removing from it
                // leaves the axis untouched, while editing an element changes the axis.
                return channels.ConvertAll<IScopeChannel>(scs => scs);
            }
            set
            {
                // Copies each channel into a new ScopeChannelSerializable. The value must not be
                // null, because ConvertAll is called on it.
                channels = value.ConvertAll<ScopeChannelSerializable>(isc =>  new ScopeChannelSerializable(isc));
            }
        }

        public List<ScopeMarkerSerializable> Markers
        {
			get
			{
                return this.markers;
			}
			set
			{
				this.markers = value;
			}
		}

        [XmlIgnore]
        List<IScopeMarker> IScopeYAxis.Markers
        {
            get
            {
                // Same as Channels: a new list over the same marker objects.
                return markers.ConvertAll<IScopeMarker>(sms => sms);
            }
            set
            {
                markers = value.ConvertAll<ScopeMarkerSerializable>(ism =>  new ScopeMarkerSerializable(ism));
            }
        }

        public MarkerControlStyleSerializable MarkerControl
        {
            get
            {
                return markerControl ;
            }
            set
            {
                markerControl = value;
            }
        }
        /// <summary>
        /// Unlike the other interface members this one is public. It is the XmlIgnore counterpart
        /// of MarkerControl, and setting it stores a copy rather than the given object.
        /// </summary>
        [XmlIgnore]
        public IMarkerControlStyle MarkerControlStyle
        {
            get
            {
                return MarkerControl ;
            }
            set
            {
                MarkerControl = new MarkerControlStyleSerializable(value) ;
            }
        }


        public int SortPriority  
        {	
			get
			{
                return sortPriority;
			}
			set
			{
                sortPriority = value;
			}
		}
	}
}
