// The rest of ClrFilterCoeff (the managed wrapper of the filter-coefficient kernel): the release of the
// design object and the readers of its results.
using TcFilter_Static;

public unsafe partial class ClrFilterCoeff
{
    ~ClrFilterCoeff()
    {
        this.Dispose(false);
    }

    private void DestroyNative()
    {
        FilterCoeff_Static* p = m_pFilterCoeff_StaticClass;
        m_pFilterCoeff_StaticClass = null;
        if (p == null) return;
        NativeFunctions.DestructFilterCoeffStatic(p);
        NativeFunctions.delete(p, 176u);
    }

    private void FinalizeNative() => this.DestroyNative();

    /// <summary>Biquads of the last design, 7 doubles a section: G, b0, b1, b2, a0, a1, a2.</summary>
    public double[] getTotolBiquad() => m_pFilterCoeff_StaticClass == null ? new double[0] : m_pFilterCoeff_StaticClass->TotalBiquad.ToArray();

    /// <summary>Denominator of the whole transfer function (a0 = 1).</summary>
    public double[] GetVecA() => m_pFilterCoeff_StaticClass == null ? new double[0] : m_pFilterCoeff_StaticClass->VecA.ToArray();

    /// <summary>Numerator of the whole transfer function.</summary>
    public double[] GetVecB() => m_pFilterCoeff_StaticClass == null ? new double[0] : m_pFilterCoeff_StaticClass->VecB.ToArray();

    /// <summary>Second-order sections, 6 doubles a section: b0, b1, b2, a0, a1, a2, the gain in b.</summary>
    public double[] GetSOS() => m_pFilterCoeff_StaticClass == null ? new double[0] : m_pFilterCoeff_StaticClass->Sos.ToArray();
}
