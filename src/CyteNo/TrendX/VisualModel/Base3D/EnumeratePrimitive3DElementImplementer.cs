using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using System.ComponentModel;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    /// <summary>
    /// 3次元ベース要素の図形内包確認のための 3次元ローカル空間要素を列挙します。
    /// </summary>
    /// <remarks>
    /// <para>v2.2.0</para>
    /// </remarks>
    public static class EnumeratePrimitive3DElementImplementer
    {
        /// <summary>
        /// 要素として I/O を実行します。
        /// </summary>
        /// <param name="operation">非同期実行をサポートする図形に含まれているかどうか確認します。</param>
        /// <param name="modifier">ユーザーによって変化する要素の状態です。</param>
        /// <param name="point">図形に含まれているかどうか確認する座標です。</param>
        /// <returns>操作を中断する場合は <B>false</B> 、中断しない場合は <B>true</B> を返します。</returns>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Obsolete("operation.Act(...)")]
        public static bool Operate(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier, Vector3 point)
        {
            // Kept only so older callers still compile; it forwards directly to operation.Act. A
            // null operation throws NullReferenceException.
            return operation.Act(modifier, point);
        }

        /// <summary>
        /// 要素として I/O を実行します。
        /// </summary>
        /// <param name="operation">非同期実行をサポートする図形に含まれているかどうか確認します。</param>
        /// <param name="modifier">ユーザーによって変化する要素の状態です。</param>
        /// <param name="line">図形に含まれているかどうか確認する線分です。</param>
        /// <returns>操作を中断する場合は <B>false</B> 、中断しない場合は <B>true</B> を返します。</returns>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Obsolete("operation.Act(...)")]
        public static bool Operate(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier, Line3D line)
        {
            // Forwards the line unchanged; the return value keeps the rule that false stops the
            // enumeration.
            return operation.Act(modifier, line);
        }

        /// <summary>
        /// 要素として I/O を実行します。
        /// </summary>
        /// <param name="operation">非同期実行をサポートする図形に含まれているかどうか確認します。</param>
        /// <param name="modifier">ユーザーによって変化する要素の状態です。</param>
        /// <param name="rect">図形に含まれているかどうか確認する四角形です。</param>
        /// <param name="height">図形に含まれているかどうか確認する高さです。</param>
        /// <param name="matrix">図形に含まれているかどうか確認するために使用される四角形の変換行列です。nullの場合無変換です。</param>
        /// <param name="hasEdge">2次元平面に現れる4辺の存在です。</param>
        /// <param name="hasFrontFace">2次元平面の表に現れる面の存在です。</param>
        /// <param name="hasBackFace">2次元平面の裏に現れる面の存在です。</param>
        /// <returns>操作を中断する場合は <B>false</B> 、中断しない場合は <B>true</B> を返します。</returns>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Obsolete("operation.Act(...)")]
        public static bool Operate(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier, Matrix4? matrix, Rect2D rect, double height, bool hasEdge, bool hasFrontFace, bool hasBackFace)
        {
            // The arguments are reordered to match Act's order, with the matrix before the rect.
            // Swapping them here would pass the wrong values.
            return operation.Act(modifier, matrix, rect, height, hasEdge, hasFrontFace, hasBackFace);
        }

        /// <summary>
        /// 要素として I/O を実行します。
        /// </summary>
        /// <param name="operation">非同期実行をサポートする図形に含まれているかどうか確認します。</param>
        /// <param name="modifier">ユーザーによって変化する要素の状態です。</param>
        /// <param name="rect">図形に含まれているかどうか確認する四角形です。</param>
        /// <param name="matrix">図形に含まれているかどうか確認するために使用される四角形の変換行列です。nullの場合無変換です。</param>
        /// <param name="hasEdge">2次元平面に現れる4辺の存在です。</param>
        /// <param name="hasFrontFace">2次元平面の表に現れる面の存在です。</param>
        /// <param name="hasBackFace">2次元平面の裏に現れる面の存在です。</param>
        /// <returns>操作を中断する場合は <B>false</B> 、中断しない場合は <B>true</B> を返します。</returns>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Obsolete("operation.Act(...)")]
        public static bool Operate(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier, Matrix4? matrix, Rect3D rect, bool hasEdge, bool hasFrontFace, bool hasBackFace)
        {
            // A Rect3D carries its own depth, so unlike the Rect2D overload there is no height
            // argument.
            return operation.Act(modifier, matrix, rect, hasEdge, hasFrontFace, hasBackFace);
        }

        /// <summary>
        /// 要素として I/O を実行します。
        /// </summary>
        /// <param name="operation">非同期実行をサポートする図形に含まれているかどうか確認します。</param>
        /// <param name="modifier">ユーザーによって変化する要素の状態です。</param>
        /// <param name="mesh">図形に含まれているかどうか確認するメッシュです。</param>
        /// <param name="matrix">図形に含まれているかどうか確認するために使用されるメッシュの変換行列です。nullの場合無変換です。</param>
        /// <param name="hasEdge">2次元平面に現れる4辺の存在です。</param>
        /// <param name="hasFrontFace">2次元平面の表に現れる面の存在です。</param>
        /// <param name="hasBackFace">2次元平面の裏に現れる面の存在です。</param>
        /// <returns>操作を中断する場合は <B>false</B> 、中断しない場合は <B>true</B> を返します。</returns>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Obsolete("operation.Act(...)")]
        public static bool Operate(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier, Matrix4? matrix, Mesh3D mesh, bool hasEdge, bool hasFrontFace, bool hasBackFace)
        {
            // A null matrix means no transform; the three face and edge flags are passed on
            // unchanged.
            return operation.Act(modifier, matrix, mesh, hasEdge, hasFrontFace, hasBackFace);
        }
    }
}
