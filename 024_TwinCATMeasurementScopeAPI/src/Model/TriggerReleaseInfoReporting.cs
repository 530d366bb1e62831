using System;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Represents Trigger states for TwinCAT Scope View2.
    /// </summary>
    public class TriggerReleaseInfoReporting
    {
        /// <summary>
        /// Create TriggerReporting Object
        /// </summary>
        /// <param name="info">current trigger information</param>
        /// <param name="triggerGroupName">TriggerGroup name</param>
        public TriggerReleaseInfoReporting(TriggerReleaseInfo info, string triggerGroupName)
        {
            // The reference is kept as given, so later changes to the info show through this
            // object.
            this.TriggerReleaseInfo = info;
            this.TriggerGroupName = triggerGroupName;
        }
        /// <summary>
        /// Gets or sets an instance of TriggerReleaseInfo.
        /// </summary>
        public TriggerReleaseInfo TriggerReleaseInfo { get; set; }
        /// <summary>
        /// Gets or sets trigger group name
        /// </summary>
        public string TriggerGroupName { get; set; }
    }
}
