using System.IO;
using System.Linq;

namespace TwinCAT.Scope2.Tools
{
    /// <summary>
    /// Makes names (e.g. of channels) usable as file names.
    /// </summary>
    public static class CeanFileName
    {
        private static readonly char[] invalidChars = Path.GetInvalidFileNameChars().Union("\\/:*?\"<>|").ToArray();

        /// <summary>Each character that a file name may not hold becomes '_'.</summary>
        public static string CleanFileName(this string fileName)
        {
            return new string(fileName.Select(c => invalidChars.Contains(c) || char.IsControl(c) ? '_' : c).ToArray());
        }
    }
}
