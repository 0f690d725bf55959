namespace CyteNo.TrendX.VisualModel
{
	using System;
	using CyteNo.TrendX.VisualModel.Elements.Materials;

	/// <summary>
	/// 要素の二次元2Dのマテリアルを変える操作です。
	/// </summary>
	public sealed class SetMaterial2DElementOperation : SetMaterialElementOperation
	{
		/// <summary>新しいマテリアルの型と変える値を指定して操作を初期化します。</summary>
		/// <param name="materialType">マテリアルの型。マテリアルを取り除くときは null。</param>
		/// <param name="content">変える値。型のほかに変えないときは null。</param>
		public SetMaterial2DElementOperation(Type materialType, SetMaterialElementOperationContent content)
			: base(materialType, content)
		{
		}
	}
}
