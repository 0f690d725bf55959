namespace CyteNo.TrendX.VisualModel
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Xml;
	using CyteNo.TrendX.Data.UndoManager;

	/// <summary>
	/// 図面の表題 (工事名、図面名、図番、縮尺、日付、請負者など) です。モデルの <see cref="Model.Title"/>
	/// に置くと、変更はモデルの元に戻す記録に残り、文書と一緒に保存されます。
	/// </summary>
	public sealed class ModelTitle : ISimpleUndoItem
	{
		private static readonly string[] TextNames = {
			"projectName", "constructionName", "contractType", "drawingTitle", "drawingNumber",
			"drawingType", "drawingScale", "contractorName", "contractOwnerName",
		};
		private static readonly string[] DateNames = { "drawingYear", "drawingMonth", "drawingDay" };
		private readonly string[] texts = { "", "", "", "", "", "", "", "", "" };
		private readonly int[] date = new int[3];

		/// <summary>変更を記録するモデルの元に戻すエンジンを取得または設定します。モデルに置かれていなければ null。</summary>
		internal SimpleUndoEngine UndoEngine { get; set; }

		/// <summary>事業名を取得または設定します。</summary>
		public string ProjectName
		{
			get { return this.texts[0]; }
			set { this.SetText(0, value); }
		}

		/// <summary>工事名を取得または設定します。</summary>
		public string ConstructionName
		{
			get { return this.texts[1]; }
			set { this.SetText(1, value); }
		}

		/// <summary>契約の種別を取得または設定します。</summary>
		public string ContractType
		{
			get { return this.texts[2]; }
			set { this.SetText(2, value); }
		}

		/// <summary>図面名を取得または設定します。</summary>
		public string DrawingTitle
		{
			get { return this.texts[3]; }
			set { this.SetText(3, value); }
		}

		/// <summary>図番を取得または設定します。</summary>
		public string DrawingNumber
		{
			get { return this.texts[4]; }
			set { this.SetText(4, value); }
		}

		/// <summary>図面の種別を取得または設定します。</summary>
		public string DrawingType
		{
			get { return this.texts[5]; }
			set { this.SetText(5, value); }
		}

		/// <summary>縮尺 (文字) を取得または設定します。</summary>
		public string DrawingScale
		{
			get { return this.texts[6]; }
			set { this.SetText(6, value); }
		}

		/// <summary>請負者名を取得または設定します。</summary>
		public string ContractorName
		{
			get { return this.texts[7]; }
			set { this.SetText(7, value); }
		}

		/// <summary>発注者名を取得または設定します。</summary>
		public string ContractOwnerName
		{
			get { return this.texts[8]; }
			set { this.SetText(8, value); }
		}

		/// <summary>図面の日付の年を取得または設定します。日付がなければ 0。</summary>
		public int DrawingYear
		{
			get { return this.date[0]; }
			set { this.SetDate(0, value); }
		}

		/// <summary>図面の日付の月を取得または設定します。日付がなければ 0。</summary>
		public int DrawingMonth
		{
			get { return this.date[1]; }
			set { this.SetDate(1, value); }
		}

		/// <summary>図面の日付の日を取得または設定します。日付がなければ 0。</summary>
		public int DrawingDay
		{
			get { return this.date[2]; }
			set { this.SetDate(2, value); }
		}

		private void SetText(int index, string value)
		{
			value = value ?? "";
			if (this.texts[index] == value)
				return;
			this.Record();
			this.texts[index] = value;
		}

		private void SetDate(int index, int value)
		{
			if (this.date[index] == value)
				return;
			this.Record();
			this.date[index] = value;
		}

		private void Record()
		{
			if (this.UndoEngine != null)
				this.UndoEngine.RecordItem(this, null);
		}

		internal void Store(XmlElement element)
		{
			for (int i = 0; i < TextNames.Length; i++)
				element.SetAttribute(TextNames[i], this.texts[i]);
			for (int i = 0; i < DateNames.Length; i++)
				element.SetAttribute(DateNames[i], this.date[i].ToString(CultureInfo.InvariantCulture));
		}

		internal void Load(XmlElement element)
		{
			for (int i = 0; i < TextNames.Length; i++)
				this.texts[i] = element.GetAttribute(TextNames[i]);
			for (int i = 0; i < DateNames.Length; i++)
				int.TryParse(element.GetAttribute(DateNames[i]), NumberStyles.Integer, CultureInfo.InvariantCulture, out this.date[i]);
		}

		bool ISimpleUndoItem.Backup(object id, bool reserved, List<object> data)
		{
			if (id != null)
				return false;
			data.AddRange(this.texts);
			foreach (int value in this.date)
				data.Add(value);
			return true;
		}

		bool ISimpleUndoItem.Restore(object id, bool reserved, object[] data, ref int index)
		{
			if (id != null)
				return false;
			for (int i = 0; i < this.texts.Length; i++)
				this.texts[i] = (string)data[index++];
			for (int i = 0; i < this.date.Length; i++)
				this.date[i] = (int)data[index++];
			return true;
		}
	}
}
