using System;
using System.Globalization;
using System.Linq;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase.Models.OrderCode;

namespace Examples.DriveManager
{
    /// <summary>
    /// Generates the order code of an article of the catalogue from its options (name=value, an
    /// option's text or its number), or checks a full order code: which article it configures
    /// and with which options.
    /// </summary>
    public class OrderCodeVerb : IVerb
    {
        public string Name => "ordercode";
        public string Usage => "<general order code> [option=value ...] | check <order code>  (e.g. AM8031-xDxx-0000 ShaftDefinition=1 FeedbackSystem=Resolver BrakingOption=2)";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            OrderCode code;
            if (args[0] == "check")
            {
                // Configure returns null when the code matches no article; the verb then exits
                // with 2.
                code = Catalogue.Configure(args[1]);
                Console.WriteLine(code == null ? args[1] + ": configures no article" : args[1] + ": configures " + code.GeneralOrderCode);
                if (code == null)
                    return 2;
            }
            else
            {
                var model = Catalogue.FindModel(args[0]);
                if (model == null)
                {
                    Console.WriteLine("no article {0}", args[0]);
                    return 2;
                }
                code = OrderCode.GenerateOrderCode(model);
                // Splits at the first '=' only, so a value may itself contain '='.
                foreach (var option in args.Skip(1).Select(a => a.Split(new[] { '=' }, 2)))
                {
                    // For an enum option, an integer text selects the option by index. Anything
                    // else, and any non-enum option, is set as text.
                    if (code.GetParameterDefinition(option[0]) is EnumParameterDefinition && int.TryParse(option[1], out int index))
                        code.SetIntParameter(option[0], index);
                    else
                        code.SetTextParameter(option[0], option[1], CultureInfo.InvariantCulture);
                }
            }
            // GetParameterDefinition takes a uint index, but ParameterIsSet takes an int, hence
            // the cast below.
            for (uint i = 0; i < code.NrOfParameters; i++)
            {
                var definition = code.GetParameterDefinition(i);
                // Enum options are listed as "index text", giving the numbers accepted as
                // option=number.
                var texts = definition is EnumParameterDefinition e ? " (" + string.Join(" | ", e.EnumTexts.Select((t, n) => n + " " + t)) + ")" : "";
                Console.WriteLine("{0} = {1}{2}{3}", definition.propertyName, code.GetTextParameter(i, CultureInfo.InvariantCulture),
                    code.ParameterIsSet((int)i) ? "" : " (not set)", texts);
            }
            // The additional description is always appended in en-US.
            Console.WriteLine("order code: {0}{1}", code, code.AdditionalDescription.GetDescription(CultureInfo.GetCultureInfo("en-US")));
            Console.WriteLine(code.OrderCodeIsComplete() ? "complete" : "incomplete");
            return 0;
        }
    }
}
