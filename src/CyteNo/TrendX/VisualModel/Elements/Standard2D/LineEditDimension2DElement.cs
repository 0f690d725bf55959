/*
 * Lays out and draws a linear dimension as two extension lines, a dimension line with end
 * terminals, and a value label. Every distance starts as a print-size constant multiplied by
 * view.MediaToSectionScaling, so the figure keeps its printed size at any scale.
 * CreateTextComponent places the label, centred on the dimension line, or just past the end point
 * when it does not fit between the ends. GetExtensionLines, GetTerminalLayout and GetBounds derive
 * the rest of the geometry, and GetBounds also feeds the bounds query. The four Draw overrides
 * emit the same fragment sequence for their back ends, and the GDI and WPF ones first handle an
 * update-render pass.
 */
using System;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using Color = System.Windows.Media.Color;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 2次元の標準直線長寸法線要素を実装するクラスです。
	/// </summary>
	public class LineEditDimension2DElement : EditDimension2DElement
	{
		/// <summary>
		/// 2次元の標準直線長寸法線要素のクラスを初期化します。
		/// </summary>
		public LineEditDimension2DElement()
			: this(LineEditDimension2DElementFactory.Instance) {}

		#region LineEditDimension2DElement(factory)
		/// <summary>
		/// 2次元の標準直線長寸法線要素のクラスを初期化します。
		/// </summary>
		/// <param name="factory">要素ファクトリ。</param>
		protected LineEditDimension2DElement(ElementFactory factory)
			: base(factory) {}
		#endregion

		#region Dimension
		#region Dimension
		/// <summary>
		/// 寸法線要素を取得します。
		/// </summary>
		private LineEditDimension Dimension
		{get{return (LineEditDimension)base.Dimension;}}
		#endregion

		#region DimensionUnitVector
		/// <summary>
		/// 寸法値が伸びている方向を向いた単位ベクトルを取得します。
		/// </summary>
		private Vector2 DimensionUnitVector
		{get{Vector2 direction=this.Dimension.Direction;direction.Normalize();return direction;}}
		#endregion

		#region OffsetUnitVector
		/// <summary>
		/// 寸法線のオフセット方向を向いた単位ベクトルを取得します。
		/// </summary>
		private Vector2 OffsetUnitVector
		{get{Vector2 direction=this.Dimension.OffsetDirection;direction.Normalize();return direction;}}
		#endregion
		#endregion

		#region GetExtensionLines
		/// <summary>
		/// 始点側と終点側の寸法補助線を取得します。
		/// </summary>
		/// <param name="view">描画コンテキストビュー。</param>
		/// <param name="startLine">始点側の寸法補助線を受け取る変数。</param>
		/// <param name="endLine">終点側の寸法補助線を受け取る変数。</param>
		private void GetExtensionLines(View2D view,out Line2D startLine,out Line2D endLine)
		{
			// Both extension lines run along the offset direction from the measured line's two end
			// points, skipping a small gap next to the measured line.
			LineEditDimension dimension=this.Dimension;
			double scaling=view.MediaToSectionScaling;
			// At a scaling of 1, offset is 2.5 and length is 15, so each extension line covers the
			// span from 2.5 to 15 along the offset direction.
			double offset=LineEditDimension2DElement.ExtensionLineOffsetScaling*scaling;
			double length=LineEditDimension2DElement.ExtensionLineLengthScaling*scaling;
			Vector2 offsetUnit=this.OffsetUnitVector;
			startLine.Origin=dimension.Line.Origin+offsetUnit*offset;
			// The vector is length minus offset (12.5 at scaling 1), so the line ends at the full
			// extension length measured from the measured line.
			startLine.Vector=offsetUnit*(length-offset);
			// Copying the whole struct assigns both fields of the out parameter before its origin
			// is changed.
			endLine=startLine;
			// Shifting by the measured line's vector moves the copy from the start point to the
			// end point, with the same direction and length.
			endLine.Origin=endLine.Origin+dimension.Line.Vector;
		}
		#endregion

		#region GetTerminalLayout
		/// <summary>
		/// 寸法線と終端記号の表示情報を取得します。
		/// </summary>
		/// <param name="view">描画コンテキストビュー。</param>
		/// <param name="terminalSize">終端記号の大きさを受け取る変数。</param>
		/// <param name="startTerminal">始点側の終端記号の種類を受け取る変数。</param>
		/// <param name="startAngle">始点側の終端記号の角度を受け取る変数。</param>
		/// <param name="drawsStartLine">始点側の寸法線を描画するか否かを受け取る変数。</param>
		/// <param name="startLine">始点側の寸法線を受け取る変数。</param>
		/// <param name="endTerminal">終点側の終端記号の種類を受け取る変数。</param>
		/// <param name="endAngle">終点側の終端記号の角度を受け取る変数。</param>
		/// <param name="drawsEndLine">終点側の寸法線を描画するか否かを受け取る変数。</param>
		/// <param name="endLine">終点側の寸法線を受け取る変数。</param>
		private void GetTerminalLayout(View2D view,out Double terminalSize,out TerminalType startTerminal,out Double startAngle,out Boolean drawsStartLine,out Line2D startLine,out TerminalType endTerminal,out Double endAngle,out Boolean drawsEndLine,out Line2D endLine)
		{
			// The label's measured width decides whether the dimension line is split around the
			// label or drawn as one piece.
			Text2DElementComponent text=this.GetText(view);

			//拡大率を取得します。
			double scaling=view.MediaToSectionScaling;
			// The dimension line sits textOffset (12.75 at scaling 1) along the offset direction,
			// inside the 2.5 to 15 span of the extension lines, so its ends meet them.
			double textOffset=LineEditDimension2DElement.TextOffsetScaling*scaling;
			double terminalGap=LineEditDimension2DElement.TerminalGapScaling*scaling;
			double terminalLength=LineEditDimension2DElement.TerminalLengthScaling*scaling;
			Vector2 textSize=text.GetTextSize(null);
			Vector2 dimensionUnit=this.DimensionUnitVector;
			Vector2 offsetUnit=this.OffsetUnitVector;
			double length=this.Dimension.Length;
			double angle=this.Dimension.Direction.Angle;
			// The terminal size is one third of the terminal length, for example 5 / 3 ≈ 1.67 at
			// scaling 1.
			terminalSize=terminalLength*2.5/7.5;

			//終端記号を決定します。
			this.GetConnectionTerminals(out startTerminal,out endTerminal);

			Line2D line=this.Dimension.Line;
			// Each half of the dimension line is anchored at one end of the measured line, moved
			// out to the dimension-line offset. Terminals are drawn at these origins.
			startLine.Origin=line.Start+offsetUnit*textOffset;
			line=this.Dimension.Line;
			endLine.Origin=line.End+offsetUnit*textOffset;
			// The label fits when the length leaves a terminalGap on both sides of it.
			// CreateTextComponent uses the same test to decide whether the label moves past the
			// end point.
			if(length>=textSize.X+terminalGap*2d)
			{
				drawsStartLine=true;
				drawsEndLine=true;
				// Each half runs from its end toward the centre and stops one gap short of the
				// label. For length 100, label width 20 and gap 1.25, each half is 38.75 long.
				startLine.Vector=dimensionUnit*((length-textSize.X)/2d-terminalGap);
				endLine.Vector=-dimensionUnit*((length-textSize.X)/2d-terminalGap);
				// This second test also asks for a terminal length on each side. For width 20 at
				// scaling 1, that means length ≥ 20 + (1.25 + 5) × 2 = 32.5.
				if(length>=textSize.X+(terminalGap+terminalLength)*2d)
				{
					// When there is room for the terminals, the start terminal uses the line angle
					// plus π and the end terminal uses the line angle.
					startAngle=angle+AngleType.Pi;
					endAngle=angle;
				}
				else
				{
					// When the label fits but the terminals do not, the two angles are swapped, so
					// both terminals face the opposite way.
					startAngle=angle;
					endAngle=angle+AngleType.Pi;
				}
			}
			else
			{
				// When the label does not fit, a single segment joins the two origins. The end
				// half becomes zero-length and is not drawn, while its origin still places the end
				// terminal.
				drawsStartLine=true;
				drawsEndLine=false;
				startLine.Vector=endLine.Origin-startLine.Origin;
				endLine.Vector=Vector2.Zero;
				startAngle=angle;
				endAngle=angle+AngleType.Pi;
			}
		}
		#endregion

		#region GetBounds
		/// <summary>
		/// 寸法値と寸法補助線を含む境界矩形を取得します。
		/// </summary>
		/// <param name="view">描画コンテキストビュー。</param>
		/// <param name="startLine">始点側の寸法補助線。</param>
		/// <param name="endLine">終点側の寸法補助線。</param>
		/// <returns>境界矩形。</returns>
		private Rect2D GetBounds(View2D view,Line2D startLine,Line2D endLine)
		{
			Text2DElementComponent text=this.GetText(view);
			// The dimension line is not added here. Its end points lie on the extension lines, so
			// the axis-aligned union of the extension lines already spans it.
			Rect2D bounds=text.AlignmentRect.Bounds;
			bounds.Unite(startLine.Bounds);
			bounds.Unite(endLine.Bounds);
			return bounds;
		}
		#endregion

		#region OperateCore
		/// <summary>
		/// オブジェクトの境界矩形を取得します。
		/// </summary>
		/// <param name="operation">境界矩形を取得する操作。</param>
		/// <param name="modifier">操作の修飾情報。</param>
		/// <returns>境界矩形を設定した場合はtrue、設定しなかった場合はfalse。</returns>
		protected override Boolean OperateCore
		(GetBoundsElementOperation operation,OperationElementModifier modifier)
		{
			// Only 2D views can be laid out. For any other view the method reports that no bounds
			// were set.
			View2D view=(Object)operation.View as View2D;
			if(view==null)
			return false;
			Line2D startLine;
			Line2D endLine;
			this.GetExtensionLines(view,out startLine,out endLine);
			Rect2D bounds=this.GetBounds(view,startLine,endLine);
			// The same rectangle serves both for drawing and as the selection-candidate area.
			operation.SetBounds(bounds,ElementBoundsPurpose.Drawing|ElementBoundsPurpose.SelectCandidate,true,false);
			return true;
		}
		#endregion

		#region CreateTextComponent
		/// <summary>
		/// 寸法値の描画コンポーネントを作成します。
		/// </summary>
		/// <param name="view">描画コンテキストビュー。</param>
		/// <returns>寸法値の描画コンポーネント。</returns>
		protected override Text2DElementComponent CreateTextComponent(View2D view)
		{
			Model model=view.Model;
			LineEditDimension dimension=this.Dimension;

			//拡大率を取得します。
			double scaling=view.MediaToSectionScaling;
			// At scaling 1 the font height is 4.5, and the label is centred 12.75 out along the
			// offset direction.
			double fontSize=LineEditDimension2DElement.FontSizeScaling*scaling;
			double textOffset=LineEditDimension2DElement.TextOffsetScaling*scaling;
			double terminalGap=LineEditDimension2DElement.TerminalGapScaling*scaling;
			double terminalLength=LineEditDimension2DElement.TerminalLengthScaling*scaling;

			//寸法値の伸びている方向とオフセット方向の単位ベクトルを取得します。
			Vector2 dimensionUnit=this.DimensionUnitVector;
			Vector2 offsetUnit=this.OffsetUnitVector;
			double length=this.Dimension.Length;

			//寸法文字列のフォントを構築し、寸法文字列を決定します。
			Text2DElementComponent text=new Text2DElementComponent();
			text.Font.Size=fontSize;
			text.Text=dimension.GetValueText(model);
			// The label is kept upright and rotated to the dimension direction, so it reads the
			// same way whichever way the dimension runs.
			text.DrawsForciblyUpward=true;
			text.Alignment=TextAlignment.Center;
			Line2D line=dimension.Line;
			// The rectangle starts with zero size at the centre of the dimension line, and
			// GetTextRect then grows it to fit the label around that point.
			RotatedRect2D textRect=new RotatedRect2D(line.Center+offsetUnit*textOffset,Vector2.Zero,dimension.Direction.Angle);
			textRect=text.GetTextRect(null,textRect);

			//寸法線の間に寸法値が収まらない場合は終点の外側に配置します。
			if(length<textRect.Size.X+terminalGap*2d)
			{
				// A label wider than length minus two gaps is re-anchored past the end point, one
				// terminal length beyond it at the same offset, so it clears the end terminal.
				line=dimension.Line;
				textRect
					=
						new RotatedRect2D
							(line.End+dimensionUnit*terminalLength+offsetUnit*textOffset,
							 Vector2.Zero,
							 dimension.Direction.Angle);
				// Bottom-left alignment makes the label extend away from the dimension from that
				// anchor, not centre on it.
				textRect=text.GetTextRect(null,textRect,TextAlignment.BottomLeft);
				text.AlignmentRect
				=
				EditDimension2DElement.GetTextAlignmentRect(view,textRect,TextAlignment.BottomLeft);
			}
			else
			text.AlignmentRect
			=
			EditDimension2DElement.GetTextAlignmentRect(view,textRect,text.Alignment);

			//寸法値のコンポーネントを返します。
			return text;
		}
		#endregion

		#region HitTest
		/// <summary>
		/// 指定した座標が図形に含まれているか否かを調べます。
		/// </summary>
		/// <param name="view">含まれているか否かを調べる描画コンテキスト。</param>
		/// <param name="point">含まれているか否かを調べる文書座標系座標。</param>
		/// <returns>ヒットテストの結果。</returns>
		public override EditDimensionHitTestResult HitTest(View2D view,Vector2 point)
		{
			Text2DElementComponent text=this.GetText(view);
			// A point outside the label's alignment rectangle misses the whole element. Only
			// points inside that rectangle are tested against the arrows.
			if(!text.AlignmentRect.Contains(point))
			return EditDimensionHitTestResult.None;
			RotatedRect2D startArrow;
			RotatedRect2D endArrow;
			this.GetArrowRects(view,out startArrow,out endArrow);
			// The start arrow is checked first, so a point inside both arrow rectangles reports
			// ArrowStart. A point inside the label but inside neither arrow reports Text.
			if(startArrow.Contains(point))
			return EditDimensionHitTestResult.ArrowStart;
			if(endArrow.Contains(point))
			return EditDimensionHitTestResult.ArrowEnd;
			return EditDimensionHitTestResult.Text;
		}
		#endregion

		#region Direct3D112D
		#region Draw
		/// <summary>
		/// 図形を描画します。
		/// </summary>
		/// <param name="context">描画コンテキスト。</param>
		/// <param name="modifier">操作の修飾情報。</param>
		protected override void Draw
		(ElementDrawContextDirect3D112D context,OperationElementModifier modifier)
		{
			View2D view=context.View;
			Color color;
			ElementBrushFragmentDirect3D112D brush;
			ElementBrushFragmentDirect3D112D otherBrush;
			ElementPenFragmentDirect3D112D pen;
			// If the draw tools cannot be obtained, nothing is drawn.
			if(!this.GetDrawTools(context,out color,out brush,out otherBrush,out pen))
			return;
			Line2D startExtension;
			Line2D endExtension;
			this.GetExtensionLines(view,out startExtension,out endExtension);
			Double terminalSize;
			TerminalType startTerminal;
			Double startAngle;
			Boolean drawsStartLine;
			Line2D startLine;
			TerminalType endTerminal;
			Double endAngle;
			Boolean drawsEndLine;
			Line2D endLine;
			this.GetTerminalLayout(view,out terminalSize,out startTerminal,out startAngle,out drawsStartLine,out startLine,out endTerminal,out endAngle,out drawsEndLine,out endLine);
			Text2DElementComponent text=this.GetText(view);
			RotatedRect2D textRect=text.AlignmentRect;
			// Fragments are added in drawing order: the brush-filled label rectangle, the two
			// extension lines, the dimension line with terminals, and the label text last so it
			// sits on top.
			RotatedRectElementDrawFragmentDirect3D112D rectFragment
			=
			new RotatedRectElementDrawFragmentDirect3D112D(brush,null,null,textRect);
			context.AddFragment(rectFragment);
			LineElementDrawFragmentDirect3D112D lineFragment
			=
			new LineElementDrawFragmentDirect3D112D(pen,null,startExtension);
			context.AddFragment(lineFragment);
			lineFragment=new LineElementDrawFragmentDirect3D112D(pen,null,endExtension);
			context.AddFragment(lineFragment);
			// A null clip tells the terminal fragment to leave that half of the dimension line
			// out, while the terminal itself is still placed at the half's origin.
			Line2D? startClip=null;
			Line2D? endClip=null;
			if(drawsStartLine)
			startClip=startLine;
			if(drawsEndLine)
			endClip=endLine;
			TerminalLineElementDrawFragmentDirect3D112D terminalFragment
			=
			new TerminalLineElementDrawFragmentDirect3D112D(pen,startClip,endClip,startTerminal,startLine.Origin,terminalSize,startAngle,endTerminal,endLine.Origin,terminalSize,endAngle);
			context.AddFragment(terminalFragment);
			text.Draw(context,null,this.States,color,false);
		}
		#endregion
		#endregion

		#region Gdi2D
		#region Draw
		/// <summary>
		/// 図形を描画します。
		/// </summary>
		/// <param name="context">描画コンテキスト。</param>
		/// <param name="modifier">操作の修飾情報。</param>
		protected override void Draw
		(ElementDrawContextGdi2D context,OperationElementModifier modifier)
		{
			View2D view=context.View;
			Line2D startExtension;
			Line2D endExtension;
			this.GetExtensionLines(view,out startExtension,out endExtension);
			// In an update-render pass the method only reports the area to refresh and returns
			// without adding any fragments. This is why the extension lines are computed before
			// the draw tools.
			if(context.NeedsUpdateRender())
			{
				Rect2D updateRect=this.GetBounds(view,startExtension,endExtension);
				// When the modifier supplies an element-to-section transform, the refresh area is
				// the rough axis-aligned bounds of the transformed rectangle.
				Nullable<Matrix2D> matrix=OperationElementModifier.GetElementToSectionMatrix2D(modifier);
				if(matrix.HasValue)
				updateRect=updateRect.GetTransformedRoughBounds(matrix.Value);
				context.UpdateRender(updateRect);
				return;
			}
			Color color;
			ElementBrushFragmentGdi2D brush;
			ElementBrushFragmentGdi2D otherBrush;
			ElementPenFragmentGdi2D pen;
			if(!this.GetDrawTools(context,out color,out brush,out otherBrush,out pen))
			return;
			Double terminalSize;
			TerminalType startTerminal;
			Double startAngle;
			Boolean drawsStartLine;
			Line2D startLine;
			TerminalType endTerminal;
			Double endAngle;
			Boolean drawsEndLine;
			Line2D endLine;
			this.GetTerminalLayout(view,out terminalSize,out startTerminal,out startAngle,out drawsStartLine,out startLine,out endTerminal,out endAngle,out drawsEndLine,out endLine);
			Text2DElementComponent text=this.GetText(view);
			RotatedRect2D textRect=text.AlignmentRect;
			RotatedRectElementDrawFragmentGdi2D rectFragment
			=
			new RotatedRectElementDrawFragmentGdi2D(brush,null,null,textRect);
			// The fragment sequence matches the Direct3D11 2D path, so all back ends produce the
			// same picture.
			context.AddFragment(rectFragment);
			LineElementDrawFragmentGdi2D lineFragment
			=
			new LineElementDrawFragmentGdi2D(pen,null,startExtension);
			context.AddFragment(lineFragment);
			lineFragment=new LineElementDrawFragmentGdi2D(pen,null,endExtension);
			context.AddFragment(lineFragment);
			Line2D? startClip=null;
			Line2D? endClip=null;
			if(drawsStartLine)
			startClip=startLine;
			if(drawsEndLine)
			endClip=endLine;
			TerminalLineElementDrawFragmentGdi2D terminalFragment
			=
			new TerminalLineElementDrawFragmentGdi2D(pen,startClip,endClip,startTerminal,startLine.Origin,terminalSize,startAngle,endTerminal,endLine.Origin,terminalSize,endAngle);
			context.AddFragment(terminalFragment);
			text.Draw(context,null,this.States,color,false);
		}
		#endregion
		#endregion

		#region Wpf2D
		#region Draw
		/// <summary>
		/// 図形を描画します。
		/// </summary>
		/// <param name="context">描画コンテキスト。</param>
		/// <param name="modifier">操作の修飾情報。</param>
		protected override void Draw
		(ElementDrawContextWpf2D context,OperationElementModifier modifier)
		{
			View2D view=context.View;
			Line2D startExtension;
			Line2D endExtension;
			this.GetExtensionLines(view,out startExtension,out endExtension);
			// As in the GDI path, an update-render pass only reports the transformed bounds of the
			// label and extension lines.
			if(context.NeedsUpdateRender())
			{
				Rect2D updateRect=this.GetBounds(view,startExtension,endExtension);
				Nullable<Matrix2D> matrix=OperationElementModifier.GetElementToSectionMatrix2D(modifier);
				if(matrix.HasValue)
				updateRect=updateRect.GetTransformedRoughBounds(matrix.Value);
				context.UpdateRender(updateRect);
				return;
			}
			Color color;
			ElementBrushFragmentWpf2D brush;
			ElementBrushFragmentWpf2D otherBrush;
			ElementPenFragmentWpf2D pen;
			if(!this.GetDrawTools(context,out color,out brush,out otherBrush,out pen))
			return;
			Double terminalSize;
			TerminalType startTerminal;
			Double startAngle;
			Boolean drawsStartLine;
			Line2D startLine;
			TerminalType endTerminal;
			Double endAngle;
			Boolean drawsEndLine;
			Line2D endLine;
			this.GetTerminalLayout(view,out terminalSize,out startTerminal,out startAngle,out drawsStartLine,out startLine,out endTerminal,out endAngle,out drawsEndLine,out endLine);
			Text2DElementComponent text=this.GetText(view);
			RotatedRect2D textRect=text.AlignmentRect;
			RotatedRectElementDrawFragmentWpf2D rectFragment
			=
			new RotatedRectElementDrawFragmentWpf2D(brush,null,null,textRect);
			context.AddFragment(rectFragment);
			LineElementDrawFragmentWpf2D lineFragment
			=
			new LineElementDrawFragmentWpf2D(pen,null,startExtension);
			context.AddFragment(lineFragment);
			lineFragment=new LineElementDrawFragmentWpf2D(pen,null,endExtension);
			context.AddFragment(lineFragment);
			Line2D? startClip=null;
			Line2D? endClip=null;
			if(drawsStartLine)
			startClip=startLine;
			if(drawsEndLine)
			endClip=endLine;
			TerminalLineElementDrawFragmentWpf2D terminalFragment
			=
			new TerminalLineElementDrawFragmentWpf2D(pen,startClip,endClip,startTerminal,startLine.Origin,terminalSize,startAngle,endTerminal,endLine.Origin,terminalSize,endAngle);
			context.AddFragment(terminalFragment);
			// This back end's text draw call takes no element states argument, unlike the other
			// three.
			text.Draw(context,null,color,false);
		}
		#endregion
		#endregion

		#region Direct2D1
		#region Draw
		/// <summary>
		/// 図形を描画します。
		/// </summary>
		/// <param name="context">描画コンテキスト。</param>
		/// <param name="modifier">操作の修飾情報。</param>
		protected override void Draw
		(ElementDrawContextDirect2D1 context,OperationElementModifier modifier)
		{
			View2D view=context.View;
			Color color;
			ElementBrushFragmentDirect2D1 brush;
			ElementBrushFragmentDirect2D1 otherBrush;
			ElementPenFragmentDirect2D1 pen;
			// Apart from its fragment types, this path is identical to the Direct3D11 2D one: draw
			// tools first, with no update-render pass.
			if(!this.GetDrawTools(context,out color,out brush,out otherBrush,out pen))
			return;
			Line2D startExtension;
			Line2D endExtension;
			this.GetExtensionLines(view,out startExtension,out endExtension);
			Double terminalSize;
			TerminalType startTerminal;
			Double startAngle;
			Boolean drawsStartLine;
			Line2D startLine;
			TerminalType endTerminal;
			Double endAngle;
			Boolean drawsEndLine;
			Line2D endLine;
			this.GetTerminalLayout(view,out terminalSize,out startTerminal,out startAngle,out drawsStartLine,out startLine,out endTerminal,out endAngle,out drawsEndLine,out endLine);
			Text2DElementComponent text=this.GetText(view);
			RotatedRect2D textRect=text.AlignmentRect;
			RotatedRectElementDrawFragmentDirect2D1 rectFragment
			=
			new RotatedRectElementDrawFragmentDirect2D1(brush,null,null,textRect);
			context.AddFragment(rectFragment);
			LineElementDrawFragmentDirect2D1 lineFragment
			=
			new LineElementDrawFragmentDirect2D1(pen,null,startExtension);
			context.AddFragment(lineFragment);
			lineFragment=new LineElementDrawFragmentDirect2D1(pen,null,endExtension);
			context.AddFragment(lineFragment);
			Line2D? startClip=null;
			Line2D? endClip=null;
			if(drawsStartLine)
			startClip=startLine;
			if(drawsEndLine)
			endClip=endLine;
			// The start and end clips and the terminal angles come from the same GetTerminalLayout
			// call as in the other back ends.
			TerminalLineElementDrawFragmentDirect2D1 terminalFragment
			=
			new TerminalLineElementDrawFragmentDirect2D1(pen,startClip,endClip,startTerminal,startLine.Origin,terminalSize,startAngle,endTerminal,endLine.Origin,terminalSize,endAngle);
			context.AddFragment(terminalFragment);
			text.Draw(context,null,this.States,color,false);
		}
		#endregion
		#endregion

		#region Property
		#region ExtensionLineOffsetScaling
		/// <summary>
		/// 寸法線から寸法補助線の始まりまでの印刷上の距離です。
		/// </summary>
		private const double ExtensionLineOffsetScaling=2.5;
		#endregion

		#region ExtensionLineLengthScaling
		/// <summary>
		/// 寸法線から寸法補助線の終わりまでの印刷上の距離です。
		/// </summary>
		private const double ExtensionLineLengthScaling=15d;
		#endregion

		#region TerminalGapScaling
		/// <summary>
		/// 寸法値と寸法線の間の印刷上の間隔です。
		/// </summary>
		private const double TerminalGapScaling=1.25;
		#endregion

		#region TerminalLengthScaling
		/// <summary>
		/// 終端記号の印刷上の長さです。
		/// </summary>
		private const double TerminalLengthScaling=5d;
		#endregion

		#region FontSizeScaling
		/// <summary>
		/// 寸法値のフォントの印刷上の高さです。
		/// </summary>
		private const double FontSizeScaling=4.5;
		#endregion

		#region TextOffsetScaling
		/// <summary>
		/// 寸法線の基準線から寸法値および寸法線までの印刷上の距離です。
		/// </summary>
		private const double TextOffsetScaling=12.75;
		#endregion
		#endregion
	}
}
