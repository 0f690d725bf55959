namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// 要素の二次元2Dのマテリアルを一つずつ動作に渡す操作です。
	/// </summary>
	public sealed class EnumerateMaterials2DElementOperation : EnumerateMaterialsElementOperation
	{
		/// <summary>マテリアルごとに呼ばれる動作を指定して操作を初期化します。</summary>
		public EnumerateMaterials2DElementOperation(Action<Material> action)
			: base(action)
		{
		}
	}
}
