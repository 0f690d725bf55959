using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Framework;
using System.Windows.Media;

namespace CyteNo.TrendX.Math.Geometry2D
{
    /// <summary>
    /// 2次元環境で多角形を表すクラスです。
    /// </summary>
    public struct Polygon2D : IFormattable
    {
        /// <summary>
        /// 多角形を構成する頂点のリストを設定/取得します。
        /// </summary>
        /// <remarks>
        /// 設定されているリストの先頭の頂点と末尾の頂点は自動的に線で結ばれます。
        /// また、このプロパティが null の場合とリストの要素数が存在しない場合は <see cref="IsEmpty"/>が true になるので注意が必要です。
        /// </remarks>
        public Vector2[] Points;

        /// <summary>
        /// The closing edge from the last vertex back to the first is included, so n vertices give
        /// n edges. Fewer than two vertices give no edges.
        /// </summary>
        public int EdgesCount
        {
            get
            {
                if (Points == null)
                    return 0;
                if (Points.Length < 2)
                    return 0;
                return Points.Length;
            }
        }

        /// <summary>
        /// Only an index equal to the length is wrapped to 0. Larger indices are not valid here.
        /// </summary>
        static Vector2 PointAt(Vector2[] pts, int i)
        {
            return pts[i >= pts.Length ? 0 : i];
        }

        static Line2D Edge(Vector2[] pts, int i)
        {
            var p0 = pts[i];
            var p1 = pts[(i + 1 >= pts.Length) ? 0 : i + 1];
            return Line2D.FromStartEnd(p0, p1);
        }

        public IEnumerable<Line2D> Edges
        {
            get
            {
                if (IsEmpty)
                    return Enumerable.Empty<Line2D>();
                // A lambda in a struct cannot capture this, so the array is copied into a local
                // first. The sequence is lazy and reads that array when enumerated. A later change
                // to the Points field does not reach it, but a change to the array's elements
                // does.
                var pts = Points;
                return Enumerable.Range(0, EdgesCount).Select(i => Polygon2D.Edge(pts, i));
            }
        }

        /// <summary>
        /// 指定した矩形内に完全に含まれているかどうかを取得します。
        /// </summary>
        /// <param name="rect">この多角形が内側に含まれているかどうかのテスト対象となる矩形。</param>
        /// <returns>この多角形の全ての点が、<paramref name="rect"/>に含まれている場合は true、それ以外の場合は false。</returns>
        /// <remarks>
        /// 矩形の境界上に点が被っていたとしても、含まれているとみなされます。
        /// また、この多角形が空のとき、もしくは指定した矩形が空のときは、<see cref="IsContainedBy"/> および <see cref="Contains"/> の結果が false になります。
        /// </remarks>
        public bool IsContainedBy(Rect2D rect)
        {
            if (IsEmpty || rect.IsEmpty)
                return false;

            var bounds = this.Bounds;
            return bounds.IsContainedBy(rect);
        }

        /// <summary>
        /// 指定した回転矩形内に完全に含まれているかどうかを取得します。
        /// </summary>
        /// <param name="rotatedRect">この多角形が内側に含まれているかどうかのテスト対象となる回転矩形。</param>
        /// <returns>この多角形の全ての点が、<paramref name="rotatedRect"/>に含まれている場合は true、それ以外の場合は false。</returns>
        /// <remarks>
        /// 矩形の境界上に点が被っていたとしても、含まれているとみなされます。
        /// また、この多角形が空のとき、もしくは指定した矩形が空のときは、<see cref="IsContainedBy"/> および <see cref="Contains"/> の結果が false になります。
        /// </remarks>
        public bool IsContainedBy(RotatedRect2D rotatedRect)
        {
            if (IsEmpty || rotatedRect.IsEmpty)
                return false;

            // The polygon is rotated by the opposite angle about the rectangle's origin. This
            // moves it into the rectangle's unrotated frame, where an axis-aligned bounds test is
            // enough.
            if (rotatedRect.Angle != 0.0)
            {
                var matrix = Matrix2D.RotationAt(-rotatedRect.Angle, rotatedRect.Origin);
                var bounds = this.GetTransformedBounds(matrix);
                return bounds.IsContainedBy(rotatedRect.GetRect());
            }
            else
            {
                // With no rotation the rectangle is axis-aligned, so the plain rectangle test is
                // used without transforming.
                return IsContainedBy(rotatedRect.GetRect());
            }
        }

        /// <summary>
        /// 指定した座標が、多角形内に含まれているかどうかを取得します。
        /// </summary>
        /// <param name="point">多角形内に含まれているかどうかのテスト対象となる座標。</param>
        /// <returns>指定したベクトルが多角形内に含まれている場合は true、それ以外の場合は false。</returns>
        /// <remarks>
        /// 多角形の境界上に点がかぶっている場合は、含まれているとみなされます。
        /// この多角形が空の場合は、本メソッドの結果は常に false となります。
        /// </remarks>
        public bool Contains(Vector2 point)
        {
            var pts = Points;
            if (pts == null)
                return false;
            if (pts.Length < 2)
                return false;

            // First pass: count vertices on each side of the point. A vertex level with the point
            // counts on both sides, so a point on the bounds is not rejected here. The loop stops
            // early once both sides are non-zero, because only that matters.
            int left = 0, right = 0, below = 0, above = 0;
            for (var i = 0; i < pts.Length; i++)
            {
                if (pts[i].X < point.X)
                {
                    left++;
                }
                else if (pts[i].X > point.X)
                {
                    right++;
                }
                else
                {
                    left++;
                    right++;
                }
                if (left != 0 && right != 0)
                    break;
            }
            for (var i = 0; i < pts.Length; i++)
            {
                if (pts[i].Y < point.Y)
                {
                    below++;
                }
                else if (pts[i].Y > point.Y)
                {
                    above++;
                }
                else
                {
                    below++;
                    above++;
                }
            }
            // If no vertex lies on one side, the point is outside the bounds and cannot be
            // contained.
            if (left == 0 || right == 0 || below == 0 || above == 0)
                return false;

            // The ray is cast toward the side with fewer vertices (downward when fewer lie below),
            // which tends to leave fewer edges to test. Either direction gives the same parity.
            bool downward = below < above;
            int crossings = 0;
            for (var i = 0; i < pts.Length; i++)
            {
                var p = PointAt(pts, i);
                var q = PointAt(pts, i + 1);
                // Each edge joins a vertex to the next one, and the last vertex joins back to the
                // first through PointAt's wrap-around.
                if (p.X == q.X)
                {
                    // A point on a vertical edge is inside if its Y lies between the edge's end Y
                    // values, in either order.
                    if (p.X == point.X)
                    {
                        if (p.Y <= point.Y && q.Y >= point.Y)
                            return true;
                        if (p.Y >= point.Y && q.Y <= point.Y)
                            return true;
                    }
                }
                else
                {
                    // A point that coincides with a vertex of a non-vertical edge is on the
                    // boundary.
                    if (p.X == point.X && p.Y == point.Y)
                        return true;
                    if (q.X == point.X && q.Y == point.Y)
                        return true;
                }

                // The edge is ordered by X and then taken as the half-open range p.X <= point.X <
                // q.X. This way a vertex shared by two edges that meets the ray is counted once,
                // not twice. Vertical edges never pass this test, so they are only handled by the
                // boundary check above.
                if (p.X > q.X)
                {
                    var tmp = p;
                    p = q;
                    q = tmp;
                }
                if (q.X <= point.X || p.X > point.X)
                    continue;

                // Edges lying wholly on the far side of the ray cannot cross it.
                if (downward)
                {
                    if (p.Y > point.Y && q.Y > point.Y)
                        continue;
                }
                else
                {
                    if (p.Y < point.Y && q.Y < point.Y)
                        continue;
                }

                // This linearly interpolates the edge's Y at point.X. For example, p=(0,0),
                // q=(4,2) and point.X=1 give y=0.5. Exact equality means the point lies on the
                // edge and counts as inside.
                var y = p.Y + (point.X - p.X) * (q.Y - p.Y) / (q.X - p.X);
                if (y == point.Y)
                    return true;
                if (downward ? y < point.Y : y > point.Y)
                    crossings++;
            }
            // An odd number of crossings means the point is inside the polygon.
            return crossings % 2 != 0;
        }

        /// <summary>
        /// The polygon is convex when all non-zero turn directions share one sign. Collinear
        /// vertices give a zero cross product and are ignored. For the square
        /// (0,0),(1,0),(1,1),(0,1), vertex 0 gives va=(0,1), vb=(1,0), cross -1, and every vertex
        /// gives -1.
        /// </summary>
        internal static bool IsConvex(Vector2[] points)
        {
            int sign = 0;
            int n = points.Length;
            for (int i = 0; i < points.Length; i++)
            {
                Vector2 a = points[i];
                // Adding n before taking the modulo keeps the previous index non-negative at i=0.
                Vector2 va = points[(i + n - 1) % n] - a;
                Vector2 vb = points[(i + 1) % n] - a;
                double cross = Vector2.CrossProduct(va, vb).Z;
                if (cross < 0)
                {
                    if (sign == +1)
                        return false;
                    sign = -1;
                }
                else if (cross > 0)
                {
                    if (sign == -1)
                        return false;
                    sign = +1;
                }
            }
            return true;
        }

        /// <summary>
        /// この多角形が凸であるかどうかをテストし、その結果を取得します。
        /// </summary>
        /// <returns>この多角形が凸であれば true, それ以外は false。</returns>
        public bool IsConvex()
        {
            var pts = Points;
            // Three or fewer vertices are always reported as convex without calling the sign test.
            return pts == null || pts.Length <= 3 ? true : IsConvex(pts);
        }

        /// <summary>
        /// 指定した多角形のコピーのインスタンスを初期化します。
        /// </summary>
        /// <param name="points">この多角形を構成する頂点のリスト。</param>
        public Polygon2D(params Vector2[] points)
        {
            Points = points;
        }

        /// <summary>
        /// 指定した多角形のコピーのインスタンスを初期化します。
        /// </summary>
        /// <param name="points">XY座標の連続した値。例えば、(x0, y0, x1, y1, ...)のような値が必要です。</param>
        /// <remarks>
        /// 座標点は x, y, x, y...の順番で配置されているとみなされます。
        /// </remarks>
        public Polygon2D(params double[] points)
        {
            // The numbers are read in pairs as X then Y for each vertex.
            this.Points = Polyline2D.PointsFromDoubles(points);
        }

        /// <summary>
        /// この多角形が空かどうかを取得します。
        /// </summary>
        /// <returns>
        /// <see cref="Points"/> が null または要素数 0 の場合に true、その他の場合は false。
        /// </returns>
        public bool IsEmpty
        {
            get { return this.Points == null || Points.Length == 0; }
        }

        /// <summary>
        /// 多角形を包括する最小の矩形を取得します。
        /// </summary>
        /// <returns>
        /// このインスタンスが保持している全ての座標を含む最小の矩形を返します。
        /// このインスタンスが空の場合は、<see cref="Rect2D.Empty"/>を返します。
        /// </returns>
        public Rect2D Bounds
        {
            get
            {
                if (IsEmpty)
                    return Rect2D.Empty;
                return Points.Aggregate(Rect2D.Empty, (bounds, point) => Rect2D.Unite(bounds, point));
            }
        }

        /// <summary>
        /// このインスタンスを包括する最小の矩形を取得します。
        /// </summary>
        /// <returns>多角形を含む最小の矩形。</returns>
        /// <remarks>
        /// このメソッドは、回転を含めた最小矩形を検出しません。
        /// </remarks>
        public Rect2D RoughBounds
        {
            get { return this.Bounds; }
        }

        /// <summary>
        /// 多角形のコピーを生成します。
        /// </summary>
        /// <returns>
        /// 元の多角形と等しい値を保持した多角形を返します。
        /// このインスタンスが空の場合は、<see cref="Points"/> が null, もしくは要素数が存在しない状態の多角形を返します。
        /// </returns>
        public Polygon2D Clone()
        {
            // An empty polygon clones to one with null Points, even when the source held a
            // zero-length array.
            if (IsEmpty)
                return new Polygon2D();
            return new Polygon2D(Points.Clone() as Vector2[]);
        }

        public System.Windows.Media.Geometry GetWindowsGeometry()
        {
            return Polyline2D.GetWindowsGeometry(Points, true);
        }

        /// <summary>
        /// すべての座標を変形させたあとにおける矩形を取得します。
        /// </summary>
        /// <param name="matrix">変形行列。</param>
        /// <returns>
        /// 多角形の全ての座標を行列で変形させた後における、多角形を包括する最小矩形を取得します。
        /// この多角形が空の場合は、<see cref="Rect2D.Empty"/>を返します。
        /// </returns>
        /// <remarks>
        /// 変形行列が <see cref="Matrix2D.IsIdentity"/> の場合は、<see cref="Bounds"/>が返されます。
        /// </remarks>
        public Rect2D GetTransformedBounds(Matrix2D matrix)
        {
            // The identity check comes before the empty check. Bounds already returns Rect2D.Empty
            // for an empty polygon, so the order does not change the result.
            if (matrix.IsIdentity)
                return Bounds;
            if (IsEmpty)
                return Rect2D.Empty;
            return Points.Aggregate(Rect2D.Empty, (rect, point) =>
            {
                point.TransformPoint(matrix);
                return Rect2D.Unite(rect, point);
            });
        }

        /// <summary>
        /// すべての座標を変形させたあとのおける矩形を計算します。
        /// </summary>
        /// <param name="matrix">変形行列。</param>
        /// <returns>
        /// 多角形の全ての座標を行列で変形させた後における、多角形を包括する最小矩形を概算します。多角形が空の場合は、<see cref="Rect2D.Empty"/>を返します。
        /// 変形行列が単位行列の場合は、<see cref="RoughBounds"/>が返されます。
        /// </returns>
        /// <remarks>
        /// このメソッドは、 <see cref="GetTransformedRoughBounds"/> と比較した場合に、常に面積の小さい矩形、もしくは当該矩形と等しい大きさの矩形を返します。
        /// ですが、このメソッドは、回転を含めた最小矩形を検出しません。
        /// </remarks>
        public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
        {
            if (IsEmpty)
                return Rect2D.Empty;
            return this.RoughBounds.GetTransformedRoughBounds(matrix);
        }

        /// <summary>
        /// 多角形を変形させます。
        /// </summary>
        /// <param name="matrix">変形のための行列。</param>
        /// <remarks>
        /// 変形される多角形は、すべての座標を変形した後のものになります。
        /// </remarks>
        public void Transform(Matrix2D matrix)
        {
            // The elements are transformed in place in the array. Copies of this struct hold the
            // same array, so they see the change too.
            if (matrix.IsIdentity)
                return;
            if (IsEmpty)
                return;
            for (var i = 0; i < this.Points.Length; i++)
                Points[i].TransformPoint(matrix);
        }

        /// <summary>
        /// 指定した行列で変形させた後の多角形を取得します。
        /// </summary>
        /// <param name="polygon">変形元になる多角形。</param>
        /// <param name="matrix">変形のための行列。</param>
        /// <returns>
        /// 変形された後の多角形。
        /// </returns>
        /// <remarks>
        /// <see cref="Transform"/>とは異なり、正しくは <paramref name="polygon"/> の複製を生成し、それを指定した行列で変形させた後の多角形を返します。
        /// </remarks>
        public static Polygon2D Transform(Polygon2D polygon, Matrix2D matrix)
        {
            // This works on a clone with its own array, so the polygon passed in is left
            // unchanged.
            var copy = polygon.Clone();
            copy.Transform(matrix);
            return copy;
        }

        /// <summary>
        /// 指定した書式で、この多角形の文字列形式表現を取得します。
        /// </summary>
        /// <param name="format">数値形式のための書式文字列。</param>
        /// <returns>
        /// この多角形の文字列表現。<see cref="IsEmpty"/>が true の場合は、<see cref="String.Empty"/>を返します。
        /// </returns>
        /// <remarks>
        /// <paramref name="format"/> が null の場合は、<see cref="CultureInfo.CurrentCulture"/> が使われます。
        /// </remarks>
        /// <seealso cref="ToString(string, IFormatProvider)"/>
        public string ToString(string format)
        {
            return ToString(format, null);
        }

        /// <summary>
        /// 指定した文字列を解析して、多角形に変換します。
        /// </summary>
        /// <param name="source">解析対象となる文字列。</param>
        /// <param name="provider">数値の解析方法を定義するフォーマット規約。</param>
        /// <param name="value">
        /// 解析の結果、生成された多角形。
        /// </param>
        /// <returns>
        /// 指定した文字列が正しいフォーマットなら true、正しくない場合は false。
        /// <paramref name="source"/> が null の場合、または要素数が 0 の場合は、<paramref name="value"/>は空の多角形となります。
        /// </returns>
        /// <seealso cref="Parse(string, IFormatProvider)"/>
        /// <seealso cref="ToString(string, IFormatProvider)"/>
        public static bool TryParse(string source, IFormatProvider provider, out Polygon2D value)
        {
            double[] nums;
            // On failure value is still assigned, because out parameters must be set before
            // returning. An odd count of numbers also fails, since they are read as x,y pairs.
            if (!DoubleCollectionType.TryParse(source, provider, out nums) || nums.Length % 2 != 0)
            {
                value = new Polygon2D();
                return false;
            }

            value = new Polygon2D(nums);
            return true;
        }

        /// <summary>
        /// 指定した文字列を解析して、多角形に変換します。
        /// </summary>
        /// <param name="source">解析対象となる文字列。</param>
        /// <param name="value">
        /// 解析の結果、生成された多角形。
        /// </param>
        /// <returns>
        /// 指定した文字列が正しいフォーマットなら true、正しくない場合は false。
        /// <paramref name="source"/> が null の場合、または要素数が 0 の場合は、<paramref name="value"/>は空の多角形となります。
        /// </returns>
        /// <remarks>
        /// <paramref name="source"/>のフォーマットは、
        /// [数値] [空白] [数値] [空白] ... [空白] [数値]
        /// という形式で表現されている必要があります。
        /// </remarks>
        /// <seealso cref="Parse(string)"/>
        /// <seealso cref="ToString()"/>
        public static bool TryParse(string source, out Polygon2D value)
        {
            return TryParse(source, null, out value);
        }

        /// <summary>
        /// 指定した文字列を解析して、多角形に変換します。
        /// </summary>
        /// <param name="source">解析対象となる文字列。</param>
        /// <param name="provider">数値の解析方法を定義するフォーマット規約。</param>
        /// <returns>
        /// 解析の結果、生成された多角形。
        /// <paramref name="source"/> が null の場合、または要素数が 0 の場合は、<paramref name="value"/>は空の多角形となります。
        /// </returns>
        /// <exception cref="FormatException">
        /// <paramref name="source"/>の記述が正しくない場合。
        /// </exception>
        /// <seealso cref="TryParse(string, IFormatProvider, out Polygon2D)"/>
        /// <seealso cref="ToString(string, IFormatProvider)"/>
        public static Polygon2D Parse(string source, IFormatProvider provider)
        {
            Polygon2D value;
            if (!TryParse(source, provider, out value))
                throw new FormatException();
            return value;
        }

        /// <summary>
        /// 指定した文字列を解析して、多角形に変換します。
        /// </summary>
        /// <param name="source">解析対象となる文字列。</param>
        /// <returns>
        /// 解析の結果、生成された多角形。
        /// <paramref name="source"/> が null の場合、または要素数が 0 の場合は、<paramref name="value"/>は空の多角形となります。
        /// </returns>
        /// <remarks>
        /// <paramref name="source"/>のフォーマットは、
        /// [数値] [空白] [数値] [空白] ... [空白] [数値]
        /// という形式で表現されている必要があります。
        /// </remarks>
        /// <exception cref="FormatException">
        /// <paramref name="source"/>の記述が正しくない場合。
        /// </exception>
        /// <seealso cref="TryParse(string, out Polygon2D)"/>
        /// <seealso cref="ToString()"/>
        public static Polygon2D Parse(string source)
        {
            return Parse(source, null);
        }

        /// <summary>
        /// この多角形の文字列形式表現を取得します。
        /// </summary>
        /// <returns>
        /// 各値間が半角スペースで区切られた、文字列としての多角形の表現。<see cref="IsEmpty"/>が true の場合は、<see cref="String.Empty"/>を返します。
        /// </returns>
        /// <remarks>
        /// 全ての値は <see cref="CultureInfo.CurrentCulture"/> の規約に従って書式化されます。
        /// </remarks>
        /// <seealso cref="ToString(string, IFormatProvider)"/>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// 指定した書式と文化圏の表示形式を使用して、この多角形の文字列形式表現を取得します。
        /// </summary>
        /// <param name="format">数値形式のための書式文字列。</param>
        /// <param name="provider">唯一の形式または複数の形式のためのフォーマット情報。</param>
        /// <returns>
        /// 指定した説明と文化圏の表示形式を使用する、この多角形の文字列形式表現。
        /// </returns>
        /// <remarks>
        /// <para>
        /// フォーマットの指定方法は、<see cref="String.Format(string, Object)"/>の実装に依存します。
        /// </para>
        /// <para>
        /// <paramref name="format"/> が null の場合は、<see cref="CultureInfo.CurrentCulture"/> が使われます。
        /// </para>
        /// <para>
        /// <paramref name="provider"/> が null の場合は、プロパティにそのまま <paramref name="format"/> の値が使われます。
        /// </para>
        /// </remarks>
        /// <seealso cref="String.Format(string, Object)"/>
        public string ToString(string format, IFormatProvider provider)
        {
            if (IsEmpty)
                return String.Empty;
            StringBuilder sb = new StringBuilder();
            // Vertices are separated by a single space, and each one is formatted by Vector2 with
            // the same format and provider.
            for (int i = 0; i < Points.Length; i++)
            {
                if (i != 0)
                    sb.Append(' ');
                sb.Append(Points[i].ToString(format, provider));
            }
            return sb.ToString();
        }

        /// <summary>
        /// この多角形の面積を取得します。
        /// </summary>
        /// <returns>
        /// この多角形を構成する座標の値から、多角形の面積を計算して返します。
        /// この多角形が空の場合は、本メソッドは常に 0.0 を返します。
        /// </returns>
        public double Area
        {
            get
            {
                if (Points == null)
                    return 0.0;
                if (Points.Length < 3)
                    return 0.0;
                var pts = Points;
                double result = 0.0;
                // This is the shoelace sum. For the unit square (0,0),(1,0),(1,1),(0,1) the terms
                // are 0,1,1,0, so the sum is 2 and the area is 1.
                for (var i = 0; i < pts.Length; i++)
                {
                    var p = PointAt(pts, i);
                    var q = PointAt(pts, i + 1);
                    var factor = p.X * q.Y - q.X * p.Y;
                    result += factor;
                }
                result /= 2.0;
                // The signed sum depends on vertex order, so the absolute value gives the same
                // area for either winding.
                result = System.Math.Abs(result);
                return result;
            }
        }

        /// <summary>
        /// この多角形の重心を取得します。
        /// </summary>
        /// <returns>
        /// この多角形を構成する座標から計算した重心を返します。
        /// この多角形が空の場合は、<see cref="Vector2.Zero"/> を返します。
        /// </returns>
        public Vector2 Center
        {
            get
            {
                if (Points == null)
                    return Vector2.Zero;
                switch (Points.Length)
                {
                    case 0:
                        return Vector2.Zero;
                    case 1:
                        return Points[0];
                    case 2:
                        return (Points[0] + Points[1]) * 0.5;
                    // Polygon centroid: Σ(p+q)·cross divided by 6·A, where A = s/2 is the signed
                    // area. The unit square gives s=2 and Σ=(3,3), so the centroid is (3,3)/6 =
                    // (0.5,0.5). Because s keeps its sign, either winding gives the same point.
                    default:
                        Vector2 result = Vector2.Zero;
                        double s = 0;
                        var pts = Points;
                        for (var i = 0; i < pts.Length; i++)
                        {
                            var p = PointAt(pts, i);
                            var q = PointAt(pts, i + 1);
                            var factor = p.X * q.Y - q.X * p.Y;
                            result += (p + q) * factor;
                            s += factor;
                        }

                        if (!RealType.IsTiny(s))
                            result = result / (s / 2 * 6);
                        return result;
                }
            }
        }
    }
}
