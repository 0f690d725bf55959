namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	/// <summary>
	/// Creates <see cref="Mesh3DElement"/>s; found by its name when a document is loaded.
	/// </summary>
	public class Mesh3DElementFactory : ElementFactory
	{
		private static Mesh3DElementFactory instance = new Mesh3DElementFactory();

		/// <summary>Initializes the factory with the behavior of the mesh elements.</summary>
		protected Mesh3DElementFactory()
		{
			this.Behavior = ElementBehavior.HitTest | ElementBehavior.Drag | ElementBehavior.Copy | ElementBehavior.Cut;
		}

		/// <summary>Gets the one instance.</summary>
		public static Mesh3DElementFactory Instance
		{
			get { return instance; }
		}

		/// <summary>Creates a new, empty mesh element.</summary>
		public override Element CreateElement()
		{
			return new Mesh3DElement();
		}
	}
}
