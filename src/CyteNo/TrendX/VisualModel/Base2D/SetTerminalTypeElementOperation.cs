namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 線の始点と終点の端末の種類と大きさを変える操作です。null の値は変えません。
	/// </summary>
	public sealed class SetTerminalTypeElementOperation : ElementOperation
	{
		private readonly TerminalType? startTerminalType;
		private readonly double? startTerminalSize;
		private readonly TerminalType? endTerminalType;
		private readonly double? endTerminalSize;

		/// <summary>変える値を指定して操作を初期化します。null の値は変えません。</summary>
		public SetTerminalTypeElementOperation(TerminalType? startTerminalType, double? startTerminalSize, TerminalType? endTerminalType, double? endTerminalSize)
			: base(true, true, true, false)
		{
			this.startTerminalType = startTerminalType;
			this.startTerminalSize = startTerminalSize;
			this.endTerminalType = endTerminalType;
			this.endTerminalSize = endTerminalSize;
		}

		/// <summary>始点の新しい端末の種類を取得します。変えないときは null。</summary>
		public TerminalType? StartTerminalType
		{
			get { return this.startTerminalType; }
		}

		/// <summary>始点の新しい端末の大きさを取得します。変えないときは null。</summary>
		public double? StartTerminalSize
		{
			get { return this.startTerminalSize; }
		}

		/// <summary>終点の新しい端末の種類を取得します。変えないときは null。</summary>
		public TerminalType? EndTerminalType
		{
			get { return this.endTerminalType; }
		}

		/// <summary>終点の新しい端末の大きさを取得します。変えないときは null。</summary>
		public double? EndTerminalSize
		{
			get { return this.endTerminalSize; }
		}
	}
}
