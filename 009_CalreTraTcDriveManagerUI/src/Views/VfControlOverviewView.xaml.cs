using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CalreTra.TcDriveManagerUI.Views;

public class VfControlOverviewView : UserControl, IComponentConnector
{
	internal Button btnVset;

	internal Button btnPset;

	internal Button joint0;

	internal Button btnPCtrl;

	internal Button switchWithVCtrl;

	internal Button joint1;

	internal Button btnVRamp;

	internal Button btnVLimit;

	internal Button joint2;

	internal Button btnStandstillMagnet;

	internal Button btnVfChart;

	internal Button btnUCal;

	internal Button btnStallProtection;

	internal Button btnASMAccelCtrl;

	internal TextBox btnCurrentCal;

	internal Button btnSlipCompensation;

	internal TextBox btnMotormodel;

	internal TextBox btnPositionCal;

	internal Button btnUact;

	internal Button btnIact;

	internal Button btnPactFb2;

	internal Button switchWithStallProtTop;

	internal Button switchWithStallProtBottom;

	internal Button switchWithAccelCtrlTop;

	internal Button switchWithAccelCtrlBottom;

	internal Button switchWithSlipCompenTop;

	internal Button switchWithSlipCompenBottom;

	internal Button btnPosAct;

	internal Button switchWithPactFb2Top;

	internal Button switchWithPactFb2Bottom;

	private bool _contentLoaded;

	public VfControlOverviewView()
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
			Uri resourceLocator = new Uri("/TcDriveManager2UI;V1.1.64.0;component/views/vfcontroloverviewview.xaml", UriKind.Relative);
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
			btnVset = (Button)target;
			break;
		case 2:
			btnPset = (Button)target;
			break;
		case 3:
			joint0 = (Button)target;
			break;
		case 4:
			btnPCtrl = (Button)target;
			break;
		case 5:
			switchWithVCtrl = (Button)target;
			break;
		case 6:
			joint1 = (Button)target;
			break;
		case 7:
			btnVRamp = (Button)target;
			break;
		case 8:
			btnVLimit = (Button)target;
			break;
		case 9:
			joint2 = (Button)target;
			break;
		case 10:
			btnStandstillMagnet = (Button)target;
			break;
		case 11:
			btnVfChart = (Button)target;
			break;
		case 12:
			btnUCal = (Button)target;
			break;
		case 13:
			btnStallProtection = (Button)target;
			break;
		case 14:
			btnASMAccelCtrl = (Button)target;
			break;
		case 15:
			btnCurrentCal = (TextBox)target;
			break;
		case 16:
			btnSlipCompensation = (Button)target;
			break;
		case 17:
			btnMotormodel = (TextBox)target;
			break;
		case 18:
			btnPositionCal = (TextBox)target;
			break;
		case 19:
			btnUact = (Button)target;
			break;
		case 20:
			btnIact = (Button)target;
			break;
		case 21:
			btnPactFb2 = (Button)target;
			break;
		case 22:
			switchWithStallProtTop = (Button)target;
			break;
		case 23:
			switchWithStallProtBottom = (Button)target;
			break;
		case 24:
			switchWithAccelCtrlTop = (Button)target;
			break;
		case 25:
			switchWithAccelCtrlBottom = (Button)target;
			break;
		case 26:
			switchWithSlipCompenTop = (Button)target;
			break;
		case 27:
			switchWithSlipCompenBottom = (Button)target;
			break;
		case 28:
			btnPosAct = (Button)target;
			break;
		case 29:
			switchWithPactFb2Top = (Button)target;
			break;
		case 30:
			switchWithPactFb2Bottom = (Button)target;
			break;
		default:
			_contentLoaded = true;
			break;
		}
	}
}
