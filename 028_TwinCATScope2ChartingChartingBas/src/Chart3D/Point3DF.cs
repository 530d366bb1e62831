/*
 * Plain mutable float point, with helpers that flatten it to arrays or sequences in X, Y, Z order.
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.Charting.ChartingBase.Chart3D
{
	public struct Point3DF
	{
		public float X;
		public float Y;
		public float Z;

		public float[] ToArray()
		{
			return new float[] { this.X, Y, Z };
		}

		public IEnumerable<float> ToEnumarable()
		{
			yield return X;
			yield return Y;
			yield return Z;
		}

		/// <summary>
		/// Writes three consecutive slots, so StartIndex + 2 must be inside the array.
		/// </summary>
		public void CopyToArray(float[] Array, int StartIndex)
		{
			Array[StartIndex] = X;
			Array[StartIndex + 1] = Y;
			Array[StartIndex + 2] = Z;
		}

		/// <summary>
		/// Exact component comparison; Equals and GetHashCode instead use the default value-type
		/// behaviour.
		/// </summary>
		public static bool operator ==(Point3DF Point1, Point3DF Point2)
		{
			return Point1.X == Point2.X && Point1.Y == Point2.Y && Point1.Z == Point2.Z;
		}

		public static bool operator !=(Point3DF Point1, Point3DF Point2)
		{
			return !(Point1 == Point2);
		}

		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
