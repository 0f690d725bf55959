/*
 * Models a table drawn as a grid of cells, sized by per-row heights and per-column widths and
 * placed at Origin according to Alignment and Angle. Cells is indexed [column, row], and
 * EnumerateCellItems walks it row by row to give each non-null cell its background and padded
 * content rectangle; drawing, text get/set and glyph caching all follow that one walk. Editing
 * operations arrive through the OperateCore dispatcher; geometric ones rescale RowHeights,
 * ColumnWidths and Font rather than storing a scale factor. Draw picks a backend by context type
 * and builds a fragment from the current fields, reusing a lazily built glyph cache or WPF
 * resource that DisposeResource and the font and text setters clear. SaveCore writes non-default
 * fields as XML attributes and the sizes and cells as child elements, and LoadCore rebuilds them
 * after resetting every field to its default.
 */
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using XamlGeneratedNamespace;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// <see cref="CyteNo.TrendX.VisualModel.Elements.Standard2D.Table2DElement"/> を保持します。
	/// </summary>
	public class Table2DElement : Element
	{
		/// <summary>
		/// One non-null cell as yielded by EnumerateCellItems, together with its grid position and
		/// its rectangles in unscaled or scaled element units.
		/// </summary>
		public struct CellItem
		{
			/// <summary>
			/// Column position of the cell in Cells (its first index); IndexY is the row position
			/// (its second index).
			/// </summary>
			public readonly int IndexX;

			public readonly int IndexY;

			public readonly Table2DCell Cell;

			/// <summary>
			/// Whole cell area, from the running cursor and the clamped column width and row
			/// height; ContentRect is this area shrunk by the padding and clamped to non-negative
			/// size.
			/// </summary>
			public readonly Rect2D BackgroundRect;

			public readonly Rect2D ContentRect;

			internal CellItem( int indexX, int indexY, Table2DCell cell, Rect2D backgroundRect, Rect2D contentRect )
			{
				IndexX = indexX;
				IndexY = indexY;
				Cell = cell;
				BackgroundRect = backgroundRect;
				ContentRect = contentRect;
			}
		}

		/// <summary>
		/// Index/value pair read from one saved size item before the final array length is known.
		/// </summary>
		private struct SizeEntry
		{
			public int Index;
			public double Size;
		}

		/// <summary>
		/// Cell read from a saved document together with the column (IndexX2) and row (IndexY2)
		/// stored with it, held until the cell array can be sized.
		/// </summary>
		private struct CellRef
		{
			public int IndexX2;
			public int IndexY2;
			public Table2DCell Cell2;
		}

		/// <summary>
		/// Lazily built glyph cache for all cell texts; GetResource creates it from Font and
		/// GetCellItems, and ResetLocalResource clears it so it is rebuilt after font or text
		/// changes.
		/// </summary>
		private Table2DGlyphsElementResource glyphsResource;

		/// <summary>
		/// 枠の線の太さを表す <see cref="CyteNo.--VisualModel.Geometry.Pen.Thickness"/> を取得または設定します。
		/// </summary>
		public uint PenThickness;

		/// <summary>
		/// 枠の線の隙間の重なり方を表す <see cref="CyteNo.--VisualModel.Geometry.Pen.DashStyle"/> を取得または設定します。
		/// </summary>
		public uint PenDashStyle;

		/// <summary>
		/// 枠の線の色を表す <see cref="System.Windows.Media.Color"/> を ARGB 32bit 整数形式で取得または設定します。
		/// </summary>
		/// <remarks>
		/// <see cref="System.Windows.Media.Color"/> はアルファ(透明度), レッド, グリーン, ブルーの順にそれぞれ 8bit, 合計 32bit の整数として積算されます。
		/// </remarks>
		public uint PenColor;

		/// <summary>
		/// 文字列のフォントを表す <see cref="CyteNo.TrendX.VisualModel.Base2D.Font"/> を取得または設定します。
		/// </summary>
		public Font Font;

		/// <summary>
		/// 内部余白の長さを取得または設定します。
		/// </summary>
		public Double Padding;

		/// <summary>
		/// 行の高さを保持する <see cref="System.Double"/> の配列を取得または設定します。
		/// </summary>
		public double[] RowHeights;

		/// <summary>
		/// 列の幅を保持する <see cref="System.Double"/> の配列を取得または設定します。
		/// </summary>
		public double[] ColumnWidths;

		/// <summary>
		/// セルを保持する <see cref="CyteNo.TrendX.VisualModel.Elements.Standard2D.Table2DCell"/> の多次元配列を取得または設定します。
		/// </summary>
		public Table2DCell[,] Cells;

		/// <summary>
		/// 要素の原点 <see cref="Table2DElement.Origin"/> の方向を保持する <see cref="CyteNo.TrendX.VisualModel.Base2D.Alignment"/> を取得または設定します。
		/// </summary>
		public Alignment Alignment;

		/// <summary>
		/// 要素の位置を表す <see cref="CyteNo.TrendX.Math.Geometry.Vector2"/> を取得または設定します。
		/// </summary>
		/// <remarks>
		/// <see cref="Table2DElement.Origin"/> は <see cref="Table2DElement.Alignment"/> が示す方向により異なる箇所となります。
		/// </remarks>
		public Vector2 Origin;

		/// <summary>
		/// 要素の <see cref="CyteNo.TrendX.VisualModel.Elements.Standard2D.Table2DElement.Origin"/> を原点として反時計回りに回転する角度を取得または設定します。
		/// </summary>
		public double Angle;

		/// <summary>
		/// WPF による描画で使用する <see cref="CyteNo.TrendX.VisualModel.Elements.Standard2D.Table2DElementDrawFragmentResourceWpf2D"/> を保持します。
		/// </summary>
		/// <remarks>
		/// <see cref="CyteNo.TrendX.VisualModel.Elements.Standard2D.Table2DElement.drawFragmentResourceWpf"/> は <see cref="CyteNo.TrendX.VisualModel.Elements.Standard2D.Table2DElement.ResetWpfResource( Boolean )"/> により設定解除されます。
		/// </remarks>
		private Table2DElementDrawFragmentResourceWpf2D drawFragmentResourceWpf;

		/// <summary>
		/// Direct3D path: resolves pen and text colour for the current States, takes the
		/// element-to-section matrix (null when there is none) and queues one fragment carrying the
		/// cached glyphs and every layout field, so the fragment lays out the grid itself.
		/// </summary>
		private void Draw( ElementDrawContextDirect3D112D context, OperationElementModifier modifier )
		{
			/* 図形 */
			var pen = context.CreatePen( States, PenThickness, PenDashStyle, PenColor );

			/* 文字 */
			var textColor = ( (ElementDrawContext2D)context ).GetPenColor( States, null, null, Font.PenColor );

			/* 要素から図形平面への変換 */
			var matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );

			/* 表グリフス */
			var glyphs = GetResource();

			/* 表描画 */
			var fragment = new TableElementDrawFragmentDirect3D112D(
				glyphs, pen, textColor, Font, Padding, RowHeights, ColumnWidths, Cells, Alignment, matrix, Origin, Angle );
			context.AddFragment( fragment );
		}

		/// <summary>
		/// Builds the glyph cache on first use and returns the same instance until
		/// ResetLocalResource or CloneResource replaces it.
		/// </summary>
		private Table2DGlyphsElementResource GetResource()
		{
			if( glyphsResource == null )
			{
				glyphsResource = new Table2DGlyphsElementResource( Font, GetCellItems() );
			}
			return glyphsResource;
		}

		/// <summary>
		/// The completely flag is not used; every call drops the glyph cache.
		/// </summary>
		private void ResetLocalResource( bool completely )
		{
			glyphsResource = null;
		}

		/// <summary>
		/// 要素に含まれた全てのテキスト文字列に対応するグリフスの配列を返します。
		/// </summary>
		/// <param name="index">
		/// インデックスが開始する位置を示す <see cref="System.Int32"/>。
		/// </param>
		/// <returns>
		/// グリフスの配列。対応するグリフスが存在しない場合は null。
		/// </returns>
		public TextUtility.Glyph[] GetGlyphs( int index )
		{
			// Items is indexed in the order the cache was built from GetCellItems, so index counts
			// non-null cells row by row, not grid positions.
			Table2DGlyphsElementResource resource = GetResource();
			GlyphsElementResource glyphs = resource.Items[ index ];
			if( glyphs == null )
			{
				return null;
			}
			return glyphs.Glyphs;
		}

		/// <summary>
		/// 指定されたファクトリと状態, ヘッダーと枠の線, 文字列のフォント, 内部余白の長さ, 並びに行の高さ, 列の幅, セル, 要素の原点の方向, 要素の位置, 要素の角度を使用して <see cref="CyteNo.TrendX.VisualModel.Elements.Standard2D.Table2DElement"/> のインスタンスを初期化します。
		/// </summary>
		/// <param name="factory">
		/// この要素のファクトリとなる <see cref="CyteNo.TrendX.VisualModel.Base2D.Table2DElementFactory"/>。
		/// </param>
		/// <param name="states">
		/// この要素に適用される状態。
		/// </param>
		/// <param name="header">
		/// この要素に適用するヘッダー。
		/// </param>
		/// <param name="penThickness">
		/// 枠の線の太さを表す <see cref="CyteNo.--VisualModel.Geometry.Pen.Thickness"/>。
		/// </param>
		/// <param name="penDashStyle">
		/// 枠の線の隙間の重なり方を表す <see cref="CyteNo.--VisualModel.Geometry.Pen.DashStyle"/>。
		/// </param>
		/// <param name="penColor">
		/// 枠の線の色を表す <see cref="System.Windows.Media.Color"/> を ARGB 32bit 整数形式。
		/// </param>
		/// <param name="font">
		/// 文字列のフォントを表す <see cref="CyteNo.TrendX.VisualModel.Base2D.Font"/>。
		/// </param>
		/// <param name="padding">
		/// 文字列のアライメントに対する余白の長さ。
		/// </param>
		/// <param name="rowHeights">
		/// 行の高さを保持する <see cref="System.Double"/> の配列。配列の要素数は <paramref name="cells"/> の長さと一致させる必要があります。
		/// </param>
		/// <param name="columnWidths">
		/// 列の幅を保持する <see cref="System.Double"/> の配列。配列の要素数は <paramref name="cells"/> の長さと一致させる必要があります。
		/// </param>
		/// <param name="cells">
		/// セルを保持する <see cref="CyteNo.TrendX.VisualModel.Elements.Standard2D.Table2DCell"/> の多次元配列。多次元配列の長さは <paramref name="rowHeights"/> と <paramref name="columnWidths"/> の長さと一致させる必要があります。
		/// </param>
		/// <param name="alignment">
		/// 要素の原点 <see cref="Table2DElement.Origin"/> の方向を保持する <see cref="CyteNo.TrendX.VisualModel.Base2D.Alignment"/>。
		/// </param>
		/// <param name="origin">
		/// 要素の位置を表す <see cref="CyteNo.TrendX.Math.Geometry.Vector2"/>。
		/// </param>
		/// <param name="angle">
		/// 要素の <paramref name="origin"/> を原点として反時計回りに回転する角度。
		/// </param>
		protected Table2DElement( ElementFactory factory, ElementStates states, ElementHeader header, uint penThickness, uint penDashStyle, uint penColor, Font font, Double padding, double[] rowHeights, double[] columnWidths, Table2DCell[,] cells, Alignment alignment, Vector2 origin, double angle )
			: base( factory, states, header )
		{
			PenThickness = penThickness;
			PenDashStyle = penDashStyle;
			PenColor = penColor; ;
			Font = font;
			Padding = padding;
			RowHeights = rowHeights;
			ColumnWidths = columnWidths;
			Cells = cells;
			Alignment = alignment;
			Origin = origin;
			Angle = angle;
		}

		/// <summary>
		/// 指定されたファクトリを使用して <see cref="CyteNo.TrendX.VisualModel.Elements.Standard2D.Table2DElement"/> のインスタンスを初期化します。
		/// </summary>
		/// <param name="factory">
		/// この要素のファクトリとなる <see cref="CyteNo.TrendX.VisualModel.Base2D.Table2DElementFactory"/>。
		/// </param>
		protected Table2DElement( ElementFactory factory )
			: base( factory )
		{
		}

		/// <summary>
		/// <see cref="Table2DElementFactory.Instance"/> を使用して <see cref="CyteNo.TrendX.VisualModel.Elements.Standard2D.Table2DElement"/> のインスタンスを初期化します。
		/// </summary>
		public Table2DElement()
			: this( Table2DElementFactory.Instance )
		{
		}

		/// <summary>
		/// 指定された行の高さと列の幅から行及び列の全長を返します。
		/// </summary>
		/// <returns>
		/// 行及び列の全長が保持された <see cref="CyteNo.TrendX.Math.Geometry.Vector2"/> を返します。null の配列は長さが 0 の配列として扱われます。
		/// </returns>
		internal static Vector2 SumSizes( double[] rowHeights, double[] columnWidths )
		{
			// X collects the column widths and Y the row heights; for example, widths {30, 20} and
			// heights {10, 10, 10} give (50, 30).
			Vector2 size = Vector2.Zero;
			if( columnWidths != null )
			{
				size.X = columnWidths.Sum();
			}
			if( rowHeights != null )
			{
				size.Y = rowHeights.Sum();
			}
			return size;
		}

		/// <summary>
		/// 行及び列の全長を返します。
		/// </summary>
		public Vector2 GetSize()
		{
			// Size in element units before any modifier matrix; negative entries are summed as
			// they stand.
			return SumSizes( RowHeights, ColumnWidths );
		}

		/// <summary>
		/// 要素の矩形を返します。
		/// </summary>
		public RotatedRect2D GetRect()
		{
			// RectUtility places the rectangle so that Origin sits on the corner or edge named by
			// Alignment, rotated by Angle about it.
			Vector2 size = GetSize();
			return RectUtility.GetAlignmentRect( Origin, size, Angle, Alignment );
		}

		/// <summary>
		/// 指定された介入オプションに従って図形平面に配置された要素の矩形を返します。
		/// </summary>
		/// <returns>
		/// 要素が取る図形的座標系の矩形が保持された <see cref="CyteNo.TrendX.Math.Geometry2D.RotatedRect2D"/> を返します。
		/// </returns>
		private RotatedRect2D GetRect( OperationElementModifier modifier )
		{
			// Starts from the element-space rectangle and maps it into the section plane only when
			// the modifier supplies a matrix; the Alignment is passed so the transformed rectangle
			// keeps the same anchor.
			RotatedRect2D rect = GetRect();
			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );

			/* 図形変換 */
			if( matrix.HasValue )
			{
				rect = RectUtility.TransformOrthogonally( rect, matrix.Value, Alignment );
			}
			return rect;
		}

		/// <summary>
		/// Yields only the interior grid lines, one fewer than the row count and one fewer than the
		/// column count, since the outer frame is the element rectangle; for heights {10, 20, 30}
		/// with scale.Y 1 the row lines sit at Y 10 and 30. Each line starts at the scaled running
		/// offset and takes size as its extent, so size must already be in scaled units.
		/// </summary>
		internal static IEnumerable<Line2D> EnumerateGridLines( double[] rowHeights, double[] columnWidths, Vector2 size, Vector2 scale )
		{
			if( rowHeights != null )
			{
				double rowOffset = 0d;
				// Length - 1 stops before the last row, whose bottom edge is the frame; an empty
				// array yields nothing.
				for( int rowIndex = 0; rowIndex < rowHeights.Length - 1; rowIndex++ )
				{
					rowOffset += rowHeights[ rowIndex ];
					yield return new Line2D( new Vector2( 0d, rowOffset * scale.Y ), new Vector2( size.X, 0d ) );
				}
			}
			if( columnWidths != null )
			{
				double columnOffset = 0d;
				for( int columnIndex = 0; columnIndex < columnWidths.Length - 1; columnIndex++ )
				{
					columnOffset += columnWidths[ columnIndex ];
					yield return new Line2D( new Vector2( columnOffset * scale.X, 0d ), new Vector2( 0d, size.Y ) );
				}
			}
		}

		private IEnumerable<Line2D> EnumerateGridLines( Vector2 size, Vector2 scale )
		{
			return EnumerateGridLines( RowHeights, ColumnWidths, size, scale );
		}

		/// <summary>
		/// Walks rows top to bottom and columns left to right, keeping a cursor that advances by
		/// each clamped and optionally scaled width and height; for widths {30, 20} and height 10
		/// the second column starts at X 30 and the next row at Y 10. Any null input ends the walk
		/// with nothing, and cells outside the Cells bounds or null are skipped while the cursor
		/// still moves past them.
		/// </summary>
		internal static IEnumerable<CellItem> EnumerateCellItems( double padding, double[] rowHeights, double[] columnWidths, Table2DCell[,] cells, Vector2? scale )
		{
			if( rowHeights == null || columnWidths == null || cells == null )
			{
				yield break;
			}
			Vector2 cursor = Vector2.Zero;
			Vector2 cellSize = Vector2.Zero;
			for( int rowIndex = 0; rowIndex < rowHeights.Length; rowIndex++ )
			{
				cellSize.Y = rowHeights[ rowIndex ];
				// Negative heights are treated as zero so the cursor never moves backwards.
				if( cellSize.Y < 0d )
				{
					cellSize.Y = 0d;
				}
				if( scale.HasValue )
				{
					cellSize.Y *= scale.Value.Y;
				}
				// Cells may have fewer rows than RowHeights (LoadCells sizes it to the highest
				// stored index); such rows yield no cells and the cursor skips the whole row
				// because cursor.X is reset below.
				if( rowIndex < cells.GetLength( 1 ) )
				{
					for( int columnIndex = 0; columnIndex < columnWidths.Length; columnIndex++ )
					{
						cellSize.X = columnWidths[ columnIndex ];
						if( cellSize.X < 0d )
						{
							cellSize.X = 0d;
						}
						if( scale.HasValue )
						{
							cellSize.X *= scale.Value.X;
						}
						// The same bound check for columns: the cursor still advances by the width
						// so later columns keep their place.
						if( columnIndex < cells.GetLength( 0 ) )
						{
							Table2DCell cell = cells[ columnIndex, rowIndex ];
							if( cell != null )
							{
								Rect2D backgroundRect = new Rect2D( cursor, cellSize );
								// Regulate is applied before insetting so the content rectangle is
								// derived from the normalised cell area.
								backgroundRect.Regulate();
								Rect2D contentRect = backgroundRect;
								// Padding larger than half a cell side would give a negative size,
								// so both sizes are clamped to zero below.
								contentRect.Inflate( -padding );
								if( contentRect.Size.X < 0d )
								{
									contentRect.Size.X = 0d;
								}
								if( contentRect.Size.Y < 0d )
								{
									contentRect.Size.Y = 0d;
								}
								yield return new CellItem( columnIndex, rowIndex, cell, backgroundRect, contentRect );
							}
						}
						cursor.X += cellSize.X;
					}
				}
				// Each row restarts at the left edge and the next one starts below this row's
				// clamped and scaled height.
				cursor.X = 0d;
				cursor.Y += cellSize.Y;
			}
		}

		/// <summary>
		/// 内容を持つセルの位置と矩形を列挙します。
		/// </summary>
		public IEnumerable<CellItem> GetCellItems()
		{
			// Unscaled walk in element units; the glyph cache, GetTexts and SetTexts all use this
			// order, so they stay aligned with one another.
			return EnumerateCellItems( Padding, RowHeights, ColumnWidths, Cells, null );
		}

		/// <summary>
		/// Copies the array, then replaces each non-null entry with its Clone so that the copy
		/// shares no cell objects with the source; null input returns null.
		/// </summary>
		internal static Table2DCell[,] CloneCells( Table2DCell[,] cells )
		{
			if( cells == null )
			{
				return null;
			}
			Table2DCell[,] clone = (Table2DCell[,])cells.Clone();
			for( int rowIndex = 0; rowIndex < clone.GetLength( 1 ); rowIndex++ )
			{
				for( int columnIndex = 0; columnIndex < clone.GetLength( 0 ); columnIndex++ )
				{
					clone[ columnIndex, rowIndex ] = clone[ columnIndex, rowIndex ] != null ? clone[ columnIndex, rowIndex ].Clone() : null;
				}
			}
			return clone;
		}

		protected override Element CloneCore()
		{
			// Row and column arrays are copied so that scaling operations on the clone, which
			// write into these arrays, leave the source unchanged.
			double[] rowHeights = RowHeights != null ? (double[])RowHeights.Clone() : null;
			double[] columnWidths = ColumnWidths != null ? (double[])ColumnWidths.Clone() : null;
			Table2DCell[,] cells = CloneCells( Cells );
			return new Table2DElement( Factory, States, Header, PenThickness, PenDashStyle, PenColor, Font, Padding, rowHeights, columnWidths, cells, Alignment, Origin, Angle );
		}

		/// <summary>
		/// The clone reuses the source's glyph cache and WPF resource instances instead of
		/// rebuilding them.
		/// </summary>
		protected override void CloneResource( Element source )
		{
			Table2DElement table = (Table2DElement)source;
			glyphsResource = table.glyphsResource;
			drawFragmentResourceWpf = table.drawFragmentResourceWpf;
		}

		public override void DisposeResource( ResourceDisposeContext context, bool completely )
		{
			// The WPF resource is dropped only for a WPF render target context, while the glyph
			// cache is dropped only when the context matches every resource.
			if( ResourceDisposeContext.Matches( context, typeof( RenderTargetWpf2D ) ) )
			{
				ResetWpfResource( completely );
			}
			if( ResourceDisposeContext.MatchesAll( context ) )
			{
				ResetLocalResource( completely );
			}
			base.DisposeResource( context, completely );
		}

		/// <summary>
		/// Only the first matching context type is drawn; a context of none of the four types gets
		/// just the base drawing.
		/// </summary>
		public override void Draw( ElementDrawContext context, OperationElementModifier modifier )
		{
			base.Draw( context, modifier );
			if( context is ElementDrawContextDirect3D112D )
			{
				Draw( (ElementDrawContextDirect3D112D)context, modifier );
				return;
			}
			if( context is ElementDrawContextDirect2D1 )
			{
				Draw( (ElementDrawContextDirect2D1)context, modifier );
				return;
			}
			if( context is ElementDrawContextWpf2D )
			{
				Draw( (ElementDrawContextWpf2D)context, modifier );
				return;
			}
			if( context is ElementDrawContextGdi2D )
			{
				Draw( (ElementDrawContextGdi2D)context, modifier );
			}
		}

		protected bool OperateCore( GetBoundsElementOperation operation, OperationElementModifier modifier )
		{
			// Bounds of the section-space rectangle, reported for every bounds purpose.
			RotatedRect2D rect = GetRect( modifier );
			operation.SetBounds( rect.Bounds, ElementBoundsPurpose.All, true, false );
			return true;
		}

		protected bool OperateCore( GetPensElementOperation operation, OperationElementModifier modifier )
		{
			operation.Add( PenThickness, PenDashStyle, PenColor );
			return true;
		}

		protected bool OperateCore( SetPenElementOperation operation, OperationElementModifier modifier )
		{
			// The operation may rewrite any of the three pen fields in place through the refs.
			operation.Apply( ref PenThickness, ref PenDashStyle, ref PenColor );
			return true;
		}

		protected bool OperateCore( GetFontElementOperation operation, OperationElementModifier modifier )
		{
			operation.Add( Font, modifier, Angle, false );
			return true;
		}

		protected bool OperateCore( SetFontElementOperation operation, OperationElementModifier modifier )
		{
			// The glyph cache is cleared only when the font was changed, because the glyphs depend
			// on Font.
			if( !operation.Apply( ref Font, modifier, Angle, false ) )
			{
				return false;
			}
			ResetLocalResource( false );
			return true;
		}

		protected bool OperateCore( GetTextsElementOperation operation, OperationElementModifier modifier )
		{
			// The untransformed size is kept so the axes can later be normalised to one element
			// unit per length.
			RotatedRect2D rect = GetRect();
			Vector2 size = rect.Size;
			MatrixPair2D? matrices = modifier != null ? modifier.Matrix2D : null;
			if( matrices.HasValue )
			{
				rect = RectUtility.TransformOrthogonally( rect, matrices.Value.LocalToWorld, Alignment );
			}

			// After negating yAxis and adding its original direction to rect.Origin, origin is the
			// opposite corner along the height and yAxis points back from it, matching cell rows
			// that grow downward from the top edge.
			Vector2 xAxis, yAxis;
			rect.GetSizeVectors( out xAxis, out yAxis );
			yAxis = -yAxis;
			Vector2 origin = rect.Origin + -yAxis;
			if( matrices.HasValue )
			{
				xAxis.TransformVector( matrices.Value.WorldToLocal );
				yAxis.TransformVector( matrices.Value.WorldToLocal );
				origin.TransformPoint( matrices.Value.WorldToLocal );
			}
			// Dividing by the element size turns the edge vectors into per-unit axes, so cell
			// coordinates can be multiplied straight into them; a tiny size keeps the raw vector
			// to avoid dividing by almost zero.
			if( !RealType.IsTiny( size.X ) )
			{
				xAxis /= size.X;
			}
			if( !RealType.IsTiny( size.Y ) )
			{
				yAxis /= size.Y;
			}
			// Non-zero when the mapped axes are not perpendicular; it shifts X by the vertical
			// offset so the text anchor follows the slanted edge.
			double shear = -Vector2.DotProduct( yAxis, xAxis );

			bool result = false;
			// Only cells with text are reported, in the EnumerateCellItems order; SetTexts relies
			// on this same filter and order.
			foreach( CellItem item in GetCellItems().Where( cellItem => !string.IsNullOrEmpty( cellItem.Cell.Text ) ) )
			{
				Table2DCell cell = item.Cell;
				RotatedRect2D textRect = new RotatedRect2D( item.ContentRect, Angle );
				double offset = 0d;
				// For content Y y and height h, Top gives y + h with offset 0, VerticalCenter
				// gives y + h/2 with offset h/2, and Bottom keeps y with offset h, so the Y term y
				// + offset is y + h in each case and the cases differ only in offset * shear along
				// X; any other vertical value leaves y and offset 0.
				TextAlignment verticalAlignment = cell.Alignment & TextAlignment.VerticalMask;
				if( verticalAlignment == TextAlignment.Top )
				{
					textRect.Origin.Y += textRect.Size.Y;
				}
				else if( verticalAlignment == TextAlignment.VerticalCenter )
				{
					textRect.Origin.Y += textRect.Size.Y / 2d;
					offset = textRect.Size.Y / 2d;
				}
				else if( verticalAlignment == TextAlignment.Bottom )
				{
					offset = textRect.Size.Y;
				}
				textRect.Origin = origin + xAxis * ( textRect.Origin.X + offset * shear ) + yAxis * ( textRect.Origin.Y + offset );
				TextItem text = new TextItem( Font, cell.Text, cell.Alignment, textRect, false );
				operation.Texts.Add( text );
				result = true;
			}
			return result;
		}

		protected bool OperateCore( SetTextsElementOperation operation, OperationElementModifier modifier )
		{
			bool result = false;
			int index = 0;
			// Assigns operation.Texts in the order GetTexts produced them, one entry per cell with
			// non-empty text, so the text list must come from a matching GetTexts call.
			foreach( CellItem item in GetCellItems().Where( cellItem => !string.IsNullOrEmpty( cellItem.Cell.Text ) ) )
			{
				Table2DCell cell = item.Cell;
				TextItem text = operation.Texts[ index ];
				cell.Text = text.Text;
				cell.Alignment = text.Alignment;
				result = true;
				index++;
			}
			// Removes the consumed entries from the front so the remaining ones are left for
			// whoever reads the list next.
			operation.Texts.RemoveRange( 0, index );
			// The glyph cache is cleared because the cell texts and alignments may have changed.
			ResetLocalResource( false );
			return result;
		}

		protected bool OperateCore( EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier )
		{
			EnumeratedPrimitive2DArea area = default( EnumeratedPrimitive2DArea );
			bool includesLines = false;
			// Snap adds the interior grid lines to the outline; Select marks the outline as a
			// solid area; other purposes keep the default area without lines.
			switch( operation.Purpose )
			{
				case EnumeratePrimitives2DPurpose.Snap:
					includesLines = true;
					break;

				case EnumeratePrimitives2DPurpose.Select:
					area = EnumeratedPrimitive2DArea.Solid;
					break;
			}

			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );
			Vector2 size = GetSize();
			RotatedRect2D rect = RectUtility.GetAlignmentRect( Origin, size, Angle, Alignment );
			if( matrix.HasValue )
			{
				rect = RectUtility.TransformOrthogonally( rect, matrix.Value, Alignment );
			}

			IEnumerable<Line2D> lines = null;
			if( includesLines )
			{
				// Ratio of section-space size to element size per axis, used to stretch the
				// element-unit offsets of the grid lines; a tiny size falls back to 1.
				Vector2 scale = new Vector2(
					!RealType.IsTiny( size.X ) ? rect.Size.X / size.X : 1d,
					!RealType.IsTiny( size.Y ) ? rect.Size.Y / size.Y : 1d );
				// Moves the origin to the opposite edge along the height and flips Y so that
				// offsets run downward from there, matching the top-down row order.
				rect.Origin = rect.Origin + rect.HeightVector;
				rect.Size.Y = -rect.Size.Y;
				scale.Y = -scale.Y;
				lines = EnumerateGridLines( rect.Size, scale );
				// Grid lines are built axis-aligned at the origin, then rotated by the rectangle
				// angle and moved to its origin.
				Matrix2D transform = Matrix2D.Rotation( rect.Angle ) * Matrix2D.Translation( rect.Origin );
				lines = lines.Select( line => Line2D.Transform( line, transform ) );
			}

			bool result = false;
			// The outline is reported first, then each grid line; the result is true if any call
			// returned true.
			result |= operation.Act( (OperationElementModifier)null, rect, true, area );
			if( includesLines )
			{
				foreach( Line2D line in lines )
				{
					result |= operation.Act( (OperationElementModifier)null, line );
				}
			}
			return result;
		}

		protected bool OperateCore( HitTestElementOperation operation, OperationElementModifier modifier )
		{
			return HitTest2DElementImplementer.Operate( operation, modifier, this );
		}

		protected bool OperateCore( ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier )
		{
			// A missing actual matrix leaves the element unchanged and reports that nothing was
			// handled.
			Matrix2D? matrix = operation.GetActualMatrix( modifier );
			if( !matrix.HasValue )
			{
				return false;
			}
			Transform( matrix.Value, default( DirectionTransformMethod ), AngleRange.Empty );
			return true;
		}

		protected bool OperateCore( TranslateElementOperation operation, OperationElementModifier modifier )
		{
			Vector2 translation = operation.GetTranslationVector2D( modifier );
			// Only Origin moves; the sizes and angle stay the same.
			Origin += translation;
			return true;
		}

		/// <summary>
		/// Maps the element rectangle with the matrix (which may also change Alignment), then
		/// spreads the change over the fields: X scale to column widths and font spacing, Y scale
		/// to row heights and font size, and the new anchor and angle to Origin and Angle. For
		/// example, a 100 x 40 rectangle mapped to 50 x 40 halves every column width and leaves the
		/// rows as they are; a tiny original size keeps scale 1.
		/// </summary>
		private void Transform( Matrix2D matrix, DirectionTransformMethod method, AngleRange adjustRange )
		{
			RotatedRect2D rect = GetRect();
			RotatedRect2D transformed = rect;
			RectUtility.TransformOrthogonally( ref transformed, ref Alignment, matrix, method, adjustRange );

			double scaleX = RealType.IsTiny( rect.Size.X ) ? 1d : transformed.Size.X / rect.Size.X;
			double scaleY = RealType.IsTiny( rect.Size.Y ) ? 1d : transformed.Size.Y / rect.Size.Y;

			Font.Size = Font.Size * scaleY;
			Font.Spacing = Font.Spacing * scaleX;
			// RowHeights and ColumnWidths are scaled in place, so any other holder of these arrays
			// sees the change.
			for( int rowIndex = 0; rowIndex < RowHeights.Length; rowIndex++ )
			{
				RowHeights[ rowIndex ] *= scaleY;
			}
			for( int columnIndex = 0; columnIndex < ColumnWidths.Length; columnIndex++ )
			{
				ColumnWidths[ columnIndex ] *= scaleX;
			}
			// Recomputed from the transformed rectangle with the possibly changed Alignment, so
			// the anchor stays on the same named corner or edge.
			Origin = RectUtility.GetAlignmentOrigin( transformed, Alignment );
			Angle = transformed.Angle;
		}

		protected bool OperateCore( ScaleElementOperation operation, OperationElementModifier modifier )
		{
			Matrix2D matrix = operation.GetScalingMatrix2D( modifier );
			Transform( matrix, default( DirectionTransformMethod ), AngleRange.Empty );
			return true;
		}

		protected bool OperateCore( Transform2DElementOperation operation, OperationElementModifier modifier )
		{
			Matrix2D matrix = operation.GetActualMatrix( modifier );
			Transform( matrix, operation.DirectionTransformMethod, operation.DirectionAdjustRange );
			return true;
		}

		protected bool OperateCore( GetGeometriesElementOperation operation, OperationElementModifier modifier )
		{
			RotatedRect2D rect = GetRect();
			// Two items are added, the origin and then the rectangle; SetGeometries reads the same
			// pair in this order.
			operation.Geometries.Add( rect.Origin );
			operation.Geometries.Add( rect );
			return true;
		}

		protected bool OperateCore( SetGeometriesElementOperation operation, OperationElementModifier modifier )
		{
			// Consumes both items of the pair but applies only the origin; the rectangle entry is
			// discarded.
			object origin = operation.Geometries[ 0 ];
			operation.Geometries.RemoveRange( 0, 2 );
			if( origin is Vector2 )
			{
				Origin = (Vector2)origin;
				return true;
			}
			return false;
		}

		protected bool OperateCore( GetTrackersElementOperation operation, OperationElementModifier modifier )
		{
			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );
			// Total column width, used only to place the rotate tracker.
			double width = 0d;
			if( ColumnWidths != null )
			{
				width = ColumnWidths.Sum();
			}

			operation.AddTracker( matrix, TrackerType.Move, Origin, 0u );

			Vector2 point = Origin;
			Vector2 referencePoint = Origin;
			// The rotate tracker sits a quarter of the total width from Origin along Angle; for a
			// width of 80 that is 20 units. For right-aligned tables (Right set, Center bits not)
			// it goes the other way so that it lies over the table.
			Vector2 offset = Vector2.PolarVector( width / 4d, Angle );
			if( ( Alignment & ( Alignment.Center | Alignment.Right ) ) == Alignment.Right )
			{
				point -= offset;
			}
			else
			{
				point += offset;
			}
			operation.AddTracker( matrix, TrackerType.Rotate, point, 1u, referencePoint, TrackerReferenceType.Point );
			return true;
		}

		protected bool OperateCore( TrackElementOperation operation, OperationElementModifier modifier )
		{
			// Tracker point and drag vector are in section space; only the Move translation is
			// mapped back into element space here.
			Matrix2D? sectionToElement = OperationElementModifier.GetSectionToElementMatrix2D( modifier );
			Vector2 point = (Vector2)operation.Tracker.Point;
			Vector2 vector = (Vector2)operation.Vector;
			Vector2 translation = vector;
			if( sectionToElement.HasValue )
			{
				translation.TransformVector( sectionToElement.Value );
			}

			switch( operation.Tracker.Type )
			{
				case TrackerType.Move:
					Origin += translation;
					break;

				case TrackerType.Rotate:
				{
					// Origin and the current direction are taken into section space so that the
					// drag angle and the current angle are measured in the same plane.
					Matrix2D? elementToSection = OperationElementModifier.GetElementToSectionMatrix2D( modifier );
					Vector2 center = Origin;
					double rotation = Angle;
					if( elementToSection.HasValue )
					{
						center.TransformPoint( elementToSection.Value );
						Vector2 direction = Vector2.PolarVector( 1d, Angle );
						direction.TransformVector( elementToSection.Value );
						rotation = direction.Angle;
					}
					Vector2 target = point + vector - center;
					// New rotation is the angle from the centre to the dragged point minus the
					// current direction; the extra Pi for right-aligned tables matches the tracker
					// placed on the opposite side of Origin.
					rotation = target.Angle - rotation;
					if( ( Alignment & ( Alignment.Center | Alignment.Right ) ) == Alignment.Right )
					{
						rotation += AngleType.Pi;
					}

					// The rotation is built about the section-space centre and wrapped with the
					// element-to-section and section-to-element matrices when present, so it
					// applies to element coordinates.
					Matrix2D matrix = Matrix2D.RotationAt( rotation, center );
					if( elementToSection.HasValue )
					{
						matrix = elementToSection.Value * matrix;
					}
					if( sectionToElement.HasValue )
					{
						matrix *= sectionToElement.Value;
					}

					// A unit rectangle at the current angle is mapped through the matrix to read
					// off the resulting X and Y scale and the new angle; the row heights, column
					// widths and font size are scaled by them while Origin stays as the rotation
					// centre.
					RotatedRect2D unit = new RotatedRect2D( 0d, 0d, 1d, 1d, Angle );
					unit = RectUtility.TransformOrthogonally( unit, matrix, Alignment );
					Font.Size = Font.Size * unit.Size.Y;
					for( int rowIndex = 0; rowIndex < RowHeights.Length; rowIndex++ )
					{
						RowHeights[ rowIndex ] *= unit.Size.Y;
					}
					for( int columnIndex = 0; columnIndex < ColumnWidths.Length; columnIndex++ )
					{
						ColumnWidths[ columnIndex ] *= unit.Size.X;
					}
					Angle = unit.Angle;
					break;
				}
			}
			return true;
		}

		protected bool OperateCore( DisassembleElementOperation operation, OperationElementModifier modifier )
		{
			// Returns either a full copy or this element itself, as the operation asks.
			Element element = operation.ClonesStandardElement ? Clone() : this;
			operation.AddElement( element );
			return true;
		}

		protected bool OperateCore( GetInformationElementOperation operation, OperationElementModifier modifier )
		{
			const int key = 9;
			OutputNotation coordinateNotation = operation.GetNotation( NotationPurpose.Coordinate );
			OutputNotation lengthNotation = operation.GetNotation( NotationPurpose.Length );
			OutputNotation angleNotation = operation.GetNotation( NotationPurpose.Angle );

			// Sizes and positions go through the length, coordinate and angle notations that the
			// operation supplies; row and column counts are null when the arrays are null.
			string fontFamily = Font.ActualFamilyName;
			string fontSize = lengthNotation.ToString( (object)Font.Size );
			string padding = lengthNotation.ToString( (object)Padding );
			string rowCount = RowHeights != null ? RowHeights.Length.ToString() : null;
			string columnCount = ColumnWidths != null ? ColumnWidths.Length.ToString() : null;
			string alignment = AlignmentUtility.GetLabel( Alignment );
			string originX = coordinateNotation.ToString( (object)Origin.X );
			string originY = coordinateNotation.ToString( (object)Origin.Y );
			string angle = angleNotation.ToString( (object)Angle );

			operation.AddInformation( GeneratedInternalTypeHelper.DecodeString( "", key ), GeneratedInternalTypeHelper.DecodeString( "", key ) );
			operation.AddLayerInformation( Header.Layer );
			operation.AddFigureInformation( modifier );
			operation.AddPenThicknessInformation( PenThickness );
			operation.AddPenDashStyleInformation( PenDashStyle );
			operation.AddPenColorInformation( PenColor );
			operation.AddInformation( GeneratedInternalTypeHelper.DecodeString( "", key ), fontFamily );
			operation.AddInformation( GeneratedInternalTypeHelper.DecodeString( "", key ), fontSize );
			operation.AddPenColorInformation( GeneratedInternalTypeHelper.DecodeString( "", key ), Font.PenColor );
			operation.AddInformation( GeneratedInternalTypeHelper.DecodeString( "", key ), padding );
			operation.AddInformation( GeneratedInternalTypeHelper.DecodeString( "", key ), rowCount );
			operation.AddInformation( GeneratedInternalTypeHelper.DecodeString( "", key ), columnCount );
			operation.AddInformation( GeneratedInternalTypeHelper.DecodeString( "", key ), alignment );
			operation.AddInformation( GeneratedInternalTypeHelper.DecodeString( "", key ), originX );
			operation.AddInformation( GeneratedInternalTypeHelper.DecodeString( "", key ), originY );
			operation.AddInformation( GeneratedInternalTypeHelper.DecodeString( "", key ), angle );
			return true;
		}

		/// <summary>
		/// Each obsolete Operate overload below only forwards to the matching OperateCore overload.
		/// </summary>
		[Obsolete( "OperateCore(GetBoundsElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( GetBoundsElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(GetPensElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( GetPensElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(SetPenElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( SetPenElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(GetFontElementOperation,OperationElementModifier )" )]
		protected bool Operate( GetFontElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(SetFontElementOperation,OperationElementModifier )" )]
		protected bool Operate( SetFontElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(GetTextsElementOperation,OperationElementModifier )" )]
		protected bool Operate( GetTextsElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(SetTextsElementOperation,OperationElementModifier )" )]
		protected bool Operate( SetTextsElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(HitTestElementOperation,OperationElementModifier )" )]
		protected bool Operate( HitTestElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )" )]
		protected bool Operate( ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(TranslateElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( TranslateElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(ScaleElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( ScaleElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(Transform2DElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( Transform2DElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(GetGeometriesElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( GetGeometriesElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(SetGeometriesElementOperation,OperationElementModifier )" )]
		protected bool Operate( SetGeometriesElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(GetTrackersElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( GetTrackersElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(TrackElementOperation,OperationElementModifier )" )]
		protected bool Operate( TrackElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(DisassembleElementOperation,OperationElementModifier )" )]
		protected bool Operate( DisassembleElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(GetInformationElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( GetInformationElementOperation operation, OperationElementModifier modifier )
		{
			return OperateCore( operation, modifier );
		}

		/// <summary>
		/// Tests the operation against each handled type in this order and hands it to the first
		/// match; operations of no listed type go to the base implementation.
		/// </summary>
		protected override bool OperateCore( ElementOperation operation, OperationElementModifier modifier )
		{
			GetBoundsElementOperation getBounds = operation as GetBoundsElementOperation;
			if( getBounds != null )
			{
				return OperateCore( getBounds, modifier );
			}
			GetPensElementOperation getPens = operation as GetPensElementOperation;
			if( getPens != null )
			{
				return OperateCore( getPens, modifier );
			}
			SetPenElementOperation setPen = operation as SetPenElementOperation;
			if( setPen != null )
			{
				return OperateCore( setPen, modifier );
			}
			GetFontElementOperation getFont = operation as GetFontElementOperation;
			if( getFont != null )
			{
				return OperateCore( getFont, modifier );
			}
			SetFontElementOperation setFont = operation as SetFontElementOperation;
			if( setFont != null )
			{
				return OperateCore( setFont, modifier );
			}
			GetTextsElementOperation getTexts = operation as GetTextsElementOperation;
			if( getTexts != null )
			{
				return OperateCore( getTexts, modifier );
			}
			SetTextsElementOperation setTexts = operation as SetTextsElementOperation;
			if( setTexts != null )
			{
				return OperateCore( setTexts, modifier );
			}
			EnumeratePrimitives2DElementOperation enumeratePrimitives = operation as EnumeratePrimitives2DElementOperation;
			if( enumeratePrimitives != null )
			{
				return OperateCore( enumeratePrimitives, modifier );
			}
			HitTestElementOperation hitTest = operation as HitTestElementOperation;
			if( hitTest != null )
			{
				return OperateCore( hitTest, modifier );
			}
			ChangeCoordinateSystem2DElementOperation changeCoordinateSystem = operation as ChangeCoordinateSystem2DElementOperation;
			if( changeCoordinateSystem != null )
			{
				return OperateCore( changeCoordinateSystem, modifier );
			}
			TranslateElementOperation translate = operation as TranslateElementOperation;
			if( translate != null )
			{
				return OperateCore( translate, modifier );
			}
			ScaleElementOperation scale = operation as ScaleElementOperation;
			if( scale != null )
			{
				return OperateCore( scale, modifier );
			}
			Transform2DElementOperation transform = operation as Transform2DElementOperation;
			if( transform != null )
			{
				return OperateCore( transform, modifier );
			}
			GetGeometriesElementOperation getGeometries = operation as GetGeometriesElementOperation;
			if( getGeometries != null )
			{
				return OperateCore( getGeometries, modifier );
			}
			SetGeometriesElementOperation setGeometries = operation as SetGeometriesElementOperation;
			if( setGeometries != null )
			{
				return OperateCore( setGeometries, modifier );
			}
			GetTrackersElementOperation getTrackers = operation as GetTrackersElementOperation;
			if( getTrackers != null )
			{
				return OperateCore( getTrackers, modifier );
			}
			TrackElementOperation track = operation as TrackElementOperation;
			if( track != null )
			{
				return OperateCore( track, modifier );
			}
			DisassembleElementOperation disassemble = operation as DisassembleElementOperation;
			if( disassemble != null )
			{
				return OperateCore( disassemble, modifier );
			}
			GetInformationElementOperation getInformation = operation as GetInformationElementOperation;
			if( getInformation != null )
			{
				return OperateCore( getInformation, modifier );
			}
			return base.OperateCore( operation, modifier );
		}

		/// <summary>
		/// Writes nothing for null sizes; otherwise one list element with one child per entry
		/// holding its index and its value, which LoadSizes reads back.
		/// </summary>
		private void SaveSizes( DocumentStorer storer, XmlElement parent, string name, double[] sizes )
		{
			const int key = 8;
			if( sizes == null )
			{
				return;
			}
			XmlDocument document = storer.Document;
			XmlElement listElement = document.CreateElement( name );
			parent.AppendChild( listElement );
			for( int index = 0; index < sizes.Length; index++ )
			{
				double size = sizes[ index ];
				XmlElement itemElement = document.CreateElement( GeneratedInternalTypeHelper.DecodeString( "", key ) );
				listElement.AppendChild( itemElement );
				itemElement.SetAttribute( GeneratedInternalTypeHelper.DecodeString( "", key ), index.ToString() );
				itemElement.SetAttribute( GeneratedInternalTypeHelper.DecodeString( "", key ), DoubleType.ToString( size ) );
			}
		}

		/// <summary>
		/// Writes the non-null cells row by row, each saving its own column and row index so that
		/// LoadCells can place it again; null cells are left out.
		/// </summary>
		private void SaveCells( DocumentStorer storer, XmlElement parent, string name, Table2DCell[,] cells )
		{
			const int key = 5;
			if( cells == null )
			{
				return;
			}
			XmlDocument document = storer.Document;
			XmlElement cellsElement = document.CreateElement( name );
			parent.AppendChild( cellsElement );
			for( int rowIndex = 0; rowIndex < cells.GetLength( 1 ); rowIndex++ )
			{
				for( int columnIndex = 0; columnIndex < cells.GetLength( 0 ); columnIndex++ )
				{
					Table2DCell cell = cells[ columnIndex, rowIndex ];
					if( cell != null )
					{
						cell.Save( storer, cellsElement, GeneratedInternalTypeHelper.DecodeString( "", key ), columnIndex, rowIndex );
					}
				}
			}
		}

		protected override void SaveCore( DocumentStorer storer, XmlElement element )
		{
			const int key = 1;
			// Attributes for zero or default values are omitted, and LoadCore resets those fields
			// to the same defaults; Origin and Angle are always written.
			base.SaveCore( storer, element );
			if( PenThickness != 0u )
			{
				element.SetAttribute( GeneratedInternalTypeHelper.DecodeString( "", key ), PenThickness.ToString() );
			}
			if( PenDashStyle != 0u )
			{
				element.SetAttribute( GeneratedInternalTypeHelper.DecodeString( "", key ), PenDashStyle.ToString() );
			}
			if( PenColor != 0u )
			{
				element.SetAttribute( GeneratedInternalTypeHelper.DecodeString( "", key ), PenColor.ToString() );
			}
			if( Padding != 0d )
			{
				element.SetAttribute( GeneratedInternalTypeHelper.DecodeString( "", key ), DoubleType.ToString( Padding ) );
			}
			if( Alignment != default( Alignment ) )
			{
				element.SetAttribute( GeneratedInternalTypeHelper.DecodeString( "", key ), Alignment.ToString() );
			}
			element.SetAttribute( GeneratedInternalTypeHelper.DecodeString( "", key ), Origin.ToString() );
			element.SetAttribute( GeneratedInternalTypeHelper.DecodeString( "", key ), AngleType.ToString( Angle ) );
			// Font, row heights, column widths and cells are written as child elements, which
			// LoadCore reads back regardless of their order.
			Font.Save( storer, element, GeneratedInternalTypeHelper.DecodeString( "", key ), false );
			SaveSizes( storer, element, GeneratedInternalTypeHelper.DecodeString( "", key ), RowHeights );
			SaveSizes( storer, element, GeneratedInternalTypeHelper.DecodeString( "", key ), ColumnWidths );
			SaveCells( storer, element, GeneratedInternalTypeHelper.DecodeString( "", key ), Cells );
		}

		/// <summary>
		/// Collects every item child with a non-negative index and puts it into an array whose
		/// length is the smaller of the highest index plus one and the item count. For indices 0, 1
		/// and 5 the length is 3 and index 5 is dropped; a repeated index keeps the last value, and
		/// gaps stay 0.
		/// </summary>
		private double[] LoadSizes( DocumentLoader loader, XmlElement element )
		{
			const int key = 19;
			List<SizeEntry> entries = null;
			int maxIndex = -1;
			object itemName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			object indexName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			object sizeName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );

			foreach( XmlNode node in element.ChildNodes )
			{
				if( node.NodeType != XmlNodeType.Element )
				{
					continue;
				}
				XmlElement child = (XmlElement)node;
				if( (object)child.Name != itemName )
				{
					continue;
				}

				// An item without an index attribute keeps Index 0, and an unparsable size keeps
				// 0.
				SizeEntry entry = default( SizeEntry );
				foreach( XmlAttribute attribute in child.Attributes )
				{
					object name = attribute.Name;
					string value = attribute.Value;
					if( name == indexName )
					{
						int index;
						if( int.TryParse( value, out index ) )
						{
							entry.Index = index;
						}
					}
					else if( name == sizeName )
					{
						double size = 0d;
						if( DoubleType.TryParse( value, ref size ) )
						{
							entry.Size = size;
						}
					}
				}

				if( entry.Index < 0 )
				{
					continue;
				}
				if( entries == null )
				{
					entries = new List<SizeEntry>();
				}
				if( entry.Index > maxIndex )
				{
					maxIndex = entry.Index;
				}
				entries.Add( entry );
			}

			if( entries == null )
			{
				return null;
			}
			double[] sizes = new double[ System.Math.Min( maxIndex, entries.Count - 1 ) + 1 ];
			foreach( SizeEntry entry in entries )
			{
				if( entry.Index >= sizes.Length )
				{
					continue;
				}
				sizes[ entry.Index ] = entry.Size;
			}
			return sizes;
		}

		/// <summary>
		/// Reads every cell element, keeps only those whose stored position lies inside the current
		/// column and row counts, and sizes the array to the highest kept indices plus one, so it
		/// may be smaller than the table. A repeated position keeps the last cell; no kept cell
		/// returns null.
		/// </summary>
		private Table2DCell[,] LoadCells( DocumentLoader loader, XmlElement element )
		{
			const int key = 9;
			List<CellRef> cellRefs = null;
			int maxIndexX = -1;
			int maxIndexY = -1;
			// RowHeights and ColumnWidths must be loaded before this runs, because the bounds
			// check uses their lengths and treats null as zero, which rejects every cell.
			int columnCount = ColumnWidths != null ? ColumnWidths.Length : 0;
			int rowCount = RowHeights != null ? RowHeights.Length : 0;
			object cellName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );

			foreach( XmlNode node in element.ChildNodes )
			{
				if( node.NodeType != XmlNodeType.Element )
				{
					continue;
				}
				XmlElement child = (XmlElement)node;
				if( (object)child.Name != cellName )
				{
					continue;
				}

				CellRef cellRef = default( CellRef );
				cellRef.Cell2 = new Table2DCell();
				cellRef.Cell2.Load( loader, child, out cellRef.IndexX2, out cellRef.IndexY2 );
				if( cellRef.IndexX2 < 0 || cellRef.IndexY2 < 0 )
				{
					continue;
				}
				if( cellRef.IndexX2 >= columnCount || cellRef.IndexY2 >= rowCount )
				{
					continue;
				}
				if( cellRefs == null )
				{
					cellRefs = new List<CellRef>();
				}
				if( cellRef.IndexX2 > maxIndexX )
				{
					maxIndexX = cellRef.IndexX2;
				}
				if( cellRef.IndexY2 > maxIndexY )
				{
					maxIndexY = cellRef.IndexY2;
				}
				cellRefs.Add( cellRef );
			}

			if( cellRefs == null )
			{
				return null;
			}
			Table2DCell[,] cells = new Table2DCell[ maxIndexX + 1, maxIndexY + 1 ];
			foreach( CellRef cellRef in cellRefs )
			{
				cells[ cellRef.IndexX2, cellRef.IndexY2 ] = cellRef.Cell2;
			}
			return cells;
		}

		protected override void LoadCore( DocumentLoader loader, XmlElement element )
		{
			const int key = 13;
			base.LoadCore( loader, element );
			// Every field is reset first so that omitted or unparsable attributes fall back to the
			// same defaults that SaveCore skips.
			PenThickness = PenDashStyle = PenColor = 0u;
			Font = default( Font );
			Padding = 0d;
			RowHeights = ColumnWidths = null;
			Cells = null;
			Alignment = default( Alignment );
			Origin = Vector2.Zero;
			Angle = 0d;

			object penColorName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			object penDashStyleName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			object penThicknessName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			object fontName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			object paddingName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			object rowHeightsName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			object columnWidthsName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			object cellsName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			object alignmentName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			object originName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			object angleName = loader.GetAtomizedName( GeneratedInternalTypeHelper.DecodeString( "", key ) );

			foreach( XmlAttribute attribute in element.Attributes )
			{
				object name = attribute.Name;
				string value = attribute.Value;
				uint uintValue;
				if( name == penThicknessName )
				{
					if( uint.TryParse( value, out uintValue ) )
					{
						PenThickness = uintValue;
					}
				}
				else if( name == penDashStyleName )
				{
					if( uint.TryParse( value, out uintValue ) )
					{
						PenDashStyle = uintValue;
					}
				}
				else if( name == penColorName )
				{
					if( uint.TryParse( value, out uintValue ) )
					{
						PenColor = uintValue;
					}
				}
				else if( name == paddingName )
				{
					double padding = 0d;
					if( DoubleType.TryParse( value, ref padding ) )
					{
						Padding = padding;
					}
				}
				else if( name == alignmentName )
				{
					Alignment alignment;
					if( Enum.TryParse<Alignment>( value, out alignment ) )
					{
						Alignment = alignment;
					}
				}
				else if( name == originName )
				{
					Vector2 origin;
					if( Vector2.TryParse( value, out origin ) )
					{
						Origin = origin;
					}
				}
				else if( name == angleName )
				{
					double angle;
					if( AngleType.TryParse( value, out angle ) )
					{
						Angle = angle;
					}
				}
			}

			// The cells element is only recorded during the loop and loaded afterwards, because
			// LoadCells checks positions against RowHeights and ColumnWidths, which may appear
			// later among the children.
			XmlElement cellsElement = null;
			foreach( XmlNode node in element.ChildNodes )
			{
				if( node.NodeType != XmlNodeType.Element )
				{
					continue;
				}
				XmlElement child = (XmlElement)node;
				object name = child.Name;
				if( name == fontName )
				{
					Font.Load( loader, child );
				}
				else if( name == rowHeightsName )
				{
					RowHeights = LoadSizes( loader, child );
				}
				else if( name == columnWidthsName )
				{
					ColumnWidths = LoadSizes( loader, child );
				}
				else if( name == cellsName )
				{
					cellsElement = child;
				}
			}
			if( cellsElement != null )
			{
				Cells = LoadCells( loader, cellsElement );
			}
		}

		/// <summary>
		/// Null sizes write no section; otherwise one paragraph per entry with its index and value.
		/// </summary>
		private void OutputSizes( DebuggeeDocumentator documentator, string title, double[] sizes )
		{
			const int key = 9;
			if( sizes == null )
			{
				return;
			}
			documentator.BeginSection( title );
			for( int index = 0; index < sizes.Length; index++ )
			{
				documentator.AddParagraph( GeneratedInternalTypeHelper.DecodeString( "", key ), new object[] { index, sizes[ index ] } );
			}
			documentator.EndSection();
		}

		/// <summary>
		/// Writes the non-null cells row by row inside one section, each with its column and row
		/// index.
		/// </summary>
		private void OutputCells( DebuggeeDocumentator documentator, string title, Table2DCell[,] cells )
		{
			if( cells == null )
			{
				return;
			}
			documentator.BeginSection( title );
			for( int rowIndex = 0; rowIndex < cells.GetLength( 1 ); rowIndex++ )
			{
				for( int columnIndex = 0; columnIndex < cells.GetLength( 0 ); columnIndex++ )
				{
					Table2DCell cell = cells[ columnIndex, rowIndex ];
					if( cell != null )
					{
						cell.OutputDebugDocument( documentator, columnIndex, rowIndex );
					}
				}
			}
			documentator.EndSection();
		}

		public override void OutputDebugDocument( DebuggeeDocumentator documentator )
		{
			const int key = 1;
			// Base details first, then the pen, padding, alignment, origin with the angle in
			// degrees, the font section, the sizes and the cells.
			base.OutputDebugDocument( documentator );
			documentator.AddParagraph( GeneratedInternalTypeHelper.DecodeString( "", key ), new object[] { PenThickness, PenDashStyle, PenColor } );
			documentator.AddParagraph( GeneratedInternalTypeHelper.DecodeString( "", key ), new object[] { Padding } );
			documentator.AddParagraph( GeneratedInternalTypeHelper.DecodeString( "", key ), new object[] { Alignment } );
			documentator.AddParagraph( GeneratedInternalTypeHelper.DecodeString( "", key ), new object[] { Origin, AngleType.ToDegree( Angle ) } );
			documentator.BeginSection( GeneratedInternalTypeHelper.DecodeString( "", key ) );
			Font.OutputDebugDocument( documentator );
			documentator.EndSection();
			OutputSizes( documentator, GeneratedInternalTypeHelper.DecodeString( "", key ), RowHeights );
			OutputSizes( documentator, GeneratedInternalTypeHelper.DecodeString( "", key ), ColumnWidths );
			OutputCells( documentator, GeneratedInternalTypeHelper.DecodeString( "", key ), Cells );
		}

		/// <summary>
		/// When the context asks for a render update, only the section-space bounds are reported
		/// and the caller skips drawing in this pass.
		/// </summary>
		private bool UpdateRenderIfNeeded( ElementDrawContextGdi2D context, OperationElementModifier modifier )
		{
			if( !context.NeedsUpdateRender() )
			{
				return false;
			}
			Rect2D bounds = GetRect( modifier ).Bounds;
			( (ElementDrawContext2D)context ).UpdateRender( bounds );
			return true;
		}

		/// <summary>
		/// GDI path: same inputs as the Direct3D path, but skipped entirely in a pass that only
		/// reports render bounds.
		/// </summary>
		private void Draw( ElementDrawContextGdi2D context, OperationElementModifier modifier )
		{
			if( UpdateRenderIfNeeded( context, modifier ) )
			{
				return;
			}
			var pen = context.CreatePen( States, PenThickness, PenDashStyle, PenColor );
			var textColor = ( (ElementDrawContext2D)context ).GetPenColor( States, null, null, Font.PenColor );
			var matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );
			var glyphs = GetResource();
			var fragment = new TableElementDrawFragmentGdi2D(
				glyphs, pen, textColor, Font, Padding, RowHeights, ColumnWidths, Cells, Alignment, matrix, Origin, Angle );
			context.AddFragment( fragment );
		}

		/// <summary>
		/// The completely flag is not used; the WPF resource is always dropped and rebuilt on the
		/// next WPF draw.
		/// </summary>
		private void ResetWpfResource( bool completely )
		{
			drawFragmentResourceWpf = null;
		}

		private bool UpdateRenderIfNeeded( ElementDrawContextWpf2D context, OperationElementModifier modifier )
		{
			if( !context.NeedsUpdateRender() )
			{
				return false;
			}
			Rect2D bounds = GetRect( modifier ).Bounds;
			( (ElementDrawContext2D)context ).UpdateRender( bounds );
			return true;
		}

		/// <summary>
		/// WPF path: uses a WPF resource created on first draw instead of the glyph cache, and
		/// skips drawing in a pass that only reports render bounds.
		/// </summary>
		private void Draw( ElementDrawContextWpf2D context, OperationElementModifier modifier )
		{
			if( UpdateRenderIfNeeded( context, modifier ) )
			{
				return;
			}
			var pen = context.CreatePen( States, PenThickness, PenDashStyle, PenColor );
			var textColor = ( (ElementDrawContext2D)context ).GetPenColor( States, null, null, Font.PenColor );
			var matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );
			if( drawFragmentResourceWpf == null )
			{
				drawFragmentResourceWpf = new Table2DElementDrawFragmentResourceWpf2D();
			}
			var fragment = new TableElementDrawFragmentWpf2D(
				drawFragmentResourceWpf, pen, textColor, Font, Padding, RowHeights, ColumnWidths, Cells, Alignment, matrix, Origin, Angle );
			context.AddFragment( fragment );
		}

		/// <summary>
		/// Direct2D path: identical to the Direct3D path apart from the fragment type.
		/// </summary>
		private void Draw( ElementDrawContextDirect2D1 context, OperationElementModifier modifier )
		{
			var pen = context.CreatePen( States, PenThickness, PenDashStyle, PenColor );
			var textColor = ( (ElementDrawContext2D)context ).GetPenColor( States, null, null, Font.PenColor );
			var matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );
			var glyphs = GetResource();
			var fragment = new TableElementDrawFragmentDirect2D1(
				glyphs, pen, textColor, Font, Padding, RowHeights, ColumnWidths, Cells, Alignment, matrix, Origin, Angle );
			context.AddFragment( fragment );
		}
	}
}
