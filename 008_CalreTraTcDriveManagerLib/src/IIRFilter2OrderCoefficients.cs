/*
 * Seven public fields of type T; as a struct, assignment copies all of them.
 */
namespace CalreTra.TcDriveManagerLib
{
    public struct IIRFilter2OrderCoefficients<T>
    {
        public T G;
        public T a0;
        public T a1;
        public T a2;
        public T b0;
        public T b1;
        public T b2;
    }
}
