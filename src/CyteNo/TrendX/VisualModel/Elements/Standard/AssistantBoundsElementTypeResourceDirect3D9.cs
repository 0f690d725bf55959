using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using Matrix4 = CyteNo.TrendX.Math.Geometry.Matrix4;

namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// The model-held Direct3D 9 resource that draws the box of an <see cref="AssistantBoundsElement"/>:
	/// a unit cube, filled in one colour and outlined in another, placed by a matrix.
	/// </summary>
	public sealed class AssistantBoundsElementTypeResourceDirect3D9 : ElementTypeResourceDirect3D9
	{
		/// <summary>The eight corners of the unit cube; corner i has x = bit 0, y = bit 1, z = bit 2 of i.</summary>
		private static readonly float[] points = {
			0, 0, 0, 1, 0, 0, 0, 1, 0, 1, 1, 0,
			0, 0, 1, 1, 0, 1, 0, 1, 1, 1, 1, 1,
		};

		/// <summary>The twelve triangles of the six faces, then the twelve edges, as corner indices.</summary>
		private static readonly ushort[] indices = {
			0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6,
			0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7,
			0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5,
			0, 1, 1, 3, 3, 2, 2, 0, 0, 4, 1, 5, 3, 7, 2, 6, 4, 5, 5, 7, 7, 6, 6, 4,
		};

		private const uint pointsCount = 8;
		private const uint pointStride = 3 * sizeof(float);
		private const uint trianglesCount = 12;
		private const uint firstEdgeIndex = trianglesCount * 3;
		private const uint edgesCount = 12;

		private VertexBuffer pointBuffer;
		private IndexBuffer indexBuffer;
		private VertexDeclaration vertexDeclaration;
		private Effect effect;
		private EffectParameter zWriteEnableEffectParam;
		private EffectParameter colorEffectParam;
		private EffectParameter renderMatrixEffectParam;
		private EffectTechnique normalEffectTechnique;

		/// <summary>Creates the effect and the cube's buffers on the current device.</summary>
		protected override void CreateResource()
		{
			var device = this.Device;
			this.effect = EffectUtility.CreateEffect(device, this.GetType(), "FragmentsDirect3D9.AssistantBoundsElementTypeResourceDirect3D9.fxo");
			var parameters = this.effect.Parameters;
			this.zWriteEnableEffectParam = parameters["ZWriteEnable"];
			this.colorEffectParam = parameters["Color"];
			this.renderMatrixEffectParam = parameters["RenderMatrix"];
			this.normalEffectTechnique = this.effect.Techniques["NormalTechnique"];

			this.pointBuffer = VertexBuffer.Create(device, points, Usage.WriteOnly, Pool.Default);
			this.indexBuffer = IndexBuffer.Create(device, indices, Usage.WriteOnly, Pool.Default);
			this.vertexDeclaration = new VertexDeclaration(device, new VertexElement[] {
				new VertexElement(0, 0, DeclarationType.Float3, DeclarationUsage.Position, 0),
			});
		}

		/// <summary>Releases the buffers and the effect.</summary>
		protected override void DestroyResource()
		{
			if (this.pointBuffer != null) {
				this.pointBuffer.Dispose();
				this.pointBuffer = null;
			}
			if (this.indexBuffer != null) {
				this.indexBuffer.Dispose();
				this.indexBuffer = null;
			}
			if (this.vertexDeclaration != null) {
				this.vertexDeclaration.Dispose();
				this.vertexDeclaration = null;
			}
			this.zWriteEnableEffectParam = this.colorEffectParam = this.renderMatrixEffectParam = null;
			this.normalEffectTechnique = null;
			if (this.effect != null) {
				this.effect.Dispose();
				this.effect = null;
			}
		}

		/// <summary>
		/// Draws the unit cube under <paramref name="worldMatrix"/>: its faces in
		/// <paramref name="fillColor"/>, then its edges in <paramref name="lineColor"/> (0xAARRGGBB).
		/// A colour with no alpha is not drawn. Call <see cref="ElementTypeResourceDirect3D9.Setup"/> first.
		/// </summary>
		internal void DrawCube(ElementDrawCondition3D condition, uint fillColor, uint lineColor, Matrix4 worldMatrix)
		{
			var context = this.Context;
			var device = context.Device;

			context.ActivateClipArea();
			this.zWriteEnableEffectParam.SetValue(!context.DrawsTransparent(condition));
			var renderMatrix = worldMatrix * context.RenderMatrix;
			this.renderMatrixEffectParam.SetValue(GeometryConverter.ToDirect3D(renderMatrix));

			device.SetStreamSource(0, this.pointBuffer, pointStride);
			device.SetVertexDeclaration(this.vertexDeclaration);
			device.SetIndices(this.indexBuffer);

			if ((fillColor >> 24) != 0)
				this.Draw(device, fillColor, PrimitiveType.TriangleList, 0, trianglesCount);
			if ((lineColor >> 24) != 0)
				this.Draw(device, lineColor, PrimitiveType.LineList, firstEdgeIndex, edgesCount);
		}

		private void Draw(Device device, uint color, PrimitiveType type, uint startIndex, uint primitiveCount)
		{
			this.colorEffectParam.SetValue(ColorConverter.ToDirect3DColor(color));
			var technique = this.normalEffectTechnique;
			this.effect.Technique = technique;
			this.effect.Begin();
			foreach (EffectPass pass in technique.Passes) {
				pass.Begin();
				device.DrawIndexedPrimitives(type, 0, 0, pointsCount, startIndex, primitiveCount);
				pass.End();
			}
			this.effect.End();
		}
	}
}
