/*
 * Abstract base for article order codes: a parameter block whose option values fill in a general
 * order code string, which subclasses render in ToString. GenerateOrderCode picks the concrete
 * subclass from the article's runtime type. The article is held only weakly, so ArticleModel may
 * later return null. A parameter counts as set when its integer value is non-zero, a rule that
 * ParameterIsSet, OrderCodeIsComplete and UnsetProperties share. SetConfigurationFromOrderCode
 * parses an order code back into parameter values; the base version accepts only codes without
 * options.
 */
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase.Models;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CalreTra.TcDriveBase.Models.OrderCode
{
    public abstract class OrderCode : ParameterBlock
    {        
        /// <summary>
        /// A weak reference, so the order code does not keep its article alive. It stays null when
        /// no article is passed to the constructor.
        /// </summary>
        private WeakReference<IArticleModel> articleModel;
        public new const string CableLengthName = "CableLength";
        public const string FeedbackOptionName = "FeedbackSystem";
        public const string ConnectorOptionName = "ConnectorOption";
        public const string ShaftOptionName = "ShaftDefinition";
        public const string BrakeOptionName = "BrakingOption";
        public string GeneralOrderCode { get; private set; }

        internal OrderCode(ParameterDefinition[] paramDef, string abstractOrderCode, IArticleModel articleMod = null)
            : base(paramDef)
        {
            this.GeneralOrderCode = abstractOrderCode;        
            if(articleMod != null)
                this.articleModel = new WeakReference<IArticleModel>(articleMod);
        }

        /// <summary>
        /// Null when no article was given or when the article has already been collected.
        /// </summary>
        public IArticleModel ArticleModel
        {
            get
            {
                IArticleModel mod = null;
                if (articleModel != null)
                {
                    articleModel.TryGetTarget(out mod);
                    return mod;
                }
                return mod;
            }
        }

        /// <summary>
        /// The type tests run top to bottom and the first match wins. Brake resistances and
        /// accessories get an EmptyOrderCode built from their general code. A null art matches no
        /// test and then fails with NullReferenceException when the exception message calls
        /// GetType.
        /// </summary>
        public static OrderCode GenerateOrderCode(IArticleModel art)
        {
            if (art is Models.CableModel)
                return CableOrderCode.CreateCableOrderCode(art as CableModel);
            if(art is Models.DriveModuleModel)
                return DriveOrderCode.CreateDriveOrderCode(art as DriveModuleModel);
            if (art is Models.GearboxModel)
                return new GearboxOrderCode(art as GearboxModel);
            if(art is Models.LinearActuatorAddDataModel)
                return new LinearActuatorOrderCode(art as LinearActuatorAddDataModel);
            if (art is Models.LinearPmsmAddDataModel)
                return new LinearPmsmOrderCode(art as LinearPmsmAddDataModel);
            if (art is Models.RotaryPmsmAddDataModel)
                return new RotaryPmsmOrderCode(art as RotaryPmsmAddDataModel);
            if (art is Models.RotaryPmsmDriveIncludedAddDataModel)
                return RotaryPmsmDriveIncludedOrderCode.CreateOrderCode(art as RotaryPmsmDriveIncludedAddDataModel);
            if (art is Models.RotaryStepperAddDataModel)
                return new RotaryStepperOrderCode(art as RotaryStepperAddDataModel);
            if (art is Models.BrakeResistanceModel || art is Models.AccessoryModel)
                return new EmptyOrderCode(art.GeneralOrderCode);
            throw new NotImplementedException("For Article " + art + 
                " of type " + art.GetType() + " no OrderCode class is defined");
        }

        /// <summary>
        /// Value 0 is the unset state, the same value that UnsetProperties writes. Subclasses may
        /// override this test.
        /// </summary>
        public virtual bool ParameterIsSet(int idx)
        {
            return GetIntParameter((uint)idx) != 0;
        }        

        public bool ParameterIsSet(string paramName)
        {
            return ParameterIsSet((int)GetIdOfParamName(paramName));
        }

        public abstract override string ToString();

        /// <summary>
        /// Stops calling ParameterIsSet after the first unset parameter. With zero parameters the
        /// result is true.
        /// </summary>
        public bool OrderCodeIsComplete()
        {
            bool complete = true;
            for(int idx = 0; idx < NrOfParameters; idx++)
            {
                complete = complete && ParameterIsSet(idx);
            }
            return complete;
        }

        public void UnsetProperties()
        {
            for (uint idx = 0; idx < NrOfParameters; idx++)
            {
                SetIntParameter(idx, 0);
            }
        }

        protected override string BaseTagName
        {
            get
            {
                return "OrderCode";
            }
        }
        
        /// <summary>
        /// Builds one entry per supported culture, keyed by LCID. A duplicate LCID in
        /// SupportedCultures would make Dictionary.Add throw ArgumentException.
        /// </summary>
        public ICultureExpression AdditionalDescription
        {
            get
            {
                Dictionary<int, string> tmpDict = new Dictionary<int, string>();
                foreach(var cult in CultureHelperBase.SupportedCultures)
                {
                    tmpDict.Add(cult.LCID, AdditionalDescriptionUnparsed(cult));
                }
                return new CultureExpression(tmpDict);
            }
        }

        protected abstract string AdditionalDescriptionUnparsed(CultureInfo cult = null);

        /// <summary>
        /// The base case accepts only a code with no parameters that equals GeneralOrderCode
        /// exactly. Everything else returns false and is left to overrides.
        /// </summary>
        public virtual bool SetConfigurationFromOrderCode(string orderCode)
        {
            if(NrOfParameters == 0 && orderCode == GeneralOrderCode)
            //Special case where is no unset property (a motor with locked brake should have no property)
                return true;
            return false;
        }

    }




}
