namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 要素のマーカーの角度と大きさを変える操作です。null の値は変えません。
	/// </summary>
	public sealed class SetMarkerAngleSizeElementOperation : ElementOperation
	{
		private readonly double? markerAngle;
		private readonly double? markerSize;

		/// <summary>新しい角度と大きさを指定して操作を初期化します。null の値は変えません。</summary>
		public SetMarkerAngleSizeElementOperation(double? markerAngle, double? markerSize)
			: base(false, true, true, false)
		{
			this.markerAngle = markerAngle;
			this.markerSize = markerSize;
		}

		/// <summary>新しいマーカーの角度を取得します。変えないときは null。</summary>
		public double? MarkerAngle
		{
			get { return this.markerAngle; }
		}

		/// <summary>新しいマーカーの大きさを取得します。変えないときは null。</summary>
		public double? MarkerSize
		{
			get { return this.markerSize; }
		}
	}
}
