/*
 * Abstract device target that lends out a GDI+ Graphics and reports the height its device
 * transform mirrors about. The constructor calls the virtual CreateResources, and Dispose calls
 * DestroyResources, so subclasses override the two as a pair.
 */
using System;
using System.Drawing;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
	public abstract class DeviceRenderTargetContext : IDisposable
	{
		internal abstract bool RecreatesGraphics { get; }

		internal abstract System.Drawing.Graphics GetGraphics();

		internal abstract void ReleaseGraphics();

		internal abstract bool IsAvailable();

		/// <summary>
		/// The height about which the device transform mirrors the y axis, in pixels.
		/// </summary>
		internal abstract int DeviceTransformHeight { get; }

		internal DeviceRenderTargetContext()
		{
			try
			{
				CreateResources();
			}
			catch 
			{
				DestroyResources();
			}
		}

		internal virtual void CreateResources()
		{
		}

		internal virtual void DestroyResources()
		{
		}

		private void Dispose(bool disposing)
		{
			DestroyResources();
		}

		#region IDisposable メンバ

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion // IDisposable メンバ
	}
}
