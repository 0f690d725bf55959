/*
 * Defines factories for edit-dimension elements, each created once and shared through a static
 * Instance. EditDimension2DElementFactory is an abstract base that sets the assistant-drawable and
 * continuous-creatable flags. LineEditDimension2DElementFactory inherits those flags, while
 * EditDimensionArrow2DElementFactory derives from ElementFactory directly and sets the same two
 * flags itself.
 */
using CyteNo.TrendX.VisualModel.UI2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public abstract class EditDimension2DElementFactory
        : ElementFactory
    {
        protected EditDimension2DElementFactory()
            : base()
        {
            Behavior = ElementBehavior.AssistantDrawable
                | ElementBehavior.ContinuousCreatable;
        }
    }

    public class EditDimensionArrow2DElementFactory
        : ElementFactory
    {
        private static EditDimensionArrow2DElementFactory _Instance
            = new EditDimensionArrow2DElementFactory();

        protected EditDimensionArrow2DElementFactory() : base()
        {
            Behavior = ElementBehavior.AssistantDrawable | ElementBehavior.ContinuousCreatable;
        }

        public static EditDimensionArrow2DElementFactory Instance
        {
            get
            {
                return _Instance;
            }
        }

        public override Element CreateElement()
        {
            return new EditDimensionArrow2DElement();
        }
    }
    /// <summary>
    /// Declares no constructor, so its implicit one runs the base constructor that sets Behavior.
    /// </summary>
    public class LineEditDimension2DElementFactory : EditDimension2DElementFactory
    {
        private static LineEditDimension2DElementFactory _Instance 
            = new LineEditDimension2DElementFactory();

        /// <summary>
        /// Typed as the abstract base, so callers that need members of
        /// LineEditDimension2DElementFactory must cast.
        /// </summary>
        public static EditDimension2DElementFactory Instance
        {
            get { return _Instance; }
        }

        public override Element CreateElement()
        {
            return new LineEditDimension2DElement();
        }

    }    
}
