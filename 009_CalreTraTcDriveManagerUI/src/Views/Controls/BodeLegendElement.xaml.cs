using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace CalreTra.TcDriveManagerUI.Views.Controls;

public class BodeLegendElement : UserControl, IComponentConnector
{
	public enum BodeLegendElementLineOrientation
	{
		Horizonal,
		Vertical
	}

	public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(BodeLegendElement), new PropertyMetadata((object)"Open Loop"));

	public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(BodeLegendElement), new PropertyMetadata((object)string.Empty));

	public static readonly DependencyProperty UnitProperty = DependencyProperty.Register("Unit", typeof(string), typeof(BodeLegendElement), new PropertyMetadata((object)string.Empty));

	public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register("StrokeDashArray ", typeof(DoubleCollection), typeof(BodeLegendElement), new PropertyMetadata((object)new DoubleCollection(new List<double>{ 1.0, 0.0 })));

	public static readonly DependencyProperty LineOrientationProperty = DependencyProperty.Register("LineOrientationProperty", typeof(BodeLegendElementLineOrientation), typeof(BodeLegendElement), new PropertyMetadata((object)BodeLegendElementLineOrientation.Horizonal));

	public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register("LineColor", typeof(SolidColorBrush), typeof(BodeLegendElement), new PropertyMetadata((object)Brushes.Black));

	internal BodeLegendElement xBodeLegendElement;

	internal Button BodeLegendElementButton;

	private bool _contentLoaded;

	public BodeLegendElement()
	{
		InitializeComponent();
	}

	public string Description
	{
		get
		{
			return (string)GetValue(DescriptionProperty);
		}
		set
		{
			SetValue(DescriptionProperty, value);
		}
	}

	public string Value
	{
		get
		{
			return (string)GetValue(ValueProperty);
		}
		set
		{
			SetValue(ValueProperty, value);
		}
	}

	public string Unit
	{
		get
		{
			return (string)GetValue(UnitProperty);
		}
		set
		{
			SetValue(UnitProperty, value);
		}
	}

	public DoubleCollection StrokeDashArray
	{
		get
		{
			return (DoubleCollection)GetValue(StrokeDashArrayProperty);
		}
		set
		{
			SetValue(StrokeDashArrayProperty, value);
		}
	}

	public BodeLegendElementLineOrientation LineOrientation
	{
		get
		{
			return (BodeLegendElementLineOrientation)GetValue(LineOrientationProperty);
		}
		set
		{
			SetValue(LineOrientationProperty, value);
		}
	}

	public SolidColorBrush LineColor
	{
		get
		{
			return (SolidColorBrush)GetValue(LineColorProperty);
		}
		set
		{
			SetValue(LineColorProperty, value);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.4.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/TcDriveManager2UI;V1.1.64.0;component/views/controls/bodelegendelement.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[DebuggerNonUserCode]
	[GeneratedCode("PresentationBuildTasks", "8.0.4.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			xBodeLegendElement = (BodeLegendElement)target;
			break;
		case 2:
			BodeLegendElementButton = (Button)target;
			break;
		default:
			_contentLoaded = true;
			break;
		}
	}
}
