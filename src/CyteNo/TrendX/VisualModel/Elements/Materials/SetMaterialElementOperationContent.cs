namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System;

	/// <summary>
	/// <see cref="SetMaterialElementOperation"/> が要素のマテリアルに書き込む設定です。
	/// 種類ごとの派生クラスが、指定された設定だけを書き換えます。
	/// </summary>
	public abstract class SetMaterialElementOperationContent
	{
		/// <summary>
		/// 要素のマテリアルを書き換えます。マテリアルが指定の型でなければ、その型の新しいマテリアルに置き換えます。
		/// 操作が要素ごとに呼びます。
		/// </summary>
		internal void Update(ref Material material, Type materialType)
		{
			this.UpdateMaterial(ref material, materialType);
		}

		/// <summary>派生クラスで、指定された設定をマテリアルに書き込みます。</summary>
		/// <param name="material">要素のマテリアル。置き換えるときは新しいマテリアルを入れて返します。</param>
		/// <param name="materialType">書き込むマテリアルの型。</param>
		protected abstract void UpdateMaterial(ref Material material, Type materialType);
	}
}
