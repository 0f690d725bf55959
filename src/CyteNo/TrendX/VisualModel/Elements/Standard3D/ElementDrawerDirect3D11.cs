/*
 * Base for drawers that render an element with Direct3D 11 through a fragment context. The context
 * given at construction is kept for the drawer's lifetime. The protected properties reach the
 * render context, render target context, device and device context through it. Sampler states per
 * texture tile type come from a shared type resource that is fetched lazily and then cached.
 */
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    /// <summary>
    /// Direct3D11 の DrawingContext で独自の描画を行うクラス
    /// </summary>
    abstract class ElementDrawerDirect3D11
    {
        private readonly ElementDrawFragmentContextDirect3D11 context;
        /// <summary>
        /// Null until the first GetSamplerState call, then reused by every later call.
        /// </summary>
        private TextureMaterialSamplerStateTypeResourceDirect3D11 samplerResource;

        protected ElementDrawerDirect3D11(ElementDrawFragmentContextDirect3D11 context)
        {
            this.context = context;
        }

        protected ElementDrawFragmentContextDirect3D11 Context
        {
            get { return context; }
        }

        protected DeviceRenderContext RenderContext
        {
            get { return Context.RenderContext; }
        }

        protected DeviceRenderTargetContext RenderTargetContext
        {
            get { return Context.RenderTargetContext; }
        }

        protected D3DDevice D3d11Device
        {
            get { return Context.D3d11Device; }
        }

        protected DeviceContext D3d11Context
        {
            get { return Context.D3d11Context; }
        }

        private FeatureLevel FeatureLevel
        {
            get { return RenderContext.FeatureLevel; }
        }

        protected SamplerState GetSamplerState(TextureTileType tileType)
        {
            if (samplerResource == null)
            {
                // Looked up on the context only once per drawer; afterwards the cached resource
                // answers directly.
                samplerResource = Context.GetElementTypeResource<TextureMaterialSamplerStateTypeResourceDirect3D11>();
            }
            return samplerResource.GetSamplerState(tileType);
        }

        /// <summary>
        /// Does nothing here; derived drawers can override it.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
