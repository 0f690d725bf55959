using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 編集のための表示（選択、強調、補助要素、カーソル、下敷き）の設定を表します。
	/// </summary>
	public class EditTools
	{
		/// <summary>補助要素の塗りが、ペンの色に付ける不透明度です。</summary>
		public const byte AssistantElementBrushColorAlpha = 0x40;

		/// <summary>印刷のために、編集のための表示をすべて隠す設定です。</summary>
		public static readonly EditTools Hidden = new EditTools { IsEnabled = false, SelectionIsVisible = false, UnderlayIsVisible = false };

		/// <summary>既定の色で設定を初期化します。</summary>
		public EditTools()
		{
			this.IsEnabled = true;
			this.SelectionIsVisible = true;
			this.UnderlayIsVisible = true;
			this.SelectionColor = Color.FromArgb(0xFF, 0x00, 0x78, 0xD7);
			this.HighlightedElementPenColor = Color.FromArgb(0xFF, 0xFF, 0x8C, 0x00);
			this.AssistantElementPenColor = Color.FromArgb(0xFF, 0x00, 0x99, 0x99);
			this.AssistantElementBrushColor = Color.FromArgb(AssistantElementBrushColorAlpha, 0x00, 0x99, 0x99);
			this.SystemCursorColor = Color.FromArgb(0xFF, 0xFF, 0x00, 0xFF);
			this.UnderlayColor = Color.FromArgb(0xFF, 0xC0, 0xC0, 0xC0);
			this.DisabledOpacity = 0.5;
		}

		/// <summary>編集のための表示を描くかどうかを取得または設定します。</summary>
		public bool IsEnabled { get; set; }

		/// <summary>要素の選択を表示するかどうかを取得または設定します。</summary>
		public bool SelectionIsVisible { get; set; }

		/// <summary>下敷きを表示するかどうかを取得または設定します。</summary>
		public bool UnderlayIsVisible { get; set; }

		/// <summary>選択された要素の色を取得または設定します。</summary>
		public Color SelectionColor { get; set; }

		/// <summary>強調表示された要素のペンの色を取得または設定します。</summary>
		public Color HighlightedElementPenColor { get; set; }

		/// <summary>補助要素のペンの色を取得または設定します。</summary>
		public Color AssistantElementPenColor { get; set; }

		/// <summary>補助要素の塗りの色を取得または設定します。</summary>
		public Color AssistantElementBrushColor { get; set; }

		/// <summary>カーソルやスナップの印の色を取得または設定します。</summary>
		public Color SystemCursorColor { get; set; }

		/// <summary>下敷きの要素の色を取得または設定します。</summary>
		public Color UnderlayColor { get; set; }

		/// <summary>無効な要素の塗りの不透明度を取得または設定します。</summary>
		public double DisabledOpacity { get; set; }

		/// <summary>選択された要素に重ねる色（0xAARRGGBB、選択色の半透明）を取得します。</summary>
		public uint SelectedStateColor
		{
			get { return ToArgb(this.SelectionColor, 0x60); }
		}

		/// <summary>強調表示された要素に重ねる色（0xAARRGGBB、強調色の半透明）を取得します。</summary>
		public uint HighlightedStateColor
		{
			get { return ToArgb(this.HighlightedElementPenColor, 0x60); }
		}

		static uint ToArgb(Color color, byte alpha)
		{
			return ((uint)alpha << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;
		}

		/// <summary>選択された要素の色を、要素の不透明度を保って選択色にして返します。</summary>
		/// <param name="color">要素の色。</param>
		public Color GetElementDrawColor(Color color)
		{
			var selection = this.SelectionColor;
			return Color.FromArgb(color.A, selection.R, selection.G, selection.B);
		}

		/// <summary>下敷きの要素の色を、要素の不透明度を保って下敷きの色にして返します。</summary>
		/// <param name="color">要素の色。</param>
		public Color GetUnderlayElementDrawColor(Color color)
		{
			var underlay = this.UnderlayColor;
			return Color.FromArgb(color.A, underlay.R, underlay.G, underlay.B);
		}
	}
}
