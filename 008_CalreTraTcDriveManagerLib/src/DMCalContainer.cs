/*
 * Wraps one DMCalc in a settable property, with no other logic.
 */
namespace CalreTra.TcDriveManagerLib
{
    public class DMCalContainer
    {
        public DMCalc Calc{ set; get; }
    }
}
