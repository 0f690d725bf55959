using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 図形の描画クラスの基本クラスです。描画クラスの集合を通して、描画状態、共通の頂点バッファ、切り抜き、図形の分割を提供します。
	/// </summary>
	internal abstract class GeometryDrawerBase2 : GeometryDrawerBase
	{
		/// <summary>一つの頂点が表す分割の最大数（線分）。</summary>
		private const int MaximumStrokeDivisionsPerVertex = 32;

		/// <summary>一つの頂点が表す分割の最大数（塗りつぶしの扇形）。</summary>
		private const int MaximumFillDivisionsPerVertex = 16;

		/// <summary>図形を分割するときの最大の分割数。</summary>
		private const int MaximumDivisionCount = (int)GeometryDrawers.CommonVertexMaxCount;

		private readonly GeometryDrawers drawerSet;

		/// <summary>描画クラスの集合を指定して、新しい描画クラスを初期化します。</summary>
		/// <param name="drawerSet">この描画クラスを持つ描画クラスの集合。</param>
		protected GeometryDrawerBase2(GeometryDrawers drawerSet)
		{
			this.drawerSet = drawerSet;
		}

		/// <summary>この描画クラスを持つ描画クラスの集合を取得します。</summary>
		internal GeometryDrawers DrawerSet
		{
			get { return this.drawerSet; }
		}

		/// <summary>描画している描画断片コンテキストを取得します。</summary>
		internal ElementDrawFragmentContextDirect3D112D FragmentContext
		{
			get { return this.drawerSet.Context; }
		}

		/// <summary>描画しているデバイスのコンテキストを取得します。</summary>
		internal DeviceRenderContext RenderContext
		{
			get { return this.FragmentContext.RenderContext; }
		}

		/// <summary>描画している描画先のコンテキストを取得します。</summary>
		internal DeviceRenderTargetContext RenderTargetContext
		{
			get { return this.FragmentContext.RenderTargetContext; }
		}

		/// <summary>エフェクトに結び付ける共通の定数バッファ（座標変換）を取得します。</summary>
		internal D3DBuffer ConstantBuffer
		{
			get { return this.FragmentContext.CommonConstantBuffer; }
		}

		/// <summary>セグメントの座標をデバイスの座標へ変換する、現在の行列を取得します。</summary>
		internal Matrix2D Camera
		{
			get { return this.FragmentContext.Transform; }
		}

		/// <summary>描画クラスが作成した資源を解放します。</summary>
		public void DisposeResources()
		{
			this.ReleaseResources();
		}

		/// <summary>派生クラスで、作成したエフェクトや入力レイアウトを解放します。</summary>
		public virtual void ReleaseResources()
		{
		}

		#region 描画状態

		/// <summary>色の合成方法を設定します。</summary>
		internal void SetBlendMode(BlendMode blendMode)
		{
			this.drawerSet.SetBlendMode(blendMode);
		}

		/// <summary>アルファで合成するかどうかを設定します。</summary>
		internal void SetBlendMode(bool blends)
		{
			this.drawerSet.SetBlendMode(blends);
		}

		/// <summary>ペンの色と点線に合う合成方法を設定します。</summary>
		internal void SetBlendMode(ElementPenDirect3D112D pen)
		{
			this.drawerSet.SetBlendMode(pen);
		}

		/// <summary>描画状態の段階を切り替えます。</summary>
		/// <param name="stage">段階。</param>
		/// <param name="setsCommonVertex0">スロット 0 に共通の頂点バッファを結び付けるかどうか。<see langword="null"/> なら変えません。</param>
		/// <param name="setsCommonVertex1">スロット 1 に共通の頂点バッファを結び付けるかどうか。<see langword="null"/> なら変えません。</param>
		/// <returns>段階が変わり、入力レイアウトやパスを設定し直す必要がある場合は <see langword="true"/>。</returns>
		internal bool ChangeStage(RenderStage stage, bool? setsCommonVertex0 = null, bool? setsCommonVertex1 = null)
		{
			return this.drawerSet.SetGeometryMode(stage, setsCommonVertex0, setsCommonVertex1);
		}

		/// <summary>共通の頂点バッファの空いた領域へ頂点を書き込むためのポインタを取得します。</summary>
		/// <typeparam name="T">頂点の型。</typeparam>
		/// <param name="count">書き込む頂点の数。</param>
		internal IntPtr MapVertices<T>(uint count)
			where T : struct
		{
			return this.drawerSet.MapCommonVertexBuffer<T>(count);
		}

		/// <summary>頂点の書き込みを終えます。</summary>
		/// <returns>書き込んだ最初の頂点の位置。</returns>
		internal uint UnmapVertices()
		{
			return this.drawerSet.UnmapCommonVertexBuffer();
		}

		/// <summary>セグメントの座標に座標変換をかけます。<see cref="PopTransform"/> で戻します。</summary>
		internal void PushTransform(Matrix2D matrix)
		{
			this.FragmentContext.PushTransform(matrix);
		}

		/// <summary><see cref="PushTransform"/> でかけた座標変換を戻します。</summary>
		internal void PopTransform()
		{
			this.FragmentContext.PopTransform();
		}

		/// <summary>描画先へ送った描画を実行させます。</summary>
		/// <param name="flushes">デバイスの命令を送り出すかどうか。</param>
		/// <param name="waits">送り出した命令が終わるまで待つかどうか。</param>
		internal void Flush(bool flushes, bool waits)
		{
			this.drawerSet.Flush(this.RenderTargetContext.RenderTarget, flushes, waits);
		}

		#endregion

		#region 切り抜き

		/// <summary>図形の形で切り抜きを始めます。<see cref="EndStencil"/> で終えます。</summary>
		/// <param name="drawShape">切り抜く形を描画する処理。</param>
		/// <param name="excludes">形の内側を除くなら <see langword="true"/>、内側だけを残すなら <see langword="false"/>。</param>
		internal void BeginStencil(Action drawShape, bool excludes)
		{
			this.drawerSet.PushClip(drawShape, excludes);
		}

		/// <summary>切り抜いた範囲の中を、ブラシの素材で塗ります。</summary>
		/// <param name="brush">ブラシ。</param>
		/// <param name="bounds">塗る範囲を囲む矩形。</param>
		internal void FillBounds(ElementBrushDirect3D112D brush, Rect2D bounds)
		{
			brush.FillBounds(this.FragmentContext, bounds);
		}

		/// <summary><see cref="BeginStencil"/> で始めた切り抜きを終えます。</summary>
		internal void EndStencil()
		{
			this.drawerSet.PopClip();
		}

		#endregion

		#region 図形の分割

		/// <summary>1 ピクセルの誤差で円弧を折れ線にしたときの頂点を取得します。</summary>
		internal Vector2[] GetVertices(Arc2D arc)
		{
			return arc.GetPseudoPolyline(this.Limit(arc.GetPseudoDivisionCount(this.FragmentContext.PseudoDifference))).Points;
		}

		/// <summary>1 ピクセルの誤差で楕円弧を折れ線にしたときの頂点を取得します。</summary>
		internal Vector2[] GetVertices(EllipticalArc2D ellipticalArc)
		{
			return ellipticalArc.GetPseudoPolyline(this.Limit(ellipticalArc.GetPseudoDivisionCount(this.FragmentContext.PseudoDifference))).Points;
		}

		/// <summary>1 ピクセルの誤差でベジエ曲線を折れ線にしたときの頂点を取得します。</summary>
		internal Vector2[] GetVertices(Bezier2D bezier)
		{
			return bezier.GetPseudoPolyline(this.GetDivisionCount(bezier)).Points;
		}

		/// <summary>1 ピクセルの誤差で円を多角形にしたときの頂点を取得します。最初の頂点は繰り返しません。</summary>
		internal Vector2[] GetVertices(Circle2D circle)
		{
			return circle.GetPseudoPolygon(this.Limit(circle.GetPseudoDivisionCount(this.FragmentContext.PseudoDifference))).Points;
		}

		/// <summary>1 ピクセルの誤差で楕円を多角形にしたときの頂点を取得します。最初の頂点は繰り返しません。</summary>
		internal Vector2[] GetVertices(Ellipse2D ellipse)
		{
			return ellipse.GetPseudoPolygon(this.Limit(ellipse.GetPseudoDivisionCount(this.FragmentContext.PseudoDifference))).Points;
		}

		/// <summary>円を塗るときの頂点の数と、一つの頂点が受け持つ分割の数を取得します。</summary>
		/// <param name="circle">円。</param>
		/// <param name="fills">頂点が扇形を塗るなら <see langword="true"/>、線分を描くなら <see langword="false"/>。</param>
		/// <param name="vertexCount">頂点の数。</param>
		/// <param name="divisionsPerVertex">一つの頂点が受け持つ分割の数。</param>
		internal void CalculateVertexInfo(Circle2D circle, bool fills, out int vertexCount, out int divisionsPerVertex)
		{
			int divisions = this.Limit(circle.GetPseudoDivisionCount(this.FragmentContext.PseudoDifference));
			Split(divisions, fills, out vertexCount, out divisionsPerVertex);
		}

		/// <summary>楕円を塗るときの頂点の数と、一つの頂点が受け持つ分割の数を取得します。</summary>
		internal void CalculateVertexInfo(Ellipse2D ellipse, bool fills, out int vertexCount, out int divisionsPerVertex)
		{
			int divisions = this.Limit(ellipse.GetPseudoDivisionCount(this.FragmentContext.PseudoDifference));
			Split(divisions, fills, out vertexCount, out divisionsPerVertex);
		}

		/// <summary>円弧を描くときの頂点の数と、一つの頂点が受け持つ分割の数を取得します。</summary>
		internal void CalculateVertexInfo(Arc2D arc, out int vertexCount, out int divisionsPerVertex)
		{
			int divisions = this.Limit(arc.GetPseudoDivisionCount(this.FragmentContext.PseudoDifference));
			Split(divisions, false, out vertexCount, out divisionsPerVertex);
		}

		/// <summary>楕円弧を描くときの頂点の数と、一つの頂点が受け持つ分割の数を取得します。</summary>
		internal void CalculateVertexInfo(EllipticalArc2D ellipticalArc, out int vertexCount, out int divisionsPerVertex)
		{
			int divisions = this.Limit(ellipticalArc.GetPseudoDivisionCount(this.FragmentContext.PseudoDifference));
			Split(divisions, false, out vertexCount, out divisionsPerVertex);
		}

		/// <summary>ベジエ曲線を描くときの頂点（部分曲線）の数と、一つの部分曲線の分割の数を取得します。</summary>
		internal void CalculateVertexInfo(Bezier2D bezier, out int vertexCount, out int divisionsPerVertex)
		{
			Split(this.GetDivisionCount(bezier), false, out vertexCount, out divisionsPerVertex);
		}

		/// <summary>
		/// ベジエ曲線を、どの弦も曲線から 1 ピクセル以上離れない数に分割したときの数を取得します。
		/// 制御点の二階差分の最大値 m から、n = √(3m / 4d)（d は 1 ピクセルの長さ）で求めます。
		/// </summary>
		private int GetDivisionCount(Bezier2D bezier)
		{
			Vector2 d0 = bezier.Start - bezier.Control0 * 2d + bezier.Control1;
			Vector2 d1 = bezier.Control0 - bezier.Control1 * 2d + bezier.End;
			double m = System.Math.Max(d0.Length, d1.Length);
			double n = System.Math.Ceiling(System.Math.Sqrt(0.75d * m / this.FragmentContext.PseudoDifference));
			return this.Limit(double.IsNaN(n) || n > MaximumDivisionCount ? MaximumDivisionCount : (int)n);
		}

		private int Limit(int divisionCount)
		{
			if (divisionCount < 1)
				return 1;

			return divisionCount > MaximumDivisionCount ? MaximumDivisionCount : divisionCount;
		}

		private static void Split(int divisions, bool fills, out int vertexCount, out int divisionsPerVertex)
		{
			int maximum = fills ? MaximumFillDivisionsPerVertex : MaximumStrokeDivisionsPerVertex;
			// The divisions are spread evenly over as few vertices as the maximum allows; 100
			// stroke divisions give 4 vertices of 25.
			vertexCount = (divisions + maximum - 1) / maximum;
			divisionsPerVertex = (divisions + vertexCount - 1) / vertexCount;
		}

		#endregion
	}
}
