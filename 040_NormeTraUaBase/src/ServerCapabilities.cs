/*
 * Holds a list of server capability ids with descriptions, read as comma-separated lines from a
 * given stream or from an embedded resource whose name ends in ServerCapabilities.txt. The
 * constructor loads the resource at once. Each Load call builds a new list and replaces the held
 * one only after reading finishes. Enumeration and Find read that list, while the static Parse and
 * Format convert between a comma-delimited string and a list of ids without touching it.
 */
#region Using Directives

using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#endregion

namespace NormeTra.UaBase
{
    #region ServerCapabilities Class
    /// <summary>
    /// A collection of server capabilities (Ua Part 12)
    /// https://www.opcfoundation.org/UA/ServerCapabilities/
    /// </summary>
    public class ServerCapabilities : IEnumerable<ServerCapability>
    {
        #region Public Constructors
        /// <summary>
        /// Creates and initializes a new instance of the class.
        /// </summary>
        public ServerCapabilities()
        {
            Load();
        }
        #endregion

        #region IEnumerable<ServerCapabilities> Members
        /// <summary>
        /// Enumerator that allow to enumerate all capabilities
        /// </summary>
        public IEnumerator<ServerCapability> GetEnumerator()
        {
            // An empty enumerator is returned when no list is held, so callers never get null.
            if (m_capabilities == null)
            {
                return new List<ServerCapability>().GetEnumerator();
            }

            // The held list is enumerated directly; a later Load assigns a new list and leaves one
            // already being walked unchanged.
            return m_capabilities.GetEnumerator();
        }
        #endregion

        #region IEnumerator Members
        /// <summary>
        /// Enumerator that allow to enumerate all capabilities
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Converts a comma delimited string of capabilities into a list of ids
        /// </summary>
        public static List<string> Parse(string capabilities)
        {
            List<string> ids = new List<string>();

            // Null or empty input returns an empty list.
            if (!string.IsNullOrEmpty(capabilities))
            {
                capabilities = capabilities.Trim();

                // Splitting on commas and trimming each part turns " a, ,b " into ["a", "b"];
                // blank parts are dropped, while duplicates are kept in order.
                string[] values = capabilities.Split(new char[] { ',' });

                foreach (string value in values)
                {
                    string id = value.Trim();

                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    ids.Add(id);
                }
            }

            return ids;
        }

        /// <summary>
        /// Converts a a list of ids into a comma delimited string of capabilities.
        /// </summary>
        public static string Format(IList<string> capabilities)
        {
            StringBuilder buffer = new StringBuilder();

            // A null or empty list gives an empty string.
            if (capabilities != null)
            {
                if (capabilities.Count > 0)
                {
                    foreach (string capability in capabilities)
                    {
                        // Trim is called on every entry, so a null entry throws
                        // NullReferenceException.
                        string id = capability.Trim();

                        if (string.IsNullOrEmpty(id))
                        {
                            continue;
                        }

                        // A comma is written only between kept ids, so blank entries leave no
                        // stray separators: ["a", " ", "b "] becomes "a,b".
                        if (buffer.Length > 0)
                        {
                            buffer.Append(",");
                        }

                        buffer.Append(id);
                    }
                }
            }

            return buffer.ToString();
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// Loads and the capabilities and resets the internal capabilities state..
        /// </summary>
        public void Load()
        {
            // Passing null makes the overload below fall back to the embedded resource.
            Load(null);
        }

        /// <summary>
        /// Loads the capabiltities from the specified stream and resets the internal state.
        /// </summary>
        public void Load(Stream istrm)
        {
            List<ServerCapability> capabilities = new List<ServerCapability>();

            if (istrm == null)
            {
                // Resource names carry a namespace prefix, so the name is matched by
                // case-insensitive suffix and the first match wins; with no match the list ends up
                // empty.
                string sfn = "ServerCapabilities.txt";
                string[] resources = typeof(ServerCapabilities).Assembly.GetManifestResourceNames();

                for (int ii = 0; ii < resources.Length; ii++)
                {
                    if (resources[ii].EndsWith(sfn, StringComparison.OrdinalIgnoreCase))
                    {
                        istrm = typeof(ServerCapabilities).Assembly.GetManifestResourceStream(resources[ii]);
                        break;
                    }
                }
            }

            if (istrm != null)
            {
                // Disposing the reader in finally also closes the stream, including one passed in
                // by the caller.
                StreamReader reader = new StreamReader(istrm);

                try
                {
                    string line = reader.ReadLine();

                    while (line != null)
                    {
                        // Only the first comma splits the line, so "a, b, c" gives id "a" and
                        // description "b, c"; lines with no comma are skipped.
                        int index = line.IndexOf(',');

                        if (index >= 0)
                        {
                            string capabilityId = line.Substring(0, index).Trim();
                            string capabilityDescription = line.Substring(index + 1).Trim();
                            capabilities.Add(new ServerCapability() { Id = capabilityId, Description = capabilityDescription });
                        }

                        line = reader.ReadLine();
                    }
                }
                finally
                {
                    reader.Dispose();
                }
            }

            // The list is assigned only after reading succeeds, so an exception while reading
            // leaves the previous list in place.
            m_capabilities = capabilities;
        }

        /// <summary>
        /// Returns the value for the specified key.
        /// </summary>
        public ServerCapability Find(string id)
        {
            // A null id or a missing list returns null rather than throwing.
            if (id == null || m_capabilities == null)
            {
                return null;
            }

            foreach (ServerCapability entry in m_capabilities)
            {
                // The comparison is exact and case-sensitive; with duplicate ids, the first loaded
                // entry is returned.
                if (entry.Id == id)
                {
                    return entry;
                }
            }

            return null;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Each Load replaces this list as a whole; the constructor fills it, so it is empty rather
        /// than null when no resource is found.
        /// </summary>
        private List<ServerCapability> m_capabilities;
        #endregion
    }
    #endregion
}
