using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CalreTra.TcDriveManagerUI.Views;

public class VelocityCtrlView : UserControl, IComponentConnector
{
	internal Button joint0;

	internal Button btnVRamp;

	internal DMParaEditorView txtVeloFeedback;

	internal DMParaEditorView txtEffVeloCmdValue;

	internal Button btnVLimit;

	internal Button btnStandStill;

	internal Button joint1;

	internal DMParaEditorView txtVeloErr;

	internal Button btnPI;

	internal Button btnVeloGen;

	internal Button btnTSset;

	internal DMParaEditorView txtTAct;

	internal DMParaEditorView txtPActFb1;

	internal Button jointPosFb;

	internal DMParaEditorView txtVSetAdd;

	internal DMParaEditorView txtVSet;

	internal Button btnVCal;

	internal Button switchWithVCtrl;

	private bool _contentLoaded;

	public VelocityCtrlView()
	{
		InitializeComponent();
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.4.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/TcDriveManager2UI;V1.1.64.0;component/views/velocityctrlview.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.4.0")]
	internal Delegate _CreateDelegate(Type delegateType, string handler)
	{
		return Delegate.CreateDelegate(delegateType, this, handler);
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.4.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			joint0 = (Button)target;
			break;
		case 2:
			btnVRamp = (Button)target;
			break;
		case 3:
			txtVeloFeedback = (DMParaEditorView)target;
			break;
		case 4:
			txtEffVeloCmdValue = (DMParaEditorView)target;
			break;
		case 5:
			btnVLimit = (Button)target;
			break;
		case 6:
			btnStandStill = (Button)target;
			break;
		case 7:
			joint1 = (Button)target;
			break;
		case 8:
			txtVeloErr = (DMParaEditorView)target;
			break;
		case 9:
			btnPI = (Button)target;
			break;
		case 10:
			btnVeloGen = (Button)target;
			break;
		case 11:
			btnTSset = (Button)target;
			break;
		case 12:
			txtTAct = (DMParaEditorView)target;
			break;
		case 13:
			txtPActFb1 = (DMParaEditorView)target;
			break;
		case 14:
			jointPosFb = (Button)target;
			break;
		case 15:
			txtVSetAdd = (DMParaEditorView)target;
			break;
		case 16:
			txtVSet = (DMParaEditorView)target;
			break;
		case 17:
			btnVCal = (Button)target;
			break;
		case 18:
			switchWithVCtrl = (Button)target;
			break;
		default:
			_contentLoaded = true;
			break;
		}
	}
}
