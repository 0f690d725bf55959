/*
 * Draws and hit-tests a dimension laid along an elliptical arc, with separate Draw overloads for
 * the Direct3D11, GDI, WPF and Direct2D device contexts. Each Draw overload combines the same
 * helpers. SetGuideLines builds two short radial lines at the arc ends. SetConstraints trims a
 * copy of the arc, pushed outward by GetElevatedArc, so that it stops short of the value text or
 * runs past it. CreateTextComponent places that text over the middle of the arc, or beyond its end
 * when it does not fit. GetRect joins the same pieces into the bounds used for render updates and
 * for bounds queries.
 */
using System;
using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 円弧寸法を表す図形要素です。
	/// </summary>
	public class ArcEditDimension2DElement : EditDimension2DElement
	{
		//* Constant

		/// <summary>
		/// 矢印の線からの跳ね上がりを取得します。
		/// </summary>
		private const double
			ArrowUpOffset = 2.5;

		/// <summary>
		/// 矢印の分だけ延長する量を取得します。
		/// </summary>
		private const double
			ArrowDownOffset = 15.0;

		/// <summary>
		/// 矢印の幅を取得します。
		/// </summary>
		private const double
			ArrowWidth = 1.25;

		/// <summary>
		/// 文字のオフセットを取得します。
		/// </summary>
		private const double
			TextOffset = 5.0;

		/// <summary>
		/// 矢印の先端と文字とのオフセットを取得します。
		/// </summary>
		private const double
			TextDistance = 4.5;

		/// <summary>
		/// 円弧との端点のオフセットを取得します。
		/// </summary>
		private const double
			ArcOffset = 12.75;


		//* Constructor

		protected ArcEditDimension2DElement(ElementFactory factory)
			: base(factory)
		{
		}

		/// <summary>
		/// Uses the shared ArcEditDimension2DElementFactory.Instance as the factory.
		/// </summary>
		public ArcEditDimension2DElement()
			: this(ArcEditDimension2DElementFactory.Instance)
		{
		}


		//* Property

		private new ArcEditDimension Dimension
		{
			// The cast goes through object, so a base dimension of any other type throws
			// InvalidCastException here; every helper below reads its arc through this property.
			get { return (ArcEditDimension)(object)base.Dimension; }
		}


		//* Element Draw

		/// <summary>
		/// この要素の図形を描画します。
		/// </summary>
		/// 
		/// <param name="context">
		/// 描画内容の追加先となるコンテキストです。
		/// </param>
		/// <param name="modifier">
		/// 図形に反映する状態変更内容を含んだ変更リストです。
		/// </param>
		protected override void Draw(
			ElementDrawContextDirect3D112D context,
			OperationElementModifier modifier)
		{
			// This overload has no render-update pass, unlike the GDI and WPF overloads; fragments
			// are added in this order: the text backing rect, the two guide lines, the terminal
			// arc, then the text itself.
			var drawColor = default(Color);
			var penFragment = default(
				ElementPenFragmentDirect3D112D);
			var lineStroke = default(double);
			var start = default(TerminalType);
			var end = default(TerminalType);
			var startTrim = default(double);
			var startConnection = default(bool);
			var startArc = default(
				EllipticalArc2D);
			var endTrim = default(double);
			var endConnection = default(bool);
			var endArc = default(
				EllipticalArc2D);
			ElementBrushFragmentDirect3D112D
				brushFragment,
				subBrushFragment;

			var View = context.View;

			// When no drawing tools are available, nothing is added to the context.
			if (!GetDrawTools(
				context,
				out drawColor, out brushFragment, out subBrushFragment, out penFragment))
				return ;

			Line2D
				startLine,
				endLine;

			SetGuideLines(
				View, out startLine, out endLine);

			SetConstraints(
				View,
				out lineStroke, out start, out startTrim, out startConnection,
				out startArc, out end, out endTrim, out endConnection, out endArc);

			Text2DElementComponent
				text = GetText(View);
			RotatedRect2D
				textRect = text.AlignmentRect;
			// Fills the text's alignment rect with the main brush; no pen is given, so the rect
			// has no outline.
			ElementDrawFragmentDirect3D112D allianmentRectfragment = new RotatedRectElementDrawFragmentDirect3D112D(brushFragment,
				null, null, textRect);
			context.AddFragment(allianmentRectfragment);

			// Draw the lines.
			Line2D
				startGuideLine = startLine,
				endGuideLine = endLine;
			ElementDrawFragmentDirect3D112D tmp = new LineElementDrawFragmentDirect3D112D(penFragment, null, startGuideLine);
			context.AddFragment(tmp);
			tmp = new LineElementDrawFragmentDirect3D112D(penFragment, null, endGuideLine);
			context.AddFragment(tmp);

			// Resolve the arcs of the connected terminals.
			Ellipse2D ellipse = default(Ellipse2D);
			AngleRange? startAngleRange = null;
			AngleRange? endAngleRange = null;
			// SetConstraints always sets startConnection, so startAngleRange is always filled;
			// endAngleRange stays null when the text sits outside the arc. When both ends are
			// connected, the end arc's ellipse replaces the start's. Both are copies of the same
			// elevated arc and differ only in their Trim.
			if (startConnection)
			{
				ellipse = startArc.GetEllipse();
				startAngleRange = startArc.Trim;
			}
			if (endConnection)
			{
				ellipse = endArc.GetEllipse();
				endAngleRange = endArc.Trim;
			}

			// Both terminals get the same lineStroke; the end terminal still receives endArc.Start
			// even when it is not connected.
			tmp = new TerminalArcElementDrawFragmentDirect3D112D(
				penFragment, ellipse, startAngleRange, endAngleRange,
				start, startArc.Start, lineStroke, startTrim,
				end, endArc.Start, lineStroke, endTrim);
			context.AddFragment(tmp);

			// Draw the text.
			text.Draw(context, null, States, drawColor, false);
		}

		/// <summary>
		/// この要素の図形を描画します。
		/// </summary>
		/// 
		/// <param name="context">
		/// 描画内容の追加先となるコンテキストです。
		/// </param>
		/// <param name="modifier">
		/// 図形に反映する状態変更内容を含んだ変更リストです。
		/// </param>
		protected override void Draw(
			ElementDrawContextGdi2D context,
			OperationElementModifier modifier)
		{
			var elementRect = default(Rect2D);
			var elementRectToSectionMatrix = default(Matrix2D?);
			var drawColor = default(Color);
			var penFragment = default(
				ElementPenFragmentGdi2D);
			var lineStroke = default(double);
			var start = default(TerminalType);
			var end = default(TerminalType);
			var startTrim = default(double);
			var startConnection = default(bool);
			var startArc = default(
				EllipticalArc2D);
			var endTrim = default(double);
			var endConnection = default(bool);
			var endArc = default(
				EllipticalArc2D);
			ElementBrushFragmentGdi2D
				brushFragment,
				subBrushFragment;

			var View = context.View;

			Line2D startLine;
			Line2D endLine;
			SetGuideLines(View, out startLine, out endLine);

			// In a render-update pass, this overload only reports the element bounds, moved into
			// section space when the modifier yields a matrix, and returns without adding any
			// fragment.
			if (context.NeedsUpdateRender())
			{
				elementRect = GetRect(View, startLine, endLine);
				elementRectToSectionMatrix =
					OperationElementModifier.GetElementToSectionMatrix2D(modifier);
				// GetTransformedRoughBounds yields an axis-aligned box around the transformed
				// rect; without a matrix, the rect is reported unchanged.
				if (elementRectToSectionMatrix.HasValue)
					elementRect = elementRect.GetTransformedRoughBounds(elementRectToSectionMatrix.Value);

				context.UpdateRender(elementRect);
				return ;
			}

			if (!GetDrawTools(
				context,
				out drawColor, out brushFragment, out subBrushFragment, out penFragment))
				return ;

			SetConstraints(
				View,
				out lineStroke, out start, out startTrim, out startConnection,
				out startArc, out end, out endTrim, out endConnection, out endArc);

			Text2DElementComponent
				text = GetText(View);
			RotatedRect2D
				textRect = text.AlignmentRect;
			ElementDrawFragmentGdi2D fragment = new RotatedRectElementDrawFragmentGdi2D(brushFragment,
				null, null, textRect);
			context.AddFragment(fragment);

			Line2D
				startGuideLine = startLine,
				endGuideLine = endLine;
			fragment = new LineElementDrawFragmentGdi2D(
				penFragment, null, startGuideLine);

			context.AddFragment(fragment);
			fragment = new LineElementDrawFragmentGdi2D(
				penFragment, null, endGuideLine);

			context.AddFragment(fragment);

			// Resolve the arcs of the connected terminals.
			Ellipse2D ellipse = default(Ellipse2D);
			AngleRange? startAngleRange = null;
			AngleRange? endAngleRange = null;
			// Same terminal resolution as the Direct3D11 overload: the start is always connected
			// here, and the end only when the text fits.
			if (startConnection)
			{
				ellipse = startArc.GetEllipse();
				startAngleRange = startArc.Trim;
			}
			if (endConnection)
			{
				ellipse = endArc.GetEllipse();
				endAngleRange = endArc.Trim;
			}

			fragment = new TerminalArcElementDrawFragmentGdi2D(
				penFragment, ellipse, startAngleRange, endAngleRange,
				start, startArc.Start, lineStroke, startTrim,
				end, endArc.Start, lineStroke, endTrim);
			context.AddFragment(fragment);

			// Draw the text.
			text.Draw(context, null, States, drawColor, false);
		}

		/// <summary>
		/// この要素の図形を描画します。
		/// </summary>
		/// 
		/// <param name="context">
		/// 描画内容の追加先となるコンテキストです。
		/// </param>
		/// <param name="modifier">
		/// 図形に反映する状態変更内容を含んだ変更リストです。
		/// </param>
		protected override void Draw(
			ElementDrawContextWpf2D context,
			OperationElementModifier modifier)
		{
			var elementRect = default(Rect2D);
			var elementRectToSectionMatrix = default(Matrix2D?);
			var drawColor = default(Color);
			var penFragment = default(
				ElementPenFragmentWpf2D);
			var lineStroke = default(double);
			var start = default(TerminalType);
			var end = default(TerminalType);
			var startTrim = default(double);
			var startConnection = default(bool);
			var startArc = default(
				EllipticalArc2D);
			var endTrim = default(double);
			var endConnection = default(bool);
			var endArc = default(
				EllipticalArc2D);
			ElementBrushFragmentWpf2D
				brushFragment,
				subBrushFragment;

			var View = context.View;

			Line2D startLine;
			Line2D endLine;
			SetGuideLines(View, out startLine, out endLine);

			// Same two-pass behaviour as the GDI overload: a bounds-only update, then a later call
			// that draws.
			if (context.NeedsUpdateRender())
			{
				elementRect = GetRect(View, startLine, endLine);
				elementRectToSectionMatrix =
					OperationElementModifier.GetElementToSectionMatrix2D(modifier);
				if (elementRectToSectionMatrix.HasValue)
					elementRect = elementRect.GetTransformedRoughBounds(elementRectToSectionMatrix.Value);

				context.UpdateRender(elementRect);
				return ;
			}

			if (!GetDrawTools(
				context,
				out drawColor, out brushFragment, out subBrushFragment, out penFragment))
				return ;

			SetConstraints(
				View,
				out lineStroke, out start, out startTrim, out startConnection,
				out startArc, out end, out endTrim, out endConnection, out endArc);

			Text2DElementComponent
				text = GetText(View);
			RotatedRect2D
				textRect = text.AlignmentRect;
			ElementDrawFragmentWpf2D fragment = new RotatedRectElementDrawFragmentWpf2D(brushFragment,
				null, null, textRect);
			context.AddFragment(fragment);

			Line2D
				startGuideLine = startLine,
				endGuideLine = endLine;
			fragment = new LineElementDrawFragmentWpf2D(
				penFragment, null, startGuideLine);

			context.AddFragment(fragment);
			fragment = new LineElementDrawFragmentWpf2D(
				penFragment, null, endGuideLine);

			context.AddFragment(fragment);

			// Resolve the arcs of the connected terminals.
			Ellipse2D ellipse = default(Ellipse2D);
			AngleRange? startAngleRange = null;
			AngleRange? endAngleRange = null;
			if (startConnection)
			{
				ellipse = startArc.GetEllipse();
				startAngleRange = startArc.Trim;
			}
			if (endConnection)
			{
				ellipse = endArc.GetEllipse();
				endAngleRange = endArc.Trim;
			}

			fragment = new TerminalArcElementDrawFragmentWpf2D(
				penFragment, ellipse, startAngleRange, endAngleRange,
				start, startArc.Start, lineStroke, startTrim,
				end, endArc.Start, lineStroke, endTrim);
			context.AddFragment(fragment);

			// Draw the text.
			text.Draw(context, null, drawColor, false);
		}

		/// <summary>
		/// Mirrors the Direct3D11 overload, with Direct2D1 fragment types and no render-update
		/// pass.
		/// </summary>
		protected override void Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
		{
			var drawColor = default(Color);
			var penFragment = default(
				ElementPenFragmentDirect2D1);
			var lineStroke = default(double);
			var start = default(TerminalType);
			var end = default(TerminalType);
			var startTrim = default(double);
			var startConnection = default(bool);
			var startArc = default(
				EllipticalArc2D);
			var endTrim = default(double);
			var endConnection = default(bool);
			var endArc = default(
				EllipticalArc2D);
			ElementBrushFragmentDirect2D1
				brushFragment,
				subBrushFragment;

			var View = context.View;

			if (!GetDrawTools(
				context,
				out drawColor, out brushFragment, out subBrushFragment, out penFragment))
				return;

			Line2D
				startLine,
				endLine;

			SetGuideLines(
				View, out startLine, out endLine);

			SetConstraints(
				View,
				out lineStroke, out start, out startTrim, out startConnection,
				out startArc, out end, out endTrim, out endConnection, out endArc);

			Text2DElementComponent
				text = GetText(View);
			RotatedRect2D
				textRect = text.AlignmentRect;
			ElementDrawFragmentDirect2D1 allianmentRectfragment = new RotatedRectElementDrawFragmentDirect2D1(brushFragment,
				null, null, textRect);
			context.AddFragment(allianmentRectfragment);

			// Draw the lines.
			Line2D
				startGuideLine = startLine,
				endGuideLine = endLine;
			ElementDrawFragmentDirect2D1 tmp = new LineElementDrawFragmentDirect2D1(penFragment, null, startGuideLine);
			context.AddFragment(tmp);
			tmp = new LineElementDrawFragmentDirect2D1(penFragment, null, endGuideLine);
			context.AddFragment(tmp);

			// Resolve the arcs of the connected terminals.
			Ellipse2D ellipse = default(Ellipse2D);
			AngleRange? startAngleRange = null;
			AngleRange? endAngleRange = null;
			if (startConnection)
			{
				ellipse = startArc.GetEllipse();
				startAngleRange = startArc.Trim;
			}
			if (endConnection)
			{
				ellipse = endArc.GetEllipse();
				endAngleRange = endArc.Trim;
			}

			tmp = new TerminalArcElementDrawFragmentDirect2D1(
				penFragment, ellipse, startAngleRange, endAngleRange,
				start, startArc.Start, lineStroke, startTrim,
				end, endArc.Start, lineStroke, endTrim);
			context.AddFragment(tmp);

			// Draw the text.
			text.Draw(context, null, States, drawColor, false);
		}

		//* Helper

		/// <summary>
		/// 基準値だけ離した起点からの位置ベクトルを取得します。
		/// </summary>
		/// 
		/// <returns>
		/// 位置ベクトルです。
		/// </returns>
		private Vector2 GetPoint(double signedValue)
		{
			// Returns the unit vector from the arc centre towards the point at the given angle,
			// which is the radial direction rather than the ellipse normal; for a point at (3,4)
			// around centre (0,0), it gives (0.6,0.8).
			var arc = Dimension.EllipticalArc;
			var vector = arc.GetPoint(signedValue) - arc.Center;
			vector.Normalize();
			return vector;
		}

		/// <summary>
		/// 基準線の端点を引く量だけ押し上げた弧を取得します。
		/// </summary>
		private EllipticalArc2D GetElevatedArc(View2D view)
		{
			var text = GetText(view);
			var sectionScale = view.MediaToSectionScaling;
			// Example: with MediaToSectionScaling 2, the arc is pushed outward by 12.75 × 2 = 25.5
			// section units.
			var elevation = (ArcOffset * sectionScale);

			var arc = Dimension.EllipticalArc;
			var startDiresction = GetPoint(arc.Trim.Start);
			var endDiresction = GetPoint(arc.Trim.End);

			// Each end point moves outward along its own radial direction, so the elevated arc
			// still spans the same angles as seen from the centre.
			var start = arc.Start + startDiresction * elevation;
			var end = arc.End + endDiresction * elevation;

			// The radii grow by the same amount, so radii 100 and 50 become 112.75 and 62.75 at
			// scale 1. The foci of that enlarged ellipse and the moved end points then define the
			// returned arc. Its sweep direction is taken from the sign of the original Trim.Size.
			arc.Radius.X += elevation;
			arc.Radius.Y += elevation;

			var focus0 = default(Vector2);
			var focus1 = default(Vector2);
			arc.GetFocuses(out focus0, out focus1);

			return EllipticalArc2D.FromFocusesStartEnd(
				focus0, focus1,
				start, end,
				(arc.Trim.Size < 0d));
		}

		/// <summary>
		/// 現在の図形を基に接続の情報を決定します。
		/// </summary>
		private void SetGuideLines(
			View2D View,
			out Line2D StartLine, out Line2D EndLine)
		{
			var sectionScale = View.MediaToSectionScaling;
			// At scale 1, each guide line starts 2.5 units beyond the arc end and stops at 15
			// units, a length of 12.5; the elevated arc at 12.75 therefore crosses the guide lines
			// near their outer ends.
			var offset = (ArrowUpOffset * sectionScale);
			var overrun = (ArrowDownOffset * sectionScale);
			var arc = Dimension.EllipticalArc;

			var startDirection = GetPoint(arc.Trim.Start);
			var endDirection = GetPoint(arc.Trim.End);

			StartLine.Origin = arc.Start + startDirection * offset;
			EndLine.Origin = arc.End + endDirection * offset;
			StartLine.Vector = (startDirection * (overrun - offset));
			EndLine.Vector = (endDirection * (overrun - offset));
		}

		/// <summary>
		/// 現在の図形を基に接続の情報を決定します。
		/// </summary>
		private void SetConstraints(
			View2D View,
			out double LineStroke, out TerminalType Start, out double StartTrim, out bool StartConnection,
			out EllipticalArc2D StartArc, out TerminalType End, out double EndTrim, out bool EndConnection,
			out EllipticalArc2D EndArc)
		{
			// Decides whether both terminal arcs are drawn on either side of the text, or only one
			// arc while the text sits beyond the end. It also sets the angle each terminal uses
			// and a stroke width shared by both ends.
			var text = GetText(View);
			var sectionScale = View.MediaToSectionScaling;
			var arrowWidth = (ArrowWidth * sectionScale);
			var textOffset = (TextOffset * sectionScale);

			var textRect = text.GetTextRect(null);
			var textX = textRect.WidthVector;
			var textXUnit = textX;
			textXUnit.Normalize();

			var arc = GetElevatedArc(View);
			var length = arc.Length;

			var textAngle = -AngleType.Pi / 2.0;

			if (arc.Trim.Size < 0d)
				textAngle += AngleType.Pi;

			// The stroke width scales with the view: at scale 1 it is 5 × 2.5 / 7.5 ≈ 1.667.
			LineStroke = textOffset * ArrowUpOffset / 7.5;

			GetConnectionTerminals(out Start, out End);

			// Both terminal arcs start as the elevated arc; the end arc's Trim.Origin is moved to
			// the arc's end angle, so its sweep is measured back from that end.
			EndArc = StartArc = arc;
			EndArc.Trim.Origin = arc.Trim.End;

			// The test matches the one in CreateTextComponent. Example at scale 1 with text 30
			// wide: an arc of length 32.5 or more keeps the text inside, with both ends connected.
			if (length >= textRect.Size.X + arrowWidth * 2.0)
			{
				StartConnection = EndConnection = true;

				// The two stop points lie one arrowWidth before the text start and one arrowWidth
				// past its end, along the text baseline, so each arc stops just short of the text.
				var stop0 = textRect.Origin - textXUnit * arrowWidth;
				var stop1 = textRect.Origin + textX + textXUnit * arrowWidth;

				StartArc.Trim.Size = arc.GetDirection(stop0) - StartArc.Trim.Origin;
				EndArc.Trim.Size = arc.GetDirection(stop1) - EndArc.Trim.Origin;

				// Regulate normalizes each angle span; the signs then make the start arc sweep in
				// the arc's own direction and the end arc sweep back against it, so both run
				// towards the text.
				if (arc.Trim.Size < 0d)
				{
					StartArc.Trim.Size = -AngleType.Regulate(-StartArc.Trim.Size);
					EndArc.Trim.Size = AngleType.Regulate(EndArc.Trim.Size);
				}
				else
				{
					StartArc.Trim.Size = AngleType.Regulate(StartArc.Trim.Size);
					EndArc.Trim.Size = -AngleType.Regulate(-EndArc.Trim.Size);
				}

				// Both terminal angles start as the tangent directions at the elevated arc's two
				// ends.
				StartTrim = arc.GetTangentDirection(arc.Trim.Start);
				EndTrim = arc.GetTangentDirection(arc.Trim.End);

				// Example at scale 1, with text 30 wide: a length of 42.5 or more turns the start
				// angle by π; between 32.5 and 42.5, the end angle is turned instead.
				if (length >= textRect.Size.X + (arrowWidth + textOffset) * 2.0)
					StartTrim = (StartTrim + AngleType.Pi);
				else
					EndTrim = (EndTrim + AngleType.Pi);
			}
			else
			{
				// The text does not fit, so the end arc gets a zero sweep and only the start arc
				// is drawn; the end angle is turned by π, as in the narrower fitting case.
				StartConnection = true;
				EndConnection = false;

				EndArc.Trim.Size = 0.0;

				StartTrim = arc.GetTangentDirection(arc.Trim.Start);
				EndTrim = arc.GetTangentDirection(arc.Trim.End);
				EndTrim = (EndTrim + AngleType.Pi);
			}

		}

		/// <summary>
		/// Joins the text alignment rect, both guide lines and the elevated arc into a single
		/// axis-aligned rect; the terminal trims are not part of it, so the full elevated arc is
		/// always covered.
		/// </summary>
		private Rect2D GetRect(
			View2D View,
			Line2D StartLine, Line2D EndLine)
		{
			var text = GetText(View);
			var arc = GetElevatedArc(View);

			var tmp = text.AlignmentRect.Bounds;
			tmp.Unite(StartLine.Bounds);
			tmp.Unite(EndLine.Bounds);
			tmp.Unite(arc.Bounds);

			return tmp;
		}

		//* Element Handler

		/// <summary>
		/// この要素に指定された変更を適用します。
		/// </summary>
		/// 
		/// <param name="operation">
		/// 実行する変更の情報です。
		/// </param>
		/// <param name="modifier">
		/// 図形に反映する状態変更内容を含んだ変更リストです。
		/// </param>
		/// 
		/// <returns>
		/// 変更が行われたかどうかを取得します。
		/// </returns>
		protected override bool OperateCore(
			GetBoundsElementOperation operation,
			OperationElementModifier modifier)
		{
			// Only 2D views are handled; for any other view, no bounds are set and false is
			// returned.
			var view = operation.View as View2D;
			if (view == null)
				return false;

			Line2D
				startLine,
				endLine;

			SetGuideLines(
				view, out startLine, out endLine);

			var rect = GetRect(view, startLine, endLine);

			// The same rect serves the standard, delete and move bound purposes.
			operation.SetBounds(rect, ElementBoundsPurpose.StandardBounds
				| ElementBoundsPurpose.GetForDeleting
				| ElementBoundsPurpose.GetForMoving,
				true, false);

			return true;
		}

		protected override Text2DElementComponent CreateTextComponent(
			View2D view)
		{
			var textComp = default(Text2DElementComponent);

			var model = view.Model;
			var sectionScale = view.MediaToSectionScaling;
			// The font size comes from TextDistance scaled to section units: 4.5 at scale 1.
			var fontSize = TextDistance * sectionScale;
			var arrowWidth = ArrowWidth * sectionScale;

			var textOffset = TextOffset * sectionScale;

			var arc = GetElevatedArc(view);
			var length = arc.Length;

			// The text is anchored at the elevated arc's point at the middle of its trim range. It
			// is rotated a quarter turn from that angle, or the opposite way for a negative sweep,
			// so its baseline follows the arc.
			var withinBaseLine = arc.GetPoint(arc.Trim.Center);
			var alignRotation = AngleType.Pi / 2.0;
			if (arc.Trim.Size < 0d)
				alignRotation -= AngleType.Pi;

			textComp.DrawsForciblyUpward = true;
			textComp.Font.Size = fontSize;
			textComp.Text = Dimension.GetValueText(model);
			textComp.Alignment = TextAlignment.BottomCenter;
			var textRect = new RotatedRect2D(withinBaseLine, Vector2.Zero, arc.Angle + arc.Trim.Center + alignRotation);
			textRect = textComp.GetTextRect(null, textRect);

			// When the segment is sufficiently wide.
			if (length >= textRect.Size.X + arrowWidth * 2.0)
			{
				// The text fits between the two arc ends, so the bottom-centre rect over the arc
				// midpoint is kept as the alignment rect.
				textComp.AlignmentRect = EditDimension2DElement.GetTextAlignmentRect(
					view, textRect, textComp.Alignment);
				return textComp;
			}

			// Otherwise, place the text beyond the end of the arc.
			var overBaseLineAngle = arc.Trim.End + alignRotation;
			// The text goes beyond the arc's end instead: its anchor lies textOffset out from
			// arc.End (5 units at scale 1), the rect is rotated by the trim-end angle plus the
			// quarter turn with arc.Angle left out, and it is aligned top-centre.
			var overBaseLine = Vector2.PolarVector(1.0, overBaseLineAngle);
			textRect = new RotatedRect2D(arc.End + overBaseLine * textOffset, Vector2.Zero, overBaseLineAngle);
			textRect = textComp.GetTextRect(null, textRect, TextAlignment.TopCenter);
			textComp.AlignmentRect = EditDimension2DElement.GetTextAlignmentRect(
				view, textRect, TextAlignment.TopCenter);
			return textComp;
		}

		/// <summary>
		/// Returns None for any point outside the text alignment rect, even one on a guide line or
		/// an arc.
		/// </summary>
		public override EditDimensionHitTestResult HitTest(View2D view, Vector2 point)
		{
			var startArrow = default(RotatedRect2D);
			var endArrow = default(RotatedRect2D);

			var text = GetText(view);
			if (text.AlignmentRect.Contains(point))
			{
				// Arrow rects are tested only for points inside the text rect; the start arrow is
				// checked first, so a point where both arrows overlap counts as StartArrow.
				GetArrowRects(view, out startArrow, out endArrow);

				if (startArrow.Contains(point))
					return EditDimensionHitTestResult.StartArrow;
				if (endArrow.Contains(point))
					return EditDimensionHitTestResult.EndArrow;

				return EditDimensionHitTestResult.Text;
			}

			return EditDimensionHitTestResult.None;
		}
	}
}
