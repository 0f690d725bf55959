using System;
using System.Collections;
using System.Windows.Controls;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// 実行中のコマンドの UI（<see cref="CommandUI"/>）を表示するコントロール（リボンなど）を表します。
	/// </summary>
	public interface ICommandUIOwner
	{
		/// <summary>表示するコントロールが指定された型か、その派生型かどうかを調べます。</summary>
		/// <param name="type">調べる型。</param>
		bool Is(Type type);

		/// <summary>項目を並べる向きを取得します。</summary>
		Orientation Orientation { get; }

		/// <summary>表示している項目を取得します。</summary>
		IEnumerable Items { get; }

		/// <summary>コマンドの UI を加えます。</summary>
		/// <param name="item">加える UI。</param>
		void Add(CommandUI item);

		/// <summary>コマンドの UI を外します。</summary>
		/// <param name="item">外す UI。</param>
		void Remove(CommandUI item);

		/// <summary>選ばれている UI の見出しを取得または設定します。</summary>
		string ActiveItemHeader { get; set; }
	}
}
