/*
 * Represents the dimension of a quantity as eight signed exponents over length, mass, time,
 * current, angle, temperature, quantity and luminosity. Multiplying two dimensions adds their
 * exponents and dividing subtracts them, each time producing a new object, since the properties
 * are only set in the constructor. Equality compares all eight exponents, and the operators route
 * through it with null handling.
 */
using System;

namespace Privalix.TcDriveCommon.Unit
{
    public class UnitSIDefinition : IEquatable<UnitSIDefinition>
    {
        /// <summary>
        /// All exponents default to zero, so new UnitSIDefinition() is the dimensionless case and
        /// new UnitSIDefinition(length: 1, time: -1) describes length per time.
        /// </summary>
        public UnitSIDefinition( sbyte length = 0, sbyte mass = 0, sbyte time = 0, sbyte current = 0, sbyte angle = 0, sbyte temperature = 0, sbyte quantity = 0, sbyte luminosity = 0)
        {
            Length = length;
            Mass = mass;
            Time = time;
            Current = current;
            Angle = angle;
            Temperature = temperature;
            Quantity = quantity;
            Luminosity = luminosity;
        }

        public sbyte Length { get; private set; }
        public sbyte Mass { get; private set; }
        public sbyte Time { get; private set; }
        public sbyte Current { get; private set; }
        public sbyte Angle { get; private set; }
        public sbyte Temperature { get; private set; }
        public sbyte Quantity { get; private set; }
        public sbyte Luminosity { get; private set; }

        public override string ToString()
        {
            return "len: " + this.Length + " mas: " + this.Mass + " tim: " + this.Time + " cur: " + this.Current + " ang: " + this.Angle + " tem: " + this.Temperature + " qua: " + this.Quantity + " lum: " + this.Luminosity;
        }

        /// <summary>
        /// Compares exponent by exponent; a null argument is unequal rather than an exception.
        /// </summary>
        public bool Equals(UnitSIDefinition x)
        {
            if (x == null)
            {
                return false;
            }
            else
            {
                return (x.Length == Length) && (x.Mass == Mass) && (x.Time == Time) && (x.Current == Current) && (x.Angle == Angle) && (x.Temperature == Temperature) && (x.Quantity == Quantity) && (x.Luminosity == Luminosity);
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Objects of any other type compare unequal.
            return (obj is UnitSIDefinition) && Equals((UnitSIDefinition) obj);
        }

        public override int GetHashCode()
        {
            // Depends only on the eight exponents that Equals compares, so equal definitions yield
            // equal hash codes.
            return (int) Length << 28 + (int) Mass << 24 + (int) Time << 20 + (int) Current << 16 + (int) Angle << 12 + (int) Temperature << 8 + (int) Quantity << 4 + (int) Luminosity;
        }

        public static bool operator ==(UnitSIDefinition lhs, UnitSIDefinition rhs)
        {
            // Casting to object makes these null checks compare references instead of calling this
            // operator again. Object.Equals then returns true only when both sides are null.
            if ((object) lhs == null || (object) rhs == null)
            {
                return Object.Equals(lhs, rhs);
            }

            return lhs.Equals(rhs);
        }

        public static bool operator !=(UnitSIDefinition lhs, UnitSIDefinition rhs)
        {
            if ((object)lhs == null || (object)rhs == null)
            {
                return !Object.Equals(lhs, rhs);
            }

            return !(lhs.Equals(rhs));
        }

        /// <summary>
        /// Exponents add, as when multiplying quantities: length 1, time -1 times time 1 gives
        /// length 1, time 0.
        /// </summary>
        public static UnitSIDefinition operator *(UnitSIDefinition lhs, UnitSIDefinition rhs)
        {
            var result = new UnitSIDefinition((sbyte) (lhs.Length + rhs.Length),
                                              (sbyte) (lhs.Mass + rhs.Mass),
                                              (sbyte) (lhs.Time + rhs.Time),
                                              (sbyte) (lhs.Current + rhs.Current),
                                              (sbyte) (lhs.Angle + rhs.Angle),
                                              (sbyte) (lhs.Temperature + rhs.Temperature),
                                              (sbyte) (lhs.Quantity + rhs.Quantity),
                                              (sbyte) (lhs.Luminosity + rhs.Luminosity));
            return result;
        }

        /// <summary>
        /// Exponents subtract: length 1 divided by time 1 gives length 1, time -1.
        /// </summary>
        public static UnitSIDefinition operator /(UnitSIDefinition lhs, UnitSIDefinition rhs)
        {
            var result = new UnitSIDefinition((sbyte) (lhs.Length - rhs.Length),
                                              (sbyte) (lhs.Mass - rhs.Mass),
                                              (sbyte) (lhs.Time - rhs.Time),
                                              (sbyte) (lhs.Current - rhs.Current),
                                              (sbyte) (lhs.Angle - rhs.Angle),
                                              (sbyte) (lhs.Temperature - rhs.Temperature),
                                              (sbyte) (lhs.Quantity - rhs.Quantity),
                                              (sbyte) (lhs.Luminosity - rhs.Luminosity));
            return result;
        }
    }
}
