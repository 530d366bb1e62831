using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace TwinCAT.Measurement.ProjectBase
{
    /// <summary>
    /// XML form of a member, found by reflection: an element named after its class, holding one
    /// element per saved property (public read/write, or marked MeasurementSerializable; not
    /// XmlIgnore or Visible(false)) and, for containers, the SubMember element with the members.
    /// </summary>
    public abstract partial class MeasurementMemberBase : IXmlSerializable
    {
        public const string AssemblyAttribute = "Assembly";

        /// <summary>
        /// Raised before the member is written to a file, stream or string.
        /// </summary>
        public event EventHandler OnSaving;

        XmlSchema IXmlSerializable.GetSchema() => null;

        public virtual void WriteXml(XmlWriter writer)
        {
            WriteXml(writer, false);
        }

        /// <summary>
        /// Writes the member element; qualifyAssembly names the assembly of the class, which a
        /// reader needs for a class from another assembly than the container's.
        /// </summary>
        protected virtual void WriteXml(XmlWriter writer, bool qualifyAssembly)
        {
            writer.WriteStartElement(GetType().Name);
            if (qualifyAssembly)
                writer.WriteAttributeString(AssemblyAttribute, GetType().Assembly.GetName().Name);
            WriteAttributes(writer);
            foreach (var p in GetSerializableProperties(GetType()))
            {
                // A property without a value writes no element.
                object val = p.GetValue(this, null);
                if (val != null)
                    WriteProperty(p.Name, p.PropertyType, val, writer);
            }
            WriteContent(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Attributes of the member element besides the assembly (the project writes its version).
        /// </summary>
        protected virtual void WriteAttributes(XmlWriter writer)
        {
        }

        /// <summary>
        /// Content after the properties (containers write their members).
        /// </summary>
        internal virtual void WriteContent(XmlWriter writer)
        {
        }

        /// <summary>
        /// Reads the member element the reader stands on and leaves the reader after it.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            ReadAttributes(reader);
            bool wasReading = onReadXML;
            onReadXML = true;
            try
            {
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                    return;
                }
                int depth = reader.Depth;
                reader.Read();
                while (!reader.EOF && reader.Depth > depth)
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        reader.Read();
                        continue;
                    }
                    string name = reader.LocalName;
                    int childDepth = reader.Depth;
                    PropertyInfo pInfo = FindProperty(GetType(), name);
                    if (pInfo == null || !ReadElement(reader, pInfo, name))
                        reader.Skip();
                    // A property reader may stop on its own end tag or inside the element.
                    while (!reader.EOF && (reader.Depth > childDepth
                        || (reader.Depth == childDepth && reader.NodeType == XmlNodeType.EndElement && reader.LocalName == name)))
                        reader.Read();
                }
                if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)
                    reader.Read();
            }
            finally
            {
                onReadXML = wasReading;
            }
        }

        protected virtual void ReadAttributes(XmlReader reader)
        {
        }

        /// <summary>
        /// Reads one child element; false when it is no saved property of this member.
        /// </summary>
        internal virtual bool ReadElement(XmlReader reader, PropertyInfo pInfo, string name)
        {
            if (!IsSerializable(pInfo))
                return false;
            ReadXmlProperty(reader, pInfo, name);
            return true;
        }

        /// <summary>
        /// The property of the type with this name (the most derived one where a class hides one).
        /// </summary>
        protected virtual PropertyInfo FindProperty(Type type, string propertyName)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0)
                    return p;
            }
            return null;
        }

        /// <summary>
        /// The saved properties of a member class, in declaration order from the base class on.
        /// </summary>
        protected internal static IEnumerable<PropertyInfo> GetSerializableProperties(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                chain.Insert(0, t);
            var names = new HashSet<string>();
            foreach (var t in chain)
            {
                foreach (var p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (!names.Contains(p.Name) && p.GetIndexParameters().Length == 0)
                    {
                        var most = type.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(x => x.Name == p.Name)
                            .OrderByDescending(x => Depth(x.DeclaringType)).First();
                        if (IsSerializable(most))
                        {
                            names.Add(p.Name);
                            yield return most;
                        }
                    }
                }
            }
        }

        private static int Depth(Type t)
        {
            int d = 0;
            for (; t != null; t = t.BaseType)
                d++;
            return d;
        }

        /// <summary>The setter, also a private one of a base class (which the derived type's property does not show).</summary>
        private static MethodInfo SetMethod(PropertyInfo p) =>
            p.GetSetMethod(true) ?? p.DeclaringType.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.GetSetMethod(true);

        internal static bool IsSerializable(PropertyInfo p)
        {
            if (!p.CanRead || p.GetGetMethod() == null || p.Name == "SubMember")
                return false;
            if (typeof(Delegate).IsAssignableFrom(p.PropertyType))
                return false;
            bool forced = p.IsDefined(typeof(MeasurementSerializableAttribute), true);
            if (forced)
                return SetMethod(p) != null;
            if (p.GetSetMethod() == null || p.IsDefined(typeof(XmlIgnoreAttribute), true))
                return false;
            var visible = (VisibleAttribute)Attribute.GetCustomAttribute(p, typeof(VisibleAttribute), true);
            if (visible != null && !visible.Visible)
                return false;
            // Members and lists of members are saved as sub members.
            if (typeof(MeasurementMemberBase).IsAssignableFrom(p.PropertyType))
                return false;
            if (p.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(p.PropertyType)
                && typeof(MeasurementMemberBase).IsAssignableFrom(ElementType(p.PropertyType)))
                return false;
            return true;
        }

        #region Values

        /// <summary>
        /// Writes one property as an element; nothing for a null value.
        /// </summary>
        protected virtual void WriteProperty(string name, Type type, object val, XmlWriter writer)
        {
            if (val == null)
                return;
            writer.WriteStartElement(name);
            WriteValue(type, val, writer);
            writer.WriteEndElement();
        }

        private static void WriteValue(Type type, object val, XmlWriter writer)
        {
            if (val is MeasurementMemberBase member)
            {
                member.WriteXml(writer, true);
                return;
            }
            if (TryToText(type, val, out string text))
            {
                writer.WriteString(text);
                return;
            }
            var elementType = ElementType(type);
            if (elementType != null && val is IEnumerable items)
            {
                foreach (var item in items)
                {
                    writer.WriteStartElement(elementType.Name);
                    if (item != null)
                        WriteValue(elementType, item, writer);
                    writer.WriteEndElement();
                }
                return;
            }
            if (val is IXmlSerializable xml)
            {
                xml.WriteXml(writer);
                return;
            }
            new XmlSerializer(val.GetType()).Serialize(writer, val);
        }

        /// <summary>
        /// Reads the property element the reader stands on into the property; a value that cannot
        /// be read is reported as a warning and the property keeps its value.
        /// </summary>
        protected virtual void ReadXmlProperty(XmlReader reader, PropertyInfo pInfo, string name)
        {
            try
            {
                object value = ReadValue(reader, pInfo.PropertyType, pInfo.GetValue(this, null));
                SetMethod(pInfo).Invoke(this, new[] { value });
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidOperationException || ex is ArgumentException || ex is OverflowException || ex is TargetInvocationException)
            {
                RaiseMessage(string.Format("{0}.{1}: {2}", Title, name, (ex.InnerException ?? ex).Message), MessageEventArgs.MessageType.Warning);
            }
        }

        /// <summary>
        /// Reads the elements named elementName inside the property element as an array.
        /// </summary>
        protected T[] ReadXmlArrayProperty<T>(XmlReader reader, PropertyInfo pInfo, string elementName)
        {
            var list = new List<T>();
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return list.ToArray();
            }
            int depth = reader.Depth;
            reader.Read();
            while (!reader.EOF && reader.Depth > depth)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.LocalName == elementName)
                    list.Add((T)ReadValue(reader, typeof(T), null));
                else
                    reader.Read();
            }
            if (reader.NodeType == XmlNodeType.EndElement)
                reader.Read();
            return list.ToArray();
        }

        private object ReadValue(XmlReader reader, Type type, object current)
        {
            if (typeof(MeasurementMemberBase).IsAssignableFrom(type))
            {
                if (reader.IsEmptyElement)
                {
                    reader.Read();
                    return null;
                }
                reader.Read();
                reader.MoveToContent();
                if (!GetLoadType(reader, out _, out Type memberType))
                    throw new InvalidOperationException("Unknown member type " + reader.LocalName);
                var member = (MeasurementMemberBase)Activator.CreateInstance(memberType, true);
                member.ReadXml(reader);
                return member;
            }
            if (IsText(type))
                return FromText(type, reader.ReadElementContentAsString());
            var elementType = ElementType(type);
            if (elementType != null)
            {
                var items = new List<object>();
                if (reader.IsEmptyElement)
                    reader.Read();
                else
                {
                    int depth = reader.Depth;
                    reader.Read();
                    while (!reader.EOF && reader.Depth > depth)
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                            items.Add(ReadValue(reader, elementType, null));
                        else
                            reader.Read();
                    }
                    if (reader.NodeType == XmlNodeType.EndElement)
                        reader.Read();
                }
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++)
                        array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items)
                    list.Add(item);
                return list;
            }
            if (typeof(IXmlSerializable).IsAssignableFrom(type))
            {
                var xml = (IXmlSerializable)(current ?? Activator.CreateInstance(type, true));
                xml.ReadXml(reader);
                return xml;
            }
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return null;
            }
            reader.Read();
            reader.MoveToContent();
            return new XmlSerializer(type).Deserialize(reader);
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
                return type.GetElementType();
            if (type.IsGenericType && typeof(IList).IsAssignableFrom(type))
                return type.GetGenericArguments()[0];
            return null;
        }

        private static bool IsText(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(Guid)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Color) || type == typeof(Version))
                return true;
            if (ElementType(type) != null || typeof(IXmlSerializable).IsAssignableFrom(type))
                return false;
            var converter = TypeDescriptor.GetConverter(type);
            return converter.CanConvertTo(typeof(string)) && converter.CanConvertFrom(typeof(string))
                && converter.GetType() != typeof(TypeConverter) && converter.GetType() != typeof(CollectionConverter);
        }

        private static bool TryToText(Type type, object val, out string text)
        {
            text = null;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (!IsText(t) && !IsText(val.GetType()))
                return false;
            switch (val)
            {
                case string s: text = s; break;
                case bool b: text = XmlConvert.ToString(b); break;
                case double d: text = XmlConvert.ToString(d); break;
                case float f: text = XmlConvert.ToString(f); break;
                case DateTime dt: text = XmlConvert.ToString(dt, XmlDateTimeSerializationMode.RoundtripKind); break;
                case TimeSpan ts: text = XmlConvert.ToString(ts); break;
                case Guid g: text = g.ToString(); break;
                case Color c: text = c.IsNamedColor ? c.Name : "#" + c.ToArgb().ToString("X8", CultureInfo.InvariantCulture); break;
                case Enum e: text = e.ToString(); break;
                case IFormattable fm: text = fm.ToString(null, CultureInfo.InvariantCulture); break;
                default: text = TypeDescriptor.GetConverter(val.GetType()).ConvertToInvariantString(val); break;
            }
            return true;
        }

        private static object FromText(Type type, string text)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(string))
                return text;
            if (text.Length == 0 && Nullable.GetUnderlyingType(type) != null)
                return null;
            if (t.IsEnum)
                return Enum.Parse(t, text);
            if (t == typeof(bool))
                return XmlConvert.ToBoolean(text);
            if (t == typeof(double))
                return XmlConvert.ToDouble(text);
            if (t == typeof(float))
                return XmlConvert.ToSingle(text);
            if (t == typeof(DateTime))
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            if (t == typeof(TimeSpan))
                return XmlConvert.ToTimeSpan(text);
            if (t == typeof(Guid))
                return new Guid(text);
            if (t == typeof(Version))
                return new Version(text);
            if (t == typeof(Color))
                return text.StartsWith("#") ? Color.FromArgb(int.Parse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture)) : Color.FromName(text);
            if (t.IsPrimitive || t == typeof(decimal))
                return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
            return TypeDescriptor.GetConverter(t).ConvertFromInvariantString(text);
        }

        #endregion

        #region Member types

        /// <summary>
        /// The member class of the element the reader stands on: named by the element, looked up
        /// in the assembly its Assembly attribute names, else in the assemblies of this class and
        /// its base classes, else in all loaded assemblies.
        /// </summary>
        protected virtual bool GetLoadType(XmlReader reader, out Assembly asmbl, out Type type)
        {
            type = null;
            asmbl = null;
            string typeName = reader.LocalName;
            string assemblyName = reader.GetAttribute(AssemblyAttribute);
            var candidates = new List<Assembly>();
            if (!string.IsNullOrEmpty(assemblyName))
            {
                var named = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
                if (named == null)
                {
                    try
                    {
                        named = Assembly.Load(assemblyName);
                    }
                    catch (IOException)
                    {
                    }
                }
                if (named != null)
                    candidates.Add(named);
            }
            for (var t = GetType(); t != null; t = t.BaseType)
                if (!candidates.Contains(t.Assembly))
                    candidates.Add(t.Assembly);
            candidates.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(a => !candidates.Contains(a) && !a.IsDynamic));
            foreach (var a in candidates)
            {
                type = FindMemberType(a, typeName);
                if (type != null)
                {
                    asmbl = a;
                    return true;
                }
            }
            return false;
        }

        private static Type FindMemberType(Assembly assembly, string name)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(x => x != null).ToArray();
            }
            return types.FirstOrDefault(x => x.Name == name && !x.IsAbstract && typeof(MeasurementMemberBase).IsAssignableFrom(x));
        }

        /// <summary>
        /// Whether an element of an unknown class is skipped without a warning.
        /// </summary>
        protected virtual bool SupressUnknownMemberMessage(string TypeName)
        {
            return false;
        }

        #endregion

        #region Files, streams and strings

        /// <summary>
        /// The path of target relative to the folder basePath (or to the folder of the file
        /// basePath), e.g. for data files saved beside a project; target itself when it is on
        /// another drive.
        /// </summary>
        public static string GetRelativePath(string basePath, string target)
        {
            if (string.IsNullOrEmpty(basePath) || string.IsNullOrEmpty(target) || !Path.IsPathRooted(target))
                return target;
            var baseUri = new Uri(AsFolder(basePath));
            var targetUri = new Uri(Path.GetFullPath(target));
            if (baseUri.Scheme != targetUri.Scheme)
                return target;
            string relative = Uri.UnescapeDataString(baseUri.MakeRelativeUri(targetUri).ToString());
            return Path.IsPathRooted(relative) ? target : relative.Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// The full path of a path relative to the folder basePath (or to the folder of the file
        /// basePath); a rooted path stays as it is.
        /// </summary>
        public static string GetAbsolutePath(string basePath, string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath) || Path.IsPathRooted(relativePath) || string.IsNullOrEmpty(basePath))
                return relativePath;
            return Path.GetFullPath(Path.Combine(AsFolder(basePath), relativePath));
        }

        private static string AsFolder(string path)
        {
            string full = Path.GetFullPath(path);
            if (!Directory.Exists(full) && Path.HasExtension(full))
                full = Path.GetDirectoryName(full);
            return full.EndsWith(Path.DirectorySeparatorChar.ToString()) ? full : full + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The name a file of this member gets (without folder and suffix).
        /// </summary>
        public string GetFileName()
        {
            return FileSystemFriendlyTitle;
        }

        public virtual void SaveToFile(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                SaveToStream(stream);
            FilePath = filePath;
        }

        public virtual void SaveToStream(Stream stream)
        {
            OnSaving?.Invoke(this, EventArgs.Empty);
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false), CloseOutput = false };
            using (var writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                WriteXml(writer, true);
                writer.WriteEndDocument();
            }
            ClearUnsavedChanges();
        }

        public virtual string SaveToString()
        {
            using (var stream = new MemoryStream())
            {
                SaveToStream(stream);
                return new UTF8Encoding(false).GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// The XML of the member element alone, without document declaration.
        /// </summary>
        public string WriteToString()
        {
            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
                WriteXml(writer, true);
            return sb.ToString();
        }

        /// <summary>
        /// Reads this member from a file written by SaveToFile; FilePath is set to it.
        /// </summary>
        public void SetFromFile(string filePath)
        {
            _SetFromFile(filePath);
        }

        protected virtual void _SetFromFile(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                SetFromStream(stream);
            FilePath = filePath;
        }

        public virtual void SetFromStream(Stream stream)
        {
            using (var reader = XmlReader.Create(stream, new XmlReaderSettings { IgnoreWhitespace = true, IgnoreComments = true, CloseInput = false }))
            {
                reader.MoveToContent();
                ReadXml(reader);
            }
            RefreshAfterLoad();
        }

        public virtual void SetFromString(string document)
        {
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(document)))
                SetFromStream(stream);
        }

        /// <summary>
        /// After loading nothing is unsaved.
        /// </summary>
        protected virtual void RefreshAfterLoad()
        {
            ClearUnsavedChanges();
        }

        internal virtual void ClearUnsavedChanges()
        {
            UnsavedChanges = false;
        }

        /// <summary>
        /// Called after loading a file of another version (actualVersion) than the program's
        /// (currentVersion): the converted member is not saved in the current form yet.
        /// </summary>
        protected virtual void UpdateVersion(Version currentVersion, Version actualVersion)
        {
            UnsavedChanges = true;
        }

        internal void ApplyVersion(Version currentVersion, Version actualVersion)
        {
            UpdateVersion(currentVersion, actualVersion);
        }

        #endregion
    }
}
