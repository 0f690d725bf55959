using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.TopologyObject
{
	/// <summary>
	/// 線の始点と終点の端部の形状の組を表します。
	/// </summary>
	public struct TerminalTypePair : IEquatable<TerminalTypePair>
	{
		/// <summary>選べる端部の形状（別名を除いたもの）を、値の順に取得します。</summary>
		public static readonly IEnumerable<TerminalType> TerminalTypes =
			Enum.GetValues(typeof(TerminalType)).Cast<TerminalType>().Distinct().OrderBy(type => type).ToArray();

		/// <summary>始点と終点に同じ形状を置く組を、形状ごとに取得します。</summary>
		public static readonly IEnumerable<TerminalTypePair> TerminalTypePairs =
			TerminalTypes.Select(type => new TerminalTypePair(type, type)).ToArray();

		readonly TerminalType start;
		readonly TerminalType end;

		/// <summary>始点と終点の形状を指定して、組を初期化します。</summary>
		public TerminalTypePair(TerminalType start, TerminalType end)
		{
			this.start = start;
			this.end = end;
		}

		/// <summary>始点の形状を取得します。</summary>
		public TerminalType Start
		{
			get { return this.start; }
		}

		/// <summary>終点の形状を取得します。</summary>
		public TerminalType End
		{
			get { return this.end; }
		}

		/// <inheritdoc/>
		public bool Equals(TerminalTypePair other)
		{
			return this.start == other.start && this.end == other.end;
		}

		/// <inheritdoc/>
		public override bool Equals(object obj)
		{
			return obj is TerminalTypePair && this.Equals((TerminalTypePair)obj);
		}

		/// <inheritdoc/>
		public override int GetHashCode()
		{
			return ((int)this.start << 8) | (int)this.end;
		}

		/// <summary>始点と終点の形状を "始点, 終点" の形で表します。</summary>
		public override string ToString()
		{
			return this.start + ", " + this.end;
		}
	}
}
