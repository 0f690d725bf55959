/*
 * Direct2D view control that builds and owns its own model: a 2D extension, a single View2D bound
 * to this control with a Camera2D, and a root section under key 0 shown by that view. The base
 * control is disposed even if disposing the model throws.
 */
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	public class ModelViewControlDirect2D1 : ViewControlDirect2D1
	{
		private readonly Model eModel;
		public ModelViewControlDirect2D1()
		{
			this.eModel = new Model();

			this.eModel.AddExtension( new ModelExtension2D() );

			var view = new View2D();
			view.Control = this;
			this.eModel.Views.Add( view );

			this.eModel.SectionMap[0] = new Section();
			this.eModel.RootSectionKey = 0;

			view.SectionKey = 0;
			view.Camera = new Camera2D();
		}

		protected override void Dispose( bool disposing )
		{
			try
			{
				if( disposing )
				{
					this.eModel.Dispose();
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}
	}
}
