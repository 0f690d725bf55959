/*
 * Fills an element's geometry in up to three layers: a background color, then either a fill brush
 * or a caller-supplied content delegate, and finally a state color on top. Nested brush providers
 * hide whether a GDI brush is built lazily from an ARGB value through
 * DeviceRenderContext.CreateSolidBrush or is handed in ready-made. The path-based Draw wraps the
 * path and the context's Graphics in a PathPainter, then runs the delegate-based Draw to fill each
 * layer on that target. Background and state providers are only created when first accessed, and
 * Dispose releases whichever providers exist.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using GdiColor = System.Drawing.Color;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
    /// <summary>
    /// GDI に基づいた要素の描画で使用されるブラシを表します。
    /// このクラスは継承できません。
    /// </summary>
    [DebuggerDisplay ( "背景色 = 0x{BackgroundColor,x}" )]
    public sealed class ElementBrushGdi2D : ElementBrush, IDisposable
    {
        /// <summary>
        /// 色を内包するリソースです。
        /// </summary>
        private abstract class BrushProvider
        {
            /// <summary>
            /// この色から Brush を取得します。
            /// </summary>
            /// <param name="context">要素を描画するための情報です。</param>
            /// <returns></returns>
            public abstract Brush GetBrush ( ElementDrawFragmentContextGdi2D context );

            /// <summary>
            /// 全体破棄時に呼び出されます。
            /// </summary>
            public virtual void Release ()
            {
            }
        }

        /// <summary>
        /// ARGB カラーを内包するリソースです。
        /// </summary>
        private sealed class ColorBrushProvider : BrushProvider
        {
            /// <summary>
            /// ARGB カラーです。
            /// </summary>
            private readonly uint color;

            /// <summary>
            /// この色から作成されたブラシです。
            /// </summary>
            private SolidBrushValue solidBrush = null;

            /// <summary>
            /// この色を初期化します。
            /// </summary>
            /// <param name="color">ARGB カラーです。</param>
            private ColorBrushProvider ( uint color )
            {
                this.color = color;
            }

            /// <summary>
            /// この色を初期化して、クラスのインスタンスを作成します。
            /// </summary>
            /// <param name="color">ARGB カラーです。</param>
            /// <returns></returns>
            /// <remarks>
            /// アルファ成分が 0 のカラーを指定した場合、
            /// null を戻します。
            /// </remarks>
            public static ElementBrushGdi2D.ColorBrushProvider Create ( uint color )
            {
                // Only the alpha byte is tested. For example, 0x00FF0000 has alpha 0, so null is
                // returned and the caller skips that layer, while 0x01000000 gets a provider.
                if ( ( color & 0xFF000000U ) != 0U )
                {
                    return new ElementBrushGdi2D.ColorBrushProvider ( color );
                }

                return null;
            }

            /// <summary>
            /// この色から Brush を取得します。
            /// </summary>
            /// <param name="context">要素を描画するための情報です。</param>
            /// <returns></returns>
            public override Brush GetBrush ( ElementDrawFragmentContextGdi2D context )
            {
                // The brush is created on the first GetBrush call and reused for every later draw
                // until Release, so context.RenderContext is only needed on that first call.
                if ( this.solidBrush == null )
                {
                    DeviceRenderContext rc = context.RenderContext;
                    GdiColor gdiColor = TrendX.Graphics.Gdi.ColorConverter.ToGdiColor ( this.color );
                    this.solidBrush = rc.CreateSolidBrush ( gdiColor );
                }

                // The provider keeps ownership of this brush. Callers only fill with it, and
                // Release disposes it.
                return this.solidBrush.Value;
            }

            /// <summary>
            /// 全体破棄時に呼び出されます。
            /// </summary>
            public override void Release ()
            {
                // Release can be called again without effect. A GetBrush after Release would build
                // a fresh brush.
                if ( this.solidBrush != null )
                {
                    this.solidBrush.Dispose();
                    this.solidBrush = null;
                }
            }
        }

        /// <summary>
        /// 描画オブジェクトを内包するリソースです。
        /// </summary>
        private sealed class WrappedBrushProvider : BrushProvider
        {
            /// <summary>
            /// 描画オブジェクトです。
            /// </summary>
            private Brush brush;

            /// <summary>
            /// 描画オブジェクトを初期化します。
            /// </summary>
            /// <param name="brush">描画オブジェクトです。</param>
            private WrappedBrushProvider ( Brush brush )
            {
                this.brush = brush;
            }

            /// <summary>
            /// 描画オブジェクトを初期化して、クラスのインスタンスを作成します。
            /// </summary>
            /// <param name="brush">描画オブジェクトです。</param>
            /// <returns></returns>
            /// <remarks>
            /// null を指定した場合、
            /// null を戻します。
            /// </remarks>
            public static ElementBrushGdi2D.WrappedBrushProvider Create ( Brush brush )
            {
                // A null brush gives a null provider. The constructor then leaves brushProvider
                // null, and Draw paints no middle layer because drawContent is also unset on that
                // path.
                if ( brush == null )
                {
                    return null;
                }

                return new ElementBrushGdi2D.WrappedBrushProvider ( brush );
            }

            /// <summary>
            /// この色から Brush を取得します。
            /// </summary>
            /// <param name="context">要素を描画するための情報です。</param>
            /// <returns></returns>
            public override Brush GetBrush ( ElementDrawFragmentContextGdi2D context )
            {
                // The same instance is returned on every call. The provider owns it and disposes
                // it in Release, so the brush passed to the constructor must not be disposed
                // elsewhere.
                return this.brush;
            }

            /// <summary>
            /// 全体破棄時に呼び出されます。
            /// </summary>
            public override void Release ()
            {
                if ( this.brush != null )
                {
                    this.brush.Dispose();
                    this.brush = null;
                }
            }
        }

        /// <summary>
        /// 保持したジオメトリを保持した GDI の描画対象に塗りつぶします。
        /// </summary>
        private sealed class PathPainter
        {
            /// <summary>
            /// 描画対象です。
            /// </summary>
            public System.Drawing.Graphics graphics;

            /// <summary>
            /// 塗りつぶすジオメトリです。
            /// </summary>
            public GraphicsPath path;

            /// <summary>
            /// 保持したジオメトリを取得します。
            /// </summary>
            /// <returns></returns>
            public GraphicsPath GetPath ()
            {
                return this.path;
            }

            /// <summary>
            /// 保持したジオメトリを指定されたブラシで塗りつぶします。
            /// </summary>
            /// <param name="brush">描画に使用するブラシです。</param>
            public void FillPath ( Brush brush )
            {
                // Fills on the Graphics captured when the painter was built, not on whatever the
                // context holds later.
                this.graphics.FillPath ( brush, this.path );
            }
        }

        /// <summary>
        /// 描画に使用されたブラシから取得した描画オブジェクトを描画するデリゲートです。
        /// </summary>
        /// <param name="brush">描画に使用したブラシです。</param>
        public delegate void FillGeometry ( Brush brush );

        /// <summary>
        /// 背景シェイプの描画を実装するメソッドです。
        /// </summary>
        /// <param name="context">要素を描画するための情報です。</param>
        /// <param name="elementPosition">要素の座標を論理ディスプレイを基準にして表したものです。</param>
        /// <param name="translation">
        /// 非 null の場合、この要素は移動要素であり、ストロークパターンの適用時に、この変位の実装を使用して線分を移動する必要があります。
        /// </param>
        /// <param name="elementGeometry">要素のジオメトリです。</param>
        public delegate void DrawContent ( ElementDrawFragmentContextGdi2D context, Vector2 elementPosition, Vector2? translation, GraphicsPath elementGeometry );

        /// <summary>
        /// GDI の道具で設定するジオメトリを、デリゲートを経由して操作するメソッドが取得するためのデリゲートです。
        /// </summary>
        /// <returns></returns>
        public delegate GraphicsPath GetGeometry ();

        /// <summary>
        /// Supplies StateColor, which is read the first time StateBrush is accessed.
        /// </summary>
        private readonly ElementBrushFragmentGdi2D source;
        /// <summary>
        /// Null when the color has alpha 0, when the wrapped brush is null, or when the delegate
        /// constructor is used. Draw then falls back to drawContent.
        /// </summary>
        private readonly BrushProvider brushProvider;
        private readonly DrawContent drawContent;
        private readonly Vector2 elementPosition;
        private readonly Vector2? translation;
        /// <summary>
        /// Both providers below are created lazily by the BackgroundBrush and StateBrush
        /// properties, not by the constructors.
        /// </summary>
        private ColorBrushProvider backgroundBrushProvider;
        private ColorBrushProvider stateBrushProvider;
        private bool disposed = false;
        private uint backgroundColor;

        /// <summary>
        /// 指定された ARGB カラーで塗りつぶすブラシを初期化します。
        /// </summary>
        /// <param name="source">ブラシの元を表す <see cref="TrendX.VisualModel.Base2D.ElementBrushFragment2D"/> クラスのインスタンスです。</param>
        /// <param name="color">ARGB カラーで表す色です。</param>
        public ElementBrushGdi2D ( ElementBrushFragmentGdi2D source, uint color )
        {
            this.source = source;
            // A color with alpha 0 yields no provider, so this brush paints only background and
            // state layers.
            this.brushProvider = ColorBrushProvider.Create ( color );
        }

        /// <summary>
        /// 指定されたブラシを使用して要素を描画するためのインスタンスを作成します。
        /// </summary>
        /// <param name="source">色の元を表す <see cref="TrendX.VisualModel.Base2D.ElementBrushFragment2D"/> クラスのインスタンスです。</param>
        /// <param name="brush">要素を描画するために使用するブラシです。</param>
        public ElementBrushGdi2D ( ElementBrushFragmentGdi2D source, Brush brush )
        {
            this.source = source;
            this.brushProvider = WrappedBrushProvider.Create ( brush );
        }

        /// <summary>
        /// 指定された目的のために、このブラシを初期化します。
        /// </summary>
        /// <param name="source">このブラシを派生させる元となるブラシの情報です。</param>
        /// <param name="drawContent">背景シェイプを描画するデリゲートです。背景シェイプを描画しない場合は null を指定します。</param>
        /// <param name="elementPosition">要素の座標を論理ディスプレイを基準にして表したものです。</param>
        /// <param name="translation">この要素が移動要素の場合、この変位を表す座標です。移動要素ではない場合は null を指定します。</param>
        public ElementBrushGdi2D ( ElementBrushFragmentGdi2D source, DrawContent drawContent, Vector2 elementPosition, Vector2? translation )
        {
            // This constructor never sets brushProvider, so Draw always takes the drawContent
            // branch for the middle layer. If drawContent is null, there is no middle layer.
            this.source = source;
            this.drawContent = drawContent;
            this.elementPosition = elementPosition;
            this.translation = translation;
        }

        /// <summary>
        /// 背景色を取得または設定します。背景色をシェイプ描画で使用しない場合、値は 0 です。
        /// </summary>
        public uint BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
            }
        }

        /// <summary>
        /// 背景色のブラシを取得します。
        /// </summary>
        private ColorBrushProvider BackgroundBrush
        {
            get
            {
                // Only a non-null provider is cached. While BackgroundColor has alpha 0, Create
                // runs again on each access, so a later opaque value still takes effect. Once a
                // provider exists, later changes to BackgroundColor no longer reach Draw.
                if ( this.backgroundBrushProvider != null )
                {
                    return backgroundBrushProvider;
                }

                this.backgroundBrushProvider = ColorBrushProvider.Create ( this.BackgroundColor );

                return backgroundBrushProvider;
            }
        }

        /// <summary>
        /// 状態色のブラシを取得します。
        /// </summary>
        private ColorBrushProvider StateBrush
        {
            get
            {
                if ( this.stateBrushProvider != null )
                {
                    return stateBrushProvider;
                }

                // Same caching rule as BackgroundBrush. A state color with alpha 0 is re-checked
                // on every access but always yields null, because StateColor comes from the
                // source.
                this.stateBrushProvider = ColorBrushProvider.Create ( this.source.StateColor );

                return stateBrushProvider;
            }
        }

        /// <summary>
        /// 描画対象に、この浸透ブラシの指定通りに背景色と状態色を塗りつぶして表示します。
        /// </summary>
        /// <param name="context">要素を描画するための情報です。</param>
        /// <param name="getGeometry">要素を描画するジオメトリを取得するためのデリゲートです。</param>
        /// <param name="fillGeometry">要素のジオメトリを描画に使用したブラシで描画するデリゲートです。</param>
        public void Draw ( ElementDrawFragmentContextGdi2D context, GetGeometry getGeometry, FillGeometry fillGeometry )
        {
            // 背景色ブラシ
            if ( this.BackgroundBrush != null )
            {
                // The layer order matters: background first, middle second, and state last, so the
                // state color ends up painted over the element's own fill.
                fillGeometry.Invoke ( this.BackgroundBrush.GetBrush ( context ) );
            }

            // 要素のブラシ、または下に置いて塗る色
            if ( this.brushProvider != null )
            {
                fillGeometry.Invoke ( this.brushProvider.GetBrush ( context ) );
            }
            else if ( this.drawContent != null )
            {
                // The geometry delegate is only invoked on this branch. drawContent receives the
                // position and translation stored by the constructor, not values from this call.
                this.drawContent ( context, this.elementPosition, this.translation, getGeometry.Invoke() );
            }

            // 状態色ブラシ
            if ( this.StateBrush != null )
            {
                fillGeometry.Invoke ( this.StateBrush.GetBrush ( context ) );
            }
        }

        /// <summary>
        /// 描画対象に、この浸透ブラシの指定通りに背景色と状態色を塗りつぶして表示します。
        /// </summary>
        /// <param name="context">要素を描画するための情報です。</param>
        /// <param name="geometry">ジオメトリです。</param>
        public void Draw ( ElementDrawFragmentContextGdi2D context, GraphicsPath geometry )
        {
            // context.Graphics is read now, so it must already be acquired and non-null when this
            // overload is called.
            PathPainter painter = new PathPainter();
            painter.path = geometry;
            painter.graphics = context.Graphics;
            this.Draw ( context, painter.GetPath, painter.FillPath );
        }

        /// <summary>
        /// このクラスによって使用されるリソースを解放します。
        /// </summary>
        /// <param name="disposing">マネージリソースの解放中には true です。マネージリソースの解放中以外は false です。</param>
        private void Dispose ( bool disposing )
        {
            if ( disposing == false )
            {
                return;
            }

            // For a wrapped brush, this disposes the Brush that was passed to the constructor. For
            // a color provider, it disposes the SolidBrush created on first use.
            if ( this.brushProvider != null )
            {
                this.brushProvider.Release();
            }

            if ( this.backgroundBrushProvider != null )
            {
                this.backgroundBrushProvider.Release();
            }

            if ( this.stateBrushProvider != null )
            {
                this.stateBrushProvider.Release();
            }
        }

        /// <summary>
        /// このクラスで使用することができるリソースを解放します。
        /// </summary>
        public void Dispose ()
        {
            // The flag makes repeated Dispose calls no-ops, so providers are released at most once
            // through this path.
            if ( this.disposed == false )
            {
                this.disposed = true;

                this.Dispose ( true );
                GC.SuppressFinalize ( this );
            }
        }
    }
}
