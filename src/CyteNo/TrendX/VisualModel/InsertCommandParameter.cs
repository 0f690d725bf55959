namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 要素を挿入するコマンドが共有する設定です。挿入する位置をセクションに合わせます。
	/// </summary>
	public sealed class InsertCommandParameter : CommandParameter
	{
		/// <summary>コマンドマネージャを指定して設定を初期化します。</summary>
		public InsertCommandParameter(CommandManager manager)
			: base(manager)
		{
		}

		/// <summary>コマンドマネージャのない設定を初期化します。</summary>
		public InsertCommandParameter()
			: this(null)
		{
		}

		/// <summary>
		/// 走査を、指定したセクションに要素を挿入する位置 (セクションの先頭) に移します。ブロックの要素は走査の
		/// セクションに属するので、挿入した要素はそのセクションのものになります。
		/// </summary>
		/// <param name="iterator">移す走査。</param>
		/// <param name="section">挿入するセクション。null なら根のセクション。</param>
		public void PrepareSectionElement(ElementIterator iterator, Section section)
		{
			if (iterator == null)
				throw new System.ArgumentNullException("iterator");
			iterator.Section = section;
			iterator.SeekSectionTop();
		}
	}
}
