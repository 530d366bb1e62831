/*
 * Loads the AX5000 motor feedback database from XML files and answers lookups against it.
 * AX5000FeedbackPool is a process-wide singleton that loads each XML file whose root is
 * MotorfeedbackInfo from a Database\Feedbacks folder into an AX5000MotorfeedbackInfo. That object
 * fills one list of XmlFeedbackType from Motorfeedback entries and one of XmlElecFeedbackType from
 * ElectricParameterset entries. Each entry holds its SoE parameters as XmlFeedbackParamerter
 * objects that TryGetDouble searches. Lookups scan the files in load order and return the first
 * match.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Xml.Linq;

    /// <summary>
    /// One SoE element of a feedback entry. IDN and SubItem stay null when their child elements are
    /// missing, Data comes from the inherited GetData, and Comment is not filled here.
    /// </summary>
    class XmlFeedbackParamerter : DMStartupListItem
    {
        public string IDN;
        public string SubItem;
        public string Data;
        public string Comment;
        public XmlFeedbackParamerter(XElement soeEle)
        {
            XElement eleIDN = soeEle.Element("IDN");
            XElement eleSubItem = soeEle.Element("SubItem");
            if (eleIDN != null)
                IDN = eleIDN.Value;
            if (eleSubItem != null)
                SubItem = eleSubItem.Value;
            Data = GetData(soeEle);
        }
    }
    class XmlFeedbackParameterContainer
    {
        List<XmlFeedbackParamerter> parameters = new List<XmlFeedbackParamerter>();
        public List<XmlFeedbackParamerter> Parameters
        {
            get { return parameters; }
        }

        /// <summary>
        /// Finds the first parameter whose IDN and SubItem equal the arguments exactly and parses
        /// its Data with the invariant culture. Returns null when nothing matches or the text does
        /// not parse.
        /// </summary>
        public double? TryGetDouble(string idn, string subItem)
        {
            double? retval = null;
            if (Parameters != null)
            {
                XmlFeedbackParamerter param =
                    Parameters.FirstOrDefault(p => p.IDN == idn && p.SubItem == subItem);
                double d;
                if (param != null && double.TryParse(param.Data, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                {
                    retval = d;
                }
            }
            return retval;
        }
    }
    class XmlFeedbackType : XmlFeedbackParameterContainer
    {
        public string Type { get; private set; }
        public string ElectricMotorfeedbackType { get; private set; }
        public string GroupType { get; private set; }
        public int? ScanOrder { get; private set; }
        
        /// <summary>
        /// Type, ElectricMotorfeedbackType and GroupType are required: a missing element throws,
        /// and AX5000MotorfeedbackInfo.ReadXml then traces the message and drops the whole entry.
        /// </summary>
        public void ReadXml(XElement feedbackEle)
        {
            if (feedbackEle != null)
            {
                this.Type = feedbackEle.Element("Type").Value;
                this.ElectricMotorfeedbackType = feedbackEle.Element("ElectricMotorfeedbackType").Value;
                this.GroupType = feedbackEle.Element("GroupType").Value;
                foreach (XElement soeEle in feedbackEle.Elements("Parameter").Elements("SoE"))
                {
                    XmlFeedbackParamerter param = new XmlFeedbackParamerter(soeEle);
                    Parameters.Add(param);
                }

                // ScanOrder is optional. A missing Properties block or ScanOrder property leaves
                // it null, and a Property without Name or a Value that is not an integer is traced
                // and also leaves it null, while the entry is kept.
                try
                {
                    XElement eleScanOrder = null;
                    if (feedbackEle.Element("Properties") != null)
                    {
                        eleScanOrder = feedbackEle.Element("Properties").Elements("Property")
                            .FirstOrDefault(p => p.Element("Name").Value == "ScanOrder");
                    }
                    if (eleScanOrder != null)
                    {
                        ScanOrder = int.Parse(eleScanOrder.Element("Value").Value);
                    }
                }
                catch (Exception ex)
                {
                    DMUtil.WriteTrace(ex.Message);
                }

                // Debug builds check that the entry's P-0-0150 feedback type string matches its
                // Type; release builds skip the check.
                XmlFeedbackParamerter feedbackType = Parameters.FirstOrDefault(p => p.IDN == "P-0-0150" && p.SubItem == "arFeedbackTypeStr");
                if (feedbackType != null && feedbackType.Data != this.Type)
                {
                    Debug.Assert(false, "Reading xml file error!!!");
                }
            }
        }
        
    }

    class XmlElecFeedbackType : XmlFeedbackParameterContainer
    {
        public bool IsRotary { get; private set; }
        public string ElectricMotorfeedbackType { get; private set; }
        internal void ReadXml(XElement elecParasetEle)
        {
            if (elecParasetEle != null)
            {
                // IsRotary is true only for the exact text "rotatory"; a missing Info or Kind
                // element throws, and the caller drops the entry.
                IsRotary = (elecParasetEle.Element("Info").Element("Kind").Value == "rotatory");
                ElectricMotorfeedbackType = elecParasetEle.Element("ElectricMotorfeedbackType").Value;
                foreach (XElement soeEle in elecParasetEle.Elements("Parameter").Elements("SoE"))
                {
                    XmlFeedbackParamerter param = new XmlFeedbackParamerter(soeEle);
                    Parameters.Add(param);
                }
            }
        }
    }
    class AX5000MotorfeedbackInfo
    {
        XDocument xmlFeedbackXDoc;

        List<XmlFeedbackType> xmlFeedbackTypeList = new List<XmlFeedbackType>();
        List<XmlElecFeedbackType> xmlElecFeedbackTypeList = new List<XmlElecFeedbackType>();

        public AX5000MotorfeedbackInfo(XDocument xmlFeedbackXDoc)
        {
            this.xmlFeedbackXDoc = xmlFeedbackXDoc;
        }

        public List<XmlFeedbackType> XmlFeedbackTypeList
        {
            get { return xmlFeedbackTypeList; }
        }

        public List<XmlElecFeedbackType> XmlElecFeedbackTypeList
        {
            get { return xmlElecFeedbackTypeList; }
        }

        /// <summary>
        /// Reads every Motorfeedback and ElectricParameterset child. Each entry is read in its own
        /// try block, so one bad entry is traced and skipped while the rest load. The lists are
        /// appended to, so a second call adds the entries again.
        /// </summary>
        public void ReadXml(XElement rootXEle)
        {
            var feedbackXEleList = rootXEle.Element("Motorfeedbacks").Elements("Motorfeedback");
            if (feedbackXEleList != null)
            {
                foreach (XElement feedbackXEle in feedbackXEleList)
                {
                    try
                    {
                        XmlFeedbackType typeInXml = new XmlFeedbackType();
                        typeInXml.ReadXml(feedbackXEle);
                        this.xmlFeedbackTypeList.Add(typeInXml);
                    }
                    catch (Exception ex)
                    {
                        DMUtil.WriteTrace(ex.Message);
                    }
                }
            }

            var elecFeedbackXEleList = rootXEle.Element("Parametersets").Elements("ElectricParameterset");
            if (elecFeedbackXEleList != null)
            {
                foreach (XElement elecParSetEle in elecFeedbackXEleList)
                {
                    try
                    {
                        XmlElecFeedbackType eleTypeInXml = new XmlElecFeedbackType();
                        eleTypeInXml.ReadXml(elecParSetEle);

                        this.xmlElecFeedbackTypeList.Add(eleTypeInXml);
                    }
                    catch (Exception ex)
                    {
                        DMUtil.WriteTrace(ex.Message);
                    }
                }
            }
        }

    }
    class AX5000FeedbackPool
    {
        /// <summary>
        /// Built by the static initializer, so the directory scan runs once per process, no later
        /// than the first access to Instance. An exception from it reaches callers as a
        /// TypeInitializationException, and later accesses throw it again.
        /// </summary>
        static AX5000FeedbackPool self = new AX5000FeedbackPool();
        public static AX5000FeedbackPool Instance
        {
            get { return self; }
        }
        List<AX5000MotorfeedbackInfo> motorfeedbackInfoList = new List<AX5000MotorfeedbackInfo>(); 
        private AX5000FeedbackPool()
        {
            InitXmlElecFeedbackTypeList();
        }
        private void InitXmlElecFeedbackTypeList()
        {
            System.Reflection.Assembly assBase = System.Reflection.Assembly.GetExecutingAssembly();
            if (assBase != null)
            {
                System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(assBase.Location));
                if (di.Exists)
                {
                    // Looks beside the executing assembly first, then under the install path from
                    // the registry. If the assembly's own folder is missing, nothing is loaded and
                    // no exception is raised.
                    System.IO.DirectoryInfo di2 = new System.IO.DirectoryInfo(di.FullName + @"\Database\Feedbacks");
                    if (!di2.Exists)
                    {
                        string instpath = CalreTra.TcBaseData.TcRegistry.GetDriveManager2InstallPath();
                        if (!string.IsNullOrEmpty(instpath))
                        {
                            di2 = new System.IO.DirectoryInfo(System.IO.Path.Combine(instpath, @"Database\Feedbacks"));
                        }
                    }

                    if (di2.Exists)
                    {
                        // Files are visited in the order GetFiles returns them, and that order
                        // decides which file wins when two define the same Type or electric
                        // feedback type. A file that fails to load throws out of the constructor,
                        // and files with another root name are ignored.
                        System.IO.FileInfo[] xmlFiles = di2.GetFiles("*.xml");
                        if (xmlFiles != null && xmlFiles.Count() > 0)
                        {
                            foreach (System.IO.FileInfo fi in xmlFiles)
                            {
                                XDocument xxdoc = XDocument.Load(fi.FullName);
                                if (xxdoc != null && xxdoc.Root.Name == "MotorfeedbackInfo")
                                {
                                    AX5000MotorfeedbackInfo newInfo = new AX5000MotorfeedbackInfo(xxdoc);
                                    newInfo.ReadXml(xxdoc.Root);
                                    this.motorfeedbackInfoList.Add(newInfo);
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new System.IO.DirectoryNotFoundException(di2.FullName + " does not exist.");
                    }
                }
            }
        }

        /// <summary>
        /// Matches the order code exactly and case-sensitively against Type. Null, empty or
        /// unmatched codes give null.
        /// </summary>
        internal XmlFeedbackType GetXmlFeedbackType(string orderCode)
        {
            if (!string.IsNullOrEmpty(orderCode))
            {
                foreach (AX5000MotorfeedbackInfo info in this.motorfeedbackInfoList)
                {
                    XmlFeedbackType found = info.XmlFeedbackTypeList.FirstOrDefault(f => f.Type == orderCode);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same first-match rule, keyed on ElectricMotorfeedbackType.
        /// </summary>
        internal XmlElecFeedbackType GetXmlElecFeedbackType(string eleFeedbackType)
        {
            if (!string.IsNullOrEmpty(eleFeedbackType))
            {
                foreach (AX5000MotorfeedbackInfo info in this.motorfeedbackInfoList)
                {
                    XmlElecFeedbackType found = info.XmlElecFeedbackTypeList.FirstOrDefault(f => f.ElectricMotorfeedbackType == eleFeedbackType);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every FeedbackScan entry from all files, sorted by ScanOrder ascending, with
        /// entries that lack a ScanOrder placed before those that have one. For orders 2, none and
        /// 1, the result is none, 1, 2. List.Sort is not stable, so entries without a ScanOrder, or
        /// with equal ones, have no fixed relative order.
        /// </summary>
        internal List<XmlFeedbackType> GetScanXmlFeedbackList()
        {
            const string scanGroup = "FeedbackScan";
            List<XmlFeedbackType> retList = new List<XmlFeedbackType>();
            foreach (AX5000MotorfeedbackInfo info in this.motorfeedbackInfoList)
            {
                List<XmlFeedbackType> fList =
                    info.XmlFeedbackTypeList.FindAll(f => f.GroupType == scanGroup);
                if (fList != null)
                {
                    retList.AddRange(fList);
                }
            }
            retList.Sort(
                delegate(XmlFeedbackType x, XmlFeedbackType y)
                {
                    if (x.ScanOrder != null && y.ScanOrder != null)
                    {
                        return x.ScanOrder.Value.CompareTo(y.ScanOrder.Value);
                    }
                    else if (x.ScanOrder != null)
                        return 1;
                    else if (y.ScanOrder != null)
                        return -1;
                    return 0;
                });
            return retList;
        }
    }

    class AX5yxxConnectedFeedback : ConnectedFeedback
    {
        public SoEData ScannedFeedbackParameter { get; set; }
    }
}
