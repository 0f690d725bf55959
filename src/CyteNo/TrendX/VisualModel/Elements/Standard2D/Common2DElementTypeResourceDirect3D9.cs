/*
 * Shared fill-and-outline renderer for the 2D elements on Direct3D 9. It loads one effect file and
 * caches its colour and transform parameters and its brush and pen techniques. DrawVertices takes
 * a position-only vertex buffer, sets the colours and the combined transform, and draws the
 * vertices as a triangle fan for the fill and a line strip for the outline. A colour whose alpha
 * byte is zero switches its part off, so callers pass 0 to skip the fill. The draw fragments call
 * Setup with the current context before calling DrawVertices.
 */
using System;

using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	[Obsolete("Common2DElementTypeResourceDirect3D9")]
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class Common2DElementDrawFragmentResourceDirect3D9 :
		Common2DElementTypeResourceDirect3D9
	{
	}

	public class Common2DElementTypeResourceDirect3D9 :
		ElementTypeResourceDirect3D9
	{
		private Effect effect;

		private EffectParameter brushColorParameter;

		private EffectParameter penColorParameter;

		private EffectParameter transformParameter;

		private EffectTechnique brushTechnique;

		private EffectTechnique penTechnique;


		protected override void CreateResource()
		{
			var device = Device;

			var type = this.GetType();

			var filepath = "Elements/Standard2D/Common2DElementDrawFragment.fx";

			// Skips effect validation and asks the shader compiler to prefer flow control.
			var flags = FxFlags.SkipValidation | FxFlags.PreferFlowControl;

			effect = EffectUtility.CreateEffect(device, type, filepath, flags);

			var parameters = effect.Parameters;

			var techniques = effect.Techniques;

			// These names must match those declared in the effect file; the parameters and
			// techniques are looked up once here and reused on every draw.
			brushColorParameter = parameters["brushColor"];
			penColorParameter = parameters["penColor"];
			transformParameter = parameters["transform"];

			brushTechnique = techniques["brush"];
			penTechnique = techniques["pen"];
		}

		protected override void DestroyResource()
		{
			// Handles into the effect are cleared before the effect itself is disposed, so none of
			// them outlive it.
			brushColorParameter = penColorParameter = transformParameter = null;
			brushTechnique = penTechnique = null;

			if (effect != null)
			{
				effect.Dispose();
				effect = null;
			}
		}

		/// <summary>
		/// brushColor and penColor are packed ARGB, and a zero alpha byte skips that part entirely;
		/// points must hold Float2 positions with an 8-byte stride.
		/// </summary>
		internal void DrawVertices(UInt32 brushColor, UInt32 penColor
		, Matrix4 matrix, VertexBuffer points, VertexDeclaration declaration)
		{
			var context = Context;

			var device = context.Device;

			UInt32 pointCount;

			context.ActivateClipArea(false);

			//ブラシの色反映
			if ((brushColor & 0xff000000) != 0)
			{
				// Parameter values are set before effect.Begin so the passes below pick them up; a
				// transparent colour leaves its parameter unchanged, which does no harm because
				// that technique is then not run.
				var color = ColorConverter.ToDirect3DColor(brushColor);

				brushColorParameter.SetValue(color);
			}

			if ((penColor & 0xff000000) != 0)
			{
				var color = ColorConverter.ToDirect3DColor(penColor);

				penColorParameter.SetValue(color);
			}

			// The 8-byte stride matches one Float2 position.
			device.SetStreamSource(0, points, 8);

			device.SetVertexDeclaration(declaration);

			{
				// The element transform is applied first, then the context's render matrix.
				var transform = matrix * context.RenderMatrix;

				var transformD3D = GeometryConverter.ToDirect3D(transform);

				transformParameter.SetValue(transformD3D);
			}

			// Vertex count comes from the buffer's byte size: a 10-vertex buffer is 80 bytes,
			// which gives 10.
			pointCount = points.Description.Size / 8;

			//ブラシ描画
			if ((brushColor & 0xff000000) != 0)
			{
				var technique = brushTechnique;

				this.effect.Technique = technique;

				effect.Begin();

				//描画開始
				using (var powEnum = technique.Passes.GetEnumerator())
				{
					while (powEnum.MoveNext())
					{
						var brushColorPass = powEnum.Current;

						// The fan draws pointCount - 3 triangles, one fewer than a fan over every
						// vertex, so 10 vertices give 7 triangles; each pass of the technique
						// draws the same vertices.
						brushColorPass.Begin();

						//頂点の描画
						device.DrawPrimitives(PrimitiveType.TriangleFan, 0, pointCount - 1 - 2);

						brushColorPass.End();
					}
				}

				effect.End();
			}

			//単色描画部
			if ((penColor & 0xff000000) != 0)
			{
				var technique = penTechnique;

				this.effect.Technique = technique;

				effect.Begin();

				//描画開始
				using (var enumerator = technique.Passes.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						var penColorPass = enumerator.Current;

						// The strip draws pointCount - 1 segments through the vertices in order,
						// so 10 vertices give 9 segments and a two-point line gives one.
						penColorPass.Begin();

						//頂点の描画
						device.DrawPrimitives(PrimitiveType.LineStrip, 0, pointCount - 1);

						penColorPass.End();
					}
				}

				effect.End();
			}
		}
	}
}
