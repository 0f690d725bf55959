namespace CyteNo.TrendX.VisualModel
{
	using System.Globalization;
	using CyteNo.TrendX.Data.NotationManager;

	/// <summary>
	/// 要素の編集できる寸法 (長さ、角度など) の基底クラスです。要素が値と、それを表示する形状をセクションの座標で
	/// 渡し (<see cref="GetEditDimensionsElementOperation"/>)、利用者が入れた値は
	/// <see cref="EditDimensionElementOperation"/> で要素に戻ります。要素は <see cref="Purpose"/> と
	/// <see cref="Tag"/> で、どの値かを見分けます。
	/// </summary>
	public abstract class EditDimension
	{
		/// <summary>寸法の値と編集の条件を指定して初期化します。</summary>
		/// <param name="purpose">値の種類。</param>
		/// <param name="label">寸法の名前。ない場合は null。</param>
		/// <param name="value">値。</param>
		/// <param name="allowsNegative">負の値を入れられるとき true。</param>
		/// <param name="allowsZero">0 を入れられるとき true。</param>
		/// <param name="tag">要素が値を見分ける番号。</param>
		protected EditDimension(DimensionPurpose purpose, string label, double value, bool allowsNegative, bool allowsZero, uint tag)
		{
			this.Purpose = purpose;
			this.Label = label;
			this.Value = value;
			this.AllowsNegative = allowsNegative;
			this.AllowsZero = allowsZero;
			this.Tag = tag;
			this.Minimum = double.NegativeInfinity;
			this.Maximum = double.PositiveInfinity;
		}

		/// <summary>値の種類を取得します。</summary>
		public DimensionPurpose Purpose { get; private set; }

		/// <summary>寸法の名前を取得します。ない場合は null。</summary>
		public string Label { get; private set; }

		/// <summary>値を取得します。</summary>
		public double Value { get; private set; }

		/// <summary>負の値を入れられるかどうかを取得します。</summary>
		public bool AllowsNegative { get; private set; }

		/// <summary>0 を入れられるかどうかを取得します。</summary>
		public bool AllowsZero { get; private set; }

		/// <summary>要素が値を見分ける番号を取得します。</summary>
		public uint Tag { get; private set; }

		/// <summary>入れられる最も小さい値を取得します。</summary>
		public double Minimum { get; protected set; }

		/// <summary>入れられる最も大きい値を取得します。</summary>
		public double Maximum { get; protected set; }

		/// <summary>値が角度かどうかを取得します。</summary>
		public bool IsAngle
		{
			get
			{
				switch (this.Purpose) {
					case DimensionPurpose.Angle:
					case DimensionPurpose.SignedAngle:
					case DimensionPurpose.Start:
					case DimensionPurpose.Arc:
					case DimensionPurpose.EllipticalArc2DStartPoint:
					case DimensionPurpose.EllipticalArc2DTrim:
						return true;
					default:
						return false;
				}
			}
		}

		/// <summary>値を寸法に入れられるかどうか (符号、0、範囲) を返します。</summary>
		public bool Accepts(double value)
		{
			if (double.IsNaN(value) || double.IsInfinity(value))
				return false;
			if (value < 0.0 && !this.AllowsNegative)
				return false;
			if (value == 0.0 && !this.AllowsZero)
				return false;
			return this.Minimum <= value && value <= this.Maximum;
		}

		/// <summary>
		/// 値を表示する文字列を、モデルの表記 (角度なら角度、ほかは長さ) で返します。モデルがなければ数値のままです。
		/// </summary>
		public string GetValueText(Model model)
		{
			if (model == null)
				return this.Value.ToString(CultureInfo.CurrentCulture);
			NotationPurpose purpose = this.IsAngle ? NotationPurpose.Angle : NotationPurpose.Length;
			return model.NotationManager.GetOutputNotation(NotationSituations.Normal, purpose).ToString(this.Value);
		}

		/// <summary>デバッグ用の文書に寸法の内容を書き出します。</summary>
		public virtual void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			documentator.AddParagraph("purpose", this.Purpose, this.Tag);
			documentator.AddParagraph("label", this.Label);
			documentator.AddParagraph("value", this.Value, this.AllowsNegative, this.AllowsZero);
		}
	}
}
