namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// ビューの内容と状態に従って更新される UI を表します。
	/// </summary>
	public interface IStateUI
	{
		/// <summary>ビュー コントロールのモデルやコマンドマネージャが変わったときに、UI の内容を更新します。</summary>
		/// <param name="viewControl">UI が従うビュー コントロール。</param>
		void UpdateContents(ViewControl viewControl);

		/// <summary>選択や設定が変わったときに、UI の状態を更新します。</summary>
		/// <param name="viewControl">UI が従うビュー コントロール。</param>
		/// <returns>状態を更新した場合は <see langword="true"/>。</returns>
		bool UpdateState(ViewControl viewControl);
	}
}
