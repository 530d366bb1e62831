/*
 * Holds the line, mark and fill states for one sample, which the dynamic-style code resets to
 * normal, compares and copies.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
	public class LineStateSettings
	{
		public LineStateSettings()
		{
			ResetStates();
		}

		public LineStateSettings(Linestate lineState, Linestate markState, Linestate fillState)
		{
			this.LineState = lineState;
			this.MarkState = markState;
			this.FillState = fillState;
		}

		/// <summary>
		/// CloneSettings ignores null, so a null argument leaves all three properties at the
		/// Linestate default value rather than the normal states.
		/// </summary>
		public LineStateSettings(LineStateSettings cloneSettings)
		{
			CloneSettings(cloneSettings);
		}

		public Linestate LineState { get; set; }
		public Linestate MarkState { get; set; }
		public Linestate FillState { get; set; }

		public void ResetStates()
		{
			this.LineState = Linestate.NormalLine;
			this.MarkState = Linestate.NormalMark;
			this.FillState = Linestate.NormalFill;
		}

		/// <summary>
		/// Order is line, mark, fill; IsEqual(Linestate[]) expects that order and returns false for
		/// any length other than 3.
		/// </summary>
		public Linestate[] ToArray()
		{
			return new Linestate[] { LineState, MarkState, FillState };
		}

		public bool IsEqual(Linestate[] lineStates)
		{
			if (lineStates.Length == 3)
			{
				return (lineStates[0] == LineState) && (lineStates[1] == MarkState) && (lineStates[2] == FillState);
			}
			return false;
		}

		public bool IsEqual(LineStateSettings settings)
		{
			return (LineState == settings.LineState) && (MarkState == settings.MarkState) && (FillState == settings.FillState);
		}

		public void CloneSettings(LineStateSettings cloneSettings)
		{
			if (cloneSettings != null)
			{
				LineState = cloneSettings.LineState;
				MarkState = cloneSettings.MarkState;
				FillState = cloneSettings.FillState;
			}
		}
	}
}
