using System.Collections;
using System.Collections.Generic;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// 最近実行したコマンド（コマンド ファクトリとそのパラメータ）の一覧を、新しいものから順に表します。
	/// </summary>
	public sealed class RecentCommandList : IEnumerable<RecentCommandListItem>
	{
		readonly List<RecentCommandListItem> items = new List<RecentCommandListItem>();
		readonly int capacity;

		/// <summary>一覧に残すコマンドの数を指定して、空の一覧を初期化します。</summary>
		/// <param name="capacity">一覧に残すコマンドの数。</param>
		public RecentCommandList(int capacity)
		{
			this.capacity = capacity;
		}

		/// <summary>一覧にあるコマンドの数を取得します。</summary>
		public int Count
		{
			get { return this.items.Count; }
		}

		/// <summary>実行したコマンドを一覧の先頭に加えます。同じファクトリとパラメータのコマンドは先頭へ移り、数を超えた古いものは外れます。</summary>
		/// <param name="factory">実行したコマンドのファクトリ。</param>
		/// <param name="parameter">コマンドのパラメータ。</param>
		public void Add(CommandFactory factory, object parameter)
		{
			this.items.RemoveAll(item => item.Factory == factory && Equals(item.Parameter, parameter));
			this.items.Insert(0, new RecentCommandListItem(factory, parameter));
			if (this.items.Count > this.capacity)
				this.items.RemoveRange(this.capacity, this.items.Count - this.capacity);
		}

		/// <summary>新しいものから順にコマンドを列挙します。</summary>
		public IEnumerator<RecentCommandListItem> GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
