/*
 * Supplies the multiline text element through a shared singleton factory that creates
 * MultilineText2DElement instances. It also provides one individual command UI for them and the
 * font and multiline-text general UIs. It has the same shape as Text2DElementFactory, differing
 * only in the element type, the command view and the text general UI.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using CyteNo.TrendX.VisualModel.UI;
    using CyteNo.TrendX.VisualModel.UI2D;

    /// <summary>複数行テキスト2D要素のファクトリです。</summary>
    public class MultilineText2DElementFactory : BaseText2DElementFactory
    {
        /// <summary>文字列2D要素のファクトリのインスタンスを取得します。</summary>
        public static MultilineText2DElementFactory Instance { get; } = new MultilineText2DElementFactory();

        /// <summary>要素のインスタンスを作成します。継承先でオーバーライドします。</summary>
        /// <returns>要素のインスタンスを返します。</returns>
        public override Element CreateElement()
        {
            return new MultilineText2DElement();
        }

        /// <summary>要素を対象とした個別UIの配列を作成します。</summary>
        /// <returns>要素を対象とした個別UIの配列を返します。</returns>
        public override CommandUI[] CreateIndividualUIs()
        {
            // A new array and a new view are created on each call, so separate callers never
            // receive the same view instance.
            return new[] { new PropertyCommandView15Second() };
        }

        /// <summary>要素を対象とした汎用UIの配列を作成します。</summary>
        /// <returns>要素を対象とした汎用UIの配列を返します。</returns>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            return new GeneralElementUI[] { Standard2DGeneralUIs.Font, Standard2DGeneralUIs.MultilineText };
        }
    }
}
