using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase.Helper;
using CalreTra.TcDriveBase.Util;

namespace CalreTra.TcDriveBase.Models
{
    /// <summary>
    /// An article of the catalogue: a model of a pool together with its order code configuration
    /// and, where the article has them, its child articles (accessories, cables, brake resistors).
    /// In an engineering file an article is stored by its order codes; reading looks the model up
    /// in its pool again.
    /// </summary>
    public abstract class Article<TModel> : IArticle, IArticleXmlReader, IXmlSerializable
        where TModel : ArticleModel
    {
        /// <summary>
        /// These names are the element and attribute names of engineering files; renaming one
        /// leaves files that were already written unreadable.
        /// </summary>
        private const string OrderCodeAttribute = "OrderCode";
        private const string GeneralOrderCodeAttribute = "GeneralOrderCode";
        private const string UniqueOrderCodeAttribute = "UniqueOrderCode";
        private const string QuantityAttribute = "Qty";
        private const string ConfigurationElement = "OrderCodeConfiguration";
        private const string ParameterElement = "Parameter";
        private const string IndexAttribute = "Index";

        /// <summary>
        /// SetModel generates this from the model, and it is null while there is no model. Every
        /// change of model replaces it, dropping any parameters set before.
        /// </summary>
        private OrderCode.OrderCode orderCodeConfiguration;

        protected Article() : this(false)
        {
        }

        /// <param name="hasChildArticles">Whether the article carries child articles.</param>
        protected Article(bool hasChildArticles)
        {
            HasChildArticles = hasChildArticles;
            // The list exists even when HasChildArticles is false, so ChildArticles is never null.
            ChildArticles = new List<IArticle>();
        }

        protected Article(TModel model, bool hasChildArticles = false) : this(hasChildArticles)
        {
            SetModel(model);
        }

        public TModel Model { get; private set; }

        public bool HasChildArticles { get; }

        public List<IArticle> ChildArticles { get; }

        private void SetModel(TModel model)
        {
            Model = model;
            orderCodeConfiguration = model != null ? Models.OrderCode.OrderCode.GenerateOrderCode(model) : null;
        }

        /// <summary>The model of the given order codes in the article's pool, or null if it has none.</summary>
        protected abstract TModel GetDataModelFromOrderCode(string ordercode, string uniqueOrderCode);

        /// <summary>
        /// The motor model of the given order codes among the motor addenda: the one with the unique
        /// order code, else the first with the general order code.
        /// </summary>
        protected static T GetMotorDataModelFromOrderCode<T>(string ordercode, string uniqueOrderCode) where T : MotorAddDataModel
        {
            var models = MotorAddendaPoolExtra.Instance.LookupAllFromOrderCode(ordercode).OfType<T>().ToList();
            // Without a match on the unique order code, the first model with the general order
            // code is taken; the result is null when the pool holds no model of type T.
            return models.FirstOrDefault(m => m.UniqueOrderCode == uniqueOrderCode) ?? models.FirstOrDefault();
        }

        protected abstract DSType DataSheetType { get; }

        public abstract IArticleWithQuantity CreateIArticleWithQuantity();

        #region child articles
        protected IReadOnlyList<T> GetChildArticles<T>() where T : IArticle
        {
            // A child wrapped in ArticleWithQuantity is not a T and is not returned.
            return ChildArticles.OfType<T>().ToList();
        }

        protected T GetSingleChildArticle<T>() where T : class, IArticle
        {
            return ChildArticles.OfType<T>().FirstOrDefault();
        }

        /// <summary>Replaces the child articles of type T with the given one; null removes them.</summary>
        protected void SetSingleChildArticle<T>(T value) where T : class, IArticle
        {
            // Only direct instances are removed: an ArticleWithQuantity wrapping a T is not a T
            // and stays in the list.
            ChildArticles.RemoveAll(a => a is T);
            if (value != null)
            {
                ChildArticles.Add(value);
            }
        }
        #endregion

        #region IArticle
        public OrderCode.OrderCode OrderCodeConfiguration
        {
            get { return orderCodeConfiguration; }
        }

        /// <summary>The full order code of the configuration; the general one while none is configured.</summary>
        public string OrderCode
        {
            // This is also null when there is no model.
            get { return orderCodeConfiguration?.ToString() ?? GeneralOrderCode; }
        }

        public string GeneralOrderCode
        {
            get { return Model?.GeneralOrderCode; }
        }

        public ArticleTypeEnum ArticleType
        {
            get { return Model.ArticleType; }
        }

        public IArticleModel GeneralModel
        {
            get { return Model; }
        }

        public Privalix.TcDriveCommon.Culture.ICultureExpression ArticleDescription
        {
            get { return Model.ArticleDescription; }
        }

        public Privalix.TcDriveCommon.Culture.ICultureExpression ArticleNote
        {
            get { return Model.ArticleNote; }
        }

        public ReleaseEnumType ReleaseState
        {
            get { return Model.ReleaseState; }
        }

        public bool IsFromAppDataFolderImported
        {
            get { return Model.IsFromAppDataFolderImported; }
        }

        /// <summary>The rated data of the article; an article without any has an empty collection.</summary>
        public virtual ParameterCollection GetNominalData(CultureInfo cult = null)
        {
            return new ParameterCollection();
        }

        public virtual bool HasPicture
        {
            get { return !string.IsNullOrEmpty(Model.PictureID); }
        }

        public virtual ImageSource GetPicture(PictureFileType type = PictureFileType.Png)
        {
            return AddFileUtil.GetPicture(AddFilePool.Instance.GetPngFile(Model.PictureID, DataSheetType), type);
        }

        public virtual ImageSource GetTechnicalDrawing()
        {
            return AddFileUtil.GetXamlPicture(AddFilePool.Instance.GetXamlFile(Model.DrawingID, DataSheetType));
        }

        /// <summary>The note printed with the drawing; none unless the article has one.</summary>
        public virtual string GetDrawingNote(CultureInfo cult = null)
        {
            return null;
        }

        public bool HasDocumentation
        {
            get { return Model.Documentation != null && Model.Documentation.HasItems; }
        }

        public string StoreDocumentation(string filename, CultureInfo cult = null)
        {
            return HasDocumentation ? Model.Documentation.StoreFile(filename, DataSheetType, cult) : null;
        }

        public string StoreDocumentationToDir(string dir, CultureInfo cult = null)
        {
            return HasDocumentation ? Model.Documentation.StoreFileToDirectory(dir, DataSheetType, cult) : null;
        }

        public string GetDocumentationHyperlink(CultureInfo cult)
        {
            return HasDocumentation ? Model.Documentation.GetLink(cult) : null;
        }

        public virtual bool HasStepfile
        {
            get { return !string.IsNullOrEmpty(Model.StepModelID); }
        }

        /// <summary>The STEP file (or the ZIP holding it) among the additional files.</summary>
        public virtual AddFilePool.AddFileSet GetStepfile()
        {
            return AddFilePool.Instance.GetStepFile(Model.StepModelID, DataSheetType) ?? AddFilePool.Instance.GetZipFile(Model.StepModelID, DataSheetType);
        }

        public virtual string GetStepfileHyperlink()
        {
            return Model.StepModelLink;
        }

        /// <summary>Stores the STEP file under the given name; null if the article has none.</summary>
        public string StoreStepfile(string filename)
        {
            // HasStepfile is checked first, so no lookup is made with an empty model ID.
            var set = HasStepfile ? GetStepfile() : null;
            if (set == null || !set.DataAvailable)
            {
                return null;
            }
            // GetFullPath resolves a relative name against the current directory before it is
            // split into folder and file name.
            return set.StoreFile(Path.GetDirectoryName(Path.GetFullPath(filename)), Path.GetFileName(filename));
        }

        /// <summary>Stores the STEP file in the folder under its title; null if the article has none.</summary>
        public string StoreStepfileToDir(string dir)
        {
            var set = HasStepfile ? GetStepfile() : null;
            if (set == null || !set.DataAvailable)
            {
                return null;
            }
            return set.StoreFile(dir);
        }

        public virtual bool HasEcadMacro
        {
            get { return false; }
        }

        public virtual string GetEcadMacroHyperlink()
        {
            return null;
        }
        #endregion

        public override string ToString()
        {
            return OrderCode;
        }

        #region IArticleXmlReader
        public bool ModelIsInitialized
        {
            get { return Model != null; }
        }

        public string ReadOrderCode { get; private set; }

        /// <summary>Reads the child articles stored in the element; each keeps its quantity.</summary>
        public void ReadChildElements(XmlReader reader)
        {
            // Child elements come before the configuration element. The loop also ends at the
            // article's end tag, since MoveToContent then returns EndElement.
            while (reader.MoveToContent() == XmlNodeType.Element && reader.Name != ConfigurationElement)
            {
                // The quantity is read first because creating the child moves the reader past its
                // element.
                string qty = reader.GetAttribute(QuantityAttribute);
                IArticle child = CreateChildArticleFromXml(reader);
                // An unknown element yields null, so its quantity is dropped with it.
                if (child != null && qty != null)
                {
                    // The child's runtime type chooses the generic wrapper, which a static type
                    // argument could not do. A non-numeric Qty throws FormatException; a negative
                    // one reaches the constructor's OverflowException wrapped in a
                    // TargetInvocationException.
                    child = (IArticle)Activator.CreateInstance(typeof(ArticleWithQuantity<>).MakeGenericType(child.GetType()), child, int.Parse(qty, CultureInfo.InvariantCulture));
                }
                if (child != null)
                {
                    ChildArticles.Add(child);
                }
            }
        }

        private static IArticle CreateChildArticleFromXml(XmlReader reader)
        {
            // Element names are the class names that WriteXml writes. Renaming one of these
            // classes breaks stored files, and a child of any other class is skipped on reading.
            switch (reader.Name)
            {
                case nameof(Accessory): return Accessory.createArticleFromXml(reader);
                case nameof(BrakeResistance): return BrakeResistance.createArticleFromXml(reader);
                case nameof(Cable): return Cable.createArticleFromXml(reader);
                case nameof(DriveModule): return DriveModule.createArticleFromXml(reader);
                case nameof(Gearbox): return Gearbox.createArticleFromXml(reader);
                default:
                    // Skipping the unknown element is what lets the caller's loop advance.
                    reader.Skip();
                    return null;
            }
        }

        /// <summary>Looks the model up and reads the parameters of its order code configuration.</summary>
        public void ReadOrderCodeConfig(XmlReader reader, string orderCode, string uniqueOrderCode)
        {
            // A model given to the constructor is kept; only an article read without one looks it
            // up here.
            if (Model == null)
            {
                SetModel(GetDataModelFromOrderCode(orderCode, uniqueOrderCode));
            }
            // With no configuration (no model found, or none generated), the parameters cannot be
            // applied, so the whole element is consumed unread.
            if (orderCodeConfiguration == null || reader.IsEmptyElement)
            {
                reader.Skip();
                return;
            }
            reader.ReadStartElement(ConfigurationElement);
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                // Every element inside the configuration counts as a parameter, whatever its name.
                // A missing Index attribute throws ArgumentNullException.
                uint idx = uint.Parse(reader.GetAttribute(IndexAttribute), CultureInfo.InvariantCulture);
                // ReadElementContentAsString moves past the element, so the loop advances.
                orderCodeConfiguration.SetTextParameter(idx, reader.ReadElementContentAsString(), CultureInfo.InvariantCulture);
            }
            reader.ReadEndElement();
        }

        /// <summary>Looks the model up if no configuration was read; its configuration then follows the full order code.</summary>
        public void FinalizeReadArticle(string orderCode, string uniqueOrderCode)
        {
            // If ReadOrderCodeConfig already set the model, nothing happens here, so parameters
            // read from the file are not overwritten from the order code string.
            if (Model == null)
            {
                SetModel(GetDataModelFromOrderCode(orderCode, uniqueOrderCode));
                if (orderCodeConfiguration != null && ReadOrderCode != null)
                {
                    orderCodeConfiguration.SetConfigurationFromOrderCode(ReadOrderCode);
                }
            }
        }
        #endregion

        #region IXmlSerializable
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            // This is the full order code, kept for FinalizeReadArticle.
            ReadOrderCode = reader.GetAttribute(OrderCodeAttribute);
            // Files without a general order code fall back to the full one for the model lookup.
            string general = reader.GetAttribute(GeneralOrderCodeAttribute) ?? ReadOrderCode;
            string unique = reader.GetAttribute(UniqueOrderCodeAttribute);
            // An empty element has no children or configuration; Read consumes it so the reader
            // stands after the article.
            if (reader.IsEmptyElement)
            {
                reader.Read();
            }
            else
            {
                reader.ReadStartElement();
                ReadChildElements(reader);
                // After the children, only the configuration element can remain.
                if (reader.MoveToContent() == XmlNodeType.Element)
                {
                    ReadOrderCodeConfig(reader, general, unique);
                }
                reader.ReadEndElement();
            }
            // This runs on both paths, so an article without a configuration element still gets
            // its model.
            FinalizeReadArticle(general, unique);
        }

        public void WriteXml(XmlWriter writer)
        {
            // XmlWriter needs all attributes before any child element, so the attributes come
            // first. A model must be set, since Model.UniqueOrderCode throws
            // NullReferenceException otherwise.
            writer.WriteAttributeString(OrderCodeAttribute, OrderCode);
            writer.WriteAttributeString(GeneralOrderCodeAttribute, GeneralOrderCode);
            writer.WriteAttributeString(UniqueOrderCodeAttribute, Model.UniqueOrderCode);
            foreach (var child in ChildArticles)
            {
                // A counted child is written as its article's element plus a Qty attribute, which
                // is the form ReadChildElements unwraps again.
                var general = child is IArticleWithQuantity withQuantity ? withQuantity.GeneralArticle : child;
                // The runtime class name becomes the element name that CreateChildArticleFromXml
                // switches on.
                writer.WriteStartElement(general.GetType().Name);
                if (child is IArticleWithQuantity counted)
                {
                    writer.WriteAttributeString(QuantityAttribute, counted.Quantity.ToString(CultureInfo.InvariantCulture));
                }
                ((IXmlSerializable)general).WriteXml(writer);
                writer.WriteEndElement();
            }
            // When there are no parameters, no configuration element is written; reading then
            // takes the configuration from the OrderCode attribute.
            if (orderCodeConfiguration != null && orderCodeConfiguration.NrOfParameters > 0)
            {
                writer.WriteStartElement(ConfigurationElement);
                for (int i = 0; i < orderCodeConfiguration.NrOfParameters; i++)
                {
                    // Only set parameters are written, each under its position; unset ones keep
                    // their default on reading.
                    if (orderCodeConfiguration.ParameterIsSet(i))
                    {
                        writer.WriteStartElement(ParameterElement);
                        writer.WriteAttributeString(IndexAttribute, i.ToString(CultureInfo.InvariantCulture));
                        // Using the invariant culture on both sides keeps a file readable whatever
                        // the locale.
                        writer.WriteString(orderCodeConfiguration.GetTextParameter((uint)i, CultureInfo.InvariantCulture));
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
