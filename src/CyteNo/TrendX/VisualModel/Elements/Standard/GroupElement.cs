using System.Xml;

namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// A group of elements (its children) that share the values <see cref="Uniform"/> names: the
	/// iterator and the drawing take the layers of the group for its children when it says so.
	/// </summary>
	public class GroupElement : Element, IUniformElement
	{
		private const string UniformAttributeName = "Uniform";

		/// <summary>The values the children take from the group.</summary>
		public ElementUniform Uniform;

		/// <summary>Initializes a group of <see cref="GroupElementFactory.Instance"/>.</summary>
		public GroupElement()
			: this(GroupElementFactory.Instance)
		{
		}

		/// <summary>Initializes a group of a derived factory.</summary>
		protected GroupElement(ElementFactory factory)
			: base(factory)
		{
		}

		/// <summary>Initializes a copy with all its values.</summary>
		protected GroupElement(ElementFactory factory, ElementStates states, ElementHeader header, ElementUniform uniform)
			: base(factory, states, header)
		{
			this.Uniform = uniform;
		}

		/// <summary>Copies the group (not its children, which the tree copies).</summary>
		protected override Element CloneCore()
		{
			return new GroupElement(this.Factory, this.States, this.Header, this.Uniform);
		}

		/// <summary>Saves the shared values unless there are none.</summary>
		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			if (this.Uniform != ElementUniform.None)
				element.SetAttribute(UniformAttributeName, this.Uniform.ToString());
		}

		/// <summary>Loads the shared values; none when the attribute is missing or unreadable.</summary>
		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			this.Uniform = ElementUniform.None;
			object uniformName = loader.GetAtomizedName(UniformAttributeName);
			foreach (XmlAttribute attribute in element.Attributes) {
				ElementUniform uniform;
				if (object.ReferenceEquals(attribute.Name, uniformName) && System.Enum.TryParse(attribute.Value, out uniform))
					this.Uniform = uniform;
			}
		}

		/// <summary>Writes the shared values.</summary>
		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph(UniformAttributeName, this.Uniform);
		}

		ElementUniform IUniformElement.Uniform
		{
			get { return this.Uniform; }
		}

		uint IUniformElement.PenColor
		{
			get { return 0u; }
		}
	}
}
