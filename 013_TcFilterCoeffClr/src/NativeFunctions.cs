// The native functions that ClrFilterCoeff calls (the C++ runtime's new and delete, and the constructor,
// destructor and design call of FilterCoeff_Static), rewritten in C#.
using System.Runtime.InteropServices;
using TcFilter_Static;

internal static unsafe class NativeFunctions
{
    public static void* @new(uint size) => (void*)Marshal.AllocHGlobal((int)size);

    public static void delete(void* p, uint size) => Marshal.FreeHGlobal((System.IntPtr)p);

    public static FilterCoeff_Static* ConstructFilterCoeffStatic(FilterCoeff_Static* p)
    {
        *p = default(FilterCoeff_Static);
        return p;
    }

    public static void DestructFilterCoeffStatic(FilterCoeff_Static* p) => p->Release();

    public static bool CalcFilterCoeffStatic(FilterCoeff_Static* p, E_FTR_Name name, uint order, double fc, double fs, E_FTR_Type type, double bandwidth, double passBandRipple)
        => p->Calc(name, order, fc, fs, type, bandwidth, passBandRipple);
}
