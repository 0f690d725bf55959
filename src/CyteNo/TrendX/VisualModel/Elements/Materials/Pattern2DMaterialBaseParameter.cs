namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	/// <summary>
	/// 模様の種類を替えるときに、前の種類から次の種類へ引き継ぐ模様の基本の寸法 (線の間隔と向き) です。
	/// </summary>
	public sealed class Pattern2DMaterialBaseParameter
	{
		/// <summary>引き継ぐものがないときの線の間隔です。</summary>
		public const double DefaultPitch = 5.0;

		/// <summary>引き継ぐものがないときの線の向き (ラジアン、45 度) です。</summary>
		public const double DefaultLineDirection = System.Math.PI / 4.0;

		/// <summary>既定の間隔と向きで初期化します。</summary>
		public Pattern2DMaterialBaseParameter()
		{
			this.Pitch = DefaultPitch;
			this.LineDirection = DefaultLineDirection;
		}

		/// <summary>線の間隔を取得または設定します。</summary>
		public double Pitch { get; set; }

		/// <summary>線の向き (ラジアン) を取得または設定します。</summary>
		public double LineDirection { get; set; }
	}
}
