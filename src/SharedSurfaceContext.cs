/*
 * Exposes a shareable Direct3D 10 texture held by the RenderTargetHolder base to Direct3D 9 as a
 * surface opened through the texture's shared handle. Initialize lets the base set up first and
 * then opens the surface, and Release disposes the surface before the base releases, so the
 * surface exists only between those calls.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using D3DDevice1 = Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DDevice1;
using D3DResource = Microsoft.WindowsAPICodePack.DirectX.Direct3D10.D3DResource;

internal sealed class SharedSurfaceContext : CyteNo.TrendX.VisualModel.Devices.Direct2D1.RenderTargetHolder
{
    public SharedSurfaceContext(DeviceRenderTargetContext deviceRenderTargetContext, int pixelWidth, int pixelHeight)
        : base(deviceRenderTargetContext, pixelWidth, pixelHeight)
    {
    }
    public static void ProbeSharedSurface(D3DDevice1 dddevice, DeviceEx deviceEx)
    {
        // Creates and disposes a 1x1 shared pair; any exception from either step reaches the
        // caller, which is how a failed probe shows.
        using (D3DResource resource = CreateCompatibleTexture(dddevice, 1, 1))
        using (Surface surface = CreateSurfaceFromResource(deviceEx, resource, 1, 1)) { }
    }
    public override void Initialize()
    {
        base.Initialize();
        CreateSurface();
    }
    public override void Release()
    {
        ClearSurface();
        base.Release();
    }
    private DeviceEx D3d9Device
    {
        get { return Context.D3d9Device; }
    }
    public Surface Surface { get; private set; }
    public static Surface CreateSurfaceFromResource(Device device9, D3DResource resource, uint pixelWidth, uint pixelHeight)
    {
        using (var sharedResource = resource.QueryInterface<Microsoft.WindowsAPICodePack.DirectX.Graphics.Resource>())
        {
            IntPtr sharedHandle = sharedResource.SharedHandle;
            // The texture must match the shared resource: one level, render-target usage, A8R8G8B8
            // and the default pool; the texture wrapper is disposed on return and the caller owns
            // the level-0 surface.
            using (var texture = new Texture(device9, pixelWidth, pixelHeight, 1, Usage.RenderTarget, Format.A8R8G8B8, Pool.Default,
                ref sharedHandle)) return texture.GetSurfaceLevel(0);
        }
    }
    private void CreateSurface()
    {
        DeviceEx device = D3d9Device;
        Surface = CreateSurfaceFromResource(device, Texture, (UInt32)PixelWidth, (UInt32)PixelHeight);
    }
    private void ClearSurface()
    {
        // Setting Surface to null after disposing stops a second Release from disposing it again.
        if (Surface != null) { Surface.Dispose(); Surface = null; }
    }
}
