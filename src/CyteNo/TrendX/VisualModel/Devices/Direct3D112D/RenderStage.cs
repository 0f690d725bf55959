namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 描画クラスが直前に組み立てたデバイスの描画状態を表します。同じ段階が続く間は、入力レイアウトやパスを設定し直しません。
	/// </summary>
	public enum RenderStage
	{
		/// <summary>描画状態がありません。次の描画で必ず組み立て直します。</summary>
		None,
		/// <summary>Direct2D で描画しています。</summary>
		Direct2D,
		/// <summary>要素の描画断片が独自に組み立てた状態です。型と識別子で区別します。</summary>
		Custom,
		/// <summary>文字のテクスチャを描画しています。</summary>
		Default,
		/// <summary>線分を描画しています。</summary>
		Lines,
		/// <summary>折れ線をペンで描画しています。</summary>
		Stroke,
		/// <summary>多角形を単色のブラシで塗っています。</summary>
		Brush,
		/// <summary>多角形の形を描画しています。</summary>
		Fill,
		/// <summary>長方形をペンで描画しています。</summary>
		RectStroke,
		/// <summary>長方形を単色のブラシで塗っています。</summary>
		RectBrush,
		/// <summary>長方形の形を描画しています。</summary>
		RectFill,
		/// <summary>円弧をペンで描画しています。</summary>
		ArcStroke,
		/// <summary>円を単色のブラシで塗っています。</summary>
		SolidColorCircleStroke,
		/// <summary>円の形を描画しています。</summary>
		CircleStroke,
		/// <summary>楕円弧をペンで描画しています。</summary>
		EllipticalArcStroke,
		/// <summary>楕円を単色のブラシで塗っています。</summary>
		SolidEllipse,
		/// <summary>楕円の形を描画しています。</summary>
		TexturedEllipse,
		/// <summary>ベジエ曲線をペンで描画しています。</summary>
		BezierLine,
		/// <summary>ベジエ曲線の形を描画しています。</summary>
		BezierPoint,
		/// <summary>機能レベル 9.x で線分をペンで描画しています。</summary>
		LegacyStroke,
		/// <summary>機能レベル 9.x で多角形を単色のブラシで塗っています。</summary>
		LegacyBrush,
		/// <summary>機能レベル 9.x で多角形の形を描画しています。</summary>
		LegacyFill,
	}
}
