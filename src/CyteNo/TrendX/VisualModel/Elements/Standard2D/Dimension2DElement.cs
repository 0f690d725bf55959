/*
 * Base class for 2D dimension elements. It holds a purpose, component flags and three pen values,
 * and saves them as XML attributes. It also provides helpers that scale a terminal's size to the
 * model and find the dimension line's pieces from terminal positions. Subclasses set the fields
 * either through the full constructor or through LoadCore after the factory-only constructor.
 * SaveCore writes only non-default values, and LoadCore resets every field to its default before
 * reading, so the two must agree on those defaults.
 */
using System;
using System.Xml;

using CyteNo.TrendX.ApplicationFramework;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public abstract class Dimension2DElement : Element
	{
		public DimensionPurpose Purpose = DimensionPurpose.Length;

		public DimensionComponents2D Component = DimensionComponents2D.Standard;

		public uint PenThickness = 0u;

		public uint PenDashStyle = 0u;
		public uint PenColor = 0u;

		protected Dimension2DElement(ElementFactory factory, ElementStates states, ElementHeader header, DimensionPurpose purpose, DimensionComponents2D component, uint penThickness, uint penDashStyle, uint penColor) : base(factory, states, header)
		{
			Purpose = purpose;
			Component = component;
			PenThickness = penThickness;
			PenDashStyle = penDashStyle;
			PenColor = penColor;
		}

		protected Dimension2DElement(ElementFactory factory) : base(factory)
		{
		}

		/// <summary>
		/// Converts a terminal's size by dividing it by the model's root scale. For example, a size
		/// of 10 with RootScale 2 gives 5.
		/// </summary>
		public static double GetTerminalSize(Model model, DimensionTerminal2DElementComponent terminal)
		{
			return terminal.Size / model.FigureMap.RootScale;
		}

		[Obsolete("GetTerminalSize(Model,DimensionTerminal2DElementComponent)"), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public static double GetTerminalSize(View view, DimensionTerminal2DElementComponent terminal)
		{
			// A null view gives 0 instead of an exception, so this obsolete overload never
			// forwards a null model.
			if (view == null)
			{
				return 0;
			}
			return GetTerminalSize(view.Model, terminal);
		}

		/// <summary>
		/// Positions are fractions of the line from 0 to 1. Terminal 0 trims the start and terminal
		/// 1 trims the end, but only when ClippedLine and that terminal's flag are set. If neither
		/// output gets a value, position0 falls back to (0, 1).
		/// </summary>
		protected void GetLinePositions(double terminalPosition0, double terminalPosition1, out Vector2? position0, out Vector2? position1)
		{
			position1 = position0 = null;

			if ((Component & DimensionComponents2D.ClippedLine) != 0)
			{
				double start = 0;
				double end = 1;
				if ((Component & DimensionComponents2D.Terminal0) != 0)
				{
					start = terminalPosition0;
				}
				if ((Component & DimensionComponents2D.Terminal1) != 0)
				{
					end = 1 - terminalPosition1;
				}
				// Terminals that meet or overlap leave both outputs null, so the whole-line
				// fallback below is used. For example, 0.6 and 0.5 give start 0.6 and end 0.5.
				if (start < end)
				{
					// For example, terminal positions 0.2 and 0.3 give start 0.2 and end 0.7, so
					// position0 is (0, 0.2) and position1 is (0.7, 0.3).
					if (start > 0 && start < 1)
					{
						position0 = new Vector2(0, start);
					}
					if (end > 0 && end < 1)
					{
						position1 = new Vector2(end, 1 - end);
					}
				}
			}

			if (!position0.HasValue && !position1.HasValue)
			{
				position0 = new Vector2(0, 1);
			}
		}

		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);

			// Default values are left out, and LoadCore restores them when the attribute is
			// missing.
			if (Purpose != DimensionPurpose.Length)
			{
				element.SetAttribute("Purpose", Purpose.ToString());
			}
			if (Component != DimensionComponents2D.Standard)
			{
				element.SetAttribute("Component", Component.ToString());
			}
			if (PenThickness != 0)
			{
				element.SetAttribute("PenThickness", PenThickness.ToString());
			}
			if (PenDashStyle != 0)
			{
				element.SetAttribute("PenDashStyle", PenDashStyle.ToString());
			}
			if (PenColor != 0)
			{
				element.SetAttribute("PenColor", PenColor.ToString());
			}
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			// Fields are reset before the attributes are scanned, so an element loaded twice does
			// not keep values that its XML leaves out.
			Purpose = DimensionPurpose.Length;
			Component = DimensionComponents2D.Standard;
			PenThickness = PenDashStyle = PenColor = 0u;
			// Names are compared by reference with attribute.Name, so these must come from the
			// same name table the document was read with.
			var PurposeName = loader.GetAtomizedName("Purpose");
			var ComponentName = loader.GetAtomizedName("Component");
			var PenThicknessName = loader.GetAtomizedName("PenThickness");
			var PenDashStyleName = loader.GetAtomizedName("PenDashStyle");
			var PenColorName = loader.GetAtomizedName("PenColor");
			foreach (XmlAttribute attribute in element.Attributes)
			{
				object name = attribute.Name;
				var value = attribute.Value;
				if (ReferenceEquals(name, PurposeName))
				{
					DimensionPurpose result;
					// A value that will not parse is skipped, and the field keeps the default set
					// above.
					if (!Enum.TryParse<DimensionPurpose>(value, out result))
					{
						continue;
					}
					Purpose = result;
					continue;
				}
				else if (ReferenceEquals(name, ComponentName))
				{
					DimensionComponents2D result;
					if (!Enum.TryParse<DimensionComponents2D>(value, out result))
					{
						continue;
					}
					Component = result;
					continue;
				}
				else if (ReferenceEquals(name, PenThicknessName))
				{
					uint result;
					if (!uint.TryParse(value, out result))
					{
						continue;
					}
					PenThickness = result;
					continue;
				}
				else if (ReferenceEquals(name, PenDashStyleName))
				{
					uint result;
					if (!uint.TryParse(value, out result))
					{
						continue;
					}
					PenDashStyle = result;
					continue;
				}
				else if (ReferenceEquals(name, PenColorName))
				{
					uint result;
					if (!uint.TryParse(value, out result))
					{
						continue;
					}
					PenColor = result;
					continue;
				}
			}
		}

		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);

			documentator.AddParagraph("Purpose = {0}", Purpose);
			documentator.AddParagraph("Component = {0}", Component);
			// Prints the three pen values together, in the order thickness, dash style, color.
			documentator.AddParagraph("PenT/P/C = {0}/{1}/{2}", PenThickness, PenDashStyle, PenColor);
		}
	}
}
