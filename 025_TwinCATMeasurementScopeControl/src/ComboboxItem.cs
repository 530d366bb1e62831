namespace TwinCAT.Measurement.Scope.Control
{
    using TwinCAT.Analytics.DataScout;
    using TwinCAT.Measurement.Scope.Control.Properties;

    /// <summary>
    /// Provides a base class for comboboxes.
    /// </summary>
    /// <typeparam name="T">T object type.</typeparam>
    public class ComboboxItem<T> : TwinCAT.Measurement.ControlBaseModels.ModelBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComboboxItem{T}"/> class.
        /// </summary>
        /// <param name="value">item value</param>
        /// <param name="displayName">item name</param>
        public ComboboxItem(T value, string displayName)
        {
            // Value and display name are fixed at construction; there are no setters, so no change
            // notification is needed.
            this._value = value;
            this._displayName = displayName;
        }

        /// <summary>Gets the represented item value.</summary>
        public T Value { get { return this._value; } }
        /// <summary>The value.</summary>
        T _value;

        /// <summary>Gets the represented item display name.</summary>
        public string DisplayName { get { return this._displayName; } }
        /// <summary>The display name.</summary>
        string _displayName;
    }

    /// <summary>
    /// Shorthand description for a source time source.
    /// </summary>
    public class SourceTimesItem : ComboboxItem<TimeTrackCreation>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SourceTimesItem"/> class.
        /// </summary>
        /// <param name="value">item value</param>
        /// <param name="displayName">item name</param>
        public SourceTimesItem(TimeTrackCreation value, string displayName)
            : base(value, displayName)
        {
        }
    }
}
