/*
 * Provides the single shared factory for Bezier2DElement, built once by a static initializer and
 * reached through Instance. Its protected constructor keeps other code from making more. Its
 * elements are marked drawable, editable and assistant-drawable, and CreateElement returns a new
 * one on each call.
 */
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.VisualModel.UI2D;
using CyteNo.TrendX.VisualModel.Elements;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public class Bezier2DElementFactory : ElementFactory
    {
        private static Bezier2DElementFactory _Instance = new Bezier2DElementFactory();

        protected Bezier2DElementFactory()
            : base()
        {
            Behavior = ElementBehavior.Drawable
                | ElementBehavior.Editable
                | ElementBehavior.AssistantDrawable;
        }

        public static Bezier2DElementFactory Instance
        {
            get { return _Instance; }
        }

        public override Element CreateElement()
        {
            return new Bezier2DElement();
        }
    }
}
