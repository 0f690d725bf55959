namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// マテリアルの型ごとに、変える値 (null の値は変えません) を持つものの基底クラスです。
	/// </summary>
	public abstract class SetMaterialElementOperationContent
	{
		/// <summary>初期化します。</summary>
		protected SetMaterialElementOperationContent()
		{
		}

		/// <summary>
		/// 派生クラスで、マテリアルに値を書き込みます。マテリアルがないか型が違うときは、指定した型のマテリアルを
		/// 新しく作ってから書き込みます。
		/// </summary>
		protected abstract void UpdateMaterial(ref Material material, Type materialType);

		internal void Update(ref Material material, Type materialType)
		{
			this.UpdateMaterial(ref material, materialType);
		}
	}
}
