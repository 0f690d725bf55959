/*
 * Provides the single shared factory for AssistantArrow2DElement, built by a static initializer
 * and exposed through Instance. Unlike the shape factories, it sets only the assistant-drawable
 * and continuous-creatable flags, so its elements are not marked Drawable or Editable.
 */
using CyteNo.TrendX.VisualModel.UI2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.Data.NotationManager.UI;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.VisualModel.Elements;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public class AssistantArrow2DElementFactory : ElementFactory
    {
        private static AssistantArrow2DElementFactory _Instance
            = new AssistantArrow2DElementFactory();

        protected AssistantArrow2DElementFactory() : base()
        {
            Behavior = ElementBehavior.AssistantDrawable
                | ElementBehavior.ContinuousCreatable;
        }

        public static AssistantArrow2DElementFactory Instance
        {
            get
            {
                return _Instance;
            }
        }

        /// <summary>
        /// Each call hands out a separate new element.
        /// </summary>
        public override Element CreateElement()
        {
            return new AssistantArrow2DElement();
        }
    }
}
