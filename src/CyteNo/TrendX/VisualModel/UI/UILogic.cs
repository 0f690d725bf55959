namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// 参照のマップ（部品、記号）のダイアログの文字列です。
	/// </summary>
	internal sealed class UILogic
	{
		/// <summary>既定の文字列を取得します。</summary>
		public static readonly UILogic Default = new UILogic();

		readonly StringTable strings = new StringTable();
		readonly ReferenceTable references = new ReferenceTable();

		/// <summary>表示する文字列を取得します。</summary>
		public StringTable Strings
		{
			get { return this.strings; }
		}

		/// <summary>一覧が参照する値の名前を取得します。</summary>
		public ReferenceTable References
		{
			get { return this.references; }
		}

		/// <summary>表示する文字列（{0} は項目の種類の名前）です。</summary>
		internal sealed class StringTable
		{
			public string Reference_Dialog_Title { get { return "{0}の一覧"; } }
			public string Reference_ListBox_Description { get { return "モデルの{0}:"; } }
			public string Reference_SelectedItems_Description { get { return "{0} 個の{1}を選択しています。"; } }
			public string Reference_InUse_Message { get { return "使われている{0}は削除できません。"; } }
			public string Action_Title { get { return "{0}の編集"; } }
		}

		/// <summary>一覧が参照する値の名前です。</summary>
		internal sealed class ReferenceTable
		{
			public string Reference_ListBox_NameColumn_Name { get { return "Name"; } }
		}
	}
}
