namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Framework;

	/// <summary>集めたテクスチャのマテリアルの設定です。</summary>
	public sealed class GetTextureMaterialElementOperationContent : GetMaterialElementOperationContent
	{
		/// <summary>設定を集める操作を指定して初期化します。</summary>
		public GetTextureMaterialElementOperationContent(GetMaterialElementOperation operation)
			: base(operation)
		{
			this.IsWorldScale = new UniformValue<bool>();
			this.ImageKey = new UniformValue<uint>();
			this.Alpha = new UniformValue<byte>();
			this.SizeUnits = new UniformValue<MaterialUnits>();
			this.SizeBase = new UniformValue<TextureMaterialSizeBase>();
			this.SizeX = new UniformValue<double>();
			this.SizeY = new UniformValue<double>();
			this.TileType = new UniformValue<TextureTileType>();
			this.Direction = new UniformValue<double>();
			this.OriginUnits = new UniformValue<MaterialUnits>();
			this.OriginX = new UniformValue<double>();
			this.OriginY = new UniformValue<double>();
		}

		/// <summary>実寸かどうかを取得します。</summary>
		public UniformValue<bool> IsWorldScale { get; private set; }

		/// <summary>画像の番号を取得します。</summary>
		public UniformValue<uint> ImageKey { get; private set; }

		/// <summary>不透明度を取得します。</summary>
		public UniformValue<byte> Alpha { get; private set; }

		/// <summary>大きさの単位を取得します。</summary>
		public UniformValue<MaterialUnits> SizeUnits { get; private set; }

		/// <summary>大きさを決める辺を取得します。</summary>
		public UniformValue<TextureMaterialSizeBase> SizeBase { get; private set; }

		/// <summary>大きさの X を取得します。</summary>
		public UniformValue<double> SizeX { get; private set; }

		/// <summary>大きさの Y を取得します。</summary>
		public UniformValue<double> SizeY { get; private set; }

		/// <summary>並べ方を取得します。</summary>
		public UniformValue<TextureTileType> TileType { get; private set; }

		/// <summary>向きを取得します。</summary>
		public UniformValue<double> Direction { get; private set; }

		/// <summary>原点の単位を取得します。</summary>
		public UniformValue<MaterialUnits> OriginUnits { get; private set; }

		/// <summary>原点の X を取得します。</summary>
		public UniformValue<double> OriginX { get; private set; }

		/// <summary>原点の Y を取得します。</summary>
		public UniformValue<double> OriginY { get; private set; }

		/// <inheritdoc/>
		protected override void AddMaterial(Material material)
		{
			var texture = (TextureMaterial)material;
			this.IsWorldScale.Add(texture.IsWorldScale);
			this.ImageKey.Add(texture.ImageKey);
			this.Alpha.Add(texture.Alpha);
			this.SizeUnits.Add(texture.SizeUnits);
			this.SizeBase.Add(texture.SizeBase);
			this.SizeX.Add(texture.Size.X);
			this.SizeY.Add(texture.Size.Y);
			this.TileType.Add(texture.TileType);
			this.Direction.Add(texture.Direction);
			this.OriginUnits.Add(texture.OriginUnits);
			this.OriginX.Add(texture.Origin.X);
			this.OriginY.Add(texture.Origin.Y);
		}
	}
}
