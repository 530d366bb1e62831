using System;
using System.Linq;
using System.Numerics;

namespace TwinCAT.Measurement.FilterDesigner
{
    /// <summary>
    /// Static helpers that turn filter coefficients into a complex frequency response through a
    /// radix-2 FFT.
    /// </summary>
    public class FFT
    {
        /// <summary>
        /// Reshapes a array of numbers to a given length.
        /// </summary>
        /// <param name="data">Data input to be reshaped. Data is cropped for shorter length, filled with 0's for longer length requirements.</param>
        /// <param name="length">Length of the output reshaped array.</param>
        /// <returns>Reshaped array.</returns>
        private static double[] Reshape(double[] data, uint length)
        {

            // New elements default to 0.0, so positions beyond the input stay zero-padded.
            double[] buf = new double[length];

            for (int i = 0; i < length; i++)
            {
                // Input longer than length is cropped; only the first length values are copied.
                if (i < data.Length)
                {
                    buf[i] = data[i];
                }

            }

            return buf;
        }

        /// <summary>
        /// Reorders an vector for fast fourier transformation.
        /// </summary>
        /// <param name="data">Samples to be reordered.</param>
        /// <returns>Reordered samples.</returns>
        private static double[] BitReverse(double[] data)
        {


            // Input length must be a power of two; otherwise the table below leaves indices
            // unfilled and they read element 0.
            double[] data_new = new double[data.Length];
            int[] lut = new int[data.Length];


            int h = data.Length / 2;
            int p = 1;
            while (h >= 1)
            {
                for (int i = 0; i < p; i++)
                {
                    // Each pass doubles the filled part of the table: for length 8 it grows 0 /
                    // 0,4 / 0,4,2,6 / 0,4,2,6,1,5,3,7.
                    lut[i + p] = lut[i] + h;
                }
                p *= 2;
                h /= 2;
            }


            for (int i = 0; i < data.Length; i++)
            {
                data_new[i] = data[lut[i]];
            }


            return (data_new);
        }

        /// <summary>
        /// Computes the frequency response of the given coefficients.
        /// </summary>
        /// <param name="b">Filter coefficients.</param>
        /// <param name="n">Number of frequency points.</param>
        /// <returns>Complex frequency response.</returns>
        public static Complex[] freq_plot(double[] b, uint n)
        {
            Complex[] h = new Complex[n];
            // With fs = 2 the frequency axis is normalized so that 1 is the Nyquist frequency.
            double fs = 2;
            int nb = Math.Max(11, 11);

            // When n is too small for nb, n is scaled up by a power of two; n = 8 gives 2*11/8 = 2
            // in integer division, so n becomes 16.
            if (nb > n / 2)
            {
                // The result array h keeps the original n, so only that many points are filled.
                n = (uint)(n * Math.Pow(2, Math.Ceiling(Math.Log((double)(2 * nb / (long)n), 2))));
            }

            uint nfft = 2 * n;
            double[] result = new double[nfft];
            double[] w = new double[n];
            uint nfftLength;
            int counter;

            for (int i = 0; i <= n - 1; i++)
            {
                // Points cover [0, 1) in steps of 1/n; n = 4 gives 0, 0.25, 0.5, 0.75.
                w[i] = fs * i / nfft;
            }

            // Rounds the FFT size up to a multiple of nfft that holds nb values; with nb = 11 and
            // nfft >= 11 it stays nfft.
            nfftLength = (uint)(nfft * Math.Ceiling((double)nb / nfft));
            double[] bufB = Reshape(b, nfftLength);
            result = fft(bufB, (uint)bufB.Length);

            counter = 0;
            // The FFT output is 1-based and interleaved (re, im), so pair i, i+1 forms one bin;
            // only the first h.Length bins are kept.
            for (int i = 1; i <= 2 * h.Length; i = i + 2)
            {
                h[counter] = new Complex(result[i], result[i + 1]);
                counter++;
            }

            return h;
        }

        /// <summary>
        /// Carries out fast fourier transformation of the input with the given length.
        /// </summary>
        /// <param name="data">Input array to be processed.</param>
        /// <param name="length">Length of the original data in the array (e.g. length = 64 -> first 64 elements of the given array beginning with element 0 are taken).</param>
        /// <returns>Processed samples.</returns>
        private static double[] fft(double[] data, uint length)
        {
            // The working array re below is loaded from data, not from this reshaped buffer.
            double[] data_fft_buf = Reshape(data, length);
            double[] data_fft_shifted = new double[length];

            //rearrange data
            double[] data_fft_rearranged = BitReverse(data_fft_buf);


            /* Basic steps for FFT are as following
             * 1. Reorganization of the inputs (Bit reversal)
             * 2. Loop over computing of butterflies
             * 
             * Take note: the input and output arrays are the same for this function.
             * Due to the algorithm all necessary memory of a input is read before writing it.
             * Becausey of this reading and writing to the same list leads to no wrong results.
             * The function is programmed to use one array(not four) in order to improve performance.
             * 
             * n = length of the input
             */

            //Bit reversal done by swaping of the indices. i is the real data index, and j is the imaginary data index (+1)
            double[] re = new double[2 * length + 1];
            // Index 0 is never used by the 1-based transform and is returned as is.
            re[0] = 1000;


            // Bit reserval of data
            int counter_data_rearanged = 0;

            // Real parts go to odd positions and imaginary parts, set to zero, to even positions.
            for (int pos = 1; pos <= 2 * length; pos = pos + 2)
            {
                if (counter_data_rearanged < data.Length)
                {
                    re[pos] = data[counter_data_rearanged];
                    re[pos + 1] = 0;
                    counter_data_rearanged++;
                }

            }

            double t;

            uint n2;
            // n2 is the number of doubles in the interleaved array, two per complex sample.
            n2 = length << 1;

            uint n, m, i = 1, j, k, mmax, istep;
            double wtemp, theta, sini, sinth, wr, wpr, tempr, tempi;


            // In-place bit-reversal swap over complex pairs; swapping only when i > j keeps each
            // pair from being swapped twice.
            for (j = 1; j < n2; j += 2)
            {
                if (i > j)
                {
                    //swap the samples
                    t = re[i];
                    tempr = re[i + 1];

                    re[(int)i] = re[(int)j];
                    re[(int)i + 1] = re[(int)j + 1];

                    // The cast to float drops the value to single precision before it is stored
                    // back.
                    re[(int)j] = (float)t;
                    re[(int)j + 1] = (float)tempr;
                }

                k = n = length;
                while (k >= 2 && i > k)
                {
                    i -= k;
                    k >>= 1;
                }
                i += k;
            }

            // Danielson-Lanczos stages; each stage doubles the butterfly span mmax until it covers
            // all n2 values.
            for (mmax = 2; n2 > mmax; mmax = istep)
            {
                istep = mmax << 1;
                theta = 1 * (6.283185307179586 / mmax);

                wtemp = Math.Sin(0.5 * theta);

                // Trigonometric recurrence: the twiddle factor is advanced by rotation instead of
                // calling Sin/Cos for each step.
                wpr = -2 * wtemp * wtemp;
                wr = Math.Sin(theta);
                sini = 1;
                sinth = 0;
                m = 1;


                //Calculating the for each even column each row in row by row, by using already calculated values.


                while (m < mmax)
                {
                    // Butterfly pairs i and j = i + mmax are combined in place; each side is read
                    // before it is overwritten.
                    for (i = m; i <= n2; i += istep)
                    {

                        j = i + mmax;
                        tempr = (float)((sini * re[j]) - (sinth * re[j + 1]));
                        tempi = (float)((sini * re[j + 1]) + (sinth * re[j]));
                        re[j] = (float)(re[i] - tempr);
                        re[j + 1] = (float)(re[i + 1] - tempi);
                        re[i] = (float)(re[i] + tempr);
                        re[i + 1] = (float)(re[i + 1] + tempi);

                    }
                    m += 2;
                    wtemp = sini;
                    // Advances the twiddle by angle theta; wtemp holds the old value because both
                    // lines need it.
                    sini = sini * wpr - sinth * wr + sini;
                    sinth = sinth * wpr + wtemp * wr + sinth;
                }
            }

            return (re);
        }
    }
}
