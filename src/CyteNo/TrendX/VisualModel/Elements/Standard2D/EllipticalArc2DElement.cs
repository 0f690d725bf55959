/*
 * Models a pen-stroked elliptical arc as a document element, keeping three pen codes and one
 * EllipticalArc2D value. The public Draw picks the matching rendering back end by the context's
 * type and queues one arc fragment built from a pen and the element-to-section matrix. The general
 * OperateCore tries each supported operation type in turn and forwards it to the typed overload,
 * which reads or edits the arc and pen fields. Unmatched operations go to the base class. SaveCore
 * and LoadCore store the same fields as XML attributes, and both treat zero as the default for the
 * pen codes.
 */
using System;
using System.Xml;
using System.ComponentModel;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public class EllipticalArc2DElement:Element
	{
		/// <summary>
		/// Pen codes are handed unchanged to each back end's CreatePen. A value of zero is the
		/// default, so SaveCore omits it and LoadCore restores it when the attribute is absent.
		/// </summary>
		public uint PenThickness;
		public uint PenDashStyle;
		public uint PenColor;
		/// <summary>
		/// Sole geometry of the element. Drawing, bounds, trackers, dimensions and transforms all
		/// read or change this field directly.
		/// </summary>
		public EllipticalArc2D EllipticalArc;
		private void Draw(ElementDrawContextDirect3D112D context,OperationElementModifier modifier)
		{
			ElementPenFragmentDirect3D112D pen;
			// A null pen ends the draw without adding a fragment, so the element draws nothing in
			// this context.
			if(null==(pen=context.CreatePen(this.States,this.PenThickness,this.PenDashStyle,this.PenColor)))
				return;
			// A null matrix is passed through as is, so the fragment receives the arc in element
			// coordinates with no transform.
			Matrix2D?matrix=OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			EllipticalArcElementDrawFragmentDirect3D112D fragment=
				new EllipticalArcElementDrawFragmentDirect3D112D(
					pen,
					matrix,
					this.EllipticalArc
					);
			context.AddFragment(fragment);
		}
		private void Draw(ElementDrawContextGdi2D context,OperationElementModifier modifier)
		{
			ElementPenFragmentGdi2D pen;
			// Same flow as the other back ends: create the pen, stop on null, then queue one
			// fragment with the optional matrix.
			if(null==(pen=context.CreatePen(this.States,this.PenThickness,this.PenDashStyle,this.PenColor)))
				return;
			Matrix2D?matrix=OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			EllipticalArcElementDrawFragmentGdi2D fragment=
				new EllipticalArcElementDrawFragmentGdi2D(
					pen,
					matrix,
					this.EllipticalArc
					);
			context.AddFragment(fragment);
		}
		private void Draw(ElementDrawContextDirect2D1 context,OperationElementModifier modifier)
		{
			ElementPenFragmentDirect2D1 pen;
			if(null==(pen=context.CreatePen(this.States,this.PenThickness,this.PenDashStyle,this.PenColor)))
				return;
			Matrix2D?matrix=OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			EllipticalArcElementDrawFragmentDirect2D1 fragment=
				new EllipticalArcElementDrawFragmentDirect2D1(
					pen,
					matrix,
					this.EllipticalArc
					);
			context.AddFragment(fragment);
		}
		private void Draw(ElementDrawContextWpf2D context,OperationElementModifier modifier)
		{
			ElementPenFragmentWpf2D pen;
			if(null==(pen=context.CreatePen(this.States,this.PenThickness,this.PenDashStyle,this.PenColor)))
				return;
			Matrix2D?matrix=OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			EllipticalArcElementDrawFragmentWpf2D fragment=
				new EllipticalArcElementDrawFragmentWpf2D(
					pen,
					matrix,
					this.EllipticalArc
					);
			context.AddFragment(fragment);
		}
		/// <summary>
		/// Full constructor used by CloneCore. It copies every field, and the base receives
		/// factory, states and header.
		/// </summary>
		protected EllipticalArc2DElement(
			ElementFactory factory,
			ElementStates states,ElementHeader header,
			uint penThickness,uint penDashStyle,uint penColor,
			EllipticalArc2D ellipticalArc
			):base(factory,states,header)
		{
			this.PenThickness=penThickness;
			this.PenDashStyle=penDashStyle;
			this.PenColor=penColor;
			this.EllipticalArc=ellipticalArc;
		}
		/// <summary>
		/// Leaves the pen codes at zero and the arc at its default value. LoadCore or a caller
		/// fills them in later.
		/// </summary>
		protected EllipticalArc2DElement(ElementFactory factory):base(factory)
		{
		}
		/// <summary>
		/// Parameterless form used to create a fresh element. It binds the element to the shared
		/// factory instance.
		/// </summary>
		public EllipticalArc2DElement():this(EllipticalArc2DElementFactory.Instance)
		{
		}
		protected override Element CloneCore()
		{
			// The new element receives the same factory, states, header, pen codes and arc value
			// as this one.
			return new EllipticalArc2DElement(this.Factory,this.States,this.Header,this.PenThickness,this.PenDashStyle,this.PenColor,this.EllipticalArc);
		}
		protected override void SaveCore(DocumentStorer storer,XmlElement element)
		{
			base.SaveCore(storer,element);
			// Only non-zero pen codes are written. LoadCore resets all three to zero first, so a
			// skipped attribute reads back as the same value.
			if(0!=this.PenThickness)
				element.SetAttribute("PenThickness",this.PenThickness.ToString());
			if(0!=this.PenDashStyle)
				element.SetAttribute("PenDashStyle",this.PenDashStyle.ToString());
			if(0!=this.PenColor)
				element.SetAttribute("PenColor",this.PenColor.ToString());
			// The arc is always written, as its ToString text, which LoadCore reads back with
			// EllipticalArc2D.TryParse.
			element.SetAttribute(
				"EllipticalArc",
				EllipticalArc.ToString()
				);
		}
		protected override void LoadCore(DocumentLoader loader,XmlElement element)
		{
			base.LoadCore(loader,element);
			// Fields are reset before the attributes are scanned, so a missing attribute gives
			// zero pens or a default arc rather than stale values.
			this.PenThickness=this.PenDashStyle=this.PenColor=0;
			this.EllipticalArc=new EllipticalArc2D();
			// Names are fetched once so that each attribute can be matched by reference instead of
			// by string comparison. This needs the loader to return the same atomized instances
			// that the XML document uses for its attribute names.
			object
				PenThickness_name=loader.GetAtomizedName("PenThickness"),
				PenDashStyle_name=loader.GetAtomizedName("PenDashStyle"),
				PenColor_name=loader.GetAtomizedName("PenColor"),
				EllipticalArc_name=loader.GetAtomizedName("EllipticalArc");
			foreach(XmlAttribute attribute in element.Attributes)
			{
				object name=attribute.Name;
				string value=attribute.Value;
				// An attribute that matches none of the four names is ignored here. The base
				// LoadCore has already handled its own attributes.
				if(object.ReferenceEquals(name,PenThickness_name))
				{
					// TryParse writes zero into the field when it fails, so unparsable text has
					// the same effect as a missing attribute.
					if(!uint.TryParse(value,out this.PenThickness))
						continue;
					continue;
				}
				if(object.ReferenceEquals(name,PenDashStyle_name))
				{
					if(!uint.TryParse(value,out this.PenDashStyle))
						continue;
					continue;
				}
				if(object.ReferenceEquals(name,PenColor_name))
				{
					if(!uint.TryParse(value,out this.PenColor))
						continue;
					continue;
				}
				if(object.ReferenceEquals(name,EllipticalArc_name))
				{
					EllipticalArc2D EllipticalArc;
					// The parse goes into a local so that bad text keeps the default arc set above
					// instead of overwriting it.
					if(!EllipticalArc2D.TryParse(value,out EllipticalArc))
						continue;
					this.EllipticalArc=EllipticalArc;
					continue;
				}
			}
		}
		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			const string identifier="EllipticalArc2DElement";
			// Writes one paragraph for the pen codes and one for the arc, under the same
			// identifier, after the base output.
			documentator.AddParagraph(identifier,this.PenThickness,this.PenDashStyle,this.PenColor);
			documentator.AddParagraph(identifier,this.EllipticalArc);
		}
		public override void Draw(ElementDrawContext context,OperationElementModifier modifier)
		{
			base.Draw(context,modifier);
			// The context types are tested in a fixed order and only the first match draws. A
			// context of any other type gets only what base.Draw adds.
			if(context is ElementDrawContextDirect3D112D)
				this.Draw((ElementDrawContextDirect3D112D)context,modifier);
			else
			if(context is ElementDrawContextDirect2D1)
				this.Draw((ElementDrawContextDirect2D1)context,modifier);
			else
			if(context is ElementDrawContextWpf2D)
				this.Draw((ElementDrawContextWpf2D)context,modifier);
			else
			if(context is ElementDrawContextGdi2D)
				this.Draw((ElementDrawContextGdi2D)context,modifier);
		}
		/// <summary>
		/// Reports two boxes. The easy box covers just the arc. The exact box is the same box
		/// widened to take in the center, and it is used for the EqualizedRectangle and ViewingBox
		/// purposes.
		/// </summary>
		protected bool OperateCore(GetBoundsElementOperation operation,OperationElementModifier modifier)
		{
			// A null matrix means no transform, and the untransformed bounds are used.
			Matrix2D?matrix=operation.GetMatrix2D(modifier);
			bool requiresExact=operation.RequiresExact;

			EllipticalArc2D ellipticalArc=this.EllipticalArc;

			ElementBoundsPurpose clearPurpose=ElementBoundsPurpose.EqualizedRectangle|ElementBoundsPurpose.ViewingBox;
			// The other purpose bits come from the fixed mask with the two clearPurpose bits
			// removed, so each purpose gets exactly one of the two boxes.
			ElementBoundsPurpose setPurpose=(ElementBoundsPurpose)(0x1000F&~(int)clearPurpose);

			Rect2D easy,exact;
			if(requiresExact)
			{
				if(!matrix.HasValue)
				{
					// Exact requests use Bounds, and other requests use the cheaper RoughBounds.
					// Both cases add the center to the exact box in the same way.
					easy=exact=ellipticalArc.Bounds;
					exact.Unite(ellipticalArc.Center);
				}
				else
				{
					easy=exact=ellipticalArc.GetTransformedBounds(matrix.Value);
					// The center is transformed with the same matrix as the bounds, so both boxes
					// stay in one coordinate system.
					exact.Unite(Vector2.TransformPoint(ellipticalArc.Center,matrix.Value));
				}
			}
			else
			{
				if(!matrix.HasValue)
				{
					easy=exact=ellipticalArc.RoughBounds;
					exact.Unite(ellipticalArc.Center);
				}
				else
				{
					easy=exact=ellipticalArc.GetTransformedRoughBounds(matrix.Value);
					exact.Unite(Vector2.TransformPoint(ellipticalArc.Center,matrix.Value));
				}
			}
			{
				operation.SetBounds(easy,setPurpose,requiresExact,false);
				operation.SetBounds(exact,clearPurpose,requiresExact,false);
			}
			return true;
		}
		protected bool OperateCore(GetPensElementOperation operation,OperationElementModifier modifier)
		{
			// Reports this element's single pen as one entry.
			operation.Add(this.PenThickness,this.PenDashStyle,this.PenColor);
			return true;
		}
		protected bool OperateCore(SetPenElementOperation operation,OperationElementModifier modifier)
		{
			// The operation may overwrite any of the three codes through the refs. Whatever it
			// writes becomes the element's pen.
			operation.Apply(ref this.PenThickness,ref this.PenDashStyle,ref this.PenColor);
			return true;
		}
		protected bool OperateCore(EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier)
		{
			return operation.Act(modifier,this.EllipticalArc);
		}
		protected bool OperateCore(HitTestElementOperation operation,OperationElementModifier modifier)
		{
			// Hit testing is handed to the shared 2D implementer, which is given this element.
			return HitTest2DElementImplementer.Operate(operation,modifier,this);
		}
		protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation,OperationElementModifier modifier)
		{
			// Without an actual matrix the operation reports failure and the arc stays unchanged.
			Matrix2D?matrix=operation.GetActualMatrix(modifier);
			if(!matrix.HasValue)
				return false;
			Matrix2D Matrix=matrix.Value;

			this.EllipticalArc.Transform(Matrix);

			return true;
		}
		protected bool OperateCore(TranslateElementOperation operation,OperationElementModifier modifier)
		{
			Vector2 vector=operation.GetTranslationVector2D(modifier);

			// Works on the field through a ref so that only the center moves. Radius, angle and
			// trim are kept, and nothing is assigned back afterwards.
			ref EllipticalArc2D ellipticalArc=ref this.EllipticalArc;
			ellipticalArc.Center+=vector;
			return true;
		}
		protected bool OperateCore(ScaleElementOperation operation,OperationElementModifier modifier)
		{
			Matrix2D scaling=operation.GetScalingMatrix2D(modifier);

			// Scaling goes through the same arc Transform as the general and coordinate-system
			// transforms, only with the scaling matrix.
			this.EllipticalArc.Transform(scaling);

			return true;
		}
		protected bool OperateCore(Transform2DElementOperation operation,OperationElementModifier modifier)
		{
			Matrix2D matrix=operation.GetActualMatrix(modifier);

			this.EllipticalArc.Transform(matrix);

			return true;
		}
		protected bool OperateCore(GetGeometriesElementOperation operation,OperationElementModifier modifier)
		{
			// Adds the arc as the only geometry, which SetGeometries expects to read back first.
			operation.Geometries.Add(this.EllipticalArc);
			return true;
		}
		protected bool OperateCore(SetGeometriesElementOperation operation,OperationElementModifier modifier)
		{
			object o;
			{
				// Takes the first entry and removes it from the list even when it is not an arc.
				// This lets callers feed one list through several elements in order. The list must
				// hold at least one entry.
				o=operation.Geometries[0];
				operation.Geometries.RemoveAt(0);
			}
			if(o is EllipticalArc2D)
			{
				this.EllipticalArc=(EllipticalArc2D)o;
				return true;
			}
			// A non-arc entry is consumed but rejected, and the current arc is kept.
			return false;
		}
		protected bool OperateCore(GetTrackersElementOperation operation,OperationElementModifier modifier)
		{
			Matrix2D?matrix;
			// Tracker points are laid out in the arc's unrotated frame. The rotation about the
			// center is then folded into the matrix, and it is left out when the angle is zero.
			if(EllipticalArc.Angle!=0)
				matrix=Matrix2D.RotationAt(EllipticalArc.Angle,EllipticalArc.Center);
			else
				matrix=null;
			Matrix2D? elementToSection=OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			// With both matrices present, the product is used. With only one present, that one is
			// used. With neither, the result is null and the points are used as they are.
			matrix=matrix.HasValue&&elementToSection.HasValue?matrix.Value*elementToSection.Value:matrix??elementToSection;
			// Tags 0 to 3 of the rectangular trackers mark the +X, +Y, −X and −Y radius ends.
			// TrackElementOperation relies on this numbering.
			TrackerType type=TrackerType.RectangularCentered;
			uint index=0;
			Vector2 point=EllipticalArc.Center;
			point.X+=EllipticalArc.Radius.X;
			operation.AddTracker(matrix,type,point,index++);

			point=EllipticalArc.Center;
			point.Y+=EllipticalArc.Radius.Y;
			operation.AddTracker(matrix,type,point,index++);

			point=EllipticalArc.Center;
			point.X-=EllipticalArc.Radius.X;
			operation.AddTracker(matrix,type,point,index++);

			point=EllipticalArc.Center;
			point.Y-=EllipticalArc.Radius.Y;
			operation.AddTracker(matrix,type,point,index++);

			// The tag counter restarts because each tracker type is matched by type and tag
			// together. The round tracker at the center has tag 0.
			type=TrackerType.RoundCentered;
			point=EllipticalArc.Center;
			index=0;
			operation.AddTracker(matrix,type,point,index++);

			{
				type=TrackerType.Moving;
				Vector2 referencePoint;
				TrackerReferenceType referenceType=TrackerReferenceType.Vector;
				// Rotation handle placed a third of the X radius out from the center, with the
				// center as its vector reference. For example, center (10,0) and radius X of 6 put
				// it at (12,0) before rotation.
				point=referencePoint=EllipticalArc.Center;
				point.X+=EllipticalArc.Radius.X/3;
				index=0;
				operation.AddTracker(matrix,type,point,index++,referencePoint,referenceType);
			}
			return true;
		}
		protected bool OperateCore(TrackElementOperation operation,OperationElementModifier modifier)
		{
			Vector2 oldPoint,vector;
			{
				oldPoint=(Vector2)operation.Tracker.Point;
				vector=(Vector2)operation.Vector;
			}
			// Both the tracker point and the drag vector are brought back into element
			// coordinates, the inverse of the matrix used in GetTrackersElementOperation.
			Matrix2D?matrix=OperationElementModifier.GetSectionToElementMatrix2D(modifier);
			if(matrix.HasValue)
			{
				oldPoint.TransformPoint(matrix.Value);
				vector.TransformVector(matrix.Value);
			}
			Vector2 point=oldPoint+vector;
			// Undoing the arc's rotation about its center puts the dragged point into the same
			// unrotated frame in which the tracker points were laid out.
			point.RotateAt(-EllipticalArc.Angle,EllipticalArc.Center);
			TrackerType type=operation.Tracker.Type;
			// All edits go to this local, and it is assigned back to the field only at the end.
			// The return-false paths therefore leave the element as it was.
			EllipticalArc2D ellipticalArc=this.EllipticalArc;
			uint index=operation.Tracker.Tag;
			switch(type)
			{
				case TrackerType.RectangularCentered:
				{
					switch(index)
					{
						case 0:
						{
							// Dragging the +X end past the center gives a negative offset. The
							// angle then turns by Pi and the radius becomes its absolute value.
							// For example, with center (0,0) and angle 0, a drag to x = −3 gives
							// angle Pi and radius X of 3.
							ellipticalArc.Radius.X=(point-ellipticalArc.Center).X;
							if(ellipticalArc.Radius.X<0)
								ellipticalArc.Angle=AngleType.Regulate(ellipticalArc.Angle+AngleType.Pi);
							ellipticalArc.Radius.X=System.Math.Abs(ellipticalArc.Radius.X);
							break;
						}
						case 1:
						case 3:
						{
							// The Y ends use the absolute offset only and never flip the angle, so
							// tags 1 and 3 behave the same.
							ellipticalArc.Radius.Y=(point-ellipticalArc.Center).Y;
							ellipticalArc.Radius.Y=System.Math.Abs(ellipticalArc.Radius.Y);
							break;
						}
						case 2:
						{
							// Mirror of tag 0. The −X end normally gives a negative offset, so a
							// positive offset means the drag crossed the center, and the angle
							// turns by Pi.
							ellipticalArc.Radius.X=(point-ellipticalArc.Center).X;
							if(ellipticalArc.Radius.X>0)
								ellipticalArc.Angle=AngleType.Regulate(ellipticalArc.Angle+AngleType.Pi);
							ellipticalArc.Radius.X=System.Math.Abs(ellipticalArc.Radius.X);
							break;
						}
					}
					// A radius that is effectively zero rejects the whole drag and keeps the
					// previous arc.
					if(RealType.IsTiny(ellipticalArc.Radius.X))
						return false;
					if(RealType.IsTiny(ellipticalArc.Radius.Y))
						return false;
					break;
				}
				case TrackerType.RoundCentered:
				{
					// Moving the center uses only the converted drag vector, so the radii and
					// angle stay as they were.
					ellipticalArc.Center+=vector;
					break;
				}
				case TrackerType.Moving:
				{
					// Uses the dragged point before the rotation was undone, so the new angle is
					// the real direction from the center. For example, a drag to a point straight
					// above the center sets the angle to that vector's angle, Pi/2 when angles are
					// measured counterclockwise from +X.
					Vector2 v=oldPoint+vector-EllipticalArc.Center;
					ellipticalArc.Angle=v.Angle;
					break;
				}
				default:
					// Trackers of any other type are rejected and nothing is assigned back.
					return false;
			}
			this.EllipticalArc=ellipticalArc;
			return true;
		}
		protected bool OperateCore(GetEditDimensionsElementOperation operation,OperationElementModifier modifier)
		{
			Matrix2D?matrix=OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			const string identifier="EllipticalArc2DElement";
			// The start point dimension is located at the arc's Start, and Start minus Center
			// gives its direction. Its value is Trim.Start.
			operation.AddPointDimension(DimensionPurpose.EllipticalArc2DStartPoint,identifier,EllipticalArc.Trim.Start,true,true,0,matrix,EllipticalArc.Start,EllipticalArc.Start-EllipticalArc.Center);
			// The trim dimension edits Trim.Size within −2π to 2π, so the span may run either way
			// but never beyond a full turn.
			operation.AddArcDimension(DimensionPurpose.EllipticalArc2DTrim,identifier,EllipticalArc.Trim.Size,-AngleType.Pi*2,AngleType.Pi*2,false,0,matrix,EllipticalArc);
			return true;
		}
		protected bool OperateCore(EditDimensionElementOperation operation,OperationElementModifier modifier)
		{
			switch(operation.Dimension.Purpose)
			{
				case DimensionPurpose.EllipticalArc2DStartPoint:
				{
					// The start point edit writes the new value straight into Trim.Origin on the
					// field, so the size stays the same.
					EllipticalArc.Trim.Origin=operation.EditedValue;
					break;
				}
				case DimensionPurpose.EllipticalArc2DTrim:
				{
					switch(operation.HitTestResult)
					{
						case EditDimensionHitTestResult.HeadPoint:
						{
							// Dragging the head shifts the origin back by half the change in size.
							// For example, growing the size from 1.0 to 1.5 lowers the origin by
							// 0.25.
							EllipticalArc.Trim.Origin-=(operation.EditedValue-this.EllipticalArc.Trim.Size)/2;
							break;
						}
						case EditDimensionHitTestResult.TailPoint:
						{
							// Dragging the tail shifts the origin back by the full change in size.
							// For example, 1.0 to 1.5 lowers the origin by 0.5.
							EllipticalArc.Trim.Origin-=(operation.EditedValue-this.EllipticalArc.Trim.Size);
							break;
						}
					}
					// The new size is set after the origin shift, because both shifts read the old
					// size. Any other hit result changes only the size.
					EllipticalArc.Trim.Size=operation.EditedValue;
					break;
				}
			}
			return true;
		}
		protected bool OperateCore(DisassembleElementOperation operation,OperationElementModifier modifier)
		{
			// The element itself or a clone of it is handed over, depending on
			// ClonesStandardElement. An elliptical arc has no smaller parts to split into.
			Element element=operation.ClonesStandardElement?Clone():this;
			operation.AddElement(element);
			return true;
		}
		protected bool OperateCore(GetInformationElementOperation operation,OperationElementModifier modifier)
		{
			const string scopeName="EllipticalArc2DElement";
			// Location notation formats the center, figure notation the radii, angle notation the
			// rotation and the trim start, and angle size notation the trim size.
			OutputNotation notation=operation.GetNotation(NotationPurpose.Location),notation2=operation.GetNotation(NotationPurpose.Figure),notation3=operation.GetNotation(NotationPurpose.Angle);
			OutputNotation notation4=operation.GetNotation(NotationPurpose.AngleSize);

			string
				valueX1=notation.ToString(this.EllipticalArc.Center.X),
				valueY1=notation.ToString(this.EllipticalArc.Center.Y),

			valueX2=notation2.ToString(this.EllipticalArc.Radius.X),
			valueY2=notation2.ToString(this.EllipticalArc.Radius.Y);
			string value3=notation3.ToString(this.EllipticalArc.Angle);

			string value5=notation3.ToString(this.EllipticalArc.Trim.Start);

			string value2=notation4.ToString(this.EllipticalArc.Trim.Size);

			// The entries are added in a fixed order: header, layer, figure and pen details, then
			// center X and Y, radius X and Y, angle, trim start and trim size.
			operation.AddInformation(scopeName,scopeName);
			operation.AddLayerInformation(this.Header.Layer);
			operation.AddFigureInformation(modifier);
			operation.AddPenThicknessInformation(this.PenThickness);
			operation.AddPenDashStyleInformation(this.PenDashStyle);
			operation.AddPenColorInformation(this.PenColor);

			operation.AddInformation(scopeName,valueX1);
			operation.AddInformation(scopeName,valueY1);

			operation.AddInformation(scopeName,valueX2);
			operation.AddInformation(scopeName,valueY2);
			operation.AddInformation(scopeName,value3);

			operation.AddInformation(scopeName,value5);

			operation.AddInformation(scopeName,value2);
			return true;
		}
		/// <summary>
		/// These Operate overloads are hidden from editors and marked obsolete. Each one only
		/// forwards to the matching OperateCore overload with the same arguments.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
		protected bool Operate(GetBoundsElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
		protected bool Operate(GetPensElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
		protected bool Operate(SetPenElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
		protected bool Operate(EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
		protected bool Operate(HitTestElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
		protected bool Operate(ChangeCoordinateSystem2DElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
		protected bool Operate(TranslateElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
		protected bool Operate(ScaleElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
		protected bool Operate(Transform2DElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
		protected bool Operate(GetGeometriesElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
		protected bool Operate(SetGeometriesElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
		protected bool Operate(GetTrackersElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
		protected bool Operate(TrackElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(GetEditDimensionsElementOperation,OperationElementModifier )")]
		protected bool Operate(GetEditDimensionsElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(EditDimensionElementOperation,OperationElementModifier )")]
		protected bool Operate(EditDimensionElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
		protected bool Operate(DisassembleElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
		protected bool Operate(GetInformationElementOperation operation,OperationElementModifier modifier)
		{
			return this.OperateCore(operation,modifier);
		}
		/// <summary>
		/// Each supported type is tried in the listed order with as, and the first match handles
		/// the operation. If one operation type derives from another, placement in this chain
		/// decides which overload runs. Anything unmatched goes to base.OperateCore.
		/// </summary>
		protected override bool OperateCore(ElementOperation operation,OperationElementModifier modifier)
		{
			GetBoundsElementOperation getBoundsElementOperation;
			GetPensElementOperation getPensElementOperation;
			SetPenElementOperation setPenElementOperation;
			EnumeratePrimitives2DElementOperation enumeratePrimitives2DElementOperation;
			HitTestElementOperation hitTestElementOperation;
			ChangeCoordinateSystem2DElementOperation changeCoordinateSystem2DElementOperation;
			TranslateElementOperation translateElementOperation;
			ScaleElementOperation scaleElementOperation;
			Transform2DElementOperation transform2DElementOperation;
			GetGeometriesElementOperation getGeometriesElementOperation;
			SetGeometriesElementOperation setGeometriesElementOperation;
			GetTrackersElementOperation getTrackersElementOperation;
			TrackElementOperation trackElementOperation;
			GetEditDimensionsElementOperation getEditDimensionsElementOperation;
			EditDimensionElementOperation editDimensionElementOperation;
			DisassembleElementOperation disassembleElementOperation;
			GetInformationElementOperation getInformationElementOperation;
			return
				null!=(getBoundsElementOperation=operation as GetBoundsElementOperation)?
					this.OperateCore(getBoundsElementOperation,modifier):
				null!=(getPensElementOperation=operation as GetPensElementOperation)?
					this.OperateCore(getPensElementOperation,modifier):
				null!=(setPenElementOperation=operation as SetPenElementOperation)?
					this.OperateCore(setPenElementOperation,modifier):
				null!=(enumeratePrimitives2DElementOperation=operation as EnumeratePrimitives2DElementOperation)?
					this.OperateCore(enumeratePrimitives2DElementOperation,modifier):
				null!=(hitTestElementOperation=operation as HitTestElementOperation)?
					this.OperateCore(hitTestElementOperation,modifier):
				null!=(changeCoordinateSystem2DElementOperation=operation as ChangeCoordinateSystem2DElementOperation)?
					this.OperateCore(changeCoordinateSystem2DElementOperation,modifier):
				null!=(translateElementOperation=operation as TranslateElementOperation)?
					this.OperateCore(translateElementOperation,modifier):
				null!=(scaleElementOperation=operation as ScaleElementOperation)?
					this.OperateCore(scaleElementOperation,modifier):
				null!=(transform2DElementOperation=operation as Transform2DElementOperation)?
					this.OperateCore(transform2DElementOperation,modifier):
				null!=(getGeometriesElementOperation=operation as GetGeometriesElementOperation)?
					this.OperateCore(getGeometriesElementOperation,modifier):
				null!=(setGeometriesElementOperation=operation as SetGeometriesElementOperation)?
					this.OperateCore(setGeometriesElementOperation,modifier):
				null!=(getTrackersElementOperation=operation as GetTrackersElementOperation)?
					this.OperateCore(getTrackersElementOperation,modifier):
				null!=(trackElementOperation=operation as TrackElementOperation)?
					this.OperateCore(trackElementOperation,modifier):
				null!=(getEditDimensionsElementOperation=operation as GetEditDimensionsElementOperation)?
					this.OperateCore(getEditDimensionsElementOperation,modifier):
				null!=(editDimensionElementOperation=operation as EditDimensionElementOperation)?
					this.OperateCore(editDimensionElementOperation,modifier):
				null!=(disassembleElementOperation=operation as DisassembleElementOperation)?
					this.OperateCore(disassembleElementOperation,modifier):
				null!=(getInformationElementOperation=operation as GetInformationElementOperation)?
					this.OperateCore(getInformationElementOperation,modifier):
				base.OperateCore(operation,modifier);
		}
	}
}
