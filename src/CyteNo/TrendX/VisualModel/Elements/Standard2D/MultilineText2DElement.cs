/*
 * Text element that handles line breaks (IsMultiline is always true). It lazily builds a
 * GlyphRangesElementResource from the glyphs resource, font and alignment rectangle, caches it,
 * and returns its ranges from GetGlyphRanges. The cache is dropped by DisposeResource when the
 * context matches all kinds. Cloning builds a new element from the same properties, and
 * CloneResource hands over the source's cached resources.
 */
using CyteNo.TrendX.Collections;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
    /// <summary>改行文字2Dエレメント。</summary>
    public class MultilineText2DElement : BaseText2DElement {
        #region Field

        /// <summary>GlyphRangesResource。</summary>
        protected GlyphRangesElementResource GlyphRangesResource;

        #endregion

        #region Method

        /// <summary>グリフの区間を取得する。</summary>
        /// <param name="modifier">エレメント変更引数。</param>
        /// <returns>グリフの区間。</returns>
        public TextUtility.GlyphRange[] GetGlyphRanges(OperationElementModifier modifier) {
            // Goes through the override below, so the ranges come from the cached resource
            // whenever one exists.
            GlyphRangesElementResource items = this.GetGlyphRangesResource(modifier);
            return items.GlyphRanges;
        }
        #endregion

        #region その他
        /// <summary>GlyphRangesResource。</summary>
        protected override GlyphRangesElementResource GetGlyphRangesResource(OperationElementModifier modifier) {
            // Built only on the first request. Later calls return the cached object and ignore
            // their modifier argument until the cache is cleared.
            if (this.GlyphRangesResource == null) {
                GlyphsElementResource items;
                items = this.GetGlyphsResource();
                // The ranges are derived from the glyphs resource plus the current Font and
                // AlignmentRect. A change to either takes effect only once this cache has been
                // cleared.
                this.GlyphRangesResource = new GlyphRangesElementResource(modifier, items, this.Font, this.AlignmentRect);
            }
            return this.GlyphRangesResource;
        }

        /// <summary>
        /// Only clears the cache, whatever the value of completely. The next GetGlyphRangesResource
        /// call rebuilds it.
        /// </summary>
        private void DisposeResourceCore(bool completely) {
            if (this.GlyphRangesResource == null) return;
            this.GlyphRangesResource = null;
        }
        #endregion

        #region constructer

        /// <summary>コンストラクタ。</summary>
        /// <param name="factory">エレメントファクトリ。</param>
        /// <param name="states">エレメント状態。</param>
        /// <param name="header">エレメントヘッダ。</param>
        /// <param name="font">フォント。</param>
        /// <param name="text">文字列。</param>
        /// <param name="fitsAlignmentRect">フォントが整列矩形にフィットするか。</param>
        /// <param name="alignment">文字整列。</param>
        /// <param name="alignmentRect">整列矩形。</param>
        protected MultilineText2DElement(ElementFactory factory, ElementStates states, ElementHeader header, Font font, string text, bool fitsAlignmentRect, TextAlignment alignment, RotatedRect2D alignmentRect) : base(factory, states, header, font, text, fitsAlignmentRect, alignment, alignmentRect) { }

        /// <summary>コンストラクタ。</summary>
        /// <param name="factory">エレメントファクトリ。</param>
        protected MultilineText2DElement(ElementFactory factory) : base(factory) { }

        /// <summary>コンストラクタ。</summary>
        public MultilineText2DElement() : this(MultilineText2DElementFactory.Instance) { }
        #endregion

        /// <summary>自オブジェクトのコピーを行う。</summary>
        /// <returns>コピーしたオブジェクト。</returns>
        protected override Element CloneCore() {
            // Passes the same factory, states, header and text settings, so the clone is rebuilt
            // through the full constructor rather than the factory-only one.
            return new MultilineText2DElement(this.Factory, this.States, this.Header, this.Font, this.Text, this.FitsAlignmentRect, this.Alignment, this.AlignmentRect);
        }
        /// <summary>Resourceオブジェクトを自オブジェクト宛にコピーする。</summary>
        /// <param name="source">コピー源。</param>
        protected override void CloneResource(Element source) {
            // The cast throws InvalidCastException if source is not a MultilineText2DElement.
            MultilineText2DElement element = (MultilineText2DElement)source;
            // The three cached resources are assigned from the source, so the clone can use them
            // without rebuilding.
            this.GlyphsResource = element.GlyphsResource;
            this.GlyphRangesResource = element.GlyphRangesResource;
            this.TextSizeResource = element.TextSizeResource;
        }

        /// <summary>管理リソースを破棄する。</summary>
        /// <param name="context">破棄対象とする管理リソースの種類。</param>
        /// <param name="completely">完全破棄か。</param>
        public override void DisposeResource(ResourceDisposeContext context, bool completely) {
            // This class's own cache is cleared only when the context matches all kinds; the base
            // method is called in every case.
            if (ResourceDisposeContext.MatchesAll(context)) this.DisposeResourceCore(completely);
            base.DisposeResource(context, completely);
        }

        /// <summary>改行文字列を扱うか。</summary>
        public override bool IsMultiline {
            get { return true; }
        }
    }
}
