namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry3D;

	/// <summary>
	/// ビューが初めに、また全体を表示するときに表示する範囲 (ワールド座標) と、その枠の表示です。
	/// </summary>
	public sealed class HomeArea
	{
		private uint color = 0x80808080;

		/// <summary>表示する範囲を取得または設定します。</summary>
		public Rect3D Rect { get; set; }

		/// <summary>範囲の枠をビューに描くかどうかを取得または設定します。</summary>
		public bool IsVisible { get; set; }

		/// <summary>範囲の枠を描く色を取得または設定します。既定は半透明の灰色です。</summary>
		public System.Windows.Media.Color Color
		{
			get { return ColorType.ArgbToColor(this.color); }
			set { this.color = ColorType.ToArgb(value); }
		}
	}
}
