using System.Collections.Generic;
using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// 要素の塗りを Direct3D 9 のブラシにする方法を表すフラグメントです。
	/// </summary>
	public abstract class ElementBrushFragmentDirect3D9 : ElementBrush
	{
		readonly MaterialFeel feel;

		/// <summary>素材の手触りを指定して初期化します。手触りは複製して保持します。</summary>
		/// <param name="feel">素材の手触り。</param>
		protected ElementBrushFragmentDirect3D9(MaterialFeel feel)
		{
			this.feel = feel == null ? null : feel.Clone();
		}

		/// <summary>素材の手触りを取得します。</summary>
		public MaterialFeel Feel
		{
			get { return this.feel; }
		}

		/// <summary>派生クラスで、描画に使うブラシを作成します。</summary>
		/// <param name="context">描画に使うコンテキスト。</param>
		/// <returns>ブラシ。作れない場合は <see langword="null"/>。</returns>
		public abstract ElementBrushDirect3D9 CreateBrush(ElementDrawFragmentContextDirect3D9 context);

		/// <summary>ブラシが使う資源を保持します。既定では保持する資源はなく、成功を返します。</summary>
		public virtual bool KeepResources()
		{
			return true;
		}

		/// <summary><see cref="KeepResources"/> で保持した資源を手放します。既定では何もしません。</summary>
		public virtual void UnkeepResources()
		{
		}

		/// <summary>同じ型で手触りの等しいフラグメントかどうかを調べます。</summary>
		public override bool Equals(object obj)
		{
			if (!base.Equals(obj))
				return false;
			IEqualityComparer<MaterialFeel> comparer = new ObviousMaterialFeelEqualityComparer();
			return comparer.Equals(this.feel, ((ElementBrushFragmentDirect3D9)obj).feel);
		}

		/// <summary>ブラシの型によるハッシュ値を返します。</summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
