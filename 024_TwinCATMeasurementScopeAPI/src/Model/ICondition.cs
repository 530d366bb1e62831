namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// A condition that can be used inside of different Scope objects.
    /// </summary>
    public interface ICondition
    {
        /// <summary>
        /// The value represented by this condition.
        /// </summary>
        bool Value { get; }
    }
}
