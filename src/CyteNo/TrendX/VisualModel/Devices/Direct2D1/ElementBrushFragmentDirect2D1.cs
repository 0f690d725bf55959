/*
 * Base for brush fragments that build a Direct2D element brush from a draw context, an element
 * position and an optional translation. The resource-keeping hooks default to reporting success
 * and releasing nothing.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	public abstract class ElementBrushFragmentDirect2D1 : ElementBrushFragment2D
	{
		public abstract ElementBrushDirect2D1 CreateBrush( ElementDrawFragmentContextDirect2D1 context, Vector2 elementPosition, Vector2? translation );

		protected ElementBrushFragmentDirect2D1( UInt32 stateColor ) : base( stateColor )
		{
		}

		public virtual Boolean KeepResources()
		{
			return true;
		}
		public virtual void UnkeepResources()
		{
			// nothing to do
		}
	}
}
