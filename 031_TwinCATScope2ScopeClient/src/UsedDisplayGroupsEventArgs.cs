using System;
using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// needed for an event raised by a trigger ... wants to know which display groups are needed to be cleared or adjusted 
    /// and passes back an information with this class.
    /// </summary>
    public class UsedDisplayGroupsEventArgs : EventArgs
    {
        /// <summary>
        /// Holds no duplicates; AddDisplayGroup checks before adding.
        /// </summary>
        List<DisplayGroup> usedDisplayGroups;

        /// <summary>
        /// the list of display groups
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<DisplayGroup> UsedDisplayGroups
        {
            get { return this.usedDisplayGroups.AsReadOnly(); }
        }

        /// <summary>
        /// set this to true to use all available display groups of the client
        /// </summary>
        public bool UseAllDisplayGroups
        { get; set; }

        /// <summary>
        /// adds a display group to the used display groups. The trigger will only
        /// starting to influence these displays and ignores the other
        /// </summary>
        /// <param name="displayGroup"></param>
        public void AddDisplayGroup(DisplayGroup displayGroup)
        {
            // Adding a group does not clear UseAllDisplayGroups. Handlers must set it to false for
            // the list to take effect.
            if (!this.usedDisplayGroups.Contains(displayGroup))
                this.usedDisplayGroups.Add(displayGroup);
        }

        /// <summary>
        /// constructer 
        /// </summary>
        public UsedDisplayGroupsEventArgs()
        {
            this.usedDisplayGroups = new List<DisplayGroup>();
            // Defaults to all groups, so a handler that does nothing leaves every display
            // affected.
            this.UseAllDisplayGroups = true;
        }
    }
}
