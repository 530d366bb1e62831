using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;

namespace TwinCAT.BaseUI {
	/// <summary>
	/// Rich text box that highlights keywords and tracks whether its text was altered.
	/// </summary>
	public class SyntaxHighlightingTextBox : RichTextBox {
		/// <summary>
		/// Win32 edit-control messages. A wParam of -1 refers to the line that holds the caret.
		/// </summary>
		private const int EM_LINEINDEX = 187;
		private const int EM_LINEFROMCHAR = 201;
		private const int EM_GETFIRSTVISIBLELINE = 206;
		private const int EM_LINELENGTH = 193;
		private const int EM_GETLINECOUNT = 186;

		[DllImport("User32.Dll")]
		private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		private bool _dirty;
		private bool _trackDirty = true;

		protected SyntaxHighlighter syntaxHighlighter;

		/// <summary>
		/// X holds the line and Y the column, both zero-based. These are not pixel coordinates.
		/// </summary>
		private Point _caretLocation = new Point(0, 0);

		public SyntaxHighlightingTextBox() {
			this.syntaxHighlighter = new SyntaxHighlighter(this);
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
		}

		public void BeginUpdate() {
			if (this.IsDisposed) {
				throw new ObjectDisposedException("SyntaxHighlightingTextBox");
			}
			this.syntaxHighlighter.BeginUpdate();
		}

		public void EndUpdate() {
			if (this.IsDisposed) {
				throw new ObjectDisposedException("SyntaxHighlightingTextBox");
			}
			this.syntaxHighlighter.EndUpdate();
		}

		/// <summary>
		/// The caret position is stored before the event is raised, so handlers read the new row
		/// and column.
		/// </summary>
		protected override void OnSelectionChanged(EventArgs e) {
			int line = this.GetActualLineIndex();
			int column = this.GetActualColumnIndex();
			this._caretLocation = new System.Drawing.Point(line, column);
			base.OnSelectionChanged(e);
		}

		public override string Text {
			get {
				return base.Text;
			}
			set {
				if (this.IsDisposed) {
					throw new ObjectDisposedException("SyntaxHighlightingTextBox");
				}
				base.Text = value;
				// syntaxHighlighter is assigned in the constructor body and can be null if Text is
				// set before then. base.Text has already raised TextChanged, so dirty tracking
				// runs before colouring.
				if (this.syntaxHighlighter != null && value != string.Empty) {
					this.syntaxHighlighter.HighlightAll();
				}
			}
		}

		protected override void OnTextChanged(EventArgs e) {
			// Colour changes made by the highlighter are not edits and must not mark the text as
			// altered.
			if (this._trackDirty && !this.IsHighlighting) {
				this.SetDirty(true);
			}
			base.OnTextChanged(e);
		}

		/// <summary>
		/// Pass false to load text without marking it dirty; a flag that is already dirty stays
		/// dirty. The previous setting is restored in finally, so an exception does not leave
		/// tracking switched off.
		/// </summary>
		public void SetText(string text, bool trackDirty) {
			bool oldtrackDirty = this._trackDirty;
			try {
				this._trackDirty = trackDirty;
				this.Text = text;
			} finally {
				this._trackDirty = oldtrackDirty;
			}

		}

		/// <summary>
		/// For the parent editor to command textedit to underline 
		/// this text view is dirty (altered).
		/// </summary>
		public bool IsDirty {
			get { return _dirty; }
		}

		/// <summary>
		/// Internal clean/dirty control
		/// </summary>
		/// <param name="dirty"></param>
		public void SetDirty(bool dirty) {
			// DirtyChanged is raised only when the flag actually changes.
			if (this._dirty != dirty) {
				this._dirty = dirty;
				this.OnDirtyChanged();
			}
		}

		/// <summary>
		/// Signaling back to the parent editor that textview
		/// is clean/dirty
		/// </summary>
		public event EventHandler DirtyChanged;

		protected void OnDirtyChanged() {
			if (this.DirtyChanged != null) {
				this.DirtyChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Guarding against recusion in event handling
		/// for TextChanged
		/// </summary>
		protected bool IsHighlighting {
			get { return this.syntaxHighlighter != null && this.syntaxHighlighter.IsHighlighting; }

		}

		/// <summary>
		/// The designer does not write this into generated code. Assigning it recolours all text.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string[] Keywords {
			get { return syntaxHighlighter.Keywords; }
			set { syntaxHighlighter.Keywords = value; }
		}

		/// <summary>
		/// Checks to see if the parameter text is considered a keyword
		/// </summary>
		/// <param name="keyword">The word to check whether its a keyword or not.</param>
		/// <returns>Returns true, if the given keyword is a known keyword.</returns>
		public bool IsKeyword(string keyword) {
			return this.syntaxHighlighter.IsKeyword(keyword);
		}

		public bool IsEmpty {
			get { return this.TextLength == 0; }
		}

		public Point CaretLocation {
			get { return this._caretLocation; }
		}

		/// <summary>
		/// Row and column come from the value cached at the last selection change, not from a fresh
		/// query.
		/// </summary>
		public int CurrentRow {
			get { return this._caretLocation.X; }
		}

		public int CurrentColumn {
			get { return this._caretLocation.Y; }
		}

		/// <summary>
		/// Reading Handle creates the window if it does not exist yet. A line index beyond the last
		/// line gives -1.
		/// </summary>
		public int GetFirstCharIndexOfLine(int line) {
			return SendMessage(this.Handle, EM_LINEINDEX, line, 0);
		}

		public int GetActualLineIndex() {
			return SendMessage(this.Handle, EM_LINEFROMCHAR, -1, 0);
		}

		public int GetFirstCharIndexOfActualLine() {
			return this.GetFirstCharIndexOfLine(-1);
		}

		/// <summary>
		/// Gets the number of characters on the current line..
		/// </summary>
		/// <returns>The number of characters on the current line..</returns>
		public int GetLengthOfActualLine() {
			return GetLengthOfLine(-1);
		}

		/// <summary>
		/// Get the vertical height (in pixels) between starting at the specified
		/// line index  to the following line index. If there is no following 
		/// line, return the height of the specified line.
		/// </summary>
		/// <param name="lineIndex">The index of the line to get the height of..</param>
		/// <returns>The vertical height (in pixels) between starting at the specified
		/// line index  to the following line index. If there is no following 
		/// line, return the height of the specified line.</returns>
		public int GetHeightOfLine(int lineIndex) {
			int line_height = -1;
			int firstIndex = this.GetFirstCharIndexFromLine(lineIndex);
			int secondIndex = this.GetFirstCharIndexFromLine(lineIndex + 1);
			// GetFirstCharIndexFromLine returns -1 when there is no following line. The last line
			// then falls back to an estimate from the selection font.
			if (secondIndex > 0) {
				Point firstPoint = this.GetPositionFromCharIndex(firstIndex);
				Point secondPoint = this.GetPositionFromCharIndex(secondIndex);
				line_height = secondPoint.Y - firstPoint.Y;
			} else {
				line_height = this.SelectionFont.Height + 5;
			}
			return line_height;

		}

		private int GetActualColumnIndex() {
			// Zero-based column. Example: caret at char 17 on a line starting at char 12 gives
			// column 5.
			return this.SelectionStart - this.GetFirstCharIndexOfActualLine();
		}

		public string GetActualLineText() {
			int line = this.GetActualLineIndex();
			string text = this.Text;
			int hardLine = text.Substring(0, Math.Min(this.SelectionStart, text.Length)).Split('\n').Length - 1;
			string[] allLines = this.Lines;
			if (line >= 0 && hardLine < allLines.Length) {
				return allLines[hardLine];
			}
			return string.Empty;
		}

		/// <summary>
		/// Get the first  visible line number on the control.
		/// </summary>
		/// <returns>The index of the first visible line in 
		/// the control.<P>
		/// Note there is a bit of sremantic note in that the first visible
		/// line in the control may be the same as the current line.
		/// In that case, the index returned should be the same as
		/// GetLineFromCharIndexof(SelectionStart);
		/// </returns>
		public int GetFirstVisibleLineIndex() {
			return SendMessage(this.Handle, EM_GETFIRSTVISIBLELINE, -1, 0);
		}

		/// <summary>
		/// Get the number of lines in the control.
		/// </summary>
		/// <returns>The number of lines.</returns>
		public int GetLineCount() {
			return SendMessage(this.Handle, EM_GETLINECOUNT, -1, 0);
		}

		/// <summary>
		/// Returns the length of the line at lineIndex.
		/// </summary>
		/// <param name="lineIndex">The index of the line to get the
		/// length of.</param>
		/// <returns></returns>
		public int GetLengthOfLine(int lineIndex) {
			// An index out of range, including -1, falls back to the line that holds the caret.
			// Empty text gives 0.
			int lines = this.Lines.Length;
			if ((lineIndex < lines) && (lineIndex >= 0)) {
				return this.Lines[lineIndex].Length;
			} else if (this.Lines.Length != 0) {
				return this.GetActualLineText().Length;
			}
			return 0;
		}

		/// <summary>
		/// Gets the keyword at the current caret position.
		/// </summary>
		/// <param name="keyword">The keyword.</param>
		/// <param name="keywordCharIndex">The keyword is the dot-notation
		/// e.g. this.keywordList, the keywordCharIndex would be the index
		/// to 'this'.</param>
		/// <returns>True if the current caret position is over a keyword. False
		/// if not.</returns>
		public bool GetKeywordAtCurrentPos(out string keyword, out int keywordCharIndex) {
			return this.GetKeywordAtCharIndex(this.SelectionStart, out keyword, out keywordCharIndex);
		}

		/// <summary>
		/// Gets the keyword at the specified char index.
		/// </summary>
		/// <param name="charIndex">The char index.</param>
		/// <param name="keyword">The keyword.</param>
		/// <param name="keywordCharIndex">The keyword is the dot-notation
		/// e.g. this.keywordList, the keywordCharIndex would be the index
		/// to 'this'.</param>
		/// <returns>True if the specified char index is over a keyword. False
		/// if not.</returns>
		public bool GetKeywordAtCharIndex(int charIndex, out string keyword, out int keywordCharIndex) {
			// Without a highlighter, the result is false and keywordCharIndex is -1.
			if (this.syntaxHighlighter != null) {
				return this.syntaxHighlighter.GetKeywordAt(charIndex, out keyword, out keywordCharIndex);
			} else {
				keyword = null;
				keywordCharIndex = -1;
				return false;
			}
		}
	}

	/// <summary>
	/// Colours one RichTextBox by selecting each word and setting its colour. The caller's
	/// selection is saved and restored around this.
	/// </summary>
	public class SyntaxHighlighter {
		/// <summary>
		/// "\b\w" matches the first character of a word and "\w\b" the last. Searching right to
		/// left finds the nearest word start before a position, so a caret just behind a word still
		/// finds that word.
		/// </summary>
		private static readonly System.Text.RegularExpressions.Regex _wordStartBackwardsRegex = new System.Text.RegularExpressions.Regex(@"\b\w", System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.RightToLeft);
		private static readonly System.Text.RegularExpressions.Regex _wordStartRegex = new System.Text.RegularExpressions.Regex(@"\b\w", System.Text.RegularExpressions.RegexOptions.Compiled);
		private static readonly System.Text.RegularExpressions.Regex _wordEndRegex = new System.Text.RegularExpressions.Regex(@"\w\b", System.Text.RegularExpressions.RegexOptions.Compiled);

		private string[] _keywords;
		/// <summary>
		/// Used as a set; the stored values are always null.
		/// </summary>
		private System.Collections.Generic.SortedList<string, object> _keywordLookup;
		private System.Windows.Forms.RichTextBox _richTextBox;
		private Color _keywordColor = Color.Blue;
		private Color _nonKeywordColor = Color.Black;
		private RichTextBoxUpdater _updater = new RichTextBoxUpdater();
		private int _updating;
		private int _selectionStart;
		private int _selectionLength;
		private Color _selectionColor;
		private bool _caseInsensitive = true;

		private bool _isHighlighting;


		/// <summary>
		/// The box is assigned, and all its text coloured, before TextChanged is subscribed.
		/// </summary>
		public SyntaxHighlighter(RichTextBox textBox) {
			this.RichTextBox = textBox;
			this.RichTextBox.HandleCreated += new EventHandler(RichTextBox_HandleCreated);
			this.RichTextBox.HandleDestroyed += new EventHandler(RichTextBox_HandleDestroyed);
			this.RichTextBox.TextChanged += new EventHandler(RichTextBox_TextChanged);
		}


		private void RichTextBox_HandleDestroyed(object sender, EventArgs e) {
			this.RichTextBox.TextChanged += new EventHandler(RichTextBox_TextChanged);
		}

		private void RichTextBox_HandleCreated(object sender, EventArgs e) {
			this.RichTextBox.TextChanged -= new EventHandler(RichTextBox_TextChanged);
		}

		/// <summary>
		/// Typing recolours only the word at the caret. Changes made while colouring are skipped to
		/// avoid recursion.
		/// </summary>
		private void RichTextBox_TextChanged(object sender, EventArgs e) {
			if (!this._isHighlighting) {
				this.HighlightAtCursor();
			}
		}


		private void HighlightAtCursor() {
			int charIndex = this._richTextBox.SelectionStart;
			this.HilightAt(charIndex);
		}

		/// <summary>
		/// The keywords that will be highlighted.
		/// </summary>
		public string[] Keywords {
			get { return this._keywords; }
			set {
				// Compared by reference. Editing the same array in place and assigning it again
				// neither rebuilds the lookup nor recolours.
				if (this._keywords != value) {
					this._keywords = value;
					this._keywordLookup = null;
					this.HighlightAll();
				}
			}
		}

		/// <summary>
		/// Thk keyword lookup.
		/// </summary>
		protected System.Collections.Generic.SortedList<string, object> KeywordLookup {
			get {
				// Built lazily, so the comparer reflects CaseInsensitive at build time.
				if (this._keywordLookup == null) {
					this._keywordLookup = BuildKeywordLookup(this._keywords);
				}
				return this._keywordLookup;
			}
		}

		/// <summary>
		/// Whether or not we should build a case-insensitive scanner/keyword lookup.
		/// Default is case-insensitive.
		/// </summary>
		public bool CaseInsensitive {
			get { return this._caseInsensitive; }
			set {
				if (value != this._caseInsensitive) {
					this._caseInsensitive = value;
					// If the lookup was never built, the next access uses the new comparer, so
					// nothing needs rebuilding now.
					if (this._keywordLookup != null) {
						this._keywordLookup = null;
						this.HighlightAll();
					}
				}
			}
		}

		private System.Collections.Generic.SortedList<string, object> BuildKeywordLookup
			(string[] keywords) {
			StringComparer comparer = StringComparer.Ordinal;
			if (this._caseInsensitive) {
				comparer = StringComparer.OrdinalIgnoreCase;
			}

			SortedList<string, object> keywordLookup = new SortedList<string, object>(comparer);
			if (keywords != null) {
				foreach (string keyword in keywords) {
					// The indexer overwrites duplicate keywords instead of throwing as Add would.
					// A null array gives an empty lookup, so no word counts as a keyword.
					keywordLookup[keyword] = null;
				}
			}

			return keywordLookup;
		}

		/// <summary>
		/// Gets or sets the color of the keyword text.
		/// </summary>
		public Color KeywordColor {
			get { return this._keywordColor; }
			// Changing a colour does not recolour existing text; only later colouring uses it.
			set { this._keywordColor = value; }
		}

		/// <summary>
		/// Gets or sets the color of the non-keyword text.
		/// </summary>
		public Color NonKeywordColor {
			get { return this._nonKeywordColor; }
			set { this._nonKeywordColor = value; }
		}

		/// <summary>
		/// The text box that will be color-syntax-highlighted.
		/// </summary>
		public RichTextBox RichTextBox {
			get { return this._richTextBox; }
			set {
				this._richTextBox = value;
				this.HighlightAll();
			}
		}

		/// <summary>
		/// Get the a team of text and its starting char index from charIndex.
		/// If the char at charIndex is not a word character, return the word following
		/// it and set wordStartcharIndex to the starting char index of that word.
		/// </summary>
		/// <param name="charIndex">The index of the char to begin looking.
		/// word characters could be: \w[a-zA-Z_0-9]\b</param>
		/// <param name="word">The word.</param>
		/// <param name="wordStartCharIndex">The char index for the beginning of the
		/// the word.</param>
		/// <returns>True if the word is found, false otherwise.</returns>
		public bool GetNextWord(int charIndex, out string word, out int wordStartCharIndex) {
			bool foundWord = false;
			word = null;
			wordStartCharIndex = -1;
			string searchText = this.RichTextBox.Text;
			// From inside a word there is no boundary, so the search moves on to the next word.
			// Example: in "IF x", starting at 0 gives "IF" and starting at 1 gives "x" at 3.
			System.Text.RegularExpressions.Match m = _wordStartRegex.Match(searchText, charIndex);
			if (m.Success) {
				wordStartCharIndex = m.Index;
				int wordEndCharIndex = charIndex;
				m = _wordEndRegex.Match(searchText, wordStartCharIndex);
				if (m.Success) {
					wordEndCharIndex = m.Index;
					// m.Index is the word's last character, so the length is end - start + 1.
					word = searchText.Substring(wordStartCharIndex, wordEndCharIndex - wordStartCharIndex + 1);
					foundWord = true;
				}
			}
			return foundWord;
		}

		/// <summary>
		/// Gets the word plus its starting char index at the character index.
		/// </summary>
		/// <param name="charIndex">The char index for where to search the word.</param>
		/// <param name="word">The word at the specified char index..</param>
		/// <param name="wordStartCharIndex">The char index of the first character in word.</param>
		/// <returns>True if there is a word at the specified char index, false otherwise.</returns>
		public bool GetWordAt(int charIndex, out string word, out int wordStartCharIndex) {
			bool foundWord = false;
			word = null;
			wordStartCharIndex = -1;
			string searchText = this.RichTextBox.Text;
			// Example: in "IF x" with charIndex 2, right after "IF", the match is "I" at 0 and the
			// word is "IF". A caret after trailing spaces still yields the preceding word.
			System.Text.RegularExpressions.Match m = _wordStartBackwardsRegex.Match(searchText, charIndex);
			if (m.Success) {
				wordStartCharIndex = m.Index;
				int wordEndCharIndex = charIndex - 1;
				m = _wordEndRegex.Match(searchText, wordStartCharIndex);
				if (m.Success) {
					wordEndCharIndex = m.Index;
					word = searchText.Substring(wordStartCharIndex, wordEndCharIndex - wordStartCharIndex + 1);
					foundWord = true;
				}
			}
			return foundWord;
		}
		/// <summary>
		/// Get the keyword and its starting char index at the character index..
		/// </summary>
		/// <param name="charIndex">The char index for where to search the keyword.</param>
		/// <param name="keyword">The keyword at the specified char index..</param>
		/// <param name="keywordStartCharIndex">The char index of the first character in keyword.</param>
		/// <returns>True if there is a keyword at the specified char index, false otherwise.</returns>
		public bool GetKeywordAt(int charIndex, out string keyword, out int keywordStartCharIndex) {
			bool wordIsKeyword = false;
			keyword = null;
			keywordStartCharIndex = -1;
			string word = null;
			int wordStartCharIndex = -1;
			if (this.GetWordAt(charIndex, out word, out wordStartCharIndex)) {
				// Whether case matters follows CaseInsensitive through the lookup's comparer.
				if (this.KeywordLookup.ContainsKey(word)) {
					keyword = word;
					keywordStartCharIndex = wordStartCharIndex;
					wordIsKeyword = true;
				}
			}
			return wordIsKeyword;
		}
		/// <summary>
		/// Get the next keyword and its starting char index from charIndex.
		/// If the char at charIndex is not a keyword character, return the keyword following
		/// it and set keywordStartcharIndex to the starting char index of that keyword.
		/// </summary>
		/// <param name="charIndex">The index of the char to begin looking.</param>
		/// <param name="keyword">The keyword.</param>
		/// <param name="keywordStartCharIndex">The char index for the beginning of the
		/// the keyword.</param>
		/// <returns>True if the keyword is found, false otherwise.</returns>
		public bool GetNextKeyword(int charIndex, out string keyword, out int keywordStartCharIndex) {
			bool wordIsKeyword = false;
			keyword = null;
			keywordStartCharIndex = -1;
			string word = null;
			int wordStartCharIndex = -1;
			if (this.GetNextWord(charIndex, out word, out wordStartCharIndex)) {
				if (this.KeywordLookup.ContainsKey(word)) {
					keyword = word;
					keywordStartCharIndex = wordStartCharIndex;
					wordIsKeyword = true;
				}
			}
			return wordIsKeyword;
		}

		/// <summary>
		/// Is this content being updated programmatically. If so it shouldn't
		/// be considered dirty.
		/// </summary>
		public bool IsHighlighting {
			get { return _isHighlighting; }
		}
		/// <summary>
		/// Highlights all the keywords in the text box.
		/// Colors the keywords with _keywordColor
		/// Colors the words in-between keywords with _nonKeywordColor
		/// </summary>
		public void HighlightAll() {
			int offset = 0;
			string word;
			int wordStart;
			try {
				// The flag is set before the selection moves, so TextChanged handlers treat this
				// work as programmatic.
				this._isHighlighting = true;
				this.BeginUpdate();
				while (this.GetNextWord(offset, out word, out wordStart)) {
					bool wordIsKeyword = this.IsKeyword(word);
					Color wordColor = wordIsKeyword ? this.KeywordColor : this.NonKeywordColor;
					int wordLength = word.Length;
					this.SetWordColor(wordColor, wordStart, wordLength);
					offset += word.Length;
				}
			} finally {
				// Colour changes must not become undo steps. ClearUndo empties the whole undo
				// history, including typed text.
				this.RichTextBox.ClearUndo();
				this.EndUpdate();
				// Cleared last, after EndUpdate has restored the selection and the event mask.
				this._isHighlighting = false;
			}
		}

		/// <summary>
		/// Colors the keyword or non-keyword word at the specified char index with the appropriate
		/// color.
		/// </summary>
		/// <param name="charIndex">The char index for where to do the highlighting.</param>
		public void HilightAt(int charIndex) {
			string word = null;
			int wordStart = -1;
			if (this.GetWordAt(charIndex, out word, out wordStart)) {
				bool wordIsKeyword = this.IsKeyword(word);
				Color wordColor = wordIsKeyword ? this.KeywordColor : this.NonKeywordColor;
				int wordLength = word.Length;
				try {
					this._isHighlighting = true;
					this.BeginUpdate();
					this.SetWordColor(wordColor, wordStart, wordLength);
					string text = this.RichTextBox.Text;
					int wordEnd = wordStart + wordLength - 1;
					// Covers a separator typed inside a word. Example: "ENDIF" becomes "END IF"
					// with the caret at 4. The word found is "END", ending at 2; 4 - 2 == 2 and
					// text[4] is 'I', so "IF" is recoloured through index 5.
					bool checkNextPosition =
						(charIndex < text.Length && charIndex - 2 == wordEnd && Char.IsLetterOrDigit(text[charIndex]));
					if (checkNextPosition) {
						this.HilightAt(charIndex + 1);
					}
				} finally {
					this.RichTextBox.ClearUndo();
					this.EndUpdate();
					this._isHighlighting = false;
				}
			}
		}

		/// <summary>
		/// Moves the selection. BeginUpdate saved the caller's selection so that EndUpdate can put
		/// it back.
		/// </summary>
		private void SetWordColor(Color wordColor, int wordStart, int wordLength) {
			this.RichTextBox.SelectionStart = wordStart;
			this.RichTextBox.SelectionLength = wordLength;
			this.RichTextBox.SelectionColor = wordColor;
		}

		/// <summary>
		/// Checks to see if the parameter text is considered a keyword.
		/// </summary>
		/// <param name="keyword">The word to check whether its a keyword or not.</param>
		/// <returns>Returns true, if the given keyword is a known keyword.</returns>
		public bool IsKeyword(string keyword) {
			return this.KeywordLookup.ContainsKey(keyword);
		}


		/// <summary>
		/// Unfortunately need to provide custom version of updating.
		/// </summary>
		public void BeginUpdate() {
			// Only the outermost call saves the selection and suspends the control; nested calls
			// only count.
			this._updating++;
			if (this._updating > 1) {
				return;
			}
			this._selectionStart = this.RichTextBox.SelectionStart;
			this._selectionLength = this.RichTextBox.SelectionLength;
			this._selectionColor = this.RichTextBox.SelectionColor;
			this._updater.BeginUpdate(this.RichTextBox);
		}

		/// <summary>
		/// Unfortunately need to provide custom version of updating.
		/// </summary>
		public void EndUpdate() {
			this._updating--;
			if (this._updating > 0) {
				return;
			}
			// Restoring SelectionColor on an empty selection sets the colour for the next typed
			// characters. Typing therefore continues in the colour in effect before colouring
			// began.
			this.RichTextBox.SelectionLength = this._selectionLength;
			this.RichTextBox.SelectionStart = this._selectionStart;
			this.RichTextBox.SelectionColor = this._selectionColor;
			this._updater.EndUpdate(this.RichTextBox);
			// Turning WM_SETREDRAW back on does not repaint by itself, so the control is
			// invalidated.
			this.RichTextBox.Invalidate();
		}
	}

	public class RichTextBoxUpdater {
		/// <summary>
		/// EM_SETEVENTMASK with mask 0 stops change notifications and returns the previous mask.
		/// WM_SETREDRAW with 0 stops painting.
		/// </summary>
		private const int EM_SETEVENTMASK = 0x0400 + 49;
		private const int WM_SETREDRAW = 0xB;

		[DllImport("user32", CharSet = CharSet.Auto)]
		private static extern int SendMessage(HandleRef hWnd, int msg, int wParam, int lParam);

		/// <summary>
		/// Nesting counter. Only the outermost Begin/End pair sends messages.
		/// </summary>
		private int updating = 0;
		private int oldEventMask;

		public void BeginUpdate(RichTextBox rtb) {
			this.updating++;
			if (this.updating > 1) {
				return;
			}
			// HandleRef keeps the control alive during the call. The returned mask is put back in
			// EndUpdate.
			this.oldEventMask = SendMessage(new HandleRef(rtb, rtb.Handle), EM_SETEVENTMASK, 0, 0);
			SendMessage(new HandleRef(rtb, rtb.Handle), WM_SETREDRAW, 0, 0);
		}

		public void EndUpdate(RichTextBox rtb) {
			this.updating--;
			if (this.updating > 0) {
				return;
			}
			// Reverses BeginUpdate: painting resumes, then the saved notification mask is
			// restored.
			SendMessage(new HandleRef(rtb, rtb.Handle), WM_SETREDRAW, 1, 0);
			SendMessage(new HandleRef(rtb, rtb.Handle), EM_SETEVENTMASK, 0, this.oldEventMask); ;
		}
	}
}
