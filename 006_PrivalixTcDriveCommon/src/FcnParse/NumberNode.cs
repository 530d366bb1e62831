using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text.RegularExpressions;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.Exceptions;

namespace Privalix.TcDriveCommon.FcnParse
{
  /// <summary>
  /// Class used to specify a node containing a number as string. This numbers is always represented as
  /// a fraction.
  /// </summary>
  public class NumberNode : ParseNode
  {
    /// <summary>
    /// Specifies the numbertype of this node. The numbertype is used to determine if represented number is terminating,
    /// mixed periodic or purely periodic.
    /// </summary>
    public enum RationalNumberType
    {
      TERMINATING,
      MIXED_PERIODIC,
      PUREPERIODIC
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NumberNode"/> class.
    /// </summary>
    public NumberNode()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NumberNode"/> class.
    /// </summary>
    /// <param name="x">Numerator set by this parameter</param>
    /// <param name="y">Denominator set by this parameter</param>
    public NumberNode(long x, long y = 1)
      : this()
    {
      Numerator = x;
      if (y == 0)
      {
        throw new Exceptions.DivideByZeroException("Initializing number node with 0 as Denominator");
      }
      Denominator = y;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="NumberNode"/> class and initializes the numerator and denominator
    /// according to the specified floating point number. If a double is too large or too small to fit into a long
    /// the given double will be truncated.
    /// </summary>
    /// <param name="x">Double from which we want to initialize a floating point number.</param>
    public NumberNode(double x)
      : this()
    {
      this.SetFloatFromString(x.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Creates a new instance of <see cref="NumberNode"/>.
    /// </summary>
    /// <param name="x">Value to which we initialize this node.</param>
    /// <returns>A new instance of <see cref="NumberNode"/></returns>
    [Obsolete("use constructors directly instead")]
    public static NumberNode CreateNumberNode(double x = 0.0)
    {
      return CreateFloatingNumberNode(x.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Create a new instance of <see cref="NumberNode"/>. The value to which this node is initialized is
    /// specified as string (like 12.24, 13e-1, ...).
    /// </summary>
    /// <param name="val">String representation in invariant culture of the floating point number.</param>
    /// <param name="cult">The culture which will be used. If null the invariant culture will be used.</param>
    /// <returns>A new instance of <see cref="NumberNode"/></returns>
    public static NumberNode CreateFloatingNumberNode(string val, CultureInfo cult = null)
    {
      NumberNode floatNode = new NumberNode();
      floatNode.SetFloatFromString(val, cult);
      return floatNode;
    }

    /// <summary>
    /// Create a new instance of <see cref="NumberNode"/>. The value to which this node is initialized is
    /// specified as string (like 12, 14540, -1541, ...).
    /// </summary>
    /// <param name="val">String representation of the number in invariant culture.</param>
    /// <returns>A new instance of <see cref="NumberNode"/></returns>
    public static NumberNode CreateIntegerNumberNode(string val)
    {
      NumberNode intNode = new NumberNode();
      intNode.SetIntegerFromString(val);
      return intNode;
    }

    /// <summary>
    /// Create a new instance of <see cref="NumberNode"/>. The value to which this node is initialized is
    /// specified as string (like 0x10141510, 0x1ABC, ...).
    /// </summary>
    /// <param name="val">String representation of the number in invariant culture.</param>
    /// <returns>A new instance of <see cref="NumberNode"/></returns>
    public static NumberNode CreateHexadecimalNumberNode(string val)
    {
      NumberNode hexNode = new NumberNode();
      hexNode.SetHexadecimalFromString(val);
      return hexNode;
    }

    /// <summary>
    /// Create a new instance of <see cref="NumberNode"/>. The value to which this node is initialized is
    /// specified as string (like 0b10001011101101010, 0b1001010100, ...).
    /// </summary>
    /// <param name="val">String representation of the number in invariant culture.</param>
    /// <returns>A new instance of <see cref="NumberNode"/></returns>
    public static NumberNode CreateBinaryNumberNode(string val)
    {
      NumberNode binNode = new NumberNode();
      binNode.SetBinaryFromString(val);
      return binNode;
    }

    /// <summary>
    /// Evalutes this node.
    /// </summary>
    /// <param name="variableList"> The variable list with which we might evaluate this node or we do not need to (default is null we might need the variable list). Will be ignored.</param>
    /// <returns>The value of this node</returns>
    public override double Evaluate(Dictionary<string, double> variableList = null)
    {
      return FloatValue;
    }

    /// <summary>
    /// Evaluates this node and returns itself as we are already at the lowest node and we do not need go into subnodes.
    /// </summary>
    /// <param name="variableList">Specifies the variable list of this node default null.</param>
    /// <returns>itself.</returns>
    public override NumberNode EvaluateNumberNode(Dictionary<string, NumberNode> variableList = null)
    {
      return this;
    }

    /// <summary>
    /// Evalutes the node as a matrix. If we want to evaluate this node as a normal number we can use instead The <see cref="Evaluate"/> method.
    /// </summary>
    /// <param name="variableList"> The variable list with which we might evaluate this node or we do not need to (default is null we might need the variable list).</param>
    /// <returns>The matrix after evaluating it.</returns>
    public override Matrix EvaluateMatrix(Dictionary<string, double> variableList = null)
    {
      return new Matrix(1, 1, FloatValue);
    }

    /// <summary>
    /// Gets the type of this node.
    /// </summary>
    public override NodeTyp NodeType
    {
      get { return NodeTyp.NUMBER; }
    }

    /// <summary>
    /// Integers print as the numerator, terminating fractions as a decimal, periodic ones as n/d so
    /// no precision is lost in text.
    /// </summary>
    internal override string InternalToString(CultureInfo cult, bool putInBrackets)
    {
      string output = null;
      if (IsInteger)
      {
        output = NumeratorString;
      }
      else if (NumberType == RationalNumberType.TERMINATING)
      {
        output = FloatValue.ToString(cult);
      }
      else
      {
        output = NumeratorString + "/" + DenominatorString;
      }

      // Negative numbers get brackets when asked, so that e.g. 2*(-3) keeps its sign attached.
      if (FloatValue < 0 & putInBrackets) return "(" + output + ")";
      return output;
    }

    internal override string InternalPrettyToString(CultureInfo cult, bool putInBrackets)
    {
      return InternalToString(cult, putInBrackets);
    }

    internal override IList<ParseNode> Children
    {
      get { return null; }
    }

    internal override string Content
    {
      get { return PrettyToString(CultureInfo.InvariantCulture); }
      set
      {
        // The sign is stripped first because the number patterns below match digits only, and it
        // is applied again at the end.
        bool containsMinus = value.StartsWith("-");
        if (containsMinus)
        {
          value = value.Substring(1);
        }

        if (IsFloatingNumber(value, CultureInfo.InvariantCulture) == value.Length)
        {
          SetFloatFromString(value, CultureInfo.InvariantCulture);
        }
        else if (IsIntegerNumber(value) == value.Length)
        {
          SetIntegerFromString(value);
        }
        else if (IsHexadecimalNumber(value) == value.Length)
        {
          SetHexadecimalFromString(value);
        }
        else if (IsBinaryNumber(value) == value.Length)
        {
          SetBinaryFromString(value);
        }

        // Fraction text like (3/4) or 3/4 overrides whatever the checks above set.
        if (value.StartsWith("(") || value.Contains("/"))
        {
          string[] numden = value.Trim(new char[] { '(', ')' }).Split('/');
          long temp = 0L;

          if (long.TryParse(numden[0], NumberStyles.AllowExponent, null, out temp))
          {
            this.Numerator = temp;
          }
          else
          {
            this.NumeratorBig = BigInteger.Parse(numden[0], NumberStyles.AllowExponent);
          }

          if (long.TryParse(numden[1], NumberStyles.AllowExponent, null, out temp))
          {
            this.Denominator = temp;
          }
          else
          {
            this.DenominatorBig = BigInteger.Parse(numden[1], NumberStyles.AllowExponent);
          }
        }

        if (containsMinus)
        {
          // Negation uses BigInteger; the setter turns values that fit back into a long.
          NumeratorBig = BigInteger.Subtract(0, NumeratorBig);
        }
      }
    }

    /// <summary>
    /// Equality needs the same storage form as well as the same values, so the fractions are
    /// compared only as they are stored, without reducing them.
    /// </summary>
    protected override bool Equals(ParseNode p)
    {
      if (p is NumberNode)
      {
        NumberNode nnode = p as NumberNode;
        bool equal = NumeratorSetByBigInt == nnode.NumeratorSetByBigInt
                     && DenominatorSetByBigInt == nnode.DenominatorSetByBigInt;
        if (NumeratorSetByBigInt)
        {
          equal = equal && NumeratorBig == nnode.NumeratorBig;
        }
        else
        {
          equal = equal && Numerator == nnode.Numerator;
        }
        if (DenominatorSetByBigInt)
        {
          equal = equal && DenominatorBig == nnode.DenominatorBig;
        }
        else
        {
          equal = equal && Denominator == nnode.Denominator;
        }
        return equal;
      }
      return base.Equals(p);
    }

    /// <summary>
    /// Determines if a given string contains a floating point number at the start of the string and returns
    /// its length.
    /// </summary>
    /// <param name="x">String in which we will search an floating point number.</param>
    /// <param name="cult">A <see cref="CultureInfo"/> specifying in which format we will search for floating numbers.</param>
    /// <returns>The number of characters the floating point number uses in this string or 0 when it does not exist.</returns>
    public static int IsFloatingNumber(string x, CultureInfo cult)
    {
      // null is ok, because it means the current thread culture
      // we use it if the user doen't care about his culture and
      // want us to use the same decimal separator as he for his
      // local PC
      if (cult == null) cult = CultureInfo.CurrentCulture;
      // The separator is escaped because a plain dot would match any character in the pattern.
      var numberDecimalSep = cult.NumberFormat.NumberDecimalSeparator.Replace(".", @"\.");
      string floatRegExString = @"\d+" + numberDecimalSep + @"\d+((e|E)(\+|-)?\d+)?";
      // The second form accepts numbers with exponent but no decimal part, such as 13e-1.
      string floatRegExString2 = @"\d+(e|E)(\+|-)?\d+";
      Match m = Regex.Match(x, "^("+floatRegExString+"|"+floatRegExString2+")");
      if (m.Success)
      {
        return m.Value.Length;
      }

      return 0;
    }

    /// <summary>
    /// Determines if a given string contains an integer at the beginning of the string and returns its length.
    /// </summary>
    /// <param name="x">String in which we will search for an integer at the start of the string.</param>
    /// <returns>The number of characters the integer uses in this string or 0 when it does not exist.</returns>
    public static int IsIntegerNumber(string x)
    {
      Match m = Regex.Match(x, @"^\d+((e|E)(\+|-)?\d+)?");
      if (m.Success)
      {
        return m.Value.Length;
      }
      return 0;
    }

    /// <summary>
    /// Determines if a given string contains a binary number at the start of the string and returns its length.
    /// </summary>
    /// <param name="x">String in which we will search for a binary number at the start of the string.</param>
    /// <returns>The number of characters the binary number uses in this string or 0 when it does not exist.</returns>
    public static int IsBinaryNumber(string x)
    {
      Match m = Regex.Match(x, @"^0b[01]+");
      if (m.Success)
      {
        return m.Value.Length;
      }
      return 0;
    }

    /// <summary>
    /// Determines if a given string contains a hexadecimal number at the start of the string and returns its length.
    /// </summary>
    /// <param name="x">String in which we will search for a hexadecimal number at the start of the string.</param>
    /// <returns>The number of characters the hexadecimal number uses in this string or 0 when it does not exist.</returns>
    public static int IsHexadecimalNumber(string x)
    {
      Match m = Regex.Match(x, @"^0x[\dabcdefABCDEF]+");
      if (m.Success)
      {
        return m.Value.Length;
      }
      return 0;
    }

    /// <summary>
    /// Addition of two numbers.
    /// </summary>
    /// <param name="lhs">Summand left.</param>
    /// <param name="rhs">Summand right.</param>
    /// <returns>A <see cref="NumberNode"/> representing the result.</returns>
    public static NumberNode Add(NumberNode lhs, NumberNode rhs)
    {
      // a/b + c/d = (a*d + c*b)/(b*d), then reduced, e.g. 1/2 + 1/3 = 5/6.
      return new NumberNode()
      {
        // addition
        DenominatorBig = BigInteger.Multiply(lhs.DenominatorBig, rhs.DenominatorBig),
        NumeratorBig = BigInteger.Add(
            BigInteger.Multiply(lhs.NumeratorBig, rhs.DenominatorBig),
            BigInteger.Multiply(rhs.NumeratorBig, lhs.DenominatorBig))
      }.ReduceFraction();
    }

    /// <summary>
    /// Substraction of two numbers.
    /// </summary>
    /// <param name="lhs">Left number of subtraction.</param>
    /// <param name="rhs">Right number of subtraction.</param>
    /// <returns>A <see cref="NumberNode"/> representing the result.</returns>
    public static NumberNode Sub(NumberNode lhs, NumberNode rhs)
    {
      return new NumberNode()
      {
        // subtraction
        DenominatorBig = BigInteger.Multiply(lhs.DenominatorBig, rhs.DenominatorBig),
        NumeratorBig = BigInteger.Subtract(
            BigInteger.Multiply(lhs.NumeratorBig, rhs.DenominatorBig),
            BigInteger.Multiply(rhs.NumeratorBig, lhs.DenominatorBig))
      }.ReduceFraction();
    }

    /// <summary>
    /// Multiplication of two numbers.
    /// </summary>
    /// <param name="lhs">Left factor.</param>
    /// <param name="rhs">Right factor.</param>
    /// <returns>A <see cref="NumberNode"/> representing the result.</returns>
    public static NumberNode Mult(NumberNode lhs, NumberNode rhs)
    {
      return new NumberNode()
      {
        // multiplication
        NumeratorBig = BigInteger.Multiply(lhs.NumeratorBig, rhs.NumeratorBig),
        DenominatorBig = BigInteger.Multiply(lhs.DenominatorBig, rhs.DenominatorBig)
      }.ReduceFraction();
    }

    /// <summary>
    /// Division of two numbers.
    /// </summary>
    /// <param name="lhs">Dividend</param>
    /// <param name="rhs">Divisor</param>
    /// <returns>A <see cref="NumberNode"/> representing the result.</returns>
    public static NumberNode Div(NumberNode lhs, NumberNode rhs)
    {
      return new NumberNode()
      {
        // division
        NumeratorBig = BigInteger.Multiply(BigInteger.Multiply(lhs.NumeratorBig, rhs.DenominatorBig), rhs.NumeratorBig.Sign),
        DenominatorBig = BigInteger.Multiply(lhs.DenominatorBig, BigInteger.Abs(rhs.NumeratorBig))
      }.ReduceFraction();
    }

    /// <summary>
    /// Reduces a fraction. So 10/30 would be reduced to 1/3
    /// </summary>
    /// <returns>A <see cref="NumberNode"/> representing the reduced fraction.</returns>
    private NumberNode ReduceFraction()
    {
      // The long path is used only when neither part is stored as a BigInteger.
      if (!DenominatorSetByBigInt && !NumeratorSetByBigInt)
      {
        long greatestCommonDivisor = MathUtil.CalcGreatestCommonDivisor(Numerator, Denominator);
        if (greatestCommonDivisor != 1)
        {
          Denominator = Denominator / greatestCommonDivisor;
          Numerator = Numerator / greatestCommonDivisor;
        }
      }
      else
      {
        BigInteger greatestCommonDivisor = BigInteger.GreatestCommonDivisor(NumeratorBig, DenominatorBig);
        if (greatestCommonDivisor != BigInteger.One)
        {
          DenominatorBig = BigInteger.Divide(DenominatorBig, greatestCommonDivisor);
          NumeratorBig = BigInteger.Divide(NumeratorBig, greatestCommonDivisor);
        }
      }

      return this;
    }

    /// <summary>
    /// Sets the numerator and denominator according to the given floating number string.
    /// </summary>
    /// <param name="val">Floating point number in string format.</param>
    /// <param name="cult">Specifies which <see cref="CultureInfo"/> should be used for the given string, like a point in english,
    /// or a comma in german. If it is null then the current thread culture is used.</param>
    private void SetFloatFromString(string val, CultureInfo cult = null)
    {
      // Need to use culture, if null then current thread culture.
      // This is the culture the user wants to have or if the user does
      // not care it is the same as on the current pc. (string localization on comparing)
      if (cult == null) cult = CultureInfo.CurrentCulture;
      // Splits e.g. "12.25e-3" into "12", "25" and "-3".
      string[] splitPoint = val.Split(new string[] { cult.NumberFormat.NumberDecimalSeparator, "e", "E" }, StringSplitOptions.RemoveEmptyEntries);
      bool containsVirgulaSign = val.Contains(cult.NumberFormat.NumberDecimalSeparator);
      bool containsE = val.Contains("E") || val.Contains("e");
      BigInteger n = BigInteger.Zero;
      BigInteger.TryParse(splitPoint[0], out n);
      BigInteger d = BigInteger.Zero;
      if (containsVirgulaSign) BigInteger.TryParse(splitPoint[1], out d);
      long exp = 0;
      if (containsE) long.TryParse(splitPoint.Last(), out exp);

      // in order to minimize the effort of number conversions, we consider the pow(10,-3)
      // not as the material value 0.001, but as the denominator value '1000'.
      // in consequence, we always need the fractional part and as well the exponent to describe a floating point number
      var denominator = BigInteger.One;
      var numerator = BigInteger.Zero;
      if (containsVirgulaSign)
      {
        denominator = BigInteger.Pow(10, splitPoint[1].Length);
      }
      // Folds the fraction digits into one integer: 12.25 gives 1225 over 100.
      numerator = BigInteger.Add(d, BigInteger.Multiply(denominator, BigInteger.Abs(n)));
      if (val.StartsWith(cult.NumberFormat.NegativeSign)) numerator = BigInteger.Negate(numerator);

      // we store the exponent in denominator or numerator, in dependence of it's sign
      BigInteger exponentPositiveValue = BigInteger.Pow(10, (int)Math.Abs(exp));
      // A negative exponent scales the denominator: 12.25e-3 gives 1225/100000, reduced to
      // 49/4000.
      if (exp < 0)
        denominator = BigInteger.Multiply(denominator, exponentPositiveValue);
      else
        numerator = BigInteger.Multiply(numerator, exponentPositiveValue);

      this.NumeratorBig = numerator;
      this.DenominatorBig = denominator;
      ReduceFraction();
    }

    /// <summary>
    /// Sets the numerator and denominator according to the given integer number string.
    /// </summary>
    /// <param name="x">Integer number in string format.</param>
    private void SetIntegerFromString(string x)
    {
      long tempN;
      if (long.TryParse(x, NumberStyles.AllowExponent, null, out tempN))
      {
        this.Numerator = tempN;
      }
      else
      {
        this.NumeratorBig = BigInteger.Parse(x, NumberStyles.AllowExponent);
      }
      this.Denominator = 1;
    }

    /// <summary>
    /// Sets the numerator and denominator according to the given hexadecimal number string.
    /// </summary>
    /// <param name="x">Hexadecimal number in string format.</param>
    private void SetHexadecimalFromString(string x)
    {
      Numerator = 0;
      // Text without the 0x prefix leaves the value 0.
      if (x.Length > 2 && x[1] == 'x')
      {
        long tempN;
        string num = x.Substring(2);
        if (long.TryParse(num, NumberStyles.AllowHexSpecifier, null, out tempN) && tempN >= 0)
        {
          this.Numerator = tempN;
        }
        else
        {
          this.NumeratorBig = BigInteger.Parse("0" + num, NumberStyles.AllowHexSpecifier);
        }
      }
      Denominator = 1;
    }

    /// <summary>
    /// Sets the numerator and denominator according to the given binary number string.
    /// </summary>
    /// <param name="x">Binary number in string format.</param>
    private void SetBinaryFromString(string x)
    {
      Numerator = 0;
      Denominator = 1;
      if (x.Length > 2 && x[1] == 'b')
      {
        string num = x.Substring(2);

        long result = 0;
        BigInteger resultBig = BigInteger.Zero;
        // Bits are gathered 62 at a time in a long, then moved into the BigInteger by multiplying
        // with 2^62, so the long never overflows.
        BigInteger curShifValue = BigInteger.Pow(2, 62);
        int curShiftIndex = 0;
        for (int i = 0; i < num.Length; i++)
        {
          result <<= 1;
          result += num[i] == '1' ? 1 : 0;
          curShiftIndex++;

          if (curShiftIndex == 62)
          {
            curShiftIndex = 0;
            resultBig = BigInteger.Multiply(resultBig, curShifValue);
            resultBig = BigInteger.Add(resultBig, result);
            result = 0;
          }
        }
        // If fewer than 62 bits were read, the long already holds the whole value.
        if (resultBig == 0)
        {
          Numerator = result;
        }
        else
        {
          // Appends the bits left over after the last full group of 62.
          resultBig = BigInteger.Multiply(resultBig, 1L << curShiftIndex);
          resultBig = BigInteger.Add(resultBig, result);
          NumeratorBig = resultBig;
        }
      }
    }

    /// <summary>
    /// Determines if this class contains the numerator as an integer in a private variable or as a
    /// <see cref="BigInteger"/>.
    /// </summary>
    private bool numeratorSetByBigInt = false;
    /// <summary>
    /// The numerator of this part of the fraction of this class.
    /// </summary>
    private long numerator = 0;
    private BigInteger numeratorBig = BigInteger.Zero;

    /// <summary>
    /// Gets or sets the numerator as a long.
    /// </summary>
    public long Numerator
    {
      get { return numerator; }
      private set
      {
        // Any change marks the cached number type as stale.
        NeedsPropUpdate = true;
        this.numerator = value;
        this.numeratorBig = BigInteger.Zero;
        numeratorSetByBigInt = false;
      }
    }

    /// <summary>
    /// Gets or sets the numerator as <see cref="BigInteger"/>.
    /// </summary>
    public BigInteger NumeratorBig
    {
      get
      {
        if (NumeratorSetByBigInt) return numeratorBig;
        return new BigInteger(numerator);
      }
      private set
      {
        // Values that fit in a long are kept as a long, so the BigInteger form is used only for
        // values outside that range.
        if (value <= long.MaxValue && value >= long.MinValue)
        {
          // do not create big integer
          this.Numerator = (long)value;
          return;
        }
        NeedsPropUpdate = true;
        this.numeratorBig = value;
        this.numerator = 0;
        numeratorSetByBigInt = true;
      }
    }

    /// <summary>
    /// Gets a <see cref="bool"/> value indicating whether this class contains the numerator as <see cref="BigInteger"/> or not.
    /// </summary>
    public bool NumeratorSetByBigInt
    {
      get { return numeratorSetByBigInt; }
    }

    /// <summary>
    /// Gets the numerator as a string.
    /// </summary>
    public string NumeratorString
    {
      get
      {
        if (NumeratorSetByBigInt) return NumeratorBig.ToString();
        return Numerator.ToString();
      }
    }

    /// <summary>
    /// Determines if this class contains the denominator as an integer in a private variable or as a
    /// <see cref="BigInteger"/>.
    /// </summary>
    private bool denominatorSetByBigInt = false;
    /// <summary>
    /// Holds the denominator.
    /// </summary>
    private long denominator = 1;
    private BigInteger denominatorBig = BigInteger.Zero;

    /// <summary>
    /// Gets or sets the denominator as a long
    /// </summary>
    public long Denominator
    {
      get { return denominator; }
      private set
      {
        NeedsPropUpdate = true;
        this.denominator = value;
        this.denominatorBig = BigInteger.Zero;
        denominatorSetByBigInt = false;
      }
    }

    /// <summary>
    /// Gets or sets the denominator as <see cref="BigInteger"/>.
    /// </summary>
    public BigInteger DenominatorBig
    {
      get
      {
        if (DenominatorSetByBigInt) return denominatorBig;
        return new BigInteger(denominator);
      }
      private set
      {
        // Same rule as the numerator: the BigInteger form is used only when the value does not fit
        // in a long.
        if (value <= long.MaxValue && value >= long.MinValue)
        {
          // do not create big integer
          this.Denominator = (long)value;
          return;
        }
        NeedsPropUpdate = true;
        this.denominatorBig = value;
        this.denominator = 0;
        denominatorSetByBigInt = true;
      }
    }

    /// <summary>
    /// Gets a <see cref="bool"/> value indicating whether this class contains the denominator as <see cref="BigInteger"/> or not.
    /// </summary>
    public bool DenominatorSetByBigInt
    {
      get { return denominatorSetByBigInt; }
    }

    /// <summary>
    /// Gets the numerator as a string
    /// </summary>
    public string DenominatorString
    {
      get
      {
        if (DenominatorSetByBigInt) return DenominatorBig.ToString();
        return Denominator.ToString();
      }
    }

    /// <summary>
    /// Gets the floating value of this number node.
    /// </summary>
    public double FloatValue
    {
      get
      {
        if (NumeratorSetByBigInt)
        {
          if (DenominatorSetByBigInt)
          {
            return (double)NumeratorBig / (double)DenominatorBig;
          }
          return (double)NumeratorBig / Denominator;
        }
        else
        {
          if (DenominatorSetByBigInt)
          {
            return Numerator / (double)DenominatorBig;
          }
          return (double)Numerator / (double)Denominator;
        }
      }
    }

    /// <summary>
    /// Gets a <see cref="bool"/> value indicating whether this number node represents an integer or not.
    /// </summary>
    public bool IsInteger
    {
      get
      {
        // Checks only the denominator, so an unreduced 4/2 does not count as an integer.
        return (DenominatorSetByBigInt && DenominatorBig == BigInteger.One)
            || (!DenominatorSetByBigInt && Denominator == 1);
      }
    }

    /// <summary>
    /// Returns true if the current number is a floating number, like a DOUBLE value (3.14)
    /// </summary>
    public bool IsFloat
    {
      get
      {
        return (DenominatorSetByBigInt && DenominatorBig != BigInteger.One)
            || (!DenominatorSetByBigInt && Denominator != 1);
      }
    }

    private RationalNumberType numberType;
    private bool NeedsPropUpdate = true;
    /// <summary>
    /// Classifies by the prime factors of the denominator: only 2s and 5s terminate (1/8), neither
    /// is purely periodic (1/3), both kinds mixed is mixed periodic (1/6).
    /// </summary>
    private void PropUpdate()
    {
      NeedsPropUpdate = false;

      if (IsInteger)
      {
        numberType = RationalNumberType.TERMINATING;
        return;
      }

      // Factorizes the long denominator, so a denominator kept as a BigInteger is read here as 0.
      var factors = MathUtil.CalcPrimeFactorization(Denominator);

      bool hasTwo = factors.ContainsKey(2);
      bool hasFive = factors.ContainsKey(5);
      
      if(factors.Count == 1 && (hasTwo || hasFive) ||
        factors.Count == 2 && hasTwo && hasFive)
      {
        numberType = RationalNumberType.TERMINATING;
        return;
      }
      else if(!hasTwo && !hasFive)
      {
        numberType = RationalNumberType.PUREPERIODIC;
        return;
      }
      else
      {
        numberType = RationalNumberType.MIXED_PERIODIC;
        return;
      }
    }

    /// <summary>
    /// Gets the rational number type. A rational number can either be terminating (0.5), mixed periodic or purely
    /// periodic (like 0.3333333 or 0.02(3)). See <see href="https://en.wikipedia.org/wiki/Terminating_decimal"/>
    /// and <see href="https://en.wikipedia.org/wiki/Repeating_decimal"/> for more informations.
    /// </summary>
    public RationalNumberType NumberType
    {
      get
      {
        if (NeedsPropUpdate)
          PropUpdate();
        return numberType;
      }
    }

    /// <summary>
    /// Rebuilds the value from long parts only as a plain number or a division of two numbers.
    /// </summary>
    internal ParseNode ConvertToLastCompatibleVersion()
    {
      if(IsInteger)
      {
        return new FloatingNumberNode(Numerator, 1);
      }
      return new OperatorNode("/")
      {
        Lhs = new FloatingNumberNode(Numerator, 1),
        Rhs = new FloatingNumberNode(Denominator, 1) 
      };
    }
  }
}
