namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素に対する操作の基底クラスです。要素は操作の型ごとの OperateCore で操作を受け、結果を操作に
	/// 書き込みます。操作は <see cref="Aborts"/> を立てることで残りの要素の走査を止めます。
	/// </summary>
	public abstract class ElementOperation
	{
		private readonly bool operatesDatum;

		/// <summary>
		/// 操作を初期化します。
		/// </summary>
		/// <param name="operatesEnying">要素の実体 (形状や属性) を扱う操作のとき true。</param>
		/// <param name="operatesDatum">要素のデータを書き換える操作のとき true。書き換えの前に元に戻すための記録が取られます。</param>
		/// <param name="operatesMarker">操作の後で要素の表示を更新する必要があるとき true。</param>
		/// <param name="operatesInternal">内部の (利用者に見えない) 要素にも適用する操作のとき true。</param>
		protected ElementOperation(bool operatesEnying, bool operatesDatum, bool operatesMarker, bool operatesInternal = false)
		{
			this.operatesDatum = operatesDatum;
		}

		/// <summary>要素のデータを書き換える操作かどうかを取得します。</summary>
		public bool OperatesDatum
		{
			get { return this.operatesDatum; }
		}

		/// <summary>
		/// 現在の要素の子孫に操作を適用しないとき true を設定します。走査は要素ごとに false に戻します。
		/// </summary>
		public bool SkipsChildren { get; set; }

		/// <summary>
		/// 残りの要素への操作を止めるかどうかを取得または設定します。
		/// </summary>
		public bool Aborts { get; set; }

		/// <summary>
		/// 要素が操作 (変形、座標系の変更、形状の設定など) をその種類のままでは受けられないときに、要素が置き換わる
		/// 要素を取得または設定します。置き換えないときは null です。走査 (<see cref="ElementIterator"/>) が要素をこれに置き換えます。
		/// </summary>
		public Element ConvertedElement { get; set; }

		/// <summary>要素が操作を受ける前に呼ばれます。要素ごとの記録を持つ操作がそれを空にします。</summary>
		internal virtual void BeginElement()
		{
		}

		/// <summary>
		/// 操作をもう一度実行できるように、結果と <see cref="Aborts"/> を初期の状態に戻します。
		/// </summary>
		protected virtual void Reset()
		{
			this.Aborts = false;
		}
	}
}
