/*
 * Cultures to choose from: de-DE, en-US or UseVSculture, the zero default.
 */
namespace Privalix.TcDriveCommon.Culture
{
    public enum ValidCulturesEnum
    {
        UseVSculture = 0,
        deDE,
        enUS
    }
}
