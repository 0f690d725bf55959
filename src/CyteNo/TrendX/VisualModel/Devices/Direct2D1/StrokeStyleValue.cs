/*
 * Cache entry wrapping a Direct2D stroke style and releasing it on disposal. Like the other cache
 * values, it frees nothing when disposing is false.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	public sealed class StrokeStyleValue : ResourceCacherValue
	{
		private StrokeStyle eStrokeStyle;

		internal StrokeStyleValue( StrokeStyle strokeStyle )
		{
			this.Value = strokeStyle;
		}

		public StrokeStyle Value
		{
			get
			{
				return this.eStrokeStyle;
			}
			private set
			{
				this.eStrokeStyle = value;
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
