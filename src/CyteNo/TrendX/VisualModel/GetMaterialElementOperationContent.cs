namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// マテリアルの型ごとに、集めたマテリアルの値 (すべて等しいか) を持つものの基底クラスです。マテリアルが
	/// 作り (<see cref="Material"/> の CreateGetElementOperationContent)、操作が同じ型のマテリアルを順に加えます。
	/// </summary>
	public abstract class GetMaterialElementOperationContent
	{
		private readonly GetMaterialElementOperation operation;

		/// <summary>値を集める操作を指定して初期化します。</summary>
		protected GetMaterialElementOperationContent(GetMaterialElementOperation operation)
		{
			this.operation = operation;
		}

		/// <summary>値を集める操作を取得します。</summary>
		public GetMaterialElementOperation Operation
		{
			get { return this.operation; }
		}

		/// <summary>派生クラスで、マテリアルの値を加えます。</summary>
		protected abstract void AddMaterial(Material material);

		internal void Add(Material material)
		{
			this.AddMaterial(material);
		}
	}
}
