/*
 * Holds the settings for the final step of a CSV table export and shows them through
 * change-notifying properties. It also adds a string helper that strips characters from names. The
 * constructor picks a functionality code from the reusable-configuration flag and sets starting
 * values. RefreshPropertyTree then loads Folder, OverwriteFiles and the table and channel scroll
 * list from the export configuration's database properties.
 */
using System;
using System.Collections.Generic;
using TwinCAT.Scope2.Communications;
using System.Text.RegularExpressions;

namespace TwinCAT.Measurement.Scope.API.Export
{
    internal static class StringExtension
    {
        /// <summary>
        /// Whitespace becomes "_" first, then every non-word character is removed, so "Motor Speed
        /// (rpm)" becomes "Motor_Speed_(rpm)" and then "Motor_Speed_rpm"; the underscores survive
        /// because "_" counts as a word character.
        /// </summary>
        internal static string RemoveIllegalDataBaseCharacters(this string value)
        {
            return Regex.Replace(Regex.Replace(value, "[\\s]", "_"), "[\\W]", "");
        }

    }

    public class DBCSVFinishVM : FinishVM
    {
        #region Constructor

        /// <summary>
        /// Setting Folder from its initial null to empty raises change events, while OverwriteFiles
        /// already defaults to false, so that assignment raises none.
        /// </summary>
        public DBCSVFinishVM(ExportConfiguration exportKonfig, bool CreateReusableConfiguration, bool NeedFilePath)
           : base(exportKonfig, CreateReusableConfiguration, NeedFilePath)
        {
            if (CreateReusableConfiguration)
            {
                this.functionality = 17;
            }
            else
            {
                this.functionality = 14;
            }

            //init properties
            this.Folder = string.Empty;
            this.OverwriteFiles = false;
        }

        #endregion

        #region Protected Methods

        protected override void SaveCurrentState()
        {
        }

        #endregion

        #region Properties

        #region OverwriteFiles

        private bool _OverwriteFiles;
        /// <summary>
        /// Events fire only on a real change, in the order changing, store, hook, changed.
        /// </summary>
        public bool OverwriteFiles
        {
            get { return _OverwriteFiles; }
            set
            {
                if (value != _OverwriteFiles)
                {
                    RaisePropertyChanging("OverwriteFiles");
                    _OverwriteFiles = value;
                    OnOverwriteFilesChanged();
                    RaisePropertyChanged("OverwriteFiles");
                }
            }
        }
        #endregion
        
        #region OverwriteFiles

        /// <summary>
        /// Called when OverwriteFiles changed
        /// </summary>
        private void OnOverwriteFilesChanged()
        {
        }
        #endregion

        #region Folder

        private string _Folder;
        public string Folder
        {
            get { return _Folder; }
            set
            {
                if (value != _Folder)
                {
                    RaisePropertyChanging("Folder");
                    _Folder = value;
                    OnFolderChanged();
                    RaisePropertyChanged("Folder");
                }
            }
        }

		
		#region Folder

		/// <summary>
		/// Called when Folder changed
		/// </summary>
		private void OnFolderChanged()
		{
		}
		#endregion
		
		#endregion

        #endregion

        #region Protected Methods

        protected override void RefreshPropertyTree(ExportConfiguration Config)
        {
            // Clearing first stops repeated refreshes from stacking up rows; when the format
            // properties are not DataBaseProperties, the list stays empty and Folder and
            // OverwriteFiles keep their old values.
            PropertyTreeVM.DataList.Clear();
            DataBaseProperties DBProps = Config.Format_Properties as DataBaseProperties;
            if (DBProps != null)
            {
                // A reusable configuration leaves the folder blank rather than taking it from the
                // source properties.
                if (CreateReusableConfiguration)
                    Folder = "";
                else
                    Folder = DBProps.Folder;

                OverwriteFiles = DBProps.OverwriteTables;

                //Add scrolling List 
                AddScrollData(DBProps.Tables, Config.Channels);
            }
        }

        protected override string[] _GetPossibleExtensions()
        {
            return new[] { ".csv" };
        }
        #endregion
    }
}
