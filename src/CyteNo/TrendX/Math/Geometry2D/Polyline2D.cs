using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
 
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
 
namespace CyteNo.TrendX.Math.Geometry2D
{
    /// <summary>
    /// 二次元多角線を表します。
    /// </summary>
    public struct Polyline2D : IFormattable
    {
        #region フィールド
 
        /// <summary>
        /// この多角線の座標列を表す配列を取得します。
        /// </summary>
        public Vector2[] Points;
 
        #endregion
 
        #region プロパティ
 
        /// <summary>
        /// この多角線の辺の数を取得します。
        /// </summary>
        public int EdgesCount
        {
            // Each edge joins two neighbours, so 4 points give 3 edges. A single point is not
            // empty yet gives 0 edges.
            get
            {
                //もし（空）ならば
                if (this.IsEmpty)
                {
                    //辺の数は 0
                    return 0;
                }
                else
                {
                    //辺の数を返す
                    return this.Points.Length - 1;
                }
            }
        }
 
        /// <summary>
        /// Edge i runs from point i to point i+1, so index must be below Length - 1.
        /// </summary>
        private static Line2D EdgeAux(Vector2[] Points, int index)
        {
            //線分を返す
            return Line2D.FromStartEnd(Points[index], Points[index + 1]);
        }
 
        /// <summary>
        /// この多角線の辺を順に取得します。
        /// </summary>
        public IEnumerable<Line2D> Edges
        {
            get
            {
                // A lambda inside a struct member cannot capture this, so the array is copied into
                // a local first. The sequence is lazy, so element changes made before enumeration
                // still show.
                var Points = this.Points;
 
                //もし（空）ならば
                if (this.IsEmpty)
                {
                    //辺を順に返す（だがなし）
                    return Enumerable.Empty<Line2D>();
                }
 
                //辺を順に返す
                return Enumerable.Range(0, this.EdgesCount).Select(index => EdgeAux(Points, index));
            }
        }
        #endregion
 
        #region コンストラクタ
 
        /// <summary>
        /// 指定された座標列を元に 
        /// <see cref="Polyline2D"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="points">多角線の座標を表す <see cref="Vector2"/> の配列です。</param>
        public Polyline2D(params Vector2[] points) : this()
        {
            // The array reference is stored as given, not copied. Every copy of this struct and
            // the caller share the same points, so Transform on one copy changes what the others
            // see. Clone makes a separate array.
            this.Points = points;
        }
 
        /// <summary>
        /// Numbers are read as x,y pairs, so { 1, 2, 3, 4 } gives (1,2) and (3,4). Null gives null,
        /// which the constructor keeps as an empty polyline. An empty array gives a zero-length
        /// array, also empty. An odd count throws.
        /// </summary>
        internal static Vector2[] PointsFromDoubles(params double[] points)
        {
            //もし（未設定）ならば
            if (points == null)
            {
                //無効
                return null;
            }
 
            //もし（値の数が奇数）ならば
            if (points.Length % 2 != 0)
            {
                //例外：奇数の非対応
                throw new ArgumentException();
            }
 
            //実体を作成
            var Points = new Vector2[points.Length / 2];
 
            //全ての要素に対して
            for (var i = 0; i < Points.Length; i++)
            {
                //i 番目の要素を
                Points[i] =
                    //(points[2i],points[2i+1])
                    new Vector2(points[2 * i], points[2 * i + 1]);
            }
 
            //成功
            return Points;
        }
 
        /// <summary>
        /// 指定された座標列を元に 
        /// <see cref="Polyline2D"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="points">多角線の座標を表す値です。奇数の場合は <see cref="ArgumentException"/> がスローされます。</param>
        public Polyline2D(params double[] points) : this(PointsFromDoubles(points)) { }
 
        #endregion
 
        #region プロパティ (2)
 
        /// <summary>
        /// この線は空かどうか？
        /// </summary>
        public bool IsEmpty
        {
            // Both the default struct with null Points and a zero-length array count as empty.
            get
            {
                //もし（座標列がない）ならば
                if (this.Points == null)
                {
                    //空
                    return true;
                }
                else
                {
                    //座標の数が 0 ならば空
                    return this.Points.Length == 0;
                }
            }
        }
 
        /// <summary>
        /// この多角線に対する、座標軸と平行な矩形を取得します。
        /// </summary>
        public Rect2D Bounds
        {
            // The early return keeps Aggregate from running on a null array, which would throw
            // ArgumentNullException.
            get
            {
                //もし（空）ならば
                if (this.IsEmpty)
                {
                    //空の矩形を返す
                    return Rect2D.Empty;
                }
 
                //返す
                return
                    //返す
                    this.Points
                    //集約する
                    .Aggregate(
                        //初期値
                        Rect2D.Empty,
                        //(bounds,point)=>bounds|point
                        (bounds, point) => Rect2D.Unite(bounds, point));
            }
        }
 
        /// <summary>
        /// この多角線の、座標軸と平行な大雑把な矩形を取得します。
        /// </summary>
        public Rect2D RoughBounds
        {
            // Here the rough bounds are the exact bounds, so callers of either get the same
            // rectangle.
            get
            {
                //矩形を返す
                return this.Bounds;
            }
        }
 
        /// <summary>
        /// この多角線のコピーを取得します。
        /// </summary>
        public Polyline2D Clone()
        {
            //もし（空ならば）ならば
            if (this.IsEmpty)
            {
                //空
                return new Polyline2D();
            }
 
            //返す
            return new Polyline2D((Vector2[])this.Points.Clone());
        }
 
        #endregion
 
        #region	メソッド
 
        /// <summary>
        /// Point 0 is skipped because it is the figure's start, set by BeginFigure. A caller must
        /// begin a figure first. With one point, an empty segment list is added.
        /// </summary>
        private static void GetWindowsGeometryAux(Vector2[] Points, StreamGeometryContext context)
        {
            //ポリライン追加
            context.PolyLineTo(
                //ポリライン
                Points
                //2点目以降
                .Skip(1)
                //点として
                .Select(point => (Point)point)
                //配列化
                .ToArray(),
                //稜線のみ
                true,
                //ここでは確かめなく良い
                false);
        }
 
        /// <summary>
        /// Points must not be null here, since Skip throws on null. Only segments are added, and
        /// the context must already have a figure begun at the first point.
        /// </summary>
        internal void GetWindowsGeometry(StreamGeometryContext context)
        {
            //ポリライン追加
            GetWindowsGeometryAux(this.Points, context);
        }
 
        /// <summary>
        /// この多角線から <see cref="System.Windows.Media.Geometry"/> クラスのインスタンスを新しく作成します。
        /// </summary>
        /// <param name="points">頂点の配列です。</param>
        /// <param name="closes">形を閉じるならば true 、閉じないならば false です。</param>
        /// <returns>新しく作成された <see cref="System.Windows.Media.Geometry"/> のインスタンスです。</returns>
        public static System.Windows.Media.Geometry GetWindowsGeometry(Vector2[] points, bool closes)
        {
            //もし（未設定ならば）
            if (points == null)
            {
                //空を返す
                return new StreamGeometry();
            }
 
            //もし（数が少ないならば）
            if (points.Length < 2)
            {
                //空を返す
                return new StreamGeometry();
            }
 
            //結果を作成
            var result = new StreamGeometry();
 
            //オープンして
            using (var context = result.Open())
            {
                //最初の点設定
                context.BeginFigure((Point)points[0], closes, closes);
 
                //ポリライン追加
                GetWindowsGeometryAux(points, context);
            }
 
            //返す
            return result;
        }
 
        /// <summary>
        /// この多角線から <see cref="System.Windows.Media.Geometry"/> クラスのインスタンスを新しく作成します。
        /// </summary>
        /// <returns>新しく作成された <see cref="System.Windows.Media.Geometry"/> のインスタンスです。</returns>
        public System.Windows.Media.Geometry GetWindowsGeometry()
        {
            // False both leaves the figure open and leaves it unfilled, because BeginFigure takes
            // the flag for both. Fewer than two points give an empty StreamGeometry.
            return GetWindowsGeometry(this.Points, false);
        }
 
        /// <summary>
        /// この多角線に対する、指定された行列で変換を施したときに座標軸と平行になる矩形を取得します。
        /// </summary>
        /// <param name="matrix">変換を表す行列です。</param>
        /// <returns>この多角線に対する、指定された行列で変換を施したときに座標軸と平行になる矩形です。</returns>
        public Rect2D GetTransformedBounds(Matrix2D matrix)
        {
            //もし（空ならば）ならば
            if (this.IsEmpty)
            {
                //空
                return Rect2D.Empty;
            }
 
            //もし（単位元）ならば
            if (matrix.IsIdentity)
            {
                //計算済み
                return this.Bounds;
            }
 
            //集約する
            return this.Points.Aggregate(
                //空の矩形
                Rect2D.Empty,
                //(bounds,point)=>...
                (bounds, point) =>
                {
                    //点を変換し、
                    point.TransformPoint(matrix);
 
                    //点と矩形の和
                    return Rect2D.Unite(bounds, point);
                });
        }
 
        /// <summary>
        /// この多角線に対する、指定された行列で変換を施したときに座標軸と平行になる、大雑把な矩形を取得します。
        /// </summary>
        /// <param name="matrix">変換を表す行列です。</param>
        /// <returns>この多角線に対する、指定された行列で変換を施したときに座標軸と平行になる、大雑把な矩形です。</returns>
        public Rect2D GetTransformedRoughBounds(Matrix2D matrix)
        {
            //もし（空ならば）ならば
            if (this.IsEmpty)
            {
                //空
                return Rect2D.Empty;
            }
 
            //返す
            return this.RoughBounds.GetTransformedRoughBounds(matrix);
        }
 
        /// <summary>
        /// この多角形が指定された矩形に完全に含まれているか判定します。
        /// </summary>
        /// <param name="rect">矩形です。</param>
        /// <returns>この多角形が指定された矩形に完全に含まれていれば true 、そうでなければ false 。</returns>
        public bool IsContainedBy(Rect2D rect)
        {
            //もし（空ならば）ならば
            if (this.IsEmpty)
            {
                //含まれていない
                return false;
            }
 
            //もし（矩形が空ならば）ならば
            if (rect.IsEmpty)
            {
                //含まれていない
                return false;
            }
 
            //この要素が含まれる大きさの最小の矩形を取得
            var bounds = this.Bounds;
 
            //結果を返す
            return bounds.IsContainedBy(rect);
        }
 
        /// <summary>
        /// この多角形が指定された回転した矩形に完全に含まれているか判定します。
        /// </summary>
        /// <param name="rotatedRect">矩形です。</param>
        /// <returns>この多角形が指定された回転した矩形に完全に含まれていれば true 、そうでなければ false 。</returns>
        public bool IsContainedBy(RotatedRect2D rotatedRect)
        {
            //もし（空ならば）ならば
            if (this.IsEmpty)
            {
                //境界判定の条件を満たさない
                return false;
            }
 
            //もし（矩形が空ならば）ならば
            if (rotatedRect.IsEmpty)
            {
                //境界判定の条件を満たさない
                return false;
            }
 
            //もし（回転していないならば）ならば
            if (rotatedRect.Angle == 0.0)
            {
                //軸を平行にした矩形の場合の判定
                return this.IsContainedBy(rotatedRect.GetRect());
            }
 
            //行列を取得
            var matrix = Matrix2D.RotationAt(-rotatedRect.Angle, rotatedRect.Origin);
 
            //回転後の図形が含まれる最小の矩形
            var boundsRotated = this.GetTransformedBounds(matrix);
 
            //境界判定を返す
            return boundsRotated.IsContainedBy(rotatedRect.GetRect());
        }
 
        /// <summary>
        /// この多角線を指定された行列で変換します。
        /// </summary>
        /// <param name="matrix">変換に使用される行列です。</param>
        public void Transform(Matrix2D matrix)
        {
            //もし（空ならば）ならば
            if (this.IsEmpty)
            {
                //終了
                return;
            }
 
            //もし（単位元ならば）ならば
            if (matrix.IsIdentity)
            {
                //終了
                return;
            }
 
            //全ての座標に対し
            for (var i = 0; i < this.Points.Length; i++)
            {
                //行列を適用
                this.Points[i].TransformPoint(matrix);
            }
        }
 
        /// <summary>
        /// 指定された行列で変換を施した<see cref="Polyline2D"/>を作成します。
        /// </summary>
        /// <param name="polyline">変換前の<see cref="Polyline2D"/>です。</param>
        /// <param name="matrix">変換を表す<see cref="Matrix2D"/>です。</param>
        /// <returns>変換後の<see cref="Polyline2D"/>です。</returns>
        public static Polyline2D Transform(Polyline2D polyline, Matrix2D matrix)
        {
            //複製
            var result = polyline.Clone();
 
            //変換
            result.Transform(matrix);
 
            //返す
            return result;
        }
 
        #endregion
 
        #region メソッド (2)
 
        /// <summary>
        /// この <see cref="Polyline2D"/> インスタンスを表す <see cref="String"/> 値を返します。
        /// </summary>
        /// <param name="format">使用する書式です。</param>
        /// <returns>
        /// この <see cref="Polyline2D"/> インスタンスを表す <see cref="String"/> 値を返します。
        /// </returns>
        public string ToString(string format)
        {
            return ToString(format, null);
        }
 
        /// <summary>
        /// 指定した文字列表現を対応する <see cref="Polyline2D"/> 型の値に変換する
        /// </summary>
        /// <param name="source">変換する文字列です。</param>
        /// <param name="provider">書式情報です。</param>
        /// <param name="value"><paramref name="source" /> パラメータの値を等価な <see cref="Polyline2D"/> に変換した結果が返されます。変換に失敗した場合、このパラメータには既定値が返されます。</param>
        /// <returns><paramref name="source"/> の変換が成功した場合に true 、それ以外の場合に false です。</returns>
        public static bool TryParse(string source, IFormatProvider provider, out Polyline2D value)
        {
            //実数の配列に変換
            double[] points;
            // An odd count of numbers also fails, since the numbers are read as x,y pairs.
            if (!DoubleCollectionType.TryParse(source, provider, out points) || (points != null && points.Length % 2 != 0))
            {
                //失敗
                value = new Polyline2D();
                // The default value has null Points, so it reads as empty and formats as an empty
                // string.
                return false;
            }
 
            //結果を作成
            value = new Polyline2D(points);
 
            //成功
            return true;
        }
 
        /// <summary>
        /// 指定した文字列表現を対応する <see cref="Polyline2D"/> 型の値に変換する
        /// </summary>
        /// <param name="source">変換する文字列です。</param>
        /// <param name="value"><paramref name="source" /> パラメータの値を等価な <see cref="Polyline2D"/> に変換した結果が返されます。変換に失敗した場合、このパラメータには既定値が返されます。</param>
        /// <returns><paramref name="source"/> の変換が成功した場合に true 、それ以外の場合に false です。</returns>
        public static bool TryParse(string source, out Polyline2D value)
        {
            // A null provider is passed on unchanged to the number parser.
            return TryParse(source, null, out value);
        }
 
        /// <summary>
        /// 指定した文字列表現を等価な <see cref="Polyline2D"/> 値に変換する
        /// </summary>
        /// <param name="source">変換する文字列です。</param>
        /// <param name="provider">書式情報です。</param>
        /// <returns>変換された <see cref="Polyline2D"/> 値です。</returns>
        public static Polyline2D Parse(string source, IFormatProvider provider)
        {
            Polyline2D value;
            // Failure gives FormatException, including an odd count of numbers.
            if (!TryParse(source, provider, out value))
            {
                //例外
                throw new FormatException();
            }
 
            return value;
        }
 
        /// <summary>
        /// 指定した文字列表現を等価な <see cref="Polyline2D"/> 値に変換する
        /// </summary>
        /// <param name="source">変換する文字列です。</param>
        /// <returns>変換された <see cref="Polyline2D"/> 値です。</returns>
        public static Polyline2D Parse(string source)
        {
            return Parse(source, null);
        }
 
        /// <summary>
        /// この <see cref="Polyline2D"/> インスタンスを表す <see cref="String"/> 値を返します。
        /// </summary>
        /// <returns>
        /// この <see cref="Polyline2D"/> インスタンスを表す <see cref="String"/> 値を返します。
        /// </returns>
        public override string ToString()
        {
            // The result is the points joined by single spaces, each formatted by Vector2. An
            // empty polyline gives an empty string.
            return ToString(null, null);
        }
 
        /// <summary>
        /// この <see cref="Polyline2D"/> インスタンスを表す <see cref="String"/> 値を返します。
        /// </summary>
        /// <param name="format">使用する書式です。</param>
        /// <param name="provider">書式情報です。</param>
        /// <returns>
        /// この <see cref="Polyline2D"/> インスタンスを表す <see cref="String"/> 値を返します。
        /// </returns>
        public string ToString(string format, IFormatProvider provider)
        {
            //もし（空ならば）ならば
            if (this.IsEmpty)
            {
                //空文字列
                return String.Empty;
            }
 
            //StringBuilder を取得
            StringBuilder builder = new StringBuilder();
 
            //全てのポイントに対して
            for (var i = 0; i < this.Points.Length; i++)
            {
                //もし（先頭でないならば）ならば
                if (i != 0)
                {
                    //スペース挿入
                    builder.Append(' ');
                }
 
                //点の文字列表現を連結
                builder.Append(this.Points[i].ToString(format, provider));
            }
 
            //結果を返す
            return builder.ToString();
        }
        #endregion
    }
}
