using System.Runtime.InteropServices;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	/// <summary>
	/// Draws cuboids on devices below feature level 11_0, which cannot grow a point into a box
	/// (<see cref="Cuboid3DElementDrawerDirect3D1111"/>): the twelve triangles of the unit cube of
	/// the render context's <c>UnitVertexBuffer3</c>, which the shader places by the same constants.
	/// </summary>
	internal sealed class Cuboid3DElementDrawerDirect3D119 : Cuboid3DElementDrawerDirect3D11
	{
		/// <summary>Mirrors the shader's SolidConstant buffer, as the feature level 11 drawer's.</summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct SolidConstant
		{
			public Vector3 Origin;
			private float pad0;
			public Vector3 Size;
			private float pad1;
			public Color Color;
			public Vector2 Feel;
			private float pad2, pad3;
		}

		/// <summary>Mirrors the shader's TexturedConstant buffer, as the feature level 11 drawer's.</summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct TexturedConstant
		{
			public Vector3 Origin;
			private float pad0;
			public Vector3 Size;
			private float pad1;
			public Color Color;
			public Vector2 Feel;
			public uint MaterialMap;
			private float pad2;
			public Vector3 TextureUnitU;
			private float pad3;
			public Vector3 TextureUnitV;
			private float pad4;
		}

		/// <summary>
		/// The six faces as pairs of triangles over the unit cube's corners (corner i has x = bit 0,
		/// y = bit 1, z = bit 2 of i), each wound the same way seen from outside.
		/// </summary>
		private static readonly ushort[] indices = {
			0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6,
			0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7,
			0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5,
		};

		private ConstantBuffer<SolidConstant> solidConstant;
		private ConstantBuffer<TexturedConstant> texturedConstant;
		private IndexBuffer<ushort> indexBuffer;
		private Effect effect;
		private EffectPass solidOpaqPass, solidTransPass;
		private EffectPass imagedOpaqPass, imagedTransPass;
		private EffectPass tiledOpaqPass, tiledTransPass;
		private InputLayout layout;
		private EffectShaderResourceVariable textureVariable;
		private EffectSamplerVariable ssVariable;

		public Cuboid3DElementDrawerDirect3D119(ElementDrawFragmentContextDirect3D11 context) : base(context) { }

		/// <summary>Creates everything on first use; a non-null effect marks the rest as created.</summary>
		private void CreateResources()
		{
			if (this.effect != null)
				return;

			var device = this.Context.D3d11Device;
			this.solidConstant = new ConstantBuffer<SolidConstant>(device, true);
			this.texturedConstant = new ConstantBuffer<TexturedConstant>(device, true);
			this.indexBuffer = new IndexBuffer<ushort>(device, indices);
			this.effect = ShaderUtility.CreateEffect(device, this.GetType(), "FragmentsDirect3D11.Cuboid3DElementDrawerDirect3D119.fxo");
			this.solidOpaqPass = this.effect.Techniques[0].Passes[0];
			this.solidTransPass = this.effect.Techniques[0].Passes[1];
			this.imagedOpaqPass = this.effect.Techniques[0].Passes[2];
			this.imagedTransPass = this.effect.Techniques[0].Passes[3];
			this.tiledOpaqPass = this.effect.Techniques[0].Passes[4];
			this.tiledTransPass = this.effect.Techniques[0].Passes[5];
			this.effect.ConstantBuffers["CommonConstant"].ConstantBuffer = this.Context.CommonConstantBuffer;
			this.effect.ConstantBuffers["SolidConstant"].ConstantBuffer = this.solidConstant.Buffer;
			this.effect.ConstantBuffers["TexturedConstant"].ConstantBuffer = this.texturedConstant.Buffer;
			this.textureVariable = this.effect.Variables["Texture"].AsShaderResource;
			this.ssVariable = this.effect.Variables["SS"].AsSampler;
			this.effect.Optimize();

			var inputElements = new[] {
				new InputElementDescription {
					SemanticName = "Position",
					Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32G32B32Float,
					AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
				},
			};
			var passDescription = this.solidOpaqPass.Description;
			this.layout = device.CreateInputLayout(inputElements, passDescription.IAInputSignature, passDescription.IAInputSignatureSize);
		}

		/// <summary>Releases everything; a later draw creates it again.</summary>
		public override void Dispose()
		{
			if (this.effect != null) { this.effect.Dispose(); this.effect = null; }
			if (this.layout != null) { this.layout.Dispose(); this.layout = null; }
			if (this.indexBuffer != null) { this.indexBuffer.Dispose(); this.indexBuffer = null; }
			if (this.solidConstant != null) { this.solidConstant.Dispose(); this.solidConstant = null; }
			if (this.texturedConstant != null) { this.texturedConstant.Dispose(); this.texturedConstant = null; }
		}

		protected override void DrawCore(ElementBrushDirect3D11 brush, Cuboid3DMaterialMap materialMap, Rect3D rect)
		{
			this.CreateResources();
			var context = this.Context.D3d11Context;

			var origin = GeometryConverter.ToDirect3D(rect.Origin);
			var size = GeometryConverter.ToDirect3D(rect.Size);
			MaterialFeel materialFeel = brush.Feel;
			var feel = new Vector2(materialFeel.AmbientRatio, materialFeel.DiffuseRatio);
			EffectPass pass;
			if (brush is SolidElementBrushDirect3D11 solidBrush) {
				this.solidConstant.SetData(context, new SolidConstant {
					Origin = origin,
					Size = size,
					Color = ColorConverter.ToDirect3DColor(solidBrush.Color),
					Feel = feel,
				});
				pass = brush.DrawsTransparent ? this.solidTransPass : this.solidOpaqPass;
			} else if (brush is TextureElementBrushDirect3D11 textureBrush) {
				this.texturedConstant.SetData(context, new TexturedConstant {
					Origin = origin,
					Size = size,
					Color = ColorConverter.ToDirect3DColor(textureBrush.Color),
					Feel = feel,
					// Clamped to 0..3 as the feature level 11 drawer does.
					MaterialMap = (uint)materialMap <= 3 ? (uint)materialMap : 3,
					TextureUnitU = textureBrush.UnitU,
					TextureUnitV = textureBrush.UnitV,
				});
				this.textureVariable.Resource = textureBrush.Texture;
				this.ssVariable.SetSampler(0, this.GetSamplerState(textureBrush.TileType));
				if (textureBrush.TileType == TextureTileType.None)
					pass = brush.DrawsTransparent ? this.imagedTransPass : this.imagedOpaqPass;
				else
					pass = brush.DrawsTransparent ? this.tiledTransPass : this.tiledOpaqPass;
			} else {
				return;
			}

			context.IA.SetVertexBuffers(0, new[] { this.Context.RenderContext.UnitVertexBuffer3.Buffer });
			context.IA.IndexBuffer = this.indexBuffer.Buffer;
			context.IA.InputLayout = this.layout;
			context.IA.PrimitiveTopology = PrimitiveTopology.TriangleList;
			pass.Apply(0, context);
			context.DrawIndexed((uint)indices.Length, 0, 0);
		}
	}
}
