/*
 * Draws clip-area planes and their trackers through Direct3D 11 effects, using one of two drawer
 * variants. ClipAreaElementDrawerDirect3D1111 packs every plane's matrix and size into one
 * constant buffer and issues a one-point draw per pass with no vertex input.
 * ClipAreaElementDrawerDirect3D119 binds a shared vertex buffer and draws a four-vertex strip per
 * plane, re-uploading its constants before each draw. Both drawers build their effect, passes and
 * buffers on the first draw and release them in Dispose. A draw fragment snapshots color and
 * planes, then forwards them to a per-type resource that creates one drawer on first use and
 * disposes it in DestroyResource.
 */
using System;
using System.Linq;
using System.Windows.Media;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using D3D = CyteNo.TrendX.Graphics.Direct3D;
using D3D11 = CyteNo.TrendX.Graphics.Direct3D11;
using Dx = Microsoft.WindowsAPICodePack.DirectX;
using Dx11 = Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Dxgi = Microsoft.WindowsAPICodePack.DirectX.Graphics;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	#region ClipAreaElementDrawerDirect3D11

	internal sealed class ClipAreaElementDrawerDirect3D1111 : ClipAreaElementDrawerDirect3D11
	{
		#region Constant

		/// <summary>
		/// Mirrors the effect's "Constant" buffer layout. PlanesCount (4 bytes), TrackerSize (8)
		/// and pad0 (4) fill the first 16-byte row. The six plane matrices and the six sizes must
		/// stay consecutive, because DrawCore indexes them through pointers taken from PlaneMatrix0
		/// and PlaneSize0.
		/// </summary>
		private struct Constant
		{
			public int PlanesCount;
			public D3D.Vector2 TrackerSize;
			private float pad0;

			public D3D.Matrix PlaneMatrix0;
			public D3D.Matrix PlaneMatrix1;
			public D3D.Matrix PlaneMatrix2;
			public D3D.Matrix PlaneMatrix3;
			public D3D.Matrix PlaneMatrix4;
			public D3D.Matrix PlaneMatrix5;

			public D3D.Vector2 PlaneSize0;
			public D3D.Vector2 PlaneSize1;
			public D3D.Vector2 PlaneSize2;
			public D3D.Vector2 PlaneSize3;
			public D3D.Vector2 PlaneSize4;
			public D3D.Vector2 PlaneSize5;

			public D3D.Color Color;
		}

		#endregion

		private D3D11.ConstantBuffer<Constant> constantBuffer;
		private D3D11.Effect effect;
		private D3D11.EffectPass planePass;
		private D3D11.EffectPass trackerPass;

		public ClipAreaElementDrawerDirect3D1111(
			ElementDrawFragmentContextDirect3D11 context)
			: base(context)
		{
		}

		private void CreateConstants()
		{
			var device = this.Context.D3d11Device;
			this.constantBuffer = new D3D11.ConstantBuffer<Constant>(device, true);
		}

		private void DisposeConstants()
		{
			if (this.constantBuffer != null)
			{
				this.constantBuffer.Dispose();
				this.constantBuffer = null;
			}
		}

		/// <summary>
		/// The effect != null check makes this run once per drawer. The constant buffer is created
		/// first because its Buffer is bound to the effect below. The texture comes from the
		/// typeResource of the first call, so later calls keep that texture.
		/// </summary>
		private void CreateResources(ClipAreaElementTypeResourceDirect3D11 typeResource)
		{
			if (this.effect != null)
				return;

			this.CreateConstants();

			var device = this.D3d11Device;
			var type = this.GetType();
			const string effectPath = "FragmentsDirect3D11.ClipAreaElementDrawerDirect3D1111.fxo";
			this.effect = D3D11.ShaderUtility.CreateEffect(device, type, effectPath);
			// Pass 0 draws the planes and pass 1 the trackers, and DrawCore applies them in that
			// order.
			this.planePass = this.effect.Techniques[0].Passes[0];
			this.trackerPass = this.effect.Techniques[0].Passes[1];

			var commonConstant = this.effect.ConstantBuffers["CommonConstant"];
			var constant = this.effect.ConstantBuffers["Constant"];
			var texture = this.effect.Variables["Texture"].AsShaderResource;

			commonConstant.ConstantBuffer = this.Context.CommonConstantBuffer;
			constant.ConstantBuffer = this.constantBuffer.Buffer;
			texture.Resource = typeResource.GetTexture(device);

			// Runs after every buffer and texture binding is set.
			this.effect.Optimize();
		}

		public override void Dispose()
		{
			if (this.effect != null)
			{
				this.effect.Dispose();
				this.effect = null;
			}
			this.DisposeConstants();
		}

		protected override unsafe void DrawCore(
			ClipAreaElementTypeResourceDirect3D11 typeResource,
			uint color,
			ClipAreaElement.PlaneDescription[] planeDescriptions)
		{
			this.CreateResources(typeResource);

			var context = this.D3d11Context;
			var renderContext = this.Context.RenderContext;

			var planesCount = planeDescriptions.Length;
			var items = planeDescriptions
				.Select<ClipAreaElement.PlaneDescription, SizedMatrix<D3D.Matrix, D3D.Vector2>>(dsc => new SizedMatrix<D3D.Matrix, D3D.Vector2>(D3D.GeometryConverter.ToDirect3D(dsc.Matrix), D3D.GeometryConverter.ToDirect3D(dsc.Size)))
				.ToArray();
			var trackerSize = GetTrackerSize();

			// With no input layout and a point list, each Draw(1, 0) submits a single vertex that
			// carries no vertex-buffer data.
			context.IA.InputLayout = null;
			context.IA.PrimitiveTopology = Dx11.PrimitiveTopology.PointList;

			var constant = new Constant
			{
				PlanesCount = planesCount,
				TrackerSize = trackerSize,
			};
			// plane_matrices[i] lands on PlaneMatrix{i}. For example, with 2 planes, slots 0 and 1
			// are written, slots 2 to 5 stay zero from the struct initializer, and PlanesCount = 2
			// is also passed to the effect.
			D3D.Matrix* plane_matrices = &constant.PlaneMatrix0;
			D3D.Vector2* plane_sizes = &constant.PlaneSize0;
			for (int i = 0; i < planesCount; ++i)
			{
				var item = items[i];
				plane_matrices[i] = item.Matrix;
				plane_sizes[i] = item.Size;
			}
			constant.Color = D3D.ColorConverter.ToDirect3DColor(color);

			// Uploaded once before both passes, since the plane and tracker passes read the same
			// constants.
			this.constantBuffer.SetData(context, constant);
			this.planePass.Apply(0, context);
			context.Draw(1, 0);
			this.trackerPass.Apply(0, context);
			context.Draw(1, 0);
		}
	}

	internal sealed class ClipAreaElementDrawerDirect3D119 : ClipAreaElementDrawerDirect3D11
	{
		#region Constant

		/// <summary>
		/// Size is followed by pad0 and pad1, so 8 + 4 + 4 bytes complete a 16-byte row before
		/// Color.
		/// </summary>
		private struct Constant
		{
			public D3D.Matrix PlaneMatrix;
			public D3D.Vector2 Size;
			private float pad0;
			private float pad1;

			public D3D.Color Color;
		}

		#endregion

		private D3D11.ConstantBuffer<Constant> constantBuffer;
		private D3D11.Effect effect;
		private D3D11.EffectPass planePass;
		private D3D11.EffectPass trackerPass;
		private Dx11.InputLayout layout;

		public ClipAreaElementDrawerDirect3D119(
			ElementDrawFragmentContextDirect3D11 context)
			: base(context)
		{
		}

		private void CreateConstants()
		{
			var device = this.Context.D3d11Device;
			this.constantBuffer = new D3D11.ConstantBuffer<Constant>(device, true);
		}

		private void DisposeConstants()
		{
			if (this.constantBuffer != null)
			{
				this.constantBuffer.Dispose();
				this.constantBuffer = null;
			}
		}

		private void CreateResources(ClipAreaElementTypeResourceDirect3D11 typeResource)
		{
			if (this.effect != null)
				return;

			this.CreateConstants();

			var device = this.D3d11Device;
			var type = this.GetType();
			const string effectPath = "FragmentsDirect3D11.ClipAreaElementDrawerDirect3D119.fxo";
			this.effect = D3D11.ShaderUtility.CreateEffect(device, type, effectPath);
			this.planePass = this.effect.Techniques[0].Passes[0];
			this.trackerPass = this.effect.Techniques[0].Passes[1];

			var commonConstant = this.effect.ConstantBuffers["CommonConstant"];
			var constant = this.effect.ConstantBuffers["Constant"];
			var texture = this.effect.Variables["Texture"].AsShaderResource;

			commonConstant.ConstantBuffer = this.Context.CommonConstantBuffer;
			constant.ConstantBuffer = this.constantBuffer.Buffer;
			texture.Resource = typeResource.GetTexture(device);

			this.effect.Optimize();

			// Declares a single two-float Position element. The layout is validated against the
			// plane pass's input signature and also stays bound for the tracker pass.
			var elements = new[]
			{
				new Dx11.InputElementDescription
				{
					SemanticName = "Position",
					Format = Dxgi.Format.R32G32Float,
					AlignedByteOffset = D3D11.Direct3DConstants.AppendAlignedElement,
				},
			};
			var pass = this.planePass.Description;
			this.layout = device.CreateInputLayout(elements, pass.IAInputSignature, pass.IAInputSignatureSize);
		}

		public override void Dispose()
		{
			if (this.layout != null)
			{
				this.layout.Dispose();
				this.layout = null;
			}

			if (this.effect != null)
			{
				this.effect.Dispose();
				this.effect = null;
			}

			this.DisposeConstants();
		}

		protected override void DrawCore(
			ClipAreaElementTypeResourceDirect3D11 typeResource,
			uint color,
			ClipAreaElement.PlaneDescription[] planeDescriptions)
		{
			this.CreateResources(typeResource);

			var deviceContext = this.D3d11Context;
			var renderContext = this.Context.RenderContext;

			var items = planeDescriptions
				.Select<ClipAreaElement.PlaneDescription, SizedMatrix<D3D.Matrix, D3D.Vector2>>(dsc => new SizedMatrix<D3D.Matrix, D3D.Vector2>(D3D.GeometryConverter.ToDirect3D(dsc.Matrix), D3D.GeometryConverter.ToDirect3D(dsc.Size)))
				.ToArray();
			var trackerSize = GetTrackerSize();

			// The shared UnitVertexBuffer2 from the render context supplies the four vertices that
			// each strip draw reads.
			var buffers = new[] { renderContext.UnitVertexBuffer2.Buffer };
			deviceContext.IA.SetVertexBuffers(0, buffers);
			deviceContext.IA.InputLayout = this.layout;
			deviceContext.IA.PrimitiveTopology = Dx11.PrimitiveTopology.TriangleStrip;

			// Color is set once, while the matrix and size are rewritten and re-uploaded before
			// every Draw so that each draw sees its own plane. With 3 planes there are 3 uploads
			// and draws per pass. With an empty array, both passes are applied but nothing is
			// drawn.
			Constant constant = default(Constant);
			this.planePass.Apply(0, deviceContext);
			constant.Color = D3D.ColorConverter.ToDirect3DColor(color);
			foreach (var item in items)
			{
				constant.PlaneMatrix = item.Matrix;
				constant.Size = item.Size;
				this.constantBuffer.SetData(deviceContext, constant);
				deviceContext.Draw(4, 0);
			}

			this.trackerPass.Apply(0, deviceContext);
			// The tracker loop reuses each plane's matrix but replaces Size with the tracker size,
			// so every tracker is drawn at the same size at its plane's transform.
			constant.Size = trackerSize;
			foreach (var item in items)
			{
				constant.PlaneMatrix = item.Matrix;
				this.constantBuffer.SetData(deviceContext, constant);
				deviceContext.Draw(4, 0);
			}
		}
	}

	#endregion

	#region ClipAreaElementDrawFragmentDirect3D11

	/// <summary>
	/// Captures drawing inputs at construction. The color is converted to an ARGB uint and the
	/// plane array is cloned, so later changes to the caller's array do not affect drawing.
	/// </summary>
	internal sealed class ClipAreaElementDrawFragmentDirect3D11 : ElementDrawFragmentDirect3D11
	{
		private readonly ClipAreaElementTypeResourceDirect3D11 typeResource;
		private readonly uint color;
		private readonly ClipAreaElement.PlaneDescription[] planeDescriptions;

		public ClipAreaElementDrawFragmentDirect3D11(
			ClipAreaElementTypeResourceDirect3D11 typeResource,
			Color color,
			ClipAreaElement.PlaneDescription[] planeDescriptions)
		{
			this.typeResource = typeResource;
			this.color = color.ToArgb();
			// A null array becomes an empty one, so the drawers loop over zero planes instead of
			// dereferencing null.
			this.planeDescriptions = planeDescriptions != null ? (ClipAreaElement.PlaneDescription[])planeDescriptions.Clone() : new ClipAreaElement.PlaneDescription[0];
		}

		public override void Draw(ElementDrawFragmentContextDirect3D11 context)
		{
			// Fetches the shared per-context drawer resource, which is separate from
			// this.typeResource (the source of the texture passed through to the drawer).
			var typeResource = context.GetElementTypeResource<ClipAreaElementDrawFragmentTypeResourceDirect3D11>();
			typeResource.Draw(this.typeResource, this.color, this.planeDescriptions);
		}
	}

	/// <summary>
	/// Owns at most one drawer per context at a time and hands it every clip-area draw.
	/// </summary>
	internal sealed class ClipAreaElementDrawFragmentTypeResourceDirect3D11 : ElementDrawFragmentTypeResourceDirect3D11
	{
		private ClipAreaElementDrawerDirect3D11 drawer;

		/// <summary>
		/// The drawer is created lazily through ClipAreaElementDrawerDirect3D11.Create, which
		/// chooses the variant.
		/// </summary>
		private ClipAreaElementDrawerDirect3D11 Drawer
		{
			get
			{
				if (this.drawer == null)
				{
					this.drawer = ClipAreaElementDrawerDirect3D11.Create(this.Context);
				}
				return this.drawer;
			}
		}

		internal void Draw(ClipAreaElementTypeResourceDirect3D11 typeResource, uint color, ClipAreaElement.PlaneDescription[] planeDescriptions)
		{
			this.Drawer.Draw(typeResource, color, planeDescriptions);
		}

		/// <summary>
		/// Disposes the drawer and clears the field, so the next Draw through Drawer builds a fresh
		/// one.
		/// </summary>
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
