using System.Drawing;

namespace TwinCAT.TargetBrowser.Control.Properties
{
    /// <summary>
    /// The images of the symbol icons. The images themselves are not part of the sources; each is
    /// the blank placeholder Blank.png.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Each call builds a new Bitmap, which the caller owns. The stream is left open because a
        /// Bitmap made from a stream needs that stream for its whole lifetime. If the resource is
        /// missing, the stream is null and constructing the Bitmap throws.
        /// </summary>
        private static Bitmap Image()
        {
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("TwinCAT.TargetBrowser.Control.Properties.Blank.png"));
        }

        /// <summary>
        /// Every property gives the same picture, but as a separate object each time, so two reads
        /// never compare equal by reference.
        /// </summary>
        internal static Bitmap ArrCompound { get { return Image(); } }
        internal static Bitmap ArrCompoundInfo { get { return Image(); } }
        internal static Bitmap ArrCompoundInput { get { return Image(); } }
        internal static Bitmap ArrCompoundMerker { get { return Image(); } }
        internal static Bitmap ArrCompoundOutput { get { return Image(); } }
        internal static Bitmap ArrPrimitive { get { return Image(); } }
        internal static Bitmap ArrPrimitiveInfo { get { return Image(); } }
        internal static Bitmap ArrPrimitiveInput { get { return Image(); } }
        internal static Bitmap ArrPrimitiveMerker { get { return Image(); } }
        internal static Bitmap ArrPrimitiveOutput { get { return Image(); } }
        internal static Bitmap Bool { get { return Image(); } }
        internal static Bitmap Compound { get { return Image(); } }
        internal static Bitmap CompoundInfo { get { return Image(); } }
        internal static Bitmap CompoundInput { get { return Image(); } }
        internal static Bitmap CompoundMerker { get { return Image(); } }
        internal static Bitmap CompoundOutput { get { return Image(); } }
        internal static Bitmap Enum { get { return Image(); } }
        internal static Bitmap Float { get { return Image(); } }
        internal static Bitmap Folder { get { return Image(); } }
        internal static Bitmap InputArrow { get { return Image(); } }
        internal static Bitmap Int { get { return Image(); } }
        internal static Bitmap Interface { get { return Image(); } }
        internal static Bitmap OutputArrow { get { return Image(); } }
        internal static Bitmap Pointer { get { return Image(); } }
        internal static Bitmap Primitive { get { return Image(); } }
        internal static Bitmap PrimitiveInfo { get { return Image(); } }
        internal static Bitmap PrimitiveInput { get { return Image(); } }
        internal static Bitmap PrimitiveMerker { get { return Image(); } }
        internal static Bitmap PrimitiveOutput { get { return Image(); } }
        internal static Bitmap Struct { get { return Image(); } }
        internal static Bitmap Unknown { get { return Image(); } }
        internal static Bitmap Unsigned { get { return Image(); } }
        internal static Bitmap _16 { get { return Image(); } }
        internal static Bitmap _32 { get { return Image(); } }
        internal static Bitmap _64 { get { return Image(); } }
        internal static Bitmap _8 { get { return Image(); } }
        internal static Bitmap _80 { get { return Image(); } }
        internal static Bitmap ab { get { return Image(); } }
    }
}
