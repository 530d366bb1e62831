using System;
using System.Windows.Media;

namespace TwinCAT.Measurement.ControlBaseModels
{
    /// <summary>
    /// Colours of the host's theme shared by all coloured view models; the host sets Current.
    /// </summary>
    public class ColorPalette
    {
        public Color Text { get; set; } = Colors.Black;
        public Color Background { get; set; } = Colors.White;
        public Color Editor { get; set; } = Colors.White;
        public Color GridSplit { get; set; } = Colors.LightGray;
        public Color Hot { get; set; } = Color.FromRgb(0xC9, 0xDE, 0xF5);
        public Color Selected { get; set; } = Color.FromRgb(0x33, 0x99, 0xFF);

        private static ColorPalette current = new ColorPalette();

        public static ColorPalette Current
        {
            get { return current; }
            set
            {
                // Null resets to the default colours, so Current is never null.
                current = value ?? new ColorPalette();
                // Raised on every set, even of the same palette. The sender is null because the
                // event is static.
                CurrentChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The static event holds every undisposed ColorViewModelBase, so each has to be disposed
        /// to be released.
        /// </summary>
        public static event EventHandler CurrentChanged;
    }

    /// <summary>
    /// A view model coloured after the host's theme: it takes the colours of ColorPalette.Current
    /// and follows its changes until disposed.
    /// </summary>
    public abstract class ColorViewModelBase : ModelBase, IDisposable
    {
        private Color textColor;
        private Color backgroundColor;
        private Color editorColor;
        private Color gridSplitColor;
        private Color hotColor;
        private Color selectedColor;

        protected ColorViewModelBase()
        {
            // The colours are taken before the subscription, so the instance starts with the
            // current theme.
            UpdateColors();
            ColorPalette.CurrentChanged += Palette_CurrentChanged;
        }

        public bool IsDisposed { get; private set; }

        public Color TextColor
        {
            get { return textColor; }
            // OnTextColorChanged is virtual so subclasses can raise their own dependent
            // properties. The base also raises TextBrush.
            set { if (textColor != value) { textColor = value; OnTextColorChanged(); } }
        }

        public Color BackgroundColor
        {
            get { return backgroundColor; }
            set { if (backgroundColor != value) { backgroundColor = value; OnBackgroundColorChanged(); } }
        }

        public Color EditorColor
        {
            get { return editorColor; }
            set { if (editorColor != value) { editorColor = value; OnEditorColorChanged(); } }
        }

        public Color GridSplitColor
        {
            get { return gridSplitColor; }
            set { if (gridSplitColor != value) { gridSplitColor = value; RaisePropertyChanged(nameof(GridSplitColor)); } }
        }

        public Color HotColor
        {
            get { return hotColor; }
            set { if (hotColor != value) { hotColor = value; RaisePropertyChanged(nameof(HotColor)); } }
        }

        public Color SelectedColor
        {
            get { return selectedColor; }
            set { if (selectedColor != value) { selectedColor = value; RaisePropertyChanged(nameof(SelectedColor)); } }
        }

        /// <summary>
        /// These two do not come from the palette, and UpdateColors leaves them unchanged.
        /// </summary>
        private Color inactiveTextColor = Colors.Gray;
        private Color normalColor = Colors.White;

        public Color InactiveTextColor
        {
            get { return inactiveTextColor; }
            set { if (inactiveTextColor != value) { inactiveTextColor = value; RaisePropertyChanged(nameof(InactiveTextColor)); } }
        }

        public Color NormalColor
        {
            get { return normalColor; }
            set { if (normalColor != value) { normalColor = value; RaisePropertyChanged(nameof(NormalColor)); } }
        }

        /// <summary>
        /// A new brush is made on each read, and TextColor changes raise this property too.
        /// </summary>
        public SolidColorBrush TextBrush => new SolidColorBrush(TextColor);

        protected internal virtual void OnTextColorChanged()
        {
            RaisePropertyChanged(nameof(TextColor));
            RaisePropertyChanged(nameof(TextBrush));
        }

        protected internal virtual void OnBackgroundColorChanged()
        {
            RaisePropertyChanged(nameof(BackgroundColor));
        }

        protected internal virtual void OnEditorColorChanged()
        {
            RaisePropertyChanged(nameof(EditorColor));
        }

        /// <summary>
        /// Takes the colours of the current palette.
        /// </summary>
        protected virtual void UpdateColors()
        {
            // The palette is read once, so all six colours come from the same palette. Each setter
            // raises only on a real change.
            var palette = ColorPalette.Current;
            TextColor = palette.Text;
            BackgroundColor = palette.Background;
            EditorColor = palette.Editor;
            GridSplitColor = palette.GridSplit;
            HotColor = palette.Hot;
            SelectedColor = palette.Selected;
        }

        /// <summary>
        /// Takes the colours of another view model.
        /// </summary>
        public void CopyColors(ColorViewModelBase other)
        {
            TextColor = other.TextColor;
            BackgroundColor = other.BackgroundColor;
            EditorColor = other.EditorColor;
            GridSplitColor = other.GridSplitColor;
            HotColor = other.HotColor;
            SelectedColor = other.SelectedColor;
        }

        public static System.Drawing.Color ConvertColor(Color color)
        {
            // Alpha is kept both ways. For example, ARGB (128, 255, 0, 0) converts back unchanged.
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static Color ConvertColor(System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        private void Palette_CurrentChanged(object sender, EventArgs e)
        {
            UpdateColors();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose does nothing. After disposal palette changes no longer update the
            // colours.
            if (!IsDisposed)
            {
                ColorPalette.CurrentChanged -= Palette_CurrentChanged;
                IsDisposed = true;
            }
        }
    }
}
