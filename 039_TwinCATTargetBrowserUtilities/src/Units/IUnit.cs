namespace TwinCAT.TargetBrowser.Utilities.Units
{

    /// <summary>
    /// Identifies a Unit type of object that has a base unit that can be set.
    /// </summary>
    public interface IHasBaseUnit
    {
        eUnitBase BaseUnit { get; set; }

        /// <summary>
        /// Equals is declared again so it appears in the interface contract; every object already
        /// satisfies it.
        /// </summary>
        bool Equals(object obj);
    }

    /// <summary>
    /// Provides definition for an object that contains a units measurement and prefix
    /// </summary>
    public interface IUnit
    {
        /// <summary>
        /// Name, NameExtension and Symbol are read-only through this interface, while DerivedUnit
        /// adds setters.
        /// </summary>
        eUnitBase BaseUnit { get; set; }

        eUnitPrefix Prefix { get; set; }

        /// <summary>
        /// Scale factor used by the DerivedUnit class
        /// </summary>
        double ScaleFactor { get; set; }

        /// <summary>
        /// Offset value used by the DerivedUnit class
        /// </summary>
        double Offset { get; set; }

        /// <summary>
        /// Name of the unit
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Extension to the name of the unit, used only in user-defined Units
        /// </summary>
        string NameExtension { get; }

        /// <summary>
        /// Symbol of the unit, typically the shortened name of the unit
        /// e.g. [Newton => N]
        /// </summary>
        string Symbol { get; }

    }
} // namespace TwinCAT.TargetBrowser.Utilities.Units
