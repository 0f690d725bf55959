using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using System.Diagnostics.CodeAnalysis;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    /// <summary>
    /// 3次元ベース要素の図形内包確認のための 3次元ローカル空間要素を列挙します。
    /// </summary>
    /// <remarks>
    /// <para>v2.2.0</para>
    /// </remarks>
    public abstract class EnumeratedPrimitive3D
    {
        /// <summary>
        /// The constructor is protected, so only the subclasses in this file can be created.
        /// </summary>
        protected EnumeratedPrimitive3D()
        { }
    }

    /// <summary>
    /// 3次元ベース要素の図形内包確認のための点の列挙データを表現するクラスです。
    /// </summary>
    /// <remarks>
    /// <para>v2.2.0</para>
    /// </remarks>
    public sealed class PointEnumeratedPrimitive3D : EnumeratedPrimitive3D
    {
        /// <summary>
        /// 内包判定される点。
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", MessageId = "Point")]
        public Vector3 Point;

        /// <summary>
        /// <see cref="Vector3"/>構造体の初期化を原因とした生成を防ぐために0引数のコンストラクターを実装します。
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public PointEnumeratedPrimitive3D() { }

        /// <summary>
        ///  初期化に使用する引数で<see cref="PointEnumeratedPrimitive3D"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="point"> <see cref="Vector3"/>構造体を使用して判定する図形に含まれている点です。</param>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public PointEnumeratedPrimitive3D(Vector3 point)
        {
            // Point is a public field, so it can be reassigned after construction. The
            // parameterless constructor leaves it as the default Vector3.
            this.Point = point;
        }
    }

    /// <summary>
    /// 3次元ベース要素の図形内包確認のためのセグメントの列挙データを表現するクラスです。
    /// </summary>
    /// <remarks>
    /// <para>v2.2.0</para>
    /// </remarks>
    public sealed class LineEnumeratedPrimitive3D : EnumeratedPrimitive3D
    {
        /// <summary>
        /// <para>判定に使用される<see cref="Line3D"/>構造体です。</para>
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", MessageId = "Line")]
        public Line3D Line;

        /// <summary>
        /// <para>値の初期化を設定しないメソッドを実行中に<see cref="LineEnumeratedPrimitive3D"/>を初期化するのに使用されます。</para>
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public LineEnumeratedPrimitive3D() { }

        /// <summary>
        ///  初期化に使用する引数で<see cref="LineEnumeratedPrimitive3D"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="line"> <see cref="Line3D"/>構造体を使用して判定する図形に含まれている線分です。</param>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public LineEnumeratedPrimitive3D(Line3D line)
        {
            // The parameterless constructor leaves Line at its default value, which may be filled
            // in later through the public field.
            this.Line = line;
        }
    }

    /// <summary>
    /// 3次元ベース要素の図形内包確認のための線分の列挙データを表現するクラスです。
    /// </summary>
    /// <remarks>
    /// <para>v2.2.0</para>
    /// </remarks>
    public sealed class LinesEnumeratedPrimitive3D : EnumeratedPrimitive3D
    {
        /// <summary>
        /// <para>判定に使用される<see cref="Line3D"/>構造体の配列です。</para>
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", MessageId = "Lines")]
        public Line3D[] Lines;

        /// <summary>
        /// <para>値の初期化を設定しないメソッドを実行中に<see cref="LinesEnumeratedPrimitive3D"/>を初期化するのに使用されます。</para>
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public LinesEnumeratedPrimitive3D() { }

        /// <summary>
        ///  初期化に使用する引数で<see cref="LinesEnumeratedPrimitive3D"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="lines"> <see cref="Line3D"/>構造体を使用して判定する図形に含まれている線分の配列です。</param>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public LinesEnumeratedPrimitive3D(Line3D[] lines)
        {
            // The array reference is stored without copying, so changes the caller makes to it
            // later are visible here. Null is accepted.
            this.Lines = lines;
        }
    }

    /// <summary>
    /// 3次元ベース要素の図形内包確認のための四角形の列挙データを表現するクラスです。
    /// </summary>
    /// <remarks>
    /// <para>v2.2.0</para>
    /// </remarks>
    public sealed class MeshEnumeratedPrimitive3D : EnumeratedPrimitive3D
    {
        /// <summary>
        /// <para>判定に使用される<see cref="Mesh3D"/>構造体です。</para>
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", MessageId = "Mesh")]
        public Mesh3D Mesh;
        /// <summary>
        /// 2次元平面に現れる4辺の存在を取得または設定します。
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public bool HasEdge;
        /// <summary>
        /// 2次元平面の表に現れる面の存在を取得または設定します。
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public bool HasFrontFace;
        /// <summary>
        /// 2次元平面の裏に現れる面の存在を取得または設定します。
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public bool HasBackFace;

        /// <summary>
        /// <para>値の初期化を設定しないメソッドを実行中に<see cref="MeshEnumeratedPrimitive3D"/>を初期化するのに使用されます。</para>
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public MeshEnumeratedPrimitive3D() { }

        /// <summary>
        ///  初期化に使用する引数で<see cref="MeshEnumeratedPrimitive3D"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="mesh"> <see cref="Mesh3D"/>構造体で画定された2次元平面上図形を使用して判定する図形です。</param>
        /// <param name="hasEdge">2次元平面に現れる4辺の存在です。</param>
        /// <param name="hasFrontFace">2次元平面の表に現れる面の存在です。</param>
        /// <param name="hasBackFace">2次元平面の裏に現れる面の存在です。</param>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public MeshEnumeratedPrimitive3D(Mesh3D mesh, bool hasEdge, bool hasFrontFace, bool hasBackFace)
        {
            // All four fields are public and mutable; the constructor only sets starting values.
            this.Mesh = mesh;
            this.HasEdge = hasEdge;
            this.HasFrontFace = hasFrontFace;
            this.HasBackFace = hasBackFace;
        }
    }
}
