namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;

	/// <summary>
	/// 要素の3D三次元のマテリアルを集める操作です。
	/// </summary>
	public sealed class GetMaterial3DElementOperation : GetMaterialElementOperation
	{
		/// <summary>マテリアルを集まりに加えずに集める操作を初期化します。</summary>
		/// <param name="includesNone">マテリアルを持たない要素も型 (null) として数えるとき true。</param>
		public GetMaterial3DElementOperation(bool includesNone)
			: base(null, includesNone)
		{
		}

		/// <summary>集めたマテリアルを集まりに加える操作を初期化します。</summary>
		/// <param name="materials">マテリアルを加える集まり。</param>
		/// <param name="includesNone">マテリアルを持たない要素も型 (null) として数えるとき true。</param>
		public GetMaterial3DElementOperation(ICollection<Material> materials, bool includesNone)
			: base(materials, includesNone)
		{
		}
	}
}
