/*
 * Pairs an optional fill brush with an optional outline pen, so an element can be filled and
 * stroked in one call, and owns both for disposal. Either part may be null, and both Draw
 * overloads skip whichever is missing. The brush is drawn before the pen, so the outline lands on
 * top of the fill.
 */
using System;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	using Geometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
	public sealed class ElementBrushAndPenDirect2D1 : IDisposable
	{
		internal ElementBrushAndPenDirect2D1( ElementBrushDirect2D1 brush, ElementPenDirect2D1 pen )
		{
			this.Brush = brush;
			this.Pen = pen;
		}

		public ElementBrushDirect2D1 Brush { get; private set; }
		public ElementPenDirect2D1 Pen { get; private set; }


		public void Draw(
			ElementDrawFragmentContextDirect2D1 context,
			ElementBrushDirect2D1.FillGeometryCallback fillGeometry,
			ElementPenDirect2D1.DrawGeometryCallback drawGeometry,
			ElementBrushDirect2D1.GetGeometryCallback getGeometry )
		{
			if( this.Brush != null )
			{
				this.Brush.Draw( context, fillGeometry, getGeometry );
			}
			if( this.Pen != null )
			{
				this.Pen.Draw( context, drawGeometry );
			}
		}
		public void Draw(
					ElementDrawFragmentContextDirect2D1 context,
			Geometry geometry )
		{
			if( this.Brush != null )
			{
				this.Brush.Draw( context, geometry );
			}
			if( this.Pen != null )
			{
				this.Pen.Draw( context, geometry );
			}
		}

		private Boolean eDisposed;
		/// <summary>
		/// Brush and pen are disposed and nulled only when disposing is true. With false it does
		/// nothing.
		/// </summary>
		private void CheckedDispose( Boolean disposing )
		{
			if( !disposing )
			{
				return;
			}
			if( this.Brush != null )
			{
				this.Brush.Dispose();
				this.Brush = null;
			}
			if( this.Pen != null )
			{
				this.Pen.Dispose();
				this.Pen = null;
			}
		}

		public void Dispose()
		{
			// The eDisposed flag turns every Dispose call after the first into a no-op.
			if( this.eDisposed )
			{
				return;
			}
			this.eDisposed = true;
			this.CheckedDispose( true );
			GC.SuppressFinalize( this );
		}
	}
}
