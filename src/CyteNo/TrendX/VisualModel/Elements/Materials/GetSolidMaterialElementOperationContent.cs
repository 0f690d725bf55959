namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Framework;

	/// <summary>集めた一色で塗るマテリアルの設定です。</summary>
	public sealed class GetSolidMaterialElementOperationContent : GetMaterialElementOperationContent
	{
		/// <summary>設定を集める操作を指定して初期化します。</summary>
		public GetSolidMaterialElementOperationContent(GetMaterialElementOperation operation)
			: base(operation)
		{
			this.Color = new UniformValue<uint>();
		}

		/// <summary>色 (0xAARRGGBB) を取得します。</summary>
		public UniformValue<uint> Color { get; private set; }

		/// <inheritdoc/>
		protected override void AddMaterial(Material material)
		{
			this.Color.Add(((SolidMaterial)material).Color);
		}
	}
}
