/*
 * Two extension methods turn an enum value into display text: GetDescription returns its
 * Description attribute text, and GetXmlEnumAttributeValueFromEnum returns its XmlEnum name, each
 * falling back to the member name. Both return null when T is not an enum type.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace CalreTra.TcDriveManagerUI.Helper
{
    public static class EnumHelper
    {
        public static string GetDescription<T>(this T enumValue)
            where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
                return null;

            var description = enumValue.ToString();
            // A value with no named member, such as a flag combination or a number outside the
            // enum, has no matching field; description then stays the ToString text.
            var fieldInfo = enumValue.GetType().GetField(enumValue.ToString());

            if (fieldInfo != null)
            {

                var attrs = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), true);
                if (attrs != null && attrs.Length > 0)
                    description = ((DescriptionAttribute)attrs[0]).Description;
            }
            return description;
        }

        public static string GetXmlEnumAttributeValueFromEnum<tenum>(this tenum value) where tenum : struct, IConvertible
        {
            var type = typeof(tenum);
            if (!type.IsEnum)
            {
                return null;
            }

            // For such a value GetMember returns an empty array, so this method returns null
            // rather than the ToString text.
            var memInfo = type.GetMember(value.ToString());
            var member = memInfo.FirstOrDefault();
            if (member == null)
            {
                return null;
            }

            var attribute = member.GetCustomAttributes(false)
                .OfType<XmlEnumAttribute>()
                .FirstOrDefault();
            if (attribute == null)
            {
                return value.ToString();
            }

            return attribute.Name;
        }
    }
}
