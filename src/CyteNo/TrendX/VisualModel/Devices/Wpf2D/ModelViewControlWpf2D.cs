/*
 * Sets up a ready-to-use 2D view control. The constructor creates a Model with a 2D extension,
 * registers one View2D bound to this control, and gives the view a root Section under key 0 and a
 * Camera2D. Disposing the control disposes the model.
 */
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
    public class ModelViewControlWpf2D : ViewControlWpf2D
    {
        readonly Model _model;

        public ModelViewControlWpf2D()
        {
            _model = new Model();
            _model.AddExtension(new ModelExtension2D());

            var view = new View2D();
            view.Control = this;

            _model.Views.Add(view);

            _model.SectionMap[0] = new Section();
            _model.RootSectionKey = 0;

            view.SectionKey = 0;
            view.Camera = new Camera2D();
        }


        protected override void Dispose(bool disposing)
        {
            // The finally block makes sure base disposal runs even if disposing the model throws.
            try
            {
                if (disposing)
                {
                    _model.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
