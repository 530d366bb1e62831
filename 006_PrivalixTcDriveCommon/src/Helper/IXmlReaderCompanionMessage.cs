/*
 * A message with a site and a site type, rendered as text for a chosen culture.
 */
using System.Globalization;

namespace Privalix.TcDriveCommon.Helper
{
    public interface IXmlReaderCompanionMessage
    {
        string Site { get; }
        string SiteType { get; }
        string ToString(CultureInfo cultInfo);
    }
}
