using System;
using System.ComponentModel;
using System.Resources;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// Fixes whether a property of a member is shown in its property view and written to XML.
    /// Visible(false) hides it from both; Visible(true) shows it even where SetBrowsable hides
    /// the name. Without the attribute Browsable and SetBrowsable decide.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class VisibleAttribute : Attribute
    {
        public VisibleAttribute(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; private set; }
    }

    /// <summary>
    /// Writes a property to XML although its setter is not public.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class MeasurementSerializableAttribute : Attribute
    {
    }

    /// <summary>
    /// Whether the user may delete a member of this class from the hierarchy (the Delete command).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class DeletableFromUIHierarchyAttribute : Attribute
    {
        public DeletableFromUIHierarchyAttribute(bool deletable)
        {
            Deletable = deletable;
        }

        public bool Deletable { get; private set; }
    }

    /// <summary>
    /// Whether the properties of a member of this class are shown inline in its parent's view.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class InlineInParentVSPropertiesAttribute : Attribute
    {
        public InlineInParentVSPropertiesAttribute(bool inline)
        {
            Inline = inline;
        }

        public bool Inline { get; private set; }
    }

    /// <summary>
    /// Category text read by key from the resource manager of managerType (its static
    /// ResourceManager property); the key itself when there is none.
    /// </summary>
    /// <summary>
    /// Names a member class for the hierarchy of the development environment: its item name and
    /// the name shown there.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class MeasurementMemberAttribute : Attribute
    {
        public MeasurementMemberAttribute(string itemName, string devenvName)
        {
            ItemName = itemName;
            DevenvName = devenvName;
        }

        public string ItemName { get; private set; }

        public string DevenvName { get; private set; }
    }

    /// <summary>
    /// A property descriptor that stands for a property of a member.
    /// </summary>
    public interface IPropertyDescriptor
    {
        MeasurementMemberBase Element { get; }
    }

    public class BaseResourceCategoryAttribute : CategoryAttribute
    {
        public BaseResourceCategoryAttribute(string name, Type managerType = null)
            : base(name)
        {
            Manager = ResourceLookup.Find(managerType);
        }

        protected ResourceManager Manager { get; set; }

        protected override string GetLocalizedString(string value)
        {
            return ResourceLookup.Get(Manager, value) ?? value;
        }
    }

    /// <summary>
    /// Display name read by key (the protected name) from the resource manager; the key itself
    /// when there is none.
    /// </summary>
    public class BaseResourceDisplayNameAttribute : DisplayNameAttribute
    {
        protected string name;

        public BaseResourceDisplayNameAttribute(string name, Type managerType = null)
            : base(name)
        {
            this.name = name;
            Manager = ResourceLookup.Find(managerType);
        }

        protected ResourceManager Manager { get; set; }

        public override string DisplayName => ResourceLookup.Get(Manager, name) ?? name;
    }

    /// <summary>
    /// Description read by key from the resource manager; the key itself when there is none.
    /// </summary>
    public class BaseResourceDescriptionAttribute : DescriptionAttribute
    {
        private readonly string key;

        public BaseResourceDescriptionAttribute(string name, Type managerType = null)
            : base(name)
        {
            key = name;
            Manager = ResourceLookup.Find(managerType);
        }

        protected ResourceManager Manager { get; set; }

        public override string Description => ResourceLookup.Get(Manager, key) ?? key;
    }

    internal static class ResourceLookup
    {
        /// <summary>
        /// A generated resource class has a static ResourceManager property.
        /// </summary>
        internal static ResourceManager Find(Type managerType)
        {
            var prop = managerType?.GetProperty("ResourceManager",
                System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            return prop?.GetValue(null, null) as ResourceManager;
        }

        internal static string Get(ResourceManager manager, string key)
        {
            if (manager == null || key == null)
                return null;
            try
            {
                return manager.GetString(key);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }
    }
}
