// Stand-in for the TwinCAT.Utilities library (TwinCAT.Utilities.UI): layout state of controls
// and the design-time test.
namespace TwinCAT.Utilities.UI
{
    using System.ComponentModel;

    /// <summary>A control whose layout can be saved to a string and restored from it.</summary>
    public interface ISerializeLayoutState
    {
        string SerializeState();
        void DeserializeState(string state);
    }

    /// <summary>Tells whether controls run in a program (processing mode) or in a form designer.</summary>
    public static class DesignModeEvaluator
    {
        /// <summary>Makes ProcessingMode true even at design time.</summary>
        public static bool ForceProcessingMode { get; set; }

        public static bool ProcessingMode
        {
            get { return ForceProcessingMode || LicenseManager.UsageMode == LicenseUsageMode.Runtime; }
        }
    }
}
