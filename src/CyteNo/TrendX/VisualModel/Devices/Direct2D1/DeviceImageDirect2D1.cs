/*
 * Wraps an image that is either a ready Direct2D bitmap or a WPF bitmap source plus its encoded
 * bytes. GetBitmap converts those bytes to a Direct2D bitmap on its first call and caches the
 * result. Dispose releases the cached bitmap.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;
using System.Windows.Media.Imaging;
using BitmapSource = System.Windows.Media.Imaging.BitmapSource;
using CyteNo.TrendX.Graphics.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	public sealed class DeviceImageDirect2D1 : DeviceImage
	{
		private BitmapSource eWpfImage;
		private Byte[] eWpfBits;
		private D2DBitmap eD2DBitmap;
		private readonly Object eConvertLock = new Object();

		public DeviceImageDirect2D1( D2DBitmap bitmap )
		{
			this.eD2DBitmap = bitmap;
		}
		public DeviceImageDirect2D1( BitmapSource source, Byte[] bits )
		{
			this.eWpfImage = source;
			this.eWpfBits = bits;
		}

		private D2DBitmap CreateD2DBitmapCore(
			Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget renderTarget,
			ImagingFactory imagingFactory )
		{
			// The bitmap is decoded from the stored byte array, not from eWpfImage, and the stream
			// is closed once BitmapUtility returns.
			using( MemoryStream stream = new MemoryStream( this.eWpfBits ) )
			{
				return BitmapUtility.CreateBitmap( renderTarget, imagingFactory, stream );
			}
		}
		public D2DBitmap GetBitmap(
			Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget renderTarget,
			ImagingFactory imagingFactory )
		{
			D2DBitmap d2dBitmap;

			// This first check skips the lock once a bitmap is cached. The check is repeated
			// inside the lock because another thread may have finished converting in the meantime.
			d2dBitmap = this.eD2DBitmap;
			if( d2dBitmap != null )
			{
				return d2dBitmap;
			}
			lock( this.eConvertLock )
			{
				d2dBitmap = this.eD2DBitmap;
				if( d2dBitmap != null )
				{
					return d2dBitmap;
				}
				if( this.eWpfImage == null )
				{
					return null;
				}

				d2dBitmap = this.CreateD2DBitmapCore( renderTarget, imagingFactory );
				// The WPF source and bytes are dropped even when conversion yields null. A failed
				// conversion is therefore never retried, and later calls return null at the
				// eWpfImage check.
				this.eWpfImage = null;
				this.eWpfBits = null;
				if( d2dBitmap == null )
				{
					return null;
				}

				// Only the thread holding the lock converts, so no other bitmap can have been stored.
				this.eD2DBitmap = d2dBitmap;
				return d2dBitmap;
			}
		}

		protected override void Dispose( Boolean disposing )
		{
			if( this.eD2DBitmap != null )
			{
				this.eD2DBitmap.Dispose();
				this.eD2DBitmap = null;
			}

			base.Dispose( disposing );
		}
	}
}
