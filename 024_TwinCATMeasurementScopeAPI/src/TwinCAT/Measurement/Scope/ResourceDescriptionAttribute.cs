namespace TwinCAT.Measurement.Scope
{
    using System.ComponentModel;
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Properties;

    /// <summary>
    /// The class represents the description attribute based on resource file support.
    /// </summary>
    [Localizable(true)]
    public class ResourceDescriptionAttribute : BaseResourceDescriptionAttribute
    {
        #region Private fields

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

        #region Public ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceDescriptionAttribute"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="managerType">Type of the manager.</param>
        public ResourceDescriptionAttribute(string name, System.Type managerType = null)
            : base(name, managerType)
        {
            // The resource key is the given name with ".Description" appended, e.g. "SampleTime"
            // becomes "SampleTime.Description"; this key is also what the getter returns when
            // lookup yields nothing.
            this.name = string.Format("{0}.{1}", name, "Description");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceDescriptionAttribute"/> class for the
        /// resource type given first; without a name the key is the name of the attributed member.
        /// </summary>
        /// <param name="managerType">Type of the manager.</param>
        /// <param name="name">The name.</param>
        public ResourceDescriptionAttribute(System.Type managerType, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
            : this(name, managerType)
        {
        }

        /// <summary>
        /// Gets or sets the resource type named with the attribute.
        /// </summary>
        public System.Type Type { get; set; }

        #endregion

        #region Protected overrides

        /// <summary>
        /// Gets the description stored in this attribute.
        /// </summary>
        /// <value>The string stored as the description. The default value for <see cref="T:System.ComponentModel.DescriptionAttribute" />, and
        ///   <see cref="T:System.ComponentModel.DescriptionAttribute" /> is an empty string ("").</value>
        public override string Description
        {
            get
            {
                try
                {
                    // A missing resource falls back to the key itself, so an untranslated entry
                    // shows as "Name.Description" rather than an empty string.
                    return Resource.ResourceManager.GetString(name) ?? this.name;
                }
                catch
                {
                    // Any exception from the resource lookup is swallowed and the key is returned
                    // instead, so the property grid never throws while reading a description.
                    return this.name;
                }
            }
        }

        #endregion

    }
}
