using System;
using System.Runtime.InteropServices;
using CyteNo.TrendX.Graphics.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Xunit;

namespace CyteNo.TrendX.Tests.Graphics.Direct3D11
{
	public class BufferTests
	{
		[StructLayout(LayoutKind.Sequential)]
		struct Vertex
		{
			public float X, Y;
		}

		[StructLayout(LayoutKind.Sequential)]
		struct Constants
		{
			public float A, B, C, D;
		}

		[StructLayout(LayoutKind.Sequential, Size = 4112)]
		struct LargeConstants
		{
			public float A;
		}

		static D3DDevice CreateDevice()
		{
			using (var factory = Factory1.Create())
				return D3DDevice.CreateDevice(factory.Adapters[0], Microsoft.WindowsAPICodePack.DirectX.Direct3D11.DriverType.Hardware, null, CreateDeviceOptions.None, new[] { FeatureLevel.Eleven });
		}

		static float[] Read(IntPtr data, int count)
		{
			var values = new float[count];
			Marshal.Copy(data, values, 0, count);
			return values;
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void VertexBufferWritesItemsFromTheirIndex(bool optimizesForCpu)
		{
			using (var device = CreateDevice())
			using (var buffer = new VertexBuffer<Vertex>(device, 4, false, optimizesForCpu))
			{
				var context = device.ImmediateContext;
				buffer.SetData(context, 1u, new[] { new Vertex { X = 1, Y = 2 }, new Vertex { X = 3, Y = 4 } }, false);

				Assert.Equal(8u, buffer.Buffer.Stride);
				Assert.Equal(new float[] { 0, 0, 1, 2, 3, 4, 0, 0 }, Read(buffer.Map(context, true), 8));
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ConstantBufferWritesItsData(bool optimizesForCpu)
		{
			using (var device = CreateDevice())
			using (var buffer = new ConstantBuffer<Constants>(device, optimizesForCpu))
			{
				var context = device.ImmediateContext;
				buffer.SetData(context, new Constants { A = 1, B = 2, C = 3, D = 4 });

				var mapped = context.Map(buffer.Buffer, 0, Map.WriteNoOverwrite, MapOptions.None);
				Assert.Equal(new float[] { 1, 2, 3, 4 }, Read(mapped.Data, 4));
			}
		}

		[Fact]
		public void ConstantBufferRefusesASizeThatIsNotAMultipleOf16()
		{
			using (var device = CreateDevice())
				Assert.Throws<ArgumentException>(() => new ConstantBuffer<Vertex>(device, true));
		}

		[Fact]
		public void ConstantBufferTakesAStructOverTheElementCountInBytes()
		{
			using (var device = CreateDevice())
			using (var buffer = new ConstantBuffer<LargeConstants>(device, true))
				Assert.NotNull(buffer.Buffer);
		}
	}
}
