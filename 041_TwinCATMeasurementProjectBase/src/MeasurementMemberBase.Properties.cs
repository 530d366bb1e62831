using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// Property view of a member: the attributes declared on its properties, changed at run time
    /// by SetBrowsable, SetReadOnly, SetDisplayName, SetCategory, SetDescription and SetConverter
    /// from UpdatePropertyAttributes. A VisibleAttribute fixes the visibility of its property.
    /// </summary>
    public abstract partial class MeasurementMemberBase : ICustomTypeDescriptor
    {
        /// <summary>
        /// Each null field means the attribute declared on the property applies.
        /// </summary>
        private sealed class PropertySettings
        {
            public bool? Browsable;
            public bool? ReadOnly;
            public string DisplayName;
            public string Category;
            public string Description;
            public Type Converter;
        }

        [NonSerialized]
        private Dictionary<string, PropertySettings> propertySettings;
        [NonSerialized]
        private bool propertyAttributesValid;

        public event EventHandler PropertyAttributesChanged;
        public event EventHandler RefreshPropertyGrid;

        /// <summary>
        /// Sets the run-time attributes of the properties; overrides call the base first and
        /// then change the attributes of their own properties.
        /// </summary>
        public virtual void UpdatePropertyAttributes()
        {
            // Settings left from an earlier state are dropped, so only what overrides set afresh
            // stays.
            propertySettings?.Clear();
        }

        /// <summary>
        /// Recomputes the run-time attributes and tells the property view.
        /// </summary>
        protected void OnPropertyAttributesChanged()
        {
            // Nothing is recomputed here. The next GetProperties calls UpdatePropertyAttributes,
            // because the flag is now false.
            propertyAttributesValid = false;
            PropertyAttributesChanged?.Invoke(this, EventArgs.Empty);
            RaiseRefreshPropertyGrid();
        }

        protected void RaiseRefreshPropertyGrid()
        {
            RefreshPropertyGrid?.Invoke(this, EventArgs.Empty);
        }

        private void ForEach(string[] names, Action<PropertySettings> set)
        {
            // A null array does nothing, and null names in it are skipped.
            if (names == null)
                return;
            if (propertySettings == null)
                propertySettings = new Dictionary<string, PropertySettings>();
            foreach (var n in names.Where(x => x != null))
            {
                // A name given again reuses its entry. Each setter only overwrites its own field,
                // so the other settings stay.
                if (!propertySettings.TryGetValue(n, out var s))
                    propertySettings[n] = s = new PropertySettings();
                set(s);
            }
        }

        protected void SetBrowsable(bool browsable, params string[] propertyNames)
        {
            ForEach(propertyNames, s => s.Browsable = browsable);
        }

        protected void SetReadOnly(bool readOnly, params string[] propertyNames)
        {
            ForEach(propertyNames, s => s.ReadOnly = readOnly);
        }

        protected void SetDisplayName(string displayName, params string[] propertyNames)
        {
            ForEach(propertyNames, s => s.DisplayName = displayName);
        }

        /// <summary>
        /// Sets the display name of a property of the member given, or of this member.
        /// </summary>
        protected void SetDisplayName(string displayName, string propertyName, object member)
        {
            (member as MeasurementMemberBase ?? this).SetDisplayName(displayName, new[] { propertyName });
        }

        protected void SetCategory(string category, params string[] propertyNames)
        {
            ForEach(propertyNames, s => s.Category = category);
        }

        protected void SetDescription(string description, params string[] propertyNames)
        {
            ForEach(propertyNames, s => s.Description = description);
        }

        protected void SetConverter(Type converterType, params string[] propertyNames)
        {
            ForEach(propertyNames, s => s.Converter = converterType);
        }

        /// <summary>
        /// Drops run-time display names and descriptions, so the declared ones show again.
        /// </summary>
        protected void ResetDisplayNameAndDescrition(params string[] propertyNames)
        {
            ForEach(propertyNames, s =>
            {
                // Null makes the descriptor fall back to the declared name and description.
                s.DisplayName = null;
                s.Description = null;
            });
        }

        /// <summary>
        /// The properties the property view shows, with their run-time attributes applied.
        /// </summary>
        public PropertyDescriptorCollection GetVisibleProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[] { BrowsableAttribute.Yes });
        }

        private PropertyDescriptorCollection GetMemberProperties(Attribute[] attributes)
        {
            if (!propertyAttributesValid)
            {
                // The flag is set before the update. If UpdatePropertyAttributes reads the
                // properties itself, it then gets no endless recursion.
                propertyAttributesValid = true;
                UpdatePropertyAttributes();
            }
            var result = new List<PropertyDescriptor>();
            // With noCustomTypeDesc true the reflected properties are read without calling back
            // into this ICustomTypeDescriptor.
            foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this, true))
            {
                PropertySettings s = null;
                propertySettings?.TryGetValue(pd.Name, out s);
                var visible = pd.Attributes[typeof(VisibleAttribute)] as VisibleAttribute;
                // Precedence: a VisibleAttribute, then the run-time setting, then the declared
                // Browsable.
                bool browsable = visible?.Visible ?? s?.Browsable ?? pd.IsBrowsable;
                var wrapped = new MemberPropertyDescriptor(pd, browsable, s?.ReadOnly, s?.DisplayName, s?.Category, s?.Description, s?.Converter);
                // Only a BrowsableAttribute in the filter is used, and it is compared with the
                // run-time visibility. Any other filter attribute is ignored.
                var filter = attributes?.OfType<BrowsableAttribute>().FirstOrDefault();
                if (filter != null && browsable != filter.Browsable)
                    continue;
                result.Add(wrapped);
            }
            return new PropertyDescriptorCollection(result.ToArray());
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);
        string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);
        /// <summary>
        /// The component name is the member's Name.
        /// </summary>
        string ICustomTypeDescriptor.GetComponentName() => Name;
        TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(this, true);
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() => GetMemberProperties(null);
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) => GetMemberProperties(attributes);
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => this;

        /// <summary>
        /// A property of a member with its run-time attributes.
        /// </summary>
        private sealed class MemberPropertyDescriptor : PropertyDescriptor
        {
            private readonly PropertyDescriptor inner;
            private readonly bool? readOnly;
            private readonly string displayName;
            private readonly string category;
            private readonly string description;
            private readonly Type converterType;

            public MemberPropertyDescriptor(PropertyDescriptor inner, bool browsable, bool? readOnly, string displayName, string category, string description, Type converterType)
                : base(inner, new Attribute[] { new BrowsableAttribute(browsable) })
            {
                this.inner = inner;
                this.readOnly = readOnly;
                this.displayName = displayName;
                this.category = category;
                this.description = description;
                this.converterType = converterType;
            }

            public override Type ComponentType => inner.ComponentType;
            /// <summary>
            /// A null run-time value falls back to the inner descriptor.
            /// </summary>
            public override bool IsReadOnly => readOnly ?? inner.IsReadOnly;
            public override Type PropertyType => inner.PropertyType;
            public override string DisplayName => displayName ?? inner.DisplayName;
            public override string Category => category ?? inner.Category;
            public override string Description => description ?? inner.Description;

            /// <summary>
            /// Each read creates a new converter instance. The converter type needs a public
            /// parameterless constructor, or the call throws.
            /// </summary>
            public override TypeConverter Converter =>
                converterType != null ? (TypeConverter)Activator.CreateInstance(converterType) : inner.Converter;

            public override bool CanResetValue(object component) => inner.CanResetValue(component);
            public override object GetValue(object component) => inner.GetValue(component);
            public override void ResetValue(object component) => inner.ResetValue(component);
            public override void SetValue(object component, object value) => inner.SetValue(component, value);
            public override bool ShouldSerializeValue(object component) => inner.ShouldSerializeValue(component);
        }
    }
}
