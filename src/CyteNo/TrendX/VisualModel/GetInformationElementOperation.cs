namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using System.Globalization;
	using CyteNo.TrendX.Data.NotationManager;
	using CyteNo.TrendX.Framework;

	/// <summary>
	/// 要素の情報 (種類、レイヤー、図形、ペン、形状の値など) を、名前と表示する値の組として訪れた順に集める操作です。
	/// 数値は、モデルの表記 (<see cref="Model.NotationManager"/>) の指定した場面のもので文字列にします。
	/// </summary>
	public class GetInformationElementOperation : ElementOperation
	{
		private readonly Model model;
		private readonly NotationSituation situation;
		private readonly List<KeyValuePair<string, string>> informations = new List<KeyValuePair<string, string>>();

		/// <summary>モデルと表記の場面を指定して操作を初期化します。</summary>
		public GetInformationElementOperation(Model model, NotationSituation situation)
			: base(true, false, false)
		{
			if (model == null)
				throw new System.ArgumentNullException("model");
			this.model = model;
			this.situation = situation;
		}

		/// <summary>要素のモデルを取得します。</summary>
		public Model Model
		{
			get { return this.model; }
		}

		/// <summary>数値の表記の場面を取得します。</summary>
		public NotationSituation Situation
		{
			get { return this.situation; }
		}

		/// <summary>集めた情報 (名前と値) を取得します。</summary>
		public IList<KeyValuePair<string, string>> Informations
		{
			get { return this.informations; }
		}

		/// <summary>指定した目的の数値の表記を取得します。</summary>
		public OutputNotation GetNotation(NotationPurpose purpose)
		{
			return this.model.NotationManager.GetOutputNotation(this.situation, purpose);
		}

		/// <summary>指定した場面と目的の数値の表記を取得します。</summary>
		public OutputNotation GetNotation(NotationSituation situation, NotationPurpose purpose)
		{
			return this.model.NotationManager.GetOutputNotation(situation, purpose);
		}

		/// <summary>情報を加えます。</summary>
		public void AddInformation(string name, string value)
		{
			this.informations.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>レイヤーの情報 (番号と名前) を加えます。レイヤーがなければ何も加えません。</summary>
		public void AddLayerInformation(uint? layer)
		{
			if (!layer.HasValue)
				return;
			LayerItem item = this.model.LayerMap[layer.Value];
			this.AddInformation("レイヤー", Describe(layer.Value, item != null ? item.Name : null));
		}

		/// <summary>要素の属する図形の情報 (番号と名前、図形に属さなければ根の図形) を加えます。</summary>
		public void AddFigureInformation(OperationElementModifier modifier)
		{
			uint? key = modifier != null ? modifier.FigureKey : null;
			if (!key.HasValue) {
				this.AddInformation("図形", FigureItem.RootName);
				return;
			}
			FigureItem item = this.model.FigureMap[key.Value];
			this.AddInformation("図形", Describe(key.Value, item != null ? item.Name : null));
		}

		/// <summary>ペンの色の情報 (番号と色) を加えます。</summary>
		public void AddPenColorInformation(uint penColor)
		{
			this.AddPenColorInformation("ペンの色", penColor);
		}

		/// <summary>指定した名前でペンの色の情報を加えます。</summary>
		public void AddPenColorInformation(string name, uint penColor)
		{
			PenColorItem item = this.model.PenColorMap[penColor];
			this.AddInformation(name, Describe(penColor, item != null ? ColorType.ArgbToString(item.Color) : null));
		}

		/// <summary>ペンの太さの情報 (番号と太さ) を加えます。</summary>
		public void AddPenThicknessInformation(uint penThickness)
		{
			this.AddPenThicknessInformation("ペンの太さ", penThickness);
		}

		/// <summary>指定した名前でペンの太さの情報を加えます。</summary>
		public void AddPenThicknessInformation(string name, uint penThickness)
		{
			PenThicknessItem item = this.model.PenThicknessMap[penThickness];
			this.AddInformation(name, Describe(penThickness, item != null ? item.Thickness.ToString(CultureInfo.CurrentCulture) + " mm" : null));
		}

		/// <summary>ペンの線種の情報 (番号と点線の長さ) を加えます。</summary>
		public void AddPenDashStyleInformation(uint penDashStyle)
		{
			this.AddPenDashStyleInformation("ペンの線種", penDashStyle);
		}

		/// <summary>指定した名前でペンの線種の情報を加えます。</summary>
		public void AddPenDashStyleInformation(string name, uint penDashStyle)
		{
			PenDashStyleItem item = this.model.PenDashStyleMap[penDashStyle];
			string pattern = item != null && item.DashStyle != null && item.DashStyle.Length != 0
				? string.Join(" ", System.Array.ConvertAll(item.DashStyle, d => d.ToString(CultureInfo.CurrentCulture)))
				: null;
			this.AddInformation(name, Describe(penDashStyle, pattern));
		}

		private static string Describe(uint key, string detail)
		{
			string number = key.ToString(CultureInfo.CurrentCulture);
			return string.IsNullOrEmpty(detail) ? number : number + ": " + detail;
		}
	}
}
