/*
 * Holds a file path as plain, unitless text with no extra behaviour.
 */
namespace Privalix.TcDriveCommon.Systems
{
    public class PathParameter : TextParameter
    {
        internal PathParameter(ParameterDefinition def) : base(def)
        {
        }
    }
}
