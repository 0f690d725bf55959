namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>平行線の組のマテリアルに書き込む設定です。null の設定は書き換えません。</summary>
	public sealed class SetLines2DMaterialElementOperationContent : SetMaterialElementOperationContent
	{
		private readonly bool? frameIsVisible;
		private readonly bool setsFeel;
		private readonly MaterialFeel feel;
		private readonly bool? isWorldScale;
		private readonly bool setsLines;
		private readonly Lines2DMaterial.Line[] lines;
		private readonly double? direction;
		private readonly MaterialUnits? originUnits;
		private readonly double? originX, originY;

		/// <summary>書き込む設定を指定して初期化します。</summary>
		/// <param name="setsFeel">質感を書き込むとき true (null の質感は質感をなくします)。</param>
		/// <param name="setsLines">線の組を書き込むとき true。</param>
		public SetLines2DMaterialElementOperationContent(bool? frameIsVisible, bool setsFeel, MaterialFeel feel, bool? isWorldScale,
			bool setsLines, Lines2DMaterial.Line[] lines, double? direction, MaterialUnits? originUnits, double? originX, double? originY)
		{
			this.frameIsVisible = frameIsVisible;
			this.setsFeel = setsFeel;
			this.feel = feel;
			this.isWorldScale = isWorldScale;
			this.setsLines = setsLines;
			this.lines = lines;
			this.direction = direction;
			this.originUnits = originUnits;
			this.originX = originX;
			this.originY = originY;
		}

		/// <inheritdoc/>
		protected override void UpdateMaterial(ref Material material, Type materialType)
		{
			if (material == null || material.GetType() != materialType)
				material = new Lines2DMaterial();
			var target = (Lines2DMaterial)material;
			if (this.frameIsVisible.HasValue)
				target.FrameIsVisible = this.frameIsVisible.Value;
			if (this.setsFeel)
				target.Feel = this.feel != null ? this.feel.Clone() : null;
			if (this.isWorldScale.HasValue)
				target.IsWorldScale = this.isWorldScale.Value;
			// 線の組は要素ごとに複製し、要素どうしで配列を共有しないようにします。
			if (this.setsLines)
				target.Lines = this.lines != null ? (Lines2DMaterial.Line[])this.lines.Clone() : null;
			if (this.direction.HasValue)
				target.Direction = this.direction.Value;
			if (this.originUnits.HasValue)
				target.OriginUnits = this.originUnits.Value;
			Vector2 origin = target.Origin;
			if (this.originX.HasValue) origin.X = this.originX.Value;
			if (this.originY.HasValue) origin.Y = this.originY.Value;
			target.Origin = origin;
		}
	}
}
