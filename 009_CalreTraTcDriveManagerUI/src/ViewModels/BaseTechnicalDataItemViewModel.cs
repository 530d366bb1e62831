using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// Das ViewModel stellt den Rumpf zur Verfügung, der benötigt wird um die Kennwerte einer Achse anzuzeigen. 
    /// </summary>
    public abstract class BaseTechnicalDataItemViewModel : ObservableObject
    {
        /// <summary>
        /// Derived classes fill Description, SymbolWithUnit, Value and the diagram here; the base
        /// constructor never calls it, so each derived constructor must call it after storing its
        /// parameter.
        /// </summary>
        protected abstract void init();


        public BaseTechnicalDataItemViewModel()
        {
            // Created before any derived init runs, so init can set units and data on it without a
            // null check.
            CharacteristicDiagram = new Helper.BaseCharacteristicDiagram();

        }

        /// <summary>
        /// Flag, welches angibt ob eine einfache Wertausgabe (keine Tabellenwerte) ausgegeben wird.
        /// </summary>
        public bool IsSimpleValue { get; set; }

        /// <summary>
        /// Die Beschreibung des Parameter.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Anzeige den Namen des Parameters mit der Einheit.
        /// </summary>
        public string SymbolWithUnit { get; set; }


        /// <summary>
        /// Abhängig von "IsSimpleValue" ist hier die Simple Wertangabe oder eine Tabellenwertangabe als String hinterlegt.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Falls es sich um einen Parameter handelt der ein Kennlinienfeld (DataTable-Typ) benutzt, wird zusätzlich ein PairPlot aus den Tabellenwerten erzeugt.
        /// </summary>
        public Helper.BaseCharacteristicDiagram CharacteristicDiagram { get; set; }



    }
}
