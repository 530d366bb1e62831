/*
 * Extends the serializable Y axis into an XY axis that owns a dependent X axis, its own list of XY
 * channels and an aspect-ratio string. Incoming interface values for the X axis and the channel
 * list are converted into serializable copies. It also overrides the base class's per-property XML
 * read and write methods so they skip the inherited Channels list. As a result, only XYChannels
 * carries channel data in this axis's XML.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections.Generic;


namespace TwinCAT.Scope2.Communications
{
    [Serializable()]
    public class ScopeXYAxisSerializable : ScopeYAxisSerializable, IScopeXYAxis
    {  
        private ScopeYAxisSerializable                  dependentXAxis;
        private List<ScopeXYChannelSerializable>        xYChannels;
        private string                                  aspectRatioScaling;


        public ScopeXYAxisSerializable()
        {
            dependentXAxis      = new ScopeYAxisSerializable();
            xYChannels          = new List<ScopeXYChannelSerializable>();
            // Defaults to the text "1:1". The string is stored as given and not parsed here.
            aspectRatioScaling  = "1:1" ;
        }

        /// <summary>
        /// base(iaxis) runs first and copies the name, caption, style, sort priority, channels,
        /// markers and marker control. The lines below then add the XY-specific members.
        /// </summary>
        public ScopeXYAxisSerializable(IScopeXYAxis iaxis) : base (iaxis)
        {
            ((IScopeXYAxis)this).DependentXAxis      = iaxis.DependentXAxis;
            ((IScopeXYAxis)this).XYChannels          = iaxis.XYChannels;
            AspectRatioScaling  = iaxis.AspectRatioScaling;
        }

        /// <summary>
        /// Copies the dependent X axis, name, caption, style and sort priority, and leaves
        /// XYChannels, Channels and markers empty. A null or empty caption becomes the name, e.g.
        /// Name "XY1" with Caption null gives Caption "XY1".
        /// </summary>
        public static ScopeXYAxisSerializable CreateEmpty(IScopeXYAxis iaxis)
        {
            ScopeXYAxisSerializable new_axis = new ScopeXYAxisSerializable();

            ((IScopeXYAxis)new_axis).DependentXAxis = iaxis.DependentXAxis;
            new_axis.Name           =  iaxis.Name;

            if (string.IsNullOrEmpty(iaxis.Caption))
                new_axis.Caption    = new_axis.Name;
            else
                new_axis.Caption    = iaxis.Caption;

            ((IScopeYAxis)new_axis).Style              = iaxis.Style;
            new_axis.SortPriority       =  iaxis.SortPriority;
            


            return new_axis;
        }

        protected internal override void ReadXmlProperty(XmlReader reader, PropertyInfo pInfo)
        {
            // Skipping Channels on read matches WriteProperty, which does not write it either, so
            // the inherited list stays as the constructor left it.
            if (pInfo.Name == "Channels")
                return;
            else
                base.ReadXmlProperty(reader, pInfo);
        }

        protected override void WriteProperty(string name, Type type, object val, XmlWriter writer)
        {
            if (name == "Channels")
                return;
            else
            {
                base.WriteProperty(name, type, val, writer);
            }
        }

        public ScopeYAxisSerializable DependentXAxis  
        {	
			get
			{
                return dependentXAxis;
			}
			set
			{
                dependentXAxis = value;
			}
        }
        [XmlIgnore]
		IScopeYAxis IScopeXYAxis.DependentXAxis 
		{	
			get
			{
                return dependentXAxis;
			}
			set
			{
                dependentXAxis = new ScopeYAxisSerializable(value);
			}
		}


        public List<ScopeXYChannelSerializable> XYChannels
        {
            get
            {
                return this.xYChannels;
            }
            set
            {
                this.xYChannels = value;
            }
        }

        [XmlIgnore]
        List<IScopeXYChannel> IScopeXYAxis.XYChannels
        {
            get
            {
                // ConvertAll builds a new list holding the same channel objects. Adding to or
                // removing from the returned list leaves the axis unchanged, but editing a channel
                // in it does change the axis.
                return xYChannels.ConvertAll<IScopeXYChannel>(scs => scs);
            }
            set
            {
                // Each incoming channel is copied into a new ScopeXYChannelSerializable. The value
                // must not be null, because calling ConvertAll on null throws a
                // NullReferenceException.
                xYChannels = value.ConvertAll<ScopeXYChannelSerializable>(isc =>  new ScopeXYChannelSerializable(isc));
            }
        }

        public string AspectRatioScaling  
        {	
			get
			{
                return aspectRatioScaling;
			}
			set
			{
                aspectRatioScaling = value;
			}
        }
    }
}
