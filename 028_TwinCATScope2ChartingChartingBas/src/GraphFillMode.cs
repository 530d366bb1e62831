using System.Threading.Tasks;
namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// Not a Flags enum: FromCenter (96) equals FromVerticalZero | FromHorizontalZero, and FromTop
    /// (288) = 256 | 32, so test modes with equality, not with bit masks.
    /// </summary>
    public enum GraphFillMode
    {
        /// <summary>
        /// Keine Füllung
        /// </summary>
        None = 0,
        /// <summary>
        /// Parallel zum XAxis (Vertikaler 0 Wert)
        /// </summary>
        FromVerticalZero = 32,
        /// <summary>
        /// Parallel zum YAchsis (Horizontaler 0 Wert)
        /// </summary>
        FromHorizontalZero = 64,
        /// <summary>
        /// Aus Mittelpunkt
        /// </summary>
        FromCenter = 96,
        /// <summary>
        /// Vom linken Rand
        /// </summary>
        FromLeft = 128,
        /// <summary>
        /// Vom rechten Rand
        /// </summary>
        FromRight = 256,
        /// <summary>
        /// Vom oberen Rand
        /// </summary>
        FromTop = 288,
        /// <summary>
        /// Vom unteren Rand
        /// </summary>
        FromBottom = 320,
        /// <summary>
        /// Vom Ausgangspunkt der Kurve
        /// </summary>
        FromSource = 352,
        /// <summary>
        /// Vom Anfangspunkt der Kurve
        /// </summary>
        FromFirst = 384

    }
}
