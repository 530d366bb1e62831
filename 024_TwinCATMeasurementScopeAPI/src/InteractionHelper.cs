/*
 * Decides what a drag-and-drop style interaction between Scope project members should do, and
 * provides the tree lookups and file helpers it relies on. A member is resolved to its
 * ScopeProjectBase through ProjectTable.Instance, keyed by the member's Namespace. Parents and
 * chart types are then found by walking that project's SubMember tree. Dropped strings are
 * classified by GetStringType, and raw key states are masked down to Shift, Ctrl and Alt so that a
 * Move, Copy, AddToSelected or None result can be chosen. Further helpers rewrite ADS index group,
 * offset or symbol names down a container tree, switch array acquisitions to oversampling,
 * re-resolve Guid drop data and find unused file names; the class itself holds no state.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Reflection;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Communications;
namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Static class for interaction between the Scope members and the core
    /// </summary>
    public static class InteractionHelper
    {
        /// <summary>
        /// Copies FilePath into the directory of the member's project file and returns true only
        /// when a copy was actually made. CopyPath starts as the source path and is replaced only
        /// on success, so callers can use it either way. Example: project C:\p\a.scope and file
        /// D:\img\x.png give C:\p\x.png.
        /// </summary>
        internal static bool CopyToProjectPath(MeasurementMemberBase Member, string FilePath, out string CopyPath)
        {
            ScopeProjectBase project = ProjectTable.Instance[Member.Namespace] as ScopeProjectBase;
            CopyPath = FilePath;
            // Without a project, or with a project that has no file path yet, there is no target
            // directory, so nothing is copied.
            if (project == null || string.IsNullOrWhiteSpace(project.FilePath))
            {
                return false;
            }
            try
            {
                string targetDir = Path.GetDirectoryName(project.FilePath);
                string filename = Path.GetFileName(FilePath);
                string targetpath = Path.Combine(targetDir, filename);
                // A file of the same name is never overwritten; the method returns false and
                // CopyPath stays the source path.
                if (!File.Exists(targetpath))
                {
                    File.Copy(FilePath, targetpath);
                    CopyPath = targetpath;
                    return true;
                }
                return false;
            }
            catch
            {
                // Any failure, such as a missing source file, an invalid path or denied access, is
                // reported as false with CopyPath unchanged.
                return false;
            }
        }
        internal static bool IsPicturePath(string path)
        {
            // The suffix check is case-sensitive, so "x.PNG" is not recognised as a picture; a
            // null path throws.
            return path.EndsWith(".png") || path.EndsWith(".jpg") ||  path.EndsWith(".jpeg") || path.EndsWith(".bmp");
        }

        /// <summary>
        /// Gets the string type of the given string. The parsing of the value will be done max. once.
        /// If the type may not be enough, another Overload with out paramater returning the parsed element.
        /// </summary>
        /// <param name="value">String that should be analysed</param>
        /// <returns>StringType as enum</returns>
        public static StringType GetStringType(string value)
        {
            MeasurementMemberBase _existingElement;
            // The parsed member is discarded; the classification still parses the string at most
            // once.
            return GetStringType(value, out _existingElement);
        }

        /// <summary>
        /// Gets the string type of the given string and the parsed Measurement member (if type fits to Measurementmember XML type).
        /// The parsing of the value will be done not more then once.
        /// For better performance use the simple GetStringType method where you need only the type.
        /// </summary>
        /// <param name="value">String that should be analysed</param>
        /// <param name="newMember">returning the parsed Element without AfterLoading(TreePath)</param>
        /// <returns>StringType as enum</returns>
        public static StringType GetStringType(string value, out MeasurementMemberBase newMember)
        {
            // newMember stays null for every result except MemberBaseXML.
            newMember = null;
            if (string.IsNullOrEmpty(value))
            {
                return StringType.None;
            }
            // Only a string whose first character is '<' is treated as XML, so leading whitespace
            // sends it to the path checks instead.
            if (value.StartsWith("<"))
            {
                try
                {
                    var xDoc = XDocument.Parse(value);

                    XElement root = xDoc.Root;

                    // The root-name checks run before the member loader, so TargetBrowser and
                    // event exports are never handed to it.
                    if (root.Name == "TargetBrowserExportInfo")
                    {
                        return StringType.TargetBrowserXML;
                    }
                    if (root.Name == "MeasurementEventInfoCollection")
                    {
                        return StringType.EventViewXML;
                    }
                    try
                    {
                        // The loader receives the assembly that contains this code, so member
                        // types are resolved from it.
                        newMember = MeasurementMemberLoader.ReadMemberFromXmlConfig(value, null, Assembly.GetExecutingAssembly());
                        if (newMember != null)
                        {
                            return StringType.MemberBaseXML;
                        }
                    }
                    catch (Exception) { }
                    // Well-formed XML that the loader rejects, by throwing or by returning null,
                    // is classified as generic XML.
                    return StringType.XML;
                }
                catch (Exception)
                {
                    // Malformed XML gives None rather than XML.
                    return StringType.None;
                }
            }
            // Only the segment after the last slash or backslash is inspected. "C:\data\run.csv"
            // ends in "run.csv", which contains a dot, so only file existence is tested. "C:\data"
            // ends in "data", so directory existence is tested. A directory named with a dot
            // therefore never gives ExistingDirectoryPath.
            if (value.Split('/','\\').Last().Contains('.')) //-> suche . nach / oder \
            {
                if (File.Exists(value))
                {
                    return StringType.ExistingFilePath;
                }
            }
            else if (Directory.Exists(value))
            {
                return StringType.ExistingDirectoryPath;
            }
            return StringType.None;
        }
        /// <summary>
        /// Checks whether the given string is a TargetBrowser export XML.
        /// </summary>
        /// <param name="value">String that should be analysed</param>
        /// <returns>true if the string is a TargetBrowser export XML</returns>
        public static bool IsTargetBrowserXML(string value)
        {
            // A TargetBrowser export returns at the root check, so this needs one parse and no
            // member loading.
            return GetStringType(value) == StringType.TargetBrowserXML;
        }
        internal static bool IsScopeMember(object Element)
        {
            // A project counts as a Scope member, as well as members and member containers.
            return Element is ScopeMemberBase || Element is ScopeMemberContainerBase || Element is ScopeProjectBase;
        }

        /// <summary>
        /// Returns the first container, searching depth-first from the member's project itself,
        /// whose Contains(Member, false) is true. Returns null when the project is missing or no
        /// container matches.
        /// </summary>
        internal static MeasurementMemberContainerBase GetFirstParent(MeasurementMemberBase Member)
        {
            ScopeProjectBase project = ProjectTable.Instance[Member.Namespace] as ScopeProjectBase;
            if (project != null && GetFirstParent(Member, project, out MeasurementMemberContainerBase parent))
            {
                return parent;
            }
            return null;
        }
        public static Chart GetChart(MeasurementMemberBase Member)
        {
            ScopeProjectBase project = ProjectTable.Instance[Member.Namespace] as ScopeProjectBase;
            if (project != null)
            {
                // Only the project's direct Chart children are searched, and the first one whose
                // Contains(Member, true) is true wins; otherwise the result is null.
                return project.SubMember.OfType<Chart>().FirstOrDefault(x => x.Contains(Member, true));
            }
            return null;
        }
        /// <summary>
        /// Each container is tested before its sub-containers, so an outer match wins over deeper
        /// ones. Parent is set to null on failure so that the out parameter is always assigned.
        /// </summary>
        private static bool GetFirstParent(MeasurementMemberBase Member, MeasurementMemberContainerBase container, out MeasurementMemberContainerBase Parent)
        {
            if(container.Contains(Member,false))
            {
                Parent = container;
                return true;
            }
            foreach (MeasurementMemberContainerBase KVP in container.SubMember.OfType<MeasurementMemberContainerBase>())
            {
                if (GetFirstParent(Member, KVP, out Parent))
                {
                    return true;
                }
            }
            Parent = null;
            return false;
        }
        internal static ChartType GetChartType(object Element)
        {
            if (!IsScopeMember(Element))
                return ChartType.None;

            if (Element is MeasurementMemberBase Member)
            {
                // Members of the "Empty" namespace are never looked up in the ProjectTable.
                if (Member.Namespace == "Empty") // /Diadem Memberview ...
                    return ChartType.None;

                var project = ProjectTable.Instance[Member.Namespace] as ScopeProjectBase;
                if (project != null)
                {
                    // A chart reports its own type without searching.
                    if (Element is Chart ch)
                        return ch.ChartType;
                    // Otherwise the first top-level chart containing the member decides; a member
                    // outside every chart gives None.
                    foreach (Chart c in project.SubMember.OfType<Chart>())
                    {
                        if (c.Contains(Member, true))
                        {
                            return c.ChartType;
                        }
                    }
                }
            }
            return ChartType.None;
        }
        internal static KeyStates GetKeyBoardKeyState(uint KeyState)
        {
            // Masks the raw key state down to the Shift, Ctrl and Alt bits, so any other bits in
            // it do not affect the comparisons made by callers.
            return (KeyStates)(int)(KeyState & (uint)(KeyStates.ShiftButton | KeyStates.CtrlButton | KeyStates.AltButton));
        }
        internal static InteractionType CopyIfDisconnectable(MeasurementMemberBase Member)
        {
            // Used when source and target belong to different projects: the result is Copy only if
            // the target's project state allows disconnection.
            if (IsDisconnectableState(Member))
            {
                return InteractionType.Copy;
            }
            return InteractionType.None;
        }
        internal static InteractionType MoveOrCopy(uint KeyState)
        {
            // The masked state must equal Ctrl alone, so Ctrl+Shift yields Move here.
            if (GetKeyBoardKeyState(KeyState) == KeyStates.CtrlButton)
            {
                return InteractionType.Copy;
            }
            else
            {
                return InteractionType.Move;
            }
        }
        internal static bool IsDisconnectableState(MeasurementMemberBase Member)
        {
            // Member.ProjectState must be a ScopeViewState; any other type makes the cast throw
            // InvalidCastException.
            return ((ScopeViewState)Member.ProjectState).IsDisconnectable();
        }
        /// <summary>
        /// Chooses the result of dropping one acquisition interpreter onto another. Dropping onto
        /// itself gives None, and a drop from another project gives Copy only when the target is
        /// disconnectable. All other cases are decided by the type of the target's parent
        /// container.
        /// </summary>
        internal static InteractionType AcquisitionToAcquisition(AcquisitionInterpreter Element
            , AcquisitionInterpreter Target, uint KeyState)
        {
            if (Element == Target)
            {
                return InteractionType.None;
            }
            if (Element.Namespace != Target.Namespace)
            {
                return CopyIfDisconnectable(Target);
            }
            KeyStates Modifier = GetKeyBoardKeyState(KeyState);
            MeasurementMemberContainerBase ElementParent = GetFirstParent(Element);
            MeasurementMemberContainerBase TargetParent = GetFirstParent(Target);
            // isForced marks array acquisitions without forced oversampling, whose data only an
            // ArrayBar chart can show; a null Acquisition counts as not forced.
            bool isForced = !(Element.Acquisition is null) && !Element.Acquisition.ForceOversampling && Element.Acquisition.IsArray;
            if (TargetParent is ChannelTriggerSet)
            {
                if (isForced)
                    return InteractionType.None;
                // Under a trigger set, forced arrays are refused and the target must be
                // disconnectable. Ctrl is tested as a bit here, so Ctrl+Shift still gives Copy,
                // unlike in MoveOrCopy.
                if (!IsDisconnectableState(Target))
                {
                    return InteractionType.None;
                }
                else if ((Modifier & KeyStates.CtrlButton) == KeyStates.CtrlButton)
                {
                    return InteractionType.Copy;
                }
                else
                {
                    return InteractionType.AddToSelected;
                }
            }
            else if (TargetParent is Condition)
            {
                // Under a Condition the trigger-set rules apply except for the disconnectable
                // check.
                if (isForced)
                    return InteractionType.None;
                if ((Modifier & KeyStates.CtrlButton) == KeyStates.CtrlButton)
                {
                    return InteractionType.Copy;
                }
                else
                {
                    return InteractionType.AddToSelected;
                }
            }
            else if (TargetParent is Channel)
            {
                // Prüfen, ob Element zu seinen Datentyp passt, oder schon in seinem Parent enthalten ist.
                if (isForced != (GetChartType(Target) == ChartType.ArrayBar))
                {
                    // A forced array fits only an ArrayBar chart, and every other acquisition fits
                    // only a non-ArrayBar chart; any mismatch gives None.
                    return InteractionType.None;
                }
                else if (ElementParent is Channel)
                {
                    // Within the same channel and without Ctrl the result is Move. Coming from
                    // another channel, or with Ctrl held, it is Copy.
                    if (ElementParent == TargetParent && (Modifier & KeyStates.CtrlButton) == 0)
                    {
                        return InteractionType.Move;
                    }
                    else
                    {
                        return InteractionType.Copy;
                    }
                }
                else if ((Modifier & KeyStates.ShiftButton) == KeyStates.ShiftButton)
                {
                    // A source that is not under a channel is copied unless Shift is held.
                    return InteractionType.Move;
                }
                else
                {
                    return InteractionType.Copy;
                }
            }
            else
            {
                // Any other parent, including null when the target has no parent, gives None.
                return InteractionType.None;
            }
        }
        internal static InteractionType MoveCopyNone(MeasurementMemberBase Target, MeasurementMemberBase Element, bool Condition, uint KeyState)
        {
            // Condition is computed by the caller. When it holds, a drop within one project
            // follows the Ctrl-only rule of MoveOrCopy, and a drop across projects needs a
            // disconnectable target.
            if (Condition)
            {
                if (Element.Namespace == Target.Namespace)
                {
                    return MoveOrCopy(KeyState);
                }
                else
                {
                    return CopyIfDisconnectable(Target);
                }
            }
            else
            {
                return InteractionType.None;
            }
        }
        internal static InteractionType CopyIfTBStringDisconnectable(string s, MeasurementMemberBase Target)
        {
            // Both the TargetBrowser classification and a disconnectable target are needed for
            // Copy.
            if (GetStringType(s) != StringType.TargetBrowserXML || !IsDisconnectableState(Target))
                return InteractionType.None;

            return InteractionType.Copy;
        }
        internal static bool ContainsTBStringVisionType(string s)
        {
            try
            {
                // Malformed XML, including a null or empty string, ends in the catch and gives
                // false.
                var xDoc = XDocument.Parse(s);
                var targetBrowserExport = xDoc.Root;
                if (targetBrowserExport != null)
                {
                    foreach (XElement item in targetBrowserExport.Elements("DataTypes"))
                    {
                        // The return sits inside the loop, so only the first DataTypes element
                        // under the root is examined. The result is true if any parsed data type
                        // maps to an image.
                        return Acquisition.ParseDataTypes(item).Any(x => DataTypeConverter.IsImage(x.ScopeType));
                    }
                }
            }
            catch (Exception) { }
            return false;
        }
        internal static ChartType GetValidChannelTypes(Chart ch)
        {
            // Maps a chart to the bit set of chart types its channels accept; YT, bar and digital
            // charts all share the YT | Digital | SingleBar set.
            if (ch is YTChart || ch is BarChart || ch is DigitalChart) return ChartType.YT | ChartType.Digital | ChartType.SingleBar;
            else if (ch is XYChart) return ChartType.XY;
            else if (ch is XYZChart) return ChartType.XYZ;
            else if (ch is ArrayBarChart) return ChartType.ArrayBar;
            else return ChartType.None;
        }
        internal static bool AcquisitionDataCanBeAddedToElement(MeasurementMemberBase Element, Acquisition acq)
        {
            if (Element is ScopeProject)
            {
                // A project accepts every acquisition.
                return true;
            }
            if (Element is Chart || Element is AxisGroup || Element is Channel || Element is AcquisitionInterpreter)
            {
                if (GetChartType(Element) == ChartType.ArrayBar)
                {
                    // An ArrayBar chart needs raw array data. Example: an array acquisition with
                    // ForceOversampling set gives false, and a scalar gives false.
                    return acq.IsArray && !acq.ForceOversampling;
                }
                else
                {
                    // Outside ArrayBar charts, a scalar or an oversampled array is accepted; an
                    // element that is in no chart gets None as its chart type and lands here.
                    return acq.ForceOversampling || !acq.IsArray;
                }
            }
            else
            {
                // Elements of any other kind get the same rule as non-ArrayBar charts.
                return acq.ForceOversampling || !acq.IsArray;
            }
        }
        internal static bool ButtonPressed(uint KeyState, KeyStates RefButton)
        {
            // All bits of RefButton must be set, but extra modifiers are allowed; for example
            // Ctrl+Shift makes CtrlPressed true.
            return (GetKeyBoardKeyState(KeyState) & RefButton) == RefButton;
        }

        public static bool CtrlPressed(uint KeyState) => ButtonPressed(KeyState, KeyStates.CtrlButton);

        /// <summary>
        /// Changes the given acquisitions in place so they suit the chart type found for Member.
        /// Only array acquisitions are ever switched on, and ForceOversampling is never cleared.
        /// </summary>
        internal static void SetForceOversampling(List<Acquisition> acqs, MeasurementMemberBase Member)
        {
            switch (GetChartType(Member))
            {
                case ChartType.YT:
                case ChartType.XY:
                case ChartType.XYZ:
                case ChartType.Digital:
                case ChartType.SingleBar:
                    // These chart types cannot show raw arrays, so each array acquisition is
                    // switched to oversampling.
                    foreach (Acquisition item in acqs)
                    {
                        if (item.IsArray)
                        {
                            item.ForceOversampling = true;
                        }
                    }
                    break;
                case ChartType.ArrayBar:
                    // An ArrayBar chart keeps raw arrays, so the flags are left untouched.
                    break;
                case ChartType.None: //No Chart (normal/Diadem part of project view)
                    // A project or DataPool keeps arrays as they are; any other member outside a
                    // chart gets oversampling.
                    if (!(Member is ScopeProject) && !(Member is DataPool))
                    {
                        foreach (Acquisition item in acqs)
                        {
                            if (item.IsArray)
                            {
                                item.ForceOversampling = true;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies an index group change down a container tree. o is either a long[] whose first
        /// two entries are passed on together, or a uint that sets only the index group; any other
        /// value is ignored.
        /// </summary>
        internal static void ChangeIndexGroupNOffset(MeasurementMemberContainerBase Container, object o)
        {
            // An array with fewer than two entries is silently ignored.
            if (o is long[] array && array.Length >= 2)
            {
                var acq = Container as AdsAcquisition;
                if (acq != null)
                {
                    acq.ChangeIndexGroupNOffset(array[0], array[1]);
                    // An AdsAcquisition handles the change itself, and its sub-members are not
                    // visited.
                    return;
                }
                else
                {
                    // Otherwise acquisition interpreters are updated directly and every other
                    // sub-container is recursed into. Sub-members that are not containers are
                    // skipped.
                    foreach (MeasurementMemberContainerBase item in Container.SubMember.OfType<MeasurementMemberContainerBase>())
                    {
                        if (item is AcquisitionInterpreter exec)
                        {
                            exec.ChangeIndexGroupNOffset(array[0], array[1]);
                        }
                        else
                        {
                            ChangeIndexGroupNOffset(item, o);
                        }
                    }
                }
            }
            else if (o is uint uintType)
            {
                var acq = Container as AdsAcquisition;
                if (acq != null)
                {
                    // The uint form follows the same traversal but changes only the index group.
                    acq.IndexGroup = uintType;
                    return;
                }
                else
                {
                    foreach (MeasurementMemberContainerBase item in Container.SubMember.OfType<MeasurementMemberContainerBase>())
                    {
                        if (item is AcquisitionInterpreter exec)
                        {
                            exec.SetIdxGroup(uintType);
                        }
                        else
                        {
                            ChangeIndexGroupNOffset(item, o);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same traversal as ChangeIndexGroupNOffset, forwarding the first two entries of a
        /// string[]; any other value, or an array shorter than two, does nothing.
        /// </summary>
        internal static void ChangeAdsSymbolName(MeasurementMemberContainerBase Container, object o)
        {
            if (o is string[] array && array.Length >= 2)
            {
                var acq = Container as AdsAcquisition;
                if (acq != null)
                {
                    acq.ChangeAdsSymbolName(array[0], array[1]);
                    return;
                }
                else
                {
                    foreach (MeasurementMemberContainerBase item in Container.SubMember.OfType<MeasurementMemberContainerBase>())
                    {
                        if (item is AcquisitionInterpreter exec)
                        {
                            exec.ChangeAdsSymbolName(array[0], array[1]);
                        }
                        else
                        {
                            ChangeAdsSymbolName(item, o);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields every interpreter below container whose Acquisition compares equal to the
        /// given one with ==. Interpreters are leaves of this search, so their own sub-members are
        /// not visited.
        /// </summary>
        internal static IEnumerable<AcquisitionInterpreter> GetAcquisitionInterpreters(MeasurementMemberContainerBase container, Acquisition acquisition)
        {
            if (container is AcquisitionInterpreter ai)
            {
                if (ai.Acquisition == acquisition)
                {
                    yield return ai;
                }
            }
            else
            {
                foreach (MeasurementMemberContainerBase sub in container.SubMember.OfType<MeasurementMemberContainerBase>())
                {
                    foreach (AcquisitionInterpreter item in GetAcquisitionInterpreters(sub, acquisition))
                    {
                        yield return item;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces each Guid in drop data with the member it identifies. It searches the project
        /// of namespaceName first and then the other Scope projects. Elements that are not Guids
        /// are kept as they are, in their original order.
        /// </summary>
        internal static List<object> RefreshGuidDropData(List<object> elements, string namespaceName)
        {
            List<object> refreshedElements = new List<object>();
            foreach (object element in elements)
            {
                if (element is Guid)
                {
                    Guid guid = (Guid)element;
                    MeasurementMemberBase refreshedElement = FindElement(ProjectTable.Instance[namespaceName], guid);
                    if(refreshedElement == null)
                    {
                        foreach(ScopeProjectBase project in ProjectTable.Instance.GetScopeProjects())
                        {
                            // Projects are tried in the order GetScopeProjects returns them,
                            // skipping the already searched project, and the search stops at the
                            // first hit.
                            if(project != ProjectTable.Instance[namespaceName])
                                refreshedElement = FindElement(project, guid);
                            if (refreshedElement != null)
                                break;
                        }
                    }
                    // A Guid that matches no member in any project is dropped, so the result can
                    // be shorter than the input.
                    if (refreshedElement != null)
                    {
                        refreshedElements.Add(refreshedElement);
                    }
                }
                else
                {
                    refreshedElements.Add(element);
                }

            }
            return refreshedElements;

        }

        /// <summary>
        /// Depth-first search in pre-order: each sub-member is compared before its own children.
        /// The container passed in is not compared itself, and a null container gives null.
        /// </summary>
        internal static MeasurementMemberBase FindElement(MeasurementMemberContainerBase memberContainer, Guid guid)
        {
            if (memberContainer != null)
            {
                foreach (MeasurementMemberBase member in memberContainer.SubMember)
                {
                    if (member.Guid == guid)
                    {
                        return member;
                    }
                    if (member is MeasurementMemberContainerBase container)
                    {
                        MeasurementMemberBase found = FindElement(container, guid);
                        if(found != null)
                            return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Tries Name + Extension, then appends an increasing counter while the file exists.
        /// Example: "log" and ".csv" try log.csv, log_1.csv and so on, up to log_100.csv with the
        /// default Trys.
        /// </summary>
        internal static string GetFreeFilePath(string DirectoryPath, string Name, string Extension, int Trys = 100)
        {
            string FilePath = Path.Combine(DirectoryPath, Name + Extension);
            int i = 0;
            while (File.Exists(FilePath) && i < Trys)
            {
                // The assignment inside the interpolation increments i before each name is built,
                // so numbering starts at 1.
                FilePath = Path.Combine(DirectoryPath, $"{Name}_{i = i + 1}{Extension}");
            }
            if (File.Exists(FilePath))
            {
                // If the last candidate still exists after Trys attempts, an exception is thrown;
                // with Trys of zero only the plain name is tried.
                throw new InvalidOperationException(string.Format(Properties.Resource.InteractionHelper_GetFreeFilePath_Could_not_find_free_FilePath_for_this_Combination_of_Path_and_Name_Counter_exceed_Maximum_of__0_, Trys));
            }
            return FilePath;
        }
    }
}
