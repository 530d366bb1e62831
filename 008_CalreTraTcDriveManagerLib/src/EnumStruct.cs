/*
 * Pairs a numeric enum value with its text as a value type, equal only when both number and text
 * match.
 */
using System;

using TwinCAT.Ads;


namespace CalreTra.TcDriveManagerLib
{
	public struct EnumStruct
	{
		/// <summary>
		/// Text is compared with string equality, so the match is case-sensitive, and two null
		/// texts count as equal.
		/// </summary>
		public static bool operator ==(EnumStruct e1, EnumStruct e2) { return e1.EnumValue == e2.EnumValue && e1.EnumText == e2.EnumText; }
		public static bool operator !=(EnumStruct e1, EnumStruct e2){ return !(e1 == e2); }

		public override bool Equals(Object obj)
		{
			if (obj == null)
				return false;

			// If parameter is not an EnumStruct return false:
			if (this.GetType() != obj.GetType())
				return false;

			// Return true if the fields match:
			EnumStruct e2 = (EnumStruct)obj;

			// Delegates to the operator so both paths share one rule.
			return this == e2;
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public EnumStruct(uint enumValue, string enumText)
		{
			EnumValue = enumValue;
			EnumText = enumText;
		}

		public uint EnumValue;
		public string EnumText;
	}
}
