/*
 * Computes an amplitude spectrum. calcFFT zero-pads the samples to the length given by
 * Utility.nextPow2 and runs a recursive radix-2 transform that keeps real and imaginary parts as
 * the two columns of a matrix. It turns the first half of the bins into magnitudes scaled by 2
 * over the original sample count. getFrequencyVector builds the frequency axis for the same padded
 * length.
 */
using System;

namespace Privalix.TcDriveCommon.LinAlg
{
    public static class FFT
    {

        public static Vector calcFFT(Vector x)
        {
            // If nextPow2 rounds 5 samples up to 8, the three extra entries stay 0.
            Vector input = new Vector((int)Utility.nextPow2((uint)x.Size), 0);
            input.setSlice(0, x);

            Matrix tmp = FFT.recursiveFFT(input);

            Vector output = tmp.col(0).slice(0, input.Size / 2);
            for (int i = 0; i < output.Size; i++) {
                output[i] = System.Math.Sqrt(output[i] * output[i] + tmp[i, 1] * tmp[i, 1]);
            }
            // Divides by the unpadded length x.Size, not the padded one.
            return (2.0 * output / ((double)x.Size));
        }

        public static Vector getFrequencyVector(uint inputLength, double samplingFrequency)
        {
            uint tmp = Utility.nextPow2(inputLength);

            // With a padded length of 8 and samplingFrequency 100, this yields 5 points spread
            // from 0 to 50.
            return samplingFrequency / 2.0 * Vector.linspace(0.0, 1.0, tmp / 2 + 1);
        }

        private static Matrix recursiveFFT(Vector x)
        {
            Matrix X = new Matrix(x.Size, 2, 0.0);
            if (x.Size == 1) {
                X[0, 0] = x[0];
                return X;
            }
            // Entries at even positions 0, 2, 4 go to ungerade and those at odd positions to
            // gerade, and each half is transformed on its own.
            Vector ungerade = new Vector(x.Size / 2, 0.0);
            Vector gerade = new Vector(x.Size / 2, 0.0);
            int id = 0;
            for (int n = 0; n < x.Size / 2; n++) {
                ungerade[n] = x[id++];
                gerade[n] = x[id++];
            }

            Matrix ungeradeFFT = recursiveFFT(ungerade);
            Matrix geradeFFT = recursiveFFT(gerade);

            // comp is the rotation matrix for the twiddle factor e^(-2πin/N), applied to a row
            // holding real and imaginary parts; adding and subtracting the rotated row gives bins
            // n and n + N/2.
            Matrix comp = new Matrix(2, 2, 0.0);

            for (int n = 0; n < x.Size / 2; n++) {
                double angle = -2 * System.Math.PI * n / ((double)(x.Size));

                comp[0, 0] = System.Math.Cos(angle);
                comp[1, 1] = comp[0, 0];
                comp[0, 1] = -System.Math.Sin(angle);
                comp[1, 0] = -comp[0, 1];

                X[n] = ungeradeFFT[n] + comp * geradeFFT[n];
                X[n + x.Size / 2] = ungeradeFFT[n] - comp * geradeFFT[n];

            }
            return X;
        }
    }
}
