using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// Direct3D 9 で描画する 3D の描画先を表します。デバイスはすべての描画先が共有します。
	/// </summary>
	public abstract class RenderTargetDirect3D9 : RenderTarget3D
	{
		static bool enablesEx = true;
		static int adapterIndex;

		/// <summary>Direct3D 9Ex のデバイスを使うかどうかを取得または設定します。デバイスを作る前に設定します。</summary>
		public static bool EnablesEx
		{
			get { return enablesEx; }
			set { enablesEx = value; }
		}

		/// <summary>デバイスを作るアダプターの番号を取得または設定します。範囲外の番号では既定のアダプターを使います。</summary>
		public static int AdapterIndex
		{
			get { return adapterIndex; }
			set { adapterIndex = value; }
		}

		/// <summary>デバイスを保持する描画コンテキストを取得します。</summary>
		internal Direct3DRenderContext RenderContext
		{
			get { return GetContext<Direct3DRenderContext>(); }
		}
	}
}
