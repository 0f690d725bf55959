/*
 * Lazily builds and caches one Direct2D bitmap per TrackerType from the images TrackerImages
 * supplies. GetBitmap holds a SpinLock around GetBitmapCore, which allocates the array on first
 * use, converts a missing image through BitmapUtility and stores it in the slot indexed by the
 * enum value. ReleaseResources disposes every cached bitmap only when the dispose context matches
 * the Direct2D1 render target type. After that, the array is null and the next request rebuilds
 * it.
 */
using System;
using System.Xml.XPath;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Standard;
using D2DBitmap = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DBitmap;
using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;

internal sealed class TrackerBitmapCache : ElementTypeResource
{
	private D2DBitmap[] bitmaps;
	/// <summary>
	/// Passing false turns off owner-thread tracking, so the lock does not detect recursive entry.
	/// </summary>
	private System.Threading.SpinLock bitmapLock = new System.Threading.SpinLock(false);
	public TrackerBitmapCache()
	{
	}
	private void DisposeBitmaps()
	{
		if (this.bitmaps != null)
		{
			D2DBitmap[] bitmaps = this.bitmaps;
			for (int i0 = 0; i0 < bitmaps.Length; i0++)
			{
				D2DBitmap bitmap = bitmaps[i0];
				if (bitmap != null)
				{
					bitmap.Dispose();
				}
			}
			// Clearing the array makes the next GetBitmapCore call allocate a fresh, empty one.
			this.bitmaps = null;
		}
	}
	private D2DBitmap GetBitmapCore(RenderTarget renderTarget, TrackerType trackerType)
	{
		D2DBitmap bitmap = null;
		if (this.bitmaps != null)
		{
			bitmap = this.bitmaps[(int)trackerType];
		}
		else
		{
			this.bitmaps = new D2DBitmap[TrackerImages.bz];
		}
		if (bitmap == null)
		{
			System.Windows.Media.Imaging.BitmapSource image = TrackerImages.GetImage(trackerType);
			if (image != null)
			{
				bitmap = CyteNo.TrendX.Graphics.Direct2D1.BitmapUtility.CreateBitmap(renderTarget, image);
			}
			// A null image leaves the slot null, so each later request for that type calls
			// GetImage again.
			this.bitmaps[(int)trackerType] = bitmap;
		}
		return bitmap;
	}
	internal D2DBitmap GetBitmap(RenderTarget renderTarget, TrackerType trackerType)
	{
		return CyteNo.TrendX.Framework.LockUtility.Lock(ref this.bitmapLock, ((Func<D2DBitmap>)(() =>
		{
			return this.GetBitmapCore(renderTarget, trackerType);
		})));
	}
	protected override void ReleaseResources(ResourceDisposeContext context)
	{
		if (ResourceDisposeContext.Matches(context, typeof(global::CyteNo.TrendX.VisualModel.Devices.Direct2D1.RenderTargetDirect2D1)))
		{
			this.DisposeBitmaps();
		}
	}
}
