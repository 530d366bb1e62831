namespace Privalix.TcDriveCommon.Unit
{
    /// <summary>
    /// Interface class for the Moving Style
    /// </summary>
    public interface IHasMoveStyle
    {
        /// <summary>
        /// Property for the Move Style.
        /// </summary>
        MoveStyle MovingStyle { get; set; }
    }

   /// <summary>
   /// Movement Style
   /// </summary>
    public enum MoveStyle
    {
        /// <summary>
        /// Values are 0 and 8, not consecutive; code that stores or casts the number must keep
        /// these exact values.
        /// </summary>
        Linear = 0,
        Rotary = 8
    }
}
