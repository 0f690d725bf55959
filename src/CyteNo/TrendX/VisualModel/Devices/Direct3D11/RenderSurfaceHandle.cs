using CyteNo.TrendX.Graphics.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
	/// <summary>
	/// Direct3D 11 の描画面と共有する、D3DImage へ渡す Direct3D 9 の描画面を保持します。
	/// </summary>
	internal sealed class RenderSurfaceHandle
	{
		private readonly Surface sharedSurface;

		public RenderSurfaceHandle(Surface sharedSurface)
		{
			this.sharedSurface = sharedSurface;
		}

		/// <summary>共有する描画面を取得します。ない場合は <see langword="null"/> です。</summary>
		public Surface SharedSurface
		{
			get { return this.sharedSurface; }
		}
	}
}
