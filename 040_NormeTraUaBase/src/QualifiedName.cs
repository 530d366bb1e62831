using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region QualifiedName Class

    /// <summary>
    /// A name qualified by a namespace.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]	
    public class QualifiedName : IComparable, IFormattable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty qualified name
        /// </summary>
        public QualifiedName()
        {
        }

        /// <summary>
        /// Initializes the name with the default namespace
        /// </summary>
        /// <param name="name">The name.</param>
        public QualifiedName(string name)
        {
            Name = name;
            NamespaceIndex = 0;
        }

        /// <summary>
        /// Intializes the name with a namespace index and name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="namespaceIndex">Index of the namespace.</param>
        public QualifiedName(string name, ushort namespaceIndex)
        {
            // The setters are private, so after construction the index and name change only
            // through deserialization.
            Name = name;
            NamespaceIndex = namespaceIndex;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the index of the namespace.
        /// </summary>
        /// <value>The index of the namespace.</value>
        [DataMember(Name = "NamespaceIndex", Order = 1)]
        public ushort NamespaceIndex { get; private set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [DataMember(Name = "Name", Order = 2)]
        public string Name { get; private set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Determines whether the object is equal to the current instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns>
        /// true if the specified object is equal to the current instance; otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(obj, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(obj, this))
            {
                return true;
            }

            string name = null;
            ushort namespaceIndex = 0;

            QualifiedName qname = obj as QualifiedName;

            if (qname == null)
            {			
                // A plain string is compared as a name under namespace index 0, so it can only
                // equal a name whose index is 0.
                name = obj as string;

                if (name == null)
                {
                    return false;
                }
            }
            else
            {			
                name = qname.Name;
                namespaceIndex = qname.NamespaceIndex;
            }
            
            // check for a match on the namespace index.
            if (NamespaceIndex != namespaceIndex)
            {
                return false;
            }

            // check for a match on the name.
            if (String.IsNullOrEmpty(Name))
            {
                if (!String.IsNullOrEmpty(name))
                {
                    return false;
                }
            }
            else
            {
                if (this.Name != name)
                {
                    return false;
                }
            }

            // the qualified names match.
            return true;
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash mixes the index with the name's own hash, so names that are equal under
            // Equals with a non-empty name hash alike.
            int hash = NamespaceIndex;

            if (Name != null)
            {
                hash ^= Name.GetHashCode();
            }

            return hash;
        }
    	#endregion
	
		#region IComparable Members
        /// <summary>
        /// Compares the current instance with another object of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has these meanings: Value Meaning Less than zero This instance is less than <paramref name="obj"/>. Zero This instance is equal to <paramref name="obj"/>. Greater than zero This instance is greater than <paramref name="obj"/>.
        /// </returns>
        public int CompareTo(object obj)
        {
            // A null argument always sorts before this instance.
            if (Object.ReferenceEquals(obj, null))
            {
                return 1;
            }

            if (Object.ReferenceEquals(obj, this))
            {
                return 0;
            }

            string name = null;
            ushort namespaceIndex = 0;

            QualifiedName qname = obj as QualifiedName;

            if (qname == null)
            {
                name = obj as string;

                if (name == null)
                {
                    // Any object other than a QualifiedName or a string cannot be ordered against
                    // this instance.
                    throw new ArgumentException("obj is not the same type as this instance.");
                }
            }
            else
            {
                name = qname.Name;
                namespaceIndex = qname.NamespaceIndex;
            }

            // check for a match on the namespace index.
            if (NamespaceIndex != namespaceIndex)
            {
                // Both values are ushort, so the difference always fits in an int. Ordering is by
                // namespace index first and by name only when the indexes match.
                return NamespaceIndex - namespaceIndex;
            }

            // A null or empty name sorts before any non-empty name under the same index.
            if (String.IsNullOrEmpty(Name))
            {
                if (!String.IsNullOrEmpty(name))
                {
                    return -1;
                }
            }
            else
            {
                // The culture-sensitive string comparison is used here, so the order of names can
                // depend on the current culture.
                int comparison = Name.CompareTo(name);

                // qualified names do not match.
                if (comparison != 0)
                {
                    return comparison;
                }
            }

            return 0;
        }
	    #endregion

		#region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // Both fields are immutable, a string and a ushort, so a member-wise copy is a full
            // copy.
            return MemberwiseClone();
        }	
	    #endregion

        #region IFormattable Members
        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Returns the value as a string using the specified format and format provider.
        /// </summary>
        /// <param name="format">The format to use when converting the value.</param>
        /// <param name="formatProvider">The provider to use when converting the value to a string.</param>
        /// <returns>The value represented as a string.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // No custom format strings are accepted. Any non-empty format throws, and the format
            // provider is ignored.
            if (!String.IsNullOrEmpty(format))
            {
                throw new FormatException();
            }

            return Format();
        }

        /// <summary>
        /// Formats the value using the invariant culture.
        /// </summary>
        /// <returns>
        /// The value formatted as a string using the invariant culture.
        /// </returns>
        public string Format()
        {
            StringBuilder buffer = new StringBuilder();
            Format(buffer);
            return buffer.ToString();
        }

        /// <summary>
        /// Formats the value a buffer.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        public void Format(StringBuilder buffer)
        {
            // Index 0 is written without a prefix and any other index as "index:name", so Parse
            // reads back the same index and name. A name that itself holds a colon does not read
            // back the same way, because Parse splits at the first colon.
            if (NamespaceIndex > 0)
            {
                buffer.Append(NamespaceIndex);
                buffer.Append(":");
            }

            buffer.Append(Name);
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Determines whether the specified qualified name is null or empty.
        /// </summary>
        /// <param name="qname">The qualified name.</param>
        /// <returns>
        ///     <c>true</c> if the specified qualified name is null empty; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsNull(QualifiedName qname)
        {
            // A name counts as null only when the index is 0 and the name is null or empty. An
            // empty name under a non-zero index is not null.
            if (qname == null || (qname.NamespaceIndex == 0 && String.IsNullOrEmpty(qname.Name)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts a string with a namespace prefix to a QualifiedName
        /// </summary>
        public static QualifiedName Parse(string text)
        {
            return Parse(text, null, null);
        }

        /// <summary>
        /// Converts a string with a namespace prefix to a QualifiedName
        /// </summary>
        public static QualifiedName Parse(string text, StringTable sourceTable, StringTable targetTable)
        {
            if (String.IsNullOrEmpty(text))
            {
                // Null or empty text returns the shared Null instance, not a new object.
                return QualifiedName.Null;
            }

            ushort namespaceIndex = 0;

            // parse uri/index.
            int start = -1;

            // Digits before the first colon accumulate into the index and any other character
            // there is skipped, so "ns=2:Temp" gives index 2. Only the first colon ends the
            // prefix, so "a:b:c" gives index 0 with name "b:c".
            for (int ii = 0; ii < text.Length; ii++)
            {
                if (text[ii] == ':')
                {
                    start = ii+1;
                    break;
                }

                if (Char.IsDigit(text[ii]))
                {
                    // Each digit shifts the running value one decimal place, so "12" becomes 1 and
                    // then 1*10+2 = 12.
                    namespaceIndex *= 10;
                    namespaceIndex += (ushort)(text[ii] - '0');
                }
            }

            // no prefix.
            if (start == -1)
            {
                return new QualifiedName(text);
            }

            // map to a new namespace.
            if (sourceTable != null && targetTable != null)
            {
                // If the index is outside the source table, or its string is not in the target
                // table, the parsed index is kept unchanged.
                if (namespaceIndex < sourceTable.Count)
                {
                    int index = targetTable.IndexOf(sourceTable[namespaceIndex]);

                    if (index >= 0)
                    {
                        namespaceIndex = (ushort)index;
                    }
                }
            }

            // return qualified name.
            return new QualifiedName(text.Substring(start), namespaceIndex);
        }

        /// <summary>
        /// A null qualified name
        /// </summary>
        public static readonly QualifiedName Null = new QualifiedName();
        #endregion

		#region Operators
        /// <summary>
        /// Compares two instances.
        /// </summary>
        /// <param name="qn1">The QN1.</param>
        /// <param name="qn2">The qn2.</param>
        /// <returns>The result of the comparison.</returns>
        public static bool operator==(QualifiedName qn1, QualifiedName qn2)
        {
            // This also covers both sides being null, which are treated as equal.
            if (Object.ReferenceEquals(qn1, qn2))
            {
                return true;
            }

            // When only the left side is null the names differ. When only the right side is null,
            // Equals returns false.
            if (Object.ReferenceEquals(qn1, null))
            {
                return false;
            }

            return qn1.Equals(qn2);
        }

        /// <summary>
        /// Compares two instances.
        /// </summary>
        /// <param name="qn1">The QN1.</param>
        /// <param name="qn2">The qn2.</param>
        /// <returns>The result of the comparison.</returns>
        public static bool operator!=(QualifiedName qn1, QualifiedName qn2)
        {
            if (Object.ReferenceEquals(qn1, qn2))
            {
                return false;
            }

            // This mirrors operator==, so a null left side differs from any non-null right side.
            if (Object.ReferenceEquals(qn1, null))
            {
                return true;
            }

            return !qn1.Equals(qn2);
        }

        /// <summary>
        /// Creates a qualified name from a string.
        /// </summary>
        /// <param name="qname">The qualified name.</param>
        /// <returns></returns>
        public static implicit operator QualifiedName(string qname)
        {
            // The implicit conversion always uses namespace index 0 and does not parse a prefix,
            // so "2:Temp" becomes the name "2:Temp" under index 0.
            return new QualifiedName(qname);
        }
	    #endregion

    }
    #endregion    
    
	#region QualifiedNameCollection Class
    /// <summary>
    /// A collection of QualifiedNames
    /// </summary>
    [CollectionDataContract(Name = "ListOfQualifiedName", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "QualifiedName")]
    public class QualifiedNameCollection : List<QualifiedName>, ICloneable
    {
        #region Constructors
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public QualifiedNameCollection() { }

        /// <summary>
        /// Intializes the collection from another collection.
        /// </summary>
        /// <param name="values">The values.</param>
        public QualifiedNameCollection(IEnumerable<QualifiedName> values) : base(values) { }

        /// <summary>
        /// Initializes the collection with an initial capacity.
        /// </summary>
        public QualifiedNameCollection(int capacity) : base(capacity) { }
        #endregion

        #region Operators
        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        public static implicit operator QualifiedNameCollection(QualifiedName[] values)
        {
            // A null array converts to an empty collection rather than null.
            if (values != null)
            {
                return new QualifiedNameCollection(values);
            }

            return new QualifiedNameCollection();
        }
        
        /// <summary>
        /// Converts a collection to an array.  
        /// </summary>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        public static explicit operator QualifiedName[](QualifiedNameCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            // A null collection converts to an empty array rather than null.
            return new QualifiedName[0];
        } 
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public object Clone()
        {
            // A new list is created, but it holds the same QualifiedName instances as this one.
            return new QualifiedNameCollection(this);
        }

        #endregion
    }
    #endregion
}
