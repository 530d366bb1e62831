using System;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel.Design;

namespace CalreTra.TcDriveManager
{
    /// <summary>
    /// Dynamic menu command class 
    /// </summary>
    internal class DynamicItemMenuCommand : OleMenuCommand
    {
        // Hold a delegate to the matching function
        System.Predicate<int> matches;

        /// <summary>
        /// In this contructor we provide defaut values for 
        /// the creation of the base class 
        /// </summary>
        /// <param name="rootId">Root id</param>
        /// <param name="matches">Matches function pointer</param>
        /// <param name="invokeHandler">Event handler</param>
        public DynamicItemMenuCommand(CommandID rootId, 
                                      Predicate<int> matches, 
                                      EventHandler invokeHandler,
                                      EventHandler beforeQueryStatusHandler)
            : base(invokeHandler, null, beforeQueryStatusHandler, rootId)
        {
            // A null predicate is rejected here, before the first menu query calls it.
            if (null == matches)
            {
                throw new ArgumentNullException("matches");
            }
            this.matches = matches;
        }

        /// <summary>
        /// This overrides the default matches
        /// </summary>
        /// <param name="cmdId">menu id</param>
        /// <returns>Return true for a match</returns>
        public override bool DynamicItemMatch(int cmdId)
        {
            // MatchedCommandId keeps the actual id of the matched dynamic item so the handlers can
            // tell which item was chosen. It is reset to 0 when there is no match, so no earlier
            // id is kept.
            if (this.matches(cmdId))
            {
                this.MatchedCommandId = cmdId;
                return true;
            }
            this.MatchedCommandId = 0;
            return false;
        }
    }
}
