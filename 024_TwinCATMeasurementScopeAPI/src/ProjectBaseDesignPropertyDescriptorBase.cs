using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Class of MeasurementDesignPropertyDescriptorBase
    /// </summary>
    public class ProjectBaseDesignPropertyDescriptorBase : PropertyDescriptor, IPropertyDescriptor
    {
        private PropertyDescriptor property;

        /// <summary>
        /// Gets the element the property belongs to
        /// </summary>
        public MeasurementMemberBase Element { get; private set; }

        /// <summary>
        /// MeasurementDesignPropertyDescriptorBase constructor
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="element"></param>
        public ProjectBaseDesignPropertyDescriptorBase(PropertyDescriptor prop, MeasurementMemberBase element)
            : base(GetName(prop), GetAttributes(prop))
        {
            this.property = prop;
            this.Element = element;

            _displayName = prop.DisplayName;
            // The last DisplayNameAttribute wins unless a ResourceDisplayNameAttribute comes
            // first, which stops the search.
            foreach (var item in prop.Attributes.OfType<DisplayNameAttribute>())
            {
                _displayName = item.DisplayName;
                if (item is ResourceDisplayNameAttribute)
                    break;
            }
            _category = prop.Category;
            // Same rule as the display name, with ResourceCategoryAttribute taking precedence.
            foreach (var item in prop.Attributes.OfType<CategoryAttribute>())
            {
                _category = item.Category;
                if (item is ResourceCategoryAttribute)
                    break;
            }
            _isreadonly = prop.IsReadOnly;
            // Taken from the base descriptor once, and passed to editor lookups so handlers can
            // look at it.
            converter = base.Converter;
        }

        /// <summary>
        /// Gets the chaild properties
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
        {
            return base.GetChildProperties(instance, filter);
        }

        private string _displayName;

        /// <summary>
        /// Gets the Is browsable attribute
        /// </summary>
        public override bool IsBrowsable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the display Name
        /// </summary>
        public override string DisplayName
        {
            get { return _displayName; }
        }

        private bool _isreadonly;

        /// <summary>
        /// Gets if the element is readonly or
        /// </summary>
        public override bool IsReadOnly
        {
            get { return _isreadonly; }
        }

        private string _category;

        /// <summary>
        /// Gets the category
        /// </summary>
        public override string Category
        {
            get { return _category; }
        }

        private TypeConverter converter;

        /// <summary>
        /// Returns the converter of the Element.
        /// </summary>
        public override TypeConverter Converter
        {
            get { return converter; }
        }

        /// <summary>
        /// Gets the name hash code.
        /// </summary>
        protected override int NameHashCode
        {
            get
            {
                return this.Name.GetHashCode();
            }
        }

        /// <summary>
        /// Gets the component type
        /// </summary>
        public override Type ComponentType
        {
            get { return property.ComponentType; }
        }

        /// <summary>
        /// Gets the property type
        /// </summary>
        public override Type PropertyType
        {
            get { return property.PropertyType; }
        }

        /// <summary>
        /// Gets the value of the member
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override object GetValue(object component)
        {
            // Reads and writes always go to Element, not to the component passed in, so one
            // descriptor is tied to one member.
            return property.GetValue(Element);
        }

        /// <summary>
        /// Sets the valie of the member
        /// </summary>
        /// <param name="component"></param>
        /// <param name="value"></param>
        public override void SetValue(object component, object value)
        {
            // When this wrapper is writable but the inner property is marked read-only, the inner
            // ReadOnlyAttribute is switched off by reflection before the write. This changes the
            // shared attribute instance for everyone who uses it.
            if (!IsReadOnly && (property.IsReadOnly))
            {
                foreach (var item in property.Attributes)
                {
                    if (item is ReadOnlyAttribute)
                    {
                        item.GetType().GetField("isReadOnly", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(item, false);
                    }
                }
            }
            property.SetValue(Element, value);
        }

        /// <summary>
        /// Indicator of can reset value
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override bool CanResetValue(object component)
        {
            // Like GetValue and SetValue, reset is passed Element, not the caller's component.
            return property.CanResetValue(Element);
        }

        /// <summary>
        /// Resets the value of the member
        /// </summary>
        /// <param name="component"></param>
        public override void ResetValue(object component)
        {
            property.ResetValue(Element);
        }

        /// <summary>
        /// Indicator whether the value should be serialized
        /// </summary>
        /// <param name="component"></param>
        /// <returns></returns>
        public override bool ShouldSerializeValue(object component)
        {
            // Every writable property is reported as needing serialization, whatever its value.
            return !IsReadOnly;
        }

        /// <summary>
        /// The singelton used to tell the PropertyGrid which Editor should be used.
        /// </summary>
        public static event EventHandler<FindEditorArgs> EditorCreator;

        /// <summary>
        /// Gets the editor
        /// </summary>
        /// <param name="editorBaseType"></param>
        /// <returns></returns>
        public override object GetEditor(Type editorBaseType)
        {
            // Subscribers can pick an editor; if none sets ResultEditor, the default lookup is
            // used.
            if (EditorCreator != null)
            {
                FindEditorArgs args = new FindEditorArgs(editorBaseType, converter);
                EditorCreator(this, args);
                if (args.ResultEditor != null) return args.ResultEditor;
            }
            return base.GetEditor(editorBaseType);
        }

        /// <summary>
        /// Unlike the constructor, this takes the first CategoryAttribute and ignores resource
        /// categories.
        /// </summary>
        private static string GetCategory(PropertyDescriptor prop)
        {
            string category = prop.Category;
            foreach (var attr in prop.Attributes)
            {
                if (attr is CategoryAttribute)
                {
                    category = (attr as CategoryAttribute).Category;
                    break;
                }
            }
            return category;
        }

        private static string GetName(PropertyDescriptor prop)
        {
            string category = GetCategory(prop);
            string display = prop.DisplayName;
            // Example: category "Axis Settings" with display name "Max Value" gives
            // "Axis_Settings_Max_Value".
            return (category + "_" + display).Replace(' ', '_');
        }

        private static Attribute[] GetAttributes(PropertyDescriptor prop)
        {
            List<Attribute> attributes = new List<Attribute>();
            foreach (var item in prop.Attributes)
            {
                var atrr = item as Attribute;
                if (atrr != null)
                {
                    // Category, display name, description and read-only attributes are rebuilt as
                    // plain copies, so subclass types such as resource attributes are lost. All
                    // other attributes are passed on unchanged.
                    if (item is CategoryAttribute)
                    {
                        attributes.Add(new CategoryAttribute((item as CategoryAttribute).Category));
                    }
                    else if (item is DisplayNameAttribute)
                    {
                        attributes.Add(new DisplayNameAttribute((item as DisplayNameAttribute).DisplayName));
                    }
                    else if (item is DescriptionAttribute)
                    {
                        attributes.Add(new DescriptionAttribute((item as DescriptionAttribute).Description));
                    }
                    else if (item is ReadOnlyAttribute)
                    {
                        attributes.Add(new ReadOnlyAttribute((item as ReadOnlyAttribute).IsReadOnly));
                    }
                    else
                    {
                        attributes.Add(atrr);
                    }
                }
            }
            return attributes.ToArray();
        }
    }
}
