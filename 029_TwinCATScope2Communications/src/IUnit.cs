/*
 * Describes a physical unit as an eUnitBase quantity with an eUnitPrefix power of ten, plus scale
 * factor and offset; name, extension and symbol are read-only, and GetShortString returns a short
 * text form.
 */
using System.Xml.Serialization;

namespace TwinCAT.Scope2.Communications
{
    public interface IUnit
    {
        eUnitBase BaseUnit { get; set; }
        eUnitPrefix Prefix { get; set; }
        double ScaleFactor { get; set; }
        double Offset { get; set; }

        string Name      { get; }
        string NameExtension { get; }
        string Symbol    { get; }

        string GetShortString();
    }
}
