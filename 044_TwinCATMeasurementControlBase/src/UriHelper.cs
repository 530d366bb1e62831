using System;
using System.Reflection;

namespace TwinCAT.Measurement.ControlBase
{
    /// <summary>
    /// Pack URIs of the XAML resources of an assembly.
    /// </summary>
    public static class UriHelper
    {
        /// <summary>
        /// The absolute pack URI of a resource of the assembly, e.g.
        /// pack://application:,,,/Name;component/folder/Dict.xaml.
        /// </summary>
        public static Uri CreateAbsolutePackUri(AssemblyName assemblyName, string path)
        {
            return new Uri(string.Format("pack://application:,,,/{0};component/{1}", assemblyName.Name, path.TrimStart('/')), UriKind.Absolute);
        }
    }
}
