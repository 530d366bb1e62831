/*
 * Defines an application-level exception that carries a message and, optionally, the exception
 * that caused it.
 */
namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    using System;

    public class ScopeViewException : ApplicationException
    {
        public ScopeViewException(string message) : base(message)
        {
        }
        public ScopeViewException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
