/*
 * Lazily builds one list holding the styles ResourceDictionary loaded from the TcDriveManager2UI
 * assembly via Application.LoadComponent on first read. Later reads return that same list
 * instance, so an entry any caller adds is seen by all callers.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace CalreTra.TcDriveManagerUI.Resources
{
    public static class SharedResourceDicManager
    {
        private static List<ResourceDictionary> _sharedDictionarys = null;

        public static List<ResourceDictionary> SharedDictionaryList
        {
            get
            {


                if (_sharedDictionarys == null)
                {
                    _sharedDictionarys = new List<ResourceDictionary>();
                    Uri uri = new Uri(@"/TcDriveManager2UI;component/Resources/Styles/PrivalixStyles.xaml", UriKind.Relative);
                    _sharedDictionarys.Add((ResourceDictionary) Application.LoadComponent(uri));
                }
                return _sharedDictionarys;
            }
        }

    }
}
