using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// WPF の <see cref="System.Windows.Media.DrawingContext"/> へ描画断片を描くときの状態を表します。
	/// </summary>
	/// <remarks>
	/// 描画の間、<see cref="DrawingContext"/> にはセグメントの座標からデバイスの座標への変換が積まれています。
	/// <see cref="PushTransform(Matrix2D)"/> で積んだ変換は、その内側（要素の局所座標）に働きます。
	/// </remarks>
	public abstract class ElementDrawFragmentContextWpf2D : ElementDrawFragmentContext2D
	{
		readonly bool isStill;
		DrawingContext drawingContext;
		int pushedTransformCount;

		/// <summary>新しい描画状態を初期化します。</summary>
		/// <param name="drawsDumbly">ダムな描画モードにするか。</param>
		/// <param name="isStill">一度に描き終える（静止した）描画か。</param>
		internal ElementDrawFragmentContextWpf2D(bool drawsDumbly, bool isStill)
			: base(drawsDumbly)
		{
			this.isStill = isStill;
		}

		/// <summary>一度に描き終える（静止した）描画かどうかを取得します。</summary>
		public bool IsStill
		{
			get { return this.isStill; }
		}

		/// <summary>WPF の描画先が共有する描画コンテキストを取得します。描画していない間は <see langword="null"/>。</summary>
		public DeviceRenderContext RenderContext { get; private set; }

		/// <summary>描画先の <see cref="System.Windows.Media.DrawingContext"/> を取得します。</summary>
		public DrawingContext DrawingContext
		{
			get { return this.drawingContext; }
		}

		#region 初期化

		/// <summary>ビューのビューポートを描画の座標にします。</summary>
		/// <param name="view">描画するビュー。</param>
		internal void Initialize(View2D view)
		{
			this.SetViewport(view);
		}

		/// <summary>ビューを持たない直接の描画のビューポートを設定します。</summary>
		internal void Initialize(double rootScale, int deviceWidth, int deviceHeight, double scale, double maxPenThickness, bool capsPenDashStyle, DrawingContext drawingContext)
		{
			this.SetViewportForDumbRender(rootScale, deviceWidth, deviceHeight, scale, maxPenThickness, capsPenDashStyle);
			this.drawingContext = drawingContext;
		}

		/// <summary>描画を始めます。セグメントの座標からデバイスの座標への変換を描画先に積みます。</summary>
		/// <param name="renderContext">WPF の描画先が共有する描画コンテキスト。</param>
		/// <param name="drawingContext">描画先。</param>
		/// <param name="deviceTransform">デバイスの座標を描画先の座標へ移す変換。<see langword="null"/> なら同じ座標。</param>
		internal void Initialize(DeviceRenderContext renderContext, DrawingContext drawingContext, Matrix2D? deviceTransform)
		{
			this.RenderContext = renderContext;
			this.drawingContext = drawingContext;
			this.pushedTransformCount = 0;

			var matrix = this.SectionToDeviceMatrix;
			if (deviceTransform.HasValue)
				matrix = matrix * deviceTransform.Value;
			this.PushTransform(matrix);
		}

		/// <summary>初期化で渡された描画先へ描画を始めます。</summary>
		/// <param name="renderContext">WPF の描画先が共有する描画コンテキスト。</param>
		public void BeginRender(DeviceRenderContext renderContext)
		{
			this.Initialize(renderContext, this.drawingContext, null);
		}

		/// <summary>描画を終えます。積まれている変換をすべて描画先から降ろします。</summary>
		public void EndRender()
		{
			if (this.drawingContext != null)
			{
				for (; this.pushedTransformCount > 0; this.pushedTransformCount--)
					this.drawingContext.Pop();
			}
			this.RenderContext = null;
		}

		#endregion

		#region 変換

		/// <summary>変換を積みます。変換は今の変換の内側に働きます。</summary>
		/// <param name="matrix">変換行列。</param>
		public void PushTransform(Matrix2D matrix)
		{
			this.drawingContext.PushTransform(new MatrixTransform((Matrix)matrix));
			this.pushedTransformCount++;
		}

		/// <summary>平行移動を積みます。</summary>
		/// <param name="translation">移動量。</param>
		public void PushTransform(Vector2 translation)
		{
			this.PushTransform(Matrix2D.Translation(translation));
		}

		/// <summary>最後に積んだ変換を降ろします。</summary>
		public void PopTransform()
		{
			this.drawingContext.Pop();
			this.pushedTransformCount--;
		}

		#endregion

		#region ブラシとペン

		/// <summary>0xAARRGGBB 形式の色で塗るブラシを作成します。透明な色では <see langword="null"/>。</summary>
		/// <param name="color">色。</param>
		public ElementBrushWpf2D CreateSolidBrush(uint color)
		{
			if ((color & 0xFF000000U) == 0U)
				return null;
			return new SolidElementBrushFragmentWpf2D(0U, color).CreateBrush(this, Vector2.Zero, null);
		}

		/// <summary>ブラシの断片からブラシを作成します。</summary>
		/// <param name="brushFragment">ブラシの断片。</param>
		/// <param name="elementPosition">要素の位置。</param>
		/// <param name="drawRestriction">描画の制限。</param>
		/// <param name="translation">移動要素の変位。移動要素でなければ <see langword="null"/>。</param>
		/// <returns>ブラシ。断片がない場合と、制限で塗らない場合は <see langword="null"/>。</returns>
		public ElementBrushWpf2D CreateBrush(ElementBrushFragmentWpf2D brushFragment, Vector2 elementPosition, DrawRestrictionWpf2D drawRestriction, Vector2? translation)
		{
			if (brushFragment == null)
				return null;
			if ((drawRestriction & (DrawRestrictionWpf2D.NoDraw | DrawRestrictionWpf2D.NullBrush)) != DrawRestrictionWpf2D.None)
				return null;
			// 単色のブラシは位置によって変わりません。
			if (brushFragment is SolidElementBrushFragmentWpf2D)
				return brushFragment.CreateBrush(this, Vector2.Zero, null);
			return brushFragment.CreateBrush(this, elementPosition, translation);
		}

		/// <summary>ブラシとペンの組を作成します。</summary>
		/// <param name="brush">ブラシの断片。</param>
		/// <param name="pen">ペンの断片。</param>
		/// <param name="origin">要素の位置。</param>
		/// <param name="dr">描画の制限。</param>
		/// <param name="centerTranslation">移動要素の変位。移動要素でなければ <see langword="null"/>。</param>
		/// <returns>組。ブラシもペンもない場合は <see langword="null"/>。</returns>
		public ElementBrushAndPenWpf2D CreateBrushAndPen(ElementBrushFragmentWpf2D brush, ElementPenFragmentWpf2D pen, Vector2 origin, DrawRestrictionWpf2D dr, Vector2? centerTranslation)
		{
			var elementBrush = this.CreateBrush(brush, origin, dr, centerTranslation);
			var elementPen = this.CreatePen(pen, dr);
			if (elementBrush == null && elementPen == null)
				return null;
			return new ElementBrushAndPenWpf2D(elementBrush, elementPen);
		}

		/// <summary>ブラシとペンの組を作成します。</summary>
		public ElementBrushAndPenWpf2D CreateBrushAndPen(ElementBrushFragmentWpf2D brushFragment, ElementPenFragmentWpf2D penFragment, Vector2 elementPosition)
		{
			return this.CreateBrushAndPen(brushFragment, penFragment, elementPosition, DrawRestrictionWpf2D.None, null);
		}

		/// <summary>ペンの破線を線分ごとに中央に揃えて描くかどうかを取得します。</summary>
		/// <param name="pen">ペンの断片。</param>
		public bool CapsDashStyle(ElementPenFragmentWpf2D pen)
		{
			return this.CapsPenDashStyle && pen != null && pen.DashStyle != null && pen.DashStyle.Length != 0;
		}

		/// <summary>ペンの破線を線分ごとに中央に揃えて描くかどうかを取得します。</summary>
		/// <param name="pen">ペン。</param>
		public bool CapsDashStyle(ElementPenWpf2D pen)
		{
			return this.CapsPenDashStyle && pen != null && pen.HasDashStyle;
		}

		/// <summary>ペンの断片からペンを作成します。太さはデバイスで見える太さに合わせられます。</summary>
		/// <param name="penFragment">ペンの断片。</param>
		/// <param name="drawRestriction">描画の制限。</param>
		/// <returns>ペン。断片がない場合、制限で描かない場合と、描く線がない場合は <see langword="null"/>。</returns>
		public ElementPenWpf2D CreatePen(ElementPenFragmentWpf2D penFragment, DrawRestrictionWpf2D drawRestriction)
		{
			if (penFragment == null)
				return null;
			if ((drawRestriction & DrawRestrictionWpf2D.NoDraw) != DrawRestrictionWpf2D.None)
				return null;
			if ((drawRestriction & DrawRestrictionWpf2D.SolidPen) != DrawRestrictionWpf2D.None)
				penFragment.ClearDashStyle();

			penFragment.AdjustThickness(this);
			return penFragment.CreatePen(this.RenderContext);
		}

		/// <summary>ペンの断片からペンを作成します。</summary>
		public ElementPenWpf2D CreatePen(ElementPenFragmentWpf2D penFragment)
		{
			return this.CreatePen(penFragment, DrawRestrictionWpf2D.None);
		}

		#endregion

		#region 描画の制限

		/// <summary>デバイスでの大きさから描画の制限を求めます。</summary>
		/// <param name="size">局所座標での大きさ。</param>
		/// <param name="matrix">局所座標からセグメントの座標への変換。<see langword="null"/> なら同じ座標。</param>
		/// <remarks>デバイスでの長いほうの辺が 1e5 以上で破線をやめ、1e6 以上で塗らず、1e7 以上で描きません。</remarks>
		public DrawRestrictionWpf2D GetDrawRestriction(Vector2 size, Matrix2D? matrix)
		{
			var toDevice = this.SectionToDeviceMatrix;
			if (matrix.HasValue)
				toDevice = matrix.Value * toDevice;
			var bounds = new Rect2D(Vector2.Zero, size).GetTransformedRoughBounds(toDevice);
			var extent = System.Math.Max(bounds.Size.X, bounds.Size.Y);

			if (extent >= 1e7)
				return DrawRestrictionWpf2D.All;
			var restriction = DrawRestrictionWpf2D.None;
			if (extent >= 1e5)
				restriction |= DrawRestrictionWpf2D.SolidPen;
			if (extent >= 1e6)
				restriction |= DrawRestrictionWpf2D.NullBrush;
			return restriction;
		}

		/// <summary>デバイスでの大きさから描画の制限を求めます。</summary>
		public DrawRestrictionWpf2D GetDrawRestriction(Vector2 size)
		{
			return this.GetDrawRestriction(size, null);
		}

		/// <summary>デバイスでの大きさから描画の制限を求めます。</summary>
		public DrawRestrictionWpf2D GetDrawRestriction(double size, Matrix2D? matrix)
		{
			return this.GetDrawRestriction(new Vector2(size, size), matrix);
		}

		/// <summary>
		/// 原点から遠い点を描くための平行移動を求めます。座標が ±10000 を超える場合、点を原点へ寄せる移動を返し、
		/// 描く座標はその逆の移動（<paramref name="translation"/>）で近くへ寄せます。
		/// </summary>
		/// <param name="point">描く位置。</param>
		/// <param name="translation">描く座標に加える移動量。移動が要らなければ 0。</param>
		/// <returns>積む変換。移動が要らなければ <see langword="null"/>。</returns>
		public Matrix2D? GetSuitableTranslation(Vector2 point, out Vector2 translation)
		{
			translation = Vector2.Zero;
			if (-10000.0 <= point.X && -10000.0 <= point.Y && point.X <= 10000.0 && point.Y <= 10000.0)
				return null;

			translation = -point;
			return Matrix2D.Translation(point);
		}

		/// <summary>安全に描画できる大きさかどうかを取得します。</summary>
		public bool IsSafeSize(Vector2 size)
		{
			return this.IsSafeSize(size, 1e5);
		}

		/// <summary>線を安全に描ける範囲へ切り取ります。</summary>
		public Line2D? GetSafeLine(Line2D line, ElementPenFragmentWpf2D pen)
		{
			return this.GetSafeLine(line, pen, 1e5);
		}

		/// <summary>円弧を安全に描ける範囲へ切り取ります。</summary>
		public SafeArc GetSafeArc(Arc2D arc, ElementPenFragmentWpf2D pen)
		{
			return this.GetSafeArc(arc, pen, 1e4);
		}

		/// <summary>円を安全に描ける範囲へ切り取ります。</summary>
		public SafeArc GetSafeArc(Circle2D circle, ElementPenFragmentWpf2D pen)
		{
			return this.GetSafeArc(circle, pen, 1e4);
		}

		/// <summary>折れ線を安全に描ける範囲へ切り取ります。</summary>
		public SafePolyline GetSafePolyline(Polyline2D polyline, ElementPenFragmentWpf2D pen)
		{
			return this.GetSafePolyline(polyline, pen, 1e5);
		}

		/// <summary>多角形を安全に描ける範囲へ切り取ります。</summary>
		public SafePolyline GetSafePolyline(Polygon2D polygon, ElementPenFragmentWpf2D pen)
		{
			return this.GetSafePolyline(polygon, pen, 1e5);
		}

		#endregion
	}
}
