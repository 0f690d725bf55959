using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// 素材の見本（プレビュー）を塗るブラシを表します。見本は、重ねる順に並んだブラシで塗られます。
	/// </summary>
	public sealed class ElementPreviewBrush
	{
		readonly Brush[] brushes;

		/// <summary>1 つのブラシで塗る見本を初期化します。</summary>
		/// <param name="brush">ブラシ。</param>
		public ElementPreviewBrush(Brush brush)
			: this(new[] { brush })
		{
		}

		/// <summary>重ねて塗るブラシで見本を初期化します。</summary>
		/// <param name="brushes">下から順に重ねるブラシ。</param>
		public ElementPreviewBrush(IEnumerable<Brush> brushes)
		{
			this.brushes = brushes.ToArray();
		}

		/// <summary>下から順に重ねるブラシを取得します。</summary>
		public IEnumerable<Brush> Brushes
		{
			get { return this.brushes; }
		}
	}
}
