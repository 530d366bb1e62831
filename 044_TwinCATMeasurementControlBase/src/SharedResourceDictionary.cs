using System;
using System.Collections.Generic;
using System.Windows;

namespace TwinCAT.Measurement.ControlBase
{
    /// <summary>
    /// A resource dictionary loaded once per Source and shared by all views that name it, so a
    /// value changed with UpdateValue reaches every one of them.
    /// </summary>
    public class SharedResourceDictionary : ResourceDictionary
    {
        private static readonly Dictionary<Uri, ResourceDictionary> shared = new Dictionary<Uri, ResourceDictionary>();
        private Uri sharedSource;

        /// <summary>
        /// Raised when a dictionary is loaded for the first time (with its Source).
        /// </summary>
        public static event EventHandler<Uri> ResourceAdded;

        public new Uri Source
        {
            get { return sharedSource; }
            set
            {
                sharedSource = value;
                ResourceDictionary dictionary;
                bool added = false;
                lock (shared)
                {
                    if (!shared.TryGetValue(value, out dictionary))
                    {
                        base.Source = value;
                        shared[value] = dictionary = this;
                        added = true;
                    }
                }
                if (!added)
                    MergedDictionaries.Add(dictionary);
                else
                    ResourceAdded?.Invoke(this, value);
            }
        }

        /// <summary>
        /// Sets a value in the shared dictionary of the source; false while none is loaded.
        /// </summary>
        public static bool UpdateValue(Uri source, string key, object value)
        {
            ResourceDictionary dictionary;
            lock (shared)
            {
                if (source == null || !shared.TryGetValue(source, out dictionary))
                    return false;
            }
            dictionary[key] = value;
            return true;
        }
    }
}
