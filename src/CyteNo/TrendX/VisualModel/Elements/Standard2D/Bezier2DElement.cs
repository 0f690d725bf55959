/*
 * Defines a drawable, editable 2D Bezier curve element with a pen (thickness, dash style, colour)
 * and one Bezier2D geometry. Drawing picks a DrawCore overload by the runtime type of the draw
 * context; each overload builds a pen fragment and a Bezier fragment for that device. Every
 * editing request arrives through OperateCore(ElementOperation), which type-tests the operation
 * and forwards it to a typed handler. Handlers that reshape the curve treat End and Control1 as
 * offsets from Origin: Vector and ControlVector1 are relative to Origin, and ControlVector0 is
 * relative to the start. The pen values and Bezier are public fields shared by drawing, saving,
 * loading and editing.
 */
using System;
using System.Xml;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;


namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public class Bezier2DElement : Element
	{

		/// <summary>
		/// Pen values are plain uints passed through to the device pen factories and the pen
		/// operations. A value of 0 is the default that SaveCore omits and LoadCore restores.
		/// </summary>
		public uint PenThickness;
		public uint PenDashStyle;
		public uint PenColor;
		/// <summary>
		/// The arithmetic in this class uses Origin as the start point. Vector and ControlVector1
		/// locate End and Control1 from Origin, and ControlVector0 locates Control0 from the start.
		/// </summary>
		public Bezier2D Bezier;

		#region 描画

		#region Direct3D11

		/// <summary>
		/// Each DrawCore overload follows the same three steps for its device: create a pen, build
		/// a fragment with the element-to-section matrix, then add that fragment to the context.
		/// </summary>
		private void DrawCore(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
		{
			// ペン作成
			ElementPenFragmentDirect3D112D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			// A null pen means the context produced nothing to stroke with, so no fragment is
			// added and the curve is not drawn.
			if (pen == null) return;

			// パーツ作成
			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			// The matrix may be null; the fragment receives it as is, so local coordinates are
			// passed through without a transform.
			BezierElementDrawFragmentDirect3D112D bezierFragment = new BezierElementDrawFragmentDirect3D112D(pen, matrix, Bezier);

			// パーツ挿入
			context.AddFragment(bezierFragment);
		}

		#endregion

		#region Direct2D1

		private void DrawCore(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
		{
			// ペン作成
			ElementPenFragmentDirect2D1 pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			if (pen == null) return;

			// パーツ作成
			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			BezierElementDrawFragmentDirect2D1 bezierFragment = new BezierElementDrawFragmentDirect2D1(pen, matrix, Bezier);

			// パーツ挿入
			context.AddFragment(bezierFragment);
		}

		#endregion

		#region GDI

		private void DrawCore(ElementDrawContextGdi2D context, OperationElementModifier modifier)
		{
			// ペン作成
			ElementPenFragmentGdi2D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			if (pen == null) return;

			// パーツ作成
			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			BezierElementDrawFragmentGdi2D bezierFragment = new BezierElementDrawFragmentGdi2D(pen, matrix, Bezier);

			// パーツ挿入
			context.AddFragment(bezierFragment);
		}

		#endregion

		#region WPF

		private void DrawCore(ElementDrawContextWpf2D context, OperationElementModifier modifier)
		{
			// ペン作成
			ElementPenFragmentWpf2D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			if (pen == null) return;

			// パーツ作成
			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			BezierElementDrawFragmentWpf2D bezierFragment = new BezierElementDrawFragmentWpf2D(pen, matrix, Bezier);

			// パーツ挿入
			context.AddFragment(bezierFragment);
		}

		#endregion

		#endregion

		#region 初期化

		/// <summary>
		/// Full constructor used by CloneCore; it passes factory, states and header to the base and
		/// copies the pen values and geometry into the fields.
		/// </summary>
		protected Bezier2DElement(ElementFactory factory, ElementStates states, ElementHeader header, uint penThickness, uint penDashStyle, uint penColor, Bezier2D bezier)
			: base(factory, states, header)
		{
			PenThickness  = penThickness;
			PenDashStyle = penDashStyle;
			PenColor = penColor;
			Bezier = bezier;
		}

		protected Bezier2DElement(ElementFactory factory)
			: base(factory) { }

		/// <summary>
		/// Public parameterless construction always binds the element to the shared
		/// Bezier2DElementFactory instance; the pen fields stay at 0 and Bezier at its default.
		/// </summary>
		public Bezier2DElement()
			: this(Bezier2DElementFactory.Instance) { }

		#endregion

		#region クローン

		protected override Element CloneCore()
		{
			// Builds a new element from the current field values, so later changes to this
			// element's pen fields do not reach the clone.
			return new Bezier2DElement(Factory, States, Header, PenThickness, PenDashStyle, PenColor, Bezier);
		}

		#endregion

		#region 入出力

		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			// The base writes its own attributes first; this element only adds its own attributes
			// to the same XML element.
			base.SaveCore(storer, element);

			// Zero pen values are skipped, which works only because LoadCore resets every pen
			// field to 0 before reading attributes.
			if (PenThickness != 0) element.SetAttribute("PenThickness", PenThickness.ToString());
			if (PenDashStyle != 0) element.SetAttribute("PenDashStyle", PenDashStyle.ToString());
			if (PenColor != 0) element.SetAttribute("PenColor", PenColor.ToString());
			// The curve is always written, even when it is the default, because it is the
			// element's whole geometry.
			element.SetAttribute("Bezier", Bezier.ToString());
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);

			// Reset before reading so that an absent or unparsable attribute leaves the default (0
			// or an empty Bezier2D) instead of a stale value.
			PenThickness  = PenDashStyle = PenColor = 0;
			Bezier = new Bezier2D();
			// Names are fetched once and compared by reference below, which matches only if the
			// loader returns the same atomized instances that the XML name table uses for
			// attribute names.
			object penThicknessName = loader.GetAtomizedName("PenThickness");
			object penDashStyleName = loader.GetAtomizedName("PenDashStyle");
			object penColorName = loader.GetAtomizedName("PenColor");
			object bezierName = loader.GetAtomizedName("Bezier");

			// Attributes not recognised here are ignored. A value that fails TryParse keeps the
			// reset default, and continue stops the remaining comparisons once a name matches.
			foreach (XmlAttribute attribute in element.Attributes)
			{
				object name = attribute.Name;
				string value = attribute.Value;

				uint penThickness;
				if (ReferenceEquals(name, penThicknessName) == true) { if (uint.TryParse(value, out penThickness) == true) PenThickness = penThickness; continue; }

				uint penDashStyle;
				if (ReferenceEquals(name, penDashStyleName) == true) { if (uint.TryParse(value, out penDashStyle) == true) PenDashStyle = penDashStyle; continue; }

				uint penColor;
				if (ReferenceEquals(name, penColorName) == true) { if (uint.TryParse(value, out penColor) == true) PenColor = penColor; continue; }

				Bezier2D bezier;
				if (ReferenceEquals(name, bezierName) == true) { if (Bezier2D.TryParse(value, out bezier) == true) Bezier = bezier; continue; }
			}
		}

		#endregion

		#region デバッグ

		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			// Base output comes first; the pen values are then written on one line and the curve
			// on the next.
			base.OutputDebugDocument(documentator);

			documentator.AddParagraph("PenThickness={0},PenDashStyle={1},PenColor={2}", PenThickness, PenDashStyle, PenColor);
			documentator.AddParagraph("Bezier={0}", Bezier);
		}

		#endregion

		#region オペレーション

		#region 重要操作

		#region 描画

		public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
		{
			// The base draw runs first. Then exactly one device overload is called, tested in the
			// order Direct3D11, WPF, Direct2D1, GDI. A context of any other type gets no curve
			// fragment.
			base.Draw(context, modifier);

			if      (context is ElementDrawContextDirect3D112D) DrawCore((ElementDrawContextDirect3D112D)context, modifier);
			else if (context is ElementDrawContextWpf2D       ) DrawCore((ElementDrawContextWpf2D       )context, modifier);
			else if (context is ElementDrawContextDirect2D1   ) DrawCore((ElementDrawContextDirect2D1   )context, modifier);
			else if (context is ElementDrawContextGdi2D       ) DrawCore((ElementDrawContextGdi2D       )context, modifier);
		}

		#endregion

		/// <summary>
		/// Reports two rectangles: the curve's own bounds and the same bounds widened to include
		/// both control points. requiresExact chooses between exact and rough curve bounds, and the
		/// matrix, when present, maps everything to the posed space.
		/// </summary>
		protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			// 姿勢
			Matrix2D? matrix = operation.GetMatrix2D(modifier);
			bool requiresExact = operation.RequiresExact;

			// ベジエ
			Bezier2D bezier = Bezier;

			ElementBoundsPurpose controlPurpose = ElementBoundsPurpose.Exact | ElementBoundsPurpose.Solid;
			// shapePurpose is Rough | Solid with every bit of controlPurpose cleared, so the
			// curve-only rectangle never answers an Exact or Solid query; those go to the
			// rectangle that includes the controls.
			ElementBoundsPurpose shapePurpose = (ElementBoundsPurpose.Rough | ElementBoundsPurpose.Solid) & ~controlPurpose;

			Rect2D shapeRect, controlRect;
			if (requiresExact == true)
			{
				// 姿勢付き外接矩形
				if (matrix.HasValue == true)
				{
					shapeRect = controlRect = bezier.GetTransformedBounds(matrix.Value);
					// Control points are transformed one by one with the same matrix so that they
					// land in the same space as the transformed curve bounds before being merged
					// in.
					controlRect.Unite(Vector2.TransformPoint(bezier.Control0, matrix.Value));
					controlRect.Unite(Vector2.TransformPoint(bezier.Control1, matrix.Value));
				}

				// 姿勢なし外接矩形
				else
				{
					shapeRect = controlRect = bezier.Bounds;
					controlRect.Unite(bezier.Control0);
					controlRect.Unite(bezier.Control1);
				}
			}
			else
			{
				// 姿勢付き外接矩形
				if (matrix.HasValue == true)
				{
					// The rough branch mirrors the exact one and differs only in calling the rough
					// bounds methods.
					shapeRect = controlRect = bezier.GetTransformedRoughBounds(matrix.Value);
					controlRect.Unite(Vector2.TransformPoint(bezier.Control0, matrix.Value));
					controlRect.Unite(Vector2.TransformPoint(bezier.Control1, matrix.Value));
				}

				// 姿勢なし外接矩形
				else
				{
					shapeRect = controlRect = bezier.RoughBounds;
					controlRect.Unite(bezier.Control0);
					controlRect.Unite(bezier.Control1);
				}
			}

			// Both rectangles carry the same requiresExact flag, so the caller can tell whether
			// either of them is approximate.
			operation.SetBounds(shapeRect, shapePurpose, requiresExact, false);
			operation.SetBounds(controlRect, controlPurpose, requiresExact, false);

			return true;
		}

		protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
		{
			// The element has a single pen, so exactly one entry is added.
			operation.Add(PenThickness, PenDashStyle, PenColor);
			return true;
		}

		protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
		{
			// The operation receives the fields by reference and may overwrite any of the three
			// pen values in place.
			operation.Apply(ref PenThickness, ref PenDashStyle, ref PenColor);
			return true;
		}

		protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
		{
			// The curve is handed over in local coordinates together with the modifier; the
			// operation's result is returned unchanged.
			return operation.Act(modifier, Bezier);
		}

		protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
		{
			return HitTest2DElementImplementer.Operate(operation, modifier, this);
		}

		protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
		{
			// When the operation yields no matrix, nothing is changed and false tells the caller
			// that the coordinate change was not applied.
			Matrix2D? matrix = operation.GetActualMatrix(modifier);
			if (matrix.HasValue == false) return false;

			Matrix2D value = matrix.Value;
			Bezier.Transform(value);

			return true;
		}

		protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			Vector2 value = operation.GetTranslationVector2D(modifier);
			// Only Origin moves, because End and both controls are stored relative to it and
			// therefore follow. For example, an Origin of (1,1) moved by (2,0) becomes (3,1), and
			// every other point shifts by the same (2,0).
			Bezier.Origin += value;

			return true;
		}

		protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			Matrix2D value = operation.GetScalingMatrix2D(modifier);
			// Scaling and general transforms both go through Bezier.Transform; they differ only in
			// how the matrix is obtained from the operation.
			Bezier.Transform(value);

			return true;
		}

		protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
		{
			Matrix2D value = operation.GetActualMatrix(modifier);
			Bezier.Transform(value);

			return true;
		}

		protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			// The curve is appended to the shared list, so when several elements run in sequence
			// the list collects their geometries in call order.
			operation.Geometries.Add(Bezier);

			return true;
		}

		protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			// Takes the first entry and removes it even when it is not a Bezier2D, so entries are
			// used in order, one per element. The list must hold at least one entry.
			object geometry = operation.Geometries[0];
			operation.Geometries.RemoveAt(0);
			if (geometry is Bezier2D)
			{
				Bezier = (Bezier2D)geometry;
				return true;
			}

			// A non-Bezier geometry is dropped from the list and leaves this element unchanged.
			return false;
		}

		protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
		{
			// ローカル空間→パネル空間行列
			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

			TrackerType controlPointType = TrackerType.BezierControlPoint;
			TrackerReferenceType controlPointReferenceType = TrackerReferenceType.RayPoint;
			// Control-point trackers use tags 0 and 1 and carry their anchor point (Start for
			// Control0, End for Control1) as a ray reference. The tags must match the cases in the
			// TrackElementOperation handler.
			Vector2 p = Bezier.Control0; Vector2 op = Bezier.Start; operation.AddTracker(matrix, controlPointType, p, 0, op, controlPointReferenceType);
			p = Bezier.Control1; op = Bezier.End; operation.AddTracker(matrix, controlPointType, p, 1, op, controlPointReferenceType);

			TrackerType pointType = TrackerType.Point;
			// Endpoint trackers reuse tags 0 and 1 but have a different TrackerType, so a tag is
			// only meaningful together with the type.
			p = Bezier.Start; operation.AddTracker(matrix, pointType, p, 0);
			p = Bezier.End; operation.AddTracker(matrix, pointType, p, 1);

			return true;
		}

		protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
		{
			// The drag is a displacement, not a position, so it is converted with TransformVector
			// into local space and not as a point.
			Vector2 vector = (Vector2)operation.Vector;

			// セクション→ローカル
			Matrix2D? toLocalMatrix = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
			// Without a section-to-element matrix, the drag vector is used as it is.
			if (toLocalMatrix.HasValue == true) vector.TransformVector(toLocalMatrix.Value);

			switch (operation.Tracker.Type)
			{
				case TrackerType.Point:
					{
						uint pointTag = operation.Tracker.Tag;
						switch (pointTag)
						{
							// Moving the start shifts Origin by the drag and takes it back off
							// Vector and ControlVector1, so End and Control1 stay put while
							// Control0 moves with the start. For example, a drag of (2,1) changes
							// Origin by +(2,1) and both offsets by -(2,1).
							case 0: { Bezier.Origin         += vector; Bezier.Vector         -= vector; Bezier.ControlVector1 -= vector; } break;
							// Moving the end shifts End and Control1 together, so the end handle
							// keeps its length and direction.
							case 1: { Bezier.Vector         += vector; Bezier.ControlVector1 += vector; } break;
						}
					}
					break;
				case TrackerType.BezierControlPoint:
					{
						uint controlPointTag = operation.Tracker.Tag;

						switch (controlPointTag)
						{
							case 0:
								{
									// A control point moves alone; its anchor stays fixed because
									// only that handle's vector changes.
									Bezier.ControlVector0 += vector;
								}
								break;

							case 1:
								{
									Bezier.ControlVector1 += vector;
								}
								break;
						}
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Adds a length dimension along one handle line. It puts the dimension on the side of that
		/// line away from the onVector point, falling back to offVector when onVector lies on the
		/// line.
		/// </summary>
		private void AddDimension(GetEditDimensionsElementOperation operation, uint tag, Matrix2D? matrix, Line2D local, Vector2 onVector, Vector2 offVector)
		{
			Vector2 crossVector = local.Vector;
			Vector2 weightVector = onVector - local.Origin;
			// Both directions are normalised so that the size of the cross product depends only on
			// the angle between them; a tiny result means onVector is collinear with the handle.
			crossVector.Normalize();
			weightVector.Normalize();
			Vector3 cross = Vector2.CrossProduct(crossVector, weightVector);

			if (cross.IsTiny == true) cross = Vector2.CrossProduct(crossVector, offVector - local.Origin);

			// Picks one of the two perpendiculars of the handle from the sign of Z. For a handle
			// of (1,0) the choices are (0,1) and (0,-1), and the side of the other point decides
			// which one is used.
			Vector2 horizontalVector = cross.Z < 0 ? new Vector2(-local.Vector.Y, local.Vector.X) : new Vector2(local.Vector.Y, -local.Vector.X);

			// The dimension's value is the handle length in local units, and the tag (0 or 1)
			// tells EditDimensionElementOperation which handle to rebuild.
			operation.AddLineDimension(DimensionPurpose.Coordinate, null, local.Vector.Length, false, false, tag, matrix, local, horizontalVector);
		}

		protected bool OperateCore(GetEditDimensionsElementOperation operation, OperationElementModifier modifier)
		{
			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);

			Line2D local;

			// Handle 0 runs from Start to Control0. Control1 is its reference for choosing a side
			// and End is the fallback; handle 1 is set up the other way round.
			local = Line2D.FromStartEnd(Bezier.Start, Bezier.Control0);
			AddDimension(operation, 0, matrix, local, Bezier.Control1, Bezier.End);

			local = Line2D.FromStartEnd(Bezier.End, Bezier.Control1);
			AddDimension(operation, 1, matrix, local, Bezier.Control0, Bezier.Start);

			{
				Vector2 v = Bezier.Control0 - Bezier.Start;
				// Angle dimensions sit at each control point and measure the handle direction from
				// its anchor. Their tags match the length dimensions so that an edit goes back to
				// the same handle.
				operation.AddPointDimension(DimensionPurpose.Angle, null, v.Angle, true, true, 0, matrix, Bezier.Control0, v);
			}

			{
				Vector2 v = Bezier.Control1 - Bezier.End;
				operation.AddPointDimension(DimensionPurpose.Angle, null, v.Angle, true, true, 1, matrix, Bezier.Control1, v);
			}

			return true;
		}

		protected bool OperateCore(EditDimensionElementOperation operation, OperationElementModifier modifier)
		{
			Line2D local;

			// Rebuilds one handle from the edited value. An angle edit changes direction and keeps
			// the length; a coordinate edit changes length and keeps the angle.
			EditDimensionHitTestResult hitTestResult = operation.HitTestResult;
			uint tag = operation.Dimension.Tag;

			switch (tag)
			{
				case 0:
					local = Line2D.FromStartEnd(Bezier.Start, Bezier.Control0);
					break;

				case 1:
					local = Line2D.FromStartEnd(Bezier.End, Bezier.Control1);
					break;

				default:
					// Any tag other than 0 or 1 is left alone but still reports success.
					return true;
			}

			double length = local.Vector.Length;
			double angle = local.Vector.Angle;

			switch (operation.Dimension.Purpose)
			{
				case DimensionPurpose.Angle:
					// An angle edit always pins the anchor end (Fix) and ignores the side the user
					// hit, so the handle turns about Start or End.
					hitTestResult = EditDimensionHitTestResult.Fix;
					angle = operation.EditedValue;
					break;

				case DimensionPurpose.Coordinate:
					length = operation.EditedValue;
					break;
			}

			Vector2 vector = Vector2.PolarVector(length, angle);

			// These lines must run before local.Vector is replaced, because Center and End are
			// taken from the old vector. For example, a handle from (0,0) to (4,0) cut to length 2
			// becomes (1,0)-(3,0) under Opposite, (2,0)-(4,0) under Inverse, and (0,0)-(2,0)
			// otherwise.
			if (hitTestResult == EditDimensionHitTestResult.Opposite) local.Origin = local.Center - vector / 2.0;
			else if (hitTestResult == EditDimensionHitTestResult.Inverse) local.Origin = local.End - vector;
			local.Vector = vector;

			if (tag == 0)
			{
				// For handle 0 the line's start becomes the curve start and its vector becomes
				// ControlVector0.
				Bezier.Origin = local.Start;
				Bezier.ControlVector0 = local.Vector;
			}
			else
			{
				// For handle 1 the line's start is the new End and its end is the new Control1.
				// Both are written as offsets from the current Origin.
				Bezier.Vector = local.Start - Bezier.Origin;
				Bezier.ControlVector1 = local.End - Bezier.Origin;
			}

			return true;
		}

		protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			bool clones = operation.ClonesStandardElement;
			// Depending on the operation's flag, either a fresh clone or this same instance is
			// added, so the caller may receive the live element.
			Element element = clones ? Clone() : this;
			operation.AddElement(element);

			return true;
		}

		protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
		{
			// All eight coordinates are formatted with the same notation, which is fetched for
			// NotationPurpose.M. Entries are added in the order shown: header, layer, figure, pen
			// values, then P0, P1, C0 and C1.
			OutputNotation notation = operation.GetNotation(NotationPurpose.M);
			string x0 = notation.ToString(Bezier.Start.X);
			string y0 = notation.ToString(Bezier.Start.Y);
			string x1 = notation.ToString(Bezier.End.X);
			string y1 = notation.ToString(Bezier.End.Y);
			string cx0 = notation.ToString(Bezier.Control0.X);
			string cy0 = notation.ToString(Bezier.Control0.Y);
			string cx1 = notation.ToString(Bezier.Control1.X);
			string cy1 = notation.ToString(Bezier.Control1.Y);

			operation.AddInformation("Bezier2D", "ベジエ");

			operation.AddLayerInformation(Header.Layer);
			operation.AddFigureInformation(modifier);
			operation.AddPenThicknessInformation(PenThickness);
			operation.AddPenDashStyleInformation(PenDashStyle);
			operation.AddPenColorInformation(PenColor);
			operation.AddInformation("P0.X", x0);
			operation.AddInformation("P0.Y", y0);
			operation.AddInformation("P1.X", x1);
			operation.AddInformation("P1.Y", y1);
			operation.AddInformation("C0.X", cx0);
			operation.AddInformation("C0.Y", cy0);
			operation.AddInformation("C1.X", cx1);
			operation.AddInformation("C1.Y", cy1);

			return true;
		}

		#endregion

		#region 予約不可

		[Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			// These hidden, obsolete Operate overloads only forward to the matching OperateCore.
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(GetEditDimensionsElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(GetEditDimensionsElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(EditDimensionElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(EditDimensionElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		#endregion

		#region 不用意生成

		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			// Type tests run in a fixed order and the first match handles the operation. Only an
			// operation that matches none of the listed types falls through to the base class.
			GetBoundsElementOperation boundsOperation = operation as GetBoundsElementOperation;
			if (boundsOperation != null) return OperateCore(boundsOperation, modifier);

			GetPensElementOperation penOperation = operation as GetPensElementOperation;
			if (penOperation != null) return OperateCore(penOperation, modifier);

			SetPenElementOperation setPenOperation = operation as SetPenElementOperation;
			if (setPenOperation != null) return OperateCore(setPenOperation, modifier);

			EnumeratePrimitives2DElementOperation enumeratePrimitives2DOperation = operation as EnumeratePrimitives2DElementOperation;
			if (enumeratePrimitives2DOperation != null) return OperateCore(enumeratePrimitives2DOperation, modifier);

			HitTestElementOperation hitTestOperation = operation as HitTestElementOperation;
			if (hitTestOperation != null) return OperateCore(hitTestOperation, modifier);

			ChangeCoordinateSystem2DElementOperation changeCoordinateOperation = operation as ChangeCoordinateSystem2DElementOperation;
			if (changeCoordinateOperation != null) return OperateCore(changeCoordinateOperation, modifier);

			TranslateElementOperation translationOperation = operation as TranslateElementOperation;
			if (translationOperation != null) return OperateCore(translationOperation, modifier);

			ScaleElementOperation scalingOperation = operation as ScaleElementOperation;
			if (scalingOperation != null) return OperateCore(scalingOperation, modifier);

			Transform2DElementOperation transform2DOperation = operation as Transform2DElementOperation;
			if (transform2DOperation != null) return OperateCore(transform2DOperation, modifier);

			GetGeometriesElementOperation getGeometriesOperation = operation as GetGeometriesElementOperation;
			if (getGeometriesOperation != null) return OperateCore(getGeometriesOperation, modifier);

			SetGeometriesElementOperation setGeometriesOperation = operation as SetGeometriesElementOperation;
			if (setGeometriesOperation != null) return OperateCore(setGeometriesOperation, modifier);

			GetTrackersElementOperation getTrackerOperation = operation as GetTrackersElementOperation;
			if (getTrackerOperation != null) return OperateCore(getTrackerOperation, modifier);

			TrackElementOperation trackOperation = operation as TrackElementOperation;
			if (trackOperation != null) return OperateCore(trackOperation, modifier);

			GetEditDimensionsElementOperation getDimensionOperation = operation as GetEditDimensionsElementOperation;
			if (getDimensionOperation != null) return OperateCore(getDimensionOperation, modifier);

			EditDimensionElementOperation editDimensionOperation = operation as EditDimensionElementOperation;
			if (editDimensionOperation != null) return OperateCore(editDimensionOperation, modifier);

			DisassembleElementOperation disassembleOperation = operation as DisassembleElementOperation;
			if (disassembleOperation != null) return OperateCore(disassembleOperation, modifier);

			GetInformationElementOperation getInformationOperation = operation as GetInformationElementOperation;
			if (getInformationOperation != null) return OperateCore(getInformationOperation, modifier);

			return base.OperateCore(operation, modifier);
		}

		#endregion

		#endregion

	}
}
