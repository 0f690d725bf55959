/*
 * Describes how one stroke is drawn: an optional dash pattern, a background and a foreground ARGB
 * color, or an eraser flag. Solid color brushes and the dash texture entry are asked from the
 * context once and cached on the pen. Each stroke draw builds a fresh stroke style whose dash
 * lengths are divided by the stroke width. The caller's callback then runs once for each non-null
 * brush, background first and foreground second. Dispose releases whatever was cached.
 */
using System;
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    using Geometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
    public sealed class ElementPenDirect3D112D
        : IDisposable
    {
        /// <summary>
        /// Converted from the caller's doubles to floats once; null means no dash pattern is handed
        /// on.
        /// </summary>
        private readonly float[] dashStyle;

        /// <summary>
        /// Filled by GetCachedStrokeStyle from the unscaled dash pattern and released by Dispose.
        /// </summary>
        private CachedEntry strokeStyle;

        private uint backgroundColor;
        private uint foregroundColor;

        /// <summary>
        /// Created on first use from the color at that moment; a later change to ForegroundColor
        /// does not rebuild a foreground brush that is already cached.
        /// </summary>
        private SolidColorBrushValue backgroundBrush;
        private SolidColorBrushValue foregroundBrush;

        private readonly bool isEraser;

        private bool isDisposed;

        internal ElementPenDirect3D112D(double[] dashStyle, uint backgroundColor, uint foregroundColor)
        {
            this.dashStyle = dashStyle == null ? null : dashStyle.Select(d => (float)d).ToArray();

            // Only colors with a non-zero alpha byte are kept, so the stored value is either 0 or
            // visible: 0x00FF0000 leaves the field 0, while 0x80FF0000 is stored.
            if ((backgroundColor & 0xFF000000) != 0) {
                this.BackgroundColor = backgroundColor;
            }

            if ((foregroundColor & 0xFF000000) != 0) {
                this.ForegroundColor = foregroundColor;
            }
        }

        /// <summary>
        /// Foreground-only pen with no dash pattern; a color whose alpha byte is zero leaves the
        /// pen without a foreground.
        /// </summary>
        internal ElementPenDirect3D112D(uint lineColor)
        {
            if ((lineColor & 0xFF000000) != 0) {
                this.ForegroundColor = lineColor;
            }
        }

        /// <summary>
        /// Both colors stay 0, so a pen made here gets neither a background brush nor a foreground
        /// brush.
        /// </summary>
        internal ElementPenDirect3D112D(bool isEraser)
        {
            this.isEraser = isEraser;
        }

        /// <summary>
        /// Asks the render context once for the entry built from the unscaled dash pattern and
        /// reuses it after that; if the context gives null, the next call asks again.
        /// </summary>
        internal CachedEntry GetCachedStrokeStyle(ElementDrawFragmentContextDirect3D112D context)
        {
            var s = this.strokeStyle;

            if (s != null) {
                return s;
            }

            var renderContext = context.RenderContext;
            
            this.strokeStyle = renderContext.GetDashTexture(this.dashStyle);

            return this.strokeStyle;
        }

        /// <summary>
        /// Builds a new stroke style on every call, with each dash length divided by scale, e.g.
        /// dashes {4, 2} at scale 2 become {2, 1}.
        /// </summary>
        private StrokeStyleValue GetStrokeStyle(ElementDrawFragmentContextDirect3D112D context, float scale)
        {
            var renderContext = context.RenderContext;

            float[] dashStyle = null;

            if (this.dashStyle != null) {
                dashStyle = Enumerable.Select(this.dashStyle, d => d / scale).ToArray();
            }

            return renderContext.CreateStrokeStyle(dashStyle);
        }

        public uint BackgroundColor
        {
            get { return this.backgroundColor; }
            private set { this.backgroundColor = value; }
        }

        public uint ForegroundColor
        {
            get
            {
                // An eraser reports 0 here whatever is stored; ForegroundColor2D gives the raw
                // stored value instead.
                if (this.IsEraser) {
                    return 0;
                }

                return this.foregroundColor;
            }
            set
            {
                this.foregroundColor = value;
            }
        }

        public uint ForegroundColor2D
        {
            get
            {
                return this.foregroundColor;
            }
        }

        private SolidColorBrushValue GetBackgroundBrush(ElementDrawFragmentContextDirect3D112D context)
        {
            // Because of the alpha filter in the constructors, 0 here can only mean no background
            // was given.
            if (this.BackgroundColor == 0) {
                return null;
            }

            var c = this.backgroundBrush;

            if (c != null) {
                return c;
            }

            var renderTargetContext = context.RenderTargetContext;
            this.backgroundBrush = renderTargetContext.CreateSolidColorBrush(this.BackgroundColor);
            return this.backgroundBrush;
        }

        public SolidColorBrushValue GetForegroundBrush(ElementDrawFragmentContextDirect3D112D context)
        {
            // Uses the raw stored value, so the eraser flag does not suppress this brush.
            if (this.ForegroundColor2D == 0) {
                return null;
            }

            var c = this.foregroundBrush;

            if (c != null) {
                return c;
            }

            var renderTargetContext = context.RenderTargetContext;
            this.foregroundBrush = renderTargetContext.CreateSolidColorBrush(this.ForegroundColor2D);
            return this.foregroundBrush;
        }

        internal bool IsEraser
        {
            get
            {
                return this.isEraser;
            }
        }

        /// <summary>
        /// The checks run in order: an eraser never blends, any dash pattern blends, a background
        /// whose alpha is below 0xFF blends, no foreground does not, and otherwise the foreground
        /// alpha decides. For example, foreground 0x80000000 has alpha 0x80 and blends, while
        /// 0xFF00FF00 does not.
        /// </summary>
        internal bool UsesBlend
        {
            get
            {
                if (this.IsEraser) {
                    return false;
                }
                else if (this.dashStyle != null) {
                    return true;
                }
                else if (this.BackgroundColor != 0 && (this.BackgroundColor & 0xFF000000U) != 0xFF000000U) {
                    return true;
                }
                else if (this.ForegroundColor == 0) {
                    return false;
                }
                else {
                    return (this.ForegroundColor & 0xFF000000U) != 0xFF000000U;
                }
            }
        }

        internal void DrawWithStroke(ElementDrawFragmentContextDirect3D112D context, DrawGeometryCallback drawGeometry)
        {
            // A stroke one device unit wide, converted to section units; with a
            // DeviceToSectionScaling of 2.5 the width is 2.5, and that same value is the scale for
            // the dash lengths.
            float strokeWidth = (float)(1 * context.DeviceToSectionScaling);

            var strokeStyle = this.GetStrokeStyle(context, strokeWidth);
            Microsoft.WindowsAPICodePack.DirectX.Direct2D1.StrokeStyle strokeStyle2;
            if (strokeStyle == null) {
                strokeStyle2 = null;
            }
            else {
                strokeStyle2 = strokeStyle.Value;
            }

            var backgroundBrush = this.GetBackgroundBrush(context);
            var foreground = GetForegroundBrush(context);

            // Background goes down first and foreground over it, both with the same width and
            // style, so a dashed foreground can sit over a solid-colored underlay.
            if (backgroundBrush != null) {
                drawGeometry(backgroundBrush.Value, strokeWidth, strokeStyle2);
            }

            if (foreground != null) {
                drawGeometry(foreground.Value, strokeWidth, strokeStyle2);
            }
        }

        /// <summary>
        /// Strokes the given geometry straight onto the context's Direct2D render target through
        /// DrawWithStroke.
        /// </summary>
        public void Draw(ElementDrawFragmentContextDirect3D112D context, Geometry geometry)
        {
            var renderTarget = context.D2dRenderTarget;

            this.DrawWithStroke(
                context,
                (C, SW, SS) =>
                {
                    renderTarget.DrawGeometry(
                        geometry,
                        C,
                        SW,
                        SS);
                });
        }

        /// <summary>
        /// Like Draw, but a dashed stroke style is swapped for a solid one that keeps the same
        /// caps, line join and miter limit.
        /// </summary>
        public void DrawSolid(ElementDrawFragmentContextDirect3D112D context, Geometry geometry)
        {
            var d2dFactory = context.D2dFactory;
            var renderTarget = context.D2dRenderTarget;

            this.DrawWithStroke(
                context,
                (C, SW, SS) =>
                {
                    var strokeStyle2 = SS;

                    // A null or already solid style needs no swap and is used as it is.
                    if (strokeStyle2 != null && strokeStyle2.DashStyle != Microsoft.WindowsAPICodePack.DirectX.Direct2D1.DashStyle.Solid) {
                        var strokeStyleProperties = new StrokeStyleProperties
                             (
                                strokeStyle2.StartCap,
                                strokeStyle2.EndCap,
                                strokeStyle2.DashCap,
                                strokeStyle2.LineJoin,
                                strokeStyle2.MiterLimit,
                                DashStyle.Solid,
                                0
                            );

                        // The replacement style is made and disposed for each brush drawn, so up
                        // to two are built per DrawSolid call.
                        using (var strokeStyle3 = d2dFactory.CreateStrokeStyle(strokeStyleProperties)) {
                            renderTarget.DrawGeometry(
                                geometry,
                                C,
                                SW,
                                strokeStyle3);
                        }

                        return;
                    }

                    renderTarget.DrawGeometry(
                        geometry,
                        C,
                        SW,
                        SS);
                });
        }

        private void Dispose(bool disposing)
        {
            if (!disposing) {
                return;
            }

            // Each cached resource is released and nulled, so a resource is never disposed twice.
            if (this.strokeStyle != null) {
                this.strokeStyle.Dispose();
                this.strokeStyle = null;
            }

            if (this.backgroundBrush != null) {
                this.backgroundBrush.Dispose();
                this.backgroundBrush = null;
            }

            if (this.foregroundBrush != null) {
                this.foregroundBrush.Dispose();
                this.foregroundBrush = null;
            }
        }

        public void Dispose()
        {
            if (this.isDisposed) {
                return;
            }

            this.isDisposed = true;
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// strokeStyle is null when the render context gives no stroke style.
        /// </summary>
        public delegate void DrawGeometryCallback(SolidColorBrush brush, float strokeWidth, StrokeStyle strokeStyle);
    }
}
