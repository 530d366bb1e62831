using System.ComponentModel;

namespace TwinCAT.TargetBrowser.Utilities.Units
{
    /// <summary>
    /// Carries the value a property is about to take; a handler sets Cancel to reject it.
    /// </summary>
    public class ValidatingEventArgs : CancelEventArgs
    {
        public ValidatingEventArgs(object value)
        {
            this.Value = value;
        }

        public object Value { get; private set; }
    }
}
