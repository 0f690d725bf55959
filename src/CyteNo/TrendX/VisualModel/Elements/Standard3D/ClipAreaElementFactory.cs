/*
 * Singleton factory for the clip-area element; it marks such elements as not selectable and not
 * sharable, and its CreateElement returns a new default ClipAreaElement.
 */
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    /// <summary>
    /// /// <see cref="ClipAreaElement"/> ã‚’ä½œæˆã—ã¾ã™ã€‚
    /// </summary>
    public class ClipAreaElementFactory : ElementFactory
    {
        #region ã‚·ãƒ³ã‚°ãƒ«ãƒˆãƒ³
        /// <summary>
        /// Created once when the type is initialized and returned by Instance.
        /// </summary>
        private static ClipAreaElementFactory instance = new ClipAreaElementFactory();
        /// <summary>
        /// <see cref="ClipAreaElementFactory"/> ã®å”¯ä¸€ã®ã‚¤ãƒ³ã‚¹ã‚¿ãƒ³ã‚¹ã‚’å–å¾—ã—ã¾ã™ã€‚
        /// </summary>
        public static ClipAreaElementFactory Instance
        {
            get { return instance; }
        }
        /// <summary>
        /// æ–°ã—ã„ã‚¤ãƒ³ã‚¹ã‚¿ãƒ³ã‚¹ã‚’åˆæœŸåŒ–ã—ã¾ã™ã€‚
        /// </summary>
        protected ClipAreaElementFactory()
        {
            // Flags given to every element this factory describes.
            this.Behavior = ElementBehavior.IsNotSelectable | ElementBehavior.IsNotSharable;
        }
        #endregion
        /// <summary>
        /// æ–°ã—ã„ <see cref="Element"/> ã‚’ä½œæˆã—ã¾ã™ã€‚
        /// </summary>
        /// <returns>æ–°ã—ãä½œæˆã•ã‚ŒãŸ <see cref="Element"/>ã€‚ãƒ‡ãƒ•ã‚©ãƒ«ãƒˆã®çŠ¶æ…‹ã«ä¿ãŸã‚Œã¾ã™ã€‚</returns>
        public override Element CreateElement()
        {
            // Public constructor, which itself binds the element to Instance.
            return new ClipAreaElement();
        }
    }

}
