using System;
using System.IO;
using System.Drawing;
using Privalix.TwinCAT.TypeSystem;

namespace TwinCAT.Analytics.Engine
{
    /// <summary>
    /// <para>
    /// Class represtents a global TwinCAT Analytics module.
    /// A module is a C++ class that is based on the parent class IAnalyticsModule.
    /// Modules have instances that are either statically loaded by TwinCAT Analytics
    /// or via a GUI configuration file.</para>
    /// <para>Each instance is based on a dynamic C++ DLL on the target, the module type.</para>
    /// <para>Each module type holds information about any instance that is instantiated
    /// from it. This information can be retrieved via the symbol view object.</para>
    /// <para>Module info holds the global information about such a module type. It is mainly
    /// cosnumed during the parameterization process in the UI.</para>
    /// </summary>
    public class ModuleInfo : IDisposable
    {
        ITcModuleInfo _modInfo;
        Image  _image;
        Bitmap _icon;
        string _description=null;

        /// <summary>
        /// The icon comes from the module's image data. The large image and the description come
        /// from its properties, and for a repeated property name the last one wins.
        /// </summary>
        internal ModuleInfo(ITcModuleInfo iModInfo)
        {
            _modInfo = iModInfo;
            Array _imgData = _modInfo.GetImageData(false);
            _icon = BitmapFromByteArray(_imgData as byte[]);
            foreach (ITcProperty property in _modInfo.Properties)
            {
                if (property.Name == "Description")
                {
                    _description = property.Value;
                }
                else if (property.Name == "Image256x256")
                {
                    byte[] _imgDataArr = HexadecimalStringToByteArray(property.Value);
                    _image = ImageFromByteArray(_imgDataArr);
                }
            }
            // Without an Image256x256 property, Image and Icon refer to the same Bitmap object.
            if (_image == null) _image = _icon; 
        }

        #region Utils
        private byte[] HexadecimalStringToByteArray(string input)
        {
            // Two characters form one byte, so an odd trailing character is ignored. For example,
            // "1A2" gives one byte, 0x1A. A non-hex pair makes Convert.ToByte throw
            // FormatException.
            int numberChars = input.Length;
            byte[] bytes = new byte[numberChars / 2];
            using (StringReader sr = new StringReader(input))
            {
                for (int i = 0; i < numberChars / 2; i++)
                    bytes[i] = Convert.ToByte(new string(new char[2] { (char)sr.Read(), (char)sr.Read() }), 16);
            }
            return bytes;
        }

        private Image ImageFromByteArray(byte[] arr)
        {
            // Null or empty data gives no image, and the constructor then falls back to the icon.
            if (arr == null || arr.Length==0) return null; 
            MemoryStream ms = new MemoryStream(arr);
            return Image.FromStream(ms);
        }

        private Bitmap BitmapFromByteArray(byte[] arr)
        {
            // Null or empty data gives a null Icon, and Image is then null too unless Image256x256
            // supplies one.
            if (arr ==null ||  arr.Length ==0) return null; 
            Bitmap bmp = new Bitmap(new MemoryStream(arr));
            // Magenta pixels become transparent, so magenta serves as the icon's background key.
            bmp.MakeTransparent(Color.Magenta);
            return bmp;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the class factory.
        /// </summary>
        public string ClassFactory
        {
            get { return _modInfo.ClassFactory; }
        }

        /// <summary>
        /// Gets the class ID of the module.
        /// </summary>
        public Guid Clsid
        {
            get { return _modInfo.Clsid; }
        }

        /// <summary>
        /// Gets the unique id (GUID) of the configuration settings. 
        /// </summary>
        public Guid ConfigId
        {
            get 
            {
                return _modInfo.ConfigId;
            }
        }

        /// <summary>
        /// Gets current TcModule group.
        /// </summary>
        public ITcGroupInfo Group
        {
            get { return _modInfo.GroupInfo; }
        }

        /// <summary>
        /// Gets the group name of the item.
        /// </summary>
        public string GroupName
        {
            get { return _modInfo.GroupInfo.DisplayName; }
        }

        /// <summary>
        /// Gets the unique identifier (GUID) of the item. 
        /// </summary>
        public Guid Guid
        {
            get { return _modInfo.Guid; }
        }

        /// <summary>
        /// Gets whether the module is hidden from users.
        /// </summary>
        public bool IsHidden
        {
            get { return _modInfo.IsHidden; }
        }

        /// <summary>
        /// Gets the short name of the item.  
        /// </summary>
        public string Name
        {
            get { return _modInfo.Name; }
        }

        /// <summary>
        /// Gets the directory path of the item.
        /// </summary>
        public string Path
        {
            get { return _modInfo.Path; }
        }

        /// <summary>
        /// Gets property collection of the item.
        /// </summary>
        public TcPropertyCollection Properties
        {
            get { return _modInfo.Properties; }
        }

        /// <summary>
        /// Gets the TwinCAT System Manager class name of the item
        /// always "TwinCAT Module Class".
        /// </summary>
        public string TcSmClass
        {
            get { return _modInfo.TcSmClass; }
        }

        /// <summary>
        /// Gets an Image of the item.
        /// </summary>
        public Image Image
        {
            get { return _image; }
        }

        /// <summary>
        /// Returns the Icon of the item, in 16x16 pixels.
        /// </summary>
        public Bitmap Icon
        {
            get { return _icon; }
        }

        /// <summary>
        /// Returns a short descriptive text about the Item.
        /// </summary>
        public string Description
        {
            get { return _description; }
        }

        /// <summary>
        /// Returns the user interface name of the item.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Falls back to Name when the display name is missing or its text is empty.
                if (_modInfo.DisplayName != null && !string.IsNullOrEmpty(_modInfo.DisplayName.Text))
                    return _modInfo.DisplayName.Text;
                return Name;
            }
        }

        /// <summary>
        /// Gets if instance was disposed
        /// </summary>
        public bool Disposed
        {
            get { return disposed; }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Perform a cleanup on this instance. 
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // When Image fell back to the icon, this also disposes the object returned by
                    // Icon; otherwise the icon is not disposed here.
                    if (_image != null)
                        _image.Dispose();
                    // Afterwards every property that reads through _modInfo throws
                    // NullReferenceException.
                    if (_modInfo != null)
                        _modInfo = null;
                }
            }
            disposed = true;

        }
        /// <summary>
        /// Implementation of the destructor
        /// </summary>
        ~ModuleInfo()
        {
            Dispose(false);
        }

        /// <summary>
        /// Commen dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Data

        /// <summary>
        /// Protected disposed status indicator.
        /// </summary>
        protected bool disposed = false;
        #endregion
    }
}
