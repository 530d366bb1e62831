namespace TwinCAT.Measurement.Scope
{
    using System;
    using System.ComponentModel;
    using System.Reflection;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Properties;

    /// <summary>
    /// The class represents the category attribute based on resource file support.
    /// </summary>
    public class ResourceCategoryAttribute : BaseResourceCategoryAttribute
    {
        #region Private fields

        /// <summary>
        /// Keep base.categoryValue private field as copy
        /// </summary>
        private string scopeCategory;

        /// <summary>
        /// Backing field of the name.
        /// </summary>
        private string _name;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        private string name
        {
            get { return _name; }
            set { _name = value; }
        }

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceCategoryAttribute"/> class.
        /// </summary>
        /// <param name="name">The category name to use for the category.</param>
        /// <param name="managerType">Type of the manager.</param>
        public ResourceCategoryAttribute(string name, System.Type managerType = null)
            : base(name, managerType)
        {
            // Overrides any manager derived from managerType; lookups always go to this assembly's
            // resources.
            Manager = Resource.ResourceManager;
            // Kept unchanged, without a "Category." prefix; the lookups below add the prefix
            // themselves.
            this.name = name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceCategoryAttribute"/> class for the
        /// resource type given first; without a name the key is the name of the attributed member.
        /// </summary>
        /// <param name="managerType">Type of the manager.</param>
        /// <param name="name">The name.</param>
        public ResourceCategoryAttribute(System.Type managerType, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
            : this(name, managerType)
        {
        }

        /// <summary>
        /// Gets or sets the resource type named with the attribute.
        /// </summary>
        public System.Type Type { get; set; }

        #endregion

        /// <summary>
        /// Sets the category value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="descriptor">The descriptor.</param>
        private void setCategoryValue(string value, PropertyDescriptor descriptor)
        {
            // base.categoryValue private field in grand parent class of BaseResourceCategoryAttribute
            FieldInfo field = base.GetType().BaseType.BaseType.GetField("categoryValue", BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

            // Check if .NET parent class has categoryValue field
            // !NOTE: must not be null, when using private field names of parent .NET classes, they are occasionally renamed.
            if (field != null)
            {
                // A value such as "Base[$SUFFIX$]Key" is shown as "Base-" followed by the
                // localized text of "Category.Key".
                if (value.Contains("[$SUFFIX$]"))
                {
                    string[] values = value.Split(new string[] { "[$SUFFIX$]" }, StringSplitOptions.None);
                    // Only exactly one marker is handled; zero text after it, or several markers,
                    // drop through to the fallback below.
                    if (values.Length == 2)
                    {
                        string suffix = Manager.GetString("Category." + values[1]);
                        if (!string.IsNullOrEmpty(suffix))
                        {
                            value = values[0] + "-" + suffix;
                            // Writes the framework's own cached category so later reads return
                            // this text without localizing again.
                            field.SetValue(this, value);
                            // copy setting
                            scopeCategory = value;
                            return;
                        }
                    }
                }
                else
                {
                    string content = Manager.GetString("Category." + value);
                    if (!string.IsNullOrEmpty(content))
                    {
                        field.SetValue(this, content);
                        // copy setting
                        scopeCategory = content;

                        return;
                    }
                }

                // When setting does not exists, IgnoreCase handling and space removal as fallback
                Manager.IgnoreCase = true;
                // The fallback searches case-insensitively using the constructor name with spaces
                // removed, not the passed value; if that also fails the passed value is kept as
                // is. IgnoreCase stays switched on for the shared manager afterwards.
                value = Manager.GetString("Category." + name.Replace(" ", "")) ?? value;
                // copy settings
                this.scopeCategory = value;
                field.SetValue(this, value);
                return;
            }
        }

        /// <summary>
        /// Gets the localized string if it is supported in the ResX file, otherwise it returns the input
        /// </summary>
        /// <param name="value">The value to localize</param>
        /// <returns>Localized version of the value string.</returns>
        protected override string GetLocalizedString(string value)
        {
            // The result is cached in scopeCategory, so the resource lookup runs at most once per
            // instance unless an empty string was cached.
            if (string.IsNullOrEmpty(scopeCategory))
            {
                try
                {
                    Manager.IgnoreCase = true;
                    // Adds the "Category." prefix only if the name lacks it and strips spaces,
                    // e.g. "Trigger Settings" looks up "Category.TriggerSettings".
                    string localized_value = Manager.GetString((name.StartsWith("Category.") ? "" : "Category.") + name.Replace(" ", ""));
                    // A missing resource caches an empty string, which means the next call looks
                    // it up again.
                    scopeCategory = localized_value ?? "";
                }
                catch
                {
                    // On a lookup exception the raw name is cached and shown unlocalized.
                    scopeCategory = name;
                }
            }
            return scopeCategory;
        }
    }
}
