/*
 * Describes one terminal by a TerminalType, a position and a size, and carries these to and from
 * an XML element as attributes, into a debug listing and into bounding rectangles. WriteXml leaves
 * out each field that equals its default, and ReadXml resets every field before it scans the
 * attributes, so a left-out attribute reads back as that default. Attribute names are matched by
 * reference against atomized names from the loader, so a match needs GetAtomizedName to return the
 * same string instance that the attribute's Name holds.
 */
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using System;
using System.Xml;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	public struct DimensionTerminal2DElementComponent
	{
		public TerminalType Type;
		public double Position;
		public double Size;
		/// <summary>
		/// Creates the child element and appends it to parent before setting any attribute, so an
		/// element with all-default fields still appears, just without attributes.
		/// </summary>
		internal void WriteXml(DocumentStorer storer, XmlElement parent, string name)
		{
			XmlDocument document = storer.Document;
			XmlElement xmlElement = document.CreateElement(name);
			parent.AppendChild(xmlElement);
			if (this.Type != default(TerminalType))
			{
				xmlElement.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 18), this.Type.ToString());
			}
			// A -0.0 position equals 0.0 and is omitted, while NaN is not equal to 0.0 and is
			// written.
			if (this.Position != 0.0)
			{
				xmlElement.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 17), DoubleType.ToString(this.Position));
			}
			if (this.Size != 0.0)
			{
				xmlElement.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 16), DoubleType.ToString(this.Size));
			}
		}

		internal void ReadXml(DocumentLoader loader, XmlElement element)
		{
			// The reset keeps earlier values from surviving when the element lacks an attribute or
			// its value fails to parse.
			this.Type = default(TerminalType);
			this.Position = 0.0;
			this.Size = 0.0;
			// The names are atomized once, before the loop, so each attribute costs only reference
			// comparisons; attributes matching none of them are ignored.
			object atomizedName = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 19));
			object atomizedName2 = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 18));
			object atomizedName3 = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 17));
			foreach (XmlAttribute xmlAttribute in element.Attributes)
			{
				object obj = xmlAttribute.Name;
				string value = xmlAttribute.Value;
				if (object.ReferenceEquals(obj, atomizedName3))
				{
					TerminalType terminalType;
					// Enum.TryParse is case-sensitive here and also accepts numeric strings,
					// including values outside the named members.
					if (Enum.TryParse<TerminalType>(value, out terminalType))
					{
						this.Type = terminalType;
					}
				}
				else if (object.ReferenceEquals(obj, atomizedName))
				{
					double position = 0.0;
					if (DoubleType.TryParse(value, ref position))
					{
						this.Position = position;
					}
				}
				else if (object.ReferenceEquals(obj, atomizedName2))
				{
					double size = 0.0;
					if (DoubleType.TryParse(value, ref size))
					{
						this.Size = size;
					}
				}
			}
		}
		internal void WriteDebugParagraph(DebuggeeDocumentator documentator)
		{
			documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 19), new object[]
			{
				this.Type
			});
			documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", 19), new object[]
			{
				this.Position,
				this.Size
			});
		}

		/// <summary>
		/// The core bounds is a zero-size rectangle at point, so the terminal adds only its anchor
		/// point. The draw bounds use the size argument rather than the Size field.
		/// </summary>
		public void GetBounds(Vector2 point, double size, out Rect2D coreBounds, out Rect2D drawBounds)
		{
			coreBounds = new Rect2D(point, Vector2.Zero);
			drawBounds = TerminalUtility.GetRoughBounds(this.Type, point, size);
		}
	}
}
