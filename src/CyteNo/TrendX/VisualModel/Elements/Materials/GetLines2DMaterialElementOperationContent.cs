namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Framework;

	/// <summary>集めた平行線の組のマテリアルの設定です。</summary>
	public sealed class GetLines2DMaterialElementOperationContent : GetMaterialElementOperationContent
	{
		/// <summary>設定を集める操作を指定して初期化します。</summary>
		public GetLines2DMaterialElementOperationContent(GetMaterialElementOperation operation)
			: base(operation)
		{
			this.IsWorldScale = new UniformValue<bool>();
			this.Lines = new UniformValue<Lines2DMaterial.Line[]>(new Lines2DMaterial.Line.ObviousEqualityComparer());
			this.Direction = new UniformValue<double>();
			this.OriginUnits = new UniformValue<MaterialUnits>();
			this.OriginX = new UniformValue<double>();
			this.OriginY = new UniformValue<double>();
		}

		/// <summary>実寸かどうかを取得します。</summary>
		public UniformValue<bool> IsWorldScale { get; private set; }

		/// <summary>線の組を取得します。同じ線の並びは一つにそろいます。</summary>
		public UniformValue<Lines2DMaterial.Line[]> Lines { get; private set; }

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
			var lines = (Lines2DMaterial)material;
			this.IsWorldScale.Add(lines.IsWorldScale);
			this.Lines.Add(lines.Lines);
			this.Direction.Add(lines.Direction);
			this.OriginUnits.Add(lines.OriginUnits);
			this.OriginX.Add(lines.Origin.X);
			this.OriginY.Add(lines.Origin.Y);
		}
	}
}
