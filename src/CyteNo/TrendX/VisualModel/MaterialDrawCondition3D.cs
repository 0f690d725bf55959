namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 三次元でマテリアルを描く条件です。不透明な部分と透ける部分があるかを表します。
	/// </summary>
	public struct MaterialDrawCondition3D
	{
		private readonly bool hasOpacity;
		private readonly bool hasTransparency;

		/// <summary>不透明な部分と透ける部分があるかを指定して初期化します。</summary>
		public MaterialDrawCondition3D(bool hasOpacity, bool hasTransparency)
		{
			this.hasOpacity = hasOpacity;
			this.hasTransparency = hasTransparency;
		}

		/// <summary>不透明な部分があるかどうかを取得します。</summary>
		public bool HasOpacity
		{
			get { return this.hasOpacity; }
		}

		/// <summary>透ける部分があるかどうかを取得します。</summary>
		public bool HasTransparency
		{
			get { return this.hasTransparency; }
		}
	}
}
