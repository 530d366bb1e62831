namespace TwinCAT.Measurement.Scope.API;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

/// <summary>
/// Since the client is just able to display one numeric output for one channel, <see cref="HighlightChannelRangeDD"/> can be used to generate a visual range on a numeric output.
/// <para/>
/// The border of the "Representation" will be colored with the color of the defined channels.
/// </summary>
public class HighlightChannelRangeDD
{
    /// <summary>
    /// This constructor is used only by Generate, so that properties missing from the XML keep
    /// their defaults of 0 and a null ChannelGuids.
    /// </summary>
    private HighlightChannelRangeDD() { }
    /// <summary>
    /// Creates a new instance of <see cref="HighlightChannelRangeDD"/>
    /// </summary>
    /// <param name="startPosition">start index of the range</param>
    /// <param name="endPosition">end index of the range</param>
    /// <param name="borderWidth">range border width</param>
    /// <param name="channelGuids">channel guids that should be highlighted if the value is inside or outside the range</param>
    public HighlightChannelRangeDD(long startPosition, long endPosition, long borderWidth, params Guid[] channelGuids)
    {
        StartPosition = startPosition;
        EndPosition = endPosition;
        BorderWidth = borderWidth;
        // The array is copied into a new list, so later changes to the caller's array do not
        // affect this instance. Passing no guids gives an empty list.
        ChannelGuids = channelGuids.ToList();
    }

    /// <summary>
    /// Creates a new instance of <see cref="HighlightChannelRangeDD"/> by the given xml config
    /// </summary>
    /// <param name="xmlConfig">xml config</param>
    /// <returns>new <see cref="HighlightChannelRangeDD"/> if given xml was valid otherwise <see langword="null"/></returns>
    public static HighlightChannelRangeDD Generate(string xmlConfig)
    {
            HighlightChannelRangeDD result = null;
        // Malformed XML throws an XmlException from Parse. Only a root element with the wrong name
        // returns null.
        var document = XDocument.Parse(xmlConfig);
        if (document.Root != null && document.Root.Name != null && document.Root.Name.LocalName.Equals("HighlightChannelRangeDD"))
        {
            result = new HighlightChannelRangeDD();
            // Elements with unknown names are ignored. A repeated element overwrites the earlier
            // value, so the last occurrence wins.
            foreach (var item in document.Root.Nodes().OfType<XElement>().Where(x => x.Name != null))
            {
                switch (item.Name.LocalName)
                {
                    case "StartPosition":
                    {
                        // Only the first child node is read, and it must be text. A value that
                        // fails to parse as a number leaves the property at its default of 0.
                        if (item.FirstNode is XText { Value: { } } x && long.TryParse(x.Value, out var startPos))
                            result.StartPosition = startPos;
                    }
                    break;
                    case "EndPosition":
                    {
                        if (item.FirstNode is XText { Value: { } } x && long.TryParse(x.Value, out var endPos))
                            result.EndPosition = endPos;
                    }
                    break;
                    case "BorderWidth":
                    {
                        if (item.FirstNode is XText { Value: { } } x && long.TryParse(x.Value, out var borderWidth))
                            result.BorderWidth = borderWidth;
                    }
                    break;
                    case "ChannelGuids":
                    {
                            // The list is reset on each ChannelGuids element, and entries that
                            // fail to parse are skipped. For example, a valid guid followed by
                            // "abc" gives a list with one entry. The names of the child elements
                            // are not checked.
                            result.ChannelGuids = new List<Guid>();
                        foreach (var guidNode in item.Nodes().OfType<XElement>().Where(x => x.Name != null))
                        {
                            if (guidNode.FirstNode is XText { Value: { } } x && Guid.TryParse(x.Value, out var guid))
                                result.ChannelGuids.Add(guid);
                        }
                    }
                    break;
                }
            }
        }

        // The result is null only when the root element name does not match. Otherwise it is
        // always an instance, even if every field failed to parse.
        return result;
    }
        /// <summary>
        /// Specifes the start index
        /// </summary>
    public long StartPosition { get; private set; }
        /// <summary>
        /// Specifies the end index
        /// </summary>
    public long EndPosition { get; private set; }
        /// <summary>
        /// Specifies the border width
        /// </summary>
    public long BorderWidth { get; private set; }
        /// <summary>
        /// List of channel guids to highlight
        /// </summary>
    public List<Guid> ChannelGuids { get; private set; }
    /// <summary>
    /// Gets the xml configuration from the current instance
    /// </summary>
    /// <returns>xml configuration</returns>
    public string GetXmlConfig()
    {
            // The output has the same element names that Generate reads back, so the two
            // round-trip. Values are written with the current culture's ToString.
            XDocument document = new XDocument();
            XElement root = new XElement("HighlightChannelRangeDD");
        document.Add(root);
        root.Add(new XElement("StartPosition", StartPosition.ToString()));
        root.Add(new XElement("EndPosition", EndPosition.ToString()));
        root.Add(new XElement("BorderWidth", BorderWidth.ToString()));
            XElement channels = new XElement("ChannelGuids");
        // ChannelGuids is null on an instance made by Generate from XML that has no ChannelGuids
        // element, and in that case no channels are written.
        foreach (var guid in ChannelGuids ?? new List<Guid>())
        {
            channels.Add(new XElement("Channel", guid.ToString()));
        }
        root.Add(channels);

        return document.ToString();
    }
}
