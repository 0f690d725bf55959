namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// Creates <see cref="AssistantBoundsElement"/>s (the bounds the views show around a drawing
	/// surface; they are made at run time, not saved or selected); found by its name like every
	/// factory.
	/// </summary>
	public class AssistantBoundsElementFactory : ElementFactory
	{
		private static AssistantBoundsElementFactory instance = new AssistantBoundsElementFactory();

		/// <summary>Initializes the factory.</summary>
		protected AssistantBoundsElementFactory()
		{
			this.Behavior = ElementBehavior.IsNotSelectable | ElementBehavior.IsNotSharable;
		}

		/// <summary>Gets the one instance.</summary>
		public static AssistantBoundsElementFactory Instance
		{
			get { return instance; }
		}

		/// <summary>Creates a new element.</summary>
		public override Element CreateElement()
		{
			return new AssistantBoundsElement();
		}
	}
}
