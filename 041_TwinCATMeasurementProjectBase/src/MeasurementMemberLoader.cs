using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// Creates members from their XML (a file written by SaveToFile, or WriteToString).
    /// </summary>
    public static class MeasurementMemberLoader
    {
        public static MeasurementMemberBase ReadMember(string filePath, Type type, Assembly assembly)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                var member = Read(stream, type, assembly);
                if (member != null)
                    member.FilePath = filePath;
                return member;
            }
        }

        public static MeasurementMemberBase ReadMemberFromXmlConfig(string xml, Type type, Assembly assembly)
        {
            // The string is read as UTF-8 bytes.
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
                return Read(stream, type, assembly);
        }

        /// <summary>
        /// The class is the given type when it is a member class, else the one the root element
        /// names in the given assembly (or in any loaded one); null when there is none.
        /// </summary>
        private static MeasurementMemberBase Read(Stream stream, Type type, Assembly assembly)
        {
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true }))
            {
                // This skips the declaration and comments, so LocalName is the root element.
                reader.MoveToContent();
                // The given type is used only when it is a concrete member class. Otherwise the
                // root element decides.
                if (type == null || type.IsAbstract || !typeof(MeasurementMemberBase).IsAssignableFrom(type))
                    type = FindType(reader, assembly);
                if (type == null)
                    return null;
                // nonPublic is true, so a non-public parameterless constructor is enough.
                var member = (MeasurementMemberBase)Activator.CreateInstance(type, true);
                member.ReadXml(reader);
                return member;
            }
        }

        private static Type FindType(XmlReader reader, Assembly assembly)
        {
            string name = reader.LocalName;
            string assemblyName = reader.GetAttribute(MeasurementMemberBase.AssemblyAttribute);
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                // With an assembly attribute, only the assembly of that name and the given one are
                // searched. Without one, every loaded non-dynamic assembly is searched.
                if (a.IsDynamic || (assemblyName != null && a.GetName().Name != assemblyName && a != assembly))
                    continue;
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // An assembly that loads only in part is still searched. Its failed entries
                    // are null and are skipped below.
                    types = ex.Types;
                }
                // Types match by short name alone. The first match in enumeration order wins when
                // two assemblies hold the same name.
                foreach (var t in types)
                    if (t != null && t.Name == name && !t.IsAbstract && typeof(MeasurementMemberBase).IsAssignableFrom(t))
                        return t;
            }
            return null;
        }
    }
}
