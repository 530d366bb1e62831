using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace NormeTra.UaBase
{
	#region GenericValue Class
	/// <summary>
	/// A base class for all values.
	/// </summary>
	public class GenericValue : IFormattable
	{
		#region Public Properties
		/// <summary>
		/// The definition of the type for the value.
		/// </summary>
		public GenericDataType DataType { get; set; } 
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns a friendly string representing the value.
		/// </summary>
		public override string ToString()
		{
			// Both ToString overloads funnel into the formatted one so subclasses override a
			// single method.
			return this.ToString(null, null);
		}

		/// <summary>
		/// Returns a string representing the value in the specified format.
		/// </summary>
		public virtual string ToString(string format, IFormatProvider formatProvider)
		{
			return "(empty)";
		}
		#endregion
	}
	#endregion

	#region GenericSimpleValue Class
	/// <summary>
	/// Represents a value encoded as a simple value in an OPC-XML message.
	/// </summary>
	public class GenericSimpleValue : GenericValue
	{
		#region Constructors
		/// <summary>
		/// Initializes an empty object.
		/// </summary>
		public GenericSimpleValue()
		{
		}

		/// <summary>
		/// Initializes the object with value and type.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="type">The definition of the type for the value.</param>
		public GenericSimpleValue(Variant value, GenericSimpleDataType type) : base()
		{
			Value = value;
			DataType = type;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The definition of the type for the value.
		/// </summary>
		public new GenericSimpleDataType DataType { get { return (GenericSimpleDataType)base.DataType; } set { base.DataType = value; } }

		/// <summary>
		/// The value.
		/// </summary>
		public Variant Value { get { return m_value; } set { m_value = value; } }
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns a string representing the value in the specified format.
		/// </summary>
		public override string ToString(string format, IFormatProvider formatProvider)
		{
			// The format and provider are ignored; Variant's own formatting is used.
			return Value.ToString();
		}
		#endregion

		#region Private Members
		private Variant m_value;
		#endregion
	}
	#endregion

	#region GenericSimpleUnionValue Class
	/// <summary>
	/// Represents a value encoded as a union in an OPC-XML message.
	/// </summary>
	public class GenericSimpleUnionValue : GenericValue
	{
		#region Public Properties
		/// <summary>
		/// The value of the inner union.
		/// </summary>
		public GenericValue Value { get; set; }

		/// <summary>
		/// The definition of the type for the union.
		/// </summary>
		public new GenericUnionDataType DataType { get { return (GenericUnionDataType)base.DataType; } set { base.DataType = value; } }

		/// <summary>
		/// A value indicating which field is in the union.
		/// </summary>
		public decimal SwitchValue { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns a string representing the value in the specified format.
		/// </summary>
		public override string ToString(string format, IFormatProvider formatProvider)
		{
			// With no inner value the text falls back to "(empty)".
			return (Value != null) ? Value.ToString() : base.ToString(format, formatProvider);
		}
		#endregion
	}
	#endregion

	#region GenericStructuredValue Class
	/// <summary>
	/// Represents a value encoded as a structure in an OPC-XML message.
	/// </summary>
	public class GenericStructuredValue : GenericValue, IEnumerable<KeyValuePair<string,GenericValue>>
	{
		#region Constructors
		/// <summary>
		/// Initializes an empty object.
		/// </summary>
		public GenericStructuredValue() : base()
		{
			m_map = new Dictionary<string,GenericValue>();
			// m_values keeps field order while m_map gives lookup by name; both must change
			// together.
			m_values = new List<string>();
		}

		/// <summary>
		/// Initializes the object with its fields.
		/// </summary>
		/// <param name="names">The names of the fields.</param>
		/// <param name="values">The values of the fields.</param>
		public GenericStructuredValue(IList<string> names, IList<GenericValue> values) : base()
		{			
			if (names == null) throw new ArgumentNullException("names");
			if (values == null) throw new ArgumentNullException("values");

			if (names.Count != values.Count)
			{
				throw new ArgumentOutOfRangeException("values", "The values array must be the same length as the names array.");
			}

			m_map = new Dictionary<string,GenericValue>();
			// Duplicate names are stored twice in the order list but once in the map, where the
			// later value wins. Enumeration then visits that name twice.
			m_values = new List<string>(names);

			for (int ii = 0; ii < names.Count; ii++)
			{
				if (names[ii] == null)
				{
					// The name list has already been copied, so a null name found partway through
					// still throws and no object is returned.
					throw new ArgumentOutOfRangeException("names", "An element in the names array is null.");
				}

				m_map[names[ii]] = values[ii];
			}
		}
		#endregion

		#region IEnumerable<KeyValuePair<string,GenericValue>> Members
		/// <summary>
		/// Returns a enumerator that can be used to iterate the contents of the collection.
		/// </summary>
		public IEnumerator<KeyValuePair<string,GenericValue>> GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary>
		/// An enumerator for the collection.
		/// </summary>
		private class Enumerator : IEnumerator<KeyValuePair<string,GenericValue>>
		{
			#region Private Members
			private IEnumerator<string> m_enumerator;
			private GenericStructuredValue m_list;
			#endregion

			#region Constructors
			/// <summary>
			/// Initializes the object with its list and enumerator.
			/// </summary>
			/// <param name="list">The list.</param>
			public Enumerator(GenericStructuredValue list)
			{
				m_list = list;
				m_enumerator = m_list.m_values.GetEnumerator();
			}
			#endregion

			#region IEnumerator<Field> Members
			/// <summary>
			/// Disposes of any resources owned by the enumerator.
			/// </summary>
			public void Dispose()
			{
				m_enumerator.Dispose();
			}

			/// <summary>
			/// Gets the current key value part of the pair.
			/// </summary>
			public KeyValuePair<string,GenericValue> Current
			{
				get
				{
					string name = m_enumerator.Current;
					// Each item is looked up in the map by name, so the order list and the map
					// must hold the same names.
					return new KeyValuePair<string, GenericValue>(name, m_list.m_map[name]);
				}
			}

			/// <summary>
			/// Gets the current value object as an untyped object.
			/// </summary>
			object IEnumerator.Current
			{
				get { return this.Current; }
			}
			#endregion

			#region IEnumerator Members
			/// <summary>
			/// Moves to the next position in the enumerator.
			/// </summary>
			public bool MoveNext()
			{
				return m_enumerator.MoveNext();
			}

			/// <summary>
			/// Resets the enumerator to its starting position.
			/// </summary>
			public void Reset()
			{
				m_enumerator.Reset();
			}
			#endregion
		}
		#endregion

		#region IEnumerable Members
		/// <summary>
		/// Returns a enumerator that can be used to iterate the contents of the collection.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return new Enumerator(this);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The definition of the type.
		/// </summary>
		public new GenericStructureDataType DataType { get { return (GenericStructureDataType)base.DataType; } set { base.DataType = value; } }

		/// <summary>
		/// The number of elements in the collection.
		/// </summary>
		public int Count { get { return m_values.Count; } }
		#endregion

		#region Public Methods
		/// <summary>
		/// Checks whether the specified field exists.
		/// </summary>
		/// <param name="name">The name of the field to find.</param>
		/// <returns>True if the field exists.</returns>
		public bool ContainsKey(string name)
		{
			return m_map.ContainsKey(name);
		}

		/// <summary>
		/// Look ups a field in the structure.
		/// </summary>
		public bool TryGetValue(string name, out GenericValue value)
		{
			return m_map.TryGetValue(name, out value);
		}

		/// <summary>
		/// Returns the field with the specified name.
		/// </summary>
		/// <param name="key">Name of the field.</param>
		public GenericValue this[string key]
		{
			get { return m_map[key]; }
			// The name setter appends a new key to the order list as well as to the map.
			set
			{
				if (!m_map.ContainsKey(key)) m_values.Add(key);
				m_map[key] = value;
			}
		}

		/// <summary>
		/// Returns the field at the specified index.
		/// </summary>
		/// <param name="index">The index of the value to return.</param>
		public GenericValue this[int index]
		{
			// Index access follows insertion order through m_values, not the dictionary's order.
			get { return m_map[m_values[index]]; }
			set { m_map[m_values[index]] = value; }
		}

		/// <summary>
		/// Adds a field to the collection.
		/// </summary>
		/// <param name="name">The name of the field.</param>
		/// <param name="value">The field value.</param>
		public void Add(string name, GenericValue value)
		{
			if (name == null) throw new ArgumentNullException("name");

			// Adding to the map first means a duplicate name throws before the order list changes.
			m_map.Add(name, value);
			m_values.Add(name);
		}

		/// <summary>
		/// Removes a field from the collection.
		/// </summary>
		/// <param name="name">The name of the field to remove</param>
		public bool Remove(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			bool removed = m_map.Remove(name);

			if (removed)
			{
				for (int ii = 0; ii < m_values.Count; ii++)
				{
					// Only the first matching name is removed, which matches the single map entry.
					if (m_values[ii] == name)
					{
						m_values.RemoveAt(ii);
						break;
					}
				}
			}

			return removed;
		}

		/// <summary>
		/// Removes a value from the collection.
		/// </summary>
		/// <param name="ii">The index to remove.</param>
		public void RemoveAt(int ii)
		{
			// An out-of-range index throws from the list before the map is touched.
			if (m_map.Remove(m_values[ii]))
			{
				m_values.RemoveAt(ii);
			}
		}

		/// <summary>
		/// Returns a string representing the value in the specified format.
		/// </summary>
		public override string ToString(string format, IFormatProvider formatProvider)
		{
			StringBuilder buffer = new StringBuilder();
			buffer.Append("{");
			// Remembering the length after "{" lets the loop skip the separator before the first
			// field. For example, fields a and b print as "{a=1|b=2}".
			int index = buffer.Length;

			foreach (KeyValuePair<string,GenericValue> item in this)
			{
				if (index != buffer.Length) buffer.Append("|");

				buffer.Append(item.Key);
				buffer.Append("=");
				// A null field value adds nothing, so it prints as "a=".
				buffer.Append(item.Value);
			}

			buffer.Append("}");
			return buffer.ToString();
		}
		#endregion

		#region Private Members
		private Dictionary<string,GenericValue> m_map;
		private List<string> m_values;
		#endregion
	}
	#endregion
	
	#region GenericDataType Class
	/// <summary>
	/// A base class for all data types.
	/// </summary>
	public abstract class GenericDataType : IFormattable
	{
		#region Public Properties
		/// <summary>
		/// The data type class.
		/// </summary>
		public abstract GenericDataTypeClass TypeClass { get; }

		/// <summary>
		/// The data type name.
		/// </summary>
		public XmlQualifiedName Name { get; set; }

		/// <summary>
		/// The data type id.
		/// </summary>
		public virtual ExpandedNodeId DataTypeId { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns the data type of the variable.
		/// </summary>
		/// <param name="namespaceUris">The namespace uris</param>
		/// <returns>The data type</returns>
		public virtual DataTypeDefinitionSettings DataTypeDefinition(NamespaceTable namespaceUris)
		{
			return null;
		}

		/// <summary>
		/// Returns a friendly string representing the type.
		/// </summary>
		public override string ToString()
		{
			return ToString(null, null);
		}
		
		/// <summary>
		/// Returns a string representing the definition in the specified format.
		/// </summary>
		public virtual string ToString(string format, IFormatProvider formatProvider)
		{
			// A type with no name formats as an empty string rather than throwing.
			return (Name != null)?Name.Name:String.Empty;
		}
		#endregion
	}
	#endregion

	#region GenericSimpleDataType Class
	/// <summary>
	/// Describe a simple type.
	/// </summary>
	public class GenericSimpleDataType : GenericDataType
	{
		#region GenericDataType Members
		/// <summary>
		/// Returns 'Simple'.
		/// </summary>
		public override GenericDataTypeClass TypeClass
		{
			get { return GenericDataTypeClass.Simple; }
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Identifier of the built-in opc-ua type.
		/// </summary>
		public BuiltInType BuiltInType { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns a string representing the definition in the specified format.
		/// </summary>
		public override string ToString(string format, IFormatProvider formatProvider)
		{
			// Simple types show their built-in type, not their qualified name.
			return BuiltInType.ToString();
		}
		#endregion
	}
	#endregion
	
	#region GenericEnumeratedValue Class
	/// <summary>
	/// Represents a value for a field of an enumerated type.
	/// </summary>
	public class GenericEnumeratedValue : IFormattable
	{
		#region Public Properties
		/// <summary>
		/// The value of the enumerated field.
		/// </summary>
		public int Value { get; set; }
        		
		/// <summary>
		/// The name of the enumerated field.
		/// </summary>
		public string Name { get; set; }
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns a string representing the value in the specified format.
		/// </summary>
		public virtual string ToString(string format, IFormatProvider formatProvider)
		{
			// The name is preferred; the number is only shown for unnamed entries.
			if (Name != null)
			{
				return Name;
			}

			return Value.ToString();
		}
		#endregion		
	}
	#endregion
}
