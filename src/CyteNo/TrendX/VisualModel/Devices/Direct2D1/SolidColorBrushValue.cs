/*
 * Cache entry wrapping a Direct2D solid colour brush. Dispose with disposing true frees the brush
 * and nulls Value, so a second call finds null and does nothing.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	public sealed class SolidColorBrushValue : ResourceCacherValue
	{
		private SolidColorBrush eSolidColorBrush;

		internal SolidColorBrushValue( SolidColorBrush solidColorBrush )
		{
			this.Value = solidColorBrush;
		}

		public SolidColorBrush Value
		{
			get
			{
				return this.eSolidColorBrush;
			}
			private set
			{
				this.eSolidColorBrush = value;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( ( this.Value != null ) && disposing )
			{
				this.Value.Dispose();
				this.Value = null;
			}
		}
	}
}
