namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// Creates <see cref="SectionElement"/>s: the factory a model sets as its section element factory
	/// (012's model); found by its name like every factory.
	/// </summary>
	public class SectionElementFactory : ElementFactory
	{
		private static SectionElementFactory instance = new SectionElementFactory();

		/// <summary>Initializes the factory: section elements are neither selected nor shared.</summary>
		protected SectionElementFactory()
		{
			this.Behavior = ElementBehavior.IsNotSelectable | ElementBehavior.IsNotSharable;
		}

		/// <summary>Gets the one instance.</summary>
		public static SectionElementFactory Instance
		{
			get { return instance; }
		}

		/// <summary>Creates a new section element.</summary>
		public override Element CreateElement()
		{
			return new SectionElement();
		}
	}
}
