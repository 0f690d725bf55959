using CyteNo.TrendX.Graphics.Direct3D9;
using Xunit;
using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;

namespace CyteNo.TrendX.Tests.Graphics.Direct3D9
{
	using Direct3D = CyteNo.TrendX.Graphics.Direct3D9.Direct3D;

	public class DeviceTests
	{
		static PresentationParameters Parameters()
		{
			return new PresentationParameters { IsWindowed = true, BackBufferFormat = Format.X8R8G8B8, BackBufferWidth = 4, BackBufferHeight = 3, SwapEffect = SwapEffect.Discard };
		}

		[Fact]
		public void DeviceKeepsTheVertexBufferBoundToAStream()
		{
			using (var direct3D = Direct3D.Create())
			using (var device = new Device(direct3D, direct3D.Adapters[0], DeviceType.Hardware, null, CreateFlags.HardwareVertexProcessing, Parameters()))
			using (var buffer = VertexBuffer.Create(device, new[] { new Vector2(1, 2), new Vector2(3, 4) }, Usage.WriteOnly, Pool.Default))
			{
				device.SetStreamSource(0, buffer, 8);
				uint offset, stride;
				using (var bound = device.GetStreamSource(0, out offset, out stride))
				{
					Assert.Equal(buffer.Pointer, bound.Pointer);
					Assert.Equal(16u, bound.Description.Size);
					Assert.Equal(new uint[] { 0, 8 }, new[] { offset, stride });
				}
				Assert.Equal(new uint[] { 4, 3 }, new[] { device.Viewport.Width, device.Viewport.Height });
			}
		}

		[Fact]
		public void FailedCallThrowsItsErrorCode()
		{
			using (var direct3D = Direct3D.Create())
			using (var device = new Device(direct3D, direct3D.DefaultAdapter, DeviceType.Hardware, null, CreateFlags.HardwareVertexProcessing, Parameters()))
			{
				var error = Assert.Throws<Direct3DException>(() => device.SetRenderTarget(0, null));

				Assert.Equal(unchecked((int)0x8876086C), error.ErrorCode);
			}
		}

		[Fact]
		public void DeviceExTakesNoManagedResources()
		{
			using (var direct3D = Direct3DEx.Create())
			using (var device = new DeviceEx(direct3D, direct3D.DefaultAdapter, DeviceType.Hardware, null, CreateFlags.HardwareVertexProcessing, Parameters()))
			{
				Assert.Equal(Pool.Default, device.GetPoolEx(Pool.Managed));
				Assert.Equal(MeshFlags.VertexBufferManaged, BaseMesh.GetMeshFlagsEx(new Device(direct3D, direct3D.DefaultAdapter, DeviceType.Hardware, null, CreateFlags.HardwareVertexProcessing, Parameters()), MeshFlags.VertexBufferManaged));
				Assert.Equal((MeshFlags)0, BaseMesh.GetMeshFlagsEx(device, MeshFlags.VertexBufferManaged | MeshFlags.IndexBufferManaged));
			}
		}
	}
}
