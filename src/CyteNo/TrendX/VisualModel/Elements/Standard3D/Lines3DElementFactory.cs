/*
 * Supplies the single shared factory for Lines3DElement. It sets the element type's behavior
 * flags, creates new elements and provides one Lines3DCommandUI as the individual UI.
 */
using CyteNo.TrendX.Math.Geometry;
using Direct3D11 = CyteNo.TrendX.Graphics.Direct3D11;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	public class Lines3DElementFactory : ElementFactory
	{
		/// <summary>
		/// Initialized eagerly, so Instance never returns null; Lines3DElement's parameterless
		/// constructor depends on it.
		/// </summary>
		private static Lines3DElementFactory instance = new Lines3DElementFactory();
		
		
		protected Lines3DElementFactory()
		{
			this.Behavior = ElementBehavior.IgnoringToPickUp
				| ElementBehavior.Dimension3D
				| ElementBehavior.NotAdjustableView;
		}
		
		public static Lines3DElementFactory Instance
		{
			get { return instance; }
		}
		
		public override Element CreateElement()
		{
			return new Lines3DElement();
		}
		
		public override VisualModel.UI.CommandUI[] CreateIndividualUIs()
		{
			return new Lines3DCommandUI[] { new Lines3DCommandUI() };
		}
	}
}
