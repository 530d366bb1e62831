/*
 * Represents a scope X axis for XML serialization, holding its style, sort priority and inversion
 * flag. The copy constructor takes any IScopeXAxis and stores its style as a serializable copy
 * through the explicit interface property.
 */
using System;
using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications
{
    [Serializable()]
    public class ScopeXAxisSerializable : ScopeSerializableBase, IScopeXAxis 
    { 
		private ScopeXAxisStyleSerializable	style;
        private int                         sortPriority;
        private bool                        invert;

        public ScopeXAxisSerializable()
        {
            style = new ScopeXAxisStyleSerializable();
            sortPriority = -1;
            invert = false;
        }

        /// <summary>
        /// Does not chain to this(). All three members are set from iaxis here, so none of them
        /// keeps a default.
        /// </summary>
        public ScopeXAxisSerializable(IScopeXAxis iaxis)
        {
            ((IScopeXAxis)this).Style = iaxis.Style;
            SortPriority = iaxis.SortPriority;
            Invert = iaxis.Invert;
        }

        public ScopeXAxisStyleSerializable Style 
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
        /// The getter returns the stored style, while the setter stores a new
        /// ScopeXAxisStyleSerializable built from the value, so the serializer sees the concrete
        /// type.
        /// </summary>
        [XmlIgnore]
		IScopeXAxisStyle IScopeXAxis.Style 
		{	
			get
			{
                return style;
			}
			set
			{
                style = new ScopeXAxisStyleSerializable(value);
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

        public bool Invert
        {
            get
            {
                return invert;
            }
            set
            {
                invert = value;
            }
        }
    }
}
