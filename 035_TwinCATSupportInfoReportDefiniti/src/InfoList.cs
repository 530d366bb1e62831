/*
 * Concrete InfoParagraph kinds: a string list, a table of row values with a header and a column
 * count, and one text value.
 */
using System;

namespace TwinCAT.SupportInfoReport.Definition
{
    public class InfoList: InfoParagraph
    {
        public String[] Values { get; set; }
    }

    public class InfoTable: InfoParagraph
    {
        public InfoTableMember[] Member { get; set; }
        /// <summary>
        /// Set separately and never checked here against Header or row lengths.
        /// </summary>
        public int Columns { get; set; }
        public String[] Header { get; set; }
    }

    public class InfoText: InfoParagraph
    {
        public string Value { get; set; }
    }
    public class InfoTableMember
    {
        public string[] RowValues { get; set; }

    }
}
