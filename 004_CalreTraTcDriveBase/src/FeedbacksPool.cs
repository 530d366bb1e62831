/*
 * Adapts the generic pool to feedback datasheets by supplying where feedback files live, which
 * suffix they carry, and the hooks the base pool calls on each sheet. After a sheet is read,
 * AmendInfos copies the vendor from each feedback group, and the kind and position interfaces from
 * each parameter set, onto the matching feedbacks. FilterArticles keeps only released feedbacks
 * and registers their order codes for the duplicate check. DeleteArticles removes feedbacks by
 * order code across every loaded sheet, and AddOrderCodes collects one sheet's codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CalreTra.TcDriveBase
{
    /// <summary>
    /// pool of feedbacks
    /// </summary>
    public class FeedbacksPool : Pool<FeedbacksDataSheet, FeedbacksPool>
    {
        /// <summary>
        /// extend dir
        /// </summary>
        /// <param name="dbRoot">database root dir</param>
        /// <returns>dir info</returns>
        protected override DirectoryInfo ExtendPoolDir(DirectoryInfo dbRoot)
        {
            // The path is joined with a backslash, so a root of C:\db yields C:\db\Feedbacks.
            return new DirectoryInfo(dbRoot.FullName + "\\Feedbacks");
        }

        /// <summary>
        /// extend tfs pool dir
        /// </summary>
        /// <param name="tfsRoot">database root dir</param>
        /// <returns>dir info</returns>
        protected override DirectoryInfo ExtendTfsPoolDir(DirectoryInfo tfsRoot)
        {
            return new DirectoryInfo(tfsRoot.FullName + "\\Motors and Feedbacks\\Feedbacks\\xeds");
        }

        /// <summary>
        /// get the possible file suffixes
        /// </summary>
        /// <returns>list of file suffixes</returns>
        protected override IList<string> GetFileSuffixes()
        {
            // The suffix is given without a leading dot.
            return new List<string> { "xeds" };
        }

        /// <summary>
        /// amend infos from group to new datasheet
        /// </summary>
        /// <param name="ds">new datasheet</param>
        protected override void AmendInfos(FeedbacksDataSheet ds)
        {
            // Nothing is amended unless both the groups and the parameter sets are present.
            // Feedbacks itself is not checked, so a sheet reaching this point needs a Feedbacks
            // array.
            if (ds != null && ds.FeedbackGroups != null && ds.Parametersets != null)
            {
                FeedbackGroupType[] group = ds.FeedbackGroups;
                foreach (FeedbackGroupType gr in group)
                {
                    // Groups without a Type are skipped. If several groups share one type, the
                    // vendor of the last of them is the one left on the feedbacks.
                    if (gr.Type != null)
                    {
                        foreach (FeedbackType f in ds.Feedbacks.Where(f => f.GroupType == gr.Type.Value))
                        {
                            f.VendorName = gr.Vendor;
                        }
                    }
                }

                foreach (FeedbackParametersetType paraset in ds.Parametersets)
                {
                    if (paraset.Parameter != null)
                    {
                        // These defaults apply when a parameter is absent, has no data or fails to
                        // parse, so such a set marks its feedbacks as rotary with no position
                        // interfaces.
                        AbsolutePositionInterfaceType absoluteInterface = AbsolutePositionInterfaceType.Item0Nointerface;
                        RelativePositionInterfaceType relativeInterface = RelativePositionInterfaceType.Item0Nointerface;
                        KindType kind = KindType.Item0Rotatory;

                        FeedbackParameterType kindParameter = paraset.Parameter.FirstOrDefault(p => p.Name == FeedbackDataNameType.Kind);
                        if (kindParameter != null && kindParameter.Data != null)
                        {
                            double result = 0;
                            // The text is parsed as a double in the invariant culture and then
                            // cast to the enum. The cast truncates, so "2.0" and "2.7" both give
                            // member value 2. A number with no matching member is still cast
                            // without error.
                            if (Double.TryParse(kindParameter.Data.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result))
                            {
                                kind = (KindType)result;
                            }
                        }

                        FeedbackParameterType absoluteParameter = paraset.Parameter.FirstOrDefault(p => p.Name == FeedbackDataNameType.AbsolutePositionInterface);
                        if (absoluteParameter != null && absoluteParameter.Data != null)
                        {
                            double result = 0;
                            if (Double.TryParse(absoluteParameter.Data.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result))
                            {
                                absoluteInterface = (AbsolutePositionInterfaceType)result;
                            }
                        }

                        FeedbackParameterType relativeParameter = paraset.Parameter.FirstOrDefault(p => p.Name == FeedbackDataNameType.RelativePositionInterface);
                        if (relativeParameter != null && relativeParameter.Data != null)
                        {
                            double result = 0;
                            if (Double.TryParse(relativeParameter.Data.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result))
                            {
                                relativeInterface = (RelativePositionInterfaceType)result;
                            }
                        }

                        // Every feedback with this electric feedback type receives the values. A
                        // later parameter set with the same type overwrites what an earlier one
                        // wrote.
                        foreach(FeedbackType f in ds.Feedbacks.Where(f => f.ElectricFeedbackType == paraset.ElectricFeedbackType))
                        {
                            // IsRotary is true only for Item0Rotatory, which is also the default
                            // when no kind parameter parses.
                            f.IsRotary = (kind == KindType.Item0Rotatory ? true : false);
                            f.AbsolutePosInterface = absoluteInterface;
                            f.RelativePosInterface = relativeInterface;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// filter articles
        /// </summary>
        /// <param name="ds">new datasheet with articles</param>
        /// <param name="fi">file info</param>
        /// <returns>datasheet with filtered articles</returns>
        protected override FeedbacksDataSheet FilterArticles(FeedbacksDataSheet ds, FileInfo fi)
        {
            // Builds a new list of released feedbacks so that unreleased ones are dropped from the
            // sheet. Only kept feedbacks have their order codes checked for duplicates, together
            // with the file they came from.
            List<FeedbackType> articles = new List<FeedbackType>();
            foreach (FeedbackType art in ds.Feedbacks)
            {
                if (this.IsReleased(art.ReleaseDefinition))
                {
                    articles.Add(art);

                    CheckAndAddDuplicateOrdeCodes(art.OrderCode, fi);
                }
            }
            // The filtered array replaces the sheet's original one on the same sheet object, which
            // is also returned.
            ds.Feedbacks = articles.ToArray();
            return ds;
        }

        /// <summary>
        /// get the additional files tag from data sheet
        /// </summary>
        /// <param name="ds">new datasheet</param>
        /// <returns>additional files tag</returns>
        protected override AddFileTypeTargetFile[] GetAddFilesTag(FeedbacksDataSheet ds)
        {
            // Returns null when either the additional files element or its target file list is
            // missing.
            if (ds.AdditionalFiles != null && ds.AdditionalFiles.TargetFile != null)
            {
                return ds.AdditionalFiles.TargetFile;
            }
            return null;
        }

        /// <summary>
        /// get the order code substitution file from data sheet
        /// </summary>
        /// <param name="ds">new datasheet</param>
        /// <returns>additional files tag</returns>
        protected override string GetOrderCodeSubstitutionFile(FeedbacksDataSheet ds)
        {
            if (ds.AdditionalFiles != null && ds.AdditionalFiles.OrderCodeSubstitution != null)
            {
                return ds.AdditionalFiles.OrderCodeSubstitution;
            } 
            return null;
        }

        /// <summary>
        /// delete all articles with these order codes
        /// </summary>
        /// <param name="orderCodes">order codes of articles to delete</param>
        protected override void DeleteArticles(IList<string> orderCodes)
        {
            // Maps each affected sheet to a working copy of its feedbacks. The copy is made on the
            // first match in that sheet, so several matches in one sheet all edit the same list.
            Dictionary<FeedbacksDataSheet, List<FeedbackType>> deleteInfo = new Dictionary<FeedbacksDataSheet, List<FeedbackType>>();
            // Pairs every sheet with each of its feedbacks and keeps the pairs whose order code
            // appears in the list. A feedback with a listed code is removed from every sheet that
            // contains it.
            foreach (var entry in this.DataSheetList.SelectMany(ds => ds.Feedbacks, (ds, art) => new { ds, art }).Where(c => orderCodes.Contains(c.art.OrderCode)).Select(c => new { c.ds, c.art }))
            {
                List<FeedbackType> list;
                if(!deleteInfo.TryGetValue(entry.ds, out list))
                {
                    list = entry.ds.Feedbacks.ToList();
                    deleteInfo.Add(entry.ds, list);
                }

                list.Remove(entry.art);
            }

            // The arrays are reassigned only after the query has been fully enumerated, so the
            // query reads the original arrays throughout. Sheets with no match are left untouched.
            foreach (var feedbackInfo in deleteInfo)
            {
                feedbackInfo.Key.Feedbacks = feedbackInfo.Value.ToArray();
            }
        }

        /// <summary>
        /// add order codes to list
        /// </summary>
        /// <param name="ds">new datasheet</param>
        /// <param name="list">collected list</param>
        protected override void AddOrderCodes(FeedbacksDataSheet ds, ref List<string> list)
        {
            // Appends the codes as they stand, including null or repeated ones. The list is only
            // appended to, never replaced.
            list.AddRange(ds.Feedbacks.Select<FeedbackType, string>(art => art.OrderCode));
        }
    }
}
