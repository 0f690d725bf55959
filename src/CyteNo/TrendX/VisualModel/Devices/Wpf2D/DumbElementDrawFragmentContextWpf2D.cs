using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// ビューを持たずに、与えられた <see cref="System.Windows.Media.DrawingContext"/> へ直接描く描画状態を表します（模様のタイルなど）。
	/// このクラスは継承できません。
	/// </summary>
	public sealed class DumbElementDrawFragmentContextWpf2D : ElementDrawFragmentContextWpf2D
	{
		/// <summary>描画先と、描画の拡大率を指定して、新しい描画状態を初期化します。</summary>
		/// <param name="drawingContext">描画先。</param>
		/// <param name="rootScale">ルート要素のスケール。</param>
		/// <param name="devicePixelWidth">描画先のピクセル幅。</param>
		/// <param name="devicePixelHeight">描画先のピクセル高さ。</param>
		/// <param name="scale">セグメントの座標からデバイスの座標への拡大率。</param>
		/// <param name="maxPenThickness">ペンの太さの最大値。</param>
		/// <param name="capsPenDashStyle">破線を線分ごとに中央に揃えるか。</param>
		public DumbElementDrawFragmentContextWpf2D(DrawingContext drawingContext, double rootScale, int devicePixelWidth, int devicePixelHeight, double scale, double maxPenThickness, bool capsPenDashStyle)
			: base(true, true)
		{
			this.Initialize(rootScale, devicePixelWidth, devicePixelHeight, scale, maxPenThickness, capsPenDashStyle, drawingContext);
		}
	}
}
