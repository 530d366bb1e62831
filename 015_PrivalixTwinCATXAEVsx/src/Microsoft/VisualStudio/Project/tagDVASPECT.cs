/*
 * Mirrors the OLE DVASPECT values as powers of two, so each aspect takes one bit; the suppressions
 * keep the interop names as they are.
 */
namespace Microsoft.VisualStudio.Project
{
	using System.Diagnostics.CodeAnalysis;

	[SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames", Justification = "Matches interop name.")]
	[SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification = "Matches interop name.")]
	internal enum tagDVASPECT
	{
		DVASPECT_CONTENT = 1,
		DVASPECT_THUMBNAIL = 2,
		DVASPECT_ICON = 4,
		DVASPECT_DOCPRINT = 8
	}
}
