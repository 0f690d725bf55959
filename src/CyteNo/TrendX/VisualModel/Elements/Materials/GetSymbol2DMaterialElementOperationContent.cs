namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Framework;

	/// <summary>集めた記号を並べるマテリアルの設定です。</summary>
	public sealed class GetSymbol2DMaterialElementOperationContent : GetMaterialElementOperationContent
	{
		/// <summary>設定を集める操作を指定して初期化します。</summary>
		public GetSymbol2DMaterialElementOperationContent(GetMaterialElementOperation operation)
			: base(operation)
		{
			this.IsWorldScale = new UniformValue<bool>();
			this.SymbolKey = new UniformValue<uint>();
			this.SymbolSize = new UniformValue<double>();
			this.PitchX = new UniformValue<double>();
			this.PitchY = new UniformValue<double>();
			this.ShiftRatio = new UniformValue<double>();
			this.Direction = new UniformValue<double>();
			this.OriginUnits = new UniformValue<MaterialUnits>();
			this.OriginX = new UniformValue<double>();
			this.OriginY = new UniformValue<double>();
		}

		/// <summary>実寸かどうかを取得します。</summary>
		public UniformValue<bool> IsWorldScale { get; private set; }

		/// <summary>記号の番号を取得します。</summary>
		public UniformValue<uint> SymbolKey { get; private set; }

		/// <summary>記号の大きさを取得します。</summary>
		public UniformValue<double> SymbolSize { get; private set; }

		/// <summary>横の間隔を取得します。</summary>
		public UniformValue<double> PitchX { get; private set; }

		/// <summary>縦の間隔を取得します。</summary>
		public UniformValue<double> PitchY { get; private set; }

		/// <summary>段ごとのずれの比率を取得します。</summary>
		public UniformValue<double> ShiftRatio { get; private set; }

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
			var symbol = (Symbol2DMaterial)material;
			this.IsWorldScale.Add(symbol.IsWorldScale);
			this.SymbolKey.Add(symbol.SymbolKey);
			this.SymbolSize.Add(symbol.SymbolSize);
			this.PitchX.Add(symbol.Pitch.X);
			this.PitchY.Add(symbol.Pitch.Y);
			this.ShiftRatio.Add(symbol.ShiftRatio);
			this.Direction.Add(symbol.Direction);
			this.OriginUnits.Add(symbol.OriginUnits);
			this.OriginX.Add(symbol.Origin.X);
			this.OriginY.Add(symbol.Origin.Y);
		}
	}
}
