using CyteNo.TrendX.Collections.Extended;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// <see cref="MapBase{T}"/> の項目の基底クラスです。
	/// </summary>
	/// <typeparam name="T">項目の型。</typeparam>
	public abstract class MapItemBase<T> : ObservableObjectCollectionItem<T> where T : MapItemBase<T>
	{
		/// <summary>項目の変更を始めます。変更の前の値はマップを通して記録され、元に戻せます。</summary>
		/// <param name="id">変更の識別子。</param>
		/// <param name="isMajor">項目の表示に関わる大きな変更なら <see langword="true"/>。</param>
		protected void BeginChange(object id = null, bool isMajor = false)
		{
			base.BeginChange(id);
		}
	}
}
