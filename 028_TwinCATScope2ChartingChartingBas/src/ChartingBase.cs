using System;
using System.Drawing;

using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;

namespace TwinCAT.Scope2.Charting.ChartingBase {
	#region Enums

	/// <summary>
	/// Defines the graph type to use.
	/// </summary>
	public enum SeriesTypes {
		/// <summary>
		/// The member order sets each value, from Line = 0 to Stair_YBased = 9, so inserting a
		/// member in the middle shifts every later value.
		/// </summary>
		Line, Bar, Stair, Gantt, ExtendedLine, RoundShape, Bar_Horizontal, MarksOnly, InteractionShape, Stair_YBased
	}

	/// <summary>
	/// Any generic mark type supported by all Chart routines.
	/// </summary>
	[Flags()]
	public enum MarkerType : uint {
		/// <summary>
		/// Each value is a single bit, so marks can be combined, for example Circle | Cross = 9.
		/// None (0) means no mark bits are set.
		/// </summary>
		None = 0, Circle = 1, Marker = 2, Fill = 4, Cross = 8 
	}

	/// <summary>
	/// Scaling mode for the scaling engine
	/// </summary>
	public enum ScaleModes {
		/// <summary>
		/// Will grow where data or the graph has grown and will remain unchanged after data or graph has shrinked. 
		/// </summary>
		AutoGrowOnly,
		/// <summary>
		/// Will grow or shrink where data or the graph has grown or shrinked. 
		/// </summary>
		AutoGrowNShrink, 
		/// <summary>
		/// The axis will grow if any data exceeds the set range. 
		/// </summary>
		MinMaxGrowOnly,
		/// <summary>
		/// Perform no autoscaling, use the provided labels only
		/// </summary>
		MinMax,
		/// <summary>
		/// Perform no autoscaling, ensure "0" (zero) is in range.
		/// </summary>
		MinMaxAbs,
		/// <summary>
		/// Use autoscaling, ensure "0" (zero) is in range.
		/// </summary>
		ZeroAutoGrowNShrink,
		/// <summary>
		/// Synchronize the range of x and y axis to display a correct aspect ratio
		/// </summary>
		SynchronizeXY, 
		/// <summary>
		/// Use autoscaling where data or the graph has grown. No shrinking is permitted, ensure "0" (zero) is in range.
		/// </summary>
		ZeroAutoGrowOnly 
	};

	/// <summary>
	/// This enum populates different mouse modes for the chart control
	/// </summary>
	public enum MouseMode {
		None, 
		Panning, 
		PanningHorizontalOnly, 
		PanningVerticalOnly,
		Zoom, 
		ZoomHorizontalOnly, 
		ZoomVerticalOnly, 
		Cursor, 
		ToolTip,
		Select,
		Transform,
		Modify,
		AddMarker
	}

	/// <summary>
	/// Format types for proper line labeling
	/// </summary>
	public enum LabelFormatType { 
		NumericLarge, NumericShort, TimeSpan, DateTime, DateTimeCustomFormat, NumericNonScientific
	}

	/// <summary>
	/// Defines how the tooltip is handled by the Graph
	/// </summary>
	public enum ShowToolTip {
		Invisible, VisibleIfSpaceToSmall, AlwaysVisible
	}

	/// <summary>
	/// Offset here is separate from Interactions.Offset. The two enums have different values.
	/// </summary>
	public enum Transformations { 
		None, Curve, Offset, Height
	}

	#endregion

	#region Structs

	/// <summary>
	/// The fields follow the native Win32 ICONINFO structure. Sequential layout keeps them in that
	/// order for interop, so do not reorder or retype them. The bool field marshals as a 4-byte
	/// Win32 BOOL by default.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct IconInfo {
		public bool fIcon;
		public Int32 xHotspot;
		public Int32 yHotspot;
		public IntPtr hbmMask;
		public IntPtr hbmColor;
	}

	#endregion
	#region Interactions

	/// <summary>
	/// Interaction type for real time x/y manipulation
	/// </summary>
	public enum Interactions {
		/// <summary>
		/// No interacation
		/// </summary>
		None,
		/// <summary>
		/// Set the start datapoint of this interaction
		/// </summary>
		SetStart, 
		/// <summary>
		/// Set the end datapoint of this interaction
		/// </summary>
		SetEnd, 
		/// <summary>
		/// Stretch the interaction real time
		/// </summary>
		Stretch, 
		/// <summary>
		/// Slide the interaction real time along the x axis
		/// </summary>
		Offset, 
		/// <summary>
		/// While selecting an area for scaling, yet preventing it, the start may be moved
		/// </summary>
		MoveSelectionStart, 
		/// <summary>
		/// While selecting an area for scaling, yet preventing it, the end may be moved
		/// </summary>
		MoveSelectionEnd,
		/// <summary>
		/// In the case continuing a transformation, previous settings may stay
		/// </summary>
		ContinueTransform,
		/// <summary>
		/// Moves, cuts and extends of a selection, and the modifications of a fusion graph.
		/// </summary>
		Up, Down, Left, Right, Cut, Extend,
		ModifyShiftPhase, ModifyShiftSelection, ModifyPhase, ModifyPulse, ModifySelection, ModifyAddOffset, ModifyFillAmplitude
	};

	#endregion

	#region Linestates

	/// <summary>
	/// Functioning as a linestate mask according to the requested logic.
	/// It is bitwise and's with the actual linestate depending on the point compared. 
	/// That way it is possible to define a general type that has only a few logic dependant changes. It is applied to a complete list.
	/// A set of 1's states a colored state, a linestate that replaces previously set states. 
	/// Colored states are used to set different plot colors.
	/// Otherwise there are different states if the linestate shall be applied to the  mark, the line or the fill mode.
	/// Note that the mark's linestates depend on the logarithmic/non logarithmic point within the list.
	/// But a set of states without any specific region may be applied which remains unchanged by this.
	/// Combined mask are either unusable or mean literally a compound mask for both operations
	/// that means either mix the operations for 2 lines on one specific point or operate one line completely on both sides the point.
	/// The states that set a property up or down should not be mixed with other states for the same property (thus color).
	/// </summary>
	[FlagsAttribute()]
	public enum Linestate : ulong {
		#region Up/Down/Both States

		/// <summary>
		/// The linestat is set to none with no changes to pen and brush
		/// </summary>
		None		= 0x000000000,	

		/// <summary>
		/// The linestate is set to normal with no changes to pen and brush
		/// </summary>
		Normal		= 0x000000001,	
 
		/// <summary>
		/// The linestate is set to bold using pen and brush hightlighting
		/// </summary>
		Bold		= 0x000000002, 

		/// <summary>
		/// MediumBold is its own bit, distinct from Bold (0x2). Setting both gives two width states
		/// for the same property, which the type summary asks not to mix.
		/// </summary>
		MediumBold	= 0x000000004,	
		
		/// <summary>
		/// Invisible carries no element bit of its own. It needs an ApplyTo* bit, as in
		/// InvisibleLine, to say what it hides.
		/// </summary>
		Invisible	= 0x000000008,	
		
		/// <summary>
		/// Up (0x10) and Down (0x20) are separate bits, so both can be set at once. The type
		/// summary asks not to combine them for the same property.
		/// </summary>
		Up			= 0x000000010,	
		
		Down		= 0x000000020,   

		/// <summary>
		/// To pen draws dashed lines, even if line is highlighted
		/// </summary>
		Dashed		= 0x000001100, 

		/// <summary>
		/// Highlight is the top bit (bit 63) of the 64-bit value. It lies far above every other
		/// state and the colour bytes, so it overlaps none of them.
		/// </summary>
		Highlight	= 0x8000000000000000,		
		
		/// <summary>
		/// This value already contains ApplyToMark (0x4000) plus 0x400, so testing for ApplyToMark
		/// on it returns true.
		/// </summary>
		MarkerArrowRight = 0x000004400,
		
		/// <summary>
		/// This value is ApplyToMark (0x4000) plus 0x800. It differs from MarkerArrowRight only in
		/// that low bit.
		/// </summary>
		MarkerArrowLeft = 0x000004800,	

		#endregion

		#region graph element mask

		/// <summary>
		/// The linestate is valid to be applied to the line
		/// </summary>
		ApplyToLine		= 0x000001000,	

		/// <summary>
		/// The linestate is valid to be applied to the fill
		/// </summary>
		ApplyToFillArea	= 0x000002000,	
		
		/// <summary>
		/// The linestate is valid to be applied to the mark
		/// </summary>
		ApplyToMark		= 0x000004000,	

		#endregion

		#region Individual Masks

		/// <summary>
		/// The linestate has the invisible flag set with ApplyToLine
		/// </summary>
		InvisibleLine	= Invisible | ApplyToLine,

		/// <summary>
		/// The linestate has the Invisible flag set with ApplyToMark
		/// </summary>
		InvisibleMark	= Invisible | ApplyToMark,

		/// <summary>
		/// The linestate has the Invisible flag set with ApplyToLine and ApplyToMark
		/// </summary>
		InvisibleLineNMark = Invisible | ApplyToMark | ApplyToLine,

		/// <summary>
		/// The linestate has the Up flag set with ApplyToLine
		/// </summary>
		LineUp			= Up | ApplyToLine,

		/// <summary>
		/// The linestate has the Down flag set with ApplyToLine
		/// </summary>
		LineDown		= Down | ApplyToLine,

		/// <summary>
		/// The linestate has the Up flag set with ApplyToMark
		/// </summary>
		MarkUp			= Up | ApplyToMark,
		
		/// <summary>
		/// The linestate has the Down flag set with ApplyToMark
		/// </summary>
		MarkDown		= Down | ApplyToMark,

		/// <summary>
		/// The linestate has the Up flag set with ApplyToLine and ApplyToMark
		/// </summary>
		LineNMarkUp		= Up | ApplyToLine | ApplyToMark,
		
		/// <summary>
		/// The linestate has the Down flag set with ApplyToLine and ApplyToMark
		/// </summary>
		LineNMarkDown	= Down | ApplyToLine | ApplyToMark,

		/// <summary>
		/// The linestate has the Normal flag set with ApplyToLine
		/// </summary>
		NormalLine		= Normal | ApplyToLine,

		/// <summary>
		/// The linestate has the Normal and Up flags set with ApplyToLine
		/// </summary>
		NormalLineUp		= Normal | ApplyToLine | Up,
		
		/// <summary>
		/// The linestate has the Normal and Down flags set with ApplyToLine
		/// </summary>
		NormalLineDown		= Normal | ApplyToLine | Down,

		/// <summary>
		/// The linestate has the Normal flag set with ApplyToMark
		/// </summary>
		NormalMark		= Normal | ApplyToMark,
		
		/// <summary>
		/// The linestate has the Normal and Up flags set with ApplyToMark
		/// </summary>
		NormalMarkUp		= Normal | ApplyToMark | Up,
		
		/// <summary>
		/// The linestate has the Normal and Down flags set with ApplyToMark
		/// </summary>
		NormalMarkDown		= Normal | ApplyToMark | Down,

		/// <summary>
		/// The linestate has the Normal flag set with ApplyToLine and ApplyToMark
		/// </summary>
		NormalLineNMark		= Normal | ApplyToLine | ApplyToMark,

		/// <summary>
		/// The linestate has the Normal and Up flags set with ApplyToLine and ApplyToMark
		/// </summary>
		NormalLineNMarkUp	= Normal | ApplyToLine | ApplyToMark | Up,

		/// <summary>
		/// The linestate has the Normal and Down flags set with ApplyToLine and ApplyToMark
		/// </summary>
		NormalLineNMarkDown	= Normal | ApplyToLine | ApplyToMark | Down,


		/// <summary>
		/// This is the only named combination that includes ApplyToFillArea. Every other composite
		/// targets only the line, the mark or both.
		/// </summary>
		NormalLineNMarkNFill	= Normal | ApplyToLine | ApplyToMark | ApplyToFillArea,

		/// <summary>
		/// The linestate has the Bold flag set with ApplyToLine
		/// </summary>
		BoldLine		= Bold | ApplyToLine,

		/// <summary>
		/// The linestate has the Bold and Up flags set with ApplyToLine
		/// </summary>
		BoldLineUp		= Bold | ApplyToLine | Up,
		
		/// <summary>
		/// The linestate has the Bold and Down flags set with ApplyToLine
		/// </summary>
		BoldLineDown		= Bold | ApplyToLine | Down,

		/// <summary>
		/// The linestate has the Bold flag set with ApplyToMark
		/// </summary>
		BoldMark		= Bold | ApplyToMark,
		
		/// <summary>
		/// The linestate has the Bold and Up flags set with ApplyToMark
		/// </summary>
		BoldMarkUp		= Bold | ApplyToMark | Up,
		
		/// <summary>
		/// The linestate has the Bold and Down flags set with ApplyToMark
		/// </summary>
		BoldMarkDown		= Bold | ApplyToMark | Down,

		/// <summary>
		/// The linestate has the Bold flag set with ApplyToLine and ApplyToMark
		/// </summary>
		BoldLineNMark		= Bold | ApplyToLine | ApplyToMark,

		/// <summary>
		/// The linestate has the Bold and Up flags set with ApplyToLine and ApplyToMark
		/// </summary>
		BoldLineNMarkUp	= Bold | ApplyToLine | ApplyToMark | Up,

		/// <summary>
		/// The linestate has the Bold and Down flags set with ApplyToLine and ApplyToMark
		/// </summary>
		BoldLineNMarkDown	= Bold | ApplyToLine | ApplyToMark | Down,

		/// <summary>
		/// The linestate has the MediumBold flag set with ApplyToLine
		/// </summary>
		MediumBoldLine		= MediumBold | ApplyToLine,

		/// <summary>
		/// The linestate has the MediumBold and Up flags set with ApplyToLine
		/// </summary>
		MediumBoldLineUp		= MediumBold | ApplyToLine | Up,
		
		/// <summary>
		/// The linestate has the MediumBold and Down flags set with ApplyToLine
		/// </summary>
		MediumBoldLineDown		= MediumBold | ApplyToLine | Down,

		/// <summary>
		/// The linestate has the MediumBold flag set with ApplyToMark
		/// </summary>
		MediumBoldMark		= MediumBold | ApplyToMark,
		
		/// <summary>
		/// The linestate has the MediumBold and Up flags set with ApplyToMark
		/// </summary>
		MediumBoldMarkUp		= MediumBold | ApplyToMark | Up,
		
		/// <summary>
		/// The linestate has the MediumBold and Down flags set with ApplyToMark
		/// </summary>
		MediumBoldMarkDown		= MediumBold | ApplyToMark | Down,

		/// <summary>
		/// The linestate has the MediumBold flag set with ApplyToLine and ApplyToMark
		/// </summary>
		MediumBoldLineNMark		= MediumBold | ApplyToLine | ApplyToMark,

		/// <summary>
		/// The linestate has the MediumBold and Up flags set with ApplyToLine and ApplyToMark
		/// </summary>
		MediumBoldLineNMarkUp	= MediumBold | ApplyToLine | ApplyToMark | Up,

		/// <summary>
		/// The linestate has the MediumBold and Down flags set with ApplyToLine and ApplyToMark
		/// </summary>
		MediumBoldLineNMarkDown	= MediumBold | ApplyToLine | ApplyToMark | Down,

		#endregion

		#region Color

		/// <summary>
		/// This state serves for setting a color, since values may not be added to a graph yet (means no colored state exists).
		/// It is render bitwise compatible for all three applications, the line, the fill color and the mark.
		/// </summary>
		Colored = (ulong)0xFFFFFF0000,

		/// <summary>
		/// This state serves for setting a color, since values may not be added to a graph yet (means no colored state exists).
		/// It is render bitwise compatible for all three applications, the line, the fill color and the mark.
		/// </summary>
		ColoredRed = (ulong)0xFF00000000,

		/// <summary>
		/// This state serves for setting a color, since values may not be added to a graph yet (means no colored state exists).
		/// It is render bitwise compatible for all three applications, the line, the fill color and the mark.
		/// </summary>
		ColoredGreen = (ulong)0x00FF000000,

		/// <summary>
		/// This state serves for setting a color, since values may not be added to a graph yet (means no colored state exists).
		/// It is render bitwise compatible for all three applications, the line, the fill color and the mark.
		/// </summary>
		ColoredBlue = (ulong)0x0000FF0000,

		/// <summary>
		/// The color states only are set thus transparent no color is set
		/// </summary>
		Transparent	= 0xFF0000000000,
		
		#endregion
	}
	#endregion

}
