/*
 * Defines the single-line text element. It passes font, text, fit flag, alignment and alignment
 * rectangle to the base class and reports IsMultiline as false. Text2DElementFactory creates it
 * through the parameterless constructor, which binds it to that factory's Instance. Cloning has
 * two parts: CloneCore builds a new element from the current values, and CloneResource takes over
 * the source's glyph and text size resources.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using CyteNo.TrendX.Math.Geometry;
    using CyteNo.TrendX.Math.Geometry2D;
    using CyteNo.TrendX.VisualModel.Base2D;
    using CyteNo.TrendX.VisualModel.UI;
    using CyteNo.TrendX.VisualModel.UI2D;

    /// <summary>文字列2D要素です。</summary>
    public class Text2DElement : BaseText2DElement
    {
        /// <summary>フォントや文字列が指定された要素の基本情報を用いた、文字列2D要素を初期化します。</summary>
        /// <param name="factory">ファクトリ。</param>
        /// <param name="states">要素状態。</param>
        /// <param name="header">要素ヘッダ。</param>
        /// <param name="font">フォント。</param>
        /// <param name="text">文字列。</param>
        /// <param name="fitsAlignmentRect">整形矩形に合わせるか。</param>
        /// <param name="alignment">テキスト配置。</param>
        /// <param name="alignmentRect">テキスト整形矩形。</param>
        protected Text2DElement(ElementFactory factory, ElementStates states, ElementHeader header, Font font, string text, bool fitsAlignmentRect, TextAlignment alignment, RotatedRect2D alignmentRect)
            : base(factory, states, header, font, text, fitsAlignmentRect, alignment, alignmentRect)
        {
        }

        /// <summary>基本情報を用いた、文字列2D要素を初期化します。</summary>
        /// <param name="factory">ファクトリ。</param>
        protected Text2DElement(ElementFactory factory)
            : base(factory)
        {
        }

        /// <summary>文字列2D要素を初期化します。</summary>
        public Text2DElement()
            : this(Text2DElementFactory.Instance)
        {
        }

        /// <summary>要素のクローン処理のコアです。</summary>
        /// <returns>クローンされた新しい要素を返します。</returns>
        protected override Element CloneCore()
        {
            // Passing this.Factory rather than Text2DElementFactory.Instance keeps the factory the
            // element was built with.
            return new Text2DElement(this.Factory, this.States, this.Header, this.Font, this.Text, this.FitsAlignmentRect, this.Alignment, this.AlignmentRect);
        }

        /// <summary>要素のリソースを複製するクローン処理を行います。</summary>
        /// <param name="source">複製元の要素。</param>
        protected override void CloneResource(Element source)
        {
            // The cast throws InvalidCastException if the source is not a Text2DElement; the clone
            // then shares the source's glyph and text size resources.
            var sourceElement = (Text2DElement)source;
            this.GlyphsResource = sourceElement.GlyphsResource;
            this.TextSizeResource = sourceElement.TextSizeResource;
        }

        /// <summary>テキストの複数行設定を取得します。</summary>
        public override bool IsMultiline
        {
            get
            {
                // Fixed at false, so this element's text is treated as a single line.
                return false;
            }
        }
    }
}
