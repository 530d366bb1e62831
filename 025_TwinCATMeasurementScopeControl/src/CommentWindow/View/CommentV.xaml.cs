/*
 * Edits a rich-text comment held in a CommentTextBoxVM and keeps font settings in step in both
 * directions. Setting the DataContext assigns ViewModel, which subscribes to the view model's
 * PropertyChanged and RequestSave events. When the view model's colour, size or family changes,
 * SetFontProperty applies it to the selection or caret. Selection changes read formatting back
 * through GetFontProperties, and the _IsUpdating guard stops those writes from being applied
 * again. Edits, pastes and drops mark the content dirty, and Save, called on focus loss, on
 * RequestSave or after an image is inserted, stores plain text, XamlPackage bytes and HTML in the
 * view model.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using Microsoft.Win32;
using TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.View
{
	/// <summary>
	/// Interaction logic for CommentV.xaml
	/// </summary>
	public partial class CommentV : UserControl
	{
		#region PrivateVariables

		/// <summary>
		/// Set while GetFontProperties copies formatting into the view model;
		/// ViewModel_PropertyChanged returns early while it is set, so those writes are not applied
		/// back to the document.
		/// </summary>
		private bool _IsUpdating = false;

		/// <summary>
		/// Dirty flag set by text changes, pastes and drops; Save writes only while it is true and
		/// clears it only after storing non-blank content.
		/// </summary>
		private bool _UnsaveChanges = false;

		private CommentTextBoxVM _ViewModel;

		#endregion

		#region Constructor

		public CommentV()
		{
			this.InitializeComponent();

			// The view model comes only from DataContext, so assigning a CommentTextBoxVM as
			// DataContext is what wires this control up.
			this.DataContextChanged += CommentV_DataContextChanged;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The setter unhooks events from the old instance before replacing it, then hooks the new
		/// one; assigning the same instance does nothing, and assigning null only unhooks.
		/// </summary>
		public CommentTextBoxVM ViewModel
		{
			get
			{
				return _ViewModel;
			}
			set
			{
				if (_ViewModel == value) return;

				if (_ViewModel != null)
				{
					OnBeforeViewModelChanged();
				}

				_ViewModel = value;

				OnViewModelChanged();
			}
		}

		#endregion

        #region PublicMethods

        /// <summary>
        /// Writes the document three ways: plain text, XamlPackage bytes (the form TextBox_Loaded
        /// restores first) and HTML from CommentToHtmlConverter. Does nothing unless _UnsaveChanges
        /// is set.
        /// </summary>
        public void Save()
        {
            if (_UnsaveChanges)
            {
                TextRange textRange = new TextRange(TextBox.Document.ContentStart, TextBox.Document.ContentEnd);
                // Blank content stores a null package and null text but leaves
                // CommentHtmlValue as it was.
                if (string.IsNullOrWhiteSpace(textRange.Text) == false)
                {
                    _UnsaveChanges = false;

                    ViewModel.CommentTextValue = textRange.Text;

                    using (MemoryStream ms = new MemoryStream())
                    {
                        // XamlPackage keeps formatting and embedded images, which the plain text
                        // value loses.
                        textRange.Save(ms, DataFormats.XamlPackage);
                        ViewModel.CommentValue = ms.ToArray();
                    }

                    // A conversion failure is swallowed; text and package are already updated, and
                    // CommentHtmlValue keeps its previous value.
                    try
                    {
                        ViewModel.CommentHtmlValue = CommentToHtmlConverter.Instance.Convert(TextBox.Document);
                    }
                    catch (Exception)
                    {
                    }

                }
                else
                {
                    ViewModel.CommentValue = null;
                    ViewModel.CommentTextValue = null;
                }
            }
        }
		
		/// <summary>
		/// Applies the font-properties to the current selection or caret position.
		/// </summary>
		public void SetFontProperty()
		{
			if (TextBox == null) return;

			if (TextBox.Selection != null)
			{
				// With an empty selection there is no range to format, so the formatting has to be
				// attached to an inline at the caret.
				if (TextBox.Selection.IsEmpty)
				{
					Paragraph paragraph;
					// A caret outside any paragraph, such as in an empty document, gets a new
					// formatted paragraph appended to the document.
					if (TextBox.Selection.Start.Paragraph == null)
					{
						paragraph = new Paragraph();
						SetFontProperties(paragraph);
						TextBox.Document.Blocks.Add(paragraph);

					}
					else
					{
						TextPointer curCaret = TextBox.CaretPosition;
						// Finds or creates a Run at the caret that carries the new formatting and
						// moves the caret into it so typed text picks it up. The selection is
						// still empty, so applying properties to it affects the insertion
						// position.
						Run curRun = SetFontProperties(curCaret, TextBox.Document.Blocks);
						if (curRun != null)
						{
							TextBox.CaretPosition = curRun.ContentStart;
							SetFontProperties(TextBox.Selection);
						}
					}

					
				}
				else
				{
					// With a non-empty selection, size, family and colour are applied across the
					// whole range.
					TextRange range = new TextRange(TextBox.Selection.Start, TextBox.Selection.End);
					SetFontProperties(range);
				}
			}
		}

		/// <summary>
		/// Reads the font-properties of the current selection or caret position into the view model
		/// </summary>
		public void GetFontProperties()
		{
            try
            {
                // Set before the null check so that the finally block also resets it on the early
                // return.
                _IsUpdating = true;
                if (TextBox == null) return;

                if (TextBox.Selection != null)
                {
                    if (TextBox.Selection.IsEmpty)
                    {
                        TextPointer curCaret = TextBox.CaretPosition;
                        // Both list flags are reset first and set again only if the caret lies in
                        // a List block, through GetFontProperties(List).
                        ViewModel.NumberList = false;
                        ViewModel.BulletList = false;

                        GetFontProperties(curCaret, TextBox.Document.Blocks);
                    }
                    else
                    {
                        TextRange range = new TextRange(TextBox.Selection.Start, TextBox.Selection.End);

                        GetFontProperties(range);
                    }
                }
            }
            finally
            {
                _IsUpdating = false;
            }
        }

		#endregion

		#region PrivateMethods

        #region ViewModel

        /// <summary>
        /// Called before property VewModel is changed.
        /// Can be strored for unsubscribing to events.
        /// </summary>
        private void OnBeforeViewModelChanged()
        {
			// Unsubscribes from the outgoing instance so that it no longer drives this control.
			ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
			ViewModel.RequestSave -= ViewModel_RequestSave;
        }

		/// <summary>
		/// Called after property VewModel is changed.
		/// Subscribe events
		/// </summary>
		private void OnViewModelChanged()
		{
			if (ViewModel == null) return;

			ViewModel.PropertyChanged += ViewModel_PropertyChanged;
			ViewModel.RequestSave += ViewModel_RequestSave;

			// Applies the new view model's current font settings at the caret straight away.
			LoadToolBarSettings();
        }

		private void ViewModel_RequestSave(object sender, EventArgs e)
		{
			Save();
		}
        /// <summary>
        /// Change the UI, when changed a property of ViewModel ( for example: colors, size, family ...)
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (_IsUpdating) return;
			switch (e.PropertyName)
			{
				// A colour change only reformats; size and family changes also return keyboard
				// focus to the text box.
				case nameof(ViewModel.Color):
                    SetFontProperty();
					break;
				case nameof(ViewModel.FontSize):
					SetFontProperty();
					TextBox.Focus();
					break;
				case nameof(ViewModel.FontFamily):
					SetFontProperty();
					TextBox.Focus();
					break;
				default:
					break;
			}
			
		}

		private void CommentV_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// A DataContext of any other type yields null, which unhooks the previous view model
			// and leaves none attached.
			ViewModel = this.DataContext as CommentTextBoxVM;
		}

		#endregion
		private void TextBox_Title_KeyDown(object sender, KeyEventArgs e)
		{
			// In a TextBox that does not accept Return, pressing Return moves focus to the next
			// control.
			bool acceptReturn = (sender as TextBox).AcceptsReturn;
			if (e.Key == Key.Return && !acceptReturn)
			{
				(sender as TextBox).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

		#region Binding FontProperties changes

		private void TextBox_SelectionChanged(object sender, RoutedEventArgs e)
		{
			// Keeps the toolbar state in step with the formatting under the caret or selection.
			GetFontProperties();
		}

		private void TextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			// Records this instance as the one the shared toolbar view model last worked with.
			ViewModel.ToolBarVM.LastUsedViewModel = ViewModel;
		}
		#endregion

		#region image

		private void TextBox_Pasting(object sender, DataObjectPastingEventArgs e)
		{
			_UnsaveChanges = true;
			RichTextBox richTextBox = sender as RichTextBox;
			
			// Bitmap pastes are intercepted. The default paste is cancelled, the clipboard image
			// is encoded as JPEG, loaded into a BitmapImage from a copy of the bytes, and appended
			// as a resizable image section.
			if (e.FormatToApply == "Bitmap")
			{
				e.CancelCommand();

				BitmapSource bitmap = Clipboard.GetImage();

				JpegBitmapEncoder encoder = new JpegBitmapEncoder();
				MemoryStream memoryStream = new MemoryStream();

				BitmapImage bImg = new BitmapImage();
				encoder.Frames.Add(BitmapFrame.Create(bitmap));
				encoder.Save(memoryStream);

				memoryStream.Position = 0;
				bImg.BeginInit();
				bImg.StreamSource = new MemoryStream(memoryStream.ToArray());
				bImg.EndInit();

				memoryStream.Close();

				createResizeableImage(bImg, richTextBox);
			}

		}

        private void TextBox_Copying(object sender, DataObjectCopyingEventArgs e)
        {
            // Cancels the copy when a XamlPackage entry is present and its ToString yields the
            // MemoryStream type name.
            if (e.DataObject.GetData(DataFormats.XamlPackage) != null && e.DataObject.GetData(DataFormats.XamlPackage).ToString() == "System.IO.MemoryStream")
                e.CancelCommand();
        }

        private void TextBox_PreviewDrop(object sender, DragEventArgs e)
        {
			_UnsaveChanges = true;
			// Each dropped path is loaded as a BitmapImage from a file URI and appended at the
			// document end; no extension check is made here.
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				RichTextBox richTextBox = sender as RichTextBox;
				string[] paths = (string[])e.Data.GetData(DataFormats.FileDrop);

				if (paths != null && paths.Length > 0)
				{
					foreach (var path in paths)
					{
						BitmapImage bitmapImage = new BitmapImage();
						bitmapImage.BeginInit();
						bitmapImage.UriSource = new Uri(path);
						bitmapImage.EndInit();

						createResizeableImage(bitmapImage, richTextBox);
					}
				}

			}
        }
        /// <summary>
        /// Only accepts a filetype image
        /// </summary>
        private void TextBox_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var values = (string[])e.Data.GetData(DataFormats.FileDrop);
                // Handled stays true only if every path contains one of the listed extensions; the
                // first path that does not match sets it false and stops the loop. Extensions are
                // matched anywhere in the lowercased path, not only at its end.
                foreach (var value in values)
                {
                    if (value.ToLower().Contains(".jpg") ||
                        value.ToLower().Contains(".png") ||
                        value.ToLower().Contains(".jpeg") ||
                        value.ToLower().Contains(".tif") ||
                        value.ToLower().Contains(".bmp") ||
                        value.ToLower().Contains(".gif") ||
                        value.ToLower().Contains(".wmp"))
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        e.Handled = false;
                        return;
                    }
                }
            }
        }

        #endregion
        

        #region SaveComment

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Any edit marks the content dirty so that the next Save writes it.
			_UnsaveChanges = true;
		}

		private void TextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			// Both focus-loss handlers call Save; for non-blank content the second call finds the
			// flag cleared and does nothing.
			Save();
		}

		private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			Save();
		}

		#endregion

		#region Load TextBox

		private void TextBox_Loaded(object sender, RoutedEventArgs e)
		{
			if (ViewModel == null) return;

			var textbox = sender as RichTextBox;
			// AutoFocus works once: it is cleared after focusing, so later Loaded events do not
			// take focus again.
			if (ViewModel.AutoFocus)
			{
				textbox.Focus();
				ViewModel.AutoFocus = false;
			}
				
			// The XamlPackage bytes take priority; the plain text value is used only when no bytes
			// are stored.
			byte[] commentValue = ViewModel.CommentValue;
			if (commentValue != null && commentValue.Length > 0)
			{
				using (MemoryStream ms = new MemoryStream(commentValue))
				{
					TextRange range = new TextRange(textbox.Document.ContentStart, textbox.Document.ContentEnd);
					range.Load(ms, DataFormats.XamlPackage);

					ms.Close();
				}

				// Restored images come back as Image children of BlockUIContainers inside
				// top-level Sections, the shape that createResizeableImage builds. Only that shape
				// gets its resize adorner attached again.
				for (int i = 0; i < textbox.Document.Blocks.Count; i++)
				{
					if(textbox.Document.Blocks.ElementAt(i) is Section)
					{ 
						foreach (var block in ((Section)textbox.Document.Blocks.ElementAt(i)).Blocks)
						{
							if (block is BlockUIContainer)
							{
								BlockUIContainer container = (BlockUIContainer)block;
								if (container.Child is Image)
								{
									Image image = (Image)container.Child;
									createResizeableImage(image, textbox);
									
								}
							}
						}
					}
				}

				GetFontProperties();
			}
			else if(ViewModel.CommentTextValue != null)
			{
				TextRange range = new TextRange(textbox.Document.ContentStart, textbox.Document.ContentEnd);
				// Plain text carries no formatting. With the caret placed at the end, the
				// formatting there is read into the view model and then applied back at the caret.
				range.Text = ViewModel.CommentTextValue;

				textbox.CaretPosition = range.End;
				GetFontProperties();
				SetFontProperty();
			}
		}

        #endregion

        #region ResizeableImage
        
        private void createResizeableImage(BitmapImage bitmapImage, RichTextBox richTextBox)
        {
			Image img = new Image();
			img.Source = bitmapImage;
			// The width is the box width minus 30, and the height keeps the pixel aspect ratio.
			// For example, a box 430 wide and an 800x400 image give a width of 400, a ratio of 2
			// and a height of 200.
			img.Width = richTextBox.RenderSize.Width - 30;

			double picWHeightQoutient = (double)bitmapImage.PixelWidth / (double)bitmapImage.PixelHeight;
			img.Height = img.Width / picWHeightQoutient;


			img.Stretch = Stretch.Fill;
			img.HorizontalAlignment = HorizontalAlignment.Left;
			img.Margin = new Thickness(10);


			// Cannot do inside a block, when a link exists inside.
			// 'Block' cannot be a child of 'Inline'.
			Section section = new Section(new BlockUIContainer (img));
			section.Focusable = false;
			
			

			// Images are always appended at the end of the document as their own section, never at
			// the caret.
			richTextBox.Document.Blocks.Add(section);

			
			// The adorner layer exists only once the image is in the visual tree, so the
			// ResizingAdorner is attached on Loaded; if no layer is found, no adorner is added.
			img.Loaded += (a, s) =>
			{
				var layer = AdornerLayer.GetAdornerLayer(img);
				if (layer != null)
				{
					ResizingAdorner adorner = new ResizingAdorner(img, ref richTextBox);
					layer.Add(adorner);
				}
			};

			// Persists straight away; pasting and dropping set _UnsaveChanges beforehand, so this
			// call writes.
			Save();

		}

		private void createResizeableImage(Image image, RichTextBox richTextBox)
		{
			// Used for images restored from a package: the same Loaded hookup, without creating a
			// new element or saving.
			image.Loaded += (a, s) =>
			{
				var layer = AdornerLayer.GetAdornerLayer(image);
				if (layer != null)
				{
					ResizingAdorner adorner = new ResizingAdorner(image, ref richTextBox);
					layer.Add(adorner);
				}
			};
		}


        #endregion ResizeableImage

        #region FontContextMenu

		private void LoadToolBarSettings()
		{
			SetFontProperty();
		}

		private void SetFontProperties(TextElement element)
		{
			// A null family or zero size leaves the element's inherited value; the colour is
			// always set.
			if (ViewModel.FontFamily != null)
				element.FontFamily = ViewModel.FontFamily;
			if (ViewModel.FontSize != 0)
				element.FontSize = ViewModel.FontSize;

			element.Foreground = new SolidColorBrush(ViewModel.Color);

		}

		private void GetFontProperties(Inline inline)
		{
			ViewModel.FontFamily = inline.FontFamily;
			// The size is truncated to an int, so 14.67 becomes 14.
			ViewModel.FontSize = (int)inline.FontSize;
			if (inline.Foreground is SolidColorBrush)
			{
				ViewModel.Color = ((SolidColorBrush)inline.Foreground).Color;
			}
			ViewModel.Bold = inline.FontWeight == FontWeights.Bold;
			ViewModel.Italic = inline.FontStyle == FontStyles.Italic;

			ViewModel.Underline = inline.TextDecorations.Any(x => x.Location == TextDecorationLocation.Underline);
		}

		private void GetFontProperties(List list)
		{
			// Only Disc and Decimal markers are recognised; any other marker style clears both
			// flags.
			ViewModel.BulletList = list.MarkerStyle == TextMarkerStyle.Disc;
			ViewModel.NumberList = list.MarkerStyle == TextMarkerStyle.Decimal;
		}

		private void SetFontProperties(TextRange range)
		{
			// Applies all three values without the null and zero checks of the TextElement
			// overload.
			range.ApplyPropertyValue(TextElement.FontSizeProperty, (double)ViewModel.FontSize);
			range.ApplyPropertyValue(TextElement.FontFamilyProperty, ViewModel.FontFamily);
			range.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(ViewModel.Color));


		}

		private void GetFontProperties(TextRange range)
		{

			// Each property is copied only when TryGetValue succeeds for the whole range;
			// otherwise the view model field keeps its value.
			if (TryGetValue(range, TextElement.FontSizeProperty, out double fontSize))
			{
				ViewModel.FontSize = (int)fontSize;
			}
			if (TryGetValue(range, TextElement.FontFamilyProperty, out FontFamily valueHolder))
			{
				ViewModel.FontFamily = valueHolder;
			}

			if (TryGetValue(range, TextElement.ForegroundProperty, out SolidColorBrush solidColor))
			{
				ViewModel.Color = solidColor.Color;
			}

			if (TryGetValue(range, TextElement.FontWeightProperty, out FontWeight fontWeight))
			{
				ViewModel.Bold = fontWeight == FontWeights.Bold;
			}

			if (TryGetValue(range, TextElement.FontStyleProperty, out FontStyle fontStyle))
			{
				ViewModel.Italic = fontStyle == FontStyles.Italic;
			}

			if (TryGetValue(range, Inline.TextDecorationsProperty, out TextDecorationCollection textDecorations))
			{
				ViewModel.Underline = textDecorations.Any(x => x.Location == TextDecorationLocation.Underline);
			}
		}

		private bool TryGetValue<T>(TextRange range, DependencyProperty property, out T tValue)
		{
			// GetPropertyValue returns UnsetValue when the range mixes values. That, or a value of
			// another type such as a non-solid brush when T is SolidColorBrush, yields false and
			// default(T).
			var value = range.GetPropertyValue(property);

			if (value != DependencyProperty.UnsetValue)
			{
				if (value is T)
				{
					T tvalue = (T)value;
					tValue = tvalue;
					return true;
				}
			}
			tValue = default(T);
			return false;
		}
		
		/// <summary>
		/// Sets TextStyle properties at the caret position,
		/// looking up the paragraph or list item that contains it.
		/// </summary>
		/// <param name="curCaret"></param>
		/// <param name="blocks"></param>
		private Run SetFontProperties(TextPointer curCaret, BlockCollection blocks)
		{
			// The block found for the caret decides the path: a Paragraph goes to inline handling
			// and a List recurses into the matching item's blocks. Anything else returns null, and
			// SetFontProperty then makes no further change.
			var currentBlock = blocks.ElementAt(curCaret);

			if (currentBlock is Paragraph)
			{
				return SetFontProperties(curCaret, (Paragraph)currentBlock);
			}
			else if (currentBlock is List)
			{
				var curParagraph = ((List)currentBlock).ListItems.ElementAt(curCaret);
				if (curParagraph != null)
				{
					return SetFontProperties(curCaret, curParagraph.Blocks);
				}
			}

			return null;

		}

		private Run SetFontProperties(TextPointer curCaret, Paragraph curParagraph)
		{
			// An empty Run is reformatted in place and a Run with text is split at the caret. If
			// the inline found is not a Run, a new formatted Run is appended to the end of the
			// paragraph.
			var currentInline = curParagraph.Inlines.ElementAt(curCaret);

			if (currentInline is Run)
			{
				if (string.IsNullOrEmpty(((Run)currentInline).Text))
				{
					SetFontProperties(currentInline);
					return (Run)currentInline;
				}
				else
				{
					return SplitRun(curParagraph, curCaret, ((Run)currentInline));
				}
			}
			return AppendRun(curParagraph);
		}

		/// <summary>
		/// Splits run, to be able to add new FontStyle-paragraph in middle of run
		/// </summary>
		/// <param name="paragraph"></param>
		/// <param name="curCaret"></param>
		/// <param name="run"></param>
		private Run SplitRun(Paragraph paragraph, TextPointer curCaret, Run run)
		{
			// Caret offset inside the run: 0 inserts a new run before it, the full text length
			// inserts one after it, and anything else splits. For example, "Hello" with the caret
			// after "He" keeps "He", inserts "llo" with the original formatting, then places the
			// empty styled run between them.
			int runLength = run.ContentStart.GetOffsetToPosition(curCaret);
			if (runLength == 0)
			{
				Run run2 = CloneRun(run);

				SetFontProperties(run2);

				paragraph.Inlines.InsertBefore(run, run2);
				return run2;
			}
			if (runLength == run.Text.Length)
			{
				Run nextRun = CloneRun(run);

				SetFontProperties(nextRun);
				paragraph.Inlines.InsertAfter(run, nextRun);
				return nextRun;
			}

			//splitting
			string beforeSplitText = run.Text.Substring(0, runLength);
			string afterSplitText = run.Text.Substring(runLength, run.Text.Length - runLength);


			// The tail keeps all of the original run's formatting.
			Run nextText = new Run
			{
				FontWeight = run.FontWeight,
				FontStyle = run.FontStyle,
				TextDecorations = run.TextDecorations,
				FontFamily = run.FontFamily,
				FontSize = run.FontSize,
				Foreground = run.Foreground,
				Text = afterSplitText
			};

			run.Text = beforeSplitText;
			paragraph.Inlines.InsertAfter(run, nextText);

			// Weight, style and decorations come from the split run; SetFontProperties then sets
			// family, size and colour from the view model.
			Run insertedRun = new Run
			{
				FontWeight = run.FontWeight,
				FontStyle = run.FontStyle,
				TextDecorations = run.TextDecorations
			};

			SetFontProperties(insertedRun);

			paragraph.Inlines.InsertAfter(run, insertedRun);
			return insertedRun;
		}

		private Run CloneRun(Run orgRun)
		{
			// Copies the formatting but not the text, giving an empty Run for new typing.
			Run run = new Run()
			{
				FontWeight = orgRun.FontWeight,
				FontStyle = orgRun.FontStyle,
				TextDecorations = orgRun.TextDecorations,
				FontFamily = orgRun.FontFamily,
				FontSize = orgRun.FontSize,
				Foreground = orgRun.Foreground,
			};
			return run;
		}

		private Run AppendRun(Paragraph paragraph)
		{
			Run run = new Run();
			SetFontProperties(run);
			paragraph.Inlines.Add(run);
			return run;
		}


		/// <summary>
		/// Gets all active TextStyle Elements for given TextPointer position and reflect to gui elements
		/// </summary>
		/// <param name="curCaret"></param>
		/// <param name="blocks"></param>
		private void GetFontProperties(TextPointer curCaret, BlockCollection blocks)
		{
			// Reads the formatting of the inline at the caret. For a List it recurses into the
			// item at the caret, or the last item when none matches, and then sets the bullet and
			// number flags.
			var currentBlock = blocks.ElementAt(curCaret);

			if (currentBlock is Paragraph)
			{
				var currentInline = ((Paragraph)currentBlock).Inlines.ElementAt(curCaret);
				if (currentInline != null)
				{
					GetFontProperties(currentInline);
				}
			}
			else if (currentBlock is List)
			{
				var list = (List)currentBlock;
				var currentParagraph = list.ListItems.ElementAt(curCaret);

				if (currentParagraph == null)
					currentParagraph = list.ListItems.LastListItem;

				if (currentParagraph != null)
				{
					GetFontProperties(curCaret, currentParagraph.Blocks);
				}
				GetFontProperties(list);
			}
		}

		#endregion

		#endregion

		
	}
}
