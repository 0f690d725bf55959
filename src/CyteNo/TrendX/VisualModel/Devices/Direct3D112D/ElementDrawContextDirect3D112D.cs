using System.Linq;
using System.Windows.Media;
using CyteNo.TrendX.VisualModel.Base2D;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D {
	using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
	/// <summary>
	/// Provides a mechanism to draw a series of element.
	/// </summary>
	public abstract class ElementDrawContextDirect3D112D : ElementDrawContext2D {
		/// <summary>
		/// Retrieves the Direct2D render target.
		/// </summary>
		public abstract  RenderTarget D2dRenderTarget {
			get;
		}


		/// <summary>
		/// Adds the reference to the Direct2D fragment.
		/// </summary>
		/// <param name="fragment">The Direct2D fragment.</param>
		public abstract void AddFragment(ElementDrawFragmentDirect3D112D fragment);


		/// <summary>
		/// Retrieves the solid brush with the background color of the view.
		/// </summary>
		/// <returns>The solid brush.</returns>
		SolidElementBrushFragmentDirect3D112D CreateBackgroundSolidBrush() {
			// The view background is forced fully opaque so that an element drawn with it covers
			// whatever lies beneath, instead of blending with it.
			Color color = ((View)this.View).EnabledBackground.Color;
			color.A = 255;
			return new SolidElementBrushFragmentDirect3D112D(0u, color);
		}


		/// <summary>
		/// Retrieves the solid brush with the specific color.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <returns>The solid brush.</returns>
		public SolidElementBrushFragmentDirect3D112D CreateSolidBrush(Color color) {
			// A hidden referential block draws with the background color even when the requested
			// color is transparent, so this check has to come before the alpha test.
			if(this.ReferentialBlock.IsVisible == false) {
				return this.CreateBackgroundSolidBrush();
			}
			// A fully transparent color yields no brush; callers must handle null and skip the
			// fill.
			if(color.A == 0) {
				return null;
			}
			return new SolidElementBrushFragmentDirect3D112D(0u, color);
		}


		/// <summary>
		/// Retrieves the solid brush determined by the state color.
		/// </summary>
		/// <param name="states">The element states.</param>
		/// <returns>The solid brush.</returns>
		public SolidElementBrushFragmentDirect3D112D CreateStateColorBrush(ElementStates states) {
			if(this.ReferentialBlock.IsVisible == false) {
				return this.CreateBackgroundSolidBrush();
			}
			uint color = this.GetStateColor(states);
			// The state color is packed as ARGB in a uint, so the top byte is alpha; for example,
			// 0x00FF0000 has alpha 0 and gives no brush.
			if((color & 0xff000000u) == 0) {
				return null;
			}
			return new SolidElementBrushFragmentDirect3D112D(color, 0u);
		}


		/// <summary>
		/// Retrieves the solid brush determined by the material.
		/// </summary>
		/// <param name="modifier">The modifier of operation.</param>
		/// <param name="states">The element states.</param>
		/// <param name="material">The material.</param>
		/// <param name="getBounds">The delegate called when the bounds of a curved body is requested.</param>
		/// <returns>The solid brush.</returns>
		public ElementBrushFragmentDirect3D112D CreateMaterialBrush(OperationElementModifier modifier, ElementStates states, Material material, Material.GetElementBounds2D getBounds) {
			if(this.ReferentialBlock.IsVisible == false) {
				return this.CreateBackgroundSolidBrush();
			}
			// When materials are shown only as state colors, no material brush is made here, and
			// null leaves the fill to the caller.
			if(this.View.MaterialRepresentation == MaterialRepresentation.None) {
				return null;
			}
			if(material == null) {
				return null;
			}
			uint stateColor = this.GetStateColor(states);
			if(material is SystemSolidMaterial) {
				SystemSolidMaterial solidMaterial = (SystemSolidMaterial)material;
				Color color = this.GetBrushColor(states, solidMaterial.Color);
				// The brush is dropped only when both the state color and the material color are
				// transparent; either one alone is still drawn.
				if(((stateColor & 0xff000000u) == 0) && (color.A == 0)) {
					return null;
				}
				return new SolidElementBrushFragmentDirect3D112D(stateColor, color);
			}
			ElementBrushParameterDirect3D112D parameter = new ElementBrushParameterDirect3D112D(this, modifier, states, stateColor, getBounds);
			ElementBrushFragmentDirect3D112D fragment = (ElementBrushFragmentDirect3D112D)material.CreateBrush(parameter);
			// If the material cannot make a brush, the state color brush is used instead, which
			// may itself be null.
			if(fragment == null) {
				return this.CreateStateColorBrush(states);
			}
			return fragment;
		}


		/// <summary>
		/// Retrieves the pen with the background color of the view.
		/// </summary>
		/// <returns>The pen.</returns>
		ElementPenFragmentDirect3D112D CreateBackgroundPen() {
			Color color = ((View)this.View).EnabledBackground.Color;
			color.A = 255;
			return ElementPenFragmentDirect3D112D.CreateEraser(color);
		}


		/// <summary>
		/// Retrieves the dashed system pen with the specific color.
		/// </summary>
		/// <param name="color">The color of pen.</param>
		/// <returns>The pen.</returns>
		public ElementPenFragmentDirect3D112D CreateSystemPen(Color color) {
			// Here the alpha test comes before the visibility test, so a transparent color gives
			// null even for a hidden block, unlike CreateSolidBrush.
			if(color.A == 0) {
				return null;
			}
			if(this.ReferentialBlock.IsVisible == false) {
				return this.CreateBackgroundPen();
			}
			// The dash pattern is scaled from media units into section units, so a scaling of 4
			// turns { 0.5, 0.5 } into { 2, 2 }.
			double scaling = this.View.MediaToSectionScaling;
			double[] dashStyle = (
				from item in PenDashStyleArray
				select item * scaling
			).ToArray();
			// The dashes get an opaque background color for the gaps and the given color for the
			// dashes.
			Color backColor = ((View)this.View).EnabledBackground.Color;
			Color foreColor = color;
			backColor.A = 255;
			return new ElementPenFragmentDirect3D112D(dashStyle, backColor, foreColor);
		}


		/// <summary>
		/// Retrieves the pen with the assistant color.
		/// </summary>
		/// <returns>The pen.</returns>
		public ElementPenFragmentDirect3D112D CreateAssistantPen() {
			Color color = this.GetAssistantPenColor();
			return this.CreateSystemPen(color);
		}


		/// <summary>
		/// Retrieves the pen with the highlighted color.
		/// </summary>
		/// <returns>The pen.</returns>
		public ElementPenFragmentDirect3D112D CreateHighlightedPen() {
			Color color = this.GetHighlightedPenColor();
			return this.CreateSystemPen(color);
		}


		/// <summary>
		/// Retrieves the pen.
		/// </summary>
		/// <param name="dashStyle">The combination of dash style and gap length.</param>
		/// <param name="color">The color.</param>
		/// <returns>The pen.</returns>
		ElementPenFragmentDirect3D112D CreatePen(double[] dashStyle, Color color) {
			// A null dash array means a solid line, while an empty array means nothing is drawn.
			if((dashStyle != null) && (dashStyle.Length == 0)) {
				return null;
			}
			if(color.A == 0) {
				return null;
			}
			if(this.ReferentialBlock.IsVisible == false) {
				return this.CreateBackgroundPen();
			}
			return new ElementPenFragmentDirect3D112D(dashStyle, color);
		}


		/// <summary>
		/// Retrieves the pen determined by the material.
		/// </summary>
		/// <param name="states">The element states.</param>
		/// <param name="thickness">The thickness value between 0 and 4096.</param>
		/// <param name="dashStyle">The dash style between 0 and 8.</param>
		/// <param name="color">The pen color.</param>
		/// <param name="material">The material.</param>
		/// <returns>The pen.</returns>
		public ElementPenFragmentDirect3D112D CreatePen(ElementStates states, uint? thickness, uint? dashStyle, uint color, Material material) {
			// A material whose frame is hidden suppresses the pen entirely, before any color is
			// worked out.
			if((material != null) && (material.FrameIsVisible == false)) {
				return null;
			}
			Color penColor = this.GetPenColor(states, thickness, dashStyle, color);
			if(penColor.A == 0) {
				return null;
			}
			// Erasing and highlighted elements are drawn with the dashed system pen in the
			// computed color, ignoring the dash style of the element.
			if((states & ElementStates.Erasing) != 0) {
				return this.CreateSystemPen(penColor);
			}
			if((states & ElementStates.Highlighted) != 0) {
				return this.CreateSystemPen(penColor);
			}
			// An empty dash array from GetPenDashStyle means the element has no visible line.
			double[] dashes = this.GetPenDashStyle(states, dashStyle, 1d);
			if((dashes != null) && (dashes.Length == 0)) {
				return null;
			}
			return this.CreatePen(dashes, penColor);
		}


		/// <summary>
		/// Retrieves the pen determined by the material.
		/// </summary>
		/// <param name="states">The element states.</param>
		/// <param name="thickness">The thickness value between 0 and 4096.</param>
		/// <param name="dashStyle">The dash style between 0 and 8.</param>
		/// <param name="color">The pen color.</param>
		/// <returns>The pen.</returns>
		public ElementPenFragmentDirect3D112D CreatePen(ElementStates states, uint? thickness, uint? dashStyle, uint color) {
			return this.CreatePen(states, thickness, dashStyle, color, null);
		}


		/// <summary>
		/// Retrieves the thin solid pen determined by the material.
		/// </summary>
		/// <param name="states">The element states.</param>
		/// <param name="color">The pen color.</param>
		/// <param name="material">The material.</param>
		/// <returns>The pen.</returns>
		public ElementPenFragmentDirect3D112D CreateThinSolidPen(ElementStates states, uint color, Material material) {
			if((material != null) && (material.FrameIsVisible == false)) {
				return null;
			}
			Color penColor = this.GetPenColor(states, color);
			if(penColor.A == 0) {
				return null;
			}
			if((states & ElementStates.Erasing) != 0) {
				return this.CreateSystemPen(penColor);
			}
			if((states & ElementStates.Highlighted) != 0) {
				return this.CreateSystemPen(penColor);
			}
			return this.CreatePen(null, penColor);
		}


		/// <summary>
		/// Retrieves the thin solid pen determined by the material.
		/// </summary>
		/// <param name="states">The element states.</param>
		/// <param name="color">The pen color.</param>
		/// <returns>The pen.</returns>
		public ElementPenFragmentDirect3D112D CreateThinSolidPen(ElementStates states, uint color) {
			return this.CreateThinSolidPen(states, color, null);
		}


		/// <summary>
		/// Creates the instance.
		/// </summary>
		/// <param name="renderTarget">The Direct3D11 render target.</param>
		/// <param name="method">The method of drawing.</param>
		/// <param name="drawsDumbly">Indicates whether drawing must be done dumbly.</param>
		protected ElementDrawContextDirect3D112D(RenderTarget2D renderTarget, ElementDrawMethod method, bool drawsDumbly) : base(renderTarget, method, drawsDumbly) {
		}


		/// <summary>
		/// Retrieves the Direct3D11 render target.
		/// </summary>
		public RenderTargetDirect3D112D RenderTarget {
			get {
				return (RenderTargetDirect3D112D)base.RenderTarget;
			}
		}


		/// <summary>
		/// Retrieves the imaging factory.
		/// </summary>
		public ImagingFactory ImagingFactory {
			get {
				return this.RenderTarget.RenderContext.ImagingFactory;
			}
		}


		/// <summary>
		/// Retrieves the Direct3D11 device.
		/// </summary>
		public D3DDevice D3d11Device {
			get {
				return this.RenderTarget.RenderContext.D3d11Device;
			}
		}


		/// <summary>
		/// The dash style of the system pens.
		/// </summary>
		static readonly double[] PenDashStyleArray;


		/// <summary>
		/// Initializes the class exclusively.
		/// </summary>
		static ElementDrawContextDirect3D112D() {
			// One dash unit followed by one gap unit, each half a unit long before scaling by
			// MediaToSectionScaling.
			PenDashStyleArray = new double[] { 0.5, 0.5 };
		}
	}
}
