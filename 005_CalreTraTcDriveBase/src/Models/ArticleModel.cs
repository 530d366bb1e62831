using Privalix.TcDriveCommon.Culture;
using CalreTra.TcDriveBase.Util;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// Base of the article models built from the data sheets of the pools: the order code, texts,
    /// release state and the ids of the additional files (picture, drawing, documentation) that
    /// every article of the catalogue has. The articles made from a model share it.
    /// </summary>
    public abstract class ArticleModel : IArticleModel
    {
        protected ArticleModel()
        {
            ArticleDescription = new CultureExpression();
            ArticleNote = new CultureExpression();
        }

        public string GeneralOrderCode { get; protected set; }

        /// <summary>The order code that tells this model from others with the same general order code.</summary>
        public virtual string UniqueOrderCode
        {
            get { return GeneralOrderCode; }
        }

        public virtual ICultureExpression ArticleDescription { get; protected set; }

        public ICultureExpression ArticleNote { get; protected set; }

        public abstract ArticleTypeEnum ArticleType { get; }

        public ReleaseEnumType ReleaseState { get; protected set; }

        public abstract bool IsFromAppDataFolderImported { get; }

        /// <summary>Id of the picture (PNG) among the additional files.</summary>
        public string PictureID { get; protected set; }

        /// <summary>Id of the technical drawing (XAML) among the additional files.</summary>
        public virtual string DrawingID { get; protected set; }

        /// <summary>Link to the STEP model.</summary>
        public string StepModelLink { get; protected set; }

        /// <summary>Id of the STEP model (or the ZIP holding it) among the additional files.</summary>
        public string StepModelID { get; protected set; }

        /// <summary>The documentation (PDF) per language.</summary>
        public DocumentationStorage Documentation { get; protected set; }

        public abstract IArticle CreateArticle();

        public override string ToString()
        {
            return UniqueOrderCode;
        }
    }
}
