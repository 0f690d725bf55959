/*
 * Holds a pen thickness, a pen dash style and an ellipse for a 2D element. It saves them to XML
 * and loads them back, writes them as debug output, gives bounds, moves and transforms the
 * ellipse, offers one translate tracker, and draws on four device back ends. SaveAttributes writes
 * a child element under the parent. LoadAttributes reads that element back by matching each
 * attribute name against names atomized by the loader. Each Draw overload asks its device context
 * for a pen built from the thickness, dash style and color, and adds an ellipse fragment only when
 * a pen comes back.
 */
using System;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using System.Xml;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// This is a mutable value type, so methods that change Ellipse act on the instance they are
	/// called on; calling them through a copy changes only the copy.
	/// </summary>
	public struct DimensionTextFrame2DElementComponent
	{
		public uint PenThickness;

		public uint PenDashStyle;

		public Ellipse2D Ellipse;

		internal void SaveAttributes(DocumentStorer storer, XmlElement parent, string name)
		{
			XmlDocument xmlDocument = storer.Document;
			XmlElement xmlElement = xmlDocument.CreateElement(name);
			parent.AppendChild(xmlElement);
			// A zero thickness or zero dash style is left out of the XML. LoadAttributes resets
			// both to zero first, so a missing attribute reads back as zero.
			if (PenThickness != 0)
			{
				xmlElement.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 11), PenThickness.ToString());
			}
			if (PenDashStyle != 0)
			{
				xmlElement.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 11), PenDashStyle.ToString());
			}
			// The ellipse is always written as its ToString text, which LoadAttributes parses back
			// with Ellipse2D.TryParse.
			xmlElement.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 11), Ellipse.ToString());
		}

		internal void LoadAttributes(DocumentLoader loader, XmlElement element)
		{
			// Fields are reset before reading, so an attribute that is missing or fails to parse
			// leaves the default, not the value held before loading.
			PenThickness = 0u;
			PenDashStyle = 0u;
			Ellipse = default(Ellipse2D);
			// Names are matched below with ReferenceEquals, which succeeds only when
			// attribute.Name is the same string instance that the loader returns here.
			object atomizedName = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 1));
			object atomizedName2 = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 1));
			object atomizedName3 = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 1));
			// Attributes that match none of the three names are skipped.
			foreach (XmlAttribute attribute in element.Attributes)
			{
				object name = attribute.Name;
				string value = attribute.Value;
				if (object.ReferenceEquals(name, atomizedName2))
				{
					if (uint.TryParse(value, out var result))
					{
						PenThickness = result;
					}
					continue;
				}
				if (object.ReferenceEquals(name, atomizedName3))
				{
					if (uint.TryParse(value, out uint result2))
					{
						PenDashStyle = result2;
					}
					continue;
				}
				if (object.ReferenceEquals(name, atomizedName))
				{
					if (Ellipse2D.TryParse(value, out var result3))
					{
						Ellipse = result3;
					}
				}
			}
		}

		internal void OutputDebugParagraphs(DebuggeeDocumentator documentator)
		{
			documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 3), PenThickness, PenDashStyle);
			documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 3), Ellipse);
		}

		public Rect2D GetBounds(bool isExact, Matrix2D? matrix)
		{
			// isExact selects the exact ellipse bounds, otherwise the rough bounds. When a matrix
			// is given, the transformed variant of either one is used.
			if (isExact)
			{
				if (matrix.HasValue)
				{
					return Ellipse.GetTransformedBounds(matrix.Value);
				}
				return Ellipse.Bounds;
			}
			if (matrix.HasValue)
			{
				return Ellipse.GetTransformedRoughBounds(matrix.Value);
			}
			return Ellipse.RoughBounds;
		}

		public void Translate(Vector2 vector)
		{
			// Working through a ref to the field makes the Center change land on this component's
			// own Ellipse.
			ref Ellipse2D ellipse = ref Ellipse;
			ellipse.Center = ellipse.Center + vector;
		}

		public void Transform(Matrix2D matrix)
		{
			Ellipse.Transform(matrix);
		}

		public void AddTrackers(GetTrackersElementOperation operation, OperationElementModifier modifier, uint baseTag)
		{
			// Registers one translate tracker at the ellipse center with tag baseTag, passing the
			// modifier's element-to-section matrix. Track handles it as offset 0.
			operation.AddTracker(OperationElementModifier.GetElementToSectionMatrix2D(modifier), TrackerType.Translate, Ellipse.Center, baseTag);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[Obsolete("AddTrackers")]
		public void GetTrackers(GetTrackersElementOperation operation, OperationElementModifier modifier, uint baseTag)
		{
			AddTrackers(operation, modifier, baseTag);
		}

		public bool Track(TrackElementOperation operation, OperationElementModifier modifier, uint baseTag)
		{
			// Tags are taken relative to baseTag, and only offset 0 moves the ellipse. With
			// baseTag 40, tag 40 is handled and 41 returns false. The subtraction is unsigned, so
			// tag 39 wraps to a large value and also returns false.
			switch (operation.Tracker.Tag - baseTag)
			{
			default:
				return false;
			case 0u:
			{
				// When the modifier yields a section-to-element matrix, the drag vector is
				// transformed by it before being added to the center.
				Vector2 vector = (Vector2)operation.Vector;
				Matrix2D? sectionToElementMatrix2D = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
				if (sectionToElementMatrix2D.HasValue)
				{
					vector.TransformVector(sectionToElementMatrix2D.Value);
				}
				ref Ellipse2D ellipse = ref Ellipse;
				ellipse.Center = ellipse.Center + vector;
				return true;
			}
			}
		}

		public void Draw(ElementDrawContextDirect3D112D context, ElementStates states, uint penColor, Matrix2D? matrix)
		{
			ElementPenFragmentDirect3D112D elementPenFragmentDirect3D = context.CreatePen(states, PenThickness, PenDashStyle, penColor);
			// A null pen ends the call without adding a fragment. Every Draw overload follows this
			// same pattern.
			if (elementPenFragmentDirect3D == null)
			{
				return;
			}
			EllipseElementDrawFragmentDirect3D112D fragment = new EllipseElementDrawFragmentDirect3D112D(null, elementPenFragmentDirect3D, matrix, Ellipse);
			context.AddFragment(fragment);
		}

		public void Draw(ElementDrawContextGdi2D context, ElementStates states, uint penColor, Matrix2D? matrix)
		{
			ElementPenFragmentGdi2D elementPenFragmentGdi = context.CreatePen(states, PenThickness, PenDashStyle, penColor);
			if (elementPenFragmentGdi == null)
			{
				return;
			}
			EllipseElementDrawFragmentGdi2D fragment = new EllipseElementDrawFragmentGdi2D(null, elementPenFragmentGdi, matrix, Ellipse);
			context.AddFragment(fragment);
		}

		public void Draw(ElementDrawContextWpf2D context, ElementStates states, uint penColor, Matrix2D? matrix)
		{
			ElementPenFragmentWpf2D elementPenFragmentWpf = context.CreatePen(states, PenThickness, PenDashStyle, penColor);
			if (elementPenFragmentWpf == null)
			{
				return;
			}
			EllipseElementDrawFragmentWpf2D fragment = new EllipseElementDrawFragmentWpf2D(null, elementPenFragmentWpf, matrix, Ellipse);
			context.AddFragment(fragment);
		}

		public void Draw(ElementDrawContextDirect2D1 context, ElementStates states, uint penColor, Matrix2D? matrix)
		{
			ElementPenFragmentDirect2D1 elementPenFragmentDirect2D = context.CreatePen(states, PenThickness, PenDashStyle, penColor);
			if (elementPenFragmentDirect2D == null)
			{
				return;
			}
			EllipseElementDrawFragmentDirect2D1 fragment = new EllipseElementDrawFragmentDirect2D1(null, elementPenFragmentDirect2D, matrix, Ellipse);
			context.AddFragment(fragment);
		}
	}
}
