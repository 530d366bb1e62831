/*
 * Both classes add nothing to StringConverter and behave exactly like it.
 */
using System.ComponentModel;

namespace TwinCAT.Measurement.Scope.API
{
    public class PathEditor : StringConverter
    {
    }

    public class SelectPictureEditor : StringConverter
    {
    }
}
