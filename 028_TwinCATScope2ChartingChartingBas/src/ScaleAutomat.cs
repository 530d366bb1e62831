/*
 * Computes chart axis ranges: Scale fits a linear range made of equal steps around the data,
 * ScaleLogarithmic fits whole-decade exponents, ScaleXYSynchronized resizes one axis to match
 * another axis's value per pixel, and ScaleMove shifts a range while keeping its width. GetDekade
 * turns a magnitude into a power-of-ten exponent and is used by almost every method here.
 * DivisionSize holds the step sizes that Scale tries in order. The class is static and keeps no
 * state besides that table, which no method writes.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
    public static class ScaleAutomat
    {

        /// <summary>
        /// Calculates a new scale for the given data-range. 
        /// The scaleresult will be allways higher than (or equal to) the given range.
        /// </summary>
        /// <param name="vRange">The value range of the data.</param>
        /// <param name="divisions">The number of divisions the scaleresult have to contain.</param>
        /// <param name="precision">The divsions number of significant places,decides if to fit to the next pot (smaller precision makes smarter calculated ranges)</param>
        public static ValueRange Scale(ValueRange vRange, int divisions, int precision, float margin)
        {
            // Empty input is scaled as if it were the range -0.5..0.5, so the caller still gets a
            // usable axis.
            if (vRange.Empty) return Scale(new ValueRange(-0.5, 0.5), divisions, precision, margin);

            double min = vRange.Min.ExplicitDouble;
            double max = vRange.Max.ExplicitDouble;

            // Zero divisions, or a bound sitting at the double limits, return the input unchanged
            // with no scaling.
            if (divisions == 0 || min == double.MinValue || max == double.MaxValue)
            {
                return vRange;
            }
            if (max < min)
            {
                double swap = min;
                min = max;
                max = swap;
            }
            double range = (max - min);
            double midlle = (min) + range / 2;

            // The margin widens the span before steps are chosen; for example, 1.1 adds 10 %.
            range *= margin;

            // Zehnerpotenz bestimmen
            int dekade = GetDekade(range);
            int midleDekade = GetDekade(midlle);

            // A zero span (min equals max, or margin 0) makes GetDekade return its int.MaxValue
            // sentinel. A step is then made up: 15 decades below a midpoint whose decade is above
            // 15, otherwise a span of 1 at decade 0.
            if (dekade == int.MaxValue)  // min/max beide gleich 0
            {
                if (midleDekade > 15 && midleDekade != int.MaxValue)
                {
                    dekade = midleDekade - 15;
                    range = Math.Pow(10, dekade);
                }
                else
                {
                    dekade = 0;
                    range = 1;
                }
            }

            int nextDekade = dekade - precision;  // Auflösung bezogen auf Zehnerpotenz
            // Example with data 0..7, 5 divisions, precision 1, margin 1: range 7, dekade 1,
            // nextDekade 0, so divisionWidth is Ceiling(7) = 7. All later values are in units of
            // 10^nextDekade and are multiplied back at the end.
            var divisionWidth = Math.Ceiling(Math.Round(range * Math.Pow(10, -nextDekade), precision));  // Divisionsbreite in entsprechender Zehnerpotenz zum abbilden des Gesamtbereiches


            int patternIndex = DivisionSize.Length;
            int mul = -2;

            if (double.IsInfinity(divisionWidth) || double.IsNaN(divisionWidth)) return vRange;

            // mul starts at -1. Each pass looks for the first DivisionSize entry with divisions *
            // size * 10^mul >= divisionWidth. If no entry fits, mul grows by one decade and the
            // search repeats. For 0..7: 5 * 15 * 0.1 = 7.5 >= 7, so the step is 1.5.
            do
            {
                mul++;
                patternIndex = 0;
                for (; patternIndex < DivisionSize.Length; patternIndex++)
                {
                    if (divisions * DivisionSize[patternIndex] * Math.Pow(10, mul) >= divisionWidth) break;
                }
            } while (patternIndex >= DivisionSize.Length);  // to smal ?

            double outMin;
            double outMax;
            double outMinimalScaled;
            double outMaximalScaled;
            double outDivisionScaled;

            outMin = 0;
            outMax = 0;
            outMaximalScaled = 0;
            outMinimalScaled = 0;
            outDivisionScaled = 0;

            // Skalieren ermitteln (einseitig)
            if ((vRange.Min.ExplicitDouble == 0) && (midlle != 0))
            {
                double temp = DivisionSize[patternIndex] * (double)Math.Pow(10, mul);
                outMin = 0;
                outMax = temp * divisions;

                outDivisionScaled = temp * Math.Pow(10, nextDekade);
                outMaximalScaled = outMax * Math.Pow(10, nextDekade);
            }
            else if ((vRange.Max.ExplicitDouble == 0) && (midlle != 0))
            {
                double temp = DivisionSize[patternIndex] * (double)Math.Pow(10, mul);
                outMax = 0;
                outMin = -temp * divisions;

                outDivisionScaled = temp * Math.Pow(10, nextDekade);
                outMinimalScaled = -temp * divisions * Math.Pow(10, nextDekade);
            }
            else  // Skalieren ermitteln (beidseitig)
            {
                // Two-sided case: the midpoint is snapped to the step grid, and the axis spans
                // divisions/2 steps on each side. While this does not cover min..max, the next
                // larger DivisionSize entry is tried. After the last entry it wraps to the first
                // entry one decade higher.
                do
                {
                    double temp = DivisionSize[patternIndex] * (double)Math.Pow(10, mul);
                    double middle = RoundToNextModulo(Math.Round(midlle * Math.Pow(10, -nextDekade), Math.Abs(precision)), temp, divisions);

                    outMax = middle + (divisions * temp / 2);
                    double newMin = middle - (divisions * temp / 2);

                    outDivisionScaled = temp * Math.Pow(10, nextDekade);
                    outMaximalScaled = outMax * Math.Pow(10, nextDekade);
                    outMinimalScaled = newMin * Math.Pow(10, nextDekade);

                    // With a single division and a zero-width input whose value lands on the lower
                    // edge, the axis is shifted down half a step so the value sits in the middle.
                    if (divisions == 1)
                    {
                        if (vRange.Difference.ExplicitDouble == 0 && outMinimalScaled == min)
                        {
                            outMaximalScaled -= outDivisionScaled / 2;
                            outMinimalScaled -= outDivisionScaled / 2;
                        }
                    }
                    if ((outMaximalScaled < max) || (outMinimalScaled > min))
                    {
                        // With a single division, a half-step shift is tried first when it still
                        // covers the data.
                        if (divisions == 1 && outMaximalScaled - outDivisionScaled / 2 > max && outMinimalScaled - outDivisionScaled / 2 < min)
                        {
                            outMaximalScaled -= outDivisionScaled / 2;
                            outMinimalScaled -= outDivisionScaled / 2;
                        }
                        else
                        {
                            patternIndex++;
                            if (patternIndex >= DivisionSize.Length)
                            {
                                patternIndex = 0;
                                mul++;
                            }
                        }
                    }
                }
                while ((outMaximalScaled < max) || (outMinimalScaled > min));

            }
            return new ValueRange(outMinimalScaled, outMaximalScaled);
        }



        /// <summary>
        /// Scales the connected range around its center, so that it shows the same value per pixel as the dependent axis.
        /// </summary>
        public static ValueRange ScaleXYSynchronized(ValueRange connectedRange, int axisLenght, ValueRange dependentAxisRange,int dependentAxisLenght, double scaleFactor)
        {
            // Example: dependent axis 0..100 over 200 px with factor 1 gives 0.5 per pixel. On a
            // 400 px axis that is a width of 200, so a connected range of 10..30 (centre 20)
            // becomes -80..120.
            var dependentMeasPerPixel = dependentAxisRange.Difference / dependentAxisLenght * scaleFactor;

            var difference = axisLenght * dependentMeasPerPixel;

            var newMin = connectedRange.Max.ExplicitDouble - connectedRange.Difference / 2 - difference / 2;
            var newMax = connectedRange.Max.ExplicitDouble - connectedRange.Difference / 2 + difference / 2;

            connectedRange = new ValueRange(newMin,newMax);

            return connectedRange;
        }

        /// <summary>
        /// Scales the specified value range to whole decades, so that all
        /// contained values are included. The result holds the decade exponents.
        /// </summary>
        /// <param name="connectedRange"></param>
        /// <param name="divisions">The divisions.</param>
        /// <returns>the new ValueRange</returns>
        public static ValueRange ScaleLogarithmic(ValueRange connectedRange, ref int divisions)
        {
            double min = connectedRange.Min.ExplicitDouble;
            double max = connectedRange.Max.ExplicitDouble;

            // Zero divisions returns the fixed exponent range 1..2.
            if (divisions == 0)
                return new ValueRange(1, 2);

            if (max == 0)
                max = 1;

            // A lower bound of 0 has no logarithm. It is replaced by a power of ten that is a
            // multiple of divisions decades below max's decade and at most 1. For example, max
            // 1000 with 3 divisions gives 10^0 = 1.
            if (min == 0)
            {
                int dekade = GetDekade(max);
                int i = 1;
                do
                {
                    min = Math.Pow(10, dekade - divisions * i++);
                } while (min > 1);
            }
            if (max < min)
            {
                double swap = min;
                min = max;
                max = swap;
            }
            // Ranges that are fully negative are mirrored to positive. Mixed-sign ranges keep the
            // larger magnitude and put min divisions decades below it.
            if (min < 0)
            {
                if (max < 0)
                {
                    max = -max;
                    min = -min;
                }
                else
                {
                    max = -min > max ? -min : max;
                    min = Math.Pow(10, GetDekade(max) - divisions);
                }
            }

            int lowerDekade;

            // The lower decade is floored and the upper decade is ceiled, so every value lies
            // inside the result. When both land in the same decade, each side is widened by one.
            lowerDekade = GetDekade(min);
            if (Math.Pow(10, lowerDekade) > min)
                lowerDekade--;

            int upperDekade = GetDekade(max);
            if (Math.Pow(10, upperDekade) < max)
                upperDekade++;

            if (upperDekade == lowerDekade)
            {
                lowerDekade--;
                upperDekade++;
            }

            var deff = upperDekade - lowerDekade;

            // Example: exponents 0..6 with 2 divisions gives 3 decades per division, so divisions
            // stays 2 and the result is 0..6. With 0..3 and 3 divisions, each division is one
            // decade. The ref parameter divisions is overwritten with the count that was actually
            // used.
            var decadePerDivision = (int)Math.Ceiling((double)deff / (double)divisions);

            double newMin;

            if (decadePerDivision <= 1)
            {
                divisions = deff;
                newMin = lowerDekade;
            }
            else
            {
                // Several decades per division: the range is built down from upperDekade, then
                // moved half the overshoot back toward lowerDekade.
                divisions = (int)Math.Ceiling((double)deff / decadePerDivision);
                newMin = upperDekade - divisions * decadePerDivision;
                newMin += (lowerDekade - (int)newMin) / 2;
            }

            double newMax = newMin + decadePerDivision * divisions;


            return new ValueRange(newMin, newMax);
        }




        /// <summary>
        /// Puts value on the step grid so that ticks fall symmetrically around it. An even count
        /// rounds to the nearest multiple of divisionRange: 7.3 with step 2 becomes 8. An odd count
        /// moves to the middle between multiples: 7.3 becomes 7. In C# a negative value gives a
        /// negative remainder, so the even case then goes toward zero.
        /// </summary>
        internal static double RoundToNextModulo(double value, double divisionRange, int divisions)
        {
            double v = value;
            double divSiteRange = divisionRange / 2;
            bool isGerade = (divisions % 2 == 0);
            double rest = (value % divisionRange);

            if (isGerade)
            {
                v = value - rest;
                if (rest > divSiteRange) v += divisionRange;
            }
            else
            {
                v = value - rest + divSiteRange;
            }

            return v;
        }

        /// <summary>
        /// 0 returns the int.MaxValue sentinel. Otherwise log10 of the magnitude is floored when
        /// negative and ceiled when positive. So 0.05 gives -2, 0.5 gives -1, 1 gives 0, 5 gives 1,
        /// 10 gives 1 and 14 gives 2.
        /// </summary>
        public static int GetDekade(double value)
        {
            if (value == 0) return int.MaxValue;
            double dekade = Math.Log10(Math.Abs(value));
            if (dekade < 0) return (int)Math.Floor(dekade);
            else return (int)Math.Ceiling(dekade);
        }


        /// <summary>
        /// Step sizes in tenths of a decade, tried from smallest to largest and scaled by 10^mul in
        /// Scale.
        /// </summary>
        static int[] DivisionSize = new int[] { 10, 15, 20, 25, 30, 40, 50, 60, 75, 80 };

        #region Wertebereich Runden

        /// <summary>
        /// The Floor, Ceiling and Round helpers keep significantPlaces digits relative to GetDekade
        /// of the value. For example, CeilingSingle(1234, 2) uses d = 100 and returns 1300. Zero
        /// uses decade 0 to avoid the sentinel. Places of 0 or less return the value unchanged.
        /// </summary>
        internal static double FloorSingle(double move, int significantPlaces)
        {
            int dekade = move != 0 ? GetDekade(move) : 0;
            dekade -= significantPlaces;

            if (significantPlaces <= 0)
            {
                return move;
            }
            double d = Math.Pow(10, dekade);

            move /= d;
            move = (double)Math.Floor(move);

            move *= d;
            return move;
        }


        internal static double CeilingSingle(double move, int significantPlaces)
        {
            if (significantPlaces <= 0)
            {
                return move;
            }

            int dekade = move != 0 ? GetDekade(move) : 0;
            dekade -= significantPlaces;
            double d = Math.Pow(10, dekade);

            move /= d;
            move = Math.Ceiling(move);
            move *= d;
            return move;
        }


        internal static double RoundSingle(double move, int significantPlaces)
        {
            if (significantPlaces <= 0)
            {
                return move;
            }

            int dekade = move != 0 ? GetDekade(move) : 0;
            dekade -= significantPlaces;
            double d = Math.Pow(10, dekade);

            move /= d;
            move = Math.Round(move);
            move *= d;
            return move;
        }

        #endregion

        /// <summary>
        /// Shifts inRange by move and keeps its width. The end with the larger magnitude is the one
        /// that gets moved and rounded, on a grid of 10^(GetDekade(width) - significantPlaces); the
        /// other end is rebuilt from the width. Example: 0..50 moved by 12.3 with 2 places gives
        /// end 62.3, d 1, so the result is 12..62.
        /// </summary>
        internal static ValueRange ScaleMove(double move, ValueRange inRange, int significantPlaces, bool round = true)
        {
            double w = inRange.Difference.ExplicitDouble;

            if (inRange.Min.Abs > inRange.Max.Abs)
            {
                double start = inRange.Min.ExplicitDouble + move;

                if (round)
                {
                    int dekde = GetDekade(w) - significantPlaces;
                    double d = Math.Pow(10, dekde);
                    start = (Math.Round(start / d) * d);
                }

                double end = start + w;
                return new ValueRange(start, end);
            }
            else
            {
                double end = inRange.Max.ExplicitDouble + move;

                if (round)
                {
                    int dekde = w != 0 ? GetDekade(w) - significantPlaces : 0;
                    double d = Math.Pow(10, dekde);
                    end = (Math.Round(end / d) * d);
                }

                double start = end - w;
                return new ValueRange(start, end);
            }

        }

    }
}
