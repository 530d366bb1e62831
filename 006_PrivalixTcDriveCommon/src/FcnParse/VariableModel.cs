/*
 * Holds a named variable whose value is a parse tree, plus a free-text comment, and serializes it
 * to XML by hand. WriteXml emits Name, then a Value element wrapping an element named after the
 * value node's runtime type, then Comment. ReadXml walks the child nodes until the end tag of the
 * element it started on. It tracks the current child element to route text into Name and Comment.
 * For Value it creates the node through ParseNode.CreateParseNode from the inner element's name
 * and lets that node read itself.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Privalix.TcDriveCommon.FcnParse
{
    public class VariableModel : IXmlSerializable
    {
        public VariableModel()
        {
            // Value is never null on a default instance, so an empty or Value-less XML element
            // leaves NumberNode(0, 1) in place.
            Value = new NumberNode(0, 1);
        }

        public VariableModel(string name, ParseNode val, string comment)
        {
            Name = name;
            Value = val;
            Comment = comment;
        }

        public string Name { get; set; }

        public ParseNode Value { get; set; }

        public string Comment { get; set; }

        public override string ToString()
        {
            // Produces "Name (value) // Comment", with the value shown through the node's
            // ToString.
            return Name + " (" + Value + ") // " + Comment;
        }

        public XmlSchema GetSchema()
        {
            // No schema is provided.
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // An empty element has no children to read, so the method returns with all defaults
            // kept.
            if (reader.IsEmptyElement) { return; }

            string currentElement = "";

            // The starting element's name marks where the loop stops; the same name nested inside
            // would end the loop early.
            var parentName = reader.Name;

            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Name == parentName))
            {
                // Only non-empty elements become current, so text is routed to whichever element
                // was last opened.
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement) currentElement = reader.Name;

                if (currentElement == "Name" && reader.NodeType == XmlNodeType.Text) Name = reader.Value;
                if (currentElement == "Comment" && reader.NodeType == XmlNodeType.Text) Comment = reader.Value;

                if (currentElement == "Value" && reader.NodeType == XmlNodeType.Element)
                {
                    // Steps from the Value start tag onto its first child, whose name selects the
                    // node type.
                    reader.Read();
                    ParseNode node = ParseNode.CreateParseNode(reader.Name);
                    // If CreateParseNode returns null the content is skipped and Value keeps its
                    // previous node.
                    if (node != null)
                    {
                        node.ReadXml(reader);
                        Value = node;
                    }
                }

                // Clears the current element at its end tag so text after it isn't routed to it.
                if (reader.NodeType == XmlNodeType.EndElement && currentElement == reader.Name) { currentElement = ""; }
            } // while

            // Consume the end tag so the caller continues with the next sibling.
            if (reader.NodeType == XmlNodeType.EndElement && reader.Name == parentName) reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString("Name", Name);
            if (Value != null)
            {
                writer.WriteStartElement("Value");
                // The runtime type name written here is what ReadXml passes to CreateParseNode, so
                // reading back relies on that name being recognised there. A null Value writes no
                // Value element at all.
                writer.WriteStartElement(Value.GetType().Name);
                Value.WriteXml(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteElementString("Comment", Comment);
        }
    }
}
