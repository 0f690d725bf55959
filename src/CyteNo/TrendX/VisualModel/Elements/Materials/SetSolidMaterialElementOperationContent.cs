namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System;

	/// <summary>一色で塗るマテリアルに書き込む設定です。null の設定は書き換えません。</summary>
	public sealed class SetSolidMaterialElementOperationContent : SetMaterialElementOperationContent
	{
		private readonly bool? frameIsVisible;
		private readonly bool setsFeel;
		private readonly MaterialFeel feel;
		private readonly uint? color;

		/// <summary>書き込む設定を指定して初期化します。</summary>
		/// <param name="frameIsVisible">面の枠を描くかどうか。</param>
		/// <param name="setsFeel">質感を書き込むとき true (null の質感は質感をなくします)。</param>
		/// <param name="feel">質感。</param>
		/// <param name="color">色 (0xAARRGGBB)。</param>
		public SetSolidMaterialElementOperationContent(bool? frameIsVisible, bool setsFeel, MaterialFeel feel, uint? color)
		{
			this.frameIsVisible = frameIsVisible;
			this.setsFeel = setsFeel;
			this.feel = feel;
			this.color = color;
		}

		/// <inheritdoc/>
		protected override void UpdateMaterial(ref Material material, Type materialType)
		{
			if (material == null || material.GetType() != materialType)
				material = new SolidMaterial();
			var solid = (SolidMaterial)material;
			if (this.frameIsVisible.HasValue)
				solid.FrameIsVisible = this.frameIsVisible.Value;
			if (this.setsFeel)
				solid.Feel = this.feel != null ? this.feel.Clone() : null;
			if (this.color.HasValue)
				solid.Color = this.color.Value;
		}
	}
}
