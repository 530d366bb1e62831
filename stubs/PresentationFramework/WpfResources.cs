// Stand-in for WPF's PresentationFramework at run time under Mono (see WpfWindow.cs): the resource dictionary that
// the picture base of the drive manager (045 PictureDbBase) loads its pictures from. No markup is read here: a
// dictionary keeps its source and the entries added to it, so a picture of a markup file is not found.
using System.Collections.Generic;

namespace System.Windows
{
    public class ResourceDictionary
    {
        private readonly Dictionary<object, object> entries = new Dictionary<object, object>();

        public Uri Source { get; set; }

        public object this[object key]
        {
            get { return entries.TryGetValue(key, out object value) ? value : null; }
            set { entries[key] = value; }
        }
    }
}
