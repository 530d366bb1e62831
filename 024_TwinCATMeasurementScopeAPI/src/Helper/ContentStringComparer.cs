using System;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// Compares texts by their content as the target names them: symbol names and texts that
    /// differ in case only are equal.
    /// </summary>
    internal static class ContentStringComparer
    {
        public static int CompareStrings(string x, string y)
        {
            return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }
    }
}
