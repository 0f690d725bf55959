/*
 * Turns an element's pen thickness, dash style and color indices into concrete drawing values.
 * Each public getter first checks for Fit mode, which looks the index up in the model's maps and
 * scales by the figure root scale. Outside Fit mode, view state decides: hidden blocks, assistant
 * and highlighted states, and the view's representation settings. The dash pattern is divided by
 * the thickness passed in, so its entries become relative to that pen width. Colors pass through
 * CalculatePenColor, which picks a color source from the view's color representation key, and then
 * through selection, underlay or background adjustment.
 */
using System.Windows.Media;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Geometry;
using CyteNo.TrendX.VisualModel.Base;
using System.Diagnostics.CodeAnalysis;

namespace CyteNo.TrendX.VisualModel.Base2D {
	partial class ElementDrawContext2D {
		/// <summary>
		/// Assistant or highlighted elements use the system foreground thickness whatever their
		/// index. Only the Edit and Print representations map the index through PenThicknessMap; a
		/// null index or any other representation draws thin.
		/// </summary>
		private double CalculatePenThickness(ElementStates states, uint? thickness) {
			if ((states & ElementStates.Assistant) != 0 || (states & ElementStates.Highlighted) != 0) return View.SystemForegroundPenThickness;
			if (thickness == null) return View.ThinPenThickness;
			var repr = View.PenThicknessRepresentation;
			if (repr != PenThicknessRepresentation.Edit && repr != PenThicknessRepresentation.Print) return View.ThinPenThickness;
			var t = Model.PenThicknessMap.GetThickness(thickness.Value, (states & ElementStates.OnLayerPen) != 0);
			// A mapped thickness of zero is returned as zero rather than being scaled.
			if (t == 0) return 0;
			// Print divides by the root scale and Edit multiplies by the media-to-section scaling;
			// for example, a mapped 0.5 with root scale 100 prints as 0.005.
			return
				View.PenThicknessRepresentation==PenThicknessRepresentation.Print? t / Model.FigureMap.RootScale:
				View.PenThicknessRepresentation==PenThicknessRepresentation.Edit? t * View.MediaToSectionScaling:
				t;
		}
		public double GetPenThickness(ElementStates states, uint? thickness) {
			// Fit mode maps the thickness through the root scale; a missing thickness draws
			// thin.
			if (Method == ElementDrawMethod.Fit) {
				if (thickness == null) return View.ThinPenThickness;
				var f = Model.PenThicknessMap.GetThickness(thickness.Value, (states & ElementStates.OnLayerPen) != 0);
				return f == 0 ? f : f / Model.FigureMap.RootScale;
			}
			// Preview contexts pass the computed thickness through the preview conversion of
			// PenThicknessMap.
			var t = IsPreview ? PenThicknessMap.GetPreviewThickness(CalculatePenThickness(states, thickness)) :
			CalculatePenThickness(states, thickness);
			return t;
		}
		/// <summary>図形の描画に使用する点線定義を調整して返す</summary>
		public double[] GetPenDashStyle(ElementStates states, uint? dashStyle, double thickness) {
			// A null result means the pen is drawn solid.
			if (dashStyle == null) return null;
			var onLayerPen = (states & ElementStates.OnLayerPen) != 0;

			if (Method == ElementDrawMethod.Fit) {
				var fit = Model.PenDashStyleMap.GetDashStyle(dashStyle.Value, onLayerPen);
				if (fit == null) return null;
				if (fit.Length == 0) return null;
				// Copies the array before scaling, so the array held by the dash style map is left
				// unchanged.
				fit = (double[])fit.Clone();
				// Makes the entries relative to the pen thickness: with root scale 100 and
				// thickness 0.25, p is 0.04, so a dash entry of 5 becomes 0.2.
				var p = 1 / Model.FigureMap.RootScale / thickness;
				for (int i = 0; i < fit.Length; i++) fit[i] *= p;
				return fit;
			}

			// Outside Fit mode, hidden blocks and assistant or highlighted elements are drawn
			// solid.
			if (!ReferentialBlock.IsVisible) return null;
			if ((states & ElementStates.Assistant) != 0) return null;
			if ((states & ElementStates.Highlighted) != 0) return null;

			// Any representation other than Edit, Rough or Print draws solid lines.
			switch (View.PenDashStyleRepresentation) {
				case PenDashStyleRepresentation.Edit:
				case PenDashStyleRepresentation.Rough:
				case PenDashStyleRepresentation.Print:
					break;
				default: return null;
			}

			var ds = Model.PenDashStyleMap.GetDashStyle(dashStyle.Value, onLayerPen);
			if (ds == null) return null;
			if (ds.Length == 0) return null;
			ds = (double[])ds.Clone();

			double scale = 1;
			switch (View.PenDashStyleRepresentation) {
				case PenDashStyleRepresentation.Edit:
					scale *= View.MediaToSectionScaling;
					break;
				case PenDashStyleRepresentation.Rough:
				case PenDashStyleRepresentation.Print:
					scale /= Model.FigureMap.RootScale;
					double dashLength = PenDashStyleItem.GetDashStyleLength(ds);
					dashLength *= scale;
					// On screen, a pattern whose scaled length is under four device units falls
					// back to solid; when printing, the pattern is kept.
					if (!View.IsPrinting && dashLength < 4 * View.DeviceToSectionScaling) return null;
					break;
			}

			//点線定義を図形の太さで調整する
			scale /= thickness;
			for (int i = 0; i < ds.Length; i++) ds[i] *= scale;

			return ds;
		}

		public Color GetPenColor(ElementStates states, uint? thickness, uint? dashStyle, uint? color, Material material) {
			// An invisible material frame makes the pen transparent before any other rule applies,
			// Fit mode included.
			if (material != null && !material.FrameIsVisible) return Colors.Transparent;

			if (Method == ElementDrawMethod.Fit) {
				if (!color.HasValue) return ModelExtension.UniformColor;
				var argb = Model.PenColorMap.GetColor(color.Value, (states & ElementStates.OnLayerPen) != 0);
				return CyteNo.TrendX.Framework.ColorType.ArgbToColor(argb);
			}

			// A hidden block draws in the background color. Highlighted is checked before
			// assistant, and both bypass the element's own color.
			if (!ReferentialBlock.IsVisible) return View.EnabledBackground.Color;
			if ((states & ElementStates.Highlighted) != 0) {
				return View.EnabledEditTools.HighlightedElementPenColor;
			}
			if ((states & ElementStates.Assistant) != 0) {
				return View.EnabledEditTools.AssistantElementPenColor;
			}

			var c = CalculatePenColor(states, thickness, dashStyle, color);

			// Selection coloring applies only when the edit tools show the selection; otherwise
			// the color falls through to the underlay or background adjustment.
			if ((states & ElementStates.Selected) != 0) {
				EditTools tool = View.EnabledEditTools;
				if (tool.SelectionIsVisible) return tool.GetElementDrawColor(c);
			}
			if ((View.Behavior & ViewBehavior.Underlay) != 0) {
				return View.EnabledEditTools.GetUnderlayElementDrawColor(c);
			}

			return View.EnabledBackground.GetElementDrawColor(c);
		}

		#region 色の算出
		/// <summary>materialを見ないバージョン。</summary>
		public Color GetPenColor(ElementStates states, uint? thickness, uint? dashStyle, uint? color) {
			return GetPenColor(states, thickness, dashStyle, color, null);
		}
		public Color GetPenColor(ElementStates states, uint color, Material material) {
			return GetPenColor(states, null, null, color,material);
		}
		public Color GetPenColor(ElementStates states, uint color) {
			return GetPenColor(states, color, null);
		}

		/// <summary>color,opacityで指定する色を返す</summary>
		public Color GetPenColor(ElementStates states, uint color, double opacity) {
			// Scales the alpha and truncates it, so alpha 255 with opacity 0.5 gives 127.
			var c = GetPenColor(states, color);
			c.A = (byte)(c.A * opacity);
			return c;
		}

		#endregion
		private Color CalculatePenColor(ElementStates states, uint? thickness, uint? dashStyle, uint? color) {
			uint? argb = null;

			// Pens on layer use the color argument itself as the ARGB value and ignore the view's
			// color representation.
			if ((states & ElementStates.OnLayerPen) != 0) {
				argb = color;
			} else {
				switch (View.ColorRepresentationKey) {
					case ColorRepresentationKey.Uniform: return ModelExtension.UniformColor;
					case ColorRepresentationKey.Locked:
						return (states & ElementStates.Locked) != 0 ? ModelExtension.LockedColor : ModelExtension.UniformColor;
					case ColorRepresentationKey.Layer: {
							var index = ActualLayer;
							if (index.HasValue) {
								var item = ((MapBase<LayerItem>)Model.LayerMap)[index.Value];
								if (item != null) argb = item.Color;
							}
							break;
						}
					case ColorRepresentationKey.UserLayer0: {
							var index = ActualUserLayer0;
							if (index.HasValue) {
								var item = ((MapBase<LayerItem>)Model.UserLayer0Map)[index.Value];
								if (item != null) argb = item.Color;
							}
							break;
						}
					case ColorRepresentationKey.UserLayer1: {
							var index = ActualUserLayer1;
							if (index.HasValue) {
								var item = ((MapBase<LayerItem>)Model.UserLayer1Map)[index.Value];
								if (item != null) argb = item.Color;
							}
							break;
						}
					case ColorRepresentationKey.PenThickness: {
							if (thickness.HasValue) {
								var item = Model.PenThicknessMap[thickness.Value];
								if (item != null) argb = item.Color;
							}
							break;
						}
					case ColorRepresentationKey.PenDashStyle: {
							if (dashStyle.HasValue) {
								var item = Model.PenDashStyleMap[dashStyle.Value];
								if (item != null) argb = item.Color;
							}
							break;
						}
					case ColorRepresentationKey.PenColor: {
							// When a uniform pen color index is set, it replaces the element's own
							// color index.
							var index = UniformPenColor ?? color;
							if (index.HasValue) {
								var item = Model.PenColorMap[index.Value];
								if (item != null) argb = item.Color;
							}
							break;
						}
				}
			}

			// Any source that finds no entry, and any key not handled above, falls back to the
			// uniform color.
			if (argb.HasValue) return CyteNo.TrendX.Framework.ColorType.ArgbToColor(argb.Value);
			return ModelExtension.UniformColor;
		}
	}
}
