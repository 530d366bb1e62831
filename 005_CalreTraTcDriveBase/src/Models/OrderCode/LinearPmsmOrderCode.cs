using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using System.Text;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveBase.Models.OrderCode
{
    public class LinearPmsmOrderCode : OrderCode
    {
        /// <summary>
        /// Parameters for the "Feedback option" (wildcard).
        /// Currently there is only one fixed value possible: 0 = none
        /// </summary>
        private static readonly EnumParameterDefinition FeedbackOption;
        //necessary to reproduce wildcards in ordercode
        private static Dictionary2Way<string, char> FeedbackOptionChar;

        /// <summary>
        /// Parameters for the "Connector option" (wildcard).
        /// They contain the not defined option and the two values which are reachable with both known driver types
        /// </summary>
        private static readonly EnumParameterDefinition ConnectorOption;
        // necessary to reproduce the wildcard from the values in the order code
        private static Dictionary2Way<string, char> ConnectorOptionChar;

        /// <summary>
        /// The position of 'Feedback option' in the order code. Default is -1 for not...
        /// </summary>
        private int feedbackOptionIdx = -1;

        /// <summary>
        /// The position of 'Connector option' in the order code. Default is -1 for not...
        /// </summary>
        private int connectorOptionIdx = -1;

        internal LinearPmsmOrderCode(LinearPmsmAddDataModel mod)
            : base(CreateParameterDefinition(mod.GeneralOrderCode), mod.GeneralOrderCode, mod)
        {
            // NrOfParameters relies on the base handling the null definition returned when the
            // code has no 'x'.
            if (NrOfParameters > 0)
            {
                //remember index of wildcard 'x'
                string orderCode = mod.GeneralOrderCode;
                feedbackOptionIdx = orderCode.IndexOf('x');
                //next is the connector option
                connectorOptionIdx = orderCode.Substring(feedbackOptionIdx + 1).IndexOf('x') + feedbackOptionIdx + 1;
            }
        }

        private LinearPmsmOrderCode(LinearPmsmOrderCode orderCode) : this(orderCode.LinearMotArticleModel)
        {
        }

        /// <summary>
        /// An internal casted access to the current article model wich is stored in this base class
        /// </summary>
        internal LinearPmsmAddDataModel LinearMotArticleModel
        {
            get { return this.ArticleModel as LinearPmsmAddDataModel; }
        }

        static LinearPmsmOrderCode()
        {
            var feedbackValues = new Dictionary<string, string>()
            {
                //Currently option "None" is only supported version; corresponding ression for that:
                {"FeedbackNone", CultureHelperBasic.Inst.GetInvariantCulture("FeedbackNone")},
            };
            FeedbackOption = new EnumParameterDefinition(FeedbackOptionName,
                CultureHelperBasic.Inst.GetInvariantCulture(FeedbackOptionName), feedbackValues.Values.ToList(), "", "", null, feedbackValues);
            FeedbackOptionChar =
            new Dictionary2Way<string, char>()
            {
                //Currently option "None" is only supported version; corresponding ression for that:
                {feedbackValues["FeedbackNone"], '0'},
            };

            var connectorValues = new Dictionary<string, string>()
            {
                   {"NotDefined",    CultureHelperBasic.Inst.GetInvariantCulture("NotDefined")},
                   {"ConnectorOptionPigtailFlyingLeads", CultureHelperBasic.Inst.GetInvariantCulture("ConnectorOptionPigtailFlyingLeads")},
                   {"ConnectorOptionPigtailPlug",        CultureHelperBasic.Inst.GetInvariantCulture("ConnectorOptionPigtailPlug")},
            };
            ConnectorOption = new EnumParameterDefinition(ConnectorOptionName,
                CultureHelperBasic.Inst.GetInvariantCulture(ConnectorOptionName), connectorValues.Values.ToList(), "", "", null, connectorValues);
            ConnectorOptionChar =
            new Dictionary2Way<string, char>()
            {
                {connectorValues["NotDefined"], 'x'},
                {connectorValues["ConnectorOptionPigtailFlyingLeads"], '0'},
                {connectorValues["ConnectorOptionPigtailPlug"], '1'},
            };
        }

        private static ParameterDefinition[] CreateParameterDefinition(string orderCode)
        {
            //an order code may not have any parameters
            if (!orderCode.Contains('x'))
            {
                // Returns null here instead of an empty array as the other order codes do.
                return null;
            }

            //there are two parameters, to select the not currently defined variables
            return new ParameterDefinition[] { FeedbackOption, ConnectorOption };
        }

        /// <summary>
        /// Creating the general OrderCode()
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder(this.GeneralOrderCode);

            if (feedbackOptionIdx > 0)
            {
                // Always writes '0', the only feedback option, in place of the first wildcard.
                sb[feedbackOptionIdx] = FeedbackOptionChar[GetTextParameter(FeedbackOptionName)];
            }
            if (connectorOptionIdx > 0)
            {
                sb[connectorOptionIdx] = ConnectorOptionChar[GetTextParameter(ConnectorOptionName)];
            }

            return sb.ToString();
        }

        protected override string AdditionalDescriptionUnparsed(System.Globalization.CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            var sb = new StringBuilder();
            // Only the connector enters the description; the feedback has a single fixed value.
            if (connectorOptionIdx > 0 && GetIntParameter(ConnectorOptionName) != 0)
            {
                sb.Append(", ").Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(ConnectorOptionName), cult));
            }

            return sb.ToString();
        }

        protected override void checkParameter(uint idx)
        {
            //no OrderCode-members in this general case  
        }

        /// <summary>
        /// Index 0 is the feedback option, which has one value only, so it always counts as set.
        /// </summary>
        public override bool ParameterIsSet(Int32 idx)
        {
            //the first parameter (feedback) will not be shown in any representation 
            // hack : therefore, the readthrough is set to allways true for the first index
            if (idx == 0)
            {
                return true;
            }
            return base.ParameterIsSet(idx);
        }
    }
}
