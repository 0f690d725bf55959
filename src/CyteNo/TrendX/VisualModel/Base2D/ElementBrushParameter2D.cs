/*
 * Bundles what a 2D element brush needs for drawing: the base context, modifier and states, plus a
 * state color and a bounds callback fixed at construction. Draw parameters are not computed here.
 * Both current GetDrawParameters2D overloads pass the material the model taken from the context,
 * together with the modifier. The obsolete overload instead derives a direction from
 * ElementToSectionMatrix, and GetElementBounds runs the stored callback with the caller's matrix.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using System.ComponentModel;
using System;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    /// <summary>
    /// 2D要素表示変形パラメータを表します。
    /// </summary>
    public abstract class ElementBrushParameter2D : ElementBrushParameter
    {
        private readonly uint _StateColor;
        /// <summary>
        /// GetElementBounds invokes this directly without a null check, so it has to be set
        /// whenever bounds are requested.
        /// </summary>
        private readonly Material.GetElementBounds2D _GetElementBounds;

        /// <summary>
        /// 2D要素表示変形パラメータ オブジェクトを初期化します。
        /// </summary>
        /// <param name="context">要素表示コンテキストを指定します。</param>
        /// <param name="modifier">要素表示属性の変更情報が渡されます。</param>
        /// <param name="states">要素状態が指定されます。</param>
        /// <param name="stateColor">要素状態色が指定されます。</param>
        /// <param name="getElementBounds">要素境界取得デリゲートを指定します。</param>
        protected ElementBrushParameter2D(
            ElementDrawContext2D context,
            OperationElementModifier modifier,
            ElementStates states,
            uint stateColor,
            Material.GetElementBounds2D getElementBounds)
            : base(context, modifier, states)
        {
            _StateColor = stateColor;
            _GetElementBounds = getElementBounds;
        }

        /// <summary>
        /// 2D要素表示コンテキストを取得します。
        /// </summary>
        public new ElementDrawContext2D Context
        {
            // This is an explicit cast, so a base context of another type throws
            // InvalidCastException, while a null context stays null.
            get { return (ElementDrawContext2D)base.Context; }
        }

        private Model Model
        {
            // Yields null when there is no context, so the GetDrawParameters2D overloads still
            // call the material, passing a null model.
            get { return Context == null ? null : Context.Model; }
        }

        /// <summary>
        /// 2D要素表示から2D断面表示への変換情報を取得します。要素表示コンテキスト
        /// および表示属性が未指定の場合は、nullが返されます。
        /// </summary>
        public Matrix2D? ElementToSectionMatrix
        {
            get
            {
                // With no modifier there is no element-to-section transform, and the obsolete
                // direction overload then reports 0.
                if (Modifier == null)
                {
                    return null;
                }
                return Modifier.ElementToSectionMatrix2D;
            }
        }

        /// <summary>
        /// 要素状態色を取得します。
        /// </summary>
        public uint StateColor
        {
            get { return _StateColor; }
        }

        /// <summary>
        /// 2D要素表示描写パラメータを取得します。
        /// </summary>
        /// <param name="material">マテリアル情報を指定します。</param>
        /// <param name="direction">方向を表す角度が返されます。</param>
        public void GetDrawParameters2D(Material material, out double direction)
        {
            material.GetDrawParameters2D(Model, Modifier, out direction);
        }

        /// <summary>
        /// 2D要素表示描写パラメータを取得します。
        /// </summary>
        /// <param name="material">マテリアル情報を指定します。</param>
        /// <param name="direction">方向を表す角度が返されます。</param>
        /// <param name="scale">スケールを返します。</param>
        /// <param name="pitchScale">ピッチスケールを返します。</param>
        public void GetDrawParameters2D(Material material, out double direction, out double scale, out double pitchScale)
        {
            material.GetDrawParameters2D(Model, Modifier, out direction, out scale, out pitchScale);
        }

        /// <summary>
        /// 2D要素表示描写パラメータを取得します。
        /// </summary>
        /// <param name="direction">方向を表す角度が返されます。</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("GetDrawParameters2D(Material,out double)")]
        public void GetDrawParameters2D(out double direction)
        {
            direction = 0.0;
            // direction starts at 0 and stays there when this is null.
            var matrix = ElementToSectionMatrix;
            if (matrix.HasValue)
            {
                // The direction is the angle of the transformed +X axis. For example, a matrix
                // that turns by a quarter turn maps (1,0) to (0,1), so the result is the angle of
                // the +Y axis.
                var vec = Vector2.UnitX;
                vec.TransformVector(matrix.Value);
                direction = vec.Angle;
            }
        }

        /// <summary>
        /// 要素境界を取得します。
        /// </summary>
        /// <param name="matrix">要素境界の変形 2D マトリクスを指定します。</param>
        /// <returns>要素境界情報が返されます。</returns>
        public Rect2D GetElementBounds(Matrix2D? matrix)
        {
            // The callback given at construction does all the work; no caching or checking happens
            // here.
            return _GetElementBounds(matrix);
        }
    }
}
