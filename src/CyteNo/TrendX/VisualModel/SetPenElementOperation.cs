namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素のペンの太さ、線種、色を変える操作です。null の値は変えません。
	/// </summary>
	public class SetPenElementOperation : ElementOperation
	{
		private readonly uint? thickness;
		private readonly uint? dashStyle;
		private readonly uint? color;

		/// <summary>変える値を指定して操作を初期化します。null の値は変えません。</summary>
		public SetPenElementOperation(uint? thickness, uint? dashStyle, uint? color)
			: base(true, true, true)
		{
			this.thickness = thickness;
			this.dashStyle = dashStyle;
			this.color = color;
		}

		/// <summary>新しいペンの太さの番号を取得します。変えないときは null。</summary>
		public uint? Thickness
		{
			get { return this.thickness; }
		}

		/// <summary>新しいペンの線種の番号を取得します。変えないときは null。</summary>
		public uint? DashStyle
		{
			get { return this.dashStyle; }
		}

		/// <summary>新しいペンの色の番号を取得します。変えないときは null。</summary>
		public uint? Color
		{
			get { return this.color; }
		}

		/// <summary>要素のペンの色 (色だけを持つ要素: 記号、点、マーカー) に、指定された値を書き込みます。</summary>
		public void ApplyColor(ref uint penColor)
		{
			if (this.color.HasValue)
				penColor = this.color.Value;
		}

		/// <summary>要素のペンの値に、指定された値だけを書き込みます。</summary>
		public void Apply(ref uint thickness, ref uint dashStyle, ref uint color)
		{
			if (this.thickness.HasValue)
				thickness = this.thickness.Value;
			if (this.dashStyle.HasValue)
				dashStyle = this.dashStyle.Value;
			if (this.color.HasValue)
				color = this.color.Value;
		}
	}
}
