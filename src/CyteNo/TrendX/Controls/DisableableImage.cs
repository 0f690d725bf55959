namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// An image that is drawn faded while it (or the button that holds it) is disabled.
	/// </summary>
	public class DisableableImage : Image
	{
		static DisableableImage()
		{
			IsEnabledProperty.OverrideMetadata(typeof(DisableableImage), new FrameworkPropertyMetadata(true, (d, e) => d.CoerceValue(OpacityProperty)));
			OpacityProperty.OverrideMetadata(typeof(DisableableImage), new FrameworkPropertyMetadata(1.0, null, (d, value) => ((UIElement)d).IsEnabled ? value : (double)value * 0.4));
		}
	}
}
