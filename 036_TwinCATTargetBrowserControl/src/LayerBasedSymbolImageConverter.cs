/*
 * Builds a layered icon for a symbol in the target browser. It reads the symbol's "Area" property
 * to choose a base tile, collects a list of bitmaps from the symbol's data type (or from its
 * category when no type object is present), and stacks them in list order into one frozen
 * DrawingImage. Results are cached in a static dictionary keyed by category, type name and area,
 * and any value that is not an ISymbol gets one shared folder icon. Every bitmap is made by
 * re-encoding a System.Drawing resource as PNG into a WPF BitmapImage.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TwinCAT.TargetBrowser.Definition;
using DType = System.Drawing;

namespace TwinCAT.TargetBrowser.Control
{
	internal class LayerBasedSymbolImageConverter : IValueConverter
	{
		/// <summary>
		/// Folder icon built on the first non-symbol value and then returned for every later one;
		/// it is static, so all converter instances share it.
		/// </summary>
		private static ImageSource _folder = null;
		/// <summary>
		/// Cache of finished icons shared by all instances and never emptied; a key looks like
		/// "Primitive_INT_Input" for category Primitive, type name INT and area Input.
		/// </summary>
		private static Dictionary<string, ImageSource> _knownImages = new Dictionary<string, ImageSource>();

		#region Layer info

		/// <summary>
		/// Memory area in which a symbol lives; None stands for a missing or unrecognised "Area"
		/// property and is drawn like Local.
		/// </summary>
		private enum SymbolArea
		: int
		{
			None=0,
			Retain = 1, 
			Local = 2,
			Input = 3,
			Memory = 4,
			Output = 5
		}

		/// <summary>
		/// Returns None for a null symbol, null properties, no property named "Area" or an
		/// unrecognised value; only the first "Area" property found is used.
		/// </summary>
		private static SymbolArea ReadSymbolArea(ISymbol sym)
		{
			if (sym == null)
				return SymbolArea.None;

			if (sym.Properties == null)
				return SymbolArea.None;

			// search for the area
			IProperty areaProp = null;
			foreach (IProperty prop in sym.Properties)
			{
				if (prop.Name == "Area")
				{
					areaProp = prop;
					break;
				}
			}

			// check
			if (areaProp != null)
			{
				// String == is an exact, case-sensitive match, so a value such as "memory" falls
				// through to None.
				if (areaProp.Value == "Memory")
					return SymbolArea.Memory;
				else if (areaProp.Value == "Retain")
					return SymbolArea.Retain;
				else if (areaProp.Value == "Input")
					return SymbolArea.Input;
				else if (areaProp.Value == "Output")
					return SymbolArea.Output;
				else if (areaProp.Value == "Local")
					return SymbolArea.Local;
			}

			return SymbolArea.None;
		}


		#endregion
		
		#region IValueConverter Members

		/// <summary>
		/// An ISymbol is answered from the cache when possible, otherwise its layer list is built,
		/// drawn, frozen and cached; every other value, null included, gets the folder icon.
		/// </summary>
		public object Convert(object o, Type type, object parameter, CultureInfo culture)
		{
			ISymbol symbol = o as ISymbol;
			if (symbol != null)
			{
				var location = ReadSymbolArea(symbol);

				var key = (string)null;
				// With a null or empty type name the key stays null, so such a symbol is neither
				// looked up nor stored and its icon is rebuilt on every call.
				if(!string.IsNullOrEmpty(symbol.TypeName))
				{
					key = symbol.Category.ToString() + "_" + symbol.TypeName + "_" + location.ToString();
				}

				if (key != null && _knownImages.ContainsKey(key))
					return _knownImages[key];

				
				// create symbol image

				DrawingGroup grp = new DrawingGroup();

				// Order matters: each drawing is added after the previous one, so later bitmaps
				// are painted over earlier ones, all anchored at the origin.
				var images = FromSymbol(symbol, location);
				foreach (BitmapImage img in images)
				{
					// Width and Height are in device-independent units, so each layer keeps its
					// own size and smaller layers cover only the top-left of larger ones.
					ImageDrawing p = new ImageDrawing(img, new Rect(0.0, 0.0, img.Width, img.Height));
					p.ImageSource = img;

					// add drawing to image
					grp.Children.Add(p);
				}

				// create drawing image
				System.Windows.Media.DrawingImage drImg = new DrawingImage(grp);

				// freeze it
				drImg.Freeze();


				// Only symbols with a key are stored, so the next call with the same category,
				// type name and area returns this same frozen instance.
				if (key != null && !_knownImages.ContainsKey(key))
					_knownImages.Add(key, drImg);

				// set image
				return drImg;
			}
			else
			{
				// create folder image
				if (_folder == null)
				{
					// create drawing group
					DrawingGroup grp = new DrawingGroup();

					// create images          
					BitmapImage first = ToBitmapSource(Properties.Resources.Compound);   
					// The compound tile is drawn first and the folder bitmap over it.
					ImageDrawing p = new ImageDrawing(first, new Rect(0.0, 0.0, first.Width, first.Height));
					grp.Children.Add(p);

					BitmapImage second = ToBitmapSource(Properties.Resources.Folder);   
					ImageDrawing q = new ImageDrawing(second, new Rect(0.0, 0.0, second.Width, second.Height));
					grp.Children.Add(q);

					// create drawing image
					_folder = new DrawingImage(grp);

					// freeze it
					_folder.Freeze();
				}

				// set image
				return _folder;
			}
		}

		/// <summary>
		/// Only one-way conversion exists; converting back throws.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion


		#region Symbok image computing based on layer

		/// <summary>
		/// Picks the primitive base tile for an area; None takes the default branch and gets the
		/// same tile as Local.
		/// </summary>
		private static BitmapImage PrimitiveImage(SymbolArea location)
		{
			switch (location)
			{
				case SymbolArea.Retain:
					return ToBitmapSource(Properties.Resources.PrimitiveInfo);
				case SymbolArea.Input:
					return ToBitmapSource(Properties.Resources.PrimitiveInput);
				case SymbolArea.Local:
					return ToBitmapSource(Properties.Resources.Primitive);
				case SymbolArea.Memory:
					return ToBitmapSource(Properties.Resources.PrimitiveMerker);
				case SymbolArea.Output:
					return ToBitmapSource(Properties.Resources.PrimitiveOutput);
			}

			return ToBitmapSource(Properties.Resources.Primitive);
		}

		/// <summary>
		/// Same area mapping as PrimitiveImage, but with the compound (structured) tiles.
		/// </summary>
		private static BitmapImage CompoundImage(SymbolArea location)
		{
			switch (location)
			{
				case SymbolArea.Retain:
					return ToBitmapSource(Properties.Resources.CompoundInfo);
				case SymbolArea.Input:
					return ToBitmapSource(Properties.Resources.CompoundInput);
				case SymbolArea.Local:
					return ToBitmapSource(Properties.Resources.Compound);
				case SymbolArea.Memory:
					return ToBitmapSource(Properties.Resources.CompoundMerker);
				case SymbolArea.Output:
					return ToBitmapSource(Properties.Resources.CompoundOutput);
			}

			return ToBitmapSource(Properties.Resources.Compound);
		}

		/// <summary>
		/// Array tile for arrays whose element type is primitive, chosen per area.
		/// </summary>
		private static BitmapImage ArrayPrimitiveImage(SymbolArea location)
		{
			switch (location)
			{
				case SymbolArea.Retain:
					return ToBitmapSource(Properties.Resources.ArrPrimitiveInfo);
				case SymbolArea.Input:
					return ToBitmapSource(Properties.Resources.ArrPrimitiveInput);
				case SymbolArea.Local:
					return ToBitmapSource(Properties.Resources.ArrPrimitive);
				case SymbolArea.Memory:
					return ToBitmapSource(Properties.Resources.ArrPrimitiveMerker);
				case SymbolArea.Output:
					return ToBitmapSource(Properties.Resources.ArrPrimitiveOutput);
			}

			return ToBitmapSource(Properties.Resources.ArrPrimitive);
		}

		/// <summary>
		/// Array tile for arrays of non-primitive elements, and the fallback for arrays whose
		/// element type is unknown.
		/// </summary>
		private static BitmapImage ArrayCompoundImage(SymbolArea location)
		{
			switch (location)
			{
				case SymbolArea.Retain:
					return ToBitmapSource(Properties.Resources.ArrCompoundInfo);
				case SymbolArea.Input:
					return ToBitmapSource(Properties.Resources.ArrCompoundInput);
				case SymbolArea.Local:
					return ToBitmapSource(Properties.Resources.ArrCompound);
				case SymbolArea.Memory:
					return ToBitmapSource(Properties.Resources.ArrCompoundMerker);
				case SymbolArea.Output:
					return ToBitmapSource(Properties.Resources.ArrCompoundOutput);
			}

			return ToBitmapSource(Properties.Resources.ArrCompound);
		}

		/// <summary>
		/// Guesses layers from the type name's prefix alone; IndexOf(...) == 0 means "starts with",
		/// matching is case-sensitive, and the name must not be null.
		/// </summary>
		private static List<BitmapImage> FromTypeName(string typeName, SymbolArea location)
		{
			// create a list of images
			List<BitmapImage> images = new List<BitmapImage>();

			// check some predefined type name
			if (typeName.IndexOf("STRING") == 0 || typeName.IndexOf("WSTRING") == 0)
			{
				// "WSTRING" needs its own test because it does not start with "STRING"; both get
				// the primitive tile with the text glyph on top.
				images.Add(PrimitiveImage(location));   
				images.Add(ToBitmapSource(Properties.Resources.ab));
			}
			else if (typeName.IndexOf("REFERENCE TO") == 0 || typeName.IndexOf("POINTER TO") == 0)
			{
				// A name such as "POINTER TO INT" gets only the pointer glyph, with no area tile
				// under it.
				images.Add(ToBitmapSource(Properties.Resources.Pointer));
			}
			else if (typeName.IndexOf("ARRAY") == 0)
			{
				// For a name such as "ARRAY [0..9] OF INT" only the compound array tile is used;
				// the element type in the name is not parsed.
				images.Add(ArrayCompoundImage(location));
			}
			else
			{
				// Any name not matched above is shown as a structured type.
				images.Add(CompoundImage(location));
				images.Add(ToBitmapSource(Properties.Resources.Struct));
			}

			// return image list
			return images;
		}

		/// <summary>
		/// Prefers the symbol's DataType object and falls back to its Category and TypeName; the
		/// area arrow is appended last so it is drawn on top. A null symbol gives an empty list
		/// with no arrow.
		/// </summary>
		private static List<BitmapImage> FromSymbol(ISymbol symbol, SymbolArea location)
		{
			// create a list of images
			List<BitmapImage> images = new List<BitmapImage>();

			// check for valid symbol
			if (symbol == null)
				return images;
            
			// check for data type information
			if (symbol.DataType != null)
			{
				// Worked example: an ARRAY OF INT in the Input area yields ArrPrimitiveInput,
				// PrimitiveInput, the 16-bit glyph and the Int glyph from FromType, then the input
				// arrow below.
				images.AddRange(FromType(symbol.DataType, location));
			}
			else
			{
				// check type category
				switch (symbol.Category)
				{
					case DataTypeCategory.None:
						// compute as much as you can after name and module id
						List<BitmapImage> primImgs = Primitive(symbol.TypeName, symbol.ByteSize, symbol.IsBitType, PrimitiveTypeFlags.None, location);
						if (primImgs.Count > 0)
						{
							images.AddRange(primImgs);
						}
						else
						{
							images.AddRange(FromTypeName(symbol.TypeName, location));
						}
						break;

					case DataTypeCategory.Primitive:
						images.AddRange(Primitive(symbol.TypeName, symbol.ByteSize, symbol.IsBitType, PrimitiveTypeFlags.None, location));
						break;

					case DataTypeCategory.Alias:
						// Without a DataType the aliased base type is unknown, so an alias is
						// drawn like a struct.
						images.Add(CompoundImage(location));
						images.Add(ToBitmapSource(Properties.Resources.Struct));
						break;

					case DataTypeCategory.Enum:
						images.Add(PrimitiveImage(location));
						images.Add(ToBitmapSource(Properties.Resources.Enum));
						break;

					case DataTypeCategory.Array:
						// Without a DataType the element type is unknown, so only the compound
						// array tile is shown.
						images.Add(ArrayCompoundImage(location));
						break;

					case DataTypeCategory.String:
					case DataTypeCategory.AnyString:
						images.Add(PrimitiveImage(location));
						images.Add(ToBitmapSource(Properties.Resources.ab));
						break;

					case DataTypeCategory.Struct:
					case DataTypeCategory.FunctionBlock:
					case DataTypeCategory.Function:
					case DataTypeCategory.StaticFunctionBlock:
						images.Add(CompoundImage(location));
						images.Add(ToBitmapSource(Properties.Resources.Struct));
						break;

					case DataTypeCategory.Pointer:
					case DataTypeCategory.Reference:
						// As in FromTypeName, no area tile is drawn under a pointer or reference
						// here.
						images.Add(ToBitmapSource(Properties.Resources.Pointer));
						break;

					case DataTypeCategory.Interface:
						images.Add(CompoundImage(location));
						images.Add(ToBitmapSource(Properties.Resources.Interface));
						break;

					default:
						images.Add(PrimitiveImage(location));
						images.Add(ToBitmapSource(Properties.Resources.Unknown));
						break;
				}
				
			}

			// add input/entry indicator
			switch (location)
			{
				// Only Input and Output get an arrow overlay; every other area adds nothing here.
				case SymbolArea.Input:
					images.Add(ToBitmapSource(Properties.Resources.InputArrow));
					break;

				case SymbolArea.Output:
					images.Add(ToBitmapSource(Properties.Resources.OutputArrow));
					break;
			}

			// return image list
			return images;
		}

		/// <summary>
		/// Recursive: an alias yields its base type's layers, an array its array tile followed by
		/// the element's layers, and a pointer or reference the target's layers with the pointer
		/// glyph on top. An alias or array with a null base type yields an empty list.
		/// </summary>
		private static List<BitmapImage> FromType(IDataType dType, SymbolArea location)
		{
			// create a list of images
			List<BitmapImage> images = new List<BitmapImage>();

			// check for valid type
			if (dType == null)
				return images;
            
			// create type check
			DataTypeCategory category = dType.Category;
			// Flags are read only for primitive types; every other category passes None, so the
			// name lists in IsFloat, IsUnsigned and IsInteger decide.
			PrimitiveTypeFlags flags = PrimitiveTypeFlags.None;
			if (category == DataTypeCategory.Primitive)
			{
				flags = dType.Flags;
			}

            // check type category
			switch (category)
			{
				case DataTypeCategory.None:
					// compute as much as you can after name and module id
					List<BitmapImage> primImgs = Primitive(dType.Name, dType.ByteSize, dType.IsBitType, flags, location);
					if (primImgs.Count > 0)
					{
						images.AddRange(primImgs);
					}
					else
					{
						images.AddRange(FromTypeName(dType.Name, location));
					}
					break;

				case DataTypeCategory.Primitive:
					images.AddRange(Primitive(dType.Name, dType.ByteSize, dType.IsBitType, flags, location));
					break;

				case DataTypeCategory.Alias:
					if (dType.BaseType != null)
					{
						images.AddRange(FromType(dType.BaseType, location));
					}
					break;

				case DataTypeCategory.Enum:
					images.Add(PrimitiveImage(location));
					images.Add(ToBitmapSource(Properties.Resources.Enum));
					break;

				case DataTypeCategory.Array:
					IDataType baseType = dType.BaseType;
					if (baseType != null)
					{
						// The array tile is drawn first and the element layers laid over it.
						if (baseType.IsPrimitive)
						{
							// Only the array tile depends on whether the element is primitive; the
							// element's own layers follow through the recursive call.
							images.Add(ArrayPrimitiveImage(location));
						}
						else
						{
							images.Add(ArrayCompoundImage(location));
						}
						images.AddRange(FromType(baseType, location));
					}
					break;

				case DataTypeCategory.String:
				case DataTypeCategory.AnyString:
					images.Add(PrimitiveImage(location));
					images.Add(ToBitmapSource(Properties.Resources.ab));
					break;

				case DataTypeCategory.Struct:
				case DataTypeCategory.FunctionBlock:
				case DataTypeCategory.Function:
				case DataTypeCategory.StaticFunctionBlock:
					images.Add(CompoundImage(location));
					images.Add(ToBitmapSource(Properties.Resources.Struct));
					break;

				case DataTypeCategory.Pointer:
				case DataTypeCategory.Reference:
					if (dType.BaseType != null)
					{
						images.AddRange(FromType(dType.BaseType, location));
					}
					// Added after the base type's layers, so the pointer glyph overlays the
					// pointed-to type's icon.
					images.Add(ToBitmapSource(Properties.Resources.Pointer));
					break;

				case DataTypeCategory.Interface:
					images.Add(CompoundImage(location));
					images.Add(ToBitmapSource(Properties.Resources.Interface));
					break;

				default:
					images.Add(PrimitiveImage(location));
					images.Add(ToBitmapSource(Properties.Resources.Unknown));
					break;
			}

			// return image list
			return images;
		}

		/// <summary>
		/// Chooses the size glyph from the byte size: 1 gives Bool when the type is a bit type or
		/// named exactly "BOOL", otherwise 8-bit; 2, 4, 8 and 10 give 16, 32, 64 and 80 bits; any
		/// other size, 0 included, gives Unknown.
		/// </summary>
		private static BitmapImage PrimitiveFromSizeAndName(int byteSize, bool isBitType, string typeName)
		{
			switch (byteSize)
			{
				case 1:
					if(isBitType || typeName == "BOOL")
					   return ToBitmapSource(Properties.Resources.Bool);
					else
					   return ToBitmapSource(Properties.Resources._8);

				case 2:
					return ToBitmapSource(Properties.Resources._16);

				case 4:
					return ToBitmapSource(Properties.Resources._32);

				case 8:
					return ToBitmapSource(Properties.Resources._64);

				case 10:
					return ToBitmapSource(Properties.Resources._80);

				default:
					return ToBitmapSource(Properties.Resources.Unknown);
			}
		}

		/// <summary>
		/// Always returns at least the area tile and a size glyph, plus one number-kind glyph.
		/// Float is tested before unsigned and integer, so the first match wins: "UDINT" with 4
		/// bytes in the Local area gives Primitive, 32-bit and Unsigned.
		/// </summary>
		private static List<BitmapImage> Primitive(string typeName, int byteSize, bool isBitType, PrimitiveTypeFlags flags, SymbolArea location)
		{
			// create a list of images
			List<BitmapImage> images = new List<BitmapImage>();

			// add base image for given "layer"
			images.Add(PrimitiveImage(location));

			// atdd size image
			images.Add(PrimitiveFromSizeAndName(byteSize, isBitType, typeName));

			// check if float, unsigned or signed
			if (IsFloat(typeName, flags))
			{
				images.Add(ToBitmapSource(Properties.Resources.Float));
			}
			else if (IsUnsigned(typeName, flags))
			{
				images.Add(ToBitmapSource(Properties.Resources.Unsigned));
			}
			else if (IsInteger(typeName, flags))
			{
				images.Add(ToBitmapSource(Properties.Resources.Int));
			}
			// return image list
			return images;
		}

        #region Some private helpers

		/// <summary>
		/// Each call re-encodes the resource to PNG in memory and decodes it into a new
		/// BitmapImage; nothing is cached at this level.
		/// </summary>
		private static BitmapImage ToBitmapSource(DType.Bitmap source)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				source.Save(ms, ImageFormat.Png);
				// Saving leaves the stream at its end; the decoder must start reading at position
				// 0.
				ms.Position = 0;
                
				BitmapImage result = new BitmapImage();
                result.BeginInit();
				result.StreamSource = ms;           
                // OnLoad makes EndInit read all pixels at once, which is required because the
                // stream is disposed when the using block ends.
                result.CacheOption = BitmapCacheOption.OnLoad;
                result.EndInit();

				return result;
			}
		}

        private static bool IsUnsigned(string typeName, PrimitiveTypeFlags flags)
        {
            // A set flag decides at once; otherwise the upper-cased name is matched, and a null
            // name matches nothing.
            if ((flags & PrimitiveTypeFlags.Unsigned) == PrimitiveTypeFlags.Unsigned)
                return true;
            string typeNameCp=(typeName ?? string.Empty).ToUpper();
            switch (typeNameCp)
            {
                // TwinCAT type names
                case "BYTE":
                // The bit-string types BYTE, WORD, DWORD and LWORD also count as unsigned and so
                // get the Unsigned glyph.
                case "WORD":
                case "DWORD":
                case "LWORD":
                case "UINT":
                case "USINT":
                case "UDINT":
                case "ULINT":

                // sized type names
                case "UINT8":
                case "UINT16":
                case "UINT32":
                case "UINT64":
                case "UINT128":
                    return true;
                    
                default:
                    return false;
            }
        }

        /// <summary>
        /// Matches only signed names; since Primitive tests IsUnsigned first, a type with both
        /// flags set is shown as unsigned.
        /// </summary>
        private static bool IsInteger(string typeName, PrimitiveTypeFlags flags)
        {
            if ((flags & PrimitiveTypeFlags.Integer) == PrimitiveTypeFlags.Integer)
                return true;
            string typeNameCp=(typeName ?? string.Empty).ToUpper();
            switch (typeNameCp)
            {
                // TwinCAT type names
                case "SINT":
                case "INT":
                case "DINT":
                case "LINT":

                // sized type names
                case "INT8":
                case "INT16":
                case "INT32":
                case "INT64":
                case "INT128":
                    return true;
                    
                default:
                    return false;
            }
        }

        /// <summary>
        /// Tested first in Primitive, so a set Float flag wins over both the Unsigned and the
        /// Integer flag.
        /// </summary>
        private static bool IsFloat(string typeName, PrimitiveTypeFlags flags)
        {
            if ((flags & PrimitiveTypeFlags.Float) == PrimitiveTypeFlags.Float)
                return true;
            string typeNameCp=(typeName ?? string.Empty).ToUpper();
            switch (typeNameCp)
            {
                // TwinCAT type names
                case "LREAL":
                case "DOUBLE":
                case "REAL":
                case "FLOAT":
                    return true;
                    
                default:
                    return false;
            }
        }


        #endregion

        #endregion

    }
}
