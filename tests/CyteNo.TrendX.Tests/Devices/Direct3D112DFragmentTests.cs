using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using Xunit;

namespace CyteNo.TrendX.Tests.Devices
{
	/// <summary>
	/// The Direct3D 11 2D device (031) as far as it runs here: its fragment context's own rules for the
	/// fragments that the line, rectangle and circle elements (037) build, and its dumb render target.
	/// Drawing itself can't run: off Windows the device context makes no Direct3D 11, Direct3D 10.1 or
	/// Direct2D device (OperatingSystemUtility), so there is no device context to lock and no common
	/// vertex buffer to map; the native drawers load shaders that the tree doesn't hold; and under Mono
	/// the device context can't even be made (its feature-level names come through a WPF control).
	/// </summary>
	public class Direct3D112DFragmentTests
	{
		sealed class RecordedFragment : ElementDrawFragmentDirect3D112D
		{
			public override void Draw(ElementDrawFragmentContextDirect3D112D context)
			{
			}
		}

		// Builds a shape's fragment as 037's fragments do before they hand it to the drawers: a far
		// shape is moved onto the origin and the pushed transform puts it back; returns where the
		// shape's points land through the context's transform.
		static Vector2[] Build(ElementDrawFragmentContextDirect3D112D context, Vector2 center, Vector2[] points)
		{
			Vector2? translation = context.GetSuitableTranslation(center);

			if (translation.HasValue)
				context.PushTransform(-translation.Value);
			var placed = new Vector2[points.Length];
			for (int index = 0; index < points.Length; index++)
			{
				Vector2 drawn = points[index] + (translation ?? Vector2.Zero);
				// The drawers get coordinates near the origin whatever the shape's place.
				Assert.InRange(System.Math.Abs(drawn.X), 0, 1e6);
				Assert.InRange(System.Math.Abs(drawn.Y), 0, 1e6);
				placed[index] = Vector2.TransformPoint(drawn, context.Transform);
			}
			if (translation.HasValue)
				context.PopTransform();
			return placed;
		}

		[Fact]
		public void FarLineRectangleAndCircleAreBuiltNearTheOriginAndPutBackByThePushedTransform()
		{
			using (var context = new DumbElementDrawFragmentContextDirect3D112D(1, 200, 100, 2, 1, false))
			{
				var line = new[] { new Vector2(10, 10), new Vector2(20, 10) };
				var rectangle = new Rect2D(3e6, 15, 10, 10).Points;
				var circle = new[] { new Vector2(45, -2e6), new Vector2(55, -2e6) };

				// An outer transform (a drawer's scaling) acts after the fragment's own shift.
				var scaling = Matrix2D.Scaling(2);
				context.PushTransform(scaling);
				Assert.Equal(System.Array.ConvertAll(line, p => p * 2), Build(context, new Vector2(15, 10), line));
				Assert.Equal(System.Array.ConvertAll(rectangle, p => p * 2), Build(context, new Vector2(3e6 + 5, 20), rectangle));
				Assert.Equal(System.Array.ConvertAll(circle, p => p * 2), Build(context, new Vector2(50, -2e6), circle));
				Assert.Equal(scaling, context.Transform);
				context.PopTransform();

				// Sizes are judged in device pixels (scale 2): too big to draw, smaller than a pixel, or fine.
				Assert.Equal(DrawRestrictionDirect3D112D.Invisible, context.GetDrawRestriction(new Vector2(6e6, 1)));
				Assert.Equal(DrawRestrictionDirect3D112D.TooSmall, context.GetDrawRestriction(new Vector2(0.4, 0.2)));
				Assert.Equal(DrawRestrictionDirect3D112D.None, context.GetDrawRestriction(new Vector2(10, 10)));
			}
		}

		[Fact]
		public void DumbDrawingGoesThroughDirect2DAndTheDumbTargetKeepsTheFragmentsInOrder()
		{
			using (var context = new DumbElementDrawFragmentContextDirect3D112D(1, 200, 100, 2, 1, false))
			{
				Assert.False(context.DrawsNatively);
				context.PushDrawsDumbly(false);
				Assert.True(context.DrawsNatively);
				context.PopDrawsDumbly();
			}

			var target = new DumbRenderTargetDirect3D112D(null, 96);
			var drawContext = (ElementDrawContextDirect3D112D)target.GetElementDrawContext(ElementDrawMethod.Normal, null);
			var first = new RecordedFragment();
			var second = new RecordedFragment();
			drawContext.AddFragment(first);
			((ElementDrawContextDirect3D112D)target.GetElementDrawContext(ElementDrawMethod.Drawing, null)).AddFragment(second);
			Assert.Equal(new ElementDrawFragmentDirect3D112D[] { first, second }, target.Fragments);
		}
	}
}
