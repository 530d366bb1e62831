namespace TwinCAT.Measurement.Scope.API.Model
{
    // TwinCAT.Measurement
    using Measurement.ProjectBase;

    /// <summary>
    /// Gets the values from the timestamp collectors of members.
    /// </summary>
    public interface IValueToTimestampCollector
    {
        /// <summary>
        /// Gets the value for a sub member of the referenced interpreter.
        /// </summary>
        /// <param name="member">The member which has a value collector registered with the sub interpreter.</param>
        /// <param name="subAcquisitionInterpreter">The interpreter.</param>
        /// <returns>Returns the value of the given member for the interpreter.</returns>
        object GetSubInterpreterValue(MeasurementMemberBase member, AcquisitionInterpreter subAcquisitionInterpreter);

        /// <summary>
        /// Gets the value for a sub member.
        /// </summary>
        /// <param name="member">The member whose value is gotten.</param>
        /// <returns>Returns the value of the given member.</returns>
        object GetMemberValue(MeasurementMemberBase member);
    }
}
