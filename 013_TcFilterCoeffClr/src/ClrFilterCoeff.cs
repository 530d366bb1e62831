/*
 * Wraps a natively allocated FilterCoeff_Static object: the constructor allocates and constructs
 * it, calcCoeff casts its arguments to the native enums and forwards them to
 * CalcFilterCoeffStatic, and Dispose routes to DestroyNative or FinalizeNative.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using TcFilter_Static;

public unsafe partial class ClrFilterCoeff : IDisposable
{
    private FilterCoeff_Static* m_pFilterCoeff_StaticClass;
    public ClrFilterCoeff()
    {
        FilterCoeff_Static* nativeps = (FilterCoeff_Static*)NativeFunctions.@new(176u);
        bool success = false;
        FilterCoeff_Static* intPtrR;
        // If construction throws, success stays false, so the finally frees the 176-byte block
        // before the exception propagates; a null allocation leaves the pointer null.
        try { intPtrR = nativeps != null ? NativeFunctions.ConstructFilterCoeffStatic(nativeps) : null; success = true; }
        finally { if (!success) NativeFunctions.delete(nativeps, 176u); }
        m_pFilterCoeff_StaticClass = intPtrR;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool calcCoeff(uint filterName, uint order, double fc, double fs, uint filterType, double bandwidth, double passBandRipple)
    {
        FilterCoeff_Static* filterCoeff = this.m_pFilterCoeff_StaticClass;
        // A null pointer yields false without calling native code.
        if (filterCoeff == null) return false;

        return NativeFunctions.CalcFilterCoeffStatic(
            filterCoeff, 
            (E_FTR_Name)filterName, 
            order, fc, fs, 
            (E_FTR_Type)filterType, 
            bandwidth, 
            passBandRipple);
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // disposing is true from Dispose() and false on the finalizer path.
        if (disposing) this.DestroyNative();
        else this.FinalizeNative();
    }
    public void Dispose()
    {
        this.Dispose(true);
        // Explicit disposal skips the later finalizer call.
        System.GC.SuppressFinalize(this);
    }
}
