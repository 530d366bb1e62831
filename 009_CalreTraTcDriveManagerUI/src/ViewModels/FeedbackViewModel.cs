/*
 * Turns one feedback description into display data: a short Summary, a longer Info text, a rotary
 * or linear flag and a flat list of technical data items. The constructor runs FillTechnicalData
 * once, so these values match the object as it was at construction. Parameter names are split at
 * underscores into a tree, and AddTechnicalData walks that tree to fill TechnicalDatas.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using TcDriveManagerLib;
    using TcDriveBase.Models;
    using TcDriveBase;

    public class FeedbackViewModel : TechnicalDataViewModel
    {
        #region Construction
        public FeedbackViewModel(DMFeedbackType dmFeedback)
        {
            this.dmFeedback = dmFeedback;
            FillTechnicalData();
        }
        #endregion

        #region DataMember
        DMFeedbackType dmFeedback;
        /// <summary>
        /// Starts as rotary. FillTechnicalData may overwrite it from the simulation database type
        /// or the database model kind, and then from the Kind parameter, which is applied last and
        /// so takes precedence.
        /// </summary>
        bool isRotary = true;
        #endregion

        #region Propeties
        public DMFeedbackType DMFeedback { get { return dmFeedback; } }
        public bool IsRotary { get { return isRotary; } }
        
        public String Summary { get; private set; }
        #endregion

        #region Methods
        protected override void FillTechnicalData()
        {
            // A null feedback leaves Summary, Info and TechnicalDatas as they were.
            if (dmFeedback == null)
                return;
            
            if(dmFeedback.IsSimulation)
            {
                // A simulated feedback with no database type counts as rotary. Info is not set on
                // this path.
                isRotary = dmFeedback.DatabaseType != null ? dmFeedback.DatabaseType.IsRotary : true;
                Summary = isRotary ? TcDriveManagerUI.Culture.Strings.Simulation + "; " + TcDriveManagerUI.Culture.Strings.Rotary_1 : 
                    TcDriveManagerUI.Culture.Strings.Simulation + "; " + TcDriveManagerUI.Culture.Strings.Linear_Upercase;
            }
            else
            {
                // With no parameters or no database model, Summary and Info keep their previous
                // values, but the tree below is still rebuilt.
                if (dmFeedback.DatabaseParameters != null && dmFeedback.DatabaseParameters.Count > 0)
                {
                    FeedbackModel databaseType = dmFeedback.FeedbackDatabaseModel;
                    if (databaseType != null)
                    {
                        // In Info, every segment is followed by "; ", so the text keeps a trailing
                        // separator when the model info is empty. Interfaces equal to
                        // Item0Nointerface are skipped.
                        StringBuilder sb = new StringBuilder();
                        string sAbsolutePosInterface = DMUtil.GetXmlEnumName(databaseType.AbsolutePositionInterface);
                        if (databaseType.AbsolutePositionInterface != TcDriveBase.AbsolutePositionInterfaceType.Item0Nointerface)
                            sb.Append(sAbsolutePosInterface + "; ");
                        string sRelativePosInterface = DMUtil.GetXmlEnumName(databaseType.RelativePositionInterface);
                        if (databaseType.RelativePositionInterface != TcDriveBase.RelativePositionInterfaceType.Item0Nointerface)
                            sb.Append(sRelativePosInterface + "; ");
                        sb.Append(databaseType.GeneralOrderCode + "; ");
                        isRotary = databaseType.Kind == TcDriveBase.KindType.Item0Rotatory;
                        string sLinearRotary = isRotary ?
                            TcDriveManagerUI.Culture.Strings.Rotary_1 : TcDriveManagerUI.Culture.Strings.Linear_Upercase;
                        sb.Append(sLinearRotary + "; ");
                        if (dmFeedback.IsSafety)
                            sb.Append(TcDriveManagerUI.Culture.Strings.Safety + "; ");
                        string sFbModelInfo = DMUtil.GetFeedbackModelInfo(databaseType, currentCulture);
                        if (!String.IsNullOrEmpty(sFbModelInfo))
                            sb.Append(sFbModelInfo);

                        Info = sb.ToString();

                        // Summary drops the order code, uses the short labels Resolver and OCT for
                        // those two absolute interfaces, and puts separators only between
                        // segments. For example, a resolver with no relative interface, rotary, no
                        // safety and empty model info gives "Resolver; " plus the rotary text.
                        sb.Clear();
                        if (databaseType.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item8Resolver)
                            sb.Append("Resolver; ");
                        else if (databaseType.AbsolutePositionInterface == AbsolutePositionInterfaceType.Item30Privalixinternal)
                            sb.Append("OCT; ");
                        else if (databaseType.AbsolutePositionInterface != AbsolutePositionInterfaceType.Item0Nointerface)
                            sb.Append(DMUtil.GetXmlEnumName(databaseType.AbsolutePositionInterface) + "; ");
                        if (databaseType.RelativePositionInterface != RelativePositionInterfaceType.Item0Nointerface)
                            sb.Append(sRelativePosInterface + "; ");
                        sb.Append(sLinearRotary);

                        if (dmFeedback.IsSafety)
                            sb.Append("; " + TcDriveManagerUI.Culture.Strings.Safety);
                        if (!String.IsNullOrEmpty(sFbModelInfo))
                            sb.Append("; " + sFbModelInfo);

                        Summary = sb.ToString();
                    }
                }
            }

            List<FeedbackDataTree> fbTreeList = new List<FeedbackDataTree>();
            if (dmFeedback.DatabaseParameters != null)
            {
                // The Kind value is parsed as an integer in the current culture, and 0 means
                // rotary. A value that is not an integer makes int.Parse throw.
                FeedbackParameterType feedbackSoftwareSet = dmFeedback.DatabaseParameters.FirstOrDefault(p => p.Name == FeedbackDataNameType.Kind);
                if (feedbackSoftwareSet != null)
                {
                    isRotary = int.Parse(feedbackSoftwareSet.Data.Value, currentCulture) == 0;
                }

                foreach (FeedbackParameterType fbPara in dmFeedback.DatabaseParameters)
                {
                    // Segment names[i] becomes a node at depth i. For example, A_B and A_C give
                    // one node A at depth 0 with children B and C at depth 1.
                    string[] names = fbPara.Name.ToString().Split('_');
                    List<FeedbackDataTree> fbTree = fbTreeList;
                    if (names != null)
                    {
                        for (int i = 0; i < names.Length; i++)
                        {
                            string name = names[i];
                            // The lookup searches only the current level, so equal segments under
                            // different parents stay separate nodes.
                            FeedbackDataTree node = fbTree.FirstOrDefault(f => f.name == name);
                            if (node == null)
                            {
                                node = new FeedbackDataTree() { name = name, ndepth = i };
                                fbTree.Add(node);
                            }

                            // Only the last segment stores the parameter. Pure prefix nodes keep a
                            // null tag, and a repeated full name ends up holding the later
                            // parameter.
                            if (i == names.Length - 1)
                            {
                                node.tag = fbPara;
                            }
                            fbTree = node.Items;
                        }
                    }
                }
            }

            TechnicalDatas.Clear();
            foreach (var fbtree in fbTreeList)
            {
                AddTechnicalData(fbtree);
            }
        }

        /// <summary>
        /// Adds each node before its children (depth-first pre-order), so a parent's item always
        /// comes before the items of its descendants.
        /// </summary>
        private void AddTechnicalData(FeedbackDataTree fbtree)
        {
            TechnicalDatas.Add(new TechnicalFeedbackDataItemViewModel(fbtree));
            if (fbtree.Items.Count > 0)
            {
                foreach (FeedbackDataTree f in fbtree.Items)
                {
                    AddTechnicalData(f);
                }
            }
        }
        #endregion
    }
}
