namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Data.NotationManager;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 模様の種類が使う数値のパラメーター (間隔、向き、幅など) の名前、表記と取りうる範囲です。
	/// </summary>
	public sealed class Pattern2DMaterialParameterSetting
	{
		private readonly double defaultValue;

		/// <summary>パラメーターの表し方と範囲を指定して初期化します。</summary>
		/// <param name="label">入力欄に表示する名前。</param>
		/// <param name="purpose">値の表記 (長さ、角度など)。</param>
		/// <param name="allowsZero">0 を許すとき true。</param>
		/// <param name="minValue">最小値。ない場合は null。</param>
		/// <param name="maxValue">最大値。ない場合は null。</param>
		/// <param name="defaultValue">許されない 0 の代わりに使う値。</param>
		public Pattern2DMaterialParameterSetting(string label, NotationPurpose purpose, bool allowsZero, double? minValue, double? maxValue, double defaultValue)
		{
			this.Label = label;
			this.Purpose = purpose;
			this.AllowsZero = allowsZero;
			this.MinValue = minValue;
			this.MaxValue = maxValue;
			this.defaultValue = defaultValue;
		}

		/// <summary>入力欄に表示する名前を取得します。</summary>
		public string Label { get; private set; }

		/// <summary>値の表記 (長さ、角度など) を取得します。</summary>
		public NotationPurpose Purpose { get; private set; }

		/// <summary>0 を許すかどうかを取得します。</summary>
		public bool AllowsZero { get; private set; }

		/// <summary>最小値を取得します。ない場合は null。</summary>
		public double? MinValue { get; private set; }

		/// <summary>最大値を取得します。ない場合は null。</summary>
		public double? MaxValue { get; private set; }

		/// <summary>値が長さで、図面の縮尺に従うかどうかを取得します。</summary>
		internal bool IsLength
		{
			get { return this.Purpose == NotationPurpose.Length; }
		}

		/// <summary>
		/// 値を範囲に収めます。0 を許さないパラメーターの 0 (ごく小さい値) は既定の値にします。
		/// </summary>
		public void AdjustValue(ref double value)
		{
			if (this.MinValue.HasValue && value < this.MinValue.Value)
				value = this.MinValue.Value;
			if (this.MaxValue.HasValue && value > this.MaxValue.Value)
				value = this.MaxValue.Value;
			if (!this.AllowsZero && RealType.IsTiny(value))
				value = this.defaultValue;
		}
	}
}
