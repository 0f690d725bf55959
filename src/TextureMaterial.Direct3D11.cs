/*
 * Picks one of two tile renderers by comparing FeatureLevel against the threshold 0xA000, builds
 * it on first use and keeps it. DrawTile forwards every call to that renderer unchanged.
 * DestroyResource resets and drops it, so the next draw builds a new one.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

internal sealed class FeatureLevelDrawFragment
    : ElementDrawFragmentTypeResourceDirect3D112D
{
    private TileRendererBase fragmentInstance;

    private TileRendererBase FragmentInstance
    {
        get
        {
            // The choice is made once; a later FeatureLevel change only takes effect after
            // DestroyResource clears the cached renderer.
            if (fragmentInstance == null)
            {
                if ((int)FeatureLevel >= 0xA000)
                {
                    fragmentInstance = new TextureTileRenderer(Context);
                }
                else
                {
                    fragmentInstance = new TexturedQuadFragment(Context);
                }
            }

            return fragmentInstance;
        }
    }

    private void DestroyFragmentInstance()
    {
        if (fragmentInstance != null)
        {
            fragmentInstance.Reset();
            // Cleared after Reset so FragmentInstance builds a fresh renderer instead of reusing a
            // reset one.
            fragmentInstance = null;
        }
    }

    internal void DrawTile(ShaderResourceView texture, Vector2 drawSize, double opacity, TextureTileType tileType, Vector2 textureSize, Vector2 textureRenderSize, double textureRenderAngle, Rect2D textureUseRect)
    {
        FragmentInstance.DrawTexturedQuad(
            texture,
            drawSize,
            opacity,
            tileType,

            textureSize,
            textureRenderSize,
            textureRenderAngle,

            textureUseRect);
    }

    protected override void DestroyResource()
    {
        DestroyFragmentInstance();
    }

    public FeatureLevelDrawFragment()
    {
    }
}
