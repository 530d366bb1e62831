namespace TwinCAT.Measurement.Scope
{
    using TwinCAT.Measurement.ProjectBase;
    using TwinCAT.Measurement.Scope.API.Properties;

    /// <summary>
    /// The class represents the display name attribute based on resource file support.
    /// </summary>
    public class ResourceDisplayNameAttribute : BaseResourceDisplayNameAttribute
    {
        #region Public ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceDisplayNameAttribute"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="managerType">Type of the manager.</param>
        public ResourceDisplayNameAttribute(string name, System.Type managerType = null)
            : base(name, managerType)
        {
            // The key gets a ".DisplayName" suffix, e.g. "SampleTime" becomes
            // "SampleTime.DisplayName".
            this.name = string.Format("{0}.{1}", name, "DisplayName");
            // Replaces whatever manager the base chose from managerType with this assembly's
            // resources.
            this.Manager = Resource.ResourceManager;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceDisplayNameAttribute"/> class for the
        /// resource type given first; without a name the key is the name of the attributed member.
        /// </summary>
        /// <param name="managerType">Type of the manager.</param>
        /// <param name="name">The name.</param>
        public ResourceDisplayNameAttribute(System.Type managerType, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
            : this(name, managerType)
        {
        }

        /// <summary>
        /// Gets or sets the resource type named with the attribute.
        /// </summary>
        public System.Type Type { get; set; }

        #endregion
    }
}
