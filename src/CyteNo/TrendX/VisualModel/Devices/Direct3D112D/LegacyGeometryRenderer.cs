using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using D3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format;
using GeometryConverter = CyteNo.TrendX.Graphics.Direct3D.GeometryConverter;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// ジオメトリ シェーダーのない機能レベル 9.x で回転した長方形の並びを描く描画クラスです。
	/// 長方形ごとに四隅から二つの三角形（6 頂点）を作り、三角形リストとして描きます。
	/// </summary>
	internal sealed class LegacyGeometryRenderer : GeometryRenderer
	{
		/// <summary>一回の描画で描く長方形の最大数。</summary>
		private const int MaxElementCount = 108;

		private const int VerticesPerRect = 6;

		private VertexBuffer<D3DVector2> buffer;
		private InputLayout layout;
		private Effect effect;
		private EffectPass pass;

		/// <summary>描画先のコンテキストと、エフェクトに結び付ける定数バッファを指定して初期化します。</summary>
		public LegacyGeometryRenderer(DeviceRenderTargetContext renderTarget, D3DBuffer constantBuffer)
			: base(renderTarget, constantBuffer)
		{
		}

		private void Initialize()
		{
			if (this.effect != null)
				return;

			this.buffer = new VertexBuffer<D3DVector2>(this.Device, MaxElementCount * VerticesPerRect, false, true);
			this.effect = ShaderUtility.CreateEffect(this.Device, this.GetType(), @"Framework/TrendX.VisualModel/Shaders/Translate-Direct3D9.hlsl");
			this.pass = this.effect.Techniques[0].Passes[0];
			this.effect.ConstantBuffers["cb0"].ConstantBuffer = this.Buffer;
			this.effect.Optimize();

			var elements = new[]
			{
				new InputElementDescription { SemanticName = "POSITION", Format = Format.R32G32Float, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },
			};
			this.layout = this.Device.CreateInputLayout(elements, this.pass.Description.IAInputSignature, this.pass.Description.IAInputSignatureSize);
		}

		/// <summary>エフェクト、入力レイアウト、頂点バッファを解放します。</summary>
		public override void ReleaseResources()
		{
			if (this.effect != null)
			{
				this.effect.Dispose();
				this.effect = null;
			}

			if (this.layout != null)
			{
				this.layout.Dispose();
				this.layout = null;
			}

			if (this.buffer != null)
			{
				this.buffer.Dispose();
				this.buffer = null;
			}
		}

		/// <summary>頂点バッファの内容を捨て、次の書き込みで上書きできるようにします。</summary>
		public override void DiscardBuffer()
		{
			if (this.buffer != null)
				this.buffer.Discard();
		}

		/// <summary>回転した長方形の並びを描きます。</summary>
		/// <param name="bounds">長方形の並び。</param>
		public override void Draw(IEnumerable<RotatedRect2D> bounds)
		{
			this.Initialize();
			DeviceContext context = this.ImmediateContext;
			context.IA.SetVertexBuffers(0, new[] { this.buffer.Buffer });
			context.IA.InputLayout = this.layout;
			context.IA.PrimitiveTopology = PrimitiveTopology.TriangleList;
			this.pass.Apply(0, context);

			RotatedRect2D[] rects = bounds.ToArray();
			for (int first = 0; first < rects.Length; first += MaxElementCount)
			{
				// Corners 0-1-2 and 0-2-3 make the two triangles of a rectangle.
				D3DVector2[] vertices = rects.Skip(first).Take(MaxElementCount)
					.SelectMany(rect => new[] { 0, 1, 2, 0, 2, 3 }.Select(corner => GeometryConverter.ToDirect3D(rect.Points[corner])))
					.ToArray();
				this.buffer.SetData(context, vertices, false);
				context.Draw((uint)vertices.Length, 0);
			}
		}
	}
}
