/*
 * Element holding a 3D coordinate system for the mathematics layer. Through
 * ICoordinateSystemElement it exposes the system's matrix as its 3D matrix and no 2D matrix.
 * Saving writes the system as one attribute, and loading resets it to Identity and then parses
 * that attribute if present. Translate and scale operations change the system itself and mark the
 * operation so children are skipped; disassembly adds this element or a clone. Unhandled
 * operations go to the base class.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    /// <summary>
    /// 3æ¬¡å…ƒã®åº§æ¨™ç³»ã‚’è¡¨è±¡ã—ã¾ã™ã€‚
    /// </summary>
    [Document(TargetType = typeof(CoordinateSystem3D))]
    public class CoordinateSystem3DElement
        : Element, ICoordinateSystemElement
    {
        /// <summary>
        /// ã“ã®éƒ¨å“ã®åº§æ¨™ç³»ã‚’å–å¾—ã¾ãŸã¯è¨­å®šã—ã¾ã™ã€‚
        /// </summary>
        public CoordinateSystem3D CoordinateSystem = CoordinateSystem3D.Identity;
        #region å†…éƒ¨ã‚³ãƒ³ã‚¹ãƒˆãƒ©ã‚¯ã‚¿
        /// <summary>
        /// Used by CloneCore to carry factory, states, header and coordinate system into the new
        /// element.
        /// </summary>
        protected CoordinateSystem3DElement(ElementFactory factory, ElementStates states, ElementHeader header, CoordinateSystem3D coordinateSystem)
            : base(factory, states, header)
        {
            this.CoordinateSystem = coordinateSystem;
        }
        #endregion
        #region çµ„ã¿è¾¼ã¿ã®ãƒ•ã‚¡ã‚¯ãƒˆãƒª
        /// <summary>
        /// <see cref="CoordinateSystem3DElementFactory.Instance"/>ã‚’ä½¿ç”¨ã—ã¦ã€æ–°ã—ã„ã‚¤ãƒ³ã‚¹ã‚¿ãƒ³ã‚¹ã‚’åˆæœŸåŒ–ã—ã¾ã™ã€‚
        /// </summary>
        protected CoordinateSystem3DElement(ElementFactory factory)
            : base(factory)
        {

        }
        #endregion
        /// <summary>
        /// æ–°ã—ã„ã‚¤ãƒ³ã‚¹ã‚¿ãƒ³ã‚¹ã‚’åˆæœŸåŒ–ã—ã¾ã™ã€‚
        /// </summary>
        public CoordinateSystem3DElement()
            : this(CoordinateSystem3DElementFactory.Instance)
        {

        }

        #region ã‚³ãƒ”ãƒ¼ãƒ»ä¿å­˜ãƒ»èª­ã¿è¾¼ã¿ãƒ»è¨ºæ–­
        /// <summary>
        /// ã“ã®éƒ¨å“ã®ã‚³ãƒ”ãƒ¼ã‚’ä½œæˆã—ã¾ã™ã€‚
        /// </summary>
        /// <returns>ã“ã®éƒ¨å“ã¨åŒã˜å€¤ã‚’å‚ç…§ã™ã‚‹æ–°ã—ã„ <see cref="Element"/>ã€‚</returns>
        protected override Element CloneCore()
        {
            // Builds the copy through the full constructor so the header and states come along
            // with the coordinate system.
            return new CoordinateSystem3DElement(this.Factory, this.States, this.Header, this.CoordinateSystem);
        }
        /// <summary>
        /// ãƒ•ã‚¡ã‚¤ãƒ«ã«ä¿å­˜ã—ã¾ã™ã€‚
        /// </summary>
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            base.SaveCore(storer, element);
            // Stored as the system's ToString text, which LoadCore reads back with TryParse.
            element.SetAttribute("CoordinateSystem", this.CoordinateSystem.ToString());
        }
        /// <summary>
        /// ãƒ•ã‚¡ã‚¤ãƒ«ã‹ã‚‰èª­ã¿è¾¼ã¿ã¾ã™ã€‚
        /// </summary>
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            base.LoadCore(loader, element);
            // Reset first so a missing or unparsable attribute leaves Identity rather than the
            // previous value.
            this.CoordinateSystem = CoordinateSystem3D.Identity;
            // Attribute names are compared by reference below, so this relies on the loader
            // returning the same atomized name instance the document uses.
            Object CoordinateSystemName = loader.GetAtomizedName("CoordinateSystem");
            foreach (XmlAttribute attr in element.Attributes)
            {
                Object attrName = attr.Name;
                String attrValue = attr.Value;
                if (Object.ReferenceEquals(attrName, CoordinateSystemName))
                {
                    CoordinateSystem3D camera;
                    // A value that fails to parse is ignored.
                    if (CoordinateSystem3D.TryParse(attrValue, out camera)) this.CoordinateSystem = camera;
                }
            }
        }
        /// <summary>
        /// ãƒ‡ãƒãƒƒã‚°ç”¨ã®ãƒ‰ã‚­ãƒ¥ãƒ¡ãƒ³ãƒˆã‚’å‡ºåŠ›ã—ã¾ã™ã€‚
        /// </summary>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);
            documentator.AddParagraph("CoordinateSystem", this.CoordinateSystem);
        }
        #endregion

        #region åº§æ¨™ç³»éƒ¨å“å®Ÿè£…
        /// <summary>
        /// The coordinate system's matrix serves as the 3D matrix.
        /// </summary>
        MatrixPair4? ICoordinateSystemElement.Matrix3D { get { return this.CoordinateSystem.Matrix; } }
        /// <summary>
        /// A 3D coordinate system provides no 2D matrix.
        /// </summary>
        MatrixPair2D? ICoordinateSystemElement.Matrix2D { get { return null; } }
        #endregion

        #region éƒ¨å“æ“ä½œ
        #region æ“ä½œã®ç¨®é¡žå€‹åˆ¥ã®æ“ä½œæ–¹æ³•
        /// <summary>
        /// Moves only the origin, and SkipsChildren stops the operation from also moving children,
        /// which already follow this system.
        /// </summary>
        protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            var v = operation.Vector;
            this.CoordinateSystem.Origin += v;
            operation.SkipsChildren = true;
            return true;
        }

        /// <summary>
        /// Only the X component of the operation's scaling is used, as one uniform factor. The
        /// origin is scaled about the operation's center and the system's scaling by the same
        /// factor.
        /// </summary>
        protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            var factor = operation.Scaling.X;
            var center = operation.Origin;
            this.CoordinateSystem.Origin.ScaleAt(factor, center);
            this.CoordinateSystem.Scaling.Scale(factor);
            operation.SkipsChildren = true;
            return true;
        }
        /// <summary>
        /// Adds a clone when the operation asks for cloned standard elements, otherwise this
        /// element.
        /// </summary>
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            var element = operation.ClonesStandardElement ? Clone() : this;
            operation.AddElement(element);
            return true;
        }
        #endregion
        #region ã‚µãƒãƒ¼ãƒˆæ“ä½œå€‹åˆ¥ã®ä¸‹ä½äº’æ›æ€§ãƒ¡ã‚½ãƒƒãƒ‰
        /// <summary>
        /// å—ã‘å–ã£ãŸè¦æ±‚ã‚’è‡ªèº«ã®éƒ¨å“æ“ä½œã¨ã—ã¦å®Ÿè¡Œã§ãã‚‹ã‹ã©ã†ã‹ç¢ºèªã—ã€å®Ÿè¡Œã§ãã‚‹å ´åˆã¯å®Ÿè¡Œã—ã¾ã™ã€‚
        /// </summary>
        /// <returns>è¦æ±‚ã®å—ç†æˆå¦ã€‚</returns>
        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// Obsolete compatibility entry that forwards to the scale overload.
        /// </summary>
        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// Obsolete compatibility entry that forwards to the disassemble overload.
        /// </summary>
        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        #endregion
        #region ã‚µãƒãƒ¼ãƒˆæ“ä½œåˆ†é¡ž
        /// <summary>
        /// å—ã‘å–ã£ãŸè¦æ±‚ã‚’è‡ªèº«ã®éƒ¨å“æ“ä½œã¨ã—ã¦å®Ÿè¡Œã§ãã‚‹ã‹ã©ã†ã‹ç¢ºèªã—ã€å®Ÿè¡Œã§ãã‚‹å ´åˆã¯å®Ÿè¡Œã—ã¾ã™ã€‚
        /// </summary>
        /// <returns>è¦æ±‚ã®å—ç†æˆå¦ã€‚</returns>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            // Tries translate, scale and disassemble in turn, and passes anything else to the base
            // class.
            var op1 = operation as TranslateElementOperation;
            if (op1 != null) return OperateCore(op1, modifier);
            var op2 = operation as ScaleElementOperation;
            if (op2 != null) return OperateCore(op2, modifier);
            var op7 = operation as DisassembleElementOperation;
            if (op7 != null) return OperateCore(op7, modifier);
            return base.OperateCore(operation, modifier);
        }
        #endregion
        #endregion
    }
}
