/*
 * Makes a ribbon button whose label and image also fill in its rich tooltip. The constructor
 * installs a private Image as the icon and a SuperToolTip as the tooltip, and each setter writes
 * through to both.
 */
using System.Windows.Controls;
using System.Windows.Media;
using CyteNo.TrendX.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	public class CommandRibbonButton : CyteNo.TrendX.Controls.RibbonButton
	{
		private readonly Image iconImage;
		private readonly SuperToolTip superToolTip;

		public CommandRibbonButton()
		{
			this.iconImage = new Image();
			this.superToolTip = new SuperToolTip();
			base.Icon = this.iconImage;
			base.ToolTip = this.superToolTip;
		}

		public string Label
		{
			get
			{
				return base.Description;
			}
			set
			{
				base.Description = value;
				// The tooltip title always follows the button text, while the getter reads back
				// only the button side.
				this.superToolTip.Title = value;
			}
		}

		public ImageSource IconImage
		{
			get
			{
				return this.iconImage.Source;
			}
			set
			{
				this.iconImage.Source = value;
				this.superToolTip.Image = value;
			}
		}

		public string ToolTipText
		{
			get
			{
				return (string)this.superToolTip.Content;
			}
			set
			{
				this.superToolTip.Content = value;
			}
		}
	}
}
