namespace CyteNo.TrendX.VisualModel
{
	using CyteNo.TrendX.VisualModel.Elements.Materials;
	using System;
	using System.Collections.Generic;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// 要素のマテリアルを集める操作の基底クラスです。マテリアルの型がすべての要素で等しいかを
	/// <see cref="MaterialType"/> に表し、等しいあいだは型ごとの値を <see cref="Content"/> が集めます。
	/// </summary>
	public abstract class GetMaterialElementOperation : ElementOperation
	{
		private readonly ICollection<Material> materials;
		private readonly bool includesNone;
		private readonly UniformValue<Type> materialType = new UniformValue<Type>();
		private Material firstMaterial;
		private GetMaterialElementOperationContent content;

		/// <summary>操作を初期化します。</summary>
		/// <param name="materials">集めたマテリアルを加える集まり。ない場合は null。</param>
		/// <param name="includesNone">マテリアルを持たない要素も型 (null) として数えるとき true。</param>
		protected GetMaterialElementOperation(ICollection<Material> materials, bool includesNone)
			: base(false, false, false)
		{
			this.materials = materials;
			this.includesNone = includesNone;
		}

		/// <summary>集めたマテリアルを加える集まりを取得します。ない場合は null。</summary>
		public ICollection<Material> Materials
		{
			get { return this.materials; }
		}

		/// <summary>マテリアルの型 (マテリアルがなければ null) を取得します。</summary>
		public UniformValue<Type> MaterialType
		{
			get { return this.materialType; }
		}

		/// <summary>
		/// 型ごとの値を集めたものを取得します。型が等しくないとき、型が値を集めないときは null。
		/// </summary>
		public GetMaterialElementOperationContent Content
		{
			get { return this.materialType.IsSingular ? this.content : null; }
		}

		/// <summary>要素のマテリアルを加えます。</summary>
		/// <param name="material">マテリアル。持たないときは null。</param>
		public void AddMaterial(Material material)
		{
			if (material == null && !this.includesNone)
				return;
			if (material != null && this.materials != null)
				this.materials.Add(material);
			bool first = this.materialType.IsNone;
			this.materialType.Add(material != null ? material.GetType() : null);
			if (first) {
				this.firstMaterial = material;
				this.content = material != null ? material.CreateContent(this) : null;
			}
			if (this.content != null && this.materialType.IsSingular)
				this.content.Add(material);
		}

		/// <summary>
		/// 型が等しいとき、最初に集めたマテリアルの複製を作ります。型が等しくないとき、マテリアルがないときは null。
		/// </summary>
		public Material CreateMaterial()
		{
			return this.materialType.IsSingular && this.firstMaterial != null ? this.firstMaterial.Clone() : null;
		}

		protected override void Reset()
		{
			base.Reset();
			this.materialType.Reset();
			this.firstMaterial = null;
			this.content = null;
		}
	}
}
