/*
 * Holds a view's background color and visibility, and picks element colors that stay visible
 * against it: GetElementDrawColor inverts an element color whose RGB equals the background's, and
 * RepelColor chooses black or white by weighted luminance.
 */
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// ビューの背景の表示設定を表します。
	/// </summary>
	public class Background
	{
		/// <summary>白の背景を初期化します。</summary>
		public Background()
			: this(Colors.White)
		{
		}

		/// <summary>色を指定して背景を初期化します。</summary>
		/// <param name="color">背景の色。</param>
		public Background(Color color)
		{
			this.Color = color;
			this.IsVisible = true;
		}

		/// <summary>背景の色を取得または設定します。</summary>
		public Color Color { get; set; }

		/// <summary>背景をその色で塗るかどうかを取得または設定します。既定は <see langword="true"/> です。</summary>
		public bool IsVisible { get; set; }

		/// <summary>
		/// 要素の色を、この背景の上で見える色にして返します。背景と同じ色（不透明度を除く）の要素は、反転した色で描きます。
		/// </summary>
		/// <param name="color">要素の色。</param>
		public Color GetElementDrawColor(Color color)
		{
			var background = this.Color;
			// Alpha is ignored in the match and kept in the result. On a white background,
			// half-transparent white (128,255,255,255) becomes half-transparent black (128,0,0,0).
			if (color.R == background.R && color.G == background.G && color.B == background.B)
				return Color.FromArgb(color.A, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
			return color;
		}

		/// <summary>指定された色の上で目立つ色（明るい色には黒、暗い色には白）を返します。</summary>
		/// <param name="color">下になる色。</param>
		public Color RepelColor(Color color)
		{
			// Luminance ranges from 0 to 255: pure green gives 0.587 × 255 ≈ 149.7, so black is
			// returned, and pure blue gives about 29.1, so white is returned.
			var luminance = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B;
			return luminance >= 128 ? Colors.Black : Colors.White;
		}
	}
}
