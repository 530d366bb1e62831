/*
 * Writes each database table definition to its own CSV file in a configured folder. InitParams
 * must run first: it stores the folder and overwrite flag, creates the folder if missing and
 * validates the tables. CreateTable then uses the base CreateLists output, picks a file path from
 * those stored values, and returns the CSV table together with its display-group list and last
 * display-group index.
 */
#region Imports

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.ScopeClient;
using TwinCAT.Scope2.Communications;
using TwinCAT.Ads;

#endregion

namespace TwinCAT.Measurement.Scope.API.Export
{
    internal class DataBaseCSVExporter : DataBaseExporter
    {
        #region private fields

        /// <summary>
        /// Set only in InitParams; decides in CreateTable whether a same-titled file is reused or a
        /// free name is sought.
        /// </summary>
        private bool OverwriteExistingFiles;
        private string Folder;


        #endregion

        #region Constructors

        public DataBaseCSVExporter(ExportConfiguration ExportKonfig, TcAdsScopeClient activeClient) : base(ExportKonfig, activeClient)
        {
            
        }

        #endregion


        #region Protected functions

        protected override Tuple<DataBaseExportTable, List<Tuple<DisplayGroup, AutoResetEvent, int>>, uint> CreateTable(
            DataBaseTableDefinition table)
        {
            // The display-group, channel, index and data-type lists all come from the base class
            // and are passed straight into the CSV table.
            CreateLists(
                table,
                out List<Tuple<DisplayGroup, AutoResetEvent, int>> displayGroupTuples,
                out List<ClientChannel> channels,
                out List<int> channelIndicies,
                out uint lastDisplayGroupIndex,
                out List<Scope2DataType> dataTypes);

            string path;
            // Overwriting gives a fixed Folder/Title+extension path; otherwise the helper looks
            // for an unused path, with 100 as its last argument.
            if (OverwriteExistingFiles)
            {
                path = Path.Combine(Folder, table.Title + ScopeProject.ScopeExportCSVExtention);
            }
            else
            {
                path = InteractionHelper.GetFreeFilePath(Folder, table.Title, ScopeProject.ScopeExportCSVExtention, 100);
            }

            // The same displayGroupTuples list goes both into the table and into the returned
            // tuple, so the caller and the table share one instance.
            return new Tuple<DataBaseExportTable, List<Tuple<DisplayGroup, AutoResetEvent, int>>, uint>(new DataBaseCsvExportTable(
               StartTime,
               EndTime,
               displayGroupTuples,
               channels,
               channelIndicies,
               path,
               table.Columns.Select(x => x.Title).ToList(),
               dataTypes), displayGroupTuples, lastDisplayGroupIndex);
        }

        protected override void InitParams(DataBaseProperties DBProperties)
        {
            base.InitParams(DBProperties);

            OverwriteExistingFiles = DBProperties.OverwriteTables;
            Folder = DBProperties.Folder;
            // For CSV export, the database name is the folder path itself.
            DataBaseName = Folder;

            if (!Directory.Exists(Folder))
            {
                // Creating the folder before validation means every later path built in
                // CreateTable points into an existing directory.
                Directory.CreateDirectory(Folder);
            }

            DBProperties.ValidateTables(true);
        }

        #endregion


    }
}
