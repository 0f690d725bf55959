using System;
using System.Linq;
using System.Runtime.InteropServices;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Elements.Standard3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Xunit;

namespace CyteNo.TrendX.Tests.Devices
{
	using Direct3DVector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;
	using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;
	using Vector3 = CyteNo.TrendX.Math.Geometry.Vector3;

	/// <summary>
	/// The Direct3D 11 device (030) through the stand-in: the shared render context and the fragment
	/// context that the elements' fragments draw with. The elements that make line, rectangle and circle
	/// fragments (037, 038) are not in the build, and their effects are embedded resources the tree
	/// doesn't hold, so the fragments here build their vertex buffers as those elements' fragments do.
	/// </summary>
	public class Direct3D11Tests
	{
		// The resource that one type of fragment shares, as the elements' type resources are.
		sealed class ShapeTypeResource : ElementDrawFragmentTypeResourceDirect3D11
		{
			public int Destroyed;

			public ElementDrawFragmentContextDirect3D11 Owner
			{
				get { return this.Context; }
			}

			protected override void DestroyResource()
			{
				this.Destroyed++;
			}
		}

		// A shape's fragment: its points in the element's coordinates and the element's matrix.
		sealed class ShapeFragment : ElementDrawFragmentDirect3D11
		{
			readonly Vector3[] points;
			readonly Matrix4 matrix;
			public VertexBuffer<Direct3DVector3> Buffer;
			public ShapeTypeResource Resource;
			public float[] Constants;

			public ShapeFragment(Matrix4 matrix, params Vector3[] points)
			{
				this.matrix = matrix;
				this.points = points;
			}

			public override void Draw(ElementDrawFragmentContextDirect3D11 context)
			{
				this.Resource = context.GetElementTypeResource<ShapeTypeResource>();
				context.PushTransform(this.matrix);
				try
				{
					context.ActivateTransform();
					this.Buffer = new VertexBuffer<Direct3DVector3>(context.D3d11Device, this.points.Select(GeometryConverter.ToDirect3D).ToArray());
					context.D3d11Context.IA.SetVertexBuffers(0, new[] { this.Buffer.Buffer });
					this.Constants = Read(context.D3d11Context, context.CommonConstantBuffer, 38);
				}
				finally
				{
					context.PopTransform();
				}
			}
		}

		// The view's part of SetView (its snap overlay names WPF bitmaps, which Mono can't load): a device size and a section-to-render matrix.
		sealed class ViewportContext : ElementDrawFragmentContextDirect3D11
		{
			public ViewportContext(Vector2 deviceSize, Matrix4 renderMatrix)
			{
				this.SetViewport(deviceSize, Matrix4.Identity, renderMatrix, Matrix4.Identity, Matrix4.Identity, Matrix4.Identity, false, Matrix2D.Identity, new Vector3(0, 0, 1), null);
			}
		}

		// A 3D render target and its draw context, so an element's resource finds the shared device.
		sealed class Target : RenderTargetDirect3D11
		{
			protected override ElementDrawContext GetElementDrawContextCore(ElementDrawMethod method, ElementBlock referentialBlock)
			{
				return new DrawContext(this);
			}

			public override RenderTarget CreateInstance()
			{
				return new Target();
			}
		}

		sealed class DrawContext : ElementDrawContextDirect3D11
		{
			public DrawContext(RenderTargetDirect3D11 target)
				: base(target, ElementDrawMethod.Normal)
			{
			}

			public override void AddFragment(ElementDrawFragmentDirect3D11 fragment)
			{
			}
		}

		static float[] Read(DeviceContext context, D3DBuffer buffer, int count)
		{
			var values = new float[count];
			Marshal.Copy(context.Map(buffer, 0, Map.WriteNoOverwrite, MapOptions.None).Data, values, 0, count);
			return values;
		}

		static float[] Floats(Matrix4 matrix)
		{
			var m = GeometryConverter.ToDirect3D(matrix);
			var values = new float[16];
			var handle = GCHandle.Alloc(m, GCHandleType.Pinned);
			try { Marshal.Copy(handle.AddrOfPinnedObject(), values, 0, 16); }
			finally { handle.Free(); }
			return values;
		}

		[Fact]
		public void RenderContextBuildsTheUnitSquareAndCubeThatTheRenderersDrawFrom()
		{
			var renderContext = RenderTarget.GetContext<DeviceRenderContext>();
			var context = renderContext.D3d11Device.ImmediateContext;

			// The square's corners in triangle-strip order; corner i of the cube is (i % 2, i / 2 % 2, i / 4).
			Assert.Equal(new float[] { 0, 0, 1, 0, 0, 1, 1, 1 }, Read(context, renderContext.UnitVertexBuffer2.Buffer.Buffer, 8));
			Assert.Equal(new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0, 1, 1, 0, 0, 0, 1, 1, 0, 1, 0, 1, 1, 1, 1, 1 }, Read(context, renderContext.UnitVertexBuffer3.Buffer.Buffer, 24));
		}

		[Fact]
		public void LinesOverMoreThan65536PointsKeepTheirIndicesWhole()
		{
			var context = (ElementDrawContextDirect3D11)new Target().GetElementDrawContext(ElementDrawMethod.Normal, null);
			var points = new Vector3[70000];
			using (var resource = new Lines3DElementResourceDirect3D11(context, new Lines3D(points, new uint[] { 1, 69999 })))
			{
				Assert.Equal(Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32UInt, resource.IndexBuffer.Buffer.Format);
				var indices = new int[2];
				Marshal.Copy(context.D3d11Device.ImmediateContext.Map(resource.IndexBuffer.Buffer.Buffer, 0, Map.WriteNoOverwrite, MapOptions.None).Data, indices, 0, 2);
				Assert.Equal(new[] { 1, 69999 }, indices);
			}
		}

		[Fact]
		public void MeshesWhoseMaterialHasNoImageLeaveTheirTextureCoordinatesOut()
		{
			var context = (ElementDrawContextDirect3D11)new Target().GetElementDrawContext(ElementDrawMethod.Normal, null);
			var points = new Vector3[3];
			var lit = new Mesh3D(points, new Vector3[3], null, new uint[] { 0, 1, 2 });
			var mapped = new Mesh3D(points, null, new Vector2[3], new uint[] { 0, 1, 2 });
			using (var resource = new Mesh3DElementResourceDirect3D11(context, new[] { lit, mapped }, new Material[2]))
				Assert.Equal(new[] { 1, 0 }, resource.MeshDescriptions.Select(d => d.VertexType));
		}

		[Fact]
		public void FragmentsOfALineARectangleAndACircleDrawTheirVerticesUnderTheirMatricesAndShareTheirTypeResource()
		{
			var circle = Enumerable.Range(0, 8).Select(i => new Vector3(System.Math.Cos(i * System.Math.PI / 4) * 2, System.Math.Sin(i * System.Math.PI / 4) * 2, 0)).ToArray();
			var line = new ShapeFragment(Matrix4.Translation(5, 0, 0), new Vector3(0, 0, 0), new Vector3(10, 0, 0));
			var rectangle = new ShapeFragment(Matrix4.Scaling(2), new Vector3(0, 0, 0), new Vector3(4, 0, 0), new Vector3(0, 3, 0), new Vector3(4, 3, 0));
			var round = new ShapeFragment(Matrix4.Identity, circle);

			var fragmentContext = new ViewportContext(new Vector2(200, 100), Matrix4.Scaling(0.1, 0.2, 0.5));
			fragmentContext.BeginDraw(new DeviceRenderTargetContext(RenderTarget.GetContext<DeviceRenderContext>(), 1, 1, 1));
			line.Draw(fragmentContext);
			rectangle.Draw(fragmentContext);
			round.Draw(fragmentContext);
			var d3d11Context = fragmentContext.D3d11Context;
			fragmentContext.EndDraw();

			Assert.Equal(new float[] { 0, 0, 0, 10, 0, 0 }, Read(d3d11Context, line.Buffer.Buffer.Buffer, 6));
			Assert.Equal(new float[] { 0, 0, 0, 4, 0, 0, 0, 3, 0, 4, 3, 0 }, Read(d3d11Context, rectangle.Buffer.Buffer.Buffer, 12));
			var roundVertices = Read(d3d11Context, round.Buffer.Buffer.Buffer, 24);
			for (int i = 0; i < circle.Length; i++)
			{
				Assert.Equal(circle[i].X, roundVertices[3 * i], 5);
				Assert.Equal(circle[i].Y, roundVertices[3 * i + 1], 5);
			}

			// Each fragment's transform is its matrix before the section-to-render one; the viewport is the device's pixels.
			Assert.Equal(Floats(Matrix4.Translation(5, 0, 0) * fragmentContext.RenderMatrix), line.Constants.Take(16));
			Assert.Equal(Floats(Matrix4.Scaling(2) * fragmentContext.RenderMatrix), rectangle.Constants.Take(16));
			Assert.Equal(Floats(fragmentContext.RenderMatrix), round.Constants.Take(16));
			Assert.Equal(new float[] { 200, 100 }, round.Constants.Skip(36));

			// One type resource for the three fragments, destroyed with the context.
			Assert.Same(line.Resource, round.Resource);
			Assert.Same(fragmentContext, line.Resource.Owner);
			fragmentContext.Dispose();
			Assert.Equal(1, line.Resource.Destroyed);
		}
	}
}
