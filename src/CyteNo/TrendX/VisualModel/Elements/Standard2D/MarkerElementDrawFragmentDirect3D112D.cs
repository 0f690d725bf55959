/*
 * Draws one marker of a given type, size and angle at a point, using a device pen built from the
 * pen fragment. The marker itself is drawn by an ElementDrawFragmentResource fetched from the
 * context. The point may be shifted by a translation the context suggests, with the opposite
 * offset pushed before the call and popped after it.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public sealed class MarkerElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
	{
		private readonly ElementPenFragmentDirect3D112D pen;

		private readonly MarkerType type;

		private readonly Vector2 point;

		private readonly double size;

		private readonly double angle;

		public MarkerElementDrawFragmentDirect3D112D(ElementPenFragmentDirect3D112D pen, MarkerType type, Vector2 point, double size, double angle)
		{
			this.pen = pen;
			this.type = type;
			this.point = point;
			this.size = size;
			this.angle = angle;
		}

		private void DrawMarker(ElementDrawFragmentContextDirect3D112D context)
		{
			var resource = context.GetElementTypeResource<ElementDrawFragmentResource>();
			DrawRestrictionDirect3D112D restriction = context.GetDrawRestriction(pen);
			// The device pen is disposed only after the transform is popped, because the using
			// block encloses the try/finally.
			using (ElementPenDirect3D112D devicePen = context.CreatePen(pen, restriction))
			{
				Vector2 location = point;
				Vector2? translation = context.GetSuitableTranslation(location);
				if (translation != null)
				{
					context.PushTransform(-translation.Value);
					location += translation.Value;
				}
				try
				{
					resource.DrawMarker(devicePen, type, location, size, angle);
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

		public override void Draw(ElementDrawFragmentContextDirect3D112D context)
		{
			DrawMarker(context);
		}
	}
}
