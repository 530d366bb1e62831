namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Where a client error comes from; the client logs internal errors as critical, external
    /// ones as errors and operational ones as warnings.
    /// </summary>
    public enum ErrorType
    {
        InternalErrors,
        ExternalErrors,
        OperationalErrors
    }
}
