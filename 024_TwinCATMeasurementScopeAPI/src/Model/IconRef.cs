using System.Drawing;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Holds an <c>Icon</c> together with the number of its current users.
    /// </summary>
    internal class IconRef
    {
        /// <summary>
        /// The referenced icon.
        /// </summary>
        public Icon Icon;

        /// <summary>
        /// Number of references to the icon.
        /// </summary>
        public int RefCount;

        /// <summary>
        /// Creates a new reference holder with a reference count of one.
        /// </summary>
        /// <param name="icon">The icon to be referenced.</param>
        public IconRef(Icon icon)
        {
            Icon = icon;
            // A new holder counts its creator as the first user, so the count starts at one rather
            // than zero.
            RefCount = 1;
        }

        /// <summary>
        /// Returns the reference count as string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shows only the current user count, which makes the holder easy to read in a
            // debugger.
            return RefCount.ToString();
        }
    }
}
