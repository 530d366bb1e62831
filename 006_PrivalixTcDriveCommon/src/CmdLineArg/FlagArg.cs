/*
 * An optional switch, matched by exact string comparison with its short or long flag. A match
 * stores the flag text itself as the argument and consumes one item. The usage label lists both
 * spellings, such as "-h, --help", or only the short flag when the long one is empty.
 */
using System.Collections.Generic;
using System.Text;

namespace Privalix.TcDriveCommon.CmdLineArg
{
    public class FlagArg : OptionArg
    {
        public FlagArg(string name, string shortFlag, string shortDescr, string longDescr="", string longFlag = "") : base(name, shortDescr, longDescr)
        {
            ShortFlag = shortFlag;
            LongFlag = longFlag;
        }

        internal override OptionArg clone()
        {
            return new FlagArg(Name, ShortFlag, ShortDescription, LongDescription, LongFlag);
        }

        protected string ShortFlag { get; set; }
        protected string LongFlag { get; set; }

        internal override int Parse(List<string> args, int pos)
        {
            var arg = args[pos];
            if ((arg == ShortFlag) || (arg == LongFlag))
            {
                // A second occurrence of the same flag makes SetArgs throw ArgumentException.
                SetArgs(arg);
                return 1;
            }
            return 0;
        }
        internal override Necessity Needed
        {
            get { return Necessity.Optional; }
        }
        public override string UsageDescription
        {
            get
            {
                var stb = new StringBuilder();
                stb.Append(ShortFlag);
                if (LongFlag != "")
                {
                    stb.Append(", ").Append(LongFlag);
                }
                return stb.ToString();
            }
        }
    }
}
