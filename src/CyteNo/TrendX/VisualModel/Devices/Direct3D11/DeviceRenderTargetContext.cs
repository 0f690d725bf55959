using CyteNo.TrendX.Math.Geometry3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Rect = System.Windows.Rect;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D11
{
	/// <summary>
	/// 一つの描画先が描画に使う、デバイスと描画面の大きさを表します。
	/// </summary>
	public class DeviceRenderTargetContext
	{
		readonly DeviceRenderContext renderContext;

		/// <summary>描画コンテキストと、描画面の数、同時に描画する数、深度を指定して初期化します。</summary>
		/// <param name="renderContext">デバイスを保持する描画コンテキスト。</param>
		/// <param name="bufferCount">描画面の数。</param>
		/// <param name="simultaneousRenderingCount">同時に描画する数。</param>
		/// <param name="depth">深度バッファーを消去するときの深度。</param>
		public DeviceRenderTargetContext(DeviceRenderContext renderContext, int bufferCount, int simultaneousRenderingCount, double depth)
		{
			this.renderContext = renderContext;
		}

		/// <summary>デバイスを保持する描画コンテキストを取得します。</summary>
		public DeviceRenderContext RenderContext
		{
			get { return this.renderContext; }
		}

		/// <summary>Direct3D 11 のデバイスを取得します。</summary>
		public D3DDevice D3d11Device
		{
			get { return this.renderContext.D3d11Device; }
		}

		/// <summary>描画に使うデバイスコンテキストを取得します。</summary>
		public DeviceContext D3d11Context
		{
			get { return this.D3d11Device.ImmediateContext; }
		}

		/// <summary>描画面の幅 (ピクセル) を取得します。</summary>
		public int DeviceWidth { get; private set; }

		/// <summary>描画面の高さ (ピクセル) を取得します。</summary>
		public int DeviceHeight { get; private set; }

		/// <summary>ビューポートの幅 (ピクセル) を取得します。</summary>
		public float ViewportWidth { get; private set; }

		/// <summary>ビューポートの高さ (ピクセル) を取得します。</summary>
		public float ViewportHeight { get; private set; }

		/// <summary>
		/// 描画用の射影座標系 (X、Y とも -1 から 1、Y は上向き) の範囲を、描画面のピクセルの範囲 (Y は下向き) に変換します。
		/// </summary>
		/// <param name="rect">射影座標系の範囲。Z は使いません。</param>
		protected Rect ConvertRect(Rect3D rect)
		{
			var left = (rect.Left + 1) / 2 * this.DeviceWidth;
			var right = (rect.Right + 1) / 2 * this.DeviceWidth;
			var top = (1 - rect.Back) / 2 * this.DeviceHeight;
			var bottom = (1 - rect.Front) / 2 * this.DeviceHeight;
			return new Rect(left, top, right - left, bottom - top);
		}

		/// <summary>描画面とビューポートの大きさを設定します。1 未満の大きさは 1 にします。</summary>
		internal void Resize(int width, int height)
		{
			this.DeviceWidth = width < 1 ? 1 : width;
			this.DeviceHeight = height < 1 ? 1 : height;
			this.ViewportWidth = this.DeviceWidth;
			this.ViewportHeight = this.DeviceHeight;
		}
	}
}
