/*
 * Command parameter that carries a cuboid material map, starting as Cuboid3DMaterialMap.Cuboid.
 * Setting it raises a change notice named "MaterialMap" only when the value really changes, and
 * the debug document includes it.
 */
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    /// <summary>
    /// äºŒæ¬¡å…ƒãƒ©ã‚¤ãƒ–ãƒ©ãƒªã®ç§»å‹•ãƒ„ãƒ¼ãƒ«ã«è¦æ±‚ã‚’è¡Œã†ãŸã‚ã®ã‚³ãƒžãƒ³ãƒ‰ãƒ‘ãƒ©ãƒ¡ãƒ¼ã‚¿ã‚’ãƒ¼æä¾›ã—ã¾ã™ã€‚
    /// </summary>
    [SkipsDocumentation]
    public sealed class Cuboid3DCommandParameter
        : CommandParameter
    {
        /// <summary>
        /// Backing value for MaterialMap; starts as the plain cuboid map.
        /// </summary>
        private Cuboid3DMaterialMap materialMap = Cuboid3DMaterialMap.Cuboid;
        #region æ§‹ç¯‰
        /// <summary>
        /// æ–°ã—ã„ <see cref="Cuboid3DCommandParameter"/> ã‚’åˆæœŸåŒ–ã—ã¾ã™ã€‚
        /// </summary>
        /// <param name="manager">ã‚³ãƒžãƒ³ãƒ‰ç®¡ç†ã‚ªãƒ–ã‚¸ã‚§ã‚¯ãƒˆã€‚</param>
        public Cuboid3DCommandParameter(CommandManager manager)
            : base(manager)
        {

        }
        /// <summary>
        /// æ–°ã—ã„ <see cref="Cuboid3DCommandParameter"/> ã‚’åˆæœŸåŒ–ã—ã¾ã™ã€‚
        /// </summary>
        public Cuboid3DCommandParameter()
            : this(null)
        {

        }
        #endregion
        #region æ©Ÿèƒ½
        /// <summary>
        /// Material map sent with the command.
        /// </summary>
        public Cuboid3DMaterialMap MaterialMap
        {
            get { return this.materialMap; }
            set
            {
                // Setting the same value again raises no change notice.
                if (this.materialMap == value) return;
                this.materialMap = value;
                RaiseChanged("MaterialMap");
            }
        }
        /// <summary>
        /// Adds the current material map to the base class's debug output.
        /// </summary>
        protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);
            documentator.AddParagraph("MaterialMap", MaterialMap);
        }
        #endregion
    }
}
