/*
 * A List whose ToString joins the items' text in list order, separated by " ,".
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    public class RList<T> : List<T>
    {
        public RList(IEnumerable<T> collection)
            : base(collection)
        {
        }

        public RList()
            : base()
        {
        }

        public override string ToString()
        {
            string retValue = string.Empty;
            foreach (var item in this)
            {
                // The test is on the text built so far rather than on the position, so if the
                // first items print as empty strings, the next item gets no separator.
                if (string.IsNullOrEmpty(retValue))
                {
                    retValue += item.ToString();
                }
                else
                {
                    retValue += string.Format(" ,{0}", item);
                }
            }
            return retValue;
        }
    }
}
