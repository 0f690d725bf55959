/*
 * Draws either an open 2D polyline or a filled polygon with Direct3D 11 through a single polyline
 * drawer resource taken from the drawing context. Each constructor packs its colors into ARGB
 * integers, copies the point array and records which shape it came from. Draw passes all of these,
 * including the polygon flag, to the drawer. An optional matrix is pushed onto the context's
 * transform stack around the draw and popped in a finally block.
 */
using System;
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 折れ線要素2Dまたは多角形要素2Dの Direct3D 11 による描画を行います。
    /// </summary>
    public sealed class PolylineElementDrawFragmentDirect3D11 : ElementDrawFragmentDirect3D11
    {
        private readonly UInt32   _brushColor;
        private readonly UInt32   _penColor;
        private readonly Matrix4? _matrix;
        /// <summary>
        /// A private copy of the source points, taken at construction so that replacing entries in
        /// the caller's array later does not change what this fragment draws.
        /// </summary>
        private readonly Vector2[] _polyline;
        /// <summary>
        /// True when the polygon constructor is used and false when the polyline one is used; it is
        /// passed unchanged to the drawer along with the points.
        /// </summary>
        private readonly Boolean _isPolygon;

        #region PolylineElementDrawFragmentDirect3D11(Color penColor, Matrix4? matrix, Polyline2D polyline)
        /// <summary>
        /// <see cref="PolylineElementDrawFragmentDirect3D11"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="penColor">
        /// 折れ線を描画するのに使用するペン色。
        /// </param>
        /// <param name="matrix">
        /// <see cref="Matrix4"/> 構造体を使用する座標系をオブジェクト空間とし、
        /// 現在の変換行列を使用して座標系の変換を行う場合はそのインスタンス。
        /// <b>null</b> を指定すると、<see cref="ElementDrawContextDirect3D11.GetTransform"/>
        /// メソッドを使用して取得できる変換行列が現在の座標系であるものとして描画を行います。
        /// </param>
        /// <param name="polyline">
        /// 表示する折れ線。
        /// </param>
        public PolylineElementDrawFragmentDirect3D11(Color penColor, Matrix4? matrix, Polyline2D polyline)
        {
            // No brush color is given for a polyline, so _brushColor keeps its default of 0 and is
            // still passed to the drawer.
            this._penColor  = ColorType.ToArgb(penColor);
            this._matrix    = matrix;
            // A null polyline or a null Points array makes this line throw NullReferenceException
            // before the fragment exists.
            this._polyline  = (Vector2[])polyline.Points.Clone();
            this._isPolygon = false;
        }
        #endregion

        #region PolylineElementDrawFragmentDirect3D11(Color brushColor, Color penColor, Matrix4? matrix, Polygon2D polygon)
        /// <summary>
        /// <see cref="PolylineElementDrawFragmentDirect3D11"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="brushColor">
        /// 多角形内部を描画するのに使用するブラシ色。
        /// </param>
        /// <param name="penColor">
        /// 多角形の外形線を描画するのに使用するペン色。
        /// </param>
        /// <param name="matrix">
        /// <see cref="Matrix4"/> 構造体を使用する座標系をオブジェクト空間とし、
        /// 現在の変換行列を使用して座標系の変換を行う場合はそのインスタンス。
        /// <b>null</b> を指定すると、<see cref="ElementDrawContextDirect3D11.GetTransform"/>
        /// メソッドを使用して取得できる変換行列が現在の座標系であるものとして描画を行います。
        /// </param>
        /// <param name="polygon">
        /// 表示する多角形。
        /// </param>
        public PolylineElementDrawFragmentDirect3D11(Color brushColor, Color penColor, Matrix4? matrix, Polygon2D polygon)
        {
            this._brushColor = ColorType.ToArgb(brushColor);
            this._penColor   = ColorType.ToArgb(penColor);
            this._matrix     = matrix;
            this._polyline   = (Vector2[])polygon.Points.Clone();
            this._isPolygon  = true;
        }
        #endregion

        #region override Draw(ElementDrawFragmentContextDirect3D11 context)
        // Draw メソッド
        /// <summary>
        /// 図法の描画を行います。
        /// </summary>
        /// <param name="context">
        /// 描画に使用できるコンテキスト。
        /// </param>
        public override void Draw(ElementDrawFragmentContextDirect3D11 context)
        {
            PolylineDrawerHolder type = context.GetElementTypeResource<PolylineDrawerHolder>();
            if (this._matrix.HasValue)
            {
                context.PushTransform(this._matrix.Value);
            }
            // try 開始
            try
            {
                // All four stored drawing values go to the drawer on every call, whichever
                // constructor built the fragment.
                type.Draw(this._brushColor, this._penColor, this._polyline, this._isPolygon);
            }
            // try 終了
            finally
            {
                if (this._matrix.HasValue)
                {
                    context.PopTransform();
                }
            }
        }
        #endregion
    }
}
