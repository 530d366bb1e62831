/*
 * Wraps an AccessoryModel as an orderable article. The model comes from one of three places: a
 * constructor argument, a lookup in the accessory pool by order code, or XML read through
 * createArticleFromXml. Sorting is handed to the model's own comparison.
 */
using System;
using System.Xml;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase.Helper;

namespace CalreTra.TcDriveBase.Models
{
    public class Accessory : Article<AccessoryModel>, IComparable, IComparable<Accessory>
    {
        private Accessory()
        {
        }
        public Accessory(AccessoryModel model)
            : base(model, false)
        {
        }

        /// <summary>
        /// Only the general order code is used for the pool lookup; the unique order code argument
        /// plays no part here.
        /// </summary>
        protected override AccessoryModel GetDataModelFromOrderCode(String ordercode, string uniqueOrderCode)
        {
            return AccessoriesPoolExtra.Instance.LookupFromOrderCode(ordercode);
        }

        public override IArticleWithQuantity CreateIArticleWithQuantity()
        {
            return new ArticleWithQuantity<Accessory>(this, 1);
        }

        public AccessoryTypeEnum DriveAccessoryType
        {
            get
            {
                return Model.AccType;
            }
        }

        protected override DSType DataSheetType { get { return DSType.Accessories; } }

        public static Accessory createArticleFromXml(System.Xml.XmlReader reader)
        {
            // The private constructor sets nothing, so all state of this instance comes from
            // ReadXml.
            Accessory a = new Accessory();
            a.ReadXml(reader);
            return a;
        }
        #region IComparable<Accessory> Members
        public int CompareTo(Accessory cmp)
        {
            return Model.CompareTo(cmp.Model);
        }

        #endregion
        #region IComparable Members

        public int CompareTo(object obj)
        {
            // A null argument is not rejected here but passed on as a null Accessory; any other
            // type that is not an Accessory throws.
            if (null != obj && !(obj is Accessory))
            {
                throw new ArgumentException("Object must be of type Accessory");
            }
            return CompareTo(obj as Accessory);
        }

        #endregion
    }
}
