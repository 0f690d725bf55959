namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// 要素のマーカーの角度と大きさを集める操作です。それぞれの値は、すべての要素で等しいか、異なるものが
	/// あるかを表します。
	/// </summary>
	public sealed class GetMarkerAngleSizeElementOperation : ElementOperation
	{
		private readonly UniformValue<double> markerAngle = new UniformValue<double>();
		private readonly UniformValue<double> markerSize = new UniformValue<double>();

		/// <summary>操作を初期化します。</summary>
		public GetMarkerAngleSizeElementOperation()
			: base(false, false, false, false)
		{
		}

		/// <summary>集めたマーカーの角度を取得します。</summary>
		public UniformValue<double> MarkerAngle
		{
			get { return this.markerAngle; }
		}

		/// <summary>集めたマーカーの大きさを取得します。</summary>
		public UniformValue<double> MarkerSize
		{
			get { return this.markerSize; }
		}

		/// <summary>マーカーの角度を加えます。</summary>
		public void AddMarkerAngle(double angle)
		{
			this.markerAngle.Add(angle);
			this.CheckAborts();
		}

		/// <summary>マーカーの大きさを加えます。</summary>
		public void AddMarkerSize(double size)
		{
			this.markerSize.Add(size);
			this.CheckAborts();
		}

		// 二つの値がどちらも異なるものを持てば、残りの要素で結果は変わらないので走査を止めます。
		private void CheckAborts()
		{
			if (this.markerAngle.IsPlural && this.markerSize.IsPlural)
				this.Aborts = true;
		}
	}
}
