namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;

	/// <summary>
	/// Layout calculations shared by elements that scale their content as <see cref="Viewbox"/> does.
	/// </summary>
	public static class LayoutUtility
	{
		/// <summary>
		/// Computes the horizontal and vertical scale that fits <paramref name="contentSize"/> into
		/// <paramref name="availableSize"/> by <paramref name="stretch"/>, limited by <paramref name="stretchDirection"/>.
		/// </summary>
		public static Size ComputeScaleFactor(Size availableSize, Size contentSize, Stretch stretch, StretchDirection stretchDirection)
		{
			double scaleX = 1.0;
			double scaleY = 1.0;
			bool isWidthInfinite = double.IsPositiveInfinity(availableSize.Width);
			bool isHeightInfinite = double.IsPositiveInfinity(availableSize.Height);
			if (stretch != Stretch.None && (!isWidthInfinite || !isHeightInfinite))
			{
				scaleX = contentSize.Width == 0.0 ? 0.0 : availableSize.Width / contentSize.Width;
				scaleY = contentSize.Height == 0.0 ? 0.0 : availableSize.Height / contentSize.Height;
				if (isWidthInfinite)
				{
					scaleX = scaleY;
				}
				else if (isHeightInfinite)
				{
					scaleY = scaleX;
				}
				else
				{
					switch (stretch)
					{
						case Stretch.Uniform:
							scaleX = scaleY = Math.Min(scaleX, scaleY);
							break;
						case Stretch.UniformToFill:
							scaleX = scaleY = Math.Max(scaleX, scaleY);
							break;
					}
				}
				switch (stretchDirection)
				{
					case StretchDirection.UpOnly:
						scaleX = Math.Max(1.0, scaleX);
						scaleY = Math.Max(1.0, scaleY);
						break;
					case StretchDirection.DownOnly:
						scaleX = Math.Min(1.0, scaleX);
						scaleY = Math.Min(1.0, scaleY);
						break;
				}
			}
			return new Size(scaleX, scaleY);
		}
	}
}
