namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using CyteNo.TrendX.Framework;

	/// <summary>集めたグラデーションのマテリアルの設定です。</summary>
	public sealed class GetGradient2DMaterialElementOperationContent : GetMaterialElementOperationContent
	{
		/// <summary>設定を集める操作を指定して初期化します。</summary>
		public GetGradient2DMaterialElementOperationContent(GetMaterialElementOperation operation)
			: base(operation)
		{
			this.GradientType = new UniformValue<Gradient2DMaterialType>();
			this.BaseColor = new UniformValue<uint>();
			this.PeakColor = new UniformValue<uint>();
			this.PeakPosition = new UniformValue<float>();
			this.Direction = new UniformValue<double>();
		}

		/// <summary>グラデーションの種類を取得します。</summary>
		public UniformValue<Gradient2DMaterialType> GradientType { get; private set; }

		/// <summary>端の色を取得します。</summary>
		public UniformValue<uint> BaseColor { get; private set; }

		/// <summary>山の色を取得します。</summary>
		public UniformValue<uint> PeakColor { get; private set; }

		/// <summary>山の位置を取得します。</summary>
		public UniformValue<float> PeakPosition { get; private set; }

		/// <summary>向きを取得します。</summary>
		public UniformValue<double> Direction { get; private set; }

		/// <inheritdoc/>
		protected override void AddMaterial(Material material)
		{
			var gradient = (Gradient2DMaterial)material;
			this.GradientType.Add(gradient.GradientType);
			this.BaseColor.Add(gradient.BaseColor);
			this.PeakColor.Add(gradient.PeakColor);
			this.PeakPosition.Add(gradient.PeakPosition);
			this.Direction.Add(gradient.Direction);
		}
	}
}
