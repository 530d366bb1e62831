/*
 * Builds an EnvDTE properties collection from the public properties of an AutomationProperties
 * object by using reflection. The constructor snapshots one OADriveManagerProperty wrapper per
 * reflected property, and the collection serves count, enumeration and lookup from that list. Each
 * wrapper keeps its PropertyInfo and the AutomationProperties instance, and it reads and writes
 * the value live through reflection on every access. The owning project item supplies Parent and,
 * through it, DTE for both the collection and its properties.
 */
using EnvDTE;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Globalization;

namespace CalreTra.TcDriveManager
{
    public class AutomationProperties
    {
        public IEnumerable<PropertyInfo> GetProperties()
        {
            // GetType reflects over the runtime type, so the public properties of a subclass,
            // including inherited ones, are all yielded. Evaluation is lazy and repeats on each
            // enumeration.
            foreach (var property in this.GetType().GetProperties())
                yield return property;
        }
    }

    public class OADriveManagerProperties : EnvDTE.Properties, IEnumerable
    {
        /// <summary>
        /// The owning project item, which supplies DTE and Parent. DTE access on the collection or
        /// on any property needs this to be non-null.
        /// </summary>
        private EnvDTE.ProjectItem OAItem;
        private AutomationProperties OAProperties;
        /// <summary>
        /// Filled once in the constructor. The set of wrappers does not change afterward, but their
        /// values are read live.
        /// </summary>
        private List<OADriveManagerProperty> OAPropList;

        public OADriveManagerProperties(AutomationProperties OAProperties, EnvDTE.ProjectItem OAItem)
        {
            this.OAProperties = OAProperties;
            this.OAItem = OAItem;
            OAPropList = GetOAProperties(OAProperties);
        }

        public object Application
        {
            get { return null; }

        }

        public int Count
        {
            get
            {
                return OAPropList.Count;
            }
        }

        public EnvDTE.DTE DTE
        {
            get
            {
                return OAItem.DTE;
            }
        }

        public object Parent
        {
            get
            {
                return OAItem;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return OAPropList.GetEnumerator();
        }

        public EnvDTE.Property Item(object index)
        {
            // Names are compared case-insensitively under the current culture, and the first match
            // is returned. For example, "myvalue" finds MyValue.
            if (index is string)
            {
                string pName = index as string;

                foreach (OADriveManagerProperty prop in OAPropList)
                {
                    if (String.Compare(prop.Name, pName, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase) == 0)
                        return prop;
                }

                // No property with the specified name was find.
                return null;
            }
            else if (index is Int32)
            {
                int pIndex = (int)index;
                // Integer indices are one-based. With three properties, 1 returns the first, 3
                // returns the last, and 0 or 4 returns null.
                if (pIndex >= 1 && pIndex <= OAPropList.Count)
                    return OAPropList[pIndex - 1];
                else
                    return null;
            }
            // Any index that is neither a string nor an Int32 yields null.
            return null;
        }

        ///<summary>
        /// Return OAProperty wrapper that represent given AutomationProperties
        /// </summary>
        ///<param name="Properties">AutomationProperties</param>
        ///<returns>List of properties</returns>
        private List<OADriveManagerProperty> GetOAProperties(AutomationProperties Properties)
        {
            List<OADriveManagerProperty> oaProperties = new List<OADriveManagerProperty>();
            foreach (var prop in Properties.GetProperties())
            {
                // The AutomationProperties instance becomes the element whose property values each
                // wrapper reads and writes.
                oaProperties.Add(new OADriveManagerProperty(prop, this, Properties));
            }
            return oaProperties;
        }
    }

    /// <summary>
	/// OAProperty. 
	/// Wrapper around AutomationProperties instance that represents 'property'
	/// <code>
	/// private int myValue;
	/// public int MyValue {
	/// 	get { return myValue; }
	/// 	set { myValue = value; }
	/// }
	/// </code>
	/// In this example AutomationProperties class: 
	/// <code>
	/// AutomationProperties ap = new AutomationProperties();
	/// PropertyInfo pi = ap.GetType().GetProperty("MyValue")
	/// </code>
	/// </summary>
	[System.CLSCompliant(false)]
    [System.Runtime.InteropServices.ComVisible(true)]
    public class OADriveManagerProperty : EnvDTE.Property
    {
        /// <summary>
        /// The target instance passed to PropertyInfo GetValue and SetValue.
        /// </summary>
        private object Element;
        private OADriveManagerProperties Properties;
        private System.Reflection.PropertyInfo PropertyInfo;

        public OADriveManagerProperty(System.Reflection.PropertyInfo PropertyInfo, OADriveManagerProperties Properties, object Element)
        {
            this.PropertyInfo = PropertyInfo;
            this.Properties = Properties;
            this.Element = Element;
        }

        public object get_IndexedValue(object Index1, object Index2, object Index3, object Index4)
        {
            // All four indices are ignored; the whole property value is read from Element by
            // reflection.
            return PropertyInfo.GetValue(Element);
        }

        public void let_Value(object lppvReturn)
        {
            // let_Value goes through the Value setter, which ends in set_IndexedValue, so every
            // write path performs the same reflection SetValue.
            this.Value = lppvReturn;
        }

        public void set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object Val)
        {
            // The indices are ignored. Val must be assignable to the property's type, and
            // reflection refuses to set a property that has no setter.
            PropertyInfo.SetValue(Element, Val);
        }

        public object Application
        {
            get { return null; }
        }

        public EnvDTE.Properties Collection
        {
            get { return this.Properties; }
        }

        public DTE DTE
        {
            // DTE is reached through the owning collection, which takes it from its project item.
            get { return this.Parent.DTE; }
        }

        public string Name
        {
            get { return this.PropertyInfo.Name; }
        }

        public short NumIndices
        {
            get { return 1; }
        }

        public object Object
        {
            get
            {
                // Object returns the project item that owns the collection, not the property's
                // value. The setter discards its input.
                return this.Properties.Parent;
            }
            set
            {
            }
        }

        public EnvDTE.Properties Parent
        {
            get { return this.Properties; }
        }

        public object Value
        {
            get
            {
                return get_IndexedValue(null, null, null, null);
            }
            set
            {
                set_IndexedValue(null, null, null, null, value);
            }
        }
    }
}
