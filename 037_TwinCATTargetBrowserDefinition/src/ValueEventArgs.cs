using System;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// Event arguments carrying a single value.
    /// </summary>
    public class ValueEventArgs<T> : EventArgs
    {
        public ValueEventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; private set; }
    }
}
