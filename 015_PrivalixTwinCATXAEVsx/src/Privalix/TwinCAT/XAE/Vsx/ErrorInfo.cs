/*
 * Holds one error message with an optional file, line and column location, and formats it as a
 * compiler-style line. SetFileInfo decides which location parts ToString prints. Equals and
 * GetHashCode compare the message and all location values whatever the flags say.
 */
using System;
using System.Text;

namespace Privalix.TwinCAT.XAE.Vsx {
	public class ErrorInfo {

		// -----------------------------------------------------------------------

		public ErrorInfo() {
		}

		public ErrorInfo(string errorMessage) {
			Message = errorMessage;
		}

		// -----------------------------------------------------------------------

		public int Column {
			get;
			private set;
		}

		public string FileName {
			get;
			private set;
		}

		public bool IsFileInfoSet {
			get;
			private set;
		}

		public bool IsLineInfoSet {
			get;
			private set;
		}

		public string Message {
			get;
			set;
		}
		
		public int Line {
			get;
			private set;
		}
		// -----------------------------------------------------------------------

		#region IEquatable<ErrorInfo>

		public override int GetHashCode() {
			int hash = Line ^ (Column << 16);
			if (Message != null) {
				hash ^= Message.GetHashCode();
			}
			if (FileName != null) {
				hash ^= FileName.GetHashCode();
			}
			return hash;
		}

		public override bool Equals(object obj) {
			ErrorInfo other = obj as ErrorInfo;
			if (other != null) {
				return Equals(other);
			}
			return false;
		}

		public bool Equals(ErrorInfo other) {
			return other != null && Message == other.Message && FileName == other.FileName && Line == other.Line && Column == other.Column;
		}

		#endregion

		// -----------------------------------------------------------------------

		#region Functions

		public void SetFileInfo(string fileName) {
			if (fileName != null) {
				FileName = fileName;
				IsFileInfoSet = true;
				// Line and Column keep any earlier values, so they still count in Equals even
				// though ToString now leaves them out.
				IsLineInfoSet = false;
			}
		}

		public void SetFileInfo(string fileName, int line, int column) {
			// A null file name leaves every field unchanged, and the line and column passed in are
			// dropped too.
			if (fileName != null) {
				FileName = fileName;
				IsFileInfoSet = true;
				Line = line;
				Column = column;
				IsLineInfoSet = true;
			}
		}

		public override string ToString() {
			StringBuilder builder = new StringBuilder();

			if (IsFileInfoSet == true) {
				if (IsLineInfoSet == true) {
					builder.AppendFormat("{0}({1},{2}): ", FileName, Line, Column);
				}
				else {
					builder.AppendFormat("{0}: ", FileName);
				}
			}

			builder.Append("error: ");
			builder.Append(Message);

			return builder.ToString();
		}

		#endregion

	}
}
