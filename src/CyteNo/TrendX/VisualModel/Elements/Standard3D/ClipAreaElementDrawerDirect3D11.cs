/*
 * Direct3D 11 drawer for the clip-area element, with concrete subclasses chosen by the device's
 * feature level. Create picks the subclass, Draw activates the context transform and then calls
 * the subclass's DrawCore with the type resource, color and plane descriptions, and GetTrackerSize
 * gives subclasses a fixed pixel size in viewport units.
 */
using System;
using System.Windows.Media.Media3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.Math.Geometry3D;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Elements.Standard;
using D3DFeatureLevel = Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    /// <summary>
    /// Direct3D 11.0 æç”»å™¨ã®ã€<see cref="ClipAreaElementTypeResourceDirect3D11"/> ã®éƒ¨å“æç”»ã‚’å®Ÿè¡Œã™ã‚‹éƒ¨å“æç”»ã‚¨ãƒ³ã‚¸ãƒ³ã®å®Ÿè£…éƒ¨å“ã§ã™ã€‚
    /// </summary>
    internal abstract class ClipAreaElementDrawerDirect3D11
        : ElementDrawerDirect3D11
    {
        /// <summary>
        /// Only Create and subclasses build drawers.
        /// </summary>
        protected ClipAreaElementDrawerDirect3D11(ElementDrawFragmentContextDirect3D11 context) : base(context) { }

        /// <summary>
        /// ã“ã®æç”»å™¨ã®æç”»å‡¦ç†ã‚’ã‚‚ã¨ã«ã€æ–°ã—ã„ <see cref="ClipAreaElementDrawerDirect3D11"/> ã®ã‚¤ãƒ³ã‚¹ã‚¿ãƒ³ã‚¹ã‚’åˆæœŸåŒ–ã—ã¾ã™ã€‚
        /// </summary>
        /// <param name="context">åˆæœŸåŒ–ä¸­ã® <see cref="ElementDrawerDirect3D11"/>ã€‚</param>
        public static ClipAreaElementDrawerDirect3D11 Create(ElementDrawFragmentContextDirect3D11 context)
        {
            // Devices below feature level 11_0 get ClipAreaElementDrawerDirect3D119; level 11_0
            // and above get ClipAreaElementDrawerDirect3D1111.
            var device = context.RenderContext;
            if (device.FeatureLevel < D3DFeatureLevel.Feature_11_0) return new ClipAreaElementDrawerDirect3D119(context);
            else return new ClipAreaElementDrawerDirect3D1111(context);
        }

        /// <summary>
        /// ã“ã®æç”»å™¨ã®æç”»å‡¦ç†ã‚’å®Ÿè¡Œã—ã¾ã™ã€‚
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="typeResource"/>ãŒãƒŒãƒ«å‚ç…§ã§ã™ã€‚</exception>
        /// <exception cref="InvalidOperationException">ã“ã®æç”»å™¨ã®å¯¿å‘½ã¯æœ‰åŠ¹ã§ã¯ã‚ã‚Šã¾ã›ã‚“ã€‚</exception>
        public void Draw(ClipAreaElementTypeResourceDirect3D11 typeResource, uint color, ClipAreaElement.PlaneDescription[] planeDescriptions)
        {
            // The transform is activated before DrawCore so every subclass draws with the
            // context's current transform.
            this.Context.ActivateTransform();
            DrawCore(typeResource, color, planeDescriptions);
        }

        /// <summary>
        /// ã“ã®æç”»å™¨ã®æç”»å‡¦ç†ã‚’å®Ÿè¡Œã—ã¾ã™ã€‚
        /// </summary>
        /// <param name="typeResource">æç”»ã‚’è¡Œã† <see cref="ClipAreaElementTypeResourceDirect3D11"/>ã€‚</param>
        protected abstract void DrawCore(ClipAreaElementTypeResourceDirect3D11 typeResource, uint color, ClipAreaElement.PlaneDescription[] planeDescriptions);

        /// <summary>
        /// Converts a 10-pixel size into normalized device units, where the whole viewport spans 2.
        /// Example: an 800 by 600 viewport gives 10/400 = 0.025 across and 10/300 ≈ 0.033 down.
        /// </summary>
        protected TrendX.Graphics.Direct3D.Vector2 GetTrackerSize()
        {
            var ctx = this.Context.RenderTargetContext;
            float size = 10f;
            float width = ctx.ViewportWidth;
            float height = ctx.ViewportHeight;
            return new Graphics.Direct3D.Vector2(size / (width / 2f), size / (height / 2f));
        }
    }
}
