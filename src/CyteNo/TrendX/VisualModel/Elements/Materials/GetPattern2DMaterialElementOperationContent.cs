namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Framework;

	/// <summary>集めた線の模様のマテリアルの設定です。</summary>
	public sealed class GetPattern2DMaterialElementOperationContent : GetMaterialElementOperationContent
	{
		/// <summary>設定を集める操作を指定して初期化します。</summary>
		public GetPattern2DMaterialElementOperationContent(GetMaterialElementOperation operation)
			: base(operation)
		{
			this.IsWorldScale = new UniformValue<bool>();
			this.PatternType = new UniformValue<Pattern2DMaterialType>();
			this.Pen0Thickness = new UniformValue<uint>();
			this.Pen0DashStyle = new UniformValue<uint>();
			this.Pen0Color = new UniformValue<uint>();
			this.Pen1Thickness = new UniformValue<uint>();
			this.Pen1DashStyle = new UniformValue<uint>();
			this.Pen1Color = new UniformValue<uint>();
			this.Parameter0 = new UniformValue<double>();
			this.Parameter1 = new UniformValue<double>();
			this.Parameter2 = new UniformValue<double>();
			this.Parameter3 = new UniformValue<double>();
			this.Direction = new UniformValue<double>();
			this.OriginUnits = new UniformValue<MaterialUnits>();
			this.OriginX = new UniformValue<double>();
			this.OriginY = new UniformValue<double>();
		}

		/// <summary>実寸かどうかを取得します。</summary>
		public UniformValue<bool> IsWorldScale { get; private set; }

		/// <summary>模様の種類を取得します。</summary>
		public UniformValue<Pattern2DMaterialType> PatternType { get; private set; }

		/// <summary>一つ目のペンの太さの番号を取得します。</summary>
		public UniformValue<uint> Pen0Thickness { get; private set; }

		/// <summary>一つ目のペンの線種の番号を取得します。</summary>
		public UniformValue<uint> Pen0DashStyle { get; private set; }

		/// <summary>一つ目のペンの色の番号を取得します。</summary>
		public UniformValue<uint> Pen0Color { get; private set; }

		/// <summary>二つ目のペンの太さの番号を取得します。</summary>
		public UniformValue<uint> Pen1Thickness { get; private set; }

		/// <summary>二つ目のペンの線種の番号を取得します。</summary>
		public UniformValue<uint> Pen1DashStyle { get; private set; }

		/// <summary>二つ目のペンの色の番号を取得します。</summary>
		public UniformValue<uint> Pen1Color { get; private set; }

		/// <summary>一つ目のパラメーターを取得します。</summary>
		public UniformValue<double> Parameter0 { get; private set; }

		/// <summary>二つ目のパラメーターを取得します。</summary>
		public UniformValue<double> Parameter1 { get; private set; }

		/// <summary>三つ目のパラメーターを取得します。</summary>
		public UniformValue<double> Parameter2 { get; private set; }

		/// <summary>四つ目のパラメーターを取得します。</summary>
		public UniformValue<double> Parameter3 { get; private set; }

		/// <summary>模様の向きを取得します。</summary>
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
			var pattern = (Pattern2DMaterial)material;
			this.IsWorldScale.Add(pattern.IsWorldScale);
			this.PatternType.Add(pattern.PatternType);
			this.Pen0Thickness.Add(pattern.Pen0Thickness);
			this.Pen0DashStyle.Add(pattern.Pen0DashStyle);
			this.Pen0Color.Add(pattern.Pen0Color);
			this.Pen1Thickness.Add(pattern.Pen1Thickness);
			this.Pen1DashStyle.Add(pattern.Pen1DashStyle);
			this.Pen1Color.Add(pattern.Pen1Color);
			this.Parameter0.Add(pattern.Parameter0);
			this.Parameter1.Add(pattern.Parameter1);
			this.Parameter2.Add(pattern.Parameter2);
			this.Parameter3.Add(pattern.Parameter3);
			this.Direction.Add(pattern.Direction);
			this.OriginUnits.Add(pattern.OriginUnits);
			this.OriginX.Add(pattern.Origin.X);
			this.OriginY.Add(pattern.Origin.Y);
		}
	}
}
