using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D9
{
	/// <summary>
	/// 要素が Direct3D 9 の描画コンテキストへ渡す描画フラグメントを表します。
	/// </summary>
	public abstract class ElementDrawFragmentDirect3D9 : ElementDrawFragment
	{
		ElementDrawCondition3D condition = ElementDrawCondition3D.Opacity | ElementDrawCondition3D.Transparency;

		/// <summary>フラグメントが作られたときの描画条件を取得します。</summary>
		protected ElementDrawCondition3D Condition
		{
			get { return this.condition; }
		}

		/// <summary>派生クラスで、フラグメントを描画します。</summary>
		/// <param name="context">描画に使うコンテキスト。</param>
		public abstract void Draw(ElementDrawFragmentContextDirect3D9 context);

		/// <summary>フラグメントが使う資源を保持します。既定では保持する資源はなく、成功を返します。</summary>
		public virtual bool KeepResources()
		{
			return true;
		}

		/// <summary><see cref="KeepResources"/> で保持した資源を手放します。既定では何もしません。</summary>
		public virtual void UnkeepResources()
		{
		}

		/// <summary>フラグメントを受け取った描画コンテキストの描画条件を写し、資源を保持します。</summary>
		/// <param name="context">フラグメントを受け取った描画コンテキスト。</param>
		internal void Prepare(ElementDrawContextDirect3D9 context)
		{
			this.condition = context.Condition;
			this.KeepResources();
		}

		/// <summary>フラグメントを描画します。一つのフラグメントの失敗で残りの描画を止めないよう、例外は捨てます。</summary>
		/// <param name="context">描画に使うコンテキスト。</param>
		internal void DrawTo(ElementDrawFragmentContextDirect3D9 context)
		{
			try
			{
				this.Draw(context);
			}
			catch
			{
			}
		}
	}
}
