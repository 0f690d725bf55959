namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.VisualModel.Elements.Materials;
	using System;

	/// <summary>
	/// 要素のマテリアルを変える操作の基底クラスです。型が null ならマテリアルを取り除き、そうでなければ
	/// 型ごとの変える値 (<see cref="Content"/>) をマテリアルに書き込みます (型の違うマテリアルは新しく作ります)。
	/// </summary>
	public abstract class SetMaterialElementOperation : ElementOperation
	{
		private readonly Type materialType;
		private readonly SetMaterialElementOperationContent content;

		/// <summary>新しいマテリアルの型と変える値を指定して操作を初期化します。</summary>
		/// <param name="materialType">マテリアルの型。マテリアルを取り除くときは null。</param>
		/// <param name="content">変える値。型のほかに変えないときは null。</param>
		protected SetMaterialElementOperation(Type materialType, SetMaterialElementOperationContent content)
			: base(true, true, true)
		{
			if (materialType != null && !typeof(Material).IsAssignableFrom(materialType))
				throw new ArgumentException("materialType");
			this.materialType = materialType;
			this.content = content;
		}

		/// <summary>新しいマテリアルの型を取得します。取り除くときは null。</summary>
		public Type MaterialType
		{
			get { return this.materialType; }
		}

		/// <summary>変える値を取得します。</summary>
		public SetMaterialElementOperationContent Content
		{
			get { return this.content; }
		}

		/// <summary>要素のマテリアルを変えます。</summary>
		public void UpdateMaterial(ref Material material)
		{
			if (this.materialType == null) {
				material = null;
				return;
			}
			if (this.content != null) {
				this.content.Update(ref material, this.materialType);
				return;
			}
			if (material == null || material.GetType() != this.materialType)
				material = (Material)Activator.CreateInstance(this.materialType);
		}
	}
}
