/*
 * Pairs a drag format string with its payload objects, which are copied from the params array into
 * a new list at construction.
 */
using System.Collections.Generic;
using System.Linq;

namespace TwinCAT.Scope2.Communications
{
	public class DragInformation
	{
        public DragInformation(string format, params object[] dragData)
		{
			Format = format;
            DragData = dragData.ToList();
		}

		public string Format { get; private set; }
		public List<object> DragData { get; private set; }
	}
}
