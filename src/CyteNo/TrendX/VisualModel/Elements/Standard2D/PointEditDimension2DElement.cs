/*
 * Element that marks a point with a short leader line running along the dimension's offset
 * direction, and shows the value text further out on that same direction over a filled rectangle.
 * Lengths are screen-pixel constants multiplied by view.MediaToSectionScaling, so the leader and
 * text keep their screen size across zoom levels. There are Draw overrides for Direct3D11 2D, GDI,
 * WPF and Direct2D1. Each adds the text's alignment rectangle as a filled fragment, then the line
 * fragment, then the text. The GDI and WPF versions first answer bounds-only update requests with
 * GetPairBounds, transformed by the modifier's matrix. Bounds queries use the same union of line
 * and text, while hit testing checks only the text rectangle.
 */
using System;
using System.Linq;

using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using Color = System.Windows.Media.Color;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 2D ジグ対象への点指定寸法を表す要素。
    /// </summary>
    public class PointEditDimension2DElement : EditDimension2DElement
    {
        #region 定数 (2D)

        /// <summary>
        /// 線が要素を表す点から離れるスクリーン物理的な最小距離 (px)
        /// </summary>
        private const double MinLineOffset = 2.5;

        /// <summary>
        /// 線が要素を表す点から伸びているスクリーン物理的な長さ (px)
        /// </summary>
        private const double LineLength = 15;

        #endregion
        #region 定数

        /// <summary>
        /// 文字の大きさ
        /// </summary>
        private const double TextSize = 4.5;

        /// <summary>
        /// 値指定のスクリーン物理的な距離
        /// </summary>
        private const double ValuePosition = 15;

        #endregion
        #region 描画

        /// <summary>
        /// 指定したコンテキストに要素を表す図形を追加します。
        /// </summary>
        /// <param name="context"><see cref="Element.Draw(ElementDrawContext)"/> の引数。</param>
        /// <param name="modifier"><see cref="Element.Draw(ElementDrawContext, OperationElementModifier)"/> の引数。</param>
        protected override void Draw(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            // The cast assumes a 2D view; any other view type raises InvalidCastException here.
            var view = (View2D)context.View;

            // ペンとブラシを作成します。
            if (!GetDrawTools(context, out Color color, out ElementBrushFragmentDirect3D112D brush, out _, out var pen))
            {
                // If GetDrawTools cannot supply colour, brush and pen, nothing at all is added,
                // not even the text.
                return;
            }

            // 図形情報を作成します。
            var line = GetLine(view);

            var text = GetText(view);

            // 矩形を追加します。
            {
                // The fill covers text.AlignmentRect, the same rectangle used for hit testing, and
                // it is passed no pen and no matrix.
                var rectFragment = new RotatedRectElementDrawFragmentDirect3D112D(brush, null, null, text.AlignmentRect);

                // コンテキストに図形を追加します。
                context.AddFragment(rectFragment);
            }

            // 線を追加します。
            {
                // No matrix is given, because GetLine already returns the line in the coordinates
                // used here.
                var lineFragment = new LineElementDrawFragmentDirect3D112D(pen, null, line);

                // コンテキストに図形を追加します。
                context.AddFragment(lineFragment);
            }

            // 文字を追加します。
            text.Draw(context, null, States, color, false);
        }

        /// <summary>
        /// 指定したコンテキストに要素を表す図形を追加します。
        /// </summary>
        /// <param name="context"><see cref="Element.Draw(ElementDrawContext)"/> の引数。</param>
        /// <param name="modifier"><see cref="Element.Draw(ElementDrawContext, OperationElementModifier)"/> の引数。</param>
        protected override void Draw(ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            // The line is computed before the update check because the bounds-only path also needs
            // it.
            var view = (View2D)context.View;

            // 図形情報を作成します。
            var line = GetLine(view);

            // 描画範囲の更新だけが必要な場合は範囲を通知します。
            if (context.NeedsUpdateRender())
            {
                // Bounds-only request: the reported area is the union of the text rectangle and
                // the line.
                var bounds = GetPairBounds(view, line);
                // A null matrix means the modifier adds no transform, so the bounds stay as
                // computed.
                var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
                if (matrix != null)
                {
                    bounds = bounds.GetTransformedRoughBounds(matrix.Value);
                }

                // Returns after reporting, without creating any fragments.
                context.UpdateRender(bounds);
                return;
            }

            // ペンとブラシを作成します。
            if (!GetDrawTools(context, out Color color, out ElementBrushFragmentGdi2D brush, out _, out ElementPenFragmentGdi2D pen))
            {
                // Drawing tools are requested only after the bounds-only path has returned.
                return;
            }

            var text = GetText(view);

            var rect = text.AlignmentRect;

            // 矩形を追加します。
            {
                // Same rectangle, line, then text order as the Direct3D11 2D version, using GDI
                // fragments.
                var rectFragment = new RotatedRectElementDrawFragmentGdi2D(brush, null, null, rect);

                // コンテキストに図形を追加します。
                context.AddFragment(rectFragment);
            }

            // 線を追加します。
            {
                var graphicElement = line;
                var lineFragment = new LineElementDrawFragmentGdi2D(pen, null, graphicElement);

                // コンテキストに図形を追加します。
                context.AddFragment(lineFragment);
            }

            // 文字を追加します。
            text.Draw(context, null, States, color, false);
        }

        /// <summary>
        /// 指定したコンテキストに要素を表す図形を追加します。
        /// </summary>
        /// <param name="context"><see cref="Element.Draw(ElementDrawContext)"/> の引数。</param>
        /// <param name="modifier"><see cref="Element.Draw(ElementDrawContext, OperationElementModifier)"/> の引数。</param>
        protected override void Draw(ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            // Same flow as the GDI version, with WPF fragments.
            var view = (View2D)context.View;

            // 図形情報を作成します。
            var line = GetLine(view);

            // 描画範囲の更新だけが必要な場合は範囲を通知します。
            if (context.NeedsUpdateRender())
            {
                // Bounds-only request, handled exactly as in the GDI version.
                var bounds = GetPairBounds(view, line);
                var matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
                if (matrix != null)
                {
                    bounds = bounds.GetTransformedRoughBounds(matrix.Value);
                }

                context.UpdateRender(bounds);
                return;
            }

            // ペンとブラシを作成します。
            if (!GetDrawTools(context, out Color color, out ElementBrushFragmentWpf2D brush, out _, out ElementPenFragmentWpf2D pen))
            {
                return;
            }

            var text = GetText(view);

            var rect = text.AlignmentRect;

            // 矩形を追加します。
            {
                // The rectangle fragment is added before the line and the text, as in the other
                // device versions.
                var rectFragment = new RotatedRectElementDrawFragmentWpf2D(brush, null, null, rect);

                // コンテキストに図形を追加します。
                context.AddFragment(rectFragment);
            }

            // 線を追加します。
            {
                var graphicElement = line;
                var lineFragment = new LineElementDrawFragmentWpf2D(pen, null, graphicElement);

                // コンテキストに図形を追加します。
                context.AddFragment(lineFragment);
            }

            // 文字を追加します。
            text.Draw(context, null, color, false);
        }

        #endregion
        #region 生成(要素)

        /// <summary>
        /// <see cref="PointEditDimension2DElement"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        protected PointEditDimension2DElement(ElementFactory factory)
              : base(factory)
        {
        }

        /// <summary>
        /// <see cref="PointEditDimension2DElement"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public PointEditDimension2DElement()
              : this(PointEditDimension2DElementFactory.Instance)
        { }

        #endregion
        #region プロパティ

        /// <summary>
        /// この2Dジグ対象への点指定寸法を表す要素が持つ <see cref="PointEditDimension"/> を取得します。
        /// </summary>
        private PointEditDimension Dimension => (PointEditDimension)base.Dimension;

        /// <summary>
        /// 伸びていく方向の単位ベクトル
        /// </summary>
        private Vector2 OffsetUnitVector
        {
            // Normalizes a copy of OffsetDirection, so the offsets below are measured in true
            // screen-scaled lengths whatever the stored vector's length.
            get
            {
                var vector = Dimension.OffsetDirection;
                vector.Normalize();

                return vector;
            }
        }

        #endregion
        #region ロジック

        /// <summary>
        /// 点の位置と点指定の向きから線を算出します。
        /// </summary>
        /// <param name="view">
        /// 線の長さを決定するのに使用する <see cref="View2D"/>
        /// </param>
        private Line2D GetLine(View2D view)
        {
            // 線の長さを決定する。
            var scaling = view.MediaToSectionScaling;
            // At scaling 1 the line starts 2.5 units from the point; at scaling 0.1 it starts 0.25
            // units away.
            var minLineOffset = MinLineOffset * scaling;
            var lineLength = LineLength * scaling;

            var offsetUnitVector = OffsetUnitVector;

            // 始点・方向ベクトルを算出する。
            var origin = Dimension.Point + (offsetUnitVector * minLineOffset);

            // The vector's length is lineLength - minLineOffset, so the line ends exactly
            // LineLength from the point. At scaling 1 it starts at 2.5, runs 12.5 and ends at 15.
            Vector2 vector = offsetUnitVector * (lineLength - minLineOffset);

            // 線情報を作成する。
            var line = new Line2D();
            line.Origin = origin;
            line.Vector = vector;
            return line;
        }

        /// <summary>
        /// 線と値の図形を含む矩形を算出します。
        /// </summary>
        private Rect2D GetPairBounds(View2D view, Line2D line)
        {
            // Bounds used both for render updates and for GetBoundsElementOperation: the text
            // rectangle's bounds united with the line's bounds.
            var text = GetText(view);

            var bounds = text.AlignmentRect.Bounds;
            bounds.Unite(line.Bounds);

            return bounds;
        }

        /// <summary>
        /// 指定された操作によって図形の位置、大きさを取得します。
        /// </summary>
        /// <param name="operation">
        /// <see cref="GetBoundsElementOperation.View" /> から 2Dビューを取得します。
        /// </param>
        /// <param name="modifier">
        /// 取得する最大境界ボックスに適用する変形。
        /// </param>
        /// <returns>
        /// <see langword="true"/> 位置、大きさの取得に成功しました。
        /// <see langword="false"/> 2D ビューではありません。
        /// </returns>
        protected override bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // Reports failure for any view that is not a View2D.
            if (!(operation.View is View2D view))
            {
                return false;
            }

            var line = GetLine(view);
            var bounds = GetPairBounds(view, line);
            // The same box serves as both drawing and selecting bounds.
            operation.SetBounds(bounds, ElementBoundsPurpose.Drawing | ElementBoundsPurpose.Selecting, true, false);

            return true;
        }

        /// <summary>
        /// 点指定寸法中の値部分を描画するのに使用するテキスト要素コンポーネントを生成します。
        /// </summary>
        protected override Text2DElementComponent CreateTextComponent(View2D view)
        {
            var model = view.Model;
            var scaling = view.MediaToSectionScaling;
            // TextSize is a screen size in the same units as the pixel constants, so the font
            // height follows the zoom scaling.
            var textGap = TextSize * scaling;
            // ValuePosition equals LineLength, so the text anchor sits at the far end of the
            // leader line.
            var valuePosition = ValuePosition * scaling;

            var offsetUnitVector = OffsetUnitVector;

            // テキスト情報を作成する。
            var text = new Text2DElementComponent();
            text.Font.Size = textGap;
            text.Text = Dimension.GetValueText(model);
            // Text rotated to the offset direction is kept upright when that direction points
            // downward.
            text.DrawsForciblyUpward = true;
            text.Alignment = TextAlignment.BottomCenter;

            // A zero-size anchor rectangle at the end of the leader, rotated to the offset
            // direction's angle.
            var textRect = new RotatedRect2D(Dimension.Point + (offsetUnitVector * valuePosition),
                                             Vector2.Zero,
                                             OffsetUnitVector.Angle);

            // The text extent is first computed centred on the anchor, then passed to
            // GetTextAlignmentRect with the BottomCenter alignment to get the final rectangle.
            var basicAlignmentRect = text.GetTextRect(null, textRect, TextAlignment.Center);
            text.AlignmentRect = GetTextAlignmentRect(view, basicAlignmentRect, text.Alignment);
            return text;
        }

        /// <summary>
        /// 指定した座標になんの図形があるか判定します
        /// </summary>
        public override EditDimensionHitTestResult HitTest(View2D view, Vector2 point)
        {
            Text2DElementComponent text;

            text = GetText(view);

            // Only the value rectangle is hit-testable; a point on the leader line returns None.
            if (text.AlignmentRect.Contains(point)) return EditDimensionHitTestResult.Value;

            return EditDimensionHitTestResult.None;
        }

        #endregion
        #region 描画

        /// <summary>
        /// 指定したコンテキストに要素を表す図形を追加します
        /// </summary>
        /// <param name="context">
        /// 描画するコンテキスト
        /// </param>
        /// <param name="modifier">
        /// <see cref="Element.Draw(ElementDrawContext, OperationElementModifier)"/> の引数。
        /// </param>
        protected override void Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            // ビュー
            var view = (View2D)context.View;

            // ペンとブラシを取得する
            if (!GetDrawTools(context, out Color color, out ElementBrushFragmentDirect2D1 brush, out _, out var pen))
            {
                // Nothing is drawn when GetDrawTools fails, matching the other device versions.
                return;
            }

            // 図形情報を算出する
            Line2D line = GetLine(view);

            Text2DElementComponent text = GetText(view);

            // 矩形を追加する
            var rectFragment = new RotatedRectElementDrawFragmentDirect2D1(brush, null, null, text.AlignmentRect);
            // The filled rectangle is added before the line and text fragments.
            context.AddFragment(rectFragment);

            // 線を追加する
            var lineFragment = new LineElementDrawFragmentDirect2D1(pen, null, line);
            // The line has no matrix; GetLine already gives its final position.
            context.AddFragment(lineFragment);

            // 文字を追加する
            text.Draw(context, null, States, color, false);
        }
        #endregion
    }
}
