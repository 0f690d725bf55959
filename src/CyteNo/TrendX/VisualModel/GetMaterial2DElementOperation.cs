namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;

	/// <summary>
	/// 要素の二次元2Dのマテリアルを集める操作です。
	/// </summary>
	public sealed class GetMaterial2DElementOperation : GetMaterialElementOperation
	{
		/// <summary>マテリアルを集まりに加えずに集める操作を初期化します。</summary>
		/// <param name="includesNone">マテリアルを持たない要素も型 (null) として数えるとき true。</param>
		public GetMaterial2DElementOperation(bool includesNone)
			: base(null, includesNone)
		{
		}

		/// <summary>集めたマテリアルを集まりに加える操作を初期化します。</summary>
		/// <param name="materials">マテリアルを加える集まり。</param>
		/// <param name="includesNone">マテリアルを持たない要素も型 (null) として数えるとき true。</param>
		public GetMaterial2DElementOperation(ICollection<Material> materials, bool includesNone)
			: base(materials, includesNone)
		{
		}
	}
}
