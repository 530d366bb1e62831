using System;
using System.Windows.Media;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.Control.Properties;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    /// <summary>
    /// Base for comment view models with rich text; holds the formatting state shown by the
    /// toolbar.
    /// </summary>
    public abstract class CommentTextBoxVM : CommentBaseVM
    {
        /// <summary>
        /// If the grid containung the value box should fucus when created.
        /// </summary>
        private bool _AutoFocus;

        /// <summary>
        /// The selected font style.
        /// </summary>
        private bool _Bold;
        /// <summary>
        /// The selected font style.
        /// </summary>
        private bool _Italic;
        /// <summary>
        /// The selected font style.
        /// </summary>
        private bool _Underline;
        /// <summary>
        /// The selected list style.
        /// </summary>
        private bool _BulletList;
        /// <summary>
        /// The selected list style.
        /// </summary>
        private bool _NumberList;
        /// <summary>
        /// The comment font size.
        /// </summary>
        private int _FontSize;
        /// <summary>
        /// The comment font family.
        /// </summary>
        private FontFamily _FontFamily;
        /// <summary>
        /// The comment font color.
        /// </summary>
        private Color _Color;


        /// <summary>
        /// The view listens to this event and writes the editor content into the model when a save
        /// is requested.
        /// </summary>
        public event EventHandler RequestSave;

        /// <summary>
        /// The start value of the comment.
        /// </summary>
        public abstract string CommentTextValue { get; set; }
        /// <summary>
        /// The content of the comment.
        /// </summary>
        public abstract byte[] CommentValue { get; set; }
        /// <summary>
        /// The content of the comment in html format.
        /// </summary>
        public abstract string CommentHtmlValue { get; set; }

        /// <summary>
        /// Creates a new <see cref="CommentTextBoxVM"/>.
        /// </summary>
        /// <param name="toolBarVM"></param>
        public CommentTextBoxVM(ToolBarVM toolBarVM) : base(toolBarVM)
        {
            // Text comments can always be deleted, and they do not take the focus by default.
            CanDelete = true;
            AutoFocus = false;
        }

        public override bool CanAddSubMember => false;

        /// <summary>
        /// Indicates if a comment content is not set.
        /// </summary>
        public bool IsEmpty => (CommentValue?.Length ?? 0) == 0 && string.IsNullOrEmpty(CommentTextValue);

        #region AutoFocus

        /// <summary>
        /// If the grid containung the value box should fucus when created.
        /// </summary>
        public bool AutoFocus
        {
            get { return _AutoFocus; }
            set
            {
                if (_AutoFocus != value)
                {
                    _AutoFocus = value;
                    OnAutoFocusChanged();
                }
            }
        }
        private void OnAutoFocusChanged()
        {
            RaisePropertyChanged("AutoFocus");
        }
        #endregion
        #region Style
        /// <summary>
        /// If comment should be displyed in bold.
        /// </summary>
        public bool Bold
        {
            get { return _Bold; }
            set
            {
                if (_Bold != value)
                {
                    _Bold = value;
                    OnBoldChanged();
                }
            }
        }
        private void OnBoldChanged()
        {
            RaisePropertyChanged("Bold");
        }

        /// <summary>
        /// If comment should be displyed in italic.
        /// </summary>
        public bool Italic
        {
            get { return _Italic; }
            set
            {
                if (_Italic != value)
                {
                    _Italic = value;
                    OnItalicChanged();
                }
            }
        }
        private void OnItalicChanged()
        {
            RaisePropertyChanged("Italic");
        }

        /// <summary>
        /// If comment display underlined.
        /// </summary>
        public bool Underline
        {
            get { return _Underline; }
            set
            {
                if (_Underline != value)
                {
                    _Underline = value;
                    OnUnderlineChanged();
                }
            }
        }
        private void OnUnderlineChanged()
        {
            RaisePropertyChanged("Underline");
        }

        /// <summary>
        /// If Bulletlist is active in comment.
        /// </summary>
        public bool BulletList
        {
            get { return _BulletList; }
            set
            {
                if (_BulletList != value)
                {
                    _BulletList = value;
                    OnBulletListChanged();
                }
            }
        }
        private void OnBulletListChanged()
        {
            RaisePropertyChanged("BulletList");
        }

        /// <summary>
        /// If numberlist is active in comment.
        /// </summary>
        public bool NumberList
        {
            get { return _NumberList; }
            set
            {
                if (_NumberList != value)
                {
                    _NumberList = value;
                    OnNumberListChanged();
                }
            }
        }
        private void OnNumberListChanged()
        {
            RaisePropertyChanged("NumberList");
        }

        #endregion

        /// <summary>
        /// The font size of the comment.
        /// </summary>
        public int FontSize
        {
            get { return _FontSize; }
            set
            {
                if (_FontSize != value)
                {
                    _FontSize = value;
                    OnFontSizeChanged();
                }
            }
        }
        private void OnFontSizeChanged()
        {
            RaisePropertyChanged("FontSize");
        }

        /// <summary>
        /// The font font of the comment.
        /// </summary>
        public FontFamily FontFamily
        {
            get { return _FontFamily; }
            set
            {
                if (_FontFamily != value)
                {
                    _FontFamily = value;
                    OnFontFamilyChanged();
                }
            }
        }
        private void OnFontFamilyChanged()
        {
            RaisePropertyChanged("FontFamily");
        }

        /// <summary>
        /// The color of the comment.
        /// </summary>
        public Color Color
        {
            get { return _Color; }
            set
            {
                if (_Color != value)
                {
                    _Color = value;
                    OnColorChanged();
                }
            }
        }
        private void OnColorChanged()
        {
            RaisePropertyChanged("Color");
        }


        /// <summary>
        /// Calls the event <see cref="RequestSave"/> to indicate that the commentbox should be saved.
        /// </summary>
        public void Save()
        {
            this.RequestSave?.Invoke(this, EventArgs.Empty);
        }
    }
}
