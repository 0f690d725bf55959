/*
 * Draws a set of 3D line segments in one color with Direct3D 9. The draw fragment holds the color,
 * an optional world matrix and the element's vertex and index resource, and forwards keep requests
 * to that resource. On Draw it substitutes the identity matrix when none was given, calls Setup on
 * the shared type resource, and passes everything to it. The type resource owns one effect with a
 * technique named NormalTechnique. It binds the resource's point and index buffers and draws them
 * as an indexed line list in every pass.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using Color = System.Windows.Media.Color;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base3D;
using Vector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    public sealed class Lines3DElementDrawFragmentDirect3D9: ElementDrawFragmentDirect3D9
    {
        private readonly Lines3DElementTypeResourceDirect3D9 typeResource;
        private readonly Lines3DElementResourceDirect3D9 resource;
        private readonly uint color;
        private readonly Matrix4? matrix;

        public Lines3DElementDrawFragmentDirect3D9(
            Lines3DElementTypeResourceDirect3D9 typeResource, Lines3DElementResourceDirect3D9 resource, Color color,
            Matrix4? matrix)
        {
            this.typeResource = typeResource;
            this.resource = resource;
            this.color = color.ToArgb();
            this.matrix = matrix;
        }
        #region implementation

        public override bool KeepResources()
        {
            // Keeping this fragment keeps the shared buffers alive; the result of resource.Keep is
            // returned unchanged.
            return this.resource.Keep();
        }

        public override void UnkeepResources()
        {
            this.resource.Unkeep();
        }

        public override void Draw(ElementDrawFragmentContextDirect3D9 context)
        {
            // A null matrix means no world transform.
            var worldMatrix = this.matrix ?? Matrix4.Identity;

            this.typeResource.Setup(context);
            this.typeResource.Draw(this.Condition, resource, color, worldMatrix);
        }
        #endregion
    }

    public sealed class Lines3DElementTypeResourceDirect3D9 : ElementTypeResourceDirect3D9
    {
        private Effect effect;
        
        private EffectParameter zWriteEnableEffectParam;
        private EffectParameter colorEffectParam;
        private EffectParameter renderMatrixEffectParam;
        private EffectTechnique normalEffectTechnique;

        protected override void CreateResource()
        {
            this.CreateEffects();
        }

        protected override void DestroyResource()
        {
            this.DestroyEffects();
        }
        #region implementation
        internal void Draw(
            ElementDrawCondition3D condition,
            Lines3DElementResourceDirect3D9 resource,
            uint color, // ARGB
            Matrix4 worldMatrix)
        {
            var context = this.Context;
            var device = context.Device;

            // The clip-area frame drawer passes false here, but lines are drawn with the clip area
            // active.
            context.ActivateClipArea(true);

            var tr = context.DrawsTransparent(condition);
            // Transparent drawing turns off depth writes, so geometry drawn later is not rejected
            // by the depth of these lines.
            var zWriteEnable = !tr;

            zWriteEnableEffectParam.SetValue(zWriteEnable);
            colorEffectParam.SetValue(ColorConverter.ToDirect3DColor(color));

            var vc = resource.VerticesCount;
            // Each line in a line list uses two indices, so 10 indices give 5 lines.
            var ic = resource.IndicesCount / 2;
            // Vertices are bare Vector3 positions, so the stream stride is one Vector3.
            var size = Vector3.Size;

            device.SetStreamSource(0, resource.PointBuffer, size);
            device.SetIndices(resource.IndexBuffer);
            device.SetVertexDeclaration(resource.VertexDeclaration);

            // Direct3D側ではRenderMatrixとWorldMatrixを分けて扱っているので、
            // ここで前採用を掛け合わせてから渡す。
            var renderMatrix = worldMatrix * context.RenderMatrix;
            // The mesh drawer sends world and render matrices separately, but here they are
            // multiplied on the CPU and sent as one parameter.
            renderMatrixEffectParam.SetValue(renderMatrix.ToDirect3D());

            var technique = this.normalEffectTechnique;

            effect.Technique = technique;
            effect.Begin();

            // Every pass of the technique draws the full line list with the same state.
            foreach (EffectPass pass in technique.Passes)
            {
                pass.Begin();

                // Base vertex, minimum index and start index are all zero, so the whole buffers
                // are drawn in one call.
                device.DrawIndexedPrimitives(PrimitiveType.LineList, 0, 0, vc, 0, ic);
                pass.End();
            }

            effect.End();
        }

        private void CreateEffects()
        {
            var device = this.Device;
            var type = GetType();
            var name = "FragmentsDirect3D9.Lines3DElementTypeResourceDirect3D9.fxo";
            var flag = FxFlags.NotCloneable | FxFlags.LargeAddressAware;

            this.effect = EffectUtility.CreateEffect(device, type, name, flag);

            EffectParameterCollection eparams = effect.Parameters;
            EffectTechniqueCollection etechs = effect.Techniques;

            // Parameters are looked up by name once at creation, and Draw uses these cached
            // handles.
            this.zWriteEnableEffectParam = eparams["ZWriteEnable"];
            this.colorEffectParam = eparams["Color"];
            this.renderMatrixEffectParam = eparams["RenderMatrix"];
            this.normalEffectTechnique = etechs["NormalTechnique"];
        }

        private void DestroyEffects()
        {
            // Handles are dropped before the effect is disposed. The null check tolerates an
            // effect that was never created.
            this.renderMatrixEffectParam =
            this.zWriteEnableEffectParam =
            this.colorEffectParam = null;

            this.normalEffectTechnique = null;

            if (this.effect != null)
            {
                this.effect.Dispose();
                this.effect = null;
            }
        }

        #endregion
    }

}
