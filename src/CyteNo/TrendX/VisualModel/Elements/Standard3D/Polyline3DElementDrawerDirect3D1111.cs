/*
 * Draws a polyline resource as a single-color line strip. Its effect, color constant buffer and
 * input layout are built on the first DrawCore and kept until Dispose. The effect's CommonConstant
 * buffer is bound to the context's shared buffer, while Constant is this class's own. Each draw
 * binds the resource's vertex buffer, sets the layout and topology, applies the pass, uploads the
 * color and draws every vertex.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D {
	
	internal sealed class Polyline3DElementDrawerDirect3D1111: Polyline3DElementDrawerDirect3D11 {

		/// <summary>
		/// Layout of the effect's Constant buffer, which holds only the color.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct Constant {
			public Color Color;
		}

		public Polyline3DElementDrawerDirect3D1111(Devices.Direct3D11.ElementDrawFragmentContextDirect3D11 context): base(context) { }

		private ConstantBuffer<Constant> constant;
		
		private Effect effect;
		
		private EffectPass pass;

		private InputLayout layout;

		private void CreateResources() {
			// A non-null effect means all three resources exist. Dispose nulls them so the next
			// draw rebuilds them.
			if(this.effect != null) {
				return;
			}
			D3DDevice device = this.Context.D3d11Device;
			this.constant = new ConstantBuffer<Constant>(device, true);
			this.effect = ShaderUtility.CreateEffect(device, this.GetType(), "FragmentsDirect3D11.Polyline3DElementDrawerDirect3D1111.fxo");
			this.pass = this.effect.Techniques[0].Passes[0];
			EffectConstantBuffer commonConstantVariable = this.effect.ConstantBuffers["CommonConstant"];
			EffectConstantBuffer constantVariable = this.effect.ConstantBuffers["Constant"];
			commonConstantVariable.ConstantBuffer = this.Context.CommonConstantBuffer;
			constantVariable.ConstantBuffer = this.constant.Buffer;
			this.effect.Optimize();

			// One float3 Position per vertex; AppendAlignedElement on the first element places it
			// at offset 0.
			InputElementDescription[] iedList = new InputElementDescription[] {
				new InputElementDescription {
					SemanticName = "Position",
					Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32G32B32_FLOAT,
					AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
				},
			};
			PassDescription passDesc = this.pass.Description;
			// The layout is validated against the pass's input signature, so it must come after
			// the pass is taken from the effect.
			this.layout = device.CreateInputLayout(iedList, passDesc.IAInputSignature, passDesc.IAInputSignatureSize);
		}
		
		public override void Dispose() {
			if(this.effect != null) {
				this.effect.Dispose();
				this.effect = null;
			}
			if(this.layout != null) {
				this.layout.Dispose();
				this.layout = null;
			}
			if(this.constant != null) {
				this.constant.Dispose();
				this.constant = null;
			}
		}

		protected override void DrawCore(Polyline3DElementResourceDirect3D11 resource, uint color) {
			this.CreateResources();
			
			DeviceContext device = this.Context.D3d11Context;
			
			Constant userConst;
			userConst.Color = ColorConverter.ToDirect3DColor(color);
			// The resource must hold a RawVertexBuffer, whose buffer is bound to slot 0.
			VertexBuffer[] vbList = new VertexBuffer[] {
				((RawVertexBuffer)resource.VertexBuffer).Buffer,
			};
			device.IA.SetVertexBuffers(0, vbList);
			device.IA.InputLayout = this.layout;
			device.IA.PrimitiveTopology = PrimitiveTopology.LineStrip;
			this.pass.Apply(0, device);
			this.constant.SetData(device, userConst);
			// A line strip joins consecutive vertices, so 4 vertices give 3 segments.
			device.Draw(resource.VerticesCount, 0);
		}
	}
}
