/*
 * Draws 3D triangle meshes with Direct3D 9, one submesh per brush. Each submesh is lit by a
 * diffuse and ambient light term and filled with either a solid color or a texture. The draw
 * fragment pairs brushes with the resource's mesh descriptions by index and turns each brush into
 * a device brush through the context. It then calls the shared type resource once per pair and
 * disposes the brush afterwards. The type resource owns one effect with a solid and a textured
 * technique and picks between them by brush type. Obsolete-type warnings are disabled for the
 * file, and an empty subclass keeps a former type name usable.
 */
using System;
using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Vector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;
using Vector4 = CyteNo.TrendX.Math.Geometry.Vector4;
using Color = System.Windows.Media.Color;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
#pragma warning disable 618

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    /// <summary>
    /// Holds the brushes, an optional world matrix and the mesh resource. Keep and Unkeep are
    /// forwarded to the resource.
    /// </summary>
    public sealed class Mesh3DElementDrawFragmentDirect3D9: ElementDrawFragmentDirect3D9
    {
        private readonly Mesh3DElementTypeResourceDirect3D9 typeResource;
        private readonly Mesh3DElementResourceDirect3D9 resource;
        private readonly ElementBrushFragmentDirect3D9[] brushes;
        private readonly Matrix4? matrix;

        public Mesh3DElementDrawFragmentDirect3D9(
            Mesh3DElementTypeResourceDirect3D9 typeResource,
            Mesh3DElementResourceDirect3D9 resource,
            ElementBrushFragmentDirect3D9[] brushes,
            Matrix4? matrix)
        {
            this.typeResource = typeResource;
            this.resource = resource;
            this.brushes = brushes;
            this.matrix = matrix;
        }

        /// <summary>
        /// Single-brush form. The brush is wrapped in a one-element array, so only the first
        /// submesh is drawn when the resource holds more.
        /// </summary>
        public Mesh3DElementDrawFragmentDirect3D9(
            Mesh3DElementTypeResourceDirect3D9 typeResource,
            Mesh3DElementResourceDirect3D9 resource,
            ElementBrushFragmentDirect3D9 brush,
            Matrix4? matrix)
        {
            this.typeResource = typeResource;
            this.resource = resource;
            this.brushes = new [] {brush};
            this.matrix = matrix;
        }
        #region implementation

        public override bool KeepResources()
        {
            return this.resource.Keep();
        }

        public override void UnkeepResources()
        {
            this.resource.Unkeep();
        }

        public override void Draw(ElementDrawFragmentContextDirect3D9 context)
        {
            // 配列の大きさが中身と合ってなくても気にしない
            var n = System.Math.Min(brushes.Length, resource.MeshDescriptions.Length);
            // With 3 brushes and 2 mesh descriptions, n is 2, and the third brush is never turned
            // into a device brush.
            for (int i = 0; i < n; i++)
            {
                var brush = context.CreateBrush(brushes[i]);
                // CreateBrush may return null, in which case this submesh is skipped.
                if (brush != null)
                {
                    // The finally block disposes the device brush even if drawing throws. Setup
                    // runs again for every submesh.
                    try
                    {
                        var worldMatrix = this.matrix ?? Matrix4.Identity;
                        this.typeResource.Setup(context);
                        this.typeResource.Draw(this.Condition, resource, i, brush, worldMatrix);
                    }
                    finally
                    {
                        brush.Dispose();
                    }
                }
            }
        }
        #endregion
    }

    public class Mesh3DElementTypeResourceDirect3D9 : ElementTypeResourceDirect3D9
    {
        private Effect effect;

        private EffectParameter zWriteEnableEffectParam;
        private EffectParameter cullModeEffectParam;
        private EffectParameter lightEffectParam;
        private EffectParameter colorEffectParam;
        private EffectParameter textureEffectParam;
        private EffectParameter texAddressUEffectParam;
        private EffectParameter texAddressVEffectParam;
        private EffectParameter worldMatrixEffectParam;
        private EffectParameter renderMatrixEffectParam;

        private EffectTechnique solidEffectTechnique;
        private EffectTechnique texturedEffectTechnique;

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
            Mesh3DElementResourceDirect3D9 resource,
            int meshIndex,
            ElementBrushDirect3D9 brush,
            Matrix4 worldMatrix)
        {
            var context = this.Context;
            var device = context.Device;

            context.ActivateClipArea(true);

            var tr = context.DrawsTransparent(condition);
            var zWriteEnable = !tr;
            // Transparent meshes draw both faces without depth writes. Opaque ones cull
            // clockwise-wound triangles.
            var cullMode = tr ? Cull.None : Cull.Clockwise;

            zWriteEnableEffectParam.SetValue(zWriteEnable);
            cullModeEffectParam.SetValue((int)cullMode);

            var feel = brush.Feel;
            var avec = context.LightVector * feel.DiffuseRatio;
            float aofs = feel.AmbientRatio;

            // The light direction scaled by the diffuse ratio goes in xyz and the ambient ratio in
            // w, packed into one parameter. For example, diffuse 0.8 and ambient 0.2 give (0.8·L,
            // 0.2).
            var light = new Vector4(avec, aofs);
            var lightD3D = light.ToDirect3D();
            lightEffectParam.SetValue(lightD3D);

            bool textured;
            // Only solid and texture brushes are drawn. Any other brush type returns below after
            // the depth, cull and light parameters are already set, and nothing is drawn.
            if (brush is SolidElementBrushDirect3D9)
            {
                textured = false;

                var solid = (SolidElementBrushDirect3D9)brush;
                var color = ColorConverter.ToDirect3DColor(solid.Color);
                colorEffectParam.SetValue(color);
            }
            else if (brush is TextureElementBrushDirect3D9)
            {
                textured = true;

                var tex = (TextureElementBrushDirect3D9)brush;
                var color = ColorConverter.ToDirect3DColor(tex.Color);
                colorEffectParam.SetValue(color);
                textureEffectParam.SetValue(tex.Texture);
                // Address modes are passed to the effect as integers.
                texAddressUEffectParam.SetValue((int)tex.AddressU);
                texAddressVEffectParam.SetValue((int)tex.AddressV);
            }
            else
            {
                return;
            }

            var meshDescription = resource.MeshDescriptions[meshIndex];
            uint vi = meshDescription.VerticesIndex;
            uint vc = meshDescription.VerticesCount;
            uint ii = meshDescription.IndicesIndex;
            uint ic = meshDescription.IndicesCount;
            // Positions, normals and texture coordinates live in separate streams, each with its
            // own stride.
            uint psize = Vector3.Size;
            uint nsize = Vector3.Size;
            uint csize = Vector2.Size;

            device.SetStreamSource(0, resource.PointBuffer, psize);
            device.SetStreamSource(1, resource.NormalBuffer, nsize);
            // Texture coordinates are bound only when the textured technique will be used.
            if (textured)
            {
                device.SetStreamSource(2, resource.TextureCoordinateBuffer, csize);
            }
            device.SetIndices(resource.IndexBuffer);
            device.SetVertexDeclaration(resource.VertexDeclaration);

            // World and render matrices go to the effect separately here, while the line drawer
            // multiplies them first.
            var worldMatrixD3D = worldMatrix.ToDirect3D();
            var renderMatrixD3D = context.RenderMatrix.ToDirect3D();
            worldMatrixEffectParam.SetValue(worldMatrixD3D);
            renderMatrixEffectParam.SetValue(renderMatrixD3D);

            var technique = textured ? texturedEffectTechnique : solidEffectTechnique;

            effect.Technique = technique;
            effect.Begin();

            foreach (EffectPass pass in technique.Passes)
            {
                pass.Begin();
                // Each triangle uses three indices, so 36 indices give 12 triangles.
                uint pc = ic / 3;
                
                // The vertex offset is passed as the base vertex and the minimum index is zero, so
                // the mesh's indices count from the start of its own vertex range.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, (int)vi, 0u, vc, ii, pc);
                pass.End();
            }

            effect.End();
        }

        private void CreateEffects()
        {
            var device = this.Device;
            var type = GetType();
            var name = "FragmentsDirect3D9.Mesh3DElementTypeResourceDirect3D9.fxo";
            var flag = FxFlags.NotCloneable | FxFlags.LargeAddressAware;

            this.effect = EffectUtility.CreateEffect(device, type, name, flag);

            EffectParameterCollection eparams = effect.Parameters;
            EffectTechniqueCollection etechs = effect.Techniques;

            // Handles are cached once by name; Draw relies on every one of them.
            this.zWriteEnableEffectParam = eparams["ZWriteEnable"];
            this.cullModeEffectParam = eparams["CullMode"];
            this.lightEffectParam = eparams["Light"];
            this.colorEffectParam = eparams["Color"];
            this.textureEffectParam = eparams["Texture"];
            this.texAddressUEffectParam = eparams["TexAddressU"];
            this.texAddressVEffectParam = eparams["TexAddressV"];
            this.worldMatrixEffectParam = eparams["WorldMatrix"];
            this.renderMatrixEffectParam = eparams["RenderMatrix"];
            this.solidEffectTechnique = etechs["SolidTechnique"];
            this.texturedEffectTechnique = etechs["TexturedTechnique"];
        }

        private void DestroyEffects()
        {
            // Handles are dropped before the effect is disposed. The null check tolerates an
            // effect that was never created.
            this.zWriteEnableEffectParam =
            this.cullModeEffectParam =
            this.lightEffectParam =
            this.colorEffectParam =
            this.textureEffectParam =
            this.texAddressUEffectParam =
            this.texAddressVEffectParam =
            this.worldMatrixEffectParam =
            this.renderMatrixEffectParam = null;

            this.solidEffectTechnique =
            this.texturedEffectTechnique = null;

            if (this.effect != null)
            {
                this.effect.Dispose();
                this.effect = null;
            }
        }

        #endregion
    }

    /// <summary>
    /// Keeps the former name usable as a subclass that adds nothing. The Obsolete message names the
    /// type to use instead, and the class is hidden from editor browsing.
    /// </summary>
    [Obsolete("Mesh3DElementTypeResourceDirect3D9")]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class Mesh3DElementDrawFragmentResourceDirect3D9 : Mesh3DElementTypeResourceDirect3D9
    {
    }
}
