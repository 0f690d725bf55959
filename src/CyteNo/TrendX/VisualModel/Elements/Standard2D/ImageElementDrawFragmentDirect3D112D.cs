/*
 * Draws an image into a rotated rectangle with a given opacity, then may tint it with a solid
 * colour fill over the same rectangle. Draw checks visibility first. It then shifts the rectangle
 * by a translation the context may suggest and holds the matching pushed transform while drawing.
 * The image resource is kept and released through the keep methods.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class ImageElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
	{
		private readonly Image2DElementResourceDirect3D112D resource;

		private readonly double opacity;

		private readonly uint color;

		private readonly RotatedRect2D imageRect;

		public ImageElementDrawFragmentDirect3D112D(Image2DElementResourceDirect3D112D resource, double opacity, uint color, RotatedRect2D imageRect)
		{
			this.resource = resource;
			this.opacity = opacity;
			this.color = color;
			this.imageRect = imageRect;
		}

		public override bool KeepResources()
		{
			var result = true;
			if (resource != null)
			{
				result &= resource.Keep();
			}

			return result;
		}

		public override void UnkeepResources()
		{
			if (resource != null)
			{
				resource.Unkeep();
			}
		}

		private void DrawImage(ElementDrawFragmentContextDirect3D112D context, RotatedRect2D rect)
		{
			var selector = context.GetElementTypeResource<RotatedImageFragmentSelector>();
			selector.Draw(resource, opacity, rect);
			// Only the top byte of color is tested: 0x00FF0000 skips the overlay, while 0x80FF0000
			// fills the rectangle.
			if ((color & 0xFF000000u) == 0)
			{
				return;
			}
			using (ElementBrushDirect3D112D brush = context.CreateSolidBrush(color))
			{
				context.FillRotatedRect(brush, rect);
			}
		}

		public override void Draw(ElementDrawFragmentContextDirect3D112D context)
		{
			DrawRestrictionDirect3D112D restriction = context.GetDrawRestriction(imageRect.Size);
			// The restriction comes from the rectangle size; an Invisible flag ends drawing before
			// any transform is pushed.
			if ((restriction & DrawRestrictionDirect3D112D.Invisible) != 0)
			{
				return;
			}
			RotatedRect2D rect = imageRect;
			Vector2 center = rect.Center;
			Vector2? translation = context.GetSuitableTranslation(center);
			if (translation != null)
			{
				context.PushTransform(-translation.Value);
				// The origin moves by the same offset whose negation was pushed, so the two
				// cancel.
				rect.Origin += translation.Value;
			}
			try
			{
				DrawImage(context, rect);
			}
			finally
			{
				if (translation != null)
				{
					context.PopTransform();
				}
			}
		}
	}
}
