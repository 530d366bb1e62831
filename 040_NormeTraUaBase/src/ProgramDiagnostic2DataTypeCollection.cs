/*
 * Holds a list of ProgramDiagnostic2DataType values that a DataContract serializer writes as the
 * named list element, with one named item element per entry. Arrays convert into the collection
 * implicitly and back out explicitly. Clone builds a new collection of the same size whose entries
 * each come from TypeUtils.Clone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
   
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name = "ListOfProgramDiagnostic2DataType", Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName="ProgramDiagnostic2DataType")]
    public class ProgramDiagnostic2DataTypeCollection : List<NormeTra.UaBase.ProgramDiagnostic2DataType>, ICloneable
    {
        #region Constructors
        public ProgramDiagnostic2DataTypeCollection() {}
        
        public ProgramDiagnostic2DataTypeCollection(int capacity) : base(capacity) {}
        
        public ProgramDiagnostic2DataTypeCollection(IEnumerable<NormeTra.UaBase.ProgramDiagnostic2DataType> collection) : base(collection) {}
        #endregion

        #region Static Operators
        /// <summary>
        /// A null array yields an empty collection rather than null, so assigning from an array
        /// always gives a usable list.
        /// </summary>
        public static implicit operator ProgramDiagnostic2DataTypeCollection(NormeTra.UaBase.ProgramDiagnostic2DataType[] values)
        {
            if (values != null)
            {
                return new ProgramDiagnostic2DataTypeCollection(values);
            }

            return new ProgramDiagnostic2DataTypeCollection();
        }

        /// <summary>
        /// Unlike the inbound conversion, a null collection gives back null, not an empty array.
        /// </summary>
        public static explicit operator NormeTra.UaBase.ProgramDiagnostic2DataType[](ProgramDiagnostic2DataTypeCollection values)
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
            // Capacity is preset to Count so the adds below never resize; each copy is cast back
            // to the element type.
            ProgramDiagnostic2DataTypeCollection clone = new ProgramDiagnostic2DataTypeCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((NormeTra.UaBase.ProgramDiagnostic2DataType)NormeTra.UaBase.TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
}
