using System;
namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Ein <see cref="ICalculator{T}"/> dient der Bereitstellung einiger grundlegender mathematischen Funktionen
    /// (Entspricht etwa der Fucntionalität vom <see cref="Math"/>-Objekt)
    /// </summary>
    public interface ICalculator<T>
    {
        /// <summary>
        /// Der <see cref="TypeCode"/> des Caluclator
        /// </summary>
        TypeCode TypeCode { get; set; }

        /// <summary>
        /// Übersetzt einen Wert in einen Prozentualen Wert zum Prozentsatz Minimum eines Wertebereiches
        /// </summary>
        /// <param name="value">Der Wert der eigentlich übersetzt werden soll</param>
        /// <param name="factor">Ein vordefinierter Faktor</param>
        /// <param name="min">Der Wert des Wertebereiches zum Prozentsatz Minimum</param>
        /// <param name="scaleFactor">Ein vordefinierter Faktor</param>
        /// <returns>Ein prozentualer Wert</returns>
        float TransformValue(T value, double factor, ValueRangeItem min, double scaleFactor);

        /// <summary>
        /// Übersetzt einen Wert in einen Prozentualen Wert zum Prozentsatz Minimum eines Wertebereiches
        /// </summary>
        /// <param name="value">Der Wert der eigentlich übersetzt werden soll</param>
        /// <param name="factor">Ein vordefinierter Faktor</param>
        /// <param name="min">Der Wert des Wertebereiches zum Prozentsatz Minimum</param>
        /// <param name="scaleFactor">Ein vordefinierter Faktor</param>
        /// <param name="bitMask">Eine Bitmaske. (Wird nur bei Integer bzw. Hex angewendet)</param>
        /// <returns>Ein prozentualer Wert</returns>
        float TransformValue(T value, double factor, ValueRangeItem min, double scaleFactor, ulong bitMask);

        /// <summary>
        /// Übersetzt einen Wert in einen Prozentualen Wert zum Prozentsatz Minimum eines Wertebereiches
        /// </summary>
        /// <param name="value">Der Wert der eigentlich übersetzt werden soll</param>
        /// <param name="factor">Ein vordefinierter Faktor</param>
        /// <param name="min">Der Wert des Wertebereiches zum Prozentsatz Minimum</param>
        /// <param name="scaleFactor">Ein vordefinierter Faktor</param>
        /// <returns>Ein prozentualer Wert</returns>
        float TransformValue(T value, double factor, double min, double scaleFactor);


        /// <summary>
        /// Übersetzt einen Wert in einen Prozentualen Wert zum Prozentsatz Minimum eines Wertebereiches
        /// </summary>
        /// <param name="value">Der Wert der eigentlich übersetzt werden soll</param>
        /// <param name="factor">Ein vordefinierter Faktor</param>
        /// <param name="min">Der Wert des Wertebereiches zum Prozentsatz Minimum</param>
        /// <param name="scaleFactor">Ein vordefinierter Faktor</param>
        /// <param name="bitMask">Eine Bitmaske. (Wird nur bei Integer bzw. Hex angewendet)</param>
        /// <returns>Ein prozentualer Wert</returns>
        float TransformValue(T value, double factor, double min, double scaleFactor, ulong bitMask);


        /// <summary>
        /// Übersetzt einen Wert in einen Prozentualen Wert zum Prozentsatz Minimum eines Wertebereiches
        /// </summary>
        /// <param name="value">Der Wert der eigentlich übersetzt werden soll</param>
        /// <param name="factor">Ein vordefinierter Faktor</param>
        /// <param name="min">Der Wert des Wertebereiches zum Prozentsatz Minimum</param>
        /// <param name="scaleFactor">Ein vordefinierter Faktor</param>
        /// <param name="offset">Ein Wert um den die berechneten Prozentwerte verschoben werden</param>
        /// <param name="bitMask">Eine Bitmaske. (Wird nur bei Integer bzw. Hex angewendet)</param>
        /// <returns>Ein prozentualer Wert</returns>
        float TransformLogValue(T value, double factor, double min, double scaleFactor, double offset, ulong bitMask);

        /// <summary>
        /// Errechne einen Wert im Bereich 0 bis 1 des übergebenen Wert (normalization). Der errechnete Wert wird zusätzlich noch mit einem Zoomfaktor multipliziert und anschließend ein Offset aufaddiert.
        /// </summary>
        /// <param name="value">Wert</param>
        /// <param name="scaleFactor">Zoom</param>
        /// <param name="offset">Offset</param>
        /// <param name="bitMask">Bitmaske</param>
        /// <param name="format">Format</param>
        /// <param name="isLog">true: der Wert ist schon logarithmiert und wird nicht mehr transformiert</param>
        /// <returns>berechneter Wert im Bereich 0...1</returns>
        string BuildTransformedValueString(T value, double scaleFactor, double offset, ulong bitMask, string format = "G", bool isLog = false);

        /// <summary>
        /// Prüfe, ob der Wert gültig ist (nicht NaN, nicht Infinity).
        /// Ist der Wert ungültig, so wird er ignoriert, ansonsten wird 
        /// er gemäß der Messkanaleigenschaften skaliert.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        bool CheckValidity(T value);

        /// <summary>
        /// Wertet bitMask aus. Hexzahlen werden geringiger bewertet, falls bitMask von 0 verschieden ist.
        /// </summary>
        /// <param name="value">Eingabewert</param>
        /// <param name="bitMask">Bitmaske</param>
        /// <returns>value und bitMask und value, falls bitMask=0</returns>
        T MaskValue(T value, ulong bitMask);

        /// <summary>
        /// Gibt den <see cref="Default"/> zurück.
        /// Entspricht <see cref="Activator.CreateInstance"/> eins zu eins.
        /// </summary>
        T Default { get; }

        /// <summary>
        /// Normiere den Wert in den Bereich [0...1]
        /// </summary>
        /// <param name="value">Sollte value den gültitgen Bereich verlassen, so wird zurückgegeben ob ob links ausserhalb (value/2-1) oder rechts (1+(value-1)/2)</param>
        /// <returns></returns>
        ValueRangeItem ToValueRangeItem(T value);
    }

}
