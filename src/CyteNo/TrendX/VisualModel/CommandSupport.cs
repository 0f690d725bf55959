using System.Collections.Generic;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel
{
	/// <summary>
	/// すべてのコマンドに共通する補助機能（ヒットテストの範囲、スナップの設定、選択された要素の情報）を表します。
	/// </summary>
	public class CommandSupport : CommandSupportBase
	{
		readonly List<double> snapAngles = new List<double>();
		UniformValue<uint> selectedFigure;

		/// <summary>既定の設定で補助機能を初期化します。</summary>
		public CommandSupport()
		{
			this.PointHitTestRangeInDevice = 4.0;
		}

		/// <summary>点によるヒットテストの範囲（デバイスのピクセル）を取得または設定します。</summary>
		public double PointHitTestRangeInDevice { get; set; }

		/// <summary>入力位置を合わせる（スナップする）対象を取得または設定します。</summary>
		public SnapType2D SnapType { get; set; }

		/// <summary>入力の向きを決まった角度に合わせるかどうかを取得または設定します。</summary>
		public bool SnapsToAngle { get; set; }

		/// <summary>入力の向きを <see cref="SnapAngles"/> の角度に制限するかどうかを取得または設定します。偽なら入力ごとに決まる 1 つの角度に合わせます。</summary>
		public bool SystemRestricts { get; set; }

		/// <summary>入力の向きを合わせる角度（ラジアン）を取得します。</summary>
		public IList<double> SnapAngles
		{
			get { return this.snapAngles; }
		}

		/// <summary>選択された要素の図形のキーを取得または設定します。選択された要素の図形がそろわない場合は値を持ちません。</summary>
		public UniformValue<uint> SelectedFigure
		{
			get { return this.selectedFigure ?? (this.selectedFigure = new UniformValue<uint>()); }
			set { this.selectedFigure = value; }
		}
	}
}
