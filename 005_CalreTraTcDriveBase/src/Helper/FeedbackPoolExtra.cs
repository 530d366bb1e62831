/*
 * Turns feedback data sheets into feedback models, each built from one feedback entry together
 * with the sheet's parameter sets, and finds the sheet that lists a given order code.
 */
using CalreTra.TcDriveBase.Models;
using System.Collections.Generic;
using System.Linq;

namespace CalreTra.TcDriveBase.Helper
{
    /// <summary>
    /// Helper / Extra class for <see cref="FeedbacksPool"/>.
    /// </summary>
    public class FeedbackPoolExtra : PoolExtra<FeedbackPoolExtra, FeedbackModel, FeedbacksDataSheet, FeedbacksPool, FeedbackParameterType>
    {
        /// <summary>
        /// Parsed <see cref="FeedbackModel"/> for each drive module in <see cref="FeedbacksDataSheet"/> 
        /// </summary>
        protected override List<FeedbackModel> GetModels(FeedbacksDataSheet ds)
        {
            List<FeedbackModel> list = new List<FeedbackModel>();
            // A null sheet gives an empty list; entries whose model comes back null are skipped.
            if (ds != null)
            {
                foreach (var fb in ds.Feedbacks)
                {
                    FeedbackModel model = FeedbackModel.CreateFeedback(fb, ds.Parametersets);
                    if (model != null)
                    {
                        list.Add(model);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// <see cref="FeedbacksPool"/>
        /// </summary>
        protected override FeedbacksPool BasePool { get => FeedbacksPool.Instance; }


        public FeedbacksDataSheet LookupFeedbackDataSheet(string orderCode)
        {
            // Returns the first sheet holding a feedback whose order code matches exactly, or null
            // when none does.
            return FeedbacksPool.Instance.DataSheetList.Where(ds => ds.Feedbacks.FirstOrDefault(m => m.OrderCode == orderCode) != null).FirstOrDefault();
        }
    }
}
