using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Privalix.TcDriveUICommon.Resources
{
    /// <summary>
    /// Base of the picture databases of the drive-manager assemblies: the pictures that all of
    /// them share.
    /// </summary>
    public class PictureDbBase
    {
        private static ImageSource picNotAvailable;
        private static ImageSource privalixLogo;
        private static readonly Dictionary<Type, PictureDbBase> instances = new Dictionary<Type, PictureDbBase>();
        private readonly Dictionary<string, PicStruct> pictures;
        private readonly Dictionary<string, ImageSource> loaded = new Dictionary<string, ImageSource>();

        /// <summary>Where a picture is: the pack URI of a resource dictionary and the key of the picture in it.</summary>
        public struct PicStruct
        {
            public PicStruct(string uri, string key)
            {
                Uri = uri;
                Key = key;
            }

            public string Uri { get; }
            public string Key { get; }
        }

        public PictureDbBase() : this(new Dictionary<string, PicStruct>(), new Dictionary<string, string>()) { }

        protected PictureDbBase(Dictionary<string, PicStruct> pictures, Dictionary<string, string> substitutes)
        {
            this.pictures = pictures;
            Substitutes = substitutes;
        }

        /// <summary>Culture names mapped to the culture whose pictures they use.</summary>
        protected Dictionary<string, string> Substitutes { get; }

        protected IList<string> PictureNamesInternal => pictures.Keys.ToList();

        /// <summary>The one instance of a picture database type, made with its non-public constructor.</summary>
        protected static PictureDbBase GetInstance(Type type)
        {
            lock (instances)
            {
                if (!instances.TryGetValue(type, out PictureDbBase db))
                {
                    db = (PictureDbBase)Activator.CreateInstance(type, true);
                    instances[type] = db;
                }
                return db;
            }
        }

        /// <summary>
        /// The picture under a name, loaded once from its resource dictionary; the not-available picture
        /// for an unknown name or one whose dictionary cannot be loaded.
        /// </summary>
        protected ImageSource GetPictureInternal(string name)
        {
            if (name == null || !pictures.TryGetValue(name, out PicStruct pic))
                return GetPicNotAvailable();
            lock (loaded)
            {
                if (!loaded.TryGetValue(name, out ImageSource image))
                {
                    try
                    {
                        var dictionary = new ResourceDictionary { Source = new Uri(pic.Uri, UriKind.RelativeOrAbsolute) };
                        image = dictionary[pic.Key] as ImageSource;
                    }
                    catch (Exception)
                    {
                        image = null;
                    }
                    loaded[name] = image ?? GetPicNotAvailable();
                }
                return loaded[name];
            }
        }

        /// <summary>
        /// The logo of the banner: the maker's name on a dark blue bar, built once and frozen.
        /// </summary>
        public static ImageSource GetPrivalixLogo()
        {
            if (privalixLogo == null)
            {
                var text = new FormattedText("Privalix", System.Globalization.CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                    new Typeface("Segoe UI"), 20, Brushes.White, 1.0);
                var group = new DrawingGroup();
                group.Children.Add(new GeometryDrawing(Brushes.DarkBlue, null, new RectangleGeometry(new Rect(0, 0, 120, 32))));
                group.Children.Add(new GeometryDrawing(Brushes.White, null, text.BuildGeometry(new Point(8, 2))));
                var image = new DrawingImage(group);
                Freeze(image);
                privalixLogo = image;
            }
            return privalixLogo;
        }

        /// <summary>
        /// The picture shown where an article has no picture: a blank grey square, built once and
        /// frozen so that any thread may use it.
        /// </summary>
        /// <summary>Freezes a picture so that any thread may show it; Mono's WindowsBase cannot freeze, and there it stays as it is.</summary>
        private static void Freeze(Freezable image)
        {
            try { image.Freeze(); }
            catch (NotImplementedException) { }
        }

        public static ImageSource GetPicNotAvailable()
        {
            if (picNotAvailable == null)
            {
                var square = new GeometryDrawing(Brushes.LightGray, null, new RectangleGeometry(new Rect(0, 0, 64, 64)));
                var image = new DrawingImage(square);
                Freeze(image);
                picNotAvailable = image;
            }
            return picNotAvailable;
        }
    }
}
