namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// 要素のマテリアル (持たない要素では null) を一つずつ動作に渡す操作の基底クラスです。
	/// </summary>
	public abstract class EnumerateMaterialsElementOperation : ElementOperation
	{
		private readonly Action<Material> action;

		/// <summary>マテリアルごとに呼ばれる動作を指定して操作を初期化します。</summary>
		protected EnumerateMaterialsElementOperation(Action<Material> action)
			: base(false, false, false)
		{
			if (action == null)
				throw new ArgumentNullException("action");
			this.action = action;
		}

		/// <summary>マテリアルを動作に渡します。</summary>
		public void Act(Material material)
		{
			this.action(material);
		}
	}
}
