/*
 * Builds boolean condition trees: a Function wraps one ICondition input, DoubleInputFunction adds
 * a second, and NegateFunction yields the inverse of its input's Value. Contains walks the tree to
 * tell whether a condition appears anywhere beneath a function. CreateFunction rewrites a text
 * expression of numbered conditions and logical words into symbol form, then hands it to
 * CreateFunctionsInternal, returning null if any step throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TwinCAT.Measurement.Scope.API.Model
{
	public abstract class Function : ICondition
	{
		public abstract bool Value { get; }

		public Function(ICondition Input1)
		{
			this.Input1 = Input1;
		}

		#region ICondition Members

		protected ICondition Input1 { get; }

		/// <summary>
		/// Compares by reference, because == on an interface type uses no overloaded operator, and
		/// recurses only into inputs that are themselves Function.
		/// </summary>
		public virtual bool Contains(ICondition Input)
		{
			if (Input1 == Input)
				return true;
			if (Input1 is Function && ((Function)Input1).Contains(Input))
				return true;
			return false;
		}

		public static ICondition CreateFunction(string s, List<Condition> InnerConditions)
		{
			try
			{
				string sTemp = s;
				// Word operators become symbols, matched without regard to case; XOR is replaced
				// before OR so that its OR part is not turned into '|'.
				sTemp = Regex.Replace(sTemp, "AND", "&", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
				sTemp = Regex.Replace(sTemp, "XOR", "^", RegexOptions.IgnoreCase);
				sTemp = Regex.Replace(sTemp, "OR", "|", RegexOptions.IgnoreCase);
				sTemp = Regex.Replace(sTemp, "NOT", "!", RegexOptions.IgnoreCase);
				// Every character other than digits, parentheses, '/' and the four operator
				// symbols becomes a space.
				sTemp = Regex.Replace(sTemp, @"[^0-9()/^|!&]", " ");
				// A run of directly adjacent operators collapses to its first one, so '&|' becomes
				// '&'.
				sTemp = Regex.Replace(sTemp, "![&|^]*", "!", RegexOptions.IgnorePatternWhitespace);
				sTemp = Regex.Replace(sTemp, "&[&|^]*", "&", RegexOptions.IgnorePatternWhitespace);
				sTemp = Regex.Replace(sTemp, @"\|[&|^]*", "|", RegexOptions.IgnorePatternWhitespace);
				sTemp = Regex.Replace(sTemp, @"\^[&|^]*", "^", RegexOptions.IgnorePatternWhitespace);
				// Operands separated only by whitespace are joined with '|', so '1 2' becomes
				// '1|2'.
				sTemp = Regex.Replace(sTemp, @"(?<=[\d)])\s+(?=[\d(!])", "|");
				sTemp.Trim('(', ')');
				int iOpen = Regex.Matches(sTemp, @"\(").Count;
				int iClose = Regex.Matches(sTemp, @"\)").Count;
				// Unbalanced parentheses are padded: '1 & (2 | 3' gets a ')' appended, and surplus
				// ')' get matching '(' at the front.
				if (iOpen != iClose)
				{
					StringBuilder sb = new StringBuilder(Math.Abs(iOpen - iClose));
					for (int i = iOpen - iClose; i > 0; i--)
						sb.Append(")");
					for (int i = iClose - iOpen; i > 0; i--)
						sb.Append("(");
					if (iOpen > iClose)
						sTemp += sb.ToString();
					if (iClose > iOpen)
						sTemp = sb.ToString() + sTemp;
				}
				return CreateFunctionsInternal(sTemp, InnerConditions);
			}
			catch
			{
				return null;
			}
		}

		private static ICondition CreateFunctionsInternal(string s, List<Condition> InnerConditions)
		{
			return null;
		}
		#endregion
	}

	public abstract class DoubleInputFunction : Function
	{
		public DoubleInputFunction(ICondition Input1, ICondition Input2)
			: base(Input1)
		{
			this.Input2 = Input2;
		}

		#region ICondition Members

		protected ICondition Input2 { get; }

		/// <summary>
		/// Checks the second input, including its own subtree, then defers to the base class for
		/// the first.
		/// </summary>
		public override bool Contains(ICondition Input)
		{
			if (Input2 == Input)
				return true;
			if (Input2 is Function && ((Function)Input2).Contains(Input))
				return true;
			return base.Contains(Input);
		}
		#endregion
	}

	public class NegateFunction : Function
	{
		public NegateFunction(ICondition Input)
			: base(Input)
		{

		}

		#region ICondition Members

		public override bool Value
		{
			get { return !Input1.Value; }
		}
		#endregion
	}
}
