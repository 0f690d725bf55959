using System.Collections.Generic;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
	/// <summary>
	/// 描画断片を描かずに集める GDI の描画先を表します。集めた断片は、素材の模様などにあとから描かれます。
	/// </summary>
	public class DumbRenderTargetGdi2D : RenderTargetGdi2D
	{
		readonly List<ElementDrawFragmentGdi2D> fragments = new List<ElementDrawFragmentGdi2D>();
		DumbDrawContextGdi2D drawContext;

		/// <summary>デバイス解像度を指定して、新しい描画先を初期化します。</summary>
		/// <param name="deviceResolution">デバイス解像度。</param>
		public DumbRenderTargetGdi2D(double deviceResolution)
			: base(deviceResolution)
		{
		}

		/// <summary>集めた描画断片を、集めた順に取得します。</summary>
		public List<ElementDrawFragmentGdi2D> Fragments
		{
			get { return this.fragments; }
		}

		/// <summary>描画断片を加えます。</summary>
		/// <param name="fragment">描画断片。</param>
		internal void AddFragment(ElementDrawFragmentGdi2D fragment)
		{
			this.fragments.Add(fragment);
		}

		/// <summary>どの描画の方法にも、断片を集める描画コンテキストを返します。</summary>
		protected override ElementDrawContext GetElementDrawContextCore(ElementDrawMethod method, ElementBlock referentialBlock)
		{
			if (this.drawContext == null)
				this.drawContext = new DumbDrawContextGdi2D(this);
			return this.drawContext;
		}

		/// <summary>同じデバイス解像度の新しい描画先を作成します。</summary>
		public override RenderTarget CreateInstance()
		{
			return new DumbRenderTargetGdi2D(this.DeviceResolution);
		}
	}
}
