/*
 * Supplies two singleton factories: one produces Arc2DElement and the other
 * EllipticalArc2DElement. Each is built once by a static initializer and reached through Instance.
 * Both declare the same capabilities: drawable, editable and drawable as an assistant figure.
 * Callers take the shared factory and call CreateElement to get a new, unconfigured element.
 */
using CyteNo.TrendX.VisualModel.UI2D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.VisualModel.Elements;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public class Arc2DElementFactory : ElementFactory
    {
        private static Arc2DElementFactory _Instance = new Arc2DElementFactory();

        /// <summary>
        /// Protected so that _Instance stays the only object; the three flags are OR-ed into one
        /// Behavior value.
        /// </summary>
        protected Arc2DElementFactory()
            : base()
        {
            Behavior = ElementBehavior.Drawable
                | ElementBehavior.Editable
                | ElementBehavior.AssistantDrawable;
        }

        public static Arc2DElementFactory Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// Returns a new element on every call, and the factory keeps no reference to it.
        /// </summary>
        public override Element CreateElement()
        {
            return new Arc2DElement();
        }
    }

    public class EllipticalArc2DElementFactory : ElementFactory
    {
        private static EllipticalArc2DElementFactory _Instance = new EllipticalArc2DElementFactory();

        protected EllipticalArc2DElementFactory()
            : base()
        {
            Behavior = ElementBehavior.Drawable
                | ElementBehavior.Editable
                | ElementBehavior.AssistantDrawable;
        }

        public static EllipticalArc2DElementFactory Instance
        {
            get { return _Instance; }
        }

        public override Element CreateElement()
        {
            return new EllipticalArc2DElement();
        }
    }
}
