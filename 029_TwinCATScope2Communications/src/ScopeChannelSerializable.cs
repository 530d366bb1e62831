/*
 * Holds one scope channel's identity, acquisition, style and sort order as an XML-serializable
 * object. The parameterless constructor fills in working defaults. The copy constructor runs it
 * first and then overwrites the values from any IScopeChannel. Acquisition and style each have two
 * properties: a concrete-typed public one for the serializer, and an explicit interface one that
 * turns incoming interface values into serializable copies.
 */
using System;
using System.Xml.XPath;

using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications
{
    [Serializable()]
    public class ScopeChannelSerializable : ScopeSerializableBase, IScopeChannel
    { 
		private Guid													guid;
		private string													name;
		private int														identHandle;
		private ScopeChannelAcquisitionSerializable acquisition;
        private ScopeChannelStyleSerializable                       style;
        private int                                                 sortPriority;


        // set defaults for the new instance of the serialization class
        public ScopeChannelSerializable()
        {
            acquisition = new ScopeChannelAcquisitionSerializable();
            style       = new ScopeChannelStyleSerializable();
            // Each new instance gets a fresh GUID, so two default channels never share one.
            GUID        = Guid.NewGuid();
            name        = "Channel";
            // -1 is the default sort priority, the same as the axis classes here use.
            sortPriority = -1 ;
        }

        // copy the properties of the scope channel definition
        public ScopeChannelSerializable(IScopeChannel ichan)
            : this()
        {
			
            ((IScopeChannel)this).Acquisition  = ichan.Acquisition;
            // Because this() ran first, all members start at their defaults before the copy. The
            // GUID created there is replaced here by the source's GUID, so a copied channel keeps
            // its identity.
            GUID              = ichan.GUID;
            Name              = ichan.Name;
            ((IScopeChannel)this).Style        = ichan.Style;
            identHandle       = ichan.IdentHandle;
            this.SortPriority       = ichan.SortPriority;
        }

        public Guid GUID 
		{ 
			get
			{
                return this.guid;
			}
			set
			{
				this.guid = value;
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

        public int IdentHandle 
		{ 
			get
			{
                return this.identHandle;
			}
			set
			{
				this.identHandle = value;
			}
		}

        public ScopeChannelAcquisitionSerializable Acquisition	
        {	
			get
			{
                return this.acquisition;
			}
			set
			{
				this.acquisition = value;
			}
        }

        /// <summary>
        /// Hidden from the serializer. The getter hands back the stored object itself, while the
        /// setter stores a new ScopeChannelAcquisitionSerializable built from the value rather than
        /// the value.
        /// </summary>
        [XmlIgnore]
		IScopeChannelAcquisition IScopeChannel.Acquisition 
		{	
			get
			{
                return this.acquisition;
			}
			set
			{
                this.acquisition = new ScopeChannelAcquisitionSerializable(value);
			}
		}

        public ScopeChannelStyleSerializable Style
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
        /// <summary>
        /// Same split as Acquisition: reads return the stored style, and writes store a new
        /// ScopeChannelStyleSerializable made from the given style.
        /// </summary>
        [XmlIgnore]
        IScopeChannelStyle IScopeChannel.Style
        {
            get
            {
                return style;
            }
            set
            {
                style = new ScopeChannelStyleSerializable(value);
            }
        }

        public int SortPriority
        {
            get
            {
                return this.sortPriority;
            }
            set
            {
                this.sortPriority = value;
            }

        }


    }
}
