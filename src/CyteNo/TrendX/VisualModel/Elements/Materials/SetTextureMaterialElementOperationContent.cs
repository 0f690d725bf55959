namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System;
	using CyteNo.TrendX.Math.Geometry;

	/// <summary>テクスチャのマテリアルに書き込む設定です。null の設定は書き換えません。</summary>
	public sealed class SetTextureMaterialElementOperationContent : SetMaterialElementOperationContent
	{
		private readonly bool? frameIsVisible;
		private readonly bool setsFeel;
		private readonly MaterialFeel feel;
		private readonly bool? isWorldScale;
		private readonly uint? imageKey;
		private readonly byte? alpha;
		private readonly MaterialUnits? sizeUnits;
		private readonly TextureMaterialSizeBase? sizeBase;
		private readonly double? sizeX, sizeY;
		private readonly TextureTileType? tileType;
		private readonly double? direction;
		private readonly MaterialUnits? originUnits;
		private readonly double? originX, originY;

		/// <summary>書き込む設定を指定して初期化します。</summary>
		/// <param name="setsFeel">質感を書き込むとき true (null の質感は質感をなくします)。</param>
		public SetTextureMaterialElementOperationContent(bool? frameIsVisible, bool setsFeel, MaterialFeel feel, bool? isWorldScale,
			uint? imageKey, byte? alpha, MaterialUnits? sizeUnits, TextureMaterialSizeBase? sizeBase, double? sizeX, double? sizeY,
			TextureTileType? tileType, double? direction, MaterialUnits? originUnits, double? originX, double? originY)
		{
			this.frameIsVisible = frameIsVisible;
			this.setsFeel = setsFeel;
			this.feel = feel;
			this.isWorldScale = isWorldScale;
			this.imageKey = imageKey;
			this.alpha = alpha;
			this.sizeUnits = sizeUnits;
			this.sizeBase = sizeBase;
			this.sizeX = sizeX;
			this.sizeY = sizeY;
			this.tileType = tileType;
			this.direction = direction;
			this.originUnits = originUnits;
			this.originX = originX;
			this.originY = originY;
		}

		/// <inheritdoc/>
		protected override void UpdateMaterial(ref Material material, Type materialType)
		{
			if (material == null || material.GetType() != materialType)
				material = new TextureMaterial();
			var texture = (TextureMaterial)material;
			if (this.frameIsVisible.HasValue) texture.FrameIsVisible = this.frameIsVisible.Value;
			if (this.setsFeel) texture.Feel = this.feel != null ? this.feel.Clone() : null;
			if (this.isWorldScale.HasValue) texture.IsWorldScale = this.isWorldScale.Value;
			if (this.imageKey.HasValue) texture.ImageKey = this.imageKey.Value;
			if (this.alpha.HasValue) texture.Alpha = this.alpha.Value;
			if (this.sizeUnits.HasValue) texture.SizeUnits = this.sizeUnits.Value;
			if (this.sizeBase.HasValue) texture.SizeBase = this.sizeBase.Value;
			Vector2 size = texture.Size;
			if (this.sizeX.HasValue) size.X = this.sizeX.Value;
			if (this.sizeY.HasValue) size.Y = this.sizeY.Value;
			texture.Size = size;
			if (this.tileType.HasValue) texture.TileType = this.tileType.Value;
			if (this.direction.HasValue) texture.Direction = this.direction.Value;
			if (this.originUnits.HasValue) texture.OriginUnits = this.originUnits.Value;
			Vector2 origin = texture.Origin;
			if (this.originX.HasValue) origin.X = this.originX.Value;
			if (this.originY.HasValue) origin.Y = this.originY.Value;
			texture.Origin = origin;
		}
	}
}
