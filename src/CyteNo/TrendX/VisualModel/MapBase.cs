using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Data.UndoManager;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// キーで項目を引くモデルのマップ（レイヤー、図形、カメラなど）の基底クラスです。項目の追加、削除、変更は元に戻せます。
	/// </summary>
	/// <typeparam name="T">項目の型。</typeparam>
	public class MapBase<T> : UndoableObjectMap<T> where T : MapItemBase<T>, ISimpleUndoItem
	{
		/// <summary>元に戻す操作を記録するエンジンを指定して、新しいマップを初期化します。</summary>
		/// <param name="undoEngine">元に戻す操作を記録するエンジン。</param>
		public MapBase(SimpleUndoEngine undoEngine)
		{
			this.SetupUndo(undoEngine, null);
		}

		/// <summary>キーの項目を取得または設定します。キーの項目がない場合の取得では <see langword="null"/> を返します。</summary>
		/// <param name="key">項目のキー。</param>
		public new T this[uint key]
		{
			get
			{
				T value;
				return this.TryGetValue(key, out value) ? value : null;
			}
			set { base[key] = value; }
		}
	}
}
