namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	/// <summary>
	/// Creates <see cref="Polyline3DElement"/>s; found by its name when a document is loaded.
	/// </summary>
	public class Polyline3DElementFactory : ElementFactory
	{
		private static Polyline3DElementFactory instance = new Polyline3DElementFactory();

		/// <summary>Initializes the factory with the behavior of the 3D lines.</summary>
		protected Polyline3DElementFactory()
		{
			this.Behavior = ElementBehavior.IgnoringToPickUp | ElementBehavior.Dimension3D | ElementBehavior.NotAdjustableView;
		}

		/// <summary>Gets the one instance.</summary>
		public static Polyline3DElementFactory Instance
		{
			get { return instance; }
		}

		/// <summary>Creates a new, empty polyline element.</summary>
		public override Element CreateElement()
		{
			return new Polyline3DElement();
		}
	}
}
