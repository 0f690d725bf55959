using System;
using System.Windows;
using System.Windows.Interop;

using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;

using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

/// <summary>
/// Direct3D11 장치 대상 컨텍스트입니다.
/// </summary>
sealed class InteropRenderTarget : DeviceRenderTargetContext
{
    /// <summary>
    /// 렌더링 대상 텍스처를 가져옵니다.
    /// </summary>
    Texture2D _dxRenderTargetTexture;

    /// <summary>
    /// 연동 표면에 따라 이미지 소스의 전면 버퍼를 갱신합니다.
    /// </summary>
    /// <param name="surfaceContext">연동 표면</param>
    /// <param name="imageSource">이미지 소스</param>
    internal void UpdateFrontBuffer(InteropBridge surfaceContext, D3DImage imageSource)
    {
        // Without a Direct3D 9 surface there is no buffer to hand to WPF, so the frame is skipped.
        if (surfaceContext.D3d9Surface == null)
            return;

        // While the front buffer is lost, for example after device loss, the image is left
        // unchanged.
        if (imageSource.IsFrontBufferAvailable)
        {
            // Lock and Unlock bracket the buffer change; Unlock is in finally so a failure never
            // leaves the image locked.
            imageSource.Lock();

            try
            {
                imageSource.SetBackBuffer(D3DResourceType.IDirect3DSurface9, surfaceContext.D3d9Surface.Pointer);
                // The whole device area is marked dirty, so WPF recomposites the full surface each
                // frame.
                Int32Rect invidates = new Int32Rect(0, 0, DeviceWidth, DeviceHeight);
                imageSource.AddDirtyRect(invidates);
            }
            catch
            { }
            finally
            {
                imageSource.Unlock();
            }
        }
    }

    /// <summary>
    /// 연동 표면에 따라 이미지 소스의 전면 버퍼를 갱신합니다.
    /// </summary>
    /// <param name="surfaceContext">연동 표면</param>
    /// <param name="imageSource">이미지 소스</param>
    /// <param name="effectMatrix2D">효과 행렬</param>
    /// <param name="surfaces">표면</param>
    internal void UpdateFrontBufferRegion(InteropBridge surfaceContext, D3DImage imageSource, Matrix2D? effectMatrix2D, RotatedRect2D[] surfaces)
    {
        if (surfaceContext.D3d9Surface == null)
            return;

        if (imageSource.IsFrontBufferAvailable)
        {
            imageSource.Lock();

            try
            {
                imageSource.SetBackBuffer(D3DResourceType.IDirect3DSurface9, surfaceContext.D3d9Surface.Pointer);

                // The effect matrix and surface list are not used; the full device area is
                // invalidated as in UpdateFrontBuffer.
                Int32Rect invidates = new Int32Rect(0, 0, DeviceWidth, DeviceHeight);

                imageSource.AddDirtyRect(invidates);
            }
            catch
            { }
            finally
            {
                imageSource.Unlock();
            }
        }
    }

    /// <summary>
    /// 렌더링 대상 텍스처 리소스를 생성합니다.
    /// </summary>
    void CreateRenderTargetTexture()
    {
        if (_dxRenderTargetTexture != null)
            return;

        DeviceRenderContext renderContext = RenderContext;
        D3DDevice d3d11Device = D3d11Device;
        // From feature level 10 up the texture is made without a shader-resource binding; below
        // that it is bound as a shader resource.
        bool isShared = renderContext.FeatureLevel >= FeatureLevel.Ten;
        Texture2DDescription description = new Texture2DDescription();
        // Sized to the full surface so any region of the source fits as scratch space.
        description.Width = (uint)SurfaceWidth;
        description.Height = (uint)SurfaceHeight;
        description.MipLevels = 1;
        description.ArraySize = 1;
        description.Format = Format.B8G8R8A8UNorm;
        description.SampleDescription = new SampleDescription(1, 0);

        if (!isShared)
            description.BindingOptions = BindingOptions.ShaderResource;

        _dxRenderTargetTexture = d3d11Device.CreateTexture2D(description);
    }

    /// <summary>
    /// 렌더링 대상 텍스처 리소스를 소멸합니다.
    /// </summary>
    void DestroyRenderTargetTexture()
    {
        if (_dxRenderTargetTexture != null)
        {
            _dxRenderTargetTexture.Dispose();
            _dxRenderTargetTexture = null;
        }
    }

    /// <summary>
    /// 두 플랫폼 리소스를 복사합니다.
    /// </summary>
    /// <param name="source">원본 플랫폼 리소스</param>
    /// <param name="destination">대상 플랫폼 리소스</param>
    /// <param name="sourceX">원본 X 좌표</param>
    /// <param name="sourceY">원본 Y 좌표</param>
    /// <param name="destinationX">대상 X 좌표</param>
    /// <param name="destinationY">대상 Y 좌표</param>
    /// <param name="sourceWidth">원본 폭</param>
    /// <param name="sourceHeight">원본 높이</param>
    void CopyResource(D3DResource source, D3DResource destination, int sourceX, int sourceY, int destinationX, int destinationY, int sourceWidth, int sourceHeight)
    {
        DeviceContext context = D3d11Context;

        // The box is a half-open range: Right and Bottom are exclusive, and Front 0 to Back 1
        // selects the single depth slice of a 2D texture.
        Box box = new Box();
        box.Front = 0;
        box.Back = 1;
        box.Left = (uint)sourceX;
        box.Top = (uint)sourceY;
        box.Right = (uint)(sourceX + sourceWidth);
        box.Bottom = (uint)(sourceY + sourceHeight);

        // Mip level 0 is copied into subresource 0 of the destination at the given offset.
        context.CopySubresourceRegion(destination, 0, (uint)destinationX, (uint)destinationY, 0, source, 0, box);
    }

    /// <summary>
    /// 원본 대상의 영역을 이동하여 대상에 복사합니다.
    /// </summary>
    /// <param name="source">원본 대상</param>
    /// <param name="destination">대상</param>
    /// <param name="sourceRect">원본 사각형</param>
    /// <param name="offsetX">X 이동량</param>
    /// <param name="offsetY">Y 이동량</param>
    /// <param name="clearsDestination">대상 지우기 여부</param>
    public void RenderRegion(DeviceRenderTarget source, DeviceRenderTarget destination, Int32Rect sourceRect, int offsetX, int offsetY, bool clearsDestination)
    {
        // 이동된 영역
        int movedLeft = sourceRect.X + offsetX;
        int movedTop = sourceRect.Y + offsetY;
        int movedRight = movedLeft + sourceRect.Width;
        int movedBottom = movedTop + sourceRect.Height;

        // 원본 영역
        int sourceLeft = sourceRect.X;
        int sourceTop = sourceRect.Y;
        int sourceRight = sourceLeft + sourceRect.Width;
        int sourceBottom = sourceTop + sourceRect.Height;

        // 교차 영역
        int left = Math.Max(sourceLeft, movedLeft);
        int top = Math.Max(sourceTop, movedTop);
        int right = Math.Min(sourceRight, movedRight);
        int bottom = Math.Min(sourceBottom, movedBottom);

        int width = right - left;
        int height = bottom - top;

        // With no overlap, such as an offset at least the rectangle's size, nothing is copied and
        // the destination is not cleared.
        if (width <= 0 || height <= 0)
            return;

        CreateRenderTargetTexture();

        DeviceContext context = D3d11Context;
        D3DResource sourceResource = source.D3d11Texture2D;
        D3DResource destinationResource = destination.D3d11Texture2D;
        RenderTargetView destinationView = destination.D3d11RenderTarget;

        // Read and write coordinates are absolute texture coordinates; the read position is the
        // write position moved back by the offset. With the rectangle at the origin and an offset
        // of 30, sourceX is 0 and destinationX is 30, shifting content right by 30.
        int sourceX = left - offsetX;
        int sourceY = top - offsetY;
        int destinationX = left;
        int destinationY = top;

        // Copying a texture onto itself with overlapping regions is not allowed, so the region is
        // first staged in the scratch texture at the same coordinates.
        if (ReferenceEquals(sourceResource, destinationResource))
        {
            CopyResource(sourceResource, _dxRenderTargetTexture, sourceX, sourceY, sourceX, sourceY, width, height);
            sourceResource = _dxRenderTargetTexture;
        }

        // Clearing happens after staging, so when source and destination are the same texture the
        // staged data survives the clear.
        if (clearsDestination)
            context.ClearRenderTargetView(destinationView, new ColorRgba(0, 0, 0, 0));

        CopyResource(sourceResource, destinationResource, sourceX, sourceY, destinationX, destinationY, width, height);
    }

    /// <summary>
    /// 장치 대상 컨텍스트 클래스의 새 인스턴스를 초기화합니다.
    /// </summary>
    /// <param name="renderContext">장치 컨텍스트</param>
    /// <param name="surfaceWidth">표면 폭</param>
    /// <param name="surfaceHeight">표면 높이</param>
    /// <param name="scaleFactor">배율</param>
    public InteropRenderTarget(DeviceRenderContext renderContext, int surfaceWidth, int surfaceHeight, double scaleFactor)
        : base(renderContext, surfaceWidth, surfaceHeight, scaleFactor, true)
    { }

    /// <summary>
    /// 사용 중인 리소스를 모두 소멸합니다.
    /// </summary>
    internal override void DestroyResources()
    {
        // The scratch texture is released before the base resources; it is created again on the
        // next RenderRegion.
        DestroyRenderTargetTexture();
        base.DestroyResources();
    }
}
