namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// Creates <see cref="NamedGroupElement"/>s (named groups); found by its name like every factory.
	/// </summary>
	public class NamedGroupElementFactory : ElementFactory
	{
		private static NamedGroupElementFactory instance = new NamedGroupElementFactory();

		/// <summary>Initializes the factory: a group is selected, moved, copied and cut as one.</summary>
		protected NamedGroupElementFactory()
		{
			this.Behavior = ElementBehavior.Selectable | ElementBehavior.Movable | ElementBehavior.Copy | ElementBehavior.Cut;
		}

		/// <summary>Gets the one instance.</summary>
		public static NamedGroupElementFactory Instance
		{
			get { return instance; }
		}

		/// <summary>Creates a new, empty group.</summary>
		public override Element CreateElement()
		{
			return new NamedGroupElement();
		}
	}
}
