/*
 * Extends the serializable Y axis with a dependent X axis of its own. The public DependentXAxis
 * property has a concrete type that the XML serializer can write. Values that arrive through the
 * IScopeArrayAxis interface are first converted into new ScopeYAxisSerializable objects.
 */
using System;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications
{
    [Serializable()]
    public class ScopeArrayAxisSerializable : ScopeYAxisSerializable, IScopeArrayAxis
    {  
        private ScopeYAxisSerializable                          dependentXAxis;

        public ScopeArrayAxisSerializable()
        {
            dependentXAxis  = new ScopeYAxisSerializable();
        }

        public ScopeArrayAxisSerializable(IScopeArrayAxis iaxis)
            : base(iaxis)
        {
            ((IScopeArrayAxis)this).DependentXAxis =    iaxis.DependentXAxis;
        }

        /// <summary>
        /// Copies only the name, sort priority, caption, dependent X axis and style, so channels
        /// and markers stay as the empty lists from the base constructor. A null or empty caption
        /// falls back to the name: Name "Pos" with Caption "" gives Caption "Pos".
        /// </summary>
        public static ScopeArrayAxisSerializable CreateEmpty(IScopeArrayAxis iaxis)
        {
            ScopeArrayAxisSerializable  ysts = new ScopeArrayAxisSerializable();
            ysts.Name          = iaxis.Name;
            ysts.SortPriority  = iaxis.SortPriority;
            ysts.Caption       = (iaxis.Caption == null || iaxis.Caption.Length == 0)
                                ? iaxis.Name : iaxis.Caption;
            ((IScopeArrayAxis)ysts).DependentXAxis = iaxis.DependentXAxis;
            ((IScopeYAxis)ysts).Style         = iaxis.Style ;

            return ysts;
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
        /// <summary>
        /// Hidden from the serializer. The getter returns the stored object itself, while the
        /// setter stores a new ScopeYAxisSerializable built from the value.
        /// </summary>
        [XmlIgnore]
		IScopeYAxis IScopeArrayAxis.DependentXAxis 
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
	}
}
