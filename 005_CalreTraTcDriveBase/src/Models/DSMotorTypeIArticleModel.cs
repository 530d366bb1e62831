/*
 * Abstract base for motor data-sheet types that also act as article models. It answers the article
 * contract with fixed values: the article type is motor, the model is never imported, and the
 * order code serves as both the general and the unique code. Instances are ordered by vendor name,
 * then by order code. Subclasses may override the description and note, and set the release state.
 */
using System;

using Privalix.TcDriveCommon.Culture;

namespace CalreTra.TcDriveBase.Models
{
    public abstract class DSMotorTypeIArticleModel : DSMotorType, IArticleModel, IComparable, IComparable<DSMotorTypeIArticleModel>
    {
        protected DSMotorTypeIArticleModel()
            : base()
        {}

        protected const double CopperResistanceTempCoeff = 0.00393;

        #region IArticleModel
        // ==================================================
        public virtual ICultureExpression ArticleDescription
        {
            // Builds a new CultureExpression on every read; subclasses may override this to supply
            // real text.
            get { return new CultureExpression(); }
        }

        public virtual ICultureExpression ArticleNote
        {
            get { return new CultureExpression(); }
        }

        public ArticleTypeEnum ArticleType
        {
            get { return ArticleTypeEnum.Motor; }
        }

        public string GeneralOrderCode
        {
            get { return this.OrderCode; }
        }

        public ReleaseEnumType ReleaseState
        {
            get;
            protected set;
        }

        public bool IsFromAppDataFolderImported
        {
            get { return false; }
        }

        public string UniqueOrderCode
        {
            get { return this.GeneralOrderCode; }
        }


        public IArticle CreateArticle()
        {
            // Always throws, so callers must not ask this model for an article object.
            throw new NotSupportedException("There is no Article class defined for DSMotorTypeIArtlcieModel objects");
        }
        #endregion IArticleModel

        #region IComparable
        // ==================================================
        public int CompareTo(DSMotorTypeIArticleModel cmp)
        {
            // A null comparand sorts before this instance.
            if (cmp == null)
            {
                return 1;
            }

            // Vendor name decides first and order code breaks ties, so two entries from the same
            // vendor with codes A1 and A2 are ordered by those codes.
            int result = this.VendorName.CompareTo(cmp.VendorName);
            if (result != 0)
            {
                return result;
            }
            return this.GeneralOrderCode.CompareTo(cmp.GeneralOrderCode);
        }

        public int CompareTo(object obj)
        {
            // A null argument passes through to the typed overload, which returns 1; any other
            // non-matching type throws.
            if (obj != null && !(obj is DSMotorTypeIArticleModel))
            {
                throw new ArgumentException("Object must be of type DSMotorTypeIArticleModel");
            }
            return this.CompareTo(obj as DSMotorTypeIArticleModel);
        }
        #endregion IComparable
    }
}
