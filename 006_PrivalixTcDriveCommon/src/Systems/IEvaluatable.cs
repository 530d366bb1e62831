namespace Privalix.TcDriveCommon.Systems
{
    /// <summary>
    /// Anything that reduces to a single double value.
    /// </summary>
    public interface IEvaluatable
    {
        /// <summary>
        /// Evaluates the parameter and returns the result
        /// </summary>
        /// <returns>the result of a evaluated parameter</returns>
        double Evaluate();
    }
}
