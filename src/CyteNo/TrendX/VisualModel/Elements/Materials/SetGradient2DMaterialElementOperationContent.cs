namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System;

	/// <summary>グラデーションのマテリアルに書き込む設定です。null の設定は書き換えません。</summary>
	public sealed class SetGradient2DMaterialElementOperationContent : SetMaterialElementOperationContent
	{
		private readonly bool? frameIsVisible;
		private readonly bool setsFeel;
		private readonly MaterialFeel feel;
		private readonly Gradient2DMaterialType? gradientType;
		private readonly uint? baseColor;
		private readonly uint? peakColor;
		private readonly float? peakPosition;
		private readonly double? direction;

		/// <summary>書き込む設定を指定して初期化します。</summary>
		/// <param name="setsFeel">質感を書き込むとき true (null の質感は質感をなくします)。</param>
		public SetGradient2DMaterialElementOperationContent(bool? frameIsVisible, bool setsFeel, MaterialFeel feel,
			Gradient2DMaterialType? gradientType, uint? baseColor, uint? peakColor, float? peakPosition, double? direction)
		{
			this.frameIsVisible = frameIsVisible;
			this.setsFeel = setsFeel;
			this.feel = feel;
			this.gradientType = gradientType;
			this.baseColor = baseColor;
			this.peakColor = peakColor;
			this.peakPosition = peakPosition;
			this.direction = direction;
		}

		/// <inheritdoc/>
		protected override void UpdateMaterial(ref Material material, Type materialType)
		{
			if (material == null || material.GetType() != materialType)
				material = new Gradient2DMaterial();
			var gradient = (Gradient2DMaterial)material;
			if (this.frameIsVisible.HasValue)
				gradient.FrameIsVisible = this.frameIsVisible.Value;
			if (this.setsFeel)
				gradient.Feel = this.feel != null ? this.feel.Clone() : null;
			if (this.gradientType.HasValue)
				gradient.GradientType = this.gradientType.Value;
			if (this.baseColor.HasValue)
				gradient.BaseColor = this.baseColor.Value;
			if (this.peakColor.HasValue)
				gradient.PeakColor = this.peakColor.Value;
			if (this.peakPosition.HasValue)
				gradient.PeakPosition = this.peakPosition.Value;
			if (this.direction.HasValue)
				gradient.Direction = this.direction.Value;
		}
	}
}
