/*
 * Builds a three-level tree of feedback devices for display. A vendor node groups its feedback
 * list by GroupType into group nodes sorted by that key, and each group node adds one leaf per
 * feedback. Every node fills its children from its constructor, so the whole tree exists as soon
 * as the vendor node is created. Each leaf's label starts with the order code. When the feedback
 * pool knows that order code and the model has position data, the leaf also adds model details to
 * the label and the interface names to Info.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveCommon.Systems;
using static Privalix.TcDriveCommon.Systems.ParameterDefinition;
using Privalix.TcDriveCommon.Unit;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Models;
using CalreTra.TcDriveBase;
using Privalix.TcDriveUICommon.ViewModels;


namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class FeedbackVendorGroupViewModel : TreeViewItemViewModel
    {
        private List<FeedbackType> feedbacks;
        public FeedbackVendorGroupViewModel(string name, List<FeedbackType> feedbacks)
            : base(null, false)
        {
            this.Text = name;
            this.feedbacks = feedbacks;
            // The list must be stored before this call, since LoadChildren reads it.
            this.LoadChildren();
        }

        /// <summary>
        /// Groups are ordered by their string key with the default comparer; inside each group,
        /// feedbacks keep their input order.
        /// </summary>
        protected override void LoadChildren()
        {
            foreach (var newGroup in feedbacks.GroupBy(f => f.GroupType).OrderBy(newGroup => newGroup.Key))
            {
                Children.Add(new FeedbackGroupViewModel(this, newGroup.Key, newGroup.ToList()));
            }
        }
    }

    public class FeedbackGroupViewModel : TreeViewItemViewModel
    {
        private List<FeedbackType> feedbacks;
        public FeedbackGroupViewModel(TreeViewItemViewModel parent, string name, List<FeedbackType> feedbacks)
            : base(parent, false)
        {
            this.Text = name;
            this.feedbacks = feedbacks;
            this.LoadChildren();
        }
        protected override void LoadChildren()
        {
            foreach (var newFeedback in feedbacks)
            {
                Children.Add(new FeedbackTreeViewModel(this, newFeedback));
            }
        }
    }

    public class FeedbackTreeViewModel : TreeViewItemViewModel
    {
        private CultureInfo curCulture = CultureInfo.InvariantCulture;
        private FeedbackType feedback;
        public FeedbackType Feedback {
            get {
                return feedback;
            }
        }

        public FeedbackTreeViewModel(TreeViewItemViewModel parent, FeedbackType feedback)
            : base(parent, false)
        {
            this.feedback = feedback;
            SetName();
        }
        /// <summary>
        /// Leaves Text and Info unset when feedback is null. Info is assigned only when a pool
        /// model is found with absolute or relative position data; otherwise the label is the bare
        /// order code.
        /// </summary>
        private void SetName() {
            if (feedback != null) {
                StringBuilder sb = new StringBuilder();
                sb.Append(feedback.OrderCode);
                FeedbackModel model = FeedbackPoolExtra.Instance.LookupFromOrderCode(feedback.OrderCode);
                if (model != null) {
                    if (model.AbsolutePositionData != null || model.RelativePositionData != null) {
                        // Model info is formatted with the invariant culture held in curCulture
                        // and is appended in parentheses only when non-empty.
                        string str = DMUtil.GetFeedbackModelInfo(model, curCulture);
                        if (!string.IsNullOrEmpty(str)) {
                            sb.AppendFormat(" ({0})", str);
                        }
                        StringBuilder info = new StringBuilder();
                        string strAbs = DMUtil.GetXmlEnumName<AbsolutePositionInterfaceType>(model.AbsolutePositionInterface);
                        // An interface equal to its enum default is left out. With both interfaces
                        // set, Info holds the absolute part, then "; ", then the relative part.
                        if (model.AbsolutePositionInterface != default(AbsolutePositionInterfaceType)) {
                            info.Append(TcDriveManagerUI.Culture.Strings.Absolute_interface + ": " + strAbs);
                        }
                        string strRel = DMUtil.GetXmlEnumName<RelativePositionInterfaceType>(model.RelativePositionInterface);
                        if (model.RelativePositionInterface != default(RelativePositionInterfaceType)) {
                            if (info.Length != 0) {
                                info.Append("; ");
                            }
                            info.Append(TcDriveManagerUI.Culture.Strings.Relative_interface + ": " + strRel);
                        }
                        this.Info = info.ToString();
                    }
                }
                Text = sb.ToString();
            }
        }
    }
}
