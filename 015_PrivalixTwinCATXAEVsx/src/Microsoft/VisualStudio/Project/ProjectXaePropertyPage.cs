/*
 * Captures the browsable property values of a hierarchy item and its visible descendants into a
 * tree of PropertiesNode objects, then replays those values onto another node tree. ReadProperties
 * walks the source IVsHierarchy through each item's browse object and its first-child and
 * next-sibling ids. It stores each item's values in an array indexed like that item's property
 * descriptors. WriteProperties must follow ReadProperties, and it pairs source and destination
 * purely by position, both for descriptors within a node and for children under a parent.
 * ReadOnlyPropertyDescriptor and PropertyPageTypeConverterAttribute are helpers for property
 * grids.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel;
using System.Windows.Forms;

namespace Microsoft.VisualStudio.Project
{
    /// <summary>
    /// A name and value pair captured from one property descriptor of a source item.
    /// </summary>
    public class Property
    {
        private string _name;
        private object _value;

        public Property(string name, object value)
        {
            _name = name;
            _value = value;
        }

        public string Name
        {
            get
            {
                return this._name;
            }
        }

        public object Value
        {
            get
            {
                return this._value;
            }
        }
    }

    /// <summary>
    /// One item in the captured tree. Properties is positional: slot i matches descriptor i of the
    /// source item and is null for skipped ones. Children follow the source's visible child order.
    /// </summary>
    public class PropertiesNode
    {
        private Property[] _properties;
        private List<PropertiesNode> _childs = new List<PropertiesNode>();

        public Property[] Properties
        {
            get { return _properties; }
            set { this._properties = value; }
        }

        public List<PropertiesNode> Children
        {
            get { return _childs; }
        }
    }
    
    public class PropertiesCopier
    {
        /// <summary>
        /// Holds the tree captured by the last ReadProperties call; WriteProperties reads from it,
        /// so it is null until ReadProperties has run.
        /// </summary>
        protected PropertiesNode srcProperties;

        public PropertiesCopier()
        { 
        }

        /// <summary>
        /// Read All Properties
        /// </summary>
        public void ReadProperties(IVsHierarchy srcHier, uint srcItemID)
        {
            // Any exception while reading is swallowed, so after a failure srcProperties can hold
            // a partly filled tree.
            try
            {
                srcProperties = new PropertiesNode();
                ReadPropertiesInternal(srcHier, srcItemID, srcProperties);
                ReadChildsRecursiveProperties(srcHier, srcItemID, srcProperties);
            }
            catch (Exception)
            { 
            }
        }

        protected void ReadPropertiesInternal(IVsHierarchy srcHier, uint srcItemID, PropertiesNode properties)
        {
            object pvar;

            // The browse object is the item's property object; its browsable properties are the
            // ones captured.
            srcHier.GetProperty(srcItemID, (int)__VSHPROPID.VSHPROPID_BrowseObject, out pvar);

            DispatchWrapper wrapper4 = pvar as DispatchWrapper;
            if (wrapper4 != null)
            {
                // The value can come back inside a DispatchWrapper; unwrapping it lets the
                // ICustomTypeDescriptor cast see the real object.
                pvar = wrapper4.WrappedObject;
            }

            ICustomTypeDescriptor descriptor2 = pvar as ICustomTypeDescriptor;
            if (descriptor2 != null)
            {
                PropertyDescriptorCollection descriptors = descriptor2.GetProperties();
                if (descriptors != null)
                {
                    // The array is sized to all descriptors, not only the browsable ones, so slot
                    // i stays aligned with descriptor i. Non-browsable slots stay null and are
                    // skipped when writing. Example: descriptors [A, hidden B, C] yield [A, null,
                    // C].
                    properties.Properties = new Property[descriptors.Count];
                    for (var i = 0; i < descriptors.Count; i++)
                    {
                        if (descriptors[i].IsBrowsable)
                        {
                            string p = descriptors[i].Name;
                            object v = descriptors[i].GetValue(descriptor2);
                            properties.Properties[i] = new Property(p, v); 
                        }
                    }
                }
            }
        }

        protected void ReadChildsRecursiveProperties(IVsHierarchy srcHier, uint srcItemID, PropertiesNode parentProperties)
        {
            // NIL marks the end of a sibling chain or a missing item, and nothing is read for it.
            if (srcItemID == VSConstants.VSITEMID_NIL)
            {
                return;
            }
            //
            // Loop children
            //
            for (uint childId = GetVisibleChildFromSrcProject(srcHier, srcItemID); childId != VSConstants.VSITEMID_NIL; childId = GetNextVisibleSiblingFromSrcProject(srcHier, childId))
            {
                // Each visible child gets its own node, which is filled with its descendants and
                // then its own values and appended in sibling order.
                // WritePropertiesChildsRecursive depends on this order when it pairs children by
                // index.
                PropertiesNode child = new PropertiesNode();
                ReadChildsRecursiveProperties(srcHier, childId, child);
                ReadPropertiesInternal(srcHier, childId, child);
                parentProperties.Children.Add(child);
                child = new PropertiesNode();
            }
        }

        /// <summary>
        /// Write All Properties
        /// </summary>
        public void WriteProperties(HierarchyNode addedNode, bool recursive = false)
        {
            // Requires a prior ReadProperties call. The root values go to addedNode itself, and
            // the descendants are written only when recursive is true.
            this.WriteProperties(srcProperties.Properties, addedNode);
            if (recursive)
            {
                this.WritePropertiesChildsRecursive(srcProperties, addedNode);
            }
        }

        protected void WriteProperties(Property[] properties, HierarchyNode addedNode)
        {
            // A missing node, or a source item with no captured values, makes this call do
            // nothing.
            if (addedNode == null || properties == null)
            {
                return;
            }

            ICustomTypeDescriptor NodeProperties = addedNode.NodeProperties;
            if (NodeProperties != null)
            {
                PropertyDescriptorCollection descriptors = NodeProperties.GetProperties();
                if (descriptors != null)
                {
                    for (int i = 0; i < properties.Length; i++)
                    {
                        try
                        {
                            // Values are matched to the destination's descriptors by index, not by
                            // name, so both items must expose the same descriptors in the same
                            // order. Null slots and read-only targets are skipped, and a setter
                            // that throws skips only that one property.
                            if (properties[i] != null && !(descriptors[i].IsReadOnly))
                            {
                                descriptors[i].SetValue(NodeProperties, properties[i].Value);
                            }
                        }
                        catch
                        { 
                        }
                    }
                    // The refresh and redraw run once after the loop, whether or not any value was
                    // actually written.
                    addedNode.ItemNode.RefreshProperties();
                    addedNode.ReDraw(UIHierarchyElement.Icon);
                }
            }
        }
  
        private uint GetVisibleChildFromSrcProject(IVsHierarchy srcHier, uint srcItemId)
        {
            Object pVar = null;
            srcHier.GetProperty(srcItemId, (int)__VSHPROPID.VSHPROPID_FirstVisibleChild, out pVar);

            // The hierarchy returns item ids boxed as int, and unboxing requires exactly int. The
            // cast to uint turns -1 into VSITEMID_NIL, which ends the caller's loop.
            return (uint)((int)pVar);
        }

        private uint GetNextVisibleSiblingFromSrcProject(IVsHierarchy srcHier, uint srcItemId)
        {
            Object pVar = null;
            srcHier.GetProperty(srcItemId, (int)__VSHPROPID.VSHPROPID_NextVisibleSibling, out pVar);

            return (uint)((int)pVar);
        }

        protected void WritePropertiesChildsRecursive(PropertiesNode properties, HierarchyNode destNode)
        {
            // Stops when the source node is missing, has no captured children, or the destination
            // is missing.
            if (properties == null || properties.Children.Count == 0 || destNode == null)
            {
                return;
            }

            int i = 0;
            //
            // Loop children
            //
            for (HierarchyNode child = destNode.FirstVisibleChild; child != null; child = child.NextVisibleSibling)
            {
                // Children are paired by position in visible order, and the loop ends at whichever
                // list runs out first. Example: with 2 captured children and 3 destination
                // children, the third destination child is left untouched.
                if (properties.Children.Count <= i)
                {
                    break;
                }

                // Descendants are written before the child's own values, in the same order as the
                // read.
                WritePropertiesChildsRecursive(properties.Children[i], child);
                WriteProperties(properties.Children[i].Properties, child);
                i++;
            }
        }
    }
    #region Helper Class

    /// <summary>
    /// ReadOnly Property Descriptor
    /// </summary>
    public class ReadOnlyPropertyDescriptor : PropertyDescriptor
    {
        /// <summary>
        /// The wrapped descriptor, to which every member except IsReadOnly delegates.
        /// </summary>
        private PropertyDescriptor _propertyDescriptor;

        public ReadOnlyPropertyDescriptor(PropertyDescriptor pd)
            : base(pd)
        {
            _propertyDescriptor = pd;
        }

        public ReadOnlyPropertyDescriptor(PropertyDescriptor pd, Attribute[] attribs)
            : base(pd, attribs)
        {
            _propertyDescriptor = pd;
        }

        public override bool CanResetValue(object component)
        {
            return this._propertyDescriptor.CanResetValue(component);
        }

        public override Type ComponentType
        {
            get
            {
                return this._propertyDescriptor.ComponentType;
            }
        }

        public override Object GetValue(Object component)
        {
            return this._propertyDescriptor.GetValue(component);
        }

        public override bool IsReadOnly
        {
            get
            {
                // Always reports read-only, whatever the wrapped descriptor says; WriteProperties
                // above skips descriptors that report read-only.
                return true;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return this._propertyDescriptor.PropertyType;
            }
        }

        public override void ResetValue(object component)
        {
            this._propertyDescriptor.ResetValue(component);
        }

        public override void SetValue(object component, Object value)
        {
            this._propertyDescriptor.SetValue(component, value);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return this._propertyDescriptor.ShouldSerializeValue(component);
        }
    }

    /// <summary>
    /// Attribute to specify a TypeConverter for a specific property on an object at design time.
    /// This is used to provide converter extensibility for properties on objects within a 
    /// PropertyPage.SelectedObjects array. This attribute defines a converter for the given
    /// property on the default target generated for the project type. The specified converter
    /// must derive from TypeConverter.
    /// Example of use:
    /// 
    /// [PropertyPageTypeConverter(typeof(MyLongToStringConverter))]
    /// int SomeLongProperty
    /// {
    ///     get { return someLongProperty; }
    ///     set { someLongProperty = value; }
    /// }
    /// 
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class PropertyPageTypeConverterAttribute : Attribute
    {
        private Type converterType; //the Type of the converter

        /// <summary>
        /// Constructor that takes the Type of the converter
        /// </summary>	
        public PropertyPageTypeConverterAttribute(Type type)
        {
            //save info
            converterType = type;
        }

        /// <summary>
        /// Direct access to the converter type
        /// </summary>
        public Type ConverterType
        {
            get { return converterType; }
        }
    };
    #endregion
}
