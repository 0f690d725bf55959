namespace CyteNo.TrendX.Math.Geometry2D
{
	using System;

	/// <summary>
	/// 折れ曲線の点の種類です。頂点の種類はその頂点から始まる辺の形を表し、
	/// 辺の形に必要な制御点は頂点の後に <see cref="Control"/> として続きます。
	/// </summary>
	/// <remarks>
	/// <para>値はデータ変換の点の種類と同じ並びです。形は下位 3 ビット (<see cref="GeometryMask"/>) で表し、
	/// <see cref="IsGrafted"/> などのフラグは形の判定に影響しません。</para>
	/// <para>円弧の辺は、頂点、中心を表す制御点 1 つ、次の頂点で表します。半径は頂点と中心の距離です。</para>
	/// <para>楕円弧の辺は、頂点、中心を表す制御点、共役な半径の端を表す制御点、次の頂点で表します。
	/// 楕円は中心 C、頂点 S、共役点 Q から C + (S - C) cos t + (Q - C) sin t で決まり、
	/// 頂点は t = 0 にあります。アフィン変換で全ての点を動かしても同じ楕円弧を表します。</para>
	/// <para>ベジェの辺は、頂点、制御点 2 つ、次の頂点で表します。</para>
	/// </remarks>
	[Flags]
	public enum PolyCurvePointType2D : byte
	{
		/// <summary>
		/// 辺を始めない点 (前の頂点から始まる辺の制御点) です。
		/// </summary>
		None = 0x00,

		/// <summary>
		/// 前の頂点から始まる辺の制御点です。
		/// </summary>
		Control = None,

		/// <summary>
		/// 次の頂点までの線分を始める頂点です。
		/// </summary>
		Line = 0x01,

		/// <summary>
		/// <see cref="Line"/> と同じです。
		/// </summary>
		Linear = Line,

		/// <summary>
		/// <see cref="Line"/> と同じです (曲線にならない点)。
		/// </summary>
		Open = Line,

		/// <summary>
		/// <see cref="Line"/> と同じです (折れ線の点)。
		/// </summary>
		Point = Line,

		/// <summary>
		/// 中心の制御点のまわりを角度の減る向きに次の頂点まで進む円弧を始める頂点です。
		/// </summary>
		NegativeArc = 0x02,

		/// <summary>
		/// <see cref="NegativeArc"/> と同じです。
		/// </summary>
		ReverseArc = NegativeArc,

		/// <summary>
		/// <see cref="NegativeArc"/> と同じです。
		/// </summary>
		CenterArc = NegativeArc,

		/// <summary>
		/// 中心の制御点のまわりを角度の増える向きに次の頂点まで進む円弧を始める頂点です。
		/// </summary>
		PositiveArc = 0x03,

		/// <summary>
		/// <see cref="PositiveArc"/> と同じです。
		/// </summary>
		Arc = PositiveArc,

		/// <summary>
		/// パラメータの減る向きに次の頂点の方向まで進む楕円弧を始める頂点です。
		/// </summary>
		NegativeEllipticalArc = 0x04,

		/// <summary>
		/// <see cref="NegativeEllipticalArc"/> と同じです。
		/// </summary>
		ReverseEllipse = NegativeEllipticalArc,

		/// <summary>
		/// <see cref="NegativeEllipticalArc"/> と同じです。
		/// </summary>
		CenterEllipticalArc = NegativeEllipticalArc,

		/// <summary>
		/// パラメータの増える向きに次の頂点の方向まで進む楕円弧を始める頂点です。
		/// </summary>
		PositiveEllipticalArc = 0x05,

		/// <summary>
		/// <see cref="PositiveEllipticalArc"/> と同じです。
		/// </summary>
		EllipticalArc = PositiveEllipticalArc,

		/// <summary>
		/// <see cref="PositiveEllipticalArc"/> と同じです。
		/// </summary>
		Ellipse = PositiveEllipticalArc,

		/// <summary>
		/// 3 次ベジェ曲線を始める頂点です。
		/// </summary>
		Bezier = 0x06,

		/// <summary>
		/// 形を取り出すためのマスクです。
		/// </summary>
		GeometryMask = 0x07,

		/// <summary>
		/// 平坦な形を表すフラグです。
		/// </summary>
		IsGrafted = 0x10,

		/// <summary>
		/// 縦長の楕円弧を表すフラグです (<see cref="IsGrafted"/> と同じビット)。
		/// </summary>
		IsVertical = IsGrafted,
	}
}
