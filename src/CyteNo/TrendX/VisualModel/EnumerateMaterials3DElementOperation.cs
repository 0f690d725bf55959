namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// 要素の3D三次元のマテリアルを一つずつ動作に渡す操作です。
	/// </summary>
	public sealed class EnumerateMaterials3DElementOperation : EnumerateMaterialsElementOperation
	{
		/// <summary>マテリアルごとに呼ばれる動作を指定して操作を初期化します。</summary>
		public EnumerateMaterials3DElementOperation(Action<Material> action)
			: base(action)
		{
		}
	}
}
