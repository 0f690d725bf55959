using System;
using System.Diagnostics;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Dx = Microsoft.WindowsAPICodePack.DirectX;
using Dx11 = Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Dxgi = Microsoft.WindowsAPICodePack.DirectX.Graphics;
using D3D = CyteNo.TrendX.Graphics.Direct3D;
using D3D11 = CyteNo.TrendX.Graphics.Direct3D11;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	internal abstract class Lines3DElementDrawerDirect3D11 : ElementDrawerDirect3D11
	{
		protected Lines3DElementDrawerDirect3D11(
			ElementDrawFragmentContextDirect3D11 context)
			: base(context)
		{
		}

		public static Lines3DElementDrawerDirect3D11 Create(ElementDrawFragmentContextDirect3D11 context)
		{
			var renderContext = context.RenderContext;
			return renderContext.FeatureLevel < Dx.Direct3D.FeatureLevel.Level_11_0
				? (Lines3DElementDrawerDirect3D11)new Lines3DElementDrawerDirect3D119(context)
				: new Lines3DElementDrawerDirect3D1111(context);
		}

		public void Draw(Lines3DElementResourceDirect3D11 resource, uint color)
		{
			this.Context.ActivateTransform();
			this.DrawCore(resource, color);
		}

		protected abstract void DrawCore(Lines3DElementResourceDirect3D11 resource, uint color);
	}

	internal sealed class Lines3DElementDrawerDirect3D1111 : Lines3DElementDrawerDirect3D11
	{
		#region Constants

#if DEBUG
		static Lines3DElementDrawerDirect3D1111()
		{
			Debug.Assert(System.Runtime.InteropServices.Marshal.SizeOf(typeof(Constant)) % 16 == 0);
		}
#endif

		private struct Constant
		{
			public D3D.Color Color;
		}

		#endregion

		private D3D11.ConstantBuffer<Constant> constant;
		private D3D11.Effect effect;
		private D3D11.EffectPass opaqPass;
		private D3D11.EffectPass transPass;
		private Dx11.InputLayout layout;

		public Lines3DElementDrawerDirect3D1111(
			ElementDrawFragmentContextDirect3D11 context)
			: base(context)
		{
		}

		private void CreateResources()
		{
			if (this.effect != null)
				return;

			var device = this.Context.D3d11Device;
			this.constant = new D3D11.ConstantBuffer<Constant>(device, true);
			var type = this.GetType();
			const string effectPath = "FragmentsDirect3D11.Lines3DElementDrawerDirect3D1111.fxo";
			this.effect = D3D11.ShaderUtility.CreateEffect(device, type, effectPath);
			this.opaqPass = this.effect.Techniques[0].Passes[0];
			this.transPass = this.effect.Techniques[0].Passes[1];

			var commonConstant = this.effect.ConstantBuffers["CommonConstant"];
			var constant = this.effect.ConstantBuffers["Constant"];

			commonConstant.ConstantBuffer = this.Context.CommonConstantBuffer;
			constant.ConstantBuffer = this.constant.Buffer;

			this.effect.Optimize();

			var elements = new[]
			{
				new Dx11.InputElementDescription
				{
					SemanticName = "Position",
					Format = Dxgi.Format.R32G32B32Float,
					AlignedByteOffset = D3D11.Direct3DConstants.AppendAlignedElement,
				},
			};
			var pass = this.opaqPass.Description;
			this.layout = device.CreateInputLayout(elements, pass.IAInputSignature, pass.IAInputSignatureSize);
		}

		public override void Dispose()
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
			if (this.constant != null)
			{
				this.constant.Dispose();
				this.constant = null;
			}
		}

		protected override void DrawCore(
			Lines3DElementResourceDirect3D11 resource,
			uint color)
		{
			this.CreateResources();

			var context = this.Context.D3d11Context;
			var pass = ((color & 0xFF000000) != 0xFF000000) ? this.transPass : this.opaqPass;

			var constant = new Constant();
			constant.Color = D3D.ColorConverter.ToDirect3DColor(color);

			var buffers = new[] { resource.VertexBuffer.Buffer };
			context.IA.SetVertexBuffers(0, buffers);
			context.IA.IndexBuffer = resource.IndexBuffer.Buffer;
			context.IA.InputLayout = this.layout;
			context.IA.PrimitiveTopology = Dx11.PrimitiveTopology.LineList;
			pass.Apply(0, context);

			this.constant.SetData(context, constant);
			context.DrawIndexed(resource.IndicesCount, 0, 0);
		}
	}

	internal sealed class Lines3DElementDrawerDirect3D119 : Lines3DElementDrawerDirect3D11
	{
		#region Constants

#if DEBUG
		static Lines3DElementDrawerDirect3D119()
		{
			Debug.Assert(System.Runtime.InteropServices.Marshal.SizeOf(typeof(Constant)) % 16 == 0);
		}
#endif

		private struct Constant
		{
			public D3D.Color Color;
		}

		#endregion

		private D3D11.ConstantBuffer<Constant> constant;
		private D3D11.Effect effect;
		private D3D11.EffectPass opaqPass;
		private D3D11.EffectPass transPass;
		private Dx11.InputLayout layout;

		public Lines3DElementDrawerDirect3D119(
			ElementDrawFragmentContextDirect3D11 context)
			: base(context)
		{
		}

		private void CreateResources()
		{
			if (this.effect != null)
				return;

			var device = this.Context.D3d11Device;
			this.constant = new D3D11.ConstantBuffer<Constant>(device, true);
			var type = this.GetType();
			const string effectPath = "FragmentsDirect3D11.Lines3DElementDrawerDirect3D119.fxo";
			this.effect = D3D11.ShaderUtility.CreateEffect(device, type, effectPath);
			this.opaqPass = this.effect.Techniques[0].Passes[0];
			this.transPass = this.effect.Techniques[0].Passes[1];

			var commonConstant = this.effect.ConstantBuffers["CommonConstant"];
			var constant = this.effect.ConstantBuffers["Constant"];

			commonConstant.ConstantBuffer = this.Context.CommonConstantBuffer;
			constant.ConstantBuffer = this.constant.Buffer;

			this.effect.Optimize();

			var elements = new[]
			{
				new Dx11.InputElementDescription
				{
					SemanticName = "Position",
					Format = Dxgi.Format.R32G32B32Float,
					AlignedByteOffset = D3D11.Direct3DConstants.AppendAlignedElement,
				},
			};
			var pass = this.opaqPass.Description;
			this.layout = device.CreateInputLayout(elements, pass.IAInputSignature, pass.IAInputSignatureSize);
		}

		public override void Dispose()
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
			if (this.constant != null)
			{
				this.constant.Dispose();
				this.constant = null;
			}
		}

		protected override void DrawCore(
			Lines3DElementResourceDirect3D11 resource,
			uint color)
		{
			this.CreateResources();

			var context = this.Context.D3d11Context;
			var pass = ((color & 0xFF000000) != 0xFF000000) ? this.transPass : this.opaqPass;

			var constant = new Constant();
			constant.Color = D3D.ColorConverter.ToDirect3DColor(color);

			var buffers = new[] { resource.VertexBuffer.Buffer };
			context.IA.SetVertexBuffers(0, buffers);
			context.IA.IndexBuffer = resource.IndexBuffer.Buffer;
			context.IA.InputLayout = this.layout;
			context.IA.PrimitiveTopology = Dx11.PrimitiveTopology.LineList;
			pass.Apply(0, context);

			this.constant.SetData(context, constant);
			context.DrawIndexed(resource.IndicesCount, 0, 0);
		}
	}

	#region Lines3DElementDrawFragmentDirect3D11

	public sealed class Lines3DElementDrawFragmentDirect3D11 : ElementDrawFragmentDirect3D11
	{
		private readonly Lines3DElementResourceDirect3D11 resource;
		private readonly uint color;
		private readonly Matrix4? matrix;
		private Lines3DElementDrawFragmentTypeResourceDirect3D11 typeResource;

		public Lines3DElementDrawFragmentDirect3D11(
			Lines3DElementResourceDirect3D11 resource,
			Color color,
			Matrix4? matrix)
		{
			this.resource = resource;
			this.color = color.ToArgb();
			this.matrix = matrix;
		}

		public override bool KeepResources()
		{
			return this.resource.Keep();
		}

		public override void UnkeepResources()
		{
			this.resource.Unkeep();
		}

		public override void Draw(ElementDrawFragmentContextDirect3D11 context)
		{
			if (this.typeResource == null)
			{
				this.typeResource =
					context.GetElementTypeResource<Lines3DElementDrawFragmentTypeResourceDirect3D11>();
			}

			if (this.matrix != null)
				context.PushTransform(this.matrix.Value);
			try
			{
				this.typeResource.Draw(this.resource, this.color);
			}
			finally
			{
				if (this.matrix != null)
					context.PopTransform();
			}
		}
	}

	internal sealed class Lines3DElementDrawFragmentTypeResourceDirect3D11 : ElementDrawFragmentTypeResourceDirect3D11
	{
		private Lines3DElementDrawerDirect3D11 drawer;

		private Lines3DElementDrawerDirect3D11 Drawer
		{
			get
			{
				if (this.drawer == null)
				{
					this.drawer = Lines3DElementDrawerDirect3D11.Create(this.Context);
				}
				return this.drawer;
			}
		}

		internal void Draw(Lines3DElementResourceDirect3D11 resource, uint color)
		{
			this.Drawer.Draw(resource, color);
		}

		protected override void DestroyResource()
		{
			if (this.drawer != null)
			{
				this.drawer.Dispose();
				this.drawer = null;
			}
		}
	}

	#endregion
}
