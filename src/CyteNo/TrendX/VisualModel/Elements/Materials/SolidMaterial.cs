namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	/// <summary>
	/// 面を一色で塗るマテリアルです。描画先は <see cref="SystemSolidMaterial"/> と同じように色でそのまま塗ります。
	/// </summary>
	public sealed class SolidMaterial : SystemSolidMaterial
	{
		/// <summary>灰色で塗るマテリアルを初期化します。</summary>
		public SolidMaterial()
			: this(0xff808080)
		{
		}

		/// <summary>指定した色で塗るマテリアルを初期化します。</summary>
		/// <param name="color">色 (0xAARRGGBB)。</param>
		public SolidMaterial(uint color)
			: base(false, color)
		{
		}

		/// <summary>同じ色のマテリアルを作ります。</summary>
		public override Material Clone()
		{
			return new SolidMaterial(this.Color) { FrameIsVisible = this.FrameIsVisible, Feel = this.Feel != null ? this.Feel.Clone() : null };
		}

		/// <summary>マテリアルの種類の名前を返します。</summary>
		public override string GetLabel(Model model)
		{
			return LanguageResources.SolidMaterial;
		}

		/// <inheritdoc/>
		protected override GetMaterialElementOperationContent CreateGetElementOperationContent(GetMaterialElementOperation operation)
		{
			return new GetSolidMaterialElementOperationContent(operation);
		}
	}
}
