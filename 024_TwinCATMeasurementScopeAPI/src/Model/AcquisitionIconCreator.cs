/*
 * Builds 16×16 icons for measurement symbols by stacking bitmap layers, and caches the icons under
 * a key made from every input. GetIcon builds the key. On a cache hit it returns a new Icon
 * wrapping the cached handle; otherwise CreateBitmap draws the layers that GetBitmaps picks, and
 * the result becomes an icon that is stored. Each cached entry has a reference count that GetIcon
 * raises on hits and RemoveRef lowers, and the entry is disposed and dropped once the count
 * reaches zero. ReadSymbolArea turns a symbol's "Area" property text into a SymbolArea value.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using TwinCAT.Scope2.Communications;
using TwinCAT.TargetBrowser.Utilities;
using TwinCAT.Scope2.Tools;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.TargetBrowser.Definition;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// Class to create the appropriate icons for all data types that can occur in measurements.
    /// </summary>
    public class AcquisitionIconCreator
    {
        #region private member
        /// <summary>
        /// Created lazily by Instance on first access; the private constructor leaves Instance as
        /// the only way to get an object.
        /// </summary>
        private static AcquisitionIconCreator _instance = null;
        /// <summary>
        /// Cache from the composite key to the icon and its reference count; it is static, so every
        /// caller shares it.
        /// </summary>
        private static Dictionary<string, IconRef> _knownIcons = new Dictionary<string, IconRef>();
        #endregion

        #region constructor
        /// <summary>
        /// Private constructor, required for singleton
        /// </summary>
        private AcquisitionIconCreator()
        {
            // Replaces the cache with a new empty dictionary when the instance is built, which
            // happens through Instance.
            _knownIcons = new Dictionary<string, IconRef>();
        }
        #endregion

        #region singleton-access
        /// <summary>
        /// Singleton-Acessor for AcquisitionIconCreator
        /// </summary>
        /// <returns>current instance of AcquisitionIconCreator</returns>
        public static AcquisitionIconCreator Instance
        {
            get
            {
                // The first get builds the instance and later gets return the same one.
                if (_instance == null)
                {
                    _instance = new AcquisitionIconCreator();
                }
                return _instance;
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Reads the area from a symbol
        /// </summary>
        /// <param name="sym">Symbol to read</param>
        /// <returns>Read SymbolArea or None</returns>
        private static SymbolArea ReadSymbolArea(TwinCAT.TargetBrowser.Definition.ISymbol sym)
        {
            // A null symbol or a null property collection yields None rather than throwing.
            if (sym == null)
                return SymbolArea.None;
            if (sym.Properties == null)
                return SymbolArea.None;
            TwinCAT.TargetBrowser.Definition.IProperty property = null;
            // Only the first property named "Area" counts, and the name comparison is exact and
            // case-sensitive.
            foreach (TwinCAT.TargetBrowser.Definition.IProperty p in sym.Properties)
                if (p.Name == "Area")
                {
                    property = p;
                    break;
                }
            if (property != null)
            {
                // The value must match one of these five names exactly; any other text, or a
                // missing Area property, falls through to None.
                if (property.Value == "Memory")
                    return SymbolArea.Memory;
                if (property.Value == "Retain")
                    return SymbolArea.Retain;
                if (property.Value == "Input")
                    return SymbolArea.Input;
                if (property.Value == "Output")
                    return SymbolArea.Output;
                if (property.Value == "Local")
                    return SymbolArea.Local;
            }
            return SymbolArea.None;
        }

        /// <summary>
        /// Creates an icon based on the symbol
        /// </summary>
        /// <param name="dataTypeCategory">The data type category</param>
        /// <param name="scopeDataType">The scope data type</param>
        /// <param name="location">The symbol area</param>
        /// <param name="enabled">If false a disabled icon is created</param>
        /// <param name="Key">The icon key (reference on return)</param>
        /// <param name="isSequence">Indicates whether the symbol is a sequence</param>
        /// <returns>the created icon</returns>
        public System.Drawing.Icon GetIcon(DataTypeCategory dataTypeCategory, Scope2DataType scopeDataType, SymbolArea location, bool enabled, ref string Key, bool isSequence = false)
        {
            Key = null;
            // Every input goes into the key, so icons that differ in any one of them are cached
            // separately; for example Array, INT16, Input, enabled and not a sequence give
            // "Array_INT16_Input_True_False".
            Key = dataTypeCategory.ToString() + "_" + scopeDataType.ToString() + "_" + location.ToString() + "_" + enabled.ToString() + "_" + isSequence.ToString(); 
            Icon icon = null;
            if (Key != null)
            {
                if (_knownIcons.ContainsKey(Key))
                {
                    Icon iconsrc = _knownIcons[Key].Icon;
                    try
                    {
                        // Reading Handle checks that the cached icon is still usable; if it
                        // throws, the catch drops that entry and execution falls through to build
                        // a new icon.
                        var h = iconsrc.Handle;
                        _knownIcons[Key].RefCount++;
                        // Each hit increments the count and hands out a new Icon object over the
                        // cached handle, not the cached object itself.
                        return Icon.FromHandle(iconsrc.Handle);
                    }
                    catch
                    {
                        _knownIcons.Remove(Key);
                    }
                }
            }
            // GetHicon creates an unmanaged icon handle from the drawn bitmap; the clone is the
            // icon that is kept and returned, so the temporary handle is then passed to
            // IconHelper.DestroyIcon.
            Icon ico = Icon.FromHandle(CreateBitmap(dataTypeCategory, scopeDataType, location, enabled, isSequence).GetHicon());
            icon = (Icon)ico.Clone();
            IconHelper.DestroyIcon(ico.Handle);

            if (Key != null)
            {
                // The check keeps Add from throwing if the key is already present.
                if (!_knownIcons.ContainsKey(Key))
                {
                    // The first caller receives the same Icon object that is stored; its starting
                    // count is whatever IconRef sets.
                    _knownIcons.Add(Key, new IconRef(icon));
                }
            }
            return icon;
        }


        /// <summary>
        /// Releases a reference on a cached icon and disposes it when it is no longer referenced
        /// </summary>
        /// <param name="Key">The icon key</param>
        public void RemoveRef(string Key)
        {
            // Keys that are not cached, including ones already released, are ignored.
            if (_knownIcons.ContainsKey(Key))
            {
                _knownIcons[Key].RefCount--;
                // At zero or below the icon is disposed and the entry removed, so a later GetIcon
                // with the same key builds a new icon.
                if (_knownIcons[Key].RefCount <= 0)
                {
                    try
                    {
                        // Any exception from Dispose is swallowed, and finally still removes the
                        // entry.
                        _knownIcons[Key].Icon.Dispose();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        _knownIcons.Remove(Key);
                    }
                }
            }
        }

        /// <summary>
        /// Draws each layer from GetBitmaps at the origin in list order onto a new 16×16 bitmap, so
        /// later layers paint over earlier ones; the disabled overlay goes last, on top of
        /// everything.
        /// </summary>
        public Bitmap CreateBitmap(DataTypeCategory dataTypeCategory, Scope2DataType scopeDataType, SymbolArea location, bool enabled, bool isSequence = false)
        {
            Bitmap original = new Bitmap(16, 16);
            // Sets the canvas to 96 dpi, which DrawImage with a point takes into account when
            // sizing each layer.
            original.SetResolution(96, 96);
            using (Graphics g = Graphics.FromImage(original))
            {
                List<Bitmap> bitmaps = GetBitmaps(dataTypeCategory, scopeDataType, location, isSequence);
                foreach (Bitmap bmp in bitmaps)
                {
                    g.DrawImage(bmp, new Point(0, 0));
                }
                if (!enabled)
                {
                    g.DrawImage(Resource.Disabled, new Point(0, 0));
                }
            }
            return original;
        }

        /// <summary>
        /// Collects the image layers for an icon
        /// </summary>
        /// <param name="dataTypeCategory">as symbol.DataType.Category</param>
        /// <param name="scopeDataType">as from SCope2DataType converter dependent on symbol.DataType.Category</param>
        /// <param name="location">The symbol area</param>
        /// <param name="isSequence">Indicates whether the symbol is a sequence</param>
        /// <returns></returns>
        private static List<Bitmap> GetBitmaps(DataTypeCategory dataTypeCategory, Scope2DataType scopeDataType, SymbolArea location, bool isSequence = false)
        {
            // Layers run bottom to top: the array base (arrays only), the primitive base for the
            // area, the type layers, the direction arrow, then the sequence marker. For example, a
            // non-array UINT32 in Output yields PrimitiveOutput, _32, Unsigned, OutputArrow.
            List<Bitmap> result = new List<Bitmap>();
            if (dataTypeCategory == DataTypeCategory.Array)
            {
                // Arrays get both bases, with the primitive base drawn above the array base.
                result.Add(ArrayPrimitiveImage(location));
            }
            result.Add(PrimitiveImage(location));
            switch (scopeDataType)
            {
                case Scope2DataType.BIT:
                    {
                        result.Add(Resource.Bool);
                        break;
                    }
                case Scope2DataType.INT16:
                    {
                        // Numeric types add a width layer, then a kind layer for signed integer,
                        // unsigned or float.
                        result.Add(Resource._16);
                        result.Add(Resource.Int);
                        break;
                    }
                case Scope2DataType.INT32:
                    {
                        result.Add(Resource._32);
                        result.Add(Resource.Int);
                        break;
                    }
                case Scope2DataType.INT64:
                    {
                        result.Add(Resource._64);
                        result.Add(Resource.Int);
                        break;
                    }
                case Scope2DataType.INT8:
                    {
                        result.Add(Resource._8);
                        result.Add(Resource.Int);
                        break;
                    }
                case Scope2DataType.REAL32:
                    {
                        result.Add(Resource._32);
                        result.Add(Resource.Float);
                        break;
                    }
                case Scope2DataType.REAL64:
                    {
                        result.Add(Resource._64);
                        result.Add(Resource.Float);
                        break;
                    }
                case Scope2DataType.UINT16:
                    {
                        result.Add(Resource._16);
                        result.Add(Resource.Unsigned);
                        break;
                    }
                case Scope2DataType.UINT32:
                    {
                        result.Add(Resource._32);
                        result.Add(Resource.Unsigned);
                        break;
                    }
                case Scope2DataType.UINT64:
                    {
                        result.Add(Resource._64);
                        result.Add(Resource.Unsigned);
                        break;
                    }
                case Scope2DataType.UINT8:
                    {
                        result.Add(Resource._8);
                        result.Add(Resource.Unsigned);
                        break;
                    }
                case Scope2DataType.IMAGE:
                    {
                        result.Add(Resource.ImageAcquisition);
                        break;
                    }
                // Unknown adds no type layer, so it shows only the base shape.
                case Scope2DataType.VOID:
                    {
                        break;
                    }
                default:
                    {
                        // Any other type gets the text layer only if the converter treats it as a
                        // string; otherwise it gets no type layer.
                        if (DataTypeConverter.IsString(scopeDataType))
                        {
                            result.Add(Resource.ab);
                        }
                        break;
                    }
            }
            // Only Input and Output add an arrow; the other areas show only through the base
            // shape.
            switch (location)
            {
                case SymbolArea.Input:
                    {
                        result.Add(Resource.InputArrow);
                        break;
                    }
                case SymbolArea.Output:
                    {
                        result.Add(Resource.OutputArrow);
                        break;
                    }
            }
            if (isSequence)
            {
                // The sequence marker is added last, so only the disabled overlay is drawn above
                // it.
                result.Add(Resource.Data);
            }
            return result;
        }

        /// <summary>
        /// Picks the base shape from the symbol area; Local, None and any other value share the
        /// plain Primitive image.
        /// </summary>
        private static Bitmap PrimitiveImage(SymbolArea location)
        {
            switch (location)
            {
                case SymbolArea.Retain:
                    {
                        return Resource.PrimitiveInfo;
                    }
                case SymbolArea.Input:
                    {
                        return Resource.PrimitiveInput;
                    }

                case SymbolArea.Local:
                    {
                        return Resource.Primitive;
                    }
                case SymbolArea.Memory:
                    {
                        return Resource.PrimitiveMerker;
                    }
                case SymbolArea.Output:
                    {
                        return Resource.PrimitiveOutput;
                    }
                default:
                    {
                        return Resource.Primitive;
                    }
            }
        }


        /// <summary>
        /// Array version of PrimitiveImage, with the same mapping from area to image, including the
        /// plain image for Local and other values.
        /// </summary>
        private static Bitmap ArrayPrimitiveImage(SymbolArea location)
        {
            switch (location)
            {
                case SymbolArea.Retain:
                    {
                        return Resource.ArrPrimitiveInfo;
                    }
                case SymbolArea.Input:
                    {
                        return Resource.ArrPrimitiveInput;
                    }

                case SymbolArea.Local:
                    {
                        return Resource.ArrPrimitive;
                    }
                case SymbolArea.Memory:
                    {
                        return Resource.ArrPrimitiveMerker;
                    }
                case SymbolArea.Output:
                    {
                        return Resource.ArrPrimitiveOutput;
                    }
                default:
                    {
                        return Resource.ArrPrimitive;
                    }
            }
        }
        #endregion
    }
}
