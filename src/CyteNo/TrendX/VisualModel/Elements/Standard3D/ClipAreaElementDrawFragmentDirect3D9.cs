/*
 * Draws the outline planes of a clip area in 3D with Direct3D 9, along with a small textured
 * rotation tab on each plane. The draw fragment keeps a color and its own copy of the plane
 * descriptions. On Draw it calls Setup on a shared type resource and then hands these values to
 * it. The type resource owns one compiled effect and one texture made from the rotate-arrow
 * tracker image. Both are created together in CreateResource and released in reverse order in
 * DestroyResource. Drawing runs pass 0 of the first technique for every plane, then pass 1 for
 * every tab, reusing the same per-plane matrices.
 */
using System.Linq;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Elements.Standard;
using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Vector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;
using Color = System.Windows.Media.Color;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    internal sealed class ClipAreaElementDrawFragmentDirect3D9 : ElementDrawFragmentDirect3D9
    {
        private readonly ClipAreaElementTypeResourceDirect3D9 typeResource;
        private readonly uint color;
        private readonly ClipAreaElement.PlaneDescription[] planeDescriptions;

        public ClipAreaElementDrawFragmentDirect3D9(
            ClipAreaElementTypeResourceDirect3D9 typeResource,
            Color color,
            ClipAreaElement.PlaneDescription[] planeDescriptions)
        {
            this.typeResource = typeResource;
            // Stored as packed ARGB; the type resource converts it to a Direct3D color on each
            // draw.
            this.color = color.ToArgb();
            // Cloning keeps later changes to the caller's array from reaching this fragment,
            // though array elements are not themselves copied if they are references. A null input
            // becomes an empty array. Both draw loops then skip every plane, while the effect
            // still begins and ends.
            this.planeDescriptions = planeDescriptions != null ? (ClipAreaElement.PlaneDescription[])planeDescriptions.Clone() : new ClipAreaElement.PlaneDescription[0];
        }
        #region implementation

        public override void Draw(ElementDrawFragmentContextDirect3D9 context)
        {
            // Setup is called with the context before Draw, which reads the resource's Context and
            // Device.
            typeResource.Setup(context);
            typeResource.Draw(this.Condition, color, planeDescriptions);
        }
        #endregion
    }

    public class ClipAreaElementTypeResourceDirect3D9 : ElementTypeResourceDirect3D9
    {
        private Effect effect;

        private EffectParameter renderMatrixEffectParam;
        private EffectParameter eyeVectorEffectParam;
        private EffectParameter planeMatrixEffectParam;
        private EffectParameter sizeEffectParam;
        private EffectParameter colorEffectParam;
        private EffectParameter textureEffectParam;
        private EffectTechnique defaultEffectTechnique;
        private EffectPass planeEffectPass, trackerEffectPass;
        private Texture texture;

        protected override void CreateResource()
        {
            this.CreateEffects();
            this.CreateTextures();
        }

        protected override void DestroyResource()
        {
            // Released in the reverse order of CreateResource.
            this.DestroyTextures();
            this.DestroyEffects();
        }
        #region implementation

        /// <summary>
        /// Converts 10 pixels to normalized device units, in which the viewport spans 2 units each
        /// way. For an 800×600 viewport this gives (10/400, 10/300) = (0.025, 0.0333).
        /// </summary>
        private Vector2 GetTrackerSize()
        {
            var device = this.Context.Device;
            float t = 10;
            float w = device.Viewport.Width;
            float h = device.Viewport.Height;
            return new Vector2(t / (w / 2), t / (h / 2));
        }

        internal void Draw(
            ElementDrawCondition3D condition,
            uint color,
            ClipAreaElement.PlaneDescription[] planeDescriptions)
        {
            var context = this.Context;
            var device = context.Device;

            // Passes false, while the line and mesh drawers pass true, so the frame and tabs are
            // drawn with the clip area inactive.
            context.ActivateClipArea(false);

            var renderMatrix = context.RenderMatrix.ToDirect3D();
            var eyeVector = context.ViewMatrix;
            // The eye vector is the negated third column of the view matrix (M13, M23, M33),
            // narrowed from double to float.
            var eyeVectorD3D = new Vector3((float)-eyeVector.M13, -(float)context.ViewMatrix.M23, -(float)context.ViewMatrix.M33);

            // Plane matrices and sizes are converted once here, so both loops below reuse them.
            var planeParams = planeDescriptions.Select(dsc => new
            {
                Matrix = dsc.Matrix.ToDirect3D(),
                Size = dsc.Size.ToDirect3D(),
            })
            .ToArray();
            Vector2 trackerSize = GetTrackerSize();
            var colorD3D = ColorConverter.ToDirect3DColor(color);

            var vBuf = context.UnitVertexBuffer2;
            var vDecl = context.UnitVertexDeclaration2;
            // Every draw in both passes uses the context's shared unit vertex buffer; only the
            // effect parameters differ between draws.
            device.SetStreamSource<Vector2>(0, vBuf);
            device.SetVertexDeclaration(vDecl);

            // Parameters shared by every draw are set before effect.Begin.
            effect.Technique = defaultEffectTechnique;
            eyeVectorEffectParam.SetValue(eyeVectorD3D);
            renderMatrixEffectParam.SetValue(renderMatrix);
            effect.Begin();

            // クリップ枠
            colorEffectParam.SetValue(colorD3D);
            planeEffectPass.Begin();
            foreach (var pm in planeParams)
            {
                planeMatrixEffectParam.SetValue(pm.Matrix);
                sizeEffectParam.SetValue(pm.Size);

                // Inside an active pass, changed parameters reach the device only through
                // CommitChanges. That is why it follows each per-plane SetValue.
                effect.CommitChanges();

                // Two triangle-strip primitives use four vertices, so each plane is drawn as one
                // quad.
                device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
            }
            planeEffectPass.End();
            
            // クリップ枠の回転式タブ
            sizeEffectParam.SetValue(trackerSize);
            // Size now holds the tab size and Texture the arrow image, both set before the tracker
            // pass begins. Color keeps the value set for the frame pass.
            textureEffectParam.SetValue(texture);

            trackerEffectPass.Begin();
            foreach (var pm in planeParams)
            {
                // Only the matrix changes per tab, so every tab shares the fixed size computed by
                // GetTrackerSize.
                planeMatrixEffectParam.SetValue(pm.Matrix);

                effect.CommitChanges();

                device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, 2);
            }
            trackerEffectPass.End();

            effect.End();
        }

        private void CreateEffects()
        {
            var device = this.Device;
            var type = GetType();
            var name = "FragmentsDirect3D9.ClipAreaElementTypeResourceDirect3D9.fxo";
            var flag = FxFlags.NotCloneable | FxFlags.LargeAddressAware;

            this.effect = EffectUtility.CreateEffect(device, type, name, flag);

            EffectParameterCollection eparams = effect.Parameters;
            EffectTechniqueCollection etechs = effect.Techniques;

            this.renderMatrixEffectParam = eparams["RenderMatrix"];
            this.eyeVectorEffectParam = eparams["EyeVector"];
            this.planeMatrixEffectParam = eparams["PlaneMatrix"];
            this.sizeEffectParam = eparams["Size"];
            this.colorEffectParam = eparams["Color"];
            this.textureEffectParam = eparams["Texture"];
            // Relies on the effect's pass order: in the first technique, pass 0 draws the planes
            // and pass 1 draws the tabs.
            this.defaultEffectTechnique = etechs[0];
            this.planeEffectPass = defaultEffectTechnique.Passes[0];
            this.trackerEffectPass = defaultEffectTechnique.Passes[1];
        }

        private void DestroyEffects()
        {
            // Handles are cleared before the effect is disposed. The null check lets this run when
            // the effect was never created.
            this.textureEffectParam =
            this.sizeEffectParam =
            this.colorEffectParam =
            this.planeMatrixEffectParam =
            this.eyeVectorEffectParam =
            this.renderMatrixEffectParam = null;

            this.trackerEffectPass =
            this.planeEffectPass = null;

            this.defaultEffectTechnique = null;

            if (this.effect != null)
            {
                this.effect.Dispose();
                this.effect = null;
            }
        }

        private void CreateTextures()
        {
            var device = this.Device;
            var source = TrackerImages.GetImage(TrackerType.ArrowRotate);
            int width = source.PixelWidth;
            int height = source.PixelHeight;
            // Bytes per row. For example, a 32-bit image 24 pixels wide gives 32 × 24 / 8 = 96.
            int rowBytes = source.Format.BitsPerPixel * width / 8;
            var bytes = new byte[rowBytes * height];
            source.CopyPixels(bytes, rowBytes, 0);
            // A dynamic texture in the default pool is locked with Discard so the whole image can
            // be written.
            this.texture = Texture.Create(device, (uint)width, (uint)height, 1, Usage.Dynamic, Format.A8B8G8R8, Pool.Default);
            var lres = this.texture.LockRect(0, LockFlags.Discard);
            // Copied row by row, since the locked pitch may differ from rowBytes.
            lres.CopyRows(bytes, rowBytes, rowBytes, height);
            this.texture.UnlockRect(0);
        }

        private void DestroyTextures()
        {
            if (this.texture != null)
            {
                this.texture.Dispose();
                this.texture = null;
            }
        }
        #endregion
    }

}
