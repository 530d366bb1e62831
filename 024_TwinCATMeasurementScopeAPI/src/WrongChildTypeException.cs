namespace TwinCAT.Measurement.Scope.API;

using System;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;

/// <summary>
/// Thrown when a wrong child type is added to generic container.
/// </summary>
public class WrongChildTypeException : Exception
{
    /// <summary>
    /// Gets the container where the wrong type was added
    /// </summary>
    public MeasurementMemberContainerBase Container { get; private set; }
    /// <summary>
    /// Gets the child, that has a wrong type
    /// </summary>
    public MeasurementMemberBase Child { get; private set; }

    /// <summary>
    /// Creates a new instance of <see cref="WrongChildTypeException"/>
    /// </summary>
    /// <param name="Container">specifies the wrong container</param>
    /// <param name="Child">specifies the wrong child</param>
    public WrongChildTypeException(MeasurementMemberContainerBase Container, MeasurementMemberBase Child)
    {
            // Message is built lazily from these values, so a null Container or Child makes
            // reading Message throw a NullReferenceException.
            this.Container = Container;
            this.Child = Child;
    }
        /// <inheritdoc />
    public override string Message => string.Format(Resource.Exception_WrongChildType, this.Child.GetType().Name, this.Container.Name, this.Container.GetType().Name);
}
