/*
 * Generic event arguments that hold one value given at construction; because the setter is
 * private, handlers can only read it, and ReportData raises them with strings.
 */
using System;

namespace TwinCAT.SupportInfoReport.Definition
{
    /// <summary>
    /// Event arguments carrying a single value.
    /// </summary>
    public class ValueEventArgs<T> : EventArgs
    {
        private T _value;

        public ValueEventArgs(T value)
        {
            this.Value = value;
        }

        public T Value
        {
            get
            {
                return this._value;
            }
            private set
            {
                this._value = value;
            }
        }
    }
}
