using System.Windows.Media;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Base2D
{
	/// <summary>
	/// 2D の描画断片で使うペンの定義を表します。ペンは背景（縁取り）と前景の 2 層の線で描かれます。
	/// </summary>
	/// <remarks>
	/// 破線の定義は線の太さを単位とした長さで、前景があれば前景の、なければ背景の線に使われます。
	/// 破線の定義が <see langword="null"/> なら実線、空の配列なら線を描きません。
	/// </remarks>
	public abstract class ElementPenFragment2D
	{
		double backgroundThickness;
		double foregroundThickness;
		double[] dashStyle;
		readonly uint backgroundColor;
		readonly uint foregroundColor;
		readonly bool isEraser;

		/// <summary>1 層のペンを初期化します。</summary>
		/// <param name="backgroundThickness">線の太さ。</param>
		/// <param name="dashStyle">破線の定義。</param>
		/// <param name="backgroundColor">線の色。</param>
		protected ElementPenFragment2D(double backgroundThickness, double[] dashStyle, Color backgroundColor)
			: this(backgroundThickness, 0, dashStyle, ColorType.ToArgb(backgroundColor), 0u, false)
		{
		}

		/// <summary>2 層のペンを初期化します。</summary>
		/// <param name="backgroundThickness">背景の線の太さ。</param>
		/// <param name="foregroundThickness">前景の線の太さ。</param>
		/// <param name="dashStyle">前景の破線の定義。</param>
		/// <param name="backgroundColor">背景の線の色。</param>
		/// <param name="foregroundColor">前景の線の色。</param>
		protected ElementPenFragment2D(double backgroundThickness, double foregroundThickness, double[] dashStyle, Color backgroundColor, Color foregroundColor)
			: this(backgroundThickness, foregroundThickness, dashStyle, ColorType.ToArgb(backgroundColor), ColorType.ToArgb(foregroundColor), false)
		{
		}

		/// <summary>1 層のペン、または消しゴムのペンを初期化します。</summary>
		/// <param name="backgroundThickness">線の太さ。</param>
		/// <param name="dashStyle">破線の定義。</param>
		/// <param name="backgroundColor">0xAARRGGBB 形式の線の色。</param>
		/// <param name="isEraser">消しゴムとして描く場合は <see langword="true"/>。</param>
		protected ElementPenFragment2D(double backgroundThickness, double[] dashStyle, uint backgroundColor, bool isEraser)
			: this(backgroundThickness, 0, dashStyle, backgroundColor, 0u, isEraser)
		{
		}

		/// <summary>1 層のペン、または消しゴムのペンを初期化します。</summary>
		/// <param name="backgroundThickness">線の太さ。</param>
		/// <param name="dashStyle">破線の定義。</param>
		/// <param name="backgroundColor">線の色。</param>
		/// <param name="isEraser">消しゴムとして描く場合は <see langword="true"/>。</param>
		protected ElementPenFragment2D(double backgroundThickness, double[] dashStyle, Color backgroundColor, bool isEraser)
			: this(backgroundThickness, 0, dashStyle, ColorType.ToArgb(backgroundColor), 0u, isEraser)
		{
		}

		ElementPenFragment2D(double backgroundThickness, double foregroundThickness, double[] dashStyle, uint backgroundColor, uint foregroundColor, bool isEraser)
		{
			this.backgroundThickness = backgroundThickness;
			this.foregroundThickness = foregroundThickness;
			this.dashStyle = dashStyle;
			this.backgroundColor = backgroundColor;
			this.foregroundColor = foregroundColor;
			this.isEraser = isEraser;
		}

		/// <summary>背景の線の太さ（断面座標系）を取得します。</summary>
		public double BackgroundThickness
		{
			get { return this.backgroundThickness; }
		}

		/// <summary>前景の線の太さ（断面座標系）を取得します。前景がない場合は 0。</summary>
		public double ForegroundThickness
		{
			get { return this.foregroundThickness; }
		}

		/// <summary>ペン全体の太さ（2 層のうち太いほう）を取得します。</summary>
		public double Thickness
		{
			get { return System.Math.Max(this.backgroundThickness, this.foregroundThickness); }
		}

		/// <summary>破線の定義を取得します。</summary>
		public double[] DashStyle
		{
			get { return this.dashStyle; }
		}

		/// <summary>0xAARRGGBB 形式の背景の線の色を取得します。</summary>
		public uint BackgroundColor
		{
			get { return this.backgroundColor; }
		}

		/// <summary>0xAARRGGBB 形式の前景の線の色を取得します。</summary>
		public uint ForegroundColor
		{
			get { return this.foregroundColor; }
		}

		/// <summary>消しゴムのペンかどうかを取得します。</summary>
		public bool IsEraser
		{
			get { return this.isEraser; }
		}

		/// <summary>破線の定義を消して実線にします。</summary>
		public void ClearDashStyle()
		{
			this.dashStyle = null;
		}

		/// <summary>デバイスで見えなくなるほど細い線を、見える太さまで太くします。破線の長さは太くする前と同じに保たれます。</summary>
		/// <param name="context">描画の状態。</param>
		public void AdjustThickness(ElementDrawFragmentContext2D context)
		{
			var capsDashStyle = context.CapsPenDashStyle && this.dashStyle != null && this.dashStyle.Length != 0;
			if (this.foregroundThickness != 0)
			{
				context.AdjustTinyPenThickness(ref this.foregroundThickness, this.dashStyle, capsDashStyle);
				context.AdjustTinyPenThickness(ref this.backgroundThickness, null, false);
			}
			else
			{
				context.AdjustTinyPenThickness(ref this.backgroundThickness, this.dashStyle, capsDashStyle);
			}
		}
	}
}
