using System.Collections.Generic;
using D2DRenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	/// <summary>
	/// 描画断片を描かずに集める描画先を表します。集めた断片は、素材の模様などにあとから与えられた Direct2D の描画先へ描かれます。
	/// </summary>
	public class DumbRenderTargetDirect2D1 : RenderTargetDirect2D1
	{
		private readonly List<ElementDrawFragmentDirect2D1> fragments = new List<ElementDrawFragmentDirect2D1>();
		private readonly D2DRenderTarget d2dRenderTarget;
		private DumbRenderTargetDrawContext drawContext;

		/// <summary>断片を描く Direct2D の描画先と、デバイス解像度を指定して、新しい描画先を初期化します。</summary>
		/// <param name="d2dRenderTarget">集めた断片が描かれる Direct2D の描画先。</param>
		/// <param name="deviceResolution">デバイス解像度。</param>
		public DumbRenderTargetDirect2D1(D2DRenderTarget d2dRenderTarget, double deviceResolution)
			: base(deviceResolution)
		{
			this.d2dRenderTarget = d2dRenderTarget;
		}

		/// <summary>集めた描画断片を、集めた順に取得します。</summary>
		public List<ElementDrawFragmentDirect2D1> Fragments
		{
			get { return this.fragments; }
		}

		/// <summary>描画断片を加えます。</summary>
		/// <param name="fragment">描画断片。</param>
		internal void AddFragment(ElementDrawFragmentDirect2D1 fragment)
		{
			this.fragments.Add(fragment);
		}

		/// <summary>どの描画の方法にも、断片を集める描画コンテキストを返します。</summary>
		protected override ElementDrawContext GetElementDrawContextCore(ElementDrawMethod method, ElementBlock referentialBlock)
		{
			if (this.drawContext == null)
				this.drawContext = new DumbRenderTargetDrawContext(this, this.d2dRenderTarget);
			return this.drawContext;
		}

		/// <summary>同じ Direct2D の描画先とデバイス解像度の新しい描画先を作成します。</summary>
		public override RenderTarget CreateInstance()
		{
			return new DumbRenderTargetDirect2D1(this.d2dRenderTarget, this.DeviceResolution);
		}
	}
}
