/*
 * The base of all command-line options. It holds a name and descriptions and collects the strings
 * a subclass's Parse accepted. Values can be stored only once, and IsSet reports whether anything
 * was stored. Subclasses supply the matching rule, a clone for the parser, the necessity and a
 * usage label.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privalix.TcDriveCommon.CmdLineArg
{
    public abstract class OptionArg
    {
        public OptionArg(string name, string shortDescr, string longDescr)
        {
            Name = name;
            ShortDescription = shortDescr;
            LongDescription = longDescr;
            arguments = new List<string>();
        }
        protected void SetArgs(string arg)
        {
            SetArgs(new List<string>() { arg });
        }

        protected void SetArgs(string[] args)
        {
            SetArgs(args.ToList());
        }

        protected void SetArgs(IList<string> args)
        {
            // A second call throws ArgumentException, so an option given twice fails the whole
            // parse. The message quotes the first string of the new value.
            if (arguments.Count == 0)
            {
                arguments.AddRange(args);
            }
            else
            {
                throw new ArgumentException("The argument '" + args[0] + "' has been already been set.");
            }
        }

        public string Name { get; private set; }
        public string ShortDescription { get; private set; }
        public string LongDescription { get; private set; }
        public IReadOnlyList<string> Arguments { get { return arguments; } }
        public bool IsSet { get { return arguments.Count > 0; } }

        internal abstract int Parse(List<string> args, int pos);
        internal abstract OptionArg clone();
        internal abstract Necessity Needed { get; }

        public abstract string UsageDescription { get; }

        private List<string> arguments;
    }
}
