// The native design object of the filter-coefficient kernel (the C++ class FilterCoeff_Static, 176 bytes),
// rewritten in C#: it keeps the last specification and its results in unmanaged memory, as the native
// object kept them in its vectors. The design itself is in FilterDesign.
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace TcFilter_Static
{
    /// <summary>Filter characteristic, numbered as FilterName of the Filter Designer and E_FTR_Name of the PLC.</summary>
    internal enum E_FTR_Name : uint
    {
        eButterworth = 1,
        eChebyshev = 2,
    }

    /// <summary>Filter type, numbered as FilterType of the Filter Designer and E_FTR_Type of the PLC.</summary>
    internal enum E_FTR_Type : uint
    {
        eNone = 0,
        eLowPass,
        eHighPass,
        eBandPass,
        eBandStop,
    }

    /// <summary>A vector of doubles in unmanaged memory.</summary>
    internal unsafe struct DoubleVector
    {
        private double* _data;
        private int _count;

        public void Assign(double[] values)
        {
            Free();
            _data = (double*)Marshal.AllocHGlobal(Math.Max(1, values.Length) * sizeof(double));
            _count = values.Length;
            Marshal.Copy(values, 0, (IntPtr)_data, values.Length);
        }

        public double[] ToArray()
        {
            double[] values = new double[_count];
            if (_count > 0) Marshal.Copy((IntPtr)_data, values, 0, _count);
            return values;
        }

        public void Free()
        {
            if (_data != null) Marshal.FreeHGlobal((IntPtr)_data);
            _data = null;
            _count = 0;
        }
    }

    [StructLayout(LayoutKind.Sequential, Size = 176)]
    internal unsafe struct FilterCoeff_Static
    {
        public E_FTR_Name Name;
        public E_FTR_Type Type;
        public uint Order;
        public double CutOff;
        public double SampleRate;
        public double Bandwidth;
        public double PassBandRipple;
        /// <summary>7 doubles a section: G, b0, b1, b2, a0, a1, a2.</summary>
        public DoubleVector TotalBiquad;
        /// <summary>6 doubles a section: G*b0, G*b1, G*b2, a0, a1, a2.</summary>
        public DoubleVector Sos;
        /// <summary>Denominator and numerator of the whole transfer function, in powers of z^-1.</summary>
        public DoubleVector VecA;
        public DoubleVector VecB;

        /// <summary>Designs the filter; a refused specification leaves all results empty and gives false.</summary>
        public bool Calc(E_FTR_Name name, uint order, double fc, double fs, E_FTR_Type type, double bandwidth, double passBandRipple)
        {
            Name = name; Order = order; CutOff = fc; SampleRate = fs; Type = type; Bandwidth = bandwidth; PassBandRipple = passBandRipple;
            double[][] sections = FilterDesign.Biquads(name, order, fc, fs, type, bandwidth, passBandRipple) ?? new double[0][];
            TotalBiquad.Assign(sections.SelectMany(s => s).ToArray());
            Sos.Assign(sections.SelectMany(s => new[] { s[0] * s[1], s[0] * s[2], s[0] * s[3], s[4], s[5], s[6] }).ToArray());
            double[] a = { 1.0 }, b = { 1.0 };
            foreach (double[] s in sections)
            {
                b = FilterDesign.Multiply(b, new[] { s[0] * s[1], s[0] * s[2], s[0] * s[3] });
                a = FilterDesign.Multiply(a, new[] { s[4], s[5], s[6] });
            }
            // A first-order section leaves a trailing zero in both polynomials.
            int length = sections.Length == 0 ? 0 : FilterDesign.Degree(order, type) + 1;
            VecA.Assign(a.Take(length).ToArray());
            VecB.Assign(b.Take(length).ToArray());
            return sections.Length > 0;
        }

        public void Release()
        {
            TotalBiquad.Free();
            Sos.Free();
            VecA.Free();
            VecB.Free();
        }
    }
}
