using System;
using System.Globalization;
using System.Linq;
using Privalix.TcDriveCommon.FcnParse;

namespace Examples.DriveManager
{
    /// <summary>Parses a formula with the given variables and evaluates it; a syntax error is reported with its position.</summary>
    public class FormulaVerb : IVerb
    {
        public string Name => "formula";
        public string Usage => "\"<formula>\" [name=value ...]  (e.g. \"2*pi*n/60\" n=3000)";

        public int Run(string[] args)
        {
            // Each further argument is name=value, with a '.' decimal point. An argument without
            // '=' or a repeated name throws here, before the try, so it is not reported as a
            // syntax error.
            var variables = args.Skip(1).Select(a => a.Split('=')).ToDictionary(a => a[0], a => double.Parse(a[1], CultureInfo.InvariantCulture));
            try
            {
                // Only the names given on the command line are accepted as variables.
                ParseNode node = ParseNode.Parse(args[0], variables.Keys.ToList(), CultureInfo.InvariantCulture);
                Console.WriteLine(node.ToString(CultureInfo.InvariantCulture) + " = " + UnitsVerb.Fmt(node.Evaluate(variables)));
                return 0;
            }
            catch (ParseException e)
            {
                Console.WriteLine("syntax error: " + e.Message);
                return 2;
            }
        }
    }
}
