using CyteNo.TrendX.Math.Geometry;

partial class GraduationRenderer
{
	/// <summary>
	/// 描画命令を表します。
	/// </summary>
	private sealed class GraduationSegment
	{
		// 描画色
		public System.Windows.Media.Color Color;
		// World 行列
		public Matrix4 Transform;
		// 最初の線の位置
		public int StartLine;
		// 線の数
		public int LineCount;
	}
}
