using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using Privalix.TcDriveCommon.Helper;
using Privalix.TcDriveCommon.LinAlg;
using Privalix.TcDriveCommon.FcnParse;
using System.Xml.Serialization;

namespace Privalix.TcDriveCommon.FcnParse
{
    /// <summary>
    /// Base of every finished node in a formula tree. A node can be evaluated to a double, a
    /// NumberNode or a Matrix, printed, flattened, compared for structure and written to or read
    /// from XML by its own ReadXml and WriteXml.
    /// </summary>
    public abstract class ParseNode : DuringParseNode, IXmlSerializable
    {
        /// <summary>
        /// Evaluates a mathematical node parse tree into a real number.
        /// </summary>
        /// <param name="variableList">list of variables</param>
        /// <returns>real value</returns>
        public abstract double Evaluate(Dictionary<string, double> variableList = null);

        /// <summary>
        /// Evaluates a mathematical node parse tree into a number node.
        /// </summary>
        /// <param name="variableList">list of variables</param>
        /// <returns>number node</returns>
        public abstract NumberNode EvaluateNumberNode(Dictionary<string, NumberNode> variableList = null);

        /// <summary>
        /// Evaluates a mathematical node parse tree into a matrix.
        /// </summary>
        /// <param name="variableList">list of variables</param>
        /// <returns>matrix value</returns>
        public abstract Matrix EvaluateMatrix(Dictionary<string, double> variableList = null);

        internal abstract string InternalToString(CultureInfo cult, bool putInBrackets);

        internal abstract string InternalPrettyToString(CultureInfo cult, bool putInBrackets);

        internal abstract string Content { get; set; }

        internal abstract IList<ParseNode> Children { get; }

        public ParseNode()
        {
        }

        /// <summary>
        /// Creates a parse node
        /// </summary>
        /// <param name="nodeType">the type of parse node like "FcnNode"</param>
        /// <returns>The created parse node, or null if type not found</returns>
        public static ParseNode CreateParseNode(string nodeType)
        {
            // The name is looked up only in this namespace and this assembly, so a type name such
            // as "FcnNode" resolves while a fully qualified name does not.
            Type t = Type.GetType("Privalix.TcDriveCommon.FcnParse." + nodeType);
            if (t == null)
            {
                return null;
            }

            // Only a parameterless constructor is taken, and non-public ones count too. A node
            // type without one yields null here and no exception is thrown.
            ConstructorInfo constructKnown = t.GetConstructor(
                BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
                null, new Type[] { },  null);

            if (constructKnown == null)
            {
                return null;
            }
            else
            {
                return constructKnown.Invoke(new Type[] { }) as ParseNode;
            }
        }

        /// <summary>
        /// Converts a mathematical node parse tree into a human readable formula string.
        /// </summary>
        /// <returns>formula string</returns>
        public override string ToString()
        {
            return ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Converts a mathematical node parse tree into a human readable formula string.
        /// </summary>
        /// <returns>formula string</returns>
        public string ToString(CultureInfo cult)
        {
            string result = InternalToString(cult, false);
            // A comment that is null or empty adds nothing, so the output has no trailing " // ".
            if (string.IsNullOrEmpty(Comment)) return result;
            return result + " // " + Comment;
        }

        /// <summary>
        /// Converts a mathematical node parse tree into a human readable formula string.
        /// </summary>
        /// <returns>formula string</returns>
        public string PrettyToString(CultureInfo cult)
        {
            string result = InternalPrettyToString(cult, false);
            if (string.IsNullOrEmpty(Comment)) return result;
            return result + " // " + Comment;
        }

        /// <summary>
        /// Once parsing is done the node stands for itself, and the stack helper reads the finished
        /// tree through this property.
        /// </summary>
        public override ParseNode GetParseNode { get => this; }

        /// <summary>
        /// Comment attached to the formula
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Evaluates a mathematical node parse tree into a real number.
        /// </summary>
        /// <param name="projectGuid">project whose variables are used</param>
        /// <returns>real value</returns>
        public double Evaluate(System.Guid projectGuid)
        {
            return this.Evaluate(VariableCollection.GetInstance(projectGuid).GetVariablesEvaluated());
        }

        /// <summary>
        /// Acess to node of either not fixed number of arguments or fixed
        /// </summary>
        /// <returns>True if the number of node's children is fixed</returns>
        public virtual bool HasFixedNrOfArgs
        {
            // Fixed-arity nodes keep a child list of set length and fill it by index. Nodes that
            // return false instead grow their list through AddChild, and DeepClone and ReadXml
            // choose their path by this flag.
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Adds one child in case the number of children is not fixed (i.e. for sums, products, matrices) and the child list
        /// was initialized by manually
        /// </summary>
        /// <param name="p">Children to add.</param>
        protected virtual void AddChild(ParseNode p)
        {
        }

        /// <summary>
        /// Creates a new child list in case of not fixed number children and a child is added
        /// </summary>
        protected virtual void CreateNewChildrenList()
        {
            // Any node whose Children is not null must override this, because DeepClone calls it
            // for every such node, including fixed-arity ones.
            throw new NotImplementedException("Implement this for children with not constant number of children");
        }

        /// <summary>
        /// Returns a flattened copy of the mathematical node parse tree.
        /// </summary>
        /// <returns>flattened parse tree</returns>
        public ParseNode Expand()
        {
            // Expand, Factor, Collect, Cancel and Apart all just return a flattened deep copy and
            // do no algebra of their own.
            return Flatten();
        }

        /// <summary>
        /// Returns a flattened copy of the mathematical node parse tree.
        /// </summary>
        /// <returns>flattened parse tree</returns>
        public ParseNode Factor()
        {
            return Flatten();
        }

        /// <summary>
        /// Returns a flattened copy of the mathematical node parse tree.
        /// </summary>
        /// <returns>flattened parse tree</returns>
        public ParseNode Collect()
        {
            return Flatten();
        }

        /// <summary>
        /// Returns a flattened copy of the mathematical node parse tree.
        /// </summary>
        /// <returns>flattened parse tree</returns>
        public ParseNode Cancel()
        {
            return Flatten();
        }

        /// <summary>
        /// Returns a flattened copy of the mathematical node parse tree.
        /// </summary>
        /// <returns>flattened parse tree</returns>
        public ParseNode Apart()
        {
            return Flatten();
        }

        /// <summary>
        /// Flattens the mathematical node parse tree and simplifies it recursively.
        /// </summary>
        /// <returns>simplified parse string</returns>
        public ParseNode Simplify()
        {
            // Flatten comes first so that nested sums or products are merged before the number
            // operands of a node are combined.
            return Flatten().InternalSimplify();
        }

        /// <summary>
        /// Children are replaced in place with their simplified form, and a child may come back as
        /// a node of another type. The returned node can also differ from this one, so callers must
        /// use the return value.
        /// </summary>
        protected virtual ParseNode InternalSimplify()
        {
            if (Children != null)
            {
                for (int i = 0; i < Children.Count; i++)
                {
                    Children[i] = Children[i].InternalSimplify();
                }
            }
            return this;
        }

        /// <summary>
        /// Brings the mathematical node parse tree recursively to its flat warranted form
        /// </summary>
        /// <returns></returns>
        public ParseNode Flatten(bool makeDeepClone = true)
        {
            // The comment sits only on the node being flattened. Nested calls copy each child's
            // own comment, so the comments do not spread down the tree.
            ParseNode flatten = FlattenInternal(makeDeepClone);
            flatten.Comment = Comment;
            return flatten;
        }

        protected virtual ParseNode FlattenInternal(bool makeDeepClone)
        {
            ParseNode flatten = this;
            // Without a deep clone the tree is changed in place. With one, the loop writes into
            // the copy, while the null check reads this node's child list, which has the same
            // shape.
            if (makeDeepClone) flatten = DeepClone();
            if (Children != null)
            {
                for (int i = 0; i < flatten.Children.Count; i++)
                {
                    // This calls the public Flatten again, so each child keeps its comment and the
                    // same clone setting.
                    flatten.Children[i] = flatten.Children[i].Flatten(makeDeepClone);
                }
            }
            return flatten;
        }

        /// <summary>
        /// Parses an expression string into a parse tree.
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="culture"></param>
        /// <param name="autoFlatten"></param>
        /// <returns>parse tree of expression</returns>
        public static ParseNode Parse(string expression, CultureInfo culture, bool autoFlatten = true)
        {
            return Parse(expression, null, culture, autoFlatten);
        }


        /// <summary>
        /// Parses an expression string into a parse tree, using the variables of the given project.
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="guid"></param>
        /// <param name="culture"></param>
        /// <param name="autoFlatten"></param>
        /// <returns>parse tree of expression</returns>
        public static ParseNode Parse(string expression, Guid guid, CultureInfo culture, bool autoFlatten = true)
        {
            VariableCollection varcol = VariableCollection.GetInstance(guid);
            if (varcol != null)
            { return Parse(expression, varcol.GetVariableNames(), culture, autoFlatten); }
            else
            { return Parse(expression, null, culture, autoFlatten); }
        }


        /// <summary>
        /// Parses an expression string into a parse tree.
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="variables"></param>
        /// <param name="culture"></param>
        /// <param name="autoFlatten"></param>
        /// <returns>parse tree of expression</returns>
        public static ParseNode Parse(string expression, List<string> variables = null, CultureInfo culture = null, bool autoFlatten = true)
        {
            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }

            // The variable list is checked before any scanning, so a bad list fails before any
            // position is known.
            VariableNode.checkVariableList(variables);

            string token;
            int tokenLength;

            string comment = null;
            StackHelper stackHelper = new StackHelper();
            int pos = 0;
            int length = expression.Length;
            // Token always holds the rest of the input from pos on. Each branch tests only its
            // first characters and moves pos by the length it took.
            token = expression.Substring(pos);

            try
            {
                while (pos < length)
                {
                    //something like // comment
                    if (token[0] == '/' && token.Length >= 2 && token[1] == '/')
                    {
                        // A comment runs to the end of the input, and the remaining text counts as
                        // the comment. pos is moved past the end, which stops the loop.
                        comment = token.Substring(2).Trim();
                        pos += token.Length;
                        pos += 1;
                    }
                    else if ((tokenLength = NumberNode.IsFloatingNumber(token, culture)) > 0)
                    {
                        stackHelper.push(NumberNode.CreateFloatingNumberNode(token.Substring(0, tokenLength), culture), pos);
                        pos += tokenLength;
                    }
                    else if ((tokenLength = NumberNode.IsBinaryNumber(token)) > 0)
                    {
                        stackHelper.push(NumberNode.CreateBinaryNumberNode(token.Substring(0, tokenLength)), pos);
                        pos += tokenLength;
                    }
                    else if ((tokenLength = NumberNode.IsHexadecimalNumber(token)) > 0)
                    {
                        stackHelper.push(NumberNode.CreateHexadecimalNumberNode(token.Substring(0, tokenLength)), pos);
                        pos += tokenLength;
                    }
                    else if ((tokenLength = NumberNode.IsIntegerNumber(token)) > 0)
                    {
                        stackHelper.push(NumberNode.CreateIntegerNumberNode(token.Substring(0, tokenLength)), pos);
                        pos += tokenLength;
                    }
                    else if ((tokenLength = VariableNode.isVariable(token, variables)) > 0)
                    {
                        stackHelper.push(new VariableNode(token.Substring(0, tokenLength)), pos);
                        pos += tokenLength;
                    }
                    else if ((tokenLength = FcnNodeConstArgs.isFunctionWithConstArgs(token)) > 0)
                    {
                        // A function name must be followed at once by "(", and that parenthesis is
                        // used up here, so no separate LeftParenthesisNode is pushed for it. A
                        // name at the very end of the input has no next character and is rejected
                        // before this check.
                        if (tokenLength >= token.Length) throw new ParseNodeException(token, "FcnNodeConstArgs");
                        if (token[tokenLength] != '(') throw new ParseNodeException(token[tokenLength].ToString(), "FcnNodeConstArgs");
                        stackHelper.push(new FcnNodeConstArgs(token.Substring(0, tokenLength)), pos);
                        // The +1 skips the "(" that belongs to the function.
                        pos += tokenLength + 1;
                    }
                    else if ((tokenLength = FcnNodeVarArgs.isFunctionWithVarArgs(token)) > 0)
                    {
                        if (tokenLength >= token.Length) throw new ParseNodeException(token, "FcnNodeVarArgs");
                        if (token[tokenLength] != '(') throw new ParseNodeException(token[tokenLength].ToString(), "FcnNodeVarArgs");
                        stackHelper.push(new FcnNodeVarArgs(token.Substring(0, tokenLength)), pos);
                        pos += tokenLength + 1;
                    }
                    else if ((tokenLength = ConstantNode.isConstant(token)) > 0)
                    {
                        stackHelper.push(new ConstantNode(token.Substring(0, tokenLength)), pos);
                        pos += tokenLength;
                    }
                    else if (SemicolonNode.isSemicolon(token))
                    {
                        stackHelper.push(new SemicolonNode(), pos);
                        pos += 1;
                    }
                    else if (NegationNode.isNegation(token, stackHelper.getLastPush()))
                    {
                        stackHelper.push(new NegationNode(), pos);
                        pos += 1;
                    }
                    else if ((tokenLength = OperatorNode.isOperator(token)) > 0)
                    {
                        stackHelper.push(new OperatorNode(token.Substring(0, tokenLength)), pos);
                        pos += tokenLength;
                    }
                    else if (LeftParenthesisNode.isLeftParenthesis(token))
                    {
                        stackHelper.push(new LeftParenthesisNode(), pos);
                        pos += 1;
                    }
                    else if (RightParenthesisNode.isRightParenthesis(token))
                    {
                        stackHelper.push(new RightParenthesisNode(), pos);
                        pos += 1;
                    }
                    else if (token[0] == '[')
                    {
                        // The matrix ends at the first "]" after the opening bracket, and the
                        // whole bracketed text is handed to ParseMatrix. This means brackets
                        // cannot be nested here.
                        int rightSquareBracket = token.IndexOf(']');
                        if (rightSquareBracket == -1) throw new ParseNodeException(expression, "LeftSquareBracketNode");
                        stackHelper.push(MatrixNode.ParseMatrix(token.Substring(0, rightSquareBracket + 1), variables, culture), pos);
                        pos += rightSquareBracket + 1;
                    }
                    else if (token[0] == ']')
                    {
                        throw new ParseNodeException(expression, "RightSquareBracketNode");
                    }
                    //whitespace
                    else if (token[0] == ' ' ||
                             token[0] == '\t')
                    { pos += 1; }
                    //other
                    else
                    {
                        throw new ParseException(ParseException.ParseExceptionType.UnknownNode);
                    }

                    // At the end of the input token is left as it was, and the loop condition ends
                    // the scan.
                    if (pos < expression.Length)
                    {
                        token = expression.Substring(pos);
                    }
                }
            }
            catch (ParseNodeException parseNodeException)
            {
                // Errors raised by a node become a ParseException that holds the position where
                // scanning failed and the full expression.
                throw new ParseException(parseNodeException)
                {
                    Pos = pos,
                    ParseExpression = expression
                };
            }
            catch (ParseException parseException)
            {
                parseException.Pos = pos;
                parseException.ParseExpression = expression;
                throw parseException;
            }

            // Errors at the end carry the position set by StackHelper, not the scan position, so
            // only the expression is added here.
            try
            {
                //finish (conclude) the parsing process, stackHelper will empty out stacks
                stackHelper.finish();
            }
            catch (ParseException parseException)
            {
                parseException.ParseExpression = expression;
                throw parseException;
            }

            IDuringParseNode duringParseNode = stackHelper.getOperandTop();
            // Input that holds no operand, such as an empty string, blanks only or a comment only,
            // gives the number 0 rather than an error.
            if (duringParseNode == null) return new NumberNode(0);
            ParseNode ret = duringParseNode.GetParseNode;
            // The comment goes on the root node before flattening, and Flatten carries it over to
            // the copy.
            ret.Comment = comment;
            if (autoFlatten) if (ret != null) return ret.Flatten();
            return ret;
        }


        /// <summary>
        /// A shallow copy is made first, and then a new child list holds deep copies. Without the
        /// new list, the clone and the original would share one list.
        /// </summary>
        public ParseNode DeepClone()
        {
            ParseNode result = (ParseNode)this.MemberwiseClone();
            if (Children != null)
            {
                // Fixed-arity nodes must create a list that already has the right length, since
                // the loop below writes by index.
                result.CreateNewChildrenList();
                if (this.HasFixedNrOfArgs)
                {
                    for (int i = 0; i < Children.Count; i++)
                    {
                        result.Children[i] = Children[i].DeepClone();
                    }
                }
                else
                {
                    foreach (ParseNode child in Children)
                    {
                        result.AddChild(child.DeepClone());
                    }
                }
            }

            return result;
        }


        public override bool Equals(object rhs)
        {
            // Nodes are equal only when they are of the exact same runtime type and their printed
            // forms match, comment included. The printed form uses the current culture, so number
            // formatting can affect the result.
            if (rhs == null || GetType() != rhs.GetType()) return false;
            return this.Equals(rhs as ParseNode);
        }

        protected virtual bool Equals(ParseNode p)
        {
            return this.ToString().Equals(p.ToString());
        }

        public override int GetHashCode()
        {
            // The hash uses the same printed form as Equals, so equal nodes always give equal
            // hashes.
            return this.ToString().GetHashCode();
        }

        public static ParseNode operator +(ParseNode lhs, ParseNode rhs)
        {
            // Both operands are deep-copied, so the new tree shares no node with lhs or rhs.
            return new OperatorNode("+") { Lhs = lhs.DeepClone(), Rhs = rhs.DeepClone() };
        }

        public static ParseNode operator -(ParseNode lhs, ParseNode rhs)
        {
            return new OperatorNode("-") { Lhs = lhs.DeepClone(), Rhs = rhs.DeepClone() };
        }

        public static ParseNode operator *(ParseNode lhs, ParseNode rhs)
        {
            return new OperatorNode("*") { Lhs = lhs.DeepClone(), Rhs = rhs.DeepClone() };
        }

        public static ParseNode operator /(ParseNode lhs, ParseNode rhs)
        {
            return new OperatorNode("/") { Lhs = lhs.DeepClone(), Rhs = rhs.DeepClone() };
        }

        public static ParseNode operator %(ParseNode lhs, ParseNode rhs)
        {
            // This relies on the FcnNodeConstArgs "mod" node already having a two-slot child list,
            // since the initializer writes to indexes 0 and 1.
            return new FcnNodeConstArgs("mod") { Children = { [0] = lhs.DeepClone(), [1] = rhs.DeepClone() } };
        }

        public static implicit operator ParseNode(long x)
        {
            return new NumberNode(x);
        }

        public static implicit operator ParseNode(double x)
        {
            return new NumberNode(x);
        }

        /// <summary>
        /// Calculates for all nodes of the two parse trees if all node of rhs are the same as the nodes of this and
        /// records the differing nodes with their variables
        /// </summary>
        /// <param name="rhs">parse tree to compare with.</param>
        /// <returns>True if similar</returns>
        public bool SimilarTo(ParseNode rhs)
        {
            Dictionary<string, ParseNode> list = new Dictionary<string, ParseNode>();
            return SimilarTo(rhs, ref list);
        }

        /// <summary>
        /// Calculates for all nodes of the two parse trees if all node of rhs are the same as the nodes of this and
        /// records the differing nodes with their variables
        /// </summary>
        /// <param name="rhs">parse tree to compare with.</param>
        /// <param name="varList">differences with variables, if list is null, then it will be create if needed, if not
        /// empty, then the Clear() method is called on the list</param>
        /// <returns>True if similar</returns>
        public bool SimilarTo(ParseNode rhs, ref Dictionary<string, ParseNode> varList)
        {
            if (varList == null) varList = new Dictionary<string, ParseNode>();
            // The dictionary passed in is always cleared, so results from an earlier call never
            // carry over.
            varList.Clear();
            return CalcSimilarity(rhs, ref varList);
        }

        private bool CalcSimilarity(ParseNode rhs, ref Dictionary<string, ParseNode> varList)
        {
            // A variable is checked before the type test, so it matches a subtree of any type,
            // even a null one.
            if (this.GetType() == typeof(VariableNode))
            {
                ParseNode otherNode;
                if (varList.TryGetValue(Content, out otherNode))
                {
                    return otherNode.Equals(rhs);
                }
                else
                {
                    varList.Add(Content, rhs);
                    return true;
                }
            }

            if (rhs == null || GetType() != rhs.GetType()) return false;

            if (!Content.Equals(rhs.Content)) return false;

            // If only one side has children, the child counts are not compared and the nodes count
            // as similar.
            if ((Children != null) && (rhs.Children != null))
            {
                if (Children.Count != rhs.Children.Count) return false;
                for (int i = 0; i < Children.Count; i++)
                {
                    if (!Children[i].CalcSimilarity(rhs.Children[i], ref varList)) return false;
                }
            }

            return true;
        }

        protected static Type GetChildType(string typeName)
        {
            string myType = typeof(ParseNode).Namespace;
            // The name is tried as given first, and then in this namespace. Types that are not
            // ParseNode are turned away, so XML element names can only create parse nodes.
            Type childType = Type.GetType(typeName, false);
            // try Namespace of this class
            if (childType == null)
            {
                childType = Type.GetType(myType + "." + typeName, false);
            }

            if (childType == null) return null;

            if (!typeof(ParseNode).IsAssignableFrom(childType)) return null;

            return childType;
        }

        protected static ParseNode CreateObjectFromName(string name)
        {
            Type type = GetChildType(name);
            if (type == null) return null;
            return System.Activator.CreateInstance(type, nonPublic: true) as ParseNode;
        }

        public static ParseNode GetFromXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no XmlResolver, external entities and DTDs named in the XML are not loaded.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            Type childType = GetChildType(doc.DocumentElement.Name);
            if (childType == null) return null;
            // The loaded tree is flattened, which returns a new copy instead of the deserialized
            // object.
            return ((ParseNode)XmlUtil.DeserializeXmlString(xml, childType, true)).Flatten();
        }

        public string ToXml()
        {
            return XmlUtil.SerializeXmlString(this, null);
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // The element name is kept so the loop can stop at this node's own end tag. A child
            // element with the same name is read by that child's own ReadXml, which reaches its
            // end tag first.
            string myNode = reader.Name;
            if (reader.HasAttributes)
            {
                string comment = reader.GetAttribute(nameof(Comment));
                if (!string.IsNullOrEmpty(comment)) Comment = comment;
            }

            int childNr = 0;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == myNode) break;
                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "Content"))
                {
                    // This moves into the Content element so Value returns its text. An empty
                    // Content element is not handled here.
                    reader.ReadStartElement();                    
                    string cont = reader.Value;
                    Content = cont;
                }

                // The Content element itself is not a node type, so it gives null here and is
                // skipped.
                if (reader.NodeType == XmlNodeType.Element)
                {
                    ParseNode child = CreateObjectFromName(reader.Name);
                    if (child != null)
                    {
                        child.ReadXml(reader);

                        if (this.HasFixedNrOfArgs)
                        {
                            // Fixed-arity children are placed in the order they appear in the XML.
                            // Having more elements than slots throws.
                            Children[childNr] = child;
                        }
                        else
                        {
                            AddChild(child);
                        }
                        ++childNr;
                    }

                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            if (!string.IsNullOrWhiteSpace(Comment))
            {
                writer.WriteAttributeString("Comment", Comment);
            }
            string content = Content;
            // An empty Content is left out. ReadXml then keeps the value the constructor set.
            if ( content != "")
            {
                writer.WriteElementString("Content", content);
            }
            IList<ParseNode> children = Children;
            if (children != null)
            {
                foreach (ParseNode child in children)
                {
                    // Each child is wrapped in an element named after its runtime type, which is
                    // the name CreateObjectFromName resolves on reading.
                    writer.WriteStartElement(child.GetType().Name);
                    child.WriteXml(writer);
                    writer.WriteEndElement();
                }
            }
        }
    }
}
