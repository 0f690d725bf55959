namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
	using System.Collections.Generic;
	using System.Linq;
	using CyteNo.TrendX.Data.NotationManager;

	/// <summary>
	/// 二次元の模様の種類の一覧です。種類は名前で文書に保存され、名前で引き戻されます。
	/// </summary>
	public static class Pattern2DMaterialTypes
	{
		private static readonly Pattern2DMaterialPenSetting AllPenSettings = new Pattern2DMaterialPenSetting(true, true, true);

		/// <summary>平行線です。</summary>
		public static readonly LinesPattern2DMaterialType Lines =
			Configure(new LinesPattern2DMaterialType(), "Lines", "平行線", AllPenSettings, null, Pitch(), Direction());

		/// <summary>二本のペンで交互に描く平行線です。</summary>
		public static readonly AlternateLinesPattern2DMaterialType AlternateLines =
			Configure(new AlternateLinesPattern2DMaterialType(), "AlternateLines", "交互線", AllPenSettings, AllPenSettings, Pitch(), Direction());

		/// <summary>直交する格子です。</summary>
		public static readonly CrossPattern2DMaterialType Cross =
			Configure(new CrossPattern2DMaterialType(), "Cross", "格子", AllPenSettings, AllPenSettings, Pitch(), Direction());

		/// <summary>斜めに交わる格子です。</summary>
		public static readonly ObliqueCrossPattern2DMaterialType ObliqueCross =
			Configure(new ObliqueCrossPattern2DMaterialType(), "ObliqueCross", "斜め格子", AllPenSettings, AllPenSettings, Pitch(),
				new Pattern2DMaterialParameterSetting("交差角", NotationPurpose.Angle, false, System.Math.PI / 180, System.Math.PI * 179 / 180, ObliqueCrossPattern2DMaterialType.DefaultCrossAngle));

		/// <summary>レンガ積みの目地です。</summary>
		public static readonly BricksPattern2DMaterialType Bricks =
			Configure(new BricksPattern2DMaterialType(), "Bricks", "レンガ", AllPenSettings, null, Length("幅", 10), Length("高さ", 5));

		/// <summary>網代です。</summary>
		public static readonly WickerPattern2DMaterialType Wicker =
			Configure(new WickerPattern2DMaterialType(), "Wicker", "網代", AllPenSettings, null, Length("幅", 15), Length("高さ", 15));

		/// <summary>布目です。</summary>
		public static readonly TextilePattern2DMaterialType Textile =
			Configure(new TextilePattern2DMaterialType(), "Textile", "布目", AllPenSettings, AllPenSettings, Pitch(), Length("縫い目の長さ", 10));

		/// <summary>コロニアル (スレート葺きの屋根) です。</summary>
		public static readonly ColonialPattern2DMaterialType Colonial =
			Configure(new ColonialPattern2DMaterialType(), "Colonial", "コロニアル", AllPenSettings, null, Length("幅", 400), Length("高さ", 200));

		private static readonly Pattern2DMaterialType[] values = { Lines, AlternateLines, Cross, ObliqueCross, Bricks, Wicker, Textile, Colonial };

		/// <summary>すべての種類を一覧の順に取得します。</summary>
		public static IEnumerable<Pattern2DMaterialType> Values
		{
			get { return values; }
		}

		/// <summary>種類の名前を返します。種類がなければ null。</summary>
		public static string GetName(Pattern2DMaterialType patternType)
		{
			return patternType != null ? patternType.Name : null;
		}

		/// <summary>名前の種類を返します。その名前の種類がなければ null。</summary>
		public static Pattern2DMaterialType GetPatternType(string name)
		{
			return values.FirstOrDefault(value => value.Name == name);
		}

		private static T Configure<T>(T patternType, string name, string label, Pattern2DMaterialPenSetting pen0, Pattern2DMaterialPenSetting pen1,
			Pattern2DMaterialParameterSetting parameter0, Pattern2DMaterialParameterSetting parameter1)
			where T : Pattern2DMaterialType
		{
			patternType.Name = name;
			patternType.Label = label;
			patternType.Pen0 = pen0;
			patternType.Pen1 = pen1;
			patternType.Parameter0 = parameter0;
			patternType.Parameter1 = parameter1;
			return patternType;
		}

		private static Pattern2DMaterialParameterSetting Pitch()
		{
			return Length("間隔", Pattern2DMaterialBaseParameter.DefaultPitch);
		}

		private static Pattern2DMaterialParameterSetting Length(string label, double defaultValue)
		{
			return new Pattern2DMaterialParameterSetting(label, NotationPurpose.Length, false, 0.0, null, defaultValue);
		}

		private static Pattern2DMaterialParameterSetting Direction()
		{
			return new Pattern2DMaterialParameterSetting("方向", NotationPurpose.Angle, true, null, null, Pattern2DMaterialBaseParameter.DefaultLineDirection);
		}
	}
}
