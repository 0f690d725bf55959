/*
 * Fills a target geometry with a repeating pattern drawn by the child draw fragments. CreateBrush
 * returns a brush whose delegate calls DrawTileBrushD2d with the geometry to fill.
 * DrawTileBrushD2d sizes a tile boundary from the cell pattern and rebases a far-away origin. It
 * then asks TileGrid for the visible tile origins and filters them against the viewport clip. Up
 * to 100 tiles are drawn as vectors, one tile at a time through a geometry mask; more are drawn by
 * rendering one boundary into a bitmap and filling with a wrapping bitmap brush. Resource keeping
 * is forwarded to every child fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

#region ElementBrushFragmentDirect3D112D

/// <summary>
/// Holds only readonly state set by the constructor, so every brush created from one instance draws
/// from the same settings.
/// </summary>
internal sealed class TiledBrushFragment3 : ElementBrushFragmentDirect3D112D
{

	#region Constructor

	internal TiledBrushFragment3(
		UInt32 Id, Vector2 RootScale,
		ElementDrawFragmentDirect3D112D[] ElementDrawFragmentDirect3D112DArray,
		Vector2 CornerMinus, Vector2 CornerPlus,
		Double ViewportAxisAngle, Double TileBoundaryWidth )
		: base( Id )
	{
		m_RootScale = RootScale;
		m_ElementDrawFragmentDirect3D112DArray = ElementDrawFragmentDirect3D112DArray;
		m_CornerMinus = CornerMinus;
		m_CornerPlus = CornerPlus;
		m_ViewportAxisAngle = ViewportAxisAngle;
		m_TileBoundaryWidth = TileBoundaryWidth;
	}
	/// <summary>
	/// Subtracted from each cell offset when rendering into the offscreen bitmap, then added back
	/// by the bitmap brush transform.
	/// </summary>
	private readonly Vector2 m_RootScale;
	/// <summary>
	/// Drawn in array order; each fragment is drawn into every tile before the next fragment
	/// starts.
	/// </summary>
	private readonly ElementDrawFragmentDirect3D112D[] m_ElementDrawFragmentDirect3D112DArray;
	/// <summary>
	/// Base origin of the tiling before Offset and far-origin rebasing are applied.
	/// </summary>
	private readonly Vector2 m_CornerMinus;
	/// <summary>
	/// Step between pattern cells; a component at or below RealType.TinyValue makes
	/// DrawTileBrushD2d draw nothing.
	/// </summary>
	private readonly Vector2 m_CornerPlus;
	private readonly Double m_ViewportAxisAngle;
	private readonly Double m_TileBoundaryWidth;

	#endregion

	#region Methods

	/// <summary>
	/// Asks every child even after one returns false, because &amp;= on Boolean evaluates both
	/// sides; an empty array yields true.
	/// </summary>
	public override Boolean KeepResources()
	{
		Boolean KeepOldResources1 = true;
		foreach( ElementDrawFragmentDirect3D112D ElementDrawFragmentDirect3D112D in m_ElementDrawFragmentDirect3D112DArray )
			KeepOldResources1 &= ElementDrawFragmentDirect3D112D.KeepResources();
		return KeepOldResources1;
	}

	public override void UnkeepResources()
	{
		foreach( ElementDrawFragmentDirect3D112D ElementDrawFragmentDirect3D112D in m_ElementDrawFragmentDirect3D112DArray )
			ElementDrawFragmentDirect3D112D.UnkeepResources();
	}

	#region Drawing

	/// <summary>
	/// Vector path: inside a layer masked by TileableGeometry, draws each child once per pattern
	/// cell per tile origin in TileBasisXArray, so work grows with fragments × cells × tiles.
	/// </summary>
	private void DrawTileBrushD2dGeometry(
		ElementDrawFragmentContextDirect3D112D ElementDrawFragmentContextDirect3D112D,
		Vector2 CornerMinus,
		TileGrid.GridCell[] TileBaseArray, Int32 TileBaseArrayCount,
		Vector2 ViewportBasisX, Vector2 ViewportBasisY, Vector2 ViewportBasisOrigin,
		Vector2[] TileBasisXArray, Geometry TileableGeometry )
	{

		RenderTarget D2dRenderTarget = ElementDrawFragmentContextDirect3D112D.D2dRenderTarget;
		Layer Layer = null;
		try
		{
			// Entered before the layer and left last in finally, so the mode is restored even if
			// creating the layer fails.
			ElementDrawFragmentContextDirect3D112D.PushDrawsDumbly( true );
			Layer = D2dRenderTarget.CreateLayer();
			// Content bounds span the whole float range, so only the aliased geometric mask limits
			// what children draw.
			LayerParameters LayerParameters = new LayerParameters(
				new RectF( Single.MinValue, Single.MinValue, Single.MaxValue, Single.MaxValue ),
				TileableGeometry, AntiAliasMode.Aliased, Matrix3x2F.Identity, 1.0f, null, LayerOptions.None );
			D2dRenderTarget.PushLayer( LayerParameters, Layer );

			// Built from the unscaled basis, before the lines below scale it, so it only orients
			// child content while the scaled basis positions the cells.
			Matrix2D AxesMatrix = Matrix2D.FromOriginAxes( Vector2.Zero,
				ViewportBasisX, ViewportBasisY );
			ViewportBasisX *= m_CornerPlus.X;
			ViewportBasisY *= m_CornerPlus.Y;
			foreach( ElementDrawFragmentDirect3D112D ElementDrawFragmentDirect3D112D in m_ElementDrawFragmentDirect3D112DArray )
				for( Int32 TileBaseIndex = 0; TileBaseIndex < TileBaseArrayCount; TileBaseIndex++ )
				{
					TileGrid.GridCell TileBase = TileBaseArray[ TileBaseIndex ];
					// Example: with basis X (1,0), CornerPlus.X of 4 and Column 5, the cell's x
					// offset is 4 × 5 / 10 = 2.
					Vector2 TileOriginInViewport =
						( ViewportBasisX * (Double) TileBase.Column
						+ ViewportBasisY * (Double) TileBase.Row ) / 10.0;
					Vector2[] OtherTileBasisXArray = TileBasisXArray;
					for( Int32 OtherTileBasisXArrayIndex = 0;
						OtherTileBasisXArrayIndex < OtherTileBasisXArray.Length;
						OtherTileBasisXArrayIndex++ )
					{
						Vector2 Delta = OtherTileBasisXArray[ OtherTileBasisXArrayIndex ];
						// Translation is pushed first and axes second; both are popped in finally
						// so the transform stack stays balanced if a child throws.
						ElementDrawFragmentContextDirect3D112D.PushTransform(
							TileOriginInViewport + Delta );
						ElementDrawFragmentContextDirect3D112D.PushTransform(
							AxesMatrix );
						try
						{
							ElementDrawFragmentDirect3D112D.Draw( ElementDrawFragmentContextDirect3D112D );
						}
						finally
						{
							ElementDrawFragmentContextDirect3D112D.PopTransform();
							ElementDrawFragmentContextDirect3D112D.PopTransform();
						}
					}
				}
		}
		finally
		{
			if( Layer != null )
			{
				D2dRenderTarget.PopLayer();
				Layer.Dispose();
			}
			ElementDrawFragmentContextDirect3D112D.PopDrawsDumbly();
		}

	}

	/// <summary>
	/// Raster path: draws every cell of one tile boundary into an offscreen bitmap, then fills the
	/// geometry once with that bitmap repeated.
	/// </summary>
	private void DrawTileBrushD2dRenderTarget(
		ElementDrawFragmentContextDirect3D112D ElementDrawFragmentContextDirect3D112D,
		Vector2 CornerMinus,
		TileGrid.GridCell[] TileBaseArray, Int32 TileBaseArrayCount,
		Vector2 ViewportBasisX, Vector2 ViewportBasisY, Vector2 ViewportBasisOrigin,
		Vector2[] TileBasisXArray, Geometry TileableGeometry )
	{

		Double MasterScaling = ElementDrawFragmentContextDirect3D112D.SectionToDeviceScaling;

		// Here CornerMinus receives the tile boundary size passed in by DrawTileBrushD2d.
		Vector2 ContentSize = CornerMinus * MasterScaling;
		SizeU Size = new SizeU( (UInt32) Math.Ceiling( ContentSize.X ), (UInt32) Math.Ceiling( ContentSize.Y ) );
		// Caps the longer side at 1024 pixels and keeps the aspect ratio. For example, 2048×512
		// becomes 1024×256 and MasterScaling is halved. Unsigned division can round to zero (3 ×
		// 1024 / 5000 = 0), which the checks below raise to 1.
		UInt32 SizeToDivide = Math.Max( Size.Width, Size.Height );
		if( SizeToDivide > 1024 )
		{
			MasterScaling = MasterScaling * 1024.0 / SizeToDivide;
			Size.Width = Size.Width * 1024 / SizeToDivide;
			Size.Height = Size.Height * 1024 / SizeToDivide;
		}
		if( Size.Width < 1 )
			Size.Width = 1;
		if( Size.Height < 1 )
			Size.Height = 1;

		RenderTarget D2dRenderTarget = ElementDrawFragmentContextDirect3D112D.D2dRenderTarget;
		BitmapRenderTarget BitmapRenderTarget = null;
		D2DBitmap Bitmap = null;
		BitmapBrush BitmapBrush = null;
		try
		{
			BitmapRenderTarget = D2dRenderTarget.CreateCompatibleRenderTarget(
				CompatibleRenderTargetOptions.None, Size );
			// Clears the new bitmap before any child draws into it.
			BitmapRenderTarget.BeginDraw();
			BitmapRenderTarget.Clear();
			BitmapRenderTarget.EndDraw();
			// Both contexts draw into the bitmap at the reduced MasterScaling and are disposed
			// before the bitmap is read.
			using( DumbDeviceRenderTargetContext NewElementDrawFragmentContextDirect3D112D =
				new DumbDeviceRenderTargetContext(
				ElementDrawFragmentContextDirect3D112D.RenderContext, BitmapRenderTarget ) )
			using( DumbElementDrawFragmentContextDirect3D112D NewNewElementDrawFragmentContextDirect3D112D =
				new DumbElementDrawFragmentContextDirect3D112D(
				ElementDrawFragmentContextDirect3D112D.RootScale, (Int32) Size.Width, (Int32) Size.Height,
				MasterScaling, ElementDrawFragmentContextDirect3D112D.MaxPenThickness,
				ElementDrawFragmentContextDirect3D112D.CapsPenDashStyle ) )
			{
				NewNewElementDrawFragmentContextDirect3D112D.BeginDraw( NewElementDrawFragmentContextDirect3D112D );
				try
				{
					foreach( ElementDrawFragmentDirect3D112D ElementDrawFragmentDirect3D112D in
						m_ElementDrawFragmentDirect3D112DArray )
					{
						for( Int32 TileBaseIndex = 0; TileBaseIndex < TileBaseArray.Length; TileBaseIndex++ )
						{
							TileGrid.GridCell TileBase = TileBaseArray[ TileBaseIndex ];
							// Uses the same cell spacing as the vector path, but in unrotated tile
							// space and shifted by -RootScale.
							Vector2 TileOriginInViewport =
								new Vector2(
									m_CornerPlus.X * TileBase.Column,
									m_CornerPlus.Y * TileBase.Row ) / 10.0
								- m_RootScale;
							NewNewElementDrawFragmentContextDirect3D112D.PushTransform(
								TileOriginInViewport );
							try
							{
								ElementDrawFragmentDirect3D112D.DrawSafely( NewNewElementDrawFragmentContextDirect3D112D );
							}
							finally
							{
								NewNewElementDrawFragmentContextDirect3D112D.PopTransform();
							}
						}
					}
				}
				finally
				{
					NewNewElementDrawFragmentContextDirect3D112D.EndDraw();
				}

			}
			Bitmap = BitmapRenderTarget.Bitmap;
			// Scales bitmap pixels back to tile units (CornerMinus / Size), undoes the -RootScale
			// shift, then maps the tile onto the viewport basis at ViewportBasisOrigin. Wrap mode
			// repeats the tile in both directions.
			Matrix2D MatrixD2dInitial =
				Matrix2D.Scaling( CornerMinus.X / Size.Width, CornerMinus.Y / Size.Height )
				* Matrix2D.Translation( m_RootScale )
				* Matrix2D.FromOriginAxes( ViewportBasisOrigin,
					ViewportBasisX, ViewportBasisY );
			Matrix3x2F MatrixD2d = GeometryConverter.ToDirect2D( MatrixD2dInitial );
			BrushProperties BitmapBrushProperties = new BrushProperties( 1.0f, MatrixD2d );
			BitmapBrush = D2dRenderTarget.CreateBitmapBrush( Bitmap, BitmapBrushProperties );
			BitmapBrush.ExtendModeX = BitmapBrush.ExtendModeY = ExtendMode.Wrap;
			BitmapBrush.InterpolationMode = BitmapInterpolationMode.NearestNeighbor;
			D2dRenderTarget.FillGeometry( TileableGeometry, BitmapBrush );
		}
		finally
		{
			// Released in reverse order of creation; each null check covers a failure before that
			// object was made.
			if( BitmapBrush != null )
				BitmapBrush.Dispose();
			if( Bitmap != null )
				Bitmap.Dispose();
			if( BitmapRenderTarget != null )
				BitmapRenderTarget.Dispose();
		}

	}

	/// <summary>
	/// Runs when the brush fills a geometry. It computes the tile boundary and the visible tile
	/// origins, then chooses the vector or raster path by tile count.
	/// </summary>
	private void DrawTileBrushD2d( ElementDrawFragmentContextDirect3D112D ElementDrawFragmentContextDirect3D112D, Vector2 Origin,
		Vector2? Offset, Geometry TileableGeometry )
	{

		// Shares the shape, tile bounds and clip with the bounds callback and the filters below.
		BrushBoundsState BoundsState = new BrushBoundsState();
		BoundsState.Shape = TileableGeometry;

		if( m_CornerPlus.X <= RealType.TinyValue || m_CornerPlus.Y <= RealType.TinyValue )
			return;

		Int32 TileBaseArrayCount;
		TileGrid.GridCell[] TileBaseArray;
		TileGrid.BuildDigitPattern( m_TileBoundaryWidth, out TileBaseArrayCount, out TileBaseArray );
		// The boundary is one cell wide and TileBaseArrayCount cells tall.
		Vector2 TileBoundarySize = new Vector2( m_CornerPlus.X, m_CornerPlus.Y * TileBaseArrayCount );
		// Centres the cell column vertically. Example: 3 cells of height 2 give a height of 6 and
		// an offset of -3 + 1 = -2.
		Vector2 TileBoundaryOffset = new Vector2( 0, -TileBoundarySize.Y / 2 + m_CornerPlus.Y / 2 );
		Vector2 ViewportBasisOrigin = m_CornerMinus;
		if( Offset.HasValue )
			ViewportBasisOrigin += Offset.Value;

		Double RealignAngle = AngleType.Regulate( m_ViewportAxisAngle );
		Vector2 OriginTranslated = Origin;
		if( Offset.HasValue )
			OriginTranslated += Offset.Value;
		Vector2 DeltaTranslated = ViewportBasisOrigin - OriginTranslated;

		// When the origin lies 10000 or more units away on an axis, it is moved to within one
		// boundary of Origin without changing the tile phase.
		if( Math.Abs( DeltaTranslated.X ) >= 10000.0 || Math.Abs( DeltaTranslated.Y ) >= 10000.0 )
		{
			if( RealignAngle != 0.0 )
			{
				Matrix2D RotationInverse = Matrix2D.Rotation( -RealignAngle );
				OriginTranslated.TransformPoint( RotationInverse );
				DeltaTranslated.TransformVector( RotationInverse );
			}

			// C# % keeps the dividend's sign. With a width of 100, a delta of 12345 leaves 45 and
			// a delta of -12345 leaves -45.
			ViewportBasisOrigin.X = OriginTranslated.X + DeltaTranslated.X % TileBoundarySize.X;
			ViewportBasisOrigin.Y = OriginTranslated.Y + DeltaTranslated.Y % TileBoundarySize.Y;
			if( RealignAngle != 0.0 )
			{
				Matrix2D RotationForward = Matrix2D.Rotation( RealignAngle );
				ViewportBasisOrigin.TransformPoint( RotationForward );
			}
		}

		Vector2 ViewportBasisOriginOriginal;
		IEnumerable<Vector2> TileBaseOrigins;
		Vector2 ViewportBasisXOriginal, ViewportBasisYOriginal;
		TileGrid.ComputeVisibleTiles( TileBoundaryOffset, TileBoundarySize, ViewportBasisOrigin, m_CornerPlus,
			RealignAngle, BoundsState.GetTransformedBounds, null,
			out ViewportBasisOriginOriginal, out TileBaseOrigins,
			out ViewportBasisXOriginal, out ViewportBasisYOriginal );
		Vector2 ViewportBasisX = ViewportBasisXOriginal * TileBoundarySize.X;
		Vector2 ViewportBasisY = ViewportBasisYOriginal * TileBoundarySize.Y;
		// Union with both basis vectors so the box spans the cell's corners 0, X, Y and X+Y, even
		// when the cell is rotated.
		BoundsState.Bounds = new Rect2D( Vector2.Zero, ViewportBasisX + ViewportBasisY );
		BoundsState.Bounds.Unite( ViewportBasisX );
		BoundsState.Bounds.Unite( ViewportBasisY );
		BoundsState.ClipRect = ElementDrawFragmentContextDirect3D112D.GetViewportClipRect(
			ElementDrawFragmentContextDirect3D112D.MaxPenThickness );

		if( BoundsState.ClipRect.HasValue )
		{
			Rect2D ClipRect = BoundsState.ClipRect.Value;
			// Widened by half a cell, so tiles whose origin lies just outside the viewport still
			// count as visible.
			ClipRect.Inflate( BoundsState.Bounds.Size / 2.0 );
			if( Offset.HasValue )
				ClipRect.Origin = ClipRect.Origin + Offset.Value;
			BoundsState.ClipRect = ClipRect;
		}

		// IntersectsClip reads ClipRect.Value, so this filter runs only when a clip exists.
		// ToLocalOffset undoes OffsetBounds, so the origins that pass come out unchanged.
		if( BoundsState.ClipRect.HasValue )
			TileBaseOrigins = TileBaseOrigins
				.Select( BoundsState.OffsetBounds )
				.Where( BoundsState.IntersectsClip )
				.Select( BoundsState.ToLocalOffset );

		// Take(101) stops the lazy sequence one item past the threshold, which is enough to choose
		// a path without enumerating every tile.
		Vector2[] TileBaseOriginsChunked = TileBaseOrigins.Take( 101 ).ToArray();
		if( TileBaseOriginsChunked.Length == 0 )
			return;

		if( TileBaseOriginsChunked.Length <= 100 )
			DrawTileBrushD2dGeometry( ElementDrawFragmentContextDirect3D112D, TileBoundarySize,
				TileBaseArray, TileBaseArrayCount,
				ViewportBasisXOriginal, ViewportBasisYOriginal, ViewportBasisOriginOriginal,
				TileBaseOriginsChunked, BoundsState.Shape );
		else
			DrawTileBrushD2dRenderTarget( ElementDrawFragmentContextDirect3D112D, TileBoundarySize,
				TileBaseArray, TileBaseArrayCount,
				ViewportBasisXOriginal, ViewportBasisYOriginal, ViewportBasisOriginOriginal,
				TileBaseOriginsChunked, BoundsState.Shape );

	}

	/// <summary>
	/// Drawing is deferred: the delegate captures the context, Origin and Offset and runs only when
	/// the brush fills a geometry.
	/// </summary>
	public override ElementBrushDirect3D112D CreateBrush(
		ElementDrawFragmentContextDirect3D112D ElementDrawFragmentContextDirect3D112D,
		Vector2 Origin,
		Vector2? Offset )
	{
		return new ElementBrushDirect3D112D( this, null,
			delegate( Geometry Geometry )
			{
				DrawTileBrushD2d( ElementDrawFragmentContextDirect3D112D, Origin, Offset, Geometry );
			} );
	}

	/// <summary>
	/// Mutable state read by method-group delegates handed to TileGrid and to the LINQ filters.
	/// </summary>
	private sealed class BrushBoundsState
	{
		public Rect2D Bounds;
		public Rect2D? ClipRect;
		public Geometry Shape;

		/// <summary>
		/// Reads only Shape, which is set before ComputeVisibleTiles calls it; Bounds is filled in
		/// afterwards.
		/// </summary>
		public Rect2D GetTransformedBounds( Matrix2D? TransformAdditional )
		{
			RectF TileableGeometryBounds;
			if( TransformAdditional.HasValue )
				TileableGeometryBounds =
					Shape.GetBounds( GeometryConverter.ToDirect2D( TransformAdditional.Value ) );
			else
				TileableGeometryBounds =
					Shape.GetBounds();
			// Converts Direct2D left/top/width/height into a Rect2D.
			return new Rect2D(
				TileableGeometryBounds.Left, TileableGeometryBounds.Top,
				TileableGeometryBounds.Width, TileableGeometryBounds.Height );
		}

		public Rect2D OffsetBounds( Vector2 TileBaseOrigin )
		{
			return new Rect2D( TileBaseOrigin + Bounds.Origin, Bounds.Size );
		}

		public Boolean IntersectsClip( Rect2D TileableBounds )
		{
			return TileableBounds.IntersectsWith( ClipRect.Value );
		}

		public Vector2 ToLocalOffset( Rect2D TileableBounds )
		{
			return TileableBounds.Origin - Bounds.Origin;
		}
	}

	#endregion

	#endregion

}

#endregion
