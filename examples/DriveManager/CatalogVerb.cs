using System;
using System.Collections.Generic;
using System.Linq;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;

namespace Examples.DriveManager
{
    /// <summary>
    /// Loads the peripherals catalogue (every pool and its article models), prints the articles
    /// and the sheets refused for their signature or their XML, then looks up the order codes
    /// given.
    /// </summary>
    public class CatalogVerb : IVerb
    {
        public string Name => "catalog";
        public string Usage => "<database|developer|root folder> [order code...]  (database: the signed sheets next to the assembly; developer: the developer peripherals root shipped with it, or another one)";

        public int Run(string[] args)
        {
            // "database" calls Use(false, null), "developer" calls Use(true, null), and any other
            // value is used as a root folder with true. A folder literally named developer
            // therefore has to be given as ./developer.
            Catalogue.Use(args[0] != "database", args[0] == "developer" || args[0] == "database" ? null : args[0]);
            // Motors are listed per data sheet by OrderCode, while every other pool lists its
            // models by GeneralOrderCode.
            Show("motors", MotorPool.Instance.DataSheetList.SelectMany(ds => ds.Motors.Select(m => m.OrderCode)));
            Show("motor addenda", MotorAddendaPoolExtra.Instance.ModelList.Select(m => m.GeneralOrderCode));
            Show("drives", DrivePoolExtra.Instance.ModelList.Select(m => m.GeneralOrderCode));
            Show("gearboxes", GearboxPoolExtra.Instance.ModelList.Select(m => m.GeneralOrderCode));
            Show("cables", CablePoolExtra.Instance.ModelList.Select(m => m.GeneralOrderCode));
            Show("feedbacks", FeedbackPoolExtra.Instance.ModelList.Select(m => m.GeneralOrderCode));
            Show("brake resistors", BrakeResistancePoolExtra.Instance.ModelList.Select(m => m.GeneralOrderCode));
            Show("accessories", AccessoriesPoolExtra.Instance.ModelList.Select(m => m.GeneralOrderCode));
            Show("signature errors", SheetErrors(true));
            Show("parse errors", SheetErrors(false));
            foreach (var orderCode in args.Skip(1))
            {
                // The data sheet is looked up apart from the models, because one order code can
                // match a sheet and several pools.
                var sheet = MotorPool.Instance.LookupMotorDataSheet(orderCode);
                var models = new IArticleModel[]
                {
                    MotorPoolExtra.Instance.LookupFromOrderCode(orderCode), MotorAddendaPoolExtra.Instance.LookupFromOrderCode(orderCode),
                    DrivePoolExtra.Instance.LookupFromOrderCode(orderCode), GearboxPoolExtra.Instance.LookupFromOrderCode(orderCode),
                    CablePoolExtra.Instance.LookupFromOrderCode(orderCode), FeedbackPoolExtra.Instance.LookupFromOrderCode(orderCode),
                    BrakeResistancePoolExtra.Instance.LookupFromOrderCode(orderCode), AccessoriesPoolExtra.Instance.LookupFromOrderCode(orderCode),
                }.Where(m => m != null).ToList();
                Console.WriteLine("{0}: {1}{2}", orderCode, sheet != null ? "motor data sheet of " + sheet.Vendor.Name + "; " : "",
                    models.Count == 0 ? "not found" : string.Join("; ", models.Select(m => m.ArticleType + " " + m.GetType().Name + " " + m.ArticleDescription.Description)));
            }
            return 0;
        }

        /// <summary>The sheets that a pool refused for their signature (or their XML), each pool keeping its own list.</summary>
        public static IEnumerable<string> SheetErrors(bool signature)
        {
            return new[]
            {
                signature ? Pool<MotorDataSheet, MotorPool>.FilesSignError : Pool<MotorDataSheet, MotorPool>.FilesParseError,
                signature ? Pool<MotorAddendaDataSheet, MotorAddendaPool>.FilesSignError : Pool<MotorAddendaDataSheet, MotorAddendaPool>.FilesParseError,
                signature ? Pool<DrivesDataSheet, DrivePool>.FilesSignError : Pool<DrivesDataSheet, DrivePool>.FilesParseError,
                signature ? Pool<GearboxesDataSheet, GearboxPool>.FilesSignError : Pool<GearboxesDataSheet, GearboxPool>.FilesParseError,
                signature ? Pool<CablesDataSheet, CablesPool>.FilesSignError : Pool<CablesDataSheet, CablesPool>.FilesParseError,
                signature ? Pool<FeedbacksDataSheet, FeedbacksPool>.FilesSignError : Pool<FeedbacksDataSheet, FeedbacksPool>.FilesParseError,
                signature ? Pool<BrakeResistancesDataSheet, BrakeResistancePool>.FilesSignError : Pool<BrakeResistancesDataSheet, BrakeResistancePool>.FilesParseError,
                signature ? Pool<AccessoriesDataSheet, AccessoriesPool>.FilesSignError : Pool<AccessoriesDataSheet, AccessoriesPool>.FilesParseError,
                signature ? AddFilePool.FilesSignError : AddFilePool.FilesParseError,
            }.SelectMany(l => l).Select(f => System.IO.Path.GetFileName(f)).Distinct();
        }

        private static void Show(string what, IEnumerable<string> items)
        {
            // An empty list prints "(none)".
            Console.WriteLine("{0}: {1}", what, string.Join(", ", items.DefaultIfEmpty("(none)")));
        }
    }
}
