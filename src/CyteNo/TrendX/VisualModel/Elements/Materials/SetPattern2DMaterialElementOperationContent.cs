namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>
	/// 線の模様のマテリアルに書き込む設定です。null の設定は書き換えません。
	/// </summary>
	public sealed class SetPattern2DMaterialElementOperationContent : SetMaterialElementOperationContent
	{
		private readonly bool? frameIsVisible;
		private readonly bool setsFeel;
		private readonly MaterialFeel feel;
		private readonly bool? isWorldScale;
		private readonly bool setsPatternType;
		private readonly Pattern2DMaterialType patternType;
		private readonly uint? pen0Thickness, pen0DashStyle, pen0Color;
		private readonly uint? pen1Thickness, pen1DashStyle, pen1Color;
		private readonly double? parameter0, parameter1, parameter2, parameter3;
		private readonly double? direction;
		private readonly MaterialUnits? originUnits;
		private readonly double? originX, originY;

		/// <summary>書き込む設定を指定して初期化します。</summary>
		/// <param name="frameIsVisible">面の枠を描くかどうか。</param>
		/// <param name="setsFeel">質感を書き込むとき true (null の質感は質感をなくします)。</param>
		/// <param name="feel">質感。</param>
		/// <param name="isWorldScale">実寸かどうか。</param>
		/// <param name="setsPatternType">模様の種類を書き込むとき true。種類が替わるマテリアルは新しい種類の既定のパラメーターになります。</param>
		/// <param name="patternType">模様の種類。</param>
		public SetPattern2DMaterialElementOperationContent(bool? frameIsVisible, bool setsFeel, MaterialFeel feel,
			bool? isWorldScale, bool setsPatternType, Pattern2DMaterialType patternType,
			uint? pen0Thickness, uint? pen0DashStyle, uint? pen0Color,
			uint? pen1Thickness, uint? pen1DashStyle, uint? pen1Color,
			double? parameter0, double? parameter1, double? parameter2, double? parameter3,
			double? direction, MaterialUnits? originUnits, double? originX, double? originY)
		{
			this.frameIsVisible = frameIsVisible;
			this.setsFeel = setsFeel;
			this.feel = feel;
			this.isWorldScale = isWorldScale;
			this.setsPatternType = setsPatternType;
			this.patternType = patternType;
			this.pen0Thickness = pen0Thickness;
			this.pen0DashStyle = pen0DashStyle;
			this.pen0Color = pen0Color;
			this.pen1Thickness = pen1Thickness;
			this.pen1DashStyle = pen1DashStyle;
			this.pen1Color = pen1Color;
			this.parameter0 = parameter0;
			this.parameter1 = parameter1;
			this.parameter2 = parameter2;
			this.parameter3 = parameter3;
			this.direction = direction;
			this.originUnits = originUnits;
			this.originX = originX;
			this.originY = originY;
		}

		/// <inheritdoc/>
		protected override void UpdateMaterial(ref Material material, Type materialType)
		{
			if (material == null || material.GetType() != materialType)
				material = new Pattern2DMaterial();
			var pattern = (Pattern2DMaterial)material;

			if (this.frameIsVisible.HasValue)
				pattern.FrameIsVisible = this.frameIsVisible.Value;
			if (this.setsFeel)
				pattern.Feel = this.feel != null ? this.feel.Clone() : null;
			if (this.isWorldScale.HasValue && this.isWorldScale.Value != pattern.IsWorldScale)
			{
				// 実寸と用紙の上の大きさを切り替えるので、長さのパラメーターもそれに合わせて直します。
				pattern.IsWorldScale = this.isWorldScale.Value;
				pattern.ConvertParameter(!pattern.IsWorldScale);
			}
			if (this.setsPatternType && this.patternType != null && !ReferenceEquals(this.patternType, pattern.PatternType))
			{
				var baseParameter = new Pattern2DMaterialBaseParameter();
				pattern.GetBaseParameter(baseParameter);
				pattern.PatternType = this.patternType;
				pattern.ResetParameter(baseParameter);
			}

			if (this.pen0Thickness.HasValue) pattern.Pen0Thickness = this.pen0Thickness.Value;
			if (this.pen0DashStyle.HasValue) pattern.Pen0DashStyle = this.pen0DashStyle.Value;
			if (this.pen0Color.HasValue) pattern.Pen0Color = this.pen0Color.Value;
			if (this.pen1Thickness.HasValue) pattern.Pen1Thickness = this.pen1Thickness.Value;
			if (this.pen1DashStyle.HasValue) pattern.Pen1DashStyle = this.pen1DashStyle.Value;
			if (this.pen1Color.HasValue) pattern.Pen1Color = this.pen1Color.Value;
			if (this.parameter0.HasValue) pattern.Parameter0 = this.parameter0.Value;
			if (this.parameter1.HasValue) pattern.Parameter1 = this.parameter1.Value;
			if (this.parameter2.HasValue) pattern.Parameter2 = this.parameter2.Value;
			if (this.parameter3.HasValue) pattern.Parameter3 = this.parameter3.Value;
			if (this.direction.HasValue) pattern.Direction = this.direction.Value;
			if (this.originUnits.HasValue) pattern.OriginUnits = this.originUnits.Value;

			Vector2 origin = pattern.Origin;
			if (this.originX.HasValue) origin.X = this.originX.Value;
			if (this.originY.HasValue) origin.Y = this.originY.Value;
			pattern.Origin = origin;
			material = pattern;
		}
	}
}
