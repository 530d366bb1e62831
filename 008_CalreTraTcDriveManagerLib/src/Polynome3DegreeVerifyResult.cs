using Privalix.TcDriveCommon.LinAlg;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>The check of a third-degree polynomial fitted to a curve, with the polynomial.</summary>
    public class Polynome3DegreeVerifyResult : VerifyResult
    {
        /// <summary>The fitted polynomial (null when no fit was found).</summary>
        public Polynome Polynome3Degree { get; set; }

        /// <summary>Text of an accepted fit.</summary>
        public string Info { get; set; }
    }
}
