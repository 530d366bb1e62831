/*
 * Saves and restores a list view's column order and widths as a small XML string. SerializeState
 * writes a SerializableListViewState root with a Columns element holding one Column entry per
 * header. DeserializeState parses such a string and lets OnDeserializeLayout apply each entry back
 * onto the existing columns; the two virtual steps can be overridden together to change the
 * format.
 */
namespace TwinCAT.BaseUI
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Xml;
    using TwinCAT.Utilities.UI;

    /// <summary>
    /// List view supporting serialization of the layout and column state
    /// </summary>
    public class SerializableListView: ListView, ISerializeLayoutState
    {
        public string SerializeState()
        {
            using ( StringWriter sw = new StringWriter() )
            {
                using ( XmlTextWriter xmlWriter = new XmlTextWriter( sw ) )
                {
                    // No XML declaration is written, so the returned string starts directly with
                    // the root element.
                    OnSerializeLayout( xmlWriter );
                    return sw.ToString();
                }
            }
        }

        public void DeserializeState( string layout )
        {
            // Null and empty layouts are both ignored, leaving the current column state untouched.
            if ( layout == null )
            {
                return;
            }
            if ( layout == string.Empty )
            {
                return;
            }

            XmlDocument document = new XmlDocument();
            // With no resolver, external resources referenced by the document are not fetched
            // while loading.
            document.XmlResolver = null;
            document.LoadXml( layout );
            OnDeserializeLayout( document );
        }

        protected virtual void OnSerializeLayout( XmlTextWriter xmlWriter )
        {
            xmlWriter.Formatting = Formatting.Indented;
            xmlWriter.WriteStartElement( "SerializableListViewState" );
            xmlWriter.WriteAttributeString( "Version", new Version( 1, 0 ).ToString( 2 ) );

            xmlWriter.WriteStartElement( "Columns" );
            xmlWriter.WriteAttributeString( "Count", Columns.Count.ToString() );
            foreach ( ColumnHeader c in Columns )
            {
                xmlWriter.WriteStartElement( "Column" );
                xmlWriter.WriteAttributeString( "Index", c.Index.ToString() );
                xmlWriter.WriteAttributeString( "DisplayIndex", c.DisplayIndex.ToString() );
                xmlWriter.WriteAttributeString( "Width", c.Width.ToString() );

                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
        }

        protected virtual void OnDeserializeLayout( XmlDocument document )
        {
            XmlNode columns = document.SelectSingleNode( "/SerializableListViewState/Columns" );
            // Each column's Index must be below Count, otherwise writing indices[index] throws; a
            // missing Columns node or attribute, or a non-integer value, also throws.
            int count = int.Parse( columns.Attributes["Count"].Value );
            int[] indices = new int[count];
            foreach ( XmlNode column in columns.ChildNodes )
            {
                int index = int.Parse( column.Attributes["Index"].Value );
                int displayIndex = int.Parse( column.Attributes["DisplayIndex"].Value );
                int width = int.Parse( column.Attributes["Width"].Value );
                indices[index] = displayIndex;

                // Entries for columns the view no longer has are skipped. Example: Index 2,
                // DisplayIndex 0, Width 120 on a three-column view moves the third column to the
                // front at 120 pixels.
                if ( index < Columns.Count )
                {
                    ColumnHeader c = Columns[index];
                    c.DisplayIndex = displayIndex;
                    c.Width = width;
                }
            }
        }
    }
}
