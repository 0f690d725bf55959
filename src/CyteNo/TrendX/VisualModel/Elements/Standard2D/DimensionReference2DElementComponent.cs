/*
 * Holds a fixed reference point and a line stored as an offset from it, used as one reference line
 * of a dimension. The line is kept relative to Point, so every method that needs real coordinates
 * (bounds, intersection, drawing) first adds Point to Line.Origin and works on a copy or converts
 * back afterwards. The tracking methods find where the absolute line meets a given dimension line
 * or arc, then move the line's ends with the connect helpers. The struct is saved to and loaded
 * from XML attributes, and it is drawn by creating a pen and registering one line fragment with a
 * device context.
 */
using System;
using System.Xml;
using System.ComponentModel;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 固定基準付きのディメンションを表現する構造体です。
	/// この基準点と線を基点として、単純な線または円弧による寸法関係を表現します。
	/// </summary>
	[Serializable()]
	public struct DimensionReference2DElementComponent
	{
		#region プロパティ

		/// <summary>
		/// この基準線を描画する時に利用する筆の太さを取得するか、設定します。
		/// </summary>
		public uint PenThickness;

		/// <summary>
		/// この基準線を描画する時に利用する筆の線種を取得するか、設定します。
		/// </summary>
		public uint PenDashStyle;

		/// <summary>
		/// ディメンション友の線と固定基準線が交差し、
		/// 該当箇所を断ち切る時に利用する固定点を取得するか、設定します。
		/// </summary>
		public Vector2 Point;

		/// <summary>
		/// ディメンション線または、そのエキスパンド線を取得するか、設定します。
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Line2D Line;

		#endregion // プロパティ

		/// <summary>
		/// ドキュメント内容を出力します。
		/// </summary>
		/// <param name="storer">ドキュメント出力機。</param>
		/// <param name="parentElement">構造体を保存する親要素。</param>
		/// <param name="elementName">構造体として使用する要素名。</param>
		[global::System.Diagnostics.DebuggerNonUserCode()]
		internal void SaveToDocument(DocumentStorer storer, XmlElement parentElement, string elementName)
		{
			var document = storer.Document;
			var element = document.CreateElement(elementName);
			parentElement.AppendChild(element);
			// Thickness and dash style are written only when non-zero; LoadFromDocument resets
			// them to zero first, so a missing attribute reads back as the same value.
			if (PenThickness != 0)
			{
				element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 11), PenThickness.ToString());
			}
			if (PenDashStyle != 0)
			{
				element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 11), PenDashStyle.ToString());
			}
			element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 11), Point.ToString());
			element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 11), Line.ToString());
		}

		/// <summary>
		/// ドキュメント内容を読み込みます。
		/// </summary>
		/// <param name="loader">ドキュメント読込機。</param>
		/// <param name="element">構造体を保存する要素。</param>
		[global::System.Diagnostics.DebuggerNonUserCode()]
		internal void LoadFromDocument(DocumentLoader loader, XmlElement element)
		{
			// Fields are reset before reading, so any attribute that is absent or fails to parse
			// leaves its default rather than a stale value.
			PenThickness = 0;
			PenDashStyle = 0;
			Point = Vector2.Zero;
			Line = new Line2D();
			// Names are atomized through the loader so each attribute name can be matched by
			// reference instead of by string comparison; attributes matching none of the four are
			// ignored.
			var lineName = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 10));
			var penThicknessName = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 10));
			var penDashStyleName = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 10));
			var pointName = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 10));
			foreach (XmlAttribute attribute in element.Attributes)
			{
				var name = attribute.Name;
				var value = attribute.Value;
				if (object.ReferenceEquals(name, penThicknessName))
				{
					uint value_0;
					if (uint.TryParse(value, out value_0))
					{
						PenThickness = value_0;
					}
				}
				else if (object.ReferenceEquals(name, penDashStyleName))
				{
					uint value_0;
					if (uint.TryParse(value, out value_0))
					{
						PenDashStyle = value_0;
					}
				}
				else if (object.ReferenceEquals(name, pointName))
				{
					Vector2 value_0;
					if (Vector2.TryParse(value, out value_0))
					{
						Point = value_0;
					}
				}
				else if (object.ReferenceEquals(name, lineName))
				{
					Line2D value_0;
					if (Line2D.TryParse(value, out value_0))
					{
						Line = value_0;
					}
				}
			}
		}

		/// <summary>
		/// デバッグ情報を出力します。
		/// </summary>
		/// <param name="documentator">ドキュメンテータ。</param>
		[global::System.Diagnostics.DebuggerNonUserCode()]
		internal void AddDebugParagraphs(DebuggeeDocumentator documentator)
		{
			// Two paragraphs are emitted, each with a format string and a pair of values: the pen
			// settings first, then the geometry.
			documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 13), new object[]{
				PenThickness,
				PenDashStyle});
			documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 13), new object[]{
				Point,
				Line});
		}

		/// <summary>
		/// この基準線の外接矩形を取得します。
		/// </summary>
		/// <param name="matrix">変換に利用する行列。</param>
		/// <returns>外接矩形。</returns>
		public Rect2D GetBounds(Matrix2D? matrix)
		{
			// Line is a copy, so shifting it by Point and transforming it leaves the stored offset
			// unchanged.
			var line = Line;
			line.Origin += Point;
			if (matrix.HasValue)
			{
				line.Transform(matrix.Value);
			}
			return line.Bounds;
		}

		/// <summary>
		/// 楕円弧の縁取線の中点から、
		/// ディメンション線との交点への線分の角度を与えます。
		/// </summary>
		/// <param name="length">線分の長さがあれば、ここにこれを返します。</param>
		public Vector2 GetVector(out double length)
		{
			var v = Vector2.Zero;
			double l = 0d;
			// Start and End are read from the stored line, which is relative to Point, so each is
			// a vector from Point to that end.
			var start = Line.Start;
			var end = Line.End;
			double startLength = start.Length;
			double endLength = end.Length;
			// The longer of the two end vectors is chosen; on equal lengths the start wins because
			// the test is "not greater". For example, with Start (3,4) and End (0,2), the lengths
			// are 5 and 2, so v is (3,4), length is 5 and the result is (0.6,0.8).
			if (!(endLength > startLength))
			{
				v = start;
				l = startLength;
			}
			else
			{
				v = end;
				l = endLength;
			}
			// length is the length before normalizing, so callers get the distance together with
			// the unit direction.
			length = l;
			v.Normalize();
			return v;
		}

		/// <summary>
		/// 始点から、
		/// ディメンション線との交点への線分の角度を与えます。
		/// </summary>
		public Vector2 GetVector()
		{
			var length = 0d;
			return GetVector(out length);
		}

		/// <summary>
		/// 楕円弧の縁取線の中点から、
		/// ディメンション線との交点への線分の角度を与えます。
		/// </summary>
		public Vector2 GetVector(Vector2 center)
		{
			// 角度に対して90度を参照すると、鋭角または90度を返す
			// 角度に対して270度を参照すると、鈍角または90度を返す
			// なので、
			// 基準とする楕円弧の縁取線の中点から貫く他のディメンション線上の
			// 点を加算して以下の演算をすると、270度の参照に対して鈍角の
			// 見積を求めたとき、内積が0未満を返すので、
			// ベクトルを逆にして鋭角を返すようにし、
			// 90度の参照に対し90度を返す場合を想定する

			var v = GetVector();

			// A negative dot product means the chosen direction points away from Point as seen
			// from center, so it is reversed. For example, with v (1,0), center (5,0) and Point
			// (2,0), point is (-3,0), the dot product is -3 and (-1,0) is returned.
			var point = Point - center;
			if (Vector2.DotProduct(v, point) < 0d)
			{
				v = -v;
			}
			return v;
		}

		/// <summary>
		/// ベクトルの分だけ平行移動します。
		/// </summary>
		/// <param name="vector">ベクトル。</param>
		public void Translate(Vector2 vector)
		{
			// Only Point moves: Line is stored relative to Point, so the whole line follows
			// without being touched.
			Point += vector;
		}

		/// <summary>
		/// この固定基準寸法の持つ３点の全てを３行３列の行列により
		/// 変換します。
		/// </summary>
		/// <param name="matrix">３行３列の行列。</param>
		public void Transform(Matrix2D matrix)
		{
			// Point is transformed as a position, while the line's origin and vector are
			// transformed as directions, because both are offsets relative to Point.
			Point.TransformPoint(matrix);
			Line.Origin.TransformVector(matrix);
			Line.Vector.TransformVector(matrix);
		}

		/// <summary>
		/// ディメンション線を１つの交点として持つ
		/// 指定した基準とする線と指定した位置（画面座標）への
		/// ベクトルを与えます。
		/// </summary>
		/// <param name="dimensionLine">基準とする線。</param>
		/// <param name="basePosition">ベクトルの終点となる画面座標。</param>
		/// <returns>引数で指定したベクトル。</returns>
		private Vector2 QueryVector(Line2D dimensionLine, Vector2 basePosition)
		{
			// The absolute line is built here; if it does not meet dimensionLine, the caller's
			// basePosition is returned unchanged.
			var dl = new Line2D(Line.Origin + Point, Line.Vector);
			var v = dl.Intersect(dimensionLine);
			return v.HasValue ? v.GetValueOrDefault() : basePosition;
		}

		/// <summary>
		/// ディメンション線を１つの交点として持つ
		/// 指定した楕円弧と指定した位置（画面座標）への
		/// ベクトルを与えます。
		/// </summary>
		/// <param name="dimensionArc">基準とする楕円弧。</param>
		/// <param name="basePosition">ベクトルの終点となる画面座標。</param>
		/// <returns>引数で指定したベクトル。</returns>
		private Vector2 QueryVector(EllipticalArc2D dimensionArc, Vector2 basePosition)
		{
			var dl = new Line2D(Line.Origin + Point, Line.Vector);
			var v = dl.Intersect(dimensionArc);
			// The intersection point is used only when the arc is met exactly once; no
			// intersection or two intersections fall back to basePosition.
			return ((v != null) && (v.Length == 1)) ? v[0] : basePosition;
		}

		/// <summary>
		/// 接続元までの軌跡を保ったまま、指定したベクトルに設定します。
		/// </summary>
		/// <param name="vector">Pointをベクトルの始点とする定ベクトル。</param>
		/// <param name="basePosition">ベクトルの終点となる画面座標。</param>
		private void ConnectTerminalVector(Vector2 vector, Vector2 basePosition)
		{
			var v = basePosition;
			// These two steps turn the relative form into absolute coordinates: Origin becomes a
			// point, and Vector becomes the absolute end point. The end of the method undoes them
			// in reverse order.
			Line.Origin += Point;
			Line.Vector += Line.Origin;
			// l keeps the absolute line before the move, and v0 keeps the old base position, for
			// the side tests below.
			var l = Line;
			var v0 = v;
			Line.Vector += vector;
			v += vector;
			var p = Point;
			var v0_0 = v0 - p;
			var v_0 = v - p;
			// c is true when the old and new base positions lie on opposite sides of Point,
			// measured along the line from Point to each of them.
			bool c = Vector2.DotProduct(v0_0, v_0) < 0d;
			bool c0 = c;
			var l_0 = l.Origin;
			var v0_1 = v0 - l_0;
			var v_1 = v - l_0;
			// c0 combines, by exclusive or, the same opposite-side test taken about Point, the old
			// origin and the origin mirrored through Point.
			c0 ^= Vector2.DotProduct(v0_1, v_1) < 0d;
			var l_1 = Point - (l.Origin - Point);
			var v0_2 = v0 - l_1;
			var v_2 = v - l_1;
			c0 ^= Vector2.DotProduct(v0_2, v_2) < 0d;
			if (c)
			{
				// When the base crossed Point, the origin is mirrored through Point.
				Line.Origin = Point - (l.Origin - Point);
			}
			if (c0)
			{
				// When c0 is set, the end point takes the old end's offset from the old base,
				// reversed, and applies it to the new base.
				Line.Vector = v - (l.Vector - v0);
			}
			// Convert back to relative form in reverse order: the end becomes a vector from the
			// origin again, and the origin becomes an offset from Point again.
			Line.Vector -= Line.Origin;
			Line.Origin -= Point;
		}

		/// <summary>
		/// 接続元からの向きを保ったまま、線の起点を指定したベクトルだけ移動します。
		/// </summary>
		/// <param name="vector">接続元である定ベクトル。</param>
		/// <param name="basePosition">ベクトルの終点となる画面座標。</param>
		private void ConnectVector(Vector2 vector, Vector2 basePosition)
		{
			var v = basePosition;
			Line.Origin += Point;
			Line.Vector += Line.Origin;
			var l = Line;
			// Only the origin moves by vector; the absolute end point stays fixed unless the flip
			// below applies.
			Line.Origin += vector;
			var v0 = l.Origin - v;
			var v1 = Line.Origin - v;
			// If the old and new origins lie on opposite sides of basePosition, the end point is
			// mirrored through basePosition. For example, with base (0,0), old origin (1,0) and
			// vector (-2,0), the new origin is (-1,0); the dot product of (1,0) and (-1,0) is -1,
			// so an end at (3,0) becomes (-3,0).
			if (Vector2.DotProduct(v0, v1) < 0d)
			{
				Line.Vector = v - (Line.Vector - v);
			}
			Line.Vector -= Line.Origin;
			Line.Origin -= Point;
		}

		/// <summary>
		/// ディメンションの終端を
		/// 文字位置への定ベクトルに対し
		/// ディメンション線との交点への定ベクトルとして
		/// 追跡をします。
		/// </summary>
		/// <param name="vector">接続元である定ベクトル。</param>
		/// <param name="dimensionLine">基準とする線。</param>
		public void TrackTerminal(Vector2 vector, Line2D dimensionLine, Vector2 basePosition)
		{
			// The base position is replaced by the intersection with dimensionLine when one
			// exists, then both ends are adjusted around it.
			basePosition = QueryVector(dimensionLine, basePosition);
			ConnectTerminalVector(vector, basePosition);
		}

		/// <summary>
		/// ディメンションの終端を
		/// 文字位置への定ベクトルに対し
		/// ディメンション線との交点への定ベクトルとして
		/// 追跡をします。
		/// </summary>
		/// <param name="vector">接続元である定ベクトル。</param>
		/// <param name="dimensionArc">基準とする楕円弧。</param>
		public void TrackTerminal(Vector2 vector, EllipticalArc2D dimensionArc, Vector2 basePosition)
		{
			// The same as the line overload, except the arc must be met exactly once for the
			// intersection to be used.
			basePosition = QueryVector(dimensionArc, basePosition);
			ConnectTerminalVector(vector, basePosition);
		}

		/// <summary>
		/// 求められる項目線の終端を
		/// 指定されたベクトルの終端へ追跡をします。
		/// </summary>
		/// <param name="vector">接続元である定ベクトル。</param>
		/// <param name="dimensionLine">基準とする線。</param>
		public void TrackLineEnd(Vector2 vector, Line2D dimensionLine, Vector2 basePosition)
		{
			// Only the origin is moved here; the end is mirrored about the intersection point if
			// the origin crosses it.
			basePosition = QueryVector(dimensionLine, basePosition);
			ConnectVector(vector, basePosition);
		}

		/// <summary>
		/// 求められる項目線の終端を
		/// 指定されたベクトルの終端へ追跡をします。
		/// </summary>
		/// <param name="vector">接続元である定ベクトル。</param>
		/// <param name="dimensionArc">基準とする楕円弧。</param>
		public void TrackLineEnd(Vector2 vector, EllipticalArc2D dimensionArc, Vector2 basePosition)
		{
			basePosition = QueryVector(dimensionArc, basePosition);
			ConnectVector(vector, basePosition);
		}

		#region Direct3D Module

		/// <summary>
		/// 指定された文脈と状態に次の描画情報を登録します。
		/// </summary>
		/// <param name="context">Direct3D文脈。</param>
		/// <param name="states">次の追加描画情報を生成する際に
		/// 使用する状態。</param>
		/// <param name="penColor">描画に使用する筆色。</param>
		/// <param name="matrix">描画に利用する行列 。</param>
		public void Draw(ElementDrawContextDirect3D112D context, ElementStates states, uint penColor, Matrix2D? matrix)
		{
			// A null pen means nothing is registered for this line in the given states.
			var pen = context.CreatePen(states, PenThickness, PenDashStyle, penColor);
			if (pen == null)
			{
				return;
			}
			
			// The fragment receives absolute coordinates: a copy of the line is shifted by Point,
			// and the optional matrix is passed on for the device to apply.
			var line = Line;
			line.Origin += Point;
			var fragment = new LineElementDrawFragmentDirect3D112D(pen, matrix, line);
			context.AddFragment(fragment);
		}

	#endregion // Direct3D Module

	#region GDI+ Module

		/// <summary>
		/// 指定された文脈と状態に次の描画情報を登録します。
		/// </summary>
		/// <param name="context">GDI+文脈。</param>
		/// <param name="states">次の追加描画情報を生成する際に
		/// 使用する状態。</param>
		/// <param name="penColor">描画に使用する筆色。</param>
		/// <param name="matrix">描画に利用する行列 。</param>
		public void Draw(ElementDrawContextGdi2D context, ElementStates states, uint penColor, Matrix2D? matrix)
		{
			// As with the other devices, a null pen skips drawing and the line is shifted by Point
			// before it is added.
			var pen = context.CreatePen(states, PenThickness, PenDashStyle, penColor);
			if (pen == null)
			{
				return;
			}
			
			var line = Line;
			line.Origin += Point;
			var fragment = new LineElementDrawFragmentGdi2D(pen, matrix, line);
			context.AddFragment(fragment);
		}

	#endregion // GDI+ Module

	#region WPF Module

		/// <summary>
		/// 指定された文脈と状態に次の描画情報を登録します。
		/// </summary>
		/// <param name="context">WPF文脈。</param>
		/// <param name="states">次の追加描画情報を生成する際に
		/// 使用する状態。</param>
		/// <param name="penColor">描画に使用する筆色。</param>
		/// <param name="matrix">描画に利用する行列 。</param>
		public void Draw(ElementDrawContextWpf2D context, ElementStates states, uint penColor, Matrix2D? matrix)
		{
			// A null pen skips drawing; otherwise the absolute line copy becomes one WPF line
			// fragment.
			var pen = context.CreatePen(states, PenThickness, PenDashStyle, penColor);
			if (pen == null)
			{
				return;
			}
			
			var line = Line;
			line.Origin += Point;
			var fragment = new LineElementDrawFragmentWpf2D(pen, matrix, line);
			context.AddFragment(fragment);
		}

		/// <summary>
		/// 指定された文脈と状態に基準寸法線描画情報を登録します。
		/// </summary>
		/// <param name="context">Direct2D文脈。</param>
		/// <param name="states">次の追加描画情報を生成する際に
		/// 使用する状態。</param>
		/// <param name="penColor">描画に使用する筆色。</param>
		/// <param name="matrix">描画に利用する行列 。</param>
		public void Draw(ElementDrawContextDirect2D1 context, ElementStates states, uint penColor, Matrix2D? matrix)
		{
			// A null pen skips drawing; otherwise the absolute line copy becomes one Direct2D line
			// fragment.
			var pen = context.CreatePen(states, PenThickness, PenDashStyle, penColor);
			if (pen == null)
			{
				return;
			}
			
			var line = Line;
			line.Origin += Point;
			var fragment = new LineElementDrawFragmentDirect2D1(pen, matrix, line);
			context.AddFragment(fragment);
		}

	#endregion // WPF Module
  }
}
