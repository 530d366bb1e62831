/*
 * Represents a bracketed matrix literal in a parsed expression tree and keeps its element nodes in
 * a flat column-major array. ParseMatrix cuts the text into rows and elements and parses each
 * element as its own node. Scalar evaluation works only for a 1x1 matrix, while EvaluateMatrix
 * evaluates every element into a LinAlg.Matrix. Setting the dimensions through the constructor or
 * Content allocates a fresh empty element array, so elements must be filled in afterwards.
 */
using Privalix.TcDriveCommon.LinAlg;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Privalix.TcDriveCommon.FcnParse
{
    public class MatrixNode : ParseNode
    {
        int nrRow;
        int nrCol;
        /// <summary>
        /// Element (row, col) is stored at index row + col * nrRow; in a 2x3 matrix, (1,2) is at
        /// index 5.
        /// </summary>
        ParseNode[] values;

        MatrixNode() : this(1,1)
        { }

        public MatrixNode(int nrRow, int nrCol)
        {
            setRowCol(nrRow, nrCol);
        }

        public void setValue(int row, int col, ParseNode p)
        {
            values[row + col * nrRow] = p;
        }

        internal static MatrixNode ParseMatrix(string expression, List<string> variables, CultureInfo culture)
        {
            // Drops the first and last characters (the brackets) and splits rows on '|', so "[1
            // 2|3 4]" gives the rows "1 2" and "3 4".
            string[] splitted = expression.Substring(1, expression.Length-2).Split('|');
            char[] trims = new char[] { ' ', '\t'};
            int nrRow = splitted.Length;
            int nrCol = -1;
            MatrixNode res = null;

            for (int i=0; i < nrRow; i++)
            {
                string[] splittedCol = splitted[i].Split(trims, StringSplitOptions.RemoveEmptyEntries);
                // The first row fixes the column count and allocates the result; each row, the
                // first included, must then have exactly that many elements.
                if ((nrCol == -1)||(res == null))
                {
                    nrCol = splittedCol.Length;
                    res = new MatrixNode(nrRow, nrCol);
                }

                if (splittedCol.Length != nrCol)
                    throw new ParseNodeException(expression);

                for (int j = 0; j < nrCol; j++)
                {
                    // Each element is parsed recursively, so an element can itself be any
                    // expression without spaces.
                    res.setValue(i, j, ParseNode.Parse(splittedCol[j], variables, culture, true));
                }
            }

            return res;
        }

        public override double Evaluate(Dictionary<string, double> variableList = null)
        {
            // Only a 1x1 matrix may stand in for a number; its single element is evaluated.
            if((nrRow == 1)&&(nrCol == 1))
            {
                return values[0].Evaluate(variableList);
            }
            else
                throw new EvaluateException("A Matrix cannot be used as scalar value.");
        }

        public override NumberNode EvaluateNumberNode(Dictionary<string, NumberNode> variableList = null)
        {
            if ((nrRow == 1) && (nrCol == 1))
            {
                return values[0].EvaluateNumberNode(variableList);
            }
            else
                throw new EvaluateException("A Matrix cannot be used as scalar value.");
        }

        public override LinAlg.Matrix EvaluateMatrix(Dictionary<string, double> variableList = null)
        {
            var m = new LinAlg.Matrix(this.nrRow, this.nrCol, 0d);
            for (var j = 0; j < this.nrCol; j++)
            {
                for (var i = 0; i < this.nrRow; i++)
                {
                    // Uses the same column-major index as setValue.
                    m[i, j] = this.values[j * this.nrRow + i].Evaluate(variableList);
                }
            }

            return m;
        }

        public override NodeTyp NodeType
        {
            get
            {
                return NodeTyp.MATRIX;
            }
        }

        string ToStringGeneral(CultureInfo cult, bool putInBrackets, Func<ParseNode, CultureInfo, bool, string> toStringMethod)
        {
            StringBuilder r = new StringBuilder(@"[");
            for (int i = 0; i < nrRow; i++)
            {
                // Writes row by row: every element but the last is followed by a space and the
                // last by '|'.
                for (int j = 0; j < nrCol - 1; j++)
                {
                    r.Append(toStringMethod(values[i + j * nrRow], cult, true) + " ");
                }
                r.Append(toStringMethod(values[i + (nrCol - 1) * nrRow], cult, true) + "|");
            }
            // The trailing '|' of the last row becomes the closing bracket, so a 2x2 matrix prints
            // as "[a b|c d]".
            r[r.Length - 1] = ']';

            return r.ToString();

        }
        internal override string InternalToString(CultureInfo cult, bool putInBrackets)
        {
            return ToStringGeneral(cult, putInBrackets, (p, c, b) => { return p.InternalToString(c, b); });
        }

        internal override string InternalPrettyToString(CultureInfo cult, bool putInBrackets)
        {
            return ToStringGeneral(cult, putInBrackets, (p, c, b) => { return p.InternalPrettyToString(c, b); });
        }

        internal override IList<ParseNode> Children
        {
            // Returns the backing array itself, in column-major order.
            get { return values; }
        }

        internal override string Content
        {
            get
            {
                return nrRow.ToString() + "," + nrCol.ToString();
            }
            set
            {
                // Expects "rows,cols", the same form the getter produces; any other number of
                // parts is ignored, and int.Parse throws on a non-numeric part.
                string[] splitted = value.Split(','); 
                if (splitted.Length != 2)
                    return; 
                // Replaces the element array, so all existing elements are discarded.
                setRowCol(int.Parse(splitted[0]), int.Parse(splitted[1]));
            }
        }

        protected override void CreateNewChildrenList()
        {
            // Allocates nrRow * nrCol slots, all null until setValue fills them.
            values = new ParseNode[nrCol * nrRow];
        }

        void setRowCol(int rowNr, int colNr)
        {
            this.nrCol = colNr;
            this.nrRow = rowNr;
            CreateNewChildrenList();
        }

    }
}
