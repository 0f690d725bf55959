/*
 * Draws an axis-aligned box for one element with a single Direct3D 11 draw call. The first
 * DrawCore lazily builds an effect, two dynamic constant buffers, and handles to six passes, a
 * texture and a sampler. Each draw turns the box and the brush into one of two constant layouts
 * and uploads it. It then picks a pass from the brush kind, the tiling and the transparency, and
 * draws one point with no vertex buffer or input layout, so the effect works from the constants
 * alone.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D {
	
	internal sealed class Cuboid3DElementDrawerDirect3D1111: Cuboid3DElementDrawerDirect3D11 {
		
		/// <summary>
		/// Mirrors the effect's SolidConstant buffer. Each pad float fills out a Vector3 to a
		/// 16-byte row, and the two pads after Feel complete its row, so the fields line up with
		/// constant buffer packing.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct SolidConstant {
			public Vector3 Origin;
			private float pad0;
			public Vector3 Size;
			private float pad1;
			public Color Color;
			public Vector2 Feel;
			private float pad2, pad3;
		}
		
		private ConstantBuffer<SolidConstant> solidConstant;
		[StructLayout(LayoutKind.Sequential)]
		private struct TexturedConstant {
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
		
		private ConstantBuffer<TexturedConstant> texturedConstant;
		
		private Effect effect;
		
		private EffectPass solidOpaqPass;
		
		private EffectPass solidTransPass;
		
		private EffectPass imagedOpaqPass;
		
		private EffectPass imagedTransPass;
		
		private EffectPass tiledOpaqPass;
		
		private EffectPass tiledTransPass;
		
		private EffectShaderResourceVariable textureVariable;
		
		private EffectSamplerVariable ssVariable;

		public Cuboid3DElementDrawerDirect3D1111(ElementDrawFragmentContextDirect3D11 context): base(context) {}

		private void CreateResources() {
			// A non-null effect marks every resource as built, so later draws skip this. After
			// Dispose it is null again and the next draw rebuilds everything.
			if(effect != null) {
				return;
			}
			D3DDevice device = this.Context.D3d11Device;
			this.solidConstant = new ConstantBuffer<SolidConstant>(device, true);
			this.texturedConstant = new ConstantBuffer<TexturedConstant>(device, true);
			this.effect = ShaderUtility.CreateEffect(device, this.GetType(), "FragmentsDirect3D11.Cuboid3DElementDrawerDirect3D1111.fxo");
			// Pass order within technique 0 is solid, imaged, tiled, each as opaque then
			// transparent.
			this.solidOpaqPass = this.effect.Techniques[0].Passes[0];
			this.solidTransPass = this.effect.Techniques[0].Passes[1];
			this.imagedOpaqPass = this.effect.Techniques[0].Passes[2];
			this.imagedTransPass = this.effect.Techniques[0].Passes[3];
			this.tiledOpaqPass = this.effect.Techniques[0].Passes[4];
			this.tiledTransPass = this.effect.Techniques[0].Passes[5];
			EffectConstantBuffer commonConstantVariable = this.effect.ConstantBuffers["CommonConstant"];
			EffectConstantBuffer solidConstantVariable = this.effect.ConstantBuffers["SolidConstant"];
			EffectConstantBuffer texturedConstantVariable = this.effect.ConstantBuffers["TexturedConstant"];
			commonConstantVariable.ConstantBuffer = this.Context.CommonConstantBuffer;
			solidConstantVariable.ConstantBuffer = this.solidConstant.Buffer;
			texturedConstantVariable.ConstantBuffer = this.texturedConstant.Buffer;
			this.textureVariable = this.effect.Variables["Texture"].AsShaderResource;
			this.ssVariable = this.effect.Variables["SS"].AsSampler;
			// Runs after every lookup by name, since optimizing discards the effect's reflection
			// data.
			this.effect.Optimize();
		}
		
		public override void Dispose() {
			if(this.effect != null) {
				this.effect.Dispose();
				this.effect = null;
			}
			if(this.solidConstant != null) {
				this.solidConstant.Dispose();
				this.solidConstant = null;
			}
			if(this.texturedConstant != null) {
				this.texturedConstant.Dispose();
				this.texturedConstant = null;
			}
		}

		protected override void DrawCore(ElementBrushDirect3D11 brush, Cuboid3DMaterialMap materialMap, Rect3D rect) {
			this.CreateResources();

			DeviceContext device = this.Context.D3d11Context;
			
			Vector3 o = GeometryConverter.ToDirect3D(rect.Origin);
			Vector3 s = GeometryConverter.ToDirect3D(rect.Size);
			MaterialFeel materialFeel = brush.Feel;
			Vector2 feel = new Vector2(materialFeel.AmbientRatio, materialFeel.DiffuseRatio);
			EffectPass pass;
			// Only solid and texture brushes draw; any other brush type returns before touching
			// the device.
			if(brush is SolidElementBrushDirect3D11) {
				SolidElementBrushDirect3D11 solidBrush = (SolidElementBrushDirect3D11)brush;
				SolidConstant solidConst = default(SolidConstant);
				solidConst.Origin = o;
				solidConst.Size = s;
				solidConst.Feel = feel;
				solidConst.Color = ColorConverter.ToDirect3DColor(solidBrush.Color);
				this.solidConstant.SetData(device, solidConst);
				pass = brush.DrawsTransparent ? this.solidTransPass : this.solidOpaqPass;
			} else if(brush is TextureElementBrushDirect3D11) {
				TextureElementBrushDirect3D11 textureBrush = (TextureElementBrushDirect3D11)brush;
				// Clamps to 0..3, and the uint cast also pushes negative values above 3. For
				// example, 5 gives 3, and -1 becomes 4294967295 and also gives 3.
				uint iMaterialMap = (uint)materialMap <= 3 ? (uint)materialMap : 3;
				SamplerState ss = GetSamplerState(textureBrush.TileType);
				TexturedConstant texConst = default(TexturedConstant);
				texConst.Origin = o;
				texConst.Size = s;
				texConst.Feel = feel;
				texConst.Color = ColorConverter.ToDirect3DColor(textureBrush.Color);
				texConst.MaterialMap = iMaterialMap;
				texConst.TextureUnitU = textureBrush.UnitU;
				texConst.TextureUnitV = textureBrush.UnitV;
				this.texturedConstant.SetData(device, texConst);
				this.textureVariable.Resource = textureBrush.Texture;
				this.ssVariable.SetSampler(0, ss);
				// An untiled texture uses the imaged passes, and any tiling mode uses the tiled
				// ones.
				if(textureBrush.TileType == TextureTileType.None) {
					pass = brush.DrawsTransparent ? this.imagedTransPass : this.imagedOpaqPass;
				} else {
					pass = brush.DrawsTransparent ? this.tiledTransPass : this.tiledOpaqPass;
				}
			} else {
				return;
			}

			// With no input layout and a point-list topology, Draw(1, 0) sends a single vertex
			// that carries nothing but its index.
			device.IA.InputLayout = null;
			device.IA.PrimitiveTopology = PrimitiveTopology.PointList;
			pass.Apply(0, device);
			device.Draw(1, 0);
		}
	}

}
