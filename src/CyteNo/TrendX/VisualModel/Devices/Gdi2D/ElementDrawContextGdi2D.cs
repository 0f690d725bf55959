/*
 * Draw context that turns element states, colours and materials into GDI+ brush and pen fragments,
 * returning null wherever the result would draw nothing. Subclasses decide through AddFragment
 * where those fragments go. Invisible blocks get eraser pens instead of null, so their strokes
 * still clear pixels. Background and Selected states bypass thickness and dash handling and get
 * two-layer system pens.
 */
using System.Windows.Media;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
	public abstract class ElementDrawContextGdi2D : CyteNo.TrendX.VisualModel.Base2D.ElementDrawContext2D
	{
		public abstract void AddFragment(ElementDrawFragmentGdi2D fragment);

		protected ElementDrawContextGdi2D(RenderTarget2D renderTarget, ElementDrawMethod method, bool drawsDumbly)
			: base(renderTarget, method, drawsDumbly)
		{
		}

		/// <summary>
		/// Hides the base property. The cast throws if the base target is not a RenderTargetGdi2D.
		/// </summary>
		public new RenderTargetGdi2D RenderTarget
		{
			get
			{
				return (RenderTargetGdi2D)base.RenderTarget;
			}
		}

		/// <summary>
		/// False for highlighted and assistant drawing and for cursor blocks. Every other method
		/// and block needs the render update.
		/// </summary>
		public bool NeedsUpdateRender()
		{
			switch (Method)
			{
				case ElementDrawMethod.HighlightedDrawing:
				case ElementDrawMethod.AssistantDrawing:
					return false;
			}

			if (ReferentialBlock.IsCursor)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Adds two more reasons to skip: the view shows no materials, or there is no material.
		/// </summary>
		public bool NeedsUpdateRender(Material material)
		{
			if (!NeedsUpdateRender())
			{
				return false;
			}

			if (View.MaterialRepresentation == MaterialRepresentation.None)
			{
				return false;
			}

			if (material == null)
			{
				return false;
			}

			return true;
		}

		public SolidElementBrushFragmentGdi2D CreateSolidBrush(Color color)
		{
			if (!ReferentialBlock.IsVisible)
			{
				return null;
			}

			if (color.A == 0)
			{
				return null;
			}

			// State colour slot is 0; only the given colour is painted.
			return new SolidElementBrushFragmentGdi2D(0, color);
		}

		public SolidElementBrushFragmentGdi2D CreateStateColorBrush(ElementStates states)
		{
			if (!ReferentialBlock.IsVisible)
			{
				return null;
			}

			uint color = GetStateColor(states);
			// A state colour whose top byte is zero counts as transparent, e.g. 0x00FF0000 yields
			// null.
			if ((color & 0xFF000000U) == 0)
			{
				return null;
			}

			return new SolidElementBrushFragmentGdi2D(color, 0);
		}

		public ElementBrushFragmentGdi2D CreateMaterialBrush(OperationElementModifier modifier, ElementStates states, Material material, Material.GetElementBounds2D getBounds)
		{
			if (!ReferentialBlock.IsVisible)
			{
				return null;
			}
			if (View.MaterialRepresentation == MaterialRepresentation.None)
			{
				return null;
			}
			if (material == null)
			{
				return null;
			}

			uint stateColor = GetStateColor(states);

			// Solid materials are mixed here directly, without a material-built brush.
			if (material is SystemSolidMaterial)
			{
				var solidMaterial = (SystemSolidMaterial)material;
				Color brushColor = GetBrushColor(states, solidMaterial.Color);
				// Null only when both the state colour and the brush colour are transparent;
				// either one alone still gives a brush.
				if ((stateColor & 0xFF000000U) == 0 && brushColor.A == 0)
				{
					return null;
				}
				return new SolidElementBrushFragmentGdi2D(stateColor, brushColor);
			}

			var parameter = new ElementBrushParameterGdi2D(this, modifier, states, stateColor, getBounds);
			// The cast throws if the material returns a brush of another type.
			ElementBrushFragmentGdi2D brush = (ElementBrushFragmentGdi2D)material.CreateBrush(parameter);
			if (brush == null)
			{
				// A material that builds no brush falls back to the state colour, which may itself
				// give null.
				return CreateStateColorBrush(states);
			}
			return brush;
		}

		public ElementPenFragmentGdi2D CreateSystemPen(Color color)
		{
			if (color.A == 0)
			{
				return null;
			}

			// Invisible blocks erase with the foreground thickness and no dash pattern.
			if (!ReferentialBlock.IsVisible)
			{
				double zeroThickness = View.SystemForegroundPenThickness;
				return ElementPenFragmentGdi2D.CreateEraser(zeroThickness, null);
			}

			double backgroundThickness = View.SystemBackgroundPenThickness;
			double foregroundThickness = View.SystemForegroundPenThickness;

			Color backgroundColor = View.EnabledBackground.Color;
			// Forced opaque so the background stroke fully covers what lies under the coloured
			// stroke.
			backgroundColor.A = 255;
			Color foregroundColor = color;

			return new ElementPenFragmentGdi2D(backgroundThickness, foregroundThickness, null, backgroundColor, foregroundColor);
		}

		public ElementPenFragmentGdi2D CreateAssistantPen()
		{
			Color color = GetAssistantPenColor();
			return CreateSystemPen(color);
		}

		public ElementPenFragmentGdi2D CreateHighlightedPen()
		{
			Color color = GetHighlightedPenColor();
			return CreateSystemPen(color);
		}


		/// <summary>
		/// A null dash array means a solid line, but an empty one means nothing is drawn, so it
		/// returns null.
		/// </summary>
		private ElementPenFragmentGdi2D CreatePen(double thickness, double[] dashStyle, Color color)
		{
			if (thickness == 0)
			{
				return null;
			}

			if (dashStyle != null && dashStyle.Length == 0)
			{
				return null;
			}

			if (color.A == 0)
			{
				return null;
			}

			if (!ReferentialBlock.IsVisible)
			{
				return ElementPenFragmentGdi2D.CreateEraser(thickness, dashStyle);
			}

			return new ElementPenFragmentGdi2D(thickness, dashStyle, color);
		}

		/// <summary>
		/// Checks run in order: frame visibility, colour, system-pen states, thickness, dash style.
		/// The dash style is derived from the computed thickness, so thickness must be resolved
		/// first.
		/// </summary>
		public ElementPenFragmentGdi2D CreatePen(ElementStates states, uint? thickness, uint? dashStyle, uint color, Material material)
		{
			if (material != null && !material.FrameIsVisible)
			{
				return null;
			}

			Color penColor = GetPenColor(states, thickness, dashStyle, color);
			if (penColor.A == 0)
			{
				return null;
			}

			// The thickness and dash arguments are ignored for these states.
			if ((states & ElementStates.Background) != 0)
			{
				return CreateSystemPen(penColor);
			}
			if ((states & ElementStates.Selected) != 0)
			{
				return CreateSystemPen(penColor);
			}

			double penThickness = GetPenThickness(states, thickness);
			if (penThickness == 0)
			{
				return null;
			}

			double[] penDashStyle = GetPenDashStyle(states, dashStyle, penThickness);
			if (penDashStyle != null && penDashStyle.Length == 0)
			{
				return null;
			}

			return CreatePen(penThickness, penDashStyle, penColor);
		}

		/// <summary>
		/// A null material skips the frame-visibility check.
		/// </summary>
		public ElementPenFragmentGdi2D CreatePen(ElementStates states, uint? thickness, uint? dashStyle, uint color)
		{
			return CreatePen(states, thickness, dashStyle, color, null);
		}

		/// <summary>
		/// Same sequence as CreatePen but always solid, with the thickness taken from the state
		/// alone.
		/// </summary>
		public ElementPenFragmentGdi2D CreateThinSolidPen(ElementStates states, uint color, Material material)
		{
			if (material != null && !material.FrameIsVisible)
			{
				return null;
			}

			Color penColor = GetPenColor(states, color);
			if (penColor.A == 0)
			{
				return null;
			}

			if ((states & ElementStates.Background) != 0)
			{
				return CreateSystemPen(penColor);
			}
			if ((states & ElementStates.Selected) != 0)
			{
				return CreateSystemPen(penColor);
			}

			double penThickness = GetPenThickness(states, null);
			if (penThickness == 0)
			{
				return null;
			}

			return CreatePen(penThickness, null, penColor);
		}

		public ElementPenFragmentGdi2D CreateThinSolidPen(ElementStates states, uint color)
		{
			return CreateThinSolidPen(states, color, null);
		}
	}
}
