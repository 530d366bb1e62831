using System.Collections.Generic;
using CalreTra.TcDriveBase;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// A node of the technical data of a feedback: one segment of a parameter name split at '_', the
    /// parameter that ends there (if any) and the nodes below it.
    /// </summary>
    public class FeedbackDataTree
    {
        public string name;
        public int ndepth;
        public FeedbackParameterType tag;
        public List<FeedbackDataTree> Items { get; } = new List<FeedbackDataTree>();
    }
}
