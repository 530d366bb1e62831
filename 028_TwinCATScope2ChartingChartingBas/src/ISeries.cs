/*
 * Contract for a 2D plot series. It holds float zero and shift offsets, styling for pen, colour,
 * dash, marks, caps and fill, and point storage fed with PointF values and optional linestate
 * pairs. Hit testing, rectangle intersection, a selected index range and the current interaction
 * mode serve mouse work on the series.
 */
using System;
using System.Drawing;

namespace TwinCAT.Scope2.Charting.ChartingBase {
	public interface ISeries : IDisposable {

		float XZero { get; set; }

		float YZero { get; set; }

		float XShift { get; set; }

		float YShift { get; set; }
		
		bool XInvert { get; set; }
		
		/// <summary>
		/// Pen sits beside separate LineWidth, Color and Dashstyle properties, and only LineWidth
		/// has a change event.
		/// </summary>
		Pen Pen { get; set; }
		
		float LineWidth { get; set; }

		event EventHandler LineWidthChanged;
		
		float BoldFactor { get; set; }

		float MediumBoldFactor { get; set; }

		Color Color { get; set; }

		System.Drawing.Drawing2D.DashStyle Dashstyle { get; set; }
		
		float[] Dashpattern { get; set; }

		bool Antialias { get; set; }
		
		bool Marks { get; set; }
		
		float MarkSize { get; set; }
		
		Color MarkColor { get; set; }
		
		bool StartCap { get; set; }
		
		bool EndCap { get; set; }
		
		float CapSize { get; set; }
		
		Color CapColor { get; set; }
		
		bool Visible { get; set; }

		void ClearValues(bool noInvalidate = false);

		void AddValue(float xItem, float yItem, LinestateIndexPair lst = null);

		void AddValues(PointF[] points, LinestateIndexPair[] lsts = null);

		void InsertValue(float xItem, float yItem, LinestateIndexPair lst = null);

		void InsertValues(PointF[] points, LinestateIndexPair[] lsts = null);

		void RemoveValues(int begin, int end);
		
		Range<int> SelectedRange { get; set; }
		
		Color FillColor { get; set; }

		GraphFillMode LineFillMode { get; set; }

		void RefreshHighlightStyle(Color highlightColor, float boldFactor);

		/// <summary>
		/// Refreshing the line states after assigning a line state index list to the series changes the mask. It then has to be enforced by invoking this routine. 
		/// </summary>
		void RefreshLineStates(LinestateIndexPair[] lsts);

		/// <summary>
		/// The point is passed by ref, so the callee may change it. Callers must pass a variable or
		/// field, not a property.
		/// </summary>
		int HitPoint(ref Point point, bool snapIn);

		bool Intersect(Rectangle intersectRectangle);

		Interactions Interaction { get; set; }
	}
}
