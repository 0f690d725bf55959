/*
 * Creates Direct3D 11 sampler states on demand and caches them, with one slot per texture tile
 * type indexed by the enum's integer value. GetSamplerState allocates the cache on first use and
 * passes an in-range tile type to CreateSamplerState, which reuses the cached sampler or builds
 * and stores a new one. An out-of-range tile type falls back to the Tile sampler. DestroyResource
 * disposes every sampler created so far and drops the cache, so the next GetSamplerState call
 * starts again from an empty array.
 */
using System.Linq;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Materials
{
    public sealed class TextureMaterialSamplerStateTypeResourceDirect3D11 : ElementDrawFragmentTypeResourceDirect3D11
    {
        private const int SamplerStateCount = 5;

        /// <summary>
        /// Null until the first GetSamplerState call and again after DestroyResource; each non-null
        /// slot is a sampler this class created and must dispose.
        /// </summary>
        private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.SamplerState[] samplerStates;

        private Microsoft.WindowsAPICodePack.DirectX.Direct3D11.SamplerState CreateSamplerState(TextureTileType tileType)
        {
            // Only GetSamplerState checks the index and allocates the array, so this method must
            // be reached through it.
            var index = (int)tileType;
            var cached = samplerStates[index];
            if (cached != null)
            {
                return cached;
            }
            var d3dDevice = Context.D3d11Device;
            var description = default(Microsoft.WindowsAPICodePack.DirectX.Direct3D11.SamplerDescription);
            {
                // Trilinear filtering is shared by every tile type; only the U and V address modes
                // differ between them.
                description.Filter = Filter.MinMagMipLinear;
                // None clamps both axes, Tile wraps both, and each Flip variant mirrors its named
                // axis while wrapping the other, so FlipX gives U Mirror and V Wrap.
                switch (tileType)
                {
                    case TextureTileType.None:
                        description.AddressU = TextureAddressMode.Clamp;
                        description.AddressV = TextureAddressMode.Clamp;
                        break;
                    case TextureTileType.Tile:
                        description.AddressU = TextureAddressMode.Wrap;
                        description.AddressV = TextureAddressMode.Wrap;
                        break;
                    case TextureTileType.FlipX:
                        description.AddressU = TextureAddressMode.Mirror;
                        description.AddressV = TextureAddressMode.Wrap;
                        break;
                    case TextureTileType.FlipY:
                        description.AddressU = TextureAddressMode.Wrap;
                        description.AddressV = TextureAddressMode.Mirror;
                        break;
                    case TextureTileType.FlipXY:
                        description.AddressU = TextureAddressMode.Mirror;
                        description.AddressV = TextureAddressMode.Mirror;
                        break;
                }
                // The W address mode is Clamp for every tile type.
                description.AddressW = TextureAddressMode.Clamp;
                // The level-of-detail range spans all floats, so no mip level is excluded by the
                // sampler.
                description.MinimumLevelOfDetail = float.MinValue;
                description.MaximumLevelOfDetail = float.MaxValue;
            }
            var samplerState = d3dDevice.CreateSamplerState(description);
            // Storing the sampler means later calls with the same tile type return this same
            // object instead of creating another device resource.
            samplerStates[index] = samplerState;
            return samplerState;
        }

        public Microsoft.WindowsAPICodePack.DirectX.Direct3D11.SamplerState GetSamplerState(TextureTileType tileType)
        {
            // The array is created lazily with one slot for each of the five tile types handled by
            // the switch.
            if (samplerStates == null)
            {
                samplerStates = new Microsoft.WindowsAPICodePack.DirectX.Direct3D11.SamplerState[5];
            }
            var index = (int)tileType;
            // An undefined enum value such as (TextureTileType)7 or -1 would index outside the
            // array, so it gets the wrapping Tile sampler instead.
            if (index < 0 || index >= samplerStates.Length)
            {
                return CreateSamplerState(TextureTileType.Tile);
            }
            return CreateSamplerState(tileType);
        }

        /// <summary>
        /// Hands back the text it is given: the part's attribute names and labels are hidden strings, and
        /// nothing here decodes them.
        /// </summary>
        internal static string TransformString(string text, int key)
        {
            return text;
        }

        /// <summary>
        /// Hands back no name: the effect and semantic names of the renderers are hidden strings, and nothing
        /// here decodes them.
        /// </summary>
        internal static string GetResourceName<T>()
        {
            return string.Empty;
        }

        protected override void DestroyResource()
        {
            if (samplerStates == null)
            {
                return;
            }
            // Slots stay null for tile types that were never requested, so only created samplers
            // are disposed.
            var samplerItems = samplerStates
                .Where(item => item != null);

            foreach (var item in samplerItems)
            {
                item.Dispose();
            }
            // Clearing the field lets GetSamplerState allocate a fresh cache and recreate the
            // samplers after the device resources are rebuilt.
            samplerStates = null;
        }
    }
}
