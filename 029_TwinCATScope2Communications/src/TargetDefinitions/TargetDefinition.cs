using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    /// <summary>
    /// Base class for TargetDefinition
    /// </summary>
    public abstract class TargetDefinition : ICloneable
    {
        /// <summary>
        /// Creates a copy of this object; implemented by the derived definitions.
        /// </summary>
        /// <returns></returns>
        public abstract object Clone();

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return base.ToString();
        }
    }

    /// <summary>
    /// Defines a TargetDefinition collection.
    /// </summary>
    public class TargetDefinitionCollection : IEnumerable<TargetDefinition_InputSource>
    {
        /// <summary>
        /// Returns an empty TargetDefinitionCollection initialized with an empty list.
        /// </summary>
        public static TargetDefinitionCollection Empty
        {
            // Each access creates a new instance, so adding to one empty collection never affects
            // another.
            get { return new TargetDefinitionCollection(); }
        }

        private TargetDefinitionCollection()
        {
            _TargetDefinitions = new List<TargetDefinition_InputSource>();
        }

        /// <summary>
        /// Creates a TargetDefinitionCollection object based on the rootElement.
        /// </summary>
        /// <param name="rootElement"></param>
        public TargetDefinitionCollection(XElement rootElement)
            : this()
        {
            // Only direct TargetInfo children are read; elements for which the finder returns null
            // are skipped without error.
            foreach (XElement xTargetDefinition in rootElement.Elements("TargetInfo"))
            {
                TargetDefinition_InputSource definition = TargetDefinition_Finder.GetTargetDefinition(xTargetDefinition);
                if (!ReferenceEquals(definition, null))
                {
                    _TargetDefinitions.Add(definition);
                }
            }
        }

        /// <summary>
        /// Returns a TargetDefinition_InputSource object matching the key value in the collection.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TargetDefinition_InputSource this[int id]
        {
            get
            {
                // Ids are not checked for uniqueness when loading; with duplicates the first
                // definition in document order is returned.
                TargetDefinition_InputSource inputSource = _TargetDefinitions.FirstOrDefault(x => x.TargetId == id);
                if (inputSource == null)
                {
                    // An unknown id throws KeyNotFoundException, like a dictionary; use
                    // TryGetValue or ContainsKey to avoid it.
                    throw new KeyNotFoundException();
                }
                return inputSource;
            }
        }

        /// <summary>
        /// Returns an IEnumerable collection of ids that are defined in this object.
        /// </summary>
        public IEnumerable<int> Ids
        {
            get
            {
                // Ids are yielded lazily in collection order and may repeat when several
                // definitions share an id.
                foreach (TargetDefinition_InputSource item in _TargetDefinitions)
                {
                    yield return item.TargetId;
                }
            }
        }

        /// <summary>
        /// Returns the total count of the TargetDefinition_InputSource objects in the collection.
        /// </summary>
        public int Count
        {
            get { return _TargetDefinitions.Count; }
        }

        /// <summary>
        /// Determines whether the TargetDefinitionCollection contains the specified Id object.
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public bool ContainsKey(int Id)
        {
            return _TargetDefinitions.Any(x => x.TargetId == Id);
        }

        /// <summary>
        /// Returns an IEnumerator<T> interface that iterates through the collection 
        /// </summary>
        /// <returns></returns>
        public IEnumerator<TargetDefinition_InputSource> GetEnumerator()
        {
            return _TargetDefinitions.GetEnumerator();
        }

        /// <summary>
        ///  Tries the get value.
        /// </summary>
        /// <param name="Id">The Id.</param>
        /// <param name="value">The value.</param>
        /// <returns>true if a value of Id is found, false otherwise.</returns>
        public bool TryGetValue(int Id, out TargetDefinition_InputSource value)
        {
            // Returns false and sets value to null when no definition has the given id; with
            // duplicate ids the first one wins.
            value = _TargetDefinitions.FirstOrDefault(x => x.TargetId == Id);
            return value != null;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _TargetDefinitions.GetEnumerator();
        }

        #region private

        private List<TargetDefinition_InputSource> _TargetDefinitions;

        #endregion
    }
}
