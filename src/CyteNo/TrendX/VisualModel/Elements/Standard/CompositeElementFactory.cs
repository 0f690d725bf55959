namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// Creates <see cref="CompositeElement"/>s (elements that hand out their children as they are);
	/// found by its name like every factory.
	/// </summary>
	public class CompositeElementFactory : ElementFactory
	{
		private static CompositeElementFactory instance = new CompositeElementFactory();

		/// <summary>Initializes the factory.</summary>
		protected CompositeElementFactory()
		{
			this.Behavior = ElementBehavior.ByChildIntrinsic;
		}

		/// <summary>Gets the one instance.</summary>
		public static CompositeElementFactory Instance
		{
			get { return instance; }
		}

		/// <summary>Creates a new element.</summary>
		public override Element CreateElement()
		{
			return new CompositeElement();
		}
	}
}
