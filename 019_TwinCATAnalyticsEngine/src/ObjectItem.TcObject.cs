using System;
using Privalix.TwinCAT.TypeSystem;

namespace TwinCAT.Analytics.Engine
{
    public partial class ObjectItem
    {
        protected internal virtual void OnBeforeTcObjectChanged()
        {
            _tcObject.StateChanged -= _tcObject_StateChanged;
            RaisePropertyChanging("TcObject");
        }

        /// <summary>
        /// Follows the state of the new adapter and takes icon, image and description from its
        /// configuration, read as ModuleInfo reads them from a module class.
        /// </summary>
        protected internal virtual void OnTcObjectChanged()
        {
            // All three are cleared first, so nothing of the previous adapter survives when the
            // new one is null or lacks a property.
            _image = null;
            _icon = null;
            _description = null;
            if (_tcObject != null)
            {
                _tcObject.StateChanged += _tcObject_StateChanged;
                _icon = BitmapFromByteArray(_tcObject.Configuration.GetImageData(false) as byte[]);
                foreach (ITcModuleProperty property in _tcObject.Configuration.Properties)
                {
                    if (property.Name == "Description")
                    {
                        _description = property.Value;
                    }
                    else if (property.Name == "Image256x256")
                    {
                        _image = ImageFromByteArray(HexadecimalStringToByteArray(property.Value));
                    }
                }
                // Without an Image256x256 property, the icon serves as the large image too.
                if (_image == null) _image = _icon;
            }
            TcObjectChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("TcObject", true);
        }
    }
}
