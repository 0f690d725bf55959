namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	/// <summary>
	/// Creates <see cref="Cuboid3DElement"/>s; found by its name when a document is loaded.
	/// </summary>
	public class Cuboid3DElementFactory : ElementFactory
	{
		private static Cuboid3DElementFactory instance = new Cuboid3DElementFactory();

		/// <summary>Initializes the factory with the behavior of the solid elements.</summary>
		protected Cuboid3DElementFactory()
		{
			this.Behavior = ElementBehavior.HitTest | ElementBehavior.Drag | ElementBehavior.Copy | ElementBehavior.Cut;
		}

		/// <summary>Gets the one instance.</summary>
		public static Cuboid3DElementFactory Instance
		{
			get { return instance; }
		}

		/// <summary>Creates a new, empty cuboid element.</summary>
		public override Element CreateElement()
		{
			return new Cuboid3DElement();
		}
	}
}
