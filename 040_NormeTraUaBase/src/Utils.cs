using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;

namespace NormeTra.UaBase
{
    /// <summary>
    /// General Purpose Utilities
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Increments a identifier in a thread safe way.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The updated identifier.</returns>
        public static uint IncrementIdentifier(ref long identifier)
        {
            // When the value equals uint.MaxValue it is first reset to 0, so the result wraps to
            // 1. Starting from 0, the results run 1 .. uint.MaxValue and then start again at 1.
            // Example: 4294967295 becomes 0, and 1 is returned.
            Interlocked.CompareExchange(ref identifier, 0, uint.MaxValue);
            return (uint)Interlocked.Increment(ref identifier);
        }

        /// <summary>
        /// Increments a identifier in a thread safe way.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <returns>The updated identifier.</returns>
        public static int IncrementIdentifier(ref int identifier)
        {
            // This is the same wraparound for int: at int.MaxValue (2147483647) the value is reset
            // to 0 and 1 is returned.
            Interlocked.CompareExchange(ref identifier, 0, int.MaxValue);
            return Interlocked.Increment(ref identifier);
        }

        /// <summary>
        /// Returns the base time of the application (ticks).
        /// </summary>
        /// <value>The time base.</value>
        public static long TimeBase
        {
            // These are the ticks of 1601-01-01, counted from DateTime.MinValue.
            get { return s_TimeBase.Ticks; }
        }

        /// <summary>
        /// The base time, initialized to 1601-01-01 00:00:00.000.
        /// </summary>
        /// <remarks>Time 0 in OPC refers to DateTime.MinValue.</remarks>
        private static readonly DateTime s_TimeBase = new DateTime(1601, 01, 01);

        /// <summary>
        /// The lock used to update the static values below.
        /// </summary>
        private static object s_tickLock = new object();

        /// <summary>
        /// The last tick.
        /// </summary>
        private static long s_lastTick = System.Environment.TickCount;

        /// <summary>
        /// The epoch (ticks).
        /// </summary>
        private static long s_epoch = 0;

        /// <summary>
        /// Returns a tick count that can go from 0 .. UInt32.MaxValue.
        /// </summary>
        public static long GetTickCount()
        {
            long tick;

            lock (s_tickLock)
            {
                tick = System.Environment.TickCount;
                // Environment.TickCount is an int of milliseconds that wraps from int.MaxValue to
                // int.MinValue. Adding Int32.MaxValue shifts it into the range -1 .. 4294967294.
                tick += Int32.MaxValue;

                // handle rollover of the epoch counter.
                if (s_lastTick - tick > 1000)
                {
                    // A drop of more than 1000 between calls counts as a wrap, and the epoch grows
                    // by 4294967296. Example: the last value is 4294967294 and the next is -1; the
                    // epoch becomes 4294967296, so 4294967295 is returned, one above the last. A
                    // drop of 1000 or less leaves the epoch unchanged. A wrap is only seen if this
                    // is called at least once per cycle of about 49.7 days.
                    s_epoch += UInt32.MaxValue;
                    s_epoch++;
                    TraceBase<TraceStackModuleInfo>.Info("TICK EPOCH ROLLOVER: Last={0} > Current={1}", s_lastTick, tick);
                }

                // save last count.
                s_lastTick = tick;

                // add epoch to current value.
                tick += s_epoch;
            }

            return tick;
        }

        /// <summary>
        /// Returns the default timezone info.
        /// </summary>
        /// <returns>The timezone info.</returns>
        public static TimeZoneDataType GetTimeZoneInfo()
        {
            // Offset is the current local offset from UTC in whole minutes, for example 330 for
            // UTC+05:30. GetUtcOffset(DateTime.Now) already includes any daylight saving in
            // effect, which is why DaylightSavingInOffset is true.
            return new TimeZoneDataType()
            {
                Offset = (short)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes,
                DaylightSavingInOffset = true
            };
        }

        /// <summary>
        /// Parses an extension look for a class with the supplied name which is in the specified namespace.
        /// </summary>
        /// <typeparam name="T">The type of object being parsed.</typeparam>
        /// <param name="extensions">The extensions.</param>
        /// <param name="elementName">Name of the element.</param>
        /// <returns>The parsed extension.</returns>
        public static T ParseExtension<T>(System.Collections.Generic.IList<XmlElement> extensions, XmlQualifiedName elementName)
        {
            // check for empty set of extensions.
            if (extensions == null || extensions.Count == 0)
            {
                // A null or empty list gives default(T), which is null for reference types.
                return default(T);
            }

            // A null or empty name is replaced by the type's own XML name. This flag also selects
            // how the XmlSerializer is built below.
            bool foundDefaultName = (elementName == null || elementName.IsEmpty);

            if (foundDefaultName)
            {
                // get default name from the CLR type.
                XmlQualifiedName defaultName = EncodeableFactory.GetXmlName(typeof(T));

                if (defaultName == null)
                {
                    throw new ArgumentException("Type does not seem to support XML serialization");
                }

                elementName = defaultName;
            }

            // search for an matching element.
            for (int ii = 0; ii < extensions.Count; ii++)
            {
                XmlElement element = extensions[ii];

                // Both local name and namespace must match exactly, case included. The first
                // matching element is parsed and any later ones are ignored.
                if (element.LocalName != elementName.Name)
                {
                    continue;
                }

                if (element.NamespaceURI != elementName.Namespace)
                {
                    continue;
                }

                // create a reader over the existing XML.
                XmlNodeReader reader = new XmlNodeReader(element);

                try
                {
                    if (UsesXmlSerialization(typeof(T)))
                    {
                        // use the default element name in the strongly typed XML, 
                        // some XML serializers (like the .Net one) may need to know the root name.
                        if (foundDefaultName)
                        {
                            // Here the element's name came from the type, so the serializer's
                            // default root name fits it.
                            XmlSerializer serializer = new XmlSerializer(typeof(T));
                            return (T)serializer.Deserialize(reader);
                        }

                        // force the .NET XML parser to look for the element name used in the extensions.
                        // this works around some limitations in the .NET framework.
                        XmlRootAttribute root = new XmlRootAttribute();
                        // An XmlSerializer expects the root element named by the type. Overriding
                        // the root with the element's actual name and namespace lets it read an
                        // element stored under another name.
                        root.ElementName = element.LocalName;
                        root.Namespace = element.NamespaceURI;
                        root.IsNullable = true;

                        XmlSerializer serializer2 = GetRootSerializer(typeof(T), root);
                        return (T)serializer2.Deserialize(reader);
                    }

                    // use the WCF serializer.
                    DataContractSerializer serializer3 = new DataContractSerializer(typeof(T), element.LocalName, element.NamespaceURI);
                    // The DataContractSerializer was given the element's own name and namespace as
                    // its root, so it accepts whatever name matched.
                    return (T)serializer3.ReadObject(reader);
                }
                finally
                {
                    // The reader is closed on every path, while serializer exceptions still reach
                    // the caller.
                    reader.Close();
                }
            }

            // nothing was found.
            return default(T);
        }

        /// <summary>
        /// Serializers built with an overridden root, shared per type and root name.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, XmlSerializer> s_rootSerializers = new System.Collections.Generic.Dictionary<string, XmlSerializer>();

        /// <summary>
        /// Returns a shared serializer for the type and root.
        /// </summary>
        private static XmlSerializer GetRootSerializer(Type type, XmlRootAttribute root)
        {
            string key = type.AssemblyQualifiedName + "\n" + root.ElementName + "\n" + root.Namespace;

            lock (s_rootSerializers)
            {
                XmlSerializer serializer;

                if (!s_rootSerializers.TryGetValue(key, out serializer))
                {
                    serializer = new XmlSerializer(type, root);
                    s_rootSerializers[key] = serializer;
                }

                return serializer;
            }
        }

        /// <summary>
        /// Updates an given extension.
        /// </summary>
        /// <typeparam name="T">The type of object being parsed.</typeparam>
        /// <param name="extensions">The extensions.</param>
        /// <param name="elementName">Name of the element.</param>
        /// <param name="value">The value.</param>
        public static void UpdateExtension<T>(System.Collections.Generic.IList<XmlElement> extensions, XmlQualifiedName elementName, object value)
        {
            if (extensions == null)
            {
                throw new ArgumentNullException("extensions");
            }

            // write object to the XML document.
            XmlDocument document = new XmlDocument();
            // With a null value nothing is serialized and the document stays empty. The call then
            // only removes a matching element.
            StringBuilder buffer = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(buffer);

            if (value != null)
            {
                try
                {
                    if (UsesXmlSerialization(typeof(T)))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(T));
                        serializer.Serialize(writer, value);
                    }
                    else
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                        serializer.WriteObject(writer, value);
                    }
                }
                finally
                {
                    writer.Close();
                }

                document.InnerXml = buffer.ToString();
            }

            // Only a null name is replaced by the type's name; an empty but non-null name is used
            // as given.
            if (elementName == null)
            {
                // get default name from the CLR type.
                XmlQualifiedName defaultName = EncodeableFactory.GetXmlName(typeof(T));

                if (defaultName == null)
                {
                    throw new ArgumentException("Type does not seem to support DataContract serialization");
                }

                elementName = defaultName;
            }

            // Xml serializer require a name, namespace pair (even if empty).
            if (extensions != null)
            {
                for (int ii = 0; ii < extensions.Count; ii++)
                {
                    // Only the first element with the same local name and namespace is touched. A
                    // null value removes it; otherwise it is replaced in place, keeping its
                    // position in the list.
                    if (extensions[ii] != null && extensions[ii].LocalName == elementName.Name && extensions[ii].NamespaceURI == elementName.Namespace)
                    {
                        if (value == null)
                        {
                            extensions.RemoveAt(ii);
                            return;
                        }

                        extensions[ii] = document.DocumentElement;
                        return;
                    }
                }
            }

            // do nothing if no value.
            if (value != null)
            {
                // add element.
                extensions.Add(document.DocumentElement);
            }
        }

        /// <summary>
        /// Determines whether the type passed uses an XML Serializer (as opposed to a DataContractSerializer).
        /// </summary>
        /// <param name="systemType">The system type.</param>
        /// <returns>
        /// 	<c>true</c> if type uses an XML serializer; otherwise, <c>false</c>.
        /// </returns>
        private static bool UsesXmlSerialization(Type systemType)
        {
            if (systemType == null)
            {
                return false;
            }

            // Inherited attributes are included. The first DataContract or CollectionDataContract
            // attribute found selects DataContractSerializer, and the first XmlType or XmlRoot
            // selects XmlSerializer. A type with both gets whichever the array lists first, and a
            // type with neither gets DataContractSerializer.
            object[] attributes = systemType.GetCustomAttributes(true);

            if (attributes != null)
            {
                for (int ii = 0; ii < attributes.Length; ii++)
                {
                    DataContractAttribute datacontract = attributes[ii] as DataContractAttribute;

                    if (datacontract != null)
                    {
                        return false;
                    }

                    CollectionDataContractAttribute collectiondatacontract = attributes[ii] as CollectionDataContractAttribute;

                    if (collectiondatacontract != null)
                    {
                        return false;
                    }

                    XmlTypeAttribute xmltype = attributes[ii] as XmlTypeAttribute;

                    if (xmltype != null)
                    {
                        return true;
                    }

                    XmlRootAttribute xmlroot = attributes[ii] as XmlRootAttribute;

                    if (xmlroot != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the string matches the specified pattern.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="pattern">The pattern.</param>
        /// <param name="caseSensitive">if set to <c>true</c> case sensitive.</param>
        /// <returns>
        ///     <c>true</c> if the specified target has match; otherwise, <c>false</c>.
        /// </returns>
        public static bool Match(string target, string pattern, bool caseSensitive)
        {
            // A null or empty pattern matches anything, even a null target.
            if (pattern == null || pattern.Length == 0)
            {
                return true;
            }

            // A non-empty pattern never matches a null or empty target, not even "*".
            if (target == null || target.Length == 0)
            {
                return false;
            }

            // Equality is checked first, so a target identical to the pattern matches even when
            // the pattern contains wildcard characters. The case-insensitive check uppercases both
            // with the invariant culture.
            if (caseSensitive)
            {
                if (target == pattern)
                {
                    return true;
                }
            }
            else
            {
                if (target.ToUpperInvariant() == pattern.ToUpperInvariant())
                {
                    return true;
                }
            }

            // from IEC 62541-2-1.
            int patternIndex = 0;
            int targetIndex = 0;

            while (targetIndex < target.Length && patternIndex < pattern.Length)
            {
                // The pattern syntax is: '*' for any run of characters, '?' for one character, '#'
                // for one digit, "[...]" for a set with inclusive ranges such as a-z, and "[!...]"
                // for a set to exclude. Each pattern character is case-converted as it is read.
                char patternChar = ConvertCase(pattern[patternIndex++], caseSensitive);

                if (patternIndex > pattern.Length)
                {
                    // Invalid pattern ;-)
                    return targetIndex >= target.Length;
                }

                switch (patternChar)
                {
                    // check for wildcard match.
                    case '*':
                    {
                        // Each remaining suffix of the target is tried recursively against the
                        // rest of the pattern, so each further '*' multiplies the work.
                        while (targetIndex < target.Length)
                        {
                            // check for a subpattern remaining after the *.
                            if (Match(target.Substring(targetIndex++), pattern.Substring(patternIndex), caseSensitive))
                            {
                                return true;
                            }
                        }

                        // no match found.
                        return Match(target, pattern.Substring(patternIndex), caseSensitive);
                    }

                    // check for single character match.
                    case '?':
                    {
                        // skip the target character.
                        if (targetIndex >= target.Length)
                        {
                            // Currently: EOL in target
                            return false;
                        }

                        // A '?' that ends the pattern must consume the last target character:
                        // "ab?" matches "abc" but not "abcd".
                        if (patternIndex >= pattern.Length && targetIndex < target.Length - 1)
                        {
                            // Remaining: ? at EOL of pattern
                            return false;
                        }

                        // Can have ? at the end of target ONLY if * present at the end of pattern
                        targetIndex++;
                        break;
                    }

                    // check for set.
                    case '[':
                    {
                        // get the target character.
                        char targetChar = ConvertCase(target[targetIndex++], caseSensitive);

                        if (targetIndex > target.Length)
                        {
                            return false;
                        }

                        // The set character read just before a '-' becomes the lower bound of a
                        // range, and both bounds are inclusive.
                        char previousChar = '\0';

                        // an exclusion set.
                        if (pattern[patternIndex] == '!')
                        {
                            // skip the set marker.
                            patternIndex++;

                            // get the pattern character.
                            patternChar = ConvertCase(pattern[patternIndex++], caseSensitive);

                            // scan the set.
                            while (patternIndex < pattern.Length)
                            {
                                // found the end of the set.
                                if (patternChar == ']')
                                {
                                    break; // found match.
                                }

                                // check for a range.
                                if (patternChar == '-')
                                {
                                    // get the end of the range.
                                    patternChar = ConvertCase(pattern[patternIndex], caseSensitive);

                                    // must end at the end of the pattern or before the set terminator.
                                    if (patternIndex > pattern.Length || patternChar == ']')
                                    {
                                        // the pattern is not terminated correctly.
                                        return false;
                                    }

                                    // return false if target is between the range markers.
                                    if (targetChar >= previousChar && targetChar <= patternChar)
                                    {
                                        return false;
                                    }
                                }

                                // save previous character for start of a range.
                                previousChar = patternChar;

                                // return false if match found.
                                if (targetChar == patternChar)
                                {
                                    return false;
                                }

                                // get the pattern character.
                                patternChar = ConvertCase(pattern[patternIndex++], caseSensitive);
                            }

                            // found match.
                            break;
                        }

                        // an inclusion set.
                        patternChar = ConvertCase(pattern[patternIndex++], caseSensitive);

                        // scan the set.
                        while (patternIndex < pattern.Length)
                        {
                            // found the end of the set.
                            if (patternChar == ']')
                            {
                                // nothing was found - no match.
                                return false;
                            }

                            // check for a range.
                            if (patternChar == '-')
                            {
                                // get the end of the range.
                                patternChar = ConvertCase(pattern[patternIndex], caseSensitive);

                                // must end at the end of the pattern or before the set terminator.
                                if (patternIndex > pattern.Length || patternChar == ']')
                                {
                                    // the pattern is not terminated correctly.
                                    return false;
                                }

                                // return false if target is between the range markers.
                                if (targetChar >= previousChar && targetChar <= patternChar)
                                {
                                    // found a match.
                                    break;
                                }
                            }

                            // save previous character for start of a range.
                            previousChar = patternChar;

                            // return false if match found.
                            if (targetChar == patternChar)
                            {
                                // found a match.
                                break;
                            }

                            // get the pattern character.
                            patternChar = ConvertCase(pattern[patternIndex++], caseSensitive);
                        }

                        // skip remainder of the set.
                        while (patternIndex < pattern.Length && patternChar != ']')
                        {
                            // The rest of the set is skipped without case conversion; only ']' is
                            // looked for.
                            patternChar = pattern[patternIndex++];
                        }

                        // found match.                               
                        break;
                    }

                    // check for single character digit match.
                    case '#':
                    {
                        // get the target character.
                        char targetChar = target[targetIndex++];

                        // Char.IsDigit accepts any Unicode decimal digit, not only 0-9. The
                        // continue goes straight back to the loop condition.
                        if (!Char.IsDigit(targetChar))
                        {
                            return false;
                        }

                        //Match
                        continue;
                    }

                    default:
                    {
                        // get the target character.
                        char targetChar = ConvertCase(target[targetIndex++], caseSensitive);

                        // compare pattern and target character.
                        if (targetChar != patternChar)
                        {
                            return false;
                        }

                        if (patternIndex >= pattern.Length && targetIndex < target.Length)
                        {
                            // Remaining: pattern ended before the target
                            return false;
                        }

                        break;
                    }
                }
            }

            // there is no match if the target is consumed but the pattern is not.
            return targetIndex < target.Length || patternIndex >= pattern.Length;
        }

        /// <summary>
        /// Converts the case of a character.
        /// </summary>
        /// <param name="c">The character.</param>
        /// <param name="caseSensitive">if set to <c>true</c> case sensitive.</param>
        /// <returns>The converted character.</returns>
        private static char ConvertCase(char c, bool caseSensitive)
        {
            // Invariant uppercasing gives the same result under every culture.
            if (!caseSensitive)
            {
                return Char.ToUpperInvariant(c);
            }

            return c;
        }

        /// <summary>
        /// Makes a deep copy of a object.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The cloned object.</returns>
        public static object Clone(object value)
        {
            return TypeUtils.Clone(value);
        }

        /// <summary>
        /// Tests object value equality.
        /// </summary>
        /// <param name="value1">The value1.</param>
        /// <param name="value2">The value2.</param>
        /// <returns></returns>
        public static bool IsEqual(object value1, object value2)
        {
            return TypeUtils.IsEqual(value1, value2);
        }

        #region Default Icon
        private static Icon s_defaultIcon;

        /// <summary>
        /// Returns the default applicaiton icon.
        /// </summary>
        /// <returns>The applicaiton icon.</returns>
        public static Icon GetDefaultIcon()
        {
            // The icon is loaded once and shared by all callers, so callers must not dispose it.
            if (s_defaultIcon != null)
            {
                return s_defaultIcon;
            }

            // The name must equal the resource's manifest name in this assembly. If it is absent,
            // the stream is null and creating the Icon fails.
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("NormeTra.UaBase.Forms.app.ico");
            s_defaultIcon = new Icon(stream);
            return s_defaultIcon;
        }

        /// <summary>
        /// Returns the icon for the current application (or null if it is not possible to retrieve it).
        /// </summary>
        /// <returns>Icon of the current application.</returns>
        public static Icon GetAppIcon()
        {
            // GetEntryAssembly is null when the process was not started from a managed executable,
            // and null is returned then.
            Assembly currentAssembly = Assembly.GetEntryAssembly();

            // Get the icon of the application
            if (currentAssembly != null)
            {
                string currentAssemblyLocation = currentAssembly.Location;
                IntPtr resourceInstance = Win32.LoadLibrary(currentAssemblyLocation);

                if (resourceInstance != IntPtr.Zero)
                {
                    // The icon is read from the native resources of the entry assembly's file, and
                    // any failure along the way returns null.
                    IntPtr iconHandle = Win32.LoadIcon(resourceInstance, "#32512");

                    if (iconHandle != IntPtr.Zero)
                    {
                        // Icon.FromHandle does not take ownership of the handle, so disposing the
                        // returned Icon does not release it.
                        return Icon.FromHandle(iconHandle);
                    }
                }
            }

            return null;
        }
        #endregion
    }
}
