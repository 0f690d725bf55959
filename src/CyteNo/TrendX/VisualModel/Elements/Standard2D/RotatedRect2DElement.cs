/*
 * Represents a 2D element made of one rotated rectangle, a pen (thickness, dash style and color
 * stored as raw uints) and an optional material used as fill. Draw picks a backend path from the
 * runtime type of the draw context and queues a fragment. Editing, measuring and conversion
 * requests arrive as ElementOperation objects, which the final OperateCore override routes by type
 * to typed handlers; anything unmatched goes to the base class. SaveCore and LoadCore round-trip
 * the fields through XML attributes and one child element. A transform or geometry change that
 * cannot keep the shape as a rotated rectangle hands back a replacement element through the
 * operation instead of changing this one.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.UI2D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using System.Xml;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
	/// <summary>
	/// Each instance owns its Material. Clones and replacement elements get a cloned copy, never
	/// the same reference, so changing one element's fill leaves the other unchanged.
	/// </summary>
	public class RotatedRect2DElement: Element {

		#region Creation

		/// <summary>
		/// Used by CloneCore. It assigns every field, so the new element starts with the same pen
		/// values, the given material and the same rotated rect.
		/// </summary>
		protected RotatedRect2DElement( ElementFactory factory, ElementStates states, ElementHeader header, uint penThickness, uint penDashStyle, uint penColor, Material material, RotatedRect2D rotatedRect ) : base( factory, states, header ) {

			this.PenThickness = penThickness;
			this.PenDashStyle = penDashStyle;
			this.PenColor = penColor;
			this.Material = material;
			this.RotatedRect = rotatedRect;
		}

		/// <summary>
		/// Leaves the fields at their defaults: zero pen values, a null material and a default
		/// rotated rect. LoadCore or the caller fills them in later.
		/// </summary>
		protected RotatedRect2DElement( ElementFactory factory ) : base( factory ) {
		}

		/// <summary>
		/// Ties every publicly created instance to the shared factory singleton.
		/// </summary>
		public RotatedRect2DElement() : this( RotatedRect2DElementFactory.Instance ) {
		}

		#endregion

		/// <summary>
		/// Material is cloned so that later edits to the copy's fill do not reach this element; a
		/// null material stays null. RotatedRect is passed as it stands.
		/// </summary>
		protected override Element CloneCore() {

			return new RotatedRect2DElement(

				this.Factory,
				this.States,
				this.Header,
				this.PenThickness,
				this.PenDashStyle,
				this.PenColor,
				this.Material != null ? this.Material.Clone() : null,
				this.RotatedRect
			);
		}

		#region Draw methods

		private void DrawDirect3dCore( ElementDrawContextDirect3D112D context, OperationElementModifier modifier ) {

			// Either factory call can return null. The check below gives up only when both do, so
			// an outline-only or fill-only rectangle still draws.
			ElementPenFragmentDirect3D112D @pen = context.CreatePen( this.States, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material );
			ElementBrushFragmentDirect3D112D @brush = context.CreateMaterialBrush(
				modifier,
				this.States,
				this.Material,
				delegate( Matrix2D? curMatrix ) {
					// The brush calls this with the matrix it is applying. It gets exact
					// transformed bounds, or the untransformed Bounds when there is no matrix.
					return ( curMatrix != null ) ? this.RotatedRect.GetTransformedBounds( curMatrix.Value ) : this.RotatedRect.Bounds;
				}
			);
			if( @pen == null && @brush == null ) return;

			// A null matrix means no element-to-section transform. The fragment gets the
			// untransformed rect plus this matrix and applies the matrix itself.
			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );

			var @fragment = new RotatedRectElementDrawFragmentDirect3D112D(
				@brush,
				@pen,
				matrix,
				this.RotatedRect
			);

			context.AddFragment( @fragment );
		}

		private void DrawDirectXCore( ElementDrawContextDirect3D11 context, OperationElementModifier modifier ) {

			// The 3D path reduces the element to two colors and never uses pen thickness or dash
			// style. The rect's unrotated Rect and its Angle are passed separately to the
			// fragment.
			Color materialColor = context.GetMaterialColor( this.States, this.Material );
			Color penColor = context.GetAssistantPenColor( this.Material );
			// When both colors have zero alpha nothing would be visible, so no fragment is queued.
			if( materialColor.A == 0 && penColor.A == 0 ) return;
			Matrix4? matrix = OperationElementModifier.GetElementToWorldMatrix3D( modifier );

			var @fragment = new RectElementDrawFragmentDirect3D11(
				materialColor,
				penColor,
				matrix,
				this.RotatedRect.GetRect(),
				this.RotatedRect.Angle
			);

			context.AddFragment( @fragment );
		}

		private bool UpdateRender( ElementDrawContextGdi2D context, OperationElementModifier modifier ) {

			// Returns false at once when the context needs no render update for this material, so
			// DrawGdiCore goes on to draw normally.
			if( !context.NeedsUpdateRender( this.Material ) ) return false;

			// Reports rough bounds (requiresExact false) with no extra matrix. Returning true
			// makes DrawGdiCore skip fragment creation for this pass.
			Rect2D bounds = this.GetBounds( false, modifier, null );
			context.UpdateRender( bounds );

			return true;
		}

		private void DrawGdiCore( ElementDrawContextGdi2D context, OperationElementModifier modifier ) {

			// During a render-update pass this element only reports bounds and adds no fragment.
			if( this.UpdateRender( context, modifier ) ) return;
			ElementPenFragmentGdi2D @pen = context.CreatePen( this.States, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material );
			ElementBrushFragmentGdi2D @brush = context.CreateMaterialBrush(
				modifier,
				this.States,
				this.Material,
				delegate( Matrix2D? curMatrix ) {
					return ( curMatrix != null ) ? this.RotatedRect.GetTransformedBounds( curMatrix.Value ) : this.RotatedRect.Bounds;
				}
			);
			if( @pen == null && @brush == null ) return;

			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );

			var @fragment = new RotatedRectElementDrawFragmentGdi2D(
				@brush,
				@pen,
				matrix,
				this.RotatedRect
			);

			context.AddFragment( @fragment );
		}

		private bool UpdateRender( ElementDrawContextWpf2D context, OperationElementModifier modifier ) {

			// Same contract as the GDI overload: false lets DrawWpfCore draw; true means rough
			// bounds were reported and drawing is skipped.
			if( !context.NeedsUpdateRender( this.Material ) ) return false;

			Rect2D bounds = this.GetBounds( false, modifier, null );
			context.UpdateRender( bounds );

			return true;
		}

		private void DrawWpfCore( ElementDrawContextWpf2D context, OperationElementModifier modifier ) {

			// Skipped fragment creation while the WPF context is collecting update bounds, as in
			// the GDI path.
			if( this.UpdateRender( context, modifier ) ) return;
			ElementPenFragmentWpf2D @pen = context.CreatePen( this.States, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material );
			ElementBrushFragmentWpf2D @brush = context.CreateMaterialBrush(
				modifier,
				this.States,
				this.Material,
				delegate( Matrix2D? curMatrix ) {
					return ( curMatrix != null ) ? this.RotatedRect.GetTransformedBounds( curMatrix.Value ) : this.RotatedRect.Bounds;
				}
			);
			if( @pen == null && @brush == null ) return;

			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );

			var @fragment = new RotatedRectElementDrawFragmentWpf2D(
				@brush,
				@pen,
				matrix,
				this.RotatedRect
			);

			context.AddFragment( @fragment );
		}

		public override void Draw( ElementDrawContext context, OperationElementModifier modifier ) {

			// The base drawing runs first for every context. Only then does the type-specific
			// fragment get queued.
			base.Draw( context, modifier );

			// The tests run in this order and the first one that matches wins. A context that
			// passes more than one test takes the earlier branch, and a context that passes none
			// draws nothing beyond the base.
			if( context is ElementDrawContextDirect3D112D ) {
				this.DrawDirect3dCore( (ElementDrawContextDirect3D112D) context, modifier );
			}
			else if( context is ElementDrawContextDirect2D1 ) {
				this.DrawDirect2d1Core( (ElementDrawContextDirect2D1) context, modifier );
			}
			else if( context is ElementDrawContextDirect3D11 ) {
				this.DrawDirectXCore( (ElementDrawContextDirect3D11) context, modifier );
			}
			else if( context is ElementDrawContextWpf2D ) {
				this.DrawWpfCore( (ElementDrawContextWpf2D) context, modifier );
			}
			else if( context is ElementDrawContextGdi2D ) {
				this.DrawGdiCore( (ElementDrawContextGdi2D) context, modifier );
			}
			else if( context is ElementDrawContextDirect3D9 ) {
				this.DrawDirect3d9Core( (ElementDrawContextDirect3D9) context, modifier );
			}
		}

		private void DrawDirect3d9Core( ElementDrawContextDirect3D9 context, OperationElementModifier modifier ) {

			// The model holds the shared per-type Direct3D9 resources that the fragment needs
			// along with the colors.
			Model model = context.Model;

			Color materialColor = context.GetMaterialColor( this.States, this.Material );
			Color penColor = context.GetAssistantPenColor( this.Material );
			// As in the Direct3D11 path, two fully transparent colors mean the element is skipped.
			if( materialColor.A == 0 && penColor.A == 0 ) return;
			Matrix4? matrix = OperationElementModifier.GetElementToWorldMatrix3D( modifier );

			// Both resources are looked up by type on every draw and handed to the fragment. Pen
			// thickness and dash style are not used here either.
			ElementTypeResourceCollection resources = model.ElementTypeResources;
			var @commonResource = resources.GetItem<Common2DElementTypeResourceDirect3D9>();
			var @rectResource = resources.GetItem<Rect2DElementTypeResourceDirect3D9>();

			var @fragment = new Rect2DElementDrawFragmentDirect3D9(

				@commonResource,
				@rectResource,
				materialColor,
				penColor,
				matrix,
				this.RotatedRect.GetRect(),
				this.RotatedRect.Angle
			);

			context.AddFragment( @fragment );
		}

		private void DrawDirect2d1Core( ElementDrawContextDirect2D1 context, OperationElementModifier modifier ) {

			// Same shape as the other pen-and-brush paths: skip only when both pen and brush are
			// null, and give the fragment the untransformed rect plus the element-to-section
			// matrix.
			ElementPenFragmentDirect2D1 @pen = context.CreatePen( this.States, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material );
			ElementBrushFragmentDirect2D1 @brush = context.CreateMaterialBrush(
				modifier,
				this.States,
				this.Material,
				delegate( Matrix2D? curMatrix ) {
					return ( curMatrix != null ) ? this.RotatedRect.GetTransformedBounds( curMatrix.Value ) : this.RotatedRect.Bounds;
				}
			);
			if( @pen == null && @brush == null ) return;

			Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );

			var @fragment = new RotatedRectElementDrawFragmentDirect2D1(
				@brush,
				@pen,
				matrix,
				this.RotatedRect
			);

			context.AddFragment( @fragment );
		}
		#endregion

		#region Serialization and loading

		protected override void SaveCore( DocumentStorer storer, XmlElement element ) {

			base.SaveCore( storer, element );
			// Zero pen values are left out of the XML. LoadCore resets these fields to zero before
			// reading, so an element with zero pen values loads back the same.
			if( this.PenThickness != 0 ) {
				element.SetAttribute( Strings.PenThickness, this.PenThickness.ToString() );
			}

			if( this.PenDashStyle != 0 ) {
				element.SetAttribute( Strings.PenDashStyle, this.PenDashStyle.ToString() );
			}

			if( this.PenColor != 0 ) {
				element.SetAttribute( Strings.PenColor, this.PenColor.ToString() );
			}

			// The rect is always written, even at its default value, because it has no omission
			// rule.
			element.SetAttribute( Strings.RotatedRect, this.RotatedRect.ToString() );

			// The material goes into a child element, and only when one is present; a missing
			// child loads back as a null material.
			if( this.Material != null ) {
				this.Material.Save( storer, element, Strings.BrushTypeElementName );
			}
		}

		protected override void LoadCore( DocumentLoader loader, XmlElement element ) {

			base.LoadCore( loader, element );

			// Resetting first means any attribute that is missing or fails to parse leaves the
			// field at zero, null or default, not at a value from earlier use of this object.
			this.PenThickness = this.PenDashStyle = this.PenColor = 0;
			this.Material = null;
			this.RotatedRect = default( RotatedRect2D );

			// Names are compared below with ReferenceEquals. That only matches when the loader
			// hands back the same string instances that the XML document uses for its attribute
			// and element names.
			object attributePenThicknessName = loader.GetAtomizedName( Strings.PenThickness );
			object attributePenDashStyleName = loader.GetAtomizedName( Strings.PenDashStyle );
			object attributePenColorName = loader.GetAtomizedName( Strings.PenColor );
			object attributeBrushTypeName = loader.GetAtomizedName( Strings.BrushType );
			object attributeRotatedRectName = loader.GetAtomizedName( Strings.RotatedRect );

			foreach( XmlAttribute attribute in element.Attributes ) {

				object attributeName = attribute.Name;
				string valueText = attribute.Value;

				if( object.ReferenceEquals( attributeName, attributePenThicknessName ) ) {

					uint @value;
					// Text that does not parse as an unsigned integer, such as a negative or
					// non-numeric value, is skipped and the field keeps its reset value of zero.
					if( !uint.TryParse( valueText, out @value ) ) continue;
					this.PenThickness = @value;
					continue;
				}

				if( object.ReferenceEquals( attributeName, attributePenDashStyleName ) ) {

					uint @value;
					if( !uint.TryParse( valueText, out @value ) ) continue;
					this.PenDashStyle = @value;
					continue;
				}

				if( object.ReferenceEquals( attributeName, attributePenColorName ) ) {

					uint @value;
					if( !uint.TryParse( valueText, out @value ) ) continue;
					this.PenColor = @value;
					continue;
				}

				if( object.ReferenceEquals( attributeName, attributeRotatedRectName ) ) {

					RotatedRect2D @value;
					// A rect string that fails RotatedRect2D.TryParse leaves RotatedRect at
					// default.
					if( !RotatedRect2D.TryParse( valueText, out @value ) ) continue;
					this.RotatedRect = @value;
					continue;
				}
			}

			// Only element children are checked, so text, comments and whitespace nodes are
			// ignored. If several children match the brush-type name, each one loads in turn and
			// the last one wins.
			foreach( XmlNode child in element.ChildNodes ) {

				if( child.NodeType != XmlNodeType.Element ) continue;
				XmlElement childElement = (XmlElement) child;

				object elementName = childElement.Name;

				if( object.ReferenceEquals( elementName, attributeBrushTypeName ) ) {

					this.Material = Material.Load( loader, childElement );
				}
			}
		}

		#endregion

		#region Document debugging

		public override void OutputDebugDocument( DebuggeeDocumentator documentator ) {

			base.OutputDebugDocument( documentator );

			// The three pen values share one paragraph, in the order thickness, dash style, color.
			documentator.AddParagraph(

				Strings.DebugPenThickness,
				this.PenThickness,
				this.PenDashStyle,
				this.PenColor
			);

			documentator.AddParagraph(

				Strings.DebugRotatedRect,
				this.RotatedRect
			);

			// The material's own section is written only when there is a material, so debug output
			// for unfilled rectangles has no brush section.
			if( this.Material != null ) {

				documentator.BeginSection( Strings.DebugBrush );
				( (IDebuggee) this.Material ).OutputDocument( documentator );
				documentator.EndSection();
			}
		}

		#endregion

		#region Public members

		/// <summary>
		/// These are public fields, not properties, so the operation handlers below can pass them
		/// by ref and have them changed in place (SetPen, SetMaterial, Track).
		/// </summary>
		public uint PenThickness;
		public uint PenDashStyle;
		public uint PenColor;
		public Material Material;

		public RotatedRect2D RotatedRect;

		#endregion

		#region Operation support

		/// <summary>
		/// Picks exact or rough bounds, each taken under the matrix that
		/// GetBoundsElementOperation.GetMatrix2D builds from the modifier and the given matrix.
		/// When that matrix is null, the untransformed Bounds or RoughBounds is returned.
		/// </summary>
		private Rect2D GetBounds( bool requiresExact, OperationElementModifier modifier, Matrix2D? nullableMatrix ) {

			if( requiresExact ) {

				return ( nullableMatrix = GetBoundsElementOperation.GetMatrix2D( modifier, nullableMatrix ) ) != null ? this.RotatedRect.GetTransformedBounds( nullableMatrix.Value ) : RotatedRect.Bounds;
			}

			return ( nullableMatrix = GetBoundsElementOperation.GetMatrix2D( modifier, nullableMatrix ) ) != null ? this.RotatedRect.GetTransformedRoughBounds( nullableMatrix.Value ) : RotatedRect.RoughBounds;
		}

		#region Operation Do

		protected bool OperateCore( GetBoundsElementOperation operation, OperationElementModifier modifier ) {

			// Views that are not logical views measure in 3D. The 2D bounds are converted to
			// Rect3D and, if there is a 3D matrix, transformed by it.
			if( operation.View != null && ( operation.View.Behavior & ViewBehavior.LogicalView ) == 0 ) {

				Rect3D bounds3d = (Rect3D) this.RotatedRect.Bounds;
				Matrix4? matrix = operation.GetMatrix3D( modifier );
				if( matrix != null ) {
					bounds3d = bounds3d.GetTransformedBounds( matrix.Value );
				}

				// This branch always reports its bounds as exact, whatever RequiresExact asks for.
				operation.SetBounds( bounds3d, ElementBoundsPurpose.Matrix, true, false );
				return true;
			}

			bool requiresExact = operation.RequiresExact;
			// The operation's RequiresExact flag both chooses the bounds method and tells
			// SetBounds whether the result is exact.
			Rect2D bounds = this.GetBounds( requiresExact, modifier, operation.Matrix2D );
			operation.SetBounds( bounds, ElementBoundsPurpose.Matrix, requiresExact, false );

			return true;
		}

		protected bool OperateCore( GetPensElementOperation operation, OperationElementModifier modifier ) {

			// Reports the pen as one entry with thickness, dash style and color, even when all
			// three are zero.
			operation.Add( this.PenThickness, this.PenDashStyle, this.PenColor );
			return true;
		}

		protected bool OperateCore( SetPenElementOperation operation, OperationElementModifier modifier ) {

			// Apply receives the fields by ref and may overwrite any of the three directly.
			operation.Apply( ref this.PenThickness, ref this.PenDashStyle, ref this.PenColor );
			return true;
		}

		protected bool OperateCore( EnumerateMaterials2DElementOperation operation, OperationElementModifier modifier ) {

			operation.Act( this.Material );
			return true;
		}

		protected bool OperateCore( GetMaterial2DElementOperation operation, OperationElementModifier modifier ) {

			operation.AddMaterial( this.Material );
			return true;
		}

		protected bool OperateCore( SetMaterial2DElementOperation operation, OperationElementModifier modifier ) {

			// UpdateMaterial gets the field by ref, so it can replace the material or set it to
			// null.
			operation.UpdateMaterial( ref this.Material );
			return true;
		}

		protected bool OperateCore( EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier ) {

			// Unlike most handlers here, this returns the operation's own result rather than a
			// fixed true.
			return operation.Act( modifier, this.RotatedRect, true, this.Material );
		}

		protected bool OperateCore( HitTestElementOperation operation, OperationElementModifier modifier ) {

			return HitTest2DElementImplementer.Operate( operation, modifier, this );
		}

		/// <summary>
		/// Returns false only when the operation has no actual matrix for this modifier. Every mode
		/// from TransformSuitably counts as handled.
		/// </summary>
		protected bool OperateCore( ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier ) {

			Matrix2D? nullableMatrix;
			if( ( nullableMatrix = operation.GetActualMatrix( modifier ) ) != null ) {

				Matrix2D matrix = nullableMatrix.Value;
				RotatedRect2D dummyRotatedRect;
				Polygon2D polygon;
				// The mode says how the matrix fits the shape. Mode 0 gives a rotated rect in
				// dummyRotatedRect, and mode 1 gives a polygon in polygon.
				int transformMode = RotatedRect2D.TransformSuitably( this.RotatedRect, matrix, out dummyRotatedRect, out polygon );

				switch( transformMode ) {

					case 0:

						// The matrix kept the shape a rotated rectangle, so this element is
						// updated in place.
						this.RotatedRect = dummyRotatedRect;
						break;

					case 1: {

							// The result is no longer a rotated rectangle. A Polygon2DElement
							// carrying the same states, header, pen and a cloned material replaces
							// this element through ConvertedElement, and this element's own rect
							// is left unchanged.
							var element = new Polygon2DElement();
							element.States = this.States;
							element.Header = this.Header;
							element.PenThickness = this.PenThickness;
							element.PenDashStyle = this.PenDashStyle;
							element.PenColor = this.PenColor;
							element.Material = this.Material != null ? this.Material.Clone() : null;
							element.Polygon = polygon;

							operation.ConvertedElement = element;
						}

						break;

					default:

						// Any other mode changes nothing, yet still reports success.
						break;
				}

				return true;
			}

			return false;
		}

		protected bool OperateCore( TranslateElementOperation operation, OperationElementModifier modifier ) {

			Vector2 offset = operation.GetTranslationVector2D( modifier );
			// Moves only the origin; size and angle stay the same.
			this.RotatedRect.Origin += offset;
			return true;
		}

		protected bool OperateCore( ScaleElementOperation operation, OperationElementModifier modifier ) {

			Matrix2D scaling = operation.GetScalingMatrix2D( modifier );
			// Scaling goes through TransformOrthogonally, so it never converts to a polygon,
			// unlike Transform2D when conversion is allowed.
			this.RotatedRect.TransformOrthogonally( scaling );
			return true;
		}

		protected bool OperateCore( Transform2DElementOperation operation, OperationElementModifier modifier ) {

			Matrix2D matrix = operation.GetActualMatrix( modifier );

			// Conversion to a polygon is possible only when the operation allows it. Otherwise the
			// matrix is applied orthogonally and the element keeps its type.
			if( operation.AllowsConvertElement ) {

				RotatedRect2D dummyRotatedRect;
				Polygon2D polygon;
				int transformMode = RotatedRect2D.TransformSuitably( this.RotatedRect, matrix, out dummyRotatedRect, out polygon );

				switch( transformMode ) {

					case 0:

						this.RotatedRect = dummyRotatedRect;
						break;

					case 1: {

							// Same replacement as in ChangeCoordinateSystem: a polygon element
							// that copies states, header, pen and a cloned material.
							var element = new Polygon2DElement();
							element.States = this.States;
							element.Header = this.Header;
							element.PenThickness = this.PenThickness;
							element.PenDashStyle = this.PenDashStyle;
							element.PenColor = this.PenColor;
							element.Material = this.Material != null ? this.Material.Clone() : null;
							element.Polygon = polygon;

							operation.ConvertedElement = element;
						}

						break;

					default:

						break;
				}
			}
			else {

				this.RotatedRect.TransformOrthogonally( matrix );
			}

			return true;
		}

		protected bool OperateCore( GetGeometriesElementOperation operation, OperationElementModifier modifier ) {

			// Adds the one geometry this element holds. SetGeometries expects to read entries back
			// in the same order.
			operation.Geometries.Add( this.RotatedRect );
			return true;
		}

		protected bool OperateCore( SetGeometriesElementOperation operation, OperationElementModifier modifier ) {

			// Takes the first queued geometry and removes it before its type is checked. The list
			// must hold at least one entry, and each call consumes exactly one.
			object geometry = operation.Geometries[ 0 ];
			operation.Geometries.RemoveAt( 0 );

			if( geometry is RotatedRect2D ) {

				this.RotatedRect = (RotatedRect2D) geometry;
				return true;
			}

			// An area with holes cannot stay a rotated rect. A HoledPolyCurveArea2DElement with
			// the same states, header, pen and a cloned material is handed back as the
			// replacement.
			if( geometry is HoledPolyCurveArea2D ) {

				var holedPolyCurveArea = (HoledPolyCurveArea2D) geometry;

				var element = new HoledPolyCurveArea2DElement();
				element.States = this.States;
				element.Header = this.Header;
				element.PenThickness = this.PenThickness;
				element.PenDashStyle = this.PenDashStyle;
				element.PenColor = this.PenColor;
				element.Material = this.Material != null ? this.Material.Clone() : null;
				element.HoledPolyCurveArea = holedPolyCurveArea;

				operation.ConvertedElement = element;
				return true;
			}

			// Any other geometry type is rejected, but its entry has already been removed from the
			// list.
			return false;
		}

		protected bool OperateCore( GetTrackersElementOperation operation, OperationElementModifier modifier ) {

			// Index 0 here matches the index TrackElementOperation passes below, so tracker and
			// tracking refer to the same shape.
			GetTrackers2DElementImplementer.AddRotatedRectTrackers( operation, modifier, this.RotatedRect, 0 );
			return true;
		}

		protected bool OperateCore( TrackElementOperation operation, OperationElementModifier modifier ) {

			// The rect is passed by ref and changed in place by the tracking helper.
			Track2DElementImplementer.TrackRotatedRect( operation, modifier, 0, ref this.RotatedRect );
			return true;
		}

		protected bool OperateCore( GetEditDimensionsElementOperation operation, OperationElementModifier modifier ) {

			Matrix2D? nullableMatrix = OperationElementModifier.GetElementToSectionMatrix2D( modifier );

			Vector2 widthVector = Vector2.UnitX;
			Vector2 heightVector = Vector2.UnitY;

			double angle = this.RotatedRect.Angle;
			// With a nonzero angle both unit axes are rotated, so the dimension lines follow the
			// rectangle's own width and height directions.
			if( angle != 0.0 ) {
				Matrix2D rotationMatrix = Matrix2D.Rotation( angle );
				widthVector.TransformVector( rotationMatrix );
				heightVector.TransformVector( rotationMatrix );
			}

			// Tag 0 marks the width dimension; EditDimension uses the tag to find it. The last
			// argument points away from the height side when Size.Y is zero or more, and toward it
			// otherwise.
			operation.AddLineDimension(
				 DimensionPurpose.Element,
				 Strings.DimensionWidth,
				 this.RotatedRect.Size.X,
				 true,
				 false,
				 0,
				 nullableMatrix,
				 this.RotatedRect.Origin,
				 widthVector,
				 this.RotatedRect.Size.X,
				 ( this.RotatedRect.Size.Y >= 0.0 ) ? -heightVector : heightVector
			);

			// Tag 1 marks the height dimension, with the same side rule based on the sign of
			// Size.X.
			operation.AddLineDimension(
				DimensionPurpose.Element,
				Strings.DimensionHeight,
				this.RotatedRect.Size.Y,
                true,
                false,
                1,
                nullableMatrix,
                this.RotatedRect.Origin,
                heightVector,
                this.RotatedRect.Size.Y,
                ( this.RotatedRect.Size.X >= 0.0 ) ? -widthVector : widthVector
			);

			Vector2 sizeVector1;
			Vector2 sizeVector2;
			// The angle dimension is anchored at Origin + sizeVector1 + sizeVector2 / 2, the
			// midpoint of the side reached by going along sizeVector1 from the origin.
			this.RotatedRect.GetSizeVectors( out sizeVector1, out sizeVector2 );

			operation.AddPointDimension(
				 DimensionPurpose.Angle,
				 null,
				 this.RotatedRect.Angle,
				 true,
				 true,
				 0,
				 nullableMatrix,
				 this.RotatedRect.Origin + sizeVector1 + sizeVector2 / 2,
				 widthVector
			);

			return true;
		}

		protected bool OperateCore( EditDimensionElementOperation operation, OperationElementModifier modifier ) {

			switch( operation.Dimension.Purpose ) {

				case DimensionPurpose.Angle:
					// Rotates about the center by the difference between the new and current
					// angle. For example, from 30 to an edited 45 it rotates by 15.
					this.RotatedRect.RotateAt( operation.EditedValue - this.RotatedRect.Angle, this.RotatedRect.Center );
					break;

				case DimensionPurpose.Element: {

						uint tag = operation.Dimension.Tag;
						double editedValue = operation.EditedValue;

						switch( tag ) {

							case 0: {
									// versus keeps the width vector from before the edit, so the
									// origin can be moved by the gap between the old and new
									// extents.
									Vector2 versus = this.RotatedRect.WidthVector;
									this.RotatedRect.Size.X = editedValue;
									Vector2 afterVersus = this.RotatedRect.WidthVector;

									// After a negative edit, flipping afterVersus before
									// normalizing makes afterVersus * editedValue point the same
									// way as the new signed width.
									if( editedValue < 0.0 ) {
										afterVersus = -afterVersus;
									}

									afterVersus.Normalize();

									// With versus (10, 0), unit afterVersus (1, 0) and a new width
									// of 6, NegativeEdge moves Origin by (5, 0) − (3, 0) = (2, 0),
									// so a span of 0..10 becomes 2..8 around the same midpoint.
									// PositiveEdge moves it by (10, 0) − (6, 0) = (4, 0), giving
									// 4..10 with the far end held. Any other result leaves Origin
									// in place.
									switch( operation.HitTestResult ) {

										case EditDimensionHitTestResult.NegativeEdge:
											this.RotatedRect.Origin += versus / 2 - afterVersus * editedValue / 2;
											break;

										case EditDimensionHitTestResult.PositiveEdge:
											this.RotatedRect.Origin += versus - afterVersus * editedValue;
											break;

										default:

											break;
									}
								}

								break;

							case 1: {
									// Same steps as the width case, applied to the height vector
									// and Size.Y.
									Vector2 versus = this.RotatedRect.HeightVector;
									this.RotatedRect.Size.Y = editedValue;
									Vector2 afterVersus = this.RotatedRect.HeightVector;

									if( editedValue < 0.0 ) {
										afterVersus = -afterVersus;
									}

									afterVersus.Normalize();

									switch( operation.HitTestResult ) {

										case EditDimensionHitTestResult.NegativeEdge:
											this.RotatedRect.Origin += versus / 2 - afterVersus * editedValue / 2;
											break;

										case EditDimensionHitTestResult.PositiveEdge:
											this.RotatedRect.Origin += versus - afterVersus * editedValue;
											break;

										default:

											break;

									}
								}

								break;

							default:
								break;
						}

						break;
					}

				default:

					break;
			}

			return true;
		}

		protected bool OperateCore( DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier ) {

			operation.AddMaterial(
				this.Material,
				modifier,
				delegate( Matrix2D? matrix ) {
					// The material is handed over with a bounds callback, so the consumer can get
					// the rect's exact bounds under any matrix, or the untransformed bounds when
					// the matrix is null.
					return ( matrix != null ) ? this.RotatedRect.GetTransformedBounds( matrix.Value ) : this.RotatedRect.Bounds;
				}
			);

			return true;
		}

		protected bool OperateCore( DisassembleElementOperation operation, OperationElementModifier modifier ) {

			// When the operation asks for clones, a copy goes out through Clone; otherwise this
			// very instance is added.
			Element element = operation.ClonesStandardElement ? this.Clone() : this;
			operation.AddElement( element );
			return true;
		}

		#endregion

		protected bool OperateCore( GetInformationElementOperation operation, OperationElementModifier modifier ) {

			const NotationPurpose 
				@width = NotationPurpose.X,
				@length = NotationPurpose.Length,
				angle = NotationPurpose.Angle;

			OutputNotation 
				@widthNotation = operation.GetNotation( @width ),
				@lengthNotation = operation.GetNotation( @length ),
				@angleNotation = operation.GetNotation( angle );

			// The first two strings are Origin coordinates formatted with the X notation. Size.X
			// and Size.Y use the length notation and Angle uses the angle notation.
			string
				@centerX = @widthNotation.ToString( this.RotatedRect.Origin.X ),
				@centerY = @widthNotation.ToString( this.RotatedRect.Origin.Y ),
				@lengthValue = @lengthNotation.ToString( this.RotatedRect.Size.X ),
				@widthValue = @lengthNotation.ToString( this.RotatedRect.Size.Y ),
				@angleValue = @angleNotation.ToString( this.RotatedRect.Angle );

			const string
				@format = Strings.InformationNotation;

			// Entries are added in a fixed order: format header, layer, figure, pen, then origin X
			// and Y, the two sizes and the angle. Consumers reading by position rely on this
			// order.
			operation.AddInformation( @format, @format );
			operation.AddLayerInformation( this.Header.Layer );
			operation.AddFigureInformation( modifier );
			operation.AddPenThicknessInformation( this.PenThickness );
			operation.AddPenDashStyleInformation( this.PenDashStyle );
			operation.AddPenColorInformation( this.PenColor );
			operation.AddInformation( @format, @centerX );
			operation.AddInformation( @format, @centerY );
			operation.AddInformation( @format, @lengthValue );
			operation.AddInformation( @format, @widthValue );
			operation.AddInformation( @format, @angleValue );

			return true;
		}

		#region Backward compatibility

		/// <summary>
		/// Each Operate overload below only forwards to the matching OperateCore. They are obsolete
		/// and hidden from the editor.
		/// </summary>
		[Obsolete( "OperateCore(GetBoundsElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( GetBoundsElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(GetPensElementOperation,OperationElementModifier )" )]
		protected bool Operate( GetPensElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(SetPenElementOperation,OperationElementModifier )" )]
		protected bool Operate( SetPenElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(EnumerateMaterials2DElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( EnumerateMaterials2DElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(GetMaterial2DElementOperation,OperationElementModifier )" )]
		protected bool Operate( GetMaterial2DElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(SetMaterial2DElementOperation,OperationElementModifier )" )]
		protected bool Operate( SetMaterial2DElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(HitTestElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( HitTestElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier ) {

			return this.OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(TranslateElementOperation,OperationElementModifier )" )]
		protected bool Operate( TranslateElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(ScaleElementOperation,OperationElementModifier )" )]
		protected bool Operate( ScaleElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(Transform2DElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( Transform2DElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(GetGeometriesElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( GetGeometriesElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(SetGeometriesElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( SetGeometriesElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(GetTrackersElementOperation,OperationElementModifier )" )]
		protected bool Operate( GetTrackersElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(TrackElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( TrackElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(GetEditDimensionsElementOperation,OperationElementModifier )" )]
		protected bool Operate( GetEditDimensionsElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(EditDimensionElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( EditDimensionElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(DisassembleMaterial2DElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[Obsolete( "OperateCore(DisassembleElementOperation,OperationElementModifier )" )]
		[EditorBrowsable( EditorBrowsableState.Never )]
		protected bool Operate( DisassembleElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		[EditorBrowsable( EditorBrowsableState.Never )]
		[Obsolete( "OperateCore(GetInformationElementOperation,OperationElementModifier )" )]
		protected bool Operate( GetInformationElementOperation operation, OperationElementModifier modifier ) {

			return OperateCore( operation, modifier );
		}

		#endregion

		/// <summary>
		/// Tests the operation against each handled type in turn with as. The first match is
		/// handled and its result returned, so an operation that is an instance of more than one
		/// listed type goes to the earlier handler.
		/// </summary>
		protected override bool OperateCore( ElementOperation operation, OperationElementModifier modifier ) {

			GetBoundsElementOperation getBoundsOperation = operation as GetBoundsElementOperation;
			if( getBoundsOperation != null ) return OperateCore( getBoundsOperation, modifier );

			GetPensElementOperation getPensOperation = operation as GetPensElementOperation;
			if( getPensOperation != null ) return OperateCore( getPensOperation, modifier );

			SetPenElementOperation setPenOperation = operation as SetPenElementOperation;
			if( setPenOperation != null ) return OperateCore( setPenOperation, modifier );

			EnumerateMaterials2DElementOperation enumerateMaterialsOperation = operation as EnumerateMaterials2DElementOperation;
			if( enumerateMaterialsOperation != null ) return OperateCore( enumerateMaterialsOperation, modifier );

			GetMaterial2DElementOperation getMaterialOperation = operation as GetMaterial2DElementOperation;
			if( getMaterialOperation != null ) return OperateCore( getMaterialOperation, modifier );

			SetMaterial2DElementOperation setMaterialOperation = operation as SetMaterial2DElementOperation;
			if( setMaterialOperation != null ) return OperateCore( setMaterialOperation, modifier );

			EnumeratePrimitives2DElementOperation enumeratePrimitiveOperation = operation as EnumeratePrimitives2DElementOperation;
			if( enumeratePrimitiveOperation != null ) return OperateCore( enumeratePrimitiveOperation, modifier );

			HitTestElementOperation hitTestOperation = operation as HitTestElementOperation;
			if( hitTestOperation != null ) return OperateCore( hitTestOperation, modifier );

			ChangeCoordinateSystem2DElementOperation changeCoordinateSystemOperation = operation as ChangeCoordinateSystem2DElementOperation;
			if( changeCoordinateSystemOperation != null ) return OperateCore( changeCoordinateSystemOperation, modifier );

			TranslateElementOperation translateOperation = operation as TranslateElementOperation;
			if( translateOperation != null ) return OperateCore( translateOperation, modifier );

			ScaleElementOperation scaleOperation = operation as ScaleElementOperation;
			if( scaleOperation != null ) return OperateCore( scaleOperation, modifier );

			Transform2DElementOperation transformOperation = operation as Transform2DElementOperation;
			if( transformOperation != null ) return OperateCore( transformOperation, modifier );

			GetGeometriesElementOperation getGeometriesOperation = operation as GetGeometriesElementOperation;
			if( getGeometriesOperation != null ) return OperateCore( getGeometriesOperation, modifier );

			SetGeometriesElementOperation setGeometriesOperation = operation as SetGeometriesElementOperation;
			if( setGeometriesOperation != null ) return OperateCore( setGeometriesOperation, modifier );

			GetTrackersElementOperation getTrackersOperation = operation as GetTrackersElementOperation;
			if( getTrackersOperation != null ) return OperateCore( getTrackersOperation, modifier );

			TrackElementOperation trackOperation = operation as TrackElementOperation;
			if( trackOperation != null ) return OperateCore( trackOperation, modifier );

			GetEditDimensionsElementOperation getEditDimensionsOperation = operation as GetEditDimensionsElementOperation;
			if( getEditDimensionsOperation != null ) return OperateCore( getEditDimensionsOperation, modifier );

			EditDimensionElementOperation editDimensionOperation = operation as EditDimensionElementOperation;
			if( editDimensionOperation != null ) return OperateCore( editDimensionOperation, modifier );

			DisassembleMaterial2DElementOperation disassembleMaterialOperation = operation as DisassembleMaterial2DElementOperation;
			if( disassembleMaterialOperation != null ) return OperateCore( disassembleMaterialOperation, modifier );

			DisassembleElementOperation disassembleOperation = operation as DisassembleElementOperation;
			if( disassembleOperation != null ) return OperateCore( disassembleOperation, modifier );

			GetInformationElementOperation getInformationOperation = operation as GetInformationElementOperation;
			if( getInformationOperation != null ) return OperateCore( getInformationOperation, modifier );

			// Operation types this element does not handle fall through to the base class.
			return base.OperateCore( operation, modifier );
		}

		#endregion
	}
}
