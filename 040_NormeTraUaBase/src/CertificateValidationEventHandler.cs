namespace NormeTra.UaBase
{
    /// <summary>
    /// The delegate that decides on a certificate that failed validation (it sets Accept).
    /// </summary>
    public delegate void CertificateValidationEventHandler(CertificateValidator sender, CertificateValidationEventArgs e);
}
