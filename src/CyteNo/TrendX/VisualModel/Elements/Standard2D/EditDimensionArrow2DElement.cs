/*
 * Draws an arrow-shaped polygon inside a rotated rectangle, filled with a linear gradient that
 * runs from the context's assistant pen color at full opacity to the same color fully transparent.
 * The public Draw picks a back-end by testing the context type and hands off to one of four
 * private overloads. The overloads differ only in the fragment class they add. Bounds requests
 * report the rectangle's bounds, transformed when a matrix is supplied. Cloning, saving and
 * loading all throw, so the element cannot be copied or persisted.
 */
using System;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public class EditDimensionArrow2DElement : Element
	{
		/// <summary>
		/// Read directly by every draw path and by the bounds operation, so the arrow's shape and
		/// its reported bounds always follow the current value.
		/// </summary>
		public RotatedRect2D Rect;
		/// <summary>
		/// WPF back-end. The gradient's angle is taken from Rect.Angle, so the fade follows the
		/// rectangle's rotation.
		/// </summary>
		private void Draw(ElementDrawContextWpf2D context, OperationElementModifier modifier)
		{
			var arrowColor = context.GetAssistantPenColor();
			var endColor = arrowColor;
			// The start alpha is 255 and the end alpha is 0, so the arrow fades from opaque to
			// transparent.
			arrowColor.A = 255;
			endColor.A = 0;
			var gradientMaterial = new Gradient2DMaterial(Gradient2DMaterialType.Linear, 
				arrowColor.ToArgb(),
				endColor.ToArgb(),
				1,
				Rect.Angle);
			// The callback supplies the gradient's extent. It returns the plain rectangle bounds
			// when no matrix is given, and otherwise the bounds after that matrix is applied.
			var material = context.CreateMaterialBrush(modifier, ElementStates.Selected, gradientMaterial, curMatrix =>
			{
				if (!curMatrix.HasValue)
				{
					return Rect.Bounds;
				}
				return Rect.GetTransformedBounds(curMatrix.Value);
			});
			var origin = this.Rect.Origin;
			Vector2 v1, v2;
			this.Rect.GetSizeVectors(out v1, out v2);
			// The vertices are the middle of the origin side, the far corner along v1, a notch
			// three quarters along v1 at mid-height, and the far corner along v1 plus v2. For
			// example, with origin (0,0), v1 (40,0) and v2 (0,20), the points are (0,10), (40,0),
			// (30,10) and (40,20): a point at the left with a notched tail at the right.
			var poly = new Polygon2D(new[]
			{
				origin + v2 / 2,
				origin + v1,
				origin + v1 * 3 / 4 + v2 / 2,
				origin + v1 + v2
			});
			var matrix = modifier.GetElementToSectionMatrix2D();
			var fragment = new PolygonElementDrawFragmentWpf2D(material, null, matrix, poly);
			context.AddFragment(fragment);
		}
		/// <summary>
		/// Direct3D 11 back-end, with the same colors, gradient and polygon as the WPF overload.
		/// </summary>
		private void Draw(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
		{
			var arrowColor = context.GetAssistantPenColor();
			var endColor = arrowColor;
			arrowColor.A = 255;
			endColor.A = 0;
			var gradientMaterial = new Gradient2DMaterial(Gradient2DMaterialType.Linear,
				arrowColor.ToArgb(),
				endColor.ToArgb(),
				1,
				Rect.Angle);
			var material = context.CreateMaterialBrush(modifier, ElementStates.Selected, gradientMaterial, curMatrix =>
			{
				if (!curMatrix.HasValue)
				{
					return Rect.Bounds;
				}
				return Rect.GetTransformedBounds(curMatrix.Value);
			});
			var origin = this.Rect.Origin;
			Vector2 v1, v2;
			this.Rect.GetSizeVectors(out v1, out v2);
			var poly = new Polygon2D(new[]
			{
				origin + v2 / 2,
				origin + v1,
				origin + v1 * 3/4 + v2 / 2,
				origin + v1 + v2
			});
			var matrix = modifier.GetElementToSectionMatrix2D();
			var fragment = new PolygonElementDrawFragmentDirect3D112D(material, null, matrix, poly);
			context.AddFragment(fragment);
		}
		/// <summary>
		/// Direct2D back-end, with the same colors, gradient and polygon as the WPF overload.
		/// </summary>
		private void Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
		{
			var arrowColor = context.GetAssistantPenColor();
			var endColor = arrowColor;
			arrowColor.A = 255;
			endColor.A = 0;
			var gradientMaterial = new Gradient2DMaterial(Gradient2DMaterialType.Linear,
				arrowColor.ToArgb(),
				endColor.ToArgb(),
				1,
				Rect.Angle);
			var material = context.CreateMaterialBrush(modifier, ElementStates.Selected, gradientMaterial, curMatrix =>
			{
				if (!curMatrix.HasValue)
				{
					return Rect.Bounds;
				}
				return Rect.GetTransformedBounds(curMatrix.Value);
			});
			var origin = this.Rect.Origin;
			Vector2 v1, v2;
			this.Rect.GetSizeVectors(out v1, out v2);
			var poly = new Polygon2D(new[]
			{
				origin + v2 / 2,
				origin + v1,
				origin + v1 * 3/4 + v2 / 2,
				origin + v1 + v2
			});
			var matrix = modifier.GetElementToSectionMatrix2D();
			var fragment = new PolygonElementDrawFragmentDirect2D1(material, null, matrix, poly);
			context.AddFragment(fragment);
		}
		/// <summary>
		/// GDI back-end, with the same colors, gradient and polygon as the WPF overload.
		/// </summary>
		private void Draw(ElementDrawContextGdi2D context, OperationElementModifier modifier)
		{
			var arrowColor = context.GetAssistantPenColor();
			var endColor = arrowColor;
			arrowColor.A = 255;
			endColor.A = 0;
			var gradientMaterial = new Gradient2DMaterial(Gradient2DMaterialType.Linear,
				arrowColor.ToArgb(),
				endColor.ToArgb(),
				1,
				Rect.Angle);
			var material = context.CreateMaterialBrush(modifier, ElementStates.Selected, gradientMaterial, curMatrix =>
			{
				if (!curMatrix.HasValue)
				{
					return Rect.Bounds;
				}
				return Rect.GetTransformedBounds(curMatrix.Value);
			});
			var origin = this.Rect.Origin;
			Vector2 v1, v2;
			this.Rect.GetSizeVectors(out v1, out v2);
			var poly = new Polygon2D(new[]
			{
				origin + v2 / 2,
				origin + v1,
				origin + v1 * 3/4 + v2 / 2,
				origin + v1 + v2
			});
			var matrix = modifier.GetElementToSectionMatrix2D();
			var fragment = new PolygonElementDrawFragmentGdi2D(material, null, matrix, poly);
			context.AddFragment(fragment);
		}
		protected EditDimensionArrow2DElement(ElementFactory factory) : base(factory) { }
		public EditDimensionArrow2DElement() : this(EditDimensionArrow2DElementFactory.Instance) { }
		/// <summary>
		/// This method, SaveCore and LoadCore all throw NotSupportedException, so any clone, store
		/// or load of this element fails.
		/// </summary>
		protected override Element CloneCore()
		{
			throw new NotSupportedException();
		}
		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			throw new NotSupportedException();
		}
		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Appends Rect to the debug output after the base element's entries.
		/// </summary>
		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);

			documentator.AddParagraph("", this.Rect);
		}
		/// <summary>
		/// Calls base.Draw first, then draws with the first back-end the context matches, testing
		/// Direct3D 11, Direct2D, WPF and GDI in that order. A context of any other type gets only
		/// the base drawing.
		/// </summary>
		public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
		{
			base.Draw(context, modifier);
			var d3d11 = context as ElementDrawContextDirect3D112D;
			if (d3d11 != null)
			{
				this.Draw(d3d11, modifier);
				return;
			}
			var d2dContext = context as ElementDrawContextDirect2D1;
			if (d2dContext != null)
			{
				this.Draw(d2dContext, modifier);
				return;
			}
			var wpfContext = context as ElementDrawContextWpf2D;
			if (wpfContext != null)
			{
				this.Draw(wpfContext, modifier);
				return;
			}
			var gdi2D = context as ElementDrawContextGdi2D;
			if (gdi2D != null)
			{
				this.Draw(gdi2D, modifier);
				return;
			}
		}
		/// <summary>
		/// Returns false for views that are not View2D, which leaves the request unanswered by this
		/// element.
		/// </summary>
		protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			var view2D = operation.View as View2D;
			if (view2D == null)
			{
				return false;
			}
			Rect2D bounds;
			// When the operation supplies a matrix, the bounds are those of the rectangle after
			// transformation, so a rotated or scaled view reports the box that encloses the
			// transformed corners.
			var matrix = operation.GetMatrix2D(modifier);
			if (matrix.HasValue)
			{
				bounds = this.Rect.GetTransformedBounds(matrix.Value);
			}
			else
			{
				bounds = this.Rect.Bounds;
			}
			operation.SetBounds(bounds, ElementBoundsPurpose.All, true, false);
			return true;
		}
		/// <summary>
		/// Kept for compatibility and only forwards to OperateCore.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
		protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		/// <summary>
		/// Only bounds requests are handled here. Every other operation type falls through to the
		/// base implementation.
		/// </summary>
		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			var opr = operation as GetBoundsElementOperation;
			if (opr != null)
			{
				return OperateCore(opr, modifier);
			}
			return base.OperateCore(operation, modifier);
		}
	}
}
