using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// <see cref="ElementPenWpf2D"/> の持つペンの定義を表します。
	/// このクラスは継承できません。
	/// </summary>
	public sealed class ElementPenFragmentWpf2D : ElementPenFragment2D
	{
		/// <summary>1 層のペンの定義を初期化します。</summary>
		/// <param name="thickness">線の太さ。</param>
		/// <param name="dashStyle">破線の定義（線の太さを単位とした長さ）。<see langword="null"/> なら実線。</param>
		/// <param name="color">線の色。</param>
		internal ElementPenFragmentWpf2D(double thickness, double[] dashStyle, Color color)
			: base(thickness, dashStyle, color)
		{
		}

		/// <summary>背景（縁取り）と前景の 2 層のペンの定義を初期化します。</summary>
		/// <param name="backgroundThickness">背景の線の太さ。</param>
		/// <param name="foregroundThickness">前景の線の太さ。</param>
		/// <param name="dashStyle">破線の定義。</param>
		/// <param name="backgroundColor">背景の線の色。</param>
		/// <param name="foregroundColor">前景の線の色。</param>
		internal ElementPenFragmentWpf2D(double backgroundThickness, double foregroundThickness, double[] dashStyle, Color backgroundColor, Color foregroundColor)
			: base(backgroundThickness, foregroundThickness, dashStyle, backgroundColor, foregroundColor)
		{
		}

		/// <summary>1 層のペンの定義を作成します。</summary>
		/// <param name="thickness">線の太さ。</param>
		/// <param name="dashStyle">破線の定義。</param>
		/// <param name="color">線の色。</param>
		internal static ElementPenFragmentWpf2D Create(double thickness, double[] dashStyle, Color color)
		{
			return new ElementPenFragmentWpf2D(thickness, dashStyle, color);
		}

		/// <summary>この定義からペンを作成します。描く線がない場合は <see langword="null"/> を返します。</summary>
		/// <param name="renderContext">WPF の描画先が共有する描画コンテキスト。</param>
		internal ElementPenWpf2D CreatePen(DeviceRenderContext renderContext)
		{
			// 空の破線は線を描きません（null は実線です）。
			if (this.DashStyle != null && this.DashStyle.Length == 0)
				return null;

			var hasBackground = this.BackgroundThickness != 0d && (this.BackgroundColor & 0xFF000000U) != 0U;
			var hasForeground = this.ForegroundThickness != 0d && (this.ForegroundColor & 0xFF000000U) != 0U;
			if (!hasBackground && !hasForeground)
				return null;

			return new ElementPenWpf2D(renderContext, this.BackgroundThickness, this.ForegroundThickness, this.DashStyle, this.BackgroundColor, this.ForegroundColor);
		}
	}
}
