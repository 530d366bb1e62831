/*
 * Immutable 3D double vector that also exposes spherical coordinates: Theta is elevation from the
 * XY plane and Phi is azimuth in the XY plane. Length, Theta and Phi are computed lazily from
 * X/Y/Z on first read and cached in nullable fields. The polar factory methods go the other way,
 * and the length-changing operators round-trip through both directions.
 */
using System;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
	public struct DoubleVector3D
	{
		/// <summary>
		/// Pi/2, the elevation limit; also the azimuth beyond which X is negative.
		/// </summary>
		private const double MaxThetaAngle = 1.57079632679489661923132169164;
		/// <summary>
		/// Pi, the azimuth wrap limit.
		/// </summary>
		private const double MaxPhi = 3.14159265358979323846264338327;
		private readonly double _X;
		private readonly double _Y;
		private readonly double _Z;

		/// <summary>
		/// Null until first computed; Clone carries set values over.
		/// </summary>
		private double? _Length;
		private double? _Theta;
		private double? _Phi;

		public DoubleVector3D(double X, double Y, double Z)
			:
			this()
		{
			this._X = X;
			this._Y = Y;
			this._Z = Z;

			this._Theta = default(double?);
			this._Phi = default(double?);
			this._Length = default(double?);
		}

		/// <summary>
		/// Theta is clamped to [-pi/2, pi/2] and Phi is wrapped once by 2*pi. Example: Length 2,
		/// Theta 0, Phi pi gives Z 0, Y about 0, X 2, flipped to -2 because Phi &gt; pi/2.
		/// </summary>
		public static DoubleVector3D CreateVectorFromPolarKoordinates(double Length, double Theta, double Phi)
		{
			if (Theta > MaxThetaAngle)
				Theta = MaxThetaAngle;
			else if (Theta < -MaxThetaAngle)
				Theta = -MaxThetaAngle;

			if (Phi > MaxPhi)
				Phi = Phi - 2.0 * Math.PI;
			else if (Phi < -MaxPhi)
				Phi = Phi + 2.0 * Math.PI;

			double Z = Length * Math.Sin(Theta);

			// Equals Length*cos(Theta), the projection onto the XY plane.
			double Temp = Math.Sqrt(Length * Length - Z * Z);

			double Y = Temp * Math.Sin(Phi);
			// Only the magnitude of X comes from the square root; its sign is set below.
			double X = Math.Sqrt(Length * Length - Y * Y - Z * Z);

			if (Phi > MaxThetaAngle || Phi < -MaxThetaAngle)
				X *= -1;

			// Rounding can make the radicand slightly negative, giving NaN.
			if (double.IsNaN(X))
				X = 0;

			return new DoubleVector3D(X, Y, Z);
		}

		/// <summary>
		/// Rotates BaseVector while keeping its length. A MaxTheta in (0, 1] tightens the elevation
		/// clamp to that fraction of pi/2; other values leave only the pi/2 clamp of the called
		/// overload.
		/// </summary>
		public static DoubleVector3D CreateVectorFromPolarKoordinates(DoubleVector3D BaseVector, double ThetaAdd, double PhiAdd, double MaxTheta = 1)
		{
			double Theta = BaseVector.Theta + ThetaAdd;

			if (MaxTheta <= 1 && MaxTheta > 0)
			{
				if (Theta > (MaxTheta) * MaxThetaAngle)
					Theta = (MaxTheta) * MaxThetaAngle;
				else if (Theta < -MaxTheta * MaxThetaAngle)
					Theta = -MaxTheta * MaxThetaAngle;
			}

			// Phi is NaN when X and Y are both 0 (0/0), so PhiAdd is used as an absolute azimuth.
			if (double.IsNaN(BaseVector.Phi))
			{
			   return CreateVectorFromPolarKoordinates(BaseVector.Length, Theta, PhiAdd);
			}

			return CreateVectorFromPolarKoordinates(BaseVector.Length, Theta, BaseVector.Phi + PhiAdd);
		}

		public double X
		{
			get { return _X; }
		}

		public double Y
		{
			get { return _Y; }
		}

		public double Z
		{
			get { return _Z; }
		}

		public double Length
		{
			get
			{
				double? _Length = this._Length;

				if (!_Length.HasValue)
					return CalculateLength();
				else
					return _Length.GetValueOrDefault();
			}
		}

		private double CalculateLength()
		{
			this._Length = new double?(Math.Sqrt(Math.Pow(X, 2d) + Math.Pow(Y, 2d) + Math.Pow(Z, 2d)));
			return this._Length.GetValueOrDefault();
		}

		public double Theta
		{
			get
			{
				double? _Theta = this._Theta;

				if (!_Theta.HasValue)
					return CalculateTheta();
				else
					return _Theta.GetValueOrDefault();
			}
		}

		private double CalculateTheta()
		{
			// NaN for the zero vector.
			this._Theta = new double?(Math.Asin(Z / Length));
			return this._Theta.GetValueOrDefault();
		}

		public double Phi
		{
			get
			{
				double? _Phi = this._Phi;

				if (!_Phi.HasValue)
					return CalculatePhi();
				else
					return _Phi.GetValueOrDefault();
			}
		}

		public bool Empty
		{
			get
			{
				return X == 0 && Y == 0 && Z == 0;
			}
		}

		/// <summary>
		/// Asin only yields [-pi/2, pi/2], so for negative X the angle is mirrored into the left
		/// half-plane. Example: X -1, Y 1 gives pi/4, then pi - pi/4 = 3*pi/4.
		/// </summary>
		private double CalculatePhi()
		{
			this._Phi = new double?(Math.Asin(Y / Math.Sqrt(Y * Y + X * X)));

			if (X < 0)
			{
				if ((_Phi.GetValueOrDefault() >= 0 && _Phi.HasValue))
				{
					// _Phi is already set, so the Phi getter returns the cached asin value instead
					// of recursing.
					this._Phi = MaxPhi - Phi;
				}
				else
				{
					if ((_Phi.GetValueOrDefault() < 0 && _Phi.HasValue))
					{
						this._Phi = -MaxPhi - Phi;
					}
				}
			}

			return this._Phi.GetValueOrDefault();
		}

		public static DoubleVector3D operator +(DoubleVector3D first, DoubleVector3D second)
		{
			return new DoubleVector3D(first.X + second.X, first.Y + second.Y, first.Z + second.Z);
		}

		public static DoubleVector3D operator -(DoubleVector3D first, DoubleVector3D second)
		{
			return new DoubleVector3D(first.X - second.X, first.Y - second.Y, first.Z - second.Z);
		}

		/// <summary>
		/// Exact floating-point comparison of the components; cached angles are ignored.
		/// </summary>
		public static bool operator ==(DoubleVector3D first, DoubleVector3D second)
		{
			return first.X == second.X && first.Y == second.Y && first.Z == second.Z;
		}

		public static bool operator !=(DoubleVector3D first, DoubleVector3D second)
		{
			return !(first == second);
		}

		public static DoubleVector3D operator *(DoubleVector3D Vector, double Scalar)
		{
			return new DoubleVector3D(Vector.X * Scalar, Vector.Y * Scalar, Vector.Z * Scalar);
		}

		public static double operator *(DoubleVector3D vector1, DoubleVector3D vector2)
		{
			return (vector1.X * vector2.X) + (vector1.Y * vector2.Y) + (vector1.Z * vector2.Z);
		}

		public static DoubleVector3D operator /(DoubleVector3D Vector, double Scalar)
		{
			return new DoubleVector3D(Vector.X / Scalar, Vector.Y / Scalar, Vector.Z / Scalar);
		}

		/// <summary>
		/// Lengthens the vector along its own direction by rebuilding it from polar coordinates.
		/// </summary>
		public static DoubleVector3D operator +(DoubleVector3D Vector, double Length)
		{
			return CreateVectorFromPolarKoordinates(Vector.Length + Length, Vector.Theta, Vector.Phi);
		}

		public static DoubleVector3D operator -(DoubleVector3D Vector, double Length)
		{
			return Vector + (-Length);
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return obj is DoubleVector3D && this == (DoubleVector3D)obj;
		}

		public DoubleVector3D Clone()
		{
			DoubleVector3D V = new DoubleVector3D(this.X, this.Y, this.Z);

			if (this._Phi.HasValue)
				V._Phi = this._Phi;
			if (this._Theta.HasValue)
				V._Theta = this._Theta;
			if (this._Length.HasValue)
				V._Length = this._Length;

			return V;
		}

		public override string ToString()
		{
			return string.Format("X: {0} Y: {1} Z: {2}", this.X, this.Y, this.Z);
		}

		public double[] ToArray()
		{
			return new double[] { X, Y, Z };
		}
	}
}
