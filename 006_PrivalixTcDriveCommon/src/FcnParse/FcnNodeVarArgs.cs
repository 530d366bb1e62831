/*
 * Function node for the variadic functions min, max, avg, sum and product, looked up by name in a
 * static table. The parser asks isFunctionWithVarArgs how many leading characters name such a
 * function. The node then collects its arguments into its own list through AddChild or
 * setArgument. InternalSimplify drops constant min/max arguments that cannot win, and
 * FlattenInternal rewrites sum, product and avg into sum, product and division nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.FcnParse
{
  public class FcnNodeVarArgs : FcnNode
  {
    /// <summary>
    /// Each entry passes -1 where a fixed argument count would go. Product starts from 1, so with
    /// no values it yields 1.
    /// </summary>
    private static Dictionary<string, FcnDef> functions = new Dictionary<string, FcnDef>
    {
      {"min", new FcnDef(x => x.Min(), -1, "min")},
      {"max", new FcnDef(x => x.Max(), -1, "max")},
      {"avg", new FcnDef(x => x.Sum() / x.Count, -1, "avg")},
      {"sum", new FcnDef(x => x.Sum(), -1, "sum")},
      {"product", new FcnDef(x =>
      {
        double res = 1;
        foreach (double d in x)
        {
          res *= d;
        }
        return res;
      }, -1, "product")}
    };


    /// <summary>
    /// Parameterless constructor that starts the node as min.
    /// </summary>
    private FcnNodeVarArgs()
        : this("min")
    {
    }

    public FcnNodeVarArgs(string fcn)
    {
      this.setFcnString(fcn);
    }

    /// <summary>
    /// Returns the length of the longest prefix of x that is a registered name, trying longer
    /// prefixes first, or 0 if none matches. For "maxval" the prefixes of length 6 to 4 fail and 3
    /// ("max") is returned.
    /// </summary>
    public static int isFunctionWithVarArgs(string x)
    {
      for (int i = x.Length; i > 0; i--)
      {
        if (FcnNodeVarArgs.functions.ContainsKey(x.Substring(0, i)))
        {
          return i;
        }
      }
      return 0;
    }

    /// <summary>
    /// Creating a new list here means that a name change discards all arguments collected so far.
    /// </summary>
    protected override void setFcnString(string fcn)
    {
      this.fcnString = fcn;
      this.CreateNewChildrenList();
    }

    protected override FcnDef ActFunction
    {
      get
      {
        return FcnNodeVarArgs.functions[this.fcnString];
      }
    }

    private List<ParseNode> argsList;
    /// <summary>
    /// Grows the list with null slots up to idx so that arguments can arrive out of order. With 1
    /// argument and idx 3, three nulls are added and slot 3 is then filled.
    /// </summary>
    public override void setArgument(ParseNode node, int idx)
    {
      if (argsList.Count < idx + 1)
      {
        argsList.AddRange(new ParseNode[idx + 1 - this.Args.Count]);
      }
      argsList[idx] = node;
    }

    protected override IList<ParseNode> Args
    {
      get
      {
        return argsList;
      }
    }

    protected override void AddChild(ParseNode p)
    {
      argsList.Add(p);
    }

    protected override void CreateNewChildrenList()
    {
      argsList = new List<ParseNode>();
    }

    /// <summary>
    /// For min and max only, this keeps the best constant argument and every argument whose
    /// evaluation throws EvaluateException, and removes the other constants. For min(3, 1, x): 3
    /// becomes best, then 1 beats it so index 0 is queued, and x throws and stays, leaving min(1,
    /// x). If one child remains, it replaces this node.
    /// </summary>
    protected override ParseNode InternalSimplify()
    {
      base.InternalSimplify();
      if (this.Content != "min" && this.Content != "max") return this;
      double currentValueTemp;
      if (this.Content == "min") currentValueTemp = Double.MaxValue;
      else currentValueTemp = Double.MinValue;
      var bestIndex = -1;
      var currentIndex = 0;
      var indexesToRemove = new Stack<int>();

      Func<double, double, double> function;
      if (this.Content == "min")
      {
        // ReSharper disable once ArrangeAnonymousMethodBody
        function = (x, y) =>
        {
          return Math.Min(x, y);
        };
      }
      else
      {
        // ReSharper disable once ArrangeAnonymousMethodBody
        function = (x, y) =>
        {
          return Math.Max(x, y);
        };
      }

      foreach (var c in this.Children)
      {
        try
        {
          var curValue = c.Evaluate();
          if (bestIndex == -1)
          {
            currentValueTemp = curValue;
          }

          currentValueTemp = function(curValue, currentValueTemp);

          // Equal values also land here, so of two tied constants the later one is kept.
          if (curValue == currentValueTemp)
          {
            if (bestIndex != -1)
            {
              indexesToRemove.Push(bestIndex);
            }
            bestIndex = currentIndex;
          }
          else
          {
            indexesToRemove.Push(currentIndex);
          }
        }
        catch (EvaluateException)
        {
          // if a function could not be evaluated, a node must have been a variable
          // therefore do not remove it as it is not (yet) obsolete
        }
        currentIndex++;
      }

      // Indexes are removed in falling order, so removing from the back keeps the
      // remaining indexes valid.
      foreach (var idx in indexesToRemove.OrderByDescending(i => i))
      {
        this.Children.RemoveAt(idx);
      }

      if (this.Children.Count == 1)
      {
        return this.Children[0];
      }

      return this;
    }

    protected override ParseNode FlattenInternal(bool makeDeepClone = true)
    {
      if (this.Content == "product")
      {
        ParseNode prodNode = new ProductNode();
        foreach (ParseNode child in this.Children)
        {
          prodNode.Children.Add(child);
        }
        return prodNode.Flatten(makeDeepClone);
      }
      if (this.Content == "sum")
      {
        ParseNode sumNode = new SumNode();
        foreach (ParseNode child in this.Children)
        {
          sumNode.Children.Add(child);
        }
        return sumNode.Flatten(makeDeepClone);
      }
      if (this.Content == "avg")
      {
        ParseNode sumNode = new SumNode();
        foreach (ParseNode child in this.Children)
        {
          sumNode.Children.Add(child);
        }

        // avg(a, b, c) becomes (a + b + c) / 3, using the child count at flattening time.
        var divNode = new OperatorNode("/")
        {
          Lhs = sumNode,
          Rhs = new NumberNode(Children.Count)
        };

        return divNode.Flatten(makeDeepClone);
      }
      return base.FlattenInternal(makeDeepClone);
    }
  }
}
