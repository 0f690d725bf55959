/*
 * Draws a 2D line with Direct3D 11 by passing its packed pen color and its geometry to a line
 * drawer resource fetched from the drawing context at draw time. When a matrix is supplied, it is
 * pushed onto the context's transform stack before drawing and popped afterwards, so later drawing
 * sees the earlier transform again.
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
    /// 直線要素2Dの Direct3D 11 による描画を行います。
    /// </summary>
    public sealed class LineElementDrawFragmentDirect3D11 : ElementDrawFragmentDirect3D11
    {
        private readonly UInt32 _penColor;
        private readonly Matrix4? _matrix;
        private readonly Line2D _line;

        #region LineElementDrawFragmentDirect3D11(Color penColor, Matrix4? matrix, Line2D line)
        /// <summary>
        /// <see cref="LineElementDrawFragmentDirect3D11"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="penColor">
        /// 直線を描画するのに使用するペン色。
        /// </param>
        /// <param name="matrix">
        /// <see cref="Matrix4"/> 構造体を使用する座標系をオブジェクト空間とし、
        /// 現在の変換行列を使用して座標系の変換を行う場合はそのインスタンス。
        /// <b>null</b> を指定すると、<see cref="ElementDrawContextDirect3D11.GetTransform"/>
        /// メソッドを使用して取得できる変換行列が現在の座標系であるものとして描画を行います。
        /// </param>
        /// <param name="line">
        /// 表示する直線。
        /// </param>
        public LineElementDrawFragmentDirect3D11(Color penColor, Matrix4? matrix, Line2D line)
        {
            // The pen color is packed into an ARGB integer once, so repeated Draw calls pass the
            // stored value straight to the drawer.
            this._penColor = ColorType.ToArgb(penColor);
            this._matrix   = matrix;
            this._line     = line;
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
            LineDrawerResource type = context.GetElementTypeResource<LineDrawerResource>();
            if (this._matrix.HasValue)
            {
                context.PushTransform(this._matrix.Value);
            }
            // try 開始
            try
            {
                type.DrawLine(this._penColor, this._line);
            }
            // try 終了
            finally
            {
                // The pop runs in finally and uses the same HasValue check as the push, so the
                // stack stays balanced even if drawing throws, and nothing is popped when nothing
                // was pushed.
                if (this._matrix.HasValue)
                {
                    context.PopTransform();
                }
            }
        }
        #endregion
    }
}
