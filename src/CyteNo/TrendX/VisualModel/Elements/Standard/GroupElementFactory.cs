namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// Creates <see cref="GroupElement"/>s (groups); found by its name like every factory.
	/// </summary>
	public class GroupElementFactory : ElementFactory
	{
		private static GroupElementFactory instance = new GroupElementFactory();

		/// <summary>Initializes the factory: a group is selected, moved, copied and cut as one.</summary>
		protected GroupElementFactory()
		{
			this.Behavior = ElementBehavior.Selectable | ElementBehavior.Movable | ElementBehavior.Copy | ElementBehavior.Cut;
		}

		/// <summary>Gets the one instance.</summary>
		public static GroupElementFactory Instance
		{
			get { return instance; }
		}

		/// <summary>Creates a new, empty group.</summary>
		public override Element CreateElement()
		{
			return new GroupElement();
		}
	}
}
