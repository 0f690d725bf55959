namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素の編集できる寸法に、利用者が入れた値を戻す操作です。要素は寸法の種類と番号
	/// (<see cref="EditDimension.Purpose"/>、<see cref="EditDimension.Tag"/>) で値を見分け、指された部分
	/// (<see cref="HitTestResult"/>) の側で形を変えます。
	/// </summary>
	public class EditDimensionElementOperation : ElementOperation
	{
		private readonly EditDimension dimension;
		private readonly EditDimensionHitTestResult hitTestResult;
		private readonly double editedValue;

		/// <summary>寸法、指された部分と入れた値を指定して操作を初期化します。</summary>
		/// <exception cref="System.ArgumentException">値を寸法に入れられない (符号、0、範囲) とき。</exception>
		public EditDimensionElementOperation(EditDimension dimension, EditDimensionHitTestResult hitTestResult, double editedValue)
			: base(true, true, true)
		{
			if (dimension == null)
				throw new System.ArgumentNullException("dimension");
			if (!dimension.Accepts(editedValue))
				throw new System.ArgumentException("The value can't be given to the dimension.", "editedValue");
			this.dimension = dimension;
			this.hitTestResult = hitTestResult;
			this.editedValue = editedValue;
		}

		/// <summary>編集する寸法を取得します。</summary>
		public EditDimension Dimension
		{
			get { return this.dimension; }
		}

		/// <summary>寸法の表示の指された部分を取得します。</summary>
		public EditDimensionHitTestResult HitTestResult
		{
			get { return this.hitTestResult; }
		}

		/// <summary>入れた値を取得します。</summary>
		public double EditedValue
		{
			get { return this.editedValue; }
		}
	}
}
