namespace CyteNo.TrendX.VisualModel
{
	using System;
	using System.Collections;
	using System.Globalization;
	using System.Text;

	/// <summary>
	/// オブジェクトの内容を、節と段落からなるデバッグ用の文書に書き出します。節は字下げで表します。
	/// </summary>
	public class DebuggeeDocumentator
	{
		private readonly Model model;
		private readonly StringBuilder text = new StringBuilder();
		private int depth;

		/// <summary>モデルを参照しない文書を初期化します。</summary>
		public DebuggeeDocumentator()
			: this(null)
		{
		}

		/// <summary>指定したモデルの文書を初期化します。要素はモデルから名前などを引きます。</summary>
		public DebuggeeDocumentator(Model model)
		{
			this.model = model;
		}

		/// <summary>文書の対象のモデルを取得します。ない場合は null。</summary>
		public Model Model
		{
			get { return this.model; }
		}

		/// <summary>開いている節の深さを取得します。</summary>
		public int Depth
		{
			get { return this.depth; }
		}

		/// <summary>
		/// 名前の付いた節を開きます。<see cref="EndSection"/> までの段落は節の中に書かれます。
		/// </summary>
		public void BeginSection(string name)
		{
			this.AppendLine("[" + name + "]");
			this.depth++;
		}

		/// <summary>最後に開いた節を閉じます。</summary>
		public void EndSection()
		{
			if (this.depth == 0)
				throw new InvalidOperationException("No section is open.");
			this.depth--;
		}

		/// <summary>
		/// 段落を書きます。キーワードに書式の項目 ("{0}") があれば値で書式を整え、なければキーワードの後に
		/// 値をコンマで区切って並べます。
		/// </summary>
		public void AddParagraph(string keyword, params object[] values)
		{
			if (values == null)
				values = new object[] { null };
			if (keyword != null && keyword.IndexOf("{0", StringComparison.Ordinal) >= 0) {
				this.AppendLine(string.Format(CultureInfo.InvariantCulture, keyword, values));
				return;
			}
			var line = new StringBuilder(keyword ?? string.Empty);
			line.Append(':');
			for (int i = 0; i < values.Length; i++) {
				line.Append(i == 0 ? " " : ", ");
				line.Append(Format(values[i]));
			}
			this.AppendLine(line.ToString());
		}

		/// <summary>オブジェクトに自身の内容を書き出させます。</summary>
		public void Add(IDebuggee debuggee)
		{
			if (debuggee == null)
				this.AppendLine("(null)");
			else
				debuggee.OutputDocument(this);
		}

		/// <summary>書き出した文書を取得します。</summary>
		public override string ToString()
		{
			return this.text.ToString();
		}

		private void AppendLine(string line)
		{
			this.text.Append('\t', this.depth).Append(line).Append('\n');
		}

		private static string Format(object value)
		{
			if (value == null)
				return "(null)";
			var formattable = value as IFormattable;
			if (formattable != null)
				return formattable.ToString(null, CultureInfo.InvariantCulture);
			if (!(value is string)) {
				var items = value as IEnumerable;
				if (items != null) {
					var list = new StringBuilder("{");
					foreach (object item in items) {
						if (list.Length > 1)
							list.Append(", ");
						list.Append(Format(item));
					}
					return list.Append('}').ToString();
				}
			}
			return value.ToString();
		}
	}
}
