using CyteNo.TrendX.Graphics.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Direct3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Direct3DVector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
	/// <summary>
	/// Direct3D 11 のデバイスと、すべての描画先が共有する単位図形の頂点バッファーを保持します。
	/// </summary>
	public sealed class DeviceRenderContext : DeviceRenderContextBase
	{
		/// <summary>デバイスを作成するときに順に試す機能レベルです。</summary>
		static readonly FeatureLevel[] FeatureLevels =
		{
			FeatureLevel.Eleven, FeatureLevel.TenOne, FeatureLevel.Ten,
			FeatureLevel.NineThree, FeatureLevel.NineTwo, FeatureLevel.NineOne,
		};

		D3DDevice d3d11Device;
		VertexBuffer<Direct3DVector2> unitVertexBuffer2;
		VertexBuffer<Direct3DVector3> unitVertexBuffer3;

		/// <summary>Direct3D 11 のデバイスを取得します。</summary>
		public D3DDevice D3d11Device
		{
			get { return this.d3d11Device; }
		}

		/// <summary>デバイスの機能レベルを取得します。</summary>
		public FeatureLevel FeatureLevel
		{
			get { return this.d3d11Device.DeviceFeatureLevel; }
		}

		/// <summary>
		/// 単位正方形の四隅 (0,0)、(1,0)、(0,1)、(1,1) を三角形ストリップの順に持つ頂点バッファーを取得します。
		/// </summary>
		public VertexBuffer<Direct3DVector2> UnitVertexBuffer2
		{
			get { return this.unitVertexBuffer2; }
		}

		/// <summary>
		/// 単位立方体の八隅を持つ頂点バッファーを取得します。i 番目の隅は X = i % 2、Y = (i / 2) % 2、Z = i / 4 です。
		/// </summary>
		public VertexBuffer<Direct3DVector3> UnitVertexBuffer3
		{
			get { return this.unitVertexBuffer3; }
		}

		/// <summary>デバイスと単位図形の頂点バッファーを作成します。</summary>
		public override void CreateResources()
		{
			if (this.d3d11Device != null)
				return;

			this.d3d11Device = D3DDevice.CreateDevice(null, DriverType.Hardware, null, CreateDeviceOptions.None, FeatureLevels);

			var corners2 = new Direct3DVector2[4];
			for (int i = 0; i < corners2.Length; i++)
				corners2[i] = new Direct3DVector2(i % 2, i / 2);
			var corners3 = new Direct3DVector3[8];
			for (int i = 0; i < corners3.Length; i++)
				corners3[i] = new Direct3DVector3(i % 2, (i / 2) % 2, i / 4);

			this.unitVertexBuffer2 = new VertexBuffer<Direct3DVector2>(this.d3d11Device, corners2);
			this.unitVertexBuffer3 = new VertexBuffer<Direct3DVector3>(this.d3d11Device, corners3);
		}

		/// <summary><see cref="CreateResources"/> で作成した資源を破棄します。</summary>
		public override void DestroyResources()
		{
			if (this.unitVertexBuffer2 != null)
			{
				this.unitVertexBuffer2.Dispose();
				this.unitVertexBuffer2 = null;
			}
			if (this.unitVertexBuffer3 != null)
			{
				this.unitVertexBuffer3.Dispose();
				this.unitVertexBuffer3 = null;
			}
			if (this.d3d11Device != null)
			{
				this.d3d11Device.Dispose();
				this.d3d11Device = null;
			}
		}
	}
}
