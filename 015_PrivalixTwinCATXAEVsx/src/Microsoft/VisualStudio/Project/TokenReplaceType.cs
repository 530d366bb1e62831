/*
 * Kinds of token replacement: string, number or code; the attributes silence naming warnings about
 * member names that resemble type names.
 */
using System.Diagnostics.CodeAnalysis;

namespace Microsoft.VisualStudio.Project
{
	[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "string")]
	[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long")]
    public enum TokenReplaceType
    {
        ReplaceString,
        ReplaceNumber,
        ReplaceCode
    }
}
