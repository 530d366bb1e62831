using System;
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// A serializable (<see cref="System.Xml.Serialization.IXmlSerializable"/>) collection of <see cref="System.Version"/>
    /// </summary>
    public class VersionCollection : System.Xml.Serialization.IXmlSerializable
    {
        List<Version> _Values;

        /// <summary>
        /// default constructor
        /// </summary>
        public VersionCollection()
        {
            _Values = new List<Version>();
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="Versions"></param>
        public VersionCollection(IEnumerable<Version> Versions)
        {
            this._Values = new List<Version>(Versions);
        }      
        #region IXmlSerializable
        /// <summary>
        /// Default GetSchema-Method
        /// </summary>
        /// <returns>Null</returns>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Deserialize from XML
        /// </summary>
        /// <param name="reader"></param>
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Reading replaces the contents rather than appending to them.
            _Values.Clear();

            // An empty wrapper element holds no versions.
            if (reader.NodeType == System.Xml.XmlNodeType.Element && reader.Name != "Version" && reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            bool child = false;
            // When positioned on a wrapper element rather than on a Version element, the wrapper
            // is entered and closed again at the end.
            if (reader.NodeType == System.Xml.XmlNodeType.Element && reader.Name != "Version")
            {
                reader.ReadStartElement();
                reader.MoveToContent();
                child = true;
            }

            if (reader.NodeType == System.Xml.XmlNodeType.Element && reader.Name == "Version")
            {
                // Reads sibling Version elements until the enclosing end element.
                while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
                {
                    if (reader.NodeType == System.Xml.XmlNodeType.Element && reader.Name == "Version")
                    {
                        // Text that does not parse as a Version is dropped without an error.
                        if(Version.TryParse(reader.ReadElementContentAsString(), out Version v))
                            _Values.Add(v);
                        reader.MoveToContent();
                    }
                    else
                    {
                        reader.Read();
                    }
                }

            }

            if (child)
            {
                reader.ReadEndElement();
                reader.MoveToContent();
            }
        }

        /// <summary>
        /// Serializes the versions to XML
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // Writes only Version elements; the wrapper element is left to the caller.
            foreach(var v in _Values)
            {
                writer.WriteElementString("Version", v.ToString());
            }            
        }
        #endregion

        /// <summary>
        /// Clones the <see cref="VersionCollection"/>
        /// </summary>
        /// <returns>A new instance of <see cref="VersionCollection"/> containing all elements of the clone source</returns>
        public VersionCollection Clone()
        {
            // Makes a new list, but the Version objects themselves are shared, which is fine
            // because Version is immutable.
            return new VersionCollection(this._Values);
        }

        /// <summary>
        /// The lowest <see cref="System.Version"/> 
        /// </summary>
        public Version Lowest
        {
            get
            {
                // An empty collection throws rather than returning null.
                if (Any)
                {
                    var lowest = _Values[0];
                    for (int i = 1; i < Count; i++)
                    {
                        if (_Values[i] < lowest)
                            lowest = _Values[i];
                    }
                    return lowest;
                }
                else
                    throw new InvalidOperationException("Collection does not contain any Elements.");
            }
        }

        /// <summary>
        /// The heighest <see cref="System.Version"/> 
        /// </summary>
        public Version Heighest
        {
            get
            {
                if (Any)
                {
                    var Heighest = _Values[0];
                    for (int i = 1; i < Count; i++)
                    {
                        if (_Values[i] > Heighest)
                            Heighest = _Values[i];
                    }
                    return Heighest;
                }
                else
                    throw new InvalidOperationException("Collection does not contain any Elements.");

            }
        }

        /// <summary>
        /// Number of elements
        /// </summary>
        public int Count
        {
            get { return _Values.Count; }
        }



        /// <summary>
        /// Gets a value whether the collection is empty or not
        /// </summary>
        public bool Any
        {
            get
            {
                return _Values.Count > 0;
            }
        }


        /// <summary>
        /// Determines if collection is not empty and version is equal or greater than all elements. 
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool AnyAndAllGreaterOrEqual(Version version)
        {
            // Without this check an empty collection would return true from AllGreaterOrEqual.
            if (!Any)
                return false;
            else
                return AllGreaterOrEqual(version);
        }


        /// <summary>
        /// Determines if the version version is equal or greater to all Values inside the VersionCollection
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool AllGreaterOrEqual(Version version)
        {
            foreach (var v in _Values)
            {
                // Despite the name, this is true when every stored version is at least version,
                // not the argument being greater.
                if (v < version) return false;
            }
            return true;
        }



        /// <summary>
        /// Performs a CompareOperator-Like Comparison to all value Excluding the Major Version
        /// </summary>
        /// <param name="minimal">The minimal version being compared</param>
        /// <returns>True If all Version contains greater or equal Version Number, otherwise False</returns>
        public bool CompareAllWithoutMajor(Version minimal)
        {
            foreach (var version in _Values)
            {
                if (!CompareWithoutMajor(minimal, version))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Performs a CompareOperation-Like Comparison Excluding the Major Version.
        /// </summary>
        /// <param name="minimal">The minimal version being compared</param>
        /// <param name="compare">The version which should be compared to</param>
        /// <returns>True If all Version contains greater or equal Version Number, otherwise False</returns>
        public bool CompareWithoutMajor(Version minimal, Version compare)
        {
            if (compare.Minor > minimal.Minor)
                return true;
            else if (compare.Minor == minimal.Minor)
                return CompareWithoutMinor(minimal, compare);                
            else
                return false;
        }

        /// <summary>
        /// Performs a CompareOperation-Like Comparison Excluding the Minor Version.
        /// </summary>
        /// <param name="minimal">The minimal version being compared</param>
        /// <param name="compare">The version which should be compared to</param>
        /// <returns>True If all Version contains greater or equal Version Number, otherwise False</returns>
        public bool CompareWithoutMinor(Version minimal, Version compare)
        {
            // Build and Revision are -1 when not given, so a two-part version counts as lower than
            // any explicit part of 0 or more.
            if (compare.Build > minimal.Build)
                return true;
            else if (compare.Build == minimal.Build)
                return CompareRevision(minimal, compare);                
            else
                return false;

        }

        private bool CompareRevision(Version minimal, Version compare)
        {
            return compare.Revision >= minimal.Revision;
        }
    }
}
