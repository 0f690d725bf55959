/*
 * Singleton factory for the 3D coordinate-system element, marking such elements as belonging to
 * the mathematics layer and not displayable; CreateElement returns a new element whose system is
 * Identity.
 */
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    /// <summary>
    /// <see cref="CoordinateSystem3DElement"/> ã‚’ä½œæˆã—ã¾ã™ã€‚
    /// </summary>
    [Document, SkipsDocumentation, SkipsInternalChecking]
    public class CoordinateSystem3DElementFactory : ElementFactory
    {
        #region ã‚·ãƒ³ã‚°ãƒ«ãƒˆãƒ³
        /// <summary>
        /// Created once when the type is initialized and returned by Instance.
        /// </summary>
        private static CoordinateSystem3DElementFactory instance = new CoordinateSystem3DElementFactory();
        /// <summary>
        /// <see cref="CoordinateSystem3DElementFactory"/> ã®å”¯ä¸€ã®ã‚¤ãƒ³ã‚¹ã‚¿ãƒ³ã‚¹ã‚’å–å¾—ã—ã¾ã™ã€‚
        /// </summary>
        public static CoordinateSystem3DElementFactory Instance
        {
            get { return instance; }
        }
        /// <summary>
        /// æ–°ã—ã„ã‚¤ãƒ³ã‚¹ã‚¿ãƒ³ã‚¹ã‚’åˆæœŸåŒ–ã—ã¾ã™ã€‚
        /// </summary>
        protected CoordinateSystem3DElementFactory()
        {
            // The element lives on the mathematics layer and is never displayed.
            this.Behavior = ElementBehavior.IsForMathematicsLayer | ElementBehavior.IsNotDisplayable;
        }
        #endregion
        /// <summary>
        /// æ–°ã—ã„ <see cref="Element"/> ã‚’ä½œæˆã—ã¾ã™ã€‚
        /// </summary>
        /// <returns>æ–°ã—ãä½œæˆã•ã‚ŒãŸ <see cref="Element"/>ã€‚ãƒ‡ãƒ•ã‚©ãƒ«ãƒˆã®çŠ¶æ…‹ã«ä¿ãŸã‚Œã¾ã™ã€‚</returns>
        public override Element CreateElement()
        {
            // The new element starts with CoordinateSystem3D.Identity.
            return new CoordinateSystem3DElement();
        }
    }
}
