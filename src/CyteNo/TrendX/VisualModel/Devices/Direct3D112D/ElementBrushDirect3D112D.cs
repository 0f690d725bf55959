/*
 * Paints an element in up to three layers: an optional background fill, a main brush, and a
 * state-color overlay. The main brush is a cached solid color, a brush built lazily by a callback
 * (optionally clipped through a layer), or a content callback. Solid brushes are created on first
 * use from the render target context and kept until Dispose, which releases every item it created.
 * A color whose alpha byte is zero produces no brush, so that layer is skipped.
 */
using System;
using System.Collections.Generic;
using CyteNo.TrendX.Math.Geometry2D;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

// Windowsのカラーコードは,AABBGGRRであるので,
//  色に関する処理を行うときは,必要に応じて変更すること.

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    using Geometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
    using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;

    public sealed class ElementBrushDirect3D112D : ElementBrush, IDisposable
    {
        #region types

        /// <summary>
        /// Hides how a brush is obtained: the solid item creates its brush on demand, while the
        /// resource item wraps a brush that was created elsewhere and that it takes ownership of.
        /// </summary>
        private abstract class BrushItem
        {
            public virtual RectF? ClipRect
            {
                get { return null; }
            }

            // brush methods

            public abstract Brush GetBrush(ElementDrawFragmentContextDirect3D112D context);

            public virtual void Release()
            {
            }
        }

        private sealed class SolidBrushItem : BrushItem
        {
            private readonly uint _color;
            private SolidColorBrushValue _instance;

            public SolidBrushItem(uint color)
            {
                _color = color;
            }

            /// <summary>
            /// Hides the base ClipRect and returns the stored color instead, so SolidColors reads
            /// the color through this member. Through a BrushItem reference, the base getter still
            /// answers null, and Draw therefore never clips a solid brush.
            /// </summary>
            public new uint ClipRect
            {
                get { return _color; }
            }

            // methods

            public override Brush GetBrush(ElementDrawFragmentContextDirect3D112D context)
            {
                // The top byte is alpha in AABBGGRR order. For example, 0x00FF0000 has zero alpha
                // and returns null, so callers skip the fill, while 0x80FF0000 gets a brush.
                if ((_color & 0xFF000000u) == 0)
                    return null;

                // The brush is created once per item and reused on later draws until Release
                // disposes it.
                if (_instance == null)
                {
                    DeviceRenderTargetContext rt = context.RenderTargetContext;
                    _instance = rt.CreateSolidColorBrush(_color);
                }

                return _instance.Value;
            }

            public override void Release()
            {
                if (_instance != null)
                {
                    _instance.Dispose();
                    _instance = null;
                }
            }
        }

        private sealed class BrushResourceItem : BrushItem
        {
            private readonly RectF? _clipRect;
            private Brush _instance;

            /// <summary>
            /// Keeps the caller's Brush itself, so Release disposes it; the caller must not dispose
            /// it separately.
            /// </summary>
            public BrushResourceItem(Direct2DBrush brush)
            {
                _instance = brush.Brush;
                _clipRect = brush.ClipRect;
            }

            public override Brush GetBrush(ElementDrawFragmentContextDirect3D112D context)
            {
                return _instance;
            }

            public override RectF? ClipRect
            {
                get { return _clipRect; }
            }

            // methods

            public override void Release()
            {
                if (_instance != null)
                {
                    _instance.Dispose();
                    _instance = null;
                }
            }
        }

        // events

        public delegate void FillBoundsCallback(uint backgroundColor, uint stateColor, Rect2D bounds);

        public delegate Direct2DBrush CreateBrushCallback();

        public delegate void DrawContentCallback(Geometry elementGeometry);

        public delegate void FillGeometryCallback(Brush brush);

        public delegate Geometry GetGeometryCallback();

        #endregion

        // fields

        private readonly ElementBrushFragmentDirect3D112D _source;
        private BrushItem _brushItem;
        private readonly FillBoundsCallback _fillBounds;
        private readonly CreateBrushCallback _makeBrush;
        private readonly DrawContentCallback _drawContent;
        private SolidBrushItem _bgBrushItem;
        private SolidBrushItem _stateBrushItem;
        private bool _disposed;
        private uint _backgroundColor;



        // constructors

        public ElementBrushDirect3D112D(ElementBrushFragmentDirect3D112D source, uint color)
        {
            // The main brush is a fixed solid color. The other two constructors leave _brushItem
            // null and supply a FillBoundsCallback.
            _source = source;
            _brushItem = new SolidBrushItem(color);
        }
        public ElementBrushDirect3D112D(ElementBrushFragmentDirect3D112D source, FillBoundsCallback fillBounds, CreateBrushCallback createBrush)
        {
            _source = source;
            _fillBounds = fillBounds;
            // The brush is not created here. Draw calls createBrush the first time it runs and
            // caches the result.
            _makeBrush = createBrush;
        }
        public ElementBrushDirect3D112D(ElementBrushFragmentDirect3D112D source, FillBoundsCallback fillBounds, DrawContentCallback drawContent)
        {
            _source = source;
            _fillBounds = fillBounds;
            _drawContent = drawContent;
        }



        // properties

        public uint BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }
        private uint stateColor
        {
            get { return _source.StateColor; }
        }
        private SolidBrushItem backgroundBrushItem
        {
            // Created on first access from the BackgroundColor value at that moment. Setting
            // BackgroundColor after the first Draw does not change the cached brush.
            get { return _bgBrushItem ?? (_bgBrushItem = new SolidBrushItem(BackgroundColor)); }
        }
        private SolidBrushItem stateBrushItem
        {
            // Likewise takes the source's StateColor only once, on first use.
            get { return _stateBrushItem ?? (_stateBrushItem = new SolidBrushItem(stateColor)); }
        }
        internal static bool IsDrawableSolid(ElementBrushDirect3D112D brush)
        {
            // A null brush, a solid main brush, or any brush with a FillBounds callback can be
            // drawn through the solid or bounds path.
            if (brush == null)
                return true;
            if (brush._brushItem is SolidBrushItem)
                return true;
            return brush._fillBounds != null;
        }
        internal bool CanDrawWithSolid
        {
            get { return _brushItem is SolidBrushItem; }
        }
        internal IEnumerable<uint> SolidColors
        {
            get
            {
                // Yields up to three visible colors in drawing order: background, main, state.
                // Transparent ones are skipped. The cast below requires CanDrawWithSolid to be
                // true; otherwise it throws.
                uint color = BackgroundColor;
                if ((color & 0xFF000000u) != 0)
                    yield return color;

                color = ((SolidBrushItem)_brushItem).ClipRect;
                if ((color & 0xFF000000u) != 0)
                    yield return color;

                color = stateColor;
                if ((color & 0xFF000000u) != 0)
                    yield return color;
            }
        }



        // methods

        public void Draw(ElementDrawFragmentContextDirect3D112D context, FillGeometryCallback fillGeometry, GetGeometryCallback getGeometry)
        {
            // Fills in a fixed order so later layers cover earlier ones: background first, then
            // the main brush or content, then the state overlay.
            DeviceRenderTargetContext rt = context.RenderTargetContext;
            D2DFactory factory = context.D2dFactory;
            RenderTarget target = context.D2dRenderTarget;
            Brush brush = null;
            Brush stateBrush = null;

            if (backgroundBrushItem != null)
            {
                brush = backgroundBrushItem.GetBrush(context);
                if (brush != null)
                    fillGeometry(brush);
            }

            // The content callback runs only when there is neither a solid item nor a brush
            // factory.
            if (_brushItem != null || _makeBrush != null)
            {
                if (_brushItem == null)
                {
                    // Runs at most once; after this, _brushItem is set and later draws reuse the
                    // same brush.
                    Direct2DBrush brush0 = _makeBrush();
                    _brushItem = new BrushResourceItem(brush0);
                }

                brush = _brushItem.GetBrush(context);
                if (brush != null)
                {
                    Geometry clipGeometry = null;
                    Layer layer = null;
                    try
                    {
                        if (_brushItem.ClipRect != null)
                        {
                            RectF clipRect = _brushItem.ClipRect.Value;
                            clipGeometry = factory.CreateRectangleGeometry(clipRect);

                            layer = target.CreateLayer();
                            // The layer bounds cover the whole float range, so only the clip
                            // geometry limits drawing. The mask takes the brush's transform, which
                            // places the clip rectangle in the brush's coordinate space.
                            var bounds = new RectF(
                                float.MinValue, float.MinValue, float.MaxValue, float.MaxValue);
                            Matrix3x2F mat = brush.Transform;
                            var parameters = new LayerParameters(
                                bounds, clipGeometry, AntiAliasMode.Aliased, mat, 1f, null, LayerOptions.None);
                            target.PushLayer(parameters, layer);
                        }

                        fillGeometry(brush);
                    }
                    finally
                    {
                        // The finally block pops and disposes the layer and the clip geometry even
                        // if fillGeometry throws, so the render target's layer stack stays
                        // balanced.
                        if (layer != null)
                        {
                            target.PopLayer();
                            layer.Dispose();
                        }
                        if (clipGeometry != null)
                            clipGeometry.Dispose();
                    }
                }
            }

            else if (_drawContent != null)
            {
                _drawContent(getGeometry());
                // Called on the render target context right after the content callback returns.
                context.SetRasterizerState(rt);
            }

            if (this.stateBrushItem != null)
            {
                stateBrush = this.stateBrushItem.GetBrush(context);
                if (stateBrush != null)
                    fillGeometry(stateBrush);
            }
        }

        public void Draw(ElementDrawFragmentContextDirect3D112D context, Geometry geometry)
        {
            RenderTarget target = context.D2dRenderTarget;
            // Adapts a single geometry to both callbacks: fills go to that geometry, and the
            // content path receives the same geometry.
            Draw(context, delegate (Brush brush)
            {
                target.FillGeometry(geometry, brush);
            }, delegate
            {
                return geometry;
            });
        }

        public void FillBounds(ElementDrawFragmentContextDirect3D112D context, Rect2D bounds)
        {
            // Only the constructors taking a FillBoundsCallback set _fillBounds; with the color
            // constructor it is null.
            _fillBounds(BackgroundColor, stateColor, bounds);
        }

        private void dispose(bool disposing)
        {
            if (disposing)
            {
                // Each item disposes the brush it holds, including a brush taken over from the
                // CreateBrushCallback.
                if (_brushItem != null)
                    _brushItem.Release();

                if (_bgBrushItem != null)
                    _bgBrushItem.Release();

                if (_stateBrushItem != null)
                    _stateBrushItem.Release();
            }
        }

        public void Dispose()
        {
            // Repeated Dispose calls return here, so no brush is released twice.
            if (_disposed)
                return;
            _disposed = true;
            dispose(true);

            GC.SuppressFinalize(this);
        }
    }
}
