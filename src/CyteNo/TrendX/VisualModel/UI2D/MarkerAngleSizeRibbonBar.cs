/*
 * Abstract base ribbon bar that holds the angle and size titles and a read-only IsNullEnabled
 * flag, which a subclass chooses through the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.VisualModel.UI2D
{
	public abstract partial class MarkerAngleSizeRibbonBar : CommandRibbonBar
	{
		protected MarkerAngleSizeRibbonBar(bool isNullEnabled)
		{
			// IsNullEnabled is set before InitializeComponent, so the components built there see
			// the subclass's choice rather than the default.
			SetValue(IsNullEnabledProperty, isNullEnabled);
			this.InitializeComponent();
		}

		public object AngleTitle
		{
			get
			{
				return GetValue(AngleTitleProperty);
			}
			set
			{
				SetValue(AngleTitleProperty, value);
			}
		}

		public static readonly DependencyProperty AngleTitleProperty =
			DependencyProperty.Register("AngleTitle", typeof(object), typeof(MarkerAngleSizeRibbonBar), new UIPropertyMetadata("AngleTitle"));

		public object SizeTitle
		{
			get
			{
				return GetValue(SizeTitleProperty);
			}
			set
			{
				SetValue(SizeTitleProperty, value);
			}
		}

		public static readonly DependencyProperty SizeTitleProperty =
			DependencyProperty.Register("SizeTitle", typeof(object), typeof(MarkerAngleSizeRibbonBar), new UIPropertyMetadata("SizeTitle"));

		public bool IsNullEnabled
		{
			get
			{
				return (bool)GetValue(IsNullEnabledProperty);
			}
		}

		/// <summary>
		/// Only a public getter is exposed, so outside code can read the flag but cannot assign it
		/// through the property.
		/// </summary>
		internal static readonly DependencyProperty IsNullEnabledProperty = DependencyProperty.Register("IsNullEnabled", typeof(bool), typeof(MarkerAngleSizeRibbonBar), new UIPropertyMetadata(true));
	}
}
