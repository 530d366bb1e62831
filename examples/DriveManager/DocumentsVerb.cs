using System;
using System.Globalization;
using System.IO;
using System.Linq;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Models;

namespace Examples.DriveManager
{
    /// <summary>
    /// The additional files of an article of the catalogue (an order code that was replaced is
    /// looked up under its new code): lists the files the pools registered and stores the
    /// article's documentation, picture and STEP model (or the ZIP holding it) into a folder, as
    /// the article stores them.
    /// </summary>
    public class DocumentsVerb : IVerb
    {
        public string Name => "documents";
        public string Usage => "<general order code> <out dir>";

        public int Run(string[] args)
        {
            Catalogue.Use(true);
            var model = Catalogue.FindModel(args[0]) as ArticleModel;
            if (model == null)
            {
                Console.WriteLine("no article {0}", args[0]);
                return 2;
            }
            Console.WriteLine("{0}: article {1}", args[0], model.GeneralOrderCode);
            foreach (var set in AddFilePool.Instance.AddFileSets.OrderBy(s => s.ID))
                Console.WriteLine("file {0}: {1} {2} of {3} sheets, {4}", set.ID, set.FileType, set.FileTypeExtension, set.DatasheetType,
                    set.DataAvailable ? "available" : "not available");
            Directory.CreateDirectory(args[1]);
            var english = CultureInfo.GetCultureInfo("en-US");
            Show("documentation", model.Documentation?.HasItems == true ? model.Documentation.StoreFileToDirectory(args[1], DSType.All, english) : null);
            Show("picture", AddFilePool.Instance.GetPngFile(model.PictureID)?.StoreFile(args[1]));
            var step = AddFilePool.Instance.GetStepFile(model.StepModelID) ?? AddFilePool.Instance.GetZipFile(model.StepModelID);
            Show("STEP model", step?.StoreFile(args[1]));
            foreach (var name in new[] { "manual.pdf", "model.step", "model.STP.zip", "drawing.xaml" })
                Console.WriteLine("{0} is a {1} file ({2})", name, AddFilePool.GetFileType(name), AddFilePool.GetFileExtension(AddFilePool.GetFileType(name)));
            return 0;
        }

        private static void Show(string what, string path)
        {
            Console.WriteLine("{0}: {1}", what, string.IsNullOrEmpty(path) ? "none" : path + " (" + new FileInfo(path).Length + " bytes)");
        }
    }
}
