/*
 * Holds a target 2D coordinate system and an optional base matrix pair as an element operation
 * whose base is constructed with all three operates flags set to true. GetActualMatrix works out
 * the matrix to apply from a modifier's 2D matrix and the stored coordinate system.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Base2D {
    /// <summary>
    /// 図形要素 座標系を変更するメソッドを呼び出すためのインターフェイスを示します。
    /// </summary>
    public sealed class ChangeCoordinateSystem2DElementOperation : ElementOperation {
        /// <summary>
        /// Stored unchanged; its IsIdentity and WorldToLocalMatrix decide the second factor in
        /// GetActualMatrix.
        /// </summary>
        readonly CoordinateSystem2D coordinateSystem;
        readonly MatrixPair4? baseMatrix;

        /// <summary>
        /// <c>CyteNo.TrendX.VisualModel.Base2D.ChangeCoordinateSystem2DElementOperation</c> クラスの
        /// 新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="coordinateSystem">
        /// 新しい座標系を表す構造体。
        /// </param>
        /// <param name="baseMatrix">
        /// 座標系変形に適用する基本行列。<c>null</c>の場合はローカル-ワールド変換行列が指定されます。
        /// </param>

        public ChangeCoordinateSystem2DElementOperation(
            CoordinateSystem2D coordinateSystem, MatrixPair4? baseMatrix = null)
            : base(operatesEnying: true, operatesDatum: true, operatesMarker: true) {
            this.coordinateSystem = coordinateSystem;
            this.baseMatrix = baseMatrix;
        }

        /// <summary>
        /// 座標系を表すベクトルを取得します。
        /// </summary>
        public CoordinateSystem2D CoordinateSystem {
            get { return this.coordinateSystem; }
        }
        /// <summary>
        /// 座標系変形に適用する基本行列を取得します。
        /// </summary>
        public MatrixPair4? BaseMatrix {
            get { return baseMatrix; }
        }

        /// <summary>
        /// Returns the modifier's local-to-world matrix multiplied by the coordinate system's
        /// world-to-local matrix, dropping whichever factor is absent: a null modifier or null
        /// Matrix2D drops the first, and an identity coordinate system drops the second. With both
        /// gone the result is null rather than an identity matrix.
        /// </summary>
        public Matrix2D? GetActualMatrix(OperationElementModifier modifier) {
            var hasMatrix = modifier != null && modifier.Matrix2D != null;

            var isIdentity = CoordinateSystem.IsIdentity;

            if(hasMatrix && !isIdentity) {
                return modifier.Matrix2D.Value.LocalToWorld * CoordinateSystem.WorldToLocalMatrix;
            } else if(hasMatrix) {
                return modifier.Matrix2D.Value.LocalToWorld;
            } else if(!isIdentity) {
                return CoordinateSystem.WorldToLocalMatrix;
            }

            return null;
        }
    }
}
