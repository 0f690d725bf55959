namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System.Windows;
	using System.Windows.Media;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.VisualModel.Base2D;

	/// <summary>
	/// 二次元の模様 (<see cref="Pattern2DMaterial"/>) の種類を表します。種類は模様の形と、
	/// 模様が使うペンとパラメーターを決めます。種類の一覧は <see cref="Pattern2DMaterialTypes"/> が持ちます。
	/// </summary>
	public abstract class Pattern2DMaterialType
	{
		/// <summary>
		/// 図面の縮尺に従う (実寸の) 長さを、用紙の上の長さに直す倍率です。
		/// </summary>
		protected const double WorldParameterScale = 0.01;

		/// <summary>名前と表示名のない種類を初期化します。<see cref="Pattern2DMaterialTypes"/> が設定します。</summary>
		protected Pattern2DMaterialType()
		{
		}

		/// <summary>名前と表示名を指定して初期化します。</summary>
		protected Pattern2DMaterialType(string name, string label)
		{
			this.Name = name;
			this.Label = label;
		}

		/// <summary>文書に保存する種類の名前を取得します。</summary>
		public string Name { get; internal set; }

		/// <summary>表示名を取得します。</summary>
		public string Label { get; internal set; }

		/// <summary>一つ目のペンの使い方を取得します。使わない場合は null。</summary>
		public Pattern2DMaterialPenSetting Pen0 { get; internal set; }

		/// <summary>二つ目のペンの使い方を取得します。使わない場合は null。</summary>
		public Pattern2DMaterialPenSetting Pen1 { get; internal set; }

		/// <summary>一つ目のパラメーターの設定を取得します。使わない場合は null。</summary>
		public Pattern2DMaterialParameterSetting Parameter0 { get; internal set; }

		/// <summary>二つ目のパラメーターの設定を取得します。使わない場合は null。</summary>
		public Pattern2DMaterialParameterSetting Parameter1 { get; internal set; }

		/// <summary>三つ目のパラメーターの設定を取得します。使わない場合は null。</summary>
		public Pattern2DMaterialParameterSetting Parameter2 { get; internal set; }

		/// <summary>四つ目のパラメーターの設定を取得します。使わない場合は null。</summary>
		public Pattern2DMaterialParameterSetting Parameter3 { get; internal set; }

		/// <summary>種類の表示名を返します。表示名がなければ名前、種類がなければ null。</summary>
		public static string GetActualLabel(Pattern2DMaterialType patternType)
		{
			if (patternType == null)
				return null;
			return patternType.Label ?? patternType.Name;
		}

		/// <summary>
		/// この種類の既定のパラメーターの模様を、黒い既定のペンで描く見本のブラシを作ります。
		/// </summary>
		/// <param name="size">見本の大きさ (装置に依らない単位)。</param>
		public ElementPreviewBrush CreatePreviewBrush(Size size)
		{
			var material = new Pattern2DMaterial(false, this, 0.0, MaterialUnits.Relative, Vector2.Zero);
			return this.CreatePreviewBrush(material, null, size);
		}

		/// <summary>模様の基本の間隔 (見本の大きさを決める長さ) を返します。</summary>
		internal abstract double GetBasePitch(Pattern2DMaterial material);

		/// <summary>次の種類へ引き継ぐ基本の寸法を返します。既定では基本の間隔だけです。</summary>
		internal virtual void GetBaseParameter(Pattern2DMaterial material, Pattern2DMaterialBaseParameter baseParameter)
		{
			baseParameter.Pitch = this.GetBasePitch(material);
		}

		/// <summary>
		/// マテリアルのパラメーターを、この種類の既定の値にします。引き継ぐ寸法があればそれに合わせます。
		/// </summary>
		/// <param name="material">マテリアル。</param>
		/// <param name="baseParameter">前の種類から引き継ぐ寸法。ない場合は null。</param>
		internal abstract void ResetParameter(Pattern2DMaterial material, Pattern2DMaterialBaseParameter baseParameter);

		/// <summary>
		/// 実寸と用紙の上の大きさとを切り替えたとき、長さのパラメーターを直します。
		/// 既定では長さを表すパラメーターに <see cref="WorldParameterScale"/> を掛けるか割ります。
		/// </summary>
		/// <param name="material">マテリアル。</param>
		/// <param name="convertsToSheet">用紙の上の大きさに直すとき true、実寸に直すとき false。</param>
		internal virtual void ConvertParameter(Pattern2DMaterial material, bool convertsToSheet)
		{
			material.ScaleLengthParameters(convertsToSheet ? WorldParameterScale : 1.0 / WorldParameterScale);
		}

		/// <summary>
		/// 模様の向きを持たない古い文書で、パラメーターに保存されていた値を読み込みます。既定では何もしません。
		/// </summary>
		/// <param name="value">保存されていた文字列。</param>
		/// <param name="material">読み込み先のマテリアル。</param>
		/// <param name="index">パラメーターの番号 (0 から 3)。</param>
		internal virtual void LoadObsoleteParameter(string value, Pattern2DMaterial material, int index)
		{
		}

		/// <summary>描画のパラメーターに合うブラシを作ります。描くものがなければ null。</summary>
		internal abstract ElementBrush CreateBrush(Pattern2DMaterial material, ElementBrushParameter2D parameter);

		/// <summary>マテリアルの見本を描くブラシを作ります。描くものがなければ null。</summary>
		/// <param name="material">マテリアル。</param>
		/// <param name="model">ペンの番号を引くモデル。ない場合は既定のペン (黒、実線、最も細い線)。</param>
		/// <param name="size">見本の大きさ。</param>
		internal abstract ElementPreviewBrush CreatePreviewBrush(Pattern2DMaterial material, Model model, Size size);

		/// <summary>見本を描くペンの色を返します。モデルがなければ既定の色 (黒)。</summary>
		internal static Color GetActualPreviewPenColor(Model model, uint penColor)
		{
			uint argb = model != null ? model.PenColorMap.GetColor(penColor) : PenColorMap.DefaultColor;
			return ColorType.ArgbToColor(argb);
		}

		/// <summary>見本を描くペンの太さ (96 dpi の画素) を返します。モデルがなければ最も細い線。</summary>
		internal static double GetActualPreviewPenThickness(Model model, uint penThickness)
		{
			double thickness = model != null ? model.PenThicknessMap.GetThickness(penThickness) : 0.0;
			return PenThicknessMap.GetPreviewThickness(thickness);
		}

		/// <summary>
		/// 見本を描くペンの点線の定義 (太さに対する長さ) を返します。モデルがなければ実線 (null)。
		/// </summary>
		/// <param name="model">モデル。</param>
		/// <param name="penDashStyle">線種の番号。</param>
		/// <param name="penIndex">模様のペンの番号 (0 または 1)。</param>
		internal static double[] GetActualPreviewPenDashStyle(Model model, uint penDashStyle, int penIndex)
		{
			return model != null ? model.PenDashStyleMap.GetDashStyle(penDashStyle) : null;
		}
	}
}
