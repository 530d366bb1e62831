using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.Control
{
	/// <summary>
	/// Typeconverter for the graphic library setting
	/// </summary>
	public class GraphicLibConverter : StringConverter
	{
		/// <summary>
        /// <see cref="StringConverter">StringConverter</see> for more information on this method
        /// </summary>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Exclusive values make the property editor offer only the list below, with no free
			// text entry.
			return true;
		}
		/// <summary>
        /// <see cref="StringConverter">StringConverter</see> for more information on this method
        /// </summary>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
        /// <see cref="StringConverter">StringConverter</see> for more information on this method
        /// </summary>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
            // Only GDI and DirectX are offered for selection. HMI can still be converted in both
            // directions but never appears in the list.
            GraphicLibrary[] src = new GraphicLibrary[2] { GraphicLibrary.GDI, GraphicLibrary.DirectX };
			return new StandardValuesCollection(src);
		}

		/// <summary>
        /// <see cref="StringConverter">StringConverter</see> for more information on this method
        /// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			try
			{
				if (value is GraphicLibrary graphicLibraryValue)
				{
					// Maps enum values to display names, so GDI shows as "GDI+". Values not listed
					// fall back to their enum name.
					switch (graphicLibraryValue)
					{
						case GraphicLibrary.GDI: return "GDI+";
						case GraphicLibrary.DirectX: return "DirectX";
                        case GraphicLibrary.HMI: return "HMI";
						default: return graphicLibraryValue.ToString();
					}
				}

				return base.ConvertTo(context, culture, value, destinationType);
			}
			catch (Exception)
			{
				// Any conversion failure yields null instead of throwing into the property editor.
				return null;
			}
		}

		/// <summary>
        /// <see cref="StringConverter">StringConverter</see> for more information on this method
        /// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			try
			{
				if (value is string graphicLibraryStringValue)
				{
                    // Display names are matched first and are case-sensitive. Enum names such as
                    // "GDI" are then accepted through TryParse.
                    if (graphicLibraryStringValue == "GDI+") return GraphicLibrary.GDI;
                    if (graphicLibraryStringValue == "DirectX") return GraphicLibrary.DirectX;
					if (graphicLibraryStringValue == "HMI") return GraphicLibrary.HMI;

                    if (Enum.TryParse(graphicLibraryStringValue, out GraphicLibrary graphicLibraryValue)) return graphicLibraryValue;
				}

				return base.ConvertFrom(context, culture, value);
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
