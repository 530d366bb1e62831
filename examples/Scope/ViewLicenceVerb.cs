using System;
using System.IO;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.View.ScopeViewControlLib;

namespace Examples.Scope
{
    /// <summary>
    /// The scope view control (033): the product level and feature queries, which the
    /// licence service (a stand-in that always refuses) answers: the level, whether the full
    /// package is there, the control's licence-checked calls, and the features named on the
    /// command line (name=LEVEL+LEVEL...) at the control's level.
    /// </summary>
    public class ViewLicenceVerb : IVerb
    {
        public string Name => "viewlicence";
        public string Usage => "<config.tcscope> [feature=LEVEL+LEVEL...]...";

        public int Run(string[] args)
        {
            Console.WriteLine("current product level: " + ScopeViewControl.GetCurrentProductLevel());
            Console.WriteLine("full package: " + ScopeViewControl.HasRequiredProductLevel());
            var control = new ScopeViewControl();
            Query("LoadScopeConfigFromString", () => control.LoadScopeConfigFromString(File.ReadAllText(args[0])));
            Query("SaveScopeConfigToString", () => control.SaveScopeConfigToString());
            Console.WriteLine("control's product level: " + control.ProductLevel);
            for (int i = 1; i < args.Length; i++)
            {
                string[] feature = args[i].Split('=');
                Scope2ProductLevel[] levels = Array.ConvertAll(feature[1].Split('+'), l => (Scope2ProductLevel)Enum.Parse(typeof(Scope2ProductLevel), l));
                Query(feature[0], () => ScopeViewControl.ValidateFeature(feature[0], control.ProductLevel, levels, Iteration.TC31));
            }
            control.Dispose();
            return 0;
        }

        private static void Query(string what, Action call)
        {
            try
            {
                call();
                Console.WriteLine(what + ": allowed");
            }
            catch (ScopeInvalidProductLevel e)
            {
                Console.WriteLine(what + ": refused: " + e.Message);
            }
        }
    }
}
