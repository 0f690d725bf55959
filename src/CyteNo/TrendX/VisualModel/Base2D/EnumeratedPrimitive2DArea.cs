namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 工程の面の情報を強調表示するために、描画される面の括り方を表現します。
	/// </summary>
	public enum EnumeratedPrimitive2DArea
	{
		/// <summary>
		/// 括り方を指定しません。
		/// </summary>
		None,

		/// <summary>
		/// 中身が詰まった立体のように括ります。この括り方でのみ、反射面の向きを考慮します。
		/// </summary>
		Solid,

		/// <summary>
		/// 面として括ります。
		/// </summary>
		Fill,

		/// <summary>
		/// 形状そのもの (補助の外接矩形など) の中身として括ります。<see cref="Solid"/> と同じ括り方です。
		/// </summary>
		Geometry = Solid,

		/// <summary>
		/// 領域の内側として括ります。<see cref="Solid"/> と同じ括り方です。
		/// </summary>
		Inside = Solid,

		/// <summary>
		/// 曲線の輪郭だけで、面を括りません。<see cref="None"/> と同じ括り方です。
		/// </summary>
		Curve = None,
	}
}
