namespace TwinCAT.Scope2.Communications
{
    using System;
    using System.Reflection;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Xml.Schema;


    /// <summary>
    /// ScopeSerializableBase
    /// </summary>
    public abstract class ScopeSerializableBase : IXmlSerializable
    {
        /// <summary>
        /// IXmlSerializable.GetSchema
        /// </summary>
        /// <returns>null</returns>
        public virtual XmlSchema GetSchema() { return null; }

        /// <summary>
        /// Implementation for ReadXml - read Scope XML confuguration file
        /// into object ( the same type of object is serialized first into file) 
        /// </summary>
        /// <param name="reader">Xml reader</param>
        public virtual void ReadXml(XmlReader reader)
        {
            // Properties are looked up on the runtime type, so derived classes get their own
            // element names matched without overriding this method.
            Type objectType = this.GetType();
            // Each pass handles one node at the current depth; child elements are consumed fully
            // by ReadXmlProperty or Skip, so the first EndElement met belongs to this object's own
            // element.
            while (reader.Read())
            {
                // End
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    // Moves past this object's closing tag so the caller continues on the
                    // following sibling rather than reading the same EndElement again.
                    reader.Read();
                    break;
                }
                // Start: read Element
                else if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    // Element names must match public property names exactly, case included; an
                    // element written as "title" for Title would be reported unknown and skipped.
                    var pInf = objectType.GetProperty(reader.Name);
                    if (pInf != null)
                    {
                        ReadXmlProperty(reader, pInf);
                    }
                    else
                    {
                        ScopeXmlSerializer.Message(String.Format("Skip unknown configuration node: '{0}/{1}'.", objectType.Name, reader.Name), MessageEventArgs.MessageType.Warning); 
                        // Skip consumes the whole unknown subtree, so nested elements inside it
                        // cannot be mistaken for properties of this object.
                        reader.Skip();
                    }
                }
            }
        }


        /// <summary>
        /// Implemenation to read and set the property of this object
        /// </summary>
        /// <param name="reader">Xml reader</param>
        /// <param name="pInfo">Property info</param>
        protected internal virtual void ReadXmlProperty(XmlReader reader, PropertyInfo pInfo)
        {
            // Each typed branch below reads the element text with ReadElementString, which also
            // moves the reader past the end tag, and leaves the property at its previous value
            // when parsing fails. That previous value is normally the constructor default.
            if (pInfo.PropertyType == typeof(System.Boolean))
            {
                string value = reader.ReadElementString();
                bool tValue;
                if (Boolean.TryParse(value, out tValue))
                {
                    pInfo.SetValue(this, tValue, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning);
                           
            }
            else if (pInfo.PropertyType == typeof(System.Byte))
            {
                string value = reader.ReadElementString();
                byte tValue;
                if (Byte.TryParse(value, out tValue))
                {
                    pInfo.SetValue(this, tValue, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                           
            }
            else if (pInfo.PropertyType == typeof(System.UInt16))
            {
                string value = reader.ReadElementString();
                ushort tValue;
                if (UInt16.TryParse(value, out tValue))
                {
                    pInfo.SetValue(this, tValue, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                           
            }
            else if (pInfo.PropertyType == typeof(System.UInt32))
            {
                string value = reader.ReadElementString();
                uint tValue;
                if (UInt32.TryParse(value, out tValue))
                {
                    pInfo.SetValue(this, tValue, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                           
            }
            else if (pInfo.PropertyType == typeof(System.UInt64))
            {
                string value = reader.ReadElementString();
                ulong tValue;
                if (UInt64.TryParse(value, out tValue))
                {
                    pInfo.SetValue(this, tValue, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                           
            }
            else if (pInfo.PropertyType == typeof(System.SByte))
            {
                string value = reader.ReadElementString();
                sbyte tValue;
                if (SByte.TryParse(value, out tValue))
                {
                    pInfo.SetValue(this, tValue, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                           
            }
            else if (pInfo.PropertyType == typeof(System.Int16))
            {
                string value = reader.ReadElementString();
                short tValue;
                if (Int16.TryParse(value, out tValue))
                {
                    pInfo.SetValue(this, tValue, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                           
            }
            else if (pInfo.PropertyType == typeof(System.Int32))
            {
                string value = reader.ReadElementString();
                int tValue;
                if (Int32.TryParse(value, out tValue))
                {
                    pInfo.SetValue(this, tValue, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                           
            }
            else if (pInfo.PropertyType == typeof(System.Int64))
            {
                string value = reader.ReadElementString();
                long tValue = 0;
                if (Int64.TryParse(value, out tValue))
                {
                    pInfo.SetValue(this, tValue, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                           
            }
            else if (pInfo.PropertyType == typeof(System.Single))
            {
                // Floating point values use the invariant culture so "0.5" reads the same on
                // machines whose culture uses a comma separator; WriteValue writes them in that
                // invariant form. The integer branches above parse with the current culture.
                NumberStyles style = NumberStyles.Float;
                IFormatProvider provider = CultureInfo.InvariantCulture;
                string value = reader.ReadElementString();
                float tValue = 0;
                if (Single.TryParse(value, style, provider, out tValue))
                {
                    pInfo.SetValue(this, tValue, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                           
            }
            else if (pInfo.PropertyType == typeof(System.Double))
            {
                NumberStyles style = NumberStyles.Float;
                IFormatProvider provider = CultureInfo.InvariantCulture;
                string value = reader.ReadElementString();
                double tValue = 0;
                if (Double.TryParse(value, style, provider, out tValue))
                {
                    pInfo.SetValue(this, tValue, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                           
            }
            else if (pInfo.PropertyType == typeof(System.Decimal))
            {
                NumberStyles style = NumberStyles.Float;
                IFormatProvider provider = CultureInfo.InvariantCulture;
                string value = reader.ReadElementString();
                decimal tValue = 0;
                if (Decimal.TryParse(value, style, provider, out tValue))
                {
                    pInfo.SetValue(this, tValue, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                           
            }
            else if (pInfo.PropertyType == typeof(System.String))
            {
                // Empty or whitespace-only text keeps the current value, so a string default such
                // as "Scope" or "default" survives an empty element; an empty string can therefore
                // never be restored from a file.
                string value = reader.ReadElementString();
                if (!String.IsNullOrWhiteSpace(value))
                {
                    pInfo.SetValue(this, value, null);
                }
            }

            else if (pInfo.PropertyType == typeof(System.Guid))
            {
                string value = reader.ReadElementString();
                Guid guid;
                if (Guid.TryParse(value, out guid))
                {
                    pInfo.SetValue(this, guid, null);
                }
                else ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                           
            }
            else if (pInfo.PropertyType.IsEnum)
            {
                string value = reader.ReadElementString();
                // WriteProperty writes flag combinations as space-separated names ("A, B" becomes
                // "A B"); turning spaces back into commas gives the form Enum.Parse accepts, for
                // example "A B" becomes "A,B".
                value = value.Replace(' ', ',');
                try
                {
                    // Parsing ignores case; numeric text is also accepted by Enum.Parse, even when
                    // it matches no defined member.
                    object typedVal = Enum.Parse(pInfo.PropertyType, value, true);
                    pInfo.SetValue(this, typedVal, null);
                }
                catch (Exception)
                {
                    ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                }
            }
            else if (pInfo.PropertyType.IsSerializable && 
                     pInfo.PropertyType.GetInterface("IXmlSerializable") != null)
            {
                // embedded classes and structs are IsSerializable
                // check if class or struct implements IXmlSerializable
                IXmlSerializable cBase = (IXmlSerializable)pInfo.GetValue(this, null);
                // The existing instance is filled in place, so this branch depends on the property
                // already holding a non-null object, as the constructors provide. After the call,
                // SetValue stores it back, which is needed for struct types where GetValue
                // returned a boxed copy.
                cBase.ReadXml(reader);
                pInfo.SetValue(this, cBase, null); 
            }
            else if (pInfo.PropertyType == typeof(System.Drawing.Color))
            {
                // try as numeric ARGB value
                string value = reader.ReadElementString();
                int ARGB;
                // Colors that are not named are written as a signed ARGB integer (Color.ToArgb),
                // so a numeric parse is tried first. For example, opaque red 0xFFFF0000 is stored
                // as -65536.
                if (Int32.TryParse(value, out ARGB))
                {
                    pInfo.SetValue(this, System.Drawing.Color.FromArgb(ARGB), null);
                }
                else
                {
                    // Color.FromName does not throw for an unknown name; it returns a color with
                    // zero ARGB, so an unreadable name sets that color rather than reaching the
                    // warning.
                    try
                    {
                        // try as name
                        System.Drawing.Color color = System.Drawing.Color.FromName(value); 
                        pInfo.SetValue(this, color, null);
                    }
                    catch (Exception)
                    {
                        ScopeXmlSerializer.Message(String.Format("Skip (can not parse) configuration value for '{0}'= '{1}'", pInfo.Name, value), MessageEventArgs.MessageType.Warning); 
                    }
                }
            }
            else
            {
                // The cache key combines the type name and the property name, because the root
                // element name given to XmlSerializer is the property name; two properties of the
                // same type need separate serializers.
                string cachedName = pInfo.PropertyType.Name + "_" + pInfo.Name;
                XmlSerializer serializer = null; 
                // check if there is already a serializer for this type; the cache is shared by
                // configurations read at the same time
                lock (ScopeXmlSerializer.CachedSerializers)
                if (!ScopeXmlSerializer.CachedSerializers.TryGetValue(cachedName, out serializer))
                {
                    // can not deserialize as string or names as enums,
                    // try final deserialization option
                    serializer = new XmlSerializer(pInfo.PropertyType, new XmlRootAttribute(pInfo.Name));
                    // and add it to cache
                    ScopeXmlSerializer.CachedSerializers.Add(cachedName, serializer);
                }
                // try to use the serializer
                if (serializer.CanDeserialize(reader))
                {
                    object typedVal = serializer.Deserialize(reader);
                    pInfo.SetValue(this, typedVal, null);
                }
                else
                {
                    ScopeXmlSerializer.Message(String.Format("Skip (can not deserialize) configuration node '{0}'", pInfo.Name), MessageEventArgs.MessageType.Warning); 
                }
            }
        }


        /// <summary>
        /// Overwritten WriteXml - write Scope configuration as XML file
        /// from current configuration object
        /// </summary>
        /// <param name="writer">Xml writer</param>
        public virtual void WriteXml(XmlWriter writer)
        {
            // The runtime type is used so properties declared on derived classes are written as
            // well.
            Type objectType = this.GetType();
            // member (node) serialization
            WriteSub(this, objectType, writer);
        }

        /// <summary>
        /// Serialization of subnodes (depth >1)
        /// </summary>
        /// <param name="parent">Parent object</param>
        /// <param name="typ">Type of parent object</param>
        /// <param name="writer">Xml writer</param>
        protected virtual void WriteSub(Object parent, Type typ, XmlWriter writer)
        {
            // Only public properties that are both readable and writable, and not marked
            // XmlIgnore, are written. The explicit interface properties are XmlIgnore so the
            // concrete serializable copies are written once under their own names.
            foreach (PropertyInfo pInfo in typ.GetProperties())
            {
                if (pInfo.IsDefined(typeof(XmlIgnoreAttribute), false)) continue;
                if (pInfo.CanRead && pInfo.CanWrite)
                {
                    Object val = pInfo.GetValue(parent, null);
                    if (val == null)
                    {
                        // A null value still produces an element, so the file lists every
                        // property. On reading, that element is empty and ReadXml passes over it,
                        // which keeps the current value.
                        writer.WriteElementString(pInfo.Name, null);
                    }
                    else
                    {
                        // The runtime type of the value decides how it is written, so a derived
                        // object in a base-typed property or list is written with all its own
                        // properties.
                        WriteProperty(pInfo.Name, val.GetType(), val, writer);
                    }
                }
            }
        }

        /// <summary>
        /// Serialization of (recursively) named values or object
        /// </summary>
        /// <param name="name">Name of the element</param>
        /// <param name="type">Type of the element</param>
        /// <param name="val">The object value to serialize</param>
        /// <param name="writer">Xml write</param>
        /// <param name="val">Value or (not yet serialized) object</param>
        protected virtual void WriteProperty(String name, Type type, Object val, XmlWriter writer)
        {
            // Every branch writes into this one element, so WriteEndElement at the end closes it
            // for every type, including the unsupported-type case.
            writer.WriteStartElement(name);

            // Nested serializable objects go through their own WriteSub, so overrides in those
            // classes are used.
            if (val is ScopeSerializableBase)
            {
                ((ScopeSerializableBase)val).WriteSub(val, type, writer);
            }
            // Test if valueType is collection
            // collection items have no name > use items type name instead
            else if (val is ICollection)
            {
                ICollection pCollection = (ICollection)val;
                foreach (var xmlThing in pCollection)
                {
                    // Null items are dropped; after reading, the list has fewer entries than the
                    // original and later indexes shift.
                    if (xmlThing == null) continue;
                    Type xType = xmlThing.GetType();
                    // Items with properties get an element named after their runtime type. This is
                    // the name the YAxes reader uses to pick ScopeArrayAxisSerializable or
                    // ScopeYAxisSerializable.
                    if (xType.GetProperties().Length > 0)
                    {
                        writer.WriteStartElement(xmlThing.GetType().Name);
                        if (xmlThing is ScopeSerializableBase)
                        {
                            ((ScopeSerializableBase)xmlThing).WriteSub(xmlThing, xmlThing.GetType(), writer);
                        }
                        else WriteSub(xmlThing, xmlThing.GetType(), writer);
                        writer.WriteEndElement();
                    }
                    else WriteProperty(xType.Name, xType, xmlThing, writer);
                }
            }
            else if (type.IsEnum)
            {
                // write strings as values of the nodes but remove ',' and insert spaces
                string value = val.ToString();
                // Flag combinations are joined with spaces so the element text has no commas;
                // ReadXmlProperty reverses this.
                value = value.Replace(", ", " ");
                writer.WriteValue(value);
            }
            else if (type == typeof(System.Guid))
            {
                writer.WriteValue(val.ToString());
            }
            else if (type == typeof(System.Boolean) ||
                     type == typeof(System.Byte) ||
                     type == typeof(System.UInt16) ||
                     type == typeof(System.UInt32) ||
                     type == typeof(System.UInt64) ||
                     type == typeof(System.SByte) ||
                     type == typeof(System.Int16) ||
                     type == typeof(System.Int32) ||
                     type == typeof(System.Int64) ||
                     type == typeof(System.Single) ||
                     type == typeof(System.Double) ||
                     type == typeof(System.Decimal) ||
                     type == typeof(System.String))
            {
                // write strings as values of the nodes
                writer.WriteValue(val);
            }
            // object serialization
            else if (type.IsClass)
            {
                // Classes that do not derive from this base are written by reflection over their
                // public read-write properties, using the same rules as this object.
                WriteSub(val, type, writer);
            }
            else if (type.IsLayoutSequential)
            {
                // struct serialization
                // special consideration of structs - only struct worth special format is Color
                if (type.FullName == "System.Drawing.Color")
                {
                    // A Color is written as its name when it is a named color and as an ARGB
                    // integer otherwise, matching the two parse attempts in ReadXmlProperty.
                    System.Drawing.Color color = (System.Drawing.Color)val;
                    if (color.IsNamedColor)
                        writer.WriteValue(color.Name);
                    else writer.WriteValue(color.ToArgb());
                }
                // Runs for Color too, so a color element also holds child elements for Color's
                // public read-write properties after its text value.
                WriteSub(val, type, writer);
            }
            else
            {
                // The element is still opened and closed, so it appears empty in the file and
                // ReadXml passes over it.
                ScopeXmlSerializer.Message(String.Format("Can not serialize type: '{0}'", type), MessageEventArgs.MessageType.Warning);                 
            }
            writer.WriteEndElement();
        }

    }


    /// <summary>
    /// Serializable ScopeView
    /// </summary>
    [Serializable]
    public class ScopeViewSerializable : ScopeSerializableBase, IScopeView
    {
        string version;
        string name;
        bool isWizardTemplate;
        string layoutString;
        private ScopeOperatingSerializable operating = new ScopeOperatingSerializable();
        private List<ScopeChartSerializable> charts = new List<ScopeChartSerializable>();
        private ScopeTriggerModuleSerializable triggerModule = new ScopeTriggerModuleSerializable();
        int sortPriority;
        ScopeViewDetailLevel viewDetailLevel;

        /// <summary>
        /// Constrcutor
        /// </summary>
        public ScopeViewSerializable() : base() 
        {
            // Default view used when nothing is copied in; a property missing from the file, or
            // one that cannot be parsed, keeps these values after reading.
            this.layoutString = "";
            this.version = "1.0.0.7";
            this.name = "Scope";
            this.sortPriority = -1;
            this.ViewDetailLevel = ScopeViewDetailLevel.Default;
            this.isWizardTemplate = false;
        }

        /// <summary>
        /// Constructor convertying IScopeView to Serializable
        /// </summary>
        /// <param name="iview">IScopeView</param>
        public ScopeViewSerializable(IScopeView iview) : this() 
        {
            ((IScopeView)this).Charts = iview.Charts;
            ((IScopeView)this).Operating = iview.Operating;
            ((IScopeView)this).TriggerModule = iview.TriggerModule;
            // The chart, operating and trigger values are assigned through the interface
            // properties, whose setters make serializable copies. The remaining values are plain
            // values and are copied directly.
            this.Title = iview.Title;
            this.Version = iview.Version;
            this.LayoutString = iview.LayoutString;
            this.SortPriority = iview.SortPriority;
            this.ViewDetailLevel = iview.ViewDetailLevel;
            this.isWizardTemplate = iview.IsWizardTemplate;
        }

        /// <summary>
        /// As method Creates an empty serializable view
        /// </summary>
        /// <param name="iview">ScopeView</param>
        /// <returns>ScopeViewSerializable</returns>
        public static ScopeViewSerializable CreateEmpty(IScopeView iview)
        {
            // Unlike the converting constructor, the chart list stays empty; only the view
            // settings, the operating settings and the trigger module are copied.
            ScopeViewSerializable result = new ScopeViewSerializable();
            result.Title = iview.Title;
            result.Version = iview.Version;
            result.LayoutString = iview.LayoutString;
            result.SortPriority = iview.SortPriority;
            result.ViewDetailLevel = iview.ViewDetailLevel;
            result.isWizardTemplate = iview.IsWizardTemplate;

            ((IScopeView)result).Operating = iview.Operating;
            ((IScopeView)result).TriggerModule = iview.TriggerModule;
            return result;
        }

        /// <summary>
        /// Semantic versioning Version for compatibility and migration purposes
        /// </summary>
        public string Version
        {
            get { return this.version; }
            set { this.version = value; } 
        }

        /// <summary>
        /// Tile of this view
        /// </summary>
        public string Title
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        /// IsWizardTemplate indictaes that this View is a Wizrd template
        /// </summary>
        public bool IsWizardTemplate
        {
            get { return this.isWizardTemplate; }
            set { this.isWizardTemplate = value; }
        }

        /// <summary>
        /// Represent saved layout (Forms only)
        /// </summary>
        [System.Xml.Serialization.XmlElement(DataType = "string")]
        public string LayoutString
        {
            get { return this.layoutString; }
            set { this.layoutString = value; }
        }

        /// <summary>
        /// Operating
        /// </summary>
        public ScopeOperatingSerializable Operating
        {
            get { return this.operating; }
            set { this.operating = value; }
        }

        /// <summary>
        /// Required for serializer. All Xml properties of Scope2.Communication must be serializable - no interface types are supported
        /// </summary>
        [XmlIgnore]
        IScopeOperating IScopeView.Operating
        {
            get { return this.operating; }
            // Any IScopeOperating, including one that is already serializable, is wrapped in a new
            // copy, so this view never shares that object with the caller.
            set { this.operating = new ScopeOperatingSerializable(value); }
        }

        /// <summary>
        /// Charts
        /// </summary>
        public List<ScopeChartSerializable> Charts
        {
            get { return this.charts; }
            set { this.charts = value; }
        }

        /// <summary>
        /// Required for serializer. All Xml properties of Scope2.Communication must be serializable - no interface types are supported
        /// </summary>
        [XmlIgnore]
        List<IScopeChart> IScopeView.Charts
        {
            // The returned list is new, so adding or removing charts through the interface list
            // does not change this view; the chart objects themselves are shared.
            get { return this.charts.ConvertAll<IScopeChart>(scs => scs); }
            // Each chart is rebuilt through the converting constructor, which makes fresh copies
            // of its axes, style and modules.
            set { this.charts = value.ConvertAll<ScopeChartSerializable>(ichart => new ScopeChartSerializable(ichart)); }
        }

        /// <summary>
        /// Trigger module (single module for all charts presently updated on the CE runtime - this might be change latter)
        /// </summary>
        public ScopeTriggerModuleSerializable TriggerModule
        {
            get { return this.triggerModule; }
            set { this.triggerModule = value; }
        }

        /// <summary>
        /// Required for serializer. All Xml properties of Scope2.Communication must be serializable - no interface types are supported
        /// </summary>
        [XmlIgnore]
        ITriggerModule IScopeView.TriggerModule
        {
            get { return this.triggerModule; }
            // The trigger module is always copied on assignment through the interface, as with
            // Operating.
            set { this.triggerModule = new ScopeTriggerModuleSerializable(value); }
        }

        /// <summary>
        /// Not used in CE version
        /// </summary>
        public int SortPriority
        {
            get { return this.sortPriority; }
            set { this.sortPriority = value; }
        }

        /// <summary>
        /// Not used in CE version
        /// </summary>
        public ScopeViewDetailLevel ViewDetailLevel {
            get { return this.viewDetailLevel; }
            set { this.viewDetailLevel = value; }
        }

        /// <summary>
        /// Required for serializer. All Xml properties of Scope2.Communication must be serializable - no interface types are supported
        /// </summary>
        [XmlIgnore]
        ScopeViewDetailLevel IScopeView.ViewDetailLevel
        {
            get { return this.viewDetailLevel; }
            set { this.viewDetailLevel = value; }
        }

    }


    /// <summary>
    /// ScopeOperatingSerializable represents operating configuration (settings)
    /// for ScopeData module (CE)
    /// </summary>
    [Serializable]
    public class ScopeOperatingSerializable : ScopeSerializableBase, IScopeOperating
    {
        
        private long recordTime;
        private string mainDataFolder;
        private RunMode runMode;
        private StopMode stopMode;
        private bool serverUseFileStore;
        private string comment;
        private ScopeStopAutoSave scopeStopAutoSave;
        private bool restartRecord;
        private GraphicLibrary useGraphic;

        private List<TargetConnectionId> targetConnectionIds = new List<TargetConnectionId>();

        /// <summary>
        /// Constructor sets default values for operating settings
        /// </summary>
        public ScopeOperatingSerializable()
            : base()
        {
            this.mainDataFolder = "default";
            // Default record time; the unit is not fixed by this class.
            this.recordTime = 6000000000;
            this.runMode = RunMode.ClientStart;
            this.serverUseFileStore = true;
            this.stopMode = StopMode.AutoStop;
            this.comment = "";
            this.scopeStopAutoSave = new ScopeStopAutoSave();
            // Stays false by default; the existing note ties it to performance above about 6
            // million samples.
            this.restartRecord = false; // performance issue for more that 6 Mio samples
            this.useGraphic = GraphicLibrary.GDI;
        }

        /// <summary>
        /// Constructor converts IScopeOperating to ScopeOperatingSerializable object
        /// </summary>
        /// <param name="iops">IScopeOperating</param>
        public ScopeOperatingSerializable(IScopeOperating iops)
        {
            this.DataFileName = iops.DataFileName;
            this.RecordTime = iops.RecordTime;
            this.RunMode = iops.RunMode;
            this.ServerUseFileStore = iops.ServerUseFileStore;
            this.StopMode = iops.StopMode;
            this.Comment = iops.Comment;
            this.ScopeStopAutoSave = iops.ScopeStopAutoSave;
            this.restartRecord = iops.RestartRecord;
            this.useGraphic = iops.UseGraphic;
            // Copying into a new list means later changes to the source list do not reach this
            // object.
            this.targetConnectionIds = new List<TargetConnectionId>(iops.TargetConnectionIds);
        }
             
        /// <summary>
        /// RecordTime
        /// </summary>
        public long RecordTime
        {
            get { return this.recordTime; }
            set { this.recordTime = value; }
        }

        /// <summary>
        /// DataFileName
        /// </summary>
        public string DataFileName
        {
            get { return this.mainDataFolder; }
            set { this.mainDataFolder = value; }
        }

        /// <summary>
        /// RunMode
        /// </summary>
        public RunMode RunMode
        {
            get { return this.runMode; }
            set { this.runMode = value; }
        }

        /// <summary>
        /// StopMode
        /// </summary>
        public StopMode StopMode
        {
            get { return this.stopMode; }
            set { this.stopMode = value; }
        }

        /// <summary>
        /// Not used
        /// </summary>
        public bool ServerUseFileStore
        {
            get { return this.serverUseFileStore; }
            set { this.serverUseFileStore = value; }
        }

        /// <summary>
        /// Commnet
        /// </summary>
        public string Comment
        {
            get { return this.comment; }
            set { this.comment = value; }
        }

        /// <summary>
        /// ScopeStopAutoSave
        /// </summary>
        public ScopeStopAutoSave ScopeStopAutoSave
        {
            get { return this.scopeStopAutoSave; }
            set { this.scopeStopAutoSave = value; }
        }

        /// <summary>
        /// RestartRecord
        /// </summary>
        public bool RestartRecord
        {
            get { return this.restartRecord; }
            set { this.restartRecord = value; }
        }

        /// <summary>
        /// Graphic library: GDI+ or SharpDX
        /// </summary>
        public GraphicLibrary UseGraphic
        {
            get { return this.useGraphic; }
            set { this.useGraphic = value; }
        }

        /// <summary>
        /// AMS netId and port of CE DataServer process
        /// </summary>
        public List<TargetConnectionId> TargetConnectionIds
        {
            get { return this.targetConnectionIds; }
            set { this.targetConnectionIds = value; }
        }

    } //class SerializableOperating


    /// <summary>
    /// ScopeChartSerializable
    /// </summary>
    [Serializable]
    public class ScopeChartSerializable : ScopeSerializableBase, IScopeChart
    {
        string name;
        Guid guid; 
        ScopeChartStyleSerializable style;
        ScopeXAxisSerializable xAxis;
        List<ScopeYAxisSerializable> yAxes;
        List<ScopeXYAxisSerializable> xyAxes;
        ScopeCursorModuleSerializable cursorModule;
        ScopeChartOperatingSerializable operating;
        scopeDisplayModes chartType;
        int sortPriority;
        int assignedCore;
        UInt32 maxResolution;
        bool isMaster;
        Guid masterChart;

        /// <summary>
        /// Constructor
        /// </summary>
        public ScopeChartSerializable() : base() 
        {
            this.cursorModule = new ScopeCursorModuleSerializable();
            this.operating = new ScopeChartOperatingSerializable();
            this.style = new ScopeChartStyleSerializable();
            this.xAxis = new ScopeXAxisSerializable();
            this.yAxes = new List<ScopeYAxisSerializable>();
            this.xyAxes = new List<ScopeXYAxisSerializable>();
            this.chartType = scopeDisplayModes.XT;
            this.name = "Chart";
            // Each new chart gets its own GUID; the converting constructor and CreateEmpty then
            // overwrite it with the source GUID, so references through MasterChart stay valid.
            this.guid = Guid.NewGuid();
            this.sortPriority = -1;
            // -1 is the "no thread" value, per the AssignedCore description.
            this.AssignedCore = -1;
            this.MaxResolution = 120000;
            this.IsMaster = true;
            // Guid.Empty together with IsMaster = true describes a chart that depends on no other
            // chart.
            this.MasterChart = Guid.Empty;
        }

        /// <summary>
        /// Constructor convertying IScopeView to Serializable
        /// </summary>
        /// <param name="icrt">IScopeChart</param>
        public ScopeChartSerializable(IScopeChart icrt)
        {
            this.ChartType = icrt.ChartType;
            ((IScopeChart)this).CursorModule = icrt.CursorModule;
            this.Name = icrt.Name;
            this.GUID = icrt.GUID;
            ((IScopeChart)this).Operating = icrt.Operating;
            ((IScopeChart)this).Style = icrt.Style;
            ((IScopeChart)this).XAxis = icrt.XAxis;
            ((IScopeChart)this).YAxes = icrt.YAxes;
            ((IScopeChart)this).XYAxes = icrt.XYAxes;
            this.SortPriority = icrt.SortPriority;
            this.AssignedCore = icrt.AssignedCore;
            this.MaxResolution = icrt.MaxResolution;
            this.IsMaster = icrt.IsMaster;
            this.masterChart = icrt.MasterChart;
        }

        /// <summary>
        /// Creates an empty serializable view
        /// </summary>
        /// <param name="icrt">Chart</param>
        /// <returns>ScopeChartSerializable</returns>
        public static ScopeChartSerializable CreateEmpty(IScopeChart icrt)
        {
            // Starts from the defaults, so the axis lists are empty; only the x-axis, style,
            // operating and cursor settings are copied from the source.
            ScopeChartSerializable result = new ScopeChartSerializable();
            result.ChartType = icrt.ChartType;
            result.Name = icrt.Name;
            result.GUID = icrt.GUID;
            result.SortPriority = icrt.SortPriority;
            result.AssignedCore = icrt.AssignedCore;
            result.MaxResolution = icrt.MaxResolution;
            result.IsMaster = icrt.IsMaster;
            result.masterChart = icrt.MasterChart;
            ((IScopeChart)result).CursorModule = icrt.CursorModule;
            ((IScopeChart)result).Operating = icrt.Operating;
            ((IScopeChart)result).Style = icrt.Style;
            ((IScopeChart)result).XAxis = icrt.XAxis;
            return result;
        }

        /// <summary>
        /// Name of the chart
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        /// <summary>
        ///  Chart GUID for Xml import/export
        /// </summary>
        public Guid GUID
        {
            get { return guid; }
            set { guid = value; }
        }

        /// <summary>
        /// Reading of ScopeChart from Xml requires special method
        /// for deserialization (read Xml) - YAxes
        /// </summary>
        /// <param name="reader">Xml reader</param>
        /// <param name="pInfo">Node element</param>
        protected internal override void ReadXmlProperty(XmlReader reader, PropertyInfo pInfo)
        {
            // YAxes holds two element kinds, ScopeYAxisSerializable and
            // ScopeArrayAxisSerializable, so the generic reader cannot pick the type from the
            // property alone; each child is created by its element name. The name test is
            // case-insensitive, unlike the property lookup in ReadXml.
            if (reader.Name.ToLower().Equals("yaxes"))
            {
                // Same loop shape as ReadXml: the first EndElement reached is the closing YAxes
                // tag, and the extra Read steps past it so the caller's loop resumes on the next
                // sibling.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        reader.Read();
                        break;
                    }
                    else if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                    {
                        // Child elements with any other name are neither read nor skipped, so the
                        // loop walks into their content node by node; an inner EndElement would
                        // end the YAxes loop early.
                        if (reader.Name == "ScopeArrayAxisSerializable")
                        {
                            ScopeArrayAxisSerializable axa = new ScopeArrayAxisSerializable();
                            axa.ReadXml(reader);
                            // Items are appended to the current list, not a fresh one, so axes
                            // present before reading (for example from a constructor) stay and the
                            // file's axes follow them.
                            yAxes.Add(axa);
                        }
                        else if (reader.Name == "ScopeYAxisSerializable")
                        {
                            ScopeYAxisSerializable yaxis = new ScopeYAxisSerializable();
                            yaxis.ReadXml(reader);
                            yAxes.Add(yaxis);
                        }
                    }
                }
            }
            else base.ReadXmlProperty(reader, pInfo);
        }

        /// <summary>
        /// Chart style settings
        /// </summary>
        public ScopeChartStyleSerializable Style
        {
            get { return this.style; }
            set { this.style = value; }
        }

        /// <summary>
        /// Required for serializer. All Xml properties of Scope2.Communication must be serializable - no interface types are supported
        /// </summary>
        [XmlIgnore]
        IScopeChartStyle IScopeChart.Style
        {
            get { return this.style; }
            set { this.style = new ScopeChartStyleSerializable(value); }
        }

        /// <summary>
        /// Chart x-axis settings
        /// </summary>
        public ScopeXAxisSerializable XAxis
        {
            get { return this.xAxis; }
            set { this.xAxis = value; }
        }

        /// <summary>
        /// Required for serializer. All Xml properties of Scope2.Communication must be serializable - no interface types are supported
        /// </summary>
        [XmlIgnore]
        IScopeXAxis IScopeChart.XAxis
        {
            get { return this.xAxis; }
            set { this.xAxis = new ScopeXAxisSerializable(value); }
        }

        /// <summary>
        /// List of serializable y-axes
        /// </summary>
        public List<ScopeYAxisSerializable> YAxes
        {
            get { return this.yAxes; }
            set { this.yAxes = value; }
        }

        /// <summary>
        /// Required for serializer. All Xml properties of Scope2.Communication must be serializable - no interface types are supported
        /// </summary>
        [XmlIgnore]
        List<IScopeYAxis> IScopeChart.YAxes
        {
            get
            {
                return this.yAxes.ConvertAll<IScopeYAxis>(sax => sax);
            }
            set
            {
                // The interface type is checked so each array axis becomes an array-axis copy;
                // otherwise it would be reduced to a plain y-axis and lose its extra settings.
                yAxes = value.ConvertAll<ScopeYAxisSerializable>(iax =>
                    {
                        if (iax is IScopeArrayAxis)
                        {
                            return new ScopeArrayAxisSerializable((IScopeArrayAxis)iax);
                        }
                        return new ScopeYAxisSerializable(iax);
                    });
            }
        }

        /// <summary>
        /// List of xy-axes
        /// </summary>
        public List<ScopeXYAxisSerializable> XYAxes
        {
            get { return this.xyAxes; }
            set { this.xyAxes = value; }
        }

        /// <summary>
        /// Required for serializer. All Xml properties of Scope2.Communication must be serializable - no interface types are supported
        /// </summary>
        [XmlIgnore]
        List<IScopeXYAxis> IScopeChart.XYAxes
        {
            get
            {
                return this.xyAxes.ConvertAll<IScopeXYAxis>(sax => sax);
            }
            set
            {
                xyAxes = value.ConvertAll<ScopeXYAxisSerializable>(iax => new ScopeXYAxisSerializable(iax));
            }
        }

        /// <summary>
        /// Chart cursor module settings/properties
        /// </summary>
        public ScopeCursorModuleSerializable CursorModule
        {
            get { return this.cursorModule; }
            set { this.cursorModule = value; }
        }

        /// <summary>
        /// Required for serializer. All Xml properties of Scope2.Communication must be serializable - no interface types are supported
        /// </summary>
        [XmlIgnore]
        IScopeCursorModule IScopeChart.CursorModule
        {
            get { return this.cursorModule; }
            set { this.cursorModule = new ScopeCursorModuleSerializable(value); }
        }

        /// <summary>
        /// Chart operating settings (sleep, timespan, settings for sliding window, etc.)
        /// </summary>
        public ScopeChartOperatingSerializable Operating
        {
            get { return this.operating; }
            set { this.operating = value; }
        }

        /// <summary>
        /// Required for serializer. All Xml properties of Scope2.Communication must be serializable - no interface types are supported
        /// </summary>
        [XmlIgnore]
        IScopeChartOperating IScopeChart.Operating
        {
            get { return this.operating; }
            set { this.operating = new ScopeChartOperatingSerializable(value); }
        }

        /// <summary>
        /// Chart/Diagram type
        /// </summary>
        public scopeDisplayModes ChartType
        {
            get { return this.chartType; }
            set { this.chartType = value; }
        }

        /// <summary>
        /// Required for serializer. All Xml properties of Scope2.Communication must be serializable - no interface types are supported
        /// </summary>
        [XmlIgnore]
        scopeDisplayModes IScopeChart.ChartType
        {
            get { return this.chartType; }
            set { this.chartType = value; }
        }

        /// <summary>
        /// Chart sub paint sorting
        /// </summary>
        public int SortPriority
        {
            get { return this.sortPriority; }
            set { this.sortPriority = value; }
        }

        /// <summary>
        /// Chart thread assignment (-1: no thread)
        /// </summary>
        public int AssignedCore
        {
            get { return this.assignedCore; }
            set { this.assignedCore = value; }
        }


        /// <summary>
        /// Max. resulution for this chart run-time buffer in CE
        /// </summary>
        public UInt32 MaxResolution
        {
            get { return this.maxResolution; }
            set { this.maxResolution = value; }
        }

        /// <summary>
        /// IsMaster (XY-charts)
        /// </summary>
        public bool IsMaster
        {
            get { return this.isMaster; }
            set { this.isMaster = value; }
        }

        /// <summary>
        /// MasterChart
        /// </summary>
        public Guid MasterChart
        {
            get { return this.masterChart; }
            set { this.masterChart = value; }
        }

    }
}
