using System.Xml;

namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// A group with a name (a group kept for a special use, as the converted drawings name theirs).
	/// </summary>
	public class NamedGroupElement : GroupElement
	{
		private const string NameAttributeName = "Name";

		/// <summary>The group's name; null for none.</summary>
		public string Name;

		/// <summary>Initializes a named group of <see cref="NamedGroupElementFactory.Instance"/>.</summary>
		public NamedGroupElement()
			: this(NamedGroupElementFactory.Instance)
		{
		}

		/// <summary>Initializes a named group of a derived factory.</summary>
		protected NamedGroupElement(ElementFactory factory)
			: base(factory)
		{
		}

		/// <summary>Initializes a copy with all its values.</summary>
		protected NamedGroupElement(ElementFactory factory, ElementStates states, ElementHeader header, ElementUniform uniform, string name)
			: base(factory, states, header, uniform)
		{
			this.Name = name;
		}

		/// <summary>Copies the group (not its children, which the tree copies).</summary>
		protected override Element CloneCore()
		{
			return new NamedGroupElement(this.Factory, this.States, this.Header, this.Uniform, this.Name);
		}

		/// <summary>Saves the shared values and the name.</summary>
		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			if (this.Name != null)
				element.SetAttribute(NameAttributeName, this.Name);
		}

		/// <summary>Loads the shared values and the name; no name when the attribute is missing.</summary>
		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			this.Name = element.HasAttribute(NameAttributeName) ? element.GetAttribute(NameAttributeName) : null;
		}

		/// <summary>Writes the shared values and the name.</summary>
		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph(NameAttributeName, this.Name);
		}
	}
}
