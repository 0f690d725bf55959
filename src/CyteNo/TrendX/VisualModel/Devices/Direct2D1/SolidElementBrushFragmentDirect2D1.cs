/*
 * Brush fragment for one fixed colour. The colour is stored as packed ARGB, either converted from
 * a WPF Color or taken as given. CreateBrush passes only this fragment and that colour on,
 * ignoring the context, position and translation.
 */
using System;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	public sealed class SolidElementBrushFragmentDirect2D1 : ElementBrushFragmentDirect2D1
	{
		private readonly UInt32 eArgb;

		public SolidElementBrushFragmentDirect2D1( UInt32 stateColor, Color color) : 
			base( stateColor )
		{
			this.eArgb = TrendX.Framework.ColorType.ToArgb( color );
		}

		public SolidElementBrushFragmentDirect2D1( UInt32 stateColor, UInt32 color ) :
			base( stateColor )
		{
			this.eArgb = color;
		}

		public override ElementBrushDirect2D1 CreateBrush( ElementDrawFragmentContextDirect2D1 context, TrendX.Math.Geometry.Vector2 elementPosition, TrendX.Math.Geometry.Vector2? translation )
		{
			return new ElementBrushDirect2D1( this, this.eArgb );
		}
	}
}
