/*
 * Holds a list of ProgramDiagnosticDataType values, serialized by DataContract under the named
 * list element with each entry as a named item element. Arrays convert in implicitly and out
 * explicitly. Clone returns a same-sized collection filled with the result of TypeUtils.Clone on
 * each entry, in the original order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
   
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name = "ListOfProgramDiagnosticDataType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ProgramDiagnosticDataType")]
    public class ProgramDiagnosticDataTypeCollection : List<NormeTra.UaBase.ProgramDiagnosticDataType>, ICloneable
    {
        #region Constructors
        public ProgramDiagnosticDataTypeCollection() {}
        
        public ProgramDiagnosticDataTypeCollection(int capacity) : base(capacity) {}
        
        public ProgramDiagnosticDataTypeCollection(IEnumerable<NormeTra.UaBase.ProgramDiagnosticDataType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// A null array maps to an empty collection, never to null, so a null source is read as "no
        /// entries".
        /// </summary>
        public static implicit operator ProgramDiagnosticDataTypeCollection(NormeTra.UaBase.ProgramDiagnosticDataType[] values)
        {
            if (values != null)
            {
                return new ProgramDiagnosticDataTypeCollection(values);
            }

            return new ProgramDiagnosticDataTypeCollection();
        }

        /// <summary>
        /// A null collection maps back to null rather than an empty array, so the two conversions
        /// do not round-trip for null.
        /// </summary>
        public static explicit operator NormeTra.UaBase.ProgramDiagnosticDataType[](ProgramDiagnosticDataTypeCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }
        #endregion

        #region ICloneable Members
        public object Clone()
        {
            // Sizing the new list to Count up front avoids regrowth; each cloned entry is cast
            // back to the element type before being added.
            ProgramDiagnosticDataTypeCollection clone = new ProgramDiagnosticDataTypeCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((NormeTra.UaBase.ProgramDiagnosticDataType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
