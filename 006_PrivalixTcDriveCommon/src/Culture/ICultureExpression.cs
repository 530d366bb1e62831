/*
 * Exposes a description both unparsed and parsed, either by default or for a given CultureInfo.
 */
using System.Globalization;

namespace Privalix.TcDriveCommon.Culture
{
    public interface ICultureExpression
    {
        string DescriptionUnparsed { get; }

        string Description { get; }

        string GetDescriptionUnparsed(CultureInfo cult);

        string GetDescription(CultureInfo cult);
    }
}
