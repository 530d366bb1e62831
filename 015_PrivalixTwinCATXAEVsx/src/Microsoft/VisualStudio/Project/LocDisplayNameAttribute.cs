/*
 * A display-name attribute that stores a resource key and turns it into localized text each time
 * DisplayName is read, using the current UI culture.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Globalization;

namespace Microsoft.VisualStudio.Project
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited=false, AllowMultiple=false)]
    sealed class LocDisplayNameAttribute : DisplayNameAttribute
    {
        private string name;

        public LocDisplayNameAttribute(string name)
        {
            this.name = name;
        }

        public override string DisplayName
        {
            get
            {
                string str = SR.GetString(this.name, CultureInfo.CurrentUICulture);

                // When the key has no resource, debug builds raise an assertion and the raw key
                // itself is shown, so a missing entry never produces a null caption.
                if (str == null)
                {
                    Debug.Fail("String resource '" + this.name + "' is missing");
                    str = this.name;
                }

                return str;
            }
        }
    }
}
