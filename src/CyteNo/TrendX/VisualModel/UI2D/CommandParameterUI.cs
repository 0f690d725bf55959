using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI2D
{
	/// <summary>
	/// コマンドの設定（入力する値）を入力するユーザー インターフェイスを表します。ビューの状態に従って更新されます。
	/// </summary>
	public abstract class CommandParameterUI : UserControl, IStateUI
	{
		/// <summary>UI が従うビュー コントロールを取得します。まだ更新されていない場合は <see langword="null"/>。</summary>
		protected ViewControl ViewControl { get; private set; }

		/// <summary>派生クラスで、選択や設定に従って UI の状態を更新します。</summary>
		protected virtual void UpdateState()
		{
		}

		void IStateUI.UpdateContents(ViewControl viewControl)
		{
			this.ViewControl = viewControl;
		}

		bool IStateUI.UpdateState(ViewControl viewControl)
		{
			this.ViewControl = viewControl;
			this.UpdateState();
			return true;
		}
	}
}
