/*
 * Holds the comment toolbar's formatting state and mirrors it with the comment text box last used.
 * Assigning LastUsedViewModel copies that box's bold, italic, underline, list, font and colour
 * settings into the toolbar and subscribes to its changes. After that, font size, font family and
 * colour flow both ways, while the other flags are only copied in. Text colour and the palette
 * selection stay in step: picking a palette entry sets the colour, and setting a colour selects
 * the matching entry or clears the selection. The toolbar also raises FormChanged when the view
 * form switches and AddMember when the add command runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using TwinCAT.Measurement.ControlBase;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API.Helper;
using TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel;
using Color = System.Windows.Media.Color;
using ColorDrawing = System.Drawing.Color;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow
{
    public class ToolBarVM : ModelBase
    {
        /// <summary>
        /// The text box whose formatting the toolbar reflects and edits; null until one is
        /// assigned.
        /// </summary>
        private CommentTextBoxVM _LastUsedViewModel;
        private CommentWindowForm _Form;
        private int _SelectedFontSize;
        private ObservableCollection<FontFamily> _FontFamily;
        private ObservableCollection<int> _FontSize;
        private bool _Bold;
        private bool _Italic;
        private bool _Underline;
        private FontFamily _SelectedFontFamily;
        private ObservableCollection<Color> _DefaultColors;
        /// <summary>
        /// Null when TextColor matches no entry of DefaultColors.
        /// </summary>
        private Color? _SelectedDefaultColor;
        private bool _BulletList;
        private bool _NumberList;
        private ICommand _AddClicked;
        private bool _CanAdd;
        private bool _CanChangeView;
        private Color _TextColor;

        public ToolBarVM()
        {
            // DefaultColors must be filled first, because the palette is indexed just below.
            DefaultColors = GetDefaultColors();
            Color backgroundColor = ToolWindowColorsRDVM.BackgroundColor;
            // The WPF background colour is converted to a System.Drawing colour, without alpha, so
            // the HSP helper can score it. Below 40, the light grey at index 3 (207,207,207) is
            // chosen; otherwise the dark grey at index 0 (30,30,30) is used. Selecting the entry
            // also sets TextColor through OnSelectedDefaultColorChanged.
            if (ColorDrawing.FromArgb(backgroundColor.R, backgroundColor.G ,backgroundColor.B).GetHSPValue() < 40D)
            {
                SelectedDefaultColor = DefaultColors[3];
            }
            else
            {
                SelectedDefaultColor = DefaultColors[0];
            }

            FontSize = new ObservableCollection<int>();
            // Sizes run 2, 4, … 100 in steps of 2, which gives 50 entries.
            for (int i = 2; i <= 100; i += 2)
            {
                FontSize.Add(i);
            }

            FontFamily = new ObservableCollection<FontFamily>();
            foreach (FontFamily fontFamily in Fonts.SystemFontFamilies)
            {
                FontFamily.Add(fontFamily);
            }
            // 12 is one of the listed sizes. No text box is attached yet, so nothing is pushed
            // out.
            SelectedFontSize = 12;
        }

        #region Properties
        /// <summary>
        /// Twenty opaque colours. Color.FromRgb gives alpha 255, which matters for the exact match
        /// in GetSelectedDefaultColor.
        /// </summary>
        private static ObservableCollection<Color> GetDefaultColors()
        {
            return new ObservableCollection<Color>
            {
                Color.FromRgb(30, 30, 30),
                Color.FromRgb(77, 77, 77),
                Color.FromRgb(140, 140, 140),
                Color.FromRgb(207, 207, 207),
                Color.FromRgb(241, 241, 241),
                Color.FromRgb(255, 0, 0),
                Color.FromRgb(255, 60, 0),
                Color.FromRgb(255, 120, 0),
                Color.FromRgb(255, 180, 0),
                Color.FromRgb(255, 255, 0),
                Color.FromRgb(200, 255, 0),
                Color.FromRgb(103, 168, 54),
                Color.FromRgb(0, 94, 0),
                Color.FromRgb(61, 227, 188),
                Color.FromRgb(0, 255, 255),
                Color.FromRgb(0, 170, 255),
                Color.FromRgb(0, 50, 255),
                Color.FromRgb(15, 31, 138),
                Color.FromRgb(100, 0, 138),
                Color.FromRgb(255, 0, 255)
            };
        }
        public CommentTextBoxVM LastUsedViewModel
        {
            get { return _LastUsedViewModel; }
            set
            {
                if (_LastUsedViewModel != value)
                {
                    // The old text box is unsubscribed before the field changes, because
                    // OnBeforeLastUsedViewModelChanged reads the field.
                    if (_LastUsedViewModel != null)
                    {
                        OnBeforeLastUsedViewModelChanged();
                    }
                    _LastUsedViewModel = value;
                    OnLastUsedViewModelChanged();
                }
            }
        }
        private void OnBeforeLastUsedViewModelChanged()
        {
            LastUsedViewModel.PropertyChanged -= LastUsedViewModel_PropertyChanged;
        }
        private void OnLastUsedViewModelChanged()
        {
            if (LastUsedViewModel != null)
            {
                // Values are copied before subscribing. While copying, the font size, font family
                // and colour setters write the same values back into the text box.
                Bold = LastUsedViewModel.Bold;
                Italic = LastUsedViewModel.Italic;
                Underline = LastUsedViewModel.Underline;
                NumberList = LastUsedViewModel.NumberList;
                BulletList = LastUsedViewModel.BulletList;
                SelectedFontFamily = LastUsedViewModel.FontFamily;
                SelectedFontSize = LastUsedViewModel.FontSize;
                // A default colour on the text box leaves the toolbar's current TextColor
                // unchanged.
                if (LastUsedViewModel.Color != default(Color))
                {
                    TextColor = LastUsedViewModel.Color;
                }
                LastUsedViewModel.PropertyChanged += LastUsedViewModel_PropertyChanged;
            }
        }

        public bool IsHierarchyFormActive
        {
            get => Form == CommentWindowForm.HierachyForm; 
            set
            {
                // The assigned bool is not read; any assignment selects the hierarchy form.
                Form = CommentWindowForm.HierachyForm;
                RaisePropertyChanged(nameof(IsHierarchyFormActive));
            }
        }

        public bool IsFreeFormActive
        {
            get => Form == CommentWindowForm.FreeForm;
            set
            {
                // The assigned bool is not read; any assignment selects the free form.
                Form = CommentWindowForm.FreeForm;
                RaisePropertyChanged(nameof(IsFreeFormActive));
            }
        }

        public CommentWindowForm Form
        {
            get => _Form;
            set
            {
                if (_Form != value)
                {
                    _Form = value;
                    OnFormChanged();
                }
            }
        }

        public event EventHandler FormChanged;
        private void OnFormChanged()
        {
            // Listeners are told first, so CommentWindowVM has already swapped presenters before
            // bindings hear of the change. Both flags are raised because one turns on and the
            // other off.
            FormChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(IsFreeFormActive));
            RaisePropertyChanged(nameof(IsHierarchyFormActive));
            RaisePropertyChanged(nameof(Form));
        }

        public int SelectedFontSize
        {
            get { return _SelectedFontSize; }
            set
            {
                if (_SelectedFontSize != value)
                {
                    _SelectedFontSize = value;
                    OnSelectedFontSizeChanged();
                }
            }
        }
        private void OnSelectedFontSizeChanged()
        {
            RaisePropertyChanged(nameof(SelectedFontSize));
            // Font size chosen on the toolbar is written into the attached text box.
            if (LastUsedViewModel != null)
            {
                LastUsedViewModel.FontSize = SelectedFontSize;
            }
        }

        public ObservableCollection<FontFamily> FontFamily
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
            RaisePropertyChanged(nameof(FontFamily));
        }

        public ObservableCollection<int> FontSize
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
            RaisePropertyChanged(nameof(FontSize));
        }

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
        /// <summary>
        /// Bold, Italic and Underline only notify. Unlike font size, family and colour, they are
        /// not written to the text box here.
        /// </summary>
        private void OnBoldChanged()
        {
            RaisePropertyChanged(nameof(Bold));
        }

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
            RaisePropertyChanged(nameof(Italic));
        }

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
            RaisePropertyChanged(nameof(Underline));
        }

        public FontFamily SelectedFontFamily
        {
            get { return _SelectedFontFamily; }
            set
            {
                if (_SelectedFontFamily != value)
                {
                    _SelectedFontFamily = value;
                    OnSelectedFontFamilyChanged();
                }
            }
        }
        private void OnSelectedFontFamilyChanged()
        {
            RaisePropertyChanged(nameof(SelectedFontFamily));
            if (LastUsedViewModel != null)
            {
                // Font family chosen on the toolbar is written into the attached text box.
                LastUsedViewModel.FontFamily = SelectedFontFamily;
            }
        }

        public ObservableCollection<Color> DefaultColors
        {
            get { return _DefaultColors; }
            set
            {
                if (_DefaultColors != value)
                {
                    _DefaultColors = value;
                    OnDefaultColorsChanged();
                }
            }
        }
        private void OnDefaultColorsChanged()
        {
            RaisePropertyChanged(nameof(DefaultColors));
        }

        public Color? SelectedDefaultColor
        {
            get { return _SelectedDefaultColor; }
            set
            {
                if (_SelectedDefaultColor != value)
                {
                    _SelectedDefaultColor = value;
                    OnSelectedDefaultColorChanged();
                }
            }
        }
        private void OnSelectedDefaultColorChanged()
        {
            RaisePropertyChanged(nameof(SelectedDefaultColor));
            // A null selection leaves TextColor as it is, so a colour outside the palette is kept.
            if (SelectedDefaultColor.HasValue)
            {
                TextColor = SelectedDefaultColor.Value;
            }
        }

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
            // Bullet and number lists exclude each other: turning one on clears the other, but
            // clearing does not cascade back. For example, BulletList = true sets NumberList to
            // false, and that handler then does nothing more.
            if (BulletList)
            {
                NumberList = false;
            }
            RaisePropertyChanged(nameof(BulletList));
        }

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
            if (NumberList)
            {
                BulletList = false;
            }
            RaisePropertyChanged(nameof(NumberList));
        }

        public ICommand AddClicked
        {
            get
            {
                // The command is created once, on the first read, and then reused.
                if (_AddClicked == null)
                {
                    _AddClicked = new RelayCommand(OnAddClicked);
                }
                return _AddClicked;
            }
        }

        public event EventHandler AddMember;
        /// <summary>
        /// The command argument is ignored; listeners get only the event.
        /// </summary>
        private void OnAddClicked(object args)
        {
            AddMember?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// OnAddClicked does not consult this flag.
        /// </summary>
        public bool CanAdd
        {
            get { return _CanAdd; }
            set
            {
                if (_CanAdd != value)
                {
                    _CanAdd = value;
                    OnCanAddChanged();
                }
            }
        }
        private void OnCanAddChanged()
        {
            RaisePropertyChanged(nameof(CanAdd));
        }

        public bool CanChangeView
        {
            get { return _CanChangeView; }
            set
            {
                if (_CanChangeView != value)
                {
                    _CanChangeView = value;
                    OnCanChangeViewChanged();
                }
            }
        }
        private void OnCanChangeViewChanged()
        {
            RaisePropertyChanged(nameof(CanChangeView));
        }

        public Color TextColor
        {
            get { return _TextColor; }
            set
            {
                if (_TextColor != value)
                {
                    _TextColor = value;
                    OnTextColorChanged();
                }
            }
        }
        private void OnTextColorChanged()
        {
            RaisePropertyChanged(nameof(TextColor));
            if (LastUsedViewModel != null)
            {
                // The colour goes to the text box before the palette selection is updated.
                LastUsedViewModel.Color = TextColor;
            }
            var textColor = TextColor;
            // Re-syncing ends because every setter ignores equal values. For example, TextColor
            // (255,0,0) selects palette entry 5, whose handler sets TextColor to the same value
            // and stops. A colour outside the palette sets the selection to null, and a null
            // selection leaves TextColor alone.
            if (SelectedDefaultColor != textColor)
            {
                SelectedDefaultColor = GetSelectedDefaultColor();
            }
        }

        #endregion
        /// <summary>
        /// Linear search that compares alpha and all three channels. It returns the first equal
        /// palette entry, or null when none matches. Because every entry is opaque, a
        /// semi-transparent colour never matches.
        /// </summary>
        private Color? GetSelectedDefaultColor()
        {
            foreach (Color defaultColor in DefaultColors)
            {
                if (defaultColor.A == TextColor.A &&
                    defaultColor.R == TextColor.R &&
                    defaultColor.G == TextColor.G &&
                    defaultColor.B == TextColor.B)
                {
                    return defaultColor;
                }
            }

            return null;
        }
        #region Event handlers
        /// <summary>
        /// Receives changes only from the current LastUsedViewModel, since the setter unsubscribes
        /// from the previous one.
        /// </summary>
        private void LastUsedViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Names are compared as strings. Here nameof(FontFamily) and nameof(FontSize) name the
            // toolbar's collections, but they yield the same text as the text box's properties,
            // and nameof(Color) yields "Color". Any other property name is ignored.
            switch (e.PropertyName)
            {
                case nameof(Bold):
                    Bold = LastUsedViewModel.Bold;
                    break;
                case nameof(Italic):
                    Italic = LastUsedViewModel.Italic;
                    break;
                case nameof(Underline):
                    Underline = LastUsedViewModel.Underline;
                    break;
                case nameof(NumberList):
                    NumberList = LastUsedViewModel.NumberList;
                    break;
                case nameof(BulletList):
                    BulletList = LastUsedViewModel.BulletList;
                    break;
                case nameof(FontFamily):
                    SelectedFontFamily = LastUsedViewModel.FontFamily;
                    break;
                case nameof(FontSize):
                    SelectedFontSize = LastUsedViewModel.FontSize;
                    break;
                case nameof(Color):
                    TextColor = LastUsedViewModel.Color;
                    break;
            }
        }
        #endregion
    }
}
