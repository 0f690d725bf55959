namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// The element a model makes for a section with its <c>SectionElementFactory</c>
	/// (<see cref="SectionElementFactory"/>); it holds nothing of its own. The class also holds the
	/// standard elements' hidden-string helper (036's shader, effect-variable and semantic names and
	/// debug texts), which decodes nothing.
	/// </summary>
	public class SectionElement : Element
	{
		/// <summary>Initializes a section element of <see cref="SectionElementFactory.Instance"/>.</summary>
		public SectionElement()
			: this(SectionElementFactory.Instance)
		{
		}

		/// <summary>Initializes a section element of a derived factory.</summary>
		protected SectionElement(ElementFactory factory)
			: base(factory)
		{
		}

		/// <summary>Initializes a copy with the factory, states and header.</summary>
		protected SectionElement(ElementFactory factory, ElementStates states, ElementHeader header)
			: base(factory, states, header)
		{
		}

		/// <summary>Copies the element.</summary>
		protected override Element CloneCore()
		{
			return new SectionElement(this.Factory, this.States, this.Header);
		}

		/// <summary>Hands back the text it is given: it decodes nothing.</summary>
		internal static string b(string text, int key)
		{
			return text;
		}
	}
}
