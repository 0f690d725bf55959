/*
 * Holds one table cell's background color, text alignment and text, and writes them to or reads
 * them from an XML element. Save adds a child element that carries the caller's X/Y index pair and
 * only the values that differ from the defaults. Load resets color and alignment to those
 * defaults, then applies each attribute that parses. The index pair is passed in and returned
 * rather than stored in the cell.
 */
using System;
using System.Windows;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.UI2D;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Math.Geometry;
using TextAlignment = CyteNo.TrendX.VisualModel.Base2D.TextAlignment;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 表2Dのセルです。
	/// </summary>
	public class Table2DCell
	{
		/// <summary>
		/// 背景色です。
		/// </summary>
		public uint BackgroundColor;
		/// <summary>
		/// テキスト揃え方法
		/// </summary>
		public TextAlignment Alignment;

		/// <summary>
		/// テキストです。
		/// </summary>
		public string Text;

		public Table2DCell(uint backgroundColor, TextAlignment alignment, string text)
		{
			this.BackgroundColor = backgroundColor;
			this.Alignment = alignment;
			this.Text = text;
		}

		public Table2DCell()
		{
		}

		public Table2DCell Clone()
		{
			return new Table2DCell(BackgroundColor, Alignment, Text);
		}

		public void Save(DocumentStorer storer, System.Xml.XmlElement element, string name, int indexX, int indexY)
		{
			var doc = storer.Document;
			var el2 = doc.CreateElement(name);
			element.AppendChild(el2);
			// Both indices share one attribute, which Load parses back as two integers.
			el2.SetAttribute("IndexX_IndexY", Int32CollectionType.ToString(new int[] { indexX, indexY }));
			// Color 0, empty text and TopLeft are omitted because Load's defaults already produce
			// them.
			if (BackgroundColor != 0)
				el2.SetAttribute("BackgroundColor", BackgroundColor.ToString());
			if (!string.IsNullOrEmpty(Text))
				el2.SetAttribute("Text", Text);
			if (Alignment != TextAlignment.TopLeft)
				el2.SetAttribute("Alignment", Alignment.ToString());
		}

		public void Load(DocumentLoader loader, System.Xml.XmlElement element, out int indexX, out int indexY)
		{
			// Presetting means a missing or unparsable attribute leaves color 0, TopLeft alignment
			// and indices 0.
			indexX = indexY = 0;
			this.BackgroundColor = 0;
			this.Alignment = TextAlignment.TopLeft;
			var Name_BackgroundColor = loader.GetAtomizedName("BackgroundColor");
			var Name_Text = loader.GetAtomizedName("Text");
			var Name_Alignment = loader.GetAtomizedName("Alignment");
			var Name_IndexX_IndexY = loader.GetAtomizedName("IndexX_IndexY");

			foreach (System.Xml.XmlAttribute attr in element.Attributes)
			{
				var name = attr.Name;
				var value = attr.Value;
				if (name == Name_IndexX_IndexY)
				{
					int[] indexValues;
					// If the value does not parse as two integers it is skipped, so both indices
					// stay 0.
					if (!Int32CollectionType.TryParse(value, 2, out indexValues))
						continue;
					indexX = indexValues[0];
					indexY = indexValues[1];					
				}
				else if (name == Name_BackgroundColor)
				{
					uint color;
					// A negative or non-numeric color such as "-1" fails uint parsing and is
					// ignored.
					if (!uint.TryParse(value, out color))
						continue;
					this.BackgroundColor = color;
				}
				else if (name == Name_Text)
				{
					this.Text = value;
				}
				else if (name == Name_Alignment)
				{
					TextAlignment align;
					// Enum.TryParse matches member names case-sensitively and also accepts numeric
					// strings.
					if (!Enum.TryParse<TextAlignment>(value, out align))
						continue;
					this.Alignment = align;
				}
			}
		}

		public void OutputDebugDocument(DebuggeeDocumentator documentator, int indexX, int indexY)
		{
			// The index is formatted as "[x, y]" and the color is converted from its packed ARGB
			// uint.
			documentator.AddParagraph("IndexX_IndexY_BackgroundColor_Alignment_Text",
				string.Format("[{0}, {1}]", indexX, indexY),
				ColorType.ArgbToColor(BackgroundColor),
				Alignment,
				Text);
		}
	};

}
