/*
 * Finds the enum value whose Description attribute text, or whose field name when it has no such
 * attribute, equals the given string, returning the first match and throwing ArgumentException
 * when none matches.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Serialization;

namespace CalreTra.TcDriveManagerUI.Helper
{
    public class EnumExtension
    {

        public static T GetValueFromDescription<T>(string description) where T : Enum
        {
            foreach (var field in typeof(T).GetFields())
            {
                // A field that has a Description is matched only by that text, never by its name.
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T)field.GetValue(null);
                }
            }

            throw new ArgumentException("Not found.", nameof(description));
        }
    }
}
