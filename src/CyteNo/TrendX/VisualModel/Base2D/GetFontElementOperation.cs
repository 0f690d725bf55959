namespace CyteNo.TrendX.VisualModel.Base2D
{
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;

	/// <summary>
	/// 要素のフォントを集める操作です。値ごとに、すべての要素で等しいか (値)、異なるものがあるか (null) を表し、
	/// 書式はすべての要素で立つもの (<see cref="TrueStyle"/>) と立たないもの (<see cref="FalseStyle"/>) を集めます。
	/// 用紙の縮尺で集めるときは、大きさと間隔を用紙の上の長さにします。
	/// </summary>
	public sealed class GetFontElementOperation : ElementOperation
	{
		private readonly Model model;
		private readonly bool inSheetScale;
		private readonly UniformString familyName = new UniformString();
		private readonly UniformValue<double?> size = new UniformValue<double?>();
		private readonly UniformValue<double?> stretch = new UniformValue<double?>();
		private readonly UniformValue<double?> spacing = new UniformValue<double?>();
		private readonly UniformValue<double?> lineSpacing = new UniformValue<double?>();
		private readonly UniformValue<double?> orientation = new UniformValue<double?>();
		private readonly UniformValue<uint?> penColor = new UniformValue<uint?>();
		private FontStyle trueStyle;
		private FontStyle falseStyle;

		/// <summary>要素の座標のままフォントを集める操作を初期化します。</summary>
		public GetFontElementOperation()
			: this(null, false)
		{
		}

		/// <summary>モデルを指定して操作を初期化します。</summary>
		/// <param name="model">要素のモデル (用紙の縮尺を求めます)。</param>
		/// <param name="inSheetScale">大きさと間隔を用紙の上の長さで集めるとき true。</param>
		public GetFontElementOperation(Model model, bool inSheetScale)
			: base(false, false, false, false)
		{
			this.model = model;
			this.inSheetScale = inSheetScale && model != null;
		}

		/// <summary>フォントの名前を取得します。</summary>
		public UniformString FamilyName
		{
			get { return this.familyName; }
		}

		/// <summary>文字の大きさを取得します。</summary>
		public UniformValue<double?> Size
		{
			get { return this.size; }
		}

		/// <summary>文字の幅の倍率を取得します。</summary>
		public UniformValue<double?> Stretch
		{
			get { return this.stretch; }
		}

		/// <summary>文字の間隔を取得します。</summary>
		public UniformValue<double?> Spacing
		{
			get { return this.spacing; }
		}

		/// <summary>行の間隔を取得します。複数行の文字列がなければ値はありません。</summary>
		public UniformValue<double?> LineSpacing
		{
			get { return this.lineSpacing; }
		}

		/// <summary>文字の向きを取得します。</summary>
		public UniformValue<double?> Orientation
		{
			get { return this.orientation; }
		}

		/// <summary>文字のペンの色を取得します。</summary>
		public UniformValue<uint?> PenColor
		{
			get { return this.penColor; }
		}

		/// <summary>どれかの要素で立っている書式を取得します。</summary>
		public FontStyle TrueStyle
		{
			get { return this.trueStyle; }
		}

		/// <summary>どれかの要素で立っていない書式を取得します。</summary>
		public FontStyle FalseStyle
		{
			get { return this.falseStyle; }
		}

		/// <summary>要素のフォントを加えます。</summary>
		/// <param name="font">要素のフォント (要素の座標の長さ)。</param>
		/// <param name="modifier">要素の修正。</param>
		/// <param name="textAngle">要素の座標での文字列の向き。</param>
		/// <param name="isMultiline">複数行の文字列のとき true。行の間隔はそのときだけ加えます。</param>
		public void Add(Font font, OperationElementModifier modifier, double textAngle, bool isMultiline)
		{
			double sizeScale = 1.0, spacingScale = 1.0;
			if (this.inSheetScale) {
				Matrix2D? elementToSection = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
				Matrix2D elementToSheet = Matrix2D.Scaling(this.model.FigureMap.RootScale);
				if (elementToSection.HasValue)
					elementToSheet = elementToSection.Value * elementToSheet;
				RotatedRect2D unit = TextUtility.Transform(new RotatedRect2D(0.0, 0.0, 1.0, 1.0, textAngle), elementToSheet);
				sizeScale = unit.Size.Y;
				spacingScale = unit.Size.X;
			}
			this.familyName.Add(font.ActualFamilyName);
			this.size.Add(font.Size * sizeScale);
			this.stretch.Add(font.ActualStretch);
			this.spacing.Add(font.Spacing * spacingScale);
			if (isMultiline)
				this.lineSpacing.Add(font.LineSpacing * sizeScale);
			this.orientation.Add(font.Orientation);
			this.penColor.Add(font.PenColor);
			this.trueStyle |= font.Style & FontStyle.All;
			this.falseStyle |= ~font.Style & FontStyle.All;
		}
	}
}
