/*
 * Shows a shared Direct3D 9 surface in a WPF D3DImage and copies rectangles between render targets
 * on the GPU with an optional offset. CopyDirtyRect clips the rectangle and creates a staging
 * texture on first use. When the source and destination are the same resource, the copy goes
 * through that staging texture. DestroyResources releases the staging texture before the base
 * class resources.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D10;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using System.Windows;
using System.Windows.Interop;

sealed class D3DImageRenderContext : DeviceRenderTargetContext
{
	private Microsoft.WindowsAPICodePack.DirectX.Direct3D10.Texture2D stagingTexture;

	public D3DImageRenderContext(DeviceRenderContext renderContext, int width, int height, double scale)
		: base(renderContext, width, height, scale)
	{
	}

	/// <summary>
	/// Returns without change when there is no surface or no front buffer, and otherwise marks the
	/// whole device area dirty.
	/// </summary>
	internal void UpdateImage(SharedSurfaceContext src, D3DImage wpfDest, Matrix2D? modelingTransform = null, RotatedRect2D[] visibleRegions = null)
	{
		if (src.Surface == null)
			return;

		var d3d10Device = D3d10Device;
		var deviceContext = RenderContext;

		if (wpfDest.IsFrontBufferAvailable == false)
			return;

		wpfDest.Lock();

		// The finally block unlocks the image even if SetBackBuffer throws.
		try
		{
			wpfDest.SetBackBuffer(D3DResourceType.IDirect3DSurface9, src.Surface.Pointer);

			var dirtyRect = new Int32Rect(0, 0, DeviceWidth, DeviceHeight);
			wpfDest.AddDirtyRect(dirtyRect);
		}
		finally
		{
			wpfDest.Unlock();
		}
	}//UpdateImage

	private void InitializeResources()
	{
		// The texture is created once and reused until CleanupResources sets the field back to
		// null.
		if (stagingTexture != null)
			return;

		var d2dDeviceContext = RenderContext;
		var d3d10Device = D3d10Device;

		var textureDescription = new Texture2DDescription();

		// The ShaderResource binding is set only below feature level ten; otherwise the binding
		// options keep their default.
		if (d2dDeviceContext.FeatureLevel < Microsoft.WindowsAPICodePack.DirectX.Direct3D10.FeatureLevel.Ten)
		{
			textureDescription.BindingOptions = BindingOptions.ShaderResource;
		}

		// Uses SurfaceWidth and SurfaceHeight rather than DeviceWidth and DeviceHeight.
		textureDescription.Width = (uint)SurfaceWidth;
		textureDescription.Height = (uint)SurfaceHeight;
		textureDescription.MipLevels = 1;
		textureDescription.ArraySize = 1;
		textureDescription.Format = Format.B8G8R8A8UNorm;
		textureDescription.SampleDescription = new Microsoft.WindowsAPICodePack.DirectX.Graphics.SampleDescription(1, 0);
		stagingTexture = d3d10Device.CreateTexture2D(textureDescription);
	}//InitializeResources

	private void CleanupResources()
	{
		if (stagingTexture != null)
		{
			stagingTexture.Dispose();
			stagingTexture = null;
		}
	}//CleanupResources

	/// <summary>
	/// Despite their names, right and bottom are the destination x and y. The box starts at left
	/// and top and spans width and height over one depth slice, so left 10 with width 80 gives
	/// 10..90.
	/// </summary>
	void CopyGpuData(D3DResource src, D3DResource dest, int left, int top, int right, int bottom, int width, int height)
	{
		var d3d10Device = D3d10Device;
		var box = new Box
		{
			Front = 0,
			Back = 1,
			Left = (uint)left,
			Top = (uint)top,
			Right = (uint)(left + width),
			Bottom = (uint)(top + height),
		};

		d3d10Device.CopySubresourceRegion(dest, 0, (uint)right, (uint)bottom, 0, src, 0, box);
	}//Copy

	/// <summary>
	/// Clips rect against itself shifted by the offset, then copies the overlap, read from its
	/// position moved back by the offset. Example: X=10, Width=100, offsetX=20 gives overlap x
	/// 30..110, width 80, srcX 10, dstX 30.
	/// </summary>
	public void CopyDirtyRect(CyteNo.TrendX.VisualModel.Devices.Direct2D1.RenderTargetHolder source, CyteNo.TrendX.VisualModel.Devices.Direct2D1.RenderTargetHolder destination, Int32Rect rect, int offsetX, int offsetY, bool clear)
	{
		var left = rect.X + offsetX;
		var top = rect.Y + offsetY;
		var originalLeft = rect.X;
		var originalTop = rect.Y;
		var right = left + rect.Width;
		var bottom = top + rect.Height;
		var originalRight = originalLeft + rect.Width;
		var originalBottom = originalTop + rect.Height;

		var chewX = originalLeft;
		var chewY = originalTop;
		var chewRight = originalRight;
		var chewBottom = originalBottom;

		// Keeps the intersection of the original rect and its shifted copy.
		if (left > chewX)
			chewX = left;
		if (top > chewY)
			chewY = top;
		if (right < chewRight)
			chewRight = right;
		if (bottom < chewBottom)
			chewBottom = bottom;

		var width = chewRight - chewX;
		var height = chewBottom - chewY;
		// An offset at least as large as the width or height leaves no overlap, so nothing is
		// copied and no staging texture is created.
		if (width <= 0 || height <= 0)
			return;

		InitializeResources();

		var d3d10Device = D3d10Device;

		var src = source.Resource;
		var dest = destination.Resource;

		var rtv = destination.RenderTargetView;

		var srcX = chewX - offsetX;
		var srcY = chewY - offsetY;
		var dstX = chewX;
		var dstY = chewY;

		// The region is copied to the same coordinates in staging, so the final copy reads from a
		// separate resource.
		if (ReferenceEquals(src, dest))
		{
			CopyGpuData(src, stagingTexture, srcX, srcY, srcX, srcY, width, height);
			src = stagingTexture;
		}

		// The clear follows the staging copy, so a shared source keeps the region to move.
		if (clear)
		{
			d3d10Device.ClearRenderTargetView(rtv, new Microsoft.WindowsAPICodePack.DirectX.Graphics.ColorRgba());
		}

		CopyGpuData(src, dest, srcX, srcY, dstX, dstY, width, height);
	}//CopyDirtyRect

	internal override void DestroyResources()
	{
		CleanupResources();
		base.DestroyResources();
	}//DestroyResources
}//D3DImageRenderContext
