/*
 * Defines a two-dimensional line element that holds a Line2D and three pen values (thickness, dash
 * style, colour) and answers the element framework's requests on them. Drawing enters through the
 * public Draw, which picks a backend-specific private Draw by the runtime type of the context;
 * each of those builds a draw fragment from the line and an element-to-section or element-to-world
 * matrix and adds it to the context. Every other request enters through
 * OperateCore(ElementOperation), which tests the operation's type in turn and hands it to a typed
 * OperateCore overload, so bounds, pens, geometry, trackers, dimensions and information all read
 * or rewrite the same Line and pen fields. SaveCore and LoadCore carry those fields to and from
 * XML attributes.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using System;
	using System.ComponentModel;
	using System.Windows.Media;
	using System.Xml;
	using CyteNo.TrendX.Data.NotationManager;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;
	using CyteNo.TrendX.Math.Geometry3D;
	using CyteNo.TrendX.VisualModel;
	using CyteNo.TrendX.VisualModel.Base2D;
	using CyteNo.TrendX.VisualModel.Base3D;
	using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
	using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
	using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
	using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
	using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
	using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
	using XamlGeneratedNamespace;
	
	
	/// <summary>
	/// 二次元の直線の標準要素を表現します。
	/// </summary>
	public class Line2DElement : Element
	{
		/// <summary>
		/// ペンの太さを取得または設定します。
		/// </summary>
		public uint PenThickness;
		/// <summary>
		/// ペンの線種を取得または設定します。
		/// </summary>
		
		public uint PenDashStyle;
		/// <summary>
		/// ペンの色を取得または設定します。
		/// </summary>
		
		public uint PenColor;
		/// <summary>
		/// 直線を取得または設定します。
		/// </summary>
		
		public Line2D Line;
		/// <summary>
		/// Direct3D11 path: this backend ignores the element's own pen fields and draws with the
		/// context's assistant pen colour, passing the line and the element-to-world 3D matrix to
		/// the fragment.
		/// </summary>
		private void Draw(ElementDrawContextDirect3D11 context, OperationElementModifier modifier)
		{
			Color color = context.GetAssistantPenColor();
			// A colour with alpha 0 is fully transparent, so no fragment is added at all.
			if (color.A == 0)
				return;
		
			Matrix4? matrix3D = OperationElementModifier.GetElementToWorldMatrix3D(modifier);
			LineElementDrawFragmentDirect3D11 loc = new LineElementDrawFragmentDirect3D11(color, matrix3D, this.Line);
			context.AddFragment(loc);
		}
		/// <summary>
		/// Leaves the three pen values at zero and Line at its default; LoadCore or the field
		/// setters are expected to fill them afterwards.
		/// </summary>
		protected Line2DElement(ElementFactory factory)
			: base(factory)
		{
		}
		
		/// <summary>
		/// Full constructor used by CloneCore; it passes states and header to the base and copies
		/// the four line-specific values as given.
		/// </summary>
		protected Line2DElement(ElementFactory factory, ElementStates states, ElementHeader header, uint penThickness, uint penDashStyle, uint penColor, Line2D line)
			: base(factory, states, header)
		{
			this.PenThickness = penThickness;
			this.PenDashStyle = penDashStyle;
			this.PenColor = penColor;
			this.Line = line;
		}
		
		/// <summary>
		/// Parameterless constructor that binds the element to the shared
		/// Line2DElementFactory.Instance.
		/// </summary>
		public Line2DElement()
			: this(Line2DElementFactory.Instance)
		{
		}
		
		protected override Element CloneCore()
		{
			// Builds the copy through the full constructor, so the clone has the same factory,
			// states, header, pen values and line as this element.
			return new Line2DElement(this.Factory, this.States, this.Header, this.PenThickness, this.PenDashStyle, this.PenColor, this.Line);
		}
		
		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			// Base attributes are written first; the line-specific attributes below are added to
			// the same XML element.
			base.SaveCore(storer, element);
			
			// Each pen value is written only when it is non-zero; LoadCore resets all three to
			// zero before reading, so an omitted attribute comes back as zero and the round trip
			// still holds.
			if (this.PenThickness != 0U) {
				element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 14), this.PenThickness.ToString());
			}
			
			if (this.PenDashStyle != 0U) {
				element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 14), this.PenDashStyle.ToString());
			}
			
			if (this.PenColor != 0U) {
				element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 14), this.PenColor.ToString());
			}
			
			// The line is always written, using Line2D's string form, which LoadCore reads back
			// through Line2D.TryParse.
			element.SetAttribute(GeneratedInternalTypeHelper.DecodeString("", 14), this.Line.ToString());
		}
		
		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			// The base reads its own attributes first, matching the order in SaveCore.
			base.LoadCore(loader, element);
			
			// Every field is reset before the attribute scan, so any attribute that is missing or
			// fails to parse leaves zero, or the default line, instead of a value left from
			// earlier.
			this.PenColor = this.PenDashStyle = this.PenThickness = 0U;
			this.Line = default(Line2D);
			
			// The four names are atomized through the loader so the loop below can match attribute
			// names with ReferenceEquals instead of string comparison; this relies on the loader
			// returning the same string instances that the XML attributes carry.
			object lineName = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 7));
			object penColorName = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 7));
			object penDashStyleName = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 7));
			object penThicknessName = loader.GetAtomizedName(GeneratedInternalTypeHelper.DecodeString("", 7));
			
			// Attributes not matching any of the four names are skipped here, since the base has
			// already handled its own.
			foreach (XmlAttribute attribute in element.Attributes) {
				object name = attribute.Name;
				string value = attribute.Value;
				uint number;
				Line2D line;
				if (object.ReferenceEquals(name, penThicknessName)) {
					// TryParse leaves the field at the reset value of zero when the text is not a
					// valid unsigned integer, for example a negative or overflowing number.
					if (uint.TryParse(value, out number)) {
						this.PenThickness = number;
					}
				} else if (object.ReferenceEquals(name, penDashStyleName)) {
					if (uint.TryParse(value, out number)) {
						this.PenDashStyle = number;
					}
				} else if (object.ReferenceEquals(name, penColorName)) {
					if (uint.TryParse(value, out number)) {
						this.PenColor = number;
					}
				} else if (object.ReferenceEquals(name, lineName)) {
					// A line that cannot be parsed leaves Line at its default value instead of
					// raising an error.
					if (Line2D.TryParse(value, out line)) {
						this.Line = line;
					}
				}
			}
		}
		
		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			
			// Adds one paragraph for the three pen values and a second for the line, after
			// whatever the base has written.
			documentator.AddParagraph(GeneratedInternalTypeHelper.DecodeString("", 0), this.PenThickness, this.PenDashStyle, this.PenColor);
			
			documentator.AddParagraph(GeneratedInternalTypeHelper.DecodeString("", 0), this.Line);
		}
		
		public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
		{
			// The base draws first; the line fragment below is added after anything the base adds.
			base.Draw(context, modifier);
			
			// The first type test that matches wins, so if one context type derives from another,
			// the more derived type must be tested first; a context that matches none of these
			// gets nothing beyond the base drawing.
			if (context is ElementDrawContextDirect3D112D) {
				this.Draw((ElementDrawContextDirect3D112D)context, modifier);
			} else if (context is ElementDrawContextDirect2D1) {
				this.Draw((ElementDrawContextDirect2D1)context, modifier);
			} else if (context is ElementDrawContextDirect3D11) {
				this.Draw((ElementDrawContextDirect3D11)context, modifier);
			} else if (context is ElementDrawContextWpf2D) {
				this.Draw((ElementDrawContextWpf2D)context, modifier);
			} else if (context is ElementDrawContextGdi2D) {
				this.Draw((ElementDrawContextGdi2D)context, modifier);
			} else if (context is ElementDrawContextDirect3D9) {
				this.Draw((ElementDrawContextDirect3D9)context, modifier);
			}
		}
		
		/// <summary>
		/// The 2D backends (this one, WPF, GDI and Direct2D1) all follow the same steps: ask the
		/// context for a pen built from the element states and pen values, give up on null, then
		/// add a line fragment with the element-to-section matrix.
		/// </summary>
		private void Draw(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
		{
			ElementPenFragmentDirect3D112D pen = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor);
			
			// A null pen means the context will not draw this element with these states and pen
			// values, so no fragment is added.
			if(pen==null)return;
			
			
			// The matrix is nullable; a null value is passed through to the fragment unchanged.
			Matrix2D? matrix2D = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			LineElementDrawFragmentDirect3D112D loc = new LineElementDrawFragmentDirect3D112D(pen, matrix2D, Line);
			context.AddFragment(loc);
		}
		
		
		private void Draw(ElementDrawContextWpf2D context, OperationElementModifier modifier)
		{
			ElementPenFragmentWpf2D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			
			if(pen == null){
				return;
			}
			
			
			Matrix2D? matrix2D = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			LineElementDrawFragmentWpf2D loc = new LineElementDrawFragmentWpf2D(pen, matrix2D, Line);
			context.AddFragment(loc);
		}
		
		
		private void Draw(ElementDrawContextGdi2D context, OperationElementModifier modifier)
		{
			// Same pen-then-fragment order as the other 2D backends, using the GDI pen and line
			// fragment types.
			ElementPenFragmentGdi2D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);
			if (pen == null)
				return;
		
			Matrix2D? matrix2D = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			LineElementDrawFragmentGdi2D loc = new LineElementDrawFragmentGdi2D(pen, matrix2D, Line);
			context.AddFragment(loc);
		}
		
		/// <summary>
		/// Reports bounds in one of two spaces: for a view that does not have the LogicalView
		/// behaviour the 2D bounds are widened to a Rect3D and carried through the 3D matrix,
		/// otherwise they stay 2D and go through the 2D matrix; a null View always takes the 2D
		/// branch.
		/// </summary>
		protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			if (operation.View != null && (operation.View.Behavior & ViewBehavior.LogicalView) == 0)
			{
				// The bounds are first taken in element coordinates and only transformed when a
				// matrix exists; with no matrix they are reported as they are.
				Rect3D rect3DForElementCoordinates = (Rect3D)this.Line.Bounds;
				Matrix4? matrix3D = operation.GetMatrix3D(modifier);
				if (matrix3D != null)
				{
					rect3DForElementCoordinates = rect3DForElementCoordinates.GetTransformedBounds(matrix3D.Value);
				}
				operation.SetBounds(rect3DForElementCoordinates, ElementBoundsPurpose.Untransformable, true, false);
			}
			else
			{
				Rect2D rect2DForSectionCoordinates;
				Matrix2D? matrix2D = operation.GetMatrix2D(modifier);
				if (matrix2D != null)
				{
					// Transforming the line and then taking its bounds can give a tighter box than
					// transforming the untransformed bounding box, because the line is rotated
					// before its box is measured.
					rect2DForSectionCoordinates = this.Line.GetTransformedBounds(matrix2D.Value);
				}
				else
				{
					rect2DForSectionCoordinates = this.Line.Bounds;
				}
				operation.SetBounds(rect2DForSectionCoordinates, ElementBoundsPurpose.Untransformable, true, false);
			}
			// The bounds request always succeeds for this element.
			return true;
		}
		
		protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
		{
			// A line has exactly one pen, so one entry of thickness, dash style and colour is
			// added.
			operation.Add(this.PenThickness, this.PenDashStyle, this.PenColor);
			
			return true;
		}
		
		protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
		{
			// The fields are passed by ref, so the operation can overwrite any of the three pen
			// values in place.
			operation.Apply(ref this.PenThickness, ref this.PenDashStyle, ref this.PenColor);
			
			return true;
		}
		
		protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
		{
			// The line is the only primitive, and the result of Act is returned directly as this
			// operation's result.
			return operation.Act(modifier, this.Line);
		}
		
		protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
		{
			// Hit testing is handed to HitTest2DElementImplementer with this element, and its
			// result is returned.
			return HitTest2DElementImplementer.Operate(operation, modifier, this);
		}
		
		protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
		{
			Matrix2D? matrixForChange = operation.GetActualMatrix(modifier);
			
			// With no matrix the coordinate-system change cannot be applied, so the line is left
			// as it is and false is returned.
			if(matrixForChange == null){
				return false;
			}
			
			Matrix2D matrix = matrixForChange.Value;
			
			// The line is transformed in place inside the field.
			this.Line.Transform(matrix);
			
			return true;
		}
		
		protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			Vector2 translationVector = operation.GetTranslationVector2D(modifier);
			
			// Translation moves only the origin; the direction vector, and so the length and
			// angle, stay the same. For example, origin (1,1) with translation (2,3) becomes (3,4)
			// and the end point moves by the same amount.
			this.Line.Origin += translationVector;
			
			return true;
		}
		
		protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			Matrix2D matrix = operation.GetScalingMatrix2D(modifier);
			
			// Scaling and the general 2D transform both reduce to transforming the line in place
			// by the matrix the operation supplies.
			this.Line.Transform(matrix);
			
			return true;
		}
		
		protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
		{
			Matrix2D matrix = operation.GetActualMatrix(modifier);
			
			this.Line.Transform(matrix);
			
			return true;
		}
		
		protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			// The line itself is added as this element's only geometry, and SetGeometries reads
			// the list back in the same order.
			operation.Geometries.Add(this.Line);
			
			return true;
		}
		
		protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			// The first entry is taken and removed even when it is not a Line2D, so each element
			// consumes exactly one entry and later elements see the rest of the list.
			object geometry = operation.Geometries[0];
			
			operation.Geometries.RemoveAt(0);
			
			if (geometry is Line2D){
				this.Line = (Line2D)geometry;
				return true;	
			}
			
			// A geometry of any other type is rejected and the line stays unchanged.
			return false;	
		}
		
		protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
		{
			// Tracker tags 0, 1 and 2 mark start, end and centre; TrackElementOperation uses the
			// tag to tell which end point is dragged.
			Matrix2D? matrixSectionToElement = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			
			TrackerType trackerType = TrackerType.ScrewMovePoint;
			operation.AddTracker(matrixSectionToElement, trackerType, this.Line.Start, 0U, true);
			operation.AddTracker(matrixSectionToElement, trackerType, this.Line.End, 1U, true);
			// The centre tracker is of type Target, so dragging it moves the whole line without
			// changing its direction or length.
			operation.AddTracker(matrixSectionToElement, TrackerType.Target, this.Line.Center, 2U);
			return true;
		}
		
		protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
		{
			// The drag vector arrives in section coordinates and is turned into element
			// coordinates with TransformVector, which applies the matrix to a direction rather
			// than to a point.
			Vector2 vector = (Vector2)operation.Vector;
			
			Matrix2D? matrixSectionToElement = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
			
			if(matrixSectionToElement != null){
				vector.TransformVector(matrixSectionToElement.Value);
			}
			
			switch (operation.Tracker.Type) {
				case TrackerType.ScrewMovePoint: {
					Vector2 delta = vector;
					
					// When restricted, the drag is projected onto the line's own direction, so the
					// end point slides along the line; for example, delta (2,1) on a line pointing
					// along (1,0) becomes (2,0).
					if (operation.Restricts) {
						Vector2 direction = this.Line.Vector;
						direction.Normalize();
						double projection = Vector2.DotProduct(delta, direction);
						delta = direction * projection;
					}
					
					// Changes are made on the local line and written back to the field only after
					// the length check below passes.
					Line2D line = this.Line;
					
					switch (operation.Tracker.Tag) {
						// Dragging the start moves the origin by delta and shortens the vector by
						// the same delta, so the end point stays fixed; for example, origin (0,0)
						// and vector (10,0) dragged by (2,1) give origin (2,1) and vector (8,-1),
						// and the end is still (10,0).
						case 0U:
							line.Origin = line.Origin + delta;
							line.Vector = line.Vector - delta;
							break;
						case 1U:
							// Dragging the end changes only the vector, so the start stays fixed;
							// any other tag leaves the line as it was.
							line.Vector = line.Vector + delta;
							break;
					}
					
					// A drag that would shrink the line to almost zero length is rejected, and the
					// field keeps its previous line.
					if (RealType.IsTiny(line.Vector.Length)) {
						return false;
					}
					
					this.Line = line;
					
					return true;
				}
				case TrackerType.Target:
					// The Target tracker moves the whole line by the unrestricted drag vector.
					this.Line.Origin += vector;
					
					return true;
				// Any other tracker type is not handled by this element and is reported as failed.
				default:
					return false;
			}
		}
		
		protected bool OperateCore(GetEditDimensionsElementOperation operation, OperationElementModifier modifier)
		{
			Matrix2D? matrix2D = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			
			// Adds a length dimension for the whole line and a signed-angle dimension placed at
			// the end point along the line's direction; EditDimension reads the edited values back
			// by their purpose.
			operation.AddLineDimension(DimensionPurpose.Length, null, this.Line.Vector.Length, false, false, 0U, matrix2D, this.Line);
			
			operation.AddPointDimension(DimensionPurpose.SignedAngle, null, this.Line.Vector.Angle, true, true, 0U, matrix2D, this.Line.End, this.Line.Vector);
			
			return true;
		}
		
		protected bool OperateCore(EditDimensionElementOperation operation, OperationElementModifier modifier)
		{
			EditDimensionHitTestResult result = operation.HitTestResult;
			// Length and angle both start from the current vector, and only the one named by the
			// dimension's purpose is replaced by the edited value.
			double value = this.Line.Vector.Length;
			double angleValue = this.Line.Vector.Angle;
			
			switch(operation.Dimension.Purpose){
				case DimensionPurpose.SignedAngle:
					// An angle edit always uses the End case, which falls through the switch below
					// and keeps the origin, so the line turns about its start point.
					result = EditDimensionHitTestResult.End;
					angleValue = operation.EditedValue;
					break;
				case DimensionPurpose.Length:
					value = operation.EditedValue;
					break;
			}
			
			// The new vector is rebuilt from polar form; for example, length 5 and angle 0 give
			// vector (5,0).
			Vector2 vector = Vector2.PolarVector(value, angleValue);
			
			// The hit-test result decides which point stays fixed: Middle keeps the centre, Start
			// keeps the end point, and End or any other value keeps the origin. For example,
			// origin (0,0) with vector (3,4) edited to length 10 at Middle gives vector (6,8),
			// centre (1.5,2) and new origin (-1.5,-2).
			switch(result){
				case EditDimensionHitTestResult.Middle:
					// Center and End are read before Line.Vector is replaced below; doing the
					// replacement first would take them from the new vector and move the point
					// that should stay fixed.
					Line.Origin = Line.Center - vector / 2d;
					break;
				case EditDimensionHitTestResult.Start:
					Line.Origin = Line.End - vector;
					break;
			}
			
			Line.Vector = vector;
			
			return true;
		}
		
		protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			Element addElement;
			
			// Without the cloning flag, the element adds itself as the result; with it, an
			// independent copy is added instead.
			if (!operation.ClonesStandardElement)
				addElement = this;
			else
				addElement = this.Clone();
			
			operation.AddElement(addElement);
			
			return true;
		}
		
		protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
		{
			// All values are taken in element coordinates and formatted with the coordinate,
			// length and signed-angle notations the operation supplies.
			Vector2 start = this.Line.Start;
			
			Vector2 end = this.Line.End;
			
			double vectorLength = this.Line.Vector.Length;
			
			double angle = this.Line.Vector.Angle;
			
			OutputNotation coordinateNotation = operation.GetNotation(NotationPurpose.Coordinate);
			OutputNotation lengthNotation = operation.GetNotation(NotationPurpose.Length);
			OutputNotation angleNotation = operation.GetNotation(NotationPurpose.SignedAngle);
			
			string startX = coordinateNotation.ToString((object)start.X);
			string startY = coordinateNotation.ToString((object)start.Y);
			
			string endX = coordinateNotation.ToString((object)end.X);
			string endY = coordinateNotation.ToString((object)end.Y);
			
			string length = lengthNotation.ToString((object)vectorLength);
			string angleValue = angleNotation.ToString((object)angle);
			
			// After a header entry, the layer, figure and the three pen values are added, then the
			// formatted start X and Y, end X and Y, length and angle.
			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 2), GeneratedInternalTypeHelper.DecodeString("", 2));
			
			operation.AddLayerInformation(this.Header.Layer);
			
			operation.AddFigureInformation(modifier);
			
			operation.AddPenThicknessInformation(this.PenThickness);
			
			operation.AddPenDashStyleInformation(this.PenDashStyle);
			operation.AddPenColorInformation(this.PenColor);
			
			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 2), startX);
			
			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 2), startY);
			
			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 2), endX);
			
			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 2), endY);
			
			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 2), length);
			
			operation.AddInformation(GeneratedInternalTypeHelper.DecodeString("", 2), angleValue);
			
			return true;
		}
		/// <summary>
		/// Each obsolete Operate overload below only forwards to the OperateCore overload with the
		/// same operation type and returns its result; the attributes hide them from the editor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
		protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
		protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
		protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
		protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
		protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[Obsolete("OperateCore(GetEditDimensionsElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetEditDimensionsElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(EditDimensionElementOperation,OperationElementModifier )")]
		protected bool Operate(EditDimensionElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
		protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
		protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		/// <summary>
		/// Central dispatch: the operation is tested against each supported type in turn and passed
		/// to the first matching typed overload; because the tests run in order, an operation type
		/// that derives from another listed type must appear earlier to reach its own handler.
		/// </summary>
		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			GetBoundsElementOperation getBoundsElementOperation = operation as GetBoundsElementOperation;
			if (getBoundsElementOperation != null)
				return this.OperateCore(getBoundsElementOperation, modifier);
			
			GetPensElementOperation getPensElementOperation = operation as GetPensElementOperation;
			if (getPensElementOperation != null)
				return this.OperateCore(getPensElementOperation, modifier);
			
			SetPenElementOperation setPenElementOperation = operation as SetPenElementOperation;
			if (setPenElementOperation != null)
				return this.OperateCore(setPenElementOperation, modifier);
			
			EnumeratePrimitives2DElementOperation enumeratePrimitives2DElementOperation = operation as EnumeratePrimitives2DElementOperation;
			if (enumeratePrimitives2DElementOperation != null)
				return this.OperateCore(enumeratePrimitives2DElementOperation, modifier);
			
			HitTestElementOperation hitTestElementOperation = operation as HitTestElementOperation;
			if (hitTestElementOperation != null)
				return this.OperateCore(hitTestElementOperation, modifier);
			
			ChangeCoordinateSystem2DElementOperation changeCoordinateSystem2DElementOperation = operation as ChangeCoordinateSystem2DElementOperation;
			if (changeCoordinateSystem2DElementOperation != null)
				return this.OperateCore(changeCoordinateSystem2DElementOperation, modifier);
			
			TranslateElementOperation translateElementOperation = operation as TranslateElementOperation;
			if (translateElementOperation != null)
				return this.OperateCore(translateElementOperation, modifier);
			
			ScaleElementOperation scaleElementOperation = operation as ScaleElementOperation;
			if (scaleElementOperation != null)
				return this.OperateCore(scaleElementOperation, modifier);
			
			Transform2DElementOperation transform2DElementOperation = operation as Transform2DElementOperation;
			if (transform2DElementOperation != null)
				return this.OperateCore(transform2DElementOperation, modifier);
			
			GetGeometriesElementOperation getGeometriesElementOperation = operation as GetGeometriesElementOperation;
			if (getGeometriesElementOperation != null)
				return this.OperateCore(getGeometriesElementOperation, modifier);
			
			SetGeometriesElementOperation setGeometriesElementOperation = operation as SetGeometriesElementOperation;
			if (setGeometriesElementOperation != null)
				return this.OperateCore(setGeometriesElementOperation, modifier);
			
			GetTrackersElementOperation getTrackersElementOperation = operation as GetTrackersElementOperation;
			if (getTrackersElementOperation != null)
				return this.OperateCore(getTrackersElementOperation, modifier);
			
			TrackElementOperation trackElementOperation = operation as TrackElementOperation;
			if (trackElementOperation != null)
				return this.OperateCore(trackElementOperation, modifier);
			
			GetEditDimensionsElementOperation getEditDimensionsElementOperation = operation as GetEditDimensionsElementOperation;
			if (getEditDimensionsElementOperation != null)
				return this.OperateCore(getEditDimensionsElementOperation, modifier);
			
			EditDimensionElementOperation editDimensionElementOperation = operation as EditDimensionElementOperation;
			if (editDimensionElementOperation != null)
				return this.OperateCore(editDimensionElementOperation, modifier);
			
			DisassembleElementOperation disassembleElementOperation = operation as DisassembleElementOperation;
			if (disassembleElementOperation != null)
				return this.OperateCore(disassembleElementOperation, modifier);
			
			GetInformationElementOperation getInformationElementOperation = operation as GetInformationElementOperation;
			if (getInformationElementOperation != null)
				return this.OperateCore(getInformationElementOperation, modifier);
			
			// Operation types this element does not handle are passed to the base implementation.
			return base.OperateCore(operation, modifier);
		}
		private void Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
		{
			// Direct2D1 follows the same pen-then-fragment steps as the other 2D backends.
			ElementPenFragmentDirect2D1 pen = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor);
			
			if (pen == null){
				return;
			}
			
			
			Matrix2D? matrix2D = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			LineElementDrawFragmentDirect2D1 loc = new LineElementDrawFragmentDirect2D1(pen, matrix2D, this.Line);
			context.AddFragment(loc);
		}
		
		
		/// <summary>
		/// Direct3D9 path: like Direct3D11 it draws with the assistant pen colour and the
		/// element-to-world 3D matrix, but the fragment also needs shared resources fetched from
		/// the model.
		/// </summary>
		private void Draw(ElementDrawContextDirect3D9 context, OperationElementModifier modifier)
		{
			Model model = context.Model;

			Color color = context.GetAssistantPenColor();
			
			// A fully transparent colour ends the method before any resources are fetched.
			if (color.A == 0){
				return;
			}
		
			Matrix4? matrix3D = OperationElementModifier.GetElementToWorldMatrix3D(modifier);
			ElementTypeResourceCollection elementTypeResourceCollection = model.ElementTypeResources;
			// Two resources are fetched by type from the model's element-type resource collection,
			// one shared by 2D elements and one for lines, and both are handed to the fragment.
			Common2DElementTypeResourceDirect3D9 common2DElementTypeResourceDirect3D = elementTypeResourceCollection.GetItem<Common2DElementTypeResourceDirect3D9>();
			Line2DElementTypeResourceDirect3D9 line2DElementTypeResourceDirect3D = elementTypeResourceCollection.GetItem<Line2DElementTypeResourceDirect3D9>();
			Line2DElementDrawFragmentDirect3D9 loc = new Line2DElementDrawFragmentDirect3D9(common2DElementTypeResourceDirect3D, line2DElementTypeResourceDirect3D, color, matrix3D, this.Line);
			context.AddFragment(loc);
		}
	}
}
