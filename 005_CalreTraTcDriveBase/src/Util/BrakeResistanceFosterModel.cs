/*
 * Fits a two-term model y(t) = K(1−e^(−t/T1)) + (1−K)(1−e^(−t/T2)) to a brake resistor overload
 * curve, so that 1/y at time x·baseTime matches the curve's overload factor y. CreateFosterModel
 * caches fitted models per curve and base time. It runs a Gauss-Newton search with a bounded line
 * search from a fixed start point, and retries from grids of start points while the squared error
 * stays above 2.0. The fitted K, T1 and T2 then drive Eval.
 */
using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveBase.Util
{
    public class BrakeResistanceFosterModel
    {
        private BrakeResistanceFosterModel(Vector param, double error)
        {
            K = param[0];
            T1 = param[1];
            T2 = param[2];
            QuadraticError = error;
        }

        /// <summary>
        /// Keyed by curve and base time; a failed fit is never stored, so it is recomputed on every
        /// call.
        /// </summary>
        static Dictionary<(CharacteristicCurve, double), BrakeResistanceFosterModel> Storage = new Dictionary<(CharacteristicCurve, double), BrakeResistanceFosterModel>();

        /// <summary>
        /// The default base time is 120; a curve point at x = 0.5 is evaluated at t = 60.
        /// </summary>
        public static BrakeResistanceFosterModel CreateFosterModel(CharacteristicCurve overloadFactors, double baseTime = 2.0 * 60.0)
        {
            var key = (overloadFactors, baseTime);
            if (Storage.TryGetValue(key, out var model))
                return model;

            // Start point K = 0.05, T1 = 0.5, T2 = 70, which lies inside the parameter bounds
            // below.
            var x0 = new Vector(new[] { K0, T1_0, T2_0 });

            var param = SearchOptimalParameters(x0, overloadFactors, baseTime);
            if (param != null)
            {
                // 2.0 is the limit on the sum of squared residuals; above it a 3×3×3 grid (27
                // searches) is tried, then a 9×9×9 grid (729 searches), and each grid result
                // replaces the earlier one.
                if (param.Item2 > 2.0)
                {
                    param = IterateSearchModel(3, 3, 3, overloadFactors, baseTime);
                }

                if (param != null && param.Item2 > 2.0)
                {
                    param = IterateSearchModel(9, 9, 9, overloadFactors, baseTime);
                }

                if (param != null)
                {
                    var model2 = new BrakeResistanceFosterModel(param.Item1, param.Item2);
                    Storage.Add(key, model2);
                    return model2;
                }
            }
            return null;
        }

        private static Tuple<Vector, double> IterateSearchModel(int stepsK, int stepsT1, int stepsT2, CharacteristicCurve overloadFactors, double baseTime)
        {
            var x0 = new Vector(3);
            Tuple<Vector, double> param = null;
            double error = double.MaxValue;
            // K starts at i = 0, so the grid includes K = 0, while the T1 and T2 loops start at 1.
            for (int i = 0; i < stepsK; i++)
            {
                // Start values are fractions of (max + min): with 3 steps, K gets 0, 0.050025 and
                // 0.10005, and T2 gets 40, 80 and 120.
                x0[idx_K] = i * (ParamMax[idx_K] + ParamMin[idx_K]) / (stepsK + 1);
                for (int j = 1; j < stepsT1 + 1; j++)
                {
                    x0[idx_T1] = j * (ParamMax[idx_T1] + ParamMin[idx_T1]) / (stepsT1 + 1);
                    for (int k = 1; k < stepsT2 + 1; k++)
                    {
                        x0[idx_T2] = k * (ParamMax[idx_T2] + ParamMin[idx_T2]) / (stepsT2 + 1);
                        var param2 = SearchOptimalParameters(x0, overloadFactors, baseTime);
                        // Strict comparison keeps the first grid point when errors tie.
                        if (param2.Item2 < error)
                        {
                            error = param2.Item2;
                            param = param2;
                        }
                    }
                }
            }
            return param;
        }

        /// <summary>
        /// Returns y(t) itself, not the reciprocal that the residuals compare with the curve.
        /// </summary>
        public double Eval(double t) => EvalFosterModel(new Vector(new[] { K, T1, T2 }), t);

        public double T1 { get; private set; }
        public double T2 { get; private set; }
        public double K { get; private set; }
        public double QuadraticError { get; private set; }

        public override string ToString()
        {
            return $"T1 = {T1} T2 = {T2} K = {K} e = {QuadraticError}";
        }

        #region private members
        const int idx_K = 0;
        const int idx_T1 = 1;
        const int idx_T2 = 2;

        /// <summary>
        /// These bounds box the line search in SearchOptimalParameters and span the start grids in
        /// IterateSearchModel.
        /// </summary>
        const double Kmin = 0.0001;
        const double Kmax = 0.2;
        const double K0 = 0.05;

        const double T1min = 0.001;
        const double T1max = 100.0;
        const double T1_0 = 0.5;

        const double T2min = 10.0;
        const double T2max = 150.0;
        const double T2_0 = 70.0;

        static readonly double[] ParamMin = new[] { Kmin, T1min, T2min };
        static readonly double[] ParamMax = new[] { Kmax, T1max, T2max };


        /// <summary>
        /// Computes the same sum of squared residuals that SearchOptimalParameters minimises, for
        /// given parameters.
        /// </summary>
        public static double CalcError(double K, double T1, double T2, CharacteristicCurve overloadFactors, double baseTime)
        {
            var res = new Vector(overloadFactors.x.Length);
            var x0 = new Vector(3);
            x0[idx_K] = K;
            x0[idx_T1] = T1;
            x0[idx_T2] = T2;

            CalcResiduum(ref res, x0, overloadFactors, baseTime);
            var error = (res.transpose() * res)[0];

            return error;
        }

        /// <summary>
        /// Gauss-Newton step solved by LU decomposition of the normal equations, followed by a line search
        /// clamped so the step does not leave the parameter box. Stops when the best step length is
        /// 0 or after 1000 iterations.
        /// </summary>
        public static Tuple<Vector, double> SearchOptimalParameters(Vector x0, CharacteristicCurve overloadFactors, double baseTime)
        {
            int nParams = x0.Length;
            int nEvals = overloadFactors.x.Length;
            var D = new Matrix(nEvals, nParams);
            Matrix B = null;
            var res = new Vector(nEvals);
            Vector d = null;
            var P = new Vector(nParams);

            double minres = double.MaxValue;
            const double lambdaMax = T2min;
            bool loop = true;
            int loopCounter = 0;

            while (loop)
            {
                CalcJacoby(ref D, x0, overloadFactors, baseTime);
                CalcResiduum(ref res, x0, overloadFactors, baseTime);

                B = Matrix.transpose(D);

                // Solves the normal equations (DᵀD)d = Dᵀres, where D is the Jacobian of the
                // residuals, giving the step d that is later subtracted from x0.
                d = Matrix.solveLinearEquation(B * D, B * res, LinearEquationSolver.LU_DECOMPOSITION);

                for (int i = 0; i < nParams; i++)
                {
                    // Since the trial point is x0 − λd, a negative d[i] moves parameter i toward
                    // its maximum and a positive one toward its minimum; P[i] is the λ at which
                    // that bound is reached.
                    P[i] = (d[i] < 0.0) ? (x0[i] - ParamMax[i]) / d[i] : (x0[i] - ParamMin[i]) / d[i];
                }

                // The step length is also capped at 10, the value of T2min.
                var lambdaLim = Math.Min(P.Min(), lambdaMax);

                double l_res = double.MaxValue;
                double l_opt = double.MaxValue;
                minres = double.MaxValue;

                const int subSteps = 50;
                int cnt = 0;
                // Tries 51 step lengths from 0 to lambdaLim in steps of lambdaLim/50; the strict
                // comparison keeps the shortest length among equal errors.
                for (int checkCounter = 0; checkCounter <= subSteps; checkCounter++)
                {
                    l_res = lambdaLim * checkCounter / (double)subSteps;
                    var x = x0 - l_res * d;
                    CalcResiduum(ref res, x, overloadFactors, baseTime);
                    var err2 = (res.transpose() * res)[0];
                    if (err2 < minres)
                    {
                        minres = err2;
                        l_opt = l_res;
                        cnt = checkCounter;
                    }
                }

                loopCounter++;
                // cnt == 0 means no step beat staying put, so the search has converged; l_opt is
                // then 0 and x0 stays unchanged.
                if (cnt == 0 || loopCounter > 1000)
                {
                    loop = false;
                }

                x0 -= l_opt * d;
            }

            // The returned error is the lowest one found by the last line search.
            return new Tuple<Vector, double>(x0, minres);
        }

        static void CalcJacoby(ref Matrix D, Vector x0, CharacteristicCurve overloadFactors, double baseTime)
        {
            for (int j = 0; j < overloadFactors.x.Length; j++)
            {
                var t = overloadFactors.x[j] * baseTime;
                D[j, 0] = ResiduumDeriveK(x0, t);
                D[j, 1] = ResiduumDeriveT1(x0, t);
                D[j, 2] = ResiduumDeriveT2(x0, t);
            }
        }

        static void CalcResiduum(ref Vector res, Vector x0, CharacteristicCurve overloadFactors, double baseTime)
        {
            double t = 0.0;
            for (int j = 0; j < overloadFactors.x.Length; j++)
            {
                t = overloadFactors.x[j] * baseTime;
                // With K = 0.05, T1 = 0.5, T2 = 70 and t = 60, the model gives y ≈ 0.05 +
                // 0.95·0.576 ≈ 0.597 and 1/y ≈ 1.68, which is compared with the curve's factor.
                res[j] = 1.0 / EvalFosterModel(x0, t) - overloadFactors.y[j];
            }
        }


        static double ResiduumDeriveK(Vector param, double t)
        {
            var expT1 = Math.Exp(-t / param[idx_T1]);
            var expT2 = Math.Exp(-t / param[idx_T2]);
            var denom = EvalFosterModel(param, t);
            // Derivative of 1/y with respect to K: ∂y/∂K = e2 − e1, so the residual changes by (e1
            // − e2)/y².
            return (-expT2 + expT1) / denom / denom;
        }

        static double ResiduumDeriveT1(Vector param, double t)
        {
            var denom = EvalFosterModel(param, t);

            // ∂y/∂T1 = −K·t·e^(−t/T1)/T1², so the residual derivative is the negated value divided
            // by y².
            return param[idx_K] * t * Math.Exp(-t / param[idx_T1]) / param[idx_T1] / param[idx_T1] / denom / denom;
        }

        static double ResiduumDeriveT2(Vector param, double t)
        {
            var denom = EvalFosterModel(param, t);

            return (1.0 - param[idx_K]) * t * Math.Exp(-t / param[idx_T2]) / param[idx_T2] / param[idx_T2] / denom / denom;
        }

        static double EvalFosterModel(Vector param, double t)
        {
            return param[idx_K] * (1.0 - Math.Exp(-t / param[idx_T1])) + (1 - param[idx_K]) * (1 - Math.Exp(-t / param[idx_T2]));
        }
        #endregion
    }
}
