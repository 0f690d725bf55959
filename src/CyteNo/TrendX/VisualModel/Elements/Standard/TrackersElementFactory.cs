namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
	/// <summary>
	/// Creates <see cref="TrackersElement"/>s (the trackers the views show on the elements being
	/// edited; they are made at run time, not saved or selected); found by its name like every
	/// factory.
	/// </summary>
	public class TrackersElementFactory : ElementFactory
	{
		private static TrackersElementFactory instance = new TrackersElementFactory();

		/// <summary>Initializes the factory.</summary>
		protected TrackersElementFactory()
		{
			this.Behavior = ElementBehavior.IsNotSelectable | ElementBehavior.IsNotSharable;
		}

		/// <summary>Gets the one instance.</summary>
		public static TrackersElementFactory Instance
		{
			get { return instance; }
		}

		/// <summary>Creates a new element.</summary>
		public override Element CreateElement()
		{
			return new TrackersElement();
		}
	}
}
