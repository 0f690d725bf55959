namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Lays ribbon bars side by side. When they do not all fit, the last bars are measured in less
	/// room than they want, from the last one backwards, so that they shrink or collapse first.
	/// </summary>
	internal sealed class RibbonBarsPanel : Panel
	{
		protected override Size MeasureOverride(Size availableSize)
		{
			var children = this.InternalChildren;
			var wanted = new double[children.Count];
			double total = 0.0;
			double height = 0.0;
			for (int i = 0; i < children.Count; i++)
			{
				children[i].Measure(new Size(double.PositiveInfinity, availableSize.Height));
				wanted[i] = children[i].DesiredSize.Width;
				total += wanted[i];
			}
			double excess = total - availableSize.Width;
			for (int i = children.Count - 1; i >= 0 && excess > 0.0; i--)
			{
				children[i].Measure(new Size(Math.Max(0.0, wanted[i] - excess), availableSize.Height));
				double width = children[i].DesiredSize.Width;
				total -= wanted[i] - width;
				excess -= wanted[i] - width;
			}
			foreach (UIElement child in children)
			{
				height = Math.Max(height, child.DesiredSize.Height);
			}
			return new Size(Math.Min(total, availableSize.Width), height);
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			double x = 0.0;
			foreach (UIElement child in this.InternalChildren)
			{
				child.Arrange(new Rect(x, 0.0, child.DesiredSize.Width, finalSize.Height));
				x += child.DesiredSize.Width;
			}
			return finalSize;
		}
	}
}
