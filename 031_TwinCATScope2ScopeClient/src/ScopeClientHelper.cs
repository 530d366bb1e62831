namespace TwinCAT.Scope2.ScopeClient
{
    using System;
    using System.Collections.Generic;

    public static class ScopeClientHelper
    {
        /// <summary>
        /// Returns the full ToString output, including type, message and stack trace, on one line,
        /// for single-line log entries.
        /// </summary>
        public static string ToStringNoNewLine(this Exception ex)
        {
            return ReplaceNewLine(ex.ToString());
        }

        public static string ReplaceNewLine(this string value)
        {
            // Only the exact Environment.NewLine sequence is replaced; on Windows that is CRLF, so
            // a lone LF or CR stays in the text. Example: "a\r\nb" becomes "a\tb". A null value
            // throws NullReferenceException.
            return value.Replace(Environment.NewLine, "\t");
        }

        /// <summary>
        /// A new list holding only the element at index.
        /// </summary>
        public static List<T> ExtractElement<T>(this List<T> list, int index)
        {
            return new List<T> { list[index] };
        }

        /// <summary>
        /// A new list holding count elements from index on.
        /// </summary>
        public static List<T> ExtractElements<T>(this List<T> list, int index, int count)
        {
            return list.GetRange(index, count);
        }
    }
}
