namespace CyteNo.TrendX.Controls
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	/// <summary>
	/// A tool tip with a bold <see cref="Title"/> over an <see cref="Image"/> and the description (its content).
	/// </summary>
	public class SuperToolTip : ToolTip
	{
		/// <summary>Identifies the <see cref="Title"/> dependency property.</summary>
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
			"Title", typeof(string), typeof(SuperToolTip), new FrameworkPropertyMetadata(null));

		/// <summary>Identifies the <see cref="Image"/> dependency property.</summary>
		public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(
			"Image", typeof(ImageSource), typeof(SuperToolTip), new FrameworkPropertyMetadata(null));

		static SuperToolTip()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SuperToolTip), new FrameworkPropertyMetadata(typeof(SuperToolTip)));
		}

		/// <summary>Gets or sets the title of the tip.</summary>
		public string Title
		{
			get { return (string)this.GetValue(TitleProperty); }
			set { this.SetValue(TitleProperty, value); }
		}

		/// <summary>Gets or sets the image beside the description.</summary>
		public ImageSource Image
		{
			get { return (ImageSource)this.GetValue(ImageProperty); }
			set { this.SetValue(ImageProperty, value); }
		}
	}
}
