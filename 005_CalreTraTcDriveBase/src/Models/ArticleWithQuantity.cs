using System.Globalization;
using System.Windows.Media;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// An article counted a number of times (cables by the metre, accessories by the piece); all
    /// that it tells of the article comes from the article itself.
    /// </summary>
    public class ArticleWithQuantity<T> : IArticleWithQuantity where T : IArticle
    {
        /// <param name="quantity">The count; a negative one throws an <see cref="System.OverflowException"/>.</param>
        public ArticleWithQuantity(T article, int quantity)
        {
            Article = article;
            // The Quantity setter takes any uint; only this constructor checks the sign.
            Quantity = checked((uint)quantity);
        }

        public T Article { get; }

        public IArticle GeneralArticle
        {
            // Article.WriteXml writes this inner article, not the wrapper, as the child element.
            get { return Article; }
        }

        public uint Quantity { get; set; }

        public override string ToString()
        {
            // For a quantity of 3 the text is "3 x " followed by the article's ToString, which for
            // an Article is its order code.
            return Quantity.ToString(CultureInfo.InvariantCulture) + " x " + Article;
        }

        #region IArticle of the counted article
        /// <summary>
        /// Each member forwards to the counted article, so the quantity changes none of them.
        /// </summary>
        public OrderCode.OrderCode OrderCodeConfiguration => Article.OrderCodeConfiguration;
        public string OrderCode => Article.OrderCode;
        public string GeneralOrderCode => Article.GeneralOrderCode;
        public ArticleTypeEnum ArticleType => Article.ArticleType;
        public IArticleModel GeneralModel => Article.GeneralModel;
        public ICultureExpression ArticleDescription => Article.ArticleDescription;
        public ICultureExpression ArticleNote => Article.ArticleNote;
        public ReleaseEnumType ReleaseState => Article.ReleaseState;
        public bool IsFromAppDataFolderImported => Article.IsFromAppDataFolderImported;
        public ParameterCollection GetNominalData(CultureInfo cult = null) => Article.GetNominalData(cult);
        /// <summary>
        /// The copy wraps the same Article with the current quantity. A quantity above int.MaxValue
        /// cannot pass through int, and the copy then throws OverflowException.
        /// </summary>
        public IArticleWithQuantity CreateIArticleWithQuantity() => new ArticleWithQuantity<T>(Article, (int)Quantity);
        public bool HasPicture => Article.HasPicture;
        public ImageSource GetPicture(PictureFileType type = PictureFileType.Png) => Article.GetPicture(type);
        public ImageSource GetTechnicalDrawing() => Article.GetTechnicalDrawing();
        public string GetDrawingNote(CultureInfo cult = null) => Article.GetDrawingNote(cult);
        public bool HasDocumentation => Article.HasDocumentation;
        public string StoreDocumentation(string filename, CultureInfo cult = null) => Article.StoreDocumentation(filename, cult);
        public string StoreDocumentationToDir(string dir, CultureInfo cult = null) => Article.StoreDocumentationToDir(dir, cult);
        public string GetDocumentationHyperlink(CultureInfo cult) => Article.GetDocumentationHyperlink(cult);
        public string StoreStepfile(string filename) => Article.StoreStepfile(filename);
        public string StoreStepfileToDir(string dir) => Article.StoreStepfileToDir(dir);
        public bool HasStepfile => Article.HasStepfile;
        public string GetStepfileHyperlink() => Article.GetStepfileHyperlink();
        public bool HasEcadMacro => Article.HasEcadMacro;
        public string GetEcadMacroHyperlink() => Article.GetEcadMacroHyperlink();
        #endregion
    }
}
