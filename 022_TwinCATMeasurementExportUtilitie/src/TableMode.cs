namespace TwinCAT.Measurement.Export.Utilities
{
    /// <summary>
    /// Enumeration der Table-Modi um bereits vorhandene, aber leere Tabellen erstellen zu können
    /// </summary>
    public enum TableMode
    {
        /// <summary>
        /// Vorhandene Tabellen werden bei Erstellung gelöscht.
        /// </summary>
        Create,
        /// <summary>
        /// Zeitlicher Stempel wird verwendet um doppelte Konfigurationen zu finden.
        /// Im zweiten Schritt werden Konfigurationen gesucht die nur vorhanden sind (erster Test Länge stimmt aber bei allen Einträgen)
        /// </summary>
        CreateOrAppend,
        /// <summary>
        /// Vorhandene Einträge werden separiert, und für den Writevorgang ignoriert
        /// Konfigurationen mit zeitlichem Stempel welcher bereits vorhanden ist werden zum Überschreiben markiert.
        /// Konfigurationen, die aufgrund von anderer Länge nicht hinzugefügt werden können werden ebenfalls markiert. 
        /// </summary>
        Overwrite
    }
}
